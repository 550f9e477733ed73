namespace Builder
{
    public partial class BuilderManager
    {
        private Optimization.BackTester tester;

        /// <summary>
        /// The builder's back-tester: runs a strategy of the builder over replayed history on the tester's
        /// connection. Made at first use, with the tester's application (its own data manager and
        /// connections) made ready for it.
        /// </summary>
        internal Optimization.BackTester Tester
        {
            get
            {
                if (tester == null)
                {
                    if (TradeHistory.TradeApplication.TradePanel.TradeManager == null)
                        TradeHistory.TradeApplication.TradePanel.Initialize();
                    tester = new Optimization.BackTester(this);
                }
                return tester;
            }
        }
    }
}
