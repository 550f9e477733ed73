namespace BuilderPanels
{
    partial class ObbemexOptimizerPanel
    {
        /// <summary>
        /// The optimizer control the panel shows (its settings, targets and results tables).
        /// </summary>
        internal OptimizerPanel Optimizer
        {
            get { return optimizerControl; }
        }
    }
}
