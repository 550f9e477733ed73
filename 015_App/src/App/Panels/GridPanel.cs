/*
 * Shows a grid of embedded chart panels, rows by columns, inside a GridControl, with a toolbar to
 * pick the grid size, recreate the layout and reload every chart. RebuildGrid is the central path:
 * it keeps the first rows×columns existing cells, closes the surplus ones that are forms, creates
 * new chart panels for the empty cells, hands them to the grid control and stores them in panels.
 * Most lifecycle overrides (theme, localization, updates, settings, keys) call the base first and
 * then each child. Population runs on a background thread that posts each child's
 * PopulateWaitFinish to the UI thread, one child at a time. Saved settings hold the row and column
 * counts, the grid control settings and per-child settings in list order, so a restore depends on
 * RebuildGrid having created matching cells first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using System.Linq;
using System.Xml;
using AccountSelection;
using Bindings2;
using Controls2;
using Core2;
using FormActivation;
using Resources;
using RssManagement;
using Serialization;
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using Task = System.Threading.Tasks.Task;
// The child's PopulateWaitFinish(Action done), invoked on the UI thread.
using PopulateCallback = System.Action<System.Action>;
using PanelMode = FormActivation.PanelState;

namespace App.Panels
{
	[ScreenName("GridPanel")]
	public partial class GridPanel : ApplicationPanelBase
	{
		#region FIELDS AND PROPERTIES

		public override bool ShowToolBar
		{
			get => base.ShowToolBar;
			// The setter writes the base value and copies it onto the toolbar's visibility; the
			// getter reads only the base.
			set => toolBar.Visible = base.ShowToolBar = value;
		}

		public override bool Locked
		{
			get => base.Locked;
			set
			{
				// Children are locked before the base value changes; RebuildGrid calls
				// SetPanelsLock(Locked) again so that newly created cells follow the current
				// state.
				SetPanelsLock(value);
				base.Locked = value;
			}
		}

		private void SetPanelsLock(bool value)
		{
			ChildPanels.ForEach(p => p.Locked = value);
		}

		public ApplicationPanelBase SelectedPanel
		{
			// Yields null when the grid's active control is not an ApplicationPanelBase.
			// RebuildGrid and ActivateSelectedPanel assign null to the setter to clear
			// maximization.
			get { return m_panel.GetActiveControl() as ApplicationPanelBase; }
			set { m_panel.SetMaximizedControl(value); }
		}

		/// <summary>
		/// Returns the panels field itself, which RebuildGrid replaces with a new list and destroy
		/// sets to null.
		/// </summary>
		public List<ApplicationPanelBase> ChildPanels { get { return panels; } }

		public override List<ActionInfo> GetActions { get { return m_actions; } }

		#endregion

        #region CONSTRUCTOR
        public GridPanel(global::Charting.AppContext app) : base(app)
        {
            // The default layout is 2 by 2, so the RebuildGrid call at the end of the constructor
            // fills up to four cells.
            m_row = m_column = 2;
            m_isContainer = true;
            m_hasLinking = true;
            m_panel = new GridControl();
            m_panel.Dock = DockStyle.Fill;
            Controls.Add(m_panel);
            //create toolbar
            toolBar = new Panel();
            toolBar.Height = 24;
            toolBar.Dock = DockStyle.Top;
            toolBar.Padding = new Padding(0, 0, 0, 3);
            this.Controls.Add(toolBar);
            m_refreshButton = new AdvancedButton();
            m_refreshButton.ImageAlign = ContentAlignment.MiddleCenter;
            m_refreshButton.MainButtonGroupLocation = AdvancedButtonGroupLocation.Right;
            m_refreshButton.Dock = DockStyle.Left;
            m_refreshButton.Width = 25;
            m_refreshButton.Name = "refreshAllChartsButton";
            m_refreshButton.Click += refreshAllChartsButton_Click;
            toolBar.Controls.Add(m_refreshButton);
            m_certainButton = new AdvancedButton();
            m_certainButton.Style = AdvancedButtonStyle.Standard;
            m_certainButton.Dock = DockStyle.Left;
            m_certainButton.Width = 45;
            m_certainButton.AutoExpandOnClick = true;
            m_certainButton.ShowSubItems = true;
            mi_Epanel = new GridSizeMenuItem();
            // Cell clicks on the size picker run gridSizeMenuItem_Click, which copies the chosen
            // size into m_row/m_column and rebuilds.
            mi_Epanel.AddCellClickHandler(
                new EventHandler(gridSizeMenuItem_Click));
            m_certainButton.DropDownItems.Add(mi_Epanel);
            m_certainButton.DropDownItems.Add(new ToolStripSeparator());
            mi_recreatePanel = new ToolStripMenuItem();
            mi_recreatePanel.Click += new EventHandler(recreatePanelMenuItem_Click);
            m_certainButton.DropDownItems.Add(mi_recreatePanel);
            toolBar.Controls.Add(m_certainButton);
            m_loadingLabel = new AdvancedLabel();
            m_loadingLabel.Dock = DockStyle.Fill;
            m_loadingLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // The label also fills the panel; RebuildGrid shows it while m_panel is hidden and
            // hides it again at the end.
            Controls.Add(m_loadingLabel);
            m_linking = ApplicationPanelBase.ButtonState.AUTO;
            SetSizeLimited(1000, 600);
            // All toolbar controls exist by this point. RebuildGrid runs before Localize, so the
            // children it creates are translated by Localize's loop over panels.
            ThemeChanged();
            RebuildGrid();
            Localize();
            HelpTopic = "gridPanel.helpIndex";
        }

        #endregion

        #region EVENTS

        private void refreshAllChartsButton_Click(object sender, EventArgs e)
        {
            // Only AdvancedChartPanel2 children are reloaded, and other kinds are skipped. The
            // button stays disabled until UpdateTotal enables it again.
            foreach (AdvancedChartPanel2 title in panels.OfType<AdvancedChartPanel2>())
            {
                title.chartControl.ReloadChart(true, false, false);
            }
            m_refreshButton.Enabled = false;
        }

		public override void AccountLinking_In(List<Account> accounts, ApplicationPanelBase app = null)
		{
			// Every child except the one passed as app receives the accounts. Each recipient's
			// m_noAccountChanged is set for the call and restored to its earlier value in finally.
			// A child that throws is skipped without stopping the loop.
			try
			{
				if(panels == null)
					return;
				for(int i = 0; i < panels.Count; i++)
				{
					if(!ReferenceEquals(panels[i], app))
					{
						bool tmp = panels[i].m_noAccountChanged;
						try
						{
							panels[i].m_noAccountChanged = true;
							panels[i].AccountLinking_In(accounts);
						}
						catch { }
						finally
						{
							panels[i].m_noAccountChanged = tmp;
						}
						
					}
				}
			}
			catch { }
		}

		public override void SymbolLinking_In(LorbeVik.Cache.Instruments.InstrumentDescription symbol, ApplicationPanelBase app = null)
		{
			try
			{
				if(panels == null)
					return;
				for(int i = 0; i < panels.Count; i++)
				{
					// A child receives the symbol only when this grid's link colour is not NO and
					// the child's m_linking equals that colour or is AUTO. Unlike account linking,
					// the source panel is not excluded. m_noSymbolChanged is set for the call and
					// then set to false, not restored.
					if(CurrentSymbolLinkColor != ApplicationPanelBase.ButtonState.NO)
					{
						if(panels[i].m_linking == CurrentSymbolLinkColor
						   || panels[i].m_linking == ApplicationPanelBase.ButtonState.AUTO)
						{
							try
							{
								panels[i].m_noSymbolChanged = true;
								panels[i].SymbolLinking_In(symbol);
							}
							catch { }
							finally
							{
								panels[i].m_noSymbolChanged = false;
							}
						}
					}
				}
			}
			catch { }
		}

		#endregion

		#region METHODS

		internal override void RefreshHeaderButtons()
		{
			base.RefreshHeaderButtons();
			foreach(ApplicationPanelBase panel in panels)
			{
				panel.RefreshHeaderButtons();
			}
		}

		public void RebuildGrid()
		{
			// Returns without changes when the panel kind resolves to Disabled or the advanced
			// chart panel is hidden, even if a caller has already changed m_row/m_column.
			if(DisplayModeResolver.Resolve("NAME_TERCERACHART_PANEL", null) == PanelState.Disabled || Localizer.IsHidden("panel.advancedChart"))
				return;
			SetPanelMode();

            // Clears maximization and swaps the grid for the loading label. Refresh repaints at
            // once so the label shows during the synchronous rebuild.
            SelectedPanel = null;
			m_panel.Visible = false;
			m_certainButton.ActionHideDropDown();
			m_loadingLabel.Visible = true;
			this.Refresh();
			int rowQty = m_row;
			int colQty = m_column;
			int size = rowQty * colQty;
			List<ApplicationPanelBase> alist = new List<ApplicationPanelBase>();
			List<Control> list = new List<Control>();
			// Existing cells are reused in the order GetAllControls returns them.
			m_panel.GetAllControls(list);

			// Example: going from 3×3 to 2×2 (size 4) keeps the first four cells and closes the
			// other five if they are forms. Going from 2×2 to 3×3 keeps all four cells, and the
			// next loop creates five more.
			for(int i = 0; i < list.Count; i++)
			{
				if(i < size)
				{
					alist.Add((ApplicationPanelBase)list[i]);
					continue;
				}
				//remove panels
				Form f = list[i] as Form;
				if(f != null)
					f.Close();
			}
			// Layout is suspended while the new panels are constructed and released after the
			// loop.
			TalnoNor.Workspaces.WorkspaceManager.Instance.IsLayoutSuspended = true;
			//add new
			for(int i = alist.Count; i < size; i++)
			{
				ApplicationPanelBase panel = null;
				{//simple chart panel
					m_refreshButton.Visible = true;
					m_refreshButton.Enabled = true;
                    // Each new cell is a chart panel without order entry. The flags below embed it
                    // in the grid: not top-level, borderless, not detached, no maximize button, no
                    // trade panel or mouse zoom.
                    panel = new AdvancedChartPanel2(global::Charting.AppContext.Instance, false, PanelKind.GridPanel) {ShowOrderEntry = false};
					panel.SaveDeafaultSettings(true);

					panel.IsDetached = false;
					panel.m_panelMode = PanelState.Ready;
					panel.m_managerButton = null;
					panel.m_showHdrMenu = false;
                    panel.m_canMaximize = false;

					panel.ShowInTaskbar = true;
					panel.TopLevel = false;
					panel.FormBorderStyle = FormBorderStyle.None;
					panel.m_showTradePanel = false;
					panel.m_showIcons = false;
					panel.HasHeader = true;
					panel.m_panelLockable = true;
					panel.m_mouseZoomEnabled = false;
                    
					panel.IsInitialized = false;
					// Called after the header and icon flags are set.
					panel.UpdatePadding();
				}
				alist.Add(panel);
			}

			TalnoNor.Workspaces.WorkspaceManager.Instance.IsLayoutSuspended = false;

			// The grid gets the panels in list order, and the settings save and load code depends
			// on that order.
			m_panel.SetDimension(rowQty, colQty, alist.ToArray());
			mi_recreatePanel.Enabled = m_panel.CanRecreate();
			// The field is replaced only after the grid control holds the new cells.
			panels = alist;
			// Once the grid is populated, only cells not yet populated are loaded, so kept cells
			// are not reloaded.
			if(IsPopulated)
				Populate(panels.Where(x => !x.IsPopulated).ToList());
			// Pending symbols are matched by position against the new list.
			applyPendingSymbols();
            m_loadingLabel.Visible = false;
			this.Refresh();
			m_panel.Visible = true;
			// Runs after surplus panels were closed, so memory they held can be reclaimed in the
			// background.
			CollectGarbageAsync();
			TalnoNor.Workspaces.WorkspaceManager.Instance.LayoutChanged = true;
			SetPanelsLock(Locked);
		}

		private void LinkSymbols(List<LorbeVik.Cache.Instruments.InstrumentDescription> list)
		{
			// Pairs list[i] with panels[i] and ignores extra symbols. Example: five symbols on a
			// 2×2 grid link the first four. No link-colour check or m_noSymbolChanged flag is
			// applied here.
			if (panels == null) return;
			for (int i = 0; i < list.Count; i++)
			{
				if (i >= panels.Count)
					break;
				panels[i].SymbolLinking_In(list[i]);
			}
		}

		private void applyPendingSymbols()
		{
			// The list is left in place, so every RebuildGrid assigns it again by position.
			if (m_pendingSymbols != null && m_pendingSymbols.Count > 0)
			{
				LinkSymbols(m_pendingSymbols);
			}
		}

		private void gridSizeMenuItem_Click(object sender, EventArgs e)
		{
			// Both dimensions come from the picker's current selection; RebuildGrid then keeps,
			// closes or adds cells to match.
			m_row = mi_Epanel.GetSelectedSize().Rows;
			m_column = mi_Epanel.GetSelectedSize().Columns;
			RebuildGrid();
		}

		private void recreatePanelMenuItem_Click(object sender, EventArgs e)
		{
			// The menu item is enabled only when CanRecreate was true at the last rebuild.
			m_panel.Recreate();
		}

		public override string ToString()
		{
			return "GRIDPANEL";
		}

		public override void destroy()
		{
			// Stops background population before the list and grid go away, so DoPopulate does not
			// keep posting to them.
			if (populateThread != null)
			{
				populateThread.Abort();
				populateThread = null;
			}
            CollectGarbageAsync();
			panels = null;
			if(m_panel != null)
			{
				m_panel.Dispose();
				m_panel = null;
			}
			base.destroy();
		}

		public override void Localize()
		{
			// Each toolbar control is null-checked before use.
			base.Localize();
			if(m_certainButton != null)
			{
				m_certainButton.Tooltip = global::Charting.Localization2.Translate("panel.GridPanel.recreateButton.ToolTip");
			}
			if(mi_recreatePanel != null)
			{
				mi_recreatePanel.Text = global::Charting.Localization2.Translate("panel.GridPanel.resetMI.Text");
			}
			if(m_refreshButton != null)
			{
				m_refreshButton.Tooltip = global::Charting.Localization2.Translate("panel.GridPanel.refreshAllCharts.ToolTip");
			}
			// A child that throws ends the loop for the rest, but the loading label text is still
			// set afterwards.
			try
			{
				if (panels != null)
				{
					for (int i = 0; i < panels.Count; i++)
					{
						panels[i].Localize();
					}
				}
			}
			catch { }
			if(m_loadingLabel != null)
			{
				m_loadingLabel.Text = global::Charting.Localization2.Translate("panel.GridPanel.loadingLabel");
			}
		}

		public override string PanelHeader
		{
			get { return global::Charting.Localization2.Translate("ribbon.tools.grid"); }
		}

		public override void ThemeChanged()
		{
			// The label font is set before the base theme handling runs.
			if(m_loadingLabel != null)
				m_loadingLabel.Font = AppContext2.Instance.GetFonts().GetFont();
			base.ThemeChanged();
			Theme theme = AppContext2.Instance.ThemeColors;

			if(m_certainButton != null)
			{
				m_certainButton.Image = theme.GetBitmap("l_grid_panel.16x16_icon_grid_manager.png", false);
			}
			if(m_refreshButton != null)
			{
				AdvancedControls.ButtonStyleMap settings = AdvancedControls.ButtonStyleMap.CreateNew(AdvancedButtonStyle.Standard);

				Bitmap imageEnabled = theme.GetBitmap("common_icons.icon_refresh.png", false),
					   imageDisabled = theme.GetBitmap("common_icons.icon_refresh_disabled.png", false),
					   imageMouseOver = theme.GetBitmap("common_icons.icon_refresh_hover.png", false);
				// The hover bitmap is passed for two of the four states.
				settings.SetImages(imageEnabled, imageMouseOver, imageMouseOver, imageDisabled);

				m_refreshButton.ApplyStyles(settings);
			}
			if(m_panel != null)
			{
				m_panel.ThemeChanged();
			}

			try
			{
				if (panels != null)
				{
					for (int i = 0; i < panels.Count; i++)
					{
                        panels[i].ThemeChanged();
					}
				}
			}
			catch { }
		}

		public override void UpdateItems()
		{
			base.UpdateItems();
			// Same pattern as the other update methods: base first, then each child in order. An
			// exception from one child skips the remaining children because the try wraps the
			// whole loop.
			try
			{
				if (panels != null)
				{
					for (int i = 0; i < panels.Count; i++)
					{
						panels[i].UpdateItems();
					}
				}
			}
			catch { }
		}

		public override void UpdateItemsAsync()
		{
			base.UpdateItemsAsync();
            try
			{
				if (panels != null)
				{
					for (int i = 0; i < panels.Count; i++)
					{
						panels[i].UpdateItemsAsync();
					}
				}
			}
			catch { }
		}

		public override void UpdateSettings(bool showLots)
		{
			base.UpdateSettings(showLots);
            try
			{
				if (panels != null)
				{
					for (int i = 0; i < panels.Count; i++)
					{
						panels[i].UpdateSettings(showLots);
					}
				}
			}
			catch { }
		}

		public override void UpdateTotal()
		{
			base.UpdateTotal();
            try
			{
				if (panels != null)
				{
					for (int i = 0; i < panels.Count; i++)
					{
						panels[i].UpdateTotal();
					}
				}
			}
			catch { }
			// Enables the refresh button again after totals are updated, pairing with its
			// disabling in refreshAllChartsButton_Click.
			m_refreshButton.Enabled = true;
		}

		public override void UpdateGraphics()
		{
			base.UpdateGraphics();
            try
			{
				if (panels != null)
				{
					for (int i = 0; i < panels.Count; i++)
					{
						panels[i].UpdateGraphics();
					}
				}
			}
			catch { }
		}

		public override void ReInitialize()
		{
			base.ReInitialize();
			try
			{
				if (panels != null)
				{
					for (int i = 0; i < panels.Count; i++)
					{
						panels[i].ReInitialize();
					}
				}
			}
			catch { }
		}

		public override void populate()
		{
			// Requires exactly Enabled, which is stricter than RebuildGrid, which only rejects
			// Disabled.
			if (DisplayModeResolver.Resolve("NAME_TERCERACHART_PANEL", null) != PanelState.Enabled)
				return;
			base.populate();
			Populate(panels);
		}

		/// <summary>
		/// Starting a new population stops the running one, so only one populateThread exists at a
		/// time. RebuildGrid passes only the unpopulated cells.
		/// </summary>
		private void Populate(List<ApplicationPanelBase> panels)
		{
			if (populateThread != null)
			{
				populateThread.Abort();
				populateThread = null;
			}
			populateThread = ThreadPool2.StartThread(new WaitCallback(DoPopulate), panels);
		}

		/// <summary>
		/// Children load one at a time: each PopulateWaitFinish call is posted, and the thread
		/// polls every 100 ms until the child invokes done or 100 polls (about 10 seconds) pass. A
		/// child that never calls done delays the next child by that long.
		/// </summary>
		private void DoPopulate(object obj)
		{
			try
			{
				List<ApplicationPanelBase> panels = (List<ApplicationPanelBase>)obj;
				try
				{
					if (panels != null)
					{
						for (int i = 0; i < panels.Count; i++)
						{
							bool finish = false;
							Action done = new Action(() => { finish = true; });
							Control target = panels[i];
							// BeginInvoke needs a created handle, so a child without one falls
							// back to the shared UI-thread control, or to the child itself if that
							// control is missing too.
							if (!target.Created)
								target = ComboBoxHelper.UiThreadControl;
							if (target == null || !target.Created)
								target = panels[i];
							target.BeginInvoke(new PopulateCallback(panels[i].PopulateWaitFinish), new object[] { done });

							int count = 0;
							while (!finish)
							{
                                Thread.Sleep(100);
								count++;
								if (count > 100)
									break;//max 10 seconds
							}
						}
					}
				}
				catch { }
			}
			catch { }
		}

		public override void RecalculateTotal()
		{
			base.RecalculateTotal();
            try
			{
				if (panels != null)
				{
					for (int i = 0; i < panels.Count; i++)
					{
						panels[i].RecalculateTotal();
					}
				}
			}
			catch { }
		}

		#endregion

		#region XML SAVE AND LOAD

		public override ArrayList Properties
		{
			get
			{
				ArrayList list = base.Properties;
				// Row and column counts are stored as hidden type-0 items. panelsSettings nests
				// one type-221 ArrayList per child, and callBack uses type 221 to pick callBack1.
				list.Add(new PropertyItem("rowCount", m_row, 0, "property.hidden"));
				list.Add(new PropertyItem("colCount", m_column, 0, "property.hidden"));
				list.Add(new PropertyItem("gridControlSettings", SettingsSerializer.Serialize(m_panel.GetSettings()), 3, "property.hidden"));
				if(panels != null)
				{
					// Child entries have empty names and are matched only by position.
					List<PropertyItem> settings = panels.Select(x => new PropertyItem(string.Empty, x.Properties, 221, "property.hidden")).ToList();
					list.Add(new PropertyItem("panelsSettings", new ArrayList(settings), 221, "property.hidden"));
				}

				return list;
			}
			set
			{
				base.Properties = value;
			}
		}

		public override XmlElement XmlSettings
		{
			get
			{
				XmlElement element = base.XmlSettings;
				if(panels == null || panels.Count == 0)
					return element;
				// Each child's settings are wrapped in its own GridInnerPanelSettings element
				// inside a single GridInnerPanelsSettings element, in panels order.
				XmlElement innerPanelsEl = global::Charting.SettingsXmlStore.XmlDocumentProvider.CreateElement("GridInnerPanelsSettings");
				foreach(ApplicationPanelBase panel in panels)
				{
					XmlElement innerPanelEl = global::Charting.SettingsXmlStore.XmlDocumentProvider.CreateElement("GridInnerPanelSettings");
					innerPanelEl.AppendChild(panel.XmlSettings);
					innerPanelsEl.AppendChild(innerPanelEl);
				}
				element.AppendChild(innerPanelsEl);
				return element;
			}
			set
			{
				base.XmlSettings = value;
				// Node i goes to panels[i]. Extra nodes are skipped, and wrongly named or empty
				// nodes are skipped without shifting later ones. Children must already exist, so
				// the grid size must be restored first.
				if(panels == null || panels.Count == 0)
					return;
				//THE ORDER OF INNERPANELS IS VERY IMPORTANT THEREFORE DON'T CHANGE THE BELOW UNLESS YOU KNOW WHAT YOU ARE DOING
				XmlElement panelEl = null;
				for(int i = 0; i < value.ChildNodes.Count; i++)
				{
					XmlElement element = (XmlElement)value.ChildNodes[i];
					if(element.Name == "GridInnerPanelsSettings")
					{
						panelEl = element;
						break;
					}
				}
				if(panelEl == null)
					return;
				for(int i = 0; i < panelEl.ChildNodes.Count; i++)
				{
					XmlElement innerPanelEl = (XmlElement)panelEl.ChildNodes[i];
					if(i >= panels.Count || innerPanelEl.Name != "GridInnerPanelSettings" || innerPanelEl.ChildNodes.Count == 0)
						continue;
					panels[i].XmlSettings = (XmlElement)innerPanelEl.ChildNodes[0];
				}
			}
		}

		public override XmlElement GetXmlSettings(bool isCommon, bool allowHidden, bool isTemplate)
		{
			// Same layout as the XmlSettings getter, with the flags passed down to each child.
			XmlElement element = base.GetXmlSettings(isCommon, allowHidden, isTemplate);
			if (panels == null || panels.Count == 0)
				return element;
			XmlElement innerPanelsEl = global::Charting.SettingsXmlStore.XmlDocumentProvider.CreateElement("GridInnerPanelsSettings");
			foreach (ApplicationPanelBase panel in panels)
			{
				XmlElement innerPanelEl = global::Charting.SettingsXmlStore.XmlDocumentProvider.CreateElement("GridInnerPanelSettings");
				innerPanelEl.AppendChild(panel.GetXmlSettings(isCommon, allowHidden, isTemplate));
				innerPanelsEl.AppendChild(innerPanelEl);
			}
			element.AppendChild(innerPanelsEl);
			return element;
		}

		public override void SetXmlSettings(XmlElement element)
		{
			// Same index-based matching as the XmlSettings setter.
			base.SetXmlSettings(element);
			if (panels == null || panels.Count == 0)
				return;
			//THE ORDER OF INNERPANELS IS VERY IMPORTANT THEREFORE DON'T CHANGE THE BELOW UNLESS YOU KNOW WHAT YOU ARE DOING
			XmlElement panelEl = null;
			for (int i = 0; i < element.ChildNodes.Count; i++)
			{
				XmlElement element2 = (XmlElement)element.ChildNodes[i];
				if (element2.Name == "GridInnerPanelsSettings")
				{
					panelEl = element2;
					break;
				}
			}
			if (panelEl == null)
				return;
			for (int i = 0; i < panelEl.ChildNodes.Count; i++)
			{
				XmlElement innerPanelEl = (XmlElement)panelEl.ChildNodes[i];
				if (i >= panels.Count || innerPanelEl.Name != "GridInnerPanelSettings" || innerPanelEl.ChildNodes.Count == 0)
					continue;
				panels[i].SetXmlSettings((XmlElement)innerPanelEl.ChildNodes[0]);
			}
		}

		public override void callBack(ArrayList properties)
		{
			// Order matters: the row and column counts are restored first, RebuildGrid creates
			// matching cells, children then get their settings by index, and the grid control's
			// list of doubles is applied last. Example: rowCount "3" and colCount "1" give three
			// cells before any child settings are read.
			base.callBack(properties);
			try
			{
                PropertyItem property = PropertyItem.Find(properties, "rowCount");
                if (property != null)
					m_row = mi_Epanel.GetSelectedSize().Rows = int.Parse(property.Value.ToString());
				property = PropertyItem.Find(properties, "colCount");
				if(property != null)
					m_column = mi_Epanel.GetSelectedSize().Columns = int.Parse(property.Value.ToString());
                RebuildGrid();
                property = PropertyItem.Find(properties, "panelsSettings");
				if(property != null)
				{
					// Type 221 is the per-child ArrayList that Properties writes. Any other type
					// is read as a JSON list of XML strings.
					if(property.TypeCode == 221)
                        callBack1(property);
					else
                        callBack2(property);
				}
				property = PropertyItem.Find(properties, "gridControlSettings");
				if (property != null && property.Value != null)
					m_panel.SetSettings(SettingsSerializer.Deserialize<List<double>>(property.Value.ToString()));
			}
			catch { }
		}

		private void callBack1(PropertyItem dp)
		{
			// Pairs list[i] with panels[i] and stops at the shorter of the two.
			var list = ((ArrayList) dp.Value).OfType<PropertyItem>().ToList();
			for(int i = 0; i < panels.Count; i++)
			{
				if (i > list.Count - 1)
					break;
				panels[i].callBack((ArrayList)list[i].Value);
			}
		}

		private void callBack2(PropertyItem dp)
		{
			// Each string is parsed as the inner XML of a temporary "panel" element, and its first
			// child node is passed on. The string is parsed before the bounds check, and the loop
			// stops once i passes the last panel.
			if(SettingsJson.Deserialize(dp.Value.ToString()) is List<string> list)
			{
				for(int i = 0; i < list.Count; i++)
				{
					XmlElement panelEl = global::Charting.SettingsXmlStore.XmlDocumentProvider.CreateElement("panel");
					panelEl.InnerXml = list[i];
					if (i > panels.Count - 1)
						break;
					panels[i].XmlSettings = (XmlElement) panelEl.ChildNodes[0];
				}
			}
		}

		#endregion

		#region Other

		public override void clickProperties(object sender, EventArgs e)
		{
			// Menu commands go to the focused child and do nothing when no child is focused.
			ApplicationPanelBase currentpanel = GetFocusedPanel();
			if(currentpanel != null)
				currentpanel.clickProperties(sender, e);
		}

		public override void clickAlertsManager(object sender, EventArgs e)
		{
			ApplicationPanelBase currentpanel = GetFocusedPanel();
			if(currentpanel != null)
				currentpanel.clickAlertsManager(sender,e);
		}

        public override void clickFind(object sender, EventArgs e)
        {
            ApplicationPanelBase currentpanel = GetFocusedPanel();
            if (currentpanel != null)
                currentpanel.clickFind(sender, e);
        }

        public override void clickFilter(object sender, EventArgs e)
        {
            ApplicationPanelBase currentpanel = GetFocusedPanel();
            if (currentpanel != null)
                currentpanel.clickFilter(sender,e);
        }

        public void ActivateSelectedPanel()
        {
            // Acts as a toggle: with nothing maximized, the focused child toggles maximize;
            // otherwise maximization is cleared.
            if (SelectedPanel == null)
            {
                var currentpanel = GetFocusedPanel();
                currentpanel?.ToggleMaximize();
            }
            else
            {
                SelectedPanel = null;
            }
        }

        private ApplicationPanelBase GetFocusedPanel()
		{
			// When the active control sits in a ToolStripContainer on a form, that form is taken
			// as the panel; otherwise the container control itself is used. Yields null when
			// neither is an ApplicationPanelBase.
			Control activeControl = GetActiveControl();
			if(activeControl != null)
			{
				ToolStripContainer ctrl = activeControl.GetContainerControl() as ToolStripContainer;
				if(ctrl != null && ctrl.ParentForm != null)
				{
					return ctrl.ParentForm as ApplicationPanelBase;
				}
				else
				{
					return activeControl.GetContainerControl() as ApplicationPanelBase;
				}
			}
			return null;
		}

		public override bool ProcessKey(string code)
		{
			// The base result is ignored. Focus resolving to a GridPanel returns false so keys are
			// not forwarded into a grid again.
			base.ProcessKey(code);
			ApplicationPanelBase currentpanel = GetFocusedPanel();
			if(currentpanel is GridPanel)
				return false;
			if(currentpanel != null)
			{
				bool ret = currentpanel.ProcessKey(code);
				if(ret)
					return ret;
            }
			return false;
		}

		public override bool KeyPressWasProcessedByHotkey
		{
			// The getter always reports false; the setter only forwards the value to the focused
			// child.
			get => false;
            set
			{
				ApplicationPanelBase currentpanel = GetFocusedPanel();
				if(currentpanel != null)
				{
					currentpanel.KeyPressWasProcessedByHotkey = value;
				}
			}
		}

		public override void OnModifierKeyPressed(Keys key, bool isKeyDown)
		{
            base.OnModifierKeyPressed(key, isKeyDown);
			if(panels != null)
			{
				foreach(ApplicationPanelBase panel in panels)
				{
					panel.OnModifierKeyPressed(key, isKeyDown);
				}
			}
		}

        public override void SetPanelMode(PanelState? dispMode = null)
        {
            // The dispMode argument is not used: the base and every child always receive null.
            base.SetPanelMode(null);
            try
            {
                if (panels != null)
                {
                    for (int i = 0; i < panels.Count; i++)
                    {
                        panels[i].SetPanelMode(null);
                    }
                }
            }
            catch { }
        }

        private void CollectGarbageAsync()
        {
            // Runs on a thread pool thread. The second Collect reclaims objects whose finalizers
            // ran during WaitForPendingFinalizers, and any exception is swallowed.
            Task.Run(() =>
            {
                try
                {
                    GC.Collect();
                    GC.WaitForPendingFinalizers(); //force finalization of managed objects
                    GC.Collect(); //force reclaim of all inaccessible managed objects
                }
                catch { }
            });
        }

        #endregion
    }
}
