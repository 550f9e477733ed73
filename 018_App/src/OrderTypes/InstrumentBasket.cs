using System;
using System.Collections.Generic;
using com.TalnoNor.Trading.cache;
using TradeHistory;
using Charting3;
using LorbeVik.Cache.Instruments;

namespace OrderTypes
{
    /// <summary>
    /// Synthetic instrument built from weighted instruments of one FieldType. Its identity comes
    /// from the name.
    /// </summary>
    public abstract class InstrumentBasket : DataCacheBusinessObject
    {
        /// <summary>
        /// Member for the name property
        /// Имя набора
        /// </summary>
        protected string name;
        /// <summary>
        /// DataCache
        /// </summary>
        protected TradingDataManager multiCache;
        protected Dictionary<InstrumentDescription, double> weights;
        /// <summary>
        /// Scale and Offset are described as formula * Scale + Offset.
        /// </summary>
        private Dictionary<string, Dictionary<string, double>> parameters = new Dictionary<string, Dictionary<string, double>>();
        double scale;
        double offset;
        DrawTool weighting;
        public abstract void Create();

        public string Name
        {
            get { return this.name; }
            set
            {
                this.name = value;
                this.UpdateInstrumentDescription();
            }
        }
        /// <summary>
        /// Кэшируемые данные
        /// Cached data
        /// </summary>
        internal TradingDataManager MultiCacheAccess
        {
            get
            {
                // Falls back to the application-wide manager when none was supplied. AddInstrument
                // reads multiCache directly, so it does not get this fallback.
                if (this.multiCache == null)
                    this.multiCache = TradeApplication.Instance.TradeManager;
                return this.multiCache;

            }
        }
        protected InstrumentBasket(TradingDataManager multiCache, string name)
        {
            this.weights = new Dictionary<InstrumentDescription, double>();
            this.scale = 1.0;
            this.offset = 0.0;
            this.weighting = default(DrawTool);
            this.name = name;
            this.multiCache = multiCache;
            this.UpdateInstrumentDescription();
        }

        /// <summary>
        /// Список всех символов, входящих в формулу
        /// </summary>
        public List<InstrumentDescription> Symbols
        {
            get
            {
                // Returns a snapshot in dictionary key order. Index-based access relies on this
                // order not changing between calls.
                return new List<InstrumentDescription>(this.weights.Keys);
            }
        }

        /// <summary>
        /// Вес заданного символа в формуле
        /// </summary>
        /// <param name="symbol">Тикер инструмента</param>
        /// <returns>0, если инструмент не входит в формулу</returns>
        public double GetWeight(InstrumentDescription symbol)
        {
            if (!this.weights.ContainsKey(symbol))
                return 0;
            return this.weights[symbol];
        }
        /// <summary>
        /// Вес инструмента, заданного по его позиции в списке перечисления
        /// </summary>
        /// <param name="index">Позиция инструмента в списке перечисления. Отсчет с 0</param>
        /// <returns>Вес инструмента в формуле</returns>
        public double GetWeight(int index)
        {
            // The index refers to the order of Symbols. An index outside 0 to Count-1 throws.
            return this.GetWeight(this.Symbols[index]);
        }

        /// <summary>
        /// Получить веса всех символов в формуле
        /// </summary>
        public double[] Weights
        {
            get
            {
                // Each iteration rebuilds the Symbols list, so this costs quadratic work in Count.
                double[] res = new double[this.Count];
                for (int i = 0; i < this.Count;i++)
                {
                    res[i] = this.GetWeight(i);
                }
                return res;

            }
        }

        /// <summary>
        /// Добавить новы инструмент в формулу с заданным весом.
        /// Если инструментв формуле уже был, просто обновляется его вес
        /// </summary>
        /// <param name="symbol">Тикер инструмента</param>
        /// <param name="weight">Вес инструмента в формуле</param>
        /// <returns>Флаг усмешного завершения</returns>
        public bool SetWeight(InstrumentDescription symbol, double weight)
        {

            bool res = this.AddInstrument(symbol, weight);
            this.OnFormulaChanged();
            return res;
        }

        public bool AddInstrument(InstrumentDescription instrument)
        {
            return this.AddInstrument(instrument,1.0);
        }
        /// <summary>
        /// Добавить новы инструмент в формулу с заданным весом.
        /// Если инструментв формуле уже был, просто обновляется его вес.Так же код проверяет,
        ///   что в формулу добавляются инструменты только одного класса. из разных категорий добавить наборы нельзя.
        /// </summary>
        /// <param name="instrument">Тикер инструмента</param>
        /// <param name="weight">Вес инструмента в формуле</param>
        /// <returns>Флаг успешного завершения</returns>
        public bool AddInstrument(InstrumentDescription instrument, double weight)
        {
            // Rejects instruments unknown to the store and any whose FieldType differs from a
            // current member. An existing key is overwritten, so adding a duplicate only updates
            // its weight.
            IInstrument inst1 = multiCache.PortfolioStore.FindInstrument(instrument.TradableId, instrument.RouteId);
            if (inst1 == null) return false;
            foreach (InstrumentDescription sym in this.Symbols)
            {
                IInstrument inst2 = multiCache.PortfolioStore.FindInstrument(sym.TradableId, sym.RouteId);
                if ((inst2 == null) || (inst1.FieldType != inst2.FieldType)) 
                    return false;
            }
            // Keyed by the store's own description of the instrument, not by the argument passed
            // in.
            this.weights[inst1.InstrumentDescription] = weight;
            return true;
        }

        /// <summary>
        /// Удалить инструмент из формулы (больше не учитывать
        /// данный инструмент при расчете значения формулы)
        /// </summary>
        /// <param name="instrument"></param>
        public void RemoveInstrument(InstrumentDescription instrument)
        {
            // Raises no change event, so listeners are not told about the removal.
            this.weights.Remove(instrument);
        }
        /// <summary>
        /// Скорректированное значение (грубо: формула * Scale + Offset)
        /// </summary>
        public double Scale
        {
            get { return this.scale; }
            set { this.scale = value; }
        }

        /// <summary>
        /// Скорректированное значение (грубо: формула * Scale + Offset)
        /// </summary>
        public double Offset
        {
            get { return this.offset; }
            set { this.offset = value; }
        }

        public DrawTool Weighting
        {
            get { return this.weighting; }
            set { this.weighting = value; this.OnFormulaChanged();  }
        }


        public event StartHandler FormulaChanged;
        public event StartHandler SymbolsChanged;
        public event StartHandler Renamed;
        /// <summary>
        /// Called when the formula was changed
        /// (including instrument list changes)
        /// </summary>
        public virtual void OnFormulaChanged()
        {
            if (this.FormulaChanged != null)
                this.FormulaChanged();
        }

        /// <summary>
        /// Change the name of the index
        /// </summary>
        /// <param name="name">New name of index</param>
        public virtual void Rename(String name)
        {
            this.name = name;
            this.UpdateInstrumentDescription();
            this.OnRenamed();
        }

        /// <summary>
        /// Called when the formula instrument list has changed (addition or deletion)
        /// </summary>
        public virtual void OnSymbolsChanged()
        {
            if (this.SymbolsChanged != null)
                this.SymbolsChanged();
        }

        /// <summary>
        /// Amount of symbols in the formula
        /// </summary>
        public virtual int Count
        {
            get
            {
                return this.weights.Count;
            }
        }


        /// <summary>
        /// Called when the formula was renamed
        /// </summary>
        public virtual void OnRenamed()
        {
            if (this.Renamed != null)
                this.Renamed();
        }

        private InstrumentDescription instrumentDescription;
        /// <summary>
        /// Instrument description for this formula
        /// </summary>
        public InstrumentDescription InstrumentDescription
        {
            get { return this.instrumentDescription; }
        }

        /// <summary>
        /// Each rename replaces the identity, so anything keyed by the old description will no
        /// longer match.
        /// </summary>
        private void UpdateInstrumentDescription()
        {
            this.instrumentDescription = InstrumentDescription.CreateSyntethicInstrumentDescription(this.name);
        }
    }
}
