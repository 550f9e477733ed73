using System;
using System.Globalization;

namespace com.TalnoNor.Trading.util
{
    /// <summary>
    /// The forms the panels call some Utils members in: the clock, the
    /// exception log, the parsing of stored numbers and the dash style of pens.
    /// </summary>
    public partial class Utils
    {
        /// <summary>
        /// The date pickers' formats: date and short time, or the date alone (GetDateTimeFormat).
        /// </summary>
        public static string getDateTimeFormat() { return Utils.GetDateTimeFormat(global::Charting.PropertyKindB.DATE_TIME_SHORT); }

        public static string getDateFormat() { return Utils.GetDateTimeFormat(global::Charting.PropertyKindB.ONLY_DATE); }

        /// <summary>
        /// A new pen of that colour and width with the dash style of the line style index.
        /// </summary>
        public static System.Drawing.Pen CreateLinePen(System.Drawing.Color color, int width, int style) { return Utils.ApplyLineStyle(new System.Drawing.Pen(color, width), style); }

        /// <summary>The value rounded to the nearest multiple of the increment, as RoundToNearestStep; a non-positive increment leaves it.</summary>
        public static decimal RoundToIncrement(decimal value, decimal increment)
        {
            if (increment <= 0m)
                return value;
            return Math.Round(value / increment, MidpointRounding.AwayFromZero) * increment;
        }

        /// <summary>A date in the user's date format.</summary>
        public static string FormatDate(DateTime value) { return value.ToString(Utils.getDateFormat()); }

        /// <summary>
        /// A date picker's upper bound kept within what a picker accepts (DateTimePicker.MaximumDateTime;
        /// a later MaxDate throws).
        /// </summary>
        public static DateTime NormalizeMaxDate(DateTime maxDate)
        {
            return maxDate > System.Windows.Forms.DateTimePicker.MaximumDateTime ? System.Windows.Forms.DateTimePicker.MaximumDateTime : maxDate;
        }

        /// <summary>A date and time in the user's date-time format (the model overview's creation date column).</summary>
        public static string FormatDateTimeFromMillis(DateTime value) { return value.ToString(Utils.getDateTimeFormat()); }

        /// <summary>
        /// The confirmation settings under the names the orders and positions panels pass by ref to
        /// their "do not ask again" check boxes: cancelling orders, reversing positions.
        /// </summary>
        public static ref bool ConfirmOrderCanceling => ref Utils.confirmOrderCancel;

        public static ref bool needUseOrderPopupRouting => ref Utils.confirmReversePosition;

        /// <summary>The positions panel's general confirmation (the "show confirmations" setting).</summary>
        public static ref bool ShowConfirmation => ref Utils.isShowConfirms;

        /// <summary>The confirmations of changing an order or a position's SL/TP (the "confirm order change" setting):
        /// the modify screens and the orders panel's execute-at-market question.</summary>
        public static ref bool AskConfirmation => ref Utils.confirmOrderChange;

        public static ref bool ShowWarningsSetting => ref Utils.confirmOrderChange;

        public static ref bool ConfirmOnExecuteAtMarket => ref Utils.confirmOrderChange;


        public static DateTime Today() { return Utils.ServerTime.Date; }

        public static void LogWarn(string text) { Utils.WriteLogLine("WARN", text); }

        /// <summary>Ask before a trading idea is deleted (the dialog's "don't ask again" clears it).</summary>
        public static bool ConfirmIdeaDeletion = true;

        /// <summary>Ask before the order of a trading idea is placed (the dialog's "don't show again" clears it).</summary>
        public static bool ShowIdeaOrderConfirmation = true;

        /// <summary>
        /// How many back-tests the strategy optimizer runs side by side: one a processor, as the
        /// script agents it runs them on are allowed one a processor, unless the client that
        /// started the script agent gave its own count (SetThreadCount).
        /// </summary>
        public static int GetThreadCount() { return threadCount; }

        public static void SetThreadCount(int count) { threadCount = count; }

        private static int threadCount = Environment.ProcessorCount;

        /// <summary>The keys of the "/key:value" arguments a process of the program is started with ("/wd:", its working directory).</summary>
        public enum CommandLineKey
        {
            WorkingDirectory
        }

        /// <summary>The arguments of a known key, with the text after the key's colon as their values.</summary>
        public static System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<CommandLineKey, string>> ParseCommandLineArgs(string[] args)
        {
            var pairs = new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<CommandLineKey, string>>();
            foreach (string arg in args)
            {
                if (arg != null && arg.StartsWith("/wd:", StringComparison.OrdinalIgnoreCase))
                {
                    pairs.Add(new System.Collections.Generic.KeyValuePair<CommandLineKey, string>(CommandLineKey.WorkingDirectory, arg.Substring(4)));
                }
            }
            return pairs;
        }

        /// <summary>
        /// A copy of the image drawn with the given opacity (0 transparent .. 1 opaque), as the
        /// buttons draw their disabled images; null for no image.
        /// </summary>
        public static System.Drawing.Image SetImageOpacity(System.Drawing.Image image, float opacity)
        {
            if (image == null)
                return null;
            System.Drawing.Bitmap result = new System.Drawing.Bitmap(image.Width, image.Height);
            System.Drawing.Imaging.ColorMatrix matrix = new System.Drawing.Imaging.ColorMatrix();
            matrix.Matrix33 = opacity;
            using (System.Drawing.Imaging.ImageAttributes attributes = new System.Drawing.Imaging.ImageAttributes())
            using (System.Drawing.Graphics graphics = System.Drawing.Graphics.FromImage(result))
            {
                attributes.SetColorMatrix(matrix, System.Drawing.Imaging.ColorMatrixFlag.Default, System.Drawing.Imaging.ColorAdjustType.Bitmap);
                graphics.DrawImage(image, new System.Drawing.Rectangle(0, 0, image.Width, image.Height), 0, 0, image.Width, image.Height, System.Drawing.GraphicsUnit.Pixel, attributes);
            }
            return result;
        }

        public static DateTime GetLocalNow() { return DateTime.Now; }

        /// <summary>The program setting "chartMouseWheelAction": whether the wheel zooms the chart with or without Shift.</summary>
        public static ChartStyles.WheelZoomMode chartMouseWheelAction = ChartStyles.WheelZoomMode.WithoutShift;

        /// <summary>The process is the script IDE (its application is the code trade application).</summary>
        public static bool IsBuilderApplication => global::TradeHistory.TradeApplication.Instance is global::TradeHistory.CodeTradeApplication;

        /// <summary>Set while the settings screen applies its settings.</summary>
        public static bool IsApplyingSettings;

        /// <summary>
        /// The http address of a connection's server (host[:port]): an address without a scheme
        /// gets "http://", as VendorServices' requests do (they switch to https for SSL).
        /// </summary>
        public static string ConvertServerToHttpInvariant(string server)
        {
            if (string.IsNullOrEmpty(server))
                return server;
            string address = server.Trim();
            if (address.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || address.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
                return address;
            return "http://" + address;
        }

        /// <summary>The program's folder, ending with a separator (names are appended to it).</summary>
        public static string GetTalnoNorPath()
        {
            string folder = global::Charting.AppConfig.ApplicationFolder ?? string.Empty;
            return folder.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()) ? folder : folder + System.IO.Path.DirectorySeparatorChar;
        }

        public static bool IsWinOS() { return Environment.OSVersion.Platform == PlatformID.Win32NT; }

        /// <summary>The program runs on Mono (the account performance series skips its server permission check there).</summary>
        public static readonly bool isRunningOnMono = Type.GetType("Mono.Runtime") != null;

        /// <summary>
        /// A number stored as text with "." as the decimal point, whatever the user's culture.
        /// </summary>
        public static double ConvertToDoubleWithInvariantCulture(string text)
        {
            return double.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// A whole quantity stored as text; throws FormatException on anything else.
        /// </summary>
        public static long ParseLongHard(string text)
        {
            return long.Parse(text.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture);
        }

        private static TradeHistory.NumberFormatter wholeNumberFormatter;

        /// <summary>
        /// The order tables' formatter of whole numbers (quantities, counts): Format(long) gives the
        /// number with the user's group separators and no decimals (NumberFormatter.FormatLong). One
        /// instance of its own, so no panel's SetPrefix/SetDecimals reaches it through GetNumberFormatter.
        /// </summary>
        public static TradeHistory.NumberFormatter QuantityFormat
        {
            get { return wholeNumberFormatter ?? (wholeNumberFormatter = new TradeHistory.NumberFormatter()); }
        }

        /// <summary>The "no date yet" value of the tables and the high/low list (DateTime.MinValue).</summary>
        public static readonly DateTime MinDate = DateTime.MinValue;

        public static DateTime GetEmptyDate() { return DateTime.MinValue; }
    }
}
