using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using com.TalnoNor.Trading.cache;

namespace App.Binding
{
    /// <summary>
    /// The settings form's editor of a field that chooses accounts (field type 206: the info bar's account group, a
    /// Screens.AccountListValue): the user's accounts, each with a check box (the chosen ones ticked), and a check box
    /// for showing the chosen accounts' values added up. Value is the choice; a change raises ValueChanged.
    /// </summary>
    public class ValueControl : UserControl
    {
        private readonly CheckedListBox accountList;
        private readonly CheckBox aggregateBox;
        private bool filling;

        public event Action<ValueControl> ValueChanged;

        public ValueControl()
        {
            Height = 110;
            aggregateBox = new CheckBox();
            aggregateBox.Dock = DockStyle.Bottom;
            aggregateBox.Height = 22;
            aggregateBox.Text = global::Charting.Localization2.Translate("property.infoBar.aggregate");
            aggregateBox.CheckedChanged += OnChanged;
            accountList = new CheckedListBox();
            accountList.Dock = DockStyle.Fill;
            accountList.CheckOnClick = true;
            accountList.ItemCheck += OnItemCheck;
            Controls.Add(accountList);
            Controls.Add(aggregateBox);
            FillAccounts();
        }

        /// <summary>An entry "all accounts" may be chosen; kept as set.</summary>
        public bool AllowAll { get; set; }

        /// <summary>No account may be chosen; kept as set.</summary>
        public bool AllowNone { get; set; }

        public string ToolTipText
        {
            get { return toolTipText; }
            set
            {
                toolTipText = value;
                Forms2.ToolTipService.Instance().SetToolTip(accountList, value, false, false);
            }
        }

        private string toolTipText;

        /// <summary>The chosen accounts; setting it ticks them (the accounts ticked before stay ticked).</summary>
        public List<Account> Accounts
        {
            get
            {
                List<Account> chosen = new List<Account>();
                foreach (object item in accountList.CheckedItems)
                {
                    chosen.Add((Account)item);
                }
                return chosen;
            }
            set
            {
                Choose(value);
            }
        }

        /// <summary>The choice as the field holds it: the chosen accounts and whether their values are added up.</summary>
        public Screens.AccountListValue Value
        {
            get { return new Screens.AccountListValue(Accounts, aggregateBox.Checked); }
        }

        /// <summary>
        /// The field's account and its selection: a Screens.AccountListValue ticks its accounts and sets the adding up;
        /// otherwise the account alone is ticked.
        /// </summary>
        public void SetAccount(Account account, object selected)
        {
            Screens.AccountListValue value = selected as Screens.AccountListValue;
            filling = true;
            try
            {
                for (int i = 0; i < accountList.Items.Count; i++)
                {
                    accountList.SetItemChecked(i, false);
                }
                if (value != null)
                {
                    aggregateBox.Checked = value.Aggregate;
                }
            }
            finally
            {
                filling = false;
            }
            Choose(value != null ? value.Accounts : (account != null ? account.ToList() : null));
        }

        private void FillAccounts()
        {
            filling = true;
            try
            {
                accountList.Items.Clear();
                foreach (Account account in global::Charting.UserSession.Current.GetAccountCache().GetAccounts())
                {
                    accountList.Items.Add(account);
                }
            }
            catch (Exception e)
            {
                com.TalnoNor.Trading.util.Utils.LogException(e);
            }
            finally
            {
                filling = false;
            }
        }

        private void Choose(List<Account> accounts)
        {
            if (accounts == null)
            {
                return;
            }
            filling = true;
            try
            {
                foreach (Account account in accounts)
                {
                    if (account == null)
                    {
                        continue;
                    }
                    int index = IndexOf(account);
                    if (index < 0)
                    {
                        index = accountList.Items.Add(account);
                    }
                    accountList.SetItemChecked(index, true);
                }
            }
            finally
            {
                filling = false;
            }
        }

        private int IndexOf(Account account)
        {
            for (int i = 0; i < accountList.Items.Count; i++)
            {
                Account item = (Account)accountList.Items[i];
                if (item == account || item.AccountId == account.AccountId)
                {
                    return i;
                }
            }
            return -1;
        }

        private void OnItemCheck(object sender, ItemCheckEventArgs e)
        {
            if (!filling)
            {
                // The check box changes after this event: the choice is reported once it has.
                BeginInvokeChanged();
            }
        }

        private void OnChanged(object sender, EventArgs e)
        {
            if (!filling)
            {
                RaiseValueChanged();
            }
        }

        private void BeginInvokeChanged()
        {
            if (IsHandleCreated)
            {
                BeginInvoke(new Action(RaiseValueChanged));
            }
            else
            {
                RaiseValueChanged();
            }
        }

        private void RaiseValueChanged()
        {
            if (ValueChanged != null)
            {
                ValueChanged(this);
            }
        }
    }
}
