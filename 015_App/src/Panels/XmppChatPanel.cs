/*
 * Docks a NewChatPanel that fills the panel and forwards lifecycle calls to it, such as
 * activation, theme, localisation, populate, totals, reinitialisation and settings. jbInit, called
 * first by the constructor, creates that view; most later members still check it for null. The
 * static ShowMessagesPanel reuses the panel docked under XMPP_MESSAGESPANEL, the name ToString
 * returns, or opens one through the action dispatcher. It then switches the panel to new messages
 * and optionally selects a room. Account linking selects the room of the linked account's user.
 */
using System;
using System.Collections.Generic;
using Panels;
using com.TalnoNor.Trading.cache;
using AccountLookup;
using AppSettings;
using Calendar;
using HotKeys;
using Localization;
using NetTrader;
using OrderEntry;
using AppContext = AppContext2.AppContext;

namespace Panels
{
	[ControlName("XmppChatPanel")]
	public class XmppChatPanel : ApplicationPanel
	{
		/// <summary>
		/// Chat view created in jbInit; toolbar and room operations all go through it.
		/// </summary>
		private NewChatPanel streamingMessages1;
		private List<PanelAction> _Actions;

		/// <summary>
		/// The setter applies one value to both the base flag and the chat view's toolbars; the
		/// getter reads only the base flag.
		/// </summary>
		public override bool ShowToolBar
		{
			get
			{
				return base.ShowToolBar;
			}
			set
			{
				streamingMessages1.ToolbarsVisible = base.ShowToolBar = value;
			}
		}
    	
		/// <summary>
		/// jbInit must run before ThemeChanged and Localize, because both forward to the chat view
		/// it creates.
		/// </summary>
		public XmppChatPanel()
			: base(AppContext.CurrentUser())
		{
			jbInit();
			ThemeChanged();
			Localize();
			HelpTopic = "Messages.helpIndex";
			HomeTabAllowed = true;
			DisabledWhileSatelite = true;
		}
    
 
		/// <summary>
		/// The chat view's IsActivated follows this panel's activation, and OnDeactivate clears it.
		/// </summary>
		protected override void OnActivated(EventArgs e)
		{
			base.OnActivated(e);
			streamingMessages1.IsActivated = true;
		}
    	
		protected override void OnDeactivate(EventArgs e)
		{
			base.OnDeactivate(e);
			streamingMessages1.IsActivated = false;
		}

        /// <summary>
        /// Uses the first docked panel named XMPP_MESSAGESPANEL or awaits a new one, and does
        /// nothing if neither is an XmppChatPanel. A non-null userId selects that room. When
        /// previousState is an auto-hide state, the container's dockRef is pointed back at this
        /// panel. Because the method is async void, callers cannot await it.
        /// </summary>
        public static async void ShowMessagesPanel(string userId = null)
        {
            // check if same windows is open
		    var dockContent = MainForm.Instance.DockingManager.GetFirstDockingPanelByName("XMPP_MESSAGESPANEL") as XmppChatPanel;
            if (dockContent == null)
            {
				dockContent = await ActionDispatcher.Instance.ShowDockableContent("PANELS_XMPP_MESSAGESPANEL", null) as XmppChatPanel;
			}

			if (dockContent != null)
            {
	            if (dockContent.streamingMessages1 != null)
	            {
		            dockContent.streamingMessages1.SetMode(MessageFilter.NewMessage);
	            }
	            if (userId != null)
	            {
		            dockContent.streamingMessages1.SelectRoomById(userId);
	            }
	            dockContent.PopulateExtern();
				
				// All four auto-hide sides are compared against previousState.
				if (dockContent.previousState == WeifenLuo.WinFormsUI.Docking.DockState.DockBottomAutoHide
				    || dockContent.previousState == WeifenLuo.WinFormsUI.Docking.DockState.DockLeftAutoHide
				    || dockContent.previousState == WeifenLuo.WinFormsUI.Docking.DockState.DockRightAutoHide
				    || dockContent.previousState == WeifenLuo.WinFormsUI.Docking.DockState.DockTopAutoHide)
				{
					dockContent.container.dockRef = dockContent;
				}
			}
        }

        public void RefreshChatList()
        {
            streamingMessages1.RefreshChatList();
        }
		
        /// <summary>
        /// Deletes the chats currently selected in the chat view.
        /// </summary>
        public void CloseChatRoom()
        {
            streamingMessages1.DeleteSelectedChats();
        }

        /// <summary>
        /// Opens the chat view's member picker.
        /// </summary>
        public void ConnectChat()
        {
            streamingMessages1.ShowMemberPicker();
        }

        /// <summary>
        /// Calls MarkAllAsRead on the chat view.
        /// </summary>
        public void DisconnectChat()
        {
            streamingMessages1.MarkAllAsRead();
        }

        public override List<PanelAction> GetActions
        {
            get { return _Actions;}
        }

        #region Component Designer generated code
		
        /// <summary>
        /// usePropertyWidth is true only when both TERMINAL_HTML and FUNCTION_CHATANADMIN are
        /// granted. The 600 by 350 minimum size matches the 350-pixel default height.
        /// </summary>
        public override void jbInit()
		{
			base.jbInit();
			streamingMessages1 = new NewChatPanel();
			streamingMessages1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.Controls.Add(streamingMessages1);
			ResizePanel(794, 350);
			this.MinimumSize = new System.Drawing.Size(600, 350);
			usePropertyWidth = AppContext.CurrentUser().CurrentAccounts.IsGranted("TERMINAL_HTML", null) && AppContext.CurrentUser().CurrentAccounts.IsGranted("FUNCTION_CHATANADMIN", null);
		}
		#endregion

		
		#region theme changes

		public override void ThemeChanged()
		{
			base.ThemeChanged();
			if(streamingMessages1 != null)
			{
				streamingMessages1.ThemeChanged();
			}
		}

		#endregion
		
		#region Dataelements

		public override void Localize()
		{
			base.Localize();
			if (streamingMessages1 != null)
			{
				streamingMessages1.Localize();
			}
		}

		#endregion
		#region Item Changes
		public override string ToString()
		{
			return "XMPP_MESSAGESPANEL";
		}
        
        /// <summary>
        /// Marks the room list dirty instead of rebuilding it, then repaints the panel.
        /// </summary>
        public override void populate()
        {
            base.populate();
            streamingMessages1.MarkRoomListDirty();
            Refresh();
        }

        /// <summary>
        /// Each recalculation processes the chat view's pending updates.
        /// </summary>
        public override void RecalculateTotal()
        {
	        base.RecalculateTotal();
	        if (streamingMessages1 != null)
	        {
		        streamingMessages1.ProcessPendingUpdates();
	        }
        }

        /// <summary>
        /// Each total update refreshes the chat view's send-enabled state.
        /// </summary>
        public override void UpdateTotal()
        {
	        base.UpdateTotal();
	        if (streamingMessages1 != null)
	        {
		        streamingMessages1.UpdateSendEnabled();
	        }
        }
 
        /// <summary>
        /// Rebuilds the chat list directly, where populate only marks it dirty.
        /// </summary>
        public override void UpdateItemsAsync()
        {
	        if (streamingMessages1 != null)
	        {
		        streamingMessages1.RefreshChatList();
	        }
        }

        /// <summary>
        /// Restores the chat view's saved state after base reinitialisation.
        /// </summary>
        public override void ReInitialize()
        {
	        base.ReInitialize();
	        if (streamingMessages1 != null)
	        {
		        streamingMessages1.LoadState();
	        }
        }

        public override string PanelHeader
        {
            get { return Localizer.GetString("panel.messages"); }
        }

        #endregion

        /// <summary>
        /// Only flags the chat view for refresh; no redraw happens here.
        /// </summary>
        public override void UpdateSettings(bool showLots)
        {
            base.UpdateSettings(showLots);
            if (streamingMessages1 != null)
            {
                streamingMessages1.NeedToRefresh = true;
            }
        }

        /// <summary>
        /// In the copy, the 'show separate' toolbar menu item is hidden, and ShowInEditor is copied
        /// from this panel's selected room when one exists.
        /// </summary>
        protected override ApplicationPanel CreateCopyPanel()
        {
            ApplicationPanel panel = base.CreateCopyPanel();
            panel.HomeTabAllowed = true;
            var streamingMessages = panel as XmppChatPanel;
            if (streamingMessages != null && streamingMessages.streamingMessages1 != null)
            {
	            System.Windows.Forms.ToolStripMenuItem item = Ui2.ComboHelper.findMenuItem(((System.Windows.Forms.ToolStrip)streamingMessages.streamingMessages1.ToolBar).Items, "show separate");
                if (item != null)
                {
                    item.Visible = false;
                }
                if (streamingMessages1 != null && streamingMessages1.SelectedRoom != null)
                {
	                streamingMessages.streamingMessages1.ShowInEditor = streamingMessages1.SelectedRoom.ShowInEditor;
                }
            }
            return panel;
        }

        /// <summary>
        /// Selects the chat room for the linked account's user ID; an unknown account leaves the
        /// selection unchanged.
        /// </summary>
        public override void AccountLinking_In(string account, ApplicationPanel app = null)
        {
            base.AccountLinking_In(account, app);
            Account acc = AppContext.CurrentUser().CurrentAccounts.GetAccountList().GetAccount(account);
            if (acc != null && streamingMessages1 != null)
            {
                streamingMessages1.SelectRoomById(XMPPUser.getUserIDForString(acc.UserID));
            }
        }
    }
}
