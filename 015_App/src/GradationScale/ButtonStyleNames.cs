using System.Drawing;
using AdvancedControls;

namespace GradationScale
{
    /// <summary>
    /// The heatmap's menu button gives its selected (checked) state's images under the name
    /// SetSelectedImages.
    /// </summary>
    internal static class ButtonStyleNames
    {
        extension(ButtonStyleMap style)
        {
            public void SetSelectedImages(Image selected, Image selectedHover, Image selectedPressed, Image selectedDisabled)
            {
                style.SetCheckedImages(selected, selectedHover, selectedPressed, selectedDisabled);
            }
        }
    }
}
