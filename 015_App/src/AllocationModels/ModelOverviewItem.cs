/*
 * Adapts one model portfolio to a four-column table row showing name, currency, a threshold as a
 * percentage, and a timestamp. The static constructor builds the column descriptors once for all
 * rows, and ColumnCount and GetColumnParams read them. getValue and getColumnLabel map the same
 * column index to the raw value and to its display text. Listeners are kept in a per-row list that
 * ignores duplicates. The parameterless constructor leaves the model null, so such an instance can
 * only supply column metadata.
 */
using System;
using System.Collections.Generic;
using AccountSelection;
using Accounts;
using com.TalnoNor.Trading.util;
using ITableItem2;
using Resources;
using GroupAccount = App.Portfolio.PortfolioSnapshot;

namespace AllocationModels
{
    internal class ModelOverviewItem : TableItemBase, ITableItem
    {
        /// <summary>
        /// Shared by every row; the order of entries must match the column indexes used in getValue
        /// and getColumnLabel.
        /// </summary>
        private static ColumnParams[] columnDescriptors;
        private List<IItemListener> itemListeners;
        private GroupAccount model;

        /// <summary>The model portfolio the row shows.</summary>
        public GroupAccount Model => model;

        /// <summary>
        /// Makes a row with no model and no session settings; ItemId and the value methods would
        /// dereference the null model, so this instance serves only for column layout.
        /// </summary>
        public ModelOverviewItem()
            : base(null)
        { itemListeners = new List<IItemListener>(); }

        public ModelOverviewItem(GroupAccount model, TradeHistory.SessionSettings sessionSettings)
            : base(sessionSettings)
        {
            itemListeners = new List<IItemListener>();
            this.model = model;
        }

        public string ItemId
        {
            get
            {
                // The row's identity is the portfolio id as text.
                return model.PortfolioId.ToString();
            }
        }

        public void addItemListener(IItemListener listener)
        {
            if (!itemListeners.Contains(listener))
            {
                itemListeners.Add(listener);
            }
        }

        public int ColumnCount()
        {
            return columnDescriptors.Length;
        }

        /// <summary>
        /// Returns the text to display and hands back the raw value through value, so the table
        /// gets both from one call; columns outside 0 to 3 give empty text.
        /// </summary>
        public string getColumnLabel(int column, out object value)
        {
            value = getValue(column);
            switch (column)
            {
                case 0:
                    return model.Name;

                case 1:
                    return model.Currency;

                case 2:
                    // Two decimals plus a percent sign, so a threshold of 5 shows as 5.00%, with
                    // separators following the current culture.
                    return model.RebalanceThreshold.ToString("N2") + "%";

                case 3:

                    // DateTime.MinValue marks a model without a timestamp, which shows the
                    // translated N/A text; otherwise the time is converted with the session
                    // settings when present, and formatted unchanged when they are not.
                    if (model.Timestamp != DateTime.MinValue)
                    {
                        return
                            Utils.FormatDateTimeFromMillis
                            (
                                SessionSettings != null
                                ? SessionSettings.ToLocalTime(model.Timestamp, global::Charting.UserSession.Current.DCache)
                                : model.Timestamp
                            );
                    }

                    return Charting.Localization2.Translate("general.N_A");

                default:
                    return string.Empty;
            }
        }

        public ColumnParams GetColumnParams(int i)
        {
            ColumnParams param = columnDescriptors[i];
            // Column 2, the threshold, is flagged as a graph column on the descriptor before it is
            // returned.
            if (i == 2)
            { param.isGraph = true; }
            return param;
        }

        public object getValue(int column)
        {
            switch (column)
            {
                case 0:
                    return model.Name;

                case 1:
                    return model.Currency;

                case 2:
                    return model.RebalanceThreshold;

                case 3:
                    return model.Timestamp;

                default:
                    return string.Empty;
            }
        }

        public void removeItemListener(IItemListener listener)
        {
            if (itemListeners.Contains(listener))
            {
                itemListeners.Remove(listener);
            }
        }

        static ModelOverviewItem()
        {
            columnDescriptors = new ColumnParams[]
            {
                new ColumnParams("screen.PortfolioManagement.ModelDetails.Overview.General.TableItem.ModelName", 65, ColumnAlignment.BASIC, false, true, false, false, false, 0.0, 30, ColumnAlignment2.LEFT, true),
                new ColumnParams("screen.PortfolioManagement.ModelDetails.Overview.General.TableItem.ModelDescription", 65,ColumnAlignment.BASIC,  false, true, false, false, false, 0.0, 30, ColumnAlignment2.LEFT, true),
                new ColumnParams("screen.PortfolioManagement.ModelDetails.Overview.General.TableItem.LiquidationLevel", 65, ColumnAlignment.NUMBER_2,  false, true, false, false, false, 0.0, 30, ColumnAlignment2.LEFT, true),
                new ColumnParams("screen.PortfolioManagement.ModelDetails.Overview.General.TableItem.CreationDate", 65, ColumnAlignment.BASIC, false, true, false, false, false, 0.0, 30, ColumnAlignment2.LEFT, true),
            };
        }
    }
}
