/*
 * Builds a text table of the visible columns of the row type that a panel kind shows. Each line
 * starts with "        /// " so the table can serve as documentation comments. AllItemsDescription
 * gets a template row from GetItemForPanelType, then writes one line per column that is neither
 * hidden nor ignored. Each line holds the index, the English header, the localized header and, for
 * TableItemBase rows, the column's data type. Panel kinds without a template row give a single
 * fallback line.
 */
using System;
using System.Text;
using System.Reflection;
using LorbeVik.Cache.Instruments;
using Runtime.Script;
using App.Grid;
using OrderEntry;
using VerticalPanelProviders;
// The rows that know their columns' data types: every table row of the program (TableItemBase.GetDataType).
using AlertRowBase = Accounts.TableItemBase;

namespace com.TalnoNor.Trading.controls.builder.screens
{
    [Obfuscation(Exclude=true, ApplyToMembers=true)]
    public class ProjectScreenWizardNewHelper
    {
        public static string AllItemsDescription(PanelType PanelType)
        {
            ITableItem item = GetItemForPanelType(PanelType);
            if (item != null)
            {
                StringBuilder str_builder = new StringBuilder();
                // The heading row's columns match the padding widths used below.
                str_builder.Append("        /// \r\n        /// Index       Name                        Localization                 Type\r\n        /// -------------------------------------------------------------------------\r\n");
                for (int i = 0; i < item.ColumnCount(); i++)
                {
                    ColumnParams colParam = item.GetColumnParams(i);
                    if (!colParam.Hidden && !AppPaths.GenericHelper.IsIgnoredColumn(colParam.HeaderKey))
                    {
                        // Indexes 0–9 get one extra space so the name column lines up, e.g. "[3]"
                        // is followed by nine spaces and "[12]" by eight.
                        string s = string.Format("        /// [{0}]        {1}", i, (i > 9 ? "" : " "));
                        s += Charting.Localization2.TranslateIn(colParam.HeaderKey, "en");
                        // Padding to 52 and then 81 characters starts the localized header and the
                        // type at fixed positions; a longer text is not padded and pushes the
                        // later columns right.
                        if (s.Length < 52)
                            s = s.PadRight(52);
                        s += Charting.Localization2.Translate(colParam.HeaderKey);
                        if (s.Length < 81)
                            s = s.PadRight(81);
                        
                        // Only TableItemBase rows can report a column's data type, so other rows
                        // end after the localized header.
                        if (item is AlertRowBase)
                            s += ((AlertRowBase)item).GetDataType(i).ToString();
                        
                        str_builder.Append(s);
                        // The newline depends on the column index, not on later visible columns,
                        // so hidden or ignored columns after the last shown one leave a trailing
                        // newline.
                        if (i + 1 < item.ColumnCount())
                            str_builder.Append(Environment.NewLine);
                    }
                }
                return str_builder.ToString();
            }
            // Returned for every panel kind that has no template row.
            return "        /// PanelType is NotSpecified.";
        }

        /// <summary>
        /// Builds a fresh row each call, passing null for the session except in the order-history
        /// case, null for its other data, and the application settings.
        /// </summary>
        private static ITableItem GetItemForPanelType(PanelType panelType)
        {
            // The template row of each panel kind is the row type that panel shows (Runtime.Script.PanelType):
            // orders, positions, order history, time and sales and the event log. Every other kind, like
            // NotSpecified, has no template row.
            switch (panelType)
            {
                case PanelType.NotSpecified:
                    return null;
                case PanelType.Orders:
                    return new global::Accounts.OrderTableModel((global::Charting.UserSession)null, null, global::Charting.AppContext.Instance.GetSettings());
                case PanelType.Positions:
                    return new global::Accounts.PositionRow(null, global::Charting.AppContext.Instance.GetSettings());
                case PanelType.OrderHistory:
                    return new global::Accounts.OrderBookRow(global::Charting.UserSession.Current, null, global::Charting.AppContext.Instance.GetSettings());
                case PanelType.TimeSales:
                    return new global::Accounts.TimeSalesItem();
                case PanelType.EventLog:
                    return new global::Accounts.EventLogItem();
                default:
                    return null;
            }
        }
    }
}
