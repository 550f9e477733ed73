using App.Runtime;

namespace Core2
{
    /// <summary>
    /// The themed renderer of the program's menus (App.Runtime.ThemedMenuRenderer) under the
    /// names the panels use (also MenuRenderers, RendererFactory and ToolStripRenderers).
    /// </summary>
    public class MenuRenderer : ThemedMenuRenderer
    {
        protected MenuRenderer()
        {
        }

        public static new ThemedMenuRenderer Instance()
        {
            return ThemedMenuRenderer.Instance;
        }

        public static ThemedMenuRenderer Current()
        {
            return ThemedMenuRenderer.Instance;
        }

        public static ThemedMenuRenderer Current2()
        {
            return ThemedMenuRenderer.Instance;
        }

        public static ThemedMenuRenderer GetInstance()
        {
            return ThemedMenuRenderer.Instance;
        }

        public static ThemedMenuRenderer GetDefault()
        {
            return ThemedMenuRenderer.Instance;
        }

        public static ThemedMenuRenderer DefaultRenderer
        {
            get { return ThemedMenuRenderer.Instance; }
        }
    }
}
