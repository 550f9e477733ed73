using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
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
                // The button paints its whole face, not only the strip of its text.
                using (Bitmap face = new Bitmap(button.Width, button.Height))
                {
                    button.DrawToBitmap(face, new Rectangle(Point.Empty, button.Size));
                    Assert.Equal(ThemeManager.Instance.ActiveTheme.Colors.Button_Standard_BackgroundDefaultColor.ToArgb(), face.GetPixel(3, button.Height - 4).ToArgb());
                }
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

        private class MouseButton : AdvancedButton
        {
            public void Press(Point at)
            {
                OnMouseMove(new MouseEventArgs(MouseButtons.None, 0, at.X, at.Y, 0));
                OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, at.X, at.Y, 0));
                OnMouseUp(new MouseEventArgs(MouseButtons.Left, 1, at.X, at.Y, 0));
            }
        }

        /// <summary>
        /// An image-only button (a toolbar's: no text) takes the mouse like a captioned one: hovering and
        /// pressing reach its handlers, and a toggle button changes its state on the press.
        /// </summary>
        [Fact]
        public void ImageOnlyButtonTakesTheMouse()
        {
            TestForm form = OpenForm(out AdvancedComboBox combo, out AdvancedButton button);
            try
            {
                MouseButton imageButton = new MouseButton { Image = new Bitmap(16, 16), AutoCheckOnClick = true, Location = new Point(200, 100), Size = new Size(24, 24) };
                form.Controls.Add(imageButton);
                Application.DoEvents();
                int presses = 0;
                imageButton.MouseDown += (sender, e) => presses++;

                imageButton.Press(new Point(12, 12));

                Assert.Equal(1, presses);
                Assert.True(imageButton.Checked);
            }
            finally
            {
                form.Close();
            }
        }

        private class FocusButton : AdvancedButton
        {
            public void TakeAndLoseFocus()
            {
                OnGotFocus(EventArgs.Empty);
                OnLostFocus(EventArgs.Empty);
            }
        }

        /// <summary>
        /// A captioned button (the builder find panel's find-all) takes and loses the focus while Shift is held, as
        /// it does when Ctrl+Shift+F gives the find panel back its last focused control: its focus handlers pass.
        /// </summary>
        [Fact]
        public void ButtonTakesTheFocusWithShiftHeld()
        {
            TestForm form = OpenForm(out AdvancedComboBox combo, out AdvancedButton button);
            // Mono's X11 driver reads Shift from its keyboard's key state table (0x80 at VK_SHIFT while it is down).
            Type driver = typeof(Control).Assembly.GetType("System.Windows.Forms.XplatUIX11");
            object keyboard = driver.GetField("Keyboard", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            byte[] keys = (byte[])keyboard.GetType().GetField("key_state_table", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(keyboard);
            try
            {
                FocusButton findAll = new FocusButton { Text = "builder.findall", Location = new Point(200, 100), Size = new Size(80, 25) };
                form.Controls.Add(findAll);
                Application.DoEvents();
                keys[0x10] = 0x80;
                Assert.Equal(Keys.Shift, Control.ModifierKeys);

                findAll.TakeAndLoseFocus();
            }
            finally
            {
                keys[0x10] = 0;
                form.Close();
            }
        }

        private class ClickableTabStrip : AdvancedTabStrip
        {
            public void Press(MouseButtons button, Point at)
            {
                OnMouseDown(new MouseEventArgs(button, 1, at.X, at.Y, 0));
                OnMouseUp(new MouseEventArgs(button, 1, at.X, at.Y, 0));
            }
        }

        /// <summary>
        /// The workspace tabs as the main window's tab strip holds them: a click on a painted tab selects it,
        /// tells the selection handler which tab it left, and shows only the selected tab's control; a middle
        /// click asks to close the tab under the mouse.
        /// </summary>
        [Fact]
        public void WorkspaceTabsSwitchAndCloseByMouse()
        {
            TestForm form = OpenForm(out AdvancedComboBox combo, out AdvancedButton button);
            try
            {
                ClickableTabStrip strip = new ClickableTabStrip { AdvancedTabStripStyle = AdvancedTabStripStyle.Workspace, Location = new Point(0, 150), Size = new Size(400, 30) };
                Panel firstPage = new Panel();
                Panel secondPage = new Panel { Visible = false };
                AdvancedTabItem first = new AdvancedTabItem("one") { AttachedControl = firstPage };
                AdvancedTabItem second = new AdvancedTabItem("two") { AttachedControl = secondPage };
                form.Controls.AddRange(new Control[] { strip, firstPage, secondPage });
                strip.TabItems.AddTabItem(first);
                strip.TabItems.AddTabItem(second);
                strip.SelectedTabItem = first;
                AdvancedControls.TabItemPair selection = null;
                AdvancedTabItem closing = null;
                strip.SelectedTabChanged += pair => selection = pair;
                strip.OnRemoveTabItem += tab => closing = tab;
                strip.Refresh();
                Assert.False(second.DisplayRectangle.IsEmpty);

                Rectangle tab2 = second.DisplayRectangle;
                strip.Press(MouseButtons.Left, new Point(tab2.X + 3, tab2.Y + tab2.Height / 2));
                Assert.Same(second, strip.SelectedTabItem);
                Assert.Same(first, selection.LeftTab);
                Assert.Same(second, selection.RightTab);
                Assert.True(secondPage.Visible);
                Assert.False(firstPage.Visible);

                Rectangle tab1 = first.DisplayRectangle;
                strip.Press(MouseButtons.Middle, new Point(tab1.X + 3, tab1.Y + tab1.Height / 2));
                Assert.Same(first, closing);
            }
            finally
            {
                form.Close();
            }
        }

        /// <summary>
        /// A middle click on a tab that cannot be selected (disabled) closes nothing: the selected tab stays open.
        /// </summary>
        [Fact]
        public void MiddleClickOnADisabledTabClosesNoOtherTab()
        {
            TestForm form = OpenForm(out AdvancedComboBox combo, out AdvancedButton button);
            try
            {
                ClickableTabStrip strip = new ClickableTabStrip { AdvancedTabStripStyle = AdvancedTabStripStyle.Workspace, Location = new Point(0, 150), Size = new Size(400, 30) };
                AdvancedTabItem first = new AdvancedTabItem("one");
                AdvancedTabItem second = new AdvancedTabItem("two") { Enabled = false };
                form.Controls.Add(strip);
                strip.TabItems.AddTabItem(first);
                strip.TabItems.AddTabItem(second);
                strip.SelectedTabItem = first;
                AdvancedTabItem closing = null;
                strip.OnRemoveTabItem += tab => closing = tab;
                strip.Refresh();

                Rectangle tab2 = second.DisplayRectangle;
                strip.Press(MouseButtons.Middle, new Point(tab2.X + 3, tab2.Y + tab2.Height / 2));
                Assert.Null(closing);
                Assert.Same(first, strip.SelectedTabItem);
            }
            finally
            {
                form.Close();
            }
        }

        /// <summary>
        /// A style map made from three looks keeps its Normal look when the disabled and checked states are given
        /// their own images and brushes.
        /// </summary>
        [Fact]
        public void ColourSetMapKeepsItsNormalLookWhenOtherStatesAreSet()
        {
            var map = AdvancedControls.ButtonStyleMap.CreateFromColorSets(new AdvancedControls.PaintStyle(Color.White, Color.Black, Color.Gray), new AdvancedControls.PaintStyle(Color.Blue, Color.Black, Color.Gray), new AdvancedControls.PaintStyle(Color.Navy, Color.Black, Color.Gray));
            Bitmap normal = new Bitmap(1, 1), other = new Bitmap(1, 1);
            map.SetBaseImages(normal, other, other, other);
            map.SetCheckedImages(other, other, other, other);
            map.SetCheckedBrushes(Color.Red, Color.Red, Color.Red, Color.Red);
            Assert.Same(normal, map[AdvancedButtonState.Normal].BackgroundImage);
            Assert.Equal(Color.White, ((SolidBrush)map[AdvancedButtonState.Normal].BackgroundBrush).Color);
        }

        /// <summary>
        /// A horizontal scroll bar whose page is wider than its range (content that fits in view) keeps its value at
        /// the minimum.
        /// </summary>
        [Fact]
        public void ScrollBarWhoseContentFitsStaysAtItsMinimum()
        {
            using (AdvancedHorisontalScrollbar bar = new AdvancedHorisontalScrollbar { Minimum = 0, Maximum = 100, LargeChange = 150 })
            {
                bar.Value = 0;
                Assert.Equal(0, bar.Value);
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
        /// A number field with a refresh button (the option analyzer's strike and volatility settings) whose value cannot
        /// be worked out (its calculation fails): the refresh shows zero and the field takes input again.
        /// </summary>
        [Fact]
        public void RefreshWhoseValueFailsShowsZero()
        {
            TestForm form = OpenForm(out AdvancedComboBox combo, out AdvancedButton button);
            try
            {
                AccountLookup.NumericButtonPanel field = new AccountLookup.NumericButtonPanel { Location = new Point(200, 60) };
                field.ValueProvider = () => throw new InvalidOperationException("no quote of the underlier");
                form.Controls.Add(field);
                field.NumericBox.Maximum = 100;
                field.NumericBox.Value = 7;
                Application.DoEvents();
                // The refresh button's job, which the button hands to the thread pool, run here on the test's thread.
                typeof(AccountLookup.NumericButtonPanel).GetMethod("butRefreshAcc_Click", BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { typeof(object) }, null)
                    .Invoke(field, new object[] { null });
                Application.DoEvents();
                Assert.Equal(0m, field.NumericBox.Value);
                Assert.True(field.NumericBox.Enabled, "the field stayed disabled");
            }
            finally
            {
                form.Close();
            }
        }

        /// <summary>
        /// A number typed over the shown one is the field's value once the focus moves on (to an OK button, say).
        /// </summary>
        [Fact]
        public void TypedNumberIsTakenWhenFocusLeaves()
        {
            TestForm form = OpenForm(out AdvancedComboBox combo, out AdvancedButton button);
            try
            {
                AdvancedNumeric numeric = new AdvancedNumeric { Minimum = 0, Maximum = 10, Location = new Point(200, 60), Size = new Size(100, 22) };
                form.Controls.Add(numeric);
                numeric.Focus();
                Application.DoEvents();
                // Typing replaces the text of the field's edit box.
                numeric.Controls[1].Text = "1";
                button.Focus();
                Application.DoEvents();
                Assert.Equal(1m, numeric.Value);
            }
            finally
            {
                form.Close();
            }
        }

        /// <summary>
        /// A field's tooltip (the order entry's quantity and price have one) shows without taking the focus from the
        /// field being typed in.
        /// </summary>
        [Fact]
        public void TooltipLeavesTheFocusInTheField()
        {
            TestForm form = OpenForm(out AdvancedComboBox combo, out AdvancedButton button);
            try
            {
                AdvancedNumeric numeric = new AdvancedNumeric { Minimum = 0, Maximum = 10, Location = new Point(200, 60), Size = new Size(100, 22) };
                form.Controls.Add(numeric);
                numeric.Focus();
                Application.DoEvents();
                Cursor.Position = numeric.PointToScreen(new Point(10, 10));
                AdvancedControls.ToolTipForm.Instance.ShowTip(numeric, "quantity", true);
                System.Diagnostics.Stopwatch watch = System.Diagnostics.Stopwatch.StartNew();
                while (!AdvancedControls.ToolTipForm.Instance.Visible && watch.ElapsedMilliseconds < 5000)
                {
                    Application.DoEvents();
                    System.Threading.Thread.Sleep(10);
                }
                Application.DoEvents();
                Assert.True(AdvancedControls.ToolTipForm.Instance.Visible, "the tooltip did not show");
                Assert.True(numeric.Focused, "the tooltip took the focus");
            }
            finally
            {
                AdvancedControls.ToolTipForm.Instance.HideTip();
                form.Close();
            }
        }

        /// <summary>
        /// The date pop-up is shared by every picker: a range's end day moved in it and left without
        /// Apply, then a single date with time applied in it, leaves the range's end date as it was.
        /// </summary>
        [Fact]
        public void ApplyingASingleDateLeavesAnEarlierRangesEndAlone()
        {
            // The culture source the pickers read their date format from, as the program's start sets it.
            ThemeManager.Grids = new CultureProvider(Charting.Localization2.GetCulture);
            TestForm form = OpenForm(out AdvancedComboBox combo, out AdvancedButton button);
            AdvancedControls.MonthCalendarPopup popup = AdvancedControls.MonthCalendarPopup.Instance;
            try
            {
                AdvancedDateTimePicker range = new AdvancedDateTimePicker(false) { DateTimePickerType = DateTimePickerType.Range, Location = new Point(200, 60) };
                AdvancedDateTimePicker single = new AdvancedDateTimePicker(true) { Location = new Point(200, 100) };
                form.Controls.Add(range);
                form.Controls.Add(single);
                range.Value = new DateTime(2024, 1, 10);
                range.ToValue = new DateTime(2024, 1, 20);
                single.Value = new DateTime(2024, 3, 5, 12, 0, 0);

                popup.ShowAt(new Point(60, 60), range, null, form, false);
                popup.ToCalendar.SelectedDate = new DateTime(2024, 1, 25);
                popup.HideForm();
                popup.ShowAt(new Point(60, 60), single, null, form, true);
                popup.OnApplyClick(null, EventArgs.Empty);

                Assert.Equal(new DateTime(2024, 1, 20, 23, 59, 59), range.ToValue);
                Assert.Equal(new DateTime(2024, 3, 5), single.Value.Date);
            }
            finally
            {
                popup.HideForm();
                form.Close();
            }
        }

        /// <summary>
        /// No images ship with the program: a theme image the loaders do not find is a blank, plainly visible
        /// (opaque) tile of the size its name gives (16x16 when it gives none), so the code that draws or
        /// measures it goes on and an image-only button can be seen; a lookup in the theme's own images only
        /// stays empty.
        /// </summary>
        [Fact]
        public void MissingThemeImagesAreBlankOfTheirNamedSize()
        {
            ThemeManager.Colors = name => null;
            Theme theme = ThemeManager.Instance.ActiveTheme;

            Bitmap warning = theme.GetBitmap("i_messagebox.32x32_icon_warning.png");
            Assert.Equal(new Size(32, 32), warning.Size);
            Assert.Equal(255, warning.GetPixel(16, 16).A);
            Assert.Equal(new Size(16, 16), theme.GetBitmap("components.window_header.16_16_close_default.png").Size);
            Assert.Equal(new Size(16, 16), theme.GetBitmap("common_icons.icon_refresh.png").Size);
            Assert.Null(theme.GetBitmap("a_header.logo_right.png", true));
            // The images the localizer hands out are such tiles too.
            Assert.Equal(255, Localization.Localizer.GetImage("resources.missing_icon.png").GetPixel(8, 8).A);
        }

        [Fact]
        public void SwitchingTheThemeRepaintsOpenForms()
        {
            TestForm form = OpenForm(out AdvancedComboBox combo, out AdvancedButton button);
            try
            {
                ThemeManager.Instance.ApplyTheme(ThemeCode.Light, false);
                Application.DoEvents();
                ThemeColors light = ThemeManager.Instance.ActiveTheme.Colors;
                Assert.Equal("light", ThemeManager.Instance.ActiveTheme.Name);
                Assert.Equal(light.Window_BackgroundColor, form.BackColor);
                Assert.Equal(light.Input_Alternative_BackGround_Color.ToArgb(), ComboFace(combo).ToArgb());
            }
            finally
            {
                ThemeManager.Instance.ApplyTheme(ThemeCode.Dark, false);
                form.Close();
            }
        }

        /// <summary>
        /// The main window hands a theme switch on to its workspace tabs, which sit in a panel of their own
        /// colour: the tabs paint again in the new theme.
        /// </summary>
        [Fact]
        public void WorkspaceTabsRepaintOnThemeSwitch()
        {
            TestForm form = OpenForm(out AdvancedComboBox combo, out AdvancedButton button);
            AdvancedTabStrip strip = new AdvancedTabStrip { AdvancedTabStripStyle = AdvancedTabStripStyle.Workspace, Dock = DockStyle.Fill };
            RefreshCallback handOn = new RefreshCallback(strip.ThemeChanged);
            try
            {
                Panel bar = new Panel { BackColor = Color.Black, Location = new Point(0, 150), Size = new Size(400, 30) };
                bar.Controls.Add(strip);
                form.Controls.Add(bar);
                strip.TabItems.AddTabItem(new AdvancedTabItem("one"));
                Application.DoEvents();
                int paints = 0;
                strip.Paint += (sender, e) => paints++;
                ThemeManager.Instance.AddThemeHandler(handOn);
                ThemeManager.Instance.ApplyTheme(ThemeCode.Light, false);
                Application.DoEvents();
                Assert.True(paints > 0);
            }
            finally
            {
                ThemeManager.Instance.RemoveThemeHandler(handOn);
                ThemeManager.Instance.ApplyTheme(ThemeCode.Dark, false);
                form.Close();
            }
        }

        /// <summary>
        /// The theme manager screen's export (ThemeExporter) writes the theme's colours to xml/NAME.xml under
        /// the exported themes folder and makes its resources/theme/NAME folder (with no images to copy);
        /// the loaders the start hands ThemeManager list the exported theme by that folder and, chosen by its
        /// code, read it back with the colours edited in its file.
        /// </summary>
        [Fact]
        public void ThemeExportsToAFileAndImportsBack()
        {
            string documents = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            string savedDocuments = Charting.AppConfig.MyDocumentsFolder;
            ThemeColorMapProvider savedNames = ThemeManager.ThemeNameProvider;
            XmlThemeLoader savedXml = ThemeManager.Images;
            ThemeManager.Buttons = name => null;
            ThemeManager.Colors = name => null;
            ThemeManager.Lookup = name => name;
            try
            {
                Charting.AppConfig.MyDocumentsFolder = documents;
                string folder = Charting.AppConfig.ExportedThemesFolder;
                new App.ConnectionSetup.ThemeExporter().ExportTheme(folder, "mine");
                string file = Path.Combine(folder, "xml", "mine.xml");
                Assert.True(File.Exists(file));

                XmlDocument edited = new XmlDocument();
                edited.Load(file);
                XmlElement primary = (XmlElement)edited.SelectSingleNode("/Colors/color[@name='PrimaryColor']");
                primary.SetAttribute("color", "#102030");
                edited.Save(file);

                ThemeManager.ThemeNameProvider = new ThemeColorMapProvider(Charting.ThemeLoader.ListThemes);
                ThemeManager.Images = new XmlThemeLoader(Charting.ThemeLoader.LoadThemeXml);
                int code = ThemeManager.ThemeNameProvider()["mine"];
                ThemeManager.Instance.ApplyTheme((ThemeCode)code, false);

                Assert.Equal("mine", ThemeManager.Instance.ActiveTheme.Name);
                edited.DocumentElement.RemoveAttribute("ThemeName");
                Assert.Equal(edited.DocumentElement.OuterXml, ThemeManager.Instance.ActiveTheme.Colors.ToXml().OuterXml);
            }
            finally
            {
                ThemeManager.Instance.ApplyTheme(ThemeCode.Dark, false);
                ThemeManager.ThemeNameProvider = savedNames;
                ThemeManager.Images = savedXml;
                Charting.AppConfig.MyDocumentsFolder = savedDocuments;
                if (Directory.Exists(documents))
                {
                    Directory.Delete(documents, true);
                }
            }
        }
    }
}
