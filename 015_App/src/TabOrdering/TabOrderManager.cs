using Resources;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace TabOrdering
{
    public abstract partial class TabOrderManager<T> where T : Control, IPropertyProvider
    {
        private const int WM_KEYDOWN = 0x100;

        public List<TabOrderItem> TabOrderList
        {
            // When no custom order is loaded, a new default list is built on each read, so changes
            // to that list are not kept.
            get
            {
                if (this.tabProperties == null ||
                        this.tabProperties.Count == 0)
                {
                    return CreateDefaultTabOrder();
                }

                return this.tabProperties;
            }
        }

        public virtual bool AllowWrapAround
        {
            get { return true; }
        }

        /// <summary>
        /// Initializes the tab order interface
        /// </summary>
        /// <param name="tabOrderControl">Control which tab order should be managed</param>
        public TabOrderManager(T tabOrderControl)
        {
            this.tabProperties = CreateDefaultTabOrder();
            this.tabOrderControl = tabOrderControl;
        }

        /// <summary>
        /// Updates the tab order properties
        /// </summary>
        /// <param name="props">Properties containing new tab order</param>
        public void LoadTabProperties(System.Collections.ArrayList props)
        {
            var prop = PropertyItem.Find(props, "Tab Order");

            // A missing or empty "Tab Order" property keeps the current order, not an empty one.
            if (prop == null || prop.Items == null || prop.Items.Length == 0)
            {
                return;
            }

            var tabOrderElements = prop.Items[0] as List<PropertyTag>;

            if (tabOrderElements == null || tabOrderElements.Count <= 0)
            {
                return;
            }

            // Saved items are matched to a new default list by ID, so saved IDs that are no longer
            // in the defaults are dropped, and new default items missing from the save never get a
            // tab stop.
            var tabMainList = CreateDefaultTabOrder();

            this.tabProperties = new List<TabOrderItem>();

            foreach (var item in tabOrderElements)
            {
                var tabPropertyResults = from x in tabMainList where x.getPropID() == item.getPropID() select x;

                if (tabPropertyResults.Count() == 0)
                {
                    continue;
                }

                var tabProperty = tabPropertyResults.First();

                // Only the enabled flag is taken from the saved item; the title comes from the
                // defaults.
                tabProperty.setEnabled(item.getEnabled());
                this.tabProperties.Add(tabProperty);
            }
        }

        /// <summary>
        /// Gets all controls with tab order properties defined in the top control
        /// </summary>
        public void BuildControlList()
        {
            this.tabOrderSettingsControls = new List<Control>();
            CollectTabControls(this.tabOrderSettingsControls, this.tabOrderControl, this.tabProperties);
        }

        /// <summary>
        /// Redefines tab order logic depending on the key press
        /// </summary>
        /// <param name="msg">Windows message</param>
        /// <param name="keyData">Pressed keys</param>
        /// <returns></returns>
        public bool ProcessTabKey(ref Message msg, Keys keyData)
        {
            // Only key-down messages are handled; returning false lets the normal WinForms tab
            // handling run.
            if (msg.Msg == WM_KEYDOWN)
            {
                try
                {
                    if (keyData == Keys.Tab)
                    {
                        return MakeTab(TabDirection.FORWARD);
                    }
                    else if (keyData == (Keys.Tab | Keys.Shift))                        
                    {
                        return MakeTab(TabDirection.BACKWARD);
                    }
                }
                catch { }
            }

            return false;
        }

        /// <summary>
        /// Checks if control or same control hierarchically has the focus
        /// </summary>
        /// <param name="control">Controls whose child controls should be checked for the focus</param>
        /// <returns></returns>
        private bool ControlOrChildHasFocus(Control control)
        {
            if(control.Focused)
            {
                return true;
            }

            // The search goes down the control tree, so focus inside a composite control counts
            // for the registered parent.
            foreach(Control childControl in control.Controls)
            {
                if (ControlOrChildHasFocus(childControl))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Moves the tab focus one step in tab order
        /// </summary>
        /// <param name="tabOrder">Directions to which the focus should be moved</param>
        /// <returns></returns>
        private bool MakeTab(TabDirection tabOrder)
        {
            if (tabOrderSettingsControls == null ||
                tabOrderSettingsControls.Count == 0 ||
                tabProperties == null ||
                tabProperties.Count == 0)
            {
                return false;
            }

            int selectedIndex = -1;

            foreach (Control ctrl in this.tabOrderSettingsControls)
            {
                if (ControlOrChildHasFocus(ctrl))
                {
                    var tabPropArray = from x in tabProperties where x.getPropID() == ctrl.Name select x;
                    // First throws when the focused control has no tab item, since the query
                    // result is never null; that exception is then caught in ProcessTabKey.
                    var tabProp = tabPropArray != null ? tabPropArray.First() : null;
                    int ctrlIndex = tabProp != null ? tabProperties.IndexOf(tabProp) : -1;

                    if (ctrlIndex >= 0)
                    {
                        selectedIndex = GetNextTabbedElement(ctrlIndex, tabOrder);
                        if (!this.AllowWrapAround &&
                            (tabOrder == TabDirection.BACKWARD ? selectedIndex >= ctrlIndex : selectedIndex <= ctrlIndex))
                        {
                            return false;
                        }
                        break;
                    }
                }
            }

            if (!this.AllowWrapAround && selectedIndex == -1)
            {
                return false;
            }

            // When nothing registered has focus, stepping from -1 goes to the first usable item
            // (forward) or the last one (backward).
            if (selectedIndex < 0)
            {
                selectedIndex = GetNextTabbedElement(selectedIndex, tabOrder);
            }

            // Each tab item's ID must match a control Name collected in BuildControlList, or First
            // throws here.
            var control = this.tabOrderSettingsControls.Where(x => x.Name == tabProperties[selectedIndex].getPropID()).First();
            SelectControl(control);

            return true;
        }

        /// <summary>
        /// Selects the passed control
        /// </summary>
        /// <param name="control">Control to be selected</param>
        private static void SelectControl(Control control)
        {
            if (control == null)
            {
                return;
            }

            Action action = () =>
            {
                control.Select();
                control.Focus();
            };

            // Focus must be set on the thread that owns the control, so calls from other threads
            // are marshalled with Invoke.
            if (control.InvokeRequired)
            {
                control.Invoke(new System.Windows.Forms.MethodInvoker(action));
            }
            else
            {
                action();
            }
        }

        /// <summary>
        /// Calculates next/previous element based on tab direction
        /// </summary>
        /// <param name="index">Current index</param>
        /// <param name="tabOrder">Direction to which new index should be calculated</param>
        /// <param name="searchCount">Used to check max try count</param>
        /// <returns></returns>
        private int GetNextTabbedElement(int index, TabDirection tabOrder, int searchCount = 0)
        {
            //added to void possibility of endless loop
            if (searchCount > tabProperties.Count)
            {
                throw new Exception("NO TABBED ELEMENT");
            }

            int newIndex = tabOrder == TabDirection.BACKWARD ? index - 1 : index + 1;

            if (tabOrder == TabDirection.FORWARD)
            {
                // For example, with 10 items, forward from index 9 goes to 0 and backward from 0
                // goes to 9.
                if (newIndex >= tabProperties.Count || newIndex < 0)
                {
                    newIndex = 0;
                }
            }
            else if (tabOrder == TabDirection.BACKWARD)
            {
                if (newIndex >= tabProperties.Count || newIndex < 0)
                {
                    newIndex = tabProperties.Count - 1;
                }
            }

            var tabProperty = tabProperties[newIndex];
            var controlQuery = tabOrderSettingsControls.Where(x => x.Name == tabProperty.getPropID());

            var control = controlQuery.Count() > 0 ? controlQuery.First() : null;

            if (tabProperty.getEnabled() && control != null && control.Visible)
            {
                bool isEnabled = control.Enabled;

                // AdvancedButton is read through its own Enabled member, which may differ from
                // Control.Enabled.
                if(control is com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButton)
                {
                    isEnabled = ((com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButton)control).Enabled;
                }

                if (isEnabled)
                {
                    return newIndex;
                }
            }

            return GetNextTabbedElement(newIndex, tabOrder, searchCount + 1);
        }

        /// <summary>
        /// Recursively finds and adds controls to list if they exist in tab properties
        /// </summary>
        /// <param name="list">List with found controls</param>
        /// <param name="ctrl">Current control which should be checked</param>
        /// <param name="tabProperties">List containing tab properties with their unique string key</param>
        public static void CollectTabControls(List<Control> list, Control ctrl, List<TabOrderItem> tabProperties)
        {
            if (list == null || ctrl == null || tabProperties == null)
            {
                return;
            }

            // Matching is by control Name; a name that appears twice in the tree gives two
            // entries, and MakeTab uses only the first.
            if (tabProperties.Where(x => x.getPropID() == ctrl.Name).Count() > 0 && !list.Contains(ctrl))
            {
                list.Add(ctrl);
            }

            foreach (Control c in ctrl.Controls)
            {
                CollectTabControls(list, c, tabProperties);
            }
        }
        public static void FocusFirstControl(Control parentControl, TabOrderItem ctrlTabProperty)
        {
            var list = new List<Control>();
            // Only controls named by the given item are collected, and the first one found in tree
            // order gets focus.
            CollectTabControls(list, parentControl, new List<TabOrderItem>() { ctrlTabProperty });

            if (list.Count > 0)
            {
                SelectControl(list[0]);
            }
        }
    }

    public class TabOrderItem : PropertyTag
    {
    }

}
