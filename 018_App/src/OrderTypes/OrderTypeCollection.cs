using System;
using System.Collections.Generic;
using System.Linq;

namespace OrderTypes
{
	public class OrderTypeCollection
	{
		public Dictionary<string, OrderTypeBase> OrderTypes
		{
			get
			{
				return this.orderTypes;
			}
			set
			{
				this.orderTypes = value;
			}
		}

		public Dictionary<string, OrderTypeBase> GetAll() { return OrderTypes; }
		/// <summary>The registered types by their localization key (= GetAll()), as the instrument details panel lists the allowed ones.</summary>
		public Dictionary<string, OrderTypeBase> GetItems() { return OrderTypes; }

		public void AddOrderType(OrderTypeBase orderType)
		{
			// The collection is keyed by name, so a later type with the same name replaces the
			// earlier one.
			this.orderTypes[orderType.OrderTypeName] = orderType;
		}

		public OrderTypeBase FindOrderType(int id)
		{
			// Id 0 is treated as an alias for 10031.
			bool isDefault = id == 0;
			if (isDefault)
			{
				id = 10031;
			}
			// This is a linear scan, and the first match wins if ids repeat.
			foreach (KeyValuePair<string, OrderTypeBase> keyValuePair in this.OrderTypes)
			{
				bool matches = keyValuePair.Value.OrderTypeId == id;
				if (matches)
				{
					return keyValuePair.Value;
				}
			}
			return null;
		}

		/// <summary>The order type of that id, as the order entries and orders panel name it (FindOrderType).</summary>
		public OrderTypeBase GetOrderParams(int id)
		{
			return FindOrderType(id);
		}

		public OrderTypeBase GetOrderTypeById(int id)
		{
			return FindOrderType(id);
		}

		public bool HasConditionalTypes
		{
			get
			{
				// Ids that count as conditional types.
				List<int> ids = new List<int>
				{
					10030,
					10073,
					10033
				};
				return this.orderTypes.Values.Any((OrderTypeBase orderType) => ids.Contains(orderType.OrderTypeId));
			}
		}

		private Dictionary<string, OrderTypeBase> orderTypes = new Dictionary<string, OrderTypeBase>();
	}
}
