/*
 * A time-in-force combo box for a property whose value is an ExpiryValue. It offers only the codes
 * that some permitted route allows for the relevant order types. User selections and FILL_TIF
 * commands both update the stored expiry and raise Changed. The isFilling flag lets a
 * command-driven selection skip the expiry handling that a user selection goes through. If the
 * stored code is not among those offered, an extra Unsupported entry with value -1 is shown
 * instead.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using Controls2;
using Core2;
using Resources;
using Widgets;
using App.Shared;
using ApplicationHost = Charting.UserSession;
using ComboItem = com.TalnoNor.Trading.util.Utils.ComboItem;
using static OrderEntry.AdvancedOrderEntry;
using static Bindings2.ComboBoxHelper;

namespace ChartControls {
    [ScreenName("TIFSelector")]
    public partial class TifSelector : UserControl, CellBase, ICommandHandler<AdvancedComboBoxCommand>, IChartQuantityHost {
        /// <summary>
        /// FILL_TIF selects and relabels the item with this value, and it is the only item whose
        /// reselection re-runs the change handler.
        /// </summary>
        private const int GtdTif = 11003;

        private string guid;
        private ExpiryValue expiry;
        /// <summary>
        /// True only while FILL_TIF is being processed, so the selection change it triggers skips
        /// ApplyExpireTimeToTif.
        /// </summary>
        private bool isFilling;
        private AdvancedComboBox cbTIF;

        public string Guid {
            get { return guid; }
        }
        public string ControlName {
            get { return cbTIF.Name; }
            set { cbTIF.Name = value; }
        }
        public event EventHandler Changed;

        public TifSelector(PropertyItem prop) {
            guid = GuidFactory.NewGuid();
            InitializeComponent();
            // The set gathers each code allowed by at least one permitted route for at least one
            // order type, so a code shared by several routes is listed once.
            HashSet<int> validTifsSet = new HashSet<int>();
            ApplicationHost host = global::Charting.UserSession.Current;
            IEnumerable<int> types = prop.orderTypes == null ? Charting.ActiveTradeManager.ExchangeOrderKinds : (prop.orderTypes.Cast<int>());
            foreach (String routingID in host.GetRoutes().GeneratePermissionRoutingIDs()) {
                Route route = host.GetRoutes().FindRouteByName(routingID);
                foreach (int orderType in types) {
                    if (route.IsAllowableOrderType(orderType)) {
                        for (int i = 0; i < Charting.ActiveTradeManager.TifCodes.Length; i++) {
                            int timeInForce = Charting.ActiveTradeManager.TifCodes[i];
                            if (route.IsAllowableTif(timeInForce, orderType))
                                validTifsSet.Add(timeInForce);
                        }
                    }
                }
            }

            List<ComboItem> items = new List<ComboItem>();
            // Items follow TifCodes order, and TifNames is read at the same index, so the two
            // arrays must stay parallel.
            for (int i = 0; i < Charting.ActiveTradeManager.TifCodes.Length; i++) {
                int curTif = Charting.ActiveTradeManager.TifCodes[i];
                if (validTifsSet.Contains(curTif))
                    items.Add(new ComboItem(Charting.Localization2.Translate(Charting.ActiveTradeManager.TifNames[i]), curTif));
            }

            cbTIF.Items.AddRange(items);

            expiry = (ExpiryValue)prop.Value;
            // SelectValue doubles as a found test. When no item carries the stored code, a -1
            // Unsupported item is appended and selected.
            if (!global::Bindings2.ComboBoxHelper.SelectValue(cbTIF, expiry.timeInForce))
            {
                cbTIF.Items.Add(new ComboItem(Charting.Localization2.Translate("Unsupported"), -1));
                global::Bindings2.ComboBoxHelper.SelectValue(cbTIF, -1);
            }

            // Handlers are attached only after the initial selection, so building the list raises
            // no Changed.
            cbTIF.SelectedIndexChanged += cbTIF_SelectedIndexChanged;
            cbTIF.OnSameItemSelected += cbTIF_SameItemSelected;

            AppendTifDatesToCombo(expiry.date, cbTIF);
        }

        private void cbTIF_SelectedIndexChanged(object sender, EventArgs e) {
            if (!isFilling) {
                // expiry.date is passed by reference, so this call can change the stored date
                // before the code is read below.
                ApplyExpireTimeToTif(cbTIF, ref expiry.date, FindForm());
            }

            expiry.timeInForce = (int)((ComboItem)cbTIF.SelectedItem).value;
            RaiseChanged();
        }

        private void cbTIF_SameItemSelected(object sender, EventArgs e) {
            if ((int)((ComboItem)cbTIF.SelectedItem).value == GtdTif) {
                // Reselecting the same item raises no index change, so for this code the handler
                // is called directly to repeat the expiry handling.
                cbTIF_SelectedIndexChanged(sender, e); // simulate value changed ;)
            }
        }

        private void RaiseChanged() {
            if (Changed != null)
                Changed(this, EventArgs.Empty); // notify
        }

        /// <summary>
        /// the only command we process here is FILL_TIF
        /// </summary>
        /// <param name="command"></param>
        /// <param name="parameters">{ tif Id, expiry date }</param>
        public void ProcessCommand(AdvancedComboBoxCommand command, params object[] parameters) {
            if (command == AdvancedComboBoxCommand.FILL_TIF) {
                // Only parameters[1] is read, as the date. The id in parameters[0] is ignored, and
                // the code selected is always GtdTif.
                expiry.date = (DateTime)parameters[1];
                try {
                    isFilling = true;
                    // If the index changes, the change handler runs: it stores the code and raises
                    // Changed, while isFilling makes it skip ApplyExpireTimeToTif. The selected
                    // item is then renamed to the TIF name followed by the short date.
                    global::Bindings2.ComboBoxHelper.SelectValue(cbTIF, GtdTif);
                    (cbTIF.SelectedItem as ComboItem).Text = $"{Charting.Localization2.Translate(Charting.ActiveTradeManager.GetTifName(expiry.timeInForce))} {expiry.date.ToShortDateString()}";
                    cbTIF.Refresh();
                } finally {
                    // Reset in finally, so an exception cannot leave later user selections
                    // skipping the expiry handling.
                    isFilling = false;
                }
            }
        }

        public void ProcessCommand(string command, params object[] parameters) {
            AdvancedComboBoxCommand cmd;
            // Names that are not AdvancedComboBoxCommand members are ignored. Enum.TryParse also
            // accepts numeric strings.
            if (Enum.TryParse(command, out cmd)) {
                ProcessCommand(cmd, parameters);
            }
        }

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            this.cbTIF = new AdvancedComboBox();
            // 
            // cbTIF
            // 
            this.cbTIF.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbTIF.DroppedDown = false;
            this.cbTIF.Location = new System.Drawing.Point(0, 0);
            this.cbTIF.MaxDisplayedItems = 10;
            this.cbTIF.MaxDropDownWidth = 400;
            this.cbTIF.MinDropDownWidth = 20;
            this.cbTIF.Name = "cbTIF";
            this.cbTIF.SelectedIndex = -1;
            this.cbTIF.SelectedItem = null;
            this.cbTIF.Size = new System.Drawing.Size(200, 30);
            this.cbTIF.TabIndex = 0;
            // 
            // TifSelector
            // 
            this.AutoScaleMode = AutoScaleMode.None;
            this.Controls.Add(this.cbTIF);
            this.Size = new System.Drawing.Size(200, 30);
            this.AutoSize = false;
        }
        #endregion
    }
}
