/*
 * Adds the button strip's settings and text to the positions panel. The Properties getter appends
 * the zero-positions flag and the checked state of thirteen hidden button menu items to the base
 * list. callBack reads those same keys back, so a key must be spelled the same in both places for
 * its setting to survive a save and restore. ColorProperties renames one inherited color entry.
 * Localize translates the menu items, the cb_ buttons and their tooltips, and the help label. When
 * a position table exists, it also refreshes the table's total text and each position row's profit
 * cell through ApplyItemText, and then hands over to the base class.
 */
using Accounts;
using App.Panels;
using com.TalnoNor.Trading.util;
using Controls2;
using Instruments2;
using QuickTableControls;
using Resources;
using System.Collections;
using System.Windows.Forms;
using TradeControlsBase;
using TradeGraphics;
using TableRow = QuickTableControls.TableRow;

namespace Positions
{
    // The position a positions row shows, as the button strip casts it for its total profit (the folder
    // PositionInfo would hide the name at the file's top, so the alias sits here).
    using PositionInfo = OrderTypes.Position2;

    [ScreenName("PositionsPanel")]
    public partial class PositionsPanel : ApplicationPanelBase
    {
        /// <summary>
        /// Settings list for the panel. It holds the base items first, then one visible appearance
        /// flag, then thirteen hidden entries, one per button menu item, each holding that item's
        /// current Checked state. callBack looks up exactly these keys, so renaming a key here
        /// without renaming it there stops that setting from being restored.
        /// </summary>
        public override ArrayList Properties
        {
            get
            {
                // The extra entries go after whatever the base getter returns, so the base items
                // keep their positions at the front of the list.
                var list = base.Properties;
                // ShowZeroPositions is the only added entry outside the hidden group. It sits
                // under "property.appearance" and carries localizationId 1.
                list.Add(new PropertyItem("panel.positions.properties.DisplayTrades", ShowZeroPositions, 4, "property.appearance")
                {
                    localizationId = 1

                });
                // Each hidden entry stores only a menu item's Checked value, so a restored layout
                // can show the same set of buttons checked as before.
                list.Add(new PropertyItem("CloseAllButtonMI", closeAllButtonMI.Checked, 4, "property.hidden"));
                list.Add(new PropertyItem("CLXAllButtonMI", closeCLXAllButtonMI.Checked, 4, "property.hidden"));
                list.Add(new PropertyItem("ReverseAllButtonMI", reverseAllButtonMI.Checked, 4, "property.hidden"));
                list.Add(new PropertyItem("CloseNegativeButtonMI", closeNegativeButtonMI.Checked, 4, "property.hidden"));
                list.Add(new PropertyItem("ClosePositiveButtonMI", closePositiveButtonMI.Checked, 4, "property.hidden"));
                list.Add(new PropertyItem("CloseLongButtonMI", closeLongButtonMI.Checked, 4, "property.hidden"));
                list.Add(new PropertyItem("CloseShortButtonMI", closeShortButtonMI.Checked, 4, "property.hidden"));
                list.Add(new PropertyItem("CloseForInstrumentButtonMI", closeForInstrumentButtonMI.Checked, 4, "property.hidden"));
                list.Add(new PropertyItem("CloseSelectedButtonMI", closeSelectedButtonMI.Checked, 4, "property.hidden"));
                list.Add(new PropertyItem("ReverseForInstrumentButtonMI", reverseForInstrumentButtonMI.Checked, 4, "property.hidden"));
                list.Add(new PropertyItem("ReverseSelectedButtonMI", reverseSelectedButtonMI.Checked, 4, "property.hidden"));
                list.Add(new PropertyItem("CLXForInstrumentButtonMI", closeCLXForInstrumentButtonMI.Checked, 4, "property.hidden"));
                list.Add(new PropertyItem("BreakevenButtonMI", breakevenButtonMI.Checked, 4, "property.hidden"));
                return list;
            }
            // The setter passes the list straight to the base class. The extra entries are read
            // back only by callBack, not here.
            set => base.Properties = value;
        }

        /// <summary>
        /// Applies a settings list to the panel. Each key is looked up on its own, and a missing
        /// key leaves its current value in place, so a list with fewer entries still applies the
        /// entries it does have. Each found Value is cast to bool. If a cast or an assignment
        /// throws, the empty catch skips all the reads after it, but the values already assigned
        /// stay.
        /// </summary>
        public override void callBack(ArrayList properties)
        {
            try
            {
                // Example: a list holding only "CloseLongButtonMI" = false finds null for every
                // other key and changes only closeLongButtonMI.Checked.
                PropertyItem property = PropertyItem.Find(properties, "panel.positions.properties.DisplayTrades");
                if (property != null)
                {
                    ShowZeroPositions = (bool)property.Value;
                }
                property = PropertyItem.Find(properties, "CloseAllButtonMI");
                if (property != null)
                {
                    closeAllButtonMI.Checked = (bool)property.Value;
                }
                property = PropertyItem.Find(properties, "CLXAllButtonMI");
                if (property != null)
                {
                    closeCLXAllButtonMI.Checked = (bool)property.Value;
                }
                property = PropertyItem.Find(properties, "ReverseAllButtonMI");
                if (property != null)
                {
                    reverseAllButtonMI.Checked = (bool)property.Value;
                }
                property = PropertyItem.Find(properties, "CloseNegativeButtonMI");
                if (property != null)
                {
                    closeNegativeButtonMI.Checked = (bool)property.Value;
                }
                property = PropertyItem.Find(properties, "ClosePositiveButtonMI");
                if (property != null)
                {
                    closePositiveButtonMI.Checked = (bool)property.Value;
                }
                property = PropertyItem.Find(properties, "CloseLongButtonMI");
                if (property != null)
                {
                    closeLongButtonMI.Checked = (bool)property.Value;
                }
                property = PropertyItem.Find(properties, "CloseShortButtonMI");
                if (property != null)
                {
                    closeShortButtonMI.Checked = (bool)property.Value;
                }
                property = PropertyItem.Find(properties, "CloseForInstrumentButtonMI");
                if (property != null)
                {
                    closeForInstrumentButtonMI.Checked = (bool)property.Value;
                }
                property = PropertyItem.Find(properties, "CloseSelectedButtonMI");
                if (property != null)
                {
                    closeSelectedButtonMI.Checked = (bool)property.Value;
                }
                property = PropertyItem.Find(properties, "ReverseForInstrumentButtonMI");
                if (property != null)
                {
                    reverseForInstrumentButtonMI.Checked = (bool)property.Value;
                }
                property = PropertyItem.Find(properties, "ReverseSelectedButtonMI");
                if (property != null)
                {
                    reverseSelectedButtonMI.Checked = (bool)property.Value;
                }
                property = PropertyItem.Find(properties, "CLXForInstrumentButtonMI");
                if (property != null)
                {
                    closeCLXForInstrumentButtonMI.Checked = (bool)property.Value;
                }
                property = PropertyItem.Find(properties, "BreakevenButtonMI");
                if (property != null)
                {
                    breakevenButtonMI.Checked = (bool)property.Value;
                }
            }
            catch { }
            // This call sits outside the try, so the base settings are still applied after one of
            // the reads above has thrown.
            base.callBack(properties);
        }

        /// <summary>
        /// Returns the base color list with the caption of its "parentRowColors" entry replaced by
        /// translated text. The caption is set on the item the base getter returned. If the list
        /// has no such entry, it comes back unchanged.
        /// </summary>
        public override ArrayList ColorProperties
        {
            get
            {
                var list = base.ColorProperties;
                PropertyItem property = PropertyItem.Find(list, "parentRowColors");
                if (property != null)
                {
                    property.Caption = Charting.Localization2.Translate("panel.positions.properties.highlightSuperposition");
                }
                return list;
            }
        }

        /// <summary>
        /// Rereads every visible string of the button strip for the current language. A menu item
        /// and the cb_ button for the same action use the same key, so both always show the same
        /// label.
        /// </summary>
        public override void Localize()
        {
            breakevenButtonMI.Text = Charting.Localization2.Translate("panels.positions.buttons.breakeven");
            closeAllButtonMI.Text = Charting.Localization2.Translate("panels.positions.buttons.closeAll");
            closeCLXAllButtonMI.Text = Charting.Localization2.Translate("panels.positions.buttons.clxAll");
            reverseAllButtonMI.Text = Charting.Localization2.Translate("panels.positions.buttons.reverseAll");
            closeNegativeButtonMI.Text = Charting.Localization2.Translate("panels.positions.buttons.closeNegative");
            closePositiveButtonMI.Text = Charting.Localization2.Translate("panels.positions.buttons.closePositive");
            closeLongButtonMI.Text = Charting.Localization2.Translate("panels.positions.buttons.closeLong");
            closeShortButtonMI.Text = Charting.Localization2.Translate("panels.positions.buttons.closeShort");
            closeForInstrumentButtonMI.Text = Charting.Localization2.Translate("panels.positions.buttons.closeForInstrument");
            closeSelectedButtonMI.Text = Charting.Localization2.Translate("panels.positions.buttons.closeSelected");
            reverseForInstrumentButtonMI.Text = Charting.Localization2.Translate("panels.positions.buttons.reverseForInstrument");
            reverseSelectedButtonMI.Text = Charting.Localization2.Translate("panels.positions.buttons.reverseSelected");
            closeCLXForInstrumentButtonMI.Text = Charting.Localization2.Translate("panels.positions.buttons.clxForInstrument");

            // The cb_ buttons use the menu item keys for their text. Their tooltips use the same
            // keys with ".tooltip" added.
            cb_breakeven.Text = Charting.Localization2.Translate("panels.positions.buttons.breakeven");
            cb_closeAll.Text = Charting.Localization2.Translate("panels.positions.buttons.closeAll");
            cb_closeCLXAll.Text = Charting.Localization2.Translate("panels.positions.buttons.clxAll");
            cb_reverseAll.Text = Charting.Localization2.Translate("panels.positions.buttons.reverseAll");
            cb_closeNegative.Text = Charting.Localization2.Translate("panels.positions.buttons.closeNegative");
            cb_closePositive.Text = Charting.Localization2.Translate("panels.positions.buttons.closePositive");
            cb_closeLong.Text = Charting.Localization2.Translate("panels.positions.buttons.closeLong");
            cb_closeShort.Text = Charting.Localization2.Translate("panels.positions.buttons.closeShort");
            cb_closeForInstrument.Text = Charting.Localization2.Translate("panels.positions.buttons.closeForInstrument");
            cb_closeSelected.Text = Charting.Localization2.Translate("panels.positions.buttons.closeSelected");
            cb_reverseForInstrument.Text = Charting.Localization2.Translate("panels.positions.buttons.reverseForInstrument");
            cb_reverseSelected.Text = Charting.Localization2.Translate("panels.positions.buttons.reverseSelected");
            cb_closeCLXForInstrument.Text = Charting.Localization2.Translate("panels.positions.buttons.clxForInstrument");

            cb_breakeven.Tooltip = Charting.Localization2.Translate("panels.positions.buttons.breakeven.tooltip");
            cb_closeAll.Tooltip = Charting.Localization2.Translate("panels.positions.buttons.closeAll.tooltip");
            cb_closeCLXAll.Tooltip = Charting.Localization2.Translate("panels.positions.buttons.clxAll.tooltip");
            cb_reverseAll.Tooltip = Charting.Localization2.Translate("panels.positions.buttons.reverseAll.tooltip");
            cb_closeNegative.Tooltip = Charting.Localization2.Translate("panels.positions.buttons.closeNegative.tooltip");
            cb_closePositive.Tooltip = Charting.Localization2.Translate("panels.positions.buttons.closePositive.tooltip");
            cb_closeLong.Tooltip = Charting.Localization2.Translate("panels.positions.buttons.closeLong.tooltip");
            cb_closeShort.Tooltip = Charting.Localization2.Translate("panels.positions.buttons.closeShort.tooltip");
            cb_closeForInstrument.Tooltip = Charting.Localization2.Translate("panels.positions.buttons.closeForInstrument.tooltip");
            cb_closeSelected.Tooltip = Charting.Localization2.Translate("panels.positions.buttons.closeSelected.tooltip");
            cb_reverseForInstrument.Tooltip = Charting.Localization2.Translate("panels.positions.buttons.reverseForInstrument.tooltip");
            cb_reverseSelected.Tooltip = Charting.Localization2.Translate("panels.positions.buttons.reverseSelected.tooltip");
            cb_closeCLXForInstrument.Tooltip = Charting.Localization2.Translate("panels.positions.buttons.clxForInstrument.tooltip");

            helpLabelButtonsPanel.Text = Charting.Localization2.Translate("panels.positions.ButtonsPanel.helpLabel");

            // The table part runs only when PositionStore exists. Before that, only the control
            // texts above are updated.
            if (PositionStore != null)
            {
                // Row selection is cleared before the total text and the rows are retranslated.
                PositionStore.ClearSelectedItems();
                // Only the first column gets the translated total label. ApplyItemText also writes
                // to cell index 0 of each row.
                PositionStore.tableColumns[0].TotalText = Charting.Localization2.Translate("panels.positions.quickTable.totalText");
                // If a row throws, the empty catch ends the loop, so later rows keep their old
                // text. base.Localize still runs afterwards.
                try
                {
                    foreach (TableRow liveTableItem in PositionStore.Rows)
                    {
                        // Rows whose item is not a PositionRow are skipped, so only position
                        // rows get their profit text rebuilt.
                        if (liveTableItem.Item is PositionRow pti)
                        {
                            ApplyItemText(pti);
                        }
                    }
                }
                catch { }
            }
            base.Localize();
        }

        /// <summary>
        /// Writes a row's net profit into the cell at index 0 as a formatted amount, using
        /// Utils.getAmountValue. A null positionItem or a null Row returns without changing
        /// anything.
        /// </summary>
        private static void ApplyItemText(PositionRow positionItem)
        {
            var item = positionItem?.Row;

            if (item is null)
            {
                return;
            }

            // Because of ?., a null Position does not throw here: null is passed on to
            // getAmountValue, and whatever that returns becomes the cell text.
            item.Cells[0, true].Text = Utils.getAmountValue(positionItem.Position?.GetNetProfit(true));
        }
    }
}
