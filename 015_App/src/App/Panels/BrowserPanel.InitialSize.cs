using System.Drawing;

namespace App.Panels
{
    public partial class BrowserPanel
    {
        /// <summary>The panel opens at the size given to SetInitialSize instead of its default one.</summary>
        public bool useCustomSize;

        private Size initialSize;

        /// <summary>The size the panel takes once it is in the workspace (the factory opens it at 1024x768).</summary>
        public void SetInitialSize(int width, int height)
        {
            initialSize = new Size(width, height);
        }

        /// <summary>Applies the size set before the panel was added (after its populate).</summary>
        public void ApplyInitialBounds()
        {
            if (useCustomSize && !initialSize.IsEmpty)
                Size = initialSize;
        }
    }
}
