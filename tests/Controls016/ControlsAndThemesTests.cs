using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using App.Runtime;
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using Xunit;

namespace Tests.Controls016
{
    public class ControlsAndThemesTests
    {
        private class TestForm : AdvancedForm
        {
        }

        /// <summary>
        /// A themed form as the program opens one: the start hands ThemeManager its loaders (no
        /// images here) and leaves design mode.
        /// </summary>
        private static TestForm OpenForm(out AdvancedComboBox combo, out AdvancedButton button)
        {
            ThemeManager.Buttons = name => null;
            ThemeManager.Colors = name => null;
            ThemeManager.Lookup = name => name;
            AdvancedForm.myDesignMode = false;
            TestForm form = new TestForm { Size = new Size(400, 300), StartPosition = FormStartPosition.Manual, Location = new Point(50, 50) };
            combo = new AdvancedComboBox { Location = new Point(20, 60), Size = new Size(150, 25) };
            combo.Items.AddRange(new object[] { "one", "two", "three" });
            button = new AdvancedButton { Text = "Go", Location = new Point(20, 100), Size = new Size(80, 25) };
            form.Controls.Add(combo);
            form.Controls.Add(button);
            form.Show();
            Application.DoEvents();
            return form;
        }

        private static Color ComboFace(AdvancedComboBox combo)
        {
            using (Bitmap bitmap = new Bitmap(combo.Width, combo.Height))
            {
                combo.DrawToBitmap(bitmap, new Rectangle(Point.Empty, combo.Size));
                return bitmap.GetPixel(10, combo.Height / 2);
            }
        }

        [Fact]
        public void ControlsDrawAndRespondInAForm()
        {
            TestForm form = OpenForm(out AdvancedComboBox combo, out AdvancedButton button);
            try
            {
                Assert.Equal(ThemeManager.Instance.ActiveTheme.Colors.Input_Alternative_BackGround_Color.ToArgb(), ComboFace(combo).ToArgb());
                int clicks = 0;
                button.Click += (sender, e) => clicks++;
                button.PerformClick();
                Assert.Equal(1, clicks);

                // The drop-down list follows the mouse through the thread's mouse hook: a click on
                // the second row picks it and closes the list.
                combo.DroppedDown = true;
                Application.DoEvents();
                Form list = AdvancedComboBox.DropDownForm.Instance;
                Assert.True(list.Visible);
                Assert.Equal(combo.Parent.PointToScreen(new Point(combo.Left, combo.Bottom)), list.Location);
                IntPtr secondRow = new IntPtr(((combo.DropDownItemHeight * 3 / 2) << 16) | 10);
                foreach (int msg in new[] { 0x200, 0x201, 0x202 })
                {
                    Message m = Message.Create(list.Handle, msg, IntPtr.Zero, secondRow);
                    Application.FilterMessage(ref m);
                }
                Assert.Equal(1, combo.SelectedIndex);
                Assert.False(combo.DroppedDown);
            }
            finally
            {
                form.Close();
            }
        }

        [Fact]
        public void NumericFieldStepsWithinItsLimits()
        {
            TestForm form = OpenForm(out AdvancedComboBox combo, out AdvancedButton button);
            try
            {
                AdvancedNumeric numeric = new AdvancedNumeric { Minimum = 0, Maximum = 10, Increment = 1, Value = 9, Location = new Point(200, 60), Size = new Size(100, 22) };
                form.Controls.Add(numeric);
                Application.DoEvents();

                numeric.UpButton();
                numeric.UpButton();
                Assert.Equal(10m, numeric.Value);
                numeric.DownButton();
                Assert.Equal(9m, numeric.Value);
            }
            finally
            {
                form.Close();
            }
        }

        /// <summary>
        /// No images ship with the program: a theme image the loaders do not find is a blank bitmap of the
        /// size its name gives (16x16 when it gives none), so the code that draws or measures it goes on; a
        /// lookup in the theme's own images only stays empty.
        /// </summary>
        [Fact]
        public void MissingThemeImagesAreBlankOfTheirNamedSize()
        {
            ThemeManager.Colors = name => null;
            Theme theme = ThemeManager.Instance.ActiveTheme;

            Bitmap warning = theme.GetBitmap("i_messagebox.32x32_icon_warning.png");
            Assert.Equal(new Size(32, 32), warning.Size);
            Assert.Equal(0, warning.GetPixel(16, 16).A);
            Assert.Equal(new Size(16, 16), theme.GetBitmap("components.window_header.16_16_close_default.png").Size);
            Assert.Equal(new Size(16, 16), theme.GetBitmap("common_icons.icon_refresh.png").Size);
            Assert.Null(theme.GetBitmap("a_header.logo_right.png", true));
        }

        [Fact]
        public void SwitchingTheThemeRepaintsOpenForms()
        {
            TestForm form = OpenForm(out AdvancedComboBox combo, out AdvancedButton button);
            try
            {
                ThemeManager.Instance.SetTheme(ThemeCode.Light, false);
                Application.DoEvents();
                ThemeColors light = ThemeManager.Instance.ActiveTheme.Colors;
                Assert.Equal("light", ThemeManager.Instance.ActiveTheme.Name);
                Assert.Equal(light.Window_BackgroundColor, form.BackColor);
                Assert.Equal(light.Input_Alternative_BackGround_Color.ToArgb(), ComboFace(combo).ToArgb());
            }
            finally
            {
                ThemeManager.Instance.SetTheme(ThemeCode.Dark, false);
                form.Close();
            }
        }

        [Fact]
        public void ThemeExportsToAFileAndImportsBack()
        {
            // Exported as ThemeExporter does (Theme.ToXml saved to a file) and imported as a custom
            // theme: CreateTheme asks the loaders the start hands in for its name and its XML.
            string file = Path.GetTempFileName();
            try
            {
                Theme dark = ThemeManager.GetTheme(0, true);
                dark.ToXml().Save(file);
                ThemeManager.ThemeNameProvider = () => new Dictionary<string, int> { { "imported", 2 } };
                ThemeManager.Images = code =>
                {
                    XmlDocument document = new XmlDocument();
                    document.Load(file);
                    return document;
                };

                Theme imported = ThemeManager.CreateTheme(2);

                Assert.Equal("imported", imported.Name);
                Assert.Equal(dark.ToXml().OuterXml.Replace("\"dark\"", "\"imported\""), imported.ToXml().OuterXml);
                Assert.NotEqual(ThemeManager.GetTheme(1, true).Colors.ToXml().OuterXml, imported.Colors.ToXml().OuterXml);
            }
            finally
            {
                ThemeManager.ThemeNameProvider = null;
                ThemeManager.Images = null;
                File.Delete(file);
            }
        }
    }
}
