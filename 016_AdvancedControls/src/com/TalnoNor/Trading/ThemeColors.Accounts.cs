using System.Drawing;

namespace com.TalnoNor.Trading;

/// <summary>
/// Slots of the side panels, the live-stream and trading-idea cards and the account-type badges that no
/// theme sets. Until a theme sets one, a slot with a neighbour reads it: the side panels' background is
/// the collapsible panels' one, the live-stream card's texts are the live-stream link's text, the idea
/// card's background is the idea list's, the analyst and client carousels are the carousel and the
/// client panel, the account widget's texts are its item text, the numeric combo's buttons are the numeric
/// buttons. The account-type badge colours have no neighbour and stand as plain slots.
/// </summary>
public partial class ThemeColors
{
    private Color? _alertsManagerPanel_BackColor;
    public Color AlertsManagerPanel_BackColor { get => _alertsManagerPanel_BackColor ?? CollapsiblePanel_BackColor; set => _alertsManagerPanel_BackColor = value; }

    private Color? _liveStream_StartTimeForegroundColor;
    public Color LiveStream_StartTimeForegroundColor { get => _liveStream_StartTimeForegroundColor ?? AccountDetailsWidget_LiveStreamForegroundDefaultColor; set => _liveStream_StartTimeForegroundColor = value; }

    private Color? _liveStream_TitleForegroundColor;
    public Color LiveStream_TitleForegroundColor { get => _liveStream_TitleForegroundColor ?? AccountDetailsWidget_LiveStreamForegroundDefaultColor; set => _liveStream_TitleForegroundColor = value; }

    private Color? _liveStream_ChannelNameForegroundColor;
    public Color LiveStream_ChannelNameForegroundColor { get => _liveStream_ChannelNameForegroundColor ?? AccountDetailsWidget_LiveStreamForegroundDefaultColor; set => _liveStream_ChannelNameForegroundColor = value; }

    private Color? _tradingIdeas_TradingIdeaControl_BackgroundColor;
    public Color TradingIdeas_TradingIdeaControl_BackgroundColor { get => _tradingIdeas_TradingIdeaControl_BackgroundColor ?? TradingIdeasListControl_BackColor; set => _tradingIdeas_TradingIdeaControl_BackgroundColor = value; }

    private Color? _tradingIdeasCarouselBackColor_Analyst;
    public Color TradingIdeasCarouselBackColor_Analyst { get => _tradingIdeasCarouselBackColor_Analyst ?? TradingIdeasCarouselBackColor; set => _tradingIdeasCarouselBackColor_Analyst = value; }

    private Color? _tradingIdeasCarouselBackColor_Client;
    public Color TradingIdeasCarouselBackColor_Client { get => _tradingIdeasCarouselBackColor_Client ?? TradingIdeas_ClientBackColor; set => _tradingIdeasCarouselBackColor_Client = value; }

    private Color? _accountDetailsWidget_AccountForegroundColor;
    public Color AccountDetailsWidget_AccountForegroundColor { get => _accountDetailsWidget_AccountForegroundColor ?? AccountDetailsWidget_ItemForegroundColor; set => _accountDetailsWidget_AccountForegroundColor = value; }

    // The numeric combo's buttons are numeric buttons.
    private Color? _button_NumericComboCtrl_BackgroundHoverColor;
    public Color Button_NumericComboCtrl_BackgroundHoverColor { get => _button_NumericComboCtrl_BackgroundHoverColor ?? Button_NumericButton_BackgroundHoverColor; set => _button_NumericComboCtrl_BackgroundHoverColor = value; }

    private Color? _accountDetailsWidget_ForegroundColor;
    public Color AccountDetailsWidget_ForegroundColor { get => _accountDetailsWidget_ForegroundColor ?? AccountDetailsWidget_ItemForegroundColor; set => _accountDetailsWidget_ForegroundColor = value; }

    public Color AccountDetailsWidget_DemoColor { get; set; }

    public Color AccountDetailsWidget_LiveColor { get; set; }

    public Color AccountDetailsWidget_ContestColor { get; set; }

    public Color AccountDetailsWidget_ChallengeColor { get; set; }

    public Color AccountDetailsWidget_FundedColor { get; set; }

    private Color? _accountDetailsWidget_AccountTypeForegroundColor;
    public Color AccountDetailsWidget_AccountTypeForegroundColor { get => _accountDetailsWidget_AccountTypeForegroundColor ?? AccountDetailsWidget_ItemForegroundColor; set => _accountDetailsWidget_AccountTypeForegroundColor = value; }

    // The market consensus tables' selected row, which no theme sets: its text in the table header's text colour
    // and its back colour the tables' selection colour.
    private Color? _marketConsensusPanel_Table_HeaderTextColor;
    public Color MarketConsensusPanel_Table_HeaderTextColor { get => _marketConsensusPanel_Table_HeaderTextColor ?? TableHeaderForeColor; set => _marketConsensusPanel_Table_HeaderTextColor = value; }

    private Color? _marketConsensusPanel_Table_SelectedBackColor;
    public Color MarketConsensusPanel_Table_SelectedBackColor { get => _marketConsensusPanel_Table_SelectedBackColor ?? TableSelectionBackColor; set => _marketConsensusPanel_Table_SelectedBackColor = value; }

    // The market consensus rows' percentage bars, which cycle through ten fill colours row by row, and the rows' name
    // and percent text. No theme sets them: the bars take the trading ideas' ten instrument-type colours (a palette
    // each theme already has), the texts the table's text colour.
    private Color? _marketConsensusItem_FillPercentage_Color1;
    public Color MarketConsensusItem_FillPercentage_Color1 { get => _marketConsensusItem_FillPercentage_Color1 ?? TradingIdeaCarouselForexDefaultColor; set => _marketConsensusItem_FillPercentage_Color1 = value; }
    private Color? _marketConsensusItem_FillPercentage_Color2;
    public Color MarketConsensusItem_FillPercentage_Color2 { get => _marketConsensusItem_FillPercentage_Color2 ?? TradingIdeaCarouselEquitiesDefaultColor; set => _marketConsensusItem_FillPercentage_Color2 = value; }
    private Color? _marketConsensusItem_FillPercentage_Color3;
    public Color MarketConsensusItem_FillPercentage_Color3 { get => _marketConsensusItem_FillPercentage_Color3 ?? TradingIdeaCarouselFuturesDefaultColor; set => _marketConsensusItem_FillPercentage_Color3 = value; }
    private Color? _marketConsensusItem_FillPercentage_Color4;
    public Color MarketConsensusItem_FillPercentage_Color4 { get => _marketConsensusItem_FillPercentage_Color4 ?? TradingIdeaCarouselOptionsDefaultColor; set => _marketConsensusItem_FillPercentage_Color4 = value; }
    private Color? _marketConsensusItem_FillPercentage_Color5;
    public Color MarketConsensusItem_FillPercentage_Color5 { get => _marketConsensusItem_FillPercentage_Color5 ?? TradingIdeaCarouselIndicesDefaultColor; set => _marketConsensusItem_FillPercentage_Color5 = value; }
    private Color? _marketConsensusItem_FillPercentage_Color6;
    public Color MarketConsensusItem_FillPercentage_Color6 { get => _marketConsensusItem_FillPercentage_Color6 ?? TradingIdeaCarouselBondDefaultColor; set => _marketConsensusItem_FillPercentage_Color6 = value; }
    private Color? _marketConsensusItem_FillPercentage_Color7;
    public Color MarketConsensusItem_FillPercentage_Color7 { get => _marketConsensusItem_FillPercentage_Color7 ?? TradingIdeaCarouselCRYDefaultColor; set => _marketConsensusItem_FillPercentage_Color7 = value; }
    private Color? _marketConsensusItem_FillPercentage_Color8;
    public Color MarketConsensusItem_FillPercentage_Color8 { get => _marketConsensusItem_FillPercentage_Color8 ?? TradingIdeaCarouselForwardDefaultColor; set => _marketConsensusItem_FillPercentage_Color8 = value; }
    private Color? _marketConsensusItem_FillPercentage_Color9;
    public Color MarketConsensusItem_FillPercentage_Color9 { get => _marketConsensusItem_FillPercentage_Color9 ?? TradingIdeaCarouselETFDefaultColor; set => _marketConsensusItem_FillPercentage_Color9 = value; }
    private Color? _marketConsensusItem_FillPercentage_Color10;
    public Color MarketConsensusItem_FillPercentage_Color10 { get => _marketConsensusItem_FillPercentage_Color10 ?? TradingIdeaCarouselPFLDefaultColor; set => _marketConsensusItem_FillPercentage_Color10 = value; }
    private Color? _marketConsensusItem_NameForeColor;
    public Color MarketConsensusItem_NameForeColor { get => _marketConsensusItem_NameForeColor ?? TableForeColor; set => _marketConsensusItem_NameForeColor = value; }
    private Color? _marketConsensusItem_PercentForeColor;
    public Color MarketConsensusItem_PercentForeColor { get => _marketConsensusItem_PercentForeColor ?? TableForeColor; set => _marketConsensusItem_PercentForeColor = value; }
}
