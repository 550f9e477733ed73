/*
 * An alert action that closes the positions whose IDs are held as one comma-separated string when
 * the alert runs. The ID string is picked in the property editor from the visible positions of
 * every data cache, saved and loaded through the PositionID attribute of XmlSettings, and carried
 * over by Clone. Run looks each ID up in the current user's portfolio, builds a close request from
 * the position and sends it on a thread-pool thread. The server's reply arrives in
 * OnClosePositionResult, which moves itself onto the owner control's thread, reports the result
 * and then either shows a confirmation box or passes the reply to the shared response handler.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Xml;
using Ui2;
using Alerts;
using OrderEntry;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.util;

namespace Alerts
{
	public class ClosePositionAction : AlertAction2
	{
		/// <summary>
		/// Comma-separated position IDs; when empty, Run sends nothing.
		/// </summary>
		private string positionIds;

		public ClosePositionAction(Calendar.Alert alert) : base(alert)
		{
			positionIds = string.Empty;
			ActionName = Localization.Localizer.Localize("screen.tableAlerts.action.closePosition");
		}

		public override int GetActionCode()
		{
			return 8;
		}

		public override async void Run(object obj)
		{
			// The finally clears positionIds on every exit from this body, including the early
			// returns below.
			try
			{
				string[] posIDArray = new string[] { };
				if (!string.IsNullOrEmpty(positionIds))
				{
					posIDArray = positionIds.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
				}

				for (int i = 0; i < posIDArray.Length; i++)
				{
					SendNotification("Close position started...");
					// The entries are not trimmed, so in "101, 102" the second ID is looked up as
					// " 102".
					if ((posIDArray[i] == null) || (posIDArray[i].Length == 0) || (posIDArray[i] == "<None>"))
					{
						SendNotification("Position ID not set!");
						return;
					}

					Calendar.IPosition pos = null;
					try
					{
						pos = AppContext2.AppContext.CurrentUser()
											.OrderManager.GetPortfolio()
											.GetPositionByID(posIDArray[i]);
					}
					catch (Exception e)
					{
						SendNotification("Cann't find position with this ID");
						return;
					}
					if (pos == null)
					{
						SendNotification("Cann't find position with this ID");
						return;
					}

					try
					{
						// The position is cast to DataCacheBusinessObject to reach its data cache;
						// an exception thrown in here, including from that cast, is rethrown at
						// the await and reported, and the loop goes on to the next ID.
						await Task.Run(() =>
						{
							ClosePositionsRequest data = pos.CreateCloseRequest(PlacedFrom.INTERNAL);
							((DataCacheBusinessObject)pos).FDataCache.GetTradingService().ClosePositions(data, this.OnClosePositionResult);
						});
					}
					catch (Exception exAction)
					{
						SendNotification("Error occured during closing position");
					}
				}
			}
			finally
			{
				positionIds = string.Empty;
			}
		}

		/// <summary>
		/// When called off the owner control's thread, this method posts itself with BeginInvoke
		/// and returns, so the message box and notifications run on that control's thread.
		/// </summary>
		private void OnClosePositionResult(Dispatch.CallbackArgs parameter)
		{
			if (ComboHelper.OwnerControl != null
				&& ComboHelper.OwnerControl.InvokeRequired)
			{
				ComboHelper.OwnerControl.BeginInvoke(new Dispatch.ResultCallback(OnClosePositionResult), new[] { parameter });
				return;
			}

			if (parameter != null && parameter.Result != null)
			{
				// An error tag is checked before "order-id", so a reply holding both is reported
				// as an error.
				if (parameter.Result.IndexOf("<error code") > -1)
				{
					var positionID = Utils.GetTagValue(parameter.Result, "error");
					SendNotification(Localization.Localizer.Localize("AdditionalProperty.Close position:") + " " + Localization.Localizer.TranslateError(positionID));
				}
				else if (parameter.Result.Contains("order-id"))
				{
					// The order-id tag value fills the {1} placeholder of the success message.
					string posId = Utils.GetTagValue(parameter.Result, "order-id");
					SendNotification(Localization.Localizer.Localize("AdditionalProperty.Position: {1} closed successfully", new string[] { posId }, null));
				}
				else
				{
					SendNotification(Localization.Localizer.Localize("AdditionalProperty.Position closed successfully"));
				}
			}

			// This check uses the same null guard as above. IndexOf > 0
			// requires "symbol" past the first character.
			if (Utils.ConfirmationEnabled && parameter != null && parameter.Result != null && parameter.Result.IndexOf("symbol") > 0 )
			{
				// The symbol and account attributes of the position-closed element fill the
				// confirmation text, and the return below means HandleServerResponse is not called
				// in this case.
				var symbolGzn = XmlHelpers.XmlHelper.GetElementAttribute(parameter.Result, "position-closed", "symbol");
				var AccountGzn = XmlHelpers.XmlHelper.GetElementAttribute(parameter.Result, "position-closed", "account");
				AdvancedMessageBox.ShowError(Localization.Localizer.Localize("screen.closePosition.positionWasClose") + ' ' + symbolGzn + " on " + AccountGzn, Localization.Localizer.Localize("Confirmation"));
				return;
			}
			// Replies that do not take the confirmation path go to the shared handler with an
			// empty second argument.
			Utils.HandleServerResponse(parameter.Result, "");
			
		}

		public override void AntiRun(object obj)
		{
		}

		public override object Clone(Calendar.Alert newAlert)
		{
			return new ClosePositionAction(newAlert)
					{
						Parameters = Parameters,
						positionIds = positionIds
					};
		}

		[Browsable(false)]
		public override XmlElement XmlSettings
		{
			get
			{
				XmlElement element = base.XmlSettings;
				element.SetAttribute("ActionCode", GetActionCode().ToString());
				element.SetAttribute("PositionID", positionIds);
				return element;
			}
			set
			{
				base.XmlSettings = value;
				positionIds = value.Attributes["PositionID"].Value;
			}
		}

		public override ArrayList Properties
		{
			get
			{
				ArrayList list = base.Properties;
				DynProperty.RemoveProperty(list, "property.disableAfetrRun");

				List<Utils.ComboItem> coll = new List<Utils.ComboItem>();
				foreach (DataCache account in AppContext2.AppContext.CurrentUser().OrderManager.GetDataCaches())
				{
					foreach (Calendar.IPosition positon in account.GetPortfolio().GetVisiblePositions())
					{
						// Each position is cast to Calendar.Order to read its ID and instrument
						// name; the item shows "ID instrument name" and holds the bare ID as its
						// value.
						coll.Add(new Utils.ComboItem(((Calendar.Order)positon).GetId() + " " + ((Calendar.Order)positon).GetInstrument().DisplayName, ((Calendar.Order)positon).GetId()));
					}
				}
				DynProperty prop = new DynProperty("positionID", positionIds, 21, "property.appearance", coll.ToArray());
				prop.AllowComboList = false;
				list.Add(prop);
				return list;
			}
		}

		public override void callBack(ArrayList v)
		{
			base.callBack(v);
			DynProperty chJ = DynProperty.FindProperty(v, "positionID");
			// A null value leaves the current IDs unchanged.
			if (chJ != null && chJ.Value != null)
			{
				positionIds = chJ.Value.ToString();
			}
		}
	}
}
