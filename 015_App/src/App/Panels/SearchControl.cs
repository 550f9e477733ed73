using System;
using System.Drawing;
using System.Windows.Forms;
using AdvancedControls;
using App.Runtime;
using QuickTableControls;

namespace App.Panels
{
    /// <summary>Looks a text up in a table: the number of matching rows and the selected one.</summary>
    public delegate SearchMatchResult SearchHandler(string text);

    /// <summary>Selects the next (or the previous) matching row.</summary>
    public delegate SearchMatchResult NavigateHandler(bool isNext);

    /// <summary>Places the find box again (after its panel or table changed).</summary>
    public delegate void LayoutHandler(QuickTable table, Control control, bool onlyResize);

    /// <summary>
    /// A panel's find box: a text field, the previous/next buttons and the "n of m" count. Typing
    /// asks the table for the rows that match (SearchRequested), the buttons move between them
    /// (NavigateRequested), Escape or the close button clears the search (SearchCleared) and
    /// hides the box. It sits above the panel's content (OnTop) or docked in its toolbar
    /// (OnClient).
    /// </summary>
    public class SearchControl : UserControl
    {
        private readonly TextBox textBox;
        private readonly Button previousButton;
        private readonly Button nextButton;
        private readonly Button closeButton;
        private readonly Label resultLabel;
        private SearchMatchResult lastResult;
        private bool isShown;

        public event SearchHandler SearchRequested;

        public event RefreshHandler SearchCleared;

        public event NavigateHandler NavigateRequested;

        public event LayoutHandler LayoutRequested;

        /// <summary>A search for the typed text has run.</summary>
        public event EventHandler SearchTriggered;

        public SearchControl()
        {
            textBox = new TextBox { Width = 140, Dock = DockStyle.Left };
            textBox.TextChanged += (s, e) => Search();
            textBox.KeyDown += OnTextKeyDown;
            previousButton = new Button { Text = "<", Width = 24, Dock = DockStyle.Left, FlatStyle = FlatStyle.Flat };
            previousButton.Click += (s, e) => Navigate(false);
            nextButton = new Button { Text = ">", Width = 24, Dock = DockStyle.Left, FlatStyle = FlatStyle.Flat };
            nextButton.Click += (s, e) => Navigate(true);
            resultLabel = new Label { AutoSize = false, Width = 60, Dock = DockStyle.Left, TextAlign = ContentAlignment.MiddleCenter };
            closeButton = new Button { Text = "x", Width = 24, Dock = DockStyle.Left, FlatStyle = FlatStyle.Flat };
            closeButton.Click += (s, e) => HideFind();
            // Added in reverse: the last one docked left is the leftmost.
            Controls.Add(closeButton);
            Controls.Add(resultLabel);
            Controls.Add(nextButton);
            Controls.Add(previousButton);
            Controls.Add(textBox);
            Size = new Size(272, 24);
            Visible = false;
            DockSearch = SearchControlPos.OnTop;
            ApplyTheme();
        }

        /// <summary>Where the box sits in its panel.</summary>
        public SearchControlPos DockSearch { get; set; }

        /// <summary>The count of matches is shown.</summary>
        public bool AllowFound
        {
            get { return resultLabel.Visible; }
            set { resultLabel.Visible = value; }
        }

        /// <summary>The box is shown (showing it puts the caret in the text field).</summary>
        public bool IsShown
        {
            get { return isShown; }
            set
            {
                isShown = value;
                Visible = value;
                if (value)
                {
                    // Only a box over the panel's content is raised: docked in a toolbar, the front
                    // of the z-order is docked last and gets no room beside the toolbar's own rows.
                    if (OverLay())
                        BringToFront();
                    textBox.Focus();
                    textBox.SelectAll();
                }
            }
        }

        public string SearchText
        {
            get { return textBox.Text; }
        }

        public void ApplyTheme()
        {
            var colors = ThemeManager.Instance.ActiveTheme.Colors;
            BackColor = colors.TableHeaderBackColor;
            ForeColor = colors.Tooltip_ForeColor;
            Font = ThemeManager.Instance.ThemeState.DefaultFont;
        }

        /// <summary>Clears the search and hides the box.</summary>
        public void HideFind()
        {
            textBox.Text = string.Empty;
            SearchCleared?.Invoke();
            lastResult = null;
            UpdateResults();
            IsShown = false;
        }

        /// <summary>Drops every handler (before the box is bound to another table).</summary>
        public void Remove()
        {
            SearchRequested = null;
            SearchCleared = null;
            NavigateRequested = null;
            LayoutRequested = null;
        }

        /// <summary>Asks the panel to place the box again.</summary>
        public void UpdateLayout()
        {
            if (Parent != null && DockSearch == SearchControlPos.OnTop)
                Location = new Point(Math.Max(0, Parent.Width - Width - Parent.Padding.Right), Location.Y);
        }

        /// <summary>The box lies over the panel's content (it is not docked in a toolbar).</summary>
        public bool OverLay()
        {
            return DockSearch == SearchControlPos.OnTop;
        }

        /// <summary>Shows the count of the last search.</summary>
        public void UpdateResults()
        {
            resultLabel.Text = lastResult == null || textBox.Text.Length == 0
                ? string.Empty
                : (lastResult.Count == 0 ? "0/0" : lastResult.Position + "/" + lastResult.Count);
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            LayoutRequested?.Invoke(null, null, true);
        }

        private void Search()
        {
            if (textBox.Text.Length == 0)
            {
                SearchCleared?.Invoke();
                lastResult = null;
            }
            else if (SearchRequested != null)
            {
                lastResult = SearchRequested(textBox.Text);
            }
            UpdateResults();
            if (textBox.Text.Length > 0)
                SearchTriggered?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Selects the first row that matches the typed text (the table's search starts from the top).</summary>
        public void SelectFirstItem()
        {
            if (SearchRequested != null && textBox.Text.Length > 0)
                lastResult = SearchRequested(textBox.Text);
            UpdateResults();
        }

        /// <summary>
        /// Selects the rows of the bound table that match the typed text again (the table may have been
        /// refilled since the text was typed) and gives the match count; null with no text or no table.
        /// </summary>
        public SearchMatchResult GetSelectedRows()
        {
            SelectFirstItem();
            return textBox.Text.Length > 0 ? lastResult : null;
        }

        private void Navigate(bool isNext)
        {
            if (NavigateRequested != null && textBox.Text.Length > 0)
                lastResult = NavigateRequested(isNext);
            UpdateResults();
        }

        private void OnTextKeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                Navigate(!e.Shift);
                e.Handled = true;
            }
            else if (e.KeyCode == Keys.Escape)
            {
                HideFind();
                e.Handled = true;
            }
        }
    }
}
