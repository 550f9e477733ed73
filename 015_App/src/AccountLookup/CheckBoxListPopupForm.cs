/*
 * Shows one shared popup of checkable rows under a control and hands the final state of the rows
 * to a callback when the popup hides. Show creates the shared instance only if none exists,
 * rebuilds the rows from the given values and places the popup on screen. HideForm calls the
 * stored callback with the current values, clears the rows and drops the shared instance, so the
 * next Show builds a new form with that call's options. Every edit passes through a before-edit
 * check, which can refuse to uncheck the last checked row, and an after-edit step, which writes
 * the new state back into the row's BoolValue.
 */
using Controls2;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using static com.TalnoNor.Trading.util.Utils;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using OrderEntry2;
using QuickTableControls;
using Resources;
using Screens;

namespace AccountLookup
{
    [ScreenName("PopupMultiCkeckBoxForm")]
    public partial class CheckBoxListPopupForm : AdvancedControls.AdvancedPopupForm
    {
        /// <summary>
        /// The shared popup; Show sets it and HideForm clears it.
        /// </summary>
        internal static CheckBoxListPopupForm instance;

        private QuickTable dataTable;
        private STBoolTableSearch searchBox;
        private AdvancedButton actionButton;
        private RefreshHandler buttonCallback;
        private bool showButtonEnabled;
        private bool allowNoneSelection;
        private bool hasChanges;
        /// <summary>
        /// The callback taken from the ShowForm parameter and called from HideForm.
        /// </summary>
        private SelectionCallback hideCallbackTarget;
        private IContainer components;

        private CheckBoxListPopupForm(bool allowSearch, bool allowNone, bool showButton = false, RefreshHandler buttonCallback = null, string buttonText = null)
        {
            dataTable = new QuickTable();
            InitializeComponent();

            HasCaption = false;
            DrawThemeFooter = false;
            FormBorderStyle = FormBorderStyle.FixedSingle;
            Padding = new Padding(3);
            ShowInTaskbar = false;

            allowNoneSelection = allowNone;

            // The parameterless item only supplies the column layout; InitList adds the real rows.
            dataTable.BindTable(new CheckBoxListItem(), null);
            dataTable.Dock = DockStyle.Fill;
            dataTable.AllowColumnResize = false;
            dataTable.AllowColumnReorder = false;
            dataTable.AllowTotal = false;
            dataTable.IsSelectable = true;
            dataTable.ShowCheckBoxInHeader = true;
            dataTable.HeaderVisible = true;
            dataTable.ShowRowHeaders = false;
            dataTable.ShowContextMenu = false;

            dataTable.BeforeEditItem += OnBeforeEditItem;
            dataTable.AfterEditItem += OnAfterEditItem;
            dataTable.CheckBoxInHeaderClicked += OnHeaderCheckBoxClicked;

            dataTable.tableColumns[0].AllowSorting = true;
            dataTable.tableColumns[1].HeaderAlignment = DataGridViewContentAlignment.MiddleLeft;
            // The table is added first so it is docked last and fills the space left by the bottom
            // button and the top search box, which are added after it.
            Controls.Add(dataTable);

            Size = new Size(200, 150);

            showButtonEnabled = showButton;
            if (showButton)
            {
                this.buttonCallback = buttonCallback;
                actionButton = new AdvancedButton
                             {
                                 Dock = DockStyle.Bottom
                             };
                actionButton.Text = buttonText ?? string.Empty;
                Controls.Add(actionButton);

                actionButton.Click += ActionButton_Click;
            }

            if (allowSearch)
            {
                dataTable.HighlightSearchMatches = true;
                dataTable.SearchMatchForeColor = BrushFactory.CreateSolidBrush(AppContext2.Instance.ThemeColors.Colors.QuickTree_Node_SearchMatchForegroundColor);

                searchBox = new STBoolTableSearch
                                 {
                                     CloseBtnVisible = true,
                                     SearchPanelVisible = true,
                                     Dock = DockStyle.Top
                                 };
                Controls.Add(searchBox);
                searchBox.SearchTextChanged += dataTable.FindAndSelect;

                // The search box is localized again on every GuiTick6; Dispose removes this
                // handler whenever a search box exists.
                MainForm.Instance.GuiTick6 += RefreshSearchBox;
            }
        }

        private void RefreshSearchBox()
        {
            searchBox?.Localize();
        }

        private void ActionButton_Click(object sender, EventArgs e)
        {
            buttonCallback?.Invoke();
            Hide();
        }

        private void OnHeaderCheckBoxClicked(object sender, int columnIndex)
        {
            hasChanges = true;
        }

        private bool OnBeforeEditItem(TableRow row)
        {
            if (!allowNoneSelection)
            {
                CheckBoxListItem item = row.Item as CheckBoxListItem;
                // Only unchecking is restricted: an unchecked row can always be edited.
                if (item != null && item.boolItem.Checked)
                {
                    // Example: with two rows checked the count is 2 and the uncheck is allowed;
                    // with only one left the count is 1 and the edit is refused.
                    return CurrentValues.Count(boolValue => boolValue.Checked) > 1;
                }    
            }

            return true;
        }

        private void OnAfterEditItem(object sender, ITableItem item, int index, object value, int comboIndex)
        {
            ((CheckBoxListItem)item).boolItem.Checked = (bool)value;
            ((CheckBoxListItem)item).Row.RefreshColumns(item);

            // The header checkbox is recomputed from the rows after each single change.
            dataTable.RefreshHeaderCheckState(dataTable.tableColumns[0]);

            hasChanges = true;
        }

        public static void Show(
            List<BoolValue> BoolTextValues,
            Control button,
            SelectionCallback hideCallback,
            bool ShowAll,
            bool allowSearch,
            bool allowNone,
            bool showButton = false,
            RefreshHandler buttonCallback = null,
            string buttonText = null)
        {
            // The constructor options apply only when a new form is made; a call while a form
            // still exists reuses it with its earlier search and button setup, and can only hide
            // its button.
            if (instance == null)
            {
                instance = new CheckBoxListPopupForm(allowSearch, allowNone, showButton, buttonCallback, buttonText);
            }

            instance.hasChanges = false;
            
            if (!showButton && instance.actionButton != null)
            {
                instance.actionButton.Visible = false;
            }

            instance.ThemeChanged();
            instance.Localize();

            instance.InitList(BoolTextValues, ShowAll);

            Rectangle rect = instance.Bounds;
            // The popup is placed just below the control in screen coordinates, or at the cursor
            // when no control is given.
            rect.Location = button != null ? button.PointToScreen(new Point(0, button.Height)) : Cursor.Position;

            Point pt = AdvancedComboBox.CorrectPopupLocation(button, rect, false);

            AdvancedControls.AdvancedPopupForm parentForm = button?.FindForm() as AdvancedControls.AdvancedPopupForm;
            // Inside another popup form, the popup moves left so its right edge does not pass the
            // parent's. Example: a parent right edge at 500 and a popup right edge at 560 move X
            // left by 60.
            if (parentForm != null)
            {
                Rectangle parentFormRect = parentForm.Bounds;
                Rectangle advListRect = new Rectangle(pt, rect.Size);
                if (advListRect.Right > parentFormRect.Right)
                {
                    pt.X -= advListRect.Right - parentFormRect.Right;
                }
            }

            instance.ShowForm(pt, hideCallback);
        }

        public static new void Hide()
        {
            if (instance != null && instance.IsShown)
            {
                instance.HideForm();
            }
        }

        private void InitList(IEnumerable<BoolValue> BoolTextValues, bool ShowAll)
        {
            // The header, with its check-all box, is shown only when ShowAll is set.
            dataTable.HeaderVisible = ShowAll;
            dataTable.IsLiveUpdating = true;
            dataTable.ResetRows();
            if (BoolTextValues != null)
            {
                foreach (BoolValue boolValue in BoolTextValues)
                {
                    TableRow boolRow = dataTable.GetOrCreateRow(
                        new CheckBoxListItem(boolValue, Charting.AppContext.Instance.GetSettings()));

                    CellStyle cse = new CellStyle
                              {
                                  Kind = 4
                              };


                    boolRow.Cells[0, true].Style = cse;
                    // The checkbox cell gets its own style and is kept out of selection.
                    boolRow.Cells[0, true].IsSelectable = false;
                }
            }

            dataTable.SortColumns();
            dataTable.UpdateAllItems(false);

            // The popup shows at most ten rows, plus the header and the button. Example: 15 rows
            // of 18 pixels with the header and no button give 10 × 18 + 20 + 4 = 204.
            Height = Math.Min(10, dataTable.Rows.Count) *
                     dataTable.RowHeight + (ShowAll ? 20 : 0) +
                     4 + (actionButton != null && showButtonEnabled ? actionButton.Height : 0);

            dataTable.IsLiveUpdating = false;
            dataTable.RefreshHeaderCheckState(dataTable.tableColumns[0]);
        }

        public override void ShowForm(Point Location, object parameter = null)
        {
            hideCallbackTarget = parameter as SelectionCallback;
            base.ShowForm(Location, parameter);
        }

        public override void HideForm(object parameter = null)
        {
            // The callback runs before ResetRows because CurrentValues reads the rows, and they
            // are empty after the reset.
            base.HideForm(parameter);
            hideCallbackTarget?.Invoke(CurrentValues);
            dataTable.ResetRows();
            hideCallbackTarget = null;
            // Dropping the shared instance makes the next Show construct a fresh form.
            instance = null;
        }

        private List<BoolValue> CurrentValues
        {
            get
            {
                // The list has one entry per table row, in row order, and each entry is the result
                // of Clone on that row's BoolValue.
                List<BoolValue> result = new List<BoolValue>();
                foreach (TableRow row in dataTable.Rows)
                {
                    result.Add(((CheckBoxListItem)row.Item).boolItem.Clone());
                }

                return result;
            }
        }

        public override void ThemeChanged()
        {
            base.ThemeChanged();
            dataTable?.ThemeChanged();
        }

        public override void Localize()
        {
            dataTable?.Localize();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            buttonCallback = null;
            // The handlers of the button and the search box are detached only when those controls
            // were created.
            if (actionButton != null)
            {
                actionButton.Click -= ActionButton_Click;
            }

            if (searchBox != null)
            {
                searchBox.Unsubscribe();
                MainForm.Instance.GuiTick6 -= RefreshSearchBox;
            }

            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Text = "PopupMultiCkeckBoxForm";

        }

        #endregion
    }
}
