/*
 * Edits a list of feed entries held in a dynamic property as a serialized string. The constructor
 * deserializes the list and adds one table row per entry. The add button, cell edits and the
 * remove-column button each change the in-memory list and the table together, then raise
 * SettingsChanged. ApplyChanges writes back only entries with a url, and CancelChanges discards
 * the list. Construction order matters: the panels and button must exist before the table and
 * theme setup, and the icons must be loaded before rows are built.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.util;

using Calendar;
using Grid;
using HotKeys;
using Localization;
using QuickTables;
using Serialization2;
using Ui3;

namespace RssManagement
{
    /// <summary>
    /// Control that group: panel with table that contains Rss, 
    /// add button to add Rss.
    /// </summary>
	public class RssManagerControl : UserControl, IVisibleControl, IThemeChangeListener, IConfigurable
	{
        #region Fields

        /// <summary>
        /// Numeric cell-type codes that SetRowView passes to CellFormat to choose how each column
        /// is drawn.
        /// </summary>
        private const int CheckBoxCellType = 4;
        private const int TextCellType = 3;
        private const int ImageCellType = 174;

        private Panel tablePanel;
        private Panel topPanel;
        /// <summary>
        /// The working copy for one editing session; ApplyChanges and CancelChanges set it to null.
        /// </summary>
        private IList<IListEntry> feeds;
        private QuickTable2 table;
        private Image removeIcon;
        private Image removeHoverIcon;         
        /// <summary>
        /// Its Value holds the serialized feed list that is read at construction and replaced by
        /// ApplyChanges.
        /// </summary>
        private DynProperty settingsProperty;
        private AdvancedButton addButton;
        private System.ComponentModel.IContainer components = null;

        #endregion
        
        #region Properties

        /// <summary>
        /// Raised with null sender and null args after every add, edit or remove.
        /// </summary>
        public event EventHandler SettingsChanged;

        bool IVisibleControl.Visible
        {
            get { return Visible; }
            set { Visible = value; }
        }

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="RssManagerControl"/> class.
        /// </summary>
		public RssManagerControl(DynProperty rssSourceProperty)
		{			
			// Creates tablePanel and addButton, which InitControls and ThemeChanged use next.
			InitializeComponents();
			InitControls();
            // Runs before FillRssTable so that removeIcon and removeHoverIcon are set when
            // SetRowView copies them into the rows.
            ThemeChanged();
            this.settingsProperty = rssSourceProperty;
            addButton.Click += AddButton_Click;
            // Value must be a string; the cast throws otherwise.
            feeds = Serializer.Deserialize<IList<IListEntry>>((string)rssSourceProperty.Value);
            FillRssTable();
        }

        /// <summary>
        /// Init rss manager controls.
        /// </summary>
        private void InitControls()
        {
            table = new QuickTable2();
            // A template row built on a blank entry gives the table its column layout from
            // RssFeedRow's static column array.
            table.AddColumn(new RssFeedRow(new IListEntry()), null);
            table.WithProperty = true;
            table.Dock = DockStyle.Fill;
            tablePanel.Controls.Add(table);
            table.ScalableByFactor = true;
            table.HeaderStyleSource = new AccountToolStrip();
            table.toUpdatePriceTable = false;
            // Columns 0 and 3 are the active checkbox and the remove button, which have no
            // sortable text.
            table.tableColumns[0].Sortable = false;
            table.tableColumns[3].Sortable = false;
            table.AfterEdit += RssTable_AfterEdit;
            table.AfterButton += RssTable_AfterButton;
            table.DataNotAvailable = Localizer.GetText("manager.Rss.NoRssFeedsToDisplay");
        }

        private void AddButton_Click(object sender, EventArgs e)
        {
            var item = new IListEntry();
            // The default name is the localized label plus the row count plus one: with two rows
            // the new feed ends in 3. After a removal, this can repeat a name already in the list.
            item.SetName(Localizer.GetText("property.Rss") + (table.topRows.Count + 1));
            item.SetActive(true);
            feeds.Add(item);
            // The new entry goes into both feeds and the table, and the returned row is then
            // styled like the rows built at construction.
            var row = table.getRow(new RssFeedRow(item));
            SetRowView(row);
            SettingsChanged?.Invoke(null, null); 
        }

        /// <summary>
        /// Quick table cell edited handler.
        /// </summary>
        private void RssTable_AfterEdit(object sender, GridItem item, int index, object value, int comboIndex)
        {
            IListEntry rssItem = (item as RssFeedRow).Feed;
            // Indexes follow RssFeedRow's column order. Any other index changes nothing but still
            // refreshes the row and raises SettingsChanged.
            switch (index)
            {
                case 0:
                    rssItem.SetActive((bool)value);
                    break;
                case 1:
                    rssItem.SetName((string)value);
                    break;
                case 2:
                    rssItem.SetUrl((string)value);
                    break;
            }
            // Redraws the row's cells so their labels read the updated entry.
            table.getItemRow(item.ItemId).RefreshAllCells(item);
            table.smoothUpdate();
            SettingsChanged?.Invoke(null, null);
        }

        /// <summary>
        /// Quick table cell button handler.
        /// </summary>
        private void RssTable_AfterButton(GridItem item, int index)
        {
            // Only the remove column acts. The entry leaves both feeds and the table, so
            // ApplyChanges no longer writes it.
            if (index == 3)
            {
                feeds.Remove((item as RssFeedRow).Feed);
                table.removeItem(item.ItemId);
                SettingsChanged?.Invoke(null, null); 
            }
        }

        /// <summary>
        /// Sets the view of the row.
        /// </summary>
        private void SetRowView(TreeRow row)
        {
            // Every cell is set non-editable here; only the cell type and, for the remove column,
            // the images differ.
            CellFormat iconCell = new CellFormat();
            iconCell.CellType = CheckBoxCellType;
            row.tableRowCells[0].ViewCell = iconCell;
            row.tableRowCells[0].EditableCell = false;

            CellFormat nameCell = new CellFormat();
            nameCell.CellType = TextCellType;
            row.tableRowCells[1].ViewCell = nameCell;
            row.tableRowCells[1].EditableCell = false;

            CellFormat urlCell = new CellFormat();
            urlCell.CellType = TextCellType;
            row.tableRowCells[2].ViewCell = urlCell;
            row.tableRowCells[2].EditableCell = false;

            CellFormat removeCell = new CellFormat();
            removeCell.CellType = ImageCellType;
            // Each row keeps the images current at its creation, so a later ThemeChanged does not
            // replace them in existing rows.
            removeCell.BitmapNormal = removeIcon;
            removeCell.BitmapHover = removeHoverIcon;
            row.tableRowCells[3].ViewCell = removeCell;
            row.tableRowCells[3].EditableCell = false;
        }

        private void FillRssTable()
        {
            foreach(var rssItem in feeds)
            {
                var row = table.getRow(new RssFeedRow(rssItem));
                SetRowView(row);
            }
        }

        /// <summary>
        /// Stores the feeds that have an url into the value of the dynamic property.
        /// </summary>
        public void ApplyChanges()
        {
            // Only entries without a url are dropped, and inactive ones are kept: of three entries
            // where one has an empty url, two are serialized.
            var activeRss = feeds.Where(el => !string.IsNullOrEmpty(el.GetUrl())).ToList();
            settingsProperty.Value = Serializer.Serialize(activeRss);
            feeds = null;
        }

        public void CancelChanges()
        {           
            feeds = null;
        }
        
        /// <summary>
        /// Updates the controls when theme changed.
        /// </summary>
        public void ThemeChanged()
        {
            // Also called from the constructor, where it provides the button image that
            // InitializeComponents leaves null.
            addButton.Image = ThemeManager.Current2().ThemePalette.GetBitmap("common_icons.16x16_icon_add.png", false);
            addButton.ImageAlign = ContentAlignment.MiddleCenter;
            removeIcon = ThemeManager.Current2().ThemePalette.GetBitmap("common_icons.16x16_icon_remove_default.png", false);
            removeHoverIcon = ThemeManager.Current2().ThemePalette.GetBitmap("common_icons.16x16_icon_remove_hover.png", false); 
            table.ThemeChanged();
        }

        #region GUI code
        /// <summary>
        /// This method is required for Windows Forms designer support.
        /// Do not modify the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponents()
        {
            this.addButton = new AdvancedButton();
            this.topPanel = new Panel();
            this.tablePanel = new Panel();
            ((System.ComponentModel.ISupportInitialize)(this.addButton)).BeginInit();
            this.SuspendLayout();
            // 
            // btnAdd
            // 
            this.addButton.Checked = false;
            this.addButton.DialogResult = System.Windows.Forms.DialogResult.None;
            this.addButton.Image = null;
            this.addButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.addButton.ImageCheked = null;
            this.addButton.Location = new System.Drawing.Point(0, 0);
            this.addButton.MinimumDropDownSize = new System.Drawing.Size(0, 5);
            this.addButton.Name = "btnAdd";
            this.addButton.Size = new System.Drawing.Size(48, 21);
            this.addButton.TabIndex = 23;
            this.addButton.AdvancedButtonStyle = AdvancedButtonStyle.Standard;
            this.addButton.Tooltip = null;
            this.addButton.TooltipSubButton = null;
            // 
            // topPanel
            // 
            this.topPanel.Dock = DockStyle.Top;
            this.topPanel.Name = "topPanel";
            this.topPanel.Height = 25;
            this.topPanel.TabIndex = 24;
            this.topPanel.Controls.Add(this.addButton);
            // 
            // tablePanel
            // 
            this.tablePanel.Dock = DockStyle.Fill;
            this.tablePanel.Name = "tablePanel";

            // 
            // RssManager
            // 
            this.Controls.Add(this.tablePanel);
            this.Controls.Add(this.topPanel);      
            this.Name = "RssManager";
            this.Size = new System.Drawing.Size(435, 432);
            ((System.ComponentModel.ISupportInitialize)(this.addButton)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion

        /// <summary>
        /// The handlers are detached and the table cleared whether or not disposing is true.
        /// components is disposed only when disposing is true and it is non-null.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            if (addButton != null)
            {
                addButton.Click -= AddButton_Click;
            }
            if (table != null)
            {
                table.Clear();
                table.AfterEdit -= RssTable_AfterEdit;
                table.AfterButton -= RssTable_AfterButton;
            }
            base.Dispose(disposing);
        }
    }

}
