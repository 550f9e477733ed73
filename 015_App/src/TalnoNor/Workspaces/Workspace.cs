/*
 * Keeps one trading workspace: a list of panels, their saved settings and their dock layout, read
 * from and written to a workspace XML file that has a backup copy. Loading takes two calls.
 * LoadFromFile or LoadFromStream caches the panels and DockPanel nodes of the file, then
 * ApplyXmlSettings rebuilds the panels from those nodes and restores the layout onto lkc.lmz, or
 * onto FallbackDockPanel when lkc is null. BuildXmlDocument reverses this: it numbers the panels,
 * writes their settings for the current theme and the layout, and SaveToFile writes the result
 * through a temporary file. AddPanel works out where a new panel docks, and the panel removes
 * itself from the list when its OnDestroy fires.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using __nace610bb5dc23c8bbc321a66;
using AccountPerformance;
using App.Trading.Ui;
using AppPaths;
using BrokerModels;
using com.TalnoNor.Trading.commons.external;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.controls.element;
using com.TalnoNor.Trading.util;
using eg;
using Positions;
using ScriptHistory;
using Statistics;
using Trading.Plugins;
using WeifenLuo.WinFormsUI.Docking;
using ExternalComponentPanels;
using DockState = WeifenLuo.WinFormsUI.Docking.DockState;
using ExternalDockState = com.TalnoNor.Trading.commons.external.DockState;
using TradePanel = App.Panels.ApplicationPanelBase;
using FloatingDockInfo = Docking2.DockingPlacementInfo;

namespace TalnoNor.Workspaces
{

	public partial class Workspace : IDisposable
	{

		public bool IsModified;

		/// <summary>
		/// Uses the open/save dialog filter format, a description and a pattern separated by a
		/// vertical bar.
		/// </summary>
		public const string FileFilter = "Workspace Files (*.wrk)|*.wrk";

		public const string FileExtensionPattern = "*.wrk";

		/// <summary>
		/// Shared by every instance and filled once by the static constructor; PanelSettings hands
		/// out this same list when an instance has none of its own.
		/// </summary>
		private static System.Collections.ArrayList defaultSettings;

		/// <summary>
		/// Stays null until PanelSettings is set; a null or empty list makes the getter fall back
		/// to the static defaults.
		/// </summary>
		private System.Collections.ArrayList panelSettings = null;

		private bool isVisible = false;

		/// <summary>
		/// Set by ApplyLoadedDocument and read by ApplyXmlSettings, so they hold whatever the last
		/// successful load found; any of them is null when the file lacks that element.
		/// </summary>
		private XmlNode panelsNode = null;

		private XmlNode dockPanelNode = null;

		private XmlNode toolBarNode = null;

		/// <summary>
		/// A placement that the next AddPanel call with show set consumes; AddPanel clears it after
		/// use unless the panel is part of a blotter.
		/// </summary>
		public FloatingDockInfo FloatingPlacement = null;

		/// <summary>
		/// Filled with a translated message only when a loaded file is in the dotnetbarlayout
		/// format, which ApplyLoadedDocument refuses.
		/// </summary>
		public string PreviousFormatMessage = "";

		/// <summary>
		/// Holds only the user's own lock; the IsLocked getter also reports locked in embedded
		/// mode, so code that reads this field directly ignores embedded mode.
		/// </summary>
		private bool isLocked = false;

		/// <summary>
		/// AddPanel sets this false, and RemovePanel sets it true once the list becomes empty.
		/// </summary>
		public bool IsEmpty = false;

		/// <summary>
		/// Used by ApplyXmlSettings and BuildXmlDocument when lkc is null, while AddPanel prefers
		/// it over lkc.lmz whenever it is set.
		/// </summary>
		public DockPanelHost FallbackDockPanel = null;

		/// <summary>
		/// Builds the default settings list: four panel-size entries and four entries for each of
		/// the nine toolbars, 40 in all.
		/// </summary>
		static Workspace()
		{
			defaultSettings = new System.Collections.ArrayList();
			defaultSettings.Add(new ConnectionField("LeftPanel_Width", 0, 0, "hidden"));
			defaultSettings.Add(new ConnectionField("RightPanel_Width", 0, 0, "hidden"));
			defaultSettings.Add(new ConnectionField("TopPanel_Height", 50, 0, "hidden"));
			defaultSettings.Add(new ConnectionField("BottomPanel_Height", 0, 0, "hidden"));
			// The two numbers are the toolbar's tsX and tsY defaults; for example "tictype" gets
			// tsX 3 and tsY 25.
			AddToolBarDefaults("main", 3, 0);
			AddToolBarDefaults("tictype", 3, 25);
			AddToolBarDefaults("groups_controller", 844, 0);
			AddToolBarDefaults("charttype", 787, 25);
			AddToolBarDefaults("chartactions", 570, 25);
			AddToolBarDefaults("panels", 238, 0);
			AddToolBarDefaults("windows", 565, 0);
			AddToolBarDefaults("drawing", 197, 25);
			AddToolBarDefaults("action", 713, 25);
		}

		/// <summary>
		/// Adds four entries named after the toolbar, so "main" yields
		/// "toolBar_toolbar.main_Visibility" (true), "_tsX", "_tsY" and "_DocStyle" ("Top").
		/// </summary>
		private static void AddToolBarDefaults(string toolBarName, int x, int y)
		{
			string prefix = "toolBar_toolbar." + toolBarName;
			defaultSettings.Add(new ConnectionField(prefix + "_Visibility", true, 4, "hidden"));
			defaultSettings.Add(new ConnectionField(prefix + "_tsX", x, 0, "hidden"));
			defaultSettings.Add(new ConnectionField(prefix + "_tsY", y, 0, "hidden"));
			defaultSettings.Add(new ConnectionField(prefix + "_DocStyle", "Top", 3, "hidden"));
		}

		public static System.Collections.ArrayList DefaultSettings
		{
			get
			{
				return defaultSettings;
			}
		}

		/// <summary>
		/// Falls back to the shared defaults for a null or empty list, so callers always get a
		/// list, though possibly the static one shared by all workspaces.
		/// </summary>
		public System.Collections.ArrayList PanelSettings
		{
			get
			{
				if (panelSettings == null || panelSettings.Count <= 0)
				{
					return defaultSettings;
				}
				return panelSettings;
			}
			set
			{
				panelSettings = value;
			}
		}

		public bool IsVisible
		{
			get
			{
				return isVisible;
			}
			// The check on the field only guards the store; the part below it runs on every set,
			// even when the value does not change, as long as lkc exists and the main form has
			// finished loading.
			set
			{
				if (isVisible != value)
				{
					isVisible = value;
				}
				if (lkc != null && Screens.MainForm.Instance.IsLoaded)
				{
					WorkspaceManager.Instance.AttachWorkspaceForm(this);
					lkc.Visible = isVisible;
				}
			}
		}

		/// <summary>
		/// Resets the field first so that the setter runs with a changed value, which then attaches
		/// the form and shows lkc.
		/// </summary>
		public void ForceShow()
		{
			isVisible = false;
			IsVisible = true;
		}

		/// <summary>
		/// Holds TradePanel objects in insertion order; BuildXmlDocument numbers them by this order
		/// when it saves.
		/// </summary>
		private System.Collections.ArrayList panels = new System.Collections.ArrayList();
		private string name = "";
		private string filePath = "";

		/// <summary>
		/// Attribute names that HasUnsavedChanges compares with a numeric slack; they are compared
		/// in lower case.
		/// </summary>
		private List<string> toleranceAttributes = new List<string> {
					"h",
					"w",
					"width",
					"height",
					"value",
					"dockoffset",
					"activepane"
				};

		/// <summary>
		/// Largest difference between two integer values of a tolerance attribute that still counts
		/// as equal, so widths of 300 and 308 match but 300 and 315 do not.
		/// </summary>
		private int tolerance = 10;

		public Workspace()
		{
        }

        /// <summary>
        /// Each panel gets its own try so that one failing panel does not stop the rest.
        /// </summary>
        public void RecalculateTotals()
		{
			for (int i = 0; i < panels.Count; i++)
			{
				try
				{
                    ((TradePanel)panels[i]).RecalculateTotal();
				}
				catch (Exception e)
				{
                    // Checks the index again before logging, because a panel call may have shrunk
                    // the list and panels[i] would then be out of range.
                    if (i < panels.Count)
					{
						Utils.LogError("Error wrk.RecalculateTotal. Panel " + panels[i].ToString() + " Error " + e.Message);
					}
				}
			}
		}

		/// <summary>
		/// UpdateTotal and the update methods below follow the same pattern: one call per panel,
		/// and each failure is logged with the panel's name before the loop moves on to the next
		/// panel.
		/// </summary>
		public virtual void UpdateTotal()
		{
			for (int i = 0; i < panels.Count; i++)
			{
				try
				{
                    ((TradePanel)panels[i]).UpdateTotal();
                }
				catch (Exception e)
				{
					Utils.LogError("Error wrk.UpdateTotal. Panel " + panels[i].ToString() + " Error " + e.Message);
				}
			}
		}

		/// <summary>
		/// Failures here are swallowed without being logged.
		/// </summary>
		public void NotifyMainFormLoaded()
		{
			for (int i = 0; i < panels.Count; i++)
			{
				try
				{
                    ((TradePanel)panels[i]).OnLoadMainForm();
				}
				catch
				{
				}
			}
		}

		public virtual void UpdateItems()
		{
			for (int i = 0; i < panels.Count; i++)
			{
				try
				{
                    ((TradePanel)panels[i]).UpdateItems();
				}
				catch (Exception e)
				{
					Utils.LogError("Error UpdateItems. Panel " + panels[i].ToString() + " Error " + e.Message);
				}
			}
		}

		public virtual void UpdateItemsIfNeccesary()
		{
			for (int i = 0; i < panels.Count; i++)
			{
				try
				{
                    ((TradePanel)panels[i]).UpdateItemsIfNessesary();
				}
				catch (Exception e)
				{
					Utils.LogError("Error UpdateItems. Panel " + panels[i].ToString() + " Error " + e.Message);
				}
			}
		}

		public virtual void UpdateGraphics()
		{
			for (int i = 0; i < panels.Count; i++)
			{
				try
				{
                    ((TradePanel)panels[i]).UpdateGraphics();
				}
				catch (Exception e)
				{
					Utils.LogError("Error UpdateGraphics. Panel " + panels[i].ToString() + " Error " + e.Message);
				}
			}
		}

		public virtual void UpdateItemsAsync()
		{
			for (int i = 0; i < panels.Count; i++)
			{
				try
				{
                    ((TradePanel)panels[i]).UpdateItemsAsync();
				}
				catch (Exception e)
				{
					Utils.LogError("Error UpdateItemsAsync. Panel " + panels[i].ToString() + " Error " + e.Message);
				}
			}
		}

		/// <summary>
		/// UpdateSettings and ReInitialize have no try around each panel, so an exception from one
		/// panel ends the loop and reaches the caller.
		/// </summary>
		public virtual void UpdateSettings()
		{
			foreach (TradePanel item in panels)
			{
				item.UpdateSettings(true);
			}
		}

		public virtual void ReInitialize()
		{
			foreach (TradePanel item in panels)
			{
				item.ReInitialize();
			}
			// Refreshes lkc.lmz only when both lkc and lmz are non-null.
			lkc?.lmz?.Refresh();
		}

		/// <summary>
		/// After the theme changes, each panel gets its saved common settings plus its saved style
		/// for the new theme; a panel with no saved node, or with no style for this theme, is reset
		/// to its defaults instead.
		/// </summary>
		public void ApplyThemeToPanels()
		{
			foreach (TradePanel item in panels)
			{
				item.ThemeChanged();
				item.ThemeChanged();
                // Reads the workspace file again for every panel, through TryGetSavedPanelNode.
                if (TryGetSavedPanelNode(item.ToString(), item.InternalName, out var panelNode) && TryGetThemeNode(panelNode, out var result))
				{
					XmlElement commonSettings = panelNode.SelectSingleNode("common") as XmlElement;
					item.SetXmlSettings(commonSettings);
					item.SetXmlSettings(result as XmlElement);
				}
				else
				{
					item.ResetToDefaults();
				}
			}
			if (lkc != null)
			{
				lkc.ThemeChanged();
			}
		}

		/// <summary>
		/// Finds this panel's node in the saved file by both name and id. It gives false when
		/// neither the file nor its backup exists, when neither one parses, or when no node
		/// matches.
		/// </summary>
		private bool TryGetSavedPanelNode(string panelName, string panelId, out XmlNode props)
		{
			// Passes when only the backup exists, because LoadXmlDocument falls back to the backup
			// on its own.
			if (!File.Exists(filePath) && !File.Exists(GetBackupFilePath(filePath)))
			{
				Utils.Log("Invalid workspace", "File " + filePath + " not exist.", OrderTypes.QuoteField2.Warning);
				props = null;
				return false;
			}
			XmlDocument xmlDocument = LoadXmlDocument(filePath);
			if (xmlDocument == null)
			{
				props = null;
				return false;
			}
			XmlNode xmlNode = null;
			// Looks only among the document's direct children, in other words at the root element.
			for (int i = 0; i < xmlDocument.ChildNodes.Count; i++)
			{
				if (xmlDocument.ChildNodes[i].Name == "settings")
				{
					xmlNode = xmlDocument.ChildNodes[i];
					break;
				}
			}
			XmlNode xmlNode2 = null;
			if (xmlNode != null)
			{
				// Takes the first panel element at any depth under panels that has the same name
				// and id attributes that BuildPanelsNode writes.
				xmlNode2 = xmlNode.SelectSingleNode("panels//panel[@name=\"" + panelName + "\" and @id=\"" + panelId + "\"]");
			}
			props = xmlNode2;
			return props != null;
		}

		/// <summary>
		/// Selects the style child whose theme attribute equals the current theme code; a null
		/// panel node gives false.
		/// </summary>
		private bool TryGetThemeNode(XmlNode panelNode, out XmlNode themeNode)
		{
            themeNode = null;
			if (panelNode == null)
			{
				return false;
			}
			themeNode = panelNode.SelectSingleNode("style[@theme=\"" + ThemeManager.GetInstance().ThemeCode.ToString() + "\"]");
			return themeNode != null;
        }

		private Screens.MainForm MainFormInstance
		{
            get
			{
				return Screens.MainForm.Instance;
			}
		}

		public void ClearPanels()
		{
			panels.Clear();
		}

		/// <summary>
		/// Chooses a dock state from the panel's name, then overrides it for the script IDE's panel
		/// kinds (GetBuilderPanelKind). Returns without doing anything in tray mode.
		/// </summary>
		public void AddPanel(TradePanel panel, bool show, bool blotterPartPanel = false)
		{
            // In tray mode the panel is neither shown nor added to the list.
            if (WorkspaceManager.Instance.IsTrayMode)
            {
                return;
            }
            if (lkc != null && lkc.WindowState == FormWindowState.Minimized)
            {
                lkc.WindowState = FormWindowState.Normal;
            }
            // The workspace is no longer empty, even when the panel turns out not to be shown.
            IsEmpty = false;
            // Document is the state for any name not listed below that is not an
            // ExternalComponentPanel.
            DockState val = DockState.Document;
            switch (panel.ToString())
            {
                case "NAME_ORDERCOMPOSIT_PANEL":
                case "NAME_NOTIFICATIONS_PANEL":
                case "NAME_ADVANCED_ORDER_ENTRY_PANEL":
                case "NAME_RISK_CALCULATOR_PANEL":
                case "NEWREPORTSPANEL":
                case "AUTOTRADINGPANEL":
                case "OPTIONTRADERPANEL":
                case "GRIDPANEL":
                case "BROWSERPANEL":
                case "NAMEMAMMANAGERPANEL":
                case "ACCOUNTDETAILSPANEL":
                case "NAME_PRODUCTS_PANEL":
                case "NEW_TRADEPERFORMANCEPANEL":
                case "TRADING_IDEAS_PANEL_V2":
                case "NAME_HEATMAP_PANEL":
                case "NAME_IPO_CALENDAR_PANEL":
                case "NAME_ALGORITHM_HIGH_LOW_LIST_PANEL":
                case "NAME_ALGORITHM_GAINERS_LOSERS_LIST_PANEL":
                    // Unknown leads to a detached panel further down. Only when yvx is set do most
                    // of these names get a dock state; NAME_NOTIFICATIONS_PANEL,
                    // ACCOUNTDETAILSPANEL and NAME_PRODUCTS_PANEL stay Unknown either way.
                    val = DockState.Unknown;
                    if (panel.yvx)
                    {
                        switch (panel.ToString())
                        {
                            case "NAME_ORDERCOMPOSIT_PANEL":
                            case "NAME_ADVANCED_ORDER_ENTRY_PANEL":
                            case "NAME_RISK_CALCULATOR_PANEL":
                                val = DockState.DockRight;
                                break;
                            case "AUTOTRADINGPANEL":
                            case "OPTIONTRADERPANEL":
                            case "GRIDPANEL":
                            case "BROWSERPANEL":
                            case "NAMEMAMMANAGERPANEL":
                            case "NEW_TRADEPERFORMANCEPANEL":
                            case "NAME_HEATMAP_PANEL":
                            case "NAME_IPO_CALENDAR_PANEL":
                            case "NAME_ALGORITHM_HIGH_LOW_LIST_PANEL":
                            case "NAME_ALGORITHM_GAINERS_LOSERS_LIST_PANEL":
                                val = DockState.Document;
                                break;
                            case "NEWREPORTSPANEL":
                            case "TRADING_IDEAS_PANEL_V2":
                                val = DockState.DockLeft;
                                break;
                        }
                    }
                    break;
                case "PORTFOLIOINSTRUMENTPANEL":
                case "EXPOSITIONPANEL":
                case "NEWSPANEL":
                case "RSS_PANEL":
                case "BALANCEPANEL":
                case "BLOTTERPANEL":
                case "ASSETS_PANEL":
                case "NAME_ORDERHISTORY_PANEL":
                case "POSITIONSPANEL":
                case "NEWTRADESPANEL":
                case "ORDERSPANEL":
                case "BASKETPANEL":
                case "ECONOMICCALENDARPANEL":
                case "USERSPANEL":
                case "ASSET_BALANCES_PANEL":
                    val = DockState.DockBottom;
                    break;
                case "NEW_MATRIXPANEL":
                case "SCALPERPANEL":
                case "TRADESPANEL":
                case "LADDER_VIEW":
                case "LEVEL2PANEL":
                    val = DockState.DockRight;
                    break;
                case "INSTRUMENTDETAILSPANEL":
                case "INFORMERPANEL":
                case "NAME_ALGORITHM_MARKET_CONSENSUS_PANEL":
                    val = DockState.DockLeft;
                    break;
                case "NAME_TRADING_CENTRAL_PANEL":
                case "BUILDERWATCHPANEL":
                case "NAME_PORTFOLIO_MANAGEMENT_ACCOUNTS_PANEL":
                case "MATRIXPANEL":
                case "TRADEPERFORMANCEPANEL":
                case "CHARTPANEL":
                case "NAME_OMNIBUS_ACCOUNT_MANAGEMENT_PANEL":
                case "NAME_AGGRESSOR_BALANCE_PANEL_NEW":
                case "NAME_PORTFOLIO_MANAGEMENT_MODELS_PANEL":
                case "NAME_DIVIDENDS_CALENDAR_PANEL":
                    val = DockState.Document;
                    break;
                case "EVENTSPANEL":
                    // The original docks the event log at the bottom when a (hashed, declared
                    // nowhere) setting is on, else floats it; docked, as the status bar's event
                    // count opens it.
                    val = DockState.DockBottom;
                    break;
                // An external component takes its state from its default-location component; see
                // GetExternalComponentDockState.
                default:
                    {
                        ExternalComponentPanel val2 = panel as ExternalComponentPanel;
                        val = ((val2 != null) ? GetExternalComponentDockState(val2) : DockState.Document);
                        break;
                    }
            }
            // The script IDE's panels (the builder window is the main window here): each kind docks
            // in its own areas.
            BuilderPanelKind builderKind = GetBuilderPanelKind(panel.ToString());
            // Applies only when the main form exists. Every kind except Editor replaces the state
            // chosen above with GetDefaultDockState, and each kind sets the areas that the panel
            // may dock into.
            if (builderKind != BuilderPanelKind.None && Screens.MainForm.Instance != null)
            {
                switch (builderKind)
                {
                    // An editor keeps the state worked out from its name but may only be a
                    // document.
                    case BuilderPanelKind.Editor:
                        panel.DockAreas = DockAreas.Document;
                        break;
                    case BuilderPanelKind.LeftRight:
                        val = GetDefaultDockState(panel);
                        panel.DockAreas = DockAreas.DockLeft | DockAreas.DockRight | DockAreas.DockTop | DockAreas.DockBottom;
                        break;
                    case BuilderPanelKind.DocumentOnly:
                        val = GetDefaultDockState(panel);
                        panel.DockAreas = DockAreas.Document;
                        break;
                    case BuilderPanelKind.Tool:
                    case BuilderPanelKind.DocumentAnywhere:
                        val = GetDefaultDockState(panel);
                        panel.DockAreas = DockAreas.DockLeft | DockAreas.DockRight | DockAreas.DockTop | DockAreas.DockBottom | DockAreas.Document;
                        break;
                    default:
                        val = GetDefaultDockState(panel);
                        panel.DockAreas = DockAreas.DockLeft | DockAreas.DockRight | DockAreas.DockTop | DockAreas.DockBottom;
                        break;
                }
            }
            // Without show, the panel is only registered further down and is not displayed.
            if (show)
            {
                if (!panel.zaf)
                {
                    panel.SaveDeafaultSettings();
                }
                // A placement with no dock style and empty bounds carries no information, so it is
                // dropped and the panel is placed by its state instead.
                if (FloatingPlacement != null && FloatingPlacement.dis == DockStyle.None && FloatingPlacement.div.IsEmpty)
                {
                    FloatingPlacement = null;
                }
                // A locked workspace, including one in embedded mode, detaches every panel it
                // shows and discards any placement; the same happens to an Unknown state when
                // there is no placement.
                if ((val == DockState.Unknown && FloatingPlacement == null) || IsLocked)
                {
                    panel.IsDetached = true;
                    FloatingPlacement = null;
                }
                // A placement is used in this order: saved bounds make the panel detached at that
                // location; otherwise a target in dit gets the panel as a tab (Fill) or beside it;
                // otherwise lkc.lmz is prepared with dfw and shows it in the mapped state.
                if (FloatingPlacement != null)
                {
                    DockState val4 = DockState.Unknown;
                    if (FloatingPlacement.dis == DockStyle.Left)
                    {
                        val4 = DockState.DockLeft;
                    }
                    else if (FloatingPlacement.dis == DockStyle.Right)
                    {
                        val4 = DockState.DockRight;
                    }
                    else if (FloatingPlacement.dis == DockStyle.Top)
                    {
                        val4 = DockState.DockTop;
                    }
                    else if (FloatingPlacement.dis == DockStyle.Bottom)
                    {
                        val4 = DockState.DockBottom;
                    }
                    else if (FloatingPlacement.dis == DockStyle.Fill)
                    {
                        val4 = DockState.Document;
                    }
                    // The location is set twice because the second step passes the panel's bounds,
                    // at the new location, through AdvancedComboBox.CorrectPopupLocation.
                    if (!FloatingPlacement.div.IsEmpty)
                    {
                        panel.IsDetached = true;
                        panel.Location = FloatingPlacement.div.Location;
                        panel.Location = AdvancedComboBox.CorrectPopupLocation(null, panel.Bounds);
                    }
                    else if (FloatingPlacement.dit != null)
                    {
                        // Fill shows the panel in the same pane as dit; every other style splits
                        // dit in half (0.5) on the side matching the style.
                        if (FloatingPlacement.dis == DockStyle.Fill)
                        {
                            panel.Show(FloatingPlacement.dit, null);
                        }
                        else
                        {
                            // Top is also used for dock styles that have no matching case below,
                            // such as None.
                            DockAlignment alignment = DockAlignment.Top;
                            if (FloatingPlacement.dis == DockStyle.Left)
                            {
                                alignment = DockAlignment.Left;
                            }
                            else if (FloatingPlacement.dis == DockStyle.Bottom)
                            {
                                alignment = DockAlignment.Bottom;
                            }
                            else if (FloatingPlacement.dis == DockStyle.Right)
                            {
                                alignment = DockAlignment.Right;
                            }
                            panel.Show(FloatingPlacement.dit, alignment, 0.5);
                        }
                    }
                    else
                    {
                        // Relies on lkc being set; this branch does not consult FallbackDockPanel.
                        lkc.lmz.dfw(FloatingPlacement.dis, FloatingPlacement.diw);
                        panel.Show(lkc.lmz, val4);
                    }
                    // A blotter part keeps the placement so the following parts of the same
                    // blotter can reuse it.
                    if (!blotterPartPanel)
                    {
                        FloatingPlacement = null;
                    }
                }
                else if (!panel.yvj && !panel.IsDetached)
                {
                    // Detached panels and panels with yvj set are not shown here; for example a
                    // shown "POSITIONSPANEL" with no placement on an unlocked workspace goes to
                    // the bottom of lkc.lmz.
                    if (FallbackDockPanel != null)
                    {
                        panel.Show(FallbackDockPanel, val);
                    }
                    else
                    {
                        panel.Show(lkc.lmz, val);
                    }
                }
            }
            // Registration happens only once per panel, so calling AddPanel again for a listed
            // panel does not add a second OnDestroy handler.
            if (!panels.Contains(panel))
            {
                panel.OnDestroy += OnPanelClosed;
                panels.Add(panel);
                // Reads the raw field, so panels are locked here only by the user's lock and not
                // by embedded mode; detached panels are never locked.
                if (isLocked && !panel.IsDetached)
                {
                    panel.Locked = true;
                }
                // Only a newly added panel that is shown becomes the active one.
                if (show)
                {
                    ActivePanel = panel;
                }
            }
        }

		/// <summary>
		/// Maps the component's default dock state to the docking library's state. A missing
		/// component gives Document, and a component that wants to be detached gives Unknown unless
		/// yvx is set.
		/// </summary>
		private static DockState GetExternalComponentDockState(ExternalComponentPanel externalComponentPanel)
		{
			IExternalComponentDefaultLocation val = externalComponentPanel?.DefaultLocationComponent;
			if (val == null)
			{
				return DockState.Document;
			}
			if (!externalComponentPanel.yvx && val.AttachedState == AttachedState.Detached)
			{
				return DockState.Unknown;
			}
			DockState result;
			switch (val.DefaultDockState)
			{
			case ExternalDockState.DockRight:
				result = DockState.DockRight;
				break;
			case ExternalDockState.Document:
				result = DockState.Document;
				break;
			case ExternalDockState.DockLeft:
				result = DockState.DockLeft;
				break;
			case ExternalDockState.DockBottom:
				result = DockState.DockBottom;
				break;
			// Any other external state, DockTop for one, ends up as Document.
			default:
				result = DockState.Document;
				break;
			}
			return result;
		}

		/// <summary>
		/// Tool and left/right kinds go to the bottom, editor and document kinds to the document
		/// area, and everything else, None included, to the right.
		/// </summary>
		public static DockState GetDefaultDockState(TradePanel panel)
		{
			switch (GetBuilderPanelKind(panel.ToString()))
			{
				case BuilderPanelKind.Tool:
				case BuilderPanelKind.LeftRight:
					return DockState.DockBottom;
				case BuilderPanelKind.Editor:
				case BuilderPanelKind.DocumentOnly:
				case BuilderPanelKind.DocumentAnywhere:
					return DockState.Document;
				default:
					return DockState.DockRight;
			}
		}

		/// <summary>
		/// Lookup that diq uses during layout restore: the panel whose PersistId, as text, equals
		/// the saved string, or null when none matches.
		/// </summary>
		private IDockContent ResolvePersistedContent(string persistString)
		{
			for (int i = 0; i < panels.Count; i++)
			{
				if (((TradePanel)panels[i]).PersistId.ToString() == persistString)
				{
					return (TradePanel)panels[i];
				}
			}
			return null;
		}

		/// <summary>
		/// Keeps BUILDEREDITORSPANEL, detached panels, and panels whose asgy appears in the
		/// attached list; all others are removed from the list. Removal is collected first so the
		/// list is not modified while it is being iterated.
		/// </summary>
		private void RemoveDetachedPanels(List<string> attachedPanelsGUIDs)
		{
			ArrayList arrayList = new ArrayList();
			for (int i = 0; i < panels.Count; i++)
			{
				TradePanel val = (TradePanel)panels[i];
				if (val.ToString() == "BUILDEREDITORSPANEL" || val.IsDetached || attachedPanelsGUIDs.Contains(val.PersistId.ToString()))
				{
					continue;
				}
				arrayList.Add(panels[i]);
			}
			foreach (object item in arrayList)
			{
				panels.Remove(item);
			}
		}

		/// <summary>
		/// Must follow LoadFromFile or LoadFromStream, which fill panelsNode and dockPanelNode.
		/// Each step has its own try, so a failed panel load still lets the layout restore run, and
		/// isLoading and lkc.aram are reset at the end in either case.
		/// </summary>
		public virtual void ApplyXmlSettings()
		{
			isLoading = true;
			if (lkc != null)
			{
				lkc.aram = true;
			}
			try
			{
				// Clearing the list does not remove the OnDestroy handlers of the old panels.
				ClearPanels();
			}
			catch (Exception)
			{
            }
			// Pumps pending messages between steps only while the main form is still loading.
			ProcessPendingEvents();
			// Prefers lkc.lmz and falls back to FallbackDockPanel; if both are null and a layout
			// exists, diq throws and the catch below swallows it.
			DockPanelHost dockPanel = null;
			if (lkc != null)
			{
				dockPanel = lkc.lmz;
			}
			else
			{
				dockPanel = FallbackDockPanel;
			}
			try
			{
				LoadPanels(panelsNode);
			}
			catch (Exception)
			{
			}
			try
			{
				ProcessPendingEvents();
				if (dockPanelNode != null)
				{
					// The layout node is serialized back to UTF-8 bytes because diq reads its
					// layout from a stream.
					byte[] content = Encoding.UTF8.GetBytes(dockPanelNode.OuterXml);
					MemoryStream memoryStream = new MemoryStream(content);
					dockPanel.diq(memoryStream, ResolvePersistedContent, RemoveDetachedPanels);
				}
				ProcessPendingEvents();
			}
			catch (Exception)
			{
			}
			// Clears the PersistId numbers used to match the layout so that they do not leak into
			// later saves; BuildXmlDocument assigns fresh ones.
			for (int i = 0; i < panels.Count; i++)
			{
				((TradePanel)panels[i]).PersistId = -1;
			}
			if (lkc != null)
			{
                lkc.aram = false;
			}
			isLoading = false;
		}

		private void ProcessPendingEvents()
		{
			// The script IDE's window is the main window in this program.
			if (!Screens.MainForm.Instance.IsLoaded)
			{
				// Application.DoEvents runs any pending window messages, including user input,
				// before loading continues.
				Application.DoEvents();
			}
		}

		/// <summary>
		/// Writes one panel element per panel, with its settings for the current theme plus the
		/// other themes' styles copied from the saved file, so saving under one theme keeps what
		/// was saved for the others.
		/// </summary>
		private XmlNode BuildPanelsNode(XmlDocument xmlDoc)
		{
			XmlNode result = xmlDoc.CreateElement("panels");
			foreach (TradePanel item in PanelCollection)
			{
				// Gives each panel its hook before its settings are read.
				item.BeforeSavePanelToWorkspace();
				XmlElement xmlElement = xmlDoc.CreateElement("panel");
				// The two GetXmlSettings calls give the elements that LoadPanels later looks for
				// as common and as style; their name attribute is removed because the panel
				// element itself carries the name.
				XmlElement xmlSettings = item.GetXmlSettings(true, true, false);
				xmlSettings.RemoveAttribute("name");
				xmlElement.AppendChild(xmlDoc.ImportNode(xmlSettings, deep: true));
                XmlElement xmlSettings2 = item.GetXmlSettings(false, true, false);
				xmlSettings2.RemoveAttribute("name");
				// Tags the fresh style with the current theme so that LoadPanels and
				// TryGetThemeNode select it only under that theme.
				xmlSettings2.SetAttribute("theme", ThemeManager.GetInstance().ThemeCode.ToString());
				xmlElement.AppendChild(xmlDoc.ImportNode(xmlSettings2, deep: true));
				XmlNode props;
				// Reads the saved file for every panel, through LoadXmlDocument.
				if (TryGetSavedPanelNode(item.ToString(), item.InternalName, out props))
				{
					XmlNodeList xmlNodeList = props.SelectNodes("style");
                   XmlElement xmlElement2;
					for (int i = 0; i < xmlNodeList.Count; i++)
					{
						// The saved style for the current theme is skipped because the fresh one
						// added above replaces it.
						if (xmlNodeList[i].Attributes["theme"].Value != ThemeManager.GetInstance().ThemeCode.ToString())
						{
							xmlElement2 = xmlDoc.CreateElement("style");
							xmlElement2.SetAttribute("theme", xmlNodeList[i].Attributes["theme"].Value);
							xmlElement2.InnerXml = xmlNodeList[i].InnerXml;
							xmlElement.AppendChild(xmlElement2);
						}
					}
				}
				// Name and id go on last; TryGetSavedPanelNode matches on both.
				xmlElement.SetAttribute("name", item.ToString());
				xmlElement.SetAttribute("id", item.InternalName);
				result.AppendChild(xmlElement);
			}
			return result;
		}

		/// <summary>
		/// Creates one panel per element child of panels. A null node loads nothing, and each child
		/// has its own try so one bad entry is only logged.
		/// </summary>
		private void LoadPanels(XmlNode xml)
		{
			if (xml == null)
			{
				return;
			}
			for (int i = 0; i < xml.ChildNodes.Count; i++)
			{
				try
				{
					XmlNode xmlNode = xml.ChildNodes[i];
					// Text and comment nodes between the panel elements are skipped.
					if (xmlNode.NodeType != XmlNodeType.Element)
					{
						continue;
					}
					string text;
					try
					{
                        // Element names are trimmed and compared in any case; an element that is
                        // not a panel, or a panel without a name attribute, gets an empty name and
                        // goes to CreatePanel as such.
                        if (xmlNode.Name.Trim().ToLower() == "panel")
                        {
                            text = xmlNode.Attributes["name"].Value.Trim().ToUpper();
                        }
                        else
                        {
                            text = "";
                        }
                    }
					catch
					{
						text = "";
					}
					// The name is passed trimmed and upper-cased, so " chartPanel " becomes
					// "CHARTPANEL"; a null result skips the entry.
					TradePanel val = App.Panels.AccessControl.Instance.CreatePanel(text);
					if (val != null)
					{
						// Defaults are stored before the saved settings are applied on top of
						// them.
						val.SaveDeafaultSettings(false);
					}
					ProcessPendingEvents();
					if (val != null)
					{
						// Common settings come first, then the style for the current theme, so
						// that values in the theme style win over common ones.
						if (xmlNode.SelectSingleNode("common") is XmlElement xmlElement)
						{
							val.SetXmlSettings(xmlElement);
						}
                        if (xmlNode.SelectSingleNode("style[@theme=\"" + ThemeManager.GetInstance().ThemeCode.ToString() + "\"]") is XmlElement xmlElement2)
                        {
                            val.SetXmlSettings(xmlElement2);
                        }
                        // Every panel of the file joins the list: the dock layout restore finds the
                        // docked ones in it by their saved index (asgy), and RemoveDetachedPanels then
                        // drops those neither detached nor placed by the layout.
                        if (!panels.Contains(val))
                        {
                            val.OnDestroy += OnPanelClosed;
                            panels.Add(val);
                        }
                    }
					ProcessPendingEvents();
				}
				catch (Exception ex)
				{
					Utils.LogError(ex.Message);
				}
			}
		}

		/// <summary>
		/// Unsubscribes only panels that are in the list, and updates IsEmpty even when the panel
		/// was not listed.
		/// </summary>
		public virtual void RemovePanel(TradePanel panel)
		{
			if (panels.Contains(panel))
			{
				panel.OnDestroy -= OnPanelClosed;
				panels.Remove(panel);
			}
			IsEmpty = panels.Count == 0;
		}

		/// <summary>
		/// Both properties return the live list itself, so changes made through them change this
		/// workspace.
		/// </summary>
		public ICollection PanelCollection
		{
			get
			{
				return panels;
			}
		}

		public ArrayList PanelList
		{
			get
			{
				return panels;
			}
		}

		/// <summary>
		/// Despite its name it returns only the detached panels, as a new list on each call.
		/// </summary>
		public List<TradePanel> ShownPanels
		{
			get
			{
				List<TradePanel> list = new List<TradePanel>();
				foreach (TradePanel item in PanelList)
				{
					if (item.IsDetached)
					{
						list.Add(item);
					}
				}
				return list;
			}
		}

		/// <summary>
		/// Matches the exact runtime type, so a subclass of panelType is not found; the first match
		/// in list order wins.
		/// </summary>
		public TradePanel FindPanelByType(Type panelType)
		{
			for (int i = 0; i < panels.Count; i++)
			{
				if (panels[i].GetType() == panelType)
				{
					return (TradePanel)panels[i];
				}
			}
			return null;
		}

		/// <summary>
		/// Panels with no pane are skipped; any of the four auto-hide states counts.
		/// </summary>
		public TradePanel FindAutoHiddenPanel(Type panelType)
		{
			for (int i = 0; i < panels.Count; i++)
			{
				TradePanel val = (TradePanel)panels[i];
				if (val.Pane != null)
				{
					DockState aprc = val.Pane.DockState;
					if (panels[i].GetType() == panelType && (aprc == DockState.DockLeftAutoHide || aprc == DockState.DockBottomAutoHide || aprc == DockState.DockRightAutoHide || aprc == DockState.DockTopAutoHide))
					{
						return val;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Each panel gets SetPanelMode and then populate inside one try, with the pending flag set
		/// before every panel.
		/// </summary>
		public void PopulateAllPanels(TradeHistory.DataCache2 dc)
		{
			for (int i = 0; i < panels.Count; i++)
			{
				try
				{
					ProcessPendingEvents();
					WorkspaceManager.Instance.PanelsPendingPopulate = true;
					((TradePanel)panels[i]).SetPanelMode();
					((TradePanel)panels[i]).populate();
				}
				catch (Exception e)
				{
					Utils.LogError("TradePanel populate all panels. Error " + e.Message);
				}
			}
			// (The original made one more hashed call here, declared nowhere, after all panels were
			// populated.)
		}

		/// <summary>
		/// The same loop as PopulateAllPanels without populate, so only the view mode is set.
		/// </summary>
		public void SetAllPanelsViewMode()
		{
			for (int i = 0; i < panels.Count; i++)
			{
				try
				{
					ProcessPendingEvents();
					((TradePanel)panels[i]).SetPanelMode();
				}
				catch (Exception e)
				{
					Utils.LogError("Set panels view mode. Error " + e.Message);
				}
			}
		}

		public virtual TradePanel ActivePanel
		{
			get
			{
				return lko;
			}
			set
			{
					lko = value;
					// An editor made active is the script IDE's current document until another editor is: one its dock pane
					// shows (the main window's load makes every restored panel visible, and so active, the tabs behind too).
					if (value is BuilderPanels.EditorsPanel editor && editor.Pane?.ActiveContent == editor && Charting.AppContext.Instance != null)
						Charting.AppContext.Instance.ActiveEditorsPanel = editor;
			}
		}

		private void OnPanelClosed(object sender, EventArgs e)
		{
			HandlePanelClosed((TradePanel)sender);
		}

		/// <summary>
		/// References to the panel are cleared before RemovePanel unsubscribes it and drops it from
		/// the list.
		/// </summary>
		public void HandlePanelClosed(TradePanel sender)
		{
			// Going through the ActivePanel setter already clears lko.
			if (ActivePanel == sender)
			{
				ActivePanel = null;
			}
			if (lkp == sender)
			{
				lkp = null;
			}
			if (sender == lko)
			{
				lko = null;
			}
            RemovePanel(sender);
		}

		/// <summary>
		/// Does nothing in embedded mode or when this workspace has no tab; a locked workspace only
		/// gets a message.
		/// </summary>
		public void RenameWorkspace()
		{
			if (!WorkspaceManager.IsEmbeddedMode)
			{
                if (IsLocked)
				{
					OrderEntry2.AdvancedMessageBox.ShowWithFocus(Charting.Localization2.Translate("workspace.At first you should unlock workspace to rename it"), Charting.Localization2.Translate("workspace.newWorkspaceName"), MessageBoxButtons.OK, AdvancedMessageBoxIcon.Information);
					return;
				}
				AdvancedTabItem val = null;
				for (int i = 0; i < Screens.MainForm.Instance.WorkspaceTabs.TabItems.Count; i++)
				{
					if (Screens.MainForm.Instance.WorkspaceTabs.TabItems[i].Tag == this)
					{
						val = Screens.MainForm.Instance.WorkspaceTabs.TabItems[i];
						break;
					}
				}
				if (val != null)
				{
					// The new name in the rename dialog; a name another workspace file has already
					// is refused (the file would be overwritten).
					string newName = App.ConnectionSetup.RenameDialog.ShowRenameDialog(Name, false, Charting.Localization2.Translate("workspace.Rename"), Charting.Localization2.Translate("workspace.newWorkspaceName"), Path.GetInvalidFileNameChars(), Screens.MainForm.Instance);
					// A cancelled dialog, an empty name or an unchanged name ends the rename with
					// no change.
					if (string.IsNullOrEmpty(newName) || newName == Name)
					{
						return;
					}
					// The comparison ignores case and extension, so "Scalping" is refused when
					// "scalping.wrk" exists.
					foreach (string used in WorkspaceManager.Instance.WorkspaceFileNames)
					{
						if (string.Equals(Path.GetFileNameWithoutExtension(used), newName, StringComparison.OrdinalIgnoreCase))
						{
							OrderEntry2.AdvancedMessageBox.ShowWithFocus(Charting.Localization2.Translate("workspace.newWorkspaceName"), Charting.Localization2.Translate("workspace.Rename"), MessageBoxButtons.OK, AdvancedMessageBoxIcon.Warning);
							return;
						}
					}
					OnRenameConfirmed(newName);
				}
			}
		}

		/// <summary>
		/// Renames the file first; if File.Move throws, the path, name and tab stay as they were
		/// and the error is logged.
		/// </summary>
		private void OnRenameConfirmed(string newName)
		{
			try
			{
				if (!string.IsNullOrEmpty(newName))
				{
					// Keeps the folder and extension, so "dir\Main.wrk" renamed to "Swing" becomes
					// "dir\Swing.wrk".
					string text = Path.Combine(Path.GetDirectoryName(FilePath), newName + Path.GetExtension(FilePath));
					File.Move(FilePath, text);
					FilePath = text;
					Name = newName;
					for (int i = 0; i < Screens.MainForm.Instance.WorkspaceTabs.TabItems.Count; i++)
					{
						if (Screens.MainForm.Instance.WorkspaceTabs.TabItems[i].Tag == this)
						{
							Screens.MainForm.Instance.WorkspaceTabs.RenameTabItem(Screens.MainForm.Instance.WorkspaceTabs.TabItems[i], Name);
							break;
						}
					}
					// Saves the main form so that the new file path is recorded.
					Screens.MainForm.Instance.Save(false);
					Screens.MainForm.Instance.WorkspaceTabs.Refresh();
				}
			}
			catch (Exception ex)
			{
				Utils.LogError("WorkSpace::Rename( Name: {1}  OldFile: {2} NewFile: {3} ) -> failed. Reason {0}", ex.Message, name, filePath, newName);
			}
		}

		public string Name
		{
			get
			{
				return name;
			}
            // Also sets lkc's caption; ApplyLoadedDocument writes the field directly and so leaves
            // the caption alone.
            set
			{
				name = value;
				if (lkc != null)
				{
					lkc.Text = value;
				}
			}
		}

		public string FilePath
		{
			get
			{
				return filePath;
			}
			set
			{
				filePath = value;
			}
		}

		/// <summary>
		/// Shortens long paths to their last 20 characters: name "Main" with a 30-character path
		/// gives "Main / ..." plus the path's last 20 characters, while "layouts\Default.wrk" (19
		/// characters) appears in full.
		/// </summary>
		public override string ToString()
		{
			string text = filePath;
			if (text.Length > 20)
			{
				text = "..." + text.Substring(text.Length - 20);
			}
			if (text.Length > 0)
			{
				text = " / " + text;
			}
			return name + text;
		}

		/// <summary>
		/// Returns the first element with that tag anywhere in the document, in document order, or
		/// null when there is none.
		/// </summary>
		public static XmlNode FindXmlNode(XmlDocument xmlDoc, string nodeName)
		{
            XmlNodeList elementsByTagName = xmlDoc.GetElementsByTagName(nodeName);
			if (elementsByTagName != null && elementsByTagName.Count > 0)
			{
				return elementsByTagName[0];
			}
			return null;
		}

		/// <summary>
		/// The stream must allow seeking, since it is rewound to the start before parsing; a parse
		/// failure is logged and gives false.
		/// </summary>
		public bool LoadFromStream(Stream stream, string fileName)
		{
			try
			{
                    XmlDocument xmlDocument = new XmlDocument();
					stream.Position = 0L;
					xmlDocument.Load(stream);
				return ApplyLoadedDocument(xmlDocument, fileName);
			}
			catch (Exception ex)
			{
				Utils.LogError("WorkSpace::Load( Name: {1}  File: {2} ) -> failed. Reason {0}", ex.Message, name, filePath);
				return false;
			}
		}

		/// <summary>
		/// Only reads the file's parts and metadata; panels are built later by ApplyXmlSettings. A
		/// null document throws inside the try and gives false.
		/// </summary>
		private bool ApplyLoadedDocument(XmlDocument xmlDoc, string fileName)
		{
			try
			{
				// Files in the dotnetbarlayout format are refused before any cached node changes.
				if (FindXmlNode(xmlDoc, "dotnetbarlayout") != null)
				{
					PreviousFormatMessage = Charting.Localization2.Translate("wrk.previousFormat");
					return false;
				}
				panelsNode = FindXmlNode(xmlDoc, "panels");
                dockPanelNode = FindXmlNode(xmlDoc, "DockPanel");
				toolBarNode = FindXmlNode(xmlDoc, "toolBarMgr");
				XmlNode xmlNode = FindXmlNode(xmlDoc, "settings");
				// A missing name attribute falls back to the file name without its extension, so
				// "C:\w\Main.wrk" gives "Main".
				name = ((xmlNode != null && xmlNode.Attributes["name"] != null) ? xmlNode.Attributes["name"].Value : Path.GetFileNameWithoutExtension(fileName));
				// Goes through the IsLocked setter, which also updates the tab and the docked
				// panels. A value other than "True" or "False" (in any case) makes bool.Parse
				// throw, leaving the nodes cached but the path unchanged.
				IsLocked = xmlNode != null && xmlNode.Attributes["locked"] != null && bool.Parse(xmlNode.Attributes["locked"].Value);
				filePath = fileName;
				return true;
			}
			catch (Exception ex)
			{
				Utils.LogError("WorkSpace::ApplyLoad(Name: {1}  File: {2} ) -> failed. Reason {0}", ex.Message, name, filePath);
				return false;
			}
		}

		public bool LoadFromFile(string fileName)
		{
			// fileName is only recorded after a successful apply.
			XmlDocument xmlDoc = LoadXmlDocument(fileName);
			// When neither the file nor its backup parses, LoadXmlDocument returns null and
			// ApplyLoadedDocument gives false.
			try
			{
				return ApplyLoadedDocument(xmlDoc, fileName);
			}
			catch (Exception ex)
			{
				Utils.LogError("WorkSpace::ApplyLoad error. Reason {0}", ex.Message);
				return false;
			}
		}

		/// <summary>
		/// Falls back to the backup file of the given file when it fails to load. The guard compares
		/// against that backup path and stops the recursion once the backup itself has failed; in
		/// that case it returns null.
		/// </summary>
		private XmlDocument LoadXmlDocument(string filePath)
		{
			XmlDocument xmlDocument;
			try
			{
				xmlDocument = new XmlDocument();
				xmlDocument.Load(filePath);
			}
			catch (Exception ex)
			{
				xmlDocument = null;
				Utils.LogError("WorkSpace::Load(File: {1} ) -> failed. Reason {0}", ex.Message, filePath);
			}
			// For a backup path this yields the same path, because the name already ends in .bak
			// and sits in the backups folder, so there are at most two attempts.
			string backupFilePath = GetBackupFilePath(filePath);
			if (xmlDocument == null && filePath == backupFilePath)
			{
				return null;
			}
			return xmlDocument ?? LoadXmlDocument(backupFilePath);
		}

		/// <summary>
		/// Keeps only the file name, with its extension changed to .bak, inside the backups folder:
		/// "D:\w\Main.wrk" maps to "Main.bak" there.
		/// </summary>
		private static string GetBackupFilePath(string workspaceFilePath)
		{
			string fileName = Path.ChangeExtension(Path.GetFileName(workspaceFilePath), ".bak");
			return Path.Combine(Charting.AppConfig.WorkspaceBackupsFolder, fileName);
		}

		/// <summary>
		/// Gives true when the workspace has never been saved, when the document cannot be built,
		/// when the file is gone, or on any error; otherwise it compares the current state with the
		/// saved file.
		/// </summary>
		public bool HasUnsavedChanges()
		{
			if (string.IsNullOrEmpty(filePath))
			{
				return true;
			}
			try
			{
				// Building the document calls each panel's save hook and reads the saved file,
				// just as a real save does.
				XmlDocument xmlDocument = BuildXmlDocument();
				if (xmlDocument == null || !File.Exists(filePath))
				{
					return true;
				}
				xmlDocument.InnerXml.Trim();
				XmlDocument xmlDocument2 = new XmlDocument();
				xmlDocument2.Load(filePath);
				return !NodesEqual(xmlDocument, xmlDocument2);
			}
			catch
			{
				return true;
			}
		}

		/// <summary>
		/// Treats two attributes as equal when they have one of the tolerance names and integer
		/// values within tolerance of each other, or when both are zorder on dotnetbarlayout
		/// elements.
		/// </summary>
		private bool AttributesWithinTolerance(object obj1, object obj2)
		{
			if (obj1 is XmlAttribute && obj2 is XmlAttribute)
			{
				XmlAttribute xmlAttribute = (XmlAttribute)obj1;
				XmlAttribute xmlAttribute2 = (XmlAttribute)obj2;
				if (toleranceAttributes.Contains(xmlAttribute.Name.ToLower()))
				{
					int result = 0;
					int result2 = 0;
					if (int.TryParse(xmlAttribute.Value, out result) && int.TryParse(xmlAttribute2.Value, out result2) && Math.Abs(result - result2) <= tolerance)
					{
						return true;
					}
				}
				if (xmlAttribute.Name == "zorder" && xmlAttribute2.Name == "zorder" && xmlAttribute.OwnerElement.Name == "dotnetbarlayout" && xmlAttribute2.OwnerElement.Name == "dotnetbarlayout")
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Compares recursively. Only the attributes of node1 are looked up in node2, so extra
		/// attributes in node2 are ignored. Children are compared by position, walking node1's
		/// children only.
		/// </summary>
		private bool NodesEqual(XmlNode node1, XmlNode node2)
		{
			if (node1.Name != node2.Name)
			{
				return false;
			}
			// The minFloatY and maxFloatY properties skip the attribute comparison completely.
			bool num = ((node1.Name == "property" && node1.Attributes["name"] != null && node1.Attributes["name"].Value == "minFloatY") ? true : false);
			bool flag = num || (node1.Name == "property" && node1.Attributes["name"] != null && node1.Attributes["name"].Value == "maxFloatY");
			if (!flag && node1.Attributes != null)
			{
				if (node2.Attributes == null)
				{
					return false;
				}
				for (int i = 0; i < node1.Attributes.Count; i++)
				{
					XmlAttribute xmlAttribute = node2.Attributes[node1.Attributes[i].Name];
					if (xmlAttribute == null)
					{
						return false;
					}
					if (node1.Attributes[i].Value != xmlAttribute.Value)
					{
						// Differences that are ignored: bar text and visible, DetailQuoteItems
						// spacing, a height property inside a window, and the properties named i1
						// and the two ToDate dates; any other difference must fall within the
						// tolerance.
						if (!(node1.Name == "bar") || (!(xmlAttribute.Name == "text") && !(xmlAttribute.Name == "visible")))
						{
							if (!(node1.Name == "DetailQuoteItems") || !(xmlAttribute.Name == "spaceBetweenColumn"))
							{
								if (node1.ParentNode != null && node1.ParentNode.Name == "window" && node1.Name == "property" && node1.Attributes["name"] != null && node1.Attributes["name"].Value == "height")
								{
									continue;
								}
								if (node1.Name == "property" && node1.Attributes["name"] != null && node1.Attributes["name"].Value == "i1")
								{
									continue;
								}
								if (node1.Name == "property" && node1.Attributes["name"] != null && node1.Attributes["name"].Value == "property.VolumeProfile.ToDate")
								{
									continue;
								}
								if (node1.Name == "property" && node1.Attributes["name"] != null && node1.Attributes["name"].Value == "property.AllPrice.ToDate")
								{
									continue;
								}
								if (!AttributesWithinTolerance(node1.Attributes[i], xmlAttribute))
								{
									return false;
								}
								continue;
							}
						}
						continue;
					}
				}
			}
			// Compares the node value, which is what catches differing text content.
			if (node1.Value != node2.Value)
			{
				return false;
			}
			for (int j = 0; j < node1.ChildNodes.Count; j++)
			{
				XmlNode xmlNode = null;
				if (node2.ChildNodes.Count > j)
				{
					xmlNode = node2.ChildNodes[j];
				}
				if (xmlNode == null || !NodesEqual(node1.ChildNodes[j], xmlNode))
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Fills the workspace template, then adds name and locked attributes, the panels node and
		/// the dock layout under settings; on failure it logs and gives null.
		/// </summary>
		public XmlDocument BuildXmlDocument()
		{
			try
			{
				XmlDocument xmlDocument = new XmlDocument();
				xmlDocument.LoadXml(Charting.SettingsXmlStore.GetTemplate(Charting.SettingsTemplate.Workspace));
				XmlNode xmlNode = xmlDocument.GetElementsByTagName("settings")[0];
				xmlNode.Attributes.Append(xmlDocument.CreateAttribute("name"));
				xmlNode.Attributes["name"].Value = Name;
				xmlNode.Attributes.Append(xmlDocument.CreateAttribute("locked"));
				// Written from the getter, so a workspace in embedded mode saves as locked.
				xmlNode.Attributes["locked"].Value = IsLocked.ToString();
				// Numbers the panels 0, 1, 2 and so on by list position so that the layout can
				// refer to each panel; the numbers are reset to -1 once the layout has been
				// written.
				for (int i = 0; i < panels.Count; i++)
				{
					((TradePanel)panels[i]).PersistId = i;
				}
				XmlNode newChild = BuildPanelsNode(xmlDocument);
				xmlNode.AppendChild(xmlDocument.ImportNode(newChild, deep: true));
				DockPanelHost val = null;
				if (lkc != null)
				{
                    val = lkc.lmz;
				}
				else
				{
					val = FallbackDockPanel;
				}
				// The layout is serialized as UTF-8 into memory, parsed, and its root imported
				// under settings.
				using (MemoryStream stream = new MemoryStream())
				{
					val.SaveAsXml(stream, Encoding.UTF8, true);
                    stream.Position = 0L;
					StreamReader streamReader = new StreamReader(stream);
					XmlDocument xmlDocument2 = new XmlDocument();
					xmlDocument2.InnerXml = streamReader.ReadToEnd();
					streamReader.Close();
					XmlNode newChild2 = xmlDocument2.DocumentElement;
					xmlNode.AppendChild(xmlDocument.ImportNode(newChild2, deep: true));
				}
				for (int j = 0; j < panels.Count; j++)
				{
					((TradePanel)panels[j]).PersistId = -1;
				}
				return xmlDocument;
			}
			catch (Exception ex)
			{
				Utils.LogError("WorkSpace::Save( Name: {1}  File: {2} ) -> failed. Reason {0}", ex.Message, name, filePath);
				return null;
			}
		}

		/// <summary>
		/// Backs up the current file, writes the new document to a ".tmp" file next to it
		/// ("Main.wrk" gives "Main.wrk.tmp"), and copies that over the real file.
		/// </summary>
		public bool SaveToFile()
		{
			SaveBackup();
			try
			{
				XmlDocument xmlDocument = BuildXmlDocument();
				string text = filePath + ".tmp";
				xmlDocument.Save(text);
				// Parsing the temporary file again means a file that does not parse throws before
				// the copy, leaving the real file untouched.
				XmlDocument xmlDocument2 = new XmlDocument();
				xmlDocument2.Load(text);
				// A null document from BuildXmlDocument throws at Save above and is reported as a
				// failed save.
				File.Copy(text, filePath, overwrite: true);
				File.Delete(text);
				return true;
			}
			catch (Exception ex)
			{
				Utils.Log(string.Format(Charting.Localization2.Translate("workspace.errorSave"), Name), ex.Message, OrderTypes.QuoteField2.Error);
				return false;
			}
		}

		/// <summary>
		/// Copies the current file to the backups folder; failures are logged and do not stop the
		/// save.
		/// </summary>
		private void SaveBackup()
		{
			try
			{
				// Backs up only a file that loads, so an unreadable current file does not
				// overwrite the last good backup.
				if (!Utils.IsLocked && File.Exists(filePath) && Charting.SettingsXmlStore.LoadDocument(filePath) != null)
				{
                    string text = GetBackupFilePath(filePath);
					if (File.Exists(text))
					{
						File.Delete(text);
					}
					// The folder is ensured before the copy because File.Copy does not create it.
					Charting.AppConfig.EnsureDirectory(Charting.AppConfig.WorkspaceBackupsFolder);
					File.Copy(filePath, text);
				}
			}
			catch (Exception ex)
			{
				Utils.LogException(ex, "Workspace.SaveBackUp::");
			}
		}

		/// <summary>
		/// Only empties the list and drops the fallback host; the panels themselves are not closed.
		/// </summary>
		public void Dispose()
		{
			ClearPanels();
			FallbackDockPanel = null;
		}

		public bool IsLocked
		{
			get
			{
				// Embedded mode always reports locked, whatever the field says.
				if (!isLocked)
				{
					return WorkspaceManager.IsEmbeddedMode;
				}
				return true;
			}
			// The setter uses the value it is given, not the getter, so in embedded mode it can
			// still unlock the docked panels.
			set
			{
				isLocked = value;
				AdvancedTabItem val = WorkspaceManager.Instance.FindTabItem(this);
				if (val != null)
				{
					// The tab can be closed only when unlocked, not embedded, and a translation
					// for the close tooltip exists.
					val.AllowClose = !isLocked && !WorkspaceManager.IsEmbeddedMode && !Localization.Localizer.IsTranslationNotFound("workspace.CloseTab.Tooltip");
					WorkspaceManager.SetLockIcon(val, this);
				}
				Screens.MainForm.Instance.WorkspaceTabs.Refresh();
				// Only docked panels follow the lock; detached panels keep their own state.
				foreach (TradePanel item in panels)
				{
					if (!item.IsDetached)
					{
						item.Locked = value;
					}
				}
			}
		}
	}

}
