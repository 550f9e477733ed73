/*
 * Edits a list of feed sources that is stored as a serialized string in a property item. The
 * constructor deserializes that string into Sources and adds one table row per source. The add
 * button appends a new active source, clicking the remove column drops one, and cell edits write
 * the active flag, name or URL back onto the source object. The rows wrap the same objects held in
 * Sources, so table edits change the list directly. Each change raises SettingsChanged.
 * ApplyChanges writes back only the sources that have a URL, and both ApplyChanges and
 * CancelChanges then set Sources to null.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using AccountSelection;
using Charts;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using Controls2;
using Core2;
using Instruments2;
using QuickTableControls;
using Resources;
using Serialization;
using TableItems;
using ISettingContainer = App.Binding.ISettingsPage;
using ThemeConstants = App.Runtime.ScaleMode;

namespace RssManagement
{
    public class RssManagerPanel : UserControl, ITifManager, ISettingContainer, IThemeable
    {
        /// <summary>
        /// Set to null by ApplyChanges and CancelChanges; the add and remove handlers need it to be
        /// non-null.
        /// </summary>
        private IList<FeedSourceInfo> Sources { get; set; }

        /// <summary>
        /// The order matters: InitializeTable must create view before ThemeChanged calls
        /// view.ThemeChanged, and ThemeChanged must load the remove bitmaps before FillTable styles
        /// rows with them.
        /// </summary>
        public RssManagerPanel(PropertyItem rssSourceProperty)
        {
            InitializeComponent();
            InitializeTable();

            ThemeChanged();

            _rssSourceProperty = rssSourceProperty;

            // Value is cast to string, and the result must be a non-null list because FillTable
            // iterates it at once.
            Sources = SettingsSerializer.Deserialize<IList<FeedSourceInfo>>((string)rssSourceProperty.Value);

            btnAdd.Click += HandleBtnAddClick;
            
            FillTable();
        }

        private void InitializeTable()
        {
            view = new QuickTable();
            // The row passed here wraps a fresh empty source that is never added to Sources.
            view.BindTable(new RssFeedRow(new FeedSourceInfo()), null);
                
            view.AllowDelete = false;
            view.AllowRemoveRowsUI = true;
            view.Dock = DockStyle.Fill;
            tablePanel.Controls.Add(view);
            view.ShowToolbar = true;
            view.toolstrip = new ChartActionToolStrip();
            view.EnableFilterFullTextUI = false;
            // Columns 0 and 3 are not text-editable; AddRow styles them as a clickable checkbox
            // and an image.
            view.tableColumns[0].IsEditable = false;
            view.tableColumns[3].IsEditable = false;
            // Edits from any column go to HandleCheckBoxEnabled, and clicks on button or image
            // cells go to HandleTableEditBegin.
            view.AfterEditItem += HandleCheckBoxEnabled;
            view.AfterButtonItem += HandleTableEditBegin;
            view.EmptyText = Charting.Localization2.Translate(NO_RSS_FEEDS_TO_DISPLAY_TEXT);
        }

        private void HandleBtnAddClick(object sender, EventArgs e)
        {
            // The default name is the translated label plus one more than the current row count,
            // e.g. with 2 rows the new feed's name ends in 3; after a removal, names can repeat.
            var rss = new FeedSourceInfo()
            {
                NameLabel = Charting.Localization2.Translate("property.Rss") + (view.Rows.Count + 1),
                Active = true
            };
            // The new source has no URL yet, so unless one is entered, ApplyChanges leaves it out
            // of the saved value.
            Sources.Add(rss);

            var row = view.GetOrCreateRow(new RssFeedRow(rss));
            
            AddRow(row);
                        
            if (SettingsChanged != null)
            {
                // Listeners receive a null sender and null event args.
                SettingsChanged(null, null);
            }
        }

        /// <summary>
        /// index is the edited column: value is cast to bool for column 0 and to string for 1 and
        /// 2, and other columns change nothing. The as-cast followed by .Feed throws if the item is
        /// not an RssFeedRow.
        /// </summary>
        private void HandleCheckBoxEnabled(object sender, ITableItem item, int index, object value, int comboIndex)
        {
            FeedSourceInfo rss = (item as RssFeedRow).Feed;

            switch (index)
            {
                case 0:
                    rss.Active = (bool)value;
                    break;
                case 1:
                    rss.NameLabel = (string)value;
                    break;
                case 2:
                    rss.SourceUrl = (string)value;
                    break;
            }

            // Re-reads the values from the item so the cells show the updated source.
            view.FindRow(item.ItemId).RefreshColumns(item);

            view.RequestRepaint();

            if (SettingsChanged != null)
            {
                SettingsChanged(null, null);
            }
        }

        /// <summary>
        /// Only column 3, the remove image, acts; the source leaves both Sources and the table,
        /// found by the row's ItemId.
        /// </summary>
        private void HandleTableEditBegin(ITableItem item, int i)
        {
            if (i == 3)
            {
                Sources.Remove((item as RssFeedRow).Feed);
                
                view.RemoveRow(item.ItemId);

                if (SettingsChanged != null)
                {
                    SettingsChanged(null, null);
                }
            }
        }
        
        /// <summary>
        /// Cell indices must match RssFeedRow's column order. This must run after ThemeChanged so
        /// that the image cell gets the loaded remove bitmaps rather than null.
        /// </summary>
        private void AddRow(TableRow row)
        {
            const int active_column = 0;
            row.Cells[active_column, true].Style = new CellStyle
            {
                Kind = CellDisplayType.ClickableCheckBox    
            };
            row.Cells[active_column, true].IsEnabled = false;

            const int name_column = 1;
            row.Cells[name_column, true].Style = new CellStyle
            {
                Kind = CellDisplayType.TextBox  
            };
            row.Cells[name_column, true].IsEnabled = false;

            const int url_type_column = 2;
            row.Cells[url_type_column, true].Style = new CellStyle
            {
                Kind = CellDisplayType.TextBox
            };
            row.Cells[url_type_column, true].IsEnabled = false;

            const int clear_column = 3;
            row.Cells[clear_column, true].Style = new CellStyle
            {
                Kind = CellDisplayType.Image,
                Image = _removeButtonDefault,
                HoverImage = _removeButtonHover
            };
            row.Cells[clear_column, true].IsEnabled = false;
        }

        private void FillTable()
        {
            foreach (var rss in Sources)
            {
                var row = view.GetOrCreateRow(new RssFeedRow(rss));

                AddRow(row);
            }
        }

        public event EventHandler SettingsChanged;

        /// <summary>
        /// For example, a source added but never given a URL is dropped here. Afterwards Sources is
        /// null, so the add and remove handlers cannot run again on this instance.
        /// </summary>
        public void ApplyChanges()
        {
            var sources = Sources.Where(el => !string.IsNullOrEmpty(el.SourceUrl)).ToList();
            _rssSourceProperty.Value = SettingsSerializer.Serialize(sources);

            Sources = null;
        }

        public void CancelChanges()
        {
            Sources = null;
        }

        bool ITifManager.Visible
        {
            get => Visible;
            set => Visible = value;
        }

        /// <summary>
        /// Rows styled earlier keep the bitmap objects they were given in AddRow; only rows styled
        /// later pick up the bitmaps loaded here.
        /// </summary>
        public void ThemeChanged()
        {
            var th = AppContext2.Instance.ThemeColors;

            var style = AdvancedControls.ButtonStyleMap.Create(AdvancedButtonStyle.Standard);
            var hover = th.GetBitmap("common_icons.16x16_icon_add.png", ThemeConstants.Default);
            var normal = th.GetBitmap("common_icons.16x16_icon_add_hovered.png", ThemeConstants.Default);

            style.SetImages(hover, normal, normal, hover);

            btnAdd.ApplyStyles(style);

            _removeButtonDefault = th.GetBitmap("common_icons.16x16_icon_remove_default.png", false);
            _removeButtonHover = th.GetBitmap("common_icons.16x16_icon_remove_hover.png", false);

            view.ThemeChanged();
        }

        /// <summary>
        /// Event handlers are detached and the table rows cleared whether or not disposing is true;
        /// components is disposed only when it is.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }

            if (btnAdd != null)
            {
                btnAdd.Click -= HandleBtnAddClick;
            }

            if (view != null)
            {
                view.ResetRows();
                view.AfterEditItem -= HandleCheckBoxEnabled;
                view.AfterButtonItem -= HandleTableEditBegin;
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// topPanel is added after tablePanel because WinForms docks the most recently added
        /// control first, so the top panel takes its 25 pixels and the fill panel gets the rest.
        /// </summary>
        private void InitializeComponent()
        {
            btnAdd = new AdvancedButton();
            topPanel = new Panel();
            tablePanel = new Panel();
            SuspendLayout();

            btnAdd.MainButtonGroupLocation = AdvancedButtonGroupLocation.Single;
            btnAdd.ImageAlign = ContentAlignment.MiddleCenter;
            btnAdd.Location = new Point(0, 0);
            btnAdd.Name = "btnAdd";
            btnAdd.Size = new Size(25, 25);
            btnAdd.TabIndex = 23;

            topPanel.Dock = DockStyle.Top;
            topPanel.Name = "topPanel";
            topPanel.Height = 25;
            topPanel.TabIndex = 24;
            topPanel.Controls.Add(btnAdd);

            tablePanel.Dock = DockStyle.Fill;
            tablePanel.Name = "tablePanel";

            Controls.Add(tablePanel);
            Controls.Add(topPanel);
            Name = "RssManager";
            Size = new Size(435, 432);
            ((ISupportInitialize)btnAdd).EndInit();
            ResumeLayout(false);
        }

        #region Fields and constants
        /// <summary>
        /// Translated and shown as the table's text when it has no rows.
        /// </summary>
        private const string NO_RSS_FEEDS_TO_DISPLAY_TEXT = "manager.Rss.NoRssFeedsToDisplay";

        private PropertyItem _rssSourceProperty;
        private QuickTable view;
        private Bitmap _removeButtonDefault;
        private Bitmap _removeButtonHover;

        private IContainer components = null;
        private AdvancedButton btnAdd;
        private Panel topPanel;
        private Panel tablePanel;
        #endregion
    }
}
