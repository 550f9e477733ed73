namespace Indicators {
    public class AlligatorIndicator : IndicatorBase {
        private int jawPeriod;
        private int jawForwardShift;
        private int jawBackShift;
        private int teethPeriod;
        private int teethForwardShift;
        private int teethBackShift;
        private int lipsPeriod;
        private int lipsForwardShift;
        private int lipsBackShift;
        private int maMode;
        private int upperOffset;
        private int lowerOffset;
        private MovingAverageEx jawMa;
        private MovingAverageEx teethMa;
        private MovingAverageEx lipsMa;
        public override bool SeparateWindow {
            get {
                return true;
            }
        }
        internal int JawPeriod {
            get {
                return jawPeriod;
            }
        }
        internal int TeethPeriod {
            get {
                return teethPeriod;
            }
        }
        internal int LipsPeriod {
            get {
                return lipsPeriod;
            }
        }
        internal int JawShift {
            get {
                return jawForwardShift - jawBackShift;
            }
        }
        internal int TeethShift {
            get {
                return teethForwardShift - teethBackShift;
            }
        }
        internal int LipsShift {
            get {
                return lipsForwardShift - lipsBackShift;
            }
        }
        internal int MaMode {
            get {
                return maMode;
            }
        }
        public AlligatorIndicator(int jawPeriod, int jawShift, int teethPeriod, int teethShift, int lipsPeriod, int lipsShift, int maMode, com.TalnoNor.Trading.cash.PriceType priceType) : base(2) {
            this.jawPeriod = jawPeriod;
            this.teethPeriod = teethPeriod;
            this.lipsPeriod = lipsPeriod;
            this.maMode = maMode;
            this.priceType = priceType;
            // A positive shift becomes a forward shift and a negative one a back shift of the same
            // size, so at most one of each pair is nonzero; for example, -3 gives forward 0 and
            // back 3.
            jawForwardShift = jawShift > 0 ? jawShift : 0;
            teethForwardShift = teethShift > 0 ? teethShift : 0;
            lipsForwardShift = lipsShift > 0 ? lipsShift : 0;
            jawBackShift = jawShift < 0 ? -jawShift : 0;
            teethBackShift = teethShift < 0 ? -teethShift : 0;
            lipsBackShift = lipsShift < 0 ? -lipsShift : 0;
            jawMa = new MovingAverageEx(this.jawPeriod, this.maMode, 0, this.priceType);
            teethMa = new MovingAverageEx(this.teethPeriod, this.maMode, 0, this.priceType);
            lipsMa = new MovingAverageEx(this.lipsPeriod, this.maMode, 0, this.priceType);
            // At construction these are whatever the base already holds; the Parent override
            // passes any later host down to all three averages.
            jawMa.Parent = Parent;
            teethMa.Parent = Parent;
            lipsMa.Parent = Parent;
            jawMa.PriceData = PriceData;
            teethMa.PriceData = PriceData;
            lipsMa.PriceData = PriceData;
            // Each line is written as many bars back as the larger back shift of its two averages,
            // so the average with that larger back shift is read at its current value.
            upperOffset = System.Math.Max(jawBackShift, teethBackShift);
            lowerOffset = System.Math.Max(lipsBackShift, teethBackShift);
        }
        /// <summary>
        /// The setter ignores assignments, so the name stays fixed.
        /// </summary>
        public override string Name {
            get {
                return "iGator";
            }
            set {
            }
        }
        public override string Key {
            get {
                // The signed shifts enter the key, so gators that differ only in negative
                // shifts produce different keys.
                return base.Key + jawPeriod.ToString() + JawShift.ToString() + teethPeriod.ToString() + TeethShift.ToString() + lipsPeriod.ToString() + LipsShift.ToString() + maMode.ToString() + priceType.ToString();
            }
        }
        /// <summary>
        /// Setting the host also sets it on all three averages, so they read from the same chart.
        /// </summary>
        public override Charting3.ChartHost Parent {
            get {
                return base.Parent;
            }
            set {
                base.Parent = value;
                jawMa.Parent = value;
                teethMa.Parent = value;
                lipsMa.Parent = value;
            }
        }
        /// <summary>
        /// The three averages are dropped and rebuilt with the same settings and links, so they
        /// start with no stored values, before the base refresh runs.
        /// </summary>
        public override void Refresh(int count, bool newThread) {
            jawMa.Dispose();
            teethMa.Dispose();
            lipsMa.Dispose();
            jawMa = new MovingAverageEx(jawPeriod, maMode, 0, priceType);
            teethMa = new MovingAverageEx(teethPeriod, maMode, 0, priceType);
            lipsMa = new MovingAverageEx(lipsPeriod, maMode, 0, priceType);
            jawMa.Parent = Parent;
            teethMa.Parent = Parent;
            lipsMa.Parent = Parent;
            jawMa.PriceData = PriceData;
            teethMa.PriceData = PriceData;
            lipsMa.PriceData = PriceData;
            base.Refresh(count, newThread);
        }
        public override void NextBar(bool callBound, bool isHistory) {
            // Advancing the children before the base keeps their bar positions in step with this
            // indicator's.
            jawMa.NextBar(callBound, isHistory);
            teethMa.NextBar(callBound, isHistory);
            lipsMa.NextBar(callBound, isHistory);
            base.NextBar(callBound, isHistory);
        }
        public override void OnQuote(Charting3.ChartHost ci, bool callBound, bool callFromRefresh = false) {
            // The children take the quote first, so the values read below include it.
            jawMa.OnQuote(ci, callBound, false);
            teethMa.OnQuote(ci, callBound, false);
            lipsMa.OnQuote(ci, callBound, false);
            // The read index is the line offset minus the average's own back shift plus its own
            // forward shift. For example, with jaw shift -3 and teeth shift 5, upperOffset is 3,
            // jaw is read at 3-3+0 = 0 and teeth at 3-0+5 = 8, and the gap is written at offset 3.
            double jawValue = jawMa.GetValue(upperOffset - jawBackShift + jawForwardShift);
            double teethValue = teethMa.GetValue(upperOffset - teethBackShift + teethForwardShift);
            double lowerTeethValue, lipsValue;
            // The gap is written only when both averages are positive; otherwise the line keeps
            // its value at that offset.
            if (jawValue > 0d && teethValue > 0d) {
                double upperValue = System.Math.Abs(jawValue - teethValue);
                SetLineValue(0, upperOffset, upperValue);
            }
            lowerTeethValue = teethMa.GetValue(lowerOffset - teethBackShift + teethForwardShift);
            lipsValue = lipsMa.GetValue(lowerOffset - lipsBackShift + lipsForwardShift);
            if (lowerTeethValue > 0d && lipsValue > 0d) {
                // Negated so the lower line mirrors the upper one below zero.
                double lowerValue = -System.Math.Abs(lowerTeethValue - lipsValue);
                SetLineValue(1, lowerOffset, lowerValue);
            }
        }
        public override void Dispose() {
            jawMa.Dispose();
            teethMa.Dispose();
            lipsMa.Dispose();
            base.Dispose();
        }
        /// <summary>
        /// The offset is passed to every child before the base applies it.
        /// </summary>
        internal override void SetOffset(int offset) {
            jawMa.SetOffset(offset);
            teethMa.SetOffset(offset);
            lipsMa.SetOffset(offset);
            base.SetOffset(offset);
        }
    }
}
