/*
 * The constructor keeps the given list and opens the time window as wide as possible, from
 * DateTime.MinValue to DateTime.MaxValue.
 */
using System;
using System.Collections.Generic;
using CashItemInfo = Charting3.ChartHost;

namespace Statistics
{
	internal partial class CashItemWindow
	{
		internal DateTime StartTime;

		internal DateTime EndTime;

		internal bool IsLoaded;

		internal CashItemWindow(List<CashItemInfo> сashItemInfo)
		{
			cashItems = сashItemInfo;
			StartTime = DateTime.MinValue;
			EndTime = DateTime.MaxValue;
		}
	}
}
