using App.Runtime;

namespace Core2
{
    /// <summary>
    /// The themed menu renderer (MenuRenderer) under its hashed name, as the info bar's context menu takes it;
    /// its hashed getter is the renderer's current instance (Current2, the hash the theme context's Current2 has).
    /// </summary>
    public class __n3f26cdcbbf4cbffec763e1a9 : MenuRenderer
    {
        protected __n3f26cdcbbf4cbffec763e1a9()
        {
        }
    }
}
