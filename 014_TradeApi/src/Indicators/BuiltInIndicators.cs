using System;
using TradeApi.History;
using TradeApi.Instruments;
using Runtime.Script;
using Runtime.Script.Charts;
using DataCachingManager = ScriptEngine.ScriptContext;
using DataVector = TradeHistory.IDoubleVector;
using IScriptItem = global::Indicators.IScriptItem;

namespace TradeApi.Indicators
{
	/// <summary>
	/// Реализует встроенные индикаторы
	/// </summary>
	public sealed partial class BuiltInIndicator
	{
		/// <summary>
		/// Null for indicators built from a function without historical data.
		/// </summary>
		private HistoricalData historicalData;
		/// <summary>
		/// Decided once in the constructor; it picks the count source for the whole lifetime.
		/// </summary>
		private bool useCiCount;
		private object[] parameters;
		private BuiltInLines builtInLines;


		/// <summary>
		/// Количество значений индикатора
		/// </summary>
		public int Count =>
			useCiCount ? cache.GetCount(indicator.Parent) : indicator.Count;

		/// <summary>
		/// Исторические данные на основе которых строится индикатора.
		/// </summary>
		public HistoricalData HistoryDataSeries => 
			historicalData;

		/// <summary>
		/// Линии встроенного индикатора
		/// </summary>
		public BuiltInLines Lines => 
			builtInLines;

		/// <summary>
		/// Название индикатора
		/// </summary>
		public string Name =>
			indicator.Name;

		/// <summary>
		/// Возвращает значение индикатора
		/// Если параметр offset равен 0, то возвращается value последней загруженной свечки
		/// Если параметр offset больше 0 и не превышает количество загруженных свечек, то возвращается value свечки, находящейся на offset свечек слева от последней загруженной
		/// </summary>
		/// <param name="offset">Смещение от последнего значения</param>
		/// <param name="lineNumber">Номер линии индикатора. По умалчанию равен 0</param>
		/// <returns>Значение индикатора</returns>
		public double GetValue(int offset = 0, int lineNumber = 0)
		{
			// A bad line index is rethrown as ArgumentOutOfRangeException naming lineNumber.
			DataVector line;
			try
			{
				line = indicator.Data[lineNumber];
			}
			catch (IndexOutOfRangeException)
			{
				throw new ArgumentOutOfRangeException("lineNumber", lineNumber, "is out of the range 0..LinesCount");
			}

			try
			{
				// Offset counts back from the newest value: with Count 100, offset 0 reads index
				// 99 and offset 99 reads index 0.
				return line[Count - 1 - offset];
			}
			catch (IndexOutOfRangeException)
			{
				throw new ArgumentOutOfRangeException("offset", offset, "is out of the range 0..Count");
			}
		}

		/// <summary>
		/// Конструктор класса
		/// </summary>
		internal BuiltInIndicator(DataCachingManager cache, HistoricalData historicalData, IScriptItem indicator, object[] parameters)
		{
			this.indicator = indicator;
			this.historicalData = historicalData;
			this.cache = cache;
			// The terminal's built-in indicators keep their own parameter array, which takes
			// precedence over the one passed in.
			var temp = indicator as global::Indicators.IndicatorBase;
			if (temp != null)
				this.parameters = temp.parameters;
			else
				this.parameters = parameters;

			builtInLines = new BuiltInLines(cache, indicator);
			// The built-in indicator is moved on to the script's bar before each read, so its own
			// Count is the script's.
			useCiCount = false;
		}
	}

	/// <summary>
	/// Список встроенных индикаторов
	/// </summary>
	public sealed class BuiltInIndicators
	{
		/// <summary>
		/// All factory methods delegate to this manager or its script cache.
		/// </summary>
		private IndicatorsManager indicatorsManager;

		#region Custom
		/// <summary>
		/// Позволяет использовать какой-либо нестандартный индикатор из библиотеки индикаторов
		/// </summary>
		/// <param name="name">Название индикатора в библиотеке</param>
		/// <param name="data">Исторические данные</param>
		/// <param name="arguments">Параметры данного индикатора</param>
		/// <returns>Экземпляр встроенного индикатора</returns>
		public BuiltInIndicator Custom(string name, HistoricalData data, params object[] arguments)
		{
			return indicatorsManager.CreateInstance(name, arguments, data);
		}

		/// <summary>
		/// Позволяет использовать какой-либо нестандартный индикатор из библиотеки индикаторов
		/// </summary>
		/// <param name="name">Название индикатора в библиотеке</param>
		/// <param name="func">Метод для индикатора</param>
		/// <param name="arguments">Параметры данного индикатора</param>
		/// <returns>Экземпляр встроенного индикатора</returns>
		public BuiltInIndicator Custom(string name, Func<int, double> func, params object[] arguments)
		{
			// The function is wrapped as history tied to the current script indicator's parent, so
			// that indicator must exist.
			FuncCashItem item = new FuncCashItem(func, 
				this.indicatorsManager.Script.ScriptCache.Indicator.MainSeries, this.indicatorsManager.Script.ScriptCache);
			return indicatorsManager.CreateInstance(name, arguments, 
				new FuncHistoricalData(item));
		}
		#endregion

		#region Обычные индикаторы
		/// <summary>
		/// Позволяет использовать встроенный Accelerator Oscillator индикатор
		/// </summary>
		/// <param name="data">Исторические данные</param>
		/// <returns>Экземпляр встроенного индикатора</returns>
		public BuiltInIndicator AC(HistoricalData data)
		{
			return indicatorsManager.CreateInstance("iAC", new object[0],
				data);
		}

		/// <summary>
		/// Позволяет использовать встроенный Accumulation/Distribution Indicator
		/// </summary>
		/// <param name="data">Исторические данные</param>
		/// <returns>Экземпляр встроенного индикатора</returns>
		public BuiltInIndicator AD(HistoricalData data)
		{
			return indicatorsManager.CreateInstance("iAD", new object[0],
				data);
		}

		/// <summary>
		/// Позволяет использовать встроенный Average Directional Movement Index Indicator
		/// </summary>
		/// <param name="data">Исторические данные</param>
		/// <param name="period">Период усреднения</param>
		/// <returns>Экземпляр встроенного индикатора</returns>
		public BuiltInIndicator ADX(HistoricalData data, int period)
		{
			// The default mode is passed as the MAMode enum here, while the overload with a mode
			// passes an int.
			return indicatorsManager.CreateInstance("iADX", new object[]{ period,
				TradeApi.Indicators.MAMode.SMA }, data);
		}

		/// <summary>
		/// Позволяет использовать встроенный Average Directional Movement Index Indicator
		/// </summary>
		/// <param name="data">Исторические данные</param>
		/// <param name="period">Период усреднения</param>
		/// <param name="mode">Метод усреднения</param>
		/// <returns>Экземпляр встроенного индикатора</returns>
		public BuiltInIndicator ADX(HistoricalData data, int period, MAMode mode)
		{
			return indicatorsManager.CreateInstance("iADX", new object[]{ period, (int)mode }, data);
		}

		/// <summary>
		/// Позволяет использовать встроенный Average Directional Movement Index Indicator на основе печати выбранной цены
		/// </summary>
		/// <param name="data">Исторические данные</param>
		/// <param name="period">Период усреднения</param>
		/// <param name="mode">Метод усреднения</param>
		/// <param name="priceType">Печати, на основе которых строится индикатор</param>
		/// <returns>Экземпляр встроенного индикатора</returns>
		public BuiltInIndicator ADX(HistoricalData data, int period, MAMode mode, History.PriceType priceType)
		{
			// In this overload priceType comes before mode, unlike Force, StdDev and MAEx.
			return indicatorsManager.CreateInstance("iADX", new object[]{ period, 
				(int)priceType, (int)mode }, data);
		}

		/// <summary>
		/// Позволяет использовать встроенный Bill Williams Alligator индикатор
		/// </summary>
		/// <param name="data">Исторические данные</param>
		/// <param name="jaw_period">Период Jaws</param>
		/// <param name="jaw_shift">Смещение Jaws</param>
		/// <param name="teeth_period">Период Teeth</param>
		/// <param name="teeth_shift">Смещение Teeth</param>
		/// <param name="lips_period">Период Lips</param>
		/// <param name="lips_shift">Смещение Lips</param>
		/// <param name="mode">Метод усреднения</param>
		/// <param name="priceType">Печати, на основе которых строится индикатор</param>
		/// <returns>Экземпляр встроенного индикатора</returns>
		public BuiltInIndicator Alligator(HistoricalData data, int jaw_period, int jaw_shift, int teeth_period,
			int teeth_shift, int lips_period, int lips_shift, MAMode mode, History.PriceType priceType)
		{
			return indicatorsManager.CreateInstance("iAlligator", new object[]{ jaw_period,
				jaw_shift, teeth_period, teeth_shift, lips_period, lips_shift, (int)mode, (int)priceType }, data);
		}

		/// <summary>
		/// Позволяет использовать встроенный Awesome Oscillator индикатор
		/// </summary>
		/// <param name="data">Исторические данные</param>
		/// <returns>Экземпляр встроенного индикатора</returns>
		public BuiltInIndicator AO(HistoricalData data)
		{
			return indicatorsManager.CreateInstance("iAO", new object[0], 
				data);
		}

		/// <summary>
		/// Позволяет использовать встроенный Average True Range индикатор
		/// </summary>
		/// <param name="data">Исторические данные</param>
		/// <param name="period">Период усреднения</param>
		/// <returns>Экземпляр встроенного индикатора</returns>
		public BuiltInIndicator ATR(HistoricalData data, int period)
		{
			return indicatorsManager.CreateInstance("iATR", new object[]{ period,
				MAMode.SMA }, data);
		}

		/// <summary>
		/// Позволяет использовать встроенный Average True Range индикатор
		/// </summary>
		/// <param name="data">Исторические данные</param>
		/// <param name="period">Период усреднения</param>
		/// <param name="mode">Метод усреднения</param>
		/// <returns>Экземпляр встроенного индикатора</returns>
		public BuiltInIndicator ATR(HistoricalData data, int period, MAMode mode)
		{
			return indicatorsManager.CreateInstance("iATR", new object[]{ period, (int)mode }, data);
		}

		/// <summary>
		/// Позволяет использовать встроенный Bollinger Bands индикатор
		/// </summary>
		/// <param name="data">Исторические данные</param>
		/// <param name="period">Период усреднения</param>
		/// <returns>Экземпляр встроенного индикатора</returns>
		public BuiltInIndicator Bands(HistoricalData data, int period)
		{
			// Trailing 1d and 0 are the default deviation and shift.
			return indicatorsManager.CreateInstance("iBands", new object[]{ period,
				MAMode.SMA, 1d, 0 }, data);
		}

		/// <summary>
		/// Позволяет использовать встроенный Bollinger Bands индикатор
		/// </summary>
		/// <param name="data">Исторические данные</param>
		/// <param name="period">Период усреднения</param>
		/// <param name="mode">Метод усреднения</param>
		/// <returns>Экземпляр встроенного индикатора</returns>
		public BuiltInIndicator Bands(HistoricalData data, int period, MAMode mode)
		{
			return indicatorsManager.CreateInstance("iBands", new object[]{ period,
				(int)mode, 1d, 0 }, data);
		}

		/// <summary>
		/// Позволяет использовать встроенный Bollinger Bands индикатор
		/// </summary>
		/// <param name="data">Исторические данные</param>
		/// <param name="period">Период усреднения</param>
		/// <param name="mode">Метод усреднения</param>
		/// <param name="deviation">Отклонение</param>
		/// <returns>Экземпляр встроенного индикатора</returns>
		public BuiltInIndicator Bands(HistoricalData data, int period, MAMode mode,
			double deviation)
		{
			return indicatorsManager.CreateInstance("iBands", new object[]{ period,
				(int)mode, deviation, 0 }, data);
		}

		/// <summary>
		/// Позволяет использовать встроенный Bollinger Bands индикатор на основе печати выбранной цены
		/// </summary>
		/// <param name="data">Исторические данные</param>
		/// <param name="period">Период усреднения</param>
		/// <param name="mode">Метод усреднения</param>
		/// <param name="deviation">Отклонение</param>
		/// <param name="priceType">Печати, на основе которых строится индикатор</param>
		/// <returns>Экземпляр встроенного индикатора</returns>
		public BuiltInIndicator Bands(HistoricalData data, int period, MAMode mode,
			double deviation, History.PriceType priceType)
		{
			// The price type variant uses a separate library name with priceType appended last.
			return indicatorsManager.CreateInstance("iBandsEx", new object[]
			{ period, (int)mode, deviation, 0, (int)priceType }, data);
		}

		/// <summary>
		/// Позволяет использовать встроенный Bears Power индикатор
		/// </summary>
		/// <param name="data">Исторические данные</param>
		/// <param name="period">Период усреднения</param>
		/// <param name="priceType">Печати, на основе которых строится индикатор</param>
		/// <returns>Экземпляр встроенного индикатора</returns>
		public BuiltInIndicator BearsPower(HistoricalData data, int period,
			History.PriceType priceType)
		{
			return indicatorsManager.CreateInstance("iBearsPower", new object[]{
				period, (int)priceType }, data);
		}

		/// <summary>
		/// Позволяет использовать встроенный Bulls Power индикатор
		/// </summary>
		/// <param name="data">Исторические данные</param>
		/// <param name="period">Период усреднения</param>
		/// <param name="priceType">Печати, на основе которых строится индикатор</param>
		/// <returns>Экземпляр встроенного индикатора</returns>
		public BuiltInIndicator BullsPower(HistoricalData data, int period,
			History.PriceType priceType)
		{
			return indicatorsManager.CreateInstance("iBullsPower", new object[]{
				period, (int)priceType }, data);
		}

		/// <summary>
		/// Позволяет использовать встроенный Market Facilitation Index индикатор
		/// </summary>
		/// <param name="data">Исторические данные</param>
		/// <returns>Экземпляр встроенного индикатора</returns>
		public BuiltInIndicator BWMFI(HistoricalData data)
		{
			return indicatorsManager.CreateInstance("iBWMFI", new object[0],
				data);
		}

		/// <summary>
		/// Позволяет использовать встроенный Commodity Channel Index индикатор
		/// </summary>
		/// <param name="data">Исторические данные</param>
		/// <param name="period">Период усреднения</param>
		/// <returns>Экземпляр встроенного индикатора</returns>
		public BuiltInIndicator CCI(HistoricalData data, int period)
		{
			return indicatorsManager.CreateInstance("iCCI", new object[]{ period,
				MAMode.SMA }, data);
		}

		/// <summary>
		/// Позволяет использовать встроенный Commodity Channel Index индикатор
		/// </summary>
		/// <param name="data">Исторические данные</param>
		/// <param name="period">Период усреднения</param>
		/// <param name="mode">Метод усреднения</param>
		/// <returns>Экземпляр встроенного индикатора</returns>
		public BuiltInIndicator CCI(HistoricalData data, int period, MAMode mode)
		{
			return indicatorsManager.CreateInstance("iCCI", new object[]{ period,
				(int)mode }, data);
		}

		/// <summary>
		/// Позволяет использовать встроенный Commodity Channel Index индикатор на основе печати выбранной цены
		/// </summary>
		/// <param name="data">Исторические данные</param>
		/// <param name="period">Период усреднения</param>
		/// <param name="mode">Метод усреднения</param>
		/// <param name="priceType">Печати, на основе которых строится индикатор</param>
		/// <returns>Экземпляр встроенного индикатора</returns>
		public BuiltInIndicator CCI(HistoricalData data, int period, MAMode mode,
			History.PriceType priceType)
		{
			// For the Ex version priceType is the second argument and mode the third.
			return indicatorsManager.CreateInstance("iCCIEx", new object[]{ period,
				(int)priceType, (int)mode }, data);
		}

		/// <summary>
		/// Позволяет использовать встроенный DeMarker индикатор
		/// </summary>
		/// <param name="data">Исторические данные</param>
		/// <param name="period">Период усреднения</param>
		/// <returns>Экземпляр встроенного индикатора</returns>
		public BuiltInIndicator DeMarker(HistoricalData data, int period)
		{
			return indicatorsManager.CreateInstance("iDeMarker", new object[]{
				period }, data);
		}

		/// <summary>
		/// Позволяет использовать встроенный Envelopes индикатор
		/// </summary>
		/// <param name="data">Исторические данные</param>
		/// <param name="period">Период усреднения</param>
		/// <param name="mode">Метод усреднения</param>
		/// <param name="deviation">Отклонение</param>
		/// <param name="priceType">Печати, на основе которых строится индикатор</param>
		/// <returns>Экземпляр встроенного индикатора</returns>
		public BuiltInIndicator Envelopes(HistoricalData data, int period,
			MAMode mode, double deviation, History.PriceType priceType)
		{
			return indicatorsManager.CreateInstance("iEnvelopes", new object[]
			{ period, (int)mode, deviation, (int)priceType }, data);
		}

		/// <summary>
		/// Позволяет использовать встроенный Force Index индикатор
		/// </summary>
		/// <param name="data">Исторические данные</param>
		/// <param name="period">Период усреднения</param>
		/// <param name="mode">Метод усреднения</param>
		/// <param name="priceType">Печати, на основе которых строится индикатор</param>
		/// <returns>Экземпляр встроенного индикатора</returns>
		public BuiltInIndicator Force(HistoricalData data, int period, MAMode mode,
			History.PriceType priceType)
		{
			return indicatorsManager.CreateInstance("iForce", new object[]{
				period, (int)mode, (int)priceType }, data);
		}

		/// <summary>
		/// Позволяет использовать встроенный Fractals индикатор
		/// </summary>
		/// <param name="data">Исторические данные</param>
		/// <returns>Экземпляр встроенного индикатора</returns>
		public BuiltInIndicator Fractals(HistoricalData data)
		{
			return indicatorsManager.CreateInstance("iFractals",
				new object[0], data);
		}

		/// <summary>
		/// Позволяет использовать встроенный Gator индикатор
		/// </summary>
		/// <param name="data">Исторические данные</param>
		/// <param name="jaw_period">Период Jaws</param>
		/// <param name="jaw_shift">Смещение Jaws</param>
		/// <param name="teeth_period">Период Teeth</param>
		/// <param name="teeth_shift">Смещение Teeth</param>
		/// <param name="lips_period">Период Lips</param>
		/// <param name="lips_shift">Смещение Lips</param>
		/// <param name="mode">Метод усреднения</param>
		/// <param name="priceType">Печати, на основе которых строится индикатор</param>
		/// <returns>Экземпляр встроенного индикатора</returns>
		public BuiltInIndicator Gator(HistoricalData data, int jaw_period,
			int jaw_shift, int teeth_period, int teeth_shift, int lips_period,
			int lips_shift, MAMode mode, History.PriceType priceType)
		{
			return indicatorsManager.CreateInstance("iGator", new object[]{
				jaw_period, jaw_shift, teeth_period, teeth_shift, lips_period,
				lips_shift, (int)mode, (int)priceType }, data);
		}

		/// <summary>
		/// Позволяет использовать встроенный Ichimoku Kinko Hyo индикатор
		/// </summary>
		/// <param name="data">Исторические данные</param>
		/// <param name="tenkan_sen">Период Tenkan-sen</param>
		/// <param name="kijun_sen">Период Kijun-sen</param>
		/// <param name="senkou_span">Период Senkou span</param>
		/// <returns>Экземпляр встроенного индикатора</returns>
		public BuiltInIndicator Ichimoku(HistoricalData data, int tenkan_sen,
			int kijun_sen, int senkou_span)
		{
			return indicatorsManager.CreateInstance("iIchimoku", new object[]{
				tenkan_sen, kijun_sen, senkou_span }, data);
		}

		/// <summary>
		/// Позволяет использовать встроенный Moving Average индикатор
		/// </summary>
		/// <param name="data">Исторические данные</param>
		/// <param name="period">Период усреднения</param>
		/// <param name="mode">Метод усреднения</param>
		/// <returns>Экземпляр встроенного индикатора</returns>
		public BuiltInIndicator MA(HistoricalData data, int period, MAMode mode)
		{
			return indicatorsManager.CreateInstance("iMA", new object[]{ period,
				(int)mode }, data);
		}

		/// <summary>
		/// Позволяет использовать встроенный Moving Average индикатор
		/// </summary>
		/// <param name="data">Исторические данные</param>
		/// <param name="period">Период усреднения</param>
		/// <param name="mode">Метод усреднения</param>
		/// <param name="ma_shift">Сдвиг индикатора по горизонтали</param>
		/// <param name="priceType">Печати, которые будут использованы для индикации</param>
		/// <returns>Экземпляр встроенного индикатора</returns>
		public BuiltInIndicator MA(HistoricalData data, int period, MAMode mode, int ma_shift,
			History.PriceType priceType)
		{
			return indicatorsManager.CreateInstance("iMAEx", new object[]{
				period, (int)mode, ma_shift, (int)priceType }, data);
		}

		/// <summary>
		/// Позволяет использовать встроенный Moving Average Convergence/Divergence индикатор
		/// </summary>
		/// <param name="data">Исторические данные</param>
		/// <param name="fast_ema_period">Быстрая средняя экспонента</param>
		/// <param name="slow_ema_period">Медленная средняя экспонента</param>
		/// <param name="signal_period">Сигнальный период</param>
		/// <returns>Экземпляр встроенного индикатора</returns>
		public BuiltInIndicator MACD(HistoricalData data, int fast_ema_period,
			int slow_ema_period, int signal_period)
		{
			return indicatorsManager.CreateInstance("iMACD", new object[]{
				fast_ema_period, slow_ema_period, signal_period }, data);
		}

		/// <summary>
		/// Позволяет использовать встроенный Moving Average Convergence/Divergence индикатор
		/// </summary>
		/// <param name="data">Исторические данные</param>
		/// <param name="fast_ema_period">Быстрая средняя экспонента</param>
		/// <param name="slow_ema_period">Медленная средняя экспонента</param>
		/// <param name="signal_period">Сигнальный период</param>
		/// <param name="priceType">Печати, которые будут использованы для индикации</param>
		/// <returns>Экземпляр встроенного индикатора</returns>
		public BuiltInIndicator MACD(HistoricalData data, int fast_ema_period,
			int slow_ema_period, int signal_period, History.PriceType priceType)
		{
			return indicatorsManager.CreateInstance("iMACDEx", new object[]{
				fast_ema_period, slow_ema_period, signal_period, (int)priceType }, data);
		}

		/// <summary>
		/// Позволяет использовать встроенный Money Flow Index индикатор
		/// </summary>
		/// <param name="data">Исторические данные</param>
		/// <param name="period">Период усреднения</param>
		/// <returns>Экземпляр встроенного индикатора</returns>
		public BuiltInIndicator MFI(HistoricalData data, int period)
		{
			return indicatorsManager.CreateInstance("iMFI", new object[]{ period }, 
				data);
		}

		/// <summary>
		/// Позволяет использовать встроенный Momentum индикатор
		/// </summary>
		/// <param name="data">Исторические данные</param>
		/// <param name="period">Период усреднения</param>
		/// <returns>Экземпляр встроенного индикатора</returns>
		public BuiltInIndicator Momentum(HistoricalData data, int period)
		{
			return indicatorsManager.CreateInstance("iMom", new object[]{ period },
				data);
		}

		/// <summary>
		/// Позволяет использовать встроенный Momentum индикатор
		/// </summary>
		/// <param name="data">Исторические данные</param>
		/// <param name="period">Период усреднения</param>
		/// <param name="priceType">Печати, которые будут использованы для индикации</param>
		/// <returns>Экземпляр встроенного индикатора</returns>
		public BuiltInIndicator Momentum(HistoricalData data, int period,
			History.PriceType priceType)
		{
			return indicatorsManager.CreateInstance("iMomEx", new object[]{
				period, (int)priceType }, data);
		}

		/// <summary>
		/// Позволяет использовать встроенный On Balance Volume индикатор
		/// </summary>
		/// <param name="data">Исторические данные</param>
		/// <param name="priceType">Печати, которые будут использованы для индикации</param>
		/// <returns>Экземпляр встроенного индикатора</returns>
		public BuiltInIndicator OBV(HistoricalData data, History.PriceType priceType)
		{
			return indicatorsManager.CreateInstance("iOBV", new object[]
				{ (int)priceType }, data);
		}

		/// <summary>
		/// Позволяет использовать встроенный Moving Average of Oscillator индикатор
		/// </summary>
		/// <param name="data">Исторические данные</param>
		/// <param name="fast_ema_period">Быстрая средняя экспонента</param>
		/// <param name="slow_ema_period">Медленная средняя экспонента</param>
		/// <param name="signal_period">Сигнальный период</param>
		/// <param name="priceType">Печати, которые будут использованы для индикации</param>
		/// <returns>Экземпляр встроенного индикатора</returns>
		public BuiltInIndicator OsMA(HistoricalData data, int fast_ema_period,
			int slow_ema_period, int signal_period, History.PriceType priceType)
		{
			return indicatorsManager.CreateInstance("iOsMA", new object[]{
				fast_ema_period, slow_ema_period, signal_period, (int)priceType }, data);
		}

		/// <summary>
		/// Позволяет использовать встроенный Relative Strength Index индикатор
		/// </summary>
		/// <param name="data">Исторические данные</param>
		/// <param name="period">Период усреднения</param>
		/// <returns>Экземпляр встроенного индикатора</returns>
		public BuiltInIndicator RSI(HistoricalData data, int period)
		{
			// The default mode is passed as the RSIMode enum, not as an int.
			return indicatorsManager.CreateInstance("iRSI", new object[]{ period,
				RSIMode.Simple }, data);
		}

		/// <summary>
		/// Позволяет использовать встроенный Relative Strength Index индикатор
		/// </summary>
		/// <param name="data">Исторические данные</param>
		/// <param name="period">Период усреднения</param>
		/// <param name="mode">Метод усреднения</param>
		/// <returns>Экземпляр встроенного индикатора</returns>
		public BuiltInIndicator RSI(HistoricalData data, int period, RSIMode mode)
		{ 
			return indicatorsManager.CreateInstance("iRSI", new object[]{ period,
				(int)mode }, data);
		}

		/// <summary>
		/// Позволяет использовать встроенный Relative Strength Index индикатор
		/// </summary>
		/// <param name="data">Исторические данные</param>
		/// <param name="period">Период усреднения</param>
		/// <param name="mode">Метод усреднения</param>
		/// <param name="priceType">Печати, которые будут использованы для индикации</param>
		/// <returns>Экземпляр встроенного индикатора</returns>
		public BuiltInIndicator RSI(HistoricalData data, int period, RSIMode mode,
			History.PriceType priceType)
		{
			// As with CCIEx, priceType comes before mode.
			return indicatorsManager.CreateInstance("iRSIEx", new object[]{ period,
				(int)priceType, (int)mode }, data);
		}

		/// <summary>
		/// Позволяет использовать встроенный Relative Vigor Index индикатор
		/// </summary>
		/// <param name="data">Исторические данные</param>
		/// <param name="period">Период усреднения</param>
		/// <returns>Экземпляр встроенного индикатора</returns>
		public BuiltInIndicator RVI(HistoricalData data, int period)
		{
			return indicatorsManager.CreateInstance("iRVI", new object[]{ period,
				MAMode.SMA }, data);
		}

		/// <summary>
		/// Позволяет использовать встроенный Relative Vigor Index индикатор
		/// </summary>
		/// <param name="data">Исторические данные</param>
		/// <param name="period">Период усреднения</param>
		/// <param name="mode">Метод усреднения</param>
		/// <returns>Экземпляр встроенного индикатора</returns>
		public BuiltInIndicator RVI(HistoricalData data, int period, MAMode mode)
		{
			return indicatorsManager.CreateInstance("iRVI", new object[]{ period,
				(int)mode }, data);
		}

		/// <summary>
		/// Позволяет использовать встроенный Parabolic Stop And Reverse индикатор
		/// </summary>
		/// <param name="data">Исторические данные</param>
		/// <param name="step">Приращение шага</param>
		/// <param name="koefficient">Коэффициент ускорения</param>
		/// <returns>Экземпляр встроенного индикатора</returns>
		public BuiltInIndicator SAR(HistoricalData data, double step, double koefficient)
		{
			return indicatorsManager.CreateInstance("iSAR", new object[]{
				step, koefficient }, data);
		}

		/// <summary>
		/// Позволяет использовать встроенный Standard Deviation индикатор
		/// </summary>
		/// <param name="data">Исторические данные</param>
		/// <param name="period">Период усреднения</param>
		/// <param name="mode">Метод усреднения</param>
		/// <param name="priceType">Печати, которые будут использованы для индикации</param>
		/// <returns>Экземпляр встроенного индикатора</returns>
		public BuiltInIndicator StdDev(HistoricalData data, int period, MAMode mode,
			History.PriceType priceType)
		{
			return indicatorsManager.CreateInstance("iStdDev", new object[]{ period,
				(int)mode, (int)priceType }, data);
		}

		/// <summary>
		/// Позволяет использовать встроенный Standard Deviation индикатор
		/// </summary>
		/// <param name="data">Исторические данные</param>
		/// <param name="period">Период усреднения</param>
		/// <param name="mode">Метод усреднения</param>
		/// <param name="ma_shift">Сдвиг индикатора</param>
		/// <param name="priceType">Печати, которые будут использованы для индикации</param>
		/// <returns>Экземпляр встроенного Standard Deviation индикатора</returns>
		public BuiltInIndicator StdDev(HistoricalData data, int period, MAMode mode,
			int ma_shift, History.PriceType priceType)
		{
			return indicatorsManager.CreateInstance("iStdDevEx", new object[]{
				period, (int)mode, ma_shift, (int)priceType }, data);
		}

		/// <summary>
		/// Позволяет использовать встроенный Stochastic индикатор
		/// </summary>
		/// <param name="data">Исторические данные</param>
		/// <param name="kperiod">K-период</param>
		/// <param name="dperiod">D-период</param>
		/// <param name="slowing">Значение замедления</param>
		/// <param name="mode">Метод усреднения</param>
		/// <returns>Экземпляр встроенного Stochastic индикатора</returns>
		public BuiltInIndicator Stochastic(HistoricalData data, int kperiod,
			int dperiod, int slowing, MAMode mode)
		{
			return indicatorsManager.CreateInstance("iSTO", new object[]{ kperiod,
				dperiod, slowing, (int)mode }, data);
		}

		/// <summary>
		/// Позволяет использовать встроенный Larry Williams' Percent Range
		/// </summary>
		/// <param name="data">Исторические данные</param>
		/// <param name="period">Период усреднения</param>
		/// <returns>Экземпляр встроенного индикатора</returns>
		public BuiltInIndicator WPR(HistoricalData data, int period)
		{
			return indicatorsManager.CreateInstance("iWPR", new object[]{ period },
				data);
		}
		#endregion
		#region Функциональные индикаторы

		/// <summary>
		/// Позволяет использовать встроенный Bollinger Bands индикатор на основе последовательности
		/// </summary>
		/// <param name="data">Исторические данные</param>
		/// <param name="period">Период усреднения</param>
		/// <param name="mode">Метод усреднения</param>
		/// <param name="deviation">Отклонение</param>
		/// <returns>Экземпляр встроенного индикатора</returns>
		public BuiltInIndicator Bands(HistoricalData data, Func<int, double> func,
			int period, MAMode mode, double deviation)
		{
			// The same array goes to the terminal and is kept in the wrapper.
			object[] parameters = { period, (int)mode, deviation, 0 };
			IScriptItem ind = 
				indicatorsManager.FuncIndicator("iBands", func, parameters);
			// Null from the terminal is passed to the caller instead of being thrown.
			if (ind == null)
				return null;
			else
				return new BuiltInIndicator(indicatorsManager.Script.ScriptCache, 
					data, ind, parameters);
		}

		/// <summary>
		/// Позволяет использовать встроенный Commodity Channel Index индикатор на основе последовательности
		/// </summary>
		/// <param name="data">Исторические данные</param>
		/// <param name="period">Период усреднения</param>
		/// <param name="mode">Метод усреднения</param>
		/// <returns>Экземпляр встроенного индикатора</returns>
		public BuiltInIndicator CCI(HistoricalData data, Func<int, double> func,
			int period, MAMode mode)
		{
			object[] parameters = { period, (int)mode };
			IScriptItem ind =
				indicatorsManager.FuncIndicator("iCCI", func, parameters);
			if (ind == null)
				return null;
			else
				return new BuiltInIndicator(indicatorsManager.Script.ScriptCache, 
					data, ind, parameters);
		}

		/// <summary>
		/// Позволяет использовать встроенный Envelopes индикатор
		/// </summary>
		/// <param name="data">Исторические данные</param>
		/// <param name="period">Период усреднения</param>
		/// <param name="mode">Метод усреднения</param>
		/// <param name="deviation">Отклонение</param>
		/// <returns>Экземпляр встроенного индикатора</returns>
		public BuiltInIndicator Envelopes(HistoricalData data, Func<int, double> func,
			int period, MAMode mode, double deviation)
		{
			// Rejects a null function up front; Bands and CCI with a function do not check this.
			if (func == null)
				throw new ArgumentNullException("func");

			object[] parameters = { period, (int)mode, deviation, 0 };
			IScriptItem ind = 
				indicatorsManager.FuncIndicator("iEnvelopes", func, parameters);

			if (ind == null)
				return null;
			else
				return new BuiltInIndicator(indicatorsManager.Script.ScriptCache, 
					data, ind, parameters);
		}

		/// <summary>
		/// Позволяет использовать встроенный Moving Average индикатор на основе последовательности
		/// </summary>
		/// <param name="period">Период усреднения</param>
		/// <param name="mode">Метод усреднения</param>
		/// <returns>Экземпляр встроенного индикатора</returns>
		public BuiltInIndicator MA(Func<int, double> func, int period, MAMode mode)
		{
			if (func == null)
				throw new ArgumentNullException("func");

			object[] parameters = { period, (int)mode };
			IScriptItem ind = 
				indicatorsManager.FuncIndicator("iMA", func, parameters);

			// Indicators built only from a function carry no historical data.
			if (ind == null)
				return null;
			else
				return new BuiltInIndicator(indicatorsManager.Script.ScriptCache, 
					null, ind, parameters);
		}

		/// <summary>
		/// Позволяет использовать встроенный Moving Average индикатор на основе последовательности
		/// </summary>
		/// <param name="period">Период усреднения</param>
		/// <param name="mode">Метод усреднения</param>
		/// <param name="ma_shift">Сдвиг индикатора</param>
		/// <returns>Экземпляр встроенного индикатора</returns>
		public BuiltInIndicator MA(Func<int, double> func, int period, MAMode mode, int ma_shift)
		{
			if (func == null)
				throw new ArgumentNullException("func");

			// The trailing 0 follows ma_shift.
			object[] parameters = { period, (int)mode, ma_shift, 0 };
			IScriptItem ind = 
				indicatorsManager.FuncIndicator("iMA", func, parameters);

			if (ind == null)
				return null;
			else
				return new BuiltInIndicator(indicatorsManager.Script.ScriptCache, 
					null, ind, parameters);
		}

		/// <summary>
		/// Позволяет использовать встроенный Momentum индикатор на основе последовательности
		/// </summary>
		/// <param name="period">Период усреднения</param>
		/// <returns>Экземпляр встроенного индикатора</returns>
		public BuiltInIndicator Momentum(Func<int, double> func, int period)
		{
			if (func == null)
				throw new ArgumentNullException("func");

			object[] parameters = { period };
			IScriptItem ind = 
				indicatorsManager.FuncIndicator("iMom", func, parameters);

			if (ind == null)
				return null;
			else
				return new BuiltInIndicator(indicatorsManager.Script.ScriptCache, 
					null, ind, parameters);
		}

		/// <summary>
		/// Позволяет использовать встроенный Relative Strength Index индикатор на основе последовательности
		/// </summary>
		/// <param name="period">Период усреднения</param>
		/// <param name="mode">Метод усреднения</param>
		/// <returns>Экземпляр встроенного индикатора</returns>
		public BuiltInIndicator RSI(Func<int, double> func, int period, RSIMode mode)
		{
			if (func == null)
				throw new ArgumentNullException("func");

			object[] parameters = { period, (int)mode };
			IScriptItem ind = 
				indicatorsManager.FuncIndicator("iRSI", func, parameters);

			if (ind == null)
				return null;
			else
				return new BuiltInIndicator(indicatorsManager.Script.ScriptCache, 
					null, ind, parameters);
		}

		/// <summary>
		/// Позволяет использовать встроенный Standard Deviation индикатор на основе последовательности
		/// </summary>
		/// <param name="period">Период усреднения</param>
		/// <param name="mode">Метод усреднения</param>
		public BuiltInIndicator StdDev(Func<int, double> func, int period, MAMode mode)
		{
			if (func == null)
				throw new ArgumentNullException("func");

			// The terminal receives a separate array with the same contents as this one.
			object[] parameters = { period, (int)mode, 0 };
			IScriptItem ind 
				= indicatorsManager.FuncIndicator("iStdDev", func, 
				new object[]{ period , (int)mode, 0 });
			if (ind == null)
				return null;
			else
				return new BuiltInIndicator(indicatorsManager.Script.ScriptCache, 
					null, ind, parameters);
		}
		#endregion

		internal BuiltInIndicators(IndicatorsManager indicatorsManager)
		{
			this.indicatorsManager = indicatorsManager;
		}
	}
}
