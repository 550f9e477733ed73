using System.Windows.Forms;
using AdvancedControls;

namespace ControlModel
{
    /// <summary>
    /// The descriptors of the controls, read from the program's tooltip form, where each control
    /// registers its tooltip and, for buttons, the reason their action is not allowed.
    /// </summary>
    internal class DescriptorRegistry
    {
        private static readonly DescriptorRegistry instance = new DescriptorRegistry();

        private DescriptorRegistry()
        {
        }

        public static DescriptorRegistry GetInstance()
        {
            return instance;
        }

        /// <summary>
        /// Null when the control has registered no tooltip.
        /// </summary>
        public ControlDescriptor GetDescriptor(Control control)
        {
            ToolTipProperties properties = ToolTipForm.Instance.GetProperties(control);
            if (properties == null)
                return null;
            return new ControlDescriptor { ToolTip = properties.Text, NotAllowedMessage = properties.ButtonText };
        }
    }
}
