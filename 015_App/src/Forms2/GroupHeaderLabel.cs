using System.Windows.Forms;

namespace Forms2
{
    /// <summary>
    /// The caption of a group of settings in the settings form: a plain Label.
    /// </summary>
    public class GroupHeaderLabel : Label
    {
        /// <summary>Names the label (the settings form names it after its group's key).</summary>
        public void SetName(string name)
        {
            Name = name;
        }
    }
}
