/*
 * An alert action that cancels the orders whose IDs are held as one comma-separated string when
 * the alert runs. The ID string is chosen in the property editor through Properties and callBack,
 * saved and loaded through the OrderID attribute of XmlSettings, and carried over by Clone. Run
 * splits the string, looks each order up in the current user's portfolio and sends its cancel
 * request on a thread-pool thread. Each result arrives in OnCancelOrderResult, which moves itself
 * onto the owner control's thread before it reports success or the translated server error.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Xml;
using Ui2;
using Alerts;
using com.TalnoNor.Trading.util;

namespace Alerts
{
	public class CancewelroToction : AlertAction2
	{
		/// <summary>
		/// Comma-separated order IDs such as "101, 102"; when empty, Run sends nothing.
		/// </summary>
		private string orderIds;

		public CancewelroToction(Calendar.Alert alert) : base(alert)
		{
			orderIds = string.Empty;
			ActionName = Localization.Localizer.Localize("screen.tableAlerts.action.cancelOrder");
		}

		public override int GetActionCode()
		{
			return 7;
		}

		public override async void Run(object obj)
		{
			string[] posIDArray = new string[] { };
			if (!string.IsNullOrEmpty(orderIds))
			{
				// RemoveEmptyEntries drops the blank between two adjacent commas but keeps entries
				// made only of spaces, so "101, ,102" yields "101", " " and "102", and the Trim
				// below turns the middle entry into an empty string.
				posIDArray = orderIds.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
			}

			for (int i = 0; i < posIDArray.Length; i++)
			{
				posIDArray[i] = posIDArray[i].Trim();
				SendNotification("Cancel order started...");

				// An empty ID or the "<None>" placeholder ends the whole run, so later IDs are not
				// cancelled and orderIds keeps its value.
				if (string.IsNullOrEmpty(posIDArray[i]) || posIDArray[i] == "<None>")
				{
					SendNotification("Order ID not set!");
					return;
				}

				Calendar.Order order = null;
				try
				{
   					order = AppContext2.AppContext.CurrentUser()
									.OrderManager.GetPortfolio()
									.GetOrderByID(posIDArray[i]);
				}
				catch (Exception e)
				{
					SendNotification("Cann't find order with this ID");
					return;
				}

				if (order == null)
				{
					SendNotification("Cann't find order with this ID");
					return;
				}

				try
				{
					// An exception from the cancel call is rethrown at the await and reported
					// here, and the loop then goes on to the next ID; the outcome of a sent
					// request comes later through OnCancelOrderResult.
					await Task.Run(() => { order.FDataCache.GetTradingService().CancelOrder(order.GetId(), order.GetInstrument(), OnCancelOrderResult, null, PlacedFrom.INTERNAL); });
				}
				catch (Exception exAction)
				{
					SendNotification("Error occured during cancel order");
				}
			}
			// Reached only when every ID got through the checks without an early return.
			orderIds = string.Empty;
		}

		/// <summary>
		/// When called off the owner control's thread, this method posts itself with BeginInvoke
		/// and returns, so notifications are raised on that control's thread; a null parameter or
		/// Result produces no notification.
		/// </summary>
		private void OnCancelOrderResult(Dispatch.CallbackArgs parameter)
		{
			if (ComboHelper.OwnerControl != null
				&& ComboHelper.OwnerControl.InvokeRequired)
			{
				ComboHelper.OwnerControl.BeginInvoke(new Dispatch.ResultCallback(OnCancelOrderResult), new[] { parameter });
				return;
			}

			if (parameter != null && parameter.Result != null)
			{
				if(parameter.Result.IndexOf("<error code") > -1)
				{
					// The text of the error element is what TranslateError receives.
					string positionID = Utils.GetTagValue(parameter.Result, "error");
					SendNotification(Localization.Localizer.Localize("AdditionalProperty.Cancel order:") + " " + Localization.Localizer.TranslateError(positionID));
				}
				else
				{
					SendNotification(Localization.Localizer.Localize("AdditionalProperty.Order canceled successfully"));
				}
			}
		}

		public override void AntiRun(object obj)
		{
		}

		public override object Clone(Calendar.Alert newAlert)
		{
			return new CancewelroToction(newAlert)
					{
						Parameters = Parameters,
						orderIds = orderIds
					};
		}

		[Browsable(false)]
		public override XmlElement XmlSettings
		{
			get
			{
				XmlElement element = base.XmlSettings;
				element.SetAttribute("ActionCode", GetActionCode().ToString());
				element.SetAttribute("OrderID", orderIds);
				return element;
			}
			set
			{
				base.XmlSettings = value;
				orderIds = value.Attributes["OrderID"].Value;
			}
		}

		public override ArrayList Properties
		{
			get
			{
				ArrayList list = base.Properties;
				// The disable-after-run setting is taken out of the editor's list for this action.
				DynProperty.RemoveProperty(list, "property.disableAfetrRun");

				List<Utils.ComboItem> coll = new List<Utils.ComboItem>();
				foreach (Calendar.Order order in AppContext2.AppContext.CurrentUser().OrderManager.GetPortfolio().GetOrders(true))
				{
					// Each combo item shows "ID instrument name" and holds the bare order ID as
					// its value.
					coll.Add(new Utils.ComboItem(order.GetId() + " " + order.GetInstrument().DisplayName, order.GetId()));
				}

				DynProperty prop = new DynProperty("orderID", orderIds, 21, "property.appearance", coll.ToArray());
				prop.AllowComboList = true;
				list.Add(prop);
				return list;
			}
		}

		public override void callBack(ArrayList v)
		{
			base.callBack(v);
			DynProperty chJ = DynProperty.FindProperty(v, "orderID");
			if (chJ != null)
			{
				orderIds = chJ.Value.ToString();
			}
		}
	}
}
