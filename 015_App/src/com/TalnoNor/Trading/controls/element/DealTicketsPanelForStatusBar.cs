using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using AccountPerformance;
using App.ConnectionSetup;
using com.TalnoNor.Trading.util;
using StatusBar = OrderEntry2.StatusBarControl;
using ITooltiper = Resources.ITooltip;
using TooltiperType = AppPaths.TooltiperType;
using IAreaLayer = Charting.ILocalizable;
using GridsMessage = Screens.ReportMessageTooltip;

namespace com.TalnoNor.Trading.controls.element
{
    [Obfuscation(Exclude = true, ApplyToMembers = false)]
    public partial class DealTicketsPanelForStatusBar : NewStatusBarPanelBase
    {
        #region --Fields [PRIVATE]--

        const int ICN_ERROR_MARGIN = 2;
        const int PIPS_PER_ERROR_UPDATABLE = 10;

        private Image _errorIcon;
        private Image _errorIconHover;
        protected Image ErrorImage;
        protected Image ErrorHoverImage;

        /// <summary> Tick counter; the next queued message is taken when it is zero. </summary>
        int _startErrorScrollingIn;

        /// <summary> Number of ticks in one cycle of <see cref="_startErrorScrollingIn"/>. </summary>
        int _waitErrorScrollingFor;

        StringFormat _pieceSf;
        bool _previousTooltipMessageIsPrinted;
        int _scrollDistance;
        protected bool IsScrolling;

        bool _scrollMessage;

        Bitmap _printedContent;
        bool _previouslyHovered;

        const int WAITING_TIME_FOR_DELETING_CONTENT = 5; //ticks
        int _waitBeforeDeletingContent;

        #endregion //Fields



        #region --Properties [PRIVATE]--
        /// <summary> Gets/sets value of <see cref="_scrollDistance"/> and toggles value of <see cref="IsScrolling"/>. </summary>
        protected int ScrollOffset
        {
            get
            {
                return _scrollDistance;
            }
            set
            {
                _scrollDistance = value;
                IsScrolling = _scrollDistance > 0;
            }
        }

        #endregion //Properties



        #region --Constructors [CONSTRUCTOR]--
        /// <summary>
        /// Create panel for display latest tooltip messages from queue.
        /// </summary>
        /// <param name="parent">Status bar container.</param>
        /// <param name="source">Latest tooltip messages queue.</param>
        public DealTicketsPanelForStatusBar(StatusBar parent, Queue<ITooltiper> source) : base(parent)
        {
            _pieceSf = new StringFormat();
            _tooltipersQueue = source;
            ItemWidth = 250;
            _pieceSf.LineAlignment = StringAlignment.Center;
            _pieceSf.Alignment = StringAlignment.Near;

            _pieceSf.Trimming = StringTrimming.EllipsisCharacter;
            _waitErrorScrollingFor = 20;
            IsScrolling = false;

            LoadImages();
        }
        #endregion //Constructors


        /// <summary>
        /// The panel has content while messages wait in the queue or while one is still shown
        /// during its hold time.
        /// </summary>
        public override bool HasContent => _tooltipersQueue.Count > 0 || _currenlyDisplayedTooltiper != null;


        #region --Methods [PROTECTED]--

        /// <summary>
        /// Updates item borders of the parent status bar.
        /// </summary>
        /// <param name="leftBorder">Right border value of previous element.</param>
        protected virtual void UpdateBounds(int leftBorder)
        {
            Owner.itemBorders = new Rectangle(leftBorder - ItemWidth, 0, ItemWidth, StatusBar.mineHeight);
        }



        /// <summary>
        /// Occurs on redraw event.
        /// Draws tray content.
        /// </summary>
        /// <param name="gr">Graphics for drawing.</param>
        public override bool DrawContent(Graphics gr, int leftBorder, bool shouldUpdateLocations)
        {
            UpdateBounds(leftBorder);
            //Display tooltippers from queue one by one 
            //Take the next message when the tick cycle restarts or the mouse entered the panel
            if (_tooltipersQueue.Count > 0 && !IsScrolling && (_startErrorScrollingIn == 0 || _previousTooltipMessageIsPrinted))
            {
                //set scrolling content distance at maximun value to start scrolling later
                ScrollOffset = ItemWidth;
                _currenlyDisplayedTooltiper = _tooltipersQueue.Dequeue();

                //change messages colors and title label based on current tootlip message
                RefreshBitmap();

                _scrollMessage = false;
                _waitBeforeDeletingContent = _startErrorScrollingIn = 0;
            }
            //if currently displayed tooltips doesn't exists in queue - keep it displayed for next few ticks
            //while time hasn't come - increment
            else if (_currenlyDisplayedTooltiper != null && !_scrollMessage)
            {
                _waitBeforeDeletingContent = 0;
                _scrollMessage = true;
            }
            //when this time come - forget about this tooltipper
            else if (_waitBeforeDeletingContent >= WAITING_TIME_FOR_DELETING_CONTENT)
            {
                _currenlyDisplayedTooltiper = null;
                _scrollMessage = false;
                _waitBeforeDeletingContent = 0;
            }

            if (_currenlyDisplayedTooltiper != null)
            {
                //Shift content every update-tick by 'const shift size' for scroll emulation
                ScrollOffset = (ScrollOffset - PIPS_PER_ERROR_UPDATABLE) % (ItemWidth);

                bool hovered = Owner.CurrentItemHovered == this;
                // The bitmap bakes in hover colours and icons, so it has to be redrawn when the
                // hover state flips.
                if (_previouslyHovered != hovered)
                    RefreshBitmap();

                // While scrolling, only the part of the bitmap that has slid in from the right
                // edge is drawn. At offset 240 that is the leftmost 10 pixels of content, placed
                // at the panel's right end.
                Rectangle allIntersection = !IsScrolling
                    ? new Rectangle(leftBorder - ItemWidth, 0, ItemWidth, StatusBar.mineHeight)
                    : new Rectangle(leftBorder - ItemWidth + ScrollOffset, 0, ItemWidth - ScrollOffset, StatusBar.mineHeight);

                gr.DrawImageUnscaledAndClipped(_printedContent, allIntersection);
                ToolTipText = _currenlyDisplayedTooltiper.GetText();
                RefreshTooltip();
                _previouslyHovered = hovered;
                // This is cleared after every frame, so a mouse enter only speeds up the next
                // dequeue and does not keep forcing later ones.
                _previousTooltipMessageIsPrinted = false;
                return true;
            }
            //there is no messages to display - set _startErrorScrollingIn to start content srolling from the beginning
            _startErrorScrollingIn = 0;
            ToolTipText = String.Empty;
            return false;
        }

        public override void OnTick()
        {
            // The counter wraps every _waitErrorScrollingFor ticks (20), and DrawContent reads a
            // zero as "take the next message".
            _startErrorScrollingIn = (_startErrorScrollingIn + 1) % _waitErrorScrollingFor;
            if (_scrollMessage)
            {
                _waitBeforeDeletingContent++;
            }
        }


        public override bool AlwaysVisible
        {
            get
            {
                return true;
            }
        }

        public virtual bool IsErrorTicket(ITooltiper tooltip)
        {
            // Sell-side grid messages are drawn in error colours even though they are not errors.
            if (tooltip is GridsMessage gridMesage && gridMesage.ReportMessage.GetOrderSide() == BrokerMessageKind.OrderSide.Sell)
            {
                return true;
            }

            return tooltip.TooltipDrawType == TooltiperType.ERROR || tooltip.TooltipDrawType == TooltiperType.ERROR_REMOTE;
        }

        private Bitmap PrintErrorContent(ITooltiper ticket)
        {
            // set non-middle-position relative to parent and non-middle-height
            Bitmap dest = new Bitmap(ItemWidth, StatusBar.mineHeight);

            using (Graphics gr = Graphics.FromImage(dest))
            {
                Rectangle targetJustBG = new Rectangle(0, 0, dest.Width, dest.Height);

                gr.FillRectangle(StatusBar.bgErrorColorBrush, targetJustBG);

                bool isRed = IsErrorTicket(ticket);
                Image icon = GetIcon(isRed, Owner.CurrentItemHovered == this);

                Rectangle iconRect = new Rectangle(
                                                  5,
                                                  StatusBar.ContentHeight / 2 + 1,
                                                  icon.Width,
                                                  icon.Height);
                gr.DrawImageUnscaledAndClipped(icon, iconRect);

                int padding = 24;
                Rectangle target1 = new Rectangle(padding, 1, ItemWidth - padding, Owner.Font.Height);
                var titleBrush = GetTextBrush(isRed, Owner.CurrentItemHovered == this);
                Rectangle target2 = new Rectangle(padding, 15, ItemWidth - padding, Owner.Font.Height);

                // A fixed 11-pixel size for the second line, in the theme's message font family.
                // The font is disposed after drawing. (The theme's family: AppFonts.DrawingFontFamily.)
                using (Font newFont = new Font(ThemeManager.GetInstance().GetFonts().DrawingFontFamily, 11, GraphicsUnit.Pixel))
                {
                    // The message text takes the active colour only when the panel is hovered and
                    // not scrolling, which matches GetIcon and GetTextBrush.
                    var messageColor = !IsScrolling && Owner.CurrentItemHovered == this ? StatusBar.HoverTextBrush : StatusBar.TextBrush;
                    var messageStr = ticket.GetText();
                    // The text is cut to 700 characters before drawing. Only one trimmed line is
                    // visible anyway, and this keeps layout cost bounded.
                    if (messageStr.Length > 700)
                    {
                        messageStr = messageStr.Substring(0, 700);
                    }
                    // The theme's text drawing; with no shadow brush only the text is drawn.
                    ThemeManager.DrawShadowedText(ticket.GetHeader(), Owner.Font, gr, titleBrush, null, target1, _pieceSf);
                    ThemeManager.DrawShadowedText(messageStr, newFont, gr, messageColor, null, target2, _pieceSf);
                }
                gr.Flush();
            }
            return dest;
        }

        public override void OnMouseEnter(MouseEventArgs e = null)
        {
            if (!IsScrolling)
                _previousTooltipMessageIsPrinted = true;
        }


        /// <summary>
        /// Loads icons for stateful info panel in status bar.
        /// </summary>
        public virtual void LoadImages()
        {
            _errorIcon = ThemeManager.GetInstance().ActiveTheme.GetBitmap("f_statusbar.talnonor_info.png", false);
            ErrorImage = ThemeManager.GetInstance().ActiveTheme.GetBitmap("f_statusbar.talnonor_error.png", false);
            _errorIconHover = ThemeManager.GetInstance().ActiveTheme.GetBitmap("f_statusbar.talnonor_info_hover.png", false);
            ErrorHoverImage = ThemeManager.GetInstance().ActiveTheme.GetBitmap("f_statusbar.talnonor_error_hover.png", false);
            RefreshBitmap();
        }


        /// <summary>
        /// Returns cursor for the mouse over the panel.
        /// </summary>
        /// <returns>Cursor object.</returns>
        public override Cursor GetCursor()
        {
            if (IsScrolling || _currenlyDisplayedTooltiper == null) return Cursors.Default;

            return Cursors.Hand;
        }

        /// <summary>
        /// Occurs on click.
        /// </summary>
        public override void OnMouseClick(MouseEventArgs e)
        {
            if (!IsScrolling && _currenlyDisplayedTooltiper != null && e.Button == MouseButtons.Left)
            {
                ShowTooltip(_currenlyDisplayedTooltiper);
            }
        }

        public void ShowTooltip(ITooltiper tooltiper)
        {
            // Clicks can come from other threads, so the call is marshalled to the UI thread
            // before any dialog is opened.
            if (Owner.InvokeRequired)
            {
                Owner.BeginInvoke(new MethodInvoker(() =>
                {
                    ShowTooltip(tooltiper);
                }));
                return;
            }

            switch (tooltiper.TooltipType)
            {
                case TooltiperType.ORDER:
                    // The ORDER type is assumed to be a GridsMessage. Any other type gives null
                    // here.
                    App.Panels.AccessControl.Instance?.HandleReportMessage((tooltiper as GridsMessage).ReportMessage, AppContext.MainWindow, global::Charting.UserSession.Current.DCache);
                    break;
                case TooltiperType.ERROR:
                case TooltiperType.ERROR_REMOTE:
                case TooltiperType.UNKNOWN:
                    ConfirmationScreen.ShowMessage(tooltiper.GetHeader(), tooltiper.GetText(), MessageFormType.Message, false);
                    break;
                case TooltiperType.IDEA:
                case TooltiperType.NOTIFICATION:
                    ConfirmationScreen.ShowMessage(tooltiper.GetHeader(), tooltiper.GetText(), MessageFormType.Notification, false);
                    break;
            }
        }

        /// <summary>
        /// Occurs on default event.
        /// Clears tooltip messages queue and zero out scrolling-tooltip-messages fields.
        /// </summary>
        public override void Default()
        {
            _tooltipersQueue.Clear();
            _currenlyDisplayedTooltiper = null;
            // Setting the offset to 0 also clears IsScrolling, so the next queued message can be
            // taken at once.
            ScrollOffset = 0;
        }

        public virtual Image GetIcon(bool isRed, bool isHover)
        {
            // UNKNOWN messages always use the default product icon, whatever their hover or error
            // state.
            if (_currenlyDisplayedTooltiper?.TooltipType == TooltiperType.UNKNOWN)
                return ThemeManager.GetInstance().ActiveTheme.GetBitmap("f_statusbar.products_default.png", false);
            return IsScrolling || !isHover ? (isRed ? ErrorImage : _errorIcon) : (isRed ? ErrorHoverImage : _errorIconHover);
        }

        public virtual Brush GetTextBrush(bool isRed, bool isHover)
        {
            if (_currenlyDisplayedTooltiper?.TooltipType == TooltiperType.UNKNOWN)
                return StatusBar.defaultTitleBrush;
            return IsScrolling || !isHover ? (isRed ? StatusBar.inactiveErrorBrush : StatusBar.inactiveTitleBrush) : (isRed ? StatusBar.activeErrorBrush : StatusBar.activeTitleBrush);
        }

        /// <summary> Redraws the content bitmap of the currently displayed message. </summary>
        protected void RefreshBitmap()
        {
            if (_currenlyDisplayedTooltiper != null)
            {
                Bitmap previousContent = _printedContent;
                _printedContent = PrintErrorContent(_currenlyDisplayedTooltiper);
                previousContent?.Dispose();
            }
        }

        public override XmlElement SavedState
        {
            get
            {
                try
                {
                    XmlElement element = Charting.SettingsXmlStore.XmlDocumentProvider.CreateElement(ToString());
                    element.SetAttribute("Visible", IsVisible.ToString());
                    return element;
                }
                catch (Exception ex)
                {
                    Utils.LogException(ex);
                    return null;
                }
            }
            set
            {
                // A null state is ignored, so the current visibility stays as it is.
                if (value == null)
                {
                    return;
                }
                XmlAttribute attribute = value.Attributes.GetNamedItem("Visible") as XmlAttribute;
                if (attribute != null)
                {
                    IsVisible = bool.Parse(attribute.Value);
                }
            }
        }

        public override void RefreshLocalization()
        {
            base.RefreshLocalization();

            if (_currenlyDisplayedTooltiper != null)
            {
                ((IAreaLayer)_currenlyDisplayedTooltiper).Localize();
                RefreshBitmap();
            }
        }

        public override string ToString()
        {
            return nameof(DealTicketsPanelForStatusBar);
        }

        #endregion //Methods
    }
}
