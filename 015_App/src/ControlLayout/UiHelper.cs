/*
 * Collects static WinForms helpers for a trading UI. The static constructor wires callbacks into
 * Utils, VendorServices and the localization image loaders, so lower layers reach themes, sounds,
 * image loading and vendor checks through this class. The other members fill and select combo box
 * items, configure numeric editors from an instrument's tick and lot rules, open help links, mark
 * validation errors, and load SVG images at a requested size. They also probe vendor assemblies in
 * a separate AppDomain, read the installed version, and refresh open chart and balance forms when
 * instruments change. Shared state lives in static fields, and MainInvokeControl should be
 * assigned before instrument updates arrive, because the balance refresh dereferences MainControl.
 */
namespace ControlLayout
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Security.Policy;
    using System.Text.RegularExpressions;
    using System.Windows.Forms;
    using Microsoft.Win32;
    using Svg;
    using App.Sounds;
    using App.Trading.Ui;
    using AppPaths;
    using BrokerModels;
    using ChartEngine;
    using CollectionUtils;
    using com.TalnoNor.Trading;
    using com.TalnoNor.Trading.cache;
    using com.TalnoNor.Trading.controls.AdvancedStyle;
    using com.TalnoNor.Trading.util;
    using Depth;
    using Dispatching;
    using FastTrading;
    using Forms2;
    using ClientSession = Charting.AppContext;
    using RenderingTools;
    using LorbeVik.Cache.Instruments;
    using ThreadTimerHelper = Dialogs.UiInvoker;
    using AdvancedNumericInterval = AdvancedControls.NumericInterval;
    using VariableTickSizeInstrument = Trading.Orders.IInstrument;
    using AssemblyLoader = TradeHistory.AssemblyLoader;
    using ChartAction = Charting.ChartAction;
    using ChartActionType = Charting.ChartActionType;

    public static class UiHelper
    {
        /// <summary>
        /// The font is read from the theme once, at type initialization, so later theme font
        /// changes do not reach the delete label.
        /// </summary>
        private static System.Drawing.Font labelFont = ThemeManager.GetInstance().GetFonts().DefaultFont;
        /// <summary>
        /// This border pen is created once and shared by every label drawn through AddDeleteLabel.
        /// </summary>
        private static Pen labelBorderPen = new Pen(Color.FromArgb(0xff, 170, 0x27));
        /// <summary>
        /// When this delegate is set, both help methods hand it the resolved address instead of
        /// launching it through the shell.
        /// </summary>
        public static Action<string> HelpLinkHandler;
        /// <summary>
        /// The MainInvokeControl setter clears this whenever it assigns a non-null control.
        /// </summary>
        public static Control LastInvokeControl = null;
        /// <summary>
        /// This is the backing field of MainInvokeControl; assigning it directly stores the control
        /// but skips the invoker setup that the property setter performs.
        /// </summary>
        public static Control MainControl = null;
        private static LineStyleSet chartStyleSettings;

        /// <summary>
        /// The static constructor runs once, before the first use of UiHelper, so none of the
        /// callbacks below exist until something touches this class.
        /// </summary>
        static UiHelper()
        {
            // The Utils completion callback pumps the Windows message queue.
            Utils.OnCompleted = () => Application.DoEvents();
            // Utils gets a factory that builds a NumericPreset, passing every argument through in
            // the same order.
            Utils.FormatterFunc = (id, description, localize, minimum, maximum, decimalPlaces, increment, roundToValue, btnImage, getResource) => new AdvancedControls.NumericPreset(id, description, localize, minimum, maximum, decimalPlaces, increment, roundToValue, btnImage, getResource);
            Utils.BoolCallback = (isHieroglyphStyle) => ThemeManager.GetInstance().SetHieroglyphStyle(isHieroglyphStyle);
            // The color provider and the back color provider below both return the same theme
            // chart-tools color.
            Utils.ColorProvider = () => ThemeManager.GetInstance().ActiveTheme.Colors.Chart_ToolsDefaultColor;
            Utils.FontProvider = () => ThemeManager.GetInstance().GetFonts().DefaultFont;
            Utils.BackColorProvider = () => ThemeManager.GetInstance().ActiveTheme.Colors.Chart_ToolsDefaultColor;
            // Every bitmap routed through Utils.BitmapTransformer gets the delete label drawn on
            // it, or comes back null if drawing throws.
            Utils.BitmapTransformer = delegate (Bitmap bmp) {
                return AddDeleteLabel(bmp);
            };
            // Clearing the cached culture data when the system clock changes makes later
            // formatting read fresh culture and time zone information.
            Microsoft.Win32.SystemEvents.TimeChanged += delegate (object sender, EventArgs obj) {
                CultureInfo.CurrentCulture.ClearCachedData();
            };
            VendorServices.CheckAssemblies = (assemlyStorage, vendorBaseType, filesInfo) => CheckVendorAssemblies(assemlyStorage, vendorBaseType, filesInfo);
            // File-name callbacks play the named sound, passing false as the second argument.
            Utils.StringCallback = (fileName) => SoundManager.PlayFile(fileName, false);
            // Three loaders are registered: a size-aware loader for any file type, an SVG loader
            // at natural size, and an SVG loader scaled to a given size.
            Charting.Localization2.SetImageLoaders(new Func<string, Size, Image>(LoadImageFile), new Func<string, Bitmap>(LoadSvgFromPath), new Func<string, Size, Bitmap>(LoadSvgBitmap));
            // Instrument update notifications refresh the open chart panels and then the balance
            // panels for those instruments.
            Utils.InstrumentsUpdatedHandler = instrumentDescriptions => RefreshChartsSpotAgentPriceSource(instrumentDescriptions);
        }

        /// <summary>
        /// Has an empty body, so calling it has no effect.
        /// </summary>
        public static void Noop()
        {
        }

        /// <summary>
        /// An item counts as visible only by its text: it is hidden when the text equals the
        /// localizer's hidden marker, and its Visible property is not consulted.
        /// </summary>
        public static bool IsMenuItemVisible(this System.Windows.Forms.ToolStripMenuItem item)
        {
            return item.Text != Localizer.HiddenMarker;
        }

        /// <summary>
        /// Draws the delete label in the bitmap's top-right corner, 4 pixels from the right edge,
        /// with 10 pixels of padding around the text. For example, a 40-pixel text on a 200-pixel
        /// bitmap gives a label from x = 146 with width 50. The bitmap is changed in place and
        /// returned, or null is returned if drawing fails.
        /// </summary>
        /// <summary>
        /// The text of the label (the chart trade label's "delete" mark), in the current language.
        /// </summary>
        private static string DeleteLabelText
        {
            // The key is translated on every access, so the label follows whatever language is
            // current when it is drawn; AddDeleteLabel reads it twice, once to measure and once to
            // draw.
            get { return Charting.Localization2.Translate("TemplateElement.ChartTradeLabel.Text.DeleteObject"); }
        }

        private static Bitmap AddDeleteLabel(Bitmap bmp)
        {
            try
            {
                Graphics g = Graphics.FromImage(bmp);
                // The measured width is truncated to whole pixels before it is used in the
                // rectangle arithmetic.
                int num2 = (int)g.MeasureString(DeleteLabelText, labelFont).Width;
                Rectangle rect = new Rectangle();
                // If the text is wider than the bitmap minus 14 pixels, X becomes negative and the
                // left part of the label falls outside the bitmap.
                rect.X = bmp.Width - num2 - 4 - 10;
                rect.Width = num2 + 10;
                rect.Y = 1;
                // The height is fixed at 13 pixels starting at row 1, whatever the font size.
                rect.Height = 13;
                ThemeManager.DrawGradientRoundedPanel(g, rect, 4, "", Color.FromArgb(0xff, 250, 0xd4), Color.FromArgb(0xff, 0xd4, 80), Color.Black, labelBorderPen, false, null, null, false, false);
                // The text is drawn into the same rectangle with typographic format and near
                // alignment, so it starts at the panel's left edge and the 10 spare pixels sit on
                // the right.
                g.DrawString(DeleteLabelText, labelFont, Brushes.Black, (RectangleF)rect, StringFormat.GenericTypographic);
                g.Dispose();
                return bmp;
            }
            catch
            {
                // Any failure while drawing makes the transformer return null, so callers of
                // BitmapTransformer must handle a null bitmap.
                return null;
            }
        }

        /// <summary>
        /// Scans the items in order and selects the first ComboItem whose value matches, either by
        /// reference or by ToString text; a null value selects the first ComboItem whose own value
        /// is null. It returns false and leaves the selection unchanged when nothing matches. Items
        /// that are not ComboItem are skipped.
        /// </summary>
        public static bool SelectComboItem(AdvancedComboBox combo, object value)
        {
            for (int i = 0; i < combo.Items.Count; i++)
            {
                Utils.ComboItem item = combo.Items[i] as Utils.ComboItem;
                if (((item != null) && (value != null)) && (item.value != null))
                {
                    // For boxed values, == on object compares references, so the ToString
                    // comparison does the real matching: an int 5 matches an item whose value is
                    // the string "5", because both print as "5".
                    if ((item.value == value) || (value.ToString() == item.value.ToString()))
                    {
                        combo.SelectedIndex = i;
                        return true;
                    }
                }
                else if ((((value == null) && (item != null)) && ((value == null) && (item.value == null))))
                {
                    combo.SelectedIndex = i;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Unlike the AdvancedComboBox overload, this one has no null branch, so a null value never
        /// selects anything and the method returns false.
        /// </summary>
        public static bool SelectComboItem(System.Windows.Forms.ComboBox combo, object value)
        {
            for (int i = 0; i < combo.Items.Count; i++)
            {
                Utils.ComboItem item = combo.Items[i] as Utils.ComboItem;
                if (((item != null) && (value != null)) && (item.value != null))
                {
                    if ((item.value == value) || (value.ToString() == item.value.ToString()))
                    {
                        combo.SelectedIndex = i;
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the selected item itself when it is already a T; otherwise it returns the value
        /// of a selected ComboItem when that value is a T. A null combo box or any other case
        /// yields default(T). When T is ComboItem, the first check always wins.
        /// </summary>
        public static T GetSelectedValue<T>(AdvancedComboBox combobox)
        {
            if (combobox == null)
            {
                return default(T);
            }
            if (combobox.SelectedItem is T)
            {
                return (T)combobox.SelectedItem;
            }
            Utils.ComboItem selectedItem = combobox.SelectedItem as Utils.ComboItem;
            if ((selectedItem != null) && (selectedItem.value is T))
            {
                return (T)selectedItem.value;
            }
            return default(T);
        }

        /// <summary>
        /// Adds one ComboItem per enum name, with the name as text and the parsed member as value.
        /// Existing items are not cleared, so repeated calls add duplicates. Alias names parse to
        /// the same value, so they give several items with equal values.
        /// </summary>
        public static void FillComboWithEnum<T>(AdvancedComboBox combobox) where T: Enum
        {
            if (combobox == null)
            {
                return;
            }
            foreach (string str in Enum.GetNames(typeof(T)))
            {
                T element = (T)Enum.Parse(typeof(T), str);
                combobox.Items.Add(new Utils.ComboItem(str, element));
            }
        }

        /// <summary>
        /// Iterates the enum values rather than the names and uses the converter's text. A
        /// converter result that is null, empty or "#hidden#" leaves that member out. A null
        /// converter falls back to the name-based overload.
        /// </summary>
        public static void FillComboWithEnum<T>(AdvancedComboBox combobox, Func<T, string> textConverter) where T: Enum
        {
            if (combobox != null)
            {
                if (textConverter == null)
                {
                    FillComboWithEnum<T>(combobox);
                }
                else
                {
                    foreach (object obj2 in Enum.GetValues(typeof(T)))
                    {
                        string text = textConverter((T)obj2);
                        if (!string.IsNullOrEmpty(text) && (text != "#hidden#"))
                        {
                            combobox.Items.Add(new Utils.ComboItem(text, obj2));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Clears the current intervals, then rebuilds them from the instrument's variable tick
        /// list, using the numeric's current Maximum as the top of the last interval. When no
        /// intervals can be built, the numeric keeps no intervals and its Minimum stays unchanged.
        /// </summary>
        public static void ApplyNumericIntervals(AdvancedNumeric numeric, IInstrument instrument)
        {
            if (numeric != null)
            {
                if (numeric.Intervals.Count > 0)
                {
                    numeric.Intervals.Clear();
                }
                List<AdvancedNumericInterval> advancedNumericInterval = BuildNumericIntervals(instrument, numeric.Maximum);
                if (advancedNumericInterval != null)
                {
                    ApplyNumericIntervals(numeric, advancedNumericInterval);
                }
            }
        }

        /// <summary>
        /// Copies the intervals in list order, then sets Minimum to the first interval's lower
        /// bound, so that bound should be the lowest one. A null or empty list clears the intervals
        /// without touching Minimum.
        /// </summary>
        public static void ApplyNumericIntervals(AdvancedNumeric numeric, List<AdvancedNumericInterval> advancedNumericInterval)
        {
            if (numeric != null)
            {
                if ((numeric != null) && (numeric.Intervals.Count > 0))
                {
                    numeric.Intervals.Clear();
                }
                if (advancedNumericInterval != null)
                {
                    for (int i = 0; i < advancedNumericInterval.Count; i++)
                    {
                        numeric.Intervals.Add(advancedNumericInterval[i]);
                    }
                    if (numeric.Intervals.Count > 0)
                    {
                        numeric.Minimum = numeric.Intervals[0].LowerBound;
                    }
                }
            }
        }

        /// <summary>
        /// Needs an instrument with at least two variable ticks, otherwise it returns null. Tick 0
        /// is always skipped, and each later tick becomes one right-open interval stepping by its
        /// point size. Example: ticks t0, {left 0, right 10, point 0.01} and {left 10, right
        /// anything, point 0.05} with maximum 1000 give [0.01, 10) with step 0.01 and [10, 1000)
        /// with step 0.05.
        /// </summary>
        public static List<AdvancedNumericInterval> BuildNumericIntervals(IInstrument instrument, decimal maximum)
        {
            VariableTickSizeInstrument instrument2 = instrument as VariableTickSizeInstrument;
            if ((instrument2 == null) || ((instrument2.VariableTickList == null) || (instrument2.VariableTickList.Count <= 1)))
            {
                return null;
            }
            List<AdvancedNumericInterval> list = new List<AdvancedNumericInterval>();
            for (int i = 1; i < instrument2.VariableTickList.Count; i++)
            {
                VariableTick tick = instrument2.VariableTickList[i];
                // A zero left border is replaced by the point size, so the first interval starts
                // at one step above zero rather than at zero.
                decimal minimum = (tick.LeftBorder == 0.0) ? ((decimal)tick.PointSize) : ((decimal)tick.LeftBorder);
                // The last tick's right border is ignored, and the caller's maximum closes the
                // final interval.
                decimal num3 = ((i + 1) == instrument2.VariableTickList.Count) ? maximum : ((decimal)tick.RightBorder);
                decimal increment = (decimal)tick.PointSize;
                AdvancedNumericIntervalType type = AdvancedNumericIntervalType.RightOpen;
                // The number of decimal places comes from Utils.CountDecimals applied to the step,
                // with 0x14 passed as its second argument.
                int decimalPlaces = Utils.CountDecimals(increment, 0x14);
                list.Add(new AdvancedNumericInterval(minimum, num3, increment, decimalPlaces, type));
            }
            return list;
        }

        /// <summary>
        /// Searches depth first. For each menu item that has children, the children are searched
        /// before the item's own tag is tested, so a matching descendant wins over a matching
        /// parent. Tags are compared as strings with ordinal equality, and non-string tags never
        /// match.
        /// </summary>
        public static System.Windows.Forms.ToolStripMenuItem FindMenuItemByTag(ToolStripItemCollection subCommands, string commandId)
        {
            for (int i = 0; i < subCommands.Count; i++)
            {
                System.Windows.Forms.ToolStripMenuItem subItem = subCommands[i] as System.Windows.Forms.ToolStripMenuItem;
                if ((subItem != null) && (subItem.DropDownItems.Count > 0))
                {
                    subItem = FindMenuItemByTag(subItem.DropDownItems, commandId);
                    if (subItem != null)
                    {
                        return subItem;
                    }
                }
                // A failed nested search leaves subItem null, so this restores the current item,
                // letting its own tag still be tested.
                if (subItem == null)
                {
                    subItem = subCommands[i] as System.Windows.Forms.ToolStripMenuItem;
                }
                if (((subItem != null) && (subItem.Tag is string)) && (((string)subItem.Tag) == commandId))
                {
                    return subItem;
                }
            }
            return null;
        }

        /// <summary>
        /// The help of the brand (its BRANDING_NET_HELP rule, a web address) opens in the browser,
        /// or through HelpLinkHandler when one is set; no local help file ships with the program.
        /// Failures are logged rather than thrown.
        /// </summary>
        public static void OpenHelpTopic(Control parent, string topic)
        {
            // Every call opens the same brand help address, and nothing happens when that address
            // is empty.
            try
            {
                string helpUrl = HelpUrl;
                if (!string.IsNullOrEmpty(helpUrl))
                {
                    if (HelpLinkHandler != null)
                    {
                        HelpLinkHandler(helpUrl);
                    }
                    else
                    {
                        // With UseShellExecute set, the operating system opens the address with
                        // its default handler.
                        Process.Start(new ProcessStartInfo(helpUrl) { UseShellExecute = true });
                    }
                }
            }
            catch (Exception exception)
            {
                // Only the exception message is logged, and the stack trace is dropped.
                Utils.Log("error in utils.help()", new object[] { exception.Message });
            }
        }

        /// <summary>
        /// The brand's help address (empty when the brand has none).
        /// </summary>
        private static string HelpUrl
        {
            // A null address from the trade manager becomes an empty string, so callers test it
            // with IsNullOrEmpty.
            get { return Charting.ActiveTradeManager.GetNetHelpUrl() ?? ""; }
        }

        public static void OpenHelpLink(string code)
        {
            if (!string.IsNullOrEmpty(code))
            {
                if (Regex.IsMatch(code, @"^((https?://)|(www\.)|(kb://))"))
                {
                    try
                    {
                        string str = code.Trim();
                        if (str.StartsWith("kb://"))
                        {
                            if (string.IsNullOrEmpty(HelpUrl))
                            {
                                return;
                            }
                            str = str.Replace("kb://", HelpUrl.TrimEnd(new char[] { '/' }) + "/");
                        }
                        if (HelpLinkHandler != null)
                        {
                            HelpLinkHandler(str);
                        }
                        else
                        {
                            Process.Start(new ProcessStartInfo(str) { UseShellExecute = true });
                        }
                    }
                    catch
                    {
                    }
                }
                else
                {
                    Utils.Log("help wrong link: " + code, new object[0]);
                }
            }
        }

        /// <summary>
        /// The setter stores the control and, when it is non-null, installs a new global UiInvoker
        /// built from that control's InvokeRequired, BeginInvoke, Invoke and CreateGraphics.
        /// Assigning null only clears the field, and the previously installed invoker stays in
        /// place. The lambdas capture the control, so the invoker holds a reference to it.
        /// </summary>
        public static Control MainInvokeControl
        {
            get
            {
                return MainControl;
            }
            set
            {
                MainControl = value;
                if (value != null)
                {
                    LastInvokeControl = null;
                    ThreadTimerHelper.BeginInvokeHandler beginInvoke = new ThreadTimerHelper.BeginInvokeHandler(value.BeginInvoke);
                    ThreadTimerHelper.InvokeHandler invoke = new ThreadTimerHelper.InvokeHandler(value.Invoke);
                    ThreadTimerHelper.SetInstance(new ThreadTimerHelper(() => value.InvokeRequired, beginInvoke, invoke, delegate {
                        return value.CreateGraphics();
                    }));
                }
            }
        }

        /// <summary>
        /// The error mark shown beside a control whose value failed validation.
        /// </summary>
        private static readonly ErrorProvider ValidationErrors = new ErrorProvider { BlinkStyle = ErrorBlinkStyle.NeverBlink };

        /// <summary>
        /// Ignores arguments that are not a Control. A failed validation sets the translated error
        /// text, adding ": " and the detail when one is given; a passed validation sets an empty
        /// error, which removes the mark. AdvancedTextBox controls also switch to the Error or OK
        /// state. One shared ErrorProvider serves every control.
        /// </summary>
        public static void ApplyValidationState(object control, bool lastValidation, string lastValidationError)
        {
            Control control2 = control as Control;
            if (control2 != null)
            {
                if (!lastValidation)
                {
                    string message = Charting.Localization2.Translate("Validator.Value not correct");
                    ValidationErrors.SetError(control2, string.IsNullOrEmpty(lastValidationError) ? message : message + ": " + lastValidationError);
                    if (control2 is AdvancedTextBox)
                    {
                        ((AdvancedTextBox)control2).SetTextBoxState(AdvancedTextBoxState.Error, null, false);
                    }
                }
                else
                {
                    ValidationErrors.SetError(control2, "");
                    if (control2 is AdvancedTextBox)
                    {
                        ((AdvancedTextBox)control2).SetTextBoxState(AdvancedTextBoxState.OK, null, false);
                    }
                }
            }
        }

        /// <summary>
        /// Keeps the start and end of the text and puts "..." in the middle, estimating the cut
        /// from the average character width rather than measuring again. Example: 20 characters
        /// measuring 200 pixels with a limit of 100 give a char width of 200/20+1 = 11 and a
        /// removal count of (200-50)/11+1 ≈ 14.6. The first 2 characters are kept, "..." is added,
        /// and the text resumes at index 17.
        /// </summary>
        public static string TruncateText(string InString, int MaxShowSize, Font font)
        {
            string str = "";
            Size size = TextRenderer.MeasureText(InString, font);
            if (size.Width > MaxShowSize)
            {
                // The width-by-length division is integer division, so the estimate is the floor
                // of the average character width, plus one.
                double num = (size.Width / InString.Length) + 1;
                // Only half the limit is subtracted here, so the result is not guaranteed to fit
                // within MaxShowSize.
                double num2 = (((size.Width - (MaxShowSize / 2)) / num) + 1.0);
                str = InString.Substring(0, (int)((InString.Length / 2) - (num2 / 2.0))) + "..." + InString.Substring((int)((InString.Length / 2) + (num2 / 2.0)));
            }
            else
            {
                str = InString;
            }
            return str;
        }

        public static bool Is64Bit
        {
            get
            {
                // Reports the bitness of the running process, not of the operating system.
                return Environment.Is64BitProcess;
            }
        }

        /// <summary>
        /// Creates a temporary AppDomain that shares this assembly's directory and the current
        /// evidence, then loads each file there through an AssemblyLoader proxy. A file counts as a
        /// vendor only if one of its exported types derives directly from vendorBaseType. Matching
        /// files are loaded again into the current domain and stored under each vendor name they
        /// declare. Files that fail to load are skipped, and any other error is written to the
        /// console.
        /// </summary>
        private static void CheckVendorAssemblies(Dictionary<string, Assembly> assemlyStorage, Type vendorBaseType, FileInfo[] filesInfo)
        {
            try
            {
                AppDomainSetup info1 = new AppDomainSetup();
                info1.ApplicationBase = new System.IO.FileInfo(Assembly.GetExecutingAssembly().Location).Directory.FullName;
                Evidence securityInfo = AppDomain.CurrentDomain.Evidence;
                AppDomain sandBoxAppDomain = AppDomain.CreateDomain(Guid.NewGuid().ToString(), securityInfo, info1);
                Type type = typeof(AssemblyLoader);
                AssemblyLoader assemblyLoader = (AssemblyLoader)sandBoxAppDomain.CreateInstanceAndUnwrap(type.Assembly.FullName, type.FullName);
                foreach (FileInfo fileInfo in filesInfo)
                {
                    try
                    {
                        Assembly testingAssembly = assemblyLoader.LoadAssembly(fileInfo.FullName);
                        bool assemblyContainsVendor = false;
                        foreach (Type prop in testingAssembly.ExportedTypes)
                        {
                            // Only direct subclasses count, because BaseType is compared for
                            // equality, so a type two levels below vendorBaseType is not detected.
                            if (prop.BaseType == vendorBaseType)
                            {
                                assemblyContainsVendor = true;
                                break;
                            }
                        }
                        if (!assemblyContainsVendor)
                        {
                            continue;
                        }
                        // The file is loaded again with LoadFrom so the stored assembly belongs to
                        // the current domain.
                        testingAssembly = Assembly.LoadFrom(fileInfo.FullName);
                        string[] vendors = VendorServices.GetVendorNames(testingAssembly);
                        if (vendors != null)
                            foreach (var vendor in vendors)
                                if (!assemlyStorage.ContainsKey(vendor))
                                    assemlyStorage.Add(vendor, testingAssembly);


                    }
                    catch (Exception)
                    {
                        // ignore wrong assemblies
                    }
                }

                // kill domain
                if (sandBoxAppDomain != null)
                {
                    // The unload is reached only if nothing outside the per-file handler throws;
                    // an earlier failure jumps to the outer catch, and the domain stays loaded.
                    AppDomain.Unload(sandBoxAppDomain);
                }
            }
            catch (Exception exception)
            {
                Console.WriteLine("VendorServices error: " + exception.Message);
            }
        }

        /// <summary>
        /// Returns the entry assembly's version unless an updater.ini file sits beside the
        /// executable. In that case it reads the application and company names from the file and
        /// looks up a Version value under the current user's SOFTWARE key, then under Wow6432Node,
        /// and falls back to the assembly version. Any read or registry error also falls back to
        /// the assembly version.
        /// </summary>
        public static string GetApplicationVersion()
        {
            Version version = Assembly.GetEntryAssembly().GetName().Version;

            string actualVersion = null;
            string ftpFilePath = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location) + "\\updater.ini";
            if (!File.Exists(ftpFilePath))
            {
                return version.ToString();
            }

            try
            {
                string[] lines = File.ReadAllLines(ftpFilePath);
                string companyName = null;
                string appName = null;
                for (int i = 0; i < lines.Length; i++)
                {
                    if (lines[i].StartsWith("ApplicationName"))
                    {
                        // Later lines override earlier ones. For the line ApplicationName=Foo this
                        // yields Foo.
                        appName = lines[i].Substring("ApplicationName".Length).Trim().TrimStart('=');
                    }
                    if (lines[i].StartsWith("CompanyName"))
                    {
                        companyName = lines[i].Substring("CompanyName".Length).Trim().TrimStart('=');
                    }
                }

                if (!string.IsNullOrEmpty(appName) && !string.IsNullOrEmpty(companyName))
                {
                    // Registry.CurrentUser.ToString() yields the hive name, which forms the full
                    // key path that Registry.GetValue expects.
                    string registryPath = Registry.CurrentUser.ToString() + "\\SOFTWARE\\" + companyName + "\\" + appName + "\\";
                    string tempVersionFromRegistry = Registry.GetValue(registryPath, "Version", null) as string;
                    if (!string.IsNullOrEmpty(tempVersionFromRegistry))
                    {
                        actualVersion = tempVersionFromRegistry;
                    }
                    else
                    {
                        registryPath = Registry.CurrentUser.ToString() + "\\SOFTWARE\\Wow6432Node\\" + companyName + "\\" + appName + "\\";
                        tempVersionFromRegistry = Registry.GetValue(registryPath, "Version", null) as string;
                        if (!string.IsNullOrEmpty(tempVersionFromRegistry))
                        {
                            actualVersion = tempVersionFromRegistry;
                        }
                        else
                        {
                            actualVersion = version.ToString();
                        }
                    }
                }
            }
            catch
            {
                actualVersion = version.ToString();
            }
            return actualVersion;
        }

        /// <summary>
        /// Applies the limits to the inner numeric first, then lets the editor react through
        /// num_volume_ValueChanged with its initial value and lot-size flag. Any exception is
        /// logged rather than thrown.
        /// </summary>
        public static void ApplyNumericSettings(NumericEditor numericCtrl, IInstrument instrument, SessionSettings SessionSettings, Account account)
        {
            try
            {
                UiHelper.ApplyNumericSettings(numericCtrl.Numeric, instrument, SessionSettings, account);
                numericCtrl.num_volume_ValueChanged(instrument, numericCtrl.init_value, numericCtrl.lotsSizeChanged);
            }
            catch (Exception exception)
            {
                Utils.LogException(exception);
            }
        }

        /// <summary>
        /// Without an instrument or its data cache, the numeric becomes an integer field from 0 to
        /// 100000 with step 1. Otherwise the minimum, maximum and step come from the dealing
        /// limits, and the step is the lot step times the instrument type's QtyInc, or times 1 when
        /// there are no type settings. A null SessionSettings falls back to the application
        /// settings.
        /// </summary>
        public static void ApplyNumericSettings(AdvancedNumeric numericCtrl, IInstrument instrument, SessionSettings SessionSettings, Account account)
        {
            if (numericCtrl != null)
            {
                if ((instrument == null) || (instrument.DataCache == null))
                {
                    numericCtrl.DecimalPlaces = 0;
                    numericCtrl.Increment = decimal.One;
                    numericCtrl.Maximum = 100000M;
                    numericCtrl.Minimum = decimal.Zero;
                    numericCtrl.RoundToValue = decimal.Zero;
                }
                else
                {
                    if (SessionSettings == null)
                    {
                        SessionSettings = Charting.AppContext.Instance.GetSettings();
                    }
                    decimal num = (decimal)instrument.LotSize;
                    decimal minAmount = (decimal)Accesser.getMinDealAmount(instrument, account, Utils._CONST_DEALING_MODULE_BASE);
                    decimal num2 = (decimal)Accesser.getDealAmountMaximum(instrument, account, Utils._CONST_DEALING_MODULE_BASE);
                    decimal num3 = (decimal)global::Trading.Orders.LotLimits.GetLotStepDouble(instrument, ProductType.General) * ((instrument.getInstrumentTypeSettings() != null) ? instrument.getInstrumentTypeSettings().QtyInc : 1M);
                    // The integer from getMaxPartialDealAmount, which depends on the millions
                    // display flag, is used as the number of decimal places.
                    int num4 = Accesser.getMaxPartialDealAmount(instrument, SessionSettings.isShowVolumeInMillions(), Utils._CONST_DEALING_MODULE_BASE);
                    decimal amt = minAmount;
                    FastTradingAmountSet clientSettingsInstrumentFastTradingAmount = Charting.AppContext.Instance.GetSettings().getClientSettingsInstrumentFastTradingAmount().getClientSettingsInstrumentFastTradingAmountByLiquidity(instrument);
                    if (clientSettingsInstrumentFastTradingAmount != null)
                    {
                        // The start value is the smallest active fast-trading amount not below the
                        // minimum, or the minimum when there is none. Example: with active amounts
                        // 0.005, 0.5 and 1 and a minimum of 0.01, the start value is 0.5.
                        amt = clientSettingsInstrumentFastTradingAmount.GetAmounts().Where<FastTradingAmount>(l => l.IsActive() && ((decimal)l.GetAmount()) >= minAmount).Select<FastTradingAmount, decimal>(l => (decimal)l.GetAmount()).DefaultIfEmpty<decimal>(minAmount).Min();
                    }
                    decimal num7 = global::Trading.Orders.LotLimits.GetLotStepDecimal(instrument, ProductType.General);
                    // When volumes are not shown in millions, every amount is multiplied by the
                    // lot size; for example, a minimum of 0.01 with a lot size of 100000 becomes
                    // 1000.
                    if (!SessionSettings.isShowVolumeInMillions())
                    {
                        minAmount *= num;
                        num2 *= num;
                        num3 *= num;
                        amt *= num;
                        num7 *= num;
                    }
                    numericCtrl.DecimalPlaces = num4;
                    numericCtrl.Increment = num3;
                    numericCtrl.Maximum = num2;
                    numericCtrl.Minimum = minAmount;
                    numericCtrl.RoundToValue = num7;
                    // The value is set last, after the bounds and step are in place, through the
                    // numeric's SetNumericValue helper.
                    AdvancedNumeric.SetNumericValue(numericCtrl, amt);
                }
            }
        }

        private static void RefreshChartsSpotAgentPriceSource(List<InstrumentDescription> instrumentDescriptions)
        {
            RefreshChartsSpotAgentPriceSourceOnTercera(instrumentDescriptions);
            RefreshOpenAggregationBalanceOnForm(instrumentDescriptions);
        }

        /// <summary>
        /// Does nothing for an empty list. Otherwise it finds open forms whose ToString equals a
        /// fixed panel name and gathers their direct child ChartControls whose instrument
        /// description is in the list. It keeps the first chart for each unique key and sends each
        /// one a RefreshPriceSource action. Charts nested deeper than the form's own Controls
        /// collection are not searched.
        /// </summary>
        private static void RefreshChartsSpotAgentPriceSourceOnTercera(List<InstrumentDescription> instrumentDescriptions)
        {
            if (Enumerable.Any<InstrumentDescription>(instrumentDescriptions))
            {
                List<System.Windows.Forms.Form> source = Enumerable.ToList<System.Windows.Forms.Form>(Enumerable.Where<System.Windows.Forms.Form>(Enumerable.OfType<System.Windows.Forms.Form>(Application.OpenForms), form => form.ToString() == "NAME_TERCERACHART_PANEL"));
                if (Enumerable.Any<System.Windows.Forms.Form>(source))
                {
                    List<ChartControl> chartCollection = new List<ChartControl>();
                    foreach (System.Windows.Forms.Form form in source)
                    {
                        chartCollection.AddRange(Enumerable.Where<ChartControl>(ListConverter.CastItems<ChartControl>(Enumerable.ToList<Control>(Enumerable.OfType<Control>(form.Controls))), chart => ((chart.GetChartInstrument() != null) && instrumentDescriptions.Contains(chart.GetChartInstrument().InstrumentDescription))));
                    }
                    // Grouping by the chart's unique key makes each key receive one refresh, even
                    // when several panels hold the same chart.
                    chartCollection = Enumerable.ToList<ChartControl>(Enumerable.Select<IGrouping<string, ChartControl>, ChartControl>(Enumerable.GroupBy<ChartControl, string>(chartCollection, chart => chart.GetChartUniqueKey()), group => Enumerable.First<ChartControl>(group)));
                    ChartAction refreshAction = ChartAction.Create(ChartActionType.RefreshPriceSource, null, true);
                    chartCollection.ForEach(chart => chart.mMenu.ProcessAdvancedChartAction(refreshAction, false));
                }
            }
        }

        /// <summary>
        /// Finds open AggressorBalancePanel forms with a fixed name whose instrument is in the list
        /// and force-reloads them. It marshals through MainControl when called off the UI thread,
        /// so MainControl must already be set whenever such a panel exists. Invoke blocks until the
        /// reload has finished.
        /// </summary>
        private static void RefreshOpenAggregationBalanceOnForm(List<InstrumentDescription> instrumentDescriptions)
        {
            if (!Enumerable.Any<InstrumentDescription>(instrumentDescriptions))
            {
                return;
            }
            List<System.Windows.Forms.Form> source = Enumerable.ToList<System.Windows.Forms.Form>(Enumerable.Where<System.Windows.Forms.Form>(Enumerable.OfType<System.Windows.Forms.Form>(Application.OpenForms), form => form.ToString() == "NAME_AGGRESSOR_BALANCE_PANEL_NEW"));
            if (Enumerable.Any<System.Windows.Forms.Form>(source))
            {
                foreach (Positions.AggressorBalancePanel balancePanel in Enumerable.OfType<Positions.AggressorBalancePanel>(source))
                {
                    IInstrument instrument = balancePanel.getInstrument();
                    if ((instrument != null) && instrumentDescriptions.Contains(instrument.InstrumentDescription))
                    {
                        if (MainControl.InvokeRequired)
                        {
                            MainControl.Invoke(new Action(delegate {
                                balancePanel.ForceReload();
                            }));
                        }
                        else
                        {
                            balancePanel.ForceReload();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns true while trading is active; otherwise it shows the configuration error box and
        /// returns false.
        /// </summary>
        public static bool IsSettingsValid()
        {
            if (!Charting.AppContext.IsTrading() && !ShowConfigurationError())
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// ClientSession is an alias of Charting.AppContext, so this check behaves exactly like
        /// IsSettingsValid.
        /// </summary>
        public static bool IsSessionConfigValid()
        {
            if (!ClientSession.IsTrading() && !ShowConfigurationError())
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Shows a modal error box and always returns false, so callers can return its result
        /// directly.
        /// </summary>
        private static bool ShowConfigurationError()
        {
            MessageBox.Show("Application configuration file not exist or corrupted! \nTry to reinstall app.", "", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            return false;
        }

        /// <summary>
        /// The extension check is case sensitive, so ".SVG" goes to Image.FromFile, and the size
        /// argument applies only to SVG files. A missing SVG gives null, while Image.FromFile
        /// throws for a missing file and keeps the file locked until the image is disposed.
        /// </summary>
        public static System.Drawing.Image LoadImageFile(string filePath, Size size)
        {
            if (Path.GetExtension(filePath) == ".svg")
            {
                return LoadSvgBitmap(filePath, size);
            }
            return System.Drawing.Image.FromFile(filePath);
        }

        /// <summary>
        /// Loads the SVG and scales it to fit the given size, or returns null when the document
        /// cannot be found.
        /// </summary>
        public static Bitmap LoadSvgBitmap(string path, Size size)
        {
            SvgDocument svgDocument = GetSvgDocument(path);
            if (svgDocument != null)
            {
                return GetBitmap(svgDocument, size);
            }
            return null;
        }

        /// <summary>
        /// Loads the SVG and draws it at its own document size, or returns null when it cannot be
        /// found.
        /// </summary>
        public static Bitmap LoadSvgFromPath(string path)
        {
            SvgDocument svgDocument = GetSvgDocument(path);
            if (svgDocument != null)
            {
                return GetBitmap(svgDocument);
            }
            return null;
        }

        /// <summary>
        /// Draws SVG bytes at natural size; null or empty bytes, or bytes that fail to parse, give
        /// null.
        /// </summary>
        public static Bitmap LoadSvgFromBytes(byte[] svgImage)
        {
            SvgDocument svgDocument = GetSvgDocument(svgImage);
            if (svgDocument != null)
            {
                return GetBitmap(svgDocument);
            }
            return null;
        }

        /// <summary>
        /// Draws SVG bytes scaled to fit the given size, and returns null when parsing fails.
        /// </summary>
        public static Bitmap LoadSvgFromBytes(byte[] svgImage, Size size)
        {
            SvgDocument svgDocument = GetSvgDocument(svgImage);
            if (svgDocument != null)
            {
                return GetBitmap(svgDocument, size);
            }
            return null;
        }

        /// <summary>
        /// An existing file path is opened from disk; otherwise the path is treated as a resource
        /// name in the active theme. Null results when neither source exists, and parse errors from
        /// either source propagate to the caller.
        /// </summary>
        private static SvgDocument GetSvgDocument(string path)
        {
            if (string.IsNullOrEmpty(path))
                return null;
            SvgDocument result = null;
            if (File.Exists(path))
            {
                result = SvgDocument.Open(path);
            }
            else
            {
                var stream = ThemeManager.GetInstance().ActiveTheme.GetStream(path);
                if (stream != null)
                {
                    result = SvgDocument.Open<SvgDocument>(stream);
                }
            }
            return result;
        }

        /// <summary>
        /// Unlike the path overload, this one catches parse errors, logs them and returns null.
        /// </summary>
        private static SvgDocument GetSvgDocument(byte[] svgImage)
        {
            if (svgImage == null || svgImage.Length == 0) return null;
            try
            {
                using (MemoryStream ms = new MemoryStream(svgImage))
                {
                    return SvgDocument.Open<SvgDocument>(ms);
                }
            }
            catch (Exception)
            {
                Utils.Log("Failed to load image");
            }
            return null;
        }

        private static Bitmap GetBitmap(SvgDocument svgDocument)
        {
            if (null == svgDocument) return null;
            return svgDocument.Draw();
        }

        /// <summary>
        /// Scales the drawing to fit inside the target while keeping its aspect ratio, then centres
        /// it on a new canvas. Example: a 100x100 document into 32x16 has a target ratio of 2, not
        /// below 1, so it scales by height to 16x16 and is drawn at x = (32-16)/2 = 8, y = 0. Into
        /// 16x32 it scales by width and is drawn at y = 8.
        /// </summary>
        private static Bitmap GetBitmap(SvgDocument svgDocument, Size size)
        {
            if (null == svgDocument)
                return null;
            // An exact size match skips scaling and draws at the document's own size.
            if ((SvgUnit)size.Width == svgDocument.Width && (SvgUnit)size.Height == svgDocument.Height)
                return svgDocument.Draw();
            bool ratioSize = (float)size.Width / size.Height < (float)svgDocument.Width / (float)svgDocument.Height;
            double ratioDraw = ratioSize ? size.Width / (float)svgDocument.Width : size.Height / (float)svgDocument.Height;
            Bitmap dragImageOrigin = svgDocument.Draw((int)((float)svgDocument.Width * ratioDraw), (int)((float)svgDocument.Height * ratioDraw));
            // A new Bitmap of this size is 32-bit ARGB and starts transparent, so the margins left
            // by centring stay transparent.
            Bitmap dragImage = new Bitmap(size.Width, size.Height);
            using (Graphics ig = Graphics.FromImage(dragImage))
            {
                var x = ratioSize ? 0 : (size.Width - dragImageOrigin.Width) / 2;
                var y = ratioSize ? (size.Height - dragImageOrigin.Height) / 2 : 0;
                ig.DrawImage(dragImageOrigin, x, y);
            }
            return dragImage;
        }

        /// <summary>
        /// Holds a line-style set assigned by callers, and nothing here initializes it, so it reads
        /// null until set.
        /// </summary>
        public static LineStyleSet ChartStyleSettings
        {
            get
            {
                return chartStyleSettings;
            }
            set
            {
                chartStyleSettings = value;
            }
        }

        /// <summary>
        /// Builds 6 or 10 line styles. Each slot keeps a tool style key in Indices, the label
        /// looked up under that key in Names, and a GDI+ dash style. Key 1 is skipped, so slot 1
        /// holds key 2 and each later slot holds its number plus one. With all set, slots 5 to 7
        /// share DashDotDot and slots 8 and 9 share Solid with slot 0, so those slots differ only
        /// by index and name.
        /// </summary>
        public static LineStyleSet CreateChartStyleSettings(bool all)
        {
            int capacity = all ? 10 : 6;
            LineStyleSet property = new LineStyleSet();
            property.Names = new string[capacity];
            property.Labels = new string[capacity];
            property.DashStyles = new DashStyle[capacity];
            property.Indices = new int[capacity];
            property.Names[0] = (string)Charting.ChartToolLabels.ToolStyles[(0).ToString()];
            property.DashStyles[0] = DashStyle.Solid;
            property.Indices[0] = 0;
            property.Names[1] = (string)Charting.ChartToolLabels.ToolStyles[(2).ToString()];
            // DashStyle.Custom is assigned here without a dash pattern; any pattern has to be
            // supplied by whoever draws with this style.
            property.DashStyles[1] = DashStyle.Custom;
            property.Indices[1] = 2;
            property.Names[2] = (string)Charting.ChartToolLabels.ToolStyles[(3).ToString()];
            property.DashStyles[2] = DashStyle.Dot;
            property.Indices[2] = 3;
            property.Names[3] = (string)Charting.ChartToolLabels.ToolStyles[(4).ToString()];
            property.DashStyles[3] = DashStyle.Dash;
            property.Indices[3] = 4;
            property.Names[4] = (string)Charting.ChartToolLabels.ToolStyles[(5).ToString()];
            property.DashStyles[4] = DashStyle.DashDot;
            property.Indices[4] = 5;
            property.Names[5] = (string)Charting.ChartToolLabels.ToolStyles[(6).ToString()];
            property.DashStyles[5] = DashStyle.DashDotDot;
            property.Indices[5] = 6;
            if (all)
            {
                property.Names[6] = (string)Charting.ChartToolLabels.ToolStyles[(7).ToString()];
                property.DashStyles[6] = DashStyle.DashDotDot;
                property.Indices[6] = 7;
                property.Names[7] = (string)Charting.ChartToolLabels.ToolStyles[(8).ToString()];
                property.DashStyles[7] = DashStyle.DashDotDot;
                property.Indices[7] = 8;
                property.Names[8] = (string)Charting.ChartToolLabels.ToolStyles[(9).ToString()];
                property.DashStyles[8] = DashStyle.Solid;
                property.Indices[8] = 9;
                property.Names[9] = (string)Charting.ChartToolLabels.ToolStyles[(10).ToString()];
                property.DashStyles[9] = DashStyle.Solid;
                property.Indices[9] = 10;
            }
            // Labels hold the translated text of each name, filled after every name slot has been
            // set.
            for (int i = 0; i < property.Names.Length; i++)
            {
                property.Labels[i] = Charting.Localization2.Translate(property.Names[i]);
            }
            return property;
        }
    }
}
