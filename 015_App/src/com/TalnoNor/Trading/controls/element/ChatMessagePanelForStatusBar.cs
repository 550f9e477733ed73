/*
 * Provides a 31-pixel status bar slot that draws a chat icon and opens the chat messages panel
 * when clicked. It switches to a hover image while the bar reports the pointer over this panel.
 * The constructor creates the notification picture box first, because LoadImages assigns its image
 * and AddControls sizes it from that image before adding it to the status bar's controls. DrawIcon
 * moves that picture box when asked and hides it on every draw, as HideIcon does. LoadSettings
 * turns the indicator on only when the stored messages panel state is Visible.
 */
using System.Drawing;
using System.Windows.Forms;
using OrderEntry;
using Panels;
using PanelEnums;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.util;
using System.Reflection;
using Localization;

namespace com.TalnoNor.Trading.controls.element
{
    [Obfuscation(ApplyToMembers = false, Exclude = true)]
    public class ChatMessagePanelForStatusBar : NewStatusBarPanelBase
    {
        private Image _chatMessagesHoverImage;
        private Image _chatMessagesNotActiveImage;
        private Image _newMessagesExistImage;
        private PictureBox _chatMessageNotifyPic;

        public ChatMessagePanelForStatusBar(NewStatusBar parent)
			: base(parent)
        {
			_chatMessageNotifyPic = new PictureBox();

			_width = 31;
            _tooltip = Localizer.Localize("NewStatusBar.ChatMessageForStatusBar.tooltip");
            LoadImages();
            AddControls();
        }

        public override bool DrawIcon(Graphics gr, int leftBorder, bool shouldUpdateLocation)
        {
            if (shouldUpdateLocation)
            {
				_chatMessageNotifyPic.Location = new Point(leftBorder - _width + 5, 9);
			}

            Image image = _statusBar.HoveredPanel == this ? _chatMessagesHoverImage : _chatMessagesNotActiveImage;

            // Centres the image in the slot that ends at leftBorder, shifted one pixel right. With
            // leftBorder 500 and a 21-pixel image, x = 500 - 31 + 5 + 1 = 475.
            int x = leftBorder - _width + (_width - image.Width) / 2 + 1;
            gr.DrawImageUnscaled(image, x, 6);
			_chatMessageNotifyPic.Visible = false;

            return true;
        }

		public override void OnMouseUp(MouseEventArgs e)
        {
			string keyToShow = null;

			// Picks the key of the first group, in the collection's enumeration order, that holds
			// any message. If none does, null is passed to ShowMessagesPanel.
			if (AppContext2.AppContext.CurrentUser().Cache.GetInstantMessages().GetInstantMessagesGroups() != null)
			{
				foreach (var values in AppContext2.AppContext.CurrentUser().Cache.GetInstantMessages().GetInstantMessagesGroups())
				{
					if (values.Value.GetMessagesCount() != 0)
					{
						keyToShow = values.Key;
						break;
					}
				}
			}

			XmppChatPanel.ShowMessagesPanel(keyToShow);
		}

		public override void RefreshTooltip()
		{
            _tooltip = Localizer.Localize("NewStatusBar.ChatMessageForStatusBar.tooltip");
		}

		public override Cursor GetCursor()
		{
			return Cursors.Hand;
		}

		#region Init

		public void LoadImages()
		{
			this._chatMessagesHoverImage = AppContext2.ThemeManager.Current2().ThemePalette.GetBitmap("f_statusbar.talnonor_messages_hover.png", false);
			this._chatMessagesNotActiveImage = AppContext2.ThemeManager.Current2().ThemePalette.GetBitmap("f_statusbar.talnonor_messages_not_active.png", false);
			this._newMessagesExistImage = AppContext2.ThemeManager.Current2().ThemePalette.GetBitmap("f_statusbar.talnonor_messages_exist.gif", false);

			_chatMessageNotifyPic.Image = _newMessagesExistImage;
		}

		private void AddControls()
		{
			// A missing themed image leaves the picture box at zero size.
			_chatMessageNotifyPic.Width = _chatMessageNotifyPic.Image != null ? _chatMessageNotifyPic.Image.Width : 0;
			_chatMessageNotifyPic.Height = _chatMessageNotifyPic.Image != null ? _chatMessageNotifyPic.Image.Height : 0;
			_chatMessageNotifyPic.Visible = false;
			// A click on the picture box takes the same path as a mouse-up on the panel; OnMouseUp
			// does not read the null argument.
			_chatMessageNotifyPic.Click += delegate (object sender, System.EventArgs args) { this.OnMouseUp(null); } ;

			this._statusBar.Controls.Add(_chatMessageNotifyPic);
		}
		#endregion

		public override void HideIcon()
		{
			_chatMessageNotifyPic.Visible = false;
		}

		public override void LoadSettings()
		{
            _showIndicator = SettingsStore.GetState("MESSAGESPANEL", null) == PanelState.Visible;
        }
	}
}
