/*
 * Alert action that closes positions picked in the alert's property grid, kept as one ID string.
 * Properties lists open positions from every data cache the session holds, callBack stores the
 * pick, and XmlSettings saves and restores it under the PositionID attribute. When the alert
 * fires, Run looks up each ID, builds a close message carrying OnClosePositionResponse as its
 * callback and sends it through the position's own data cache; a finally block clears the ID
 * string however the run ends. The response handler shows the outcome on the UI thread, then
 * either opens a dialog or logs the raw server message.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using com.TalnoNor.Trading.util;
using Connection;
using Core2;
using Instruments2;
using Resources;
using __n703841a823fdae69c88b983d;
using __n91b1ae632f1d7cfa6b0f5729;
using Alert = OrderTypes.Alert;
// The order or position the action acts on: their common base (id, instrument, its account's cache).
using ITradingEntity = OrderTypes.PositionBase;
using ClosePositionMessage = App.Messages.OrderDetailsMessage;
using IClosePositionFields = App.Messages.OrderDetailsMessage;
using XmlParser = OrderTypes.MessageParser;

// The order requests' answer and its callback, as the positions panel names them.
using CloseCallback = Connections.ResultCallback;
using CloseRequest = Connections.OrderResult;
namespace TableAlerts {
	public class ClosePositionAction : AlertAction2 {

        /// <summary>
        /// IDs of positions to close, split on commas in Run.
        /// </summary>
        private string positionIds;

        public ClosePositionAction(Alert alert) : base(alert)
        {
            positionIds = string.Empty;
            cya = Charting.Localization2.Translate("screen.tableAlerts.action.closePosition");;
        }

        public override int GetActionCode()
        {
            // Written out as the ActionCode attribute by XmlSettings.
            return 8;
        }

        /// <summary>
        /// Positions are closed one after another; each send is awaited before the next ID is
        /// looked up.
        /// </summary>
        public override async void Run(object obj)
        {
            try
            {
                string[] posIDArray = new string[0];
                if (!string.IsNullOrEmpty(positionIds))
                {
                    // Entries are not trimmed here, so "a, b" gives a second ID with a leading
                    // space.
                    posIDArray = positionIds.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                }
                
                for (var i = 0; i < posIDArray.Length; i++)
                {
                    this.ShowAlertMessage("Close position started...");
                    // A blank or "<None>" ID, or a failed lookup, ends the whole run; later IDs
                    // are not tried, but the finally block still empties positionIds.
                    if (string.IsNullOrEmpty(posIDArray[i]) || posIDArray[i] == "<None>")
                    {
                        this.ShowAlertMessage("Position ID not set!");
                        return;
                    }

                    OrderTypes.Position2 pos = null;
                    try
                    {
                        pos = global::Charting.UserSession.Current.DCache.FindPosition(posIDArray[i]);
                    }
                    catch
                    {
                        this.ShowAlertMessage("Cann't find position with this ID");
                        return;
                    }

                    if (pos == null)
                    {
                        this.ShowAlertMessage("Cann't find position with this ID");
                        return;
                    }

                    // with callback
                    try
                    {
                        await Task.Run(() =>
                        {
                            // Building and sending the message both run on a pool thread; Venue
                            // carries the response callback, and an exception in either step is
                            // caught below, after which the loop continues.
                            ClosePositionMessage netCloseParam = Indicators.OrderExecutor.CreateClosePositionMessage(pos, Charting.ActiveTradeManager.PlacedFrom.TABLE_ALERT);
                            netCloseParam.Venue = this.OnClosePositionResponse;
                            pos.GetDataCache().VendorStream.ClosePosition(netCloseParam);
                        });
                    }
                    catch
                    {
                        this.ShowAlertMessage("Error occured during closing position");
                    }
                }
            }
            finally
            {
                // Runs on every exit from Run, including the early returns, so a triggered
                // selection is not used again.
                positionIds = string.Empty;
            }
        }

        void OnClosePositionResponse(CloseRequest parameter)
		{
			// Unlike the cancel handler, a null response or message is dropped before any thread
			// switch.
			if(parameter == null || parameter.Message == null) {
                return;
            }

            // Re-queues itself on the UI control's thread when called from another thread; with no
            // UI control set it continues on the calling thread.
            if(Bindings2.ComboBoxHelper.UiThreadControl != null && Bindings2.ComboBoxHelper.UiThreadControl.InvokeRequired)
			{
				Bindings2.ComboBoxHelper.UiThreadControl.BeginInvoke(new CloseCallback(OnClosePositionResponse),new object[]{parameter});
				return;
			}
			
            // Three outcomes: an error code element shows its translated error text, a message
            // with an order-id puts that value into the success text, and anything else shows a
            // plain success.
            if(parameter.Message.IndexOf("<error code") > -1){
            	this.ShowAlertMessage(Charting.Localization2.Translate("AdditionalProperty.Close position:")+
            	         " "+Charting.Localization2.Translate(XmlParser.GetValue(parameter.Message,"error")));
            }else if(parameter.Message.Contains("order-id")){
                this.ShowAlertMessage(Localizer.GetString("AdditionalProperty.Position: {1} closed successfully",new string[]{XmlParser.GetValue(parameter.Message,"order-id")},null));
            }else{
            	this.ShowAlertMessage(Charting.Localization2.Translate("AdditionalProperty.Position closed successfully"));
            }

            // When Utils.confirmClosePosition is set and "symbol" appears after the first
            // character, the symbol and account attributes of the position-closed element are
            // shown in a dialog; otherwise the raw message is logged as server information.
            if(Utils.confirmClosePosition && parameter.Message.IndexOf("symbol") > 0){
                var symbol = XmlParser.GetAttribute(parameter.Message, "position-closed", "symbol");
                var account = XmlParser.GetAttribute(parameter.Message, "position-closed", "account");
                OrderEntry2.AdvancedMessageBox.ShowErrorDialog(Charting.Localization2.Translate("screen.closePosition.positionWasClose")+" "+symbol+" on "+account, Charting.Localization2.Translate("Confirmation"));
            }else{
                Utils.Log("Server", parameter.Message, global::OrderTypes.QuoteField2.Information, default(Trading.Orders.QuoteField), false);
            }
		}
		
		public override void AntiRun(object obj) {
			
		}
		
		public override object Clone(Alert newAlert)
		{
			// Copies the enabled flag and the selected IDs into a new action bound to newAlert.
			return new ClosePositionAction(newAlert){Enabled = this.Enabled,positionIds = this.positionIds};
		}
		
		[Browsable(false)]
		public override System.Xml.XmlElement XmlSettings {
			get {
				System.Xml.XmlElement element = base.XmlSettings;
				
				element.SetAttribute("ActionCode",this.GetActionCode().ToString());
				element.SetAttribute("PositionID",positionIds);
	 			return element;
	 		}
			set {
				base.XmlSettings = value;	
				// Expects the PositionID attribute the getter writes; an element without it makes
				// this line throw.
				positionIds = value.Attributes["PositionID"].Value;
			}
		}
		
		public override ArrayList Properties {
			get {
                ArrayList props = base.Properties;

                // The base disable-after-run setting is taken out of this action's grid.
                PropertyItem.RemoveProperty(props, "property.disableAfetrRun");

                List<Utils.ComboItem> listItems = new List<Utils.ComboItem>();

                // Positions are gathered from every connection's trading state (each holds its
                // accounts' positions). This differs from the cancel action, which lists orders
                // from the session's main trading state only.
                foreach (TradeHistory.DataCache2 tradingState in global::Charting.UserSession.Current.GetDataCaches())
                {
                    foreach (OrderTypes.Position2 sv in tradingState.OpenOrdersCache.Positions)
                    {
                        listItems.Add(new Utils.ComboItem(sv.GetId() + " " + sv.GetInstrument().DisplayName, sv.GetId()));
                    }
                }
                

                PropertyItem current = new PropertyItem("positionID", positionIds, 21, "property.appearance", listItems.ToArray());

                // Only one position can be picked in the grid, though Run still splits the stored
                // string on commas.
                current.AllowMultiple = false;
                props.Add(current);

                return props;
            }
		}
		
		public override void callBack(ArrayList v) {
			base.callBack(v);
			PropertyItem g = PropertyItem.Find(v,"positionID");
			if (g != null) {
			   // A null grid value keeps the previous IDs rather than clearing them.
			   if(g.Value != null) positionIds = g.Value.ToString();
			}
		}
	}
}
