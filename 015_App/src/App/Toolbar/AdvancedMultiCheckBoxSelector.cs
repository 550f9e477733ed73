/*
 * Provides a toolbar control that shows one button summarising a list of BoolValue items and edits
 * which of them are checked in a MultiSelectorPopup. Clicking the button passes the current list,
 * this control's callback and its settings to the popup. When the popup finishes, OnValuesSelected
 * takes its list as the new Items, raises ValuesChanged only if the popup reports changes, and
 * refreshes the button text. UpdateButtonText computes that text from the counts and the three
 * configurable captions.
 */
using com.TalnoNor.Trading.controls.AdvancedStyle;
using static com.TalnoNor.Trading.util.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;


namespace App.Toolbar
{
    [PanelName("AdvancedMultiCkeckBoxSelector")]
    public class AdvancedMultiCheckBoxSelector : System.Windows.Forms.Control, IMultiSelector
    {
        /// <summary>
        /// Assigned once in the constructor from SelectorIdGenerator; the setter is private so it
        /// stays fixed for the control's lifetime.
        /// </summary>
        private String guid;
        private AdvancedButton selectorButton;
        private bool autoClose = true;
        private bool isEditable = true;
        /// <summary>
        /// Set to true when the popup opens and back to false when its result arrives.
        /// </summary>
        private bool isSelecting;
        private List<BoolValue> values;
        private String selectAllText = "All";
        private String selectNoneText = "None";
        private String selectedItemsText = "Items Cheked";
        private bool showHeader;
        private Globals.ButtonCallback buttonCallback;
        private String buttonText;

        public String Guid
        {
            get
            {
                return guid;
            }
            private set
            {
                guid = value;
            }
        }

        public bool IsEditable
        {
            get { return isEditable; }
            set
            {
                isEditable = value;
            }
        }

        public event EventHandler ValuesChanged;

        public List<BoolValue> Items
        {
            set
            {
                // Replaces the list without refreshing the button text; call UpdateButtonText
                // afterwards to show the new state.
                values = value;
            }
            get { return values; }
        }

        public int TotalCount
        {
            get
            {
                if (values == null) return 0;
                // Null entries are not counted.
                return values.Count(x => x != null);
            }
        }

        public int CheckedCount
        {
            get
            {
                if (values == null) return 0;
                return values.Count(x => x.Checked);
            }
        }

        public IEnumerable<BoolValue> CheckedItems
        {
            get
            {
                // Returns null rather than an empty sequence when there is no list, so callers
                // must check for null.
                if (values == null) return null;
                return values.Where(x => x.Checked);
            }
        }

        public String SelectAllText
        {
            get
            {
                return selectAllText;
            }
            set
            {
                selectAllText = value;
            }
        }

        public String SelectNoneText
        {
            get
            {
                return selectNoneText;
            }
            set
            {
                selectNoneText = value;
            }
        }

        public String SelectedItemsText
        {
            get
            {
                return selectedItemsText;
            }
            set
            {
                selectedItemsText = value;
            }
        }

        public AdvancedMultiCheckBoxSelector(Globals.ButtonCallback buttonCallback = null, String buttonText = null, EventHandler subButtonCallBack = null)
        {
            Guid = SelectorIdGenerator.Next();
            Padding = new Padding(0);
            selectorButton = new AdvancedButton();
            selectorButton.Dock = DockStyle.Fill;
            selectorButton.AllowDrop = true;
            // Clicking the button expands the popup directly unless a sub-button handler is wired
            // below.
            selectorButton.AutoExpandOnClick = true;
            selectorButton.ShowSubItems = true;
            if (subButtonCallBack != null)
            {
                selectorButton.Style = AdvancedButtonStyle.Standard;
                selectorButton.SubButtonClick += subButtonCallBack;
                // With a sub-button handler, clicks on the sub-button go to that handler, and
                // automatic expansion is turned off.
                selectorButton.AutoExpandOnClick = false;
            }
            else
            {
                selectorButton.Style = AdvancedButtonStyle.Standard;
            }
            Controls.Add(selectorButton);
            selectorButton.Click += SelectorButton_Click;
            this.buttonCallback = buttonCallback;
            this.buttonText = buttonText;
            selectorButton.MainButtonGroupLocation = AdvancedButtonGroupLocation.Right;
            // Starts with an empty list, so the counts begin at zero.
            Items = new List<BoolValue>();
        }

        protected override void Dispose(Boolean disposing)
        {
            // Drops the callback reference before the base control disposes.
            buttonCallback = null;
            base.Dispose(disposing);
        }

        public void SetAllChecked(Boolean isChecked)
        {
            if (Items == null) return;
            // Changes only the flags; neither the button text nor ValuesChanged is updated here.
            foreach (BoolValue bv in Items) { bv.Checked = isChecked; }
        }

        public Boolean HasCheckedItems
        {
            get
            {
                if (Items == null) return false;
                foreach (BoolValue bv in Items)
                    if (bv.Checked) return true;
                return false;
            }
        }

        public void SetButtonEnabled(Boolean state)
        {
            selectorButton.EnabledMainButton = state;
        }

        private void SelectorButton_Click(Object sender, EventArgs e)
        {
            isSelecting = true;
            if (buttonCallback != null)
            {
                // The extra callback and its caption are passed only when one was supplied; the
                // boolean flag follows the same choice.
                MultiSelectorPopup.Show(Items, selectorButton, new ValuesSelectedCallback(OnValuesSelected), autoClose, showHeader, IsEditable, true, buttonCallback, buttonText);
            }
            else
            {
                MultiSelectorPopup.Show(Items, selectorButton, new ValuesSelectedCallback(OnValuesSelected), autoClose, showHeader, IsEditable, false, null, null);
            }
        }

        public void OpenSelector()
        {
            MultiSelectorPopup.Open();
        }

        private void OnValuesSelected(List<BoolValue> values)
        {
            // The popup's list replaces the stored list instead of being merged into it.
            this.values = values;
            isSelecting = false;
            // ValuesChanged fires only when the popup reports that values were modified, so
            // closing it without changes raises no event.
            if (MultiSelectorPopup.Current != null && MultiSelectorPopup.Current.ValuesModified)
                ValuesChanged?.Invoke(this, EventArgs.Empty);
            Focus();
            UpdateButtonText();
        }

        public void UpdateButtonText()
        {
            // The text may be requested from another thread; the call is re-queued onto the
            // control's UI thread and this call returns.
            if (InvokeRequired) { BeginInvoke((Action)UpdateButtonText); return; }
            SuspendLayout();

            // All checked wins first, so 1 of 1 checked shows the all caption, not the item's
            // value. An empty list fails the TotalCount > 0 test and falls through to the none
            // caption.
            if (TotalCount == CheckedCount && TotalCount > 0)
                selectorButton.Text = selectAllText;
            else if (CheckedCount == 1)
            {
                if (CheckedItems != null)
                {
                    List<BoolValue> checkedList = CheckedItems.ToList();
                    // A single checked item shows its Value as text, or the none caption when that
                    // Value is null.
                    selectorButton.Text = checkedList != null && checkedList[0].Value != null ? checkedList[0].Value.ToString() : selectNoneText;
                }
            }
            else if (CheckedCount > 1)
                selectorButton.Text = $"{CheckedCount}/{TotalCount} {selectedItemsText}";
            else
                selectorButton.Text = selectNoneText;
            // Layout was suspended while the text changed; true forces a layout pass so the button
            // redraws with the new caption.
            ResumeLayout(true);
        }
    }
}
