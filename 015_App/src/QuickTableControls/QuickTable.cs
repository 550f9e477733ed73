/*
 * Holds part of a table control that shows one row per item and one column per column descriptor
 * of a bound table item, and draws them through a view host that calls back into this control to
 * paint and refresh. BindTable sets the bound item, clears rows and builds the columns from the
 * item's column parameters, then derives the update columns, the display order and the column
 * menu; RefreshColumns later reapplies visibility from the same parameters and runs those last
 * steps in the same order. Rows are kept both in a list and in a dictionary keyed by item id, and
 * counting and trimming lock the dictionary. Colour properties rebuild a cached pen or brush on
 * each set, a shared theme timer drives a fade counter, and Dispose detaches handlers and releases
 * the view, the columns and the menus.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Accounts;
using AccountSelection;
using App.Panels;
using com.TalnoNor.Trading.controls;
using Controls2;
using Core2;
using Instruments2;
using Menus2;
using Resources;
using Shared2;
using TableAlerts;
using App.Shared;
using TableColumn = QuickTableControls.QuickTableColumn;
using Alert = OrderTypes.Alert;
using DisplayMode = QuickTableControls.TableSelectionMode;

namespace QuickTableControls
{
	[ScreenNameAttribute("QuickTable")]
	public partial class QuickTable : Control, IThemeable, IPropertyProvider, IRefreshable, IAssignableTable, IQuickTableHost, IQuickTableSource, CellBase, ICommandHandler<QuickTableCommand>, IChartQuantityHost
	{
		/// <summary>
		/// Passes straight through to the view; while the view is null the getter reports false and
		/// the setter drops the value.
		/// </summary>
		public bool ShowGridLines
		{
			get
			{
				if (tableView != null)
				{
					return tableView.GridLinesVisible;
				}
				return false;
			}
			set
			{
				if (tableView != null)
				{
					tableView.GridLinesVisible = value;
				}
			}
		}

		public bool disableColoringMode_columnProperty
		{
			get
			{
				return disableColoring;
			}
			set
			{
				disableColoring = value;
			}
		}

		/// <summary>
		/// Hands out the live dictionary, so callers that change it change this control's settings;
		/// the setter swaps the whole dictionary.
		/// </summary>
		public Dictionary<string, ColumnSetting> ColumnSettingsByName
		{
			get
			{
				return columnSettings;
			}
			set
			{
				columnSettings = value;
			}
		}

		/// <summary>
		/// Set in the constructor from GuidFactory; the setter is private to this class.
		/// </summary>
		public string Guid
		{
			get
			{
				return guid;
			}
			private set
			{
				guid = value;
			}
		}

		public bool AllowTotal
		{
			get
			{
				return allowTotal;
			}
			set
			{
				allowTotal = value;
			}
		}

		/// <summary>
		/// Backed by the isTopAligned field, so ShowTotals and that flag are the same value.
		/// </summary>
		public bool ShowTotals
		{
			get
			{
				return isTopAligned;
			}
			set
			{
				isTopAligned = value;
			}
		}

		/// <summary>
		/// Counts every dictionary entry, active or not, and reads Count without the lock that
		/// ActiveRowCount takes.
		/// </summary>
		public int RowCount => rowsByItemId.Count;

		public int ActiveRowCount
		{
			get
			{
				// When the bound item is not a TableItemBase every row counts; otherwise only rows
				// whose item is a TableItemBase with IsActive set count. Three rows with a null
				// item, an inactive item and an active item give 1.
				if (!(tableItem is TableItemBase))
				{
					return rowsByItemId.Count;
				}
				int num = 0;
				List<TableRow> list;
				// Copies the values under the lock so the loop runs on a snapshot, and other code
				// taking the same lock can change the dictionary while counting goes on.
				lock (rowsByItemId)
				{
					list = rowsByItemId.Values.ToList();
				}
				foreach (TableRow row in list)
				{
					if (row != null && row.Item != null)
					{
						TableItemBase itemBase = row.Item as TableItemBase;
						if (itemBase != null && itemBase.IsActive)
						{
							num++;
						}
					}
				}
				return num;
			}
		}

		public int RowHeight
		{
			get
			{
				return rowHeight;
			}
			set
			{
				// While autoHeaderHeight is on, set values are ignored and OnFontChanged derives
				// the height from the font instead.
				if (!autoHeaderHeight)
				{
					rowHeight = value;
				}
			}
		}

		protected override void OnFontChanged(EventArgs e)
		{
			base.OnFontChanged(e);
			try
			{
				// Height is the font's line height rounded up plus 11: a 14.3 pixel line gives 15
				// + 11 = 26.
				if (autoHeaderHeight)
				{
					rowHeight = (int)Math.Ceiling(Font.GetHeight()) + 11;
				}
			}
			catch
			{
				// If reading the font height throws, fall back to 25, the constructor default.
				rowHeight = 25;
			}
			// Runs whether or not the height changed, so the visible row count follows the new
			// font.
			RecalculateVisibleRows();
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public DisplayMode DisplayMode
		{
			get
			{
				return selectionMode;
			}
			set
			{
				selectionMode = value;
			}
		}

		/// <summary>
		/// Returns the live list in display order, the same list MaxRowCount trims.
		/// </summary>
		public List<TableRow> Rows => rows;

		public bool HeaderVisible
		{
			get
			{
				return showHeader;
			}
			set
			{
				showHeader = value;
			}
		}

		public List<QuickTableColumn> tableColumns => columns;

		/// <summary>
		/// tableColumns above exposes the live list, while Columns returns a new copy on each call,
		/// so changes to that copy do not reach the table.
		/// </summary>
		public List<TableColumn> Columns => columns.ToList();

		public void SortColumns()
		{
			// Rebuilds displayOrderColumns from scratch as a copy ordered by ColumnComparer; the
			// bound column list keeps its index order.
			displayOrderColumns.Clear();
			displayOrderColumns.AddRange(tableColumns.ToArray());
			displayOrderColumns.Sort(new ColumnComparer());
		}

		public event EventHandler<EventArgs> ResetRequested;

		private void OnResetMenuItemClick(object sender, EventArgs e)
		{
			// Reloads column state and raises ResetRequested before asking the parent panel to
			// reset; the menu is hidden even when no parent panel is set.
			RefreshColumns();
			if (ParentApplicationPanelNew != null)
			{
				ParentApplicationPanelNew.ResetToDefaults();
			}
			columnMenu.Hide();
		}

		public void RefreshColumns(bool triggerEvent = true)
		{
			// Renumbers DisplayIndex to each column's list position, which undoes any reordering,
			// and reloads Visible and Hidden from the bound item; formula columns and columns
			// without parameters keep their flags.
			for (int i = 0; i < tableColumns.Count; i++)
			{
				tableColumns[i].DisplayIndex = i;
				if (!tableColumns[i].IsFormulaColumn)
				{
					ColumnParams columnParams = tableItem?.GetColumnParams(i);
					if (columnParams != null)
					{
						tableColumns[i].Visible = columnParams.IsShown;
						tableColumns[i].Hidden = columnParams.Hidden;
					}
				}
			}
			// Pass false to refresh without raising ResetRequested.
			if (triggerEvent)
			{
				ResetRequested?.Invoke(this, new EventArgs());
			}
			// Update columns and display order are recomputed from the new indices and flags
			// before the menu is rebuilt and a repaint is asked for.
			CollectUpdateColumns();
			SortColumns();
			RebuildColumnMenu();
			RequestRepaint();
		}

		public bool ColoringRowsEnabled
		{
			get
			{
				// True only when the stored flag is set, the localizer does not hide the row
				// colouring setting and the app is not read-only; the setter stores just the flag,
				// so the getter can read false right after being set true.
				return coloringRows && !Localizer.IsHidden("PanelSettingsScreen.Coloring rows") && !com.TalnoNor.Trading.util.Utils.IsReadOnlyMode;
			}
			set
			{
				coloringRows = value;
			}
		}

		public bool IsLiveUpdating
		{
			get
			{
				return liveUpdating;
			}
			set
			{
				liveUpdating = value;
				// Switching live updating off does the catch-up work; switching it on only stores
				// the flag.
				if (!liveUpdating)
				{
					// Replaces any earlier AfterRefresh handler so the view scrolls to the current
					// row after its next refresh.
					tableView.AfterRefresh = new RefreshHandler(ScrollToCurrent);
					tableView.NeedsRedraw = true;
					isDirty = true;
					PruneStaleKeys();
					// A resort is queued as a background job only when a sort column is set and
					// there are rows.
					if (SortColumnIndex != -1 && rows.Count > 0)
					{
						com.TalnoNor.Trading.util.Utils.QueueJob(new Charting.WorkItem(new WaitCallback(SortRowsAsync), null));
					}
					IDisposable[] array = null;
					// The pending list is copied and cleared under its lock, so the low-priority
					// job disposes its own array while new items can still be added.
					lock (pendingDisposables)
					{
						if (pendingDisposables.Count > 0)
						{
							array = pendingDisposables.ToArray();
							pendingDisposables.Clear();
						}
					}
					if (array != null)
					{
						com.TalnoNor.Trading.util.Utils.QueueLowPriorityJob(new Charting.WorkItem(new WaitCallback(DisposeAll), array));
					}
				}
			}
		}

		public int MaxRowCount
		{
			get
			{
				return maxRowCount;
			}
			set
			{
				maxRowCount = value;
				// A limit of zero or less means no trimming. With a limit of 3 and a count of 5,
				// the loop runs twice, each time removing the last modifiable row from both the
				// dictionary and the list.
				int num = CountRowsOfKind(RowKind.LastRow);
				if (maxRowCount > 0 && num > maxRowCount)
				{
					lock (rowsByItemId)
					{
						while (num > maxRowCount)
						{
							TableRow lastModifiableRow = LastSelectedRow;
							rowsByItemId.Remove(lastModifiableRow.Item.ItemId);
							rows.Remove(lastModifiableRow);
							num--;
						}
					}
				}
			}
		}

		private TableRow FirstSelectedRow
		{
			get
			{
				// Returns the first row from the top whose IsModifiable is set, or null when none
				// is.
				for (int i = 0; i < rows.Count; i++)
				{
					if (rows[i].IsModifiable)
					{
						return rows[i];
					}
				}
				return null;
			}
		}

		private TableRow LastSelectedRow
		{
			get
			{
				// Scans from the bottom for the last modifiable row, or null when none is;
				// MaxRowCount trims with it.
				for (int num = rows.Count - 1; num >= 0; num--)
				{
					if (rows[num].IsModifiable)
					{
						return rows[num];
					}
				}
				return null;
			}
		}

		public void MarkColumnsDirty()
		{
			// These three only raise flags on the view and do not paint anything themselves.
			tableView.ColumnsDirty = true;
		}

		public void MarkRowsDirty()
		{
			tableView.RowsDirty = true;
		}

		public void RequestRepaint()
		{
			if (tableView != null)
			{
				tableView.NeedsRedraw = true;
			}
		}

		public bool IsInteractive
		{
			get
			{
				return interactive;
			}
			set
			{
				// Acts only on a real change: hover follows the new value, the idle tick counter
				// restarts, and switching interaction off measures the column widths.
				if (interactive != value)
				{
					IsHoverActive = value;
					interactive = value;
					idleTicks = 0;
					if (!interactive)
					{
						MeasureColumnsWidth();
					}
				}
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Color SeparatorColor
		{
			get
			{
				return separatorColor;
			}
			// Each colour setter below stores the colour and builds a new pen or brush from it,
			// which is the object kept for drawing with that colour.
			set
			{
				separatorColor = value;
				separatorPen = new Pen(separatorColor);
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Color HeaderBackColor
		{
			get
			{
				return headerBackColor;
			}
			set
			{
				headerBackColor = value;
				headerBackBrush = new SolidBrush(headerBackColor);
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Color AlternateRowBackColor
		{
			get
			{
				return alternateRowBackColor;
			}
			set
			{
				alternateRowBackColor = value;
				alternateRowBackBrush = new SolidBrush(alternateRowBackColor);
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Color HoverBackColor
		{
			get
			{
				return hoverBackColor;
			}
			set
			{
				hoverBackColor = value;
				hoverBackBrush = new SolidBrush(hoverBackColor);
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Color FooterBackColor
		{
			get
			{
				return footerBackColor;
			}
			set
			{
				footerBackColor = value;
				footerBackBrush = new SolidBrush(footerBackColor);
			}
		}

		public Color TotalRowBackColor
		{
			get
			{
				return totalRowBackColor;
			}
			set
			{
				totalRowBackColor = value;
				totalRowBackBrush = new SolidBrush(totalRowBackColor);
			}
		}

		public Color FocusRectangleColor
		{
			get
			{
				return focusRectangleColor;
			}
			set
			{
				focusRectangleColor = value;
				// The focus pen is made through BrushFactory and drawn dashed.
				focusRectanglePen = BrushFactory.CreatePen(focusRectangleColor);
				focusRectanglePen.DashStyle = DashStyle.Dash;
			}
		}

		public int GetBorderWidth()
		{
			// Returns the scrollOffset field as the border width.
			return scrollOffset;
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Color SelectedRowBackColor
		{
			get
			{
				return selectedRowBackColor;
			}
			set
			{
				selectedRowBackColor = value;
				selectedRowBackBrush = new SolidBrush(selectedRowBackColor);
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Color BorderColor
		{
			get
			{
				return borderColor;
			}
			set
			{
				borderColor = value;
				borderPen = new Pen(borderColor);
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Color GroupHeaderBackColor
		{
			get
			{
				return groupHeaderBackColor;
			}
			set
			{
				groupHeaderBackColor = value;
				groupHeaderBackBrush = new SolidBrush(groupHeaderBackColor);
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Color SelectionBackColor
		{
			get
			{
				return selectionBackColor;
			}
			set
			{
				selectionBackColor = value;
				// Selection keeps both a fill brush and an outline pen of the same colour.
				selectionBackBrush = new SolidBrush(selectionBackColor);
				selectionPen = new Pen(selectionBackColor);
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Color HeaderForeColor
		{
			get
			{
				return headerForeColor;
			}
			set
			{
				headerForeColor = value;
				headerForeDrawColor = BrushFactory.CreateSolidBrush(headerForeColor);
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Color HeaderTextColor
		{
			get
			{
				return headerTextColor;
			}
			set
			{
				headerTextColor = value;
				headerTextPen = BrushFactory.CreatePen(headerTextColor);
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Color SelectionForeColor
		{
			get
			{
				return selectionForeColor;
			}
			set
			{
				selectionForeColor = value;
				selectionForeBrush = new SolidBrush(selectionForeColor);
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Color DisabledForeColor
		{
			get
			{
				return disabledForeColor;
			}
			set
			{
				disabledForeColor = value;
				disabledForeBrush = new SolidBrush(disabledForeColor);
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Color ColorLabelColor
		{
			get
			{
				return colorLabelColor;
			}
			set
			{
				colorLabelColor = value;
				colorLabelBrush = new SolidBrush(colorLabelColor);
			}
		}

		public int SpacingWidth
		{
			get
			{
				return spacingWidth;
			}
			set
			{
				spacingWidth = value;
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Color HoverTextColor
		{
			get
			{
				return hoverTextColor;
			}
			set
			{
				hoverTextColor = value;
				// Color.Empty stores a null brush instead of a brush of an empty colour; any other
				// value gets a new brush.
				if (value == Color.Empty)
				{
					hoverTextBrush = null;
				}
				else
				{
					hoverTextBrush = new SolidBrush(value);
				}
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Color GroupBackColor
		{
			get
			{
				return groupBackColor;
			}
			set
			{
				groupBackColor = value;
				// Same rule as the hover text colour: Color.Empty leaves no brush.
				if (value == Color.Empty)
				{
					groupBackBrush = null;
				}
				else
				{
					groupBackBrush = new SolidBrush(value);
				}
			}
		}

		public QuickTable()
		{
			// Field defaults first: -1 means no anchor, drag, resize, selection, focused row or
			// sort, and the point (-10, -10) places the last mouse position off the control.
			filterText = string.Empty;
			columnSettings = new Dictionary<string, ColumnSetting>();
			allowTotal = true;
			rowsByItemId = new Dictionary<string, TableRow>();
			rows = new List<TableRow>();
			autoHeaderHeight = true;
			filterModel = new AlertModel(() => new TableAlert());
			selectionMode = DisplayMode.Visible;
			printAreaMode = PrintAreaMode.Table;
			anchorRowIndex = -1;
			anchorColumnIndex = -1;
			allowSorting = true;
			selectedItemIds = new List<string>();
			showHeader = true;
			columns = new List<QuickTableColumn>();
			displayOrderColumns = new List<QuickTableColumn>();
			allowColumnResizing = true;
			coloringRows = true;
			allowColumnReordering = true;
			allowCopy = true;
			allowExport = true;
			allowPrint = true;
			allowFilter = true;
			allowSearch = true;
			allowContextMenu = true;
			allowKeyboard = true;
			allowMouseWheel = true;
			gridLineStyle = GridLineStyle.Title;
			interactive = true;
			scaleFactor = 1.0;
			rowHeight = 25;
			spacingWidth = 7;
			statusText = string.Empty;
			shownTooltipArea = Rectangle.Empty;
			autoScroll = true;
			pendingDisposables = new List<IDisposable>();
			fontScale = 1.0;
			dragStartIndex = -1;
			dragTargetIndex = -1;
			showVerticalScroll = true;
			showHorizontalScroll = true;
			resizingColumnIndex = -1;
			allowColumnResize = true;
			allowColumnMove = true;
			gridLineColor = Color.Black;
			highlightUpdates = true;
			lastMousePoint = new Point(-10, -10);
			headerAction = HeaderAction.Dot;
			showColumnMenu = true;
			showSortArrows = true;
			showFocusRect = true;
			selectionStart = -1;
			selectionEnd = -1;
			autoSizeColumns = true;
			frozenColumns = new List<QuickTableColumn>();
			scrollDirection = -1;
			groupingEnabled = true;
			visibleRows = new Dictionary<string, GroupRow>();
			cachedRows = new List<TableRow>();
			selectedIndices = new List<int>();
			columnMonitor = new ColumnMonitor();
			focusedRowIndex = -1;
			knownTypes = new List<Type>();
			hiddenColumnNames = new List<string>();
			sortColumnIndices = new List<int>();
			sortDirections = new List<int>();
			updatedColumnIndices = new List<int>();
			// Starting fade level; OnRefreshTick lowers it in steps of 6.
			fadeLevel = 255;
			Guid = GuidFactory.NewGuid();
			// Dispose removes this handler from the shared timer again.
			ThemeManager.Instance.RefreshTimer.Tick += OnRefreshTick;
			// Left, center and right formats are single line, vertically centred and end in an
			// ellipsis when cut; wrapCenterFormat leaves out NoWrap so centred text may wrap.
			leftFormat = new StringFormat();
			leftFormat.LineAlignment = StringAlignment.Center;
			leftFormat.Alignment = StringAlignment.Near;
			leftFormat.FormatFlags = StringFormatFlags.NoWrap;
			leftFormat.Trimming = StringTrimming.EllipsisCharacter;
			centerFormat = new StringFormat();
			centerFormat.LineAlignment = StringAlignment.Center;
			centerFormat.Alignment = StringAlignment.Center;
			centerFormat.FormatFlags = StringFormatFlags.NoWrap;
			centerFormat.Trimming = StringTrimming.EllipsisCharacter;
			wrapCenterFormat = new StringFormat();
			wrapCenterFormat.LineAlignment = StringAlignment.Center;
			wrapCenterFormat.Alignment = StringAlignment.Center;
			wrapCenterFormat.Trimming = StringTrimming.EllipsisCharacter;
			rightFormat = new StringFormat();
			rightFormat.LineAlignment = StringAlignment.Center;
			rightFormat.Alignment = StringAlignment.Far;
			rightFormat.FormatFlags = StringFormatFlags.NoWrap;
			rightFormat.Trimming = StringTrimming.EllipsisCharacter;
			// Double buffering with all painting done in WM_PAINT cuts flicker from erasing the
			// background separately.
			SetStyle(ControlStyles.OptimizedDoubleBuffer, value: true);
			SetStyle(ControlStyles.AllPaintingInWmPaint, value: true);
			// The column menu's item, opening and closing handlers are removed again in Dispose
			// before the menu is disposed.
			columnMenu = new ChartActionToolStrip();
			columnMenu.Renderer = App.Runtime.ThemedMenuRenderer.Instance;
			columnMenu.ItemClicked += OnColumnMenuItemClicked;
			columnMenu.Opening += OnColumnMenuOpening;
			columnMenu.Closing += OnDropDownClosing;
			columnMenu.Font = ThemeManager.Instance.GetFonts().MenuFont;
			Font = ThemeManager.Instance.GetFonts().DefaultFont;
			ThemeChanged();
			AllowDrop = true;
			// The view is built after the theme is applied and calls back into PaintTable and
			// RefreshOnUiThread; the static Register call is paired with Unregister in Dispose.
			tableView = new ChartPanelHost(this);
			tableView.PaintCallback = new PaintHandler(PaintTable);
			tableView.RefreshCallback = new RefreshHandler(RefreshOnUiThread);
			ChartPanelHost.Register(tableView);
			// Theme colours go through the property setters so their brushes are built as well.
			SelectionForeColor = AppContext2.Instance.ThemeColors.Colors.TableSelectionForeColor;
			SelectionBackColor = AppContext2.Instance.ThemeColors.Colors.TableSelectionBackColor;
			DisabledForeColor = AppContext2.Instance.ThemeColors.Colors.TableDisabledForeColor;
			ContextMenuStrip = new ChartActionToolStrip();
			// The filter trigger is added to the filter model's alerts before the search trigger.
			InitFilterTrigger();
			InitSearchTrigger();
			// Each call of this factory creates a new search trigger, adds it to the model's
			// alerts, stores it as searchTrigger and returns it.
			filterModel.SearchAlertFactory = () =>
			{
				InitSearchTrigger();
				return searchTrigger;
			};
		}

		private void OnRefreshTick(object sender, EventArgs e)
		{
			// While not paused each tick counts up; from tick 80 on, while not updating and
			// interactive, each tick lowers fadeLevel by 6 and asks for a redraw. From 255 that
			// takes 42 steps to reach 3, after which the level is no longer above 6 and later
			// ticks turn hover on instead.
			if (!paused)
			{
				tickCount++;
				if (fadeLevel > 6)
				{
					if (tickCount >= 80 && !isUpdating && interactive)
					{
						tableView.NeedsRedraw = true;
						fadeLevel -= 6;
					}
				}
				else
				{
					IsHoverActive = true;
				}
			}
		}

		static QuickTable()
		{
			// Loads the shared theme resources once for the type and again whenever the theme
			// changes.
			LoadThemeResources();
			ThemeManager.Instance.AddThemeChangedHandler(new AppHost.ThemeChangedHandler(LoadThemeResources));
		}

		public void ShowTooltip(string newToolTip, Rectangle tooltipArea = default(Rectangle), AdvancedControls.TooltipPlacement direction = AdvancedControls.TooltipPlacement.Below)
		{
			// Only calls the tooltip form when the text or the area differs from the pair shown
			// last; an empty area is passed on as is, any other area is turned from client into
			// screen coordinates.
			if (newToolTip != shownTooltip || shownTooltipArea != tooltipArea)
			{
				AdvancedControls.ToolTipForm.Instance.ShowTipDirected(this, newToolTip, direction, tooltipArea.IsEmpty ? tooltipArea : RectangleToScreen(tooltipArea), true, true);
				shownTooltip = newToolTip;
				shownTooltipArea = tooltipArea;
			}
		}

		private void OnDropDownClosing(object sender, ToolStripDropDownClosingEventArgs e)
		{
			// A menu click sets keepMenuOpen, so the close that follows is cancelled once; the
			// flag is cleared on every close attempt, so the next close goes through.
			if (keepMenuOpen)
			{
				e.Cancel = true;
			}
			keepMenuOpen = false;
		}

		public void UpdateCountLabel()
		{
			// Does nothing unless a listener is attached or the label is enabled. With the filter
			// or search trigger enabled the text is visible over total: 7 rows of NotModifiableRow
			// kind and 20 active give " (7/20)", otherwise " (7)". Exceptions are swallowed so
			// counting cannot break the caller.
			if (countLabelChanged != null || countLabelEnabled)
			{
				try
				{
					int activeRowCount = ActiveRowCount;
					int num = CountRowsOfKind(RowKind.NotModifiableRow);
					string text = FormatCount(num);
					bool flag = filterGroups != null && filterGroups.Enabled2 || searchTrigger != null && searchTrigger.Enabled2;
					string text2 = FormatVisibleTotal(num, activeRowCount);
					countText = (flag ? text2 : text);
					if (countLabelChanged != null)
					{
						countLabelChanged(text, flag, text2);
					}
				}
				catch
				{
				}
			}
		}

		public static string FormatCount(int count)
		{
			// The leading space lets the result be appended directly to a label's text.
			return $" ({count})";
		}

		public static string FormatVisibleTotal(int visibleCount, int totalCount)
		{
			return $" ({visibleCount}/{totalCount})";
		}

		private void InitFilterTrigger()
		{
			filterGroups = CreateFilterTrigger();
			filterModel.Alerts.Add(filterGroups);
		}

		private TableAlert CreateFilterTrigger()
		{
			// Builds a disabled filter alert whose action is a HidingAlert wrapping that same
			// alert.
			TableAlert tableAlert = new TableAlert();
			tableAlert.FilterAlert = true;
			tableAlert.Enabled2 = false;
			tableAlert.Name = "Filter Trigger";
			HidingAlert value = new HidingAlert(tableAlert);
			tableAlert.AddAction(value);
			return tableAlert;
		}

		private void InitSearchTrigger()
		{
			searchTrigger = new TextFilterAlert(this);
			searchTrigger.Enabled2 = false;
			searchTrigger.Name = "Search Trigger";
			filterModel.Alerts.Add(searchTrigger);
		}

		private void OnColumnMenuOpening(object sender, CancelEventArgs e)
		{
			// Syncs each item before the menu shows: column items take Checked from Visible and
			// are hidden for Hidden columns; the reset item and its separator always show; the
			// column manager item follows the parent panel's availability; other items, and the
			// manager item with no parent, show only when a parent panel is set.
			for (int i = 0; i < columnMenu.Items.Count; i++)
			{
				ToolStripItem toolStripItem = columnMenu.Items[i];
				if (toolStripItem.Tag is QuickTableColumn target)
				{
					((ToolStripMenuItem)toolStripItem).Checked = target.Visible;
					((ToolStripMenuItem)toolStripItem).Visible = !target.Hidden;
				}
				else if (!(toolStripItem.Tag?.ToString() == "ResetToDefault.MI") && !(toolStripItem.Tag?.ToString() == "ResetToDefault.Separator"))
				{
					if (toolStripItem == columnsManagerMenuItem && ParentApplicationPanelNew != null)
					{
						toolStripItem.Available = ParentApplicationPanelNew.IsColumnManagerAvailable;
					}
					else
					{
						toolStripItem.Visible = ParentApplicationPanelNew != null;
					}
				}
				else
				{
					toolStripItem.Visible = true;
				}
			}
		}

		private void OnColumnMenuItemClicked(object sender, ToolStripItemClickedEventArgs e)
		{
			// Set for every click so the close that the click triggers is cancelled.
			keepMenuOpen = true;
			ToolStripMenuItem obj = e.ClickedItem as ToolStripMenuItem;
			if (obj != null && obj.Tag is QuickTableColumn)
			{
				// For a column item both the check mark and the column's Visible flag are flipped,
				// so they stay in step until the opening handler resyncs them on the next open.
				obj.Checked = !obj.Checked;
			}
			if (e.ClickedItem != null && e.ClickedItem.Tag is QuickTableColumn target)
			{
				target.Visible = !target.Visible;
				tableView.NeedsRedraw = true;
			}
		}

		protected override void Dispose(bool disposing)
		{
			// From the finalizer the view, the columns and the menus are finalized on their own;
			// at exit the window system they would call is already gone.
			if (!disposing)
			{
				base.Dispose(disposing);
				return;
			}
			// Disposes every action of every alert in the filter model, the filter and search
			// triggers' actions included.
			for (int i = 0; i < filterModel.Alerts.Count; i++)
			{
				for (int j = 0; j < filterModel.Alerts[i].Actions.Count; j++)
				{
					filterModel.Alerts[i].Actions[j].Dispose();
				}
			}
			disposed = true;
			ChartPanelHost.Unregister(tableView);
			if (SynhrExcelExporter != null)
			{
				SynhrExcelExporter.CloseSynhrExcelExporter();
				SynhrExcelExporter = null;
			}
			ParentApplicationPanelNew = null;
			// Rows are reset before the columns are disposed and cleared.
			ResetRows();
			for (int i = 0; i < columns.Count; i++)
			{
				columns[i].Dispose();
			}
			columns.Clear();
			if (tableView != null)
			{
				tableView.Dispose();
			}
			editor = null;
			if (columnMenu != null)
			{
				columnMenu.ItemClicked -= OnColumnMenuItemClicked;
				columnMenu.Opening -= OnColumnMenuOpening;
				columnMenu.Closing -= OnDropDownClosing;
				columnMenu.Dispose();
				columnMenu = null;
			}
			if (ContextMenuStrip != null)
			{
				ContextMenuStrip.Dispose();
				ContextMenuStrip = null;
			}
			dragSource = null;
			if (columnsManagerMenuItem != null)
			{
				columnsManagerMenuItem.Click -= OnColumnsManagerClick;
			}
			// Unsubscribing from the shared timer is what lets this control be collected.
			ThemeManager.Instance.RefreshTimer.Tick -= OnRefreshTick;
			base.Dispose(disposing);
		}

		public override string ToString()
		{
			if (!string.IsNullOrEmpty(Name))
			{
				return Name;
			}
			return base.ToString();
		}

		public ApplicationPanelBase ParentApplicationPanelNew
		{
			get
			{
				return parentPanel;
			}
			private set
			{
				parentPanel = value;
			}
		}

		public TableRow FindRow(string key)
		{
			TableRow value = null;
			// Gives null for an unknown key; the dictionary read takes no lock, and a null key
			// throws from the dictionary.
			rowsByItemId.TryGetValue(key, out value);
			return value;
		}

		private void SyncColumnStates()
		{
			for (int i = 0; i < tableColumns.Count; i++)
			{
				// Needs a bound item that returns parameters for every column index; copies
				// IsComparable into AllowSorting.
				tableColumns[i].AllowSorting = tableItem.GetColumnParams(i).IsComparable;
			}
		}

		public void BindTable(ITableItem item, ApplicationPanelBase app)
		{
			// Replaces the parent panel and bound item and drops all rows and columns; with a null
			// item the table stays empty and the menu is not rebuilt.
			ParentApplicationPanelNew = app;
			tableItem = item;
			ResetRows();
			columns.Clear();
			if (item != null)
			{
				int num = item.ColumnCount();
				// One comparing type per column; the item is cast to TableItemBase here, so the
				// bound item has to be one.
				comparingTypes = new com.TalnoNor.Trading.util.QuickTableComparingType[num];
				for (int i = 0; i < num; i++)
				{
					comparingTypes[i] = ((TableItemBase)(object)item).GetDataType(i);
					QuickTableColumn column = new QuickTableColumn(this);
					ColumnParams columnParams = item.GetColumnParams(i);
					if (columnParams != null)
					{
						// A column without parameters keeps QuickTableColumn's defaults apart from
						// DisplayIndex and colouring.
						ApplyColumnParams(column, columnParams);
						column.Format = columnParams.Format;
						column.Precision = columnParams.Precision;
						column.AutoGenerated = columnParams.AutoGenerated;
					}
					// DisplayIndex starts as the column's index; SortColumns then orders the
					// display list with ColumnComparer.
					column.DisplayIndex = i;
					SetColumnColouring(column);
					columns.Add(column);
				}
				// Same closing order as RefreshColumns: update columns, display order, then the
				// column menu.
				CollectUpdateColumns();
				SortColumns();
				RebuildColumnMenu();
			}
		}

		private void ApplyColumnParams(QuickTableColumn column, ColumnParams par)
		{
			// Copies layout, behaviour and aggregation settings; HeaderText is set to the header
			// key itself, while Format and Precision are left to the caller.
			column.Key = par.HeaderKey;
			column.Alignment = par.Alignment;
			column.Kind = par.Kind;
			column.Frozen = par.Frozen;
			column.Width = par.Width;
			column.HeaderText = par.HeaderKey;
			column.SupportCommentMode = par.SupportCommentMode;
			column.ShowValuesToolTip = par.ShowValuesToolTip;
			column.IsClickable = par.IsClickable;
			column.Visible = par.IsShown;
			column.Hidden = par.Hidden;
			column.AllowSorting = par.IsComparable;
			column.MinWidth = par.MinWidth;
			column.MaxWidth = par.MaxWidth;
			column.Weight = par.Weight;
			column.HeaderHint = par.HeaderHint;
			column.GroupKey = par.GroupKey;
			column.ShowAggregated = par.ShowAggregated;
			column.AggregatedPrice = par.AggregatedPrice;
		}
	}
}
