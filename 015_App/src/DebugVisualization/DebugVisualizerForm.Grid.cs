namespace DebugVisualization
{
    partial class DebugVisualizerForm
    {
        /// <summary>The table of the shown object's members or elements (the constructor builds it).</summary>
        private QuickTableControls.QuickTable m_grid;
    }
}
