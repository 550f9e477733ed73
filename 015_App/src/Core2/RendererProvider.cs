namespace Core2
{
    /// <summary>
    /// The themed menu renderer (MenuRenderer: Current2 is ThemedMenuRenderer.Instance) under the name the
    /// panels' context menus take it by.
    /// </summary>
    public class RendererProvider : MenuRenderer
    {
        protected RendererProvider()
        {
        }
    }
}
