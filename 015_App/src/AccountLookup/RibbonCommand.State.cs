using System.Collections.Generic;
using System.Collections.Immutable;
using System.Drawing;
using System.Windows.Forms;

namespace AccountLookup
{
    /// <summary>
    /// The catalogue's state: the commands in catalogue order and by id, and what each command
    /// carries (text and tooltip keys, menu group, icons, sort index, parameter, alignment).
    /// </summary>
    public partial class RibbonCommand
    {
        public static readonly ImmutableList<RibbonCommand> allCommands;
        public static readonly ImmutableDictionary<string, RibbonCommand> commandsById;

        private readonly string id;
        private readonly string text;
        private readonly string toolTip;
        private readonly string group;
        private readonly int sortIndex;
        private readonly string parameter;
        private readonly bool rightAligned;
        private readonly ToolStripItemDisplayStyle displayStyle;
        private bool enabled;
        private bool visible;

        private string defaultImageKey;
        private string hoverImageKey;
        private string activeImageKey;
        private string menuDefaultImageKey;
        private string menuHoverImageKey;
        private string menuCheckedDefaultImageKey;
        private string menuCheckedHoverImageKey;
        private string secondaryImageKeyValue;
        private string tertiaryImageKeyValue;

        private Image defaultImage;
        private Image hoverImage;
        private Image activeImage;
        private Image menuDefaultImage;
        private Image menuHoverImage;
        private Image menuCheckedDefaultImage;
        private Image menuCheckedHoverImage;
        private Image secondaryImageValue;
        private Image tertiaryImageValue;

        public string Id { get { return id; } }
        public string ToolTipKey { get { return toolTip; } }
        public string Parameter { get { return parameter; } }
        public bool AlignRight { get { return rightAligned; } }
        public ToolStripItemDisplayStyle DisplayStyle { get { return displayStyle; } }
        public bool Visible { get { return visible; } set { visible = value; } }

        /// <summary>
        /// What the caller of the command hands it with the click, e.g. the workspace of the tab
        /// whose menu was opened.
        /// </summary>
        public object Context { get; set; }

        // The text key under the other names its callers use.
        public string TitleKey { get { return text; } }

        /// <summary>
        /// The menu group and the place in it, as the group comparers sort by them.
        /// </summary>
        public string GroupID { get { return group; } }
        public int Rendering { get { return sortIndex; } }

        /// <summary>
        /// The commands of a group (MenuGroup), in menu order; null for a single command.
        /// </summary>
        public List<RibbonCommand> Items { get; set; }
    }
}
