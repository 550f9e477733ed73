using System.Collections.ObjectModel;
using System.Drawing;
using System.Windows.Forms;

namespace App.Panels
{
    /// <summary>
    /// The matrix panel's names for the button strip's buttons (Buttons) and for a toggle button's looks: its
    /// unchecked images (SetBaseImages) and its checked images (SetCheckedImages).
    /// </summary>
    public static class MatrixPanelNames
    {
        extension(Positions.ButtonPanel panel)
        {
        }

        public static void SetBackground(this AdvancedControls.ButtonStyleMap map, Image normal, Image hover, Image pressed, Image disabled)
        {
            map.SetBaseImages(normal, hover, pressed, disabled);
        }

        public static void SetBorder(this AdvancedControls.ButtonStyleMap map, Image normal, Image hover, Image pressed, Image disabled)
        {
            map.SetCheckedImages(normal, hover, pressed, disabled);
        }
    }
}

namespace App.Panels
{
    /// <summary>The matrix panel's name for the reduced edition switch (Utils.IsLiteVersion: the panel offers no hotkey actions in it).</summary>
    public static class MatrixEditionNames
    {
        extension(com.TalnoNor.Trading.util.Utils)
        {
        }
    }
}
