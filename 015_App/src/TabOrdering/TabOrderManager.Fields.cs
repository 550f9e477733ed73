using System.Collections.Generic;
using System.Windows.Forms;
using Resources;

namespace TabOrdering
{
    public abstract partial class TabOrderManager<T> where T : Control, IPropertyProvider
    {
        /// <summary>The tab order in force: its items in order, each naming a control by its Name.</summary>
        private List<TabOrderItem> tabProperties;

        /// <summary>The control whose children the order covers.</summary>
        private T tabOrderControl;

        /// <summary>The controls of tabOrderControl that an item of the order names (BuildControlList).</summary>
        private List<Control> tabOrderSettingsControls;

        /// <summary>The panel's own order of its controls, all enabled.</summary>
        internal abstract List<TabOrderItem> CreateDefaultTabOrder();
    }
}
