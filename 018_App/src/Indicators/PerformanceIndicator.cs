using com.SharedTools;
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.cash;
using com.TalnoNor.Trading.util;
using Charting3;
using TradeHistory;
using System;
using System.Collections.Generic;

namespace Indicators
{
	public class PerformanceIndicator : IndicatorBase
	{
		/// <summary>
		/// Null-checked before subscribing in the constructor and before unsubscribing in Dispose,
		/// which then sets it to null.
		/// </summary>
		private IScriptRuntime strat;
		ScriptKind type;
		/// <summary>
		/// Bar index that SubtitleOffLogic and SubtitleOnLogic measure from; Refresh_Action resets
		/// it to 0 when there is no parent or no runtime.
		/// </summary>
		private int lastTrade;

		#region Properties
		public override string Name
		{
			get { return "Performance"; }
			set { }
		}

		#endregion

		#region Constructors

		public PerformanceIndicator(int linesCount, IScriptRuntime strat, ScriptKind performanceType)
			: base(linesCount)
		{
			this.strat = strat;
            if (this.strat != null && this.strat.Report != null)
            {
                // Dispose removes this handler; while it stays attached, the report's event keeps
                // a reference to this indicator.
                this.strat.Report.Recalculated += new EventHandler(this.OnReportRecalculated);
            }
            if (this.strat != null)
            {
                // The indicator uses the runtime's chart host rather than being given one
                // separately.
                base.Parent = this.strat.Parent;
            }
            type = performanceType;
		}
		#endregion

		#region Event handlers

        private void OnRuntimeChanged(object sender, EventArgs e)
        {
            if (this.strat.RuntimeMode == ChartColorsLib.StrategyRuntimeMode.Trading)
            {
                this.Refresh_Debouncer();
            }
        }
		private void OnReportRecalculated(object sender, EventArgs e)
		{
			Refresh_Debouncer();
		}
		#endregion

		private void Refresh_Debouncer()
		{
		}
		
		#region Methods (public)

		public override void Refresh_Action(object state)
		{
            if (Parent != null && this.strat != null)
            {
                PerformanceReport report = this.strat.Report;                
            }
			else
			{
				lastTrade = 0;
			}
			
			// Only entries of Data that are VectorBase are emptied by setting Length to 0; entries
			// of other types are left as they are.
			for (int k = 0; k < Data.Length; k++)
			{
				VectorBase s = Data[k] as VectorBase;
				if (s != null) s.Length = 0;
			}
			

            Refresh_Debouncer();
		}


        public override void OnQuote(ChartHost ci, bool callBound, bool callFromRefresh = false)
		{
		}

		private void RefreshBars(int count)
		{
		}

		private void RefreshPerformanceAt(DateTime time, List<PerfChartData> data)
		{
			PerfChartData perfdata;
            if (this.type == ScriptKind.Pips)
			{
                var lastIndex = data.FindLastIndex(chartData => chartData.Time <= time);
                if (lastIndex >= 0)
                {
                    // A zero-pip point directly after a non-zero one shows the earlier value; for
                    // example, pips [12, 0] with lastIndex 1 writes 12.
                    if (lastIndex > 0 && data[lastIndex].ProfitInPips == 0 && data[lastIndex - 1].ProfitInPips != 0)
                    {
                        LogicRefreshPerf(data, data[lastIndex - 1]);
                        return;
                    }

                    LogicRefreshPerf(data, data[lastIndex]);
                    return;
                }
			}
			else
			{
				// The other modes take the last point at or before the time in one step, with no
				// earlier-point fallback.
				perfdata = data.FindLast(chartData => chartData.Time <= time);
                LogicRefreshPerf(data, perfdata);
			}
		}

		private void LogicRefreshPerf(List<PerfChartData> data, PerfChartData perfdata)
		{
            var value = this._calculateSVs(data, perfdata);
            this.SetLineValue(0, 0, value);
		}

        private void SubtitleOffLogic(int barNumber)
        {
            if (barNumber < this.lastTrade)
            {
                this.SetLineValue(1,0, int.MinValue);
                return;
            }
            int num = barNumber - this.lastTrade;
            double realTimeValue = this.CalcRealTimeValue(num);
            // A value below 0.01 falls back to the previous offset, except on the lastTrade bar
            // itself. For example, barNumber 10 with lastTrade 4 checks offset 6 and writes offset
            // 5 instead.
            if (realTimeValue < 0.01 && num > 0)
            {
                double num2 = this.CalcRealTimeValue(num - 1);
                this.SetLineValue(1, 0,num2);
                return;
            }
            this.SetLineValue(1, 0,realTimeValue);
        }

        private bool SubtitleOnLogic(int barNumber)
        {
            if (barNumber < this.lastTrade)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Percents divides value times 100 by the first point's value; for example, value 150 with
        /// a first value of 1000 gives 15. With an empty list, the value is only multiplied by 100.
        /// </summary>
        private double _calculateSVs(List<PerfChartData> data, PerfChartData perfdata)
        {
            double targetLine = 0.0;
            switch (this.type)
            {
                case ScriptKind.Values:
                    targetLine = perfdata.Value;
                    break;
                case ScriptKind.Pips:
                    targetLine = perfdata.ProfitInPips;
                    break;
                case ScriptKind.Percents:
                    targetLine = perfdata.Value * 100.0;
                    if (data.Count > 0)
                    {
                        targetLine /= data[0].Value;
                    }
                    break;
            }
            if (targetLine == 0.0)
            {
                targetLine = 0.0001;
            }
            return targetLine;
        }

        private double CalcRealTimeValue(int barNumber)
        {
            double realTimeValue = 0.0;
            PerformanceReport report = this.strat.Report;
            if (realTimeValue == 0.0)
            {
                realTimeValue = 0.0001;
            }
            return realTimeValue;
        }
		
		/// <summary>
		/// With any bars present, the value at index 1 is copied into index 0; with none, 0 is
		/// written.
		/// </summary>
		private void CopyPreviousValue()
		{
			if (barCount > 0)
			{
				SetValue(0, GetValue(1));
			}
			else SetValue(0, 0);
		}
		#endregion

		public override void Dispose()
		{
            if (this.strat != null && this.strat.Report != null)
            {
                // A new delegate over the same method and target compares equal to the one added,
                // so this removes the constructor's handler.
                this.strat.Report.Recalculated -= new EventHandler(this.OnReportRecalculated);
            }
            this.strat = null;
            base.Dispose();
		}
	}
}
