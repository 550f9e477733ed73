/*
 * OrderHistory request whose settable fields are an untyped ArrayList of orders, an include-closed
 * flag, a ScriptEngine.ScriptContext filter, a ChartHost list, optional from and to dates, a page
 * size and a Charting.ChartHandlers sort order. Nothing is initialised beyond language defaults,
 * so the two lists and the filter start null and PageSize starts at zero.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Charting3;

namespace Connections
{
	public class OrderHistoryRequest : TerminalMessage
	{
		/// <summary>
		/// ArrayList holds object entries, so readers must cast each element.
		/// </summary>
		private ArrayList orders;

		private bool includeClosed;

		private ScriptEngine.ScriptContext filter;

		private List<ChartHost> executions;

		/// <summary>
		/// Nullable, so an unset date stays distinct from DateTime.MinValue.
		/// </summary>
		private DateTime? fromDate;

		private DateTime? toDate;

		private int pageSize;

		private Charting.ChartHandlers sortOrder;

		public override MessageType2 Code => MessageType2.OrderHistory;

		public ArrayList Orders
		{
			get
			{
				return orders;
			}
			set
			{
				orders = value;
			}
		}

		public bool IncludeClosed
		{
			get
			{
				return includeClosed;
			}
			set
			{
				includeClosed = value;
			}
		}

		public ScriptEngine.ScriptContext Filter
		{
			get
			{
				return filter;
			}
			set
			{
				filter = value;
			}
		}

		public List<ChartHost> Executions
		{
			get
			{
				return executions;
			}
			set
			{
				executions = value;
			}
		}

		public DateTime? FromDate
		{
			get
			{
				return fromDate;
			}
			set
			{
				fromDate = value;
			}
		}

		public DateTime? ToDate
		{
			get
			{
				return toDate;
			}
			set
			{
				toDate = value;
			}
		}

		public int PageSize
		{
			get
			{
				return pageSize;
			}
			set
			{
				pageSize = value;
			}
		}

		public Charting.ChartHandlers SortOrder
		{
			get
			{
				return sortOrder;
			}
			set
			{
				sortOrder = value;
			}
		}

		public OrderHistoryRequest()
		{
		}
	}
}
