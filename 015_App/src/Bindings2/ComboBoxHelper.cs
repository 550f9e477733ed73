using System;
using System.Collections;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.util;

namespace Bindings2
{
    /// <summary>
    /// The terminal's small window helpers: the control whose thread is the UI thread
    /// (UiThreadControl, set by the main form) and the form that owns dialogs; selecting and
    /// reading the value of a combo box whose items are Utils.ComboItem (or plain values);
    /// menu lookup by command id; header text drawing; the help pages.
    /// </summary>
    public static partial class ComboBoxHelper
    {
        /// <summary>The main form: work that must run on the UI thread is invoked on it.</summary>
        public static Control UiThreadControl { get; set; }

        /// <summary>The form that owns the dialogs (the login screen, then the main form).</summary>
        public static Form OwnerForm { get; set; }

        public static Control MainControl
        {
            get { return (Control)OwnerForm ?? UiThreadControl; }
        }

        /// <summary>The window the user works in now (Form.ActiveForm), as a message box takes it for its parent; null when the program has none.</summary>
        public static Control ActiveWindow
        {
            get { return Form.ActiveForm; }
        }

        #region Combo boxes

        private static IList ItemsOf(object combo)
        {
            AdvancedComboBox advanced = combo as AdvancedComboBox;
            if (advanced != null)
                return advanced.Items;
            ComboBox box = combo as ComboBox;
            if (box != null)
                return box.Items;
            ToolStripComboBox stripBox = combo as ToolStripComboBox;
            if (stripBox != null)
                return stripBox.Items;
            return null;
        }

        private static object SelectedItemOf(object combo)
        {
            AdvancedComboBox advanced = combo as AdvancedComboBox;
            if (advanced != null)
                return advanced.SelectedItem;
            ComboBox box = combo as ComboBox;
            if (box != null)
                return box.SelectedItem;
            ToolStripComboBox stripBox = combo as ToolStripComboBox;
            if (stripBox != null)
                return stripBox.SelectedItem;
            return null;
        }

        private static void SelectIndex(object combo, int index)
        {
            AdvancedComboBox advanced = combo as AdvancedComboBox;
            if (advanced != null)
            {
                advanced.SelectedIndex = index;
                return;
            }
            ComboBox box = combo as ComboBox;
            if (box != null)
            {
                box.SelectedIndex = index;
                return;
            }
            ToolStripComboBox stripBox = combo as ToolStripComboBox;
            if (stripBox != null)
                stripBox.SelectedIndex = index;
        }

        /// <summary>The value an item stands for: a ComboItem's value, else the item itself.</summary>
        public static object ValueOf(object item)
        {
            Utils.ComboItem comboItem = item as Utils.ComboItem;
            return comboItem != null ? comboItem.value : item;
        }

        private static bool SameValue(object a, object b)
        {
            if (a == null || b == null)
                return a == null && b == null;
            if (a.Equals(b))
                return true;
            // An enum value and its number (or its name) stand for the same item.
            if (a is Enum || b is Enum)
            {
                try
                {
                    return Convert.ToInt64(a) == Convert.ToInt64(b);
                }
                catch (Exception)
                {
                    return string.Equals(a.ToString(), b.ToString(), StringComparison.Ordinal);
                }
            }
            // A value given by its text (a font family by its name) stands for the item whose value shows that text.
            return b is string && string.Equals(a.ToString(), (string)b, StringComparison.Ordinal);
        }

        private static int IndexOfValue(object combo, object value)
        {
            IList items = ItemsOf(combo);
            if (items == null)
                return -1;
            for (int i = 0; i < items.Count; i++)
            {
                if (SameValue(ValueOf(items[i]), value))
                    return i;
            }
            return -1;
        }

        /// <summary>Selects the item with this value; false (and no change) when there is none.</summary>
        public static bool SelectValue(object combo, object value)
        {
            int index = IndexOfValue(combo, value);
            if (index < 0)
                return false;
            SelectIndex(combo, index);
            return true;
        }

        /// <summary>Selects the item with this value, or else the one with this text.</summary>
        public static void setComboBox(object combo, object value)
        {
            if (SelectValue(combo, value) || value == null)
                return;
            setComboText(combo, value.ToString());
        }

        /// <summary>Selects the item whose text is this text.</summary>
        public static void setComboText(object combo, string text)
        {
            IList items = ItemsOf(combo);
            if (items == null)
                return;
            for (int i = 0; i < items.Count; i++)
            {
                if (items[i] != null && string.Equals(items[i].ToString(), text, StringComparison.Ordinal))
                {
                    SelectIndex(combo, i);
                    return;
                }
            }
        }

        /// <summary>Selects this item (or the item with this value).</summary>
        public static void SelectItem(object combo, object item)
        {
            IList items = ItemsOf(combo);
            if (items == null)
                return;
            int index = items.IndexOf(item);
            if (index >= 0)
                SelectIndex(combo, index);
            else
                SelectValue(combo, item);
        }

        /// <summary>The combo has an item that stands for this value.</summary>
        public static bool IsValueInCombo(object combo, object value)
        {
            return IndexOfValue(combo, value) >= 0;
        }

        /// <summary>The selected item stands for this value.</summary>
        public static bool IsSelected(object combo, object value)
        {
            object selected = SelectedItemOf(combo);
            return selected != null && SameValue(ValueOf(selected), value);
        }

        /// <summary>The value of the selected item (default(T) when nothing is selected).</summary>
        public static T GetSelectedValue<T>(object combo)
        {
            object value = ValueOf(SelectedItemOf(combo));
            if (value == null)
                return default(T);
            if (value is T)
                return (T)value;
            if (typeof(T).IsEnum)
                return (T)Enum.ToObject(typeof(T), value);
            return (T)Convert.ChangeType(value, typeof(T));
        }

        /// <summary>Fills the combo with every value of the enum, each with the text the function gives.</summary>
        public static void FillEnum<T>(object combo, Func<T, string> text)
        {
            IList items = ItemsOf(combo);
            if (items == null)
                return;
            items.Clear();
            foreach (T value in Enum.GetValues(typeof(T)))
                items.Add(new Utils.ComboItem(text != null ? text(value) : value.ToString(), value));
        }

        // Filling with an enum's values under the hashed name the product catalogue's filter calls.
        public static void gfr<T>(object combo)
        {
            FillEnum<T>(combo, null);
        }

        #endregion

        #region Menus, drawing, help

        /// <summary>The menu item (searched through the sub-menus) whose Tag is this command id.</summary>
        public static ToolStripMenuItem GetMenuCommandById(ToolStripItemCollection items, object commandId)
        {
            if (items == null)
                return null;
            foreach (ToolStripItem item in items)
            {
                if (item is ToolStripMenuItem menuItem && item.Tag != null && SameValue(item.Tag, commandId))
                    return menuItem;
                ToolStripDropDownItem dropDown = item as ToolStripDropDownItem;
                if (dropDown != null && dropDown.HasDropDownItems)
                {
                    ToolStripMenuItem found = GetMenuCommandById(dropDown.DropDownItems, commandId);
                    if (found != null)
                        return found;
                }
            }
            return null;
        }

        /// <summary>Draws a text in a rectangle, cut with an ellipsis when it does not fit.</summary>
        public static void DrawString(Graphics gr, string text, Font font, Brush brush, Rectangle rect, StringFormat format)
        {
            if (string.IsNullOrEmpty(text) || rect.Width <= 0 || rect.Height <= 0)
                return;
            using (StringFormat sf = format != null ? (StringFormat)format.Clone() : new StringFormat())
            {
                sf.Trimming = StringTrimming.EllipsisCharacter;
                gr.DrawString(text, font, brush, rect, sf);
            }
        }

        public static void DrawString(Graphics gr, string text, Font font, Brush brush, RectangleF rect, StringFormat format)
        {
            DrawString(gr, text, font, brush, Rectangle.Round(rect), format);
        }

        /// <summary>Opens a page in the browser.</summary>
        public static void OpenUrl(string url)
        {
            if (string.IsNullOrEmpty(url))
                return;
            try
            {
                Process.Start(new ProcessStartInfo(HelpPageUrl(url)) { UseShellExecute = true });
            }
            catch (Exception ex)
            {
                Utils.LogError("ComboBoxHelper", "OpenUrl: " + ex.Message);
            }
        }

        public static void ShowHelp(Control parent, string topic)
        {
            OpenUrl(topic);
        }

        /// <summary>
        /// A topic is a localization key whose text is the page: a full address, or a page under
        /// the help site of the branding (BRANDING_NET_HELP).
        /// </summary>
        private static string HelpPageUrl(string topic)
        {
            string page = Charting.Localization2.Translate(topic);
            if (string.IsNullOrEmpty(page))
                page = topic;
            if (Uri.IsWellFormedUriString(page, UriKind.Absolute))
                return page;
            string site = Charting.ActiveTradeManager.GetNetHelpUrl();
            if (string.IsNullOrEmpty(site))
                return page;
            return site.TrimEnd('/') + "/" + page.TrimStart('/');
        }

        #endregion

        #region vector images

        /// <summary>
        /// An SVG picture of the theme's resources (or a file) drawn at that size, through the SVG loader the
        /// program registers at start (Localization2.SvgBitmapLoader2); with a tint, every visible pixel takes
        /// that colour (its transparency kept). Null while no loader is registered or the picture is missing.
        /// </summary>
        public static Image LoadSvgImage(string path, Size size, Color? tint)
        {
            Func<string, Size, Bitmap> loader = Charting.Localization2.SvgBitmapLoader2;
            Bitmap bitmap = loader != null ? loader(path, size) : null;
            if (bitmap != null && tint.HasValue)
            {
                Color color = tint.Value;
                for (int y = 0; y < bitmap.Height; y++)
                {
                    for (int x = 0; x < bitmap.Width; x++)
                    {
                        Color pixel = bitmap.GetPixel(x, y);
                        if (pixel.A != 0)
                        {
                            bitmap.SetPixel(x, y, Color.FromArgb(pixel.A, color.R, color.G, color.B));
                        }
                    }
                }
            }
            return bitmap;
        }

        /// <summary>The products' name for LoadSvgImage without a tint.</summary>
        public static Image LoadVectorImageFromResource(string path, Size size)
        {
            return LoadSvgImage(path, size, null);
        }

        /// <summary>
        /// An SVG picture given as its bytes (e.g. a QR code from the server), drawn at that size; null (and a
        /// line in the log) when the bytes are not a readable picture.
        /// </summary>
        public static Bitmap LoadSvgBitmap(byte[] svg, Size size)
        {
            if (svg == null || svg.Length == 0)
                return null;
            try
            {
                using (System.IO.MemoryStream stream = new System.IO.MemoryStream(svg))
                {
                    Svg.SvgDocument document = Svg.SvgDocument.Open<Svg.SvgDocument>(stream);
                    return document.Draw(size.Width, size.Height);
                }
            }
            catch (Exception)
            {
                Utils.Log("Failed to load image");
                return null;
            }
        }

        #endregion
    }
}
