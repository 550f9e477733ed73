/*
 * A drop-down selector over a list of BoolValue entries, whose properties report how many entries
 * exist, how many are checked and which ones. The main button opens the shared
 * CheckBoxListPopupForm on Values with OnValuesSelected as the callback. The popup shows a refresh
 * button only when a refresh callback was supplied. When the popup returns, the list is replaced,
 * the drop-down closes, a change event is raised only if the popup reports changes, and the button
 * text is refreshed.
 */
using System.Collections.Generic;
using System.Linq;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.util;
using static com.TalnoNor.Trading.util.Utils;
using OrderEntry2;

namespace AccountLookup
{
    [Controls2.ScreenName("AdvancedMultiCkeckBoxSelector")]
    public partial class MultiCheckBoxSelector : SelectionDropDownControl
    {
        public List<BoolValue> Values
        {
            set
            {
                valueList = value;
            }
            get
            {
                return valueList;
            }
        }

        /// <summary>
        /// Counts only non-null entries; a null list counts as zero.
        /// </summary>
        public override int Count
        {
            get
            {
                if (valueList == null)
                    return 0;
                else
                    return valueList.Count(x => x != null);
            }
        }

        public override int SelectedCount
        {
            get
            {
                if (valueList == null)
                    return 0;
                else
                    return valueList.Count(x => x.Checked);
            }
        }

        public IEnumerable<BoolValue> CheckedValues
        {
            get
            {
                if (valueList == null)
                    return null;
                else
                    return valueList.Where(x => x.Checked);
            }
        }

        /// <summary>
        /// A sub-button callback switches the button to toolbar style and stops it expanding on
        /// click. Values starts as an empty list, so the counts begin at zero.
        /// </summary>
        public MultiCheckBoxSelector(RefreshHandler buttonCallback = null, string buttonText = null, System.EventHandler subButtonCallBack = null)
        {
            if (subButtonCallBack != null)
            {
                mainButton.Style = AdvancedButtonStyle.ToolBar;
                mainButton.SubButtonClick += subButtonCallBack;
                mainButton.AutoExpandOnClick = false;
            }
            refreshCallback = buttonCallback;
            popupButtonText = buttonText;
            Values = new List<BoolValue>();
        }

        /// <summary>
        /// Shows only the first checked value. For example, with "A" and "C" checked it returns
        /// "A". It returns NoItemsText when nothing is checked or the first checked entry has a
        /// null Value.
        /// </summary>
        public override string GetSelectedItemText()
        {
            if (CheckedValues == null)
                return string.Empty;

            List<BoolValue> result = CheckedValues.ToList();

            if (result == null || result.Count == 0 || result[0].Value == null)
                return NoItemsText;

            return result[0].Value.ToString();
        }

        protected override void OnButtonClicked()
        {
            if (refreshCallback != null)
            {
                // The true flag, with the callback and text, asks the popup for a refresh button;
                // the branch below passes false and nulls.
                CheckBoxListPopupForm.Show(Values, mainButton, OnValuesSelected, AllowMultiSelect, ShowSearchBox, ShowSelectAll, true, refreshCallback, popupButtonText);
                return;
            }
            CheckBoxListPopupForm.Show(Values, mainButton, OnValuesSelected, AllowMultiSelect, ShowSearchBox, ShowSelectAll, false, null, null);
        }

        /// <summary>
        /// Changes the flags in place and neither raises a change event nor refreshes the button
        /// text.
        /// </summary>
        public void SetAllChecked(bool isChecked)
        {
            if (Values == null)
                return;

            foreach (BoolValue item in Values)
            {
                item.Checked = isChecked;
            }
        }

        protected override void Dispose(bool disposing)
        {
            // The callback reference is dropped before the base control is disposed.
            refreshCallback = null;
            base.Dispose(disposing);
        }

        public override bool IsAnyItemChecked
        {
            get
            {
                if (Values == null)
                    return false;

                // Stops at the first checked entry.
                foreach (BoolValue item in Values)
                {
                    if (item.Checked)
                        return true;
                }

                return false;
            }
        }

        public void HidePopup()
        {
            CheckBoxListPopupForm.Hide();
        }

        /// <summary>
        /// The popup's list replaces the current one before the drop-down closes. HasChanges is
        /// read from the static popup instance, so no event is raised when nothing changed.
        /// </summary>
        protected void OnValuesSelected(List<BoolValue> values)
        {
            valueList = values;

            IsDropDownOpen = false;

            if (CheckBoxListPopupForm.instance != null && CheckBoxListPopupForm.instance.HasChanges)
                RaiseValuesChanged();

            Focus();

            // Runs last, after the new list is stored, so the button text reflects the new
            // selection.
            RefreshButtonText();
        }
    }
}
