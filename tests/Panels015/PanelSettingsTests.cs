using System.Collections.Generic;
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
    }
}
