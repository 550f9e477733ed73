/*
 * Base class for a named basket of weighted instruments that forms a synthetic instrument. The
 * weights live in one dictionary keyed by instrument description, and Instruments, Weights and
 * Count all read it. The basket name drives a synthetic InstrumentDescription that is recomputed
 * on every rename. Subclasses implement Create, and listeners learn of changes through the events.
 */
using LorbeVik.Cache.Instruments;
using System.Collections.Generic;
using com.TalnoNor.Trading.cache;
using av;
using FormulaMode = Charting3.DrawTool;

namespace Trading.Orders
{
    public abstract partial class SyntheticBasket : DataCacheBusinessObject
    {
        protected string basketName;

        public string BasketName
        {
            get { return basketName; } 
            set { basketName = value; UpdateInstrumentDescription(); }
        }

        protected TradeHistory.TradingDataManager multiCache;

        internal TradeHistory.TradingDataManager MultiCache
        {
            get
            {
                // Falls back to the current user session's manager only when none was given; a
                // null result is not stored, so the lookup runs again on the next read.
                if (multiCache == null)
                    multiCache = global::Charting.UserSession.Current?.Manager;
                return multiCache;
            }
        }

        protected Dictionary<InstrumentDescription, double> weights;
        private double scale;
        private double offset;
        private FormulaMode mode;
        
        Dictionary<string, Dictionary<string, double>> weightsByGroup = new Dictionary<string, Dictionary<string, double>>();

        public abstract void Create();

        protected SyntheticBasket(TradeHistory.TradingDataManager multiCache, string name)
        {
            weights = new Dictionary<InstrumentDescription, double>();
            scale = 1d;
            offset = 0d;
            mode = default(FormulaMode);

            basketName = name;
            this.multiCache = multiCache;

            UpdateInstrumentDescription();
        }

        public List<InstrumentDescription> Instruments
        {
            get
            {
                // Returns a fresh copy on every read, so callers may change it without touching
                // the basket.
                return new List<InstrumentDescription>(weights.Keys);
            }
        }

        public double GetWeight(InstrumentDescription symbol)
        {
            return weights.ContainsKey(symbol) ? weights[symbol] : 0.0;
        }

        public double GetWeight(int index)
        {
            // Indexes a freshly built key list, so index i matches the i-th entry of Instruments
            // only while weights stays unchanged between the two calls.
            return GetWeight(Instruments[index]);
        }

        public double[] Weights
        {
            get
            {
                // Element i is the weight of Instruments[i].
                double[] result = new double[Count];
                for (int index = 0; index < Count; index++)
                {                    
                    result[index] = GetWeight(index);
                }

                return result;
            }
        }

        public bool AddInstrument(InstrumentDescription symbol, double weight)
        {
            var result = TryAddInstrument(symbol, weight);

            // FormulaChanged is raised even when the instrument was rejected.
            OnFormulaChanged();

            return result;
        }

        public bool TryAddInstrument(InstrumentDescription instrument)
        {
            return TryAddInstrument(instrument, 1d);
        }
        
        public bool TryAddInstrument(InstrumentDescription instrument, double weight)
        {
            
            // An instrument unknown to the data cache, or a missing cache, is rejected.
            IInstrument instr = multiCache.DCache?.Instruments.GetInstrument(instrument);
            
            if (null == instr)
            {
                return false;
            }

            // Every existing member must resolve and share the new instrument's FieldType. A
            // basket holding two instruments of one type rejects a third of another type, while an
            // empty basket accepts any instrument that resolves.
            foreach (InstrumentDescription symbol in Instruments)
            {
                IInstrument refInstr = multiCache.DCache?.Instruments.GetInstrument(symbol);
                if (null == refInstr || instr.FieldType != refInstr.FieldType) {
                    return false;
                }
            }

            // The entry is keyed by the resolved description, so re-adding an instrument replaces
            // its weight instead of adding a second entry.
            weights[instr.InstrumentDescription] = weight;

            return true;
        }

        public void RemoveInstrument(InstrumentDescription instrument)
        {
            // Removing raises no event.
            weights.Remove(instrument);
        }

        public double Scale
        {
            get { return scale; }
            // The Scale and Offset setters raise no event, unlike Mode.
            set { scale = value; }
        }

        public double Offset
        {
            get { return offset; }
            set { offset = value; }
        }

        public FormulaMode Mode
        {
            get { return mode; }
            set { mode = value; OnFormulaChanged(); }
        }

        public event CompletedHandler FormulaChanged;
        public virtual void OnFormulaChanged()
        {
            // The handler is copied to a local first, so an unsubscribe between the null check and
            // the call cannot make the call hit null.
            var temp = FormulaChanged;
            if (temp != null)
            {
                temp();
            }
        }

        public event CompletedHandler SymbolsChanged;
        public virtual void OnSymbolsChanged()
        {
            var temp = SymbolsChanged;
            if (temp != null)
            {
                temp();
            }
        }

        public event CompletedHandler Renamed;
        public virtual void OnRenamed()
        {
            var temp = Renamed;
            if (temp != null)
            {
                temp();
            }
        }

        public virtual void Rename(string name)
        {
            // Unlike the BasketName setter, Rename also raises Renamed.
            basketName = name; UpdateInstrumentDescription();
             
            OnRenamed();
        }

        public virtual int Count
        {
            get
            {
                return weights.Count;
            }
        }

        InstrumentDescription instrumentDescription;

        public InstrumentDescription InstrumentDescription
        {
            get { return instrumentDescription; }
        }

        private void UpdateInstrumentDescription()
        {
            instrumentDescription = InstrumentDescription.CreateSyntethicInstrumentDescription(basketName);
        }
    }    
}
