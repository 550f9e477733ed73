namespace DebugVisualization
{
    partial class DebugVisualizerForm
    {
        /// <summary>The bottom strip with the Back and Close buttons (initializeComponent builds it).</summary>
        private AdvancedControls.AdvancedPanel panel_buttons;
    }
}
