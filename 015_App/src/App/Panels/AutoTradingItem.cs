/*
 * Represents one strategy row in a quick table with five fixed columns: the name, then four
 * buttons. Each cell's text and enabled state are worked out on demand from the wrapped script
 * item. The table reads a cell through getColumnLabel, which calls getValue. getValue returns the
 * text and also sets IsEnabled on the row's button cells, based on the script's State and on
 * whether the row is still in its table.
 */
using Accounts;
using AccountSelection;
using com.TalnoNor.Trading.util;
using Core2;
using Performance;
using Resources;
using Runtime.Shared;
using Scripts;
using PropertyHelper = Indicators.ScriptIndicator;
// The running strategy the row shows is the script item whose project the edit cell looks up.
using IScriptItem = Performance.IAccountPerformItems;

namespace App.Panels
{
    public class AutoTradingItem : TableItemBase, ITableItem2.ITableItem
    {
        /// <summary>
        /// Shared by every instance and never reset, so ids keep growing for the life of the
        /// process; the increment takes no lock.
        /// </summary>
        private static int counter = 0;
        /// <summary>
        /// Every element holds the enum's default value, so GetDataType gives that same type for
        /// indices 0 to 4 and String for any higher index.
        /// </summary>
        private static readonly QuickTableComparingType[] comparingTypes = new QuickTableComparingType[5];
        /// <summary>
        /// The order here fixes the indices getValue switches on: 0 name, 1 settings, 2 start, 3
        /// edit, 4 remove. For columns 1, 2 and 4 the header key also serves as the cell text.
        /// </summary>
        private static readonly ColumnParams[] columns = new ColumnParams[]
        {
            new ColumnParams("panel.AutoTradingItem.Name"    , 200, ColumnAlignment.colTxtCenter, false, true, false, false, false, 0, 30, ColumnAlignment2.txtInterval, true),
            new ColumnParams("panel.AutoTradingItem.settings", 20 , ColumnAlignment.colTxtCenter, false, true, false, false, false, 0, 30, ColumnAlignment2.txtInterval, true),
            new ColumnParams("panel.AutoTradingItem.start"   , 20 , ColumnAlignment.colTxtCenter, false, true, false, false, false, 0, 30, ColumnAlignment2.txtInterval, true),
            new ColumnParams("panel.AutoTradingItem.edit"    , 20 , ColumnAlignment.colTxtCenter, false, true, false, false, false, 0, 30, ColumnAlignment2.txtInterval, true),
            new ColumnParams("panel.AutoTradingItem.remove"  , 20 , ColumnAlignment.colTxtCenter, false, true, false, false, false, 0, 30, ColumnAlignment2.txtInterval, true)
        };
        private string itemId;
        private bool isActive = true;
        private IAccountPerformItems script;
        public string ItemId => itemId;

        /// <summary>The strategy the row shows (the program's strategy, a performance item of its account).</summary>
        public Indicators.CustomColumnFactory Strategy => script as Indicators.CustomColumnFactory;

        /// <summary>The row's strategy was asked to stop (its stop button clicked while it ran).</summary>
        public bool IsStopRequested { get; set; }

        public AutoTradingItem(SessionSettings sett, IAccountPerformItems script)
            : base(sett)
        {
            // The first item created gets id "1", the next "2", and so on.
            counter++;
            itemId = counter.ToString();
            this.script = script;
        }

        public int ColumnCount()
        {
            return columns.Length;
        }

        public void addItemListener(IItemListener listener)
        {
        }

        public void removeItemListener(IItemListener listener)
        {
        }

        public string getColumnLabel(int column, out object value)
        {
            value = getValue(column);
            // getValue returns null when there is no script or the column is above 4, and that
            // shows as an empty label.
            return value == null ? string.Empty : value.ToString();
        }

        public override QuickTableComparingType GetDataType(int columnIndex)
        {
            return columnIndex < comparingTypes.Length ? comparingTypes[columnIndex] : QuickTableComparingType.String;
        }

        public object getValue(int column)
        {
            if (script == null)
                return null;

            // True while the row is still among its table's rows. Each button case below combines
            // this with the script's State; Row must already be non-null here.
            var isEnabled = Row.Table.Rows.Contains(Row);

            switch (column)
            {
                case 0:
                    return ((PropertyHelper)script).Name;
                case 1:
                case 4:// Delete
                    // Example: with the row in its table and State 0, the cell is disabled; a
                    // nonzero State or a row no longer in the table enables it.
                    Row.Cells[column, true].IsEnabled = !isEnabled || script.State != 0;
                    return columns[column].HeaderKey;
                case 2:// Stop, Start
                    Row.Cells[column, true].IsEnabled = !isEnabled;
                    // Any nonzero State shows the translated stop text; State 0 shows the start
                    // header key.
                    return script.State != 0 ? global::Charting.Localization2.Translate("panel.AutoTradingItem.stop.descr") : columns[column].HeaderKey;
                case 3:// More Actions
                    if (Row != null && Row.Cells[3, true].Button != null)
                    {
                        // The project is looked up by the script's id as a strategy. When it is
                        // missing or built in, the cell's enabled state is left as it was.
                        var proj = global::Charting.UserSession.Current.GetScriptManager().
                            FindProject(script.GetProjectId(), ProjectType.Strategy);
                        if (proj != null && !proj.IsBuiltIn)
                        {
                            // The cell is disabled only when all three conditions hold: State is
                            // 0, the script builder function is allowed, and the row is in its
                            // table. Any other combination enables it.
                            if ((script.State == 0 && global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_SCRIPT_BUILDER")) && isEnabled)
                                Row.Cells[3, true].IsEnabled = false;
                            else
                                Row.Cells[3, true].IsEnabled = true;
                        }
                    }

                    // The edit cell returns the tooltip text whatever the state.
                    return global::Charting.Localization2.Translate("panel.MoreActions.ToolTip");
                default:
                    return null;
            }
        }

        public ColumnParams GetColumnParams(int i)
        {
            // There is no bounds check, so an index outside 0 to 4 throws.
            return columns[i];
        }
    }
}
