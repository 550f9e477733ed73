using System;

namespace Optimization
{
    /// <summary>
    /// A script module added to or removed from a run. UseCount counts the charts that took it (the
    /// first takes the module itself, later ones a copy); the handler sets Result to false when it
    /// could not take the module.
    /// </summary>
    internal class ModuleEventArgs : EventArgs
    {
        private readonly Indicators.ScriptIndicator module;

        internal ModuleEventArgs(Indicators.ScriptIndicator module)
        {
            this.module = module;
            Result = true;
        }

        internal Indicators.ScriptIndicator Module
        {
            get { return module; }
        }

        internal int UseCount { get; set; }

        internal bool Result { get; set; }
    }
}
