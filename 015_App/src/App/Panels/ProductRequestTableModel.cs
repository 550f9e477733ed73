/*
 * Wraps one entitlement product request record as a table row, exposing its fields both through
 * properties that tolerate a null record and through column-indexed accessors. getColumnLabel
 * builds each column's display text and also returns that column's raw value from getValue through
 * its out parameter. GetDataType tells the table how to compare each column. Each instance takes a
 * sequential string id from a static counter shared by all rows, and the static columnParams array
 * defines the six columns that indexes 0 to 5 in the switches refer to, in order.
 */
using System;
using com.TalnoNor.Trading.util;
using com.TalnoNor.Trading.commons.cache.EntitlementSystem;
using AccountSelection;
using Accounts;
using Core2;
using EnumHelper;
using Entitlements;
using Resources;

using EntitlementProductRequestStatus = EntitlementSubscriptions.ProductRequestStatus;
using EntitlementProductRequestResponse = EntitlementSubscriptions.EntitlementRequest;
namespace App.Panels
{
	internal class ProductRequestTableModel : TableItemBase, ITableItem2.ITableItem
	{
		public string ItemId
		{
			get
			{
				return itemId;
			}
		}

		public int Number
		{
			get
			{
				// With no record held, each property returns a sentinel: -1 here, an empty string
				// for Name, the enum value cast from -1 for Type and Status, and default DateTime.
				if (entitlementHistory == null)
				{
					return -1;
				}
				return entitlementHistory.Id;
			}
		}

		public string Name
		{
			get
			{
				if (entitlementHistory == null)
				{
					return string.Empty;
				}
				return entitlementHistory.Name;
			}
		}

		public EntitlementProductRequestStatus Type
		{
			get
			{
				if (entitlementHistory == null)
				{
					return unchecked((EntitlementProductRequestStatus)(-1));
				}
				return entitlementHistory.Status;
			}
		}

		public EntitlementProductRequestType Status
		{
			get
			{
				if (entitlementHistory == null)
				{
					return unchecked((EntitlementProductRequestType)(-1));
				}
				return entitlementHistory.RequestType;
			}
		}

		public DateTime DateTime
		{
			get
			{
				if (entitlementHistory == null)
				{
					return default(System.DateTime);
				}
				return entitlementHistory.Date;
			}
		}

		public ProductRequestTableModel(SessionSettings sessionSettings, EntitlementProductRequestResponse entitlementHistory) : base(sessionSettings)
		{
			// The id is the counter value before the increment, so the first row created gets "0"
			// and the next gets "1".
			itemId = nextItemNumber.ToString();
			nextItemNumber++;
			this.entitlementHistory = entitlementHistory;
		}

		/// <summary>
		/// Listeners passed to either method are not stored, so this row never raises item
		/// notifications.
		/// </summary>
		public void addItemListener(IItemListener listener) { }

		public void removeItemListener(IItemListener listener) { }

		public int ColumnCount()
		{
			return columnParams.Length;
		}

		public string getColumnLabel(int column, out object value)
		{
			// The raw value is fetched first so the out parameter is set on every path; for an
			// unknown column both the value and the label are empty strings.
			value = getValue(column);
			switch(column)
			{
				case 0:
				{
					return entitlementHistory.Name;
				}
				case 1:
				{
					return entitlementHistory.RequestType.ToString();
				}
				case 2:
				{
					// The status label is the enum's description passed through translation, while
					// value keeps the raw enum for comparison.
					return global::Charting.Localization2.Translate(global::Core.Enums.EnumDescriptionExtensions.GetDescription<EntitlementProductRequestStatus>(entitlementHistory.Status));
				}
				case 3:
				{
					// Without session settings the stored date is shown as is, with no local-time
					// conversion.
					if (SessionSettings != null)
					{
						return SessionSettings.ToLocalTime(entitlementHistory.Date, global::Charting.UserSession.Current.DCache).ToString();
					}
					return entitlementHistory.Date.ToString();
				}
				case 4:
				{
					// Column 4, keyed as Cancel in columnParams, has neither text nor value here.
					return string.Empty;
				}
				case 5:
				{
					return entitlementHistory.Description;
				}
				default:
				{
					return string.Empty;
				}
			}
		}

		public object getValue(int column)
		{
			switch(column)
			{
				case 0:
				{
					return entitlementHistory.Name;
				}
				case 1:
				{
					return entitlementHistory.RequestType;
				}
				case 2:
				{
					return entitlementHistory.Status;
				}
				case 3:
				{
					return entitlementHistory.Date;
				}
				case 4:
				{
					return string.Empty;
				}
				case 5:
				{
					return entitlementHistory.Description;
				}
				default:
				{
					return string.Empty;
				}
			}
		}

		public ColumnParams GetColumnParams(int i)
		{
			// i must be from 0 to ColumnCount() - 1, or the array index throws.
			return columnParams[i];
		}

		public override QuickTableComparingType GetDataType(int columnIndex)
		{
			// Columns 1 and 2 compare as enums rather than by their translated labels, and column
			// 5 falls to the default string comparison.
			switch(columnIndex)
			{
				case 0:
				case 4:
				{
					return QuickTableComparingType.kString;
				}
				case 1:
				case 2:
				{
					return QuickTableComparingType.kEnum;
				}
				case 3:
				{
					return QuickTableComparingType.kDateTime;
				}
				default:
				{
					return QuickTableComparingType.kString;
				}
			}
		}

		private readonly string itemId;

		private readonly EntitlementProductRequestResponse entitlementHistory;

		private static int nextItemNumber = 0;

		/// <summary>
		/// Entry order must match the column indexes used by getValue, getColumnLabel and
		/// GetDataType; each first argument is a localization key, only the DateTime entry is
		/// right-aligned, and only the Comment entry passes false as its fifth argument.
		/// </summary>
		private static ColumnParams[] columnParams = new ColumnParams[]
		{
			new ColumnParams("panel.Products.Request.TableItem.Name", 65, ColumnAlignment.Left, false, true, false, false, false, 0d, 30, ColumnAlignment2.None, false),
			new ColumnParams("panel.Products.Request.TableItem.Type", 65, ColumnAlignment.Left, false, true, false, false, false, 0d, 30, ColumnAlignment2.None, false),
			new ColumnParams("panel.Products.Request.TableItem.Status", 65, ColumnAlignment.Left, false, true, false, false, false, 0d, 30, ColumnAlignment2.None, false),
			new ColumnParams("panel.Products.Request.TableItem.DateTime", 65, ColumnAlignment.Right, false, true, false, false, false, 0d, 30, ColumnAlignment2.None, false),
			new ColumnParams("panel.Products.Request.TableItem.Cancel", 65, ColumnAlignment.Left, false, true, false, false, false, 0d, 30, ColumnAlignment2.None, false),
			new ColumnParams("panel.Products.Request.TableItem.Comment", 65, ColumnAlignment.Left, false, false, false, false, false, 0d, 30, ColumnAlignment2.None, false)
		};
	}
}
