using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using ChartStrategy = Charting.IChartHost;
using ChartWindow = App.Panels.IChartWindow;
using CurrentInstrument = Trading.Orders.IInstrument;
using TradeApi.History;
using TradeApi.Instruments;
using Runtime.Script;
using Runtime.Script.Charts;

namespace TradeApi.Indicators
{
	/// <summary>
	/// Обертка вокруг объекта класса ChartStrategy, 
	/// представляющего "видимое" окно (рабочее место) графика
	/// </summary>
	public sealed partial class Chart : IDisposable
	{
		internal CSharpScript script;
		private Runtime.Script.Charts.ChartSettings settings;

		/// <summary>
		/// Видимое количество бар на графике
		/// </summary>
		public int VisibleUnits => 
			chart.VisibleBarsCount;

		/// <summary>
		/// Тип исторических данных, отображаемых на графике
		/// </summary>
		public ChartDataType ChartDataType
		{
			get
			{
				// Zero means the chart has no history type of its own, so the instrument default
				// is used.
				if (chart.ChartHistoryType == 0)
				{
					// With no current instrument the value 1 is tried as the fallback.
					int historyType = currentInstrument != null ? currentInstrument.DefaultChartHistoryType : 1;
					// An instrument default missing from ChartDataType falls back to Bid, so the
					// cast never yields an undefined value.
					return Enum.IsDefined(typeof(ChartDataType), historyType) ?
						(ChartDataType)historyType : Indicators.ChartDataType.Bid;
				}
				// A nonzero chart value is cast without checking that it is defined in
				// ChartDataType.
				return (ChartDataType)chart.ChartHistoryType;
			}
		}

		/// <summary>
		/// Ширина 1 бара на графике
		/// </summary>
		public int BarsWidth =>
			chart.BarsWidth;

		#region Методы-обертки для методов ChartStrategy
		/// <summary>
		/// Находит окно с индикатором по его названию и имени инструмента
		/// </summary>
		/// <param name="indicator">Индикатор</param>
		/// <returns>Номер найденного окна или -1, если не найдено</returns>
		public int FindWindow(BuiltInIndicator indicator)
		{
			if (indicator == null)
				throw new ArgumentNullException("indicator");

			global::Indicators.ScriptIndicator tempInd =
				indicator.indicator as global::Indicators.ScriptIndicator;
			// Script indicators are matched by full name; other indicators by their plain Name.
			string indicatorName = tempInd != null ? tempInd.FullName : indicator.Name;

			return chart.WindowFind(script.ScriptCache.Indicator, indicatorName);
		}

		/// <summary>
		/// Находит окно с индикатором по его названию и имени инструмента
		/// </summary>
		/// <param name="indicator">Индикатор</param>
		/// <returns>Номер найденного окна или -1, если не найдено</returns>
		public int FindWindow(IndicatorBuilder indicator)
		{
			if(indicator == null)
				throw new ArgumentNullException("indicator");

			global::Indicators.ScriptIndicator tempInd = 
				((CSharpScript)indicator).ScriptCache.Indicator;

			// An indicator builder with no current indicator is reported as not found, the same -1
			// as a failed search.
			if (tempInd == null)
				return -1;

			return chart.WindowFind(script.ScriptCache.Indicator, tempInd.FullName);
		}

		/// <summary>
		/// Находит все окна, которые содержат данный индикатор
		/// </summary>
		/// <param name="indicatorName">Название индикатора</param>
		/// <returns>Список номеров окон</returns>
		public List<int> FindWindows(string indicatorName)
		{
			return chart.WindowsFind(indicatorName).ToList();
		}

		/// <summary>
		/// Возвращает список всех окон графика
		/// </summary>
		/// <returns>Список всех окон</returns>
		public List<Window> GetAllWindows()
		{
			// Each call returns new Window wrappers, not cached ones.
			List<Window> windowList = new List<Window>();
			foreach (ChartWindow i in chart.Windows)
			{
				windowList.Add(new Window(i));
			}
			return windowList;
		}

		/// <summary>
		/// Возвращает объект ChartStrategy, обернутый объектом класса Chart
		/// </summary>
		/// <returns>Объект ChartStrategy</returns>
		public object GetChartControl()
		{
			// Returns the raw chart strategy as object; callers must cast it themselves.
			return chart;
		}

		/// <summary>
		/// Переводит координаты точки из системы координат графика в координаты на графике
		/// </summary>
		/// <param name="timeValue">Значение оси времени и оси Y</param>
		/// <param name="windowNumber">Номер окна</param>
		/// <returns>Координаты точки на графике</returns>
		public PointF GetChartPoint(TimeValue timeValue, int windowNumber)
		{
			// Работа с форматом UTC для решения проблемы с часовыми поясами
			return chart.GetChartPoint(timeValue.TimeUtc, timeValue.Value, windowNumber, true);
		}

		/// <summary>
		/// Переводит координаты точки из системы координат на графике в координаты графика
		/// </summary>
		/// <param name="pointF">Координаты точки на графике</param>
		/// <param name="windowNumber">Номер окна</param>
		/// <returns>Координаты точки в системе координат графика</returns>
		public TimeValue GetTimeValue(PointF pointF, int windowNumber)
		{
			// temp[0] is a tick count for the time axis and temp[1] is the value axis.
			double[] temp = chart.GetAbsolutelyCoord(pointF.X, pointF.Y, windowNumber);
			// Negative ticks are clamped to 0, because the DateTime constructor throws on negative
			// ticks.
			return new TimeValue(new DateTime(Math.Max((long)temp[0], 0L), DateTimeKind.Utc), temp[1]);
		}

		/// <summary>
		/// Переводит координаты точки из системы координат графика в координаты на графике
		/// </summary>
		/// <param name="point">Координаты точки в системе координат графика</param>
		/// <returns>Координаты точки на графике</returns>
		public Point PointToChart(Point point)
		{
			return chart.PointToClient(point);	
		}

		/// <summary>
		/// Переводит координаты точки из системы координат на графике в координаты окна графика
		/// </summary>
		/// <param name="point">Координаты точки на графике</param>
		/// <returns>Координаты точки в системе координат окна графика</returns>
		public Point ChartPointToScreen(Point point)
		{
			return chart.PointToScreen(point);
		}

		/// <summary>
		/// Создает перерисовку графика
		/// </summary>
		public void GUIRefresh()
		{
			chart.WindowRedraw();
		}
		#endregion

		/// <summary>
		/// Деструктор класса Chart
		/// </summary>
		~Chart()
		{
			((IDisposable)this).Dispose();
		}

		/// <summary>
		/// Only drops references so they can be collected; after this, every member that reads
		/// chart throws NullReferenceException.
		/// </summary>
		void IDisposable.Dispose()
		{
			currentInstrument = null;
			chart = null;
			script = null;
			settings = null;
		}

		internal ChartStrategy ChartStrategy =>
			chart;

		private Chart(ChartStrategy chart)
		{
			this.chart = chart;
			// Settings are bound to the chart given here, before script and instrument are set.
			settings = new Runtime.Script.Charts.ChartSettings(chart);
		}

		internal Chart(ChartStrategy chart, CSharpScript script,
			CurrentInstrument curInstr) : this(chart)
		{
			this.script = script;
			currentInstrument = curInstr;
		}
	}
}
