using System;
using System.Collections.Generic;

namespace AccountLookup
{
    /// <summary>
    /// The account combo's members under the names the order entries and panels use: whether the owner
    /// wants it shown (ShowEnabled; the netting-mode policy still hides it unless ForceShow) and the
    /// event raised when the chosen accounts change (SelectedItemsChanged).
    /// </summary>
    public partial class AccountLookup2
    {
        /// <summary>
        /// Whether an account can be typed into the combo (its text box shown: DropDown) or only picked from the
        /// list (DropDownList); the order entry makes its account combo a pick list.
        /// </summary>
        public bool IsEditable
        {
            get { return DropDownStyle == System.Windows.Forms.ComboBoxStyle.DropDown; }
            set { DropDownStyle = value ? System.Windows.Forms.ComboBoxStyle.DropDown : System.Windows.Forms.ComboBoxStyle.DropDownList; }
        }
    }
    }
