/*
 * Drives an account combo box whose visibility and look follow the current user session. One
 * routine sets HiddenByPolicy from the netting-mode check and then applies Visible. A second picks
 * the drop-down style from the account count and the multi-select flag, and attaches or detaches
 * custom item drawing to match. Session events re-run these routines: an account-type change runs
 * both, a change to the account list recomputes visibility, and an added account recomputes the
 * style. The visibility update and the style routine each re-post themselves to the UI thread when
 * called from another thread. When the list opens, the widest account type is measured first, so
 * item width and drawing use the same column width.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using com.TalnoNor.Trading.cache;
using AccountMenu;
using Controls2;
using DrawItemViewStateEventArgs = AdvancedControls.CustomDrawEventArgs;

namespace AccountLookup
{
    [ScreenName("AccountsLookup")]
    public partial class AccountLookup2 : AccountLookupComboBox<com.TalnoNor.Trading.cache.Account>
    {
        /// <summary>
        /// A single shared placeholder returned by AllAccountItem and DefaultAllItem; every
        /// instance of this control hands out the same object, with the login All.
        /// </summary>
        private static readonly com.TalnoNor.Trading.cache.Account allAccountItem = new com.TalnoNor.Trading.cache.Account(null)
                                                           {
                                                               AccountLogin = "All"
                                                           };

        private bool forceShowFlag;

        private bool hiddenByPolicyFlag;

        private bool showEnabledFlag;

        /// <summary>
        /// The width of the account-type column, measured when the drop-down button is clicked and
        /// reused by item width and drawing until the next click.
        /// </summary>
        private int selectionColumnWidth;

        private bool isWideStyle;

        public static com.TalnoNor.Trading.cache.Account AllAccountItem
        {
            get { return allAccountItem; }
        }

        public bool ForceShow
        {
            get { return forceShowFlag; }
            set
            {
                forceShowFlag = value;
                ensureIsVisible();
            }
        }

        public bool HiddenByPolicy
        {
            get { return hiddenByPolicyFlag; }

            private set
            {
                hiddenByPolicyFlag = value;
                updateVisibility();
            }
        }

        public override ComboBoxStyle DropDownStyle
        {
            get { return base.DropDownStyle; }
            // Writes from outside are ignored: only setDropDownStyle chooses the style, and it
            // writes the base property directly.
            set { }
        }

        public override bool AllowMultySelect
        {
            get { return base.AllowMultySelect; }
            set
            {
                base.AllowMultySelect = value;
                // Multi-select forces the editable DropDown style, so the style is recomputed on
                // every change.
                setDropDownStyle();
            }
        }

        public AccountLookup2()
        {
            // This must be set before the first ensureIsVisible, because updateVisibility ANDs
            // with ShowEnabled and would otherwise hide the control at once.
            showEnabledFlag = true;
            ensureIsVisible();
            setDropDownStyle();

            // These handlers sit on the shared session object and are removed again in Dispose, so
            // the session stops calling this control once it is disposed.
            global::Charting.UserSession.Current.AddAccountTypeChangedHandler(Instance_AccountTypeChangedInvoker);
            global::Charting.UserSession.Current.AddAccountsChangedHandler(ensureIsVisible);
            global::Charting.UserSession.Current.AddAccountAddedHandler(Instance_AccountAdded);
        }

        public override com.TalnoNor.Trading.cache.Account DefaultAllItem
        {
            get { return allAccountItem; }
        }

        protected override void SetVisibleCore(bool value)
        {
            // While the policy hides the control, any request to show it becomes a hide, unless
            // ForceShow overrides the policy.
            if (!ForceShow && HiddenByPolicy)
            {
                base.SetVisibleCore(false);
                
                return;
            }

            base.SetVisibleCore(value);
        }

        protected override int GetAdditionalItemWidth(Graphics gr, int index)
        {
            int baseWidth = base.GetAdditionalItemWidth(gr, index);

            // Extra width is reserved only in DropDownList style, where AccountLookup2_DrawItem
            // draws the account-type column; in other cases each item keeps the base width.
            if (DropDownStyle == ComboBoxStyle.DropDownList)
            {
                var accounts = Items.OfType<com.TalnoNor.Trading.cache.Account>().ToList();
                bool anyAccountHasGroups = accounts.Any(acc => (int)acc.PrefferedInstrumentType != -1);

                if (Items[index] is com.TalnoNor.Trading.cache.Account)
                {
                    baseWidth += AccountTypeMenuItem.GetItemWidth(anyAccountHasGroups, selectionColumnWidth);
                }
            }

            return baseWidth;
        }

        protected override void OnDropDownButtonClicked(MouseEventArgs e)
        {
            var accounts = Items.OfType<com.TalnoNor.Trading.cache.Account>().ToList();

            // The width is measured before the base opens the list, so GetAdditionalItemWidth and
            // the drawing see the width for the current accounts.
            selectionColumnWidth = AccountTypeMenuItem.GetMaxAccountTypeWidth(accounts);

            base.OnDropDownButtonClicked(e);
        }

        protected override void Dispose(bool disposing)
        {
            global::Charting.UserSession.Current.RemoveAccountTypeChangedHandler(Instance_AccountTypeChangedInvoker);
            global::Charting.UserSession.Current.RemoveAccountsChangedHandler(ensureIsVisible);
            global::Charting.UserSession.Current.RemoveAccountAddedHandler(Instance_AccountAdded);

            base.Dispose(disposing);
        }

        private void Instance_AccountTypeChangedInvoker(object sender, EventArgs e)
        {
            ensureIsVisible();
            setDropDownStyle();
        }

        private void Instance_AccountAdded(TradeHistory.DataCache2 sender, com.TalnoNor.Trading.cache.Account acc)
        {
            setDropDownStyle();
        }

        private void ensureIsVisible()
        {
            // The value is true in netting mode, and assigning it re-applies visibility through
            // the private setter even when the value has not changed.
            HiddenByPolicy = AccountStorage.AccountModeHelper.IsNettingMode();
        }

        private void updateVisibility()
        {
            // Off the UI thread, the call is queued on the shared UI control and this invocation
            // returns; the queued copy does the work.
            if (Bindings2.ComboBoxHelper.UiThreadControl.InvokeRequired)
            {
                Bindings2.ComboBoxHelper.UiThreadControl.BeginInvoke((Action) updateVisibility);

                return;
            }

            try
            {
                // Example: in netting mode with ForceShow false and ShowEnabled true this gives
                // false; setting ForceShow to true gives true. Any exception from setting Visible
                // is swallowed.
                base.Visible = (ForceShow || !HiddenByPolicy) && ShowEnabled;
            }
            catch
            {
                // ignored
            }
        }

        public bool ShowEnabled
        {
            get { return showEnabledFlag; }
            set
            {
                showEnabledFlag = value;
                updateVisibility();
            }
        }

        private void setDropDownStyle()
        {
            if (Bindings2.ComboBoxHelper.UiThreadControl.InvokeRequired)
            {
                Bindings2.ComboBoxHelper.UiThreadControl.BeginInvoke((Action) setDropDownStyle);
                return;
            }

            // More than one session account, or multi-select, gives DropDown; a single account
            // without multi-select gives DropDownList. Example: two accounts give DropDown, a
            // 100-pixel maximum width and no custom drawing.
            ComboBoxStyle newDropDownStyle = global::Charting.UserSession.Current.GetAccounts().Count > 1 || AllowMultySelect
                                                 ? ComboBoxStyle.DropDown
                                                 : ComboBoxStyle.DropDownList;

            // Only a real style change touches the width cap and the DrawItem subscription, so
            // repeated calls that give the same style change nothing.
            if (newDropDownStyle != DropDownStyle)
            {
                base.DropDownStyle = newDropDownStyle;

                if (DropDownStyle == ComboBoxStyle.DropDownList)
                {
                    MaximumSize = new Size(150, MaximumSize.Height);
                    isWideStyle = true;
                    DrawItem += AccountLookup2_DrawItem;
                }
                else
                {
                    MaximumSize = new Size(100, MaximumSize.Height);
                    isWideStyle = false;
                    DrawItem -= AccountLookup2_DrawItem;
                }
            }
        }

        private void AccountLookup2_DrawItem(object sender, DrawItemEventArgs e)
        {
            DrawItemViewStateEventArgs me = e as DrawItemViewStateEventArgs;
            // The edit area shows only the account: no hover background, no group column and a
            // selection column width of zero.
            bool isButtonState = me.IsEditArea;

            bool anyAccountHasGroups = !isButtonState && Items.OfType<com.TalnoNor.Trading.cache.Account>().Any(acc => (int)acc.PrefferedInstrumentType != -1);

            var item = Items[e.Index] as com.TalnoNor.Trading.cache.Account;

            if (!isButtonState)
            {
                // An item counts as highlighted when the list marks it selected or when it is the
                // control's selected index.
                AccountTypeMenuItem.DrawHoverBackground(e.Graphics, e.Bounds, me.IsSelected || selectedIndex == e.Index);
            }

            AccountTypeMenuItem.DrawAccountType(
                e.Graphics, 
                e.Bounds, 
                Font, 
                item,
                anyAccountHasGroups, 
                !isButtonState,
                !isButtonState && (me.IsSelected || selectedIndex == e.Index), 
                8,
                !isButtonState ? selectionColumnWidth : 0);
        }
    }
}
