namespace Builder
{
    public partial class BackTestSettings
    {
        /// <summary>The editor tab whose script these settings test (the panel given to the constructor).</summary>
        internal BuilderPanels.EditorsPanel EditorsPanel
        {
            get { return editorsPanel; }
        }

        /// <summary>Opening another file leaves the IDE's mode as it is while this item is the active one
        /// (otherwise the IDE switches back to its default mode).</summary>
        internal bool KeepBuildMode { get; set; }

        /// <summary>The settings read back from the saved layout for this item, kept as they were saved (not applied to
        /// the live properties).</summary>
        internal System.Collections.ArrayList SavedProperties { get; set; }

        /// <summary>Set when an optimization of these settings has finished (the optimizer panel sets it).</summary>
        internal bool OptimizationCompleted { get; set; }

        /// <summary>The history range of the back-test (the "Range" setting).</summary>
        internal Optimization.RangeType Range
        {
            get { return rangeType; }
        }
    
        /// <summary>The optimizer's search range for each input (kept in step with the script's inputs by SyncOptimizationSettings).</summary>
        internal System.Collections.Generic.List<com.TalnoNor.Trading.controls.InputVarDescriptorOptimizatorSettings> OptimizationSettings
        {
            get { return inputVarSettings; }
        }

        /// <summary>The optimizer's limits (the constraint table's rows).</summary>
        internal System.Collections.Generic.List<com.TalnoNor.Trading.controls.builder.cache.ValueConstration> Constraints
        {
            get { return constrations; }
            set { constrations = value; }
        }

        /// <summary>The optimizer's targets (the "OptTargetList" setting).</summary>
        internal System.Collections.Generic.List<Optimization.OptTarget> Targets
        {
            get { return optimizeFields; }
            set { optimizeFields = value; }
        }

        /// <summary>The optimizer's variables (the variables table's rows).</summary>
        internal System.Collections.Generic.List<ProjectWizard.OptimizerItem> OptimizerItems
        {
            get { return optimizerItems; }
            set { optimizerItems = value; }
        }
    
        /// <summary>
        /// The instrument the back-tester's chart shows: -1 for the main instrument, else the index among the
        /// additional ones (GetActiveInstrument reads it; the panel's symbol combo is one ahead of it).
        /// </summary>
        internal int SymbolIndex
        {
            get { return currentScriptIndex; }
            set { currentScriptIndex = value; }
        }
    }
}
