using System;
using System.Collections.Generic;
using System.Linq;
using com.TalnoNor.Trading.cache;
using LorbeVik.Cache.Instruments;

namespace Indicators
{
	/// <summary>
	/// The strategy as the trading system list and its panels see it: a performance item of its account (its run
	/// state, its orders and positions, its instruments), its kind (a macro is listed nowhere), and what the list
	/// keeps of it for its chart (the indicators the user added, the chart's range).
	/// </summary>
	public partial class CustomColumnFactory : Performance.IAccountPerformItems
	{
		private List<App.AutoTrading.IndicatorInfo> indicatorsInfo = new List<App.AutoTrading.IndicatorInfo>();

		/// <summary>Whether the strategy's script is a macro (run once, not a trading system).</summary>
		public bool IsMacro()
		{
			return Script is Runtime.Script.NETMacros;
		}

		/// <summary>The indicators the user put on the strategy's chart, put back when the strategy is shown again.</summary>
		public List<App.AutoTrading.IndicatorInfo> IndicatorsInfo
		{
			get { return indicatorsInfo; }
			set { indicatorsInfo = value ?? new List<App.AutoTrading.IndicatorInfo>(); }
		}

		/// <summary>The range the strategy's chart showed last (null: the default range of its period).</summary>
		public ChartStyles.ChartScale ChartRange { get; set; }

		/// <summary>The indicators the strategy's script runs with it.</summary>
		public List<IScriptItem> GetIndicators()
		{
			return SubIndicators.Select(s => s.Source).ToList();
		}

		/// <summary>The strategy and its indicators stop drawing on that chart.</summary>
		public void ReleaseChart(Charting.IChartHost chart)
		{
			if (chart == null || MainChart != chart)
				return;
			foreach (IScriptItem indicator in GetIndicators())
			{
				if (indicator != null && indicator.MainChart == chart)
					indicator.MainChart = null;
			}
			MainChart = null;
		}

		/// <summary>One of the strategy's indicators drawn on the strategy's chart.</summary>
		public void ShowIndicator(IScriptItem indicator, bool setupProperties, bool visible)
		{
			Charting.AdvancedChartControl chart = MainChart as Charting.AdvancedChartControl;
			if (chart != null && indicator is ScriptIndicator)
			{
				indicator.MainChart = chart;
				chart.AddIndicator((ScriptIndicator)indicator, setupProperties, true);
			}
		}

		/// <summary>The run state the list shows: 0 while the strategy does not trade (its mode).</summary>
		int Performance.IAccountPerformItems.State
		{
			get { return mode; }
		}

		object Performance.IAccountPerformItems.BusinessObject
		{
			get { return account; }
		}

		DataCacheBusinessObject Performance.IAccountPerformItems.HoldingsBox
		{
			get { return account; }
		}

		string Performance.IAccountPerformItems.GetScriptPath()
		{
			return FilePath;
		}

		string Performance.IAccountPerformItems.GetAccountName()
		{
			return AccountName;
		}

		List<InstrumentDescription> Performance.IAccountPerformItems.Instruments
		{
			get { return instruments ?? (instruments = new List<InstrumentDescription>()); }
		}

		void Performance.IAccountPerformItems.AddInstrumentsChangedHandler(Action handler)
		{
			InstrumentAdded += new Charting.SettingsChangedHandler(handler);
		}

		void Performance.IAccountPerformItems.RemoveInstrumentsChangedHandler(Action handler)
		{
			InstrumentAdded -= new Charting.SettingsChangedHandler(handler);
		}

		/// <summary>A strategy is no order's item: the main window has nothing to hand on.</summary>
		bool Performance.IAccountPerformItems.IsProcessed()
		{
			return true;
		}

		long Performance.IAccountPerformItems.GetOrderId()
		{
			return 0;
		}

		event OpenOrderEventHandler Performance.IAccountPerformItems.AddOrderEvent
		{
			add { OpenOrderUpdated += value; }
			remove { OpenOrderUpdated -= value; }
		}

		event PositionEventHandler Performance.IAccountPerformItems.PositionClosed
		{
			add { PositionUpdated += value; }
			remove { PositionUpdated -= value; }
		}

		/// <summary>The orders the strategy's panels list: its own (and the protective orders of its own).</summary>
		bool Performance.IAccountPerformItems.FilterByCurrency(string orderKey)
		{
			return IsOwnOrder(orderKey);
		}

		bool Performance.IAccountPerformItems.FlatIDs(string positionId)
		{
			return IsOwnOrder(positionId);
		}
	}
}
