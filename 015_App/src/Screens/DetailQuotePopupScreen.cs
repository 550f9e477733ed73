/*
 * Shows a modal list of detail quotes and reports the user's pick through a callback. Show builds
 * the dialog, which fills a single-column table from the given cells, then attaches the callback,
 * localizes the button texts and runs the modal loop. Apply or a row double-click copies the
 * selected row's quote and passes it to HideForm, while Cancel calls HideForm with nothing.
 * HideForm invokes the callback at most once, clears it, and sets a dialog result to end the loop.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using AccountSelection;
using Accounts;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using Controls2;
using Core2;
using ITableItem2;
using OrderEntry2;
using QuickTableControls;
using Resources;

namespace Screens
{
    [ScreenName("DetailQuotePopupScreen")]
	public class DetailQuotePopupScreen : AdvancedControls.AdvancedPopupForm
    {
        private System.ComponentModel.Container components;
        private QuickTable quickTable;
        private AdvancedButton cancelButton;
        private AdvancedButton advancedButton1;

        /// <summary>
        /// Stays null during construction and is assigned by Show; HideForm clears it after
        /// invoking it, so a second HideForm call does not repeat the callback.
        /// </summary>
        private Action<DetailQuote> DetailQuoteSelected;

        public DetailQuotePopupScreen(List<DetailQuoteCell> listItems)
        {
            this.InitializeComponent();
            this.DrawThemeFooter = true;
            this.SetData(listItems);
            ThemeChanged();
        }

        private void SetData(List<DetailQuoteCell> listItems)
        {
            this.quickTable.ResetRows();
            this.quickTable.Width = 251;

            // With no cells the table keeps its empty text, Apply is disabled and the row handlers
            // are never attached, so neither Apply nor a double-click can reach OnSelect.
            if (listItems.Count == 0)
            {
                this.quickTable.EmptyText = Charting.Localization2.Translate("screen.DetailQuoteDesign.NoAvalibleElements");
                this.advancedButton1.Enabled = false;
                return;
            }

            // Height is capped at 186 pixels; with the RowHeight of 18 set in InitializeComponent,
            // 5 cells give 90 and 11 cells give 198, which is capped to 186.
            this.quickTable.Height = this.quickTable.RowHeight * listItems.Count > 186 ? 186 : this.quickTable.RowHeight * listItems.Count;

            // Binding uses a row item built from the first cell; the loop below then requests a
            // row for every cell, including the first, each with a new item and ItemId.
            this.quickTable.BindTable(new DetailQuoteRowItem(Charting.AppContext.Instance.GetSettings(), listItems[0]), null);
            this.quickTable.CellBorder = CellBorderStyle2.None;
            this.quickTable.HeaderVisible = false;
            this.quickTable.DisplayMode = TableSelectionMode.FullRow;
            this.quickTable.TableFocusOnClick = true;
            this.quickTable.SelectionChanged += new EventHandler(this.table_SelectionChanged);
            this.quickTable.RowDoubleClicked += new GridRowEventHandler(this.table_RowDoubleClicked);
            for (int i = 0; i < listItems.Count; i++)
            {
                this.quickTable.GetOrCreateRow(new DetailQuoteRowItem(Charting.AppContext.Instance.GetSettings(), listItems[i]));
            }
            // Preselecting the first row gives OnSelect a selected row even when Apply is pressed
            // without any click.
            this.quickTable.SelectItem(this.quickTable.Rows[0]);
        }

        private void table_RowDoubleClicked(QuickTable table, TableRow row)
        {
            OnSelect();
        }

        public static void Show(Action<DetailQuote> DetailQuoteSelected, DetailQuote currentSelection, List<DetailQuoteCell> listItems)
        {
            // The using block disposes the dialog once ShowDialog returns.
            using (DetailQuotePopupScreen dlg = new DetailQuotePopupScreen(listItems))
            {
                dlg.DetailQuoteSelected = DetailQuoteSelected;
                // Replaces the texts from InitializeComponent with the translated Apply and Cancel
                // texts.
                dlg.Localize();
                dlg.StartPosition = FormStartPosition.CenterParent;
                dlg.ShowDialog();
            }
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            this.HideForm();
        }

        private void advancedButton1_Click(object sender, EventArgs e)
        {
            OnSelect();
        }

        private void OnSelect()
        {
            DetailQuoteCell selectedDetailQuoteDrawItem = null;
            // Reads only the first selected row; when its item is not a DetailQuoteRowItem, the
            // callback receives null.
            DetailQuoteRowItem dd = this.quickTable.SelectedTableRows[0].Item as DetailQuoteRowItem;
            if (dd != null)
            {
                // Builds a new DetailQuote from the selected quote's key, text, value, row and
                // column, so the callback gets a separate object rather than the one the row
                // holds.
                selectedDetailQuoteDrawItem = new DetailQuoteCell(
                    new DetailQuote(
                        dd.Data.Quote.Key,
                        dd.Data.Quote.Text,
                        dd.Data.Quote.Value,
                        dd.Data.Quote.Row,
                        dd.Data.Quote.Column));

            }
            HideForm(selectedDetailQuoteDrawItem?.Quote);
        }

        /// <summary>
        /// Cancel uses the default null, so the callback then receives null; the cast is needed
        /// because the parameter is typed as object.
        /// </summary>
        public override void HideForm(object detailQuoteDrawItem = null)
        {
            if (DetailQuoteSelected != null)
            {
                DetailQuoteSelected.Invoke((DetailQuote)detailQuoteDrawItem);
                DetailQuoteSelected = null;
            }
            base.HideForm(detailQuoteDrawItem);
            // Hiding does not end the modal loop on every runtime; a dialog result does.
            DialogResult = DialogResult.OK;
        }


        public override void ThemeChanged()
        {
            base.ThemeChanged();
            this.quickTable.ThemeChanged();
            this.quickTable.SeparatorColor = AppContext2.Instance.ThemeColors.Colors.MainFormBase_BorderSecription_OuterColor;
            this.BackColor = AppContext2.Instance.ThemeColors.Colors.Window_BackgroundColor;
        }

        /// <summary>
        /// Marking columns dirty and refreshing makes the table redraw on each selection change.
        /// </summary>
        private void table_SelectionChanged(object sender, EventArgs e)
        {
            this.quickTable.MarkColumnsDirty();
            this.quickTable.RefreshOnUiThread();
        }

        public override void Localize()
        {
            base.Localize();
            this.cancelButton.Text = Charting.Localization2.Translate("DetailQuotePopupScreen.CancelButtonText");
            this.advancedButton1.Text = Charting.Localization2.Translate("DetailQuotePopupScreen.ApplyButtonText");
        }

        #region Dispose

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Form

        private void InitializeComponent()
        {
            this.quickTable = new QuickTable();
            this.cancelButton = new AdvancedButton();
            this.advancedButton1 = new AdvancedButton();
            // 
            // quickTable
            // 
            this.quickTable.AllowDrop = true;
            this.quickTable.BackColor = Color.FromArgb(((int)(((byte)(225)))), ((int)(((byte)(225)))), ((int)(((byte)(225)))));
            this.quickTable.RowHeight = 18;
            this.quickTable.ShowGridLines = false;
            this.quickTable.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.quickTable.Location = new System.Drawing.Point(16, 16);
            this.quickTable.Name = "quickTable";
            this.quickTable.MaxRowCount = 0;
            this.quickTable.IsSelectable = true;
            this.quickTable.AllowReorder = false;
            this.quickTable.Size = new System.Drawing.Size(139, 165);
            this.quickTable.TabIndex = 0;
            this.quickTable.Text = "quickTable1";
            this.quickTable.SortColumnIndex2 = -1;
            this.quickTable.SortColumnIndex = -1;
            this.quickTable.IsLiveUpdating = false;
            //
            // cancelButton
            //
            this.cancelButton.Checked = false;
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.None;
            this.cancelButton.Image = null;
            this.cancelButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.cancelButton.ImageCheked = null;
            this.cancelButton.LinkArea = new System.Windows.Forms.LinkArea(0, 0);
            this.cancelButton.Location = new System.Drawing.Point(143, 218);
            this.cancelButton.MinimumDropDownSize = new System.Drawing.Size(0, 0);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(123, 25);
            this.cancelButton.Style = (AdvancedButtonStyle)11;
            this.cancelButton.TabIndex = 2;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.Tooltip = null;
            this.cancelButton.TooltipSubButton = null;
            this.cancelButton.Click += new EventHandler(this.cancelButton_Click);
            // 
            // advancedButton1
            // 
            this.advancedButton1.Checked = false;
            this.advancedButton1.DialogResult = System.Windows.Forms.DialogResult.None;
            this.advancedButton1.Image = null;
            this.advancedButton1.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.advancedButton1.ImageCheked = null;
            this.advancedButton1.LinkArea = new System.Windows.Forms.LinkArea(0, 0);
            this.advancedButton1.Location = new System.Drawing.Point(16, 218);
            this.advancedButton1.MinimumDropDownSize = new System.Drawing.Size(0, 0);
            this.advancedButton1.Name = "advancedButton1";
            this.advancedButton1.Size = new System.Drawing.Size(123, 25);
            this.advancedButton1.TabIndex = 4;
            this.advancedButton1.Text = "Apply";
            this.advancedButton1.Tooltip = null;
            this.advancedButton1.Style = (AdvancedButtonStyle)1;
            this.advancedButton1.TooltipSubButton = null;
            this.advancedButton1.Click += new EventHandler(this.advancedButton1_Click);

            // 
            // DetailQuotePopupScreen
            // 
            this.Controls.Add(this.quickTable);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.advancedButton1);
            components = new System.ComponentModel.Container();

            this.AutoScaleMode = AutoScaleMode.Font;
            this.Text = "DetailQuotePopupScreen";
            this.ClientSize = new System.Drawing.Size(282, 259);
        }

        #endregion

        private class DetailQuoteRowItem : TableItemBase, ITableItem
        {
            /// <summary>
            /// Shared by all row items and incremented in each constructor, so ItemIds keep
            /// increasing across popups: the first item gets "1", the next "2".
            /// </summary>
            private static int _globalIdCounter = 0;
            private string tableValue;
            private string itemId;

            public DetailQuoteCell Data { get; }

            public string Label
            {
                get => tableValue;
                set => tableValue = value;
            }

            public string ItemId => itemId;

            public DetailQuoteRowItem(SessionSettings sessionSettings, DetailQuoteCell item) : base(sessionSettings)
            {
                _globalIdCounter++;
                this.itemId = _globalIdCounter.ToString();
                Data = item;
                // The label starts as the quote key and is what column 0 displays.
                this.tableValue = item.Quote.Key;
            }

            public int ColumnCount()
            {
                return tableColumnsHeaders.Length;
            }

            public void addItemListener(IItemListener listener)
            {
            }

            public void removeItemListener(IItemListener listener)
            {
            }

            /// <summary>
            /// The cell value doubles as a localization key, and the translated text becomes the
            /// column label.
            /// </summary>
            public string getColumnLabel(int column, out object value)
            {
                value = getValue(column);
                return Charting.Localization2.Translate(value.ToString());
            }

            /// <summary>
            /// Only column 0 has content; any other column index yields an empty string.
            /// </summary>
            public object getValue(int column)
            {
                try
                {
                    if (column == 0)
                    {
                        return this.tableValue;
                    }

                    return "";
                }
                catch (Exception)
                {
                    return "";
                }
            }

            public ColumnParams GetColumnParams(int i)
            {
                return tableColumnsHeaders[i];
            }

            /// <summary>
            /// Defines a single column, 110 wide, so ColumnCount returns 1 and GetColumnParams is
            /// valid only for index 0.
            /// </summary>
            private static ColumnParams[] tableColumnsHeaders =
            {
                new ColumnParams(
                    "",
                    110,
                    ColumnAlignment.TEXT,
                    false,
                    true,
                    false,
                    false,
                    false,
                    0d,
                    30,
                    default(ColumnAlignment2),
                    true),
            };
        }
    }
}
