using System.Drawing;
using System.Windows.Forms;
using AdvancedControls;

namespace OrderEntry2
{
    /// <summary>
    /// A panel that groups other controls: its frame (the area its padding leaves around the
    /// controls it holds) and its content (those controls) are coloured separately.
    /// </summary>
    public class GroupPanel : AdvancedPanel
    {
        /// <summary>
        /// One coloured part of the group.
        /// </summary>
        public class Part
        {
            private readonly GroupPanel owner;
            private readonly bool content;

            internal Part(GroupPanel owner, bool content)
            {
                this.owner = owner;
                this.content = content;
            }

            public void SetBackColor(Color color)
            {
                if (!content)
                {
                    owner.BackColor = color;
                    return;
                }
                foreach (Control control in owner.Controls)
                {
                    control.BackColor = color;
                }
            }
        }

        public GroupPanel()
        {
            Border = new Part(this, false);
            Content = new Part(this, true);
        }

        /// <summary>
        /// The frame around the controls the group holds.
        /// </summary>
        public Part Border { get; }

        /// <summary>
        /// The controls the group holds.
        /// </summary>
        public Part Content { get; }
    }
}
