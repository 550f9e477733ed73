/*
 * Gives the two sides, Left and Right, that an auto-hide tool strip panel can align to.
 */
using System.Windows.Forms;
using System.Drawing.Text;
using System.Drawing.Drawing2D;
using System.Reflection;

namespace com.TalnoNor.Trading.controls.element {
    [Obfuscation(ApplyToMembers = true, Exclude = true)]
    public enum AutoHideToolstripPanelAlignment {
        Left, Right
    }
}
