using System.Windows.Forms;

namespace Forms2
{
    /// <summary>
    /// The caption of a group of settings in the settings form: a plain Label.
    /// </summary>
    public class GroupHeaderLabel : Label
    {
    }
}
