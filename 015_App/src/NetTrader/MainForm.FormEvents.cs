/*
 * Keeps the main window in step with language, theme, load, show and close events, and builds its
 * action stripe and info bar. OnHandleCreated registers the form as the main window once and
 * restores the current workspace. OnLoad shows the visible workspaces and replays report messages
 * and strategies that were queued in shared lists. OnShown shows queued message infos and starts
 * after-load work on the thread pool. Closing runs HandleFormClosing, then ConfirmClose, then
 * ConfirmCloseAndSave, which saves the workspace, stops the session and calls SaveSessionState.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using AppSettings;
using Localization;
using Builder;
using RssManagement;
using AccountsUi;
using Panels;
using AccountLookup;
using OrderEntry;
using HotKeys;
using Grid;
using Orders2;
using Dispatch;
using LayoutConfig;
using Ui2;
using WorkspaceSettings;
using InfoBarRenderers;
using InstrumentColors;
using ChartTexts;
using DockLayout;
using com.TalnoNor.Trading.util;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.controls.element;
using com.TalnoNor.Trading.controls.element.OnBoarding;
using com.TalnoNor.Trading.cache;
using DockStyle = System.Windows.Forms.DockStyle;

namespace NetTrader
{
	[ControlName("NewNetTrader")]
	public partial class MainForm : MainFormBase, ILanguageChangeable
	{
		public void ApplyLanguage2(string lang)
		{
			// A null or empty language code leaves the localizer, the user preference and every
			// control unchanged.
			if(string.IsNullOrEmpty(lang))
				return;
			Localizer.SetLocalization(lang);
			AppContext2.AppContext.CurrentUser().GetPreferences().Language = lang;
			// Right-to-left is set before any text is localized, so the button images and all
			// controls below are laid out in the new direction.
			if(Localizer.IsRightToLeft())
				RightToLeft	= RightToLeft.Yes;
			else
				RightToLeft	= RightToLeft.No;
			ButtonImages.Current2().SetRightToLeft(RightToLeft==RightToLeft.Yes);
			base.Localize();
			if(ToolStrip2!=null)
				ToolStrip2.Localize();
			if(BuilderController.Instance!=null)
				BuilderController.Instance.ReloadLocalization();
			if(orderMessagesBar!=null)
				orderMessagesBar.UpdateTexts();
			ImageManager.LocalizeStatic();
			// An exception while localizing workspace contents skips the remaining contents and
			// AccountViews.LocalizeAll, but it is only logged and the rest of the method still
			// runs.
			try
			{
				foreach(Workspace wt in MainWindowHost.tables)
				{
					foreach(object cont in wt.contents)
					{
						if(cont is ILocalizeControl)
							((ILocalizeControl)cont).Localize();
					}
				}
				AccountViews.LocalizeAll();
			}
			catch(Exception ex)
			{
				Utils.Log(ex);
			}
			PanelCatalog.LocalizeNames();
			Calendar.Order.LocalizeStatic();
			Calendar.TimeInForce.LocalizeStatic();
			foreach(Form f in System.Windows.Forms.Application.OpenForms)
			{
				// The main form is skipped because base.Localize already handled it, and
				// ApplicationPanel forms are skipped as well; any other open form that implements
				// ILocalizeControl is localized.
				if(!ReferenceEquals(this,f) && !(f is ApplicationPanel) && f is ILocalizeControl)
					((ILocalizeControl)f).Localize();
			}
			if(mainMenu!=null)
			{
				for(int i=0;i<mainMenu.Items.Count;i++)
				{
					// Only menu items whose Tag is a RibbonItem are retranslated, from that item's
					// TextKey; other items keep their text.
					if(mainMenu.Items[i].Tag is RibbonItem)
					{
						mainMenu.Items[i].Text	= Localizer.GetTranslatedMessage(((RibbonItem)mainMenu.Items[i].Tag).TextKey);
					}
				}
			}
			if(stripeContextMenu!=null)
			{
				((ToolStrip)stripeContextMenu).Items["it"].Text=Localizer.GetTranslatedMessage("general.NewNetTrader.ToolStripMenuItem.it.Customize");
			}
			if(abVisual!=null)
			{
				abVisual.moreButton.Tooltip=Localizer.GetTranslatedMessage("workspace.MoreButton.Tooltip");
				abVisual.AddButtonTooltip=Localizer.GetTranslatedMessage("workspace.AddButton.Tooltip");
				abVisual.ActionButtonTooltip=Localizer.GetTranslatedMessage("workspace.ActionButton.Tooltip");
				abVisual.ActionTabTooltip=Localizer.GetTranslatedMessage("workspace.ActionTab.Tooltip");
				abVisual.CloseTabTooltip=Localizer.GetTranslatedMessage("workspace.CloseTab.Tooltip");
				abVisual.MoreTabTooltip=Localizer.GetTranslatedMessage("workspace.MoreTab.Tooltip");
				// Assigning the property to itself runs its setter again, so it takes effect after
				// the tooltip texts above have changed.
				abVisual.ShowTooltips=abVisual.ShowTooltips;
			}
			if(versionLabel!=null)
			{
				versionLabel.Text=Localizer.GetTranslatedMessage("AboutScr.ProductVersion")+" "+Utils.GetApplicationVersion();
			}
			if(InfoToolStrip!=null)
				InfoToolStrip.Localize();
			messageLogControl?.Localize();
			// This runs after the message log control is localized, because its width may change
			// with the new text and it must be centered again.
			ResizeCaptionControls();
			((LocalizableSettings)ColorSchemeManager.Current2()).Localize();
			MenuBuilder.ViewState.LocalizeTemplates();
			AdvancedAccountLookup.AdvancedAccountLookupForm.Instance.Localize();
			((LocalizableSettings)DisplaySettingsManager.Current2()).Localize();
			Utils.LocalizeStatic();
			MenuState.LocalizeStatic();
			QuickOrderForm.LocalizeOpenForms();
			ExerciseOptionForm.RefreshOpenForms();
			DateLabels.UpdateMonthNames();
			Level1Calculator.LocalizeStatic();
		}
		
		protected override void ResizeCaptionControls()
		{
			base.ResizeCaptionControls();
			if (messageLogControl!=null)
			{
				// This centers the message log in the title panel, e.g. panel width 800 and
				// control width 200 give Left = 300.
				messageLogControl.Left=(titlePanel.Width-messageLogControl.Width)/2;
			}
		}

		protected override int CenterControlWidth
		{
			// The value is 0 when there is no message log control, so the base layout keeps no
			// center space for it.
			get	{return messageLogControl==null ? 0 : messageLogControl.Width;	}
		}

		public override void ThemeChanged()
		{
			base.ThemeChanged();
			ApplyThemeToAll();
			if(ToolStrip2!=null)
				ToolStrip2.ThemeChanged();
			if(InfoToolStrip!=null)
				InfoToolStrip.ThemeChanged();
			if(orderMessagesBar!=null)
				orderMessagesBar.ThemeChanged();
			StopTWS.BackColor = ThemeManager.Current2().ThemePalette.AppWindow_BackgroundColor;
			if(versionLabel!=null)
			{
				versionLabel.CustomForeColor= ThemeManager.Current2().ThemePalette.ContentColor;				
				versionLabel.Font = ThemeManager.Current2().ThemePalette.Font_18px_bold;
			}
			abVisual.ThemeChanged();
			// Each tab's content is rebuilt from the Workspace kept in its Tag, so tab visuals
			// pick up the new palette.
			for(int i=0;i<abVisual.TabItems.Count;i++)
			{
				WorkspaceRegistry.UpdateTabContent(abVisual.TabItems[i],(Workspace)abVisual.TabItems[i].Tag);
			}
			MainForm.TopToolStripPanel.BackColor	   =ThemeManager.Current2().ThemePalette.AppWindow_BackgroundColor;
			MainForm.ContentPanel.BackColor		   =ThemeManager.Current2().ThemePalette.AppWindow_BackgroundColor;
			MainForm.BottomToolStripPanel.BackColor =ThemeManager.Current2().ThemePalette.AppWindow_BackgroundColor;
			MainForm.RightToolStripPanel.BackColor  =ThemeManager.Current2().ThemePalette.AppWindow_BackgroundColor;
			MainForm.LeftToolStripPanel.BackColor   =ThemeManager.Current2().ThemePalette.AppWindow_BackgroundColor;
			SetLogos(ThemeManager.Current2().ThemePalette.GetBitmap("a_header.logo.png",false),ThemeManager.Current2().ThemePalette.GetBitmap("a_header.logo_right.png",true));
			// This second assignment replaces the AppWindow color set on ContentPanel above, so
			// the content panel ends with App_BackgroundColor.
			MainForm.ContentPanel.BackColor=ThemeManager.Current2().ThemePalette.App_BackgroundColor;
			ApplyPluginIcons();
			Refresh();
		}
		
		protected override void OnLoad(EventArgs e)
		{
			// The IsMaximized flag is cleared and the window is maximized before base.OnLoad, so
			// the form first appears maximized.
			if(IsMaximized)
			{
				IsMaximized=false;
				WindowState=FormWindowState.Maximized;	
			}
			base.OnLoad(e);
			LayoutChildBounds();
			// Every workspace gets gridColumsMessage, but only visible ones have their sheet
			// shown, brought to front and their panels made visible.
			foreach (Workspace wt in MainWindowHost.tables)
			{
				if(wt.isVisible)
				{
					wt.wSheet.Show();
					wt.wSheet.BringToFront();
					foreach(ApplicationPanel panel in wt.panels)
					{
						panel.Visible=true;	
					}
				}
				wt.gridColumsMessage();
			}
			// The flag is set before the queues are drained, and each queued report message is
			// replayed in list order against the connection's DCache before the list is cleared.
			windowFormLoaded=true;
			if(pendingReportMessages.Count>0)
			{
				for (int j = 0; j < pendingReportMessages.Count; j++)
				{
					OnReportMessage(AppContext3.Connection.DCache, pendingReportMessages[j]);
				}
				pendingReportMessages.Clear();
			}
			if(pendingStrategies.Count>0)
				pendingStrategies.ForEach(HandleTradingStrategy);
			// The strategy queue is cleared whether or not it held anything, so each queued
			// strategy is handled at most once here.
			pendingStrategies.Clear();
			if (evoCodePending)
			{
				StartEvoCode(evoCodeArguments, null);
			}
		}

		protected override void OnConnectionStatusChanged(ConnectionStatusPanel.ConnectionState connectionStatus)
		{
			base.OnConnectionStatusChanged(connectionStatus);
			// If AppContext3 or its Connection is null, the result is null and no synchronization
			// happens; it also does not happen while the state is CONN_STATUS_UNKNOWN.
			bool? isDisconnected = AppContext3?.Connection?.IsDisconnected();
			if (isDisconnected == true && connectionStatus != ConnectionStatusPanel.ConnectionState.CONN_STATUS_UNKNOWN)
			{
				ConfigurationHolder.Current2().Synchronize();
			}
		}

		protected void HandleFormClosing(Object sender, CancelEventArgs e)
		{
			this.Activate();
			// A minimized window is restored to the saved state first, so any confirmation dialog
			// below is visible.
			if (this.WindowState == FormWindowState.Minimized)
				WindowState = state;
			AppEvents.OnClosingApplication();
			try
			{
				if (AppState.BackTestController != null && AppState.BackTestController.IsBackTestActive)
				{
					DialogResult dlgResult = AdvancedMessageBox.ShowWithOptions(Localizer.GetTranslatedMessage("general.youHaveActiveBackTesting")+"\n"+Localizer.GetTranslatedMessage("general.areYouShureExit"), ProductInfo.GetProductName(), MessageBoxButtons.YesNo, AdvancedMessageBoxIcon.Exclamation, true, null, null, true);
					// No or Cancel aborts the close and returns before the simulator is stopped
					// and before ConfirmClose, so nothing is saved; Yes frees the back-test
					// resources and closing continues.
					if(dlgResult == DialogResult.No || dlgResult == DialogResult.Cancel)
					{
						e.Cancel = true;
						return;
					}
					AppState.BackTestController.DisposeResources();
				}
			}
			catch (Exception eX)
			{
				Utils.Log(eX);
			}
			try
			{
				// Any exception from stopping the simulator is only logged, so the save path below
				// still runs.
				AppState.BackTestController?.StopSimulator();
			}
			catch(Exception eX)
			{
				Utils.Log(eX);
			}

			// Normal closing does not force a save; the workspace is still saved when a workspace
			// is docked or when a current workspace exists.
			ConfirmClose(e);
		}

		public void ConfirmClose(CancelEventArgs e)
		{
			ConfirmCloseAndSave(e, false);
		}

		public bool SaveSessionState(bool show)
		{
			try
			{
				// The document is reset and the sections are appended in this order; the
				// connection state node is added only when present.
				XmlDocumentFactory.Reset();
				XmlDocumentFactory.Append(Connection2.GetSettingsNode(Utils.ConnectionSettingsKey));
				XmlDocumentFactory.Append(PropertiesXml);
				XmlDocumentFactory.Append(MainWindowHost.workspacesXml);
				XmlNode stateNode=AppContext2.AppContext.CurrentUser().Connection.GetStateNode();
				if(stateNode!=null)
					XmlDocumentFactory.Append(stateNode);
				XmlDocumentFactory.Append(AppContext3.GetLayout().ToXml());
				XmlDocumentFactory.Append(HotKeyResolver.GetDefault().KeyMapXml);
				if(configurationChanged)
					ConfigurationHolder.Current2().Synchronize();

				if(orderMessagesBar!=null)
					XmlDocumentFactory.Append((XmlNode)orderMessagesBar.SettingsXml);
				
				if(messageLogControl!=null)
					XmlDocumentFactory.Append((XmlNode)messageLogControl.SettingsXml);
				
				XmlDocumentFactory.Append(ApplicationPanel.LinkingSymbolStore);
				XmlDocumentFactory.Append((XmlNode)InstrumentColorManager.Current2().ToXml());
				return ApplicationInfo.CommitTransaction(show);
			}
			catch (Exception)
			{
				// Any exception while building or committing returns false, so callers see failure
				// the same way as a failed commit.
				return false;
			}
		}

		internal void ConfirmCloseAndSave(CancelEventArgs e, bool forceSaveWorkspace)
		{
			try
			{
				bool areDocked = false;
				// The loop stops at the first docked workspace, since one docked window is enough
				// to take the first branch.
				foreach(Workspace wt in MainWindowHost.tables)
				{
					if(wt.isWindowDocked())
					{
						areDocked = true;
						break;
					}
				}
				if(areDocked || forceSaveWorkspace)
				{
					Cursor=Cursors.WaitCursor;
					MainWindowHost.saveCurrentWorkspace(true);
					if(AppState.BackTestController!=null)
						AppState.BackTestController.WriteUserActionsLog();
					Cursor=Cursors.Default;
				} 
				else if(MainWindowHost.currentWorkspace!=null)
				{
					Cursor=Cursors.WaitCursor;
					MainWindowHost.saveCurrentWorkspace(true);
					Cursor=Cursors.Default;
				}
				
				Utils.Log(Localizer.GetTranslatedMessage("MainFrame.closeApplication"));

				// The order matters: the session is stopped before its state is saved, and the
				// worker is stopped last; an exception at any step skips the steps after it and is
				// only logged.
				TradingIdQueue.CleanTable();

				AppContext2.AppContext.CurrentUser().Connection.GetSession().Stop();
				
				SaveSessionState(false);

				AppContext3.StopWorker();
			}
			catch(Exception ex)
			{
				Utils.Log(ex);
			}
		}

		protected override void OnActivated(EventArgs e)
		{
			if(WorkspaceRegistry.Current2.activePanel!=null)
				WorkspaceRegistry.Current2.activePanel.IsFullscreen=false;
			AdvancedForm.IAmActiveForm(this);
			base.OnActivated(e);
		}

		protected override void OnHandleCreated(EventArgs e)
		{
			base.OnHandleCreated(e);
			// The guard lets this block run only while no main window is registered, so recreating
			// the handle later does not restore the workspace again or log another start.
			if(ComboHelper.MainWindow==null)
			{
				Utils.EnableErrorReporting(true);
				ComboHelper.MainWindow=this;
				if(MainWindowHost.currentWorkspace!=null)
					MainWindowHost.currentWorkspace.Restore();
				Utils.Log(Utils.IsEvoCodeMode ? "EvoCode started..." : "Application started...");
			}
		}

		public void UpdateTitle()
		{
			// Calls from other threads are posted to the UI thread with BeginInvoke and return at
			// once; the title is set later on that thread.
			if(InvokeRequired)
			{
				BeginInvoke(new ActionCallback(UpdateTitle));
				return;
			}
			Text = ProductInfo.GetProductName();
		}

		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);
			try
			{
				if(pendingMessageInfos!=null)
				{
					for(int i=0;i<pendingMessageInfos.Count;i++)
					{
						ShowMessageInfo(pendingMessageInfos[i]);							
					}
					// The list is set to null only after all infos are shown; if one throws, the
					// list is kept and the rest of OnShown still runs.
					pendingMessageInfos=null;
				}
			}
			catch (Exception ex)
			{
				Utils.Log(ex);
			}
			Sounds.Play("sound.intro");
			try
			{
				if (!Utils.BackTestMode)
				{
					// After-load work runs on the thread pool outside back-test mode; any
					// exception while queuing it is ignored.
					afterLoadThread = ThreadPoolHelper.QueueUserItem(new WaitCallback(o => Utils.AfterLoad()));
				}
			}
			catch
			{
			}

			// In back-test mode a nonzero return value ends the application here, before the
			// onboarding window can appear.
			if (Utils.BackTestMode && Utils.BackTestRetValue!=0)
			{
				Application.Exit();
				return;
			}
			if (!OnBoardingWindow.IsShown && !BrandingSettings.IsOnBoardingDisabled())
			{
				OnBoardingWindow.ShowWindow();
			}
		}

		public static string FormatTimeOffset(int milisecondtOffset)
		{
            // The sign is dropped and whole seconds are used, e.g. -1500 gives "1" seconds; only
            // values above 60000 become "> 1" minute, so exactly 60000 shows "60" seconds and
            // 75000 shows "> 1" minute.
            milisecondtOffset = Math.Abs(milisecondtOffset);
            string localText = (milisecondtOffset / 1000).ToString() + " " + Localizer.GetTranslatedMessage("TimeSynchronization.Tooltip.Second");
            if (milisecondtOffset > 60 * 1000)//60 sec to msec
			{
                localText = "> 1 " + Localizer.GetTranslatedMessage("TimeSynchronization.Tooltip.Minute");
			}
			return localText;
		}
		#region Placing info bar

		private void CreateInfoBar()
		{
			InfoToolStrip		=	new InfoBar();
			// Moving the info bar lays out the child bounds again, the same as moving the action
			// stripe.
			InfoToolStrip.Move	+=	OnLayoutMoved;
			
			InfoToolStrip.BeginDrag	+=	OnInfoBarBeginDrag;
			InfoToolStrip.EndDrag	+=	OnInfoBarEndDrag;
			
			InfoToolStrip.Name =		"InfoBar";
			MainForm.TopToolStripPanel.Controls.Add(InfoToolStrip);
			AdminPanelVisible=false;
		}
		
		private void OnInfoBarBeginDrag(object sender,EventArgs e)
		{
			// The left and right tool strip panels are hidden while the info bar is dragged and
			// shown again when the drag ends.
			MainForm.LeftToolStripPanel.Visible=MainForm.RightToolStripPanel.Visible=false;
		}
		private void OnInfoBarEndDrag(object sender,EventArgs e)
		{
			MainForm.LeftToolStripPanel.Visible=MainForm.RightToolStripPanel.Visible=true;
			if(ToolStrip2.Parent.Dock==DockStyle.Left || ToolStrip2.Parent.Dock==DockStyle.Right)
			{
				if(ToolbarVisible)
				{
					// Assigning the property again runs its setter with the same value when the
					// stripe is docked at the left or right edge.
					ToolbarVisible=true;
				}
			}
		}

		#endregion
		#region Placing abVisual
		
		public void InitializePanelBar()
		{
			ToolStrip2 = new ActionStripe();
			ToolStrip2.Visible=false;
			ToolStrip2.Renderer =ToolStripRenderers.Default;

			MainForm.TopToolStripPanel.Controls.Add(ToolStrip2);
			MainForm.TopToolStripPanel.ControlAdded+=new ControlEventHandler(OnControlRemoved);

			// These ids are the default stripe contents; RebuildPanelList replaces this list and
			// the stripe elements together.
			stripeVarName = new List<string>(new string[] {"PANELS_NAME_TERCERACHART_PANEL","PANELS_NAME_ADVANCED_ORDER_ENTRY_PANEL","PANELS_INFORMERPANEL","PANELS_LEVEL2PANEL","PANELS_TRADESPANEL","PANELS_LADDER_VIEW","PANELS_POSITIONSPANEL","PANELS_ORDERSPANEL","PANELS_NAME_ORDERHISTORY_PANEL","PANELS_OPTIONSPANEL","PANELS_NEWREPORTSPANEL","PANELS_MARGININFOPANEL",});
			ToolStrip2.elements	= stripeVarName;
			ToolStrip2.itemClick+=new StripeUpdateHandler(ActionDispatcher.Instance.Execute);
			ToolStrip2.itemPopup+=new StripeUpdateHandler(ShowActionPopup);
			ToolStrip2.Move+=new EventHandler(OnLayoutMoved);
			
			stripeContextMenu = new AccountToolStrip();
			((ToolStrip)stripeContextMenu).Renderer = (ToolStripRenderer)ButtonImages.Current2();
			ToolStrip2.ContextMenuStrip = (ContextMenuStrip)stripeContextMenu;

			ToolStripMenuItem toolStripMenuItem = new ToolStripMenuItem();
			toolStripMenuItem.Name="it" ;
			toolStripMenuItem.Text =Localizer.GetTranslatedMessage("general.NewNetTrader.ToolStripMenuItem.it.Customize");
			toolStripMenuItem.Click += new EventHandler(RebuildPanelList);
			((ToolStrip)stripeContextMenu).Items.Add(toolStripMenuItem);

			// The close buttons are looked up after elements is set, because ButtonByVarName
			// searches the current stripe contents.
			LoadCloseCommands();
		}
		
		private void LoadCloseCommands()
		{
			closeAllPositionsButton = ToolStrip2.ButtonByVarName("ACCOUNT_CLOSEALLPOS");
			closeAllOrdersButton = ToolStrip2.ButtonByVarName("ACCOUNT_CLOSEALLORDERS");
		}
		
		private void ShowActionPopup(RibbonItem action)
		{
			FloatingWindow.Instance.Action=action;
			FloatingWindow.Instance.Text = Localizer.GetTranslatedMessage(action.TextKey);
			// The window pops up at the mouse position with a 10 by 10 anchor over the current
			// workspace's sheet host.
			FloatingWindow.Instance.PopUp(WorkspaceRegistry.Current2.currentWorkspace.wSheet.Host,new Rectangle(Control.MousePosition.X,Control.MousePosition.Y,10,10));
			if( FloatingWindow.Instance.dockMgr.ActiveContent != null && FloatingWindow.Instance.dockMgr.ActiveContent.DockHandler != null )
				FloatingWindow.Instance.dockMgr.ActiveContent.DockHandler.AllowedAreas = WeifenLuo.WinFormsUI.Docking.DockAreas.Document | WeifenLuo.WinFormsUI.Docking.DockAreas.Float
					|WeifenLuo.WinFormsUI.Docking.DockAreas.DockLeft | WeifenLuo.WinFormsUI.Docking.DockAreas.DockRight
					| WeifenLuo.WinFormsUI.Docking.DockAreas.DockTop| WeifenLuo.WinFormsUI.Docking.DockAreas.DockBottom ;
			// This assumes that the active content's dock handler is a TableDockHandler.
			// It is skipped when there is no active content.
			if( FloatingWindow.Instance.dockMgr.ActiveContent != null )
				FloatingWindow.Instance.dockMgr.tableList.addTable((TableDockHandler)FloatingWindow.Instance.dockMgr.ActiveContent.DockHandler);
			FloatingWindow.Instance.UpdateLayout();
		}

		private void RebuildPanelList(object sender, EventArgs e)
		{
			try
			{
				List<RibbonItem> complete_list_of_actions = new List<RibbonItem>();
				List<string> new_row=null;
				for (int i = 0; i < stripeVarName.Count; i++)
				{
					
					// "SEPARATOR" becomes a SeparatorItem; any other id not found in ItemsById is
					// dropped and is missing from the rebuilt list.
					if (stripeVarName[i]=="SEPARATOR")
						complete_list_of_actions.Add( new SeparatorItem());
					else
					{
						RibbonItem action=null;
						if (RibbonItem.ItemsById.TryGetValue(stripeVarName[i], out action))
							complete_list_of_actions.Add(action);
					}
				}
				// The list is read back after this call, so whatever it holds afterwards sets the
				// new stripe order.
				ToolStripCustomizer.SaveToolStripItems(RibbonItem.Items2, complete_list_of_actions,is_sub_customization_form,false,null);
				new_row = new List<string>();
				for (int i = 0; i < complete_list_of_actions.Count; i++)
				{
					new_row.Add(complete_list_of_actions[i].Id);
				}
				stripeVarName=new_row;
				ToolStrip2.elements=new_row;
				
				// Stripe buttons change with the new elements, so the close-command buttons are
				// looked up again before the refresh.
				LoadCloseCommands();
				
				ToolStrip2.refresh_ToolStrip();
			}
			catch (Exception ex)
			{
				Utils.Log(ex);
			}

		}

		/// <summary>
		/// Shared Move handler for the info bar and the action stripe; each move lays out the child
		/// bounds again.
		/// </summary>
		private void OnLayoutMoved(object sender, EventArgs e)
		{
			LayoutChildBounds();
		}

		#endregion
		#region About The Load And Form Events

		public void EmptyHandler()
		{
		}

		#endregion
	}
}
