/*
 * Wraps one message record as a row of a nine-column log table. A static counter gives each row a
 * sequential id. Static tables fix each column's sort type and display parameters, and getValue
 * maps column indexes 0 to 8 onto fields of the record. getColumnLabel builds the cell text from
 * getValue, with column 0 getting a special time format.
 */
using System;
using AccountSelection;

namespace App.Panels
{
	internal partial class FullLogRow : Accounts.TableItemBase, ITableItem2.ITableItem, Serialization.IJsonExportable
	{
		public string ItemId
		{
			get
			{
				return wus;
			}
		}

		public FullLogRow(App.Content2.MessageRecord info)
			: base(null)
		{
			// The counter is shared by every row, so ids run 1, 2, 3 and so on in creation order.
			wur++;
			wus = wur.ToString();
			wut = info;
		}

		public int ColumnCount()
		{
			return wuv.Length;
		}

		public override com.TalnoNor.Trading.util.QuickTableComparingType GetDataType(int columnIndex)
		{
			// Columns beyond the type table fall back to string sorting.
			if (columnIndex >= wuu.Length)
			{
				return com.TalnoNor.Trading.util.QuickTableComparingType.String;
			}
			return wuu[columnIndex];
		}

		public void addItemListener(IItemListener listener)
		{
		}

		public void removeItemListener(IItemListener listener)
		{
		}

		public object getValue(int column)
		{
			try
			{
				// Without a record, every column shows an empty string.
				if (wut == null)
				{
					return "";
				}
				switch (column)
				{
				case 0:
					return wut.Timestamp;
				case 1:
					// Shows the message name followed by its numeric code in parentheses.
					return GetMessageName(wut.Code) + " (" + ((int)wut.Code).ToString() + ")";
				case 2:
					return wut.Payload.ToString();
				case 3:
					return wut.Address;
				case 4:
					return wut.Session;
				case 5:
					return wut.Side.ToString();
				case 6:
					return wut.Payload.ToStringView();
				case 7:
					{
						string text = "";
						// Mode is read as bit flags: 1 is Quote, 2 is Trade and 4 is History. For
						// example, Mode 5 gives "Quote;History;", and no set bits gives "Session
						// less".
						if (((int)wut.Mode & 1) > 0)
						{
							text += "Quote;";
						}
						if (((int)wut.Mode & 2) > 0)
						{
							text += "Trade;";
						}
						if (((int)wut.Mode & 4) > 0)
						{
							text += "History;";
						}
						if (text == "")
						{
							text = "Session less";
						}
						return text;
					}
				case 8:
					return wut.Id;
				default:
					return "";
				}
			}
			catch (Exception ex)
			{
				com.TalnoNor.Trading.util.Utils.LogException(ex);
				return "";
			}
		}

		/// <summary>
		/// The out value stays the raw getValue result. Only the returned text of column 0 is
		/// reformatted, as the local time followed by the raw timestamp in parentheses, both to
		/// seven fractional digits.
		/// </summary>
		public string getColumnLabel(int column, out object value)
		{
			value = getValue(column);
			if (column == 0 && wut != null)
			{
				string text = global::Charting.AppContext.Instance.GetSettings().ToLocalTime(wut.Timestamp, global::Charting.UserSession.Current.DCache).ToString("HH:mm:ss.fffffff");
				string text2 = wut.Timestamp.ToString("HH:mm:ss.fffffff");
				return text + " (" + text2 + ")";
			}
			if (value == null)
			{
				return "";
			}
			return value.ToString();
		}

		/// <summary>
		/// Unlike GetDataType, this has no fallback, so an index outside 0 to 8 throws.
		/// </summary>
		public ColumnParams GetColumnParams(int i)
		{
			return wuv[i];
		}

		public string ExportToJson()
		{
			return wut.ExportToJson();
		}

		/// <summary>
		/// Both arrays hold nine entries in the same column order as the cases in getValue.
		/// </summary>
		static FullLogRow()
		{
			wur = 0;
			wuu = new com.TalnoNor.Trading.util.QuickTableComparingType[9]
			{
				com.TalnoNor.Trading.util.QuickTableComparingType.Double,
				com.TalnoNor.Trading.util.QuickTableComparingType.String,
				com.TalnoNor.Trading.util.QuickTableComparingType.String,
				com.TalnoNor.Trading.util.QuickTableComparingType.String,
				com.TalnoNor.Trading.util.QuickTableComparingType.String,
				com.TalnoNor.Trading.util.QuickTableComparingType.String,
				com.TalnoNor.Trading.util.QuickTableComparingType.String,
				com.TalnoNor.Trading.util.QuickTableComparingType.String,
				com.TalnoNor.Trading.util.QuickTableComparingType.Int
			};
			wuv = new ColumnParams[9]
			{
				new ColumnParams("FullLogs.DateTime", 20, ColumnAlignment.Date, false, true, false, false, false, 0.0, 30, ColumnAlignment2.Default, true),
				new ColumnParams("FullLogs.Message name", 20, ColumnAlignment.String, false, true, true, false, false, 0.0, 30, ColumnAlignment2.Default, true),
				new ColumnParams("FullLogs.Fields", 80, ColumnAlignment.String, false, true, true, false, false, 0.0, 30, ColumnAlignment2.Default, true),
				new ColumnParams("FullLogs.Cluster", 20, ColumnAlignment.String, false, true, true, false, false, 0.0, 30, ColumnAlignment2.Default, true),
				new ColumnParams("FullLogs.Session", 20, ColumnAlignment.String, false, false, true, false, false, 0.0, 30, ColumnAlignment2.Default, true),
				new ColumnParams("Direction", 20, ColumnAlignment.String, false, false, true, false, false, 0.0, 30, ColumnAlignment2.Default, true),
				new ColumnParams("FullLogs.FieldsNew", 80, ColumnAlignment.String, false, true, true, false, false, 0.0, 30, ColumnAlignment2.Default, true),
				new ColumnParams("FullLogs.Mode", 80, ColumnAlignment.String, false, true, true, false, false, 0.0, 30, ColumnAlignment2.Default, true),
				new ColumnParams("FullLogs.MsgNumber", 40, ColumnAlignment.Int, false, true, true, false, false, 0.0, 30, ColumnAlignment2.Default, true)
			};
		}
	}
}
