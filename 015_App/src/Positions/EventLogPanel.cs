/*
 * Shows trading log entries in a table, colours each row by the entry's category, and lets the
 * user reload entries for the range chosen in a selector. Entries arrive in two ways. Live changes
 * come through the session event log's added, removed and cleared callbacks, which OnConnectToCore
 * wires up. Bulk loads go through OnReloadRequested, which runs LoadEvents on a worker task and
 * feeds each entry through AddEvent. The eventColoring field is the shared colour state:
 * ThemeChanged and CallbackColorProperties fill it, GetEventColors reads it per category, and
 * ApplyEventColors pushes it into rows already shown. Column 3 is a button column that shows an
 * info icon and, for client message entries, sends the entry when clicked.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using com.TalnoNor.Trading.util;
using Accounts;
using AccountSelection;
using App.Panels;
using OrderEntry2;
using QuickTableControls;
using Screens;
using TableRow = QuickTableControls.TableRow;
using AlertMessage = OrderTypes.LogEntry;
using EventType = Trading.Orders.GroupKind;
using EventField = OrderTypes.EntryProperty;

namespace Positions
{
	[Controls2.ScreenNameAttribute("EventsPanel")]
	public partial class EventLogPanel : ApplicationPanelBase
	{
		/// <summary>
		/// Set once by the static constructor: true when restricted mode is on or the localized
		/// "panel.log.AllowAddToWorkspace" flag is false.
		/// </summary>
		public static readonly bool IsWorkspaceRestricted;

		/// <summary>
		/// Raises ReloadRequested and hosts criteriaControl. Its settings are saved through the
		/// Properties getter and restored in callBack.
		/// </summary>
		private NewTradeSelector selector;

		private Panel selectorPanel = new Panel();

		/// <summary>
		/// AddEvent drops entries whose category is not checked here. Once destroy sets this to
		/// null, AddEvent stops filtering and accepts every category.
		/// </summary>
		private EventAdvancedCriteriaControl criteriaControl;

		/// <summary>
		/// Started by OnReloadRequested. It is stopped either by LoadEvents when the query returns
		/// nothing, or by OnReloadRequested after a load that was not cancelled.
		/// </summary>
		private WaitingController loadingIndicator;

		/// <summary>
		/// Holds one source per reload. Starting a new reload cancels and disposes the previous
		/// source, so only the newest LoadEvents keeps adding rows. destroy cancels it as well.
		/// </summary>
		private CancellationTokenSource refreshCancellation;

		private ToolStripMenuItem sendEventMenuItem;

		protected ToolStripMenuItem clearMenuItem;

		/// <summary>
		/// Read by GetEventColors for every new or recoloured row. It holds default instance
		/// colours until the constructor's ThemeChanged call copies in the theme colours.
		/// </summary>
		private Instruments2.EventColoring eventColoring = new Instruments2.EventColoring();

		public override bool ShowToolBar
		{
			get
			{
				return base.ShowToolBar;
			}
			set
			{
				// The selector's visibility follows the base flag in the same assignment, so the
				// getter and the selector never disagree.
				selector.Visible = base.ShowToolBar = value;
				// The selector is handed to SetUpSearchControl only while the toolbar is shown;
				// otherwise null is passed.
				SetUpSearchControl(null, ShowToolBar ? selector : null, false);
			}
		}

		/// <summary>
		/// Each child control is null-checked because destroy sets the selector, criteria control
		/// and loading indicator to null, and a theme change can still arrive afterwards.
		/// </summary>
		public override void ThemeChanged()
		{
			base.ThemeChanged();
			if (selector != null)
			{
				selector.ThemeChanged();
			}
			if (criteriaControl != null)
			{
				criteriaControl.ThemeChanged();
			}
			if (loadingIndicator != null)
			{
				loadingIndicator.ThemeChanged();
			}
			// All sixteen theme colours are copied over, replacing any custom colours applied
			// through CallbackColorProperties. The rows are then recoloured.
			eventColoring.RequestBackColor = AppContext2.Instance.ThemeColors.Colors.EventLog_RequestBackColor;
			eventColoring.RequestForeColor = AppContext2.Instance.ThemeColors.Colors.EventLog_RequestForeColor;
			eventColoring.MarginCallBackColor = AppContext2.Instance.ThemeColors.Colors.EventLog_MarginCallBackColor;
			eventColoring.MarginCallForeColor = AppContext2.Instance.ThemeColors.Colors.EventLog_MarginCallForeColor;
			eventColoring.RefusedBackColor = AppContext2.Instance.ThemeColors.Colors.EventLog_RefusedBackColor;
			eventColoring.RefusedForeColor = AppContext2.Instance.ThemeColors.Colors.EventLog_RefusedForeColor;
			eventColoring.FilledBackColor = AppContext2.Instance.ThemeColors.Colors.EventLog_FilledBackColor;
			eventColoring.FilledForeColor = AppContext2.Instance.ThemeColors.Colors.EventLog_FilledForeColor;
			eventColoring.ModifyBackColor = AppContext2.Instance.ThemeColors.Colors.EventLog_ModifyBackColor;
			eventColoring.ModifyForeColor = AppContext2.Instance.ThemeColors.Colors.EventLog_ModifyForeColor;
			eventColoring.CreateBackColor = AppContext2.Instance.ThemeColors.Colors.EventLog_CreateBackColor;
			eventColoring.CreateForeColor = AppContext2.Instance.ThemeColors.Colors.EventLog_CreateForeColor;
			eventColoring.RemoveBackColor = AppContext2.Instance.ThemeColors.Colors.EventLog_RemoveBackColor;
			eventColoring.RemoveForeColor = AppContext2.Instance.ThemeColors.Colors.EventLog_RemoveForeColor;
			eventColoring.RiskWarningForeColor = AppContext2.Instance.ThemeColors.Colors.EventLog_RiskWarningForeColor;
			eventColoring.RiskWarningBackColor = AppContext2.Instance.ThemeColors.Colors.EventLog_RiskWarningBackColor;
			ApplyEventColors();
		}

		/// <summary>
		/// Recomputes both colours of every row from eventColoring, writes them into the item, and
		/// resets the cell colours. Column 3 icon images are fetched again because they come from
		/// the current theme. A failure on one row is swallowed so the remaining rows are still
		/// recoloured. A single repaint follows the loop.
		/// </summary>
		public void ApplyEventColors()
		{
			if (PositionStore != null)
			{
				for (int i = 0; i < PositionStore.Rows.Count; i++)
				{
					try
					{
						EventLogItem item = PositionStore.Rows[i].Item as EventLogItem;
						if (item != null)
						{
							(Color foreColor, Color backColor) colors = GetEventColors(item.Event, eventColoring);
							Color foreColor = colors.foreColor;
							Color backColor = colors.backColor;
							item.EventForeColor = foreColor;
							item.EventBackColor = backColor;
							item.ResetColors(null);
							object value;
							// Only rows whose column 3 label is non-empty get fresh icon images;
							// other rows keep their current style.
							string text = item.getColumnLabel(3, out value);
							if (text != null && text.Length != 0)
							{
								item.Row.Cells[3, true].Style.Image = AppContext2.Instance.ThemeColors.GetBitmap("components.advanced_symbol_lookup.info_icon_default.png", App.Runtime.ScaleMode.Default);
								item.Row.Cells[3, true].Style.HoverImage = AppContext2.Instance.ThemeColors.GetBitmap("components.advanced_symbol_lookup.info_icon_hover.png", App.Runtime.ScaleMode.Default);
							}
						}
					}
					catch
					{ }
				}
				PositionStore.RequestRepaint();
			}
		}

		/// <summary>
		/// Maps an entry's category to a fore and back colour pair. With a null eventColoring the
		/// theme colours are read directly, so a static caller without a panel gets theme defaults.
		/// For example, a FILL entry with null eventColoring returns EventLog_FilledForeColor and
		/// EventLog_FilledBackColor. A category not matched below returns Color.Empty for both
		/// colours. Note that the tuple is ordered fore first, then back.
		/// </summary>
		public static (Color foreColor, Color backColor) GetEventColors(AlertMessage ev, Instruments2.EventColoring eventColoring = null)
		{
			ev.action.ToLower();
			EventType eventType = ev.GetCategory();
			Color backColor = Color.Empty;
			Color foreColor = Color.Empty;
			if (eventType == EventType.CLOSEOUT)
			{
				backColor = ((eventColoring != null) ? eventColoring.MarginCallBackColor : AppContext2.Instance.ThemeColors.Colors.EventLog_MarginCallBackColor);
				foreColor = ((eventColoring != null) ? eventColoring.MarginCallForeColor : AppContext2.Instance.ThemeColors.Colors.EventLog_MarginCallForeColor);
			}
			else if (eventType == EventType.EXPIRY)
			{
				backColor = ((eventColoring != null) ? eventColoring.RiskWarningBackColor : AppContext2.Instance.ThemeColors.Colors.EventLog_RiskWarningBackColor);
				foreColor = ((eventColoring != null) ? eventColoring.RiskWarningForeColor : AppContext2.Instance.ThemeColors.Colors.EventLog_RiskWarningForeColor);
			}
			else if (eventType == EventType.ERROR)
			{
				backColor = ((eventColoring != null) ? eventColoring.RefusedBackColor : AppContext2.Instance.ThemeColors.Colors.EventLog_RefusedBackColor);
				foreColor = ((eventColoring != null) ? eventColoring.RefusedForeColor : AppContext2.Instance.ThemeColors.Colors.EventLog_RefusedForeColor);
			}
			else if (eventType == EventType.FILL)
			{
				backColor = ((eventColoring != null) ? eventColoring.FilledBackColor : AppContext2.Instance.ThemeColors.Colors.EventLog_FilledBackColor);
				foreColor = ((eventColoring != null) ? eventColoring.FilledForeColor : AppContext2.Instance.ThemeColors.Colors.EventLog_FilledForeColor);
			}
			else if (eventType == EventType.NEW_ORDER)
			{
				backColor = ((eventColoring != null) ? eventColoring.CreateBackColor : AppContext2.Instance.ThemeColors.Colors.EventLog_CreateBackColor);
				foreColor = ((eventColoring != null) ? eventColoring.CreateForeColor : AppContext2.Instance.ThemeColors.Colors.EventLog_CreateForeColor);
			}
			else if (eventType == EventType.CHANGED_ORDER)
			{
				backColor = ((eventColoring != null) ? eventColoring.ModifyBackColor : AppContext2.Instance.ThemeColors.Colors.EventLog_ModifyBackColor);
				foreColor = ((eventColoring != null) ? eventColoring.ModifyForeColor : AppContext2.Instance.ThemeColors.Colors.EventLog_ModifyForeColor);
			}
			else if (eventType == EventType.CANCEL_ORDER)
			{
				backColor = ((eventColoring != null) ? eventColoring.RemoveBackColor : AppContext2.Instance.ThemeColors.Colors.EventLog_RemoveBackColor);
				foreColor = ((eventColoring != null) ? eventColoring.RemoveForeColor : AppContext2.Instance.ThemeColors.Colors.EventLog_RemoveForeColor);
			}
			else if (eventType == EventType.COMMENT)
			{
				backColor = ((eventColoring != null) ? eventColoring.RequestBackColor : AppContext2.Instance.ThemeColors.Colors.EventLog_RequestBackColor);
				foreColor = ((eventColoring != null) ? eventColoring.RequestForeColor : AppContext2.Instance.ThemeColors.Colors.EventLog_RequestForeColor);
			}
			return (foreColor: foreColor, backColor: backColor);
		}

		public override void OnApplyAlert()
		{
			base.OnApplyAlert();
		}

		/// <summary>
		/// IsInitialized is set before populate and ThemeChanged, and jbInit has to run before them
		/// because they use the selector, the table and eventColoring.
		/// </summary>
		public EventLogPanel(Charting.AppContext app) : base(app)
		{
			PanelIcon = Localization.Localizer.GetIcon("resources.Panels.eventLogPanel.ico");
			InactiveImage = Localization.Localizer.GetImage("resources.Panels.eventLogPanel.ico");
			ActiveImage = Localization.Localizer.GetImage("resources.Panels.Inverse.eventLogPanel.png");
			VisName = Charting.Localization2.Translate("panel.EventLog.NamePanel");
			jbInit();
			UpdatePanelName();
			IsInitialized = true;
			populate();
			ThemeChanged();
			// Localize ends by calling populate again. That call still returns early unless the
			// panel is ready and caching is possible.
			Localize();
		}

		public override string PanelHeader
		{
			get
			{
				return Charting.Localization2.Translate("panel.log");
			}
		}

		/// <summary>
		/// Serves both as the live EntryAdded handler and as the per-entry step of LoadEvents. An
		/// entry is dropped when there is no table, when its category is unchecked, or when the
		/// session has no DCache. Colours are computed once here and stored in the item, so later
		/// colour changes reach this row only through ApplyEventColors.
		/// </summary>
		private void AddEvent(AlertMessage ev)
		{
			if (PositionStore == null)
			{
				return;
			}
			if (criteriaControl != null && !criteriaControl.IsCategoryChecked(ev))
			{
				return;
			}
			if (global::Charting.UserSession.Current.DCache == null)
			{
				return;
			}
			(Color foreColor, Color backColor) colors = GetEventColors(ev, eventColoring);
			Color foreColor = colors.foreColor;
			Color backColor = colors.backColor;
			TableRow row = PositionStore.GetOrCreateRow(new EventLogItem(ev, global::Charting.AppContext.Instance.GetSettings(), global::Charting.UserSession.Current.DCache, foreColor, backColor));
			ApplyInfoIcon(row);
		}

		/// <summary>
		/// Handles EntryRemoved by removing the row with the given id. It does nothing when the
		/// table is absent.
		/// </summary>
		private void RemoveEvent(string id)
		{
			if (PositionStore == null)
			{
				return;
			}
			PositionStore.RemoveRow(id);
		}

		/// <summary>
		/// Handles LogCleared. The table's group expansion is saved before its rows are reset.
		/// </summary>
		private void ClearEvents()
		{
			PositionStore.SaveGroupExpansion();
			if (PositionStore != null)
			{
				PositionStore.ResetRows();
			}
		}

		/// <summary>
		/// Builds the table, the Clear popup item and the selector strip. The constructor must call
		/// it before populate and ThemeChanged.
		/// </summary>
		public override void jbInit()
		{
			InitializeLayout();
			PositionStore = new QuickTable();
			// An empty EventLogItem is bound as the row template for the table's columns.
			PositionStore.BindTable(new EventLogItem(), this);
			PositionStore.IsUpdating = false;
			PositionStore.AllowTotal = false;
			PositionStore.Dock = DockStyle.Fill;
			PositionStore.AllowMultiSelect = true;
			PositionStore.FullRowSelect = true;
			base.Controls.Add(PositionStore);
			PositionStore.PopupMenu = PopupMenu;
			PositionStore.AmountText = SetAmountText;
			// Column 3 becomes an unsortable button column. Its clicks arrive in
			// OnAfterButtonClick, and ApplyInfoIcon draws its icon.
			PositionStore.tableColumns[3].AllowSorting = false;
			PositionStore.tableColumns[3].IsButtonColumn = true;
			PositionStore.AfterButtonItem += new QuickTable.AfterButtonHandler(OnAfterButtonClick);
			PositionStore.AllowGrouping = false;
			loadingIndicator = new WaitingController(PositionStore);
			clearMenuItem = new ToolStripMenuItem(Charting.Localization2.Translate("panel.EventLog.menu.Clear"));
			clearMenuItem.Click += OnClearClick;
			PopupMenu.Items.Add(clearMenuItem);
			SetSizeLimited(794, 350);
			PositionOnOwner();
			selector = new NewTradeSelector(false, false);
			selector.Dock = DockStyle.Fill;
			selector.ReloadRequested += OnReloadRequested;
			selector.ShowCriteriaText = Charting.Localization2.Translate("panel.EventLog.selector.criterias.show");
			selector.HideCriteriaText = Charting.Localization2.Translate("panel.EventLog.selector.criterias.hide");
			criteriaControl = new EventAdvancedCriteriaControl();
			selector.AttachToHost(criteriaControl);
			// The strip is added after the Fill-docked table, so it sits lower in the z-order and
			// docks first. The table then fills the space below the strip's 26 pixels.
			selectorPanel.Dock = DockStyle.Top;
			selectorPanel.Height = 26;
			selectorPanel.Controls.Add(selector);
			base.Controls.Add(selectorPanel);
			InitializeSearchControl(null, selector);
			SearchPanel.Padding = new Padding(0, 0, 0, 0);
			BuildPopupMenu(true);
			HelpTopic = "eventsPanel.helpIndex";
			ProcessHotkeysMenu();
		}

		/// <summary>
		/// Acts only on column 3 clicks on client message entries. Any other column or event kind
		/// is ignored.
		/// </summary>
		private void OnAfterButtonClick(ITableItem item, int index)
		{
			if (index != 3)
			{
				return;
			}
			EventLogItem logItem = item as EventLogItem;
			if (logItem != null && logItem.Event.eventType == Instruments2.EventKind.ClientMsg)
			{
				SendEvent(logItem.Event);
			}
		}

		/// <summary>
		/// Updates the column 3 cell text from the item's label. When the label's out value is a
		/// non-empty string, the cell gets an icon style, and DrawText is turned off so the icon
		/// replaces the text. When the value is empty, style stays null, so the cell keeps its
		/// previous style. Hidden columns are never restyled. Exceptions are logged rather than
		/// thrown, so a faulty row cannot break AddEvent.
		/// </summary>
		private void ApplyInfoIcon(TableRow row)
		{
			try
			{
				if (!(PositionStore == null || row == null))
				{
					if (row.Item is EventLogItem)
					{
						bool flag = false;
						for (int i = 0; i < PositionStore.tableColumns.Count; i++)
						{
							CellStyle style = null;
							if (i == 3)
							{
								object value;
								row.Cells[i, true].Text = row.Item.getColumnLabel(i, out value);
								string text = value as string;
								if (text != null && text.Length != 0)
								{
									style = new CellStyle();
									style.Kind = 174;
									style.Image = AppContext2.Instance.ThemeColors.GetBitmap("components.advanced_symbol_lookup.info_icon_default.png", App.Runtime.ScaleMode.Default);
									style.HoverImage = AppContext2.Instance.ThemeColors.GetBitmap("components.advanced_symbol_lookup.info_icon_hover.png", App.Runtime.ScaleMode.Default);
									flag = true;
								}
							}
							if (style != null && !PositionStore.tableColumns[i].Hidden)
							{
								row.Cells[i, true].DrawText = !flag;
								row.Cells[i, true].Style = style;
							}
						}
					}
				}
			}
			catch (Exception e)
			{
				Utils.LogException(e);
			}
		}

		/// <summary>
		/// Empties only the table. The session log is left as it is, so a reload brings the entries
		/// back.
		/// </summary>
		protected void OnClearClick(object sender, EventArgs e)
		{
			if (PositionStore != null)
			{
				PositionStore.ResetRows();
			}
		}

		public override ArrayList Properties
		{
			get
			{
				// The selector's settings are appended to the base list so they are saved with the
				// panel. The setter passes the list only to the base; the selector settings are
				// restored in callBack.
				ArrayList properties = base.Properties;
				if (selector != null)
				{
					properties.AddRange(selector.GetProperties());
				}
				return properties;
			}
			set
			{
				base.Properties = value;
			}
		}

		public override void callBack(ArrayList properties)
		{
			// The same saved list is passed to both the criteria control and the selector, so each
			// one picks out its own entries.
			base.callBack(properties);
			if (criteriaControl != null)
			{
				criteriaControl.LoadProperties(properties);
			}
			if (selector != null)
			{
				selector.ApplyProperties(properties);
			}
		}

		public override ArrayList ColorProperties
		{
			get
			{
				// Adds one colour pair entry per event colour, all in a single group, and only
				// once the table exists. Each ColorPair holds the fore colour first and the back
				// colour second. The keys must match the ones looked up in
				// CallbackColorProperties, or edits are lost.
				ArrayList colorProperties = base.ColorProperties;
				if (PositionStore != null)
				{
					string group = "#1#" + Charting.Localization2.Translate("Eventlog.TradingEventsColors");
					ColorPair colorPair = new ColorPair(eventColoring.RequestForeColor, eventColoring.RequestBackColor);
					PropertyItem property = new PropertyItem("property.RequestColor", colorPair, 183, "property.colors_param");
					property.SortIndex = 1;
					property.Group = group;
					colorProperties.Add(property);
					colorPair = new ColorPair(eventColoring.MarginCallForeColor, eventColoring.MarginCallBackColor);
					property = new PropertyItem("property.MarginCallColor", colorPair, 183, "property.colors_param");
					property.SortIndex = 7;
					property.Group = group;
					colorProperties.Add(property);
					colorPair = new ColorPair(eventColoring.RefusedForeColor, eventColoring.RefusedBackColor);
					property = new PropertyItem("property.RefusedColor", colorPair, 183, "property.colors_param");
					property.Group = group;
					property.SortIndex = 5;
					colorProperties.Add(property);
					colorPair = new ColorPair(eventColoring.RiskWarningForeColor, eventColoring.RiskWarningBackColor);
					property = new PropertyItem("RiskWarning", colorPair, 183, "property.colors_param");
					property.Group = group;
					property.SortIndex = 4;
					colorProperties.Add(property);
					colorPair = new ColorPair(eventColoring.FilledForeColor, eventColoring.FilledBackColor);
					property = new PropertyItem("FilledColor", colorPair, 183, "property.colors_param");
					property.Group = group;
					property.SortIndex = 4;
					colorProperties.Add(property);
					colorPair = new ColorPair(eventColoring.ModifyForeColor, eventColoring.ModifyBackColor);
					property = new PropertyItem("property.ModifyColor", colorPair, 183, "property.colors_param");
					property.SortIndex = 3;
					property.Group = group;
					colorProperties.Add(property);
					colorPair = new ColorPair(eventColoring.CreateForeColor, eventColoring.CreateBackColor);
					property = new PropertyItem("property.CreateColor", colorPair, 183, "property.colors_param");
					property.Group = group;
					property.SortIndex = 2;
					colorProperties.Add(property);
					colorPair = new ColorPair(eventColoring.RemoveForeColor, eventColoring.RemoveBackColor);
					property = new PropertyItem("property.RemoveColor", colorPair, 183, "property.colors_param");
					property.SortIndex = 6;
					property.Group = group;
					colorProperties.Add(property);
				}
				return colorProperties;
			}
		}

		/// <summary>
		/// Each key is handled on its own. A missing entry, or one whose value is not a ColorPair,
		/// leaves that colour unchanged. FirstColor becomes the fore colour and SecondColor the
		/// back colour, matching how ColorProperties built them. Existing rows are then recoloured,
		/// and new rows pick the values up through AddEvent.
		/// </summary>
		public override void CallbackColorProperties(ArrayList properties)
		{
			base.CallbackColorProperties(properties);
			PropertyItem property = PropertyItem.Find(properties, "property.MarginCallColor");
			if (property != null && property.Value is ColorPair)
			{
				ColorPair colors = (ColorPair)property.Value;
				eventColoring.MarginCallForeColor = colors.FirstColor;
				eventColoring.MarginCallBackColor = colors.SecondColor;
			}
			property = PropertyItem.Find(properties, "property.RefusedColor");
			if (property != null && property.Value is ColorPair)
			{
				ColorPair colors = (ColorPair)property.Value;
				eventColoring.RefusedForeColor = colors.FirstColor;
				eventColoring.RefusedBackColor = colors.SecondColor;
			}
			property = PropertyItem.Find(properties, "FilledColor");
			if (property != null && property.Value is ColorPair)
			{
				ColorPair colors = (ColorPair)property.Value;
				eventColoring.FilledForeColor = colors.FirstColor;
				eventColoring.FilledBackColor = colors.SecondColor;
			}
			property = PropertyItem.Find(properties, "RiskWarning");
			if (property != null && property.Value is ColorPair)
			{
				ColorPair colors = (ColorPair)property.Value;
				eventColoring.RiskWarningForeColor = colors.FirstColor;
				eventColoring.RiskWarningBackColor = colors.SecondColor;
			}
			property = PropertyItem.Find(properties, "property.ModifyColor");
			if (property != null && property.Value is ColorPair)
			{
				ColorPair colors = (ColorPair)property.Value;
				eventColoring.ModifyForeColor = colors.FirstColor;
				eventColoring.ModifyBackColor = colors.SecondColor;
			}
			property = PropertyItem.Find(properties, "property.CreateColor");
			if (property != null && property.Value is ColorPair)
			{
				ColorPair colors = (ColorPair)property.Value;
				eventColoring.CreateForeColor = colors.FirstColor;
				eventColoring.CreateBackColor = colors.SecondColor;
			}
			property = PropertyItem.Find(properties, "property.RemoveColor");
			if (property != null && property.Value is ColorPair)
			{
				ColorPair colors = (ColorPair)property.Value;
				eventColoring.RemoveForeColor = colors.FirstColor;
				eventColoring.RemoveBackColor = colors.SecondColor;
			}
			property = PropertyItem.Find(properties, "property.RequestColor");
			if (property != null && property.Value is ColorPair)
			{
				ColorPair colors = (ColorPair)property.Value;
				eventColoring.RequestForeColor = colors.FirstColor;
				eventColoring.RequestBackColor = colors.SecondColor;
			}
			ApplyEventColors();
		}

		/// <summary>
		/// Re-translates the menu and selector captions and the criteria checkbox labels, then
		/// calls populate under the same ready and caching checks.
		/// </summary>
		public override void Localize()
		{
			base.Localize();
			if (clearMenuItem != null)
			{
				clearMenuItem.Text = Charting.Localization2.Translate("panel.EventLog.menu.Clear");
			}
			if (sendEventMenuItem != null)
			{
				sendEventMenuItem.Text = Charting.Localization2.Translate("panel.EventLog.menu.SendEvent");
			}
			if (selector != null)
			{
				selector.RefreshCaptions();
				selector.ShowCriteriaText = Charting.Localization2.Translate("panel.EventLog.selector.criterias.show");
				selector.HideCriteriaText = Charting.Localization2.Translate("panel.EventLog.selector.criterias.hide");
			}
			if (criteriaControl != null)
			{
				criteriaControl.UpdateCheckBoxLabels();
			}
			populate();
		}

		/// <summary>
		/// Builds the message and sends a one-row message with SendSingle, passing the first string
		/// of that row. Any other row count goes to SendMultiple, together with the entry id,
		/// settings, cache and instrument. The final flag is true unless the status is Bid or
		/// DecimalPercent. Exceptions are logged, so callers such as the button handler never see
		/// them.
		/// </summary>
		public static void SendEvent(AlertMessage ev)
		{
			try
			{
				EventMessage message = BuildEventMessage(ev);
				if (message == null)
				{
					return;
				}
				bool flag = ev.Status != Instruments2.EventStatus.Bid && ev.Status != Instruments2.EventStatus.DecimalPercent;
				if (message.Lines.Length == 1)
				{
					EventSender.SendSingle(message.Title, message.Lines[0][0], ReportLayout.column_header, flag);
				}
				else
				{
					EventSender.SendMultiple(message.Title, ev.Id, message.Lines, Charting.AppContext.Instance.GetSettings(), global::Charting.UserSession.Current.DCache, message.Instrument, flag);
				}
			}
			catch (Exception ex)
			{
				Utils.LogException(ex);
			}
		}

		/// <summary>
		/// Returns null for a null entry; the title is the translated action. An entry with one
		/// property yields one line. Any other count yields one [header, value] row for each
		/// property whose header and value text are both non-empty. For example, the properties
		/// (Price, 1.25), (Note, "") and (Time, a DateTime) give two rows: ["Price", "1.25"] and
		/// ["Time", that DateTime's Ticks as text]. An entry with no properties gets an empty Lines
		/// array.
		/// </summary>
		public static EventMessage BuildEventMessage(AlertMessage ev)
		{
			if (ev == null)
			{
				return null;
			}
			EventMessage message = new EventMessage
			{
				Title = Charting.Localization2.Translate(ev.action)
			};
			IInstrument instrument = null;
			if (global::Charting.UserSession.Current.DCache != null)
			{
				// The event names its instrument in its data (the TradableId / RouteId pairs).
				instrument = AlertMessage.FindInstrument(ev.ToPairs());
			}
			message.Instrument = instrument;
			// Unless the entry is plain text, the header is translated. The value is appended only
			// when it is a non-empty string, so a non-string value leaves just the translated
			// header.
			if (ev.Properties.Count == 1)
			{
				string text;
				if (!ev.IsPlainText())
				{
					text = Charting.Localization2.Translate(ev.Properties[0].Header);
					if (!string.IsNullOrEmpty(ev.Properties[0].Value as string))
					{
						text = text + ": " + ev.Properties[0].Value.ToString();
					}
				}
				else
				{
					text = ev.Properties[0].Value.ToString();
				}
				message.Lines = new string[][]
				{
					new string[]
					{
						text
					}
				};
				return message;
			}
			// In the multi-row case, headers are kept untranslated, unlike the single-property
			// case.
			List<EventField> list = new List<EventField>();
			for (int i = 0; i < ev.Properties.Count; i++)
			{
				if (!string.IsNullOrEmpty(ev.Properties[i].Header) && ev.Properties[i].Value != null && !string.IsNullOrEmpty(ev.Properties[i].Value.ToString()))
				{
					list.Add(ev.Properties[i]);
				}
			}
			string[][] array = new string[list.Count][];
			for (int j = 0; j < list.Count; j++)
			{
				if (list[j].Value is DateTime)
				{
					array[j] = new string[]
					{
						list[j].Header,
						((DateTime)list[j].Value).Ticks.ToString()
					};
				}
				else
				{
					array[j] = new string[]
					{
						list[j].Header,
						list[j].Value.ToString()
					};
				}
			}
			message.Lines = array;
			return message;
		}

		/// <summary>
		/// The send item is enabled only while a row is selected. Clear is enabled only while the
		/// table has rows.
		/// </summary>
		public override void preparePopup()
		{
			base.preparePopup();
			if (PositionStore != null && PositionStore.SelectedRows != null && PositionStore.SelectedRows.Count > 0)
			{
				ITableItem item = PositionStore.SelectedRows[0] as ITableItem;
				if (item != null && sendEventMenuItem != null)
				{
					sendEventMenuItem.Enabled = (item != null);
				}
			}
			else if (sendEventMenuItem != null)
			{
				sendEventMenuItem.Enabled = false;
			}
			if (PositionStore != null && PositionStore.Rows.Count > 0)
			{
				clearMenuItem.Enabled = true;
				return;
			}
			clearMenuItem.Enabled = false;
		}

		/// <summary>
		/// Does nothing until the panel state is ready and the session can cache. The selector is
		/// refreshed after the base populate.
		/// </summary>
		public override void populate()
		{
			if (m_panelMode != FormActivation.PanelState.ready)
			{
				return;
			}
			if (!global::Charting.UserSession.Current.IsCachingPossible())
			{
				return;
			}
			base.populate();
			if (selector != null)
			{
				selector.RefreshSelection();
			}
		}

		public override void UpdateSettings(bool showLots)
		{
			// All items are refreshed before the base applies the new settings.
			if (PositionStore != null)
			{
				PositionStore.UpdateAllItems(false);
			}
			base.UpdateSettings(showLots);
		}

		protected override void OnConnectToCore()
		{
			base.OnConnectToCore();
			// These three subscriptions pair with the removals in OnDisconnectFromCore. Removing a
			// newly built delegate works because C# delegate equality compares the target and the
			// method.
			global::Charting.UserSession.Current.GetEventLog().EntryAdded += new OrderTypes.EventCallback(AddEvent);
			global::Charting.UserSession.Current.GetEventLog().EntryRemoved += new Trading.Orders.TextHandler(RemoveEvent);
			global::Charting.UserSession.Current.GetEventLog().LogCleared += new Trading.Orders.NotifyHandler(ClearEvents);
		}

		protected override void OnDisconnectFromCore()
		{
			base.OnDisconnectFromCore();
			if (FeatureToggles != null)
			{
				global::Charting.UserSession.Current.GetEventLog().EntryAdded -= new OrderTypes.EventCallback(AddEvent);
				global::Charting.UserSession.Current.GetEventLog().EntryRemoved -= new Trading.Orders.TextHandler(RemoveEvent);
				global::Charting.UserSession.Current.GetEventLog().LogCleared -= new Trading.Orders.NotifyHandler(ClearEvents);
			}
		}

		/// <summary>
		/// Returns a fixed identifier instead of a display name.
		/// </summary>
		public override string ToString()
		{
			return "EVENTSPANEL";
		}

		/// <summary>
		/// Cancels any running reload first, so LoadEvents stops adding rows at its next check. It
		/// then unhooks the table and selector events, disposes the selector and the indicator, and
		/// finally lets the base tear down.
		/// </summary>
		public override void destroy()
		{
			sendEventMenuItem = null;
			if (refreshCancellation != null)
			{
				refreshCancellation.Cancel();
				refreshCancellation.Dispose();
				refreshCancellation = null;
			}
			if (PositionStore != null)
			{
				PositionStore.AfterButtonItem -= OnAfterButtonClick;
				PositionStore.AmountText = null;
			}
			if (selector != null)
			{
				selector.ReloadRequested -= OnReloadRequested;
				selector.DetachFromHost();
				selector.Dispose();
				selector = null;
			}
			criteriaControl = null;
			if (sendEventMenuItem != null)
			{
				sendEventMenuItem.Click -= OnSendEventClick;
				sendEventMenuItem = null;
			}
			loadingIndicator?.Dispose();
			loadingIndicator = null;
			base.destroy();
		}

		/// <summary>
		/// This async void event handler replaces any earlier reload with a new one. The token is
		/// copied into a local so that the check after the await tests this load, even after a
		/// later reload has replaced the field. clickClearall runs before the worker starts, and
		/// the await resumes on the UI thread.
		/// </summary>
		private async void OnReloadRequested(DateRangeChangedArgs prms)
		{
			if (refreshCancellation != null)
			{
				refreshCancellation.Cancel();
				refreshCancellation.Dispose();
				refreshCancellation = null;
			}
			refreshCancellation = new CancellationTokenSource();
			CancellationToken token = refreshCancellation.Token;
			loadingIndicator.Start();
			clickClearall(null, null);
			Task loadTask = Task.Run(() => LoadEvents(prms, token));
			await loadTask;
			// A cancelled load returns without hiding the indicator, because the load that
			// replaced it has already shown it again and will hide it when it finishes, or the
			// panel was destroyed and the indicator is gone.
			if (token.IsCancellationRequested)
			{
				return;
			}
			loadingIndicator.Stop();
		}

		/// <summary>
		/// Runs on a worker task. The token is checked after the query and before each entry, so a
		/// superseded or destroyed load stops adding rows. An empty result stops the indicator at
		/// once. IsLiveUpdating brackets the whole batch and IsUpdating brackets each AddEvent, and
		/// one repaint follows the final entry.
		/// </summary>
		private void LoadEvents(DateRangeChangedArgs prms, CancellationToken cancellationToken)
		{
			List<AlertMessage> list = global::Charting.UserSession.Current.GetEventLog().GetEvents(prms.StartTime, prms.EndTime, prms.Categories);
			if (cancellationToken.IsCancellationRequested)
			{
				return;
			}
			if (list.Count == 0)
			{
				loadingIndicator.Stop();
				return;
			}
			PositionStore.IsLiveUpdating = true;
			for (int i = 0; i < list.Count; i++)
			{
				if (cancellationToken.IsCancellationRequested)
				{
					return;
				}
				PositionStore.IsUpdating = true;
				AddEvent(list[i]);
				PositionStore.IsUpdating = false;
			}
			PositionStore.IsLiveUpdating = false;
			PositionStore.RequestRepaint();
		}

		/// <summary>
		/// Collects the entries of every selected row, each cast to EventLogItem, and opens
		/// ShowEventsReport only when there is at least one.
		/// </summary>
		private void OnSendEventClick(object sender, EventArgs e)
		{
			if (PositionStore == null)
			{
				return;
			}
			ArrayList selectedRows = PositionStore.SelectedRows;
			List<AlertMessage> list = new List<AlertMessage>();
			for (int i = 0; i < selectedRows.Count; i++)
			{
				list.Add(((EventLogItem)selectedRows[i]).Event);
			}
			if (list.Count > 0)
			{
				BugReportForm.ShowEventsReport(list);
			}
		}

		private void InitializeLayout()
		{
			Name = "Logs";
			// A manual start position lets jbInit place the panel itself with PositionOnOwner.
			base.StartPosition = FormStartPosition.Manual;
		}

		static EventLogPanel()
		{
			// Evaluated once, before the class is first used.
			IsWorkspaceRestricted = (FeatureToggles.IsRestrictedMode() || !Localization.Localizer.GetBoolean("panel.log.AllowAddToWorkspace"));
		}
	}
}
