/*
 * A modal popup lists quote entries in a one-column table and hands the chosen entry back through
 * a callback. The static Show builds the screen from the list, stores the callback, localizes it
 * and shows it as a dialog centered on its parent, then disposes it when the dialog closes. Apply,
 * a row double-click and Cancel all end in HideForm. HideForm calls the callback once, passing
 * either a fresh copy of the selected row's data or null, then clears the callback and closes the
 * form. Each row wraps one list item and shows its quote name.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using HotKeys;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using QuickTables;
using AppSettings;
using OrderEntry;
using Localization;
using Contracts;
using AccountsPanel;

namespace NetTrader
{
    [ControlNameAttribute("DetailQuotePopupScreen")]
    public class DetailQuotePopupScreen : Screen
    {
        /// <summary>
        /// Callback stored by Show; HideForm clears it after the first call, so a later HideForm
        /// cannot fire it again.
        /// </summary>
        private Action<DetailQuoteData> detailQuoteSelected;
        private IContainer components;
        private QuickTable2 quickTable;
        private AdvancedButton cancelButton;
        private AdvancedButton applyButton;

        public DetailQuotePopupScreen(List<AddNewCell> listItems)
        {
            InitializeComponent();
            DrawThemeFooter = true;
            InitTable(listItems);
        }

        private void InitTable(List<AddNewCell> listItems)
        {
            quickTable.ClearAll();
            quickTable.Width = 251;
            // With no items the table shows only a translated message and Apply is disabled, so
            // columns, event handlers and the initial selection are all skipped.
            if (listItems.Count == 0)
            {
                quickTable.EmptyMessage = Localizer.GetTranslatedText("screen.DetailQuoteDesign.NoAvalibleElements");
                applyButton.Enabled = false;
                return;
            }
            // The height fits the rows up to a cap of 186 pixels, beyond which the table scrolls.
            // With the row height of 18, five items give 90, while eleven items give 198 and are
            // clamped to 186.
            quickTable.Height = quickTable.RowHeight * listItems.Count > 186 ? 186 : quickTable.RowHeight * listItems.Count;
            // The column layout is taken from a row built from the first item; every row returns
            // the same static column array, so any item would do.
            quickTable.SetColumns(new DetailQuoteRow(AppContext2.AppContext.CurrentUser().GetSessionSettings(), listItems[0]), null);
            quickTable.SizeMode = GridSizeMode.AutoFitColumns;
            quickTable.HeaderVisible = false;
            quickTable.SelectionMode = QuickTables.SelectionMode.FullRow;
            quickTable.HighlightOnHover = true;
            quickTable.SelectionChanged += new EventHandler(QuickTable_SelectionChanged);
            quickTable.RowDoubleClicked += new GridEventHandler(QuickTable_RowDoubleClicked);
            for (int i = 0; i < listItems.Count; i++)
            {
                quickTable.AddRow(new DetailQuoteRow(AppContext2.AppContext.CurrentUser().GetSessionSettings(), listItems[i]));
            }
            // Preselects the first row so Apply has a selection as soon as the dialog opens.
            quickTable.SelectRow(quickTable.Rows[0]);
        }

        private void QuickTable_RowDoubleClicked(QuickTable2 table, TreeRow row)
        {
            ApplySelection();
        }

        /// <summary>
        /// ShowDialog blocks until the form closes; the using block then disposes the screen,
        /// including its components.
        /// </summary>
        public static void Show(Action<DetailQuoteData> DetailQuoteSelected, DetailQuoteData currentSelection, List<AddNewCell> listItems)
        {
            using (DetailQuotePopupScreen screen = new DetailQuotePopupScreen(listItems))
            {
                screen.detailQuoteSelected = DetailQuoteSelected;
                screen.Localize();
                screen.StartPosition = FormStartPosition.CenterParent;
                screen.ShowDialog();
            }
        }

        private void CancelButton_Click(object sender, EventArgs e)
        {
            HideForm(null);
        }

        private void ApplyButton_Click(object sender, EventArgs e)
        {
            ApplySelection();
        }

        private void ApplySelection()
        {
            AddNewCell selected = null;
            DetailQuoteRow row = quickTable.SelectedRows[0].Item as DetailQuoteRow;
            if (row != null)
            {
                // Copies the five data fields into a new DetailQuoteData instead of handing out
                // the row's own data object.
                selected = new AddNewCell(new DetailQuoteData(row.cell.Data.QuoteName, row.cell.Data.Symbol, row.cell.Data.Exchange, row.cell.Data.Description, row.cell.Data.SecurityType));
            }
            HideForm(selected.Data);
        }

        /// <summary>
        /// Cancel passes null, so the callback receives null when the user does not apply a choice.
        /// </summary>
        public override void HideForm(object detailQuoteDrawItem = null)
        {
            if (detailQuoteSelected != null)
            {
                detailQuoteSelected.Invoke((DetailQuoteData)detailQuoteDrawItem);
                detailQuoteSelected = null;
            }
            base.HideForm(null);
        }

        /// <summary>
        /// Forces a fresh layout and repaint of the table after each change of selection.
        /// </summary>
        private void QuickTable_SelectionChanged(object sender, EventArgs e)
        {
            quickTable.RecalculateLayout();
            quickTable.Redraw();
        }

        public override void Localize()
        {
            // Replaces the English button texts set in InitializeComponent with translated ones.
            base.Localize();
            ((Control)applyButton).Text = Localizer.GetTranslatedText("DetailQuotePopupScreen.ApplyButtonText");
            ((Control)cancelButton).Text = Localizer.GetTranslatedText("DetailQuotePopupScreen.CancelButtonText");
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            quickTable = new QuickTable2();
            applyButton = new AdvancedButton();
            cancelButton = new AdvancedButton();
            quickTable.AllowDrop = true;
            quickTable.BackColor = Color.FromArgb(225, 225, 225);
            quickTable.RowHeight = 18;
            quickTable.ShowGridLines = false;
            quickTable.Font = new Font("Tahoma", 11f, FontStyle.Regular, GraphicsUnit.Pixel);
            quickTable.HoveredRowIndex = -1;
            quickTable.Location = new Point(7, 8);
            quickTable.Name = "quickTable";
            quickTable.ScrollPosition = 0;
            quickTable.AutoScrollBars = true;
            quickTable.ShowTotals = false;
            quickTable.Size = new Size(140, 165);
            quickTable.SortedColumnIndex = -1;
            quickTable.MultiSelect = false;
            quickTable.TabIndex = 0;
            quickTable.Text = "quickTable1";
            cancelButton.Checked = false;
            cancelButton.DialogResult = DialogResult.None;
            cancelButton.Image = null;
            ((Label)cancelButton).ImageAlign = ContentAlignment.MiddleLeft;
            cancelButton.ImageCheked = null;
            ((LinkLabel)cancelButton).LinkArea = new LinkArea(0, 0);
            ((Control)cancelButton).Location = new Point(160, 209);
            cancelButton.MinimumDropDownSize = new Size(0, 0);
            ((Control)cancelButton).Name = "cancelButton";
            ((Control)cancelButton).Size = new Size(98, 25);
            ((Control)cancelButton).TabIndex = 2;
            cancelButton.AdvancedButtonStyle = AdvancedButtonStyle.Flat;
            ((Control)cancelButton).Text = "Cancel";
            cancelButton.Tooltip = null;
            cancelButton.TooltipSubButton = null;
            ((Control)cancelButton).Click += new EventHandler(CancelButton_Click);
            applyButton.Checked = false;
            applyButton.DialogResult = DialogResult.None;
            applyButton.Image = null;
            ((Label)applyButton).ImageAlign = ContentAlignment.MiddleLeft;
            applyButton.ImageCheked = null;
            ((LinkLabel)applyButton).LinkArea = new LinkArea(0, 0);
            ((Control)applyButton).Location = new Point(58, 209);
            applyButton.MinimumDropDownSize = new Size(0, 0);
            ((Control)applyButton).Name = "advancedButton1";
            ((Control)applyButton).Size = new Size(98, 25);
            ((Control)applyButton).TabIndex = 4;
            applyButton.AdvancedButtonStyle = AdvancedButtonStyle.Flat;
            ((Control)applyButton).Text = "Apply";
            applyButton.Tooltip = null;
            applyButton.TooltipSubButton = null;
            ((Control)applyButton).Click += new EventHandler(ApplyButton_Click);
            Controls.Add(quickTable);
            Controls.Add(cancelButton);
            Controls.Add(applyButton);
            components = new Container();
            AutoScaleMode = AutoScaleMode.Font;
            Text = "DetailQuotePopupScreen";
            ClientSize = new Size(265, 242);
        }

        /// <summary>
        /// Table row for one AddNewCell. Only column 0 has a value, the quote name, which is copied
        /// from the item when the row is built.
        /// </summary>
        private class DetailQuoteRow : ItemBase, IQuickTableItem
        {
            /// <summary>
            /// Shared by all rows and never reset, so each new row gets the next ItemId: 1, 2, 3
            /// and so on across every popup shown.
            /// </summary>
            private static int instanceCounter = 0;
            private string quoteName;
            private string itemId;
            internal AddNewCell cell;

            public string QuoteName
            {
                get { return quoteName; }
                set { quoteName = value; }
            }
            public string ItemId
            {
                get { return itemId; }
            }
            public DetailQuoteRow(SessionSettings sessionSettings, AddNewCell item)
                : base(sessionSettings)
            {
                instanceCounter++;
                itemId = instanceCounter.ToString();
                cell = item;
                quoteName = item.Data.QuoteName;
            }

            static DetailQuoteRow()
            {
            }

            public int ColumnCount()
            {
                return columns.Length;
            }

            public void addItemListener(IItemListener listener)
            {
            }

            public void removeItemListener(IItemListener listener)
            {
            }

            /// <summary>
            /// The value is used as a translation key, so the quote name itself is looked up in the
            /// localizer.
            /// </summary>
            public string getColumnLabel(int column, out object value)
            {
                value = getValue(column);
                return Localizer.GetTranslatedText(value.ToString());
            }

            public object getValue(int column)
            {
                try
                {
                    if (column == 0)
                    {
                        return quoteName;
                    }
                    // Any column other than 0 yields an empty string.
                    return "";
                }
                catch (Exception)
                {
                    return "";
                }
            }

            public ColumnParams GetColumnParams(int i)
            {
                return columns[i];
            }

            /// <summary>
            /// A single column 110 wide, so ColumnCount returns 1 and GetColumnParams accepts only
            /// index 0.
            /// </summary>
            private static ColumnParams[] columns = new ColumnParams[]
            {
                new ColumnParams("", 110, ColumnAlignment.Default, false, true, false, false, false, 0.0d, 30, ColumnFormat.Default, true)
            };
        }
    }
}
