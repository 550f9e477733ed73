using App.Runtime;

namespace Core2
{
    /// <summary>
    /// The themed menu renderer (ThemedMenuRenderer.Instance) under the name the chart's drawing toolbar draws
    /// its strip with.
    /// </summary>
    public class ExplorerToolStripRenderer : ThemedMenuRenderer
    {
        protected ExplorerToolStripRenderer()
        {
        }

        public static new ThemedMenuRenderer Instance
        {
            get { return ThemedMenuRenderer.Instance; }
        }
    }
}
