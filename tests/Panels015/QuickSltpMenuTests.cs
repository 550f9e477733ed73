using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using App.Trading.Ui;
using com.TalnoNor.Trading.util;
using Xunit;

namespace Tests.Panels015
{
    /// <summary>
    /// The orders and positions panels' Quick SL/TP menu: a preset hands the panel its leg and ticks, the
    /// remove entries hand it 0, Customize opens the presets dialog, and the saved presets load back.
    /// </summary>
    public class QuickSltpMenuTests
    {
        private static ArrayList Presets(string value)
        {
            return new ArrayList { new ChartStyles.PropertyItem("QuickSLTPManager.SLTPItems", value, 3, "property.hidden") };
        }

        private static List<string> Texts(ToolStripMenuItem menu)
        {
            return menu.DropDownItems.Cast<ToolStripItem>().Select(i => i is ToolStripSeparator ? "-" : i.Text).ToList();
        }

        [Fact]
        public void APresetHandsThePanelItsLegAndTicks()
        {
            QuickSltpManagerForm.LoadSettings(Presets("SL:7;30;|TP:9;40;"));
            var menu = new ToolStripMenuItem();
            var calls = new List<string>();
            QuickSltpManagerForm.PopulateMenu(menu, (sl, tp, qty, byGroup, quick, offset, from, focus, usePointSize, pointSize) => calls.Add((sl ? "SL " : "") + (tp ? "TP " : "") + offset + " " + quick + " " + from),
                true, true, true, PlacedFrom.POSITIONS_PANEL_CONTEXT_MENU);

            List<string> texts = Texts(menu);
            Assert.Equal(9, texts.Count);
            Assert.Equal("-", texts[3]);
            Assert.Equal("-", texts[7]);

            menu.DropDownItems[1].PerformClick();
            QuickSltpManagerForm.PopulateMenu(menu, (sl, tp, qty, byGroup, quick, offset, from, focus, usePointSize, pointSize) => calls.Add((sl ? "SL " : "") + (tp ? "TP " : "") + offset + " " + quick + " " + from),
                true, true, true, PlacedFrom.POSITIONS_PANEL_CONTEXT_MENU);
            menu.DropDownItems[6].PerformClick();
            QuickSltpManagerForm.PopulateMenu(menu, (sl, tp, qty, byGroup, quick, offset, from, focus, usePointSize, pointSize) => calls.Add((sl ? "SL " : "") + (tp ? "TP " : "") + offset + " " + quick + " " + from),
                true, true, true, PlacedFrom.POSITIONS_PANEL_CONTEXT_MENU);
            menu.DropDownItems[2].PerformClick();

            Assert.Equal(new[] { "SL 7 True POSITIONS_PANEL_CONTEXT_MENU", "TP 40 True POSITIONS_PANEL_CONTEXT_MENU", "SL 0 True OTHER" }, calls);
        }

        [Fact]
        public void CustomizeOpensThePresetsDialog()
        {
            QuickSltpManagerForm.LoadSettings(null);
            var menu = new ToolStripMenuItem();
            QuickSltpManagerForm.PopulateMenu(menu, (sl, tp, qty, byGroup, quick, offset, from, focus, usePointSize, pointSize) => { }, true, true, true, PlacedFrom.ORDERS_PANEL_CONTEXT_MENU);
            try
            {
                menu.DropDownItems[menu.DropDownItems.Count - 1].PerformClick();
                Assert.True(QuickSltpManagerForm.Instance.Visible);
            }
            finally
            {
                QuickSltpManagerForm.Instance.Close();
            }
        }

        [Fact]
        public void SavedPresetsLoadBackAfterARestart()
        {
            QuickSltpManagerForm.LoadSettings(Presets("SL:3;12;|TP:4;16;"));
            ArrayList saved = QuickSltpManagerForm.SettingsItems;

            QuickSltpManagerForm.LoadSettings(null);
            QuickSltpManagerForm.LoadSettings(saved);
            var menu = new ToolStripMenuItem();
            QuickSltpManagerForm.PopulateMenu(menu, (sl, tp, qty, byGroup, quick, offset, from, focus, usePointSize, pointSize) => { }, true, true, true, PlacedFrom.ORDERS_PANEL_CONTEXT_MENU);

            List<string> texts = Texts(menu);
            Assert.Contains("12", texts[0]);
            Assert.Contains("3", texts[1]);
            Assert.Contains("4", texts[5]);
            Assert.Contains("16", texts[6]);
        }
    }
}
