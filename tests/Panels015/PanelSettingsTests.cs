using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using App.Runtime;
using Charting;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using TradeHistory;
using Xunit;

namespace Tests.Panels015
{
    public class PanelSettingsTests
    {
        /// <summary>A panel with the base's own properties only.</summary>
        private class PlainPanel : App.Panels.ApplicationPanelBase
        {
            public PlainPanel()
                : base(Charting.AppContext.Instance, false)
            {
            }
        }

        /// <summary>A panel that adds an item of its own to the base's properties, as the chart panel adds its chart's.</summary>
        private class OwnItemPanel : PlainPanel
        {
            public int Value;

            public override System.Collections.ArrayList Properties
            {
                get
                {
                    System.Collections.ArrayList list = base.Properties;
                    list.Add(new DynProperty("value", Value, 0, "property.hidden"));
                    return list;
                }
                set { }
            }

            public override void callBack(System.Collections.ArrayList properties)
            {
                base.callBack(properties);
                Value = (int)DynProperty.GetValue(properties, "value", Value);
            }
        }

        /// <summary>A plug-in component whose content saves settings of its own.</summary>
        private class SettingsContent : UserControl, com.TalnoNor.Trading.commons.external.IExternalComponent, com.TalnoNor.Trading.commons.external.IXmlSettingsComponent
        {
            public System.Drawing.Icon IconImage => null;
            public string ComponentName => "content";
            public string PanelHeader => "content";
            public Control Content => this;
            public void Populate() { }
            public XmlElement GetXmlSettings(bool isCommon, bool allowHidden, bool isTemplate) => SettingsXmlStore.XmlDocumentProvider.CreateElement("content");
            public void SetXmlSettings(XmlElement element) { }
            public System.Collections.ArrayList Properties => new System.Collections.ArrayList();
            public void Callback(System.Collections.ArrayList properties) { }
        }

        private static PlainPanel OpenPanel()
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
            return new PlainPanel();
        }

        /// <summary>
        /// A panel's saved settings (GetXmlSettings, as the workspace saves a panel) carry its toolbar
        /// switch, also when its property list holds plain DynProperty items (as the chart panel adds its
        /// chart's alert settings), and a new panel given them (SetXmlSettings) takes the switch back.
        /// </summary>
        [Fact]
        public void SavedSettingsBringTheToolbarSwitchBack()
        {
            using (PlainPanel restored = OpenPanel())
            using (OwnItemPanel panel = new OwnItemPanel())
            {
                panel.ShowToolBar = false;

                XmlElement settings = panel.GetXmlSettings(true, true, false);
                restored.ShowToolBar = true;
                restored.SetXmlSettings(settings);

                Assert.False(restored.ShowToolBar);
            }
        }

        /// <summary>
        /// A plug-in panel whose content saves settings takes back settings saved without them (a layout
        /// saved before its content had any): the panel's own settings come back, and nothing fails.
        /// </summary>
        [Fact]
        public void PluginPanelTakesSettingsSavedWithoutItsContents()
        {
            using (PlainPanel saved = OpenPanel())
            using (SettingsContent content = new SettingsContent())
            using (ExternalComponentPanels.ExternalComponentPanel panel = new ExternalComponentPanels.ExternalComponentPanel(Charting.AppContext.Instance, content))
            {
                saved.ShowToolBar = false;
                panel.ShowToolBar = true;

                panel.SetXmlSettings(saved.GetXmlSettings(true, true, false));

                Assert.False(panel.ShowToolBar);
            }
        }

        /// <summary>
        /// The property items made from a settings table of the debug views (PropertyFactory) hold one item for
        /// each value of a type they show, also where the table holds a value of another type (a date).
        /// </summary>
        [Fact]
        public void SettingsTableItemsSkipOnlyAValueOfAnotherType()
        {
            OpenPanel().Dispose();
            System.Collections.Hashtable settings = new System.Collections.Hashtable
            {
                { "Chromosomes count", 10 }, { "Mutation probability", 0.5 }, { "Started", DateTime.Today },
                { "Log", true }, { "Name", "run" }, { "Particles count", 20 },
            };

            System.Collections.ArrayList items = DebugVisualization.PropertyFactory.CreatePropertyItems(settings, "property.General");

            Assert.Equal(new[] { "Chromosomes count", "Log", "Mutation probability", "Name", "Particles count" },
                items.Cast<DynProperty>().Select(i => i.Name).OrderBy(n => n, StringComparer.Ordinal));
        }

        /// <summary>
        /// A panel's saved settings carry its place in the workspace's dock layout (asgy, which the
        /// workspace sets before it writes the layout), so that the layout finds the panel again when
        /// the workspace is loaded at the next start.
        /// </summary>
        [Fact]
        public void SavedSettingsBringThePanelsDockPlaceBack()
        {
            using (PlainPanel panel = OpenPanel())
            using (PlainPanel restored = OpenPanel())
            {
                panel.PersistId = 2;

                restored.SetXmlSettings(panel.GetXmlSettings(true, true, false));

                Assert.Equal(2, restored.PersistId);
            }
        }

        /// <summary>
        /// A panel whose settings were read before (as the workspace and the settings screen read them) saves the
        /// current value of an item it adds to the base's properties, and a new panel takes that value back.
        /// </summary>
        [Fact]
        public void SavedSettingsHoldTheCurrentValueOfAPanelsOwnItem()
        {
            OpenPanel().Dispose();
            using (OwnItemPanel panel = new OwnItemPanel())
            using (OwnItemPanel restored = new OwnItemPanel())
            {
                panel.Value = 1;
                _ = panel.Properties;
                panel.Value = 2;

                restored.SetXmlSettings(panel.GetXmlSettings(true, true, false));

                Assert.Equal(2, restored.Value);
            }
        }

        /// <summary>
        /// The scalper panel's settings (as the workspace saves a panel it adds) hold its four trading models, and a
        /// new scalper takes them back.
        /// </summary>
        [Fact]
        public void ScalperSettingsHoldItsTradingModels()
        {
            OpenPanel().Dispose();
            ThemeManager.CursorSource = new CursorLoader(App.Rendering.CursorResources.LoadCursorResource);
            ThemeManager.Buttons = new IconLoader(Localization2.GetIcon);
            // The session's data cache, as the connection's after logon (AddVendor, ApplyActiveConnections).
            if (TradeApplication.Instance.TradeManager.DCache == null)
            {
                TradeApplication.Instance.TradeManager.AddVendor("Local");
                TradeApplication.Instance.TradeManager.ApplyActiveConnections(new System.Collections.Generic.List<Connections.VendorConnection> { new Connections.VendorConnection { Name = "Local" } });
            }
            // The scalper follows the main window's background tick.
            _ = Screens.MainForm.Instance.Handle;
            using (App.Panels.ScalperPanel panel = new App.Panels.ScalperPanel(Charting.AppContext.Instance))
            using (App.Panels.ScalperPanel restored = new App.Panels.ScalperPanel(Charting.AppContext.Instance))
            {
                XmlElement settings = panel.GetXmlSettings(true, true, false);
                restored.SetXmlSettings(settings);

                Assert.Contains("ScalperTradingModel", settings.OuterXml);
                Assert.Equal(4, ((System.Collections.IList)DynProperty.GetValue(restored.Properties, "ScalperTradingModel", null)).Count);
            }
        }

        /// <summary>
        /// A watchlist's settings window (its row menu's panel.menu.ColumnsManager), page View: the Font item shows the
        /// table's family, and bold changed alone and applied makes the table's font bold, in the same family and size.
        /// </summary>
        [Fact]
        public void TableFontItemShowsTheFamilyAndAppliesBoldAlone()
        {
            OpenPanel().Dispose();
            // The session's data cache, as the connection's after logon (the watchlist listens to its instruments).
            if (TradeApplication.Instance.TradeManager.DCache == null)
            {
                TradeApplication.Instance.TradeManager.AddVendor("Local");
                TradeApplication.Instance.TradeManager.ApplyActiveConnections(new List<Connections.VendorConnection> { new Connections.VendorConnection { Name = "Local" } });
            }
            // The settings window asks the builder whether the panel is one of its own.
            if (Builder.BuilderManager.Instance == null)
                Builder.BuilderManager.Startup();
            Control previous = Bindings2.ComboBoxHelper.UiThreadControl;
            Control uiThread = new Control();
            uiThread.CreateControl();
            Bindings2.ComboBoxHelper.UiThreadControl = uiThread;
            var form = new Form { ShowInTaskbar = false, Size = new System.Drawing.Size(500, 400) };
            var panel = new Positions.WatchlistPanel(Charting.AppContext.Instance, false) { TopLevel = false, Dock = DockStyle.Fill };
            Form settings = null;
            try
            {
                form.Controls.Add(panel);
                form.Show();
                panel.Show();
                System.Drawing.Font before = panel.PositionStore.Font;
                panel.preparePopup();
                panel.GetMenuCommandById("panel.menu.ColumnsManager").PerformClick();
                settings = Application.OpenForms.OfType<Screens.PanelSettingsScreen>().Single();
                BindingFlags flags = BindingFlags.Instance | BindingFlags.NonPublic;
                PropertyInfo category = typeof(Screens.PanelSettingsScreen).GetProperty("SelectedCategory", flags);
                category.SetValue(settings, Enum.Parse(category.PropertyType, "View"));
                var page = (Control)typeof(Screens.PanelSettingsScreen).GetField("categoryScrollablePanel", flags).GetValue(settings);
                var editor = (AccountSelection.FontSelector)page.Controls.Find("Font", true).Single();
                var family = (AdvancedComboBox)typeof(AccountSelection.FontSelector).GetField("fontComboBox", flags).GetValue(editor);
                Assert.Equal(before.FontFamily.Name, family.SelectedItem?.ToString());

                ((AdvancedButton)typeof(AccountSelection.FontSelector).GetField("boldButton", flags).GetValue(editor)).Checked = true;
                typeof(Screens.PanelSettingsScreen).GetMethod("OnApplyClick", flags).Invoke(settings, new object[] { null, EventArgs.Empty });

                System.Drawing.Font after = panel.PositionStore.Font;
                Assert.True(after.Bold, "the table's font is not bold");
                Assert.Equal(before.FontFamily.Name, after.FontFamily.Name);
                Assert.Equal(before.SizeInPoints, after.SizeInPoints, 1);
            }
            finally
            {
                settings?.Close();
                panel.destroy();
                form.Close();
                form.Dispose();
                Bindings2.ComboBoxHelper.UiThreadControl = previous;
                uiThread.Dispose();
            }
        }
    }
}
