using System.Drawing;

namespace Forms2
{
    /// <summary>
    /// The check box of the forms and grids: the themed AdvancedCheckBox, whose text colour a form can set.
    /// </summary>
    public class CheckBoxHost : AdvancedControls.AdvancedCheckBox
    {
    }
}
