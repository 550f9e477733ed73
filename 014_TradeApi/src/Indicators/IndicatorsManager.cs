using System;
using TradeApi.History;
using Runtime.Script;
using IRuntimeIndicator = global::Indicators.IScriptItem;

namespace TradeApi.Indicators
{
	/// <summary>
	/// Описывает менеджер для работы с индикаторами.
	/// </summary>
	public sealed class IndicatorsManager
	{
        private CSharpScript _script;

        BuiltInIndicators builtInIndicators;

        /// <summary>
        /// Возвращает коллекцию доступных встроенных индикаторов, готовых к использованию.
        /// </summary>
        public BuiltInIndicators BuildIn { get { return builtInIndicators; } }

        /// <summary>
        /// Создает экземпляр индикатора используя имя класса, заданные параметры(устанавливаются в соответствии с порядком их объявления в классе), и данные для работы индикатора.
        /// Функция используется для встраивания встроенного индикатора в клиентский код и получения из вспомогательных вычислений.
        /// Возврат значения функции используется для обращения к встроенному индикатору в клиентском коде индикатора и его чтением.
        /// </summary>
        /// <param name="IndicatorClass">Имя класса индикатора, как оно определено разработчиком.</param>
        /// <param name="parameters">Параметры которые будут заданны встроенному индикатору. Количество и типы параметров проверяется во время выполнения.</param>
        /// <param name="data">Данные используемые для расчётов встроенным индикатором.</param>
        /// <returns>Вернет экземпляр индикатора, если соответствующий класс найден. В противном случае null</returns>
        /// <exception cref="System.ArgumentNullException">Будет сгенерированно если IndicatorClass, data или data.instrument содержит null.</exception>
        public BuiltInIndicator CreateInstance(string IndicatorClass, object[] parameters, HistoricalData data)
        {
            // A manager created without a script always returns null here, before any argument
            // checks run.
            if (_script == null)
                return null;

            if (IndicatorClass == null)
                throw new ArgumentNullException("name");

            if (data == null)
                throw new ArgumentNullException(nameof(data));

            if (data.instrument == null)
                throw new ArgumentNullException("data.instrument");

            // The indicator reads the bars of the data's own series (custom and function-based
            // data included).
            IRuntimeIndicator indicator = _script.ScriptCache.Indicator?.CreateIndicatorInstance(IndicatorClass, data.CashItem, parameters);

            // A null result means the class was not found or the parameters were rejected. It is
            // reported as null, not as an exception.
            if (indicator == null)
                return null;

            // The parameters are kept with the wrapper so that the created indicator stays tied to
            // the arguments it was built with.
            return new BuiltInIndicator(_script.ScriptCache, data, indicator, parameters);
        } 

        /// <summary>
        /// This overload builds the nested indicator from a builder instance, not from a class
        /// name. No null checks are made here.
        /// </summary>
        public BuiltInIndicator CreateInstance(IndicatorBuilder indicatorBuilder, object[] parameters, HistoricalData data)
        {
            var indicator = _script.ScriptCache.Indicator?.CreateIndicatorInstance(indicatorBuilder, data.CashItem, parameters);

            if (indicator == null)
                return null;
            return new BuiltInIndicator(_script.ScriptCache, data, indicator, parameters);
        }

        internal IndicatorsManager(CSharpScript script)
        {
            _script = script;
            // Built-in indicators reach the script through this manager, so the script must be set
            // first.
            builtInIndicators = new BuiltInIndicators(this);
        }

        internal CSharpScript Script { get { return _script; } }

        /// <summary>
        /// A built-in indicator computed on the values of func (func(offset), offset 0 being the
        /// script's current bar) instead of on prices.
        /// </summary>
        internal IRuntimeIndicator FuncIndicator(string name, Func<int, double> func, object[] parameters)
        {
            var host = _script.ScriptCache.Indicator;
            if (host == null)
                return null;
            return host.CreateIndicatorInstance(name, new FuncCashItem(func, host.MainSeries, _script.ScriptCache), parameters);
        }
    }
}
