/*
 * Holds two unrelated UI classes. AllocationRow is one table row for an account group: getValue
 * yields raw values per column (doubles for money columns, strings for text), GetDataType gives
 * the sort kind and getColumnLabel turns a value into display text with rounding, currency and
 * localization. StatusBarControl owns an ordered list of panels, lays them out right to left on
 * every paint and resizes itself to their total width. Mouse handling hit-tests against the bounds
 * from the last paint, a shared timer repaints the clock, and tooltips are queued into two queues
 * that the deal-ticket and trading-idea panels read.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using com.TalnoNor.Trading.controls;
using com.TalnoNor.Trading.controls.element;
using com.TalnoNor.Trading.util;
using AccountSelection;
using Accounts;
using Audio;
using Charting;
using Controls2;
using Core2;
using Framework;
using Instruments2;
using ITableItem2;
using Resources;
using Screens;
using App.Shared;

using EventKind = OrderTypes.QuoteField2;
using AccountGroup = OrderTypes.AccountGroup;
using ApplicationHost = Charting.UserSession;
// The status bar's entries of the event journal (a log entry with the ticket's status).
using AlertMessage = OrderEntry2.StatusBarJournalMessage;
namespace OrderEntry2
{
	/// <summary>
	/// for mam account manager
	/// </summary>
	public partial class AllocationRow : TableItemBase, ITableItem, IDisposable
	{
		/// <summary>
		/// Builds the two parallel per-column arrays, seven entries each, whose indices match the
		/// cases of getValue.
		/// </summary>
		static AllocationRow()
		{
			// Every constructor increments this before use, so the first row gets the id "1".
			instanceCounter = 0;
			// Past the end of this array, GetDataType reports Number.
			columnTypes = new QuickTableComparingType[]
			{
				QuickTableComparingType.Text,
				QuickTableComparingType.Number,
				QuickTableComparingType.Number,
				QuickTableComparingType.Number,
				QuickTableComparingType.Number,
				QuickTableComparingType.Text,
				QuickTableComparingType.Text
			};

			// ColumnCount returns this array's length, so the table shows exactly these seven
			// columns in this order.
			columnParams = new ColumnParams[] {
				new ColumnParams("panel.MamManagerPanel.Group.GroupName", 80, ColumnAlignment.Left, false, true, false, false, false, 0d, 30, ColumnAlignment2.Left, true),
				new ColumnParams("panel.MamManagerPanel.Group.Balance", 80, ColumnAlignment.Right, false, true, false, false, false, 0d, 30, ColumnAlignment2.Left, true),
				new ColumnParams("panel.MamManagerPanel.Group.Equity", 80, ColumnAlignment.Right, false, true, false, false, false, 0d, 30, ColumnAlignment2.Left, true),
				new ColumnParams("panel.MamManagerPanel.Group.AvailableMargin", 80, ColumnAlignment.Right, false, true, false, false, false, 0d, 30, ColumnAlignment2.Left, true),
				new ColumnParams("panel.MamManagerPanel.Group.MarginLevelPr", 80, ColumnAlignment.Right, false, true, false, false, false, 0d, 30, ColumnAlignment2.Left, false),
				new ColumnParams("panel.MamManagerPanel.Group.AlocationType", 80, ColumnAlignment.Left, false, true, false, false, false, 0d, 30, ColumnAlignment2.Left, true),
				new ColumnParams("panel.MamManagerPanel.Group.Remove",40, ColumnAlignment.Left, false, true, false, false, false, 0d, 30, ColumnAlignment2.Left, true)
			};
		}
		protected static QuickTableComparingType[] columnTypes;
		protected static ColumnParams[] columnParams;

		/// <summary>
		/// Shared by all rows and never decremented, so ids stay unique even after rows are
		/// disposed.
		/// </summary>
		protected static int instanceCounter;
		protected string itemId;
		protected AccountGroup group;

		public string ItemId => itemId;
		protected List<IItemListener> listeners;
		protected bool isEditable;
		protected string[] headers;
		
		/// <summary>
		/// getValue does not read this property; the allocation column comes from group.Allocation.
		/// </summary>
		public string AllocationType { get => allocationType; set => allocationType = value; }

		public AccountGroup Group { get => group; set => group = value; }

		public bool IsEditable { get => isEditable; set => isEditable = value; }

		/// <summary>
		/// Leaves group null, so every column shows an empty string or 0.0 until Group is set.
		/// </summary>
		public AllocationRow(): base(null)
		{
			listeners = new List<IItemListener>();
			headers = new string[0];
			instanceCounter++;
			itemId = instanceCounter.ToString();
		}
		public AllocationRow(AccountGroup group, SessionSettings sessionSettings) : base(sessionSettings)
		{
			listeners = new List<IItemListener>();
			headers = new string[0];
			instanceCounter++;
			itemId = instanceCounter.ToString();
			this.group = group;
		}
		/// <summary>
		/// Only drops the group reference; listeners are kept, and the row then shows the
		/// null-group defaults.
		/// </summary>
		public void Dispose()
		{
			group = null;
		}
		public int ColumnCount()
		{
			return columnParams.Length;
		}
		/// <summary>
		/// The Contains check keeps the list free of duplicates, so adding the same listener twice
		/// leaves one entry.
		/// </summary>
		public void addItemListener(IItemListener listener)
		{
			if (listeners.Contains(listener) == false)
			{
				listeners.Add(listener);
			}
		}
		/// <summary>
		/// Removing a listener that was never added does nothing.
		/// </summary>
		public void removeItemListener(IItemListener listener)
		{
			if (listeners.Contains(listener) == true)
			{
				listeners.Remove(listener);
			}
		}
		public override QuickTableComparingType GetDataType(int columnIndex)
		{
			if (columnIndex < columnTypes.Length)
			{
				return columnTypes[columnIndex];
			}
			return QuickTableComparingType.Number;
		}

		/// <summary>
		/// Money columns return boxed doubles so getColumnLabel's double branch formats them, and
		/// text columns return strings. With no group each column falls back to "" or 0.0 by its
		/// kind. The margin-level and remove columns return fixed values whatever the group holds.
		/// </summary>
		public object getValue(int column)
		{
			switch (column)
			{
				case 0:
					if (group == null)
					{
						return "";
					}
					return group.Name;
				case 1:
					if (group == null)
					{
						return 0.0d;
					}
					return group.TotalBalance;
				case 2:
					if (group == null)
					{
						return 0.0d;
					}
					return group.TotalEquity;
				case 3:
					if (group == null)
					{
						return 0.0d;
					}
					return group.TotalFreeMargin;
				case 4:
					return 0.0d;
				case 5:
					if (group == null)
					{
						return "";
					}
					// The enum name becomes the suffix of a localization key in getColumnLabel.
					return group.Allocation.ToString();
				case 6:
					return "";
				default:
					return "";
			}
		}
		/// <summary>
		/// Returns the raw value through o so the caller can sort on it, and returns the display
		/// text. Doubles are rounded to two places first. For example, a balance of 1234.567
		/// becomes 1234.57, goes through CachedInstrument.Format with two digits, and gets a space
		/// and the currency appended. Column 4's 0.0 shows as "0 %".
		/// </summary>
		public virtual string getColumnLabel(int column, out object o)
		{
			o = getValue(column);
			if (o is double)
			{
				double num = Math.Round((double)o, 2);
				// UserSession.Current is dereferenced without a check, so a session must exist
				// whenever a double column is labelled.
				ApplicationHost accountData = UserSession.Current;
				string text = "";
				// With several accounts, the currency is the one on the first account's linked
				// account. Otherwise it is the session cache's base currency. If neither is
				// available the suffix is empty.
				if (accountData.IsMultiAccount)
				{
					if (Group != null && Group.Accounts.Count > 0 && Group.Accounts[0].LinkedAccount != null)
					{
						text = Group.Accounts[0].LinkedAccount.Currency;
					}
				}
				else
				{
					var cache = accountData.DCache;
					if (cache != null)
					{
						text = cache.BaseCurrency;
					}
				}
				if (column == 4)
				{
					return num + " %";
				}
				if (column == 1 || column == 2 || column == 3)
				{
					return CachedInstrument.Format(num, 2) + " " + text;
				}
				// Reached only by a double in a column other than 1 to 4, which gives the bare
				// rounded number.
				return num.ToString();
			}
			// For example, an allocation value X is looked up under the key
			// "panel.MamAccountMrg.AllocationType.X".
			if (o is string && column == 5)
			{
				return Localization2.Translate("panel.MamAccountMrg.AllocationType." + (string)o);
			}
			if (o == null)
			{
				return "";
			}
			return o.ToString();
		}
		/// <summary>
		/// Sets IsPercent on the shared static entry, so once column 4 is requested the flag stays
		/// set for every row. An index outside 0 to 6 throws.
		/// </summary>
		public ColumnParams GetColumnParams(int i)
		{
			if (i == 4)
			{
				columnParams[i].IsPercent = true;
			}
			return columnParams[i];
		}
		/// <summary>
		/// Both constructors leave headers empty, so this indexing needs a subclass to fill headers
		/// or override the method.
		/// </summary>
		protected virtual string GetHeaderValue(int column)
		{
			return headers[column];
		}
		protected virtual string GetHeaderColumnLabel(int column)
		{
			return Localization2.Translate(GetHeaderValue(column));
		}
	}

	[ScreenName("NewStatusBar")]
	public partial class StatusBarControl : Control, IThemeListener, CellBase, ICommandHandler<NewStatusBarCommand>, IChartQuantityHost
	{
		/// <summary>
		/// These brushes are static and shared by every status bar. CreateBrushes disposes and
		/// replaces them, so a theme change on one instance swaps them for all.
		/// </summary>
		private static Brush defaultTextBrush;
		private static Brush defaultTextHoverBrush;
		/// <summary>
		/// Taken from the theme rather than created here, so CreateBrushes replaces it without
		/// disposing it.
		/// </summary>
		private static SolidBrush backgroundBrush;
		private static Brush dealTicketTitleBrush;
		private static Brush dealTicketTitleHoverBrush;
		private static Brush rejectTitleBrush;
		private static Brush rejectTitleHoverBrush;
		private static Brush tradingIdeaTitleBrush;
		private static Brush tradingIdeaTitleHoverBrush;
		/// <summary>
		/// Created once in the static constructor and not rebuilt by CreateBrushes, so it keeps the
		/// colour of the theme active at type load.
		/// </summary>
		private static Brush entitlementProductTitleBrush;
		/// <summary>
		/// 21 pixels in read-only mode and 32 otherwise; every panel is drawn at this height.
		/// </summary>
		private static int panelHeight;
		private static int panelPadding;

		static StatusBarControl()
		{
			CreateBrushes();
			entitlementProductTitleBrush = new SolidBrush(AppContext2.Instance.ThemeColors.Colors.StatusBar_EntitlementProduct_DealTicket_NormalTitleBrush);
			panelHeight = Utils.IsReadOnlyMode ? 21 : 32;
			panelPadding = Utils.IsReadOnlyMode ? 1 : 10;
		}

		public string Guid { get => guid; private set => guid = value; }

		private Rectangle tooltipBounds = Rectangle.Empty;
		private string tooltipText;
		/// <summary>
		/// Set by RequestRefresh and consumed by RefreshIfRequested, so many requests between two
		/// checks cause a single Refresh.
		/// </summary>
		private bool refreshRequested;
		/// <summary>
		/// Starts true so the first paint tells every panel that the layout changed.
		/// </summary>
		private bool layoutChanged = true;
		/// <summary>
		/// Holds the panels in drawing order from the right edge leftwards, and hit-testing uses
		/// the same order.
		/// </summary>
		private List<NewStatusBarPanelBase> panels = new List<NewStatusBarPanelBase>();
		/// <summary>
		/// The subset that InvalidatePanels repaints and notifies. In read-only mode both lists
		/// hold only the time panel.
		/// </summary>
		private List<NewStatusBarPanelBase> refreshablePanels = new List<NewStatusBarPanelBase>();
		private System.Drawing.Rectangle timePanelBounds;
		private DateTimePanelForStatusBar timePanel;
		private LockTradingPanelForStatusBar lockTradingPanel;
		private EventLogPanelForStatusBar eventLogPanel;
		private UpdatePanelForStatusBar updatePanel;
		private DealTicketsPanelForStatusBar dealTicketsPanel;
		private TradingIdeasDealTicketsPanel tradingIdeasPanel;
		private com.TalnoNor.Trading.controls.element.DealTicketsPanelForStatusBar entitlementProductsPanel;
		/// <summary>
		/// The same queue objects are passed to the deal-ticket and trading-idea panels at
		/// construction, so enqueuing here is how those panels receive content.
		/// </summary>
		private System.Collections.Generic.Queue<Resources.ITooltip> dealTooltips = new System.Collections.Generic.Queue<Resources.ITooltip>();
		private System.Collections.Generic.Queue<Resources.ITooltip> tradingIdeaTooltips = new System.Collections.Generic.Queue<Resources.ITooltip>();
		
		public List<NewStatusBarPanelBase> Panels { get => panels; }

		/// <summary>
		/// The getter wraps each panel's non-null SavedState in a NewStatusBar element, and logs
		/// and returns null if anything throws. The setter ignores null. For each child element it
		/// assigns the element to every panel whose ToString equals the element name, so panels
		/// without a matching element keep their state.
		/// </summary>
		public System.Xml.XmlElement XmlState
		{
			get
			{
				try
				{
					XmlElement xmlElement = Charting.SettingsXmlStore.XmlDocumentProvider.CreateElement("NewStatusBar");
					for (int i = 0; i < panels.Count; i++)
					{
						XmlElement panelXml = panels[i].SavedState;
						if (panelXml != null)
						{
							xmlElement.AppendChild(panelXml);
						}
					}
					return xmlElement;
				}
				catch (Exception ex)
				{
					Utils.LogException(ex);
					return null;
				}
			}
			set
			{
				try
				{
					if (value == null)
					{
						return;
					}
					for (int i = 0; i < value.ChildNodes.Count; i++)
					{
						for (int j = 0; j < panels.Count; j++)
						{
							if (panels[j] != null && value.ChildNodes[i].Name == panels[j].ToString())
							{
								// If two children share a name, the later one is the state that
								// remains.
								panels[j].SavedState = (XmlElement)value.ChildNodes[i];
							}
						}
						// Runs after each child so the menu checks follow the panels' IsVisible as
						// restored so far.
						UpdateMenuChecks();
					}
				}
				catch (Exception ex)
				{
					Utils.LogException(ex);
				}
			}
		}

		/// <summary>
		/// Enables double buffering and full-repaint-on-resize before anything draws, then builds
		/// the menu, font, guid and panels.
		/// </summary>
		public StatusBarControl()
		{
			SetStyle(ControlStyles.ResizeRedraw, true);
			SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			DoubleBuffered = true;

			ContextMenuStrip = new ChartActionToolStrip();
			ContextMenuStrip.Renderer = App.Runtime.ThemedMenuRenderer.Instance;
			ContextMenuStrip.Opening += m_contextMenuStrip_Opening;
			
			Font = new Font(AppContext2.Instance.GetFonts().GetDefaultFont().FontFamily, 12f, GraphicsUnit.Pixel);

			Guid = GuidFactory.NewGuid();

			panels.Clear();
			// Added first, so the clock is always placed at the right edge. timePanelBounds is
			// read before any paint has positioned the panel.
			var timeStatusBarPanel = new DateTimePanelForStatusBar(this);
			panels.Add(timeStatusBarPanel);
			refreshablePanels.Add(timeStatusBarPanel);
			timePanel = timeStatusBarPanel;
			timePanelBounds = timeStatusBarPanel.Bounds;

			// Read-only mode shows only the clock; every other panel field stays null, which is
			// why their later uses go through ?..
			if (Utils.IsReadOnlyMode == false)
			{
				lockTradingPanel = new LockTradingPanelForStatusBar(this);
				refreshablePanels.Add(lockTradingPanel);
				panels.Add(lockTradingPanel);
				eventLogPanel = new EventLogPanelForStatusBar(this);
				refreshablePanels.Add(eventLogPanel);
				panels.Add(eventLogPanel);
				updatePanel = new UpdatePanelForStatusBar(this);
				refreshablePanels.Add(updatePanel);
				panels.Add(updatePanel);
				dealTicketsPanel = new DealTicketsPanelForStatusBar(this, dealTooltips);
				panels.Add(dealTicketsPanel);
				refreshablePanels.Add(dealTicketsPanel);
				tradingIdeasPanel = new TradingIdeasDealTicketsPanel(this, tradingIdeaTooltips);
				panels.Add(tradingIdeasPanel);
				refreshablePanels.Add(tradingIdeasPanel);
			}
			// The shared timer holds this handler until Dispose removes it.
			AppContext2.Instance.GetTimer().Tick += NewStatusBar_Tick;


			// Panel texts are set first, then ThemeChanged builds brushes and loads icons.
			RefreshPanelTexts();
			ThemeChanged();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				AppContext2.Instance.GetTimer().Tick -= NewStatusBar_Tick;
			}
			base.Dispose(disposing);
		}

		private void NewStatusBar_Tick(object sender, EventArgs e)
		{
			// The clock's time and date texts both lie in the time panel.
			if (timePanel != null)
				Invalidate(timePanel.Bounds);
		}
		/// <summary>
		/// Lets the panel under the mouse suppress the context menu, using the panel recorded by
		/// the last mouse move or click.
		/// </summary>
		private void m_contextMenuStrip_Opening(object sender, CancelEventArgs e)
		{
			if (hoveredPanel != null && hoveredPanel.BlocksContextMenu)
			{
				e.Cancel = true;
			}
		}
		/// <summary>
		/// Casts every context-menu item to ToolStripMenuItem and reads its Tag as a panel, so any
		/// item of another kind, or one without a panel tag, would throw.
		/// </summary>
		private void UpdateMenuChecks() 
		{
			foreach (var item in ContextMenuStrip.Items)
			{
				var menuItem = (ToolStripMenuItem)item;
				menuItem.Checked = ((NewStatusBarPanelBase)menuItem.Tag).IsVisible;
			}
		}
		public void ThemeChanged()
		{
			CreateBrushes();

			lockTradingPanel?.LoadIcons();
			eventLogPanel?.ApplyTheme();
			dealTicketsPanel?.LoadImages();
			entitlementProductsPanel?.LoadImages();
			tradingIdeasPanel?.LoadImages();
			updatePanel?.ApplyTheme();
		}
		/// <summary>
		/// On the first call, from the static constructor, all fields are null and the ?. calls
		/// skip disposal. Later calls release the old GDI brushes before replacing them.
		/// </summary>
		private static void CreateBrushes()
		{
			var colors = AppContext2.Instance.ThemeColors.Colors;
			defaultTextBrush?.Dispose();
			defaultTextHoverBrush?.Dispose();
			dealTicketTitleBrush?.Dispose();
			dealTicketTitleHoverBrush?.Dispose();
			rejectTitleBrush?.Dispose();
			rejectTitleHoverBrush?.Dispose();
			tradingIdeaTitleBrush?.Dispose();
			tradingIdeaTitleHoverBrush?.Dispose();
			defaultTextBrush = new SolidBrush(colors.StatusBar_DefaultTextColor);
			defaultTextHoverBrush = new SolidBrush(colors.StatusBar_DefaultTextHoverColor);
			backgroundBrush = colors.AppWindow_BackgroundColorBrush; // the window background, as the other status bar takes it
			dealTicketTitleBrush = new SolidBrush(colors.StatusBar_DealTicket_NormalTitleColor);
			dealTicketTitleHoverBrush = new SolidBrush(colors.StatusBar_DealTicket_NormalTitleHoverColor);
			rejectTitleBrush = new SolidBrush(colors.StatusBar_DealTicket_RejectTitleColor);
			rejectTitleHoverBrush = new SolidBrush(colors.StatusBar_DealTicket_RejectTitleHoverColor);
			tradingIdeaTitleBrush = new SolidBrush(colors.StatusBar_Trading_Idea_DealTicket_NormalTitleColorBrush);
			tradingIdeaTitleHoverBrush = new SolidBrush(colors.StatusBar_Trading_Idea_DealTicket_NormalTitleHoverColorBrush);
		}
		/// <summary>
		/// Panels are placed right to left from x = Width + 1; each gets bounds [x - ItemWidth, x)
		/// and moves x left. A separator line adds 2 to the total, and 16 is added at the end.
		/// Example: Width 300 with panels of 100 and 60, both with separators: bounds [201,301) and
		/// [140,200), and the total is 100+2+60+2+16 = 180. Because 300 ≠ 180, layoutChanged is set
		/// and the next paint sets Width to 180.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			var backColor = backgroundBrush.Color;
			e.Graphics.Clear(backColor);
			var rClient = ClientRectangle;
			rClient.Width--;
			rClient.Height--;

			// The totalWidth > 0 guard keeps the first paint, when nothing has been measured, from
			// shrinking the control to zero width.
			if (totalWidth > 0 && totalWidth != this.Width)
			{
				this.Width = totalWidth;
			}

			var x = this.Width + 1;
			totalWidth = 0;

			for (var i = 0; i < panels.Count; i++)
			{
				var panel = panels[i];
				if (panel.IsVisible && panel.CanDraw)
				{
					panel.Bounds = new Rectangle(x - panel.ItemWidth, 0, panel.ItemWidth, panelHeight);
					var isDrawSeparator = panel.DrawPanel(e.Graphics, x, layoutChanged);
					x -= panel.ItemWidth;
					totalWidth += panel.ItemWidth;

					//draw separator
					if (isDrawSeparator)
					{
						e.Graphics.DrawLine(AppContext2.Instance.ThemeColors.Brushes.ToolStripSeparatorPen, x, 0, x, panelHeight);
						x--;
						totalWidth += 2;
					}
				}
			}
			totalWidth += 16;

			// True only when this paint's total differs from the current width, so panels learn of
			// a layout change on the paint that applies the new width.
			layoutChanged = false;
			if (this.Width != totalWidth)
			{
				layoutChanged = true;
			}
		}
		public void RequestRefresh()
		{
			refreshRequested = true;
		}
		public void RefreshIfRequested()
		{
			if (refreshRequested)
			{
				refreshRequested = false;
				Refresh();
			}
		}
		/// <summary>
		/// Also calls OnInvalidated on each refreshable panel after queuing its repaint, so it can
		/// react to being redrawn.
		/// </summary>
		public void InvalidatePanels()
		{
			for(var i = 0; i < refreshablePanels.Count; i++)
			{
				Invalidate(refreshablePanels[i].Bounds);
				refreshablePanels[i].OnInvalidated();
			}
		}
		/// <summary>
		/// Each context-menu item is localized under "statusBar.contextMenuItems." plus its Name.
		/// </summary>
		public void RefreshPanelTexts()
		{
			foreach (var panel in panels)
			{
				panel.RefreshText();
			}
			foreach (var item in ContextMenuStrip.Items)
			{
				var menuItem = (System.Windows.Forms.ToolStripMenuItem)item;
				var localizeStr = "statusBar.contextMenuItems." + menuItem.Name;
				menuItem.Text = Localization2.Translate(localizeStr);
			}
		}
		public void RefreshPanelValues()
		{
			for (var i = 0; i < panels.Count; i++)
			{
				panels[i].RefreshValue();
			}
		}
		/// <summary>
		/// Drops the notices waiting to be shown and the one on screen (after a reconnect the old
		/// connection's notices are stale).
		/// </summary>
		public void Clear()
		{
			dealTooltips.Clear();
			tradingIdeaTooltips.Clear();
			ReleaseTooltip();
		}

		/// <summary>
		/// The general settings changed: the panels show their values again under them.
		/// </summary>
		public void OnPropertiesChanged()
		{
			RefreshPanelValues();
			InvalidatePanels();
		}

		/// <summary>
		/// Clearing the cached text and bounds makes the next mouse move set the tooltip again,
		/// even over the same panel.
		/// </summary>
		public void ReleaseTooltip()
		{
			TooltipTypes.ToolTipR.Instance().HideTooltip(this);
			tooltipText = null;
			tooltipBounds = Rectangle.Empty;
		}
		/// <summary>
		/// The tooltip is re-set only when its text or its screen rectangle changes, not on every
		/// move. Over no panel the text is null and the rectangle is the whole display area.
		/// </summary>
		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			var panel = GetPanelAt(e.Location);
			hoveredPanel = panel;
			var newTip = panel?.ToolTipText;
			var newCursor = panel != null ? panel.GetCursor() : Cursors.Default;
			if (this.Cursor != newCursor)
			{
				this.Cursor = newCursor;
			}

			var r = this.RectangleToScreen(hoveredPanel?.Bounds ?? this.DisplayRectangle);
			if (newTip != tooltipText || r != tooltipBounds)
			{
				TooltipTypes.ToolTipR.Instance().SetTooltip(this, newTip, AdvancedControls.TooltipPlacement.None, r, false, false);
				tooltipText = newTip;
				tooltipBounds = r;
			}
		}
		/// <summary>
		/// Focuses the bar before dispatching left and right clicks to the panel under the cursor;
		/// clicks outside any panel do nothing.
		/// </summary>
		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			Focus();
			var panel = GetPanelAt(e.Location);
			hoveredPanel = panel;
			if (panel == null)
			{
				return;
			}
			if (e.Button == MouseButtons.Left)
			{
				panel.OnPanelClick(e);
			}

			if (e.Button == MouseButtons.Right)
			{
				panel.OnRightClick(e);
			}
		}
		/// <summary>
		/// Refresh redraws at once so no panel keeps its hover look.
		/// </summary>
		protected override void OnMouseLeave(EventArgs e)
		{
			hoveredPanel = null;
			Refresh();
			base.OnMouseLeave(e);
		}
		/// <summary>
		/// The first visible, drawn panel whose last painted bounds contain the point wins. Before the
		/// first paint, bounds may not be set.
		/// </summary>
		private NewStatusBarPanelBase GetPanelAt(Point pt)
		{
			for (var i = 0; i < panels.Count; i++)
			{
				if (panels[i].IsVisible && panels[i].CanDraw && panels[i].Bounds.Contains(pt))
				{
					return panels[i];
				}
			}
			return null;
		}
		/// <summary>
		/// The tooltip and sound depend on the tooltip setting, but the error journal entry is
		/// written whenever a journal exists.
		/// </summary>
		public void ShowDealRejection(List<TooltipLine> headers, List<TooltipLine> texts)
		{
			var orderRejectTooltip = new TooltipContent(headers, texts, TooltipType.OrderReject);
			if (GeneralSettings.ToolTipSettings.showToolTips)
			{
				dealTooltips.Enqueue(orderRejectTooltip);
				global::App.Sounds.SoundManager.QueueSound("sound.orderRejected");
			}

			var journal = UserSession.Current?.GetEventJournal();
			journal?.AddEntry(new AlertMessage(ActiveTradeManager.GetProductName(), orderRejectTooltip.GetHeader(), orderRejectTooltip.GetText(), EventKind.Trading, false)
			{
				Status = EventStatus.Error,
			});
		}
		/// <summary>
		/// Unlike ShowDealRejection, the early return also skips the journal entry when tooltips
		/// are off.
		/// </summary>
		public void ShowSystemTooltip(string localizeKey)
		{
			if (GeneralSettings.ToolTipSettings.showToolTips == false)
			{
				return;
			}
			dealTooltips.Enqueue(new TooltipContent("panel.tooltiper.System", localizeKey, TooltipType.Info));

			//add system error logs to report too.
			if (UserSession.Current?.GetEventJournal() != null)
			{
				UserSession.Current.GetEventJournal().AddEntry(
					new AlertMessage(ActiveTradeManager.GetProductName(), "panel.tooltiper.System", localizeKey, EventKind.System, false));
			}
		}

		public void EnqueueTooltip(Resources.ITooltip tooltip)
		{
			// The interactive-resize prompt is shown even when tooltips are switched off.
			// dealTicketsPanel is only created outside viewer mode, so in viewer mode the prompt is not shown.
			if(tooltip.TooltipType == TooltipType.PromoteInteractiveResize && StatusBarOptions.InteractiveResizeEnabled)
			{
				dealTicketsPanel?.ShowTooltip(tooltip);
			}

			if (GeneralSettings.ToolTipSettings.showToolTips == false)
			{
				return;
			}
			// SendOrder and Fix tooltips go to the trading-ideas queue and all others to the deal
			// queue. With tooltips on, a resize prompt is thus also queued for the deal panel
			// after being shown directly above.
			var queue = tooltip.TooltipType == TooltipType.SendOrder || tooltip.TooltipType == TooltipType.Fix ? tradingIdeaTooltips : dealTooltips;
			// When this setting is on, pending tooltips of the same queue are dropped and only the
			// newest one waits.
			if (Localizer.GetBoolean("tooltip.showOnlyLast"))
			{
				queue.Clear();
			}
			queue.Enqueue(tooltip);
		}
		public void RefreshUpdatePanel()
		{
			// updatePanel exists only outside viewer mode (in viewer mode nothing is shown). ShowUpdate is the panel's one way to get content (it sets
			// the notification flag HasContent reports and starts the slide-in).
			updatePanel?.ShowUpdate();
		}

		/// <summary>
		/// Only EventLogAction is handled; it acts as a click on the event-log panel with no mouse
		/// arguments.
		/// </summary>
		public void ProcessCommand(NewStatusBarCommand command, params object[] parameters)
		{
			if (command == NewStatusBarCommand.EventLogAction)
			{
				eventLogPanel?.OnPanelClick(null);
			}
		}

		/// <summary>
		/// Strings that do not parse to a NewStatusBarCommand are ignored.
		/// </summary>
		public void ProcessCommand(string command, params object[] parameters)
		{
			if (Enum.TryParse<NewStatusBarCommand>(command, out var nsbCommand))
			{
				ProcessCommand(nsbCommand, parameters);
			}
		}
	}
}
