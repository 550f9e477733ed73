using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using App.Runtime;
using Charting;
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using TradeHistory;
using Xunit;

namespace Tests.Controls016
{
    public class SettingsThemeTests
    {
        private static void Setup()
        {
            ThemeManager.Colors = new BitmapLoader(Localization2.GetBitmap);
            ThemeManager.CursorSource = new CursorLoader(App.Rendering.CursorResources.LoadCursorResource);
            ThemeManager.Buttons = new IconLoader(Localization2.GetIcon);
            ThemeManager.Lookup = new StringLoader(Localization2.Translate);
            AdvancedForm.myDesignMode = false;
            TradeApplication app = TradeApplication.Instance ?? new TradeApplication();
            if (app.Session == null)
            {
                app.Initialize();
            }
        }

        private static IEnumerable<Control> AllControls(Control parent)
        {
            foreach (Control child in parent.Controls)
            {
                yield return child;
                foreach (Control inner in AllControls(child))
                {
                    yield return inner;
                }
            }
        }

        /// <summary>
        /// A fresh install's settings (the program.ini the program copies from beside itself at its first start) give
        /// the main window its colour scheme; the settings window lists it, and a scheme chosen there and taken with
        /// OK switches the theme and stays in the main window's settings, which the program saves on close.
        /// </summary>
        [Fact]
        public void ColourSchemeChosenInSettingsSwitchesTheThemeAndIsKept()
        {
            Setup();
            XmlDocument shipped = new XmlDocument();
            shipped.Load(Path.Combine(Tests.Startup019.ProgramRun.ProgramBin, "program.ini"));
            Screens.MainForm main = Screens.MainForm.Instance;
            _ = main.Handle;
            main.WorkspaceState = shipped.DocumentElement["properties"];
            Assert.Equal(ThemeCode.Dark, ThemeManager.Instance.ThemeCode);

            App.Binding.PropertiesForm.ShowSettings();
            Form settings = Application.OpenForms.OfType<App.Binding.PropertiesForm>().Single();
            try
            {
                Application.DoEvents();
                Control row = AllControls(settings).Single(c => c.Name == "property.colorScheme");
                AdvancedNumeric scheme = AllControls(row).OfType<AdvancedNumeric>().Single();
                Assert.Equal(0m, scheme.Value);
                scheme.Value = 1;
                // The OK button's handler.
                typeof(App.Binding.PropertiesForm).GetMethod("OnOkApplyClicked", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(settings, new object[] { settings, EventArgs.Empty });
                DateTime deadline = DateTime.UtcNow.AddSeconds(20);
                while (ThemeManager.Instance.ThemeCode != ThemeCode.Light && DateTime.UtcNow < deadline)
                {
                    Application.DoEvents();
                    System.Threading.Thread.Sleep(50);
                }
                Assert.Equal(ThemeCode.Light, ThemeManager.Instance.ThemeCode);
                XmlElement saved = (XmlElement)main.WorkspaceState.SelectSingleNode("property[@name='property.colorScheme']");
                Assert.Equal("1", saved.GetAttribute("value"));
            }
            finally
            {
                if (!settings.IsDisposed)
                {
                    settings.Close();
                }
                ThemeManager.Instance.ApplyTheme(ThemeCode.Dark, false);
            }
        }

        /// <summary>
        /// The settings window's reset-all button, on the left of its bottom bar, is the control there that takes the mouse.
        /// </summary>
        [Fact]
        public void ResetAllButtonOfSettingsIsNotCovered()
        {
            Setup();
            _ = Screens.MainForm.Instance.Handle;
            App.Binding.PropertiesForm.ShowSettings();
            Form settings = Application.OpenForms.OfType<App.Binding.PropertiesForm>().Single();
            try
            {
                Application.DoEvents();
                AdvancedButton reset = AllControls(settings).OfType<AdvancedButton>().Single(b => b.Visible && 0.Equals(b.Tag));
                Point middle = new Point(reset.Left + reset.Width / 2, reset.Top + reset.Height / 2);
                Assert.Same(reset, reset.Parent.GetChildAtPoint(middle, GetChildAtPointSkip.Invisible));
            }
            finally
            {
                settings.Close();
            }
        }
    }
}
