/*
 * A drop-down checklist is shown under a control. The static Show method reuses or creates the
 * single form and fills a QuickTable2 with one CheckableItem row per BoolValue. It then sizes the
 * form, places it under the anchor control and opens it with a callback. Ticking a row writes into
 * that row's BoolValue and refreshes the header check box. HideForm hands the callback the cloned
 * values of every row, empties the table and drops the static instance. An optional bottom button
 * runs its own callback and then hides the form. An optional top search box filters the rows and
 * is re-themed on a GUI timer tick.
 */
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using System;
using System.Collections.Generic;
using com.TalnoNor.Trading.assets;
using com.TalnoNor.Trading.util;
using OrderEntry;
using NetTrader;
using QuickTables;
using AccountsPanel;
using HotKeys;
using AppSettings;
using Localization;
using Contracts;
using System.Collections.Concurrent;

namespace AccountLookup
{
	[ControlName("PopupMultiCkeckBoxForm")]
	public class PopupMultiCheckBoxForm : PopupForm
	{
		/// <summary>
		/// Container created in InitializeComponent and disposed in Dispose when disposing is true.
		/// </summary>
		private Container components=null;
        QuickTable2 quickTable;

        AdvancedButton button;
        SearchBox quickTableTextBox;
        /// <summary>
        /// Set when a row check or the header check box changes, and cleared at the start of every
        /// Show.
        /// </summary>
        bool change = false;
        bool showButton;
        ActionCallback buttonCallback;
        /// <summary>
        /// Callback taken from ShowForm's parameter, invoked at most once in HideForm and then
        /// cleared.
        /// </summary>
        ValuesSelectedHandler ResultValues;
        /// <summary>
        /// The one live popup: created by the first Show and set back to null by HideForm, so the
        /// next Show after a hide builds a new form.
        /// </summary>
        static PopupMultiCheckBoxForm instance;

        /// <summary>
        /// The search box and button options are fixed here for the life of the instance, so a Show
        /// call made while the form still exists does not rebuild them.
        /// </summary>
        private PopupMultiCheckBoxForm(bool allowSearch,bool showButton=false, ActionCallback buttonCallback=null, string buttonText=null)
        {
            quickTable = new QuickTable2();
            InitializeComponent();
           
            this.HasCaption = false;
            DrawThemeFooter = false;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            Padding = new Padding(3);
            ShowInTaskbar = false;

            quickTable.setSettings(new CheckableItem(), null);
            quickTable.Dock = DockStyle.Fill;
            quickTable.AllowColumnMove = false;
            quickTable.AllowColumnResize = false;
            quickTable.AllowTotal = false;
            quickTable.AllowSorting = true;
            quickTable.AllowComboBoxKeyDown = true;
            quickTable.HeaderVisible = true;
            quickTable.ShowHorizontalLines = false;
            quickTable.ShowVerticalLines = false;
            // Both handlers mark the selection as changed, and AfterEdit also stores the new check
            // value into the row's BoolValue.
            quickTable.AfterEdit += quickTable_PreviewCommitEvent;
            quickTable.HeaderCheckClicked += quickTable_PreviewCommitEvent_2;
            // Column 0 holds the check box and column 1 the text, matching CheckableItem.getValue.
            quickTable.tableColumns[0].Sortable = true;
            quickTable.tableColumns[1].HeaderAlignment=System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            // The table is added before the docked button and search box, so those controls take
            // the bottom and top edges and the Fill-docked table gets the remaining space.
            Controls.Add(quickTable);

            // The width stays 200, and the height is recomputed by setValues on every Show.
            Size = new Size(200, 150);


            this.showButton = showButton;
            if (showButton)
            {
                this.buttonCallback = buttonCallback;
                button = new AdvancedButton();
                button.Dock = DockStyle.Bottom;

                button.Text = buttonText ?? string.Empty;
                Controls.Add(button);
                
                button.Click += Button_Click;
            }

            if (allowSearch)
            {
                quickTable.AllowSearchRow = true;
                quickTable.SearchPattern = ThemeManager.Current2().ThemePalette.SymbolLookupSearchPatternForegroundBrush;

                quickTableTextBox = new SearchBox()
                {
                    NoCaption = true,
                    ShowSelectedCount = true,
                    Dock = DockStyle.Top
                };

                Controls.Add(quickTableTextBox);
                quickTableTextBox.TextChangedEvent += quickTable.onSearchTextChanged;
                // Re-themes the search box on each GUI timer tick; Dispose removes this
                // subscription.
                MainForm.Instance.GuiTimerTick6Elapsed += QTTextSetup;
            }
        }

        private void QTTextSetup()
        {
            quickTableTextBox?.ThemeChanged();
        }

        /// <summary>
        /// Runs the callback first, then the static Hide, which closes the form and delivers the
        /// selection through HideForm.
        /// </summary>
        private void Button_Click(object sender, EventArgs e)
        {
            if (buttonCallback != null)
            {
                buttonCallback();
            }
            Hide();
        }

        private void quickTable_PreviewCommitEvent_2(object sender, int columnIndex)
        {
            change = true;
        }

        /// <summary>
        /// Treats the edit as a check column change: value is cast to bool and written to the row's
        /// BoolValue, the row is redrawn, and the header check state is recomputed from all rows.
        /// </summary>
        private void quickTable_PreviewCommitEvent(object sender, GridItem item, int index, object value, int comboIndex)
        {
            ((CheckableItem)item).CheckBox.Checked = (bool)value;
            ((CheckableItem)item).quickTable.RefreshAllCells(item);
            quickTable.UpdateHeaderCheckState(quickTable.tableColumns[0]);
            change = true;
        }

        /// <summary>
        /// The popup opens below the anchor's bottom-left corner, and
        /// AdvancedComboBox.CorrectPopupLocation adjusts that point. If the anchor sits inside
        /// another PopupForm, the popup is shifted left to stay inside that form's right edge. For
        /// example, with an owner right edge of 500 and a popup right edge of 560, X drops by 60.
        /// </summary>
        public static void Show(List<BoolValue> BoolTextValues, Control button, ValuesSelectedHandler hideCallback, bool ShowAll, bool allowSearch, bool showButton = false, ActionCallback buttonCallback = null, string buttonText = null)
        {
            if (instance == null)
            {
                instance = new PopupMultiCheckBoxForm(allowSearch, showButton, buttonCallback, buttonText);
            }
            instance.change = false;
            // If a reused instance was built with a button and this call asks for none, the button
            // is only hidden, not removed.
            if (!showButton && instance.button!=null)
            {
                instance.button.Visible = false; 
            }
            instance.ThemeChanged();
            instance.Localize();
            instance.setValues(BoolTextValues, ShowAll);

            Rectangle bounds = instance.Bounds;
            bounds.Location = button.PointToScreen(new Point(0, button.Height));


            Point location = AdvancedComboBox.CorrectPopupLocation(button, bounds, false);
            PopupForm forms = button.FindForm() as PopupForm;
            if (forms != null)
            {
                Rectangle OwnerRect = forms.Bounds;
                var formbounds = new Rectangle(location, bounds.Size);
                if(formbounds.Right > OwnerRect.Right)
                {
                    location.X -= formbounds.Right - OwnerRect.Right;
                }
            }
            instance.ShowForm(location, hideCallback);
        }

        /// <summary>
        /// Hides the control's Hide member and acts only when an instance exists and is open.
        /// </summary>
        public static new void Hide()
        {
            if (instance != null && instance.IsOpened())
            {
                instance.HideForm();
            }
        }

        private void setValues(IEnumerable<BoolValue> BoolTextValues, bool ShowAll)
        {
            // The header, whose check box ticks every row, is shown only when ShowAll is set.
            quickTable.HeaderVisible = ShowAll;
            quickTable.show_processing = true;
            quickTable.clearData();
            
            if (BoolTextValues != null)
            {
                foreach (var p in BoolTextValues)
                {
                    var item = quickTable.addData(new CheckableItem(p, AppContext2.AppContext.CurrentUser().GetSessionSettings()));
                    var style = new CellFormat();
                    style.TextIndent = 4;
                    item.values[0].AdvancedStyle = style;
                    item.values[0].Enabled = false;
                }
            }

            quickTable.update();
            quickTable.needToRecalculateTable(false);
            // Up to 10 rows are shown, plus 20 for the header, 3 for the border and the button
            // height when present. For example, 4 rows of height 18 with ShowAll and no button
            // give 4*18+20+3 = 95. With 25 rows the count is capped at 10, giving 180+23 = 203.
            Height = Math.Min(10, quickTable.rows.Count) * quickTable.RowHeight + (ShowAll ? 20 : 0)+3+(button!=null && showButton?button.Height:0);
            quickTable.show_processing = false;
            quickTable.UpdateHeaderCheckState(quickTable.tableColumns[0]);
        }

        public override void ShowForm(Point Location, object parameter = null)
        {
            // If the parameter is not a ValuesSelectedHandler, no result is delivered on hide.
            ResultValues = parameter as ValuesSelectedHandler;
            base.ShowForm(Location, parameter);
        }

        /// <summary>
        /// The result is read before clearData, because after clearing getResult would return an
        /// empty list.
        /// </summary>
        public override void HideForm(object parameter = null)
        {
            base.HideForm(parameter);
            if (ResultValues != null)
            {
                ResultValues(getResult());
            }
            quickTable.clearData();
            ResultValues = null;
            instance = null;
        }

        /// <summary>
        /// Builds one entry per table row by calling Clone on each row's BoolValue.
        /// </summary>
        List<BoolValue> getResult()
        {
            List<BoolValue> list = new List<BoolValue>();  
            foreach(var item in quickTable.rows)
            {
                list.Add(((CheckableItem)item.data).CheckBox.Clone());
            }
            return list;
        }

        public override void ThemeChanged()
        {
            if (quickTable != null)
            {
                quickTable.ThemeChanged();
            }
        }

        public override void Localize()
        {
            if (quickTable != null)
            {
                quickTable.Localize();
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            buttonCallback = null;
            if (button != null)
            {
                button.Click -= Button_Click;
            }

            if (quickTableTextBox != null)
            {
                quickTableTextBox.ReleaseHandlers();
                MainForm.Instance.GuiTimerTick6Elapsed -= QTTextSetup;
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new Container();
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Text = "PopupMultiCkeckBoxForm";
        }
    }

    /// <summary>
    /// A table row wrapping one BoolValue: column 0 shows its Checked flag and column 1 its Value
    /// text, translated for display.
    /// </summary>
    class CheckableItem : ItemBase, IQuickTableItem
    {
        public BoolValue CheckBox;
        List<IItemListener> listeners;
        /// <summary>
        /// Stays "0" for the parameterless item; items built with a value get sequential ids from a
        /// static counter, starting at "1".
        /// </summary>
        string itemId = "0";

        /// <summary>
        /// A null BoolValue reads as unchecked. The setter maps only Checked to true, so
        /// Indeterminate becomes false, and then notifies the listeners.
        /// </summary>
        public override CheckState CheckedState { 
            get {
                if (CheckBox == null || !CheckBox.Checked)
                {
                    return CheckState.Unchecked;
                }
                else
                {
                    return CheckState.Checked;
                }
            }
            set { CheckBox.Checked = value == CheckState.Checked;
                fireUpdate();
            }
        }
        virtual public void fireUpdate()
        {
            for (int i = 0; i < listeners.Count; i++)
            {
                listeners[i].updateItem(this);
            }
        }

        public CheckableItem(BoolValue BoolTextValue, SessionSettings settings) : base(settings)
        {
            listeners = new List<IItemListener>();
            // The counter is static, so ids keep increasing across every popup and refill rather
            // than restarting.
            _itemid++;
            itemId = _itemid.ToString();
            CheckBox = BoolTextValue;            
        }

        public CheckableItem() : base(null)
        {
            listeners = new List<IItemListener>();
        }

        public override QuickTableComparingType GetDataType(int columnIndex)
        {
            // The comparingTypes array has two elements, and none is assigned here, so each holds
            // the enum's zero value.
            return comparingTypes[columnIndex];
        }

        public string ItemId
        {
            get { return itemId; }
        }

        public int ColumnCount()
        {
            return columnList.Length;
        }

        /// <summary>
        /// A listener that is already registered is ignored, so each listener receives one
        /// updateItem call per change.
        /// </summary>
        public void addItemListener(IItemListener listener)
        {
            if (!listeners.Contains(listener))
            {
                listeners.Add(listener);
            }
        }

        public void removeItemListener(IItemListener listener)
        {
            if (listeners.Contains(listener))
            {
                listeners.Remove(listener);
            }
        }
        public object getValue(int column)
        {
            // Without a BoolValue, every column yields an empty string.
            if (CheckBox == null)
            {
                return "";
            }

            switch (column)
            {
                case 0:
                    return (object)CheckBox.Checked;
                case 1:
                    return CheckBox.Value;
              
                default:
                    return "";
            }
        }

        /// <summary>
        /// Column 0 gets no label text, since its content is the check box value returned through
        /// o. Other columns pass the value's text through Localizer.Translate.
        /// </summary>
        public virtual string getColumnLabel(int column, out object o)
        {
            o = getValue(column);
            if (column == 0)
            {
                return string.Empty;
            }
            else if (o != null)
            {
                return Localizer.Translate(o.ToString());
            }
            else
            {
                return "";
            }
        }

       
        public ColumnParams GetColumnParams(int i) 
        {
            return columnList[i];
        }

        static QuickTableComparingType[] comparingTypes = new QuickTableComparingType[2];
        static int _itemid = 0;
        /// <summary>
        /// Two columns: a 15-wide check column and a 100-wide text column, whose header text key is
        /// "PopupMultiCkeckBox.All".
        /// </summary>
        static ColumnParams[] columnList = {
		   new ColumnParams("", 15, ColumnAlignment.LEFT, false, true, false, false, false, 0, 30, ColumnFormat.NONE, true),
                 new ColumnParams("PopupMultiCkeckBox.All", 100,  ColumnAlignment.LEFT, false, true, false, false, false, 0, 30, ColumnFormat.NONE, true)

			};
	}

}
