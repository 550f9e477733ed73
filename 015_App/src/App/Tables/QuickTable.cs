/*
 * Draws a book table of BaseLevelItem rows under a 25-pixel header into an off-screen bitmap kept
 * by a ChartPanelHost, and OnPaint only copies that bitmap to the window. Public setters and mouse
 * handlers change the columns, the first drawn row or the hover state, then set
 * _timer.NeedsRedraw. RedrawPanel is handed to the host as its paint callback and draws the
 * header, the rows and the buy/sell tooltip, in that order. The order of _columns is the draw
 * order, because AdjustColumnsOrder sorts it by DisplayIndex, and every x-offset loop walks it
 * while skipping invisible or hidden columns. The layout round-trips through XML, and rows export
 * to a data table or to a two-sided object grid for a synchronized spreadsheet exporter.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using AccountLookup;
using Bindings2;
using com.TalnoNor.Trading.util;
using Controls2;
using Core2;
using QuickTableControls;
using Resources;
using Scalper;

namespace App.Tables
{
    // The grid's names of shared helpers: the painting registry and GDI copy (Core2.ChartHostRegistry,
    // Assets.NativeGdi: GDI+ where GDI is absent), the menu renderer, the number parser and the column
    // class the column settings screen edits.
    using JalleTor = Core2.ChartHostRegistry;
    using GdiNative = global::Assets.NativeGdi;
    using NumberParser = Utilities.NumberParser;
    using ColumnDefinition = QuickTableControls.QuickTableColumn;
    /// <summary>
    /// A custom-drawn control: state changes here ask for a repaint through _timer.NeedsRedraw, and
    /// rendering goes to the host's bitmap instead of the paint event's Graphics.
    /// </summary>
    [ScreenName("Level2Control")]
    public class QuickTable : Control, IProperty, IBeforeExportColumns, IPropertyProvider, IQuickTableHost, CellBase
    {
        /// <summary>
        /// Height in pixels of the header and of every book row. Row hit testing, the rows-per-page
        /// count and the header hit tests all step by this value.
        /// </summary>
        private const int RowHeight = 25;

        #region private members

        /// <summary>
        /// Holds one column per LevelItemColumn value, created once in InitColumns. After
        /// AdjustColumnsOrder, list order is left-to-right screen order. The indices
        /// GetVisibleColumnIndices and the export methods use are positions in this list.
        /// </summary>
        private readonly List<QuickTableColumn> _columns;
        /// <summary>
        /// Rows in display order. AddItems appends and ClearItems empties; nothing sorts or removes
        /// duplicates, so an item added twice is drawn twice.
        /// </summary>
        private readonly List<BaseLevelItem> _level2Levels;
        private readonly StringFormat _headerCellFormat;
        private readonly StringFormat _bookCellFormat;
        /// <summary>
        /// Maps the column under the cursor on the hovered row to the cells of that row that get a
        /// selection outline. For example, hovering Price outlines both Mp and Price. Columns not
        /// in the map outline nothing.
        /// </summary>
        private readonly Dictionary<LevelItemColumn, List<LevelItemColumn>> _columnBorders;

        private Color _selectionColor;
        private Color _gridLinesColor;
        /// <summary>
        /// Created by the HighlightColor setter; RedrawItems uses it and its width for hover
        /// outlines.
        /// </summary>
        private Pen _selectionPen;
        /// <summary>
        /// Null while the grid color is transparent or empty; every grid-line draw checks for null
        /// and skips.
        /// </summary>
        private Pen _gridPen;
        private Pen _columnResizeSelectedPen;
        private Pen _columnResizePen;
        private Pen _columnSelectionPen;
        private Brush _headerCellBrush;
        private Brush _headerCellTextBrush;

        /// <summary>
        /// Localized tooltip captions, filled by Localize and chosen in RedrawQuickTradingButton by
        /// the Shift state and the stop-limit setting.
        /// </summary>
        private string _strBuyStop;
        private string _strBuyStopLimit;
        private string _strSellStop;
        private string _strSellStopLimit;
        private string _strBuyLimit;
        private string _strSellLimit;

        /// <summary>
        /// Index of the first row drawn, which is the scroll offset. _DrawItemsCountOnPage is the
        /// count of whole rows that fit below the header and is recomputed on resize.
        /// </summary>
        private int _DrawItemsStartPosition;
        private int _DrawItemsCountOnPage;
        private bool _rightToLeftHeader;
        /// <summary>
        /// Set when a column item is clicked in the header menu, so that the menu's next Closing is
        /// cancelled once and the menu stays open.
        /// </summary>
        private bool _cancelCloseRequest;
        /// <summary>
        /// True while the cursor is within 2 px of an inner header column edge. _isResize and
        /// _isDrag are recomputed on each mouse move, and each handler skips its work while the
        /// other mode is active.
        /// </summary>
        private bool _isOverResizeSector;
        private bool _isResize;
        private bool _isDrag;
        /// <summary>
        /// Cursor position from the previous move. Drag and resize deltas are measured from it
        /// before it is overwritten. Point.Empty means no cursor: OnMouseLeave reports (0,0), which
        /// hides the hover row and the tooltip.
        /// </summary>
        private Point _lastMouseMoveLocation;
        /// <summary>
        /// Header drag state: the floating header rectangle and the display index it is over.
        /// ColumnDragState.None means no drag has started.
        /// </summary>
        private ColumnDragState _resizeAction;
        /// <summary>
        /// Key stored by SetModifierKeys. Only an exact Keys.Shift switches the tooltip to
        /// stop-order captions.
        /// </summary>
        private Keys _lastMouseKeyPressed;
        /// <summary>
        /// Header column under the cursor, chosen by TrackColumnUnderCursor. A drag or resize acts
        /// on this column, and it stays fixed during the gesture because tracking is skipped then.
        /// </summary>
        private QuickTableColumn _lastMouseActionColumn;
        /// <summary>
        /// The first and last visible columns, set by RefreshColumnWidths. Their outer edges are
        /// not resize handles, and the last one gets no right divider in the header.
        /// </summary>
        private QuickTableColumn _firstResizableColumn;
        private QuickTableColumn _lastResizableColumn;

        /// <summary>
        /// Header right-click menu: one checkable item per column, then a separator, a reset item
        /// and a settings item.
        /// </summary>
        private readonly ChartActionToolStrip _itemsMenu;
        private readonly ToolStripMenuItem _resetToDefaultMenuItem;
        private readonly ToolStripMenuItem _columnSettingsMenuItem;
        /// <summary>
        /// Panel host that owns the off-screen bitmap and its size, the redraw flag and the paint
        /// and refresh callbacks.
        /// </summary>
        private readonly ChartPanelHost _timer;
        private readonly string _guid;

        /// <summary>
        /// When true, right-click menus are suppressed, the trading tooltip is drawn, and the
        /// cursor changes over OrderLevelItem rows.
        /// </summary>
        private bool _level2Enabled;
        private bool _useShiftHints;
        /// <summary>
        /// Menu shown on right-click below the header. It is assigned from outside, and OnMouseDown
        /// calls Show on it without a null check.
        /// </summary>
        private ChartActionToolStrip _itemContextMenu;
        private CellBorderStyle2 _bordersType;
        /// <summary>
        /// Row under the cursor, set by UpdateHoveredItem and read by the row outlines, the tooltip
        /// and the cursor choice.
        /// </summary>
        private BaseLevelItem _TooltippedItem;

        #endregion

        #region public members

        /// <summary>
        /// Raised for each visible cell after its background is filled. A handler that sets Handled
        /// stops the default text draw, and it can draw into the supplied Graphics itself.
        /// </summary>
        public event EventHandler<TableDrawEventArgs> CellPainting;

        /// <summary>
        /// Raised only when a column is toggled from the header menu, with its type and new
        /// visibility. The SetColumn methods do not raise it.
        /// </summary>
        public event EventHandler<TableRowEventArgs> ColumnVisibilityChanged;

        /// <summary>
        /// Raised after a resize drag changes two neighbouring widths. It carries both columns'
        /// widths after RefreshColumnWidths has rescaled them.
        /// </summary>
        public event EventHandler<TableColumnEventArgs> ColumnSizeChanged;

        /// <summary>
        /// Raised after a header drag drops a column on another display index, once MoveColumn has
        /// already reordered the columns.
        /// </summary>
        public event EventHandler<TableSelectionEventArgs> ColumnDisplayIndexChanged;

        /// <summary>
        /// The settings and reset menu items only raise ColumnSettingsClick and ColumnResetClick;
        /// the table itself changes nothing for them.
        /// </summary>
        public event EventHandler ColumnSettingsClick;

        public event EventHandler ColumnResetClick;

        public string Guid => _guid;

        #region Properties

        public Color GridColor
        {
            get { return _gridLinesColor; }
            // Each assignment replaces the pen. Transparent or Empty sets the pen to null, which
            // turns grid lines off everywhere.
            set
            {
                _gridLinesColor = value;

                if (_gridLinesColor == Color.Transparent || _gridLinesColor == Color.Empty)
                {
                    _gridPen = null;
                }
                else
                {
                    _gridPen = new Pen(_gridLinesColor);
                }
            }
        }

        public Color HighlightColor
        {
            get { return _selectionColor; }
            // Builds the pen for hover cell outlines. The color also goes to the DataTableResult
            // from GetExportDataTable.
            set
            {
                _selectionColor = value;
                _selectionPen = new Pen(_selectionColor);
            }
        }

        public bool Level2Enabled
        {
            get { return _level2Enabled; }
            set { _level2Enabled = value; }
        }

        public bool UseShiftHints
        {
            get { return _useShiftHints; }
            set { _useShiftHints = value; }
        }

        public bool ReverseColumnOrder
        {
            get { return _rightToLeftHeader; }
            // When set, _columns is sorted by DisplayIndex in descending order, so the lowest
            // display index is drawn rightmost, and cell text alignment flips to match.
            set
            {
                _rightToLeftHeader = value;
                // Far, which is right-aligned in left-to-right text, is used normally, and Near is
                // used when the order is reversed.
                _bookCellFormat.Alignment = _rightToLeftHeader ? StringAlignment.Near : StringAlignment.Far;
                AdjustColumnsOrder();
                _timer.NeedsRedraw = true;
            }
        }

        /// <summary>
        /// Largest first-row index that still fills the page. For example, 40 rows with 15 per page
        /// gives 25. When all rows fit, the value is 0.
        /// </summary>
        public int MaxScrollOffset
        {
            get { return Math.Max(0, _level2Levels.Count - _DrawItemsCountOnPage); }
        }

        public double PrimaryValue
        {
            // Price of the first row that is a LevelItem; other BaseLevelItem kinds are skipped.
            // First throws InvalidOperationException when no such row exists, so callers need at
            // least one LevelItem.
            get { return ((LevelItem)_level2Levels.First(item => item is LevelItem)).Price; }
        }

        /// <summary>
        /// null - not available
        /// </summary>
        public double? PrimaryValueOrNull
        {
            // Has the same precondition as PrimaryValue: at least one LevelItem row must exist.
            // The null comes only from that row's PriceDecimal.
            get { return ((LevelItem)_level2Levels.First(item => item is LevelItem)).PriceDecimal; }
        }

        public ChartActionToolStrip ItemMenu
        {
            get { return _itemContextMenu; }
            set { _itemContextMenu = value; }
        }

        public CellBorderStyle2 CellBorder
        {
            get { return _bordersType; }
            set { _bordersType = value; }
        }

        public BaseLevelItem HoveredItem
        {
            get { return _TooltippedItem; }
            private set { _TooltippedItem = value; }
        }

        #endregion

        #region public methods

        /// <summary>
        /// Builds a "table" element with a DefaultFont child. The font attributes are written only
        /// when Font is set: size as a current-culture number, style and unit as integer enum
        /// values. With isCommon, each column's Element is appended in current _columns order, and
        /// LoadLayout matches these back by their Name attribute.
        /// </summary>
        public XmlNode SaveLayout(bool isCommon)
        {
            var res = global::Charting.SettingsXmlStore.XmlDocumentProvider.CreateElement("table");

            var fontNode = global::Charting.SettingsXmlStore.XmlDocumentProvider.CreateElement("DefaultFont");
            if (Font != null)
            {
                fontNode.SetAttribute("FontFamily", Font.FontFamily.Name);
                fontNode.SetAttribute("Size", Font.Size.ToString());
                fontNode.SetAttribute("Style", ((int)Font.Style).ToString());
                fontNode.SetAttribute("Unit", ((int)Font.Unit).ToString());
            }

            res.AppendChild(fontNode);

            if (isCommon)
            {
                var columnsNode = global::Charting.SettingsXmlStore.XmlDocumentProvider.CreateElement("columns");
                res.AppendChild(columnsNode);
                for (int i = 0; i < _columns.Count; i++)
                {
                    columnsNode.AppendChild(_columns[i].Element);
                }
            }

            return res;
        }

        /// <summary>
        /// Reads only the first DefaultFont child and the first columns child. Any exception, such
        /// as a Style that is not an integer, is logged, and the rest of the layout, including the
        /// column settings, is not applied.
        /// </summary>
        public void LoadLayout(XmlNode value)
        {
            try
            {
                var xmlDefaultFont = value.SelectNodes("DefaultFont")[0];
                // The font is replaced only when FontFamily, Size and Style are all present.
                // Otherwise the current font stays.
                if (xmlDefaultFont != null && xmlDefaultFont.Attributes.Count > 0 
                    && xmlDefaultFont.Attributes["FontFamily"] != null
                    && xmlDefaultFont.Attributes["Size"] != null
                    && xmlDefaultFont.Attributes["Style"] != null)
                {
                    var fontSizeVar = 0.0;
                    var fontName = xmlDefaultFont.Attributes["FontFamily"].Value;
                    var fontSize = 8.0;
                    // A Size the parser rejects leaves the default of 8.0.
                    if (NumberParser.TryParseDouble(xmlDefaultFont.Attributes["Size"].Value, ref fontSizeVar))
                    {
                        fontSize = fontSizeVar;
                    }
                    var fontStyle = (FontStyle)int.Parse(xmlDefaultFont.Attributes["Style"].Value);

                    // Unit is optional. A missing or unparsable Unit keeps Point because of the
                    // local catch, so layouts written without it still load.
                    var fontUnit = GraphicsUnit.Point;
                    try
                    {
                        if (xmlDefaultFont.Attributes["Unit"] != null)
                        {
                            fontUnit = (GraphicsUnit)int.Parse(xmlDefaultFont.Attributes["Unit"].Value);
                        }
                    }
                    catch
                    {
                    }

                    Font = new Font(fontName, (float)fontSize, fontStyle, fontUnit);
                }

                // Each column element is matched to an existing column by the descriptor Name of
                // the column's type, and the element is assigned to that column's Element. Unknown
                // names are ignored, and columns absent from the XML keep their current settings.
                var xmlColumnsParams = value.SelectNodes("columns")[0];
                if (xmlColumnsParams != null)
                {
                    foreach (var xmlChildNode in xmlColumnsParams.ChildNodes.OfType<XmlElement>())
                    {
                        var name = xmlChildNode.GetAttribute("Name");
                        var column = _columns.FirstOrDefault(column1 => EnumHelper.EnumText.GetDescriptor<LevelItemColumn, ColumnDescriptor>(column1.Type).Name == name);
                        if (column != null)
                        {
                            column.Element = xmlChildNode;
                        }
                    }
                }

                // After the elements are applied, the columns are re-sorted by DisplayIndex and
                // the widths are rescaled to the control width before a redraw.
                AdjustColumnsOrder();
                RefreshColumnWidths();
                _timer.NeedsRedraw = true;
            }
            catch (Exception e)
            {
                Utils.LogException(e);
            }
        }

        public ArrayList Properties => new ArrayList();

        /// <summary>
        /// A new list in the current draw order, which can differ from DisplayIndex order when
        /// ReverseColumnOrder is set.
        /// </summary>
        public List<ColumnDefinition> Columns => _columns.OfType<ColumnDefinition>().ToList();

        /// <summary>
        /// While set, every AddItems call pushes a full export to it. It is stopped and cleared
        /// when an export throws and when the control is disposed.
        /// </summary>
        public IExcelSyncExporter SynhrExcelExporter { get; set; }

        /// <summary>
        /// Positions in _columns that the synchronized export uses. If it is null while an exporter
        /// is set, the export throws and the exporter is stopped.
        /// </summary>
        public List<int> VisibleColumnsForExcelSynchronization { get; set; }
        /// <summary>
        /// The other side of the book. When it is a QuickTable, its rows fill the left half of
        /// GetExportExcelData's grid.
        /// </summary>
        public IQuickTableHost AssignedTable { get; set; }

        #endregion

        #region Init

        public QuickTable()
        {
            // Order matters: columns exist before the header menu is built from them, and pens,
            // brushes and captions exist before the panel host is created and registered with
            // RedrawPanel as its paint callback.
            _columns = new List<QuickTableColumn>();
            _level2Levels = new List<BaseLevelItem>();
            _headerCellFormat = new StringFormat
            {
                Alignment = StringAlignment.Center,
                LineAlignment = StringAlignment.Center,
                Trimming = StringTrimming.EllipsisCharacter,
                FormatFlags = StringFormatFlags.NoWrap
            };
            _bookCellFormat = new StringFormat
            {
                Alignment = StringAlignment.Far,
                LineAlignment = StringAlignment.Center,
                Trimming = StringTrimming.EllipsisCharacter,
                FormatFlags = StringFormatFlags.NoWrap
            };
            _columnBorders = new Dictionary<LevelItemColumn, List<LevelItemColumn>>
            {
                {LevelItemColumn.Mp, new List<LevelItemColumn> {LevelItemColumn.Mp}},
                {LevelItemColumn.Price, new List<LevelItemColumn> {LevelItemColumn.Mp, LevelItemColumn.Price}},
                {LevelItemColumn.E, new List<LevelItemColumn>() {LevelItemColumn.Mp, LevelItemColumn.E}}
            };
            // Empty means no cursor has been seen yet, so no row is hovered and no tooltip is
            // drawn.
            _lastMouseMoveLocation = Point.Empty;
            _resizeAction = ColumnDragState.None;

            _itemsMenu = new ChartActionToolStrip();
            _resetToDefaultMenuItem = new ToolStripMenuItem();
            _columnSettingsMenuItem = new ToolStripMenuItem();
            _guid = GuidFactory.NewGuid();

            // ResizeRedraw repaints the whole control on resize. OnPaint then copies the host
            // bitmap, which OnResize has already resized.
            DoubleBuffered = true;
            ResizeRedraw = true;

            InitColumns();
            InitItemsMenu();

            ThemeChanged();
            Localize();

            _timer = new ChartPanelHost(this);
            _timer.PaintCallback = new PaintHandler(RedrawPanel);
            _timer.RefreshCallback = new RefreshHandler(RequestRefresh);
            ChartPanelHost.Register(_timer);
        }

        #endregion

        #region Working with themes and localizations

        /// <summary>
        /// Rebuilds the header brushes and the three dashed pens from theme colors; the plain
        /// resize outline pen stays dark gray whatever the theme. It does not request a redraw, so
        /// callers need to trigger one.
        /// </summary>
        public void ThemeChanged()
        {
            _headerCellBrush = new SolidBrush(AppContext2.Instance.ThemeColors.Colors.TableHeaderBackColor);
            _headerCellTextBrush = new SolidBrush(AppContext2.Instance.ThemeColors.Colors.TableHeaderForeColor);
            _columnResizeSelectedPen = new Pen(AppContext2.Instance.ThemeColors.Colors.QuickTable_ColumnResizeActiveColor)
            {
                Width = 2,
                DashStyle = System.Drawing.Drawing2D.DashStyle.Dash,
            };
            _columnResizePen = new Pen(Color.DarkGray)
            {
                Width = 1,
                DashStyle = System.Drawing.Drawing2D.DashStyle.Dash,
            };
            _columnSelectionPen = new Pen(AppContext2.Instance.ThemeColors.Colors.QuickTable_ColumnResizeActiveColor)
            {
                Width = 1,
                DashStyle = System.Drawing.Drawing2D.DashStyle.Dash,
            };
        }

        /// <summary>
        /// Refreshes the tooltip captions, each column's header text and the menu captions. Only
        /// menu items whose Tag holds a column take a column header; the reset and settings items
        /// get their own keys.
        /// </summary>
        public void Localize()
        {
            _strBuyStop = global::Charting.Localization2.Translate("chart.quickTrading.Buy stop");
            _strBuyStopLimit = global::Charting.Localization2.Translate("chart.quickTrading.Buy stop limit");
            _strSellStop = global::Charting.Localization2.Translate("chart.quickTrading.Sell stop");
            _strSellStopLimit = global::Charting.Localization2.Translate("chart.quickTrading.Sell stop limit");
            _strBuyLimit = global::Charting.Localization2.Translate("chart.quickTrading.Buy limit");
            _strSellLimit = global::Charting.Localization2.Translate("chart.quickTrading.Sell limit");

            foreach (var column in _columns)
            {
                column.Localize();
            }

            foreach (var menuItem in _itemsMenu.Items.OfType<ToolStripMenuItem>())
            {
                var column = menuItem.Tag as QuickTableColumn;

                if (column != null)
                {
                    menuItem.Text = column.HeaderText;
                }
            }

            _resetToDefaultMenuItem.Text = global::Charting.Localization2.Translate("panel.menu.resetToDefault");
            _columnSettingsMenuItem.Text = global::Charting.Localization2.Translate("panel.menu.ColumnsManager");
        }

        #endregion

        #region Management

        /// <summary>
        /// An unknown type is ignored, but a redraw is still requested.
        /// </summary>
        public void SetColumnHeader(LevelItemColumn type, string text)
        {
            var column = _columns.FirstOrDefault(col => col.Type == type);
            if (column != null)
            {
                column.HeaderText = text;
            }
            _timer.NeedsRedraw = true;
        }

        /// <summary>
        /// Hidden is separate from Visible: hidden columns are skipped in drawing and also made
        /// unavailable in the header menu the next time it opens. Widths are not rescaled here.
        /// </summary>
        public void SetColumnHidden(LevelItemColumn type, bool isHidden)
        {
            var column = _columns.FirstOrDefault(col => col.Type == type);
            if (column != null)
            {
                column.Hidden = isHidden;
            }
            _timer.NeedsRedraw = true;
        }

        /// <summary>
        /// Unlike the header and width setters, this one rescales the visible widths so the
        /// remaining columns again span the control width.
        /// </summary>
        public void SetColumnVisible(LevelItemColumn type, bool isVisible)
        {
            var column = _columns.FirstOrDefault(col => col.Type == type);
            if (column != null)
            {
                column.Visible = isVisible;
            }
            RefreshColumnWidths();
            _timer.NeedsRedraw = true;
        }

        /// <summary>
        /// Sets the raw width without rescaling, so the total can differ from the control width
        /// until the next RefreshColumnWidths (a resize, a visibility change or a layout load).
        /// </summary>
        public void SetColumnWidth(LevelItemColumn type, int width)
        {
            var column = _columns.FirstOrDefault(col => col.Type == type);
            if (column != null)
            {
                column.Width = width;
            }
            _timer.NeedsRedraw = true;
        }

        /// <summary>
        /// Closes the gap left by the moved column, then places it. Display indices are used as
        /// positions in the sorted list, so they must run 0..n-1 without gaps or the list access
        /// throws. Example: moving index 1 to 3 sets the columns at 2 and 3 to 1 and 2, then the
        /// moved column to 3.
        /// </summary>
        public void MoveColumn(LevelItemColumn type, int newDisplayIndex)
        {
            var chosenColumn = _columns.FirstOrDefault(col => col.Type == type);

            if (chosenColumn == null)
                return;

            // Sorted by display index including hidden and invisible columns, so positions count
            // every column.
            var orderedColumnsInOrederWithoutHidden = _columns.OrderBy(col => col.DisplayIndex).ToList();

            int originalIndex = chosenColumn.DisplayIndex;
            int newIndex = newDisplayIndex;

            if(originalIndex < newIndex)
            {
                for (int i = originalIndex + 1; i <= newIndex; i++)
                {
                    orderedColumnsInOrederWithoutHidden[i].DisplayIndex = i - 1;
                }
            }
            else
            {
                // Moving left, for example 3 to 1, pushes the columns at 1 and 2 to 2 and 3.
                for (int i = newIndex; i < originalIndex; i++)
                {
                    orderedColumnsInOrederWithoutHidden[i].DisplayIndex = i + 1;
                }
            }
            chosenColumn.DisplayIndex = newDisplayIndex;

            // Re-sorts _columns so the draw order follows the new indices; widths are unchanged.
            AdjustColumnsOrder();

            _timer.NeedsRedraw = true;
        }

        /// <summary>
        /// The value is not clamped; MaxScrollOffset gives the upper bound. A value at or past the
        /// row count draws no rows and matches no hover row.
        /// </summary>
        public void SetFirstItemIndex(int value)
        {
            _DrawItemsStartPosition = value;
            _timer.NeedsRedraw = true;
        }

        public void ResetAllColumns()
        {
            // Each column runs its own Refresh, then the visible widths are rescaled to the
            // control width.
            _columns.ForEach(column => column.Refresh());
            RefreshColumnWidths();
            _timer.NeedsRedraw = true;
        }

        /// <summary>
        /// Appends and never replaces; to show a fresh book, call ClearItems first. A null list
        /// adds nothing but still requests a redraw and, with an exporter set, a full synchronized
        /// export.
        /// </summary>
        public void AddItems(List<BaseLevelItem> items)
        {
            if (items != null)
            {
                _level2Levels.AddRange(items);
            }

            _timer.NeedsRedraw = true;

            if (SynhrExcelExporter != null)
            {
                SynhrExportToExel();
            }
        }

        public void ClearItems()
        {
            _level2Levels.Clear();
            // Drops the hover reference so that the tooltip and outlines do not use a removed row.
            HoveredItem = null;
            _timer.NeedsRedraw = true;
        }

        public void SetModifierKeys(Keys KeysPressed, bool keyDown)
        {
            // On key up the stored key becomes None, whichever key was released. Redraw is
            // requested only when Level2Enabled, the only mode in which the key changes the
            // tooltip.
            _lastMouseKeyPressed = keyDown ? KeysPressed : Keys.None;

            if (Level2Enabled)
            {
                _timer.NeedsRedraw = true;
            }
        }

        #endregion

        #endregion

        #region IProperty

        public void callBack(ArrayList properties)
        {
        }

        /// <summary>
        /// Copies display index, visibility and colors from each column matched by type. Width,
        /// header text and the hidden flag are not taken. Then the columns are re-sorted and
        /// rescaled.
        /// </summary>
        public void ApplyColumns(List<ColumnDefinition> columns)
        {
            var columns2 = columns.OfType<QuickTableColumn>().ToList();
            foreach (var columnParam in columns2)
            {
                var column = _columns.FirstOrDefault(col => col.Type == columnParam.Type);
                if (column != null)
                {
                    column.DisplayIndex = columnParam.DisplayIndex;
                    column.Visible = columnParam.Visible;
                    column.BackColor = columnParam.BackColor;
                    column.ForeColor = columnParam.ForeColor;
                }
            }
            AdjustColumnsOrder();
            RefreshColumnWidths();
            _timer.NeedsRedraw = true;
        }

        public void BeforeApplyNewColumns()
        {

        }

        public void AfterApplyNewColumns()
        {

        }

        #endregion IProperty

        #region Events overrides

        /// <summary>
        /// Draws nothing itself: it selects the host's prepared bitmap into a temporary memory DC
        /// and copies it onto the window with SRCCOPY. The memory DC is deleted and the window HDC
        /// is released each time. base.OnPaint is not called, so Paint event handlers are not
        /// raised.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            var g = e.Graphics;
            var dc = g.GetHdc();
            var doubleBufferContext = JalleTor.CreateCompatibleDC(dc);
            GdiNative.SelectObject(doubleBufferContext, _timer.BitmapHandle);

            JalleTor.BitBlt(dc, 0, 0, Width, Height, doubleBufferContext, 0, 0, JalleTor.TernaryRasterOperations.SRCCOPY);
            JalleTor.DeleteDC(doubleBufferContext);
            g.ReleaseHdc(dc);
        }

        /// <summary>
        /// Recomputes rows per page, rescales the visible widths proportionally to the new width,
        /// then resizes the host's bitmap before asking for a redraw.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);

            AdjustDisplayItemsCountOnPage();
            RefreshColumnWidths();

            _timer.SetSize(this.Width, this.Height);
            _timer.NeedsRedraw = true;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            OnMouseMoveHandler(e);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            // A synthetic event at (0,0) with no button equals Point.Empty, so it clears the hover
            // row, column tracking and tooltip, and the drag and resize flags drop because no
            // button is down.
            OnMouseMoveHandler(new MouseEventArgs(MouseButtons.None, 0, 0, 0, 0));
        }

        /// <summary>
        /// Handles only right clicks, and none while Level2Enabled. The top 25 pixels open the
        /// column menu, and anything below opens ItemMenu. Left-button drags are handled through
        /// mouse moves.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (Level2Enabled)
            {
                return;
            }
            if (e.Button == MouseButtons.Right)
            {
                var headerRect = new Rectangle(0, 0, Width, 25);

                if (headerRect.Contains(e.Location))
                {
                    _itemsMenu.Show(PointToScreen(e.Location));
                }
                else
                {
                    ItemMenu.Show(PointToScreen(e.Location));
                }
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            OnMouseUpHandler(e);
        }

        /// <summary>
        /// Stops the synchronized exporter and unregisters the panel host before base disposal, so
        /// no export or host callback runs after that.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (SynhrExcelExporter != null)
            {
                SynhrExcelExporter.Stop();
                SynhrExcelExporter = null;
            }

            if (_timer != null)
            {
                ChartPanelHost.Unregister(_timer);
                _timer.Dispose();
            }

            base.Dispose(disposing);
        }

        #endregion

        #region Draw mehtods

        /// <summary>
        /// Creates one column per enum value in enum order, so the initial list positions follow
        /// the enum until a layout or ApplyColumns sets display indices.
        /// </summary>
        private void InitColumns()
        {
            foreach (LevelItemColumn columnType in Enum.GetValues(typeof(LevelItemColumn)))
            {
                var column = new QuickTableColumn(columnType);
                _columns.Add(column);
            }
        }

        /// <summary>
        /// Each column item carries its column in Tag. Localize, Opening and ItemClicked rely on
        /// this to tell column items apart from the untagged reset and settings items.
        /// </summary>
        private void InitItemsMenu()
        {
            _itemsMenu.Renderer = App.Runtime.ThemedMenuRenderer.Instance;
            _itemsMenu.Opening += HeaderContextMenu_Opening;
            _itemsMenu.Closing += HeaderContextMenu_Closing;
            _itemsMenu.ItemClicked += HeaderContextMenu_ItemClicked;

            foreach (QuickTableColumn column in _columns)
            {
                var menuItem = new ToolStripMenuItem
                {
                    Available = !column.Hidden,
                    Checked = column.Visible,
                    Tag = column
                };

                _itemsMenu.Items.Add(menuItem);
            }

            _itemsMenu.Items.Add(new ToolStripSeparator());
            _itemsMenu.Items.Add(_resetToDefaultMenuItem);
            _itemsMenu.Items.Add(_columnSettingsMenuItem);
        }

        /// <summary>
        /// The order is significant: the header comes first, then the rows, and the tooltip last so
        /// that it is drawn over the cells.
        /// </summary>
        private void RedrawPanel(Graphics graphics)
        {
            graphics.Clear(BackColor);
            RedrawHeader(graphics);
            RedrawItems(graphics);
            RedrawQuickTradingButton(graphics);
        }

        /// <summary>
        /// Pass one lays out the visible columns from x 0. It draws each header cell and records
        /// the active column's rectangle and, during a drag, the rectangle of the slot under the
        /// floating header. Pass two draws the drag overlay or the resize guide from those
        /// rectangles.
        /// </summary>
        private void RedrawHeader(Graphics graphics)
        {
            var headerCellBrush = _headerCellBrush;
            var headerCellTextBrush = _headerCellTextBrush;
            var headerCellFont = Font;
            var gridLinesPen = _gridPen;
            int xOffset = 0;
            var columns = _columns;
            var resizedColumn = _lastMouseActionColumn;
            Rectangle resizedColumnRectangle = Rectangle.Empty;
            ColumnDragState dragState = _resizeAction;
            Rectangle draggableColumnRectangle = Rectangle.Empty;

            // Fills the full width first, so the area right of the last column also gets the
            // header color.
            graphics.FillRectangle(headerCellBrush, new Rectangle(0, 0, Width, RowHeight));

            for (int i = 0; i < columns.Count; i++)
            {
                if (!columns[i].Visible || columns[i].Hidden)
                {
                    continue;
                }

                var cellRectangle = new Rectangle(xOffset, 0, columns[i].Width, RowHeight);
                graphics.FillRectangle(headerCellBrush, cellRectangle);
                // The divider is inset by the pen width so it stays inside the cell; the last
                // visible column gets none.
                if (gridLinesPen != null && columns[i] != _lastResizableColumn)
                {
                    graphics.DrawLine(gridLinesPen, cellRectangle.Right - (int)gridLinesPen.Width, 0, cellRectangle.Right - (int)gridLinesPen.Width, cellRectangle.Bottom);
                }
                ComboBoxHelper.DrawString(graphics, columns[i].HeaderText, headerCellFont, headerCellTextBrush,
                    cellRectangle, _headerCellFormat);

                if (columns[i] == resizedColumn)
                {
                    resizedColumnRectangle = cellRectangle;
                }

                if (_isDrag && ColumnDragState.NotEqual(dragState, ColumnDragState.None))
                {
                    if (columns[i].DisplayIndex == dragState.HoveredColumnDisplayIndex)
                    {
                        draggableColumnRectangle = cellRectangle;
                    }
                }

                xOffset += columns[i].Width;
            }

            // The overlay is drawn only when the active column is visible in the header this pass.
            if (resizedColumn != null && resizedColumnRectangle != Rectangle.Empty)
            {
                if (_isDrag && ColumnDragState.NotEqual(dragState, ColumnDragState.None))
                {
                    // needDrawInfo is true once the floating header is over another slot. Then its
                    // outline uses the selection pen and a full-height insertion line marks the
                    // drop edge. Over its own slot, only a gray dashed outline is drawn.
                    bool needDrawInfo = (dragState.HoveredColumnDisplayIndex != resizedColumn.DisplayIndex);
                    Pen columnSelectPen = needDrawInfo ? _columnSelectionPen : _columnResizePen;

                    // The floating rectangle is filled with the header color first, so it covers
                    // the cells beneath it, and is then outlined and labelled with the dragged
                    // column's text.
                    graphics.FillRectangle(headerCellBrush, dragState.DraggableColumnRectangle);
                    if (columnSelectPen != null)
                    {
                        var draggableColumnRect = dragState.DraggableColumnRectangle;
                        draggableColumnRect.Width -= (int)columnSelectPen.Width;
                        draggableColumnRect.Height -= (int)columnSelectPen.Width;
                        graphics.DrawRectangle(columnSelectPen, draggableColumnRect);
                        if (needDrawInfo)
                        {
                            if (draggableColumnRectangle != Rectangle.Empty)
                            {
                                // When the target has a lower display index than the dragged
                                // column, the line goes at the target's right edge (inset by the
                                // pen width); otherwise it goes at the target's left edge.
                                int x = dragState.HoveredColumnDisplayIndex < resizedColumn.DisplayIndex
                                    ? draggableColumnRectangle.Right - (int)columnSelectPen.Width
                                    : draggableColumnRectangle.X;
                                graphics.DrawLine(columnSelectPen, x, 0, x, Height);
                            }
                        }
                    }
                    ComboBoxHelper.DrawString(graphics, resizedColumn.HeaderText, headerCellFont,
                        headerCellTextBrush,
                        dragState.DraggableColumnRectangle, _headerCellFormat);
                }
                else if (_isResize)
                {
                    // The first column's only handle is its right edge, and the last column's is
                    // its left edge. For a middle column, the edge the cursor is at or past wins.
                    // For example, with a span of 100–180, a cursor at 99 puts the line at 100 and
                    // a cursor at 181 puts it at 180.
                    int x;
                    if (_firstResizableColumn == resizedColumn)
                    {
                        x = resizedColumnRectangle.Right;
                    }
                    else if (_lastResizableColumn == resizedColumn)
                    {
                        x = resizedColumnRectangle.X;
                    }
                    else
                    {
                        x = _lastMouseMoveLocation.X <= resizedColumnRectangle.X
                            ? resizedColumnRectangle.X
                            : resizedColumnRectangle.Right;
                    }

                    graphics.DrawLine(_columnResizeSelectedPen, x, 0, x, Height);
                }
            }
        }

        /// <summary>
        /// Draws rows downward from _DrawItemsStartPosition, one per RowHeight under the header.
        /// For each visible cell it fills the background, raises CellPainting, draws the text
        /// unless the event was handled, outlines the hover cells and draws grid lines per
        /// CellBorder.
        /// </summary>
        private void RedrawItems(Graphics graphics)
        {
            int yOffset = RowHeight;
            int finalBookItemIndex = _DrawItemsStartPosition;
            var lMouseCursor = _lastMouseMoveLocation;
            var itemsColumns = _columns;
            var textFormat = _bookCellFormat;
            var bordersType = CellBorder;
            var gridPen = _gridPen;

            // Works on a copy of the list, so the loop bounds stay fixed for the whole pass.
            List<BaseLevelItem> summItems = new List<BaseLevelItem>(_level2Levels);

            for (int i = finalBookItemIndex; i < summItems.Count; i++)
            {
                int xOffset = 0;

                var item = summItems[i];

                List<LevelItemColumn> borders;
                // Only the hovered row gets outlined cells, chosen through _columnBorders by the
                // column under the cursor.
                if (HoveredItem == item)
                {
                    borders = GetColumnBorderTypes(lMouseCursor);
                }
                else
                {
                    borders = new List<LevelItemColumn>();
                }

                for (int j = 0; j < itemsColumns.Count; j++)
                {
                    var column = itemsColumns[j];

                    if (!column.Visible || column.Hidden)
                    {
                        continue;
                    }

                    var cellRectangle = new Rectangle(xOffset, yOffset, column.Width, RowHeight);
                    // Text is padded 7 px on each side: an 80 px column at x 0 gets text from x 7
                    // with a width of 66.
                    var cellTextRectangle = new Rectangle(xOffset + 7, yOffset, column.Width - 14, RowHeight);

                    if (i >= summItems.Count)
                        return;

                    string itemText = GetCellText(item, column.Type);

                    // The item's own brush wins, and the column brush is the fallback. A null
                    // result leaves the cleared background showing.
                    Brush backBrush = item.GetColumnBackBrush(column.Type) ?? column.ForeBrush;

                    if (backBrush != null)
                    {
                        graphics.FillRectangle(backBrush, cellRectangle);
                    }

                    TableDrawEventArgs cellEventArgs = new TableDrawEventArgs(item, column.Type, cellRectangle, cellTextRectangle,
                        graphics, itemText, textFormat);
                    CellPainting?.Invoke(this, cellEventArgs);

                    Brush textBrush = item.GetColumnTextBrush(column.Type) ?? column.BackBrush;

                    if (!cellEventArgs.Handled && textBrush != null)
                    {
                        ComboBoxHelper.DrawString(graphics,
                            itemText, Font, textBrush,
                            cellTextRectangle, textFormat);
                    }

                    if (borders.Contains(column.Type))
                    {
                        Rectangle borderRectange = cellRectangle;
                        // The outline is shrunk by the pen width so its right and bottom lines
                        // stay inside the cell.
                        borderRectange.Width -= (int)_selectionPen.Width;
                        borderRectange.Height -= (int)_selectionPen.Width;

                        graphics.DrawRectangle(_selectionPen, borderRectange);
                    }

                    // Each cell draws its bottom line (Horizontal), its right line (Vertical) or
                    // both (Cross), inset by the pen width. The top line is added only on the
                    // first drawn row and the left line only on the column at x 0, so shared edges
                    // are drawn once.
                    if (gridPen != null && bordersType != CellBorderStyle2.None)
                    {
                        int px = (int)gridPen.Width;
                        switch (bordersType)
                        {
                            case CellBorderStyle2.Horizontal:
                                if (i == finalBookItemIndex)
                                {
                                    graphics.DrawLine(gridPen, cellRectangle.Left, cellRectangle.Top,
                                        cellRectangle.Right - px, cellRectangle.Top);
                                }
                                graphics.DrawLine(gridPen, cellRectangle.Left, cellRectangle.Bottom - px,
                                    cellRectangle.Right - px, cellRectangle.Bottom - px);
                                break;
                            case CellBorderStyle2.Vertical:
                                if (xOffset == 0)
                                {
                                    graphics.DrawLine(gridPen, cellRectangle.X, cellRectangle.Y,
                                        cellRectangle.X, cellRectangle.Bottom - px);
                                }
                                graphics.DrawLine(gridPen, cellRectangle.Right - px, cellRectangle.Top,
                                    cellRectangle.Right - px, cellRectangle.Bottom - px);
                                break;
                            case CellBorderStyle2.Cross:
                                if (i == finalBookItemIndex)
                                {
                                    graphics.DrawLine(gridPen, cellRectangle.Left, cellRectangle.Top,
                                        cellRectangle.Right - px, cellRectangle.Top);
                                }
                                graphics.DrawLine(gridPen, cellRectangle.Left, cellRectangle.Bottom - px,
                                    cellRectangle.Right - px, cellRectangle.Bottom - px);
                                if (xOffset == 0)
                                {
                                    graphics.DrawLine(gridPen, cellRectangle.X, cellRectangle.Y,
                                        cellRectangle.X, cellRectangle.Bottom - px);
                                }
                                graphics.DrawLine(gridPen, cellRectangle.Right - px, cellRectangle.Top,
                                    cellRectangle.Right - px, cellRectangle.Bottom - px);
                                break;
                        }
                    }

                    xOffset += column.Width;
                }

                yOffset += RowHeight;

                // The row that crosses the bottom edge is drawn clipped before the loop stops. For
                // example, a height of 110 draws rows at y 25, 50, 75 and a partial row at 100,
                // then yOffset 125 ends the loop.
                if (yOffset > this.Height)
                    break;
            }
        }

        private void RedrawQuickTradingButton(Graphics graphics)
        {
            // The tooltip is skipped when trading is off, in read-only mode, with no hovered row,
            // or once the cursor has left.
            if (!Level2Enabled || Utils.IsReadOnlyMode)
            {
                return;
            }

            var lastLevel = HoveredItem;
            var lastMouseLocation = _lastMouseMoveLocation;

            if (lastLevel == null || lastMouseLocation == Point.Empty)
            {
                return;
            }

            string text;
            string text2;

            // Only Shift held alone, with UseShiftHints on, switches to the stop captions, which
            // become the stop-limit captions when Utils.UseStopLimitOrders is set. Every other
            // case shows the limit captions.
            if (_lastMouseKeyPressed == Keys.Shift && UseShiftHints)
            {
                if (Utils.UseStopLimitOrders)
                {
                    text = _strBuyStopLimit;
                    text2 = _strSellStopLimit;
                }
                else
                {
                    text = _strBuyStop;
                    text2 = _strSellStop;
                }
            }
            else
            {
                text = _strBuyLimit;
                text2 = _strSellLimit;
            }

            ScalperControl.DrawBuySellTooltip(graphics, text, text2, lastMouseLocation, Width);
        }

        #endregion

        #region Mouse actions

        /// <summary>
        /// Order matters: drag and resize measure from the previous location and act on the column
        /// found on the previous move, so they run before the location and column tracking are
        /// updated. The cursor shape then follows the new hover and resize state.
        /// </summary>
        private void OnMouseMoveHandler(MouseEventArgs e)
        {
            DragTableActionHandler(e);
            ResizeTableActionHandler(e);

            _lastMouseMoveLocation = e.Location;
            UpdateHoveredItem();
            TrackColumnUnderCursor();
            TrackTableActions();

            _timer.NeedsRedraw = true;
        }

        /// <summary>
        /// A left-button move while a header column was under the cursor, and not on a resize edge,
        /// is a drag. Once a drag starts, the column stays set because tracking is skipped while it
        /// runs.
        /// </summary>
        private void DragTableActionHandler(MouseEventArgs e)
        {
            if (_isResize || _isOverResizeSector)
            {
                return;
            }

            _isDrag = _lastMouseActionColumn != null && e.Button == MouseButtons.Left;
            if (_isDrag)
            {
                ResizeByDrug(_lastMouseMoveLocation, e.Location);
            }
        }

        /// <summary>
        /// A drop counts only when the floating header ended over another display index. MoveColumn
        /// reorders the columns and the event then reports the new index. Any left-button release
        /// during a drag resets the drag state.
        /// </summary>
        private void OnMouseUpHandler(MouseEventArgs e)
        {
            if (!_isDrag || e.Button != MouseButtons.Left)
            {
                return;
            }

            var lastMouseActionColumn = _lastMouseActionColumn;
            var dragState = _resizeAction;
            if (lastMouseActionColumn != null
                && ColumnDragState.NotEqual(dragState, ColumnDragState.None)
                && lastMouseActionColumn.DisplayIndex != dragState.HoveredColumnDisplayIndex)
            {
                MoveColumn(lastMouseActionColumn.Type, dragState.HoveredColumnDisplayIndex);
                ColumnDisplayIndexChanged?.Invoke(this,
                    new TableSelectionEventArgs(lastMouseActionColumn.Type,
                        dragState.HoveredColumnDisplayIndex));
            }
            _isDrag = false;
            _resizeAction = ColumnDragState.None;
        }

        private void ResizeTableActionHandler(MouseEventArgs e)
        {
            if (_isDrag)
            {
                return;
            }

            // A resize needs the left button, a tracked column and the cursor on one of that
            // column's inner edges.
            _isResize = _lastMouseActionColumn != null && _isOverResizeSector && e.Button == MouseButtons.Left;
            if (_isResize)
            {
                ResizeByMove(_lastMouseMoveLocation, e.Location);
            }
        }

        /// <summary>
        /// Counts whole rows below the header: a height of 110 gives (110 - 25) / 25 = 3.
        /// </summary>
        private void AdjustDisplayItemsCountOnPage()
        {
            int height = Height - RowHeight;
            _DrawItemsCountOnPage = height / RowHeight;
        }

        /// <summary>
        /// Scales visible widths so their sum roughly equals the control width, each at least 10
        /// px; rounding and the floor can leave the sum a few pixels off. Example: widths 100 and
        /// 50 in a 300 px control give a ratio of 2 and widths of 200 and 100. Hidden and invisible
        /// columns keep their widths.
        /// </summary>
        public void RefreshColumnWidths()
        {
            var visColumns = _columns.Where(c => !c.Hidden && c.Visible).ToList();

            if (visColumns.Count == 0)
            {
                _firstResizableColumn = _lastResizableColumn = null;
                return;
            }

            // The first and last visible columns are recorded even when the width is not yet
            // positive, because resize-edge tests need them.
            _firstResizableColumn = visColumns.FirstOrDefault();
            _lastResizableColumn = visColumns.LastOrDefault();

            double tableWidth = Width;

            if (tableWidth <= 0)
                return;

            int visColumnWidths = visColumns.Sum(col => col.Width);

            double aspectRatio = 1;
            if (visColumnWidths > 0)
            {
                aspectRatio = tableWidth / visColumnWidths;
            }

            foreach (var column in visColumns)
            {
                column.Width = Math.Max(10, (int)Math.Round(column.Width * aspectRatio));
            }
        }

        /// <summary>
        /// Maps the cursor's y to a row: the k-th drawn row spans RowHeight*(k+1) to
        /// RowHeight*(k+2), both ends inclusive, so a boundary pixel picks the upper row. Example:
        /// start 0 and y 60 skips the 25–50 row and matches 50–75, which is item 1.
        /// </summary>
        public void UpdateHoveredItem()
        {
            var lastMouseLocation = _lastMouseMoveLocation;
            if (lastMouseLocation != Point.Empty)
            {
                if (lastMouseLocation.Y <= RowHeight)
                {
                    HoveredItem = null;
                }
                else
                {
                    int ymin = RowHeight;
                    int ymax = ymin + RowHeight;

                    var itemsList = _level2Levels;
                    for (int i = _DrawItemsStartPosition; i < itemsList.Count; i++)
                    {
                        if (lastMouseLocation.Y >= ymin && lastMouseLocation.Y <= ymax)
                        {
                            HoveredItem = itemsList[i];
                            return;
                        }

                        ymin += RowHeight;
                        ymax += RowHeight;
                    }
                }
            }
            else
            {
                HoveredItem = null;
            }
        }

        /// <summary>
        /// Works only in the header. It takes the first visible column whose span, widened by 2 px
        /// on each side, contains x. Example: columns at 0–100 and 100–180 with x 101 picks the
        /// first column, and its right edge at 100 lies within 2 px, so it is a resize edge.
        /// </summary>
        private void TrackColumnUnderCursor()
        {
            if (_isDrag || _isResize)
            {
                return;
            }

            var lastMouseLocation = _lastMouseMoveLocation;
            if (lastMouseLocation == Point.Empty || lastMouseLocation.Y > RowHeight)
            {
                _lastMouseActionColumn = null;
                _isOverResizeSector = false;
                return;
            }

            QuickTableColumn column = null;
            bool overResizeRegion = false;
            int xOffset = 0;
            for (int i = 0; i < _columns.Count; i++)
            {
                var columnInfo = _columns[i];
                if (columnInfo.Visible && !columnInfo.Hidden)
                {
                    if (lastMouseLocation.X >= xOffset - 2 &&
                        lastMouseLocation.X <= xOffset + columnInfo.Width + 2)
                    {
                        column = columnInfo;
                        // The left edge counts as a handle except on the first column, and the
                        // right edge except on the last.
                        overResizeRegion =
                            (xOffset >= lastMouseLocation.X - 2 && xOffset <= lastMouseLocation.X + 2 &&
                             column != _firstResizableColumn)
                            || (xOffset + columnInfo.Width >= lastMouseLocation.X - 2 &&
                                xOffset + columnInfo.Width <= lastMouseLocation.X + 2 &&
                                column != _lastResizableColumn);
                        break;
                    }

                    xOffset += columnInfo.Width;
                }
            }
            _lastMouseActionColumn = column;
            _isOverResizeSector = overResizeRegion;
        }

        private void TrackTableActions()
        {
            // The cursor takes the first match in priority order: the trading cursor over order
            // rows when trading is on, then the split cursor on a resize edge, then the default.
            if (Level2Enabled && HoveredItem is OrderLevelItem)
            {
                Cursor = ScalperControl.ButtonsCursor;
            }
            else if (_isOverResizeSector)
            {
                Cursor = Cursors.VSplit;
            }
            else
            {
                Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Finds the neighbour that gives up width and moves both widths by the mouse delta, each
        /// floored at 10. The change applies only when both widths actually change, then everything
        /// is rescaled to the control width. Example: widths 100 and 80 with the cursor moving from
        /// 100 to 110 give 110 and 70.
        /// </summary>
        private void ResizeByMove(Point prevLocation, Point newLocation)
        {
            var resizedColumn = _lastMouseActionColumn;
            QuickTableColumn rightColumn = null;
            bool isLeftResize = false;
            int xOffset = 0;

            for (int i = 0; i < _columns.Count; i++)
            {
                var column = _columns[i];
                if (column.Visible && !column.Hidden)
                {
                    if (column == resizedColumn)
                    {
                        // The left neighbour is used, with the delta mirrored, only when the
                        // previous x sits exactly on the column's left offset; otherwise the next
                        // visible column to the right is used.
                        int xVector = (prevLocation.X == xOffset) ? -1 : 1;
                        isLeftResize = (xVector < 0);

                        for (int j = i + xVector; (xVector < 0) ? j >= 0 : j < _columns.Count; j += xVector)
                        {
                            var lastCol = _columns[j];
                            if (lastCol.Visible && !lastCol.Hidden)
                            {
                                rightColumn = _columns[j];
                                break;
                            }
                        }
                        break;
                    }
                }
            }

            if (resizedColumn != null && rightColumn != null)
            {
                int delta = (isLeftResize)
                    ? prevLocation.X - newLocation.X
                    : newLocation.X - prevLocation.X;

                int oldWidthValue = resizedColumn.Width;
                int rightColumnOldWidthValue = rightColumn.Width;

                int newWidthValue = Math.Max(resizedColumn.Width + delta, 10);
                int rightColumnNewWidthValue = Math.Max(rightColumn.Width - delta, 10);

                if (newWidthValue != oldWidthValue && rightColumnNewWidthValue != rightColumnOldWidthValue)
                {
                    resizedColumn.Width = newWidthValue;
                    rightColumn.Width = rightColumnNewWidthValue;

                    RefreshColumnWidths();

                    ColumnSizeChanged?.Invoke(this, new TableColumnEventArgs(
                        resizedColumn.Type, resizedColumn.Width, rightColumn.Type, rightColumn.Width));
                }
            }
        }

        /// <summary>
        /// The first move of a drag builds the state from the column's display index and its header
        /// rectangle. Later moves shift the floating rectangle by the horizontal mouse delta and
        /// recompute the display index it is over.
        /// </summary>
        private void ResizeByDrug(Point prevLocation, Point newLocation)
        {
            var draggedColumn = _lastMouseActionColumn;
            var dragState = _resizeAction;
            Rectangle draggedColumnRect = Rectangle.Empty;
            var xOffset = 0;
            for (int i = 0; i < _columns.Count; i++)
            {
                var columnInfo = _columns[i];
                if (columnInfo.Visible && !columnInfo.Hidden)
                {
                    var columnRect = new Rectangle(xOffset, 0, columnInfo.Width, RowHeight);
                    if (columnInfo == draggedColumn)
                    {
                        draggedColumnRect = columnRect;
                        break;
                    }

                    xOffset += columnInfo.Width;
                }
            }

            if (ColumnDragState.NotEqual(dragState, ColumnDragState.None))
            {
                var draggableColumnRect = dragState.DraggableColumnRectangle;
                draggableColumnRect.X += newLocation.X - prevLocation.X;
                dragState.DraggableColumnRectangle = draggableColumnRect;
                dragState.HoveredColumnDisplayIndex = CalcColumnDisplayIndexOnMouse(dragState);
            }
            else
            {
                dragState = new ColumnDragState(draggedColumn.DisplayIndex, draggedColumnRect);
            }

            _resizeAction = dragState;
        }

        /// <summary>
        /// Edges are inclusive, so an x on a boundary picks the left column. For mapped types the
        /// stored list itself is returned, which callers only read.
        /// </summary>
        private List<LevelItemColumn> GetColumnBorderTypes(Point lastMouseMoveLocation)
        {
            int xOffset = 0;
            for (int j = 0; j < _columns.Count; j++)
            {
                var column = _columns[j];

                if (!column.Visible || column.Hidden)
                {
                    continue;
                }

                if (lastMouseMoveLocation.X >= xOffset && lastMouseMoveLocation.X <= xOffset + column.Width)
                {
                    List<LevelItemColumn> need;
                    if (!_columnBorders.TryGetValue(column.Type, out need))
                    {
                        need = new List<LevelItemColumn>();
                    }
                    return need;
                }

                xOffset += column.Width;
            }

            return new List<LevelItemColumn>();
        }

        /// <summary>
        /// List.Sort is not stable, so columns with equal display indices can change places between
        /// sorts.
        /// </summary>
        private void AdjustColumnsOrder()
        {
            if (ReverseColumnOrder)
            {
                _columns.Sort((a, b) => b.DisplayIndex.CompareTo(a.DisplayIndex));
            }
            else
            {
                _columns.Sort((a, b) => a.DisplayIndex.CompareTo(b.DisplayIndex));
            }
        }

        /// <summary>
        /// Callable from any thread: off the UI thread it re-posts itself with BeginInvoke and
        /// returns. On the UI thread, Refresh repaints at once, which runs the bitmap copy in
        /// OnPaint.
        /// </summary>
        public void RequestRefresh()
        {
            if (InvokeRequired)
            {
                BeginInvoke(new RefreshHandler(RequestRefresh));
                return;
            }
            Refresh();
        }

        #endregion

        #region Context menu actions

        /// <summary>
        /// The items are resynchronised on each opening because SetColumnHidden, SetColumnVisible,
        /// ApplyColumns and LoadLayout change columns without touching the menu.
        /// </summary>
        private void HeaderContextMenu_Opening(object sender, CancelEventArgs e)
        {
            foreach (var item in _itemsMenu.Items.OfType<ToolStripMenuItem>())
            {
                var column = item.Tag as QuickTableColumn;
                if (column != null)
                {
                    item.Available = !column.Hidden;
                    item.Checked = column.Visible;
                }
            }
        }

        private void HeaderContextMenu_Closing(object sender, ToolStripDropDownClosingEventArgs e)
        {
            // Cancels only the first close after a column toggle, then clears the flag so the next
            // close goes through.
            if (_cancelCloseRequest)
            {
                e.Cancel = true;
                _cancelCloseRequest = false;
            }
        }

        /// <summary>
        /// A column item toggles its check mark and the column's visibility, rescales the widths,
        /// redraws and raises ColumnVisibilityChanged, and the close is cancelled so that more
        /// columns can be toggled. The reset and settings items only raise their events.
        /// </summary>
        private void HeaderContextMenu_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            var menuItem = e.ClickedItem as ToolStripMenuItem;
            if (menuItem != null)
            {
                var column = menuItem.Tag as QuickTableColumn;

                if (column != null)
                {
                    _cancelCloseRequest = true;
                    menuItem.Checked = !menuItem.Checked;
                    column.Visible = menuItem.Checked;
                    RefreshColumnWidths();
                    _timer.NeedsRedraw = true;
                    ColumnVisibilityChanged?.Invoke(this, new TableRowEventArgs(column.Type, column.Visible));

                    return;
                }
            }

            if (menuItem == _resetToDefaultMenuItem)
            {
                ColumnResetClick?.Invoke(this, EventArgs.Empty);
            }
            else if (menuItem == _columnSettingsMenuItem)
            {
                ColumnSettingsClick?.Invoke(this, EventArgs.Empty);
            }
        }

        #endregion

        #region QT export

        public void BeforeExportColumns()
        {
        }

        /// <summary>
        /// Maps each column type to one text property of the row; a type with no case gives an
        /// empty string.
        /// </summary>
        private static string GetCellText(BaseLevelItem level2Item, LevelItemColumn itemParam)
        {
            string itemText;

            switch (itemParam)
            {
                case LevelItemColumn.Qty:
                    itemText = level2Item.SizeStr;
                    break;

                case LevelItemColumn.Price:
                    itemText = level2Item.Price;
                    break;

                case LevelItemColumn.Mp:
                    itemText = level2Item.MMID;
                    break;

                case LevelItemColumn.V:
                    itemText = level2Item.Add;
                    break;

                case LevelItemColumn.N:
                    itemText = level2Item.Bid;
                    break;

                case LevelItemColumn.E:
                    itemText = level2Item.Update;
                    break;

                case LevelItemColumn.U:
                    itemText = level2Item.Upd;
                    break;
                case LevelItemColumn.AVG:
                    itemText = level2Item.Avg;
                    break;
                case LevelItemColumn.B:
                    itemText = level2Item.BQty;
                    break;
                case LevelItemColumn.A:
                    itemText = level2Item.AQty;
                    break;
                case LevelItemColumn.D:
                    itemText = level2Item.Delta;
                    break;
                case LevelItemColumn.P:
                    itemText = level2Item.PS;
                    break;
                case LevelItemColumn.Extra:
                    itemText = level2Item.ExtraText;
                    break;
                default:
                    return string.Empty;
            }

            return itemText;
        }

        /// <summary>
        /// Builds a grid of strings and header texts. Without AssignedTable it holds only this
        /// table's rows under a header row. With AssignedTable it has 2n+1 columns: the assigned
        /// table's rows in columns 0..n-1, column n left null, and this table's rows in n+1..2n.
        /// Both sides start from the top, so the shorter side leaves nulls below.
        /// </summary>
        public object[,] GetExportExcelData(List<int> exportedColumns,
            Dictionary<int, Type> typesOfColumns = null)
        {
            QuickTable assignedTableAsLevel2 = AssignedTable as QuickTable;

            List<object[]> forBitRows = new List<object[]>();
            List<object[]> forAskRows = new List<object[]>();

            object[] headerRow = new object[exportedColumns.Count];
            for (int i = 0; i < exportedColumns.Count; i++)
            {
                // Header texts come from this table's columns at the given positions, and the same
                // header row heads both sides.
                headerRow[i] = _columns[exportedColumns[i]].HeaderText;
            }

            object[] Header = headerRow;

            var ColumnsTable = _columns;
            for (int i = 0; i < 2; ++i)
            {
                List<BaseLevelItem> tableItems = null;
                if (i == 0)
                {
                    tableItems = _level2Levels;
                }
                else
                {
                    // If AssignedTable is not a QuickTable there are no rows for that side, but
                    // the grid keeps its 2n+1 width with only the header on the left.
                    tableItems = assignedTableAsLevel2?._level2Levels;
                    if (tableItems == null)
                        break;

                    // Runs only once the assigned table's rows exist, and appends one empty row
                    // after this table's rows.
                    forBitRows.Add(new object[exportedColumns.Count]);
                }

                for (int j = 0; j < tableItems.Count; j++)
                {
                    if (tableItems[j] != null)
                    {
                        headerRow = new object[exportedColumns.Count];

                        for (int k = 0; k < exportedColumns.Count; k++)
                        {
                            if (tableItems[j] != null)
                            {
                                var column = ColumnsTable[exportedColumns[k]];
                                // Rows from the assigned table are read through this table's
                                // column positions and types as well.
                                headerRow[k] = GetCellText(tableItems[j], column.Type);
                            }
                        }
                        if (i == 0)
                            forBitRows.Add(headerRow);
                        else
                            forAskRows.Add(headerRow);
                    }
                }
            }

            forBitRows.Insert(0, Header);

            if (AssignedTable != null)
                forAskRows.Insert(0, Header);

            // The assigned side's width. The value -1 without an assigned table makes the left
            // loop empty and starts this table's columns at 0.
            int forAskRowIndex = AssignedTable != null ? forAskRows[0].Length : -1;

            int maxRowsCount = Math.Max(forBitRows.Count, forAskRows.Count);

            int columnsCount = AssignedTable != null ? exportedColumns.Count * 2 + 1 : exportedColumns.Count;

            object[,] result = new object[Math.Max(forBitRows.Count, forAskRows.Count), columnsCount];

            for (int i = 0; i < maxRowsCount; i++)
            {
                if (i < forAskRows.Count)
                    for (int j = 0; j < forAskRowIndex; j++)
                        result[i, j] = forAskRows[i][j];

                // Example with n = 2 and an assigned table: the grid is 5 wide, the assigned row
                // fills 0–1, column 2 stays null, and this table's row fills 3–4.
                if (i < forBitRows.Count)
                    for (int j = forAskRowIndex + 1; j < columnsCount; j++)
                        result[i, j] = forBitRows[i][j - (forAskRowIndex + 1)];
            }

            return result;
        }

        /// <summary>
        /// Defaults to the visible column positions. Each row that is not null becomes one list of
        /// cell texts, and reverseRows flips the row order after the list is built; the headers are
        /// never reversed.
        /// </summary>
        public DataTableResult GetExportDataTable(List<int> visibleColumns = null, bool reverseRows = false)
        {
            if (visibleColumns == null)
            {
                visibleColumns = GetVisibleColumnIndices();
            }

            // visibleColumns index _columns in its own order, as GetVisibleColumnIndices gives them.
            List<QuickTableColumn> columnsView = _columns.ToList();

            List<string> headers = new List<string>();
            List<DataGridViewContentAlignment> alignments = new List<DataGridViewContentAlignment>();
            for (int i = 0; i < visibleColumns.Count; i++)
            {
                headers.Add(columnsView[visibleColumns[i]].HeaderText);
            }

            List<List<string>> data = new List<List<string>>();
            var levels = _level2Levels;

            for (int i = 0; i < levels.Count; i++)
            {
                if (levels[i] != null)
                {
                    List<string> row = new List<string>();

                    for (int j = 0; j < visibleColumns.Count; j++)
                    {
                        var column = columnsView[visibleColumns[j]];
                        row.Add(GetCellText(levels[i], column.Type));
                    }

                    data.Add(row);
                }
            }
            if (reverseRows)
                data.Reverse();

            return new DataTableResult(data, alignments, headers, visibleColumns, HighlightColor, new List<string>());
        }

        #endregion

        #region Protected methods

        /// <summary>
        /// Excel synhronization method
        /// </summary>
        private void SynhrExportToExel()
        {
            // Any failure, including a null VisibleColumnsForExcelSynchronization, is logged, and
            // the exporter is stopped and dropped, so later AddItems calls no longer export.
            try
            {
                Dictionary<int, System.Type> typeParams = new Dictionary<int, System.Type>();
                object[,] dataValue = GetExportExcelData(VisibleColumnsForExcelSynchronization, typeParams);
                SynhrExcelExporter.UpdateData(dataValue, typeParams);
            }
            catch (Exception e)
            {
                Utils.LogException(e, "An error occured during synhronizing with excel. Synhronization will be removed");

                if (SynhrExcelExporter != null)
                {
                    SynhrExcelExporter.Stop();
                    SynhrExcelExporter = null;
                }
            }
        }

        /// <summary>
        /// Returns positions in the current _columns order, not display indices. For example,
        /// columns [A, hidden B, C] give [0, 2]. These positions index _columns in the export
        /// methods.
        /// </summary>
        public List<int> GetVisibleColumnIndices()
        {
            List<int> visibleColumns = new List<int>();
            for (int i = 0; i < _columns.Count; i++)
            {
                if (_columns[i].Visible && !_columns[i].Hidden)
                {
                    visibleColumns.Add(i);
                }
            }

            return visibleColumns;
        }

        /// <summary>
        /// Method for getting coliumn index in which cursor stopped on draging book columns to other places
        /// </summary>
        /// <param name="info">Current drag state of the dragged column</param>
        /// <returns>The index of column on witch mouse stoped</returns>
        private int CalcColumnDisplayIndexOnMouse(ColumnDragState info)
        {
            // The centre of the floating header decides the target. For example, an 80 px header
            // at x 130 has its centre at 170, which matches a column spanning 100–180. Past all
            // columns, the previous target is kept.
            int xOrigin = info.DraggableColumnRectangle.X + info.DraggableColumnRectangle.Width / 2;
            int xOffset = 0;
            for (int i = 0; i < _columns.Count; i++)
            {
                var column = _columns[i];
                if (column.Visible && !column.Hidden)
                {
                    if (xOrigin >= xOffset && xOrigin <= xOffset + column.Width)
                    {
                        return column.DisplayIndex;
                    }

                    xOffset += column.Width;
                }
            }

            return info.HoveredColumnDisplayIndex;
        }

        #endregion

    }
}
