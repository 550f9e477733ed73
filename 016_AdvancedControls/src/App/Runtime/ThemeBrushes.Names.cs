using System.Drawing;

namespace App.Runtime {
    /// <summary>
    /// The accessor forms some screens use for the pens and brushes above.
    /// </summary>
    public partial class ThemeBrushes {
        /// <summary>The pen of a vertical separator between groups of controls (the tool strip's).</summary>
        public Pen SeparatorPen() { return ToolStripSeparatorPen; }

        public SolidBrush GetImpulseBuyBarBrush() { return ScalperImpulseBuyBarBrush; }
        public SolidBrush GetImpulseSellBarBrush() { return ScalperImpulseSellBarBrush; }
        public SolidBrush GetImpulseBuyOverflowBrush() { return ScalperImpulseBuyBarOverflowBrush; }
        public SolidBrush GetImpulseSellOverflowBrush() { return ScalperImpulseSellBarOverflowBrush; }

        private SolidBrush loggedUserBrush;
        private SolidBrush notOwnerUserBrush;

        /// <summary>The user icon of an account node: the logged-in user's accounts, and the others.</summary>
        public SolidBrush LoggedUserBrush() { return loggedUserBrush; }
        public SolidBrush DefaultUserBrush() { return notOwnerUserBrush; }

        private SolidBrush separatorBrush;

        /// <summary>A separator drawn as a filled band, in the colour of SeparatorPen().</summary>
        public SolidBrush SeparatorBrush() { return separatorBrush; }
        public SolidBrush GetSeparatorBrush() { return separatorBrush; }
        public Pen GetSeparatorPen() { return ToolStripSeparatorPen; }

        /// <summary>The two lines of a window separator, the dark one above the light one.</summary>
        public Pen SeparatorDarkPen() { return WindowSeparatorTopPen; }
        public Pen SeparatorLightPen() { return WindowSeparatorBottomPen; }

        public Pen GetBorderPen() { return WindowBorderDefaultPen; }

        /// <summary>The text of an empty view's message (the plain label text).</summary>
        public SolidBrush WindowText() { return LabelForeBrush; }

        /// <summary>The connection states' colours.</summary>
        public SolidBrush GetConnectedBrush() { return ConnectionStatusConnectedBrush; }
        public SolidBrush GetDisconnectedBrush() { return ConnectionStatusDisconnectedBrush; }
        public SolidBrush GetReconnectingBrush() { return ConnectionStatusReconnectingBrush; }
        // The ping figure beside the connection state, in the text colour the older status panel draws it with.
        public SolidBrush GetPingBrush() { return TextBoxForegroundBrush; }

        // The trading ideas' instrument-type carousel: each kind's chip, normal and hovered (the TradingIdeaCarousel slots;
        // Currency is the forex kind, Spread the spread bets).
        public System.Drawing.Brush CfdBrush() { return TradingIdeaCarouselCfdDefaultBrush; }
        public System.Drawing.Brush CfdHoverBrush() { return TradingIdeaCarouselCfdHoveredBrush; }
        public System.Drawing.Brush StockBrush() { return TradingIdeaCarouselEquitiesDefaultBrush; }
        public System.Drawing.Brush StockHoverBrush() { return TradingIdeaCarouselEquitiesHoveredBrush; }
        public System.Drawing.Brush CryptoBrush() { return TradingIdeaCarouselCryDefaultBrush; }
        public System.Drawing.Brush CryptoHoverBrush() { return TradingIdeaCarouselCryHoveredBrush; }
        public System.Drawing.Brush IndexBrush() { return TradingIdeaCarouselIndicesDefaultBrush; }
        public System.Drawing.Brush IndexHoverBrush() { return TradingIdeaCarouselIndicesHoveredBrush; }
        public System.Drawing.Brush OptionBrush() { return TradingIdeaCarouselOptionsDefaultBrush; }
        public System.Drawing.Brush OptionHoverBrush() { return TradingIdeaCarouselOptionsHoveredBrush; }
        public System.Drawing.Brush BondBrush() { return TradingIdeaCarouselBondDefaultBrush; }
        public System.Drawing.Brush BondHoverBrush() { return TradingIdeaCarouselBondHoveredBrush; }
        public System.Drawing.Brush ForwardBrush() { return TradingIdeaCarouselForwardDefaultBrush; }
        public System.Drawing.Brush ForwardHoverBrush() { return TradingIdeaCarouselForwardHoveredBrush; }
        public System.Drawing.Brush FutureBrush() { return TradingIdeaCarouselFuturesDefaultBrush; }
        public System.Drawing.Brush FutureHoverBrush() { return TradingIdeaCarouselFuturesHoveredBrush; }
        public System.Drawing.Brush CurrencyBrush() { return TradingIdeaCarouselForexDefaultBrush; }
        public System.Drawing.Brush CurrencyHoverBrush() { return TradingIdeaCarouselForexHoveredBrush; }
        public System.Drawing.Brush SpreadBrush() { return TradingIdeaCarouselSbDefaultBrush; }
        public System.Drawing.Brush SpreadHoverBrush() { return TradingIdeaCarouselSbHoveredBrush; }
        // The kinds the carousel groups that have no slot of their own take the nearest one: metals the spot colours,
        // energy the futures colours, combinations the portfolio colours, mutual funds the ETF colours, and every other
        // kind the corporate (plain security) colours. An unselected chip takes the carousel's own back colour.
        public System.Drawing.Brush MetalBrush() { return TradingIdeaCarouselSpotDefaultBrush; }
        public System.Drawing.Brush MetalHoverBrush() { return TradingIdeaCarouselSpotHoveredBrush; }
        public System.Drawing.Brush EnergyBrush() { return TradingIdeaCarouselFuturesDefaultBrush; }
        public System.Drawing.Brush EnergyHoverBrush() { return TradingIdeaCarouselFuturesHoveredBrush; }
        public System.Drawing.Brush CombinationBrush() { return TradingIdeaCarouselPflDefaultBrush; }
        public System.Drawing.Brush CombinationHoverBrush() { return TradingIdeaCarouselPflHoveredBrush; }
        public System.Drawing.Brush MutualFundBrush() { return TradingIdeaCarouselEtfDefaultBrush; }
        public System.Drawing.Brush MutualFundHoverBrush() { return TradingIdeaCarouselEtfHoveredBrush; }
        public System.Drawing.Brush DefaultTypeBrush() { return TradingIdeaCarouselCorporateDefaultBrush; }
        public System.Drawing.Brush DefaultTypeHoverBrush() { return TradingIdeaCarouselCorporateHoveredBrush; }
        public System.Drawing.Brush ItemBrush() { return CarouselItemBrush(); }
        public System.Drawing.Brush ItemHoverBrush() { return CarouselItemBrush(); }

        /// <summary>The toolbar buttons' default background, as a brush (the model card's buttons take it for their mouse states).</summary>
        public System.Drawing.Brush GetDefaultBrush()
        {
            Color back = ThemeManager.GetCurrent()?.Palette?.Button_Toolbar_BackgroundDefaultColor ?? Color.Empty;
            if (toolbarDefaultBrush == null || toolbarDefaultBrush.Color != back)
                toolbarDefaultBrush = new SolidBrush(back);
            return toolbarDefaultBrush;
        }

        private SolidBrush toolbarDefaultBrush;

        /// <summary>A text area's background (the text boxes' one).</summary>
        public System.Drawing.Brush txtBrush() { return TextBoxBackgroundBrush; }

        /// <summary>The line under a property row (the table grid's pen).</summary>
        public Pen GridCellBorderAfterRow() { return TableGridPen; }
        /// <summary>The line under a focused row of the properties grid: the focus colour's pen.</summary>
        public Pen GridCellBorderFocusedDark() { return WindowBorderFocusedPen; }

        /// <summary>The background of a table cell in error: the error tooltip's background colour.</summary>
        public System.Drawing.Brush ErrorBackBrush()
        {
            Color back = ThemeManager.GetCurrent()?.Palette?.ScalperControl_TooltipError_BackColor ?? Color.Empty;
            if (errorBackBrush == null || errorBackBrush.Color != back)
                errorBackBrush = new SolidBrush(back);
            return errorBackBrush;
        }

        private SolidBrush errorBackBrush;

        private SolidBrush carouselItemBrush;

        private SolidBrush CarouselItemBrush()
        {
            Color back = ThemeManager.GetCurrent()?.Palette?.TradingIdeasCarouselBackColor ?? Color.Empty;
            if (carouselItemBrush == null || carouselItemBrush.Color != back)
                carouselItemBrush = new SolidBrush(back);
            return carouselItemBrush;
        }

        /// <summary>An input's border while focused (active), and while its value is in error.</summary>
        public Pen GetFocusPen() { return InputBorderActivePen; }
        public Pen GetFocusBorderPen() { return InputBorderActivePen; }
        public Pen GetErrorPen() { return InputBorderErrorPen; }
        public Pen GetErrorBorderPen() { return InputBorderErrorPen; }

        /// <summary>
        /// A text box's background and border by its state, as the labelled inputs draw their label
        /// box (the same pairs AdvancedDateTimePicker uses): normal, disabled, editing (= active),
        /// hovered, and the error border.
        /// </summary>
        public SolidBrush GetBrush() { return TextBoxBackgroundBrush; }
        public Pen GetPen() { return InputBorderPen; }
        public SolidBrush GetDisabledBackgroundBrush() { return TextBoxBackgroundDisabledBrush; }
        public Pen GetDisabledBackgroundPen() { return InputBorderDisabledPen; }
        public SolidBrush GetEditingStateBrush() { return TextBoxBackgroundActiveBrush; }
        public Pen GetEditingStatePen() { return InputBorderActivePen; }
        public SolidBrush GetStaticButtonsSmallerCellsHoverBrush() { return TextBoxBackgroundHoverBrush; }
        public Pen GetStaticButtonsSmallerCellsHoverPen() { return InputBorderHoverPen; }
        public Pen GetErrorStatePen() { return InputBorderErrorPen; }

        /// <summary>An input's border pens by state, as the numeric combo loads them (beside GetErrorBorderPen).</summary>
        public Pen GetDefaultBorderPen() { return InputBorderPen; }
        public Pen GetHoverBorderPen() { return InputBorderHoverPen; }
        public Pen GetFocusedBorderPen() { return InputBorderActivePen; }
        public Pen GetDisabledBorderPen() { return InputBorderDisabledPen; }

        /// <summary>
        /// A message window's texts and confirm area (AdvancedInfoPlusMessageForm): the label text and
        /// its shadow, the alternative (value) label text and shadow, the etched divider above the
        /// confirm area (the confirm separator's top and bottom lines) and the confirm area's background.
        /// </summary>
        public SolidBrush TextBrush() { return LabelForeBrush; }
        public SolidBrush TextShadowBrush() { return LabelShadowBrush; }
        public SolidBrush ValueTextBrush() { return LabelForeAltBrush; }
        public SolidBrush ValueTextShadowBrush() { return LabelShadowAltBrush; }
        public Pen DividerDarkPen() { return WindowSeparatorConfirmTopPen; }
        public Pen DividerLightPen() { return WindowSeparatorConfirmBottomPen; }
        public SolidBrush ConfirmAreaBrush() { return WindowConfirmAreaBackgroundBrush; }
        // The red headline above the message (the older confirmation window draws it with the table's down colour).
        public SolidBrush WarningTextBrush() { return TableValueDownForeBrush; }

        /// <summary>The text of a label drawn inside an input box (the label host's caption and colon): the text boxes' text colour.</summary>
        public SolidBrush GetBlackBrush() { return TextBoxForegroundBrush; }

        // The market consensus panel's filter text box: the theme's ordinary text box.
        public SolidBrush MarketConsensusPanel_FilterPanel_TextBoxBackground() { return TextBoxBackgroundBrush; }

        public SolidBrush MarketConsensusPanel_FilterPanel_TextBoxForeground() { return TextBoxForegroundBrush; }
        public Pen TransparentBrushGreen0 => new Pen(Color.FromArgb(0, EntitlementProgressBarFilledPen.Color));
        public Pen TextColorGrey4 => new Pen(TextBoxForegroundDisabledBrush.Color);

        /// <summary>The trading idea's lifetime bar: a progress bar (its background and fill).</summary>
        public System.Drawing.Brush LifeTimeBackgroundBrush() { return ProgressBarBackgroundBrush; }
        public System.Drawing.Brush LifeTimeProgressBrush() { return ProgressBarFillBrush; }

        /// <summary>The scalper's column header: its background and text (the older depth panel's table header pair).</summary>
        public SolidBrush __n2e4dda3d7428292e2ed1e884() { return TableHeaderBackBrush; }
        public SolidBrush __n45acd3da8c3630800fa6b77f() { return TableHeaderForeBrush; }

        /// <summary>The more-actions button's resting background (the older button: the application window's background).</summary>
        public SolidBrush MoreActionBackground() { return AppWindowBackgroundBrush; }

        /// <summary>The ladder's trailing stop cell on a buy / a sell parent: the visual-trading trailing backs (its image is p_visual_trading's too).</summary>
        public SolidBrush GetTrailingBuyBrush() { return ChartVisualTradingTrailingBuyBackBrush; }
        public SolidBrush GetTrailingSellBrush() { return ChartVisualTradingTrailingSellBackBrush; }
        /// <summary>The theme's ask (sell-side) colour (= SellBrush).</summary>
        public SolidBrush GetAskColorBrush() { return SellBrush; }

        /// <summary>The 1-px border of a popup window.</summary>
        public Pen BorderPen() { return WindowBorderDefaultPen; }

        /// <summary>A notice window's background and the hover fill behind its close image (as the older notice draws them).</summary>
        public SolidBrush GetBackgroundBrush() { return WindowBackgroundBrush; }
        public SolidBrush GetHoverBackgroundBrush() { return WindowHeaderCloseButtonHoverBackBrush; }

        /// <summary>The trading-idea carousel's marks: the selected one (as hovered) and the others.</summary>
        public Pen TradingIdeasCarouselActiveBrush() { return TradingIdeasCarouselHoveredForePen; }
        public Pen TradingIdeasCarouselBackBrush() { return TradingIdeasCarouselDefaultForePen; }

        /// <summary>A grid's hint text over its empty space (the search box's info text).</summary>
        public Brush GetHintTextBrush() { return SearchControlForegroundInfoTextBrush; }

        /// <summary>A bar cell of a grid: the bar, its text and the text's outline.</summary>
        public SolidBrush GetBarBrush() { return DataBarBackBrush; }
        public SolidBrush GetBarTextBrush() { return DataBarText1Brush; }
        public SolidBrush GetBarTextOutlineBrush() { return DataBarText2Brush; }

        /// <summary>The text of a grid cell in graph view, drawn where its sparkline has too few points
        /// (the text brush of the same grid's bar view).</summary>
        public SolidBrush GetSparklineTextBrush() { return DataBarText1Brush; }

        /// <summary>The text of the heatmap's empty-state messages: the plain label text (the older
        /// heatmap area draws the same messages with the plain text brush).</summary>
        public SolidBrush FilterGoColor() { return LabelForeBrush; }

        /// <summary>The footer band of a panel and its two top lines, as a form's confirm area draws them.</summary>
        public SolidBrush GetFooterBrush() { return WindowConfirmAreaBackgroundBrush; }
        public Pen GetFooterTopPen() { return WindowSeparatorConfirmTopPen; }
        public Pen GetFooterShadowPen() { return WindowSeparatorConfirmBottomPen; }

        /// <summary>
        /// The onboarding window's colours under the palette names it reads (WPF brushes, set by ApplyMediaBrushes):
        /// the window copies DefaultTextForeground / Stone1 / OnyxPurple / PurpleViolet / Opal into its button text,
        /// back, button hover, close-button hover and start-button hover brushes, so they are those slots; its page
        /// texts are drawn in Onyx (plain text, and the underline) and Opal1 (underlined items, the last page's
        /// line): the onboarding text and header colours.
        /// </summary>
        public System.Windows.Media.Brush DefaultTextForeground() { return OnBoardingButtonTextDefaultBrush; }
        public System.Windows.Media.Brush Stone1() { return OnBoardingBackDefaultBrush; }
        public System.Windows.Media.Brush OnyxPurple() { return OnBoardingButtonBackHoverBrush; }
        public System.Windows.Media.Brush PurpleViolet() { return OnBoardingCloseButtonBackHoverBrush; }
        public System.Windows.Media.Brush Opal() { return OnBoardingStartButtonHoverBrush; }
        public System.Windows.Media.Brush Onyx() { return OnBoardingTextBrush; }
        public System.Windows.Media.Brush Opal1() { return OnBoardingHeaderBrush; }
    }
}
