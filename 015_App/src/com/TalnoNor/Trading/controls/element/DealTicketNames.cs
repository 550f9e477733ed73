using System;
using System.Windows.Forms;

namespace com.TalnoNor.Trading.controls.element
{
	/// <summary>
	/// The deal tickets panel's names: a ticket's drawing kind (a notice that tells it, else its kind), an order
	/// report ticket's report (the report notice's message) and the side of the order it reports (its "Operation"
	/// row), the session whose data cache the orders are in, and the opening of a report ticket (the event dialog
	/// the main window opens for a deal ticket).
	/// </summary>
	internal static class DealTicketNames
	{
		extension(Resources.ITooltip ticket)
		{
			public Resources.TooltipType TooltipDrawType
			{
				get
				{
					Resources.ITooltipData data = ticket as Resources.ITooltipData;
					return data != null ? data.TooltipDrawType : ticket.TooltipType;
				}
			}
		}

		extension(global::App.Messages2.DetailMessage report)
		{
			public BrokerMessageKind.OrderSide GetOrderSide()
			{
				if (report?.Data == null)
				{
					return BrokerMessageKind.OrderSide.None;
				}
				foreach (string[] row in report.Data)
				{
					if (row != null && row.Length > 1 && string.Equals(row[0], "AdditionalProperty.Operation", StringComparison.OrdinalIgnoreCase) && row[1] != null)
					{
						if (row[1].StartsWith("Sell", StringComparison.OrdinalIgnoreCase))
						{
							return BrokerMessageKind.OrderSide.Sell;
						}
						if (row[1].StartsWith("Buy", StringComparison.OrdinalIgnoreCase))
						{
							return BrokerMessageKind.OrderSide.Buy;
						}
					}
				}
				return BrokerMessageKind.OrderSide.None;
			}
		}

		extension(global::Charting.AppContext context)
		{
		}

		extension(global::App.Panels.AccessControl access)
		{
			public void HandleReportMessage(global::App.Messages2.DetailMessage report, Form owner, global::TradeHistory.DataCache2 dataCache)
			{
				if (report != null)
				{
					access.ShowEventDialog(report, Charting.AppContext.Instance.GetSettings(), dataCache);
				}
			}
		}
	}
}
