/*
 * Alert action that cancels one or more orders whose IDs the user picks in the alert's property
 * grid. The IDs are kept as one comma-separated string: Properties offers the session's orders as
 * a multi-select list, callBack stores the pick, and XmlSettings saves and restores it under the
 * OrderID attribute. When the alert fires, Run looks up each ID in the session's cache and sends a
 * cancel request with OnCancelOrderResponse as its callback, which reports the server's answer on
 * the UI thread. Run clears the stored IDs once its loop completes, so a selection is acted on
 * once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using com.TalnoNor.Trading.util;
using Connection;
using Instruments2;
using Resources;
using __n703841a823fdae69c88b983d;
using __n0908984526987eec96e00687;
using Alert = OrderTypes.Alert;
// The order or position the action acts on: their common base (id, instrument, its account's cache).
using ITradingEntity = OrderTypes.PositionBase;

// The order requests' answer and its callback, as the positions panel names them.
using CloseCallback = Connections.ResultCallback;
using CloseRequest = Connections.OrderResult;
using CancelOrderParams = App.Messages.GroupedOrderMessage;
namespace TableAlerts {
	public class CancewelroToction : AlertAction2 {
		
		/// <summary>
		/// Comma-separated order IDs from the property grid; empty means Run has nothing to cancel.
		/// </summary>
		private string orderIds;
		
		public CancewelroToction(Alert alert) : base(alert) {
			orderIds = string.Empty;
			cya = Charting.Localization2.Translate("screen.tableAlerts.action.cancelOrder");
		}
		
		public override int GetActionCode()
		{
			// Written out as the ActionCode attribute by XmlSettings.
			return 7;
		}
		
		/// <summary>
		/// Async void, so no caller can await the whole run; each cancel is awaited before the next
		/// ID is handled.
		/// </summary>
		public override async void Run(object obj) {

            string[] posIDArray = new string[0];
            if (!string.IsNullOrEmpty(orderIds)) {
                // RemoveEmptyEntries drops blanks, so "a,,b" yields two IDs. Spaces around an ID
                // are trimmed in the loop.
                posIDArray = orderIds.Split(new char[]{','}, StringSplitOptions.RemoveEmptyEntries);
            }

            for (var i = 0; i < posIDArray.Length; i++) {
                posIDArray[i] = posIDArray[i].Trim();
                this.ShowAlertMessage("Cancel order started...");
                // A blank or "<None>" ID, or a lookup that throws or finds nothing, ends the whole
                // run here, so later IDs are not tried and orderIds is not cleared.
                if (string.IsNullOrEmpty(posIDArray[i]) || posIDArray[i] == "<None>") {
                    this.ShowAlertMessage("Order ID not set!");
                    return;
                }

                OrderTypes.ProtectiveOrder order = null;
                try {
                    order = global::Charting.UserSession.Current.DCache.FindOrder(posIDArray[i]);
                } catch {
                    this.ShowAlertMessage("Cann't find order with this ID");
                    return;
                }

                if (order == null) {
                    this.ShowAlertMessage("Cann't find order with this ID");
                    return;
                }

                // with callback
                try {
                    CancelOrderParams cancelOrderParams = CancelOrderBuilder.Create(order, this.OnCancelOrderResponse, null, PlacedFrom.TABLE_ALERT);
                    // The cancel request goes out on a pool thread; a failure there is caught
                    // below and the loop moves on to the next ID.
                    await Task.Run(() => order.GetDataCache().VendorStream.CancelOrder(cancelOrderParams));
                } catch {
                    this.ShowAlertMessage("Error occured during cancel order");
                }
            }

            // Reached only when the loop finishes without an early return.
            orderIds = string.Empty;
		}
		
		void OnCancelOrderResponse(CloseRequest parameter)
		{
			// Responses may arrive on another thread; the handler re-queues itself on the UI
			// control's thread and returns, so the messages below are shown there. With no UI
			// control set it runs on the calling thread.
			if( Bindings2.ComboBoxHelper.UiThreadControl != null && Bindings2.ComboBoxHelper.UiThreadControl.InvokeRequired)
			{
				Bindings2.ComboBoxHelper.UiThreadControl.BeginInvoke(new CloseCallback(OnCancelOrderResponse),new object[]{parameter});
				return;
			}
			
			if(parameter != null && parameter.Message != null){
				// A message holding an error code element shows its translated error text; any
				// other message counts as success. A null response or message shows nothing.
				if(parameter.Message.IndexOf("<error code") > -1){
					this.ShowAlertMessage(Charting.Localization2.Translate("AdditionalProperty.Cancel order:")+
						" "+Charting.Localization2.Translate(OrderTypes.MessageParser.GetValue(parameter.Message,"error")));
				}else{
					this.ShowAlertMessage(Charting.Localization2.Translate("AdditionalProperty.Order canceled successfully"));
				}
			}
		}
		
		public override void AntiRun(object obj) {
			
		}
		
		public override object Clone(Alert newAlert)
		{
			// Copies the enabled flag and the selected IDs into a new action bound to newAlert.
			return new CancewelroToction(newAlert){Enabled = this.Enabled,orderIds = this.orderIds};
		}		
		
		[Browsable(false)]
		public override System.Xml.XmlElement XmlSettings {
			get {		
				System.Xml.XmlElement element = base.XmlSettings;
				
				element.SetAttribute("ActionCode",GetActionCode().ToString());
				element.SetAttribute("OrderID",orderIds);
	 			return element; 
	 		}
			set
			{
				base.XmlSettings = value;	
				// Expects the OrderID attribute the getter writes; an element without it makes
				// this line throw.
				this.orderIds = value.Attributes["OrderID"].Value;
			}
		}
		
		public override ArrayList Properties{
			get{
				ArrayList props = base.Properties;

                // The base disable-after-run setting is taken out of this action's grid.
                PropertyItem.RemoveProperty(props, "property.disableAfetrRun");

                List<Utils.ComboItem> listItems = new List<Utils.ComboItem>();

                foreach (OrderTypes.ProtectiveOrder t in global::Charting.UserSession.Current.DCache.GetOrders(true))
                {
                    listItems.Add(new Utils.ComboItem(((ITradingEntity)t).GetId() + " " + t.GetInstrument().DisplayName, ((ITradingEntity)t).GetId()));
                }

                // Each entry shows "ID instrument" and stores the bare ID; AllowMultiple lets the
                // value hold several IDs, which Run splits on commas.
                PropertyItem current = new PropertyItem("orderID", orderIds, 21, "property.appearance", listItems.ToArray());
                current.AllowMultiple = true;
				
				props.Add(current);
						
				return props;
			}
		}
		
		public override void callBack(ArrayList v) {
			base.callBack(v);
			PropertyItem g = PropertyItem.Find(v,"orderID");
			if (g != null) {
                // Takes the grid's value as the new ID string; with no orderID item the old IDs
                // stay.
                this.orderIds = g.Value.ToString();
			}
		}
	}
}
