using System;
using System.Drawing;
using System.Windows.Forms;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using QuickTableControls;

namespace AccountLookup
{
    /// <summary>
    /// The search strip above the check-box list (CheckBoxListPopupForm): a text box whose every change is
    /// handed to the list's find-and-select (SearchTextChanged), and an optional close button that empties
    /// the text, so the whole list shows again.
    /// </summary>
    public class STBoolTableSearch : UserControl
    {
        private readonly Panel searchPanel;
        private readonly TextBox searchTextBox;
        private readonly AdvancedButton closeButton;

        public event Func<string, SearchMatchResult> SearchTextChanged;

        public STBoolTableSearch()
        {
            Height = 25;
            searchPanel = new Panel { Dock = DockStyle.Fill };
            searchTextBox = new TextBox { Dock = DockStyle.Fill };
            closeButton = new AdvancedButton { Dock = DockStyle.Right, Width = 25, Text = "x" };
            searchPanel.Controls.Add(searchTextBox);
            searchPanel.Controls.Add(closeButton);
            Controls.Add(searchPanel);
            searchTextBox.TextChanged += OnSearchTextChanged;
            closeButton.Click += OnCloseClick;
        }

        public bool CloseBtnVisible
        {
            get { return closeButton.Visible; }
            set { closeButton.Visible = value; }
        }

        public bool SearchPanelVisible
        {
            get { return searchPanel.Visible; }
            set { searchPanel.Visible = value; }
        }

        /// <summary>Drops every handler of SearchTextChanged (the list's form lets go of the strip when it is disposed).</summary>
        public void Unsubscribe()
        {
            SearchTextChanged = null;
        }

        private void OnSearchTextChanged(object sender, EventArgs e)
        {
            SearchTextChanged?.Invoke(searchTextBox.Text);
        }

        private void OnCloseClick(object sender, EventArgs e)
        {
            searchTextBox.Text = string.Empty;
        }

        /// <summary>
        /// Brings the strip up to date with the current theme: the list's form calls it on the main
        /// window's timer tick (the older rendering of the list re-themes its search box there).
        /// </summary>
        public void Localize()
        {
            var colors = AppContext2.Instance.ThemeColors.Colors;
            BackColor = searchPanel.BackColor = colors.SearchControlBackground;
            searchTextBox.BackColor = colors.TextBox_BackGround_Color;
            searchTextBox.ForeColor = colors.LabelForeColor;
        }
    }
}
