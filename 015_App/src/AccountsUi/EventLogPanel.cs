/*
 * Shows a live log of trading events in a QuickTable2 grid, filled both by connector callbacks
 * while the panel is connected and by on-demand historical loads started from the search bar.
 * Every record, live or historical, goes through evs_NewEvent: it is filtered by the criteria
 * control, coloured by GetEventColors from the panel's own EventColoring, wrapped in an
 * EventLogItem row, and then decorated by doneRowhandling. The colour overrides are rewritten from
 * the theme in ThemeChanged or from user edits in CallbackColorProperties, and both paths then
 * repaint existing rows through RefreshEventColors. A historical load shows a wait dialog, clears
 * the grid, and runs LoadEventsWorker on a pool thread; the connector answers through
 * OnEventsLoaded with a list of records and/or a bool completion marker. Clicking the column-3
 * cell button on a symbol event opens a DDE form built from BuildEventDescriptor.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using com.TalnoNor.Trading.util;
using AccountsPanel;
using HotKeys;
using OrderEntry;
using Panels;
using PanelEnums;
using NetTrader;
using QuickTables;
using Dialogs;
using AppSettings;
using Localization;
using Calendar;
using AppContext = AppContext2.AppContext;

namespace AccountsUi
{
	[ControlName("EventsPanel") ]
	public class EventLogPanel : ApplicationPanel  
	{
		/// <summary>
		/// Computed once in the static constructor: true when the build is branded or when the
		/// localization flag for adding the log to a workspace is off.
		/// </summary>
		private static readonly bool restrictWorkspace;

		/// <summary>
		/// Toolbar search selector; its ReloadRequested event starts a historical load, and it
		/// hosts famControl as its criteria editor.
		/// </summary>
		private NewTradeSelector searchcontrol;
		private Panel selectionPanel;
		/// <summary>
		/// Criteria filter that each incoming event must match before it is added; when null,
		/// evs_NewEvent accepts every event.
		/// </summary>
		private EventCriteriaControl famControl;
		/// <summary>
		/// Wait dialog wrapped around the grid: shown when a load starts and closed through
		/// PrepareToClose when results arrive, when they are empty, or when a running load is
		/// replaced.
		/// </summary>
		private DeferedDialogWrapper dialogWrapper;
		/// <summary>
		/// Handle of the in-flight historical load. Non-null means a load is running;
		/// OnEventsLoaded with a bool clears it, and a new search request aborts it.
		/// </summary>
		private Thread thdGetEvents;
		private ToolStripMenuItem SendEvent;
		private ToolStripMenuItem miClear;
		/// <summary>
		/// Per-panel colour overrides for each event type. GetEventColors prefers these over the
		/// theme palette, and they are written back into the colour property list shown to the
		/// user.
		/// </summary>
		private EventColoring _eventColoring;

		static EventLogPanel()
		{
			restrictWorkspace = BrandingSettings.IsBranded() || !Localizer.GetFlag("panel.log.AllowAddToWorkspace");
		}

		/// <summary>
		/// selectionPanel and _eventColoring must exist before jbInit, because jbInit adds
		/// selectionPanel to Controls and row colouring reads _eventColoring. populate runs last
		/// and returns early unless the panel is connected and the user is an event manager.
		/// </summary>
		public EventLogPanel(AppContext app) : base(app)
		{
			selectionPanel = new Panel();
			_eventColoring = new EventColoring();
			PanelIcon = Localizer.GetIcon("resources.Panels.eventLogPanel.ico");
			PrimaryBitmap = Localizer.GetBitmap("resources.Panels.eventLogPanel.ico");
			SecondaryBitmap = Localizer.GetBitmap("resources.Panels.Inverse.eventLogPanel.png");
			VisName = Localizer.getResString("panel.EventLog.NamePanel");
			jbInit();
			UpdatePanelName();
            appendFlag = true;
			populate();
		}

		/// <summary>
		/// The setter ties the search control's visibility to the base toolbar flag, then hands the
		/// search control, or null when hidden, to SetUpSearchControl.
		/// </summary>
		public override bool ShowToolBar
		{
			get { return base.ShowToolBar; }
			set
			{
				searchcontrol.Visible = base.ShowToolBar = value;
				SetUpSearchControl(null, ShowToolBar ? searchcontrol : null, false);
			}
		}

		public override string PanelHeader {
            get { return Localizer.getResString("panel.log"); }
        }
		/// <summary>
		/// Receives each live event from the connector and each historical record from
		/// OnEventsLoaded. The event is dropped when there is no grid, when the criteria do not
		/// match, or when the instrument cache is missing. Otherwise it is coloured, added as a
		/// row, and its column-3 cell is decorated.
		/// </summary>
		private void evs_NewEvent(EventRecord ev)
        {
            if (this.SelectionState != null)
            {
                if (famControl == null || famControl.Matches(ev) == true)
                {
					// EventLogItem needs the instrument cache. Events that arrive before the cache
					// exists are discarded, not queued, so they will not appear until a reload.
					if (AppContext.CurrentUser().FunctionAccess.DCache == null)
					{
						return;
					}
					TreeRow addedRow;
					var pair = GetEventColors(ev, _eventColoring);
					Color forecolor = pair.forecolor;
					Color backcolor = pair.backcolor;
					
					addedRow = this.SelectionState.addRow(new EventLogItem(ev, FeatureFlags.GetServerTime(),
						AppContext.CurrentUser().FunctionAccess.DCache, forecolor, backcolor));
					doneRowhandling(addedRow);
                }
            }
         }
         /// <summary>
         /// Maps the event's type to a colour pair. Eight types are handled; any other type returns
         /// Color.Empty for both foreground and background. The tuple order is foreground first,
         /// then background.
         /// </summary>
         public static (Color forecolor, Color backcolor) GetEventColors(EventRecord ev, EventColoring eventColoring = null)
         {
            EventType type = ev.GetEventType();

            System.Drawing.Color backcolor = System.Drawing.Color.Empty;
            System.Drawing.Color forecolor = System.Drawing.Color.Empty;
            if (type == EventType.MARGIN_CALL)
            {
                // Color is a struct, so `eventColoring?.X` is null only when eventColoring itself
                // is null. A non-null EventColoring therefore always wins, even if the colour it
                // stores is Color.Empty; the static call with no argument uses the theme palette
                // instead.
                backcolor = eventColoring?.EventLog_MarginCallBackColor ?? ThemeManager.Current2().ThemePalette.EventLog_MarginCallBackColor;
                forecolor = eventColoring?.EventLog_MarginCallForeColor ?? ThemeManager.Current2().ThemePalette.EventLog_MarginCallForeColor;
            }
			else if (type == EventType.RISK_WARNING)
			{
				backcolor = eventColoring?.EventLog_RiskWarningBackColor ?? ThemeManager.Current2().ThemePalette.EventLog_RiskWarningBackColor;
				forecolor = eventColoring?.EventLog_RiskWarningForeColor ?? ThemeManager.Current2().ThemePalette.EventLog_RiskWarningForeColor;
			}
			else if (type == EventType.REFUSED)
            {
                backcolor = eventColoring?.EventLog_RefusedBackColor ?? ThemeManager.Current2().ThemePalette.EventLog_RefusedBackColor;
                forecolor = eventColoring?.EventLog_RefusedForeColor ?? ThemeManager.Current2().ThemePalette.EventLog_RefusedForeColor;
            }
            else if (type == EventType.FILLED)
            {
                backcolor = eventColoring?.EventLog_FilledBackColor ?? ThemeManager.Current2().ThemePalette.EventLog_FilledBackColor;
                forecolor = eventColoring?.EventLog_FilledForeColor ?? ThemeManager.Current2().ThemePalette.EventLog_FilledForeColor;
            }
            else if (type == EventType.CREATE)
            {
                backcolor = eventColoring?.EventLog_CreateBackColor ?? ThemeManager.Current2().ThemePalette.EventLog_CreateBackColor;
                forecolor = eventColoring?.EventLog_CreateForeColor ?? ThemeManager.Current2().ThemePalette.EventLog_CreateForeColor;
            }
            else if (type == EventType.MODIFY)
            {
                backcolor = eventColoring?.EventLog_ModifyBackColor ?? ThemeManager.Current2().ThemePalette.EventLog_ModifyBackColor;
                forecolor = eventColoring?.EventLog_ModifyForeColor ?? ThemeManager.Current2().ThemePalette.EventLog_ModifyForeColor;
            }
            else if (type == EventType.REMOVE)
            {
                backcolor = eventColoring?.EventLog_RemoveBackColor ?? ThemeManager.Current2().ThemePalette.EventLog_RemoveBackColor;
                forecolor = eventColoring?.EventLog_RemoveForeColor ?? ThemeManager.Current2().ThemePalette.EventLog_RemoveForeColor;
            }
            else if (type == EventType.REQUEST)
            {
                backcolor = eventColoring?.EventLog_RequestBackColor ?? ThemeManager.Current2().ThemePalette.EventLog_RequestBackColor;
                forecolor = eventColoring?.EventLog_RequestForeColor ?? ThemeManager.Current2().ThemePalette.EventLog_RequestForeColor;
            }
            return (forecolor, backcolor);

        }
        /// <summary>
        /// Passes the theme change on to the child controls, then overwrites all sixteen override
        /// colours with the current palette. Any custom colours set through CallbackColorProperties
        /// are therefore replaced whenever the theme changes.
        /// </summary>
        public override void ThemeChanged()
        {
            base.ThemeChanged();
            if (searchcontrol != null)
            {
                searchcontrol.ThemeChanged();
            }
            if (famControl != null)
            {
                famControl.ThemeChanged();
            }
            if (dialogWrapper != null)
            {
                dialogWrapper.ApplyTheme();
            }
            _eventColoring.EventLog_RequestBackColor = ThemeManager.Current2().ThemePalette.EventLog_RequestBackColor;
            _eventColoring.EventLog_RequestForeColor = ThemeManager.Current2().ThemePalette.EventLog_RequestForeColor;
            _eventColoring.EventLog_MarginCallBackColor = ThemeManager.Current2().ThemePalette.EventLog_MarginCallBackColor;
            _eventColoring.EventLog_MarginCallForeColor = ThemeManager.Current2().ThemePalette.EventLog_MarginCallForeColor;
            _eventColoring.EventLog_RefusedBackColor = ThemeManager.Current2().ThemePalette.EventLog_RefusedBackColor;
            _eventColoring.EventLog_RefusedForeColor = ThemeManager.Current2().ThemePalette.EventLog_RefusedForeColor;
            _eventColoring.EventLog_FilledBackColor = ThemeManager.Current2().ThemePalette.EventLog_FilledBackColor;
            _eventColoring.EventLog_FilledForeColor = ThemeManager.Current2().ThemePalette.EventLog_FilledForeColor;
            _eventColoring.EventLog_ModifyBackColor = ThemeManager.Current2().ThemePalette.EventLog_ModifyBackColor;
            _eventColoring.EventLog_ModifyForeColor = ThemeManager.Current2().ThemePalette.EventLog_ModifyForeColor;
            _eventColoring.EventLog_CreateBackColor = ThemeManager.Current2().ThemePalette.EventLog_CreateBackColor;
            _eventColoring.EventLog_CreateForeColor = ThemeManager.Current2().ThemePalette.EventLog_CreateForeColor;
            _eventColoring.EventLog_RemoveBackColor = ThemeManager.Current2().ThemePalette.EventLog_RemoveBackColor;
            _eventColoring.EventLog_RemoveForeColor = ThemeManager.Current2().ThemePalette.EventLog_RemoveForeColor;
			_eventColoring.EventLog_RiskWarningForeColor = ThemeManager.Current2().ThemePalette.EventLog_RiskWarningForeColor;
			_eventColoring.EventLog_RiskWarningBackColor = ThemeManager.Current2().ThemePalette.EventLog_RiskWarningBackColor;
			// Existing rows keep their old colours until they are recoloured here.
			RefreshEventColors();
        }
		/// <summary>
		/// Recomputes the colours of every row in sourceRows from _eventColoring and re-fetches the
		/// column-3 icons from the current palette. The view is refreshed once, after the loop.
		/// Exceptions are swallowed per row, so a row that fails does not stop the remaining rows
		/// from being recoloured.
		/// </summary>
		public void RefreshEventColors()
		{
			if (this.SelectionState != null)
			{
				for (int i = 0; i < this.SelectionState.sourceRows.Count; i++)
				{
					try
					{
						EventLogItem eri = this.SelectionState.sourceRows[i].Data as EventLogItem;
						if (eri != null)
						{
							var getPairColors = GetEventColors(eri._ev, _eventColoring);
							Color forecolor = getPairColors.forecolor;
							Color backcolor = getPairColors.backcolor;
							eri.ForegroundColor = forecolor;
							eri.BackgroundColor = backcolor;

							eri.ResetColors(null);

							// Only rows whose column-3 label is non-empty carry the info icons.
							// They are reloaded here so they follow the current theme.
							if (!string.IsNullOrEmpty(eri.getColumnLabel(3, out _)))
							{
								eri.rowcoll.colls[3].cellControl.icon_default = ThemeManager.Current2().ThemePalette.GetBitmap("components.advanced_symbol_lookup.info_icon_default.png", IconSize.Normal);
								eri.rowcoll.colls[3].cellControl.icon_hover = ThemeManager.Current2().ThemePalette.GetBitmap("components.advanced_symbol_lookup.info_icon_hover.png", IconSize.Normal);
							}
						}
					}
					catch
					{
					}
				}
				this.SelectionState.RefreshView();
			}
		}
        public override void OnApplyAlert()
        {
            base.OnApplyAlert();
        }

        /// <summary>
        /// Connector callback that removes one row by its id. It does nothing when the grid does
        /// not exist.
        /// </summary>
        void RemoveEvRow(string id)
        {
            if (this.SelectionState != null)
            {
                this.SelectionState.removeRow(id);
            }
        }
        /// <summary>
        /// Connector callback for clearing all events. It empties the grid's contents and then runs
        /// the grid's remove-all path.
        /// </summary>
        private void ClearList()
        {
            this.SelectionState.Clear();
            if (this.SelectionState != null)
            {
                this.SelectionState.callRemovalAll();
            }
        }
        /// <summary>
        /// Builds the grid, its popup menu and the search strip. The grid must exist before
        /// dialogWrapper, which wraps it. famControl must be attached to the search control before
        /// InitializeSearchControl runs.
        /// </summary>
        public override void jbInit()
        {
            InitializeComponent();
            SelectionState = new QuickTable2();
            SelectionState.InitColumns(new EventLogItem(), this);
            // Sorting is off by default, so live rows are appended in arrival order.
            // OnEventsLoaded turns it on only while each historical row is inserted.
            SelectionState.needSort = false;
            SelectionState.AllowTotal = false;
            SelectionState.Dock = DockStyle.Fill;
            SelectionState.useRepeat = true;
            SelectionState.IsEnabledFragmented = true;
            Controls.Add(SelectionState);
            SelectionState.PopupMenu = toolStrip;
            SelectionState.SetDefaultExportText = new QuickTable2.AmountFormatterHandler(SetAmountText);
            // Column 3 holds the info button and starts hidden; the user can show it.
            SelectionState.tableColumns[3].VisibleOnTable = false;
            SelectionState.tableColumns[3].HiddenByDefault = true;
            // Cell button clicks in the grid are routed to rowlistControl_RepaintRow.
            SelectionState.AfterButton += new QuickTable2.CellButtonHandler(rowlistControl_RepaintRow);
            dialogWrapper = new DeferedDialogWrapper(SelectionState);

            miClear = new ToolStripMenuItem(Localizer.getResString("panel.EventLog.menu.Clear"));
            miClear.Click += new EventHandler(OnClearClicked);
            ((ToolStrip)toolStrip).Items.Add(miClear);
            ResizePanel(794, 350);
            CenterOnOwner();
            searchcontrol = new NewTradeSelector(false, false);
            searchcontrol.Dock = DockStyle.Fill;
            searchcontrol.ReloadRequested += new CriteriaChangedHandler(Searchcontrol_OnClickToLook);
            searchcontrol.ShowCriteriasString = Localizer.getResString("panel.EventLog.selector.criterias.show");
            searchcontrol.HideCriteriasString = Localizer.getResString("panel.EventLog.selector.criterias.hide");
            famControl = new EventCriteriaControl();
            searchcontrol.AttachHost(famControl);
            selectionPanel.Dock = DockStyle.Top;
            // The search strip is a fixed 26-pixel band docked at the top, above the grid, which
            // fills the rest.
            selectionPanel.Height = 26;
            selectionPanel.Controls.Add(searchcontrol);
            Controls.Add(selectionPanel);
            InitializeSearchControl(null, searchcontrol);
            hscroll.Padding = new Padding(0, 0, 0, 0);
            BuildPopupMenu(true);
            HelpTopic = "eventsPanel.helpIndex";
            ProcessHotkeysMenu();
        }

        /// <summary>
        /// Handles the grid's AfterButton event. Only a click in column 3 of a row whose event
        /// category is Symbol opens the detail form; other columns and other categories are
        /// ignored.
        /// </summary>
        private void rowlistControl_RepaintRow(GridItem row, int index)
        {
            if (index == 3)
            {
                EventLogItem eri = row as EventLogItem;
                if (eri != null && eri._ev.EvType == EventCategory.Symbol)
                {
                    ShowEventDetails(eri._ev);
                }
            }
        }

        /// <summary>
        /// Decorates a newly added row. Only column 3 is touched: its label is written into FData,
        /// and when the highlight output is a non-empty string, a CellFormat with the info icons is
        /// attached. The other columns leave acd null and stay unchanged. Fixed columns are never
        /// given the format, and exceptions are logged, not thrown.
        /// </summary>
        private void doneRowhandling(TreeRow row)
        {
            try
            {
                if (this.SelectionState != null && row != null && row.Data is EventLogItem)
                {
                    bool isSet = false;
                    for (int i = 0; i < SelectionState.tableColumns.Count; i++)
                    {
                        CellFormat acd = null;
                        if (i == 3)
                        {
                            object highlight = null;
                            row.colls[i].FData = row.Data.getColumnLabel(i, out highlight);
                            if (!string.IsNullOrEmpty(highlight as string))
                            {
                                acd = new CellFormat();
                                acd.Highlight = 174;
                                acd.icon_default = ThemeManager.Current2().ThemePalette.GetBitmap("components.advanced_symbol_lookup.info_icon_default.png", IconSize.Normal);
                                acd.icon_hover = ThemeManager.Current2().ThemePalette.GetBitmap("components.advanced_symbol_lookup.info_icon_hover.png", IconSize.Normal);
                                isSet = true;
                            }
                        }
                        if (acd != null && SelectionState.tableColumns[i].isFixed == false)
                        {
                            // When acd is non-null, isSet has just been set true, so the tooltip
                            // is turned off on the cell that carries the icon.
                            row.colls[i].UseToolTip = !isSet;
                            row.colls[i].cellControl = acd;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.Log(ex);
            }
        }
        /// <summary>
        /// Menu handler for Clear: it removes all rows from the grid only and does not touch the
        /// connector.
        /// </summary>
        protected void OnClearClicked(object sender, System.EventArgs e)
        {
            if (this.SelectionState != null)
            {
                this.SelectionState.callRemovalAll();
            }
        }
        /// <summary>
        /// Appends the search control's settings to the base property list so they are saved with
        /// the panel; callBack restores them.
        /// </summary>
        public override ArrayList Properties
        {
            get
            {
                ArrayList list = base.Properties;
                if (searchcontrol != null)
                {
                    list.AddRange(searchcontrol.BuildPropertyList());
                }
                return list;
            }
            set { base.Properties = value; }
        }
        /// <summary>
        /// Restores the saved properties to the base panel, then to the criteria control, then to
        /// the search control.
        /// </summary>
        public override void callBack(ArrayList properties)
        {
            base.callBack(properties);
            if (famControl != null)
            {
                famControl.ApplyProperties(properties);
            }
            if (searchcontrol != null)
            {
                searchcontrol.ApplyProperties(properties);
            }
        }
        /// <summary>
        /// Exposes the eight colour pairs under one separator group for the properties editor.
        /// SortIndex sets their display order. Each key must match a lookup in
        /// CallbackColorProperties, and each PairColor stores the foreground as Color1 and the
        /// background as Color2.
        /// </summary>
        public override ArrayList ColorProperties
        {
            get
            {
                ArrayList dynPropertie = base.ColorProperties;
                if (SelectionState != null)
                {
					// Label of the separator group shared by all eight colour entries.
					string rowColors = "#1#" + Localizer.getResString("Eventlog.TradingEventsColors");

					PairColor cp = new PairColor(_eventColoring.EventLog_RequestForeColor,
					_eventColoring.EventLog_RequestBackColor);
					DynProperty dp = new DynProperty("property.RequestColor", cp, 183, "property.colors_param");
					dp.SortIndex = 1;
					dp.SeparatorGroup = rowColors;
					dynPropertie.Add(dp);

					cp = new PairColor(_eventColoring.EventLog_MarginCallForeColor, _eventColoring.EventLog_MarginCallBackColor);
					dp = new DynProperty("property.MarginCallColor", cp, 183, "property.colors_param");
					dp.SortIndex = 7;
					dp.SeparatorGroup = rowColors;
					dynPropertie.Add(dp);

					cp = new PairColor(_eventColoring.EventLog_RefusedForeColor, _eventColoring.EventLog_RefusedBackColor);
					dp = new DynProperty("property.RefusedColor", cp, 183, "property.colors_param");
					dp.SeparatorGroup = rowColors;
					dp.SortIndex = 5;
					dynPropertie.Add(dp);

					cp = new PairColor(_eventColoring.EventLog_RiskWarningForeColor, _eventColoring.EventLog_RiskWarningBackColor);
					dp = new DynProperty("RiskWarning", cp, 183, "property.colors_param");
					dp.SeparatorGroup = rowColors;
					dp.SortIndex = 4;
					dynPropertie.Add(dp);

					cp = new PairColor(_eventColoring.EventLog_FilledForeColor, _eventColoring.EventLog_FilledBackColor);
					dp = new DynProperty("FilledColor", cp, 183, "property.colors_param");
					dp.SeparatorGroup = rowColors;
					dp.SortIndex = 4;
					dynPropertie.Add(dp);

					cp = new PairColor(_eventColoring.EventLog_ModifyForeColor, _eventColoring.EventLog_ModifyBackColor);
					dp = new DynProperty("property.ModifyColor", cp, 183, "property.colors_param");
					dp.SortIndex = 3;
					dp.SeparatorGroup = rowColors;
					dynPropertie.Add(dp);

					cp = new PairColor(_eventColoring.EventLog_CreateForeColor, _eventColoring.EventLog_CreateBackColor);
					dp = new DynProperty("property.CreateColor", cp, 183, "property.colors_param");
					dp.SeparatorGroup = rowColors;
					dp.SortIndex = 2;
					dynPropertie.Add(dp);

					cp = new PairColor(_eventColoring.EventLog_RemoveForeColor, _eventColoring.EventLog_RemoveBackColor);
					dp = new DynProperty("property.RemoveColor", cp, 183, "property.colors_param");
					dp.SortIndex = 6;
					dp.SeparatorGroup = rowColors;
					dynPropertie.Add(dp);
				}
                return dynPropertie;
            }
        }
        /// <summary>
        /// Applies edited colour pairs by key. Each key is looked up on its own; when a key is
        /// missing or its value is not a PairColor, that event type keeps its current colours.
        /// Existing rows are repainted at the end.
        /// </summary>
        public override void CallbackColorProperties(ArrayList properties)
        {
            base.CallbackColorProperties(properties);
            DynProperty t = DynProperty.FindProperty(properties, "property.MarginCallColor");
            if (t != null && (t.Value is PairColor))
            {
                PairColor c = (PairColor)t.Value;
                // Color1 is the foreground and Color2 the background, mirroring how
                // ColorProperties built the pairs.
                _eventColoring.EventLog_MarginCallForeColor = c.Color1;
                _eventColoring.EventLog_MarginCallBackColor = c.Color2;
            }
            t = DynProperty.FindProperty(properties, "property.RefusedColor");
            if (t != null && (t.Value is PairColor))
            {
                PairColor c = (PairColor)t.Value;
                _eventColoring.EventLog_RefusedForeColor = c.Color1;
                _eventColoring.EventLog_RefusedBackColor = c.Color2;
            }
            t = DynProperty.FindProperty(properties, "FilledColor");
            if (t != null && (t.Value is PairColor))
            {
                PairColor c = (PairColor)t.Value;
                _eventColoring.EventLog_FilledForeColor = c.Color1;
                _eventColoring.EventLog_FilledBackColor = c.Color2;
            }
            t = DynProperty.FindProperty(properties, "RiskWarning");
            if (t != null && (t.Value is PairColor))
            {
                PairColor c = (PairColor)t.Value;
                _eventColoring.EventLog_RiskWarningForeColor = c.Color1;
                _eventColoring.EventLog_RiskWarningBackColor = c.Color2;
            }
            t = DynProperty.FindProperty(properties, "property.ModifyColor");
            if (t != null && (t.Value is PairColor))
            {
                PairColor c = (PairColor)t.Value;
                _eventColoring.EventLog_ModifyForeColor = c.Color1;
                _eventColoring.EventLog_ModifyBackColor = c.Color2;
            }
            t = DynProperty.FindProperty(properties, "property.CreateColor");
            if (t != null && (t.Value is PairColor))
            {
                PairColor c = (PairColor)t.Value;
                _eventColoring.EventLog_CreateForeColor = c.Color1;
                _eventColoring.EventLog_CreateBackColor = c.Color2;
            }
            t = DynProperty.FindProperty(properties, "property.RemoveColor");
            if (t != null && (t.Value is PairColor))
            {
                PairColor c = (PairColor)t.Value;
                _eventColoring.EventLog_RemoveForeColor = c.Color1;
                _eventColoring.EventLog_RemoveBackColor = c.Color2;
            }
            t = DynProperty.FindProperty(properties, "property.RequestColor");
            if (t != null && (t.Value is PairColor))
            {
                PairColor c = (PairColor)t.Value;
                _eventColoring.EventLog_RequestForeColor = c.Color1;
                _eventColoring.EventLog_RequestBackColor = c.Color2;
            }
            RefreshEventColors();
        }
        /// <summary>
        /// Re-reads the menu and search-strip texts, refreshes the criteria control, then calls
        /// populate, which reloads only when the panel is connected and the user is an event
        /// manager.
        /// </summary>
        public override void Localize()
        {
            base.Localize();
            if (miClear != null)
            {
                miClear.Text = Localizer.getResString("panel.EventLog.menu.Clear");
            }
            if (SendEvent != null)
            {
                SendEvent.Text = Localizer.getResString("panel.EventLog.menu.SendEvent");
            }
            if (searchcontrol != null)
            {
                searchcontrol.RefreshLocalization();
                searchcontrol.ShowCriteriasString = Localizer.getResString("panel.EventLog.selector.criterias.show");
                searchcontrol.HideCriteriasString = Localizer.getResString("panel.EventLog.selector.criterias.hide");
            }
            if (famControl != null)
            {
                famControl.ApplyLocalizedText();
            }

            populate();
        }

        /// <summary>
        /// Opens the detail form for an event. A descriptor with exactly one parameter row goes to
        /// the single-value form, passing that row's first string. Any other count, including zero,
        /// goes to the multi-value form together with the event time, server time, cache and
        /// instrument. Exceptions are logged.
        /// </summary>
        public static void ShowEventDetails(EventRecord ev)
        {
            try
            {
                var toolTipData = BuildEventDescriptor(ev);

                if (toolTipData == null)
                    return;
 
                // One row arises from the single-parameter branch of BuildEventDescriptor, or when
                // filtering leaves exactly one pair. In the latter case [0][0] is the parameter
                // name only: three parameters, two with empty values, reach this line and show
                // just the remaining name.
                if (toolTipData.Parameters.Length == 1)
                {
                    DDEForm.CreateDDEForm(toolTipData.Title, toolTipData.Parameters[0][0], DDEMode.Get, true);
                }
                else
                {
                    DDEForm.CreateMultiDDEForm(toolTipData.Title, ev.EvTime, toolTipData.Parameters,
                        AppContext.CurrentUser().GetServerTime(), AppContext.CurrentUser().FunctionAccess.DCache, toolTipData.symbol, true);
                }
            }
            catch (Exception ex)
            {
                Utils.Log(ex);
            }

        }

        /// <summary>
        /// Returns null for a null event. Otherwise the title is the localized message, and the
        /// instrument is looked up by the event's symbol name when the cache exists; it stays null
        /// otherwise.
        /// </summary>
        public static EventDescriptor BuildEventDescriptor(EventRecord ev)
        {
            if (ev == null)
                return null;

            var res = new EventDescriptor();

            res.Title = Localizer.getEventString(ev.EvMessage);

            Instrument2 f = null;
            if (AppContext.CurrentUser().FunctionAccess.DCache != null)
            {
                AppContext.CurrentUser().FunctionAccess.DCache.Instruments.TryGetInstrument(ev.GetSymbolName(), ref f);
            }
            res.symbol = f;
            List<EventParameter> filteredItemParameters;
            // For a single parameter, the text is the localized name, followed by ": value" only
            // when the value is a non-empty string. For example, an int value of 5 is dropped,
            // because `as string` yields null, and only the name is shown.
            if (ev.ItemParameters.Count == 1)
            {
                string t = Localizer.getEventString(ev.ItemParameters[0].Name);
                if (!string.IsNullOrEmpty(ev.ItemParameters[0].Value as string))
                {
                    t = t + ": " +  ev.ItemParameters[0].Value.ToString();
                }
                res.Parameters=new string[][] { new string[] { t } };
            }
            else
            {
                // With zero or two or more parameters, only those with a non-empty name and a
                // non-empty value string are kept. Names are passed through unlocalized, and each
                // row becomes a name/value pair.
                filteredItemParameters = new List<EventParameter>();
                for (int i = 0; i < ev.ItemParameters.Count; i++)
                {
                    if (!string.IsNullOrEmpty(ev.ItemParameters[i].Name) && 
                        ev.ItemParameters[i].Value != null && 
                        !string.IsNullOrEmpty(ev.ItemParameters[i].Value.ToString()))
                        filteredItemParameters.Add(ev.ItemParameters[i]);
                }
                string[][] parameters = new string[filteredItemParameters.Count][];
                for (int i = 0; i < filteredItemParameters.Count; i++)
                {
                    // DateTime values are passed as their tick count in decimal text, not as
                    // formatted dates.
                    if (filteredItemParameters[i].Value is DateTime)
                    {
                        parameters[i] = new string[] { filteredItemParameters[i].Name, ((DateTime)filteredItemParameters[i].Value).Ticks.ToString() };
                    }
                    else
                    {
                        parameters[i] = new string[] { filteredItemParameters[i].Name, filteredItemParameters[i].Value.ToString() };
                    }

                }
                res.Parameters=parameters;
            }

            return res;

        }

        /// <summary>
        /// Enables the send item only when at least one row is selected, and enables Clear only
        /// when the grid holds rows. miClear is created in jbInit, so it is non-null here.
        /// </summary>
        public override void preparePopup()
        {
            base.preparePopup();
            if (SelectionState != null && SelectionState.SelectedRows != null && SelectionState.SelectedRows.Count > 0)
            {
                GridItem evr = SelectionState.SelectedRows[0] as GridItem;
                if (evr != null && SendEvent != null)
                {
                    SendEvent.Enabled = evr != null;
                }
            }
            else if (SendEvent != null)
            {
                SendEvent.Enabled = false;
            }
            if (SelectionState != null && SelectionState.sourceRows.Count > 0)
            {
                miClear.Enabled = true;
            }
            else
            {
                miClear.Enabled = false;
            }

        }


        /// <summary>
        /// Loads nothing unless the panel is connected and the user has event-manager access. When
        /// both hold, the base panel populates and the search control refreshes its selection.
        /// </summary>
        public override void populate()
        {
            if (connectedState != PanelState.Connected)
            {
                return;
            }
            if (!AppContext.CurrentUser().FunctionAccess.IsEventManager())
            {
                return;
            }
            base.populate();
            if (this.searchcontrol != null)
            {
                this.searchcontrol.RefreshSelection();
            }
        }
        /// <summary>
        /// The grid always receives false, whatever showLots is; the base panel receives the real
        /// value.
        /// </summary>
        public override void UpdateSettings(bool showLots)
        {
            if (SelectionState != null)
            {
                SelectionState.UpdateSettings(false);
            }
            base.UpdateSettings(showLots);
        }
        /// <summary>
        /// Subscribes three connector events: new event, clear by account id, and clear all. Each
        /// subscription is matched by an EVOff call in OnDisconnectFromCore.
        /// </summary>
        protected override void OnConnectToCore()
        {
            base.OnConnectToCore();

            FeatureFlags.FunctionAccess.GetConnector().EVOnGetEvent(new TradeEventHandler(evs_NewEvent));
            FeatureFlags.FunctionAccess.GetConnector().EVOnClearEventsForAccount(new OnClearEventsForAccountDel(RemoveEvRow));
            FeatureFlags.FunctionAccess.GetConnector().EVOnClearEvents(new VoidEventHandler(ClearList));
        }

        protected override void OnDisconnectFromCore()
        {
            base.OnDisconnectFromCore();
            // Unsubscribes only when FeatureFlags is available, passing fresh delegates for the
            // same handler methods.
            if (FeatureFlags != null)
            {
                FeatureFlags.FunctionAccess.GetConnector().EVOffGetEvent(new TradeEventHandler(evs_NewEvent));
                FeatureFlags.FunctionAccess.GetConnector().EVOffClearEventsForAccount(new OnClearEventsForAccountDel(RemoveEvRow));
                FeatureFlags.FunctionAccess.GetConnector().EVOffClearEvents(new VoidEventHandler(ClearList));
            }
        }
        public override string ToString()
        {
            return "EVENTSPANEL";
        }

        /// <summary>
        /// Stops any running load, detaches the grid and search handlers, disposes the search
        /// control and the wait dialog, nulls the references, and only then tears down the base
        /// panel.
        /// </summary>
        public override void destroy()
        {
            SendEvent = null;
            if (thdGetEvents != null)
            {
                thdGetEvents.Abort();
                thdGetEvents = null;
            }
            if (SelectionState != null)
            {
                SelectionState.AfterButton -= new QuickTable2.CellButtonHandler(rowlistControl_RepaintRow);
                SelectionState.SetDefaultExportText = null;
            }
            if (searchcontrol != null)
            {
                searchcontrol.ReloadRequested -= new CriteriaChangedHandler(Searchcontrol_OnClickToLook);
                searchcontrol.DetachFromHost();
                searchcontrol.Dispose();
                searchcontrol = null;
            }
            famControl = null;

            if (SendEvent != null)
            {
                SendEvent.Click -= new System.EventHandler(SendEvent_Click);
                SendEvent = null;
            }
            if (dialogWrapper != null)
            {
                dialogWrapper.Dispose();
            }
            dialogWrapper = null;

            base.destroy();
        }

        /// <summary>
        /// Handles a search request. If a load is already running, it closes the dialog, aborts the
        /// load and reports completion with false. When the request carries an "allowCancel" key,
        /// that ends it as a cancel. Otherwise it shows the wait dialog, clears the grid, and
        /// queues LoadEventsWorker.
        /// </summary>
        private void Searchcontrol_OnClickToLook(DateTime startTime, DateTime endTime, System.Collections.Hashtable par)
        {
            if (thdGetEvents != null)
            {
                dialogWrapper.PrepareToClose();
                thdGetEvents.Abort();
                thdGetEvents = null;
                // false clears thdGetEvents but leaves the grid's data source as it is.
                OnEventsLoaded(false);
                if (
                    par != null &&
                    par.ContainsKey("allowCancel")
                    )
                {
                    return;
                }
            }
            dialogWrapper.ShowDialog();
            clickClearall(null, null);

            // Packing the arguments as an object[] makes LoadEventsWorker take the ranged,
            // asynchronous query branch.
            object param = new object[] { startTime, endTime, par };

            thdGetEvents = ThreadPoolHelper.AddWork(new WaitCallback(LoadEventsWorker), param);
        }


        /// <summary>
        /// With an object[] argument, it asks the connector for the time range and passes
        /// OnEventsLoaded as the callback. With any other argument, it fetches all events
        /// synchronously, delivers the list, then signals completion with true.
        /// </summary>
        public void LoadEventsWorker(object obj)
        {
            if (obj is object[])
            {
                object[] objs = (object[])obj;
                FeatureFlags.FunctionAccess.GetConnector().QvGetEvents((DateTime)objs[0],
                    (DateTime)objs[1], new WaitCallback(OnEventsLoaded), (System.Collections.Hashtable)objs[2]);
            }
            else
            {
                List<EventRecord> evs = FeatureFlags.FunctionAccess.GetConnector().QvGetEvents();
                OnEventsLoaded(evs);
                OnEventsLoaded(true);
            }
        }
        /// <summary>
        /// Accepts two kinds of input. A list of records adds its rows, while an empty list only
        /// closes the dialog. A bool is a completion marker: true also resets the grid's data
        /// source, and both values clear thdGetEvents. Any other non-list value is marshalled to
        /// the UI thread when needed, then ignored.
        /// </summary>
        public void OnEventsLoaded(object obj)
        {
            List<EventRecord> listEvents = obj as List<EventRecord>;
            if (listEvents == null)
            {
                // Only the non-list path is marshalled to the search control's UI thread; a list
                // is processed on whatever thread calls in.
                if (searchcontrol != null && searchcontrol.InvokeRequired)
                {
                    searchcontrol.BeginInvoke(new WaitCallback(OnEventsLoaded), new object[] { obj });
                    return;
                }
                if (obj is bool)
                {
                    if (obj is bool && (bool)obj)
                    {
                        SelectionState.setDataSource(null);
                    }
                    thdGetEvents = null;
                }

                return;
            }
            if (listEvents.Count == 0)
            {
                dialogWrapper.PrepareToClose();
                return;
            }

            // beginUpdate batches the inserts. needSort is true only around each historical
            // insert, so those rows are placed in sorted order, while live rows added later are
            // appended.
            SelectionState.beginUpdate = true;
            for (int i = 0; i < listEvents.Count; i++)
            {
                SelectionState.needSort = true;
                evs_NewEvent(listEvents[i]);
                SelectionState.needSort = false;
            }
            SelectionState.beginUpdate = false;
            SelectionState.RefreshView();
            dialogWrapper.PrepareToClose();
        }
        /// <summary>
        /// Gathers the underlying records of the selected rows, casting each one to EventLogItem,
        /// and opens the report screen only when at least one row was selected.
        /// </summary>
        private void SendEvent_Click(object sender, EventArgs e)
        {
            if (SelectionState == null) return;
            System.Collections.ArrayList source = SelectionState.SelectedRows;
            List<EventRecord> evs = new List<EventRecord>();
            for (int i = 0; i < source.Count; i++)
            {
                evs.Add(((EventLogItem)source[i])._ev);
            }

            if (evs.Count > 0)
            {
                BugsReportScreen.ShowEvents(evs);
            }
        }
        #region Component Designer generated code
        /// <summary>
        /// Sets the panel's internal name and makes its start position manual, which the size and
        /// centering calls in jbInit rely on.
        /// </summary>
        private void InitializeComponent()
        {
            this.Name = "Logs";
            this.StartPosition = FormStartPosition.Manual;

        }
        #endregion
    }
}
