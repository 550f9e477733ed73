/*
 * Routes each order to the checker registered for its SourceId, returning null when the params,
 * the order or a matching checker is missing.
 */
using CashPricing;
using System.Collections.Generic;

namespace Connectivity
{
	internal class OrderCheckDispatcher : OrderCheckBase
	{
		private Dictionary<int, OrderCheckBase> checkers;

		public OrderCheckDispatcher(IOrderStore emulator)
			:base(emulator)
		{
			checkers = new Dictionary<int, OrderCheckBase>();
			// Codes with no case in LoadCheckers, here 10072 and 10071, register nothing, so
			// orders carrying them get null.
			LoadCheckers(new List<int> { 10031, 10030, 10073, 10033, 10072, 10071 });
		}

		public void LoadCheckers(List<int> orderTypesList)
		{
			// Clearing first lets the set be reloaded; a code listed twice makes Dictionary.Add
			// throw.
			checkers.Clear();
			foreach (int orderTypes in orderTypesList)
			{
				switch (orderTypes)
				{
				case 10031:
					checkers.Add(orderTypes, new MarketOrderCheck(Engine));
					break;
				case 10030:
					checkers.Add(orderTypes, new LimitOrderCheck(Engine));
					break;
				case 10073:
					checkers.Add(orderTypes, new PriceTrigger(Engine));
					break;
				case 10033:
					checkers.Add(orderTypes, new StopTriggerCheck(Engine));
					break;
				}
			}
		}

		public override OrderCheckResult Evaluate(OrderCheckParams orderParams)
		{
			if (orderParams == null)
			{
				return null;
			}
			Order order = orderParams.Order;
			if (order == null)
			{
				return null;
			}
			if (checkers.TryGetValue(order.SourceId, out OrderCheckBase checker))
			{
				return checker.Evaluate(orderParams);
			}
			return null;
		}
	}
}
