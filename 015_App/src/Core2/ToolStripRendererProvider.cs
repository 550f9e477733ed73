namespace Core2
{
    /// <summary>
    /// The themed renderer of the program's menus and tool strips (Core2.MenuRenderer: its
    /// Current2()/Instance()) under the name the grouped grid's menus use.
    /// </summary>
    public class ToolStripRendererProvider : MenuRenderer
    {
        protected ToolStripRendererProvider()
        {
        }
    }
}
