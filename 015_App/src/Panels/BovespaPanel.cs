/*
 * The panel shows Bovespa auction data held by a BovespaDataCache as a sortable grid, with a row
 * of two summary labels above it for the cache's total quantity and index value. The constructor
 * builds the grid, the context menu and the label row, puts the grid into its loading state, and
 * finishes with Localize. populate rebuilds every grid row from the cache items and shows a
 * no-data text when the cache is empty. Panel properties and their callbacks are passed through to
 * the cache, and a menu item starts a background refresh of the cache.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using App.Gui.Login;
using QuickTables;
using com.TalnoNor.Trading.util;
using BovespaAuction;
using BovespaData;
using Quotes;
using AppSettings;
using Localization;
using Calendar;
using static App.Gui.Login.PanelExport;
using System.Threading.Tasks;

namespace Panels
{
    /// <summary>
    /// Панель Bovespa
    /// </summary>
    [ControlName("BovespaPanel")]
    public class BovespaPanel : ApplicationPanel
    {
        private SummaryLabel _totalQtyLabel;
        private SummaryLabel _indexLabel;
        private TableLayoutPanel _labelsContainer;
        /// <summary>
        /// Single data source for the grid rows, both labels, the export footer and the stored
        /// properties.
        /// </summary>
        private BovespaDataCache _bovespaDataCache;
        private IQuoteListener _quoteListener;
        /// <summary>
        /// The three strings are filled by Localize; InitializeMenu also fills _loadingString
        /// because it runs before Localize.
        /// </summary>
        private string _loadingString;
        private string _noDataString;
        private ToolStripMenuItem _renewDataMenu;
        private string _invalidString;

        /// <summary>
        /// Конструктор панели
        /// </summary>
        public BovespaPanel(BovespaDataCache bovespaDataCache)
        {
            // Taken once from the current user; every row built in populate receives this same
            // listener.
            _quoteListener = AppContext2.AppContext.CurrentUser().GetQuoteListener();
            _bovespaDataCache = bovespaDataCache;

            this.TopLevel = false;
            this.Dock = DockStyle.Fill;
            // Chained assignment: SupportsLinking, _initializing and _loading all become false.
            SupportsLinking = _initializing = _loading = false;
            _initialized = false;
            _showSearchCombo = false;
            _showIndicesCombo = false;
            this.Visible = true;
            this.AllowReorder = true;
            this.FormBorderStyle = FormBorderStyle.None;
            _isCurrentPageClosable = true;
            _showIcon = false;
            // Создаем таблицу
            _dataGridViewSortable = new QuickTable2
            {
                Dock = DockStyle.Fill
            };
            // The template item has neither data nor listener, unlike the rows created in
            // populate.
            _dataGridViewSortable.SetRowTemplate(new BovespaAuctionItem(null, null), this);
            _dataGridViewSortable.AllowTotal = false;
            // The grid shares the panel's toolStrip, which InitializeMenu later extends with the
            // refresh item.
            _dataGridViewSortable.MenuStrip = toolStrip;
            // Подписываемся на событие отрисовки ячейки
            _dataGridViewSortable.PaintCustomCell += HandleCustemPaint;
            // Инициализируем грид нулевыми параметрами
            InitializeSearchControl(null, null);
            // Инициализируем контекстное меню
            InitializeMenu();
            // Задаем отступ у грида виджета
            widgetContentSetMargins(new Padding(0));
            // Добавляем грид
            this.Controls.Add(_dataGridViewSortable);

            _totalQtyLabel = new SummaryLabel()
            {
                TextAlignLabel = HorizontalAlignment.Left
            };
            _indexLabel = new SummaryLabel()
            {
                TextAlignLabel = HorizontalAlignment.Right
            };
            _labelsContainer = new TableLayoutPanel();

            // The aliases only let both labels receive the same Dock in one statement.
            SummaryLabel left = _totalQtyLabel;
            SummaryLabel right = _indexLabel;

            DockStyle panelDock = DockStyle.Fill;
            left.Dock = right.Dock = panelDock;

            // Two equal 50% columns in one row; the table fills cells in the order controls are
            // added, so total quantity lands on the left and the index on the right.
            _labelsContainer.ColumnCount = 2;
            _labelsContainer.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50f));
            _labelsContainer.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50f));
            // Because it is added after the Fill-docked grid, this Top-docked container is laid
            // out first and the grid fills the area below it.
            _labelsContainer.Dock = DockStyle.Top;
            _labelsContainer.Height = 33;
            _labelsContainer.Location = new System.Drawing.Point(0, 0);
            _labelsContainer.Name = "labelsContainer";
            _labelsContainer.RowCount = 1;
            _labelsContainer.RowStyles.Add(new RowStyle(SizeType.Percent, 50f));
            _labelsContainer.TabIndex = 0;
            _labelsContainer.Controls.Add(_totalQtyLabel);
            _labelsContainer.Controls.Add(_indexLabel);
            this.Controls.Add(_labelsContainer);
            _initFinished = true;
            // Runs after both labels exist, so its null guard passes and captions, fonts and texts
            // get set.
            Localize();
        }

        /// <summary>
        /// Свойство Properties. Возвращает информацию о свойствах
        /// </summary>
        public override ArrayList Properties
        {
            get
            {
                ArrayList properties = base.Properties;
                // The cache's properties are appended to the list from the base, so the panel's
                // and the cache's settings travel in one list.
                properties.AddRange(_bovespaDataCache.GetProperties());
                return properties;
            }
        }

        /// <summary>
        /// Обратная связь, выполняет действия при изменении значений полученных свойств
        /// </summary>
        /// <param name="properties">Cвойства</param>
        public override void callBack(ArrayList properties)
        {
            base.callBack(properties);
            // The base handles the list first; the cache then picks its own entries from the same
            // list.
            _bovespaDataCache.ApplyProperties(properties);
        }

        /// <summary>
        /// Выполняет заполнения панели значениями
        /// </summary>
        public override void populate()
        {
            base.populate();
            // Group separators are applied, with the number of decimal digits derived from the
            // quantity itself by CountDigitsDecimalForTotalQty.
            _totalQtyLabel.Caption = NumberFormat.FormatNumberGroupSeparator(_bovespaDataCache.GetTotalQty(), com.TalnoNor.Trading.util.Utils.CountDigitsDecimalForTotalQty((decimal)_bovespaDataCache.GetTotalQty()));
            _indexLabel.Caption = String.Format("{0:N2}", Utils.FormatNumberTruncateDecimal(_bovespaDataCache.GetIndex(), 2));
            // Rows are not updated in place: the grid is reset through Populate and one new row is
            // created per cache item on every call.
            _dataGridViewSortable.Populate();
            foreach (BovespaItem bovespaTableElement in _bovespaDataCache.GetItems())
            {
                BovespaAuctionItem row = new BovespaAuctionItem(bovespaTableElement, _quoteListener);
                _dataGridViewSortable.populateGridElement(row);
            }
            // With an empty cache the no-data text replaces the grid content; when items exist
            // LabelCustom is not touched here.
            if (_bovespaDataCache.GetItems().Count == 0)
            {
                _dataGridViewSortable.LabelCustom = _noDataString;
            }
        }

        /// <summary>
        /// Выполняет локализацию панели
        /// </summary>
        public override void Localize()
        {
            base.Localize();
            // An early return leaves the captions, fonts and the three strings unchanged.
            if (_totalQtyLabel == null || _indexLabel == null)
            {
                return;
            }

            _totalQtyLabel.CaptionLabel = Localizer.getMessage("panel.bovespa.totalQtyLabel.text");
            _indexLabel.CaptionLabel = Localizer.getMessage("panel.bovespa.redutorLabel.text");

            if (_bovespaDataCache != null)
            {
                _totalQtyLabel.Caption = NumberFormat.FormatNumberGroupSeparator(_bovespaDataCache.GetTotalQty(), com.TalnoNor.Trading.util.Utils.CountDigitsDecimalForTotalQty((decimal)_bovespaDataCache.GetTotalQty()));
                // As in populate, the reducer is truncated to 2 decimals before the N2 format is
                // applied.
                _indexLabel.Caption = String.Format("{0:N2}", Utils.FormatNumberTruncateDecimal(_bovespaDataCache.GetIndex(), 2));
            }
            else
            {
                // Without a cache both labels show the same N/A message that _invalidString holds.
                _totalQtyLabel.Caption = _indexLabel.Caption = Localizer.getMessage("general.N_A");
            }
            
            // Fonts are reapplied from the current theme on every Localize call, not only at
            // construction.
            _totalQtyLabel.HeaderFont = _indexLabel.HeaderFont = ThemeManager.Current2().ThemePalette.Font_12px_regular;
            _totalQtyLabel.ValueFont = _indexLabel.ValueFont = ThemeManager.Current2().ThemePalette.Font_17_5px_regular;
            _loadingString = Localizer.getMessage("panel.selector.loading_data");
            _noDataString = Localizer.getMessage("panel.AllPrice.NoData");
            // HandleCustemPaint compares cell labels against this value, so it must match the text
            // the rows show for a missing value.
            _invalidString = Localizer.getMessage("general.N_A");
        }

        /// <summary>
        /// Вызывается, когда необходимо получить имя панели
        /// </summary>
        public override string PanelHeader
        {
            get { return Localizer.getMessage("panel.Ibov"); }
        }

        /// <summary>
        /// ViewName для ключей, по которым хранятся свойства панели
        /// </summary>
        public override string ToString()
        {
            return "Bovespa_panel";
        }

        /// <summary>
        /// Вызывает сохранение данных таблицы
        /// </summary>
        protected override void ShowExportScreen(object sender, EventArgs e)
        {
            List<List<string>> tableFooter = new List<List<string>>();
            // Each footer row has four cells: caption, two blanks, then the raw value in invariant
            // culture, e.g. 1234.5 rather than the grouped, formatted label text.
            tableFooter.Add(new List<string>() { _totalQtyLabel.CaptionLabel, string.Empty, string.Empty, _bovespaDataCache.GetTotalQty().ToString(CultureInfo.InvariantCulture) });
            tableFooter.Add(new List<string>() { _indexLabel.CaptionLabel, string.Empty, string.Empty, _bovespaDataCache.GetIndex().ToString(CultureInfo.InvariantCulture) });
            // Printing is offered only when the print message exists and AllowPrintMenuPoint is
            // set.
            BasePanelExport(GridSourceType.NORMAL_GRID, _dataGridViewSortable, VisName, this, (!Localizer.IsMissing("panel.menu.Print") && AllowPrintMenuPoint), tableFooter);
        }

        /// <summary>
        /// Выставляет грид в состояние загрузки
        /// </summary>
        public void ShowLoading()
        {
            // The grid is reset first, then the loading text is shown in place of rows until
            // populate runs.
            _dataGridViewSortable.Populate();
            _dataGridViewSortable.LabelCustom = _loadingString;
        }

        /// <summary>
        /// Инициализация контекстного меню панели
        /// </summary>
        protected void InitializeMenu()
        {
            BuildPopupMenu(true);
            _renewDataMenu = new ToolStripMenuItem(Localizer.getMessage("panel.Ibov.menu.UpdateFile"));
            _renewDataMenu.Tag = "panel.Ibov.menu.UpdateFile";
            // Runs while the constructor is still building the panel, so _loadingString is
            // filled here before the loading state is shown.
            _loadingString = Localizer.getMessage("panel.selector.loading_data");
            ShowLoading();
            _renewDataMenu.Click += (obj, sender) =>
            {
                // The handler returns at once; UpdateBovespa runs on a thread-pool thread, the
                // same work RenewData performs.
                Task.Run(() =>
                { 
                    _bovespaDataCache.UpdateBovespa();
                });
            };
            // The refresh item is appended after the entries created by BuildPopupMenu, and
            // hotkeys are processed once the menu is complete.
            toolStrip.Items.Add(_renewDataMenu);
            ProcessHotkeysMenu();
        }

        /// <summary>
        /// Событие отрисовки ячейки
        /// </summary>
        /// <param name="gr">контекст для отрисовки</param>
        /// <param name="ev">аргументы события</param>
        private void HandleCustemPaint(Graphics gr, CellPaintEventArgs ev)
        {
            // Проверяем, что таблица использует столбец с ценой.
            if(ev.Column == 5)
            {
                // Without a row there is no label to compare, so default painting is kept.
                if (ev.Row == null)
                {
                    return;
                }
                object lastPrice;
                // Берем значение в столбце Last
                if (ev.Row.getColumnLabel(5, out lastPrice) == _invalidString)
                {

                    // Рисуем
                    gr.DrawString(ev.Cell.Text, ev.Font, ThemeManager.Current2().ThemePalette.TableForeColorBrush, ev.TableRect, ev.stringformat);
                    // Marking the event handled replaces the default painting for that cell; every
                    // other cell keeps the grid's own painting.
                    ev.Handled = true;
                }
            }
        }

        /// <summary>
        /// Запускает в фоне обновление данных с биржи
        /// </summary>
        private void RenewData(object obj, EventArgs sender)
        {
            // Runs the cache refresh on a thread-pool thread so the caller is not blocked.
            Task.Run(() =>
            {
                _bovespaDataCache.UpdateBovespa();
            });
        }

        /// <summary>
        /// Обновляет данные об индексе Bovespa.
        /// </summary>
        private void UpdateBovespa()
        {
            // Unlike RenewData, this calls the cache on the caller's own thread and waits for it
            // to finish.
            _bovespaDataCache.UpdateBovespa();
        }
    }
}
