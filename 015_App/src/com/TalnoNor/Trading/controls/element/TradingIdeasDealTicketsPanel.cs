/*
 * Specialises the deal-ticket status-bar panel for trading ideas. It keeps the base
 * queue-and-scroll drawing but uses idea icons and text brushes, and it writes its bounds to a
 * separate border rectangle on the owner. Only commission messages get the red style. Clicking a
 * commission message opens a message box; for other messages the click looks up a ticket data
 * accessor and reads its TradingIdea. Default here clears only the displayed message and the
 * offset, so the shared queue stays as it is.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using App.ConnectionSetup;
using StatusBar = OrderEntry2.StatusBarControl;
using ITooltiper = Resources.ITooltip;
using TooltiperType = AppPaths.TooltiperType;
using IDataTooltiper = AppPaths.IDataTooltiper;
using IAreaLayer = Charting.ILocalizable;

namespace com.TalnoNor.Trading.controls.element
{
    [Obfuscation(Exclude = true, ApplyToMembers = false)]
    public class TradingIdeasDealTicketsPanel : DealTicketsPanelForStatusBar
    {
        Bitmap _ideaIcon;
        Bitmap _ideaIconHover;

        public TradingIdeasDealTicketsPanel(StatusBar parent, Queue<ITooltiper> source) : base(parent, source)
        {
        }

        /// <summary>
        /// Unlike the base, there is no separate icon for UNKNOWN messages. For example, isRed
        /// false while hovered and not scrolling gives _ideaIconHover.
        /// </summary>
        public override Image GetIcon(bool isRed, bool isHover)
        {
            return IsScrolling || !isHover ? (isRed ? ErrorImage : _ideaIcon) : (isRed ? ErrorHoverImage : _ideaIconHover);
        }

        public override Brush GetTextBrush(bool isRed, bool isHover)
        {
            return IsScrolling || !isHover ? (isRed ? StatusBar.inactiveErrorBrush : StatusBar.inactiveTextBrush2) : (isRed ? StatusBar.activeErrorBrush : StatusBar.activeTextBrush2);
        }

        /// <summary>
        /// The idea bitmaps are loaded before the base call because the base LoadImages ends with
        /// RefreshBitmap, which draws through GetIcon, and GetIcon reads these fields.
        /// </summary>
        public override void LoadImages()
        {
            _ideaIcon = ThemeManager.GetInstance().ActiveTheme.GetBitmap("f_statusbar.idea.png", false);
            _ideaIconHover = ThemeManager.GetInstance().ActiveTheme.GetBitmap("f_statusbar.idea_hover.png", false);
            base.LoadImages();
        }

        protected override void UpdateBounds(int leftBorder)
        {
            // Writes ideasItemBorders instead of itemBorders, so this panel and the base panel
            // keep separate border rectangles on the same owner.
            Owner.ideasItemBorders = new Rectangle(leftBorder - ItemWidth, 0, ItemWidth, StatusBar.mineHeight);
        }

        public override bool IsErrorTicket(ITooltiper tooltip)
        {
            // Both checks test for the same COMMISSIONS type; every other message is drawn in the
            // non-red style.
            if (tooltip is IdeaMessage toolTip)
            {
                return toolTip.TooltipType == TooltiperType.COMMISSIONS;
            }
            if (tooltip is IDataTooltiper toolTipper)
            {
                return toolTipper.TooltipType == TooltiperType.COMMISSIONS;
            }
            return false;
        }

        public override void Default()
        {
            // The base Default also clears the queue; this override does not, so queued ideas
            // still appear after a reset.
            _currenlyDisplayedTooltiper = null;
            ScrollOffset = 0;
        }

        public override void OnMouseClick(MouseEventArgs e)
        {
            if (_currenlyDisplayedTooltiper == null)
            {
                return;
            }

            if (_currenlyDisplayedTooltiper.TooltipType == TooltiperType.COMMISSIONS)
            {
                ConfirmationScreen.ShowMessage(_currenlyDisplayedTooltiper.GetHeader(), _currenlyDisplayedTooltiper.GetText(), MessageFormType.Message, false);
                return;
            }

            // The data source is looked up through IdeaMessage first and then through
            // IDataTooltiper; a failed cast at either step gives null and falls through.
            var accumulator = (_currenlyDisplayedTooltiper as IdeaMessage)?.TooltipDataSource as TicketDataAccessor;
            if (accumulator == null)
            {
                accumulator = (_currenlyDisplayedTooltiper as IDataTooltiper)?.TooltipDataSource as TicketDataAccessor;
            }

            if (accumulator == null)
            {
                return;
            }

            // Only the property getter is evaluated, and its result is discarded.
            _ = accumulator.TradingIdea;
        }

        public override void RefreshLocalization()
        {
            // When a message is shown, the base call has already localized it and rebuilt the
            // bitmap, and the block below repeats both steps.
            base.RefreshLocalization();

            if (_currenlyDisplayedTooltiper != null)
            {
                ((IAreaLayer)_currenlyDisplayedTooltiper).Localize();
                RefreshBitmap();
            }
        }

        public override string ToString()
        {
            return nameof(TradingIdeasDealTicketsPanel);
        }
    }
}
