/*
 * Turns a ThemeColors palette into ready-made GDI+ pens and solid brushes, plus nine WPF brushes,
 * and keeps each one in a private field behind a read/write property, so painting code can fetch a
 * drawing object by its role instead of building its own. ApplyColors fills them: it reads one
 * palette member per object, constructs a new Pen or SolidBrush from it, and hands the WPF brushes
 * to ApplyMediaBrushes inside a filtered try, so a machine without WPF still gets its GDI+
 * objects. Until ApplyColors has run, or a setter has been used, the properties return null. Each
 * call replaces the objects with new instances. Code that cached a pen or brush from an earlier
 * call keeps drawing in the old colors until it reads the property again.
 */
using System.Drawing.Drawing2D;
using com.TalnoNor.Trading;
using System.Drawing;

namespace App.Runtime {
    public partial class ThemeBrushes {
        /// <summary>
        /// All fields start out null. A property read before ApplyColors or its own setter has run
        /// returns null, and GDI+ calls such as Graphics.DrawLine or FillRectangle throw
        /// ArgumentNullException when given a null pen or brush. Painting code therefore depends on
        /// ApplyColors having run first.
        /// </summary>
        private Pen appWindowBackgroundPen;
        private SolidBrush appWindowBackgroundBrush;
        /// <summary>
        /// ApplyColors builds this from the same AppWindow_BackgroundColor as
        /// appWindowBackgroundPen, but as a second Pen instance. Changing Width or DashStyle on one
        /// of them leaves the other untouched.
        /// </summary>
        private Pen appWindowBackgroundAltPen;
        private Pen appWindowDarkBorderPen;
        /// <summary>
        /// The pen and the brush for one role are separate objects even when ApplyColors gives them
        /// the same palette color. A caller that changes one of them does not change the other.
        /// </summary>
        private SolidBrush appWindowDarkBorderBrush;
        private Pen appWindowMenuTextPen;
        private SolidBrush appWindowMenuTextBrush;
        private Pen reservedPen1;
        private SolidBrush reservedBrush1;
        private Pen reservedPen2;
        private SolidBrush reservedBrush2;
        /// <summary>
        /// ApplyColors builds the dropdown background pen and brush from the same
        /// DropdownMenu_BackgroundColor. It builds the main-menu active-item fore brush and pen
        /// from the same DropdownMenu_MainMenuActiveItemForeColor, so text and lines drawn for the
        /// active item match.
        /// </summary>
        private Pen dropdownMenuBackgroundPen;
        private SolidBrush dropdownMenuBackgroundBrush;
        private Pen dropdownMenuBorderPen;
        private Pen dropdownMenuSplitterTopPen;
        private SolidBrush dropdownMenuActiveItemBackBrush;
        private SolidBrush dropdownMenuMainMenuActiveItemForeBrush;
        private SolidBrush dropdownMenuMainMenuActiveItemBackBrush;
        private Pen dropdownMenuMainMenuActiveItemForePen;
        /// <summary>
        /// Each window object is read from a Window_ member of ThemeColors. The separator pens come
        /// in top and bottom pairs, one pair for plain areas and one for confirm areas, each from
        /// its own palette member.
        /// </summary>
        private Pen windowBackgroundPen;
        private SolidBrush windowBackgroundBrush;
        private Pen windowDarkBorderPen;
        private Pen windowBorderDefaultPen;
        private SolidBrush windowActiveHeaderTextBrush;
        private Pen windowActiveBorderPen;
        private SolidBrush windowConfirmAreaBackgroundBrush;
        private SolidBrush windowInfoAreaBrush;
        private Pen windowSeparatorTopPen;
        private Pen windowSeparatorBottomPen;
        private Pen windowSeparatorConfirmTopPen;
        private Pen windowSeparatorConfirmBottomPen;
        /// <summary>
        /// windowBorderFocusedPen and windowBorderFocusedBrush share Window_BorderFocused.
        /// ApplyColors creates the pen as its very first step and the brush much later, which has
        /// no effect because neither is built from the other.
        /// </summary>
        private Pen windowBorderFocusedPen;
        private SolidBrush windowBorderFocusedBrush;
        /// <summary>
        /// This brush is not derived from windowBorderFocusedBrush. ApplyColors reads a palette
        /// member of its own, Window_BorderFocusedOpacity03, so any transparency comes from
        /// ThemeColors and is not an alpha computed here, unlike
        /// historyScrollBarScrollTranslucentBrush.
        /// </summary>
        private SolidBrush windowBorderFocusedOpacity03Brush;
        private SolidBrush windowHeaderButtonHoverBackBrush;
        private SolidBrush windowHeaderCloseButtonHoverBackBrush;
        private SolidBrush advancedNumericBackgroundDisabledBrush;
        /// <summary>
        /// One brush per docked-tab state, read from App_DockedActiveTab,
        /// App_DockedActiveTabFocused, App_DockedTab and App_DockedTabHovered.
        /// </summary>
        private SolidBrush dockedActiveTabBrush;
        private SolidBrush dockedActiveTabFocusedBrush;
        private SolidBrush dockedTabBrush;
        private SolidBrush dockedTabHoveredBrush;
        private SolidBrush appBackgroundBrush;
        private Pen contentBackgroundPen;
        private SolidBrush contentBackgroundBrush;
        /// <summary>
        /// Six border pens, one per input state: normal, hover, active, disabled, error and ok.
        /// Each is one unit wide and solid, as Pen(Color) creates it.
        /// </summary>
        private Pen inputBorderPen;
        private Pen inputBorderHoverPen;
        private Pen inputBorderActivePen;
        private Pen inputBorderDisabledPen;
        private Pen inputBorderErrorPen;
        private Pen inputBorderOkPen;
        /// <summary>
        /// The alternative input set has four border pens, four background brushes and two
        /// foreground brushes. It has no error or ok state, unlike the plain input border pens
        /// above.
        /// </summary>
        private Pen inputAlternativeBorderPen;
        private Pen inputAlternativeBorderHoverPen;
        private Pen inputAlternativeBorderActivePen;
        private Pen inputAlternativeBorderDisabledPen;
        private SolidBrush inputAlternativeBackgroundBrush;
        private SolidBrush inputAlternativeBackgroundHoverBrush;
        private SolidBrush inputAlternativeBackgroundActiveBrush;
        private SolidBrush inputAlternativeBackgroundDisabledBrush;
        private SolidBrush inputAlternativeForegroundBrush;
        private SolidBrush inputAlternativeForegroundDisabledBrush;
        private SolidBrush infoIconForegroundBrush;
        /// <summary>
        /// All text-box brushes are SolidBrush. The foreground color is read a second time for
        /// textBoxForegroundSecondBrush, which is typed only as Brush.
        /// </summary>
        private SolidBrush textBoxBackgroundBrush;
        private SolidBrush textBoxBackgroundHoverBrush;
        private SolidBrush textBoxBackgroundActiveBrush;
        private SolidBrush textBoxBackgroundDisabledBrush;
        private SolidBrush textBoxForegroundBrush;
        private SolidBrush textBoxForegroundDisabledBrush;
        private Pen linkPen;
        private SolidBrush linkBrush;
        private SolidBrush linkShadowBrush;
        /// <summary>
        /// These fields are typed as the abstract System.Drawing.Brush, so a setter may store any
        /// kind of brush, but ApplyColors stores a SolidBrush in each. Code that casts one of them
        /// to SolidBrush works after ApplyColors, but it may fail after a caller has stored some
        /// other brush kind through the setter.
        /// </summary>
        private System.Drawing.Brush tradingIdeasExpirationDayCircleBrush;
        private System.Drawing.Brush tradingIdeasExpirationHourCircleBrush;
        private System.Drawing.Brush tradingIdeasExpirationMinuteCircleBrush;
        private System.Drawing.Brush tradingIdeasExpirationSecondCircleBrush;
        private System.Drawing.Brush tradingIdeaLifeTimeForeBrush;
        private System.Drawing.Brush tradingIdeaLifeTimeExpiredBrush;
        /// <summary>
        /// Fifteen instrument kinds, each with a hovered and a default brush. The brushes are
        /// stored as Brush but are built as SolidBrush.
        /// </summary>
        private System.Drawing.Brush tradingIdeaCarouselBondHoveredBrush;
        private System.Drawing.Brush tradingIdeaCarouselBondDefaultBrush;
        private System.Drawing.Brush tradingIdeaCarouselCfdHoveredBrush;
        private System.Drawing.Brush tradingIdeaCarouselCfdDefaultBrush;
        private System.Drawing.Brush tradingIdeaCarouselCryHoveredBrush;
        private System.Drawing.Brush tradingIdeaCarouselCryDefaultBrush;
        private System.Drawing.Brush tradingIdeaCarouselEquitiesHoveredBrush;
        private System.Drawing.Brush tradingIdeaCarouselEquitiesDefaultBrush;
        private System.Drawing.Brush tradingIdeaCarouselEtfHoveredBrush;
        private System.Drawing.Brush tradingIdeaCarouselEtfDefaultBrush;
        private System.Drawing.Brush tradingIdeaCarouselFuturesHoveredBrush;
        private System.Drawing.Brush tradingIdeaCarouselFuturesDefaultBrush;
        private System.Drawing.Brush tradingIdeaCarouselForwardHoveredBrush;
        private System.Drawing.Brush tradingIdeaCarouselForwardDefaultBrush;
        private System.Drawing.Brush tradingIdeaCarouselForexHoveredBrush;
        private System.Drawing.Brush tradingIdeaCarouselForexDefaultBrush;
        private System.Drawing.Brush tradingIdeaCarouselIndicesHoveredBrush;
        private System.Drawing.Brush tradingIdeaCarouselIndicesDefaultBrush;
        private System.Drawing.Brush tradingIdeaCarouselOptionsHoveredBrush;
        private System.Drawing.Brush tradingIdeaCarouselOptionsDefaultBrush;
        private System.Drawing.Brush tradingIdeaCarouselPflHoveredBrush;
        private System.Drawing.Brush tradingIdeaCarouselPflDefaultBrush;
        private System.Drawing.Brush tradingIdeaCarouselSbHoveredBrush;
        private System.Drawing.Brush tradingIdeaCarouselSbDefaultBrush;
        private System.Drawing.Brush tradingIdeaCarouselSpotHoveredBrush;
        private System.Drawing.Brush tradingIdeaCarouselSpotDefaultBrush;
        private System.Drawing.Brush tradingIdeaCarouselTBillHoveredBrush;
        private System.Drawing.Brush tradingIdeaCarouselTBillDefaultBrush;
        private System.Drawing.Brush tradingIdeaCarouselCorporateHoveredBrush;
        private System.Drawing.Brush tradingIdeaCarouselCorporateDefaultBrush;
        /// <summary>
        /// The carousel foreground has a brush and a pen for each of two states. Each pair is built
        /// from one palette color, so text and outlines drawn in the same state match.
        /// </summary>
        private System.Drawing.Brush tradingIdeasCarouselDefaultForeBrush;
        private System.Drawing.Brush tradingIdeasCarouselHoveredForeBrush;
        private Pen tradingIdeasCarouselHoveredForePen;
        private Pen tradingIdeasCarouselDefaultForePen;
        /// <summary>
        /// labelForeBrush and labelForeAltBrush share LabelForeColor, and labelShadowBrush and
        /// labelShadowAltBrush share LabelShadowColor. Each one is its own SolidBrush.
        /// </summary>
        private SolidBrush labelForeBrush;
        private SolidBrush labelShadowBrush;
        private SolidBrush labelShadowAltBrush;
        private Pen oldPanelBorderPen;
        /// <summary>
        /// Plain tab text has four states including disabled. Workspace and EvoCode tab text have
        /// three states and no disabled brush.
        /// </summary>
        private SolidBrush tabTextDefaultBrush;
        private SolidBrush tabTextHoveredBrush;
        private SolidBrush tabTextActiveBrush;
        private SolidBrush tabTextDisabledBrush;
        private SolidBrush workspaceTabTextDefaultBrush;
        private SolidBrush workspaceTabTextHoveredBrush;
        private SolidBrush workspaceTabTextActiveBrush;
        private SolidBrush evoCodeTabTextDefaultBrush;
        private SolidBrush evoCodeTabTextHoveredBrush;
        private SolidBrush evoCodeTabTextActiveBrush;
        private SolidBrush externalLinkToolStripTextBrush;
        /// <summary>
        /// contentPen, contentBrush and contentTextBrush all come from ContentColor.
        /// contentShadowBrush has a palette member of its own, ContentShadowColor.
        /// </summary>
        private Pen contentPen;
        private SolidBrush contentBrush;
        private SolidBrush contentShadowBrush;
        private SolidBrush timePickerSliderDefaultBrush;
        private SolidBrush timePickerSliderFilledBrush;
        private SolidBrush quickTreeNodeBackgroundSelectedBrush;
        /// <summary>
        /// Filled from BuyColor and SellColor. The other buy and sell objects (scalper impulse
        /// bars, trailing stops, chart visual trading) read palette members of their own, so
        /// changing BuyColor or SellColor does not recolor them.
        /// </summary>
        private SolidBrush buyBrush;
        private SolidBrush sellBrush;
        private SolidBrush dockingTextBrush;
        private Pen loginScreenBorderPen;
        private SolidBrush scalperInfoSltpBackgroundBrush;
        /// <summary>
        /// The chart tools default color feeds both this pen and the brush on the next line.
        /// </summary>
        private Pen chartToolsDefaultPen;
        private SolidBrush chartToolsDefaultBrush;
        private SolidBrush chartIndicatorBackBrush;
        private SolidBrush chartLoadIndicatorBrush;
        private SolidBrush chartBarsUpBrush;
        private SolidBrush chartBarsDownBrush;
        private SolidBrush chartBackgroundBrush;
        private Pen chartTrackCursorTimePen;
        private Pen chartPriceScaleAxisPen;
        private SolidBrush chartTimeScaleBackBrush;
        private SolidBrush chartInfoWindowBackBrush;
        /// <summary>
        /// After building this pen, ApplyColors sets its DashStyle to Dash. It is the only pen
        /// ApplyColors gives a non-solid style. A setter call that swaps in a new Pen loses the
        /// dash unless the new pen has one of its own.
        /// </summary>
        private Pen chartToolSelectorRectPen;
        private SolidBrush chartToolSelectorRectBrush;
        private SolidBrush chartSpreadIncorrectBackBrush;
        private Pen chartPreviewRendererBorderPen;
        private SolidBrush chartPreviewRendererTextBrush;
        /// <summary>
        /// The overflow brushes have palette members of their own instead of a tint of the normal
        /// bar colors. The palette names spell Impulce, as they stand.
        /// </summary>
        private SolidBrush scalperImpulseBuyBarBrush;
        private SolidBrush scalperImpulseSellBarBrush;
        private SolidBrush scalperImpulseBuyBarOverflowBrush;
        private SolidBrush scalperImpulseSellBarOverflowBrush;
        private SolidBrush dataBarBackBrush;
        private SolidBrush dataBarText1Brush;
        private SolidBrush dataBarText2Brush;
        /// <summary>
        /// Table drawing objects. tableForePen and tableForeBrush, tableValueUpForePen and
        /// tableValueUpForeBrush, and tableValueDownForePen and tableValueDownForeBrush are
        /// pen-and-brush pairs that share one color each.
        /// </summary>
        private SolidBrush tableHeaderBackBrush;
        private SolidBrush tableHeaderForeBrush;
        private SolidBrush tableBackBrush;
        private Pen tableGridPen;
        private SolidBrush tableRowBackBrush;
        private Pen tableForePen;
        private SolidBrush tableForeBrush;
        private Pen tableGroupForePen;
        private SolidBrush tableSelectionBackBrush;
        private Pen tableValueUpForePen;
        private SolidBrush tableValueUpForeBrush;
        private Pen tableValueDownForePen;
        private SolidBrush tableValueDownForeBrush;
        private SolidBrush tableValueRedBackBrush;
        private SolidBrush quickTableDisableBrush;
        private SolidBrush buttonStandardForegroundDefaultBrush;
        private SolidBrush labelForeAltBrush;
        private SolidBrush contentTextBrush;
        private SolidBrush tooltipForeBrush;
        private SolidBrush toolTipInfoErrorBrush;
        private SolidBrush toolTipInfoInfoBrush;
        private Pen toolTipInfoTopLinePen;
        private Pen toolTipInfoBottomLinePen;
        /// <summary>
        /// The translucent brush holds the one color that ApplyColors computes instead of reading
        /// it straight from the palette: it takes HistoryScrollBar_ScrollColor and replaces its
        /// alpha.
        /// </summary>
        private Pen historyScrollBarScrollPen;
        private SolidBrush historyScrollBarScrollTranslucentBrush;
        private Pen historyScrollBarBorderPen;
        private System.Drawing.Brush searchControlForegroundInfoTextBrush;
        private Pen searchControlInfoTextSeparatorPen;
        /// <summary>
        /// The account, clock and symbol panels each have a group background brush and brushes for
        /// labels and values. symbolPositiveChangeBrush is read from SymbolPostitiveChangeColor,
        /// and clockUtcLabelBrush from ClockUTCLabelColor, both spelled as they stand.
        /// </summary>
        private SolidBrush accountGroupBackBrush;
        private SolidBrush accountNameBrush;
        private SolidBrush accountItemLabelBrush;
        private Pen accountItemSeparatorPen;
        private SolidBrush accountItemValueBrush;
        private SolidBrush clockGroupBackBrush;
        private SolidBrush clockTownLabelBrush;
        private SolidBrush clockTimeLabelBrush;
        private SolidBrush clockUtcLabelBrush;
        private SolidBrush symbolGroupBackBrush;
        private SolidBrush symbolNameBrush;
        private SolidBrush symbolLastPriceBrush;
        private SolidBrush symbolNegativeChangeBrush;
        private SolidBrush symbolPositiveChangeBrush;
        /// <summary>
        /// ToolStripSeparatorColor, the color of toolStripSeparatorPen, is read again at the end of
        /// ApplyColors for separatorBrush.
        /// </summary>
        private Pen toolStripSeparatorPen;
        private SolidBrush toolStripItemBackBrush;
        private SolidBrush toolStripItemActiveBackBrush;
        private SolidBrush toolStripItemActiveHoverBackBrush;
        private SolidBrush toolStripItemImageAndTextForeBrush;
        private Pen optionMasterCalculatorSeparatorPen;
        private SolidBrush accountLookupFoundNodeBrush;
        private SolidBrush accountLookupNotOwnerBrush;
        private SolidBrush inertButtonBackgroundHoverBrush;
        /// <summary>
        /// One brush per connection state: connected, disconnected and reconnecting, each from a
        /// ConnectionStatus_ member.
        /// </summary>
        private SolidBrush connectionStatusConnectedBrush;
        private SolidBrush connectionStatusDisconnectedBrush;
        private SolidBrush connectionStatusReconnectingBrush;
        /// <summary>
        /// Chart visual trading fills: trailing backgrounds for sell, buy and gray; gray and
        /// linking backgrounds with a default and a second state each; and active three-dots
        /// backgrounds for sell and buy. Separator pens for gray, buy, sell and linking follow, all
        /// read from ChartVisualTrading_ members.
        /// </summary>
        private SolidBrush chartVisualTradingTrailingSellBackBrush;
        private SolidBrush chartVisualTradingTrailingBuyBackBrush;
        private SolidBrush chartVisualTradingTrailingGrayBackBrush;
        private SolidBrush chartVisualTradingGrayBackDefaultBrush;
        private SolidBrush chartVisualTradingGrayBackActiveBrush;
        private SolidBrush chartVisualTradingLinkingBackDefaultBrush;
        private SolidBrush chartVisualTradingLinkingBackHoverBrush;
        private SolidBrush chartVisualTradingThreeDotsSellBackActiveBrush;
        private SolidBrush chartVisualTradingThreeDotsBuyBackActiveBrush;
        private Pen chartVisualTradingGraySeparatorPen;
        private Pen chartVisualTradingBuySeparatorPen;
        private Pen chartVisualTradingSellSeparatorPen;
        private Pen chartVisualTradingLinkingSeparatorPen;
        private SolidBrush headerStatusPanelBackBrush;
        private SolidBrush trailingStopBuyActivatedBrush;
        private SolidBrush trailingStopSellActivatedBrush;
        /// <summary>
        /// The progress-bar background color feeds both progressBarBackgroundBrush and
        /// progressBarBackgroundPen. The foreground and fill brushes each have a palette member of
        /// their own.
        /// </summary>
        private System.Drawing.Brush progressBarForegroundBrush;
        private System.Drawing.Brush progressBarBackgroundBrush;
        private System.Drawing.Brush progressBarFillBrush;
        private Pen progressBarBackgroundPen;
        /// <summary>
        /// The color slider's background pen and brush share ColorSlider_BackgroundColor. The fill
        /// brush uses ColorSlider_FillColor.
        /// </summary>
        private Pen colorSliderBackgroundPen;
        private System.Drawing.Brush colorSliderBackgroundBrush;
        private System.Drawing.Brush textBoxForegroundSecondBrush;
        private System.Drawing.Brush colorSliderFillBrush;
        /// <summary>
        /// Four updater-screen brushes, each read from an UpdaterScreen member ending in _Color.
        /// </summary>
        private System.Drawing.Brush updaterProgressBarBrush;
        private System.Drawing.Brush updaterProgressLineEmptyBrush;
        private System.Drawing.Brush updaterProgressBackgroundBrush;
        private System.Drawing.Brush updaterTextBrush;
        /// <summary>
        /// These three are named as gradients, but ApplyColors fills them with SolidBrush instances
        /// read from the Button_NumericButton_Background Default, Hover and Disabled colors. A
        /// caller that expects a gradient brush here gets a solid fill.
        /// </summary>
        private System.Drawing.Brush headerVertGradientDefault;
        private System.Drawing.Brush headerVertGradientHover;
        private System.Drawing.Brush headerVertGradientDisabled;
        private System.Drawing.Brush arrowFile;
        /// <summary>
        /// The trailing underscore keeps this field apart from the property named ejj. ejl_ follows
        /// the same pattern.
        /// </summary>
        private System.Drawing.Brush ejj_;
        private System.Drawing.Brush ejl_;
        /// <summary>
        /// Typed as object rather than System.Windows.Media.Brush, so the field declarations name
        /// no WPF type. The OnBoarding properties cast on read. As long as these fields are written
        /// only through those setters, which accept only Media.Brush, each holds either null or a
        /// WPF brush and the cast cannot fail.
        /// </summary>
        private object onBoardingBackDefaultBrush;
        private object onBoardingButtonBackHoverBrush;
        private object onBoardingCloseButtonBackHoverBrush;
        private object onBoardingStartButtonHoverBrush;
        private object onBoardingButtonTextDefaultBrush;
        private object onBoardingPagingPointBrush;
        private object onBoardingButtonBackDefaultBrush;
        private object onBoardingHeaderBrush;
        private object onBoardingTextBrush;
        /// <summary>
        /// Three importance levels, each with a default and a hover pen-and-brush pair built from
        /// one palette color. Each level also has one disabled brush, with no matching pen.
        /// </summary>
        private Pen alertImportanceMediumDefaultPen;
        private System.Drawing.Brush alertImportanceMediumDefaultBrush;
        private Pen alertImportanceMediumHoverPen;
        private System.Drawing.Brush alertImportanceMediumHoverBrush;
        private Pen alertImportanceHighDefaultPen;
        private System.Drawing.Brush alertImportanceHighDefaultBrush;
        private Pen alertImportanceHighHoverPen;
        private System.Drawing.Brush alertImportanceHighHoverBrush;
        private Pen alertImportanceLowDefaultPen;
        private System.Drawing.Brush alertImportanceLowDefaultBrush;
        private Pen alertImportanceLowHoverPen;
        private System.Drawing.Brush alertImportanceLowHoverBrush;
        private System.Drawing.Brush alertImportanceMediumDisabledBrush;
        private System.Drawing.Brush alertImportanceHighDisabledBrush;
        private System.Drawing.Brush alertImportanceLowDisabledBrush;
        /// <summary>
        /// Chart alert brushes for the normal, hovered and disabled states. They are read from
        /// Chart_AlertReneder_ members, spelled as they stand.
        /// </summary>
        private SolidBrush chartAlertNormalBrush;
        private SolidBrush chartAlertHoveredBrush;
        private SolidBrush chartAlertDisabledBrush;
        /// <summary>
        /// ApplyColors builds each entitlement pen from its brush instead of from a color, so the
        /// brush has to be assigned before its pen.
        /// </summary>
        private System.Drawing.Brush entitlementProgressBarFilledBrush;
        private System.Drawing.Brush entitlementProgressBarUnselectedBorderBrush;
        private Pen entitlementProgressBarFilledPen;
        private Pen entitlementProgressBarUnselectedBorderPen;
        /// <summary>
        /// One border pen and three brushes, each read from a Sigarete_ palette member.
        /// </summary>
        private Pen sigareteBorderPen;
        private SolidBrush sigareteEmptyBarBrush;
        private SolidBrush sigareteTextSubItemsBrush;
        private SolidBrush sigareteTopLabelBrush;

        /// <summary>
        /// Apart from the casts in the OnBoarding properties, every property here is a bare
        /// pass-through: the getter returns the stored reference and the setter overwrites it, with
        /// no null check, no change notification and no copy. Because every caller gets the same
        /// instance, changing its Width, Color or DashStyle changes it for all painting code that
        /// uses the theme.
        /// </summary>
        public Pen AppWindowBackgroundPen {
            get {
                return this.appWindowBackgroundPen;
            }
            set {
                // Assigning here only swaps the reference, and objects that callers fetched
                // earlier are not updated. Disposing an object fetched from any of these
                // properties breaks it for every other caller that holds the same reference,
                // because GDI+ raises ArgumentException when it draws with a disposed pen or
                // brush.
                this.appWindowBackgroundPen = value;
            }
        }

        /// <summary>
        /// GDI+ pens and brushes are not meant for use from two threads at once. The same
        /// SolidBrush filled from two threads together can fail with InvalidOperationException
        /// ("object is currently in use elsewhere"), and no property here takes a lock.
        /// </summary>
        public SolidBrush AppWindowBackgroundBrush {
            get {
                return this.appWindowBackgroundBrush;
            }
            set {
                this.appWindowBackgroundBrush = value;
            }
        }

        public Pen AppWindowBackgroundAltPen {
            get {
                return this.appWindowBackgroundAltPen;
            }
            set {
                this.appWindowBackgroundAltPen = value;
            }
        }

        public Pen AppWindowDarkBorderPen {
            get {
                return this.appWindowDarkBorderPen;
            }
            set {
                this.appWindowDarkBorderPen = value;
            }
        }

        /// <summary>
        /// The app-window dark border color feeds both this brush and AppWindowDarkBorderPen, so a
        /// filled area and its outline drawn in this role share one color.
        /// </summary>
        public SolidBrush AppWindowDarkBorderBrush {
            get {
                return this.appWindowDarkBorderBrush;
            }
            set {
                this.appWindowDarkBorderBrush = value;
            }
        }

        public Pen AppWindowMenuTextPen {
            get {
                return this.appWindowMenuTextPen;
            }
            set {
                this.appWindowMenuTextPen = value;
            }
        }

        public SolidBrush AppWindowMenuTextBrush {
            get {
                return this.appWindowMenuTextBrush;
            }
            set {
                this.appWindowMenuTextBrush = value;
            }
        }

        public Pen ReservedPen1 {
            get {
                return this.reservedPen1;
            }
            set {
                this.reservedPen1 = value;
            }
        }

        public SolidBrush ReservedBrush1 {
            get {
                return this.reservedBrush1;
            }
            set {
                this.reservedBrush1 = value;
            }
        }

        public Pen ReservedPen2 {
            get {
                return this.reservedPen2;
            }
            set {
                this.reservedPen2 = value;
            }
        }

        public SolidBrush ReservedBrush2 {
            get {
                return this.reservedBrush2;
            }
            set {
                this.reservedBrush2 = value;
            }
        }

        public Pen DropdownMenuBackgroundPen {
            get {
                return this.dropdownMenuBackgroundPen;
            }
            set {
                this.dropdownMenuBackgroundPen = value;
            }
        }

        public SolidBrush DropdownMenuBackgroundBrush {
            get {
                return this.dropdownMenuBackgroundBrush;
            }
            set {
                this.dropdownMenuBackgroundBrush = value;
            }
        }

        public Pen DropdownMenuBorderPen {
            get {
                return this.dropdownMenuBorderPen;
            }
            set {
                this.dropdownMenuBorderPen = value;
            }
        }

        public Pen DropdownMenuSplitterTopPen {
            get {
                return this.dropdownMenuSplitterTopPen;
            }
            set {
                this.dropdownMenuSplitterTopPen = value;
            }
        }

        public SolidBrush DropdownMenuActiveItemBackBrush {
            get {
                return this.dropdownMenuActiveItemBackBrush;
            }
            set {
                this.dropdownMenuActiveItemBackBrush = value;
            }
        }

        public SolidBrush DropdownMenuMainMenuActiveItemForeBrush {
            get {
                return this.dropdownMenuMainMenuActiveItemForeBrush;
            }
            set {
                this.dropdownMenuMainMenuActiveItemForeBrush = value;
            }
        }

        public SolidBrush DropdownMenuMainMenuActiveItemBackBrush {
            get {
                return this.dropdownMenuMainMenuActiveItemBackBrush;
            }
            set {
                this.dropdownMenuMainMenuActiveItemBackBrush = value;
            }
        }

        public Pen DropdownMenuMainMenuActiveItemForePen {
            get {
                return this.dropdownMenuMainMenuActiveItemForePen;
            }
            set {
                this.dropdownMenuMainMenuActiveItemForePen = value;
            }
        }

        public Pen WindowBackgroundPen {
            get {
                return this.windowBackgroundPen;
            }
            set {
                this.windowBackgroundPen = value;
            }
        }

        public SolidBrush WindowBackgroundBrush {
            get {
                return this.windowBackgroundBrush;
            }
            set {
                this.windowBackgroundBrush = value;
            }
        }

        public Pen WindowDarkBorderPen {
            get {
                return this.windowDarkBorderPen;
            }
            set {
                this.windowDarkBorderPen = value;
            }
        }

        /// <summary>
        /// A pen built by Pen(Color) is one unit wide. Graphics.DrawRectangle with it on a 100 × 20
        /// rectangle covers columns 0 through 100, one more than FillRectangle covers with the same
        /// rectangle, so callers that keep a border inside a control's bounds have to shrink the
        /// rectangle by one.
        /// </summary>
        public Pen WindowBorderDefaultPen {
            get {
                return this.windowBorderDefaultPen;
            }
            set {
                this.windowBorderDefaultPen = value;
            }
        }

        public SolidBrush WindowActiveHeaderTextBrush {
            get {
                return this.windowActiveHeaderTextBrush;
            }
            set {
                this.windowActiveHeaderTextBrush = value;
            }
        }

        public Pen WindowActiveBorderPen {
            get {
                return this.windowActiveBorderPen;
            }
            set {
                this.windowActiveBorderPen = value;
            }
        }

        public SolidBrush WindowConfirmAreaBackgroundBrush {
            get {
                return this.windowConfirmAreaBackgroundBrush;
            }
            set {
                this.windowConfirmAreaBackgroundBrush = value;
            }
        }

        public SolidBrush WindowInfoAreaBrush {
            get {
                return this.windowInfoAreaBrush;
            }
            set {
                this.windowInfoAreaBrush = value;
            }
        }

        public Pen WindowSeparatorTopPen {
            get {
                return this.windowSeparatorTopPen;
            }
            set {
                this.windowSeparatorTopPen = value;
            }
        }

        public Pen WindowSeparatorBottomPen {
            get {
                return this.windowSeparatorBottomPen;
            }
            set {
                this.windowSeparatorBottomPen = value;
            }
        }

        public Pen WindowSeparatorConfirmTopPen {
            get {
                return this.windowSeparatorConfirmTopPen;
            }
            set {
                this.windowSeparatorConfirmTopPen = value;
            }
        }

        public Pen WindowSeparatorConfirmBottomPen {
            get {
                return this.windowSeparatorConfirmBottomPen;
            }
            set {
                this.windowSeparatorConfirmBottomPen = value;
            }
        }

        public Pen WindowBorderFocusedPen {
            get {
                return this.windowBorderFocusedPen;
            }
            set {
                this.windowBorderFocusedPen = value;
            }
        }

        public SolidBrush WindowBorderFocusedBrush {
            get {
                return this.windowBorderFocusedBrush;
            }
            set {
                this.windowBorderFocusedBrush = value;
            }
        }

        /// <summary>
        /// Any transparency comes from the palette member itself. SolidBrush draws with the alpha
        /// of its color, so a palette alpha of 77 out of 255 gives roughly 30% coverage (77/255 ≈
        /// 0.30).
        /// </summary>
        public SolidBrush WindowBorderFocusedOpacity03Brush {
            get {
                return this.windowBorderFocusedOpacity03Brush;
            }
            set {
                this.windowBorderFocusedOpacity03Brush = value;
            }
        }

        public SolidBrush WindowHeaderButtonHoverBackBrush {
            get {
                return this.windowHeaderButtonHoverBackBrush;
            }
            set {
                this.windowHeaderButtonHoverBackBrush = value;
            }
        }

        public SolidBrush WindowHeaderCloseButtonHoverBackBrush {
            get {
                return this.windowHeaderCloseButtonHoverBackBrush;
            }
            set {
                this.windowHeaderCloseButtonHoverBackBrush = value;
            }
        }

        public SolidBrush AdvancedNumericBackgroundDisabledBrush {
            get {
                return this.advancedNumericBackgroundDisabledBrush;
            }
            set {
                this.advancedNumericBackgroundDisabledBrush = value;
            }
        }

        public SolidBrush DockedActiveTabBrush {
            get {
                return this.dockedActiveTabBrush;
            }
            set {
                this.dockedActiveTabBrush = value;
            }
        }

        public SolidBrush DockedActiveTabFocusedBrush {
            get {
                return this.dockedActiveTabFocusedBrush;
            }
            set {
                this.dockedActiveTabFocusedBrush = value;
            }
        }

        public SolidBrush DockedTabBrush {
            get {
                return this.dockedTabBrush;
            }
            set {
                this.dockedTabBrush = value;
            }
        }

        public SolidBrush DockedTabHoveredBrush {
            get {
                return this.dockedTabHoveredBrush;
            }
            set {
                this.dockedTabHoveredBrush = value;
            }
        }

        public SolidBrush AppBackgroundBrush {
            get {
                return this.appBackgroundBrush;
            }
            set {
                this.appBackgroundBrush = value;
            }
        }

        public Pen ContentBackgroundPen {
            get {
                return this.contentBackgroundPen;
            }
            set {
                this.contentBackgroundPen = value;
            }
        }

        public SolidBrush ContentBackgroundBrush {
            get {
                return this.contentBackgroundBrush;
            }
            set {
                this.contentBackgroundBrush = value;
            }
        }

        public Pen InputBorderPen {
            get {
                return this.inputBorderPen;
            }
            set {
                this.inputBorderPen = value;
            }
        }

        public Pen InputBorderHoverPen {
            get {
                return this.inputBorderHoverPen;
            }
            set {
                this.inputBorderHoverPen = value;
            }
        }

        public Pen InputBorderActivePen {
            get {
                return this.inputBorderActivePen;
            }
            set {
                this.inputBorderActivePen = value;
            }
        }

        public Pen InputBorderDisabledPen {
            get {
                return this.inputBorderDisabledPen;
            }
            set {
                this.inputBorderDisabledPen = value;
            }
        }

        /// <summary>
        /// ApplyColors gives this pen and the ejl brush the same Input_Border_Error_Color, so an
        /// error outline and an error fill match in color.
        /// </summary>
        public Pen InputBorderErrorPen {
            get {
                return this.inputBorderErrorPen;
            }
            set {
                this.inputBorderErrorPen = value;
            }
        }

        /// <summary>
        /// This pen and the ejj brush share Input_Border_Ok_Color in the same way that the error
        /// pen pairs with ejl.
        /// </summary>
        public Pen InputBorderOkPen {
            get {
                return this.inputBorderOkPen;
            }
            set {
                this.inputBorderOkPen = value;
            }
        }

        public Pen InputAlternativeBorderPen {
            get {
                return this.inputAlternativeBorderPen;
            }
            set {
                this.inputAlternativeBorderPen = value;
            }
        }

        public Pen InputAlternativeBorderHoverPen {
            get {
                return this.inputAlternativeBorderHoverPen;
            }
            set {
                this.inputAlternativeBorderHoverPen = value;
            }
        }

        public Pen InputAlternativeBorderActivePen {
            get {
                return this.inputAlternativeBorderActivePen;
            }
            set {
                this.inputAlternativeBorderActivePen = value;
            }
        }

        public Pen InputAlternativeBorderDisabledPen {
            get {
                return this.inputAlternativeBorderDisabledPen;
            }
            set {
                this.inputAlternativeBorderDisabledPen = value;
            }
        }

        public SolidBrush InputAlternativeBackgroundBrush {
            get {
                return this.inputAlternativeBackgroundBrush;
            }
            set {
                this.inputAlternativeBackgroundBrush = value;
            }
        }

        public SolidBrush InputAlternativeBackgroundHoverBrush {
            get {
                return this.inputAlternativeBackgroundHoverBrush;
            }
            set {
                this.inputAlternativeBackgroundHoverBrush = value;
            }
        }

        public SolidBrush InputAlternativeBackgroundActiveBrush {
            get {
                return this.inputAlternativeBackgroundActiveBrush;
            }
            set {
                this.inputAlternativeBackgroundActiveBrush = value;
            }
        }

        public SolidBrush InputAlternativeBackgroundDisabledBrush {
            get {
                return this.inputAlternativeBackgroundDisabledBrush;
            }
            set {
                this.inputAlternativeBackgroundDisabledBrush = value;
            }
        }

        public SolidBrush InputAlternativeForegroundBrush {
            get {
                return this.inputAlternativeForegroundBrush;
            }
            set {
                this.inputAlternativeForegroundBrush = value;
            }
        }

        public SolidBrush InputAlternativeForegroundDisabledBrush {
            get {
                return this.inputAlternativeForegroundDisabledBrush;
            }
            set {
                this.inputAlternativeForegroundDisabledBrush = value;
            }
        }

        public SolidBrush InfoIconForegroundBrush {
            get {
                return this.infoIconForegroundBrush;
            }
            set {
                this.infoIconForegroundBrush = value;
            }
        }

        public SolidBrush TextBoxBackgroundBrush {
            get {
                return this.textBoxBackgroundBrush;
            }
            set {
                this.textBoxBackgroundBrush = value;
            }
        }

        public SolidBrush TextBoxBackgroundHoverBrush {
            get {
                return this.textBoxBackgroundHoverBrush;
            }
            set {
                this.textBoxBackgroundHoverBrush = value;
            }
        }

        public SolidBrush TextBoxBackgroundActiveBrush {
            get {
                return this.textBoxBackgroundActiveBrush;
            }
            set {
                this.textBoxBackgroundActiveBrush = value;
            }
        }

        public SolidBrush TextBoxBackgroundDisabledBrush {
            get {
                return this.textBoxBackgroundDisabledBrush;
            }
            set {
                this.textBoxBackgroundDisabledBrush = value;
            }
        }

        /// <summary>
        /// TextBoxForegroundSecondBrush is built from the same TextBox_ForeGround_Color but is a
        /// separate object, typed only as Brush.
        /// </summary>
        public SolidBrush TextBoxForegroundBrush {
            get {
                return this.textBoxForegroundBrush;
            }
            set {
                this.textBoxForegroundBrush = value;
            }
        }

        public SolidBrush TextBoxForegroundDisabledBrush {
            get {
                return this.textBoxForegroundDisabledBrush;
            }
            set {
                this.textBoxForegroundDisabledBrush = value;
            }
        }

        public Pen LinkPen {
            get {
                return this.linkPen;
            }
            set {
                this.linkPen = value;
            }
        }

        public SolidBrush LinkBrush {
            get {
                return this.linkBrush;
            }
            set {
                this.linkBrush = value;
            }
        }

        public SolidBrush LinkShadowBrush {
            get {
                return this.linkShadowBrush;
            }
            set {
                this.linkShadowBrush = value;
            }
        }

        public System.Drawing.Brush TradingIdeasExpirationDayCircleBrush {
            get {
                return this.tradingIdeasExpirationDayCircleBrush;
            }
            set {
                this.tradingIdeasExpirationDayCircleBrush = value;
            }
        }

        public System.Drawing.Brush TradingIdeasExpirationHourCircleBrush {
            get {
                return this.tradingIdeasExpirationHourCircleBrush;
            }
            set {
                this.tradingIdeasExpirationHourCircleBrush = value;
            }
        }

        public System.Drawing.Brush TradingIdeasExpirationMinuteCircleBrush {
            get {
                return this.tradingIdeasExpirationMinuteCircleBrush;
            }
            set {
                this.tradingIdeasExpirationMinuteCircleBrush = value;
            }
        }

        public System.Drawing.Brush TradingIdeasExpirationSecondCircleBrush {
            get {
                return this.tradingIdeasExpirationSecondCircleBrush;
            }
            set {
                this.tradingIdeasExpirationSecondCircleBrush = value;
            }
        }

        public System.Drawing.Brush TradingIdeaLifeTimeForeBrush {
            get {
                return this.tradingIdeaLifeTimeForeBrush;
            }
            set {
                this.tradingIdeaLifeTimeForeBrush = value;
            }
        }

        public System.Drawing.Brush TradingIdeaLifeTimeExpiredBrush {
            get {
                return this.tradingIdeaLifeTimeExpiredBrush;
            }
            set {
                this.tradingIdeaLifeTimeExpiredBrush = value;
            }
        }

        public System.Drawing.Brush TradingIdeaCarouselBondHoveredBrush {
            get {
                return this.tradingIdeaCarouselBondHoveredBrush;
            }
            set {
                this.tradingIdeaCarouselBondHoveredBrush = value;
            }
        }

        public System.Drawing.Brush TradingIdeaCarouselBondDefaultBrush {
            get {
                return this.tradingIdeaCarouselBondDefaultBrush;
            }
            set {
                this.tradingIdeaCarouselBondDefaultBrush = value;
            }
        }

        public System.Drawing.Brush TradingIdeaCarouselCfdHoveredBrush {
            get {
                return this.tradingIdeaCarouselCfdHoveredBrush;
            }
            set {
                this.tradingIdeaCarouselCfdHoveredBrush = value;
            }
        }

        public System.Drawing.Brush TradingIdeaCarouselCfdDefaultBrush {
            get {
                return this.tradingIdeaCarouselCfdDefaultBrush;
            }
            set {
                this.tradingIdeaCarouselCfdDefaultBrush = value;
            }
        }

        public System.Drawing.Brush TradingIdeaCarouselCryHoveredBrush {
            get {
                return this.tradingIdeaCarouselCryHoveredBrush;
            }
            set {
                this.tradingIdeaCarouselCryHoveredBrush = value;
            }
        }

        public System.Drawing.Brush TradingIdeaCarouselCryDefaultBrush {
            get {
                return this.tradingIdeaCarouselCryDefaultBrush;
            }
            set {
                this.tradingIdeaCarouselCryDefaultBrush = value;
            }
        }

        public System.Drawing.Brush TradingIdeaCarouselEquitiesHoveredBrush {
            get {
                return this.tradingIdeaCarouselEquitiesHoveredBrush;
            }
            set {
                this.tradingIdeaCarouselEquitiesHoveredBrush = value;
            }
        }

        public System.Drawing.Brush TradingIdeaCarouselEquitiesDefaultBrush {
            get {
                return this.tradingIdeaCarouselEquitiesDefaultBrush;
            }
            set {
                this.tradingIdeaCarouselEquitiesDefaultBrush = value;
            }
        }

        public System.Drawing.Brush TradingIdeaCarouselEtfHoveredBrush {
            get {
                return this.tradingIdeaCarouselEtfHoveredBrush;
            }
            set {
                this.tradingIdeaCarouselEtfHoveredBrush = value;
            }
        }

        public System.Drawing.Brush TradingIdeaCarouselEtfDefaultBrush {
            get {
                return this.tradingIdeaCarouselEtfDefaultBrush;
            }
            set {
                this.tradingIdeaCarouselEtfDefaultBrush = value;
            }
        }

        public System.Drawing.Brush TradingIdeaCarouselFuturesHoveredBrush {
            get {
                return this.tradingIdeaCarouselFuturesHoveredBrush;
            }
            set {
                this.tradingIdeaCarouselFuturesHoveredBrush = value;
            }
        }

        public System.Drawing.Brush TradingIdeaCarouselFuturesDefaultBrush {
            get {
                return this.tradingIdeaCarouselFuturesDefaultBrush;
            }
            set {
                this.tradingIdeaCarouselFuturesDefaultBrush = value;
            }
        }

        public System.Drawing.Brush TradingIdeaCarouselForwardHoveredBrush {
            get {
                return this.tradingIdeaCarouselForwardHoveredBrush;
            }
            set {
                this.tradingIdeaCarouselForwardHoveredBrush = value;
            }
        }

        public System.Drawing.Brush TradingIdeaCarouselForwardDefaultBrush {
            get {
                return this.tradingIdeaCarouselForwardDefaultBrush;
            }
            set {
                this.tradingIdeaCarouselForwardDefaultBrush = value;
            }
        }

        public System.Drawing.Brush TradingIdeaCarouselForexHoveredBrush {
            get {
                return this.tradingIdeaCarouselForexHoveredBrush;
            }
            set {
                this.tradingIdeaCarouselForexHoveredBrush = value;
            }
        }

        public System.Drawing.Brush TradingIdeaCarouselForexDefaultBrush {
            get {
                return this.tradingIdeaCarouselForexDefaultBrush;
            }
            set {
                this.tradingIdeaCarouselForexDefaultBrush = value;
            }
        }

        public System.Drawing.Brush TradingIdeaCarouselIndicesHoveredBrush {
            get {
                return this.tradingIdeaCarouselIndicesHoveredBrush;
            }
            set {
                this.tradingIdeaCarouselIndicesHoveredBrush = value;
            }
        }

        public System.Drawing.Brush TradingIdeaCarouselIndicesDefaultBrush {
            get {
                return this.tradingIdeaCarouselIndicesDefaultBrush;
            }
            set {
                this.tradingIdeaCarouselIndicesDefaultBrush = value;
            }
        }

        public System.Drawing.Brush TradingIdeaCarouselOptionsHoveredBrush {
            get {
                return this.tradingIdeaCarouselOptionsHoveredBrush;
            }
            set {
                this.tradingIdeaCarouselOptionsHoveredBrush = value;
            }
        }

        public System.Drawing.Brush TradingIdeaCarouselOptionsDefaultBrush {
            get {
                return this.tradingIdeaCarouselOptionsDefaultBrush;
            }
            set {
                this.tradingIdeaCarouselOptionsDefaultBrush = value;
            }
        }

        public System.Drawing.Brush TradingIdeaCarouselPflHoveredBrush {
            get {
                return this.tradingIdeaCarouselPflHoveredBrush;
            }
            set {
                this.tradingIdeaCarouselPflHoveredBrush = value;
            }
        }

        public System.Drawing.Brush TradingIdeaCarouselPflDefaultBrush {
            get {
                return this.tradingIdeaCarouselPflDefaultBrush;
            }
            set {
                this.tradingIdeaCarouselPflDefaultBrush = value;
            }
        }

        public System.Drawing.Brush TradingIdeaCarouselSbHoveredBrush {
            get {
                return this.tradingIdeaCarouselSbHoveredBrush;
            }
            set {
                this.tradingIdeaCarouselSbHoveredBrush = value;
            }
        }

        public System.Drawing.Brush TradingIdeaCarouselSbDefaultBrush {
            get {
                return this.tradingIdeaCarouselSbDefaultBrush;
            }
            set {
                this.tradingIdeaCarouselSbDefaultBrush = value;
            }
        }

        public System.Drawing.Brush TradingIdeaCarouselSpotHoveredBrush {
            get {
                return this.tradingIdeaCarouselSpotHoveredBrush;
            }
            set {
                this.tradingIdeaCarouselSpotHoveredBrush = value;
            }
        }

        public System.Drawing.Brush TradingIdeaCarouselSpotDefaultBrush {
            get {
                return this.tradingIdeaCarouselSpotDefaultBrush;
            }
            set {
                this.tradingIdeaCarouselSpotDefaultBrush = value;
            }
        }

        public System.Drawing.Brush TradingIdeaCarouselTBillHoveredBrush {
            get {
                return this.tradingIdeaCarouselTBillHoveredBrush;
            }
            set {
                this.tradingIdeaCarouselTBillHoveredBrush = value;
            }
        }

        public System.Drawing.Brush TradingIdeaCarouselTBillDefaultBrush {
            get {
                return this.tradingIdeaCarouselTBillDefaultBrush;
            }
            set {
                this.tradingIdeaCarouselTBillDefaultBrush = value;
            }
        }

        public System.Drawing.Brush TradingIdeaCarouselCorporateHoveredBrush {
            get {
                return this.tradingIdeaCarouselCorporateHoveredBrush;
            }
            set {
                this.tradingIdeaCarouselCorporateHoveredBrush = value;
            }
        }

        public System.Drawing.Brush TradingIdeaCarouselCorporateDefaultBrush {
            get {
                return this.tradingIdeaCarouselCorporateDefaultBrush;
            }
            set {
                this.tradingIdeaCarouselCorporateDefaultBrush = value;
            }
        }

        public System.Drawing.Brush TradingIdeasCarouselDefaultForeBrush {
            get {
                return this.tradingIdeasCarouselDefaultForeBrush;
            }
            set {
                this.tradingIdeasCarouselDefaultForeBrush = value;
            }
        }

        public System.Drawing.Brush TradingIdeasCarouselHoveredForeBrush {
            get {
                return this.tradingIdeasCarouselHoveredForeBrush;
            }
            set {
                this.tradingIdeasCarouselHoveredForeBrush = value;
            }
        }

        public Pen TradingIdeasCarouselHoveredForePen {
            get {
                return this.tradingIdeasCarouselHoveredForePen;
            }
            set {
                this.tradingIdeasCarouselHoveredForePen = value;
            }
        }

        public Pen TradingIdeasCarouselDefaultForePen {
            get {
                return this.tradingIdeasCarouselDefaultForePen;
            }
            set {
                this.tradingIdeasCarouselDefaultForePen = value;
            }
        }

        public SolidBrush LabelForeBrush {
            get {
                return this.labelForeBrush;
            }
            set {
                this.labelForeBrush = value;
            }
        }

        public SolidBrush LabelShadowBrush {
            get {
                return this.labelShadowBrush;
            }
            set {
                this.labelShadowBrush = value;
            }
        }

        public SolidBrush LabelShadowAltBrush {
            get {
                return this.labelShadowAltBrush;
            }
            set {
                this.labelShadowAltBrush = value;
            }
        }

        /// <summary>
        /// Built from OldPanelBorderColor, which no other object here uses.
        /// </summary>
        public Pen OldPanelBorderPen {
            get {
                return this.oldPanelBorderPen;
            }
            set {
                this.oldPanelBorderPen = value;
            }
        }

        public SolidBrush TabTextDefaultBrush {
            get {
                return this.tabTextDefaultBrush;
            }
            set {
                this.tabTextDefaultBrush = value;
            }
        }

        public SolidBrush TabTextHoveredBrush {
            get {
                return this.tabTextHoveredBrush;
            }
            set {
                this.tabTextHoveredBrush = value;
            }
        }

        public SolidBrush TabTextActiveBrush {
            get {
                return this.tabTextActiveBrush;
            }
            set {
                this.tabTextActiveBrush = value;
            }
        }

        public SolidBrush TabTextDisabledBrush {
            get {
                return this.tabTextDisabledBrush;
            }
            set {
                this.tabTextDisabledBrush = value;
            }
        }

        public SolidBrush WorkspaceTabTextDefaultBrush {
            get {
                return this.workspaceTabTextDefaultBrush;
            }
            set {
                this.workspaceTabTextDefaultBrush = value;
            }
        }

        public SolidBrush WorkspaceTabTextHoveredBrush {
            get {
                return this.workspaceTabTextHoveredBrush;
            }
            set {
                this.workspaceTabTextHoveredBrush = value;
            }
        }

        public SolidBrush WorkspaceTabTextActiveBrush {
            get {
                return this.workspaceTabTextActiveBrush;
            }
            set {
                this.workspaceTabTextActiveBrush = value;
            }
        }

        public SolidBrush EvoCodeTabTextDefaultBrush {
            get {
                return this.evoCodeTabTextDefaultBrush;
            }
            set {
                this.evoCodeTabTextDefaultBrush = value;
            }
        }

        public SolidBrush EvoCodeTabTextHoveredBrush {
            get {
                return this.evoCodeTabTextHoveredBrush;
            }
            set {
                this.evoCodeTabTextHoveredBrush = value;
            }
        }

        public SolidBrush EvoCodeTabTextActiveBrush {
            get {
                return this.evoCodeTabTextActiveBrush;
            }
            set {
                this.evoCodeTabTextActiveBrush = value;
            }
        }

        public SolidBrush ExternalLinkToolStripTextBrush {
            get {
                return this.externalLinkToolStripTextBrush;
            }
            set {
                this.externalLinkToolStripTextBrush = value;
            }
        }

        public Pen ContentPen {
            get {
                return this.contentPen;
            }
            set {
                this.contentPen = value;
            }
        }

        public SolidBrush ContentBrush {
            get {
                return this.contentBrush;
            }
            set {
                this.contentBrush = value;
            }
        }

        public SolidBrush ContentShadowBrush {
            get {
                return this.contentShadowBrush;
            }
            set {
                this.contentShadowBrush = value;
            }
        }

        public SolidBrush TimePickerSliderDefaultBrush {
            get {
                return this.timePickerSliderDefaultBrush;
            }
            set {
                this.timePickerSliderDefaultBrush = value;
            }
        }

        public SolidBrush TimePickerSliderFilledBrush {
            get {
                return this.timePickerSliderFilledBrush;
            }
            set {
                this.timePickerSliderFilledBrush = value;
            }
        }

        public SolidBrush QuickTreeNodeBackgroundSelectedBrush {
            get {
                return this.quickTreeNodeBackgroundSelectedBrush;
            }
            set {
                this.quickTreeNodeBackgroundSelectedBrush = value;
            }
        }

        /// <summary>
        /// BuyBrush and SellBrush are plain SolidBrush fills. Chart bars use chartBarsUpBrush and
        /// chartBarsDownBrush, and table values use the tableValueUp and tableValueDown objects,
        /// each from palette members of their own.
        /// </summary>
        public SolidBrush BuyBrush {
            get {
                return this.buyBrush;
            }
            set {
                this.buyBrush = value;
            }
        }

        public SolidBrush SellBrush {
            get {
                return this.sellBrush;
            }
            set {
                this.sellBrush = value;
            }
        }

        public SolidBrush DockingTextBrush {
            get {
                return this.dockingTextBrush;
            }
            set {
                this.dockingTextBrush = value;
            }
        }

        public Pen LoginScreenBorderPen {
            get {
                return this.loginScreenBorderPen;
            }
            set {
                this.loginScreenBorderPen = value;
            }
        }

        public SolidBrush ScalperInfoSltpBackgroundBrush {
            get {
                return this.scalperInfoSltpBackgroundBrush;
            }
            set {
                this.scalperInfoSltpBackgroundBrush = value;
            }
        }

        public Pen ChartToolsDefaultPen {
            get {
                return this.chartToolsDefaultPen;
            }
            set {
                this.chartToolsDefaultPen = value;
            }
        }

        public SolidBrush ChartToolsDefaultBrush {
            get {
                return this.chartToolsDefaultBrush;
            }
            set {
                this.chartToolsDefaultBrush = value;
            }
        }

        public SolidBrush ChartIndicatorBackBrush {
            get {
                return this.chartIndicatorBackBrush;
            }
            set {
                this.chartIndicatorBackBrush = value;
            }
        }

        public SolidBrush ChartLoadIndicatorBrush {
            get {
                return this.chartLoadIndicatorBrush;
            }
            set {
                this.chartLoadIndicatorBrush = value;
            }
        }

        public SolidBrush ChartBarsUpBrush {
            get {
                return this.chartBarsUpBrush;
            }
            set {
                this.chartBarsUpBrush = value;
            }
        }

        public SolidBrush ChartBarsDownBrush {
            get {
                return this.chartBarsDownBrush;
            }
            set {
                this.chartBarsDownBrush = value;
            }
        }

        public SolidBrush ChartBackgroundBrush {
            get {
                return this.chartBackgroundBrush;
            }
            set {
                this.chartBackgroundBrush = value;
            }
        }

        public Pen ChartTrackCursorTimePen {
            get {
                return this.chartTrackCursorTimePen;
            }
            set {
                this.chartTrackCursorTimePen = value;
            }
        }

        public Pen ChartPriceScaleAxisPen {
            get {
                return this.chartPriceScaleAxisPen;
            }
            set {
                this.chartPriceScaleAxisPen = value;
            }
        }

        public SolidBrush ChartTimeScaleBackBrush {
            get {
                return this.chartTimeScaleBackBrush;
            }
            set {
                this.chartTimeScaleBackBrush = value;
            }
        }

        public SolidBrush ChartInfoWindowBackBrush {
            get {
                return this.chartInfoWindowBackBrush;
            }
            set {
                this.chartInfoWindowBackBrush = value;
            }
        }

        /// <summary>
        /// Callers receive the dashed pen by reference. Setting DashStyle back to Solid on it would
        /// change the selection rectangle for every user until the next ApplyColors call rebuilds
        /// it with the dash.
        /// </summary>
        public Pen ChartToolSelectorRectPen {
            get {
                return this.chartToolSelectorRectPen;
            }
            set {
                this.chartToolSelectorRectPen = value;
            }
        }

        public SolidBrush ChartToolSelectorRectBrush {
            get {
                return this.chartToolSelectorRectBrush;
            }
            set {
                this.chartToolSelectorRectBrush = value;
            }
        }

        public SolidBrush ChartSpreadIncorrectBackBrush {
            get {
                return this.chartSpreadIncorrectBackBrush;
            }
            set {
                this.chartSpreadIncorrectBackBrush = value;
            }
        }

        public Pen ChartPreviewRendererBorderPen {
            get {
                return this.chartPreviewRendererBorderPen;
            }
            set {
                this.chartPreviewRendererBorderPen = value;
            }
        }

        public SolidBrush ChartPreviewRendererTextBrush {
            get {
                return this.chartPreviewRendererTextBrush;
            }
            set {
                this.chartPreviewRendererTextBrush = value;
            }
        }

        public SolidBrush ScalperImpulseBuyBarBrush {
            get {
                return this.scalperImpulseBuyBarBrush;
            }
            set {
                this.scalperImpulseBuyBarBrush = value;
            }
        }

        public SolidBrush ScalperImpulseSellBarBrush {
            get {
                return this.scalperImpulseSellBarBrush;
            }
            set {
                this.scalperImpulseSellBarBrush = value;
            }
        }

        public SolidBrush ScalperImpulseBuyBarOverflowBrush {
            get {
                return this.scalperImpulseBuyBarOverflowBrush;
            }
            set {
                this.scalperImpulseBuyBarOverflowBrush = value;
            }
        }

        public SolidBrush ScalperImpulseSellBarOverflowBrush {
            get {
                return this.scalperImpulseSellBarOverflowBrush;
            }
            set {
                this.scalperImpulseSellBarOverflowBrush = value;
            }
        }

        public SolidBrush DataBarBackBrush {
            get {
                return this.dataBarBackBrush;
            }
            set {
                this.dataBarBackBrush = value;
            }
        }

        public SolidBrush DataBarText1Brush {
            get {
                return this.dataBarText1Brush;
            }
            set {
                this.dataBarText1Brush = value;
            }
        }

        public SolidBrush DataBarText2Brush {
            get {
                return this.dataBarText2Brush;
            }
            set {
                this.dataBarText2Brush = value;
            }
        }

        public SolidBrush TableHeaderBackBrush {
            get {
                return this.tableHeaderBackBrush;
            }
            set {
                this.tableHeaderBackBrush = value;
            }
        }

        public SolidBrush TableHeaderForeBrush {
            get {
                return this.tableHeaderForeBrush;
            }
            set {
                this.tableHeaderForeBrush = value;
            }
        }

        public SolidBrush TableBackBrush {
            get {
                return this.tableBackBrush;
            }
            set {
                this.tableBackBrush = value;
            }
        }

        public Pen TableGridPen {
            get {
                return this.tableGridPen;
            }
            set {
                this.tableGridPen = value;
            }
        }

        public SolidBrush TableRowBackBrush {
            get {
                return this.tableRowBackBrush;
            }
            set {
                this.tableRowBackBrush = value;
            }
        }

        public Pen TableForePen {
            get {
                return this.tableForePen;
            }
            set {
                this.tableForePen = value;
            }
        }

        public SolidBrush TableForeBrush {
            get {
                return this.tableForeBrush;
            }
            set {
                this.tableForeBrush = value;
            }
        }

        public Pen TableGroupForePen {
            get {
                return this.tableGroupForePen;
            }
            set {
                this.tableGroupForePen = value;
            }
        }

        public SolidBrush TableSelectionBackBrush {
            get {
                return this.tableSelectionBackBrush;
            }
            set {
                this.tableSelectionBackBrush = value;
            }
        }

        public Pen TableValueUpForePen {
            get {
                return this.tableValueUpForePen;
            }
            set {
                this.tableValueUpForePen = value;
            }
        }

        public SolidBrush TableValueUpForeBrush {
            get {
                return this.tableValueUpForeBrush;
            }
            set {
                this.tableValueUpForeBrush = value;
            }
        }

        public Pen TableValueDownForePen {
            get {
                return this.tableValueDownForePen;
            }
            set {
                this.tableValueDownForePen = value;
            }
        }

        public SolidBrush TableValueDownForeBrush {
            get {
                return this.tableValueDownForeBrush;
            }
            set {
                this.tableValueDownForeBrush = value;
            }
        }

        public SolidBrush TableValueRedBackBrush {
            get {
                return this.tableValueRedBackBrush;
            }
            set {
                this.tableValueRedBackBrush = value;
            }
        }

        public SolidBrush QuickTableDisableBrush {
            get {
                return this.quickTableDisableBrush;
            }
            set {
                this.quickTableDisableBrush = value;
            }
        }

        public SolidBrush ButtonStandardForegroundDefaultBrush {
            get {
                return this.buttonStandardForegroundDefaultBrush;
            }
            set {
                this.buttonStandardForegroundDefaultBrush = value;
            }
        }

        public SolidBrush LabelForeAltBrush {
            get {
                return this.labelForeAltBrush;
            }
            set {
                this.labelForeAltBrush = value;
            }
        }

        public SolidBrush ContentTextBrush {
            get {
                return this.contentTextBrush;
            }
            set {
                this.contentTextBrush = value;
            }
        }

        public SolidBrush TooltipForeBrush {
            get {
                return this.tooltipForeBrush;
            }
            set {
                this.tooltipForeBrush = value;
            }
        }

        public SolidBrush ToolTipInfoErrorBrush {
            get {
                return this.toolTipInfoErrorBrush;
            }
            set {
                this.toolTipInfoErrorBrush = value;
            }
        }

        public SolidBrush ToolTipInfoInfoBrush {
            get {
                return this.toolTipInfoInfoBrush;
            }
            set {
                this.toolTipInfoInfoBrush = value;
            }
        }

        public Pen ToolTipInfoTopLinePen {
            get {
                return this.toolTipInfoTopLinePen;
            }
            set {
                this.toolTipInfoTopLinePen = value;
            }
        }

        public Pen ToolTipInfoBottomLinePen {
            get {
                return this.toolTipInfoBottomLinePen;
            }
            set {
                this.toolTipInfoBottomLinePen = value;
            }
        }

        public Pen HistoryScrollBarScrollPen {
            get {
                return this.historyScrollBarScrollPen;
            }
            set {
                this.historyScrollBarScrollPen = value;
            }
        }

        /// <summary>
        /// The alpha is fixed at 125 whatever the palette holds. FromArgb replaces the alpha rather
        /// than scaling it, so a palette color that already has alpha 60 still produces a brush
        /// with alpha 125.
        /// </summary>
        public SolidBrush HistoryScrollBarScrollTranslucentBrush {
            get {
                return this.historyScrollBarScrollTranslucentBrush;
            }
            set {
                this.historyScrollBarScrollTranslucentBrush = value;
            }
        }

        public Pen HistoryScrollBarBorderPen {
            get {
                return this.historyScrollBarBorderPen;
            }
            set {
                this.historyScrollBarBorderPen = value;
            }
        }

        public System.Drawing.Brush SearchControlForegroundInfoTextBrush {
            get {
                return this.searchControlForegroundInfoTextBrush;
            }
            set {
                this.searchControlForegroundInfoTextBrush = value;
            }
        }

        public Pen SearchControlInfoTextSeparatorPen {
            get {
                return this.searchControlInfoTextSeparatorPen;
            }
            set {
                this.searchControlInfoTextSeparatorPen = value;
            }
        }

        public SolidBrush AccountGroupBackBrush {
            get {
                return this.accountGroupBackBrush;
            }
            set {
                this.accountGroupBackBrush = value;
            }
        }

        public SolidBrush AccountNameBrush {
            get {
                return this.accountNameBrush;
            }
            set {
                this.accountNameBrush = value;
            }
        }

        public SolidBrush AccountItemLabelBrush {
            get {
                return this.accountItemLabelBrush;
            }
            set {
                this.accountItemLabelBrush = value;
            }
        }

        public Pen AccountItemSeparatorPen {
            get {
                return this.accountItemSeparatorPen;
            }
            set {
                this.accountItemSeparatorPen = value;
            }
        }

        public SolidBrush AccountItemValueBrush {
            get {
                return this.accountItemValueBrush;
            }
            set {
                this.accountItemValueBrush = value;
            }
        }

        public SolidBrush ClockGroupBackBrush {
            get {
                return this.clockGroupBackBrush;
            }
            set {
                this.clockGroupBackBrush = value;
            }
        }

        public SolidBrush ClockTownLabelBrush {
            get {
                return this.clockTownLabelBrush;
            }
            set {
                this.clockTownLabelBrush = value;
            }
        }

        public SolidBrush ClockTimeLabelBrush {
            get {
                return this.clockTimeLabelBrush;
            }
            set {
                this.clockTimeLabelBrush = value;
            }
        }

        public SolidBrush ClockUtcLabelBrush {
            get {
                return this.clockUtcLabelBrush;
            }
            set {
                this.clockUtcLabelBrush = value;
            }
        }

        public SolidBrush SymbolGroupBackBrush {
            get {
                return this.symbolGroupBackBrush;
            }
            set {
                this.symbolGroupBackBrush = value;
            }
        }

        public SolidBrush SymbolNameBrush {
            get {
                return this.symbolNameBrush;
            }
            set {
                this.symbolNameBrush = value;
            }
        }

        public SolidBrush SymbolLastPriceBrush {
            get {
                return this.symbolLastPriceBrush;
            }
            set {
                this.symbolLastPriceBrush = value;
            }
        }

        public SolidBrush SymbolNegativeChangeBrush {
            get {
                return this.symbolNegativeChangeBrush;
            }
            set {
                this.symbolNegativeChangeBrush = value;
            }
        }

        public SolidBrush SymbolPositiveChangeBrush {
            get {
                return this.symbolPositiveChangeBrush;
            }
            set {
                this.symbolPositiveChangeBrush = value;
            }
        }

        public Pen ToolStripSeparatorPen {
            get {
                return this.toolStripSeparatorPen;
            }
            set {
                this.toolStripSeparatorPen = value;
            }
        }

        public SolidBrush ToolStripItemBackBrush {
            get {
                return this.toolStripItemBackBrush;
            }
            set {
                this.toolStripItemBackBrush = value;
            }
        }

        public SolidBrush ToolStripItemActiveBackBrush {
            get {
                return this.toolStripItemActiveBackBrush;
            }
            set {
                this.toolStripItemActiveBackBrush = value;
            }
        }

        public SolidBrush ToolStripItemActiveHoverBackBrush {
            get {
                return this.toolStripItemActiveHoverBackBrush;
            }
            set {
                this.toolStripItemActiveHoverBackBrush = value;
            }
        }

        public SolidBrush ToolStripItemImageAndTextForeBrush {
            get {
                return this.toolStripItemImageAndTextForeBrush;
            }
            set {
                this.toolStripItemImageAndTextForeBrush = value;
            }
        }

        public Pen OptionMasterCalculatorSeparatorPen {
            get {
                return this.optionMasterCalculatorSeparatorPen;
            }
            set {
                this.optionMasterCalculatorSeparatorPen = value;
            }
        }

        /// <summary>
        /// AccountLookupNotOwnerColor is read twice in ApplyColors: once for this brush and once at
        /// the end for notOwnerUserBrush. The two are separate objects of the same color.
        /// </summary>
        public SolidBrush AccountLookupFoundNodeBrush {
            get {
                return this.accountLookupFoundNodeBrush;
            }
            set {
                this.accountLookupFoundNodeBrush = value;
            }
        }

        public SolidBrush AccountLookupNotOwnerBrush {
            get {
                return this.accountLookupNotOwnerBrush;
            }
            set {
                this.accountLookupNotOwnerBrush = value;
            }
        }

        public SolidBrush InertButtonBackgroundHoverBrush {
            get {
                return this.inertButtonBackgroundHoverBrush;
            }
            set {
                this.inertButtonBackgroundHoverBrush = value;
            }
        }

        public SolidBrush ConnectionStatusConnectedBrush {
            get {
                return this.connectionStatusConnectedBrush;
            }
            set {
                this.connectionStatusConnectedBrush = value;
            }
        }

        public SolidBrush ConnectionStatusDisconnectedBrush {
            get {
                return this.connectionStatusDisconnectedBrush;
            }
            set {
                this.connectionStatusDisconnectedBrush = value;
            }
        }

        public SolidBrush ConnectionStatusReconnectingBrush {
            get {
                return this.connectionStatusReconnectingBrush;
            }
            set {
                this.connectionStatusReconnectingBrush = value;
            }
        }

        public SolidBrush ChartVisualTradingTrailingSellBackBrush {
            get {
                return this.chartVisualTradingTrailingSellBackBrush;
            }
            set {
                this.chartVisualTradingTrailingSellBackBrush = value;
            }
        }

        public SolidBrush ChartVisualTradingTrailingBuyBackBrush {
            get {
                return this.chartVisualTradingTrailingBuyBackBrush;
            }
            set {
                this.chartVisualTradingTrailingBuyBackBrush = value;
            }
        }

        public SolidBrush ChartVisualTradingTrailingGrayBackBrush {
            get {
                return this.chartVisualTradingTrailingGrayBackBrush;
            }
            set {
                this.chartVisualTradingTrailingGrayBackBrush = value;
            }
        }

        public SolidBrush ChartVisualTradingGrayBackDefaultBrush {
            get {
                return this.chartVisualTradingGrayBackDefaultBrush;
            }
            set {
                this.chartVisualTradingGrayBackDefaultBrush = value;
            }
        }

        public SolidBrush ChartVisualTradingGrayBackActiveBrush {
            get {
                return this.chartVisualTradingGrayBackActiveBrush;
            }
            set {
                this.chartVisualTradingGrayBackActiveBrush = value;
            }
        }

        public SolidBrush ChartVisualTradingLinkingBackDefaultBrush {
            get {
                return this.chartVisualTradingLinkingBackDefaultBrush;
            }
            set {
                this.chartVisualTradingLinkingBackDefaultBrush = value;
            }
        }

        public SolidBrush ChartVisualTradingLinkingBackHoverBrush {
            get {
                return this.chartVisualTradingLinkingBackHoverBrush;
            }
            set {
                this.chartVisualTradingLinkingBackHoverBrush = value;
            }
        }

        public SolidBrush ChartVisualTradingThreeDotsSellBackActiveBrush {
            get {
                return this.chartVisualTradingThreeDotsSellBackActiveBrush;
            }
            set {
                this.chartVisualTradingThreeDotsSellBackActiveBrush = value;
            }
        }

        /// <summary>
        /// ApplyColors builds the buy three-dots brush before the sell one, the reverse of the
        /// declaration order. Nothing depends on that order.
        /// </summary>
        public SolidBrush ChartVisualTradingThreeDotsBuyBackActiveBrush {
            get {
                return this.chartVisualTradingThreeDotsBuyBackActiveBrush;
            }
            set {
                this.chartVisualTradingThreeDotsBuyBackActiveBrush = value;
            }
        }

        public Pen ChartVisualTradingGraySeparatorPen {
            get {
                return this.chartVisualTradingGraySeparatorPen;
            }
            set {
                this.chartVisualTradingGraySeparatorPen = value;
            }
        }

        public Pen ChartVisualTradingBuySeparatorPen {
            get {
                return this.chartVisualTradingBuySeparatorPen;
            }
            set {
                this.chartVisualTradingBuySeparatorPen = value;
            }
        }

        public Pen ChartVisualTradingSellSeparatorPen {
            get {
                return this.chartVisualTradingSellSeparatorPen;
            }
            set {
                this.chartVisualTradingSellSeparatorPen = value;
            }
        }

        public Pen ChartVisualTradingLinkingSeparatorPen {
            get {
                return this.chartVisualTradingLinkingSeparatorPen;
            }
            set {
                this.chartVisualTradingLinkingSeparatorPen = value;
            }
        }

        public SolidBrush HeaderStatusPanelBackBrush {
            get {
                return this.headerStatusPanelBackBrush;
            }
            set {
                this.headerStatusPanelBackBrush = value;
            }
        }

        public SolidBrush TrailingStopBuyActivatedBrush {
            get {
                return this.trailingStopBuyActivatedBrush;
            }
            set {
                this.trailingStopBuyActivatedBrush = value;
            }
        }

        public SolidBrush TrailingStopSellActivatedBrush {
            get {
                return this.trailingStopSellActivatedBrush;
            }
            set {
                this.trailingStopSellActivatedBrush = value;
            }
        }

        public System.Drawing.Brush ProgressBarForegroundBrush {
            get {
                return this.progressBarForegroundBrush;
            }
            set {
                this.progressBarForegroundBrush = value;
            }
        }

        public System.Drawing.Brush ProgressBarBackgroundBrush {
            get {
                return this.progressBarBackgroundBrush;
            }
            set {
                this.progressBarBackgroundBrush = value;
            }
        }

        public System.Drawing.Brush ProgressBarFillBrush {
            get {
                return this.progressBarFillBrush;
            }
            set {
                this.progressBarFillBrush = value;
            }
        }

        /// <summary>
        /// The pen and ProgressBarBackgroundBrush come from the same ProgressBar_BackgroundColor,
        /// so an outline drawn with the pen blends into a background filled with the brush.
        /// </summary>
        public Pen ProgressBarBackgroundPen {
            get {
                return this.progressBarBackgroundPen;
            }
            set {
                this.progressBarBackgroundPen = value;
            }
        }

        public Pen ColorSliderBackgroundPen {
            get {
                return this.colorSliderBackgroundPen;
            }
            set {
                this.colorSliderBackgroundPen = value;
            }
        }

        public System.Drawing.Brush ColorSliderBackgroundBrush {
            get {
                return this.colorSliderBackgroundBrush;
            }
            set {
                this.colorSliderBackgroundBrush = value;
            }
        }

        /// <summary>
        /// Typed as Brush while TextBoxForegroundBrush is typed as SolidBrush, although ApplyColors
        /// builds both from TextBox_ForeGround_Color as SolidBrush objects.
        /// </summary>
        public System.Drawing.Brush TextBoxForegroundSecondBrush {
            get {
                return this.textBoxForegroundSecondBrush;
            }
            set {
                this.textBoxForegroundSecondBrush = value;
            }
        }

        public System.Drawing.Brush ColorSliderFillBrush {
            get {
                return this.colorSliderFillBrush;
            }
            set {
                this.colorSliderFillBrush = value;
            }
        }

        public System.Drawing.Brush UpdaterProgressBarBrush {
            get {
                return this.updaterProgressBarBrush;
            }
            set {
                this.updaterProgressBarBrush = value;
            }
        }

        public System.Drawing.Brush UpdaterProgressLineEmptyBrush {
            get {
                return this.updaterProgressLineEmptyBrush;
            }
            set {
                this.updaterProgressLineEmptyBrush = value;
            }
        }

        public System.Drawing.Brush UpdaterProgressBackgroundBrush {
            get {
                return this.updaterProgressBackgroundBrush;
            }
            set {
                this.updaterProgressBackgroundBrush = value;
            }
        }

        public System.Drawing.Brush UpdaterTextBrush {
            get {
                return this.updaterTextBrush;
            }
            set {
                this.updaterTextBrush = value;
            }
        }

        // The backgrounds of AdvancedNumeric's spin buttons, its disabled text, and the state
        // label of AdvancedTextBox (ejj all right, ejl error).
        public System.Drawing.Brush Header_VertGradient_Default {
            get {
                return this.headerVertGradientDefault;
            }
            set {
                this.headerVertGradientDefault = value;
            }
        }

        public System.Drawing.Brush Header_VertGradient_Hover {
            get {
                return this.headerVertGradientHover;
            }
            set {
                this.headerVertGradientHover = value;
            }
        }

        public System.Drawing.Brush Header_VertGradient_Disabled {
            get {
                return this.headerVertGradientDisabled;
            }
            set {
                this.headerVertGradientDisabled = value;
            }
        }

        /// <summary>
        /// ApplyColors fills this from AdvancedNumeric_ForegroundDisabledColor, not from a button
        /// background color like the three properties above.
        /// </summary>
        public System.Drawing.Brush ArrowFile {
            get {
                return this.arrowFile;
            }
            set {
                this.arrowFile = value;
            }
        }

        /// <summary>
        /// Filled from Input_Border_Ok_Color, the color of InputBorderOkPen. ejl below pairs with
        /// Input_Border_Error_Color and InputBorderErrorPen in the same way.
        /// </summary>
        public System.Drawing.Brush ejj {
            get {
                return this.ejj_;
            }
            set {
                this.ejj_ = value;
            }
        }

        public System.Drawing.Brush ejl {
            get {
                return this.ejl_;
            }
            set {
                this.ejl_ = value;
            }
        }

        /// <summary>
        /// The cast turns the stored object back into a WPF brush. A null field casts to null, so
        /// this returns null until ApplyMediaBrushes has completed at least once or a caller has
        /// set it.
        /// </summary>
        public System.Windows.Media.Brush OnBoardingBackDefaultBrush {
            get {
                return (System.Windows.Media.Brush)this.onBoardingBackDefaultBrush;
            }
            set {
                // The value is stored as object. Because this setter accepts only Media.Brush, a
                // value written through it always passes the cast in the getter.
                this.onBoardingBackDefaultBrush = value;
            }
        }

        public System.Windows.Media.Brush OnBoardingButtonBackHoverBrush {
            get {
                return (System.Windows.Media.Brush)this.onBoardingButtonBackHoverBrush;
            }
            set {
                this.onBoardingButtonBackHoverBrush = value;
            }
        }

        public System.Windows.Media.Brush OnBoardingCloseButtonBackHoverBrush {
            get {
                return (System.Windows.Media.Brush)this.onBoardingCloseButtonBackHoverBrush;
            }
            set {
                this.onBoardingCloseButtonBackHoverBrush = value;
            }
        }

        public System.Windows.Media.Brush OnBoardingStartButtonHoverBrush {
            get {
                return (System.Windows.Media.Brush)this.onBoardingStartButtonHoverBrush;
            }
            set {
                this.onBoardingStartButtonHoverBrush = value;
            }
        }

        public System.Windows.Media.Brush OnBoardingButtonTextDefaultBrush {
            get {
                return (System.Windows.Media.Brush)this.onBoardingButtonTextDefaultBrush;
            }
            set {
                this.onBoardingButtonTextDefaultBrush = value;
            }
        }

        public System.Windows.Media.Brush OnBoardingPagingPointBrush {
            get {
                return (System.Windows.Media.Brush)this.onBoardingPagingPointBrush;
            }
            set {
                this.onBoardingPagingPointBrush = value;
            }
        }

        public System.Windows.Media.Brush OnBoardingButtonBackDefaultBrush {
            get {
                return (System.Windows.Media.Brush)this.onBoardingButtonBackDefaultBrush;
            }
            set {
                this.onBoardingButtonBackDefaultBrush = value;
            }
        }

        public System.Windows.Media.Brush OnBoardingHeaderBrush {
            get {
                return (System.Windows.Media.Brush)this.onBoardingHeaderBrush;
            }
            set {
                this.onBoardingHeaderBrush = value;
            }
        }

        public System.Windows.Media.Brush OnBoardingTextBrush {
            get {
                return (System.Windows.Media.Brush)this.onBoardingTextBrush;
            }
            set {
                this.onBoardingTextBrush = value;
            }
        }

        public Pen AlertImportanceMediumDefaultPen {
            get {
                return this.alertImportanceMediumDefaultPen;
            }
            set {
                this.alertImportanceMediumDefaultPen = value;
            }
        }

        public System.Drawing.Brush AlertImportanceMediumDefaultBrush {
            get {
                return this.alertImportanceMediumDefaultBrush;
            }
            set {
                this.alertImportanceMediumDefaultBrush = value;
            }
        }

        public Pen AlertImportanceMediumHoverPen {
            get {
                return this.alertImportanceMediumHoverPen;
            }
            set {
                this.alertImportanceMediumHoverPen = value;
            }
        }

        public System.Drawing.Brush AlertImportanceMediumHoverBrush {
            get {
                return this.alertImportanceMediumHoverBrush;
            }
            set {
                this.alertImportanceMediumHoverBrush = value;
            }
        }

        public Pen AlertImportanceHighDefaultPen {
            get {
                return this.alertImportanceHighDefaultPen;
            }
            set {
                this.alertImportanceHighDefaultPen = value;
            }
        }

        public System.Drawing.Brush AlertImportanceHighDefaultBrush {
            get {
                return this.alertImportanceHighDefaultBrush;
            }
            set {
                this.alertImportanceHighDefaultBrush = value;
            }
        }

        public Pen AlertImportanceHighHoverPen {
            get {
                return this.alertImportanceHighHoverPen;
            }
            set {
                this.alertImportanceHighHoverPen = value;
            }
        }

        public System.Drawing.Brush AlertImportanceHighHoverBrush {
            get {
                return this.alertImportanceHighHoverBrush;
            }
            set {
                this.alertImportanceHighHoverBrush = value;
            }
        }

        public Pen AlertImportanceLowDefaultPen {
            get {
                return this.alertImportanceLowDefaultPen;
            }
            set {
                this.alertImportanceLowDefaultPen = value;
            }
        }

        public System.Drawing.Brush AlertImportanceLowDefaultBrush {
            get {
                return this.alertImportanceLowDefaultBrush;
            }
            set {
                this.alertImportanceLowDefaultBrush = value;
            }
        }

        public Pen AlertImportanceLowHoverPen {
            get {
                return this.alertImportanceLowHoverPen;
            }
            set {
                this.alertImportanceLowHoverPen = value;
            }
        }

        public System.Drawing.Brush AlertImportanceLowHoverBrush {
            get {
                return this.alertImportanceLowHoverBrush;
            }
            set {
                this.alertImportanceLowHoverBrush = value;
            }
        }

        /// <summary>
        /// The disabled state of each importance level has a brush but no pen, so painting code
        /// that draws a disabled outline needs some other pen.
        /// </summary>
        public System.Drawing.Brush AlertImportanceMediumDisabledBrush {
            get {
                return this.alertImportanceMediumDisabledBrush;
            }
            set {
                this.alertImportanceMediumDisabledBrush = value;
            }
        }

        public System.Drawing.Brush AlertImportanceHighDisabledBrush {
            get {
                return this.alertImportanceHighDisabledBrush;
            }
            set {
                this.alertImportanceHighDisabledBrush = value;
            }
        }

        public System.Drawing.Brush AlertImportanceLowDisabledBrush {
            get {
                return this.alertImportanceLowDisabledBrush;
            }
            set {
                this.alertImportanceLowDisabledBrush = value;
            }
        }

        public SolidBrush ChartAlertNormalBrush {
            get {
                return this.chartAlertNormalBrush;
            }
            set {
                this.chartAlertNormalBrush = value;
            }
        }

        public SolidBrush ChartAlertHoveredBrush {
            get {
                return this.chartAlertHoveredBrush;
            }
            set {
                this.chartAlertHoveredBrush = value;
            }
        }

        public SolidBrush ChartAlertDisabledBrush {
            get {
                return this.chartAlertDisabledBrush;
            }
            set {
                this.chartAlertDisabledBrush = value;
            }
        }

        public System.Drawing.Brush EntitlementProgressBarFilledBrush {
            get {
                return this.entitlementProgressBarFilledBrush;
            }
            set {
                this.entitlementProgressBarFilledBrush = value;
            }
        }

        public System.Drawing.Brush EntitlementProgressBarUnselectedBorderBrush {
            get {
                return this.entitlementProgressBarUnselectedBorderBrush;
            }
            set {
                this.entitlementProgressBarUnselectedBorderBrush = value;
            }
        }

        /// <summary>
        /// ApplyColors builds this pen from EntitlementProgressBarFilledBrush, so it draws in that
        /// brush's color at Pen's default width of one unit.
        /// </summary>
        public Pen EntitlementProgressBarFilledPen {
            get {
                return this.entitlementProgressBarFilledPen;
            }
            set {
                this.entitlementProgressBarFilledPen = value;
            }
        }

        /// <summary>
        /// Built the same way from EntitlementProgressBarUnselectedBorderBrush. The border is drawn
        /// with this pen while the brush stays available for fills.
        /// </summary>
        public Pen EntitlementProgressBarUnselectedBorderPen {
            get {
                return this.entitlementProgressBarUnselectedBorderPen;
            }
            set {
                this.entitlementProgressBarUnselectedBorderPen = value;
            }
        }

        public Pen SigareteBorderPen {
            get {
                return this.sigareteBorderPen;
            }
            set {
                this.sigareteBorderPen = value;
            }
        }

        /// <summary>
        /// The empty-bar brush is read from Sigarete_EmptyBarColor. The border pen, sub-item text
        /// brush and top label brush each have a Sigarete_ member of their own.
        /// </summary>
        public SolidBrush SigareteEmptyBarBrush {
            get {
                return this.sigareteEmptyBarBrush;
            }
            set {
                this.sigareteEmptyBarBrush = value;
            }
        }

        public SolidBrush SigareteTextSubItemsBrush {
            get {
                return this.sigareteTextSubItemsBrush;
            }
            set {
                this.sigareteTextSubItemsBrush = value;
            }
        }

        public SolidBrush SigareteTopLabelBrush {
            get {
                return this.sigareteTopLabelBrush;
            }
            set {
                this.sigareteTopLabelBrush = value;
            }
        }

        /// <summary>
        /// Rebuilds the theme's drawing objects from colors in one pass. Most steps read one
        /// palette member and assign, through the matching property, a new Pen(Color), which is one
        /// unit wide and solid, or a new SolidBrush(Color). The steps run top to bottom with no
        /// rollback, so an exception from a palette read or a constructor leaves the objects above
        /// it replaced and those below it as they were. A null colors argument throws at the first
        /// step, before any field changes. A second call replaces everything again, because nothing
        /// compares the old and new colors.
        /// </summary>
        public void ApplyColors(com.TalnoNor.Trading.ThemeColors colors) {
            // Only a few steps depend on their position: the dash style right after the selector
            // pen, the two entitlement pens that read brushes built just before them, and the WPF
            // call, which runs the lines below it only after it has returned or failed with one of
            // the two filtered exceptions.
            this.WindowBorderFocusedPen = new Pen(colors.Window_BorderFocused);
            // No lock guards this pass. A painting thread that reads properties while ApplyColors
            // runs on another thread can get a mix of objects from the old palette and the new
            // one.
            this.AppWindowBackgroundPen = new Pen(colors.AppWindow_BackgroundColor);
            this.AppWindowBackgroundBrush = new SolidBrush(colors.AppWindow_BackgroundColor);
            this.AppWindowBackgroundAltPen = new Pen(colors.AppWindow_BackgroundColor);
            this.AppWindowDarkBorderPen = new Pen(colors.AppWindow_DarkBorderColor);
            this.AppWindowDarkBorderBrush = new SolidBrush(colors.AppWindow_DarkBorderColor);
            this.AppWindowMenuTextPen = new Pen(colors.AppWindow_MenuTextColor);
            this.AppWindowMenuTextBrush = new SolidBrush(colors.AppWindow_MenuTextColor);
            this.DropdownMenuBackgroundPen = new Pen(colors.DropdownMenu_BackgroundColor);
            this.DropdownMenuBackgroundBrush = new SolidBrush(colors.DropdownMenu_BackgroundColor);
            this.DropdownMenuBorderPen = new Pen(colors.DropdownMenu_BorderColor);
            this.DropdownMenuSplitterTopPen = new Pen(colors.DropdownMenu_SplitterTopColor);
            this.DropdownMenuActiveItemBackBrush = new SolidBrush(colors.DropdownMenu_ActiveItemBackColor);
            this.DropdownMenuMainMenuActiveItemForeBrush = new SolidBrush(colors.DropdownMenu_MainMenuActiveItemForeColor);
            // The main-menu active item fore color feeds this brush and the pen on the next line,
            // so text and lines for the active item stay in one color.
            this.DropdownMenuMainMenuActiveItemBackBrush = new SolidBrush(colors.DropdownMenu_MainMenuActiveItemBackColor);
            this.DropdownMenuMainMenuActiveItemForePen = new Pen(colors.DropdownMenu_MainMenuActiveItemForeColor);
            this.WindowBackgroundPen = new Pen(colors.Window_BackgroundColor);
            this.WindowBackgroundBrush = new SolidBrush(colors.Window_BackgroundColor);
            this.WindowDarkBorderPen = new Pen(colors.Window_DarkBorderColor);
            this.WindowBorderDefaultPen = new Pen(colors.Window_BorderDefault);
            this.WindowActiveHeaderTextBrush = new SolidBrush(colors.Window_ActiveHeaderTextColor);
            this.WindowActiveBorderPen = new Pen(colors.Window_ActiveBorderColor);
            this.WindowConfirmAreaBackgroundBrush = new SolidBrush(colors.Window_ConfirmAreaBackgroundColor);
            this.WindowInfoAreaBrush = new SolidBrush(colors.Window_InfoAreaColor);
            this.WindowSeparatorTopPen = new Pen(colors.Window_SeparatorTopColor);
            this.WindowSeparatorBottomPen = new Pen(colors.Window_SeparatorBottomColor);
            this.WindowSeparatorConfirmTopPen = new Pen(colors.Window_SeparatorConfirmTopColor);
            this.WindowSeparatorConfirmBottomPen = new Pen(colors.Window_SeparatorConfirmBottomColor);
            this.WindowBorderFocusedBrush = new SolidBrush(colors.Window_BorderFocused);
            // Read from its own palette member rather than derived from Window_BorderFocused.
            // Changing the focused border color in the palette therefore does not change this
            // brush.
            this.WindowBorderFocusedOpacity03Brush = new SolidBrush(colors.Window_BorderFocusedOpacity03);
            this.WindowHeaderButtonHoverBackBrush = new SolidBrush(colors.Window_HeaderButtonHoverStateBackgroundColor);
            this.WindowHeaderCloseButtonHoverBackBrush = new SolidBrush(colors.Window_HeaderCloseButtonHoverStateBackgroundColor);
            this.AdvancedNumericBackgroundDisabledBrush = new SolidBrush(colors.AdvancedNumeric_BackgroundDisabledColor);
            this.DockedActiveTabBrush = new SolidBrush(colors.App_DockedActiveTab);
            this.DockedActiveTabFocusedBrush = new SolidBrush(colors.App_DockedActiveTabFocused);
            this.DockedTabBrush = new SolidBrush(colors.App_DockedTab);
            this.DockedTabHoveredBrush = new SolidBrush(colors.App_DockedTabHovered);
            this.AppBackgroundBrush = new SolidBrush(colors.App_BackgroundColor);
            this.ContentBackgroundPen = new Pen(colors.ContentBackGroundColor);
            this.ContentBackgroundBrush = new SolidBrush(colors.ContentBackGroundColor);
            // SolidBrush has only the SolidBrush(Color) constructor, and Pen is called here with a
            // color, so each palette member passed to these constructors is a
            // System.Drawing.Color.
            this.InputBorderPen = new Pen(colors.Input_Border_Color);
            this.InputBorderHoverPen = new Pen(colors.Input_Border_Hover_Color);
            this.InputBorderActivePen = new Pen(colors.Input_Border_Active_Color);
            this.InputBorderDisabledPen = new Pen(colors.Input_Border_Disabled_Color);
            this.InputBorderErrorPen = new Pen(colors.Input_Border_Error_Color);
            this.InputBorderOkPen = new Pen(colors.Input_Border_Ok_Color);
            this.InputAlternativeBorderPen = new Pen(colors.Input_Alternative_Border_Color);
            this.InputAlternativeBorderHoverPen = new Pen(colors.Input_Alternative_Border_Hover_Color);
            this.InputAlternativeBorderActivePen = new Pen(colors.Input_Alternative_Border_Active_Color);
            this.InputAlternativeBorderDisabledPen = new Pen(colors.Input_Alternative_Border_Disabled_Color);
            this.InputAlternativeBackgroundBrush = new SolidBrush(colors.Input_Alternative_BackGround_Color);
            this.InputAlternativeBackgroundHoverBrush = new SolidBrush(colors.Input_Alternative_BackGround_Hover_Color);
            this.InputAlternativeBackgroundActiveBrush = new SolidBrush(colors.Input_Alternative_BackGround_Active_Color);
            this.InputAlternativeBackgroundDisabledBrush = new SolidBrush(colors.Input_Alternative_BackGround_Disabled_Color);
            this.InputAlternativeForegroundBrush = new SolidBrush(colors.Input_Alternative_ForeGround_Color);
            this.InputAlternativeForegroundDisabledBrush = new SolidBrush(colors.Input_Alternative_ForeGround_Disabled_Color);
            this.InfoIconForegroundBrush = new SolidBrush(colors.InfoIcon_ForegroundColor);
            this.TextBoxBackgroundBrush = new SolidBrush(colors.TextBox_BackGround_Color);
            this.TextBoxBackgroundHoverBrush = new SolidBrush(colors.TextBox_BackGround_Hover_Color);
            this.TextBoxBackgroundActiveBrush = new SolidBrush(colors.TextBox_BackGround_Active_Color);
            this.TextBoxBackgroundDisabledBrush = new SolidBrush(colors.TextBox_BackGround_Disabled_Color);
            this.TextBoxForegroundBrush = new SolidBrush(colors.TextBox_ForeGround_Color);
            this.TextBoxForegroundDisabledBrush = new SolidBrush(colors.TextBox_ForeGround_Disabled_Color);
            this.LinkPen = new Pen(colors.LinkColor);
            this.LinkBrush = new SolidBrush(colors.LinkColor);
            this.LinkShadowBrush = new SolidBrush(colors.LinkShadowColor);
            this.LabelForeBrush = new SolidBrush(colors.LabelForeColor);
            this.LabelShadowBrush = new SolidBrush(colors.LabelShadowColor);
            // The same LabelShadowColor as the line above, built into a second, independent
            // SolidBrush.
            this.LabelShadowAltBrush = new SolidBrush(colors.LabelShadowColor);
            this.OldPanelBorderPen = new Pen(colors.OldPanelBorderColor);
            this.TabTextDefaultBrush = new SolidBrush(colors.Tab_text_default);
            this.TabTextHoveredBrush = new SolidBrush(colors.Tab_text_hovered);
            this.TabTextActiveBrush = new SolidBrush(colors.Tab_text_active);
            this.TabTextDisabledBrush = new SolidBrush(colors.Tab_text_disabled);
            this.WorkspaceTabTextDefaultBrush = new SolidBrush(colors.WorkspaceTab_text_default);
            this.WorkspaceTabTextHoveredBrush = new SolidBrush(colors.WorkspaceTab_text_hovered);
            this.WorkspaceTabTextActiveBrush = new SolidBrush(colors.WorkspaceTab_text_active);
            this.EvoCodeTabTextDefaultBrush = new SolidBrush(colors.EvoCodeTab_text_default);
            this.EvoCodeTabTextHoveredBrush = new SolidBrush(colors.EvoCodeTab_text_hovered);
            this.EvoCodeTabTextActiveBrush = new SolidBrush(colors.EvoCodeTab_text_active);
            this.ExternalLinkToolStripTextBrush = new SolidBrush(colors.ExternalLinkToolStrip_TextColor);
            this.TimePickerSliderDefaultBrush = new SolidBrush(colors.TimePicker_Slider_Default_Color);
            this.TimePickerSliderFilledBrush = new SolidBrush(colors.TimePicker_Slider_Filled_Color);
            this.ContentPen = new Pen(colors.ContentColor);
            this.ContentBrush = new SolidBrush(colors.ContentColor);
            this.ContentShadowBrush = new SolidBrush(colors.ContentShadowColor);
            this.QuickTreeNodeBackgroundSelectedBrush = new SolidBrush(colors.QuickTree_Node_BackgroundSelectedColor);
            this.BuyBrush = new SolidBrush(colors.BuyColor);
            this.SellBrush = new SolidBrush(colors.SellColor);
            this.DockingTextBrush = new SolidBrush(colors.DockingTextColor);
            this.LoginScreenBorderPen = new Pen(colors.LoginScreen_Border_Color);
            this.ScalperInfoSltpBackgroundBrush = new SolidBrush(colors.Scalper_Info_SLTPBackGroundColor);
            this.ChartToolsDefaultPen = new Pen(colors.Chart_ToolsDefaultColor);
            this.ChartToolsDefaultBrush = new SolidBrush(colors.Chart_ToolsDefaultColor);
            this.ChartIndicatorBackBrush = new SolidBrush(colors.Chart_IndicatorBack);
            this.ChartLoadIndicatorBrush = new SolidBrush(colors.Chart_LoadIndicatorColor);
            this.ChartBarsUpBrush = new SolidBrush(colors.Chart_BarsUpColor);
            this.ChartBarsDownBrush = new SolidBrush(colors.Chart_BarsDownColor);
            this.ChartBackgroundBrush = new SolidBrush(colors.Chart_BackgroundColor);
            this.ChartTrackCursorTimePen = new Pen(colors.Chart_TrackCursorTimeColor);
            this.ChartPriceScaleAxisPen = new Pen(colors.Chart_PriceScaleAxisColor);
            this.ChartTimeScaleBackBrush = new SolidBrush(colors.Chart_TimeScaleBackColor);
            this.ChartInfoWindowBackBrush = new SolidBrush(colors.Chart_InfoWindowBackColor);
            this.ChartToolSelectorRectPen = new Pen(colors.Chart_ToolSelectorRectPenColor);
            // This line has to follow the one that builds the pen, because it changes the pen just
            // stored through the property getter. Moved above it, the line would set the dash on
            // the previous pen, or throw NullReferenceException on a first call while the property
            // is still null, and the new pen would come out solid.
            this.ChartToolSelectorRectPen.DashStyle = DashStyle.Dash;
            this.ChartToolSelectorRectBrush = new SolidBrush(colors.Chart_ToolSelectorRectBrushColor);
            this.ChartSpreadIncorrectBackBrush = new SolidBrush(colors.Chart_SpreadIncorrectBackColor);
            this.ChartPreviewRendererBorderPen = new Pen(colors.Chart_PreviewRendererBorderColor);
            this.ChartPreviewRendererTextBrush = new SolidBrush(colors.Chart_PreviewRendererTextColor);
            this.ScalperImpulseBuyBarBrush = new SolidBrush(colors.Scalper_ImpulceIndicator_BuyBarColor);
            this.ScalperImpulseSellBarBrush = new SolidBrush(colors.Scalper_ImpulceIndicator_SellBarColor);
            this.ScalperImpulseBuyBarOverflowBrush = new SolidBrush(colors.Scalper_ImpulceIndicator_BuyBarOverflowColor);
            this.ScalperImpulseSellBarOverflowBrush = new SolidBrush(colors.Scalper_ImpulceIndicator_SellBarOverflowColor);
            this.DataBarBackBrush = new SolidBrush(colors.DataBar_Back);
            this.DataBarText1Brush = new SolidBrush(colors.DataBar_Text1);
            this.DataBarText2Brush = new SolidBrush(colors.DataBar_Text2);
            this.TableHeaderBackBrush = new SolidBrush(colors.TableHeaderBackColor);
            this.TableHeaderForeBrush = new SolidBrush(colors.TableHeaderForeColor);
            this.TableBackBrush = new SolidBrush(colors.TableBackcolor);
            this.TableGridPen = new Pen(colors.TableGridColor);
            this.TableRowBackBrush = new SolidBrush(colors.TableRowBackColor);
            this.TableForePen = new Pen(colors.TableForeColor);
            this.TableForeBrush = new SolidBrush(colors.TableForeColor);
            this.TableGroupForePen = new Pen(colors.TableGroupForeColor);
            this.TableSelectionBackBrush = new SolidBrush(colors.TableSelectionBackColor);
            this.TableValueUpForePen = new Pen(colors.TableValueUpForeColor);
            this.TableValueUpForeBrush = new SolidBrush(colors.TableValueUpForeColor);
            this.TableValueDownForePen = new Pen(colors.TableValueDownForeColor);
            this.TableValueDownForeBrush = new SolidBrush(colors.TableValueDownForeColor);
            this.TableValueRedBackBrush = new SolidBrush(colors.TableValueRedBackColor);
            this.QuickTableDisableBrush = new SolidBrush(colors.QuickTable_DisableTableColor);
            this.ButtonStandardForegroundDefaultBrush = new SolidBrush(colors.Button_Standard_ForegroundDefaultColor);
            // LabelForeColor is read again, for a brush separate from LabelForeBrush.
            this.LabelForeAltBrush = new SolidBrush(colors.LabelForeColor);
            // ContentColor is read a third time here, after ContentPen and ContentBrush, for a
            // separate text brush.
            this.ContentTextBrush = new SolidBrush(colors.ContentColor);
            this.TooltipForeBrush = new SolidBrush(colors.Tooltip_ForeColor);
            this.ToolTipInfoErrorBrush = new SolidBrush(colors.ToolTipInfo_ErrorColor);
            this.ToolTipInfoInfoBrush = new SolidBrush(colors.ToolTipInfo_InfoColor);
            this.ToolTipInfoTopLinePen = new Pen(colors.ToolTipInfo_TopLineColor);
            this.ToolTipInfoBottomLinePen = new Pen(colors.ToolTipInfo_BottomLineColor);
            this.HistoryScrollBarScrollPen = new Pen(colors.HistoryScrollBar_ScrollColor);
            // FromArgb(125, color) keeps the red, green and blue of HistoryScrollBar_ScrollColor
            // and sets alpha to 125 out of 255. For example, an opaque color with R 200, G 200, B
            // 200 becomes a brush with alpha 125 and the same RGB, which blends roughly half and
            // half with whatever lies beneath (125/255 ≈ 0.49). The pen on the line above uses the
            // palette color unchanged.
            this.HistoryScrollBarScrollTranslucentBrush = new SolidBrush(System.Drawing.Color.FromArgb(125, colors.HistoryScrollBar_ScrollColor));
            this.HistoryScrollBarBorderPen = new Pen(colors.HistoryScrollBar_BorderColor);
            this.SigareteTextSubItemsBrush = new SolidBrush(colors.Sigarete_TextSubItemsColor);
            this.SigareteTopLabelBrush = new SolidBrush(colors.Sigarete_TopLabelColor);
            this.SigareteEmptyBarBrush = new SolidBrush(colors.Sigarete_EmptyBarColor);
            this.SigareteBorderPen = new Pen(colors.Sigarete_BorderColor);
            this.SearchControlForegroundInfoTextBrush = new SolidBrush(colors.SearchControlForegroundInfoTextColor);
            this.SearchControlInfoTextSeparatorPen = new Pen(colors.SearchControlInfoTextSeparatorColor);
            this.AccountGroupBackBrush = new SolidBrush(colors.AccountGroupBackColor);
            this.AccountNameBrush = new SolidBrush(colors.AccountNameColor);
            this.AccountItemLabelBrush = new SolidBrush(colors.AccountItemLabelColor);
            // The separator pen reads AccountItem_SeparatorColor, which has an underscore unlike
            // the other account palette members around it.
            this.AccountItemSeparatorPen = new Pen(colors.AccountItem_SeparatorColor);
            this.AccountItemValueBrush = new SolidBrush(colors.AccountItemValueColor);
            this.ClockGroupBackBrush = new SolidBrush(colors.ClockGroupBackColor);
            this.ClockTownLabelBrush = new SolidBrush(colors.ClockTownLabelColor);
            this.ClockTimeLabelBrush = new SolidBrush(colors.ClockTimeLabelColor);
            this.ClockUtcLabelBrush = new SolidBrush(colors.ClockUTCLabelColor);
            this.SymbolGroupBackBrush = new SolidBrush(colors.SymbolGroupBackColor);
            this.SymbolNameBrush = new SolidBrush(colors.SymbolNameColor);
            this.SymbolLastPriceBrush = new SolidBrush(colors.SymbolLastPriceColor);
            this.SymbolNegativeChangeBrush = new SolidBrush(colors.SymbolNegativeChangeColor);
            this.SymbolPositiveChangeBrush = new SolidBrush(colors.SymbolPostitiveChangeColor);
            this.ToolStripSeparatorPen = new Pen(colors.ToolStripSeparatorColor);
            this.ToolStripItemBackBrush = new SolidBrush(colors.ToolStripItemBackColor);
            this.ToolStripItemActiveBackBrush = new SolidBrush(colors.ToolStripItemActiveBackColor);
            this.ToolStripItemActiveHoverBackBrush = new SolidBrush(colors.ToolStripItemActiveHoverBackColor);
            this.ToolStripItemImageAndTextForeBrush = new SolidBrush(colors.ToolStripItemImageAndTextForeColor);
            this.AccountLookupFoundNodeBrush = new SolidBrush(colors.AccountLookupFoundNodeColor);
            this.AccountLookupNotOwnerBrush = new SolidBrush(colors.AccountLookupNotOwnerColor);
            this.InertButtonBackgroundHoverBrush = new SolidBrush(colors.InertButtonBackgroundHoverColor);
            this.ConnectionStatusConnectedBrush = new SolidBrush(colors.ConnectionStatus_ConnectedColor);
            this.ConnectionStatusDisconnectedBrush = new SolidBrush(colors.ConnectionStatus_DisconnectedColor);
            this.ConnectionStatusReconnectingBrush = new SolidBrush(colors.ConnectionStatus_ReconnectingColor);
            this.ChartVisualTradingTrailingSellBackBrush = new SolidBrush(colors.ChartVisualTrading_TrailingSellBackgroundActiveColor);
            this.ChartVisualTradingTrailingBuyBackBrush = new SolidBrush(colors.ChartVisualTrading_TrailingBuyBackgroundActiveColor);
            this.ChartVisualTradingTrailingGrayBackBrush = new SolidBrush(colors.ChartVisualTrading_TrailingGrayBackgroundActiveColor);
            // The gray and linking palette members start with a lower-case letter after
            // ChartVisualTrading_, unlike the trailing and three-dots members above.
            this.ChartVisualTradingGrayBackDefaultBrush = new SolidBrush(colors.ChartVisualTrading_grayBackgroundDefaultColor);
            this.ChartVisualTradingGrayBackActiveBrush = new SolidBrush(colors.ChartVisualTrading_grayBackgroundActiveColor);
            this.ChartVisualTradingLinkingBackDefaultBrush = new SolidBrush(colors.ChartVisualTrading_linkingBackgroundDefaultColor);
            this.ChartVisualTradingLinkingBackHoverBrush = new SolidBrush(colors.ChartVisualTrading_linkingBackgroundHoverColor);
            this.ChartVisualTradingThreeDotsBuyBackActiveBrush = new SolidBrush(colors.ChartVisualTrading_ThreeDotsBuyBackgroundActiveColor);
            this.ChartVisualTradingThreeDotsSellBackActiveBrush = new SolidBrush(colors.ChartVisualTrading_ThreeDotsSellBackgroundActiveColor);
            this.ChartVisualTradingGraySeparatorPen = new Pen(colors.ChartVisualTrading_graySeparatorColor);
            this.ChartVisualTradingBuySeparatorPen = new Pen(colors.ChartVisualTrading_buySeparatorColor);
            this.ChartVisualTradingSellSeparatorPen = new Pen(colors.ChartVisualTrading_sellSeparatorColor);
            this.ChartVisualTradingLinkingSeparatorPen = new Pen(colors.ChartVisualTrading_linkingSeparatorColor);
            this.HeaderStatusPanelBackBrush = new SolidBrush(colors.HeaderStatusPanel_BackgroundColor);
            this.TrailingStopBuyActivatedBrush = new SolidBrush(colors.TrailingStopBuyActivatedColor);
            this.TrailingStopSellActivatedBrush = new SolidBrush(colors.TrailingStopSellActivatedColor);
            this.ProgressBarForegroundBrush = new SolidBrush(colors.ProgressBar_ForegroundColor);
            this.ProgressBarBackgroundBrush = new SolidBrush(colors.ProgressBar_BackgroundColor);
            this.ProgressBarFillBrush = new SolidBrush(colors.ProgressBar_FillColor);
            // ProgressBar_BackgroundColor is read a second time, this time for a pen.
            this.ProgressBarBackgroundPen = new Pen(colors.ProgressBar_BackgroundColor);
            this.ColorSliderBackgroundPen = new Pen(colors.ColorSlider_BackgroundColor);
            this.ColorSliderBackgroundBrush = new SolidBrush(colors.ColorSlider_BackgroundColor);
            // TextBox_ForeGround_Color is read a second time here, for a Brush-typed property
            // separate from TextBoxForegroundBrush.
            this.TextBoxForegroundSecondBrush = new SolidBrush(colors.TextBox_ForeGround_Color);
            this.ColorSliderFillBrush = new SolidBrush(colors.ColorSlider_FillColor);
            this.UpdaterProgressBarBrush = new SolidBrush(colors.UpdaterScreenProgressBar_Color);
            this.UpdaterProgressLineEmptyBrush = new SolidBrush(colors.UpdaterScreenProgressLineEmpty_Color);
            this.UpdaterProgressBackgroundBrush = new SolidBrush(colors.UpdaterScreenProgressBackground_Color);
            this.UpdaterTextBrush = new SolidBrush(colors.UpdaterScreenText_Color);
            // AdvancedNumeric's spin buttons and disabled text; AdvancedTextBox's state label.
            this.Header_VertGradient_Default = new SolidBrush(colors.Button_NumericButton_BackgroundDefaultColor);
            this.Header_VertGradient_Hover = new SolidBrush(colors.Button_NumericButton_BackgroundHoverColor);
            this.Header_VertGradient_Disabled = new SolidBrush(colors.Button_NumericButton_BackgroundDisabledColor);
            this.ArrowFile = new SolidBrush(colors.AdvancedNumeric_ForegroundDisabledColor);
            // ejj and ejl reuse the Input_Border_Ok and Input_Border_Error colors already given to
            // InputBorderOkPen and InputBorderErrorPen. Built here as brushes, the same state
            // colors can fill areas as well as outline them.
            this.ejj = new SolidBrush(colors.Input_Border_Ok_Color);
            this.ejl = new SolidBrush(colors.Input_Border_Error_Color);
            // Where WPF is absent (Mono) only the WPF brushes are left unset.
            try {
                // The exception filter lets only FileNotFoundException and TypeLoadException reach
                // the empty handler. Any other exception propagates and ends ApplyColors with the
                // alert, chart-alert, trading-idea and entitlement objects below still holding
                // their old values. When one of the two is caught, the OnBoarding fields keep what
                // they held before (null on a first call) and the method goes on with the lines
                // below. The failure appears at this call, when the runtime cannot resolve the WPF
                // types in ApplyMediaBrushes, so the try has to enclose the call and not sit
                // inside that method.
                this.ApplyMediaBrushes(colors);
            } catch (System.Exception e) when (e is System.IO.FileNotFoundException || e is System.TypeLoadException) {
            }
            // These are GDI+ objects with no WPF dependency. They come after the WPF step, so they
            // run only once that step has returned or been caught.
            this.AlertImportanceMediumDefaultPen = new Pen(colors.AlertScreen_ImportanceMedium_DefaultColor);
            this.AlertImportanceMediumDefaultBrush = new SolidBrush(colors.AlertScreen_ImportanceMedium_DefaultColor);
            this.AlertImportanceMediumHoverPen = new Pen(colors.AlertScreen_ImportanceMedium_HoverColor);
            this.AlertImportanceMediumHoverBrush = new SolidBrush(colors.AlertScreen_ImportanceMedium_HoverColor);
            this.AlertImportanceHighDefaultPen = new Pen(colors.AlertScreen_ImportanceHigh_DefaultColor);
            this.AlertImportanceHighDefaultBrush = new SolidBrush(colors.AlertScreen_ImportanceHigh_DefaultColor);
            this.AlertImportanceHighHoverPen = new Pen(colors.AlertScreen_ImportanceHigh_HoverColor);
            this.AlertImportanceHighHoverBrush = new SolidBrush(colors.AlertScreen_ImportanceHigh_HoverColor);
            this.AlertImportanceLowDefaultPen = new Pen(colors.AlertScreen_ImportanceLow_DefaultColor);
            this.AlertImportanceLowDefaultBrush = new SolidBrush(colors.AlertScreen_ImportanceLow_DefaultColor);
            this.AlertImportanceLowHoverPen = new Pen(colors.AlertScreen_ImportanceLow_HoverColor);
            this.AlertImportanceLowHoverBrush = new SolidBrush(colors.AlertScreen_ImportanceLow_HoverColor);
            this.AlertImportanceMediumDisabledBrush = new SolidBrush(colors.AlertScreen_ImportanceMedium_DisabledColor);
            this.AlertImportanceHighDisabledBrush = new SolidBrush(colors.AlertScreen_ImportanceHigh_DisabledColor);
            this.AlertImportanceLowDisabledBrush = new SolidBrush(colors.AlertScreen_ImportanceLow_DisabledColor);
            // The chart alert brushes are read from Chart_AlertReneder_ members and are separate
            // from the AlertScreen importance objects above, so recoloring one set leaves the
            // other unchanged.
            this.ChartAlertNormalBrush = new SolidBrush(colors.Chart_AlertReneder_NormalColor);
            this.ChartAlertHoveredBrush = new SolidBrush(colors.Chart_AlertReneder_HoveredColor);
            this.ChartAlertDisabledBrush = new SolidBrush(colors.Chart_AlertReneder_DisabledColor);
            this.OptionMasterCalculatorSeparatorPen = new Pen(colors.OptionMasterCalculatorSeparatorColor);
            // The four expiration circles for day, hour, minute and second each read their own
            // TradingIdeas_ExpirationDateLabel_ member.
            this.TradingIdeasExpirationDayCircleBrush = new SolidBrush(colors.TradingIdeas_ExpirationDateLabel_DayCircle_Color);
            this.TradingIdeasExpirationHourCircleBrush = new SolidBrush(colors.TradingIdeas_ExpirationDateLabel_HourCircle_Color);
            this.TradingIdeasExpirationMinuteCircleBrush = new SolidBrush(colors.TradingIdeas_ExpirationDateLabel_MinuteCircle_Color);
            this.TradingIdeasExpirationSecondCircleBrush = new SolidBrush(colors.TradingIdeas_ExpirationDateLabel_SecondCircle_Color);
            this.TradingIdeaLifeTimeForeBrush = new SolidBrush(colors.TradingIdeas_TradingIdeaControl_LifeTimeForeColor);
            this.TradingIdeaLifeTimeExpiredBrush = new SolidBrush(colors.TradingIdeas_TradingIdeaControl_LifeTimeExpiredColor);
            // Each palette member feeds the brush for the same instrument and state. The palette
            // names use upper-case abbreviations (CFD, CRY, ETF, PFL, SB) where the properties use
            // Cfd, Cry, Etf, Pfl and Sb, which matters when searching for where a color comes
            // from.
            this.TradingIdeaCarouselBondHoveredBrush = new SolidBrush(colors.TradingIdeaCarouselBondHoveredColor);
            this.TradingIdeaCarouselBondDefaultBrush = new SolidBrush(colors.TradingIdeaCarouselBondDefaultColor);
            this.TradingIdeaCarouselCfdHoveredBrush = new SolidBrush(colors.TradingIdeaCarouselCFDHoveredColor);
            this.TradingIdeaCarouselCfdDefaultBrush = new SolidBrush(colors.TradingIdeaCarouselCFDDefaultColor);
            this.TradingIdeaCarouselCryHoveredBrush = new SolidBrush(colors.TradingIdeaCarouselCRYHoveredColor);
            this.TradingIdeaCarouselCryDefaultBrush = new SolidBrush(colors.TradingIdeaCarouselCRYDefaultColor);
            this.TradingIdeaCarouselEquitiesHoveredBrush = new SolidBrush(colors.TradingIdeaCarouselEquitiesHoveredColor);
            this.TradingIdeaCarouselEquitiesDefaultBrush = new SolidBrush(colors.TradingIdeaCarouselEquitiesDefaultColor);
            this.TradingIdeaCarouselEtfHoveredBrush = new SolidBrush(colors.TradingIdeaCarouselETFHoveredColor);
            this.TradingIdeaCarouselEtfDefaultBrush = new SolidBrush(colors.TradingIdeaCarouselETFDefaultColor);
            this.TradingIdeaCarouselFuturesHoveredBrush = new SolidBrush(colors.TradingIdeaCarouselFuturesHoveredColor);
            this.TradingIdeaCarouselFuturesDefaultBrush = new SolidBrush(colors.TradingIdeaCarouselFuturesDefaultColor);
            this.TradingIdeaCarouselForwardHoveredBrush = new SolidBrush(colors.TradingIdeaCarouselForwardHoveredColor);
            this.TradingIdeaCarouselForwardDefaultBrush = new SolidBrush(colors.TradingIdeaCarouselForwardDefaultColor);
            this.TradingIdeaCarouselForexHoveredBrush = new SolidBrush(colors.TradingIdeaCarouselForexHoveredColor);
            this.TradingIdeaCarouselForexDefaultBrush = new SolidBrush(colors.TradingIdeaCarouselForexDefaultColor);
            this.TradingIdeaCarouselIndicesHoveredBrush = new SolidBrush(colors.TradingIdeaCarouselIndicesHoveredColor);
            this.TradingIdeaCarouselIndicesDefaultBrush = new SolidBrush(colors.TradingIdeaCarouselIndicesDefaultColor);
            this.TradingIdeaCarouselOptionsHoveredBrush = new SolidBrush(colors.TradingIdeaCarouselOptionsHoveredColor);
            this.TradingIdeaCarouselOptionsDefaultBrush = new SolidBrush(colors.TradingIdeaCarouselOptionsDefaultColor);
            this.TradingIdeaCarouselPflHoveredBrush = new SolidBrush(colors.TradingIdeaCarouselPFLHoveredColor);
            this.TradingIdeaCarouselPflDefaultBrush = new SolidBrush(colors.TradingIdeaCarouselPFLDefaultColor);
            this.TradingIdeaCarouselSbHoveredBrush = new SolidBrush(colors.TradingIdeaCarouselSBHoveredColor);
            this.TradingIdeaCarouselSbDefaultBrush = new SolidBrush(colors.TradingIdeaCarouselSBDefaultColor);
            this.TradingIdeaCarouselSpotHoveredBrush = new SolidBrush(colors.TradingIdeaCarouselSpotHoveredColor);
            this.TradingIdeaCarouselSpotDefaultBrush = new SolidBrush(colors.TradingIdeaCarouselSpotDefaultColor);
            this.TradingIdeaCarouselTBillHoveredBrush = new SolidBrush(colors.TradingIdeaCarouselTBillHoveredColor);
            this.TradingIdeaCarouselTBillDefaultBrush = new SolidBrush(colors.TradingIdeaCarouselTBillDefaultColor);
            this.TradingIdeaCarouselCorporateHoveredBrush = new SolidBrush(colors.TradingIdeaCarouselCorporateHoveredColor);
            this.TradingIdeaCarouselCorporateDefaultBrush = new SolidBrush(colors.TradingIdeaCarouselCorporateDefaultColor);
            this.TradingIdeasCarouselDefaultForeBrush = new SolidBrush(colors.TradingIdeasCarouselDefaultForeColor);
            this.TradingIdeasCarouselHoveredForeBrush = new SolidBrush(colors.TradingIdeasCarouselHoveredForeColor);
            // The two carousel fore pens reuse the colors just given to the carousel fore brushes,
            // so after ApplyColors the pen and brush of each state match.
            this.TradingIdeasCarouselHoveredForePen = new Pen(colors.TradingIdeasCarouselHoveredForeColor);
            this.TradingIdeasCarouselDefaultForePen = new Pen(colors.TradingIdeasCarouselDefaultForeColor);
            this.EntitlementProgressBarFilledBrush = new SolidBrush(colors.EntitlementProgressBarFilledColor);
            // Pen(Brush) needs the brush assigned on the line above. With the two lines swapped,
            // the getter would hand over the previous brush, or null on a first call, which the
            // Pen constructor rejects with ArgumentNullException. The resulting pen is one unit
            // wide.
            this.EntitlementProgressBarFilledPen = new Pen(this.EntitlementProgressBarFilledBrush);
            this.EntitlementProgressBarUnselectedBorderBrush = new SolidBrush(colors.EntitlementProgressBarUnselectedBorderColor);
            // The same order rule as the filled pen: the unselected border brush must be assigned
            // before this pen is built from it.
            this.EntitlementProgressBarUnselectedBorderPen = new Pen(this.EntitlementProgressBarUnselectedBorderBrush);
            // loggedUserBrush is the only object here built from AccountLookupLoggedColor.
            // notOwnerUserBrush has the same color as AccountLookupNotOwnerBrush, and
            // separatorBrush the same color as ToolStripSeparatorPen, each as a separate object.
            // These are the last steps, so an exception earlier in the method leaves them
            // unchanged.
            this.loggedUserBrush = new SolidBrush(colors.AccountLookupLoggedColor);
            this.notOwnerUserBrush = new SolidBrush(colors.AccountLookupNotOwnerColor);
            this.separatorBrush = new SolidBrush(colors.ToolStripSeparatorColor);
        }

        /// <summary>
        /// The WPF brushes are built in a method of their own: a method that names a WPF type fails
        /// as a whole where WPF is absent (Mono).
        /// </summary>
        private void ApplyMediaBrushes(com.TalnoNor.Trading.ThemeColors colors) {
            // SolidColorBrush's only constructor that takes a color expects a
            // System.Windows.Media.Color, so these nine palette members are WPF colors, unlike the
            // System.Drawing colors used by ApplyColors. The brushes are not frozen, so WPF ties
            // each one to the thread that ran ApplyColors, and using one from another thread
            // throws InvalidOperationException.
            this.OnBoardingBackDefaultBrush = new System.Windows.Media.SolidColorBrush(colors.OnBoardingBackDefaultColor);
            this.OnBoardingButtonBackHoverBrush = new System.Windows.Media.SolidColorBrush(colors.OnBoardingButtonBackHoverColor);
            // The assignment order here differs from the field order, and nothing depends on it.
            this.OnBoardingButtonTextDefaultBrush = new System.Windows.Media.SolidColorBrush(colors.OnBoardingButtonTextDefaultColor);
            this.OnBoardingCloseButtonBackHoverBrush = new System.Windows.Media.SolidColorBrush(colors.OnBoardingCloseButtonBackHoverColor);
            this.OnBoardingStartButtonHoverBrush = new System.Windows.Media.SolidColorBrush(colors.OnBoardingStartButtonHoverColor);
            this.OnBoardingPagingPointBrush = new System.Windows.Media.SolidColorBrush(colors.OnBoardingPagingPointDefaultColor);
            this.OnBoardingButtonBackDefaultBrush = new System.Windows.Media.SolidColorBrush(colors.OnBoardingButtonBackDefaultColor);
            // The header and text brushes read OnBoardinHeaderColor and OnBoardinTextColor,
            // spelled as they stand. The paging point brush reads
            // OnBoardingPagingPointDefaultColor.
            this.OnBoardingHeaderBrush = new System.Windows.Media.SolidColorBrush(colors.OnBoardinHeaderColor);
            this.OnBoardingTextBrush = new System.Windows.Media.SolidColorBrush(colors.OnBoardinTextColor);
        }
    }
}
