/*
 * Holds one theme's palette as a colour property per UI slot and converts its named part to and
 * from XML. A slot reaches XML only through its DisplayNameAttribute. ToXml walks the BaseColor
 * values and, for each, writes the colour of the first property whose display name equals that
 * value's name. FromXml reads every color element and assigns it to every property with that
 * display name, so one entry recolours a whole group. Slots typed System.Windows.Media.Color keep
 * their values in a private dictionary keyed by property name, and the bitmap, icon, cursor and
 * font members forward each request to ThemeManager.
 */
using System.Xml;
using System.Linq;
using System.Drawing;
using System.Reflection;
using System;
using static System.Convert;
using System.ComponentModel;

namespace com.TalnoNor.Trading;

using Themes;

[Obfuscation(ApplyToMembers = true, Exclude = true)]
public partial class ThemeColors
{
    /// <summary>
    /// Has no DisplayNameAttribute, so GetObjectName returns null for it, and neither ToXml nor
    /// FromXml can read or write it; only direct assignment sets it. Neither XML method reads the
    /// WPFColor marker. The property is still a System.Drawing.Color, not the WPF colour struct
    /// used by the dictionary-backed slots further down, so it behaves like any plain auto-property
    /// here.
    /// </summary>
    [WPFColor]
    public Color AboutScreenInfoForegroundColor { get; set; }

    /// <summary>
    /// Until something assigns it, this auto-property holds default(Color), which equals
    /// Color.Empty with IsEmpty true and an alpha of zero. A control that paints with a slot nobody
    /// has set therefore draws nothing visible rather than failing, and that holds for every
    /// unkeyed slot in this class that startup code skips.
    /// </summary>
    [WPFColor]
    public Color AboutScreenInfoBackgroundColor { get; set; }

    /// <summary>
    /// Begins a long run of unkeyed account widget slots. FromXml first discards color elements
    /// whose name is missing or empty. It then keeps properties where GetObjectName(c) == name, and
    /// a property whose display name is null can never equal a non-empty name. Such a slot keeps
    /// whatever code last assigned. Renaming the property changes nothing in the XML; only adding a
    /// DisplayName ties it to theme files.
    /// </summary>
    public Color AccountDetailsWidget_AlertsBackgroundCounterColor { get; set; }

    public Color AccountDetailsWidget_AlertsForegroundCounterColor { get; set; }

    public Color AccountDetailsWidget_LiveStreamBackgroundColor { get; set; }

    public Color AccountDetailsWidget_LiveStreamForegroundDefaultColor { get; set; }

    public Color AccountDetailsWidget_LiveStreamForegroundHoverColor { get; set; }

    public Color AccountDetailsWidgetDragWindow_BackgroundColor { get; set; }

    public Color AccountDetailsWidgetDragWindow_BorderColor { get; set; }

    /// <summary>
    /// The first slot keyed SecondaryColor. FromXml copies a color element of that name into this
    /// hover background and into the other SecondaryColor slots, such as App_DockedTab,
    /// Chart_TimeScaleBackColor, DropdownMenu_MainMenuActiveItemBackColor,
    /// TableHoveredBackgroundColor and Tabs_WorkspaceTabItemDefaultColor. Assigning this property
    /// alone in code breaks that grouping only until the next FromXml overwrites it. The hover
    /// border slot next to it is unkeyed, so the border keeps its own value.
    /// </summary>
    [DisplayName("SecondaryColor")]
    public Color AccountDetailsWidget_HoverBackColor { get; set; }

    public Color AccountDetailsWidget_HoverBorderColor { get; set; }

    public Color AccountDetailsWidget_ButtonHoverBackColor { get; set; }

    public Color AccountDetailsWidget_ButtonHoverBorderColor { get; set; }

    public Color AccountDetailsWidget_ItemForegroundColor { get; set; }

    public Color AccountDetailsWidget_SelectedItem_DefaultRow_ForegroundColor { get; set; }

    public Color AccountDetailsWidget_SelectedItem_SelectedRow_ForegroundColor { get; set; }

    public Color AccountGroupBackColor { get; set; }

    public Color AccountItem_SeparatorColor { get; set; }

    public Color AccountItemLabelColor { get; set; }

    public Color AccountItemValueColor { get; set; }

    public Color AccountNameColor { get; set; }

    public Color AccountLookupFoundNodeColor { get; set; }

    public Color AccountLookupNotOwnerColor { get; set; }

    public Color AccountLookupLoggedColor { get; set; }

    /// <summary>
    /// The display name, not the property name, links this slot to theme XML. Take &lt;color
    /// name="PrimaryColor" color="#20242A" opacity="1.00"/&gt;. ColorTranslator.FromHtml yields
    /// R=0x20, G=0x24, B=0x2A, the alpha is 1.00 × 255 = 255, and FromXml assigns that one Color to
    /// every PrimaryColor property. That covers panel, tab, table and window backgrounds as well as
    /// this crosshair data colour. The other four crosshair slots beside it are unkeyed, so only
    /// this one follows the palette.
    /// </summary>
    [DisplayName("PrimaryColor")]
    public Color AccountPerformance_AdvancedCroshHairAdditionalDataColor { get; set; }

    public Color AccountPerformance_AdvancedCroshHairBackColor { get; set; }

    public Color AccountPerformance_AdvancedCroshHairDataNegativeColor { get; set; }

    public Color AccountPerformance_AdvancedCroshHairDataPositiveColor { get; set; }

    public Color AccountPerformance_AdvancedCroshHairLabelsColor { get; set; }

    /// <summary>
    /// Gross and net aggregate P/L each get a positive and a negative slot, and the zero line has a
    /// slot of its own. None of the five is keyed, so a theme file cannot change them and they show
    /// whatever code assigns, independent of the PrimaryColor or SellColor entries that recolour
    /// other chart parts.
    /// </summary>
    public Color AccountPerformance_AgregatePlChartGrossNegative { get; set; }

    public Color AccountPerformance_AgregatePlChartGrossPositive { get; set; }

    public Color AccountPerformance_AgregatePlChartNetNegative { get; set; }

    public Color AccountPerformance_AgregatePlChartNetPositive { get; set; }

    public Color AccountPerformance_AgregatePlChartZeroLineColor { get; set; }

    public Color AccountPerformance_ChartHaloPenColor { get; set; }

    public Color AccountPerformance_ChartPointColor { get; set; }

    /// <summary>
    /// The collapsed panel background and the container background both take PrimaryColor on load,
    /// so they always match after FromXml. The cumulative P/L chart back, grid and scale colours
    /// that follow are unkeyed and do not move with the palette. A maintainer expecting the whole
    /// performance screen to follow PrimaryColor has to set those chart slots in code.
    /// </summary>
    [DisplayName("PrimaryColor")]
    public Color AccountPerformance_CollapsedPanelBackColor { get; set; }

    [DisplayName("PrimaryColor")]
    public Color AccountPerformance_ContainerBackColor { get; set; }

    public Color AccountPerformance_CumulativePlChartBackColor { get; set; }

    public Color AccountPerformance_CumulativePlChartGridColor { get; set; }

    public Color AccountPerformance_CumulativePlChartScaleBackColor { get; set; }

    public Color AccountPerformance_CumulativePlChartScaleTextColor { get; set; }

    public Color AccountPerformance_DrawDownsAbsoluteLabelColor { get; set; }

    public Color AccountPerformance_DrawDownsAbsoluteValueColor { get; set; }

    /// <summary>
    /// Of the four average drawdown slots, the label, line and value slots share
    /// SecondaryFontColor. AccountPerformance_DrawDownsAverageValuePercentColor has no key. Loading
    /// theme XML therefore recolours three of the four in lockstep and leaves the percent text as
    /// code set it. The three keyed slots cannot differ after a load, whatever distinct values they
    /// held before.
    /// </summary>
    [DisplayName("SecondaryFontColor")]
    public Color AccountPerformance_DrawDownsAverageLabelColor { get; set; }

    [DisplayName("SecondaryFontColor")]
    public Color AccountPerformance_DrawDownsAverageLineColor { get; set; }

    [DisplayName("SecondaryFontColor")]
    public Color AccountPerformance_DrawDownsAverageValueColor { get; set; }

    public Color AccountPerformance_DrawDownsAverageValuePercentColor { get; set; }

    public Color AccountPerformance_DrawDownsMaximalLabelColor { get; set; }

    public Color AccountPerformance_DrawDownsMaximalLineColor { get; set; }

    /// <summary>
    /// Among the maximal drawdown slots only this value colour carries SecondaryFontColor. The
    /// maximal label, line and percent slots stay unkeyed. This differs from the average group
    /// above, where the label and line are keyed too, so the two drawdown groups react differently
    /// to the same theme file.
    /// </summary>
    [DisplayName("SecondaryFontColor")]
    public Color AccountPerformance_DrawDownsMaximalValueColor { get; set; }

    public Color AccountPerformance_DrawDownsMaximalValuePercentColor { get; set; }

    public Color AccountPerformance_Table_BluePositiveColor { get; set; }

    public Color AccountPerformance_Table_LossColor { get; set; }

    public Color AccountPerformance_Table_WinColor { get; set; }

    public Color AccountPerformance_TradePopulationLegendFontColor { get; set; }

    public Color AccountPerformance_TradePopulationLegendSelectedFontColor { get; set; }

    /// <summary>
    /// The 21 trade population series slots are declared in text order: 1, 10 through 19, 2, 20, 21
    /// and then 3 through 9. Declaration order is therefore not numeric order. None of them is
    /// keyed, so theme XML never touches any series colour, and code that picks a slot by its
    /// numeric suffix must name the property rather than rely on position in the class.
    /// </summary>
    public Color AccountPerformance_TradePopulationSerieColor1 { get; set; }

    public Color AccountPerformance_TradePopulationSerieColor10 { get; set; }

    public Color AccountPerformance_TradePopulationSerieColor11 { get; set; }

    public Color AccountPerformance_TradePopulationSerieColor12 { get; set; }

    public Color AccountPerformance_TradePopulationSerieColor13 { get; set; }

    public Color AccountPerformance_TradePopulationSerieColor14 { get; set; }

    public Color AccountPerformance_TradePopulationSerieColor15 { get; set; }

    public Color AccountPerformance_TradePopulationSerieColor16 { get; set; }

    public Color AccountPerformance_TradePopulationSerieColor17 { get; set; }

    public Color AccountPerformance_TradePopulationSerieColor18 { get; set; }

    public Color AccountPerformance_TradePopulationSerieColor19 { get; set; }

    public Color AccountPerformance_TradePopulationSerieColor2 { get; set; }

    public Color AccountPerformance_TradePopulationSerieColor20 { get; set; }

    public Color AccountPerformance_TradePopulationSerieColor21 { get; set; }

    public Color AccountPerformance_TradePopulationSerieColor3 { get; set; }

    public Color AccountPerformance_TradePopulationSerieColor4 { get; set; }

    public Color AccountPerformance_TradePopulationSerieColor5 { get; set; }

    public Color AccountPerformance_TradePopulationSerieColor6 { get; set; }

    public Color AccountPerformance_TradePopulationSerieColor7 { get; set; }

    public Color AccountPerformance_TradePopulationSerieColor8 { get; set; }

    public Color AccountPerformance_TradePopulationSerieColor9 { get; set; }

    /// <summary>
    /// The add-metrics screen and control backgrounds both take PrimaryColor, while
    /// AddMetricsControl_SelectedBackColor is unkeyed. After a load the selected background is the
    /// only one of the three that can still differ from the rest.
    /// </summary>
    [DisplayName("PrimaryColor")]
    public Color AddMetricsScreen_BackColor { get; set; }

    [DisplayName("PrimaryColor")]
    public Color AddMetricsControl_BackColor { get; set; }

    public Color AddMetricsControl_SelectedBackColor { get; set; }

    /// <summary>
    /// Unkeyed, so theme XML leaves the active link colour alone. LinkColor further down carries
    /// SelectColor and does change on load. A theme file can therefore move the normal link colour
    /// without moving the active one, and the two can end up with any relation to each other.
    /// </summary>
    [WPFColor]
    public Color ActiveLinkColor { get; set; }

    public Color AdvancedChartOE_SeparatorTopColor { get; set; }

    public Color AdvancedColorDialog_Pen_HoverColor { get; set; }

    public Color AdvancedComboBox_EnabledButton_TextColor { get; set; }

    [DisplayName("PrimaryColor")]
    public Color AdvancedMenuStrip_BackColor { get; set; }

    /// <summary>
    /// Both MonthCalendar_Panel_BackColor and MonthCalendar_BackColor take PrimaryColor, while the
    /// label back and fore colours between them are unkeyed. MonthCalendar_Back, declared much
    /// further down under a similar name, is a separate unkeyed property. Setting one of these
    /// calendar backgrounds does not affect the other.
    /// </summary>
    [DisplayName("PrimaryColor")]
    public Color MonthCalendar_Panel_BackColor { get; set; }

    public Color MonthCalendar_Label_BackColor { get; set; }

    public Color MonthCalendar_Label_ForeColor { get; set; }

    [DisplayName("PrimaryColor")]
    public Color MonthCalendar_BackColor { get; set; }

    public Color AdvancedNumeric_BackgroundDisabledColor { get; set; }

    public Color AdvancedNumeric_ForegroundDisabledColor { get; set; }

    public Color AdvancedSwitcher_CheckedForegroundColor { get; set; }

    public Color AdvancedSwitcher_UncheckedForegroundColor { get; set; }

    public Color AdvancedSymbolLookupNew_DropDownItem_ForegroundDefaultColor { get; set; }

    public Color AdvancedSymbolLookupNew_DropDownItem_ForegroundHoverColor { get; set; }

    [DisplayName("PrimaryColor")]
    public Color AdvancedSymbolLookupNew_DropDownItem_BackColor { get; set; }

    public Color AdvancedSymbolLookupNew_DropDownItem_Hover_BackColor { get; set; }

    public Color AdvancedSymbolLookupNew_DropDownItem_BorderHoverColor { get; set; }

    public Color AdvancedSymbolLookupNew_DescriptionForegroundColor { get; set; }

    public Color AdvancedSymbolLookupNew_ExchangeForegroundColor { get; set; }

    public Color AdvancedTabStrip_ForeColor { get; set; }

    /// <summary>
    /// The first SelectColor slot. The same key also drives toolbar hover and pressed fills, input
    /// and text box hover borders, table selection backgrounds and several link and progress
    /// colours. Here it colours the active tool strip item's text. FromXml gives all of them one
    /// value, so this text always matches those fills after a load.
    /// </summary>
    [DisplayName("SelectColor")]
    public Color AdvancedToolStrip_ActiveItem_TextColor { get; set; }

    [DisplayName("PrimaryColor")]
    public Color AdvancedToolStrip_BackColor { get; set; }

    public Color AdvancedToolStrip_BorderColor { get; set; }

    /// <summary>
    /// The drop-down item's active and normal text, and the plain item text, all take
    /// SecondaryFontColor. After FromXml an active drop-down item cannot be told apart by text
    /// colour alone. The visible difference comes from AdvancedToolStrip_ActiveItem_TextColor,
    /// which is keyed SelectColor, and from any background change.
    /// </summary>
    [DisplayName("SecondaryFontColor")]
    public Color AdvancedToolStrip_DropDownItem_ActiveTextColor { get; set; }

    [DisplayName("SecondaryFontColor")]
    public Color AdvancedToolStrip_DropDownItem_TextColor { get; set; }

    [DisplayName("SecondaryFontColor")]
    public Color AdvancedToolStrip_Item_TextColor { get; set; }

    [DisplayName("PrimaryColor")]
    public Color AdvancedToolStrip_OverflowButton_BackColor { get; set; }

    /// <summary>
    /// The first PrimaryFontColor slot; here it colours a tooltip header's text shadow. The header
    /// and main text colours that follow are unkeyed. After a load only the shadow tracks the
    /// palette, and the texts keep their assigned colours.
    /// </summary>
    [DisplayName("PrimaryFontColor")]
    public Color AdvancedToolTipInfo_Header_TextShadowColor { get; set; }

    public Color AdvancedToolTipInfo_Label_HeaderTextColor { get; set; }

    public Color AdvancedToolTipInfo_Label_MainTextColor { get; set; }

    [DisplayName("PrimaryColor")]
    public Color ObbemexTraderForm_BackColor { get; set; }

    public Color ObbemexTraderForm_BorderDescription_OuterColor { get; set; }

    [DisplayName("PrimaryColor")]
    public Color ObbemexTraderForm_StatusPanel_BackColor { get; set; }

    public Color ObbemexTraderForm_StatusPanel_BottomBorderDescription_OuterColor { get; set; }

    /// <summary>
    /// The nine alert importance slots cover three levels (high, low, medium) by three states
    /// (default, disabled, hover). All are unkeyed, so theme XML has no effect on them; each of the
    /// nine has to be set on its own.
    /// </summary>
    public Color AlertScreen_ImportanceHigh_DefaultColor { get; set; }

    public Color AlertScreen_ImportanceHigh_DisabledColor { get; set; }

    public Color AlertScreen_ImportanceHigh_HoverColor { get; set; }

    public Color AlertScreen_ImportanceLow_DefaultColor { get; set; }

    public Color AlertScreen_ImportanceLow_DisabledColor { get; set; }

    public Color AlertScreen_ImportanceLow_HoverColor { get; set; }

    public Color AlertScreen_ImportanceMedium_DefaultColor { get; set; }

    public Color AlertScreen_ImportanceMedium_DisabledColor { get; set; }

    public Color AlertScreen_ImportanceMedium_HoverColor { get; set; }

    public Color AlgoNewDictionary_ArgumentDescriptionTextColor { get; set; }

    public Color AlgoNewDictionary_HeaderTypeNameColor { get; set; }

    public Color AlgoNewDictionary_MonoBlockBackgroudColor { get; set; }

    public Color AlgoNewDictionary_PanelHeaderBorderColor { get; set; }

    /// <summary>
    /// The first PrimaryDarkColor slot, here used for panel text, while the subheader that follows
    /// is keyed PrimaryColor. The argument description, header type name, mono block and header
    /// border slots before it are unkeyed.
    /// </summary>
    [DisplayName("PrimaryDarkColor")]
    public Color AlgoNewDictionary_PanelTextColor { get; set; }

    [DisplayName("PrimaryColor")]
    public Color AlgoNewDictionary_SubheaderColor { get; set; }

    /// <summary>
    /// Of the 14 syntax highlight slots only AlgoNewDictionary_SyntaxHighlight_Default is keyed, as
    /// PrimaryColor. Comment, keyword, string, namespace and the other token colours are unkeyed
    /// and unaffected by theme XML. After a load the default token colour equals every PrimaryColor
    /// background.
    /// </summary>
    public Color AlgoNewDictionary_SyntaxHighlight_Comment { get; set; }

    [DisplayName("PrimaryColor")]
    public Color AlgoNewDictionary_SyntaxHighlight_Default { get; set; }

    public Color AlgoNewDictionary_SyntaxHighlight_Keyword { get; set; }

    public Color AlgoNewDictionary_SyntaxHighlight_MethodParameter { get; set; }

    public Color AlgoNewDictionary_SyntaxHighlight_Modifier { get; set; }

    public Color AlgoNewDictionary_SyntaxHighlight_MultiLineComment { get; set; }

    public Color AlgoNewDictionary_SyntaxHighlight_Namespace { get; set; }

    public Color AlgoNewDictionary_SyntaxHighlight_Operator { get; set; }

    public Color AlgoNewDictionary_SyntaxHighlight_PreprocessorDirective { get; set; }

    public Color AlgoNewDictionary_SyntaxHighlight_ReferenceType { get; set; }

    public Color AlgoNewDictionary_SyntaxHighlight_Statement { get; set; }

    public Color AlgoNewDictionary_SyntaxHighlight_String { get; set; }

    public Color AlgoNewDictionary_SyntaxHighlight_ValueType { get; set; }

    public Color AlgoNewDictionary_SyntaxHighlight_VerbatimString { get; set; }

    /// <summary>
    /// App_BackgroundColor and App_WorkspaceForm_BackgroundColor are unkeyed, whereas
    /// AppWindow_BackgroundColor further down takes PrimaryColor. Similar names do not imply the
    /// same XML behaviour; only the attribute decides.
    /// </summary>
    public Color App_BackgroundColor { get; set; }

    /// <summary>
    /// The active, focused-active and hovered docked tabs take PrimaryColor, while the plain docked
    /// tab takes SecondaryColor. After a load a docked tab therefore changes colour only between
    /// the inactive state and any other state. Active, focused and hovered tabs share one value.
    /// </summary>
    [DisplayName("PrimaryColor")]
    public Color App_DockedActiveTab { get; set; }

    [DisplayName("PrimaryColor")]
    public Color App_DockedActiveTabFocused { get; set; }

    [DisplayName("SecondaryColor")]
    public Color App_DockedTab { get; set; }

    [DisplayName("PrimaryColor")]
    public Color App_DockedTabHovered { get; set; }

    public Color App_WorkspaceForm_BackgroundColor { get; set; }

    /// <summary>
    /// The header text slot, spelled ApplcationPanelNew, is unkeyed. The active header text slot
    /// below it, spelled ApplicationPanelNew, is keyed PrimaryFontColor. Only the active header
    /// follows the palette.
    /// </summary>
    public Color ApplcationPanelNew_HeaderTextColor { get; set; }

    [DisplayName("PrimaryFontColor")]
    public Color ApplicationPanelNew_ActiveHeaderTextColor { get; set; }

    [DisplayName("PrimaryColor")]
    public Color AppWindow_BackgroundColor { get; set; }

    public Color AppWindow_DarkBorderColor { get; set; }

    public Color AppWindow_LightBorderColor { get; set; }

    public Color AppWindow_MenuTextColor { get; set; }

    public Color AppWindow_MoreActionBackColor { get; set; }

    public Color LoadAnimationControl_BackgroundColor { get; set; }

    public Color BrowserPanelBackgroundColor { get; set; }

    /// <summary>
    /// Among the browser panel slots, the button border and the no-document background take
    /// PrimaryColor and the buttons take PrimaryDarkColor. The panel background, fore colour and
    /// top panel are unkeyed and keep code-assigned values after a load.
    /// </summary>
    [DisplayName("PrimaryColor")]
    public Color BrowserPanelButtonsBorderColor { get; set; }

    [DisplayName("PrimaryDarkColor")]
    public Color BrowserPanelButtonsColor { get; set; }

    public Color BrowserPanelForeColor { get; set; }

    [DisplayName("PrimaryColor")]
    public Color BrowserPanelNoDocumentBackColor { get; set; }

    public Color BrowserPanelTopPanelColor { get; set; }

    /// <summary>
    /// First of the 24 Standard button slots: Background, Foreground and Border, each in Default,
    /// Disabled, Hover and Pressed, unchecked and then Checked. The key ButtonDefaultBackColor is
    /// shared with Button_Standard_BackgroundCheckedDefaultColor, so one color element gives both
    /// default backgrounds the same value. ToXml can write only one of the two.
    /// </summary>
    [DisplayName("ButtonDefaultBackColor")]
    public Color Button_Standard_BackgroundDefaultColor { get; set; }

    /// <summary>
    /// Within the Standard background group ButtonDisableBackColor and ButtonHoverBackColor each
    /// sit on one slot, so they map one to one. The pressed background and every checked background
    /// except the default stay unkeyed and keep their code-assigned colours after a load.
    /// </summary>
    [DisplayName("ButtonDisableBackColor")]
    public Color Button_Standard_BackgroundDisabledColor { get; set; }

    [DisplayName("ButtonHoverBackColor")]
    public Color Button_Standard_BackgroundHoverColor { get; set; }

    public Color Button_Standard_BackgroundPressedColor { get; set; }

    [DisplayName("ButtonDefaultBackColor")]
    public Color Button_Standard_BackgroundCheckedDefaultColor { get; set; }

    public Color Button_Standard_BackgroundCheckedDisabledColor { get; set; }

    public Color Button_Standard_BackgroundCheckedHoverColor { get; set; }

    public Color Button_Standard_BackgroundCheckedPressedColor { get; set; }

    /// <summary>
    /// The Standard default foreground takes PrimaryContrastFontColor, the key also used for the
    /// Buy and Sell default text, chart info window text and table selection text. It changes
    /// together with those slots when theme XML is read.
    /// </summary>
    [DisplayName("PrimaryContrastFontColor")]
    public Color Button_Standard_ForegroundDefaultColor { get; set; }

    /// <summary>
    /// The only WPFColor-marked Standard slot, and unkeyed, so theme XML never sets the disabled
    /// foreground. The other Standard foreground slots and all eight Standard border slots are
    /// unkeyed too, which leaves ButtonDefaultBackColor, ButtonDisableBackColor,
    /// ButtonHoverBackColor and PrimaryContrastFontColor as the family's only links to the palette.
    /// </summary>
    [WPFColor]
    public Color Button_Standard_ForegroundDisabledColor { get; set; }

    public Color Button_Standard_ForegroundHoverColor { get; set; }

    public Color Button_Standard_ForegroundPressedColor { get; set; }

    public Color Button_Standard_ForegroundCheckedDefaultColor { get; set; }

    public Color Button_Standard_ForegroundCheckedDisabledColor { get; set; }

    public Color Button_Standard_ForegroundCheckedHoverColor { get; set; }

    public Color Button_Standard_ForegroundCheckedPressedColor { get; set; }

    public Color Button_Standard_BorderDefaultColor { get; set; }

    public Color Button_Standard_BorderDisabledColor { get; set; }

    public Color Button_Standard_BorderHoverColor { get; set; }

    public Color Button_Standard_BorderPressedColor { get; set; }

    public Color Button_Standard_BorderCheckedDefaultColor { get; set; }

    public Color Button_Standard_BorderCheckedDisabledColor { get; set; }

    public Color Button_Standard_BorderCheckedHoverColor { get; set; }

    public Color Button_Standard_BorderCheckedPressedColor { get; set; }

    /// <summary>
    /// The CancelButton family repeats the 24-slot layout of the Standard family, but none of its
    /// slots is keyed. No theme file can change a cancel button's colours, and every one of the 24
    /// has to be set in code.
    /// </summary>
    public Color Button_CancelButton_BackgroundDefaultColor { get; set; }

    public Color Button_CancelButton_BackgroundDisabledColor { get; set; }

    public Color Button_CancelButton_BackgroundHoverColor { get; set; }

    public Color Button_CancelButton_BackgroundPressedColor { get; set; }

    public Color Button_CancelButton_BackgroundCheckedDefaultColor { get; set; }

    public Color Button_CancelButton_BackgroundCheckedDisabledColor { get; set; }

    public Color Button_CancelButton_BackgroundCheckedHoverColor { get; set; }

    public Color Button_CancelButton_BackgroundCheckedPressedColor { get; set; }

    public Color Button_CancelButton_ForegroundDefaultColor { get; set; }

    public Color Button_CancelButton_ForegroundDisabledColor { get; set; }

    public Color Button_CancelButton_ForegroundHoverColor { get; set; }

    public Color Button_CancelButton_ForegroundPressedColor { get; set; }

    public Color Button_CancelButton_ForegroundCheckedDefaultColor { get; set; }

    public Color Button_CancelButton_ForegroundCheckedDisabledColor { get; set; }

    public Color Button_CancelButton_ForegroundCheckedHoverColor { get; set; }

    public Color Button_CancelButton_ForegroundCheckedPressedColor { get; set; }

    public Color Button_CancelButton_BorderDefaultColor { get; set; }

    public Color Button_CancelButton_BorderDisabledColor { get; set; }

    public Color Button_CancelButton_BorderHoverColor { get; set; }

    public Color Button_CancelButton_BorderPressedColor { get; set; }

    public Color Button_CancelButton_BorderCheckedDefaultColor { get; set; }

    public Color Button_CancelButton_BorderCheckedDisabledColor { get; set; }

    public Color Button_CancelButton_BorderCheckedHoverColor { get; set; }

    public Color Button_CancelButton_BorderCheckedPressedColor { get; set; }

    /// <summary>
    /// The Blue family also has 24 unkeyed slots in the same order. Theme XML neither reads nor
    /// writes any of them, whatever names its color elements use.
    /// </summary>
    public Color Button_Blue_BackgroundDefaultColor { get; set; }

    public Color Button_Blue_BackgroundDisabledColor { get; set; }

    public Color Button_Blue_BackgroundHoverColor { get; set; }

    public Color Button_Blue_BackgroundPressedColor { get; set; }

    public Color Button_Blue_BackgroundCheckedDefaultColor { get; set; }

    public Color Button_Blue_BackgroundCheckedDisabledColor { get; set; }

    public Color Button_Blue_BackgroundCheckedHoverColor { get; set; }

    public Color Button_Blue_BackgroundCheckedPressedColor { get; set; }

    public Color Button_Blue_ForegroundDefaultColor { get; set; }

    public Color Button_Blue_ForegroundDisabledColor { get; set; }

    public Color Button_Blue_ForegroundHoverColor { get; set; }

    public Color Button_Blue_ForegroundPressedColor { get; set; }

    public Color Button_Blue_ForegroundCheckedDefaultColor { get; set; }

    public Color Button_Blue_ForegroundCheckedDisabledColor { get; set; }

    public Color Button_Blue_ForegroundCheckedHoverColor { get; set; }

    public Color Button_Blue_ForegroundCheckedPressedColor { get; set; }

    public Color Button_Blue_BorderDefaultColor { get; set; }

    public Color Button_Blue_BorderDisabledColor { get; set; }

    public Color Button_Blue_BorderHoverColor { get; set; }

    public Color Button_Blue_BorderPressedColor { get; set; }

    public Color Button_Blue_BorderCheckedDefaultColor { get; set; }

    public Color Button_Blue_BorderCheckedDisabledColor { get; set; }

    public Color Button_Blue_BorderCheckedHoverColor { get; set; }

    public Color Button_Blue_BorderCheckedPressedColor { get; set; }

    /// <summary>
    /// Every one of the 24 Buy slots carries WPFColor, and six are keyed: default, disabled, hover
    /// and pressed backgrounds, plus default and hover foregrounds. The four background keys carry
    /// the Buy prefix and apply to these slots only. ToXml emits one of them only when BaseColor
    /// has a value with that exact name.
    /// </summary>
    [DisplayName("ButtonBuyBackgroundDefaultColor")]
    [WPFColor]
    public Color Button_Buy_BackgroundDefaultColor { get; set; }

    [WPFColor]
    [DisplayName("ButtonBuyBackgroundDisabledColor")]
    public Color Button_Buy_BackgroundDisabledColor { get; set; }

    [DisplayName("ButtonBuyBackgroundHoverColor")]
    [WPFColor]
    public Color Button_Buy_BackgroundHoverColor { get; set; }

    /// <summary>
    /// The pressed background reuses the display name ButtonBuyBackgroundHoverColor. One color
    /// element with that name sets hover and pressed to the same Color, so after a load a pressed
    /// Buy button looks like a hovered one. ToXml writes just one of the pair, the first that
    /// GetProperties returns.
    /// </summary>
    [DisplayName("ButtonBuyBackgroundHoverColor")]
    [WPFColor]
    public Color Button_Buy_BackgroundPressedColor { get; set; }

    [WPFColor]
    public Color Button_Buy_BackgroundCheckedDefaultColor { get; set; }

    [WPFColor]
    public Color Button_Buy_BackgroundCheckedDisabledColor { get; set; }

    [WPFColor]
    public Color Button_Buy_BackgroundCheckedHoverColor { get; set; }

    [WPFColor]
    public Color Button_Buy_BackgroundCheckedPressedColor { get; set; }

    /// <summary>
    /// Both the default and the hover Buy foreground take PrimaryContrastFontColor, so hovering
    /// never changes a Buy button's text colour after a load. The pressed, disabled and checked
    /// foregrounds remain unkeyed.
    /// </summary>
    [WPFColor]
    [DisplayName("PrimaryContrastFontColor")]
    public Color Button_Buy_ForegroundDefaultColor { get; set; }

    [WPFColor]
    public Color Button_Buy_ForegroundDisabledColor { get; set; }

    [WPFColor]
    [DisplayName("PrimaryContrastFontColor")]
    public Color Button_Buy_ForegroundHoverColor { get; set; }

    [WPFColor]
    public Color Button_Buy_ForegroundPressedColor { get; set; }

    [WPFColor]
    public Color Button_Buy_ForegroundCheckedDefaultColor { get; set; }

    [WPFColor]
    public Color Button_Buy_ForegroundCheckedDisabledColor { get; set; }

    [WPFColor]
    public Color Button_Buy_ForegroundCheckedHoverColor { get; set; }

    [WPFColor]
    public Color Button_Buy_ForegroundCheckedPressedColor { get; set; }

    [WPFColor]
    public Color Button_Buy_BorderDefaultColor { get; set; }

    [WPFColor]
    public Color Button_Buy_BorderDisabledColor { get; set; }

    [WPFColor]
    public Color Button_Buy_BorderHoverColor { get; set; }

    [WPFColor]
    public Color Button_Buy_BorderPressedColor { get; set; }

    [WPFColor]
    public Color Button_Buy_BorderCheckedDefaultColor { get; set; }

    [WPFColor]
    public Color Button_Buy_BorderCheckedDisabledColor { get; set; }

    [WPFColor]
    public Color Button_Buy_BorderCheckedHoverColor { get; set; }

    [WPFColor]
    public Color Button_Buy_BorderCheckedPressedColor { get; set; }

    /// <summary>
    /// The GroupButton family's 24 slots are all unkeyed, so theme XML leaves grouped buttons
    /// unchanged in every state, checked or not.
    /// </summary>
    public Color Button_GroupButton_BackgroundDefaultColor { get; set; }

    public Color Button_GroupButton_BackgroundDisabledColor { get; set; }

    public Color Button_GroupButton_BackgroundHoverColor { get; set; }

    public Color Button_GroupButton_BackgroundPressedColor { get; set; }

    public Color Button_GroupButton_BackgroundCheckedDefaultColor { get; set; }

    public Color Button_GroupButton_BackgroundCheckedDisabledColor { get; set; }

    public Color Button_GroupButton_BackgroundCheckedHoverColor { get; set; }

    public Color Button_GroupButton_BackgroundCheckedPressedColor { get; set; }

    public Color Button_GroupButton_ForegroundDefaultColor { get; set; }

    public Color Button_GroupButton_ForegroundDisabledColor { get; set; }

    public Color Button_GroupButton_ForegroundHoverColor { get; set; }

    public Color Button_GroupButton_ForegroundPressedColor { get; set; }

    public Color Button_GroupButton_ForegroundCheckedDefaultColor { get; set; }

    public Color Button_GroupButton_ForegroundCheckedDisabledColor { get; set; }

    public Color Button_GroupButton_ForegroundCheckedHoverColor { get; set; }

    public Color Button_GroupButton_ForegroundCheckedPressedColor { get; set; }

    public Color Button_GroupButton_BorderDefaultColor { get; set; }

    public Color Button_GroupButton_BorderDisabledColor { get; set; }

    public Color Button_GroupButton_BorderHoverColor { get; set; }

    public Color Button_GroupButton_BorderPressedColor { get; set; }

    public Color Button_GroupButton_BorderCheckedDefaultColor { get; set; }

    public Color Button_GroupButton_BorderCheckedDisabledColor { get; set; }

    public Color Button_GroupButton_BorderCheckedHoverColor { get; set; }

    public Color Button_GroupButton_BorderCheckedPressedColor { get; set; }

    /// <summary>
    /// Only three NumericButton slots are keyed: default and hover backgrounds take PrimaryColor,
    /// and the default foreground takes PrimaryFontColor. Hovering therefore does not change the
    /// background after a load. In this family the hover foreground and border are declared before
    /// the disabled ones, unlike the other families. This order does not matter, since the methods
    /// find properties by name, not position.
    /// </summary>
    [DisplayName("PrimaryColor")]
    public Color Button_NumericButton_BackgroundDefaultColor { get; set; }

    public Color Button_NumericButton_BackgroundDisabledColor { get; set; }

    [DisplayName("PrimaryColor")]
    public Color Button_NumericButton_BackgroundHoverColor { get; set; }

    public Color Button_NumericButton_BackgroundPressedColor { get; set; }

    public Color Button_NumericButton_BackgroundCheckedDefaultColor { get; set; }

    public Color Button_NumericButton_BackgroundCheckedDisabledColor { get; set; }

    public Color Button_NumericButton_BackgroundCheckedHoverColor { get; set; }

    public Color Button_NumericButton_BackgroundCheckedPressedColor { get; set; }

    [DisplayName("PrimaryFontColor")]
    public Color Button_NumericButton_ForegroundDefaultColor { get; set; }

    public Color Button_NumericButton_ForegroundHoverColor { get; set; }

    public Color Button_NumericButton_ForegroundDisabledColor { get; set; }

    public Color Button_NumericButton_ForegroundPressedColor { get; set; }

    public Color Button_NumericButton_ForegroundCheckedDefaultColor { get; set; }

    public Color Button_NumericButton_ForegroundCheckedHoverColor { get; set; }

    public Color Button_NumericButton_ForegroundCheckedDisabledColor { get; set; }

    public Color Button_NumericButton_ForegroundCheckedPressedColor { get; set; }

    public Color Button_NumericButton_BorderDefaultColor { get; set; }

    public Color Button_NumericButton_BorderHoverColor { get; set; }

    public Color Button_NumericButton_BorderDisabledColor { get; set; }

    public Color Button_NumericButton_BorderPressedColor { get; set; }

    public Color Button_NumericButton_BorderCheckedDefaultColor { get; set; }

    public Color Button_NumericButton_BorderCheckedHoverColor { get; set; }

    public Color Button_NumericButton_BorderCheckedDisabledColor { get; set; }

    public Color Button_NumericButton_BorderCheckedPressedColor { get; set; }

    /// <summary>
    /// The HeatmapToolbarButton family's 24 slots are unkeyed and untouched by theme XML.
    /// </summary>
    public Color Button_HeatmapToolbarButton_BackgroundDefaultColor { get; set; }

    public Color Button_HeatmapToolbarButton_BackgroundDisabledColor { get; set; }

    public Color Button_HeatmapToolbarButton_BackgroundHoverColor { get; set; }

    public Color Button_HeatmapToolbarButton_BackgroundPressedColor { get; set; }

    public Color Button_HeatmapToolbarButton_BackgroundCheckedDefaultColor { get; set; }

    public Color Button_HeatmapToolbarButton_BackgroundCheckedDisabledColor { get; set; }

    public Color Button_HeatmapToolbarButton_BackgroundCheckedHoverColor { get; set; }

    public Color Button_HeatmapToolbarButton_BackgroundCheckedPressedColor { get; set; }

    public Color Button_HeatmapToolbarButton_ForegroundDefaultColor { get; set; }

    public Color Button_HeatmapToolbarButton_ForegroundDisabledColor { get; set; }

    public Color Button_HeatmapToolbarButton_ForegroundHoverColor { get; set; }

    public Color Button_HeatmapToolbarButton_ForegroundPressedColor { get; set; }

    public Color Button_HeatmapToolbarButton_ForegroundCheckedDefaultColor { get; set; }

    public Color Button_HeatmapToolbarButton_ForegroundCheckedDisabledColor { get; set; }

    public Color Button_HeatmapToolbarButton_ForegroundCheckedHoverColor { get; set; }

    public Color Button_HeatmapToolbarButton_ForegroundCheckedPressedColor { get; set; }

    public Color Button_HeatmapToolbarButton_BorderDefaultColor { get; set; }

    public Color Button_HeatmapToolbarButton_BorderDisabledColor { get; set; }

    public Color Button_HeatmapToolbarButton_BorderHoverColor { get; set; }

    public Color Button_HeatmapToolbarButton_BorderPressedColor { get; set; }

    public Color Button_HeatmapToolbarButton_BorderCheckedDefaultColor { get; set; }

    public Color Button_HeatmapToolbarButton_BorderCheckedDisabledColor { get; set; }

    public Color Button_HeatmapToolbarButton_BorderCheckedHoverColor { get; set; }

    public Color Button_HeatmapToolbarButton_BorderCheckedPressedColor { get; set; }

    /// <summary>
    /// Five of the 24 Sell slots are keyed: default, disabled, hover and pressed backgrounds,
    /// through their own ButtonSell names, and the default foreground through
    /// PrimaryContrastFontColor. Unlike the Buy family, none of the Sell slots carries WPFColor,
    /// and the Sell hover foreground is unkeyed.
    /// </summary>
    [DisplayName("ButtonSellDefaultBackColor")]
    public Color Button_Sell_BackgroundDefaultColor { get; set; }

    [DisplayName("ButtonSellDisableBackColor")]
    public Color Button_Sell_BackgroundDisabledColor { get; set; }

    [DisplayName("ButtonSellHoverBackColor")]
    public Color Button_Sell_BackgroundHoverColor { get; set; }

    /// <summary>
    /// Shares ButtonSellHoverBackColor with the hover background, so a single color element sets
    /// hover and pressed alike, mirroring the Buy family. Giving the pressed state its own theme
    /// colour would need a distinct display name on this property.
    /// </summary>
    [DisplayName("ButtonSellHoverBackColor")]
    public Color Button_Sell_BackgroundPressedColor { get; set; }

    public Color Button_Sell_BackgroundCheckedDefaultColor { get; set; }

    public Color Button_Sell_BackgroundCheckedDisabledColor { get; set; }

    public Color Button_Sell_BackgroundCheckedHoverColor { get; set; }

    public Color Button_Sell_BackgroundCheckedPressedColor { get; set; }

    [DisplayName("PrimaryContrastFontColor")]
    public Color Button_Sell_ForegroundDefaultColor { get; set; }

    public Color Button_Sell_ForegroundDisabledColor { get; set; }

    public Color Button_Sell_ForegroundHoverColor { get; set; }

    public Color Button_Sell_ForegroundPressedColor { get; set; }

    public Color Button_Sell_ForegroundCheckedDefaultColor { get; set; }

    public Color Button_Sell_ForegroundCheckedDisabledColor { get; set; }

    public Color Button_Sell_ForegroundCheckedHoverColor { get; set; }

    public Color Button_Sell_ForegroundCheckedPressedColor { get; set; }

    public Color Button_Sell_BorderDefaultColor { get; set; }

    public Color Button_Sell_BorderDisabledColor { get; set; }

    public Color Button_Sell_BorderHoverColor { get; set; }

    public Color Button_Sell_BorderPressedColor { get; set; }

    public Color Button_Sell_BorderCheckedDefaultColor { get; set; }

    public Color Button_Sell_BorderCheckedDisabledColor { get; set; }

    public Color Button_Sell_BorderCheckedHoverColor { get; set; }

    public Color Button_Sell_BorderCheckedPressedColor { get; set; }

    /// <summary>
    /// The Toolbar family links four slots to the palette. The default background takes
    /// PrimaryColor, hover and pressed backgrounds take SelectColor, and the default foreground
    /// takes SecondaryFontColor. After a load a toolbar button's background changes colour when
    /// hovered, but hover and pressed share one value.
    /// </summary>
    [DisplayName("PrimaryColor")]
    public Color Button_Toolbar_BackgroundDefaultColor { get; set; }

    public Color Button_Toolbar_BackgroundDisabledColor { get; set; }

    [DisplayName("SelectColor")]
    public Color Button_Toolbar_BackgroundHoverColor { get; set; }

    [DisplayName("SelectColor")]
    public Color Button_Toolbar_BackgroundPressedColor { get; set; }

    public Color Button_Toolbar_BackgroundCheckedDefaultColor { get; set; }

    public Color Button_Toolbar_BackgroundCheckedDisabledColor { get; set; }

    public Color Button_Toolbar_BackgroundCheckedHoverColor { get; set; }

    public Color Button_Toolbar_BackgroundCheckedPressedColor { get; set; }

    [DisplayName("SecondaryFontColor")]
    public Color Button_Toolbar_ForegroundDefaultColor { get; set; }

    public Color Button_Toolbar_ForegroundDisabledColor { get; set; }

    public Color Button_Toolbar_ForegroundHoverColor { get; set; }

    public Color Button_Toolbar_ForegroundPressedColor { get; set; }

    public Color Button_Toolbar_ForegroundCheckedDefaultColor { get; set; }

    public Color Button_Toolbar_ForegroundCheckedDisabledColor { get; set; }

    public Color Button_Toolbar_ForegroundCheckedHoverColor { get; set; }

    public Color Button_Toolbar_ForegroundCheckedPressedColor { get; set; }

    public Color Button_Toolbar_BorderDefaultColor { get; set; }

    public Color Button_Toolbar_BorderDisabledColor { get; set; }

    public Color Button_Toolbar_BorderHoverColor { get; set; }

    public Color Button_Toolbar_BorderPressedColor { get; set; }

    public Color Button_Toolbar_BorderCheckedDefaultColor { get; set; }

    public Color Button_Toolbar_BorderCheckedDisabledColor { get; set; }

    public Color Button_Toolbar_BorderCheckedHoverColor { get; set; }

    public Color Button_Toolbar_BorderCheckedPressedColor { get; set; }

    /// <summary>
    /// The Hot family's 24 slots are unkeyed except the default border, which takes SellColor. A
    /// theme file can change only that one edge colour for these buttons.
    /// </summary>
    public Color Button_Hot_BackgroundDefaultColor { get; set; }

    public Color Button_Hot_BackgroundDisabledColor { get; set; }

    public Color Button_Hot_BackgroundHoverColor { get; set; }

    public Color Button_Hot_BackgroundPressedColor { get; set; }

    public Color Button_Hot_BackgroundCheckedDefaultColor { get; set; }

    public Color Button_Hot_BackgroundCheckedDisabledColor { get; set; }

    public Color Button_Hot_BackgroundCheckedHoverColor { get; set; }

    public Color Button_Hot_BackgroundCheckedPressedColor { get; set; }

    public Color Button_Hot_ForegroundDefaultColor { get; set; }

    public Color Button_Hot_ForegroundDisabledColor { get; set; }

    public Color Button_Hot_ForegroundHoverColor { get; set; }

    public Color Button_Hot_ForegroundPressedColor { get; set; }

    public Color Button_Hot_ForegroundCheckedDefaultColor { get; set; }

    public Color Button_Hot_ForegroundCheckedDisabledColor { get; set; }

    public Color Button_Hot_ForegroundCheckedHoverColor { get; set; }

    public Color Button_Hot_ForegroundCheckedPressedColor { get; set; }

    /// <summary>
    /// The single keyed Hot slot. Because it carries SellColor and appears well before the
    /// SellColor property itself, ToXml may write the SellColor entry from this border's value if
    /// GetProperties returns it first. After FromXml they hold the same value anyway.
    /// </summary>
    [DisplayName("SellColor")]
    public Color Button_Hot_BorderDefaultColor { get; set; }

    public Color Button_Hot_BorderDisabledColor { get; set; }

    public Color Button_Hot_BorderHoverColor { get; set; }

    public Color Button_Hot_BorderPressedColor { get; set; }

    public Color Button_Hot_BorderCheckedDefaultColor { get; set; }

    public Color Button_Hot_BorderCheckedDisabledColor { get; set; }

    public Color Button_Hot_BorderCheckedHoverColor { get; set; }

    public Color Button_Hot_BorderCheckedPressedColor { get; set; }

    /// <summary>
    /// The ToolbarTerminalAction family has the same layout and key pattern as the Hot family: 24
    /// slots, with only the default border keyed as SellColor.
    /// </summary>
    public Color Button_ToolbarTerminalAction_BackgroundDefaultColor { get; set; }

    public Color Button_ToolbarTerminalAction_BackgroundDisabledColor { get; set; }

    public Color Button_ToolbarTerminalAction_BackgroundHoverColor { get; set; }

    public Color Button_ToolbarTerminalAction_BackgroundPressedColor { get; set; }

    public Color Button_ToolbarTerminalAction_BackgroundCheckedDefaultColor { get; set; }

    public Color Button_ToolbarTerminalAction_BackgroundCheckedDisabledColor { get; set; }

    public Color Button_ToolbarTerminalAction_BackgroundCheckedHoverColor { get; set; }

    public Color Button_ToolbarTerminalAction_BackgroundCheckedPressedColor { get; set; }

    public Color Button_ToolbarTerminalAction_ForegroundDefaultColor { get; set; }

    public Color Button_ToolbarTerminalAction_ForegroundDisabledColor { get; set; }

    public Color Button_ToolbarTerminalAction_ForegroundHoverColor { get; set; }

    public Color Button_ToolbarTerminalAction_ForegroundPressedColor { get; set; }

    public Color Button_ToolbarTerminalAction_ForegroundCheckedDefaultColor { get; set; }

    public Color Button_ToolbarTerminalAction_ForegroundCheckedDisabledColor { get; set; }

    public Color Button_ToolbarTerminalAction_ForegroundCheckedHoverColor { get; set; }

    public Color Button_ToolbarTerminalAction_ForegroundCheckedPressedColor { get; set; }

    /// <summary>
    /// A second border keyed SellColor, so after a load it equals the Hot default border and every
    /// other SellColor slot. The other seven border states of this family are unkeyed.
    /// </summary>
    [DisplayName("SellColor")]
    public Color Button_ToolbarTerminalAction_BorderDefaultColor { get; set; }

    public Color Button_ToolbarTerminalAction_BorderDisabledColor { get; set; }

    public Color Button_ToolbarTerminalAction_BorderHoverColor { get; set; }

    public Color Button_ToolbarTerminalAction_BorderPressedColor { get; set; }

    public Color Button_ToolbarTerminalAction_BorderCheckedDefaultColor { get; set; }

    public Color Button_ToolbarTerminalAction_BorderCheckedDisabledColor { get; set; }

    public Color Button_ToolbarTerminalAction_BorderCheckedHoverColor { get; set; }

    public Color Button_ToolbarTerminalAction_BorderCheckedPressedColor { get; set; }

    /// <summary>
    /// The display name matches the property name, and six other slots share it. Those are
    /// ChartVisualTrading_buyBackgroundActiveColor, HighLightNewOrderBackColor,
    /// MarketDepth_Layer0_Bids_BackColor, MostSaturatedBidBackColor,
    /// RiskDetailsPanelBackgroundDefaultColor and ScalperPriceRendererBestBidCellColor. A BuyColor
    /// element sets all seven. ToXml takes its value from whichever of them GetProperties returns
    /// first, so differing values set in code are not all saved.
    /// </summary>
    [DisplayName("BuyColor")]
    public Color BuyColor { get; set; }

    public Color Chart_AlertReneder_DisabledColor { get; set; }

    public Color Chart_AlertReneder_HoveredColor { get; set; }

    public Color Chart_AlertReneder_NormalColor { get; set; }

    public Color Chart_AllPriceDateRangeColor { get; set; }

    [DisplayName("PrimaryColor")]
    public Color Chart_BackgroundColor { get; set; }

    public Color Chart_BarPatternSelectionColor { get; set; }

    /// <summary>
    /// Down bar borders and down bar bodies take SellColor, while the up bar border and body slots
    /// are unkeyed. After a load down bars follow the palette and up bars keep code-assigned
    /// colours. The wick pair below behaves the same way.
    /// </summary>
    [DisplayName("SellColor")]
    public Color Chart_BarsDownBorderColor { get; set; }

    [DisplayName("SellColor")]
    public Color Chart_BarsDownColor { get; set; }

    public Color Chart_BarsForestColor { get; set; }

    [DisplayName("PrimaryColor")]
    public Color Chart_BarsHiLowColor { get; set; }

    /// <summary>
    /// Each of the 14 statistics columns has its own positive highlight slot, and a single
    /// Chart_BarStatistics_NegativeHighLightColor serves all negatives. None is keyed, so these
    /// highlights are independent of theme XML.
    /// </summary>
    public Color Chart_BarStatistics_AverageBuySize_PositiveHighLightColor { get; set; }

    public Color Chart_BarStatistics_AverageSellSize_PositiveHighLightColor { get; set; }

    public Color Chart_BarStatistics_AverageTotalSize_PositiveHighLightColor { get; set; }

    public Color Chart_BarStatistics_BuyVolume_PositiveHighLightColor { get; set; }

    public Color Chart_BarStatistics_BuyVolumePercent_PositiveHighLightColor { get; set; }

    public Color Chart_BarStatistics_CustomBuyVolumePercent_PositiveHighLightColor { get; set; }

    public Color Chart_BarStatistics_CustomSellVolumePercent_PositiveHighLightColor { get; set; }

    public Color Chart_BarStatistics_CustomTotalVolumePercent_PositiveHighLightColor { get; set; }

    public Color Chart_BarStatistics_Delta_PositiveHighLightColor { get; set; }

    public Color Chart_BarStatistics_DeltaPercent_PositiveHighLightColor { get; set; }

    public Color Chart_BarStatistics_NegativeHighLightColor { get; set; }

    public Color Chart_BarStatistics_SellVolume_PositiveHighLightColor { get; set; }

    public Color Chart_BarStatistics_SellVolumePercent_PositiveHighLightColor { get; set; }

    public Color Chart_BarStatistics_TotalVolume_PositiveHighLightColor { get; set; }

    public Color Chart_BarStatistics_Trades_PositiveHighLightColor { get; set; }

    public Color Chart_BarsUpBorderColor { get; set; }

    public Color Chart_BarsUpColor { get; set; }

    public Color Chart_BilletBackColor { get; set; }

    public Color Chart_BilletForeColor { get; set; }

    public Color Chart_ButterflyToolColor { get; set; }

    public Color Chart_ClusterBorderColor { get; set; }

    public Color Chart_ClusterColorSchemeDeltaBuySourceColor { get; set; }

    public Color Chart_ClusterColorSchemeDeltaSellSourceColor { get; set; }

    public Color Chart_ClusterMaxBackColor { get; set; }

    /// <summary>
    /// The only keyed cluster slot takes PrimaryFontColor for the max text. The cluster border, max
    /// background, neutral, regular, strong buy and strong sell text colours and the delta source
    /// colours are all unkeyed.
    /// </summary>
    [DisplayName("PrimaryFontColor")]
    public Color Chart_ClusterMaxTextColor { get; set; }

    public Color Chart_ClusterNeturalTextColor { get; set; }

    public Color Chart_ClusterRegularFontColor { get; set; }

    public Color Chart_ClusterStrongBuyTextColor { get; set; }

    public Color Chart_ClusterStrongSellTextColor { get; set; }

    public Color Chart_ClusterVolumeSchemeColor { get; set; }

    public Color Chart_DaySeparateColor { get; set; }

    public Color Chart_DefaultPlateColor { get; set; }

    public Color Chart_DotsColor { get; set; }

    public Color Chart_GridPriceColor { get; set; }

    public Color Chart_GridTimeColor { get; set; }

    public Color Chart_HighLow { get; set; }

    public Color Chart_HoverPlateColor { get; set; }

    [DisplayName("PrimaryColor")]
    public Color Chart_IndicatorBack { get; set; }

    public Color Chart_IndicatorLineHover { get; set; }

    /// <summary>
    /// The chart info window pairs a PrimaryDarkColor background with PrimaryContrastFontColor
    /// text. Both change on load. The info line slots that follow are unkeyed.
    /// </summary>
    [DisplayName("PrimaryDarkColor")]
    public Color Chart_InfoWindowBackColor { get; set; }

    [DisplayName("PrimaryContrastFontColor")]
    public Color Chart_InfoWindowForeColor { get; set; }

    public Color Chart_InfoLine_BackgroundColor { get; set; }

    public Color Chart_InfoLine_ForegroundColor { get; set; }

    public Color Chart_InfoLine_LineColor { get; set; }

    public Color Chart_lastPrice_LastIndicatorColor { get; set; }

    public Color Chart_LeftVolumeProfileDateRangeColor { get; set; }

    public Color Chart_LoadIndicatorColor { get; set; }

    [DisplayName("PrimaryContrastFontColor")]
    public Color Chart_LoadIndicatorForeColor { get; set; }

    public Color Chart_MarketProfileGradientColor { get; set; }

    public Color Chart_MarketProfileNegativeColor { get; set; }

    public Color Chart_MarketProfilePocColor { get; set; }

    public Color Chart_MarketProfilePositiveColor { get; set; }

    public Color Chart_MarketProfileRegularColor { get; set; }

    public Color Chart_MarketProfileSingleColor { get; set; }

    public Color Chart_MarketProfileVAColor { get; set; }

    public Color Chart_MarketProfileVolumeColor { get; set; }

    public Color Chart_MonthSeparateColor { get; set; }

    public Color Chart_PreviewRendererBorderColor { get; set; }

    public Color Chart_PreviewRendererTextColor { get; set; }

    /// <summary>
    /// The price scale takes PrimaryDarkColor for its axis, PrimaryColor for its background and
    /// SecondaryFontColor for its text. The time scale below keys its axis and text the same way,
    /// but its background takes SecondaryColor. After a load the two scale backgrounds can
    /// therefore differ while their axes and text match.
    /// </summary>
    [DisplayName("PrimaryDarkColor")]
    public Color Chart_PriceScaleAxisColor { get; set; }

    [DisplayName("PrimaryColor")]
    public Color Chart_PriceScaleBackColor { get; set; }

    [DisplayName("SecondaryFontColor")]
    public Color Chart_PriceScaleTextColor { get; set; }

    public Color Chart_PriceScalePlateBackgroundColor { get; set; }

    public Color Chart_RightVolumeProfileDateRangeColor { get; set; }

    public Color Chart_SelectedPlateColor { get; set; }

    [DisplayName("PrimaryColor")]
    public Color Chart_SelectionHoverPlateColor { get; set; }

    public Color Chart_SesonalityLine_1_Color { get; set; }

    public Color Chart_SesonalityLine_2_Color { get; set; }

    public Color Chart_SesonalityLine_3_Color { get; set; }

    public Color Chart_SM_StatisticsRenderer_BackgroundColor { get; set; }

    public Color Chart_SM_StatisticsRenderer_PinUnpinBackgroundHoverColor { get; set; }

    public Color Chart_SM_StatisticsRenderer_CloseBackgroundHoverColor { get; set; }

    public Color Chart_SM_StatisticsRenderer_DescriptionForeColor { get; set; }

    public Color Chart_SM_StatisticsRenderer_ValueForeColor { get; set; }

    public Color Chart_SM_StatisticsRenderer_HeaderForeColor { get; set; }

    public Color Chart_SolidPriceColor { get; set; }

    public Color Chart_SpreadIncorrectBackColor { get; set; }

    [DisplayName("PrimaryFontColor")]
    public Color Chart_TextSeparateColor { get; set; }

    public Color Chart_TextToolBackColor { get; set; }

    [DisplayName("PrimaryContrastFontColor")]
    public Color Chart_TextToolForeColor { get; set; }

    public Color Chart_TimeSalesBarSelectionPenColor { get; set; }

    public Color Chart_TimeSalesBarSelectorHoverColor { get; set; }

    public Color Chart_TimeSalesBarSelectorSelectionColor { get; set; }

    public Color Chart_TimeSalesBarSmallSizeSelectorHoverColor { get; set; }

    public Color Chart_TimeSalesBarSmallSizeSelectorSelectionColor { get; set; }

    public Color Chart_TimeSalesDateRangeColor { get; set; }

    [DisplayName("PrimaryDarkColor")]
    public Color Chart_TimeScaleAxisColor { get; set; }

    [DisplayName("SecondaryColor")]
    public Color Chart_TimeScaleBackColor { get; set; }

    public Color Chart_TimeScalePlateBackgroundColor { get; set; }

    [DisplayName("SecondaryFontColor")]
    public Color Chart_TimeScaleTextColor { get; set; }

    public Color Chart_TimeToNextBar { get; set; }

    public Color Chart_ToolsDefaultColor { get; set; }

    public Color Chart_ToolSelectorRectBrushColor { get; set; }

    public Color Chart_ToolSelectorRectPenColor { get; set; }

    public Color Chart_ToolsSelectionColor { get; set; }

    public Color Chart_TrackCursorPriceColor { get; set; }

    [DisplayName("PrimaryContrastFontColor")]
    public Color Chart_TrackCursorPriceFontColor { get; set; }

    public Color Chart_TrackCursorTimeColor { get; set; }

    [DisplayName("PrimaryContrastFontColor")]
    public Color Chart_TrackCursorTimeFontColor { get; set; }

    public Color Chart_VolumeBarFontColor { get; set; }

    public Color Chart_VolumeBars_MovingAverageColor { get; set; }

    public Color Chart_VolumeDownColor { get; set; }

    [DisplayName("PrimaryDarkColor")]
    public Color Chart_VolumeFixedColor { get; set; }

    public Color Chart_VolumeProfileMaxValueColor { get; set; }

    public Color Chart_VolumeProfileNegativeValueColor { get; set; }

    public Color Chart_VolumeProfilePositiveValueColor { get; set; }

    public Color Chart_VolumeUpColor { get; set; }

    public Color Chart_VWAPRenderer_Line1Color { get; set; }

    public Color Chart_VWAPRenderer_Line2Color { get; set; }

    public Color Chart_VWAPRenderer_Line3Color { get; set; }

    public Color Chart_Watermark_ForegroundColor { get; set; }

    public Color Chart_WeekSeparateColor { get; set; }

    [DisplayName("SellColor")]
    public Color Chart_WickDownBorderColor { get; set; }

    public Color Chart_WickUpBorderColor { get; set; }

    public Color Chart_WindowBorderColor { get; set; }

    public Color Chart_WindowContainerHeaderBackColor { get; set; }

    public Color Chart_YearSeparateColor { get; set; }

    /// <summary>
    /// Only the active backgrounds of the buy and sell visual trading plates are keyed, as BuyColor
    /// and SellColor. The default backgrounds, separators, gray, linking, three-dots and trailing
    /// slots are all unkeyed.
    /// </summary>
    [DisplayName("BuyColor")]
    public Color ChartVisualTrading_buyBackgroundActiveColor { get; set; }

    public Color ChartVisualTrading_buyBackgroundDefaultColor { get; set; }

    public Color ChartVisualTrading_buySeparatorColor { get; set; }

    public Color ChartVisualTrading_grayBackgroundActiveColor { get; set; }

    public Color ChartVisualTrading_grayBackgroundDefaultColor { get; set; }

    public Color ChartVisualTrading_graySeparatorColor { get; set; }

    public Color ChartVisualTrading_linkingBackgroundDefaultColor { get; set; }

    public Color ChartVisualTrading_linkingBackgroundHoverColor { get; set; }

    public Color ChartVisualTrading_linkingSeparatorColor { get; set; }

    [DisplayName("SellColor")]
    public Color ChartVisualTrading_sellBackgroundActiveColor { get; set; }

    public Color ChartVisualTrading_sellBackgroundDefaultColor { get; set; }

    public Color ChartVisualTrading_sellSeparatorColor { get; set; }

    public Color ChartVisualTrading_ThreeDotsBuyBackgroundActiveColor { get; set; }

    public Color ChartVisualTrading_ThreeDotsSellBackgroundActiveColor { get; set; }

    public Color ChartVisualTrading_TrailingBuyBackgroundActiveColor { get; set; }

    public Color ChartVisualTrading_TrailingGrayBackgroundActiveColor { get; set; }

    public Color ChartVisualTrading_TrailingSellBackgroundActiveColor { get; set; }

    public Color Chart_ZoomRenderer_BackgroundDefaultColor { get; set; }

    public Color Chart_ZoomRenderer_BackgroundHoverColor { get; set; }

    public Color Chart_ZoomRenderer_BorderDefaultColor { get; set; }

    public Color Chart_ZoomRenderer_BorderHoverColor { get; set; }

    public Color ChatMemberLabelForeColor { get; set; }

    public Color ChatMemberLabelHoverColor { get; set; }

    public Color ChatMessageHeaderTextColor { get; set; }

    public Color ChatMessageInColor { get; set; }

    public Color ChatMessageOutColor { get; set; }

    [DisplayName("PrimaryFontColor")]
    public Color ChatMessagePanelBackColor { get; set; }

    public Color ChatMessageSelectionColor { get; set; }

    public Color ChatMessageSeparatorColor { get; set; }

    public Color ChatMessageTextColor { get; set; }

    public Color ChatMessageTimeColor { get; set; }

    public Color ChatRoomLabelForeColor { get; set; }

    public Color ChatSelectedRowBackColor { get; set; }

    /// <summary>
    /// All 24 checkbox slots carry WPFColor: normal and alternative borders and backgrounds in five
    /// states each, plus four text slots. Only CheckBoxBorderDisableColor is keyed.
    /// </summary>
    [WPFColor]
    public Color CheckBoxBorderDefaultColor { get; set; }

    [WPFColor]
    public Color CheckBoxBorderDefaultCheckedColor { get; set; }

    [WPFColor]
    public Color CheckBoxBorderHoverCheckedColor { get; set; }

    /// <summary>
    /// Keyed InputBorderColor, shared with ColorAdvancedSelector_BorderDefaultColor,
    /// Input_Alternative_Border_Color, Input_Border_Color, Input_Border_Disabled_Color and the text
    /// box active and default borders. After a load a disabled checkbox border equals those input
    /// borders, while the enabled checkbox borders keep their code-assigned values.
    /// </summary>
    [WPFColor]
    [DisplayName("InputBorderColor")]
    public Color CheckBoxBorderDisableColor { get; set; }

    [WPFColor]
    public Color CheckBoxBorderHoverColor { get; set; }

    [WPFColor]
    public Color CheckBoxAlternativeBorderDefaultColor { get; set; }

    [WPFColor]
    public Color CheckBoxAlternativeBorderDefaultCheckedColor { get; set; }

    [WPFColor]
    public Color CheckBoxAlternativeBorderHoverCheckedColor { get; set; }

    [WPFColor]
    public Color CheckBoxAlternativeBorderDisableColor { get; set; }

    [WPFColor]
    public Color CheckBoxAlternativeBorderHoverColor { get; set; }

    [WPFColor]
    public Color CheckBoxBackgroundDefaultColor { get; set; }

    [WPFColor]
    public Color CheckBoxBackgroundDefaultCheckedColor { get; set; }

    [WPFColor]
    public Color CheckBoxBackgroundHoverColor { get; set; }

    [WPFColor]
    public Color CheckBoxBackgroundHoverCheckedColor { get; set; }

    [WPFColor]
    public Color CheckBoxBackgroundDisableColor { get; set; }

    [WPFColor]
    public Color CheckBoxAlternativeBackgroundDefaultColor { get; set; }

    [WPFColor]
    public Color CheckBoxAlternativeBackgroundDefaultCheckedColor { get; set; }

    [WPFColor]
    public Color CheckBoxAlternativeBackgroundHoverColor { get; set; }

    [WPFColor]
    public Color CheckBoxAlternativeBackgroundHoverCheckedColor { get; set; }

    [WPFColor]
    public Color CheckBoxAlternativeBackgroundDisableColor { get; set; }

    [WPFColor]
    public Color CheckBoxTextDisable { get; set; }

    [WPFColor]
    public Color CheckBoxTextDefault { get; set; }

    [WPFColor]
    public Color CheckBoxAlternativeTextDisable { get; set; }

    [WPFColor]
    public Color CheckBoxAlternativeTextDefault { get; set; }

    public Color ClockGroupBackColor { get; set; }

    public Color ClockTimeLabelColor { get; set; }

    public Color ClockTownLabelColor { get; set; }

    public Color ClockUTCLabelColor { get; set; }

    public Color ClosePosition_Info_BackgroundColor { get; set; }

    [DisplayName("SelectColor")]
    public Color CodeTextEditor_ButtonBackColor { get; set; }

    [DisplayName("SellColor")]
    public Color CodeTextEditor_ButtonCloseHoverColor { get; set; }

    public Color CodeTextEditor_CaretReferenceHighlight_BackColor { get; set; }

    public Color CollapsiblePanel_BackColor { get; set; }

    public Color CollapsiblePanel_HeaderBackColor { get; set; }

    public Color CollapsiblePanel_HeaderHoverBackColor { get; set; }

    public Color CollapsiblePanel_HeaderBorderColor { get; set; }

    public Color CollapsiblePanel_HeaderHoverBorderColor { get; set; }

    [DisplayName("SecondaryFontColor")]
    public Color CollapsiblePanel_HeaderTextColor { get; set; }

    public Color CollapsiblePanel_HeaderHoverTextColor { get; set; }

    /// <summary>
    /// The colour selector's default border takes InputBorderColor like the input fields. Its
    /// disabled and hover borders and its disabled colour are unkeyed.
    /// </summary>
    [DisplayName("InputBorderColor")]
    public Color ColorAdvancedSelector_BorderDefaultColor { get; set; }

    public Color ColorAdvancedSelector_BorderDisabledColor { get; set; }

    public Color ColorAdvancedSelector_BorderHoverColor { get; set; }

    public Color ColorAdvancedSelector_DisabledColor { get; set; }

    public Color ColorDialog_BorderPaletteColor { get; set; }

    public Color ColorSlider_BackgroundColor { get; set; }

    public Color ColorSlider_FillColor { get; set; }

    public Color ConfirmationScreen_BackgroundColor { get; set; }

    public Color ConfirmationScreen_HeaderForegroundColor { get; set; }

    public Color ConfirmationScreen_ContentForegroundColor { get; set; }

    public Color ConfirmationScreen_LabelForegroundColor { get; set; }

    public Color ConfirmationScreen_CheckBoxForegroundColor { get; set; }

    public Color ConnectionStatus_ConnectedColor { get; set; }

    public Color ConnectionStatus_DisconnectedColor { get; set; }

    public Color ConnectionStatus_ReconnectingColor { get; set; }

    [DisplayName("PrimaryColor")]
    public Color ContentBackGroundColor { get; set; }

    public Color ContentColor { get; set; }

    [DisplayName("PrimaryFontColor")]
    public Color ContentShadowColor { get; set; }

    public Color DataBar_Back { get; set; }

    public Color DataBar_Text1 { get; set; }

    /// <summary>
    /// Only the second data bar text slot is keyed, as PrimaryColor. The data bar background and
    /// first text slot are unkeyed.
    /// </summary>
    [DisplayName("PrimaryColor")]
    public Color DataBar_Text2 { get; set; }

    public Color DataSourceExpandedControlBackgroundColor { get; set; }

    public Color DataSourceBackGroundColor { get; set; }

    [DisplayName("PrimaryContrastFontColor")]
    public Color DataSourceDefaultTextColor { get; set; }

    public Color DataSourceDisabledTextColor { get; set; }

    [DisplayName("SelectColor")]
    public Color DataSourceHoveredTextColor { get; set; }

    public Color DataSourceLabelTextColor { get; set; }

    public Color DataSourceValueTextColor { get; set; }

    /// <summary>
    /// The plain data source default text takes PrimaryContrastFontColor and its hovered text takes
    /// SelectColor. The Oe variants that follow, covering text and border pens, are all unkeyed.
    /// Two sets of data source colours with parallel names therefore react differently to theme
    /// XML.
    /// </summary>
    public Color DataSourceOeDefaultTextColor { get; set; }

    public Color DataSourceOeDisabledTextColor { get; set; }

    public Color DataSourceOeHoveredTextColor { get; set; }

    public Color DataSourceOeLabelTextColor { get; set; }

    public Color DataSourceOeValueTextColor { get; set; }

    public Color DataSourceOeHoveredBorderPenColor { get; set; }

    public Color DataSourceOeDefaultBorderPenColor { get; set; }

    [DisplayName("PrimaryDarkColor")]
    public Color DataSourceTradingIdeaOeBackgroundColor { get; set; }

    public Color DataSourceTradingIdeaOeBackgroundHoveredColor { get; set; }

    public Color DatePicker_RectFill { get; set; }

    [DisplayName("SecondaryFontColor")]
    public Color DatePicker_Text { get; set; }

    public Color DatePicker_TextDisabled { get; set; }

    [DisplayName("PrimaryContrastFontColor")]
    public Color DatePicker_TextInRect { get; set; }

    [DisplayName("SecondaryFontColor")]
    public Color DealTicket_MarginTitleColor { get; set; }

    public Color DealTicket_MessageColor { get; set; }

    public Color DetailQuoteDesign_BackColor { get; set; }

    [DisplayName("SecondaryFontColor")]
    public Color DetailQuoteDesign_ItemName_ForeColor { get; set; }

    [DisplayName("SecondaryFontColor")]
    public Color DetailQuoteDesign_ItemValue_ForeColor { get; set; }

    public Color DiagramBackColor { get; set; }

    [DisplayName("PrimaryContrastFontColor")]
    public Color DiagramFontColor { get; set; }

    public Color DividendsClendarPanel_Renderer_Background { get; set; }

    public Color DividendsClendarPanel_Renderer_DividendsIconDefault { get; set; }

    [DisplayName("PrimaryColor")]
    public Color DividendsClendarPanel_Renderer_DividendsIconHover { get; set; }

    public Color DividendsClendarPanel_Renderer_HeaderForeground { get; set; }

    public Color DividendsClendarPanel_Renderer_ItemAmountForeground { get; set; }

    public Color DividendsClendarPanel_Renderer_ItemForeground { get; set; }

    public Color InstrumentLogoBackgroundColor { get; set; }

    public Color InstrumentLogoForegroundColor { get; set; }

    public Color Docking_BackgroundColor { get; set; }

    public Color DockingActive_BackgroundColor { get; set; }

    [DisplayName("PrimaryFontColor")]
    public Color DockingTextColor { get; set; }

    public Color DragForm_BackColor { get; set; }

    public Color DragFormBackColor { get; set; }

    public Color DrawdownsMaxValueColor { get; set; }

    /// <summary>
    /// Active-default, active-hover and hover toolbar button backgrounds all take SelectColor, and
    /// the default background takes PrimaryColor. After a load an active button and a hovered
    /// button share one background.
    /// </summary>
    [DisplayName("SelectColor")]
    public Color DrawingToolBar_ActiveDefaultButtonBackgroundColor { get; set; }

    [DisplayName("SelectColor")]
    public Color DrawingToolBar_ActiveHoverButtonBackgroundColor { get; set; }

    [DisplayName("PrimaryColor")]
    public Color DrawingToolBar_DefaultButtonBackgroundColor { get; set; }

    [DisplayName("SelectColor")]
    public Color DrawingToolBar_HoverButtonBackgroundColor { get; set; }

    public Color DrawingToolsToolBar_DefaultBackgroundColor { get; set; }

    [DisplayName("SecondaryFontColor")]
    public Color DrawingToolsToolBar_DefaultForegroundColor { get; set; }

    public Color DrawingToolsToolBar_HoverBackgroundColor { get; set; }

    [DisplayName("SecondaryFontColor")]
    public Color DrawingToolsToolBar_HoverForegroundColor { get; set; }

    /// <summary>
    /// Seven combobox slots, all marked WPFColor. The default foreground takes PrimaryFontColor,
    /// the popup background PrimaryColor, and the popup item default and hover foregrounds
    /// SecondaryFontColor. The disabled foreground, popup border and item hover background are
    /// unkeyed.
    /// </summary>
    [DisplayName("PrimaryFontColor")]
    [WPFColor]
    public Color AdvancedCombobox_ForegroundDefaultColor { get; set; }

    [WPFColor]
    public Color AdvancedCombobox_ForegroundDisabledColor { get; set; }

    [DisplayName("PrimaryColor")]
    [WPFColor]
    public Color AdvancedCombobox_PopupMenu_BackgroundColor { get; set; }

    [WPFColor]
    public Color AdvancedCombobox_PopupMenu_BorderColor { get; set; }

    [WPFColor]
    public Color AdvancedCombobox_PopupMenu_Item_BackgroundHoverColor { get; set; }

    [DisplayName("SecondaryFontColor")]
    [WPFColor]
    public Color AdvancedCombobox_PopupMenu_Item_ForegroundDefaultColor { get; set; }

    [WPFColor]
    [DisplayName("SecondaryFontColor")]
    public Color AdvancedCombobox_PopupMenu_Item_ForegroundHoverColor { get; set; }

    /// <summary>
    /// The drop-down menu's active text and normal text both take PrimaryFontColor. The background
    /// takes PrimaryColor, the main menu active item background SecondaryColor, and its fore colour
    /// SelectColor. The active item background, border and splitter are unkeyed.
    /// </summary>
    public Color DropdownMenu_ActiveItemBackColor { get; set; }

    [DisplayName("PrimaryFontColor")]
    public Color DropdownMenu_ActiveTextColor { get; set; }

    [DisplayName("PrimaryColor")]
    public Color DropdownMenu_BackgroundColor { get; set; }

    public Color DropdownMenu_BorderColor { get; set; }

    [DisplayName("SecondaryColor")]
    public Color DropdownMenu_MainMenuActiveItemBackColor { get; set; }

    [DisplayName("SelectColor")]
    public Color DropdownMenu_MainMenuActiveItemForeColor { get; set; }

    public Color DropdownMenu_SplitterTopColor { get; set; }

    [DisplayName("PrimaryFontColor")]
    public Color DropdownMenu_TextColor { get; set; }

    /// <summary>
    /// Breakpoint text takes PrimaryFontColor and highlight text PrimaryContrastFontColor. The
    /// breakpoint, highlight and stopline backgrounds and the stopline text are unkeyed.
    /// </summary>
    public Color Editor_BreakpointBackColor { get; set; }

    [DisplayName("PrimaryFontColor")]
    public Color Editor_BreakpointForeColor { get; set; }

    public Color Editor_HighLightBackColor { get; set; }

    [DisplayName("PrimaryContrastFontColor")]
    public Color Editor_HighLightForeColor { get; set; }

    public Color Editor_StoplineBackColor { get; set; }

    public Color Editor_StoplineForeColor { get; set; }

    [DisplayName("PrimaryColor")]
    public Color EntitlementProgressBarControl_BackColor { get; set; }

    [DisplayName("PrimaryColor")]
    public Color EntitlementProgressBarControl_ProgressControl_BackColor { get; set; }

    [DisplayName("SelectColor")]
    public Color EntitlementProgressBarFilledColor { get; set; }

    public Color EntitlementProgressBarUnselectedBorderColor { get; set; }

    /// <summary>
    /// The event log has a back and fore colour for each of eight event kinds, 16 slots in all, and
    /// none is keyed, so theme XML never recolours log rows.
    /// </summary>
    public Color EventLog_CreateBackColor { get; set; }

    public Color EventLog_CreateForeColor { get; set; }

    public Color EventLog_FilledBackColor { get; set; }

    public Color EventLog_FilledForeColor { get; set; }

    public Color EventLog_MarginCallBackColor { get; set; }

    public Color EventLog_MarginCallForeColor { get; set; }

    public Color EventLog_ModifyBackColor { get; set; }

    public Color EventLog_ModifyForeColor { get; set; }

    public Color EventLog_RefusedBackColor { get; set; }

    public Color EventLog_RefusedForeColor { get; set; }

    public Color EventLog_RemoveBackColor { get; set; }

    public Color EventLog_RemoveForeColor { get; set; }

    public Color EventLog_RequestBackColor { get; set; }

    public Color EventLog_RequestForeColor { get; set; }

    public Color EventLog_RiskWarningBackColor { get; set; }

    public Color EventLog_RiskWarningForeColor { get; set; }

    public Color EvoCodeTab_text_active { get; set; }

    public Color EvoCodeTab_text_default { get; set; }

    public Color EvoCodeTab_text_hovered { get; set; }

    public Color ExternalLinkToolStrip_TextColor { get; set; }

    public Color ExitFullScreen_BackgroundDefaultColor { get; set; }

    public Color ExitFullScreen_BackgroundHoverColor { get; set; }

    public Color ExitFullScreen_ForegroundColor { get; set; }

    [DisplayName("SelectColor")]
    public Color ExternalTradingToolsScreen_LinkItem_ForeColor { get; set; }

    public Color ForwardCurveLine1Color { get; set; }

    public Color ForwardCurveLine2Color { get; set; }

    public Color ForwardCurveLine3Color { get; set; }

    public Color ForwardCurveLine4Color { get; set; }

    public Color ForwardCurveLine5Color { get; set; }

    [DisplayName("PrimaryColor")]
    public Color HeaderStatusPanel_BackgroundColor { get; set; }

    public Color HeatmapPanel_ToolbarPanel_BackColor { get; set; }

    public Color HeatmapPanel_NavigationControl_HoveredBackColor { get; set; }

    public Color HeatmapPanel_NavigationControl_HoveredForegroundColor { get; set; }

    [DisplayName("PrimaryColor")]
    public Color HeatmapPanelIndustryLevelBackgroundColor { get; set; }

    public Color HeatmapPanelIndustryLevelFontColor { get; set; }

    public Color HeatmapPanelNumberOfDisplayedSymbolsColor { get; set; }

    [DisplayName("PrimaryColor")]
    public Color HeatmapPanelSectorLevelBackgroundColor { get; set; }

    [DisplayName("PrimaryContrastFontColor")]
    public Color HeatmapPanelSectorLevelFontColor { get; set; }

    public Color HeatmapPanelSymbolDecreaseColor { get; set; }

    public Color HeatmapPanelSymbolIncreaseColor { get; set; }

    public Color HeatmapPanelBorderSelectedColor { get; set; }

    [DisplayName("PrimaryContrastFontColor")]
    public Color HeatmapPanelSymbolLevelFontColor { get; set; }

    [DisplayName("BuyColor")]
    public Color HighLightNewOrderBackColor { get; set; }

    public Color HighLightNewOrderForeColor { get; set; }

    public Color HighLightSessionColor { get; set; }

    public Color HighLowListPanel_PanelBorderColor { get; set; }

    public Color HighLowListPanel_PanelSeparatorColor { get; set; }

    public Color GainersLosersPanel_PanelBorderColor { get; set; }

    public Color GainersLosersPanel_PanelSeparatorColor { get; set; }

    [DisplayName("PrimaryFontColor")]
    public Color HistoryScrollBar_BorderColor { get; set; }

    public Color HistoryScrollBar_ScrollColor { get; set; }

    public Color InertButtonBackgroundHoverColor { get; set; }

    [DisplayName("PrimaryColor")]
    public Color InfoBarToolStrip_BackColor { get; set; }

    [DisplayName("PrimaryColor")]
    public Color InfoBarToolStrip_GradientColor { get; set; }

    /// <summary>
    /// Among the alternative input slots the four backgrounds are unkeyed. Active and hover borders
    /// take SelectColor, the normal border takes InputBorderColor, and the disabled border is
    /// unkeyed. All four foregrounds and the watermark take SecondaryFontColor, so after a load
    /// disabled text looks the same as enabled text. The unkeyed InfoIcon_ForegroundColor is
    /// declared in the middle of this group.
    /// </summary>
    [WPFColor]
    public Color Input_Alternative_BackGround_Active_Color { get; set; }

    [WPFColor]
    public Color Input_Alternative_BackGround_Color { get; set; }

    [WPFColor]
    public Color Input_Alternative_BackGround_Disabled_Color { get; set; }

    [WPFColor]
    public Color Input_Alternative_BackGround_Hover_Color { get; set; }

    [DisplayName("SelectColor")]
    [WPFColor]
    public Color Input_Alternative_Border_Active_Color { get; set; }

    [WPFColor]
    [DisplayName("InputBorderColor")]
    public Color Input_Alternative_Border_Color { get; set; }

    [WPFColor]
    public Color Input_Alternative_Border_Disabled_Color { get; set; }

    [WPFColor]
    [DisplayName("SelectColor")]
    public Color Input_Alternative_Border_Hover_Color { get; set; }

    [DisplayName("SecondaryFontColor")]
    [WPFColor]
    public Color Input_Alternative_ForeGround_Active_Color { get; set; }

    [WPFColor]
    [DisplayName("SecondaryFontColor")]
    public Color Input_Alternative_ForeGround_Color { get; set; }

    [DisplayName("SecondaryFontColor")]
    [WPFColor]
    public Color Input_Alternative_ForeGround_Disabled_Color { get; set; }

    public Color InfoIcon_ForegroundColor { get; set; }

    [WPFColor]
    [DisplayName("SecondaryFontColor")]
    public Color Input_Alternative_ForeGround_Hover_Color { get; set; }

    [DisplayName("SecondaryFontColor")]
    [WPFColor]
    public Color Input_Alternative_WaterMark_Font_Color { get; set; }

    /// <summary>
    /// Of the six plain input border slots, the normal and disabled borders take InputBorderColor
    /// and the hover border SelectColor. Active, error and ok stay unkeyed, so validation colours
    /// come only from code.
    /// </summary>
    [WPFColor]
    public Color Input_Border_Active_Color { get; set; }

    [WPFColor]
    [DisplayName("InputBorderColor")]
    public Color Input_Border_Color { get; set; }

    [WPFColor]
    [DisplayName("InputBorderColor")]
    public Color Input_Border_Disabled_Color { get; set; }

    [WPFColor]
    public Color Input_Border_Error_Color { get; set; }

    [WPFColor]
    [DisplayName("SelectColor")]
    public Color Input_Border_Hover_Color { get; set; }

    [WPFColor]
    public Color Input_Border_Ok_Color { get; set; }

    public Color IPOCalendarPanel_CalendarRangeLabelForegroundColor { get; set; }

    public Color IPOCalendarPanel_InfoWindowBackgroundColor { get; set; }

    public Color LabelCustomForeColor { get; set; }

    [WPFColor]
    [DisplayName("SecondaryFontColor")]
    public Color LabelForeColor { get; set; }

    public Color LabelsControl_AdditionalTextColor { get; set; }

    public Color LabelsControl_NAColor { get; set; }

    public Color LabelsControl_NegativeColor { get; set; }

    public Color LabelsControl_PositiveColor { get; set; }

    public Color LabelsControl_SeparatorColor { get; set; }

    public Color LabelsControl_TextColor { get; set; }

    [DisplayName("PrimaryFontColor")]
    public Color LabelShadowColor { get; set; }

    public Color LimitOrderColorBack { get; set; }

    [DisplayName("PrimaryFontColor")]
    public Color LimitOrderColorFore { get; set; }

    [WPFColor]
    [DisplayName("SelectColor")]
    public Color LinkColor { get; set; }

    [DisplayName("PrimaryFontColor")]
    public Color LinkShadowColor { get; set; }

    /// <summary>
    /// Unlike the three login screen slots after it, this border is a System.Drawing.Color
    /// auto-property, so it is stored in its own backing field rather than in the mediaColors
    /// dictionary.
    /// </summary>
    [WPFColor]
    public Color LoginScreen_Border_Color { get; set; }

    /// <summary>
    /// The getter and setter pass no name, so CallerMemberName supplies the property name,
    /// LoginScreen_Background_Color, as the dictionary key. Reading before any write returns
    /// default(System.Windows.Media.Color). There is no DisplayName, so ToXml never selects this
    /// slot and FromXml never assigns it.
    /// </summary>
    [WPFColor]
    public System.Windows.Media.Color LoginScreen_Background_Color { get => GetMediaColor<System.Windows.Media.Color>(); set => SetMediaColor(value); }

    /// <summary>
    /// The close button default and hover colours are stored the same way under their own property
    /// names, so each of the three login screen media slots has its own dictionary entry.
    /// </summary>
    [WPFColor]
    public System.Windows.Media.Color LoginScreen_CloseButton_DefaultColor { get => GetMediaColor<System.Windows.Media.Color>(); set => SetMediaColor(value); }

    [WPFColor]
    public System.Windows.Media.Color LoginScreen_CloseButton_HoverColor { get => GetMediaColor<System.Windows.Media.Color>(); set => SetMediaColor(value); }

    public Color MainFormBase_BackgroundColor { get; set; }

    public Color MainFormBase_BorderSecription_OuterColor { get; set; }

    [DisplayName("PrimaryColor")]
    public Color MainFormBase_CaptionPanel_BackColor { get; set; }

    public Color MamAccountMrg_QuickTableRow_Disabled_ForeColor { get; set; }

    [DisplayName("PrimaryColor")]
    public Color MamManagerCtrl_PanelOE_BorderDescription_InnerColor { get; set; }

    [DisplayName("PrimaryColor")]
    public Color MamManagerCtrl_PanelOE_BorderDescription_OuterColor { get; set; }

    public Color MarketConsensusPanel_FilterPanelBackgroundColor { get; set; }

    [DisplayName("PrimaryContrastFontColor")]
    public Color MarketConsensusPanel_FilterPanelForegroundDefaultColor { get; set; }

    [DisplayName("SelectColor")]
    public Color MarketConsensusPanel_FilterPanelForegroundSelectedColor { get; set; }

    public Color MarketConsensusPanel_ProgressBarBackgroundColor { get; set; }

    public Color MarketConsensusPanel_ProgressBarLongForegroundColor { get; set; }

    public Color MarketConsensusPanel_ProgressBarShortForegroundColor { get; set; }

    public Color MarketDepth_focused_item_color { get; set; }

    public Color MarketDepth_focused_item_fore_color { get; set; }

    /// <summary>
    /// Layer 0 of market depth keys its bid background to BuyColor and its offer background to
    /// SellColor. All ten bid and offer fore colours across layers 0 to 4 take
    /// PrimaryContrastFontColor, so every depth level's text changes together on load.
    /// </summary>
    [DisplayName("BuyColor")]
    public Color MarketDepth_Layer0_Bids_BackColor { get; set; }

    [DisplayName("PrimaryContrastFontColor")]
    public Color MarketDepth_Layer0_Bids_ForeColor { get; set; }

    [DisplayName("SellColor")]
    public Color MarketDepth_Layer0_Offers_BackColor { get; set; }

    [DisplayName("PrimaryContrastFontColor")]
    public Color MarketDepth_Layer0_Offers_ForeColor { get; set; }

    /// <summary>
    /// The bid and offer backgrounds of layers 1 to 4 are unkeyed. After a load only layer 0's
    /// background tracks the buy and sell colours, and deeper layers keep the shades that code
    /// assigns.
    /// </summary>
    public Color MarketDepth_Layer1_Bids_BackColor { get; set; }

    [DisplayName("PrimaryContrastFontColor")]
    public Color MarketDepth_Layer1_Bids_ForeColor { get; set; }

    public Color MarketDepth_Layer1_Offers_BackColor { get; set; }

    [DisplayName("PrimaryContrastFontColor")]
    public Color MarketDepth_Layer1_Offers_ForeColor { get; set; }

    public Color MarketDepth_Layer2_Bids_BackColor { get; set; }

    [DisplayName("PrimaryContrastFontColor")]
    public Color MarketDepth_Layer2_Bids_ForeColor { get; set; }

    public Color MarketDepth_Layer2_Offers_BackColor { get; set; }

    [DisplayName("PrimaryContrastFontColor")]
    public Color MarketDepth_Layer2_Offers_ForeColor { get; set; }

    public Color MarketDepth_Layer3_Bids_BackColor { get; set; }

    [DisplayName("PrimaryContrastFontColor")]
    public Color MarketDepth_Layer3_Bids_ForeColor { get; set; }

    public Color MarketDepth_Layer3_Offers_BackColor { get; set; }

    [DisplayName("PrimaryContrastFontColor")]
    public Color MarketDepth_Layer3_Offers_ForeColor { get; set; }

    public Color MarketDepth_Layer4_Bids_BackColor { get; set; }

    [DisplayName("PrimaryContrastFontColor")]
    public Color MarketDepth_Layer4_Bids_ForeColor { get; set; }

    public Color MarketDepth_Layer4_Offers_BackColor { get; set; }

    [DisplayName("PrimaryContrastFontColor")]
    public Color MarketDepth_Layer4_Offers_ForeColor { get; set; }

    public Color MarketDepth_SizeHistogram_DefaultForeColor { get; set; }

    [DisplayName("PrimaryColor")]
    public Color MarketDepth_TableBackColor { get; set; }

    public Color MatrixCellControl_BackgroundColor { get; set; }

    public Color MatrixCellControl_ForegroundColor { get; set; }

    public Color MatrixCellControl_DetailQuoteDesign_DefaultBackgroundColor { get; set; }

    public Color MatrixCellControl_DetailQuoteDesign_HoverBackgroundColor { get; set; }

    public Color MatrixCellControl_DetailQuoteDesign_PressedBackgroundColor { get; set; }

    public Color MatrixCellControl_DetailQuoteDesign_DefaultBorderColor { get; set; }

    public Color MatrixCellControl_DetailQuoteDesign_AddNew_DefaultBackground { get; set; }

    public Color MatrixCellControl_DetailQuoteDesign_AddNew_DefaultBorderColor { get; set; }

    public Color MatrixCellControl_DetailQuoteDesign_AddNew_HoverBorderColor { get; set; }

    public Color MatrixCellControl_SeparatorBottomColor { get; set; }

    public Color MenuStripDotColor { get; set; }

    public Color menuUnreadedStateColor { get; set; }

    /// <summary>
    /// The metric card takes PrimaryColor for its background and name background, PrimaryDarkColor
    /// for its default border and SelectColor for its hover border. Hover therefore changes only
    /// the border after a load.
    /// </summary>
    [DisplayName("PrimaryColor")]
    public Color MetricCard_BackgroundColor { get; set; }

    [DisplayName("PrimaryDarkColor")]
    public Color MetricCard_BorderDefaultColor { get; set; }

    [DisplayName("SelectColor")]
    public Color MetricCard_BorderHoverColor { get; set; }

    [DisplayName("PrimaryColor")]
    public Color MetricCard_NameBackgroundColor { get; set; }

    public Color ModelCard_BackgroundColor { get; set; }

    public Color ModelCard_ModelDescriptionBackgroundColor { get; set; }

    [DisplayName("PrimaryContrastFontColor")]
    public Color ModelCard_ModelDescriptionForegroundColor { get; set; }

    [DisplayName("SelectColor")]
    public Color ModelCard_ModelLastUpdateDateForegroundColor { get; set; }

    public Color ModelCard_ModelLastUpdateForegroundColor { get; set; }

    public Color ModelCard_ModelNameForegroudColor { get; set; }

    [DisplayName("PrimaryColor")]
    public Color ModelCardList_AddItemButtonBackgroundDefaultColor { get; set; }

    [DisplayName("PrimaryDarkColor")]
    public Color ModelCardList_AddItemButtonBorderDefaultColor { get; set; }

    [DisplayName("PrimaryColor")]
    public Color ModelCardList_BackgroundColor { get; set; }

    [DisplayName("PrimaryColor")]
    public Color ModifyScreenAdvanced_BackColor { get; set; }

    /// <summary>
    /// These MonthCalendar slots are separate from the MonthCalendar_Panel_BackColor and
    /// MonthCalendar_BackColor pair above. The current-date border and selected-date fill take
    /// SelectColor, the text and in-rect text SecondaryFontColor, and the day header text
    /// PrimaryContrastFontColor. The rest are unkeyed.
    /// </summary>
    public Color MonthCalendar_Back { get; set; }

    [DisplayName("SelectColor")]
    public Color MonthCalendar_CurDateBorder { get; set; }

    public Color MonthCalendar_DaysRect { get; set; }

    public Color MonthCalendar_DaysNamesBackgroundColor { get; set; }

    public Color MonthCalendar_Rect { get; set; }

    [DisplayName("SelectColor")]
    public Color MonthCalendar_SelectedDateFill { get; set; }

    [DisplayName("SecondaryFontColor")]
    public Color MonthCalendar_Text { get; set; }

    [DisplayName("PrimaryContrastFontColor")]
    public Color MonthCalendar_DaysHeaderText { get; set; }

    public Color MonthCalendar_TextBlue { get; set; }

    [DisplayName("SecondaryFontColor")]
    public Color MonthCalendar_TextInRect { get; set; }

    public Color MonthCalendar_Border { get; set; }

    public Color MonthCalendar_TextMinMax { get; set; }

    public Color MonthCalendar_TextPrevNext { get; set; }

    public Color MonthCalendar_SelectedDay_BorderColor { get; set; }

    /// <summary>
    /// The most saturated ask background takes SellColor and the bid background BuyColor, and both
    /// fore colours take PrimaryContrastFontColor. This matches the layer 0 market depth keys, so
    /// these cells and layer 0 share colours after a load.
    /// </summary>
    [DisplayName("SellColor")]
    public Color MostSaturatedAskBackColor { get; set; }

    [DisplayName("PrimaryContrastFontColor")]
    public Color MostSaturatedAskForeColor { get; set; }

    [DisplayName("BuyColor")]
    public Color MostSaturatedBidBackColor { get; set; }

    [DisplayName("PrimaryContrastFontColor")]
    public Color MostSaturatedBidForeColor { get; set; }

    [DisplayName("PrimaryColor")]
    public Color NavigationControl_BackColor { get; set; }

    public Color NewDictionaryPanel_ContentTree_BackColor { get; set; }

    /// <summary>
    /// All six bottom window and tool strip panel backgrounds take PrimaryColor. A PrimaryColor
    /// element therefore paints the bottom, content, left, right and top tool strip panels
    /// identically.
    /// </summary>
    [DisplayName("PrimaryColor")]
    public Color NewNetTrader_BottomWindowPanel_BackColor { get; set; }

    [DisplayName("PrimaryColor")]
    public Color NewNetTrader_ToolStripContainer_BottomToolStripPanel_BackColor { get; set; }

    [DisplayName("PrimaryColor")]
    public Color NewNetTrader_ToolStripContainer_ContentPanel_BackColor { get; set; }

    [DisplayName("PrimaryColor")]
    public Color NewNetTrader_ToolStripContainer_LeftToolStripPanel_BackColor { get; set; }

    [DisplayName("PrimaryColor")]
    public Color NewNetTrader_ToolStripContainer_RightToolStripPanel_BackColor { get; set; }

    [DisplayName("PrimaryColor")]
    public Color NewNetTrader_ToolStripContainer_TopToolStripPanel_BackColor { get; set; }

    public Color NewsItem_QuickTableRow_Readed_ForeColor { get; set; }

    public Color NotifyWindow_BackgroundColor { get; set; }

    [DisplayName("PrimaryFontColor")]
    public Color NotifyWindow_ForegroundColor { get; set; }

    /// <summary>
    /// The market data control's default background takes PrimaryDarkColor and its hover background
    /// PrimaryColor. Its borders are unkeyed. Within the VWAP sub-panel only the default border is
    /// keyed, as PrimaryColor.
    /// </summary>
    [DisplayName("PrimaryDarkColor")]
    public Color OeMarketDataControl_BackgroundDefaultColor { get; set; }

    [DisplayName("PrimaryColor")]
    public Color OeMarketDataControl_BackgroundHoverColor { get; set; }

    public Color OeMarketDataControl_BorderDefaultColor { get; set; }

    public Color OeMarketDataControl_BorderHoverColor { get; set; }

    public Color OeMarketDataControl_ShowVwapPanel_BackgroundDefaultColor { get; set; }

    public Color OeMarketDataControl_ShowVwapPanel_BackgroundHoverColor { get; set; }

    [DisplayName("PrimaryColor")]
    public Color OeMarketDataControl_ShowVwapPanel_BorderDefaultColor { get; set; }

    public Color OeMarketDataControl_ShowVwapPanel_BorderHoverColor { get; set; }

    public Color OeMarketDataControl_ShowVwapPanel_SpreadLabelForegroundColor { get; set; }

    public Color OldPanelBorderColor { get; set; }

    public Color OptionMaster_RightPanelLeftBorderColor { get; set; }

    public Color OptionMaster_InfoPanel_BorderColor { get; set; }

    public Color OptionMaster_AtmStrikeColor { get; set; }

    public Color OptionMaster_InfoPanel_BackgroundColor { get; set; }

    public Color OptionMaster_StdColor { get; set; }

    public Color OptionMaster_stdColor_x_2 { get; set; }

    public Color OptionMasterAnalyzerIntrinsicPnLColor { get; set; }

    public Color OptionMasterAnalyzerPnLColor { get; set; }

    public Color OptionMasterCalculatorSeparatorColor { get; set; }

    public Color OptionMasterTestOnPaperDenyShortPositionsColor { get; set; }

    public Color OptionMasterVolatilityModel_VannaVolga { get; set; }

    [DisplayName("PrimaryColor")]
    public Color OptionTraderClassicControl_AtmStrikeCellColor { get; set; }

    [DisplayName("PrimaryColor")]
    public Color OptionTraderClassicControl_StrikeCellColor { get; set; }

    [DisplayName("PrimaryColor")]
    public Color OptionTraderClassicControl_TableStrikes_RowBackColor { get; set; }

    [DisplayName("PrimaryColor")]
    public Color PanelSettingsScreenBackColor { get; set; }

    public Color PositionSizeCalculator_BackgroundCheckedColor { get; set; }

    public Color PositionSizeCalculator_BackgroundCheckedHoverColor { get; set; }

    [DisplayName("SelectColor")]
    public Color PortfolioManagementOrdersPreviewBuyColumnColor { get; set; }

    public Color PortfolioManagementOrdersPreviewBuyRowColor { get; set; }

    public Color PortfolioManagementOrdersPreviewSellRowColor { get; set; }

    public Color PortfolioManagementOwnerColumnColor { get; set; }

    public Color PrevCloseLineColor { get; set; }

    public Color PrevSettlementPriceLineColor { get; set; }

    /// <summary>
    /// Of the product card slots, only the description fore colour and the subscribe button's
    /// default fore colour are keyed, both as PrimaryContrastFontColor. Backgrounds, borders and
    /// the hover and pressed states of all three card buttons stay unkeyed.
    /// </summary>
    public Color ProductCardBackgroundDefaultColor { get; set; }

    public Color ProductCardBackgroundHoverColor { get; set; }

    public Color ProductCardBorderDefaultColor { get; set; }

    public Color ProductCardBorderHoverColor { get; set; }

    [DisplayName("PrimaryContrastFontColor")]
    public Color ProductCardDescriptionForegroundColor { get; set; }

    public Color ProductCardPriceDescriptionForegroundColor { get; set; }

    public Color ProductCardSubscribeButtonDefaultBorderColor { get; set; }

    public Color ProductCardSubscribeButtonDefaultBackgroundColor { get; set; }

    [DisplayName("PrimaryContrastFontColor")]
    public Color ProductCardSubscribeButtonDefaultForegroundColor { get; set; }

    public Color ProductCardSubscribeButtonHoverBackgroundColor { get; set; }

    public Color ProductCardSubscribeButtonPressedBackgroundColor { get; set; }

    public Color ProductCardSubscribeButtonHoverBorderColor { get; set; }

    public Color ProductCardSubscribeButtonPressedBorderColor { get; set; }

    public Color ProductCardSubscribeButtonHoverForegroundColor { get; set; }

    public Color ProductCardSubscribeButtonPressedForegroundColor { get; set; }

    public Color ProductCardUnsubscribeButtonDefaultBackgroundColor { get; set; }

    public Color ProductCardUnsubscribeButtonDefaultBorderColor { get; set; }

    public Color ProductCardUnsubscribeButtonDefaultForegroundColor { get; set; }

    public Color ProductCardUnsubscribeButtonHoverForegroundColor { get; set; }

    public Color ProductCardUnsubscribeButtonPressedForegroundColor { get; set; }

    public Color ProductCardUnsubscribeButtonHoverBackgroundColor { get; set; }

    public Color ProductCardUnsubscribeButtonPressedBackgroundColor { get; set; }

    public Color ProductCardUnsubscribeButtonHoverBorderColor { get; set; }

    public Color ProductCardUnsubscribeButtonPressedBorderColor { get; set; }

    public Color ProductCardCancelRequestButtonDefaultBackgroundColor { get; set; }

    public Color ProductCardCancelRequestButtonHoverBackgroundColor { get; set; }

    public Color ProductCardCancelRequestButtonPressedBackColor { get; set; }

    public Color ProductCardCancelRequestButtonDefaultBorderColor { get; set; }

    public Color ProductCardCancelRequestButtonHoverBorderColor { get; set; }

    public Color ProductCardCancelRequestButtonPressedBorderColor { get; set; }

    public Color ProductCardCancelRequestButtonDefaultForegroundColor { get; set; }

    public Color ProductCardCancelRequestButtonHoverForegroundColor { get; set; }

    public Color ProductCardCancelRequestButtonPressedForegroundColor { get; set; }

    public Color ProductHistoryItemApprovedForegroundColor { get; set; }

    public Color ProductHistoryItemCancelledForegroundColor { get; set; }

    public Color ProductHistoryItemRejectedForegroundColor { get; set; }

    public Color ProductHistoryItemSubscribeForegroundColor { get; set; }

    public Color ProductsCatalougeBackgroundColor { get; set; }

    public Color ProductsCatalougeHeaderBackgroundColor { get; set; }

    public Color ProductsCategoryForegroundCollapsedColor { get; set; }

    public Color ProductsCategoryForegroundExpandedColor { get; set; }

    public Color ProductsCategoryBackgroundDefaultColor { get; set; }

    public Color ProductsCategoryBackgroundHoverColor { get; set; }

    public Color ProductsCategoryBorderDefaultColor { get; set; }

    public Color ProductsCategoryBorderHoverColor { get; set; }

    public Color ProgressBar_BackgroundColor { get; set; }

    public Color ProgressBar_FillColor { get; set; }

    public Color ProgressBar_ForegroundColor { get; set; }

    [DisplayName("SecondaryFontColor")]
    public Color PropertySetupScreen_GroupsTable_SelectedForeColor { get; set; }

    [DisplayName("PrimaryColor")]
    public Color PropertySetupScreen_BackColor { get; set; }

    public Color QuickTable_BorderColor { get; set; }

    public Color QuickTable_ColumnResizeNotActiveColor { get; set; }

    public Color QuickTable_ColumnResizeActiveColor { get; set; }

    public Color QuickTable_DisableTableColor { get; set; }

    public Color QuickTable_OldItemBackColor { get; set; }

    public Color QuickTable_Side_BuyColor { get; set; }

    /// <summary>
    /// The sell side colour is keyed SellColor, but the buy side slot beside it is unkeyed, so
    /// after a load only the sell side of the table follows the palette.
    /// </summary>
    [DisplayName("SellColor")]
    public Color QuickTable_Side_SellColor { get; set; }

    public Color RadioButton_DefaultBorderColor { get; set; }

    public Color RadioButton_DisabledBorderColor { get; set; }

    public Color RadioButton_HoverBorderColor { get; set; }

    public Color RadioButton_CheckedDefaultBackgroundColor { get; set; }

    public Color RadioButton_CheckedDisabledBackgroundColor { get; set; }

    public Color RadioButton_DefaultForegroundColor { get; set; }

    public Color RadioButton_DisabledForegroundColor { get; set; }

    public Color RegistrationScreen_Panel_BottomBorderDescription_InnerColor { get; set; }

    [DisplayName("PrimaryColor")]
    public Color ReportSelector_BorderPanel_BackColor { get; set; }

    public Color ReportSelector_BorderPanel_SeparatorTopColor { get; set; }

    public Color ReportSelector_BorderPanel_SeparatorBottomColor { get; set; }

    /// <summary>
    /// The risk details default background takes BuyColor; its hover background is unkeyed and can
    /// be any colour relative to it.
    /// </summary>
    [DisplayName("BuyColor")]
    public Color RiskDetailsPanelBackgroundDefaultColor { get; set; }

    public Color RiskDetailsPanelBackgroundHoverColor { get; set; }

    [DisplayName("PrimaryColor")]
    public Color Scalper_BackGroundColor { get; set; }

    public Color Scalper_FadeBackGroundColor { get; set; }

    /// <summary>
    /// In the impulse indicator the border pen takes PrimaryDarkColor and the sell bar SellColor.
    /// The buy bar, both overflow colours and both grid colours are unkeyed.
    /// </summary>
    [DisplayName("PrimaryDarkColor")]
    public Color Scalper_ImpulceIndicator_BorderPenColor { get; set; }

    public Color Scalper_ImpulceIndicator_BuyBarColor { get; set; }

    public Color Scalper_ImpulceIndicator_BuyBarOverflowColor { get; set; }

    [DisplayName("SellColor")]
    public Color Scalper_ImpulceIndicator_SellBarColor { get; set; }

    public Color Scalper_ImpulceIndicator_SellBarOverflowColor { get; set; }

    public Color Scalper_ImpulceIndicator_StrongGridColor { get; set; }

    public Color Scalper_ImpulceIndicator_WeakGridColor { get; set; }

    public Color Scalper_IncreaseVolumeIndicator_AskBackgroundColor { get; set; }

    /// <summary>
    /// The ask full-sum colour is keyed SellColor, while the bid full-sum, background and text
    /// slots on both sides are unkeyed.
    /// </summary>
    [DisplayName("SellColor")]
    public Color Scalper_IncreaseVolumeIndicator_AskFullSumColor { get; set; }

    public Color Scalper_IncreaseVolumeIndicator_AskTextColor { get; set; }

    public Color Scalper_IncreaseVolumeIndicator_BidBackgroundColor { get; set; }

    public Color Scalper_IncreaseVolumeIndicator_BidFullSumColor { get; set; }

    public Color Scalper_IncreaseVolumeIndicator_BidTextColor { get; set; }

    [DisplayName("PrimaryColor")]
    public Color Scalper_Info_BackGrountColor { get; set; }

    public Color Scalper_Info_GridColor { get; set; }

    [DisplayName("PrimaryDarkColor")]
    public Color Scalper_Info_SLTPBackGroundColor { get; set; }

    [DisplayName("SecondaryFontColor")]
    public Color Scalper_Info_TextLabelColor { get; set; }

    [DisplayName("SecondaryFontColor")]
    public Color Scalper_Info_TextValueColor { get; set; }

    /// <summary>
    /// In the scalper market depth, best ask and best bid text and volume ask and bid text take
    /// SecondaryFontColor. The minus-order text and volume ask background take SellColor, and the
    /// spread background takes PrimaryDarkColor. The plain ask and bid backgrounds and text, the
    /// grid, the hover pen and the plus-order colours are unkeyed.
    /// </summary>
    public Color Scalper_MarketDepth_AskBackgroundColor { get; set; }

    public Color Scalper_MarketDepth_AskTextColor { get; set; }

    public Color Scalper_MarketDepth_BestAskBackgroundColor { get; set; }

    [DisplayName("SecondaryFontColor")]
    public Color Scalper_MarketDepth_BestAskTextColor { get; set; }

    public Color Scalper_MarketDepth_BestBidBackgroundColor { get; set; }

    [DisplayName("SecondaryFontColor")]
    public Color Scalper_MarketDepth_BestBidTextColor { get; set; }

    public Color Scalper_MarketDepth_BidBackgroundColor { get; set; }

    public Color Scalper_MarketDepth_BidTextColor { get; set; }

    public Color Scalper_MarketDepth_GridColor { get; set; }

    public Color Scalper_MarketDepth_HoverPenColor { get; set; }

    public Color Scalper_MarketDepth_MaxVolumeAskBackgroundColor { get; set; }

    public Color Scalper_MarketDepth_MaxVolumeBidBackgroundColor { get; set; }

    public Color Scalper_MarketDepth_MinusOrderBackgroundColor { get; set; }

    [DisplayName("SellColor")]
    public Color Scalper_MarketDepth_MinusOrderTextColor { get; set; }

    public Color Scalper_MarketDepth_ModifyOrderBackground { get; set; }

    public Color Scalper_MarketDepth_PlusOrderBackgroundColor { get; set; }

    public Color Scalper_MarketDepth_PlusOrderTextColor { get; set; }

    [DisplayName("PrimaryDarkColor")]
    public Color Scalper_MarketDepth_SpreadBackgroundColor { get; set; }

    public Color Scalper_MarketDepth_SpreadTextColor { get; set; }

    [DisplayName("SellColor")]
    public Color Scalper_MarketDepth_VolumeAskBackgroundColor { get; set; }

    [DisplayName("SecondaryFontColor")]
    public Color Scalper_MarketDepth_VolumeAskTextColor { get; set; }

    public Color Scalper_MarketDepth_VolumeBidBackgroundColor { get; set; }

    [DisplayName("SecondaryFontColor")]
    public Color Scalper_MarketDepth_VolumeBidTextColor { get; set; }

    public Color Scalper_OverlayIndicator_1_Color { get; set; }

    public Color Scalper_OverlayIndicator_2_Color { get; set; }

    public Color Scalper_OverlayIndicator_3_Color { get; set; }

    /// <summary>
    /// The position info slots: buy-sell and no-P/L backgrounds take SecondaryColor with
    /// PrimaryDarkColor text. Loss and sell backgrounds take SellColor. Buy, loss and profit text
    /// take PrimaryContrastFontColor, and sell text takes PrimaryColor. The buy and profit
    /// backgrounds and this hover background are unkeyed.
    /// </summary>
    public Color Scalper_PositionInfo_BackgroundHoverColor { get; set; }

    public Color Scalper_PositionInfo_Buy_BackGrountColor { get; set; }

    [DisplayName("PrimaryContrastFontColor")]
    public Color Scalper_PositionInfo_Buy_TextColor { get; set; }

    [DisplayName("SecondaryColor")]
    public Color Scalper_PositionInfo_BuySell_BackGrountColor { get; set; }

    [DisplayName("PrimaryDarkColor")]
    public Color Scalper_PositionInfo_BuySell_TextColor { get; set; }

    [DisplayName("SellColor")]
    public Color Scalper_PositionInfo_Loss_BackGrountColor { get; set; }

    [DisplayName("PrimaryContrastFontColor")]
    public Color Scalper_PositionInfo_Loss_TextColor { get; set; }

    [DisplayName("SecondaryColor")]
    public Color Scalper_PositionInfo_NonePnL_BackGrountColor { get; set; }

    [DisplayName("PrimaryDarkColor")]
    public Color Scalper_PositionInfo_NonePnL_TextColor { get; set; }

    public Color Scalper_PositionInfo_Profit_BackGrountColor { get; set; }

    [DisplayName("PrimaryContrastFontColor")]
    public Color Scalper_PositionInfo_Profit_TextColor { get; set; }

    [DisplayName("SellColor")]
    public Color Scalper_PositionInfo_Sell_BackGrountColor { get; set; }

    [DisplayName("PrimaryColor")]
    public Color Scalper_PositionInfo_Sell_TextColor { get; set; }

    public Color Scalper_Tick_AskColor { get; set; }

    public Color Scalper_Tick_BidColor { get; set; }

    /// <summary>
    /// In scalper time and sales, buy text takes PrimaryContrastFontColor while sell and spread
    /// text take SecondaryFontColor. All three backgrounds are unkeyed.
    /// </summary>
    public Color Scalper_TimeSales_BuyBackGroundColor { get; set; }

    [DisplayName("PrimaryContrastFontColor")]
    public Color Scalper_TimeSales_BuyTextColor { get; set; }

    public Color Scalper_TimeSales_SellBackGroundColor { get; set; }

    [DisplayName("SecondaryFontColor")]
    public Color Scalper_TimeSales_SellTextColor { get; set; }

    public Color Scalper_TimeSales_SpreadBackGroundColor { get; set; }

    [DisplayName("SecondaryFontColor")]
    public Color Scalper_TimeSales_SpreadTextColor { get; set; }

    [DisplayName("PrimaryColor")]
    public Color ScalperControl_TooltipError_BackColor { get; set; }

    public Color ScalperControl_TooltipError_HeaderTextColor { get; set; }

    [DisplayName("PrimaryColor")]
    public Color ScalperControlBackGroundColor { get; set; }

    public Color ScalperGeneralSettingHighColor { get; set; }

    public Color ScalperGeneralSettingHighFontColor { get; set; }

    public Color ScalperGeneralSettingLowColor { get; set; }

    public Color ScalperGeneralSettingLowFontColor { get; set; }

    public Color ScalperGeneralSettingNewOrderPenColor { get; set; }

    public Color ScalperGeneralSettingSpreadSpaceColor { get; set; }

    [DisplayName("PrimaryDarkColor")]
    public Color ScalperGridColor { get; set; }

    [DisplayName("PrimaryColor")]
    public Color ScalperHeaderRendererBackColor { get; set; }

    public Color ScalperHeaderRendererFontColor { get; set; }

    public Color ScalperHeaderRendererSeparatorColor { get; set; }

    [DisplayName("SecondaryColor")]
    public Color ScalperHighLowRendererBackColor { get; set; }

    [DisplayName("PrimaryDarkColor")]
    public Color ScalperHighLowRendererBarColor { get; set; }

    public Color ScalperHighLowRendererSpreadColor { get; set; }

    public Color ScalperMouseTradingBuyBackColor { get; set; }

    public Color ScalperMouseTradingSellBackColor { get; set; }

    /// <summary>
    /// The best ask cell takes SellColor and the best bid cell BuyColor. Their font colours, the
    /// price font colour and the size renderer colours are unkeyed.
    /// </summary>
    [DisplayName("SellColor")]
    public Color ScalperPriceRendererBestAskCellColor { get; set; }

    public Color ScalperPriceRendererBestAskFontColor { get; set; }

    [DisplayName("BuyColor")]
    public Color ScalperPriceRendererBestBidCellColor { get; set; }

    public Color ScalperPriceRendererBestBidFontColor { get; set; }

    public Color ScalperPriceRendererPriceFontColor { get; set; }

    public Color ScalperSizeRendererFontColor { get; set; }

    public Color ScalperSizeRendererSizeBarColor { get; set; }

    /// <summary>
    /// Of the three WPFColor scroll slots only the thumb is keyed, as PrimaryDarkColor. The scroll
    /// background and the thumb hover colour are unkeyed, so hover contrast after a load depends on
    /// code-assigned values.
    /// </summary>
    [WPFColor]
    public Color scrollbackgroundColor { get; set; }

    [DisplayName("PrimaryDarkColor")]
    [WPFColor]
    public Color scrollThumbColor { get; set; }

    [WPFColor]
    public Color scrollThumbHoverColor { get; set; }

    [DisplayName("PrimaryFontColor")]
    public Color SearchBorderColor { get; set; }

    [DisplayName("PrimaryColor")]
    public Color SearchControlBackground { get; set; }

    public Color SearchControlForegroundInfoTextColor { get; set; }

    public Color SearchControlInfoTextSeparatorColor { get; set; }

    /// <summary>
    /// The display name matches the property name, but other slots share SellColor, among them bar,
    /// wick and button borders declared earlier. ToXml writes the SellColor entry from whichever of
    /// these GetProperties returns first. FromXml sets all of them to one value, this property
    /// included.
    /// </summary>
    [DisplayName("SellColor")]
    public Color SellColor { get; set; }

    public Color SettlementPriceLineColor { get; set; }

    [DisplayName("PrimaryFontColor")]
    public Color Sigarete_BorderColor { get; set; }

    public Color Sigarete_EmptyBarColor { get; set; }

    public Color Sigarete_LeftColor { get; set; }

    public Color Sigarete_RightColor { get; set; }

    public Color Sigarete_TextSubItemsColor { get; set; }

    public Color Sigarete_TopLabelColor { get; set; }

    [DisplayName("PrimaryContrastFontColor")]
    public Color SignScreen_NameLabelForegroundColor { get; set; }

    public Color SignScreen_NamePanelBackgroundColor { get; set; }

    public Color SignScreen_WebBrowserBackgroundColor { get; set; }

    public Color SignScreen_WebBrowserForegroundColor { get; set; }

    public Color SnapshotScreenAskForegroundColor { get; set; }

    /// <summary>
    /// Snapshot bid text takes SelectColor and volume text PrimaryContrastFontColor, while ask
    /// text, change text and the main background are unkeyed. Bid and ask text can therefore
    /// diverge after a load.
    /// </summary>
    [DisplayName("SelectColor")]
    public Color SnapshotScreenBidForegroundColor { get; set; }

    public Color SnapshotScreenChangeForegroundColor { get; set; }

    public Color SnapshotScreenMainBackgroundColor { get; set; }

    [DisplayName("PrimaryContrastFontColor")]
    public Color SnapshotScreenVolumeForegroundColor { get; set; }

    public Color SnapshotScreenGetSnapshotForegroundDefault { get; set; }

    public Color SnapshotScreenGetSnapshotForegroundHover { get; set; }

    public Color SnapshotScreenGetSnapshotForegroundDisabled { get; set; }

    public Color SnapshotScreenDelayedDataForegroundDefault { get; set; }

    public Color OeSnapshotControlTextBoxForegroundColor { get; set; }

    public Color SplitterDefaultColor { get; set; }

    public Color SplitterHoverColor { get; set; }

    public Color StatusBar_DealTicket_NormalTitleColor { get; set; }

    public Color StatusBar_DealTicket_NormalTitleHoverColor { get; set; }

    public Color StatusBar_DealTicket_RejectTitleColor { get; set; }

    public Color StatusBar_DealTicket_RejectTitleHoverColor { get; set; }

    /// <summary>
    /// The status bar default text takes PrimaryFontColor and the entitlement product title brush
    /// SelectColor. The deal ticket, update, lock trading and trading idea title slots are unkeyed.
    /// </summary>
    [DisplayName("PrimaryFontColor")]
    public Color StatusBar_DefaultTextColor { get; set; }

    public Color StatusBar_DefaultTextHoverColor { get; set; }

    [DisplayName("SelectColor")]
    public Color StatusBar_EntitlementProduct_DealTicket_NormalTitleBrush { get; set; }

    public Color StatusBar_Trading_Idea_DealTicket_NormalTitleColorBrush { get; set; }

    public Color StatusBar_Trading_Idea_DealTicket_NormalTitleHoverColorBrush { get; set; }

    public Color StatusBar_Update_ForegroundColor { get; set; }

    public Color StatusBar_Update_BackgroundDefaultColor { get; set; }

    public Color StatusBar_Update_BackgroundHoverColor { get; set; }

    public Color StatusBar_Update_BorderColor { get; set; }

    public Color StatusBar_LockTrading_Button_BackgroundLockedDefaultColor { get; set; }

    public Color StatusBar_LockTrading_Button_BackgroundLockedHoverColor { get; set; }

    public Color StatusBar_LockTrading_Button_BackgroundUnlockedDefaultColor { get; set; }

    public Color StatusBar_LockTrading_Button_BackgroundUnlockedHoverColor { get; set; }

    public Color StopOrderColorBack { get; set; }

    [DisplayName("PrimaryFontColor")]
    public Color StopOrderColorFore { get; set; }

    public Color SymbolGroupBackColor { get; set; }

    public Color SymbolLastPriceColor { get; set; }

    public Color SymbolNameColor { get; set; }

    public Color SymbolNegativeChangeColor { get; set; }

    public Color SymbolPostitiveChangeColor { get; set; }

    /// <summary>
    /// Only the active tab text is keyed, as SecondaryFontColor. The default, hovered and disabled
    /// tab text colours are unkeyed and unaffected by theme XML.
    /// </summary>
    [DisplayName("SecondaryFontColor")]
    public Color Tab_text_active { get; set; }

    public Color Tab_text_default { get; set; }

    public Color Tab_text_hovered { get; set; }

    public Color Tab_text_disabled { get; set; }

    [DisplayName("PrimaryColor")]
    public Color TableAlternativeRowBackColor { get; set; }

    [DisplayName("SecondaryFontColor")]
    public Color TableAlternativeRowForeColor { get; set; }

    [DisplayName("PrimaryColor")]
    public Color TableBackcolor { get; set; }

    public Color TableAlternativeBackgroundColor { get; set; }

    public Color TableDisabledForeColor { get; set; }

    [DisplayName("SecondaryColor")]
    public Color TableHoveredBackgroundColor { get; set; }

    public Color TableHoveredBorderColor { get; set; }

    [DisplayName("SecondaryFontColor")]
    public Color TableForeColor { get; set; }

    /// <summary>
    /// The grid colour shares PrimaryColor with TableBackcolor, TableRowBackColor and
    /// TableAlternativeRowBackColor. After a load grid lines, row backgrounds and alternate rows
    /// hold one value, so rows are told apart only by unkeyed slots or text.
    /// </summary>
    [DisplayName("PrimaryColor")]
    public Color TableGridColor { get; set; }

    public Color TableEditingCellBorderColor { get; set; }

    [DisplayName("PrimaryFontColor")]
    public Color TableGroupForeColor { get; set; }

    public Color TableExpandedGroupForeColor { get; set; }

    public Color TableGroupRowDefaultBackgroundColor { get; set; }

    public Color TableGroupRowDefaultBorderColor { get; set; }

    [DisplayName("SelectColor")]
    public Color TableGroupRowHoverBackgroundColor { get; set; }

    public Color TableGroupRowHoverBorderColor { get; set; }

    [DisplayName("PrimaryColor")]
    public Color TableHeaderBackColor { get; set; }

    [DisplayName("PrimaryFontColor")]
    public Color TableHeaderForeColor { get; set; }

    public Color TableParentRowBackColor { get; set; }

    public Color TableParentRowExpandCollapseDefaultColor { get; set; }

    [DisplayName("PrimaryColor")]
    public Color TableParentRowExpandCollapseHoverColor { get; set; }

    [DisplayName("PrimaryColor")]
    public Color TableRowBackColor { get; set; }

    public Color TableSearchMatchBackgroundColor { get; set; }

    [DisplayName("PrimaryContrastFontColor")]
    public Color TableSearchMatchForegroundColor { get; set; }

    /// <summary>
    /// Selection background takes SelectColor and selection text PrimaryContrastFontColor, the same
    /// pair used for search match text and several button states. A selected row therefore follows
    /// the palette in both parts.
    /// </summary>
    [DisplayName("SelectColor")]
    public Color TableSelectionBackColor { get; set; }

    [DisplayName("PrimaryContrastFontColor")]
    public Color TableSelectionForeColor { get; set; }

    public Color TableSettingsSelectedCategoriesColor { get; set; }

    [DisplayName("PrimaryColor")]
    public Color TableSettingsCategoriesColor { get; set; }

    public Color TableSettingsCategoriesBackgroundHoverColor { get; set; }

    public Color TableSettingsCategoriesBorderColor { get; set; }

    public Color TableCustomColumnButtonBackgroundDisabledColor { get; set; }

    public Color TableCustomColumnButtonBackgroundRegularColor { get; set; }

    public Color TableCustomColumnButtonBackgroundHoverColor { get; set; }

    public Color TableCustomColumnButtonForegroundDisabledColor { get; set; }

    public Color TableCustomColumnButtonForegroundNormalColor { get; set; }

    [DisplayName("PrimaryFontColor")]
    public Color TableSettingsCategoriesForeColor { get; set; }

    [DisplayName("PrimaryContrastFontColor")]
    public Color TableSettingsCategoriesSelectedForeColor { get; set; }

    public Color TableTotalForeColor { get; set; }

    public Color TableTotalBackColor { get; set; }

    public Color TableValueBlueBackColor { get; set; }

    public Color TableValueDownBackColor { get; set; }

    [DisplayName("SellColor")]
    public Color TableValueDownForeColor { get; set; }

    public Color TableValueRedBackColor { get; set; }

    public Color TableValueUpBackColor { get; set; }

    public Color TableValueUpForeColor { get; set; }

    public Color TableVerticalNameForegroundColor { get; set; }

    public Color TableVerticalValueForegroundColor { get; set; }

    public Color Tabs_EvoCodeTabItemDefaultColor { get; set; }

    public Color Tabs_EvoCodeTabItemHoverColor { get; set; }

    public Color Tabs_EvoCodeTabItemSelectedColor { get; set; }

    public Color Tabs_ProductsBackgroundColor { get; set; }

    [DisplayName("PrimaryContrastFontColor")]
    public Color Tabs_ProductsForegroundDefaultColor { get; set; }

    public Color Tabs_ProductsForegroundHoveredColor { get; set; }

    public Color Tabs_ProductsForegroundSelectedColor { get; set; }

    public Color Tabs_StandartBorderColor { get; set; }

    /// <summary>
    /// Standard tab items take PrimaryColor in default, hover and selected states. Workspace tabs
    /// take SecondaryColor by default but PrimaryColor when hovered or selected. The dynamic
    /// property tab border takes PrimaryColor while its items are unkeyed.
    /// </summary>
    [DisplayName("PrimaryColor")]
    public Color Tabs_StandartTabItemDefaultColor { get; set; }

    [DisplayName("PrimaryColor")]
    public Color Tabs_StandartTabItemHoverColor { get; set; }

    [DisplayName("PrimaryColor")]
    public Color Tabs_StandartTabItemSelectedColor { get; set; }

    [DisplayName("SecondaryColor")]
    public Color Tabs_WorkspaceTabItemDefaultColor { get; set; }

    [DisplayName("PrimaryColor")]
    public Color Tabs_WorkspaceTabItemHoverColor { get; set; }

    [DisplayName("PrimaryColor")]
    public Color Tabs_WorkspaceTabItemSelectedColor { get; set; }

    [DisplayName("PrimaryColor")]
    public Color Tabs_DynPropertyBorderColor { get; set; }

    public Color Tabs_DynPropertyTabItemDefaultColor { get; set; }

    public Color Tabs_DynPropertyTabItemHoverColor { get; set; }

    public Color Tabs_DynPropertyTabItemSelectedColor { get; set; }

    /// <summary>
    /// All 12 text box slots carry WPFColor. Active, normal and hover backgrounds take
    /// PrimaryColor; active and normal borders take InputBorderColor and the hover border
    /// SelectColor. Active, normal and hover text take PrimaryFontColor. Disabled background,
    /// disabled text and watermark are unkeyed, so only they can differ from the enabled look after
    /// a load.
    /// </summary>
    [DisplayName("PrimaryColor")]
    [WPFColor]
    public Color TextBox_BackGround_Active_Color { get; set; }

    [DisplayName("PrimaryColor")]
    [WPFColor]
    public Color TextBox_BackGround_Color { get; set; }

    [WPFColor]
    public Color TextBox_BackGround_Disabled_Color { get; set; }

    [DisplayName("PrimaryColor")]
    [WPFColor]
    public Color TextBox_BackGround_Hover_Color { get; set; }

    [WPFColor]
    [DisplayName("InputBorderColor")]
    public Color TextBox_Border_Active_Color { get; set; }

    [WPFColor]
    [DisplayName("InputBorderColor")]
    public Color TextBox_Border_Default_Color { get; set; }

    [WPFColor]
    [DisplayName("SelectColor")]
    public Color TextBox_Border_Hover_Color { get; set; }

    [DisplayName("PrimaryFontColor")]
    [WPFColor]
    public Color TextBox_ForeGround_Active_Color { get; set; }

    [DisplayName("PrimaryFontColor")]
    [WPFColor]
    public Color TextBox_ForeGround_Color { get; set; }

    [WPFColor]
    public Color TextBox_ForeGround_Disabled_Color { get; set; }

    [DisplayName("PrimaryFontColor")]
    [WPFColor]
    public Color TextBox_ForeGround_Hover_Color { get; set; }

    [WPFColor]
    public Color TextBox_Foreground_WaterMark_Color { get; set; }

    [DisplayName("PrimaryColor")]
    public Color TimeFrameEditForm_TableRow_BackgroudDefaultColor { get; set; }

    public Color TimeFrameEditForm_TableRow_BackgroudHoverColor { get; set; }

    public Color TimeFrameEditForm_TableRow_ForegroundHoverColor { get; set; }

    [DisplayName("PrimaryColor")]
    public Color TimeFrameEditForm_TableHeaderBackColor { get; set; }

    [DisplayName("SecondaryFontColor")]
    public Color TimeFrameEditForm_TableHeaderForeColor { get; set; }

    public Color TimeFrameEditForm_SeparatorColor { get; set; }

    /// <summary>
    /// The new-ask colour is keyed SellColor while the new-bid, plain ask, plain bid and font
    /// colours are unkeyed.
    /// </summary>
    public Color TickLevel2_AskColor { get; set; }

    [DisplayName("SellColor")]
    public Color TickLevel2_AskNewColor { get; set; }

    public Color TickLevel2_BidColor { get; set; }

    public Color TickLevel2_BidNewColor { get; set; }

    public Color TickLevel2_FontColor { get; set; }

    public Color TimePicker_Border_Color { get; set; }

    public Color TimePicker_Score_BackgroundDefault_Color { get; set; }

    public Color TimePicker_Score_BackgroundFocused_Color { get; set; }

    public Color TimePicker_Slider_Default_Color { get; set; }

    [DisplayName("SelectColor")]
    public Color TimePicker_Slider_Filled_Color { get; set; }

    [DisplayName("SecondaryFontColor")]
    public Color TimePicker_Text_Color { get; set; }

    public Color TimerRefresh_BackgroundColor_Default { get; set; }

    public Color TimerRefresh_BackgroundColor_Hover { get; set; }

    public Color TimerRefresh_BorderColor { get; set; }

    public Color TimerRefresh_FillPieColor_Default { get; set; }

    public Color TimerRefresh_FillPieColor_Hover { get; set; }

    [DisplayName("PrimaryColor")]
    public Color TimeSelector_Scale_BackColor { get; set; }

    public Color TimeSelectorBilletBackColorHover { get; set; }

    public Color TimeSelectorFontColorDisabled { get; set; }

    public Color TimeSelectorFontColor { get; set; }

    public Color TimeSelectorScaleRegionColor { get; set; }

    public Color TimeSelectorScaleRegionDisabledColor { get; set; }

    public Color TimeSelectorScaleRegionHoverColor { get; set; }

    [DisplayName("PrimaryColor")]
    public Color TFInfoPopupForm_BackColor { get; set; }

    /// <summary>
    /// Active and active-hover tool strip item backgrounds take SelectColor and the normal
    /// background PrimaryColor. The image-and-text fore colour and separator are unkeyed.
    /// </summary>
    [DisplayName("SelectColor")]
    public Color ToolStripItemActiveBackColor { get; set; }

    [DisplayName("SelectColor")]
    public Color ToolStripItemActiveHoverBackColor { get; set; }

    [DisplayName("PrimaryColor")]
    public Color ToolStripItemBackColor { get; set; }

    public Color ToolStripItemImageAndTextForeColor { get; set; }

    public Color ToolStripSeparatorColor { get; set; }

    /// <summary>
    /// The tooltip background is unkeyed while the tooltip text takes PrimaryContrastFontColor, so
    /// text contrast against the background after a load depends on the code-assigned background.
    /// </summary>
    [WPFColor]
    public Color Tooltip_BackColor { get; set; }

    [DisplayName("PrimaryContrastFontColor")]
    [WPFColor]
    public Color Tooltip_ForeColor { get; set; }

    public Color ToolTipInfo_BottomLineColor { get; set; }

    public Color ToolTipInfo_ErrorColor { get; set; }

    public Color ToolTipInfo_InfoColor { get; set; }

    public Color ToolTipInfo_TopLineColor { get; set; }

    public Color TradingCentral_PivotColor { get; set; }

    public Color TradingCentral_PlateBackgroundColor { get; set; }

    public Color TradingCentral_PlateForegroundColor { get; set; }

    public Color TradingCentral_ResistanceColor { get; set; }

    public Color TradingCentral_SupportColor { get; set; }

    public Color TradingIdeaCarouselBondDefaultColor { get; set; }

    public Color TradingIdeaCarouselBondHoveredColor { get; set; }

    public Color TradingIdeaCarouselCFDDefaultColor { get; set; }

    public Color TradingIdeaCarouselCFDHoveredColor { get; set; }

    public Color TradingIdeaCarouselCorporateDefaultColor { get; set; }

    public Color TradingIdeaCarouselCorporateHoveredColor { get; set; }

    public Color TradingIdeaCarouselCRYDefaultColor { get; set; }

    public Color TradingIdeaCarouselCRYHoveredColor { get; set; }

    public Color TradingIdeaCarouselEquitiesDefaultColor { get; set; }

    public Color TradingIdeaCarouselEquitiesHoveredColor { get; set; }

    public Color TradingIdeaCarouselETFDefaultColor { get; set; }

    public Color TradingIdeaCarouselETFHoveredColor { get; set; }

    public Color TradingIdeaCarouselForexDefaultColor { get; set; }

    public Color TradingIdeaCarouselForexHoveredColor { get; set; }

    public Color TradingIdeaCarouselForwardDefaultColor { get; set; }

    public Color TradingIdeaCarouselForwardHoveredColor { get; set; }

    public Color TradingIdeaCarouselFuturesDefaultColor { get; set; }

    public Color TradingIdeaCarouselFuturesHoveredColor { get; set; }

    public Color TradingIdeaCarouselIndicesDefaultColor { get; set; }

    public Color TradingIdeaCarouselIndicesHoveredColor { get; set; }

    [DisplayName("PrimaryColor")]
    public Color TradingIdeaCarouselOptionsDefaultColor { get; set; }

    public Color TradingIdeaCarouselOptionsHoveredColor { get; set; }

    public Color TradingIdeaCarouselPFLDefaultColor { get; set; }

    public Color TradingIdeaCarouselPFLHoveredColor { get; set; }

    public Color TradingIdeaCarouselSBDefaultColor { get; set; }

    public Color TradingIdeaCarouselSBHoveredColor { get; set; }

    public Color TradingIdeaCarouselSpotDefaultColor { get; set; }

    public Color TradingIdeaCarouselSpotHoveredColor { get; set; }

    public Color TradingIdeaCarouselTBillDefaultColor { get; set; }

    public Color TradingIdeaCarouselTBillHoveredColor { get; set; }

    public Color TradingIdeas_BackGround_CounterColor { get; set; }

    public Color TradingIdeas_CurrentStep { get; set; }

    public Color TradingIdeas_ExpirationDateLabel_DayCircle_Color { get; set; }

    public Color TradingIdeas_ExpirationDateLabel_HourCircle_Color { get; set; }

    public Color TradingIdeas_ExpirationDateLabel_MinuteCircle_Color { get; set; }

    public Color TradingIdeas_ExpirationDateLabel_SecondCircle_Color { get; set; }

    [DisplayName("PrimaryContrastFontColor")]
    public Color TradingIdeas_ForeGround_CounterColor { get; set; }

    public Color TradingIdeas_StrategyCard_NameColor { get; set; }

    public Color TradingIdeas_TradingIdeaControl_AttachmentExtDefaultForeColor { get; set; }

    public Color TradingIdeas_TradingIdeaControl_AttachmentExtHoverForeColor { get; set; }

    public Color TradingIdeas_TradingIdeaControl_AttachmentForeColor { get; set; }

    public Color TradingIdeas_TradingIdeaControl_CompanyForeColor { get; set; }

    public Color TradingIdeas_TradingIdeaControl_HoverBackColor { get; set; }

    public Color TradingIdeas_TradingIdeaControl_HoverBorderColor { get; set; }

    public Color TradingIdeas_TradingIdeaControl_DefaultBorderColor { get; set; }

    public Color TradingIdeas_TradingIdeaControl_LifeTimeExpiredColor { get; set; }

    public Color TradingIdeas_TradingIdeaControl_LifeTimeForeColor { get; set; }

    [DisplayName("PrimaryContrastFontColor")]
    public Color TradingIdeas_TradingIdeaControl_NameForeColor { get; set; }

    [DisplayName("PrimaryColor")]
    public Color TradingIdeas_TradingIdeaControl_NotSeenBackgroundColor { get; set; }

    public Color TradingIdeas_TradingIdeaControl_TitleForeColor { get; set; }

    public Color TradingIdeas_TradingIdeaControl_OE_TpValueColor { get; set; }

    public Color TradingIdeas_TradingIdeaControl_OE_SlValueColor { get; set; }

    public Color TradingIdeas_TradingIdeaControl_OE_LimitValueColor { get; set; }

    public Color TradingIdeas_TradingIdeaControl_OE_LabelColor { get; set; }

    public Color TradingIdeas_ClientBackColor { get; set; }

    public Color TradingIdeas_Comment_TextColor { get; set; }

    public Color TradingIdeas_SellIconColor { get; set; }

    public Color TradingIdeas_BuyIconColor { get; set; }

    public Color TradingIdeas_ChartControl_BorderColor { get; set; }

    public Color TradingIdeasCarouselBackColor { get; set; }

    [DisplayName("PrimaryContrastFontColor")]
    public Color TradingIdeasCarouselDefaultForeColor { get; set; }

    public Color TradingIdeasCarouselHoveredForeColor { get; set; }

    [DisplayName("PrimaryColor")]
    public Color TradingIdeasListControl_BackColor { get; set; }

    [DisplayName("PrimaryColor")]
    public Color TradingIdeasListControl_MainPanel_BackColor { get; set; }

    public Color TrailingStopBuyActivatedColor { get; set; }

    public Color TrailingStopSellActivatedColor { get; set; }

    public Color QuickTree_BackgroundColor { get; set; }

    [DisplayName("SecondaryFontColor")]
    public Color QuickTree_Node_ForegroundDefaultColor { get; set; }

    public Color QuickTree_Node_ForegroundSelectedColor { get; set; }

    public Color QuickTree_Node_BackgroundSelectedColor { get; set; }

    public Color QuickTree_Node_Collapsed_ForegroundDefaultColor { get; set; }

    public Color QuickTree_Node_Collapsed_ForegroundHoverColor { get; set; }

    public Color QuickTree_Node_Collapsed_ForegroundSelectedDefaultColor { get; set; }

    public Color QuickTree_Node_Collapsed_ForegroundSelectedHoverColor { get; set; }

    public Color QuickTree_Node_Expanded_ForegroundDefaultColor { get; set; }

    public Color QuickTree_Node_Expanded_ForegroundHoverColor { get; set; }

    public Color QuickTree_Node_Expanded_ForegroundSelectedDefaultColor { get; set; }

    public Color QuickTree_Node_Expanded_ForegroundSelectedHoverColor { get; set; }

    public Color QuickTree_Node_DescriptionForegroundDefaultColor { get; set; }

    public Color QuickTree_Node_DescriptionForegroundSelectedColor { get; set; }

    public Color QuickTree_Node_ExchangeForegroundDefaultColor { get; set; }

    public Color QuickTree_Node_ExchangeForegroundSelectedColor { get; set; }

    public Color QuickTree_Node_SearchMatchForegroundColor { get; set; }

    public Color QuickTree_Node_DragDropLineColor { get; set; }

    /// <summary>
    /// In time and sales, the bid, mid-low and quote backgrounds and the plain ask background take
    /// PrimaryFontColor. The bid text takes SellColor, the grid PrimaryDarkColor, the table
    /// background PrimaryColor and the selection text SecondaryFontColor. The value-down text takes
    /// SellColor while value-up is unkeyed, as with the general table's value colours.
    /// </summary>
    public Color TS_cASK { get; set; }

    [DisplayName("PrimaryFontColor")]
    public Color TS_cASKbackground { get; set; }

    public Color TS_cASKHI { get; set; }

    public Color TS_cASKHIbackground { get; set; }

    [DisplayName("SellColor")]
    public Color TS_cBID { get; set; }

    [DisplayName("PrimaryFontColor")]
    public Color TS_cBIDbackground { get; set; }

    public Color TS_cBIDLO { get; set; }

    public Color TS_cBIDLObackground { get; set; }

    public Color TS_cMIDLO { get; set; }

    [DisplayName("PrimaryFontColor")]
    public Color TS_cMIDLObackground { get; set; }

    public Color TS_cQUOTE { get; set; }

    [DisplayName("PrimaryFontColor")]
    public Color TS_cQUOTEbackground { get; set; }

    [DisplayName("PrimaryDarkColor")]
    public Color TS_GridColor { get; set; }

    public Color TS_RowBackColor { get; set; }

    public Color TS_SelectionBackColor { get; set; }

    [DisplayName("SecondaryFontColor")]
    public Color TS_SelectionForeColor { get; set; }

    [DisplayName("PrimaryColor")]
    public Color TS_TableBackColor { get; set; }

    public Color TS_ValueDownBackColor { get; set; }

    [DisplayName("SellColor")]
    public Color TS_ValueDownForeColor { get; set; }

    public Color TS_ValueUpBackColor { get; set; }

    public Color TS_ValueUpForeColor { get; set; }

    [WPFColor]
    public Color UnlockTradingScreen_ErrorLabel_ForeColor { get; set; }

    [WPFColor]
    public Color UnlockTradingScreen_BackgroundColor { get; set; }

    [WPFColor]
    public Color UnlockTradingScreen_BorderColor { get; set; }

    [WPFColor]
    public Color UnlockTradingScreen_ForegroundColor { get; set; }

    [DisplayName("PrimaryFontColor")]
    public Color UpdaterScreenProgressBackground_Color { get; set; }

    [DisplayName("SelectColor")]
    public Color UpdaterScreenProgressBar_Color { get; set; }

    public Color UpdaterScreenProgressLineEmpty_Color { get; set; }

    [DisplayName("PrimaryContrastFontColor")]
    public Color UpdaterScreenText_Color { get; set; }

    /// <summary>
    /// The volatility smile line colours are declared in text order, 10 through 19, then 2, 20
    /// through 25 and 3 through 9. None is keyed, so each line colour comes only from code.
    /// </summary>
    public Color VolatilitySmily_LineColor_Color10 { get; set; }

    public Color VolatilitySmily_LineColor_Color11 { get; set; }

    public Color VolatilitySmily_LineColor_Color12 { get; set; }

    public Color VolatilitySmily_LineColor_Color13 { get; set; }

    public Color VolatilitySmily_LineColor_Color14 { get; set; }

    public Color VolatilitySmily_LineColor_Color15 { get; set; }

    public Color VolatilitySmily_LineColor_Color16 { get; set; }

    public Color VolatilitySmily_LineColor_Color17 { get; set; }

    public Color VolatilitySmily_LineColor_Color18 { get; set; }

    public Color VolatilitySmily_LineColor_Color19 { get; set; }

    public Color VolatilitySmily_LineColor_Color2 { get; set; }

    public Color VolatilitySmily_LineColor_Color20 { get; set; }

    public Color VolatilitySmily_LineColor_Color21 { get; set; }

    public Color VolatilitySmily_LineColor_Color22 { get; set; }

    public Color VolatilitySmily_LineColor_Color23 { get; set; }

    public Color VolatilitySmily_LineColor_Color24 { get; set; }

    public Color VolatilitySmily_LineColor_Color25 { get; set; }

    public Color VolatilitySmily_LineColor_Color3 { get; set; }

    public Color VolatilitySmily_LineColor_Color4 { get; set; }

    public Color VolatilitySmily_LineColor_Color5 { get; set; }

    public Color VolatilitySmily_LineColor_Color6 { get; set; }

    public Color VolatilitySmily_LineColor_Color7 { get; set; }

    public Color VolatilitySmily_LineColor_Color8 { get; set; }

    public Color VolatilitySmily_LineColor_Color9 { get; set; }

    public Color Window_ActiveBorderColor { get; set; }

    /// <summary>
    /// The active header text takes PrimaryFontColor and the window background PrimaryColor. Header
    /// button hover takes SelectColor and close button hover SellColor. The bottom separator takes
    /// PrimaryDarkColor while the top and confirm separators take PrimaryColor. The border slots
    /// and the dark border are unkeyed.
    /// </summary>
    [WPFColor]
    [DisplayName("PrimaryFontColor")]
    public Color Window_ActiveHeaderTextColor { get; set; }

    [DisplayName("PrimaryColor")]
    public Color Window_BackgroundColor { get; set; }

    [WPFColor]
    public Color Window_BorderDefault { get; set; }

    [WPFColor]
    public Color Window_BorderFocused { get; set; }

    public Color Window_BorderFocusedOpacity03 { get; set; }

    [DisplayName("PrimaryColor")]
    public Color Window_ConfirmAreaBackgroundColor { get; set; }

    public Color Window_DarkBorderColor { get; set; }

    [DisplayName("SelectColor")]
    public Color Window_HeaderButtonHoverStateBackgroundColor { get; set; }

    [DisplayName("SellColor")]
    public Color Window_HeaderCloseButtonHoverStateBackgroundColor { get; set; }

    [DisplayName("SecondaryColor")]
    public Color Window_InfoAreaColor { get; set; }

    [DisplayName("PrimaryDarkColor")]
    public Color Window_SeparatorBottomColor { get; set; }

    [DisplayName("PrimaryColor")]
    public Color Window_SeparatorConfirmBottomColor { get; set; }

    [DisplayName("PrimaryColor")]
    public Color Window_SeparatorConfirmTopColor { get; set; }

    [DisplayName("PrimaryColor")]
    public Color Window_SeparatorTopColor { get; set; }

    public Color GroupPanelBorderColor { get; set; }

    public Color GroupPanelForegroundColor { get; set; }

    public Color WorkspaceTab_text_default { get; set; }

    public Color WorkspaceTab_text_hovered { get; set; }

    public Color WorkspaceTab_text_active { get; set; }

    /// <summary>
    /// The nine onboarding slots store WPF colours in the mediaColors dictionary under their own
    /// property names. Unlike the login screen media slots they carry neither WPFColor nor a
    /// DisplayName, so theme XML never reaches them either.
    /// </summary>
    public System.Windows.Media.Color OnBoardingBackDefaultColor { get => GetMediaColor<System.Windows.Media.Color>(); set => SetMediaColor(value); }

    public System.Windows.Media.Color OnBoardingButtonBackDefaultColor { get => GetMediaColor<System.Windows.Media.Color>(); set => SetMediaColor(value); }

    public System.Windows.Media.Color OnBoardingButtonBackHoverColor { get => GetMediaColor<System.Windows.Media.Color>(); set => SetMediaColor(value); }

    public System.Windows.Media.Color OnBoardingButtonTextDefaultColor { get => GetMediaColor<System.Windows.Media.Color>(); set => SetMediaColor(value); }

    public System.Windows.Media.Color OnBoardingCloseButtonBackHoverColor { get => GetMediaColor<System.Windows.Media.Color>(); set => SetMediaColor(value); }

    public System.Windows.Media.Color OnBoardingPagingPointDefaultColor { get => GetMediaColor<System.Windows.Media.Color>(); set => SetMediaColor(value); }

    public System.Windows.Media.Color OnBoardingStartButtonHoverColor { get => GetMediaColor<System.Windows.Media.Color>(); set => SetMediaColor(value); }

    public System.Windows.Media.Color OnBoardinHeaderColor { get => GetMediaColor<System.Windows.Media.Color>(); set => SetMediaColor(value); }

    public System.Windows.Media.Color OnBoardinTextColor { get => GetMediaColor<System.Windows.Media.Color>(); set => SetMediaColor(value); }

    public Color ChartQuantityBar_SeparatorColor { get; set; }

    public Color ChartQuantityBar_BackgroundColor { get; set; }

    public Color PortfolioControl_TableBorderColor { get; set; }

    public Color InformationSeparatorColor { get; set; }

    [WPFColor]
    public Color BrokerInfoLabelForegroundColor { get; set; }

    public Color NotificationPanel_NoData_ForegroundColor { get; set; }

    public Color NotificationCarouselItem_Default_ForegroundColor { get; set; }

    public Color NotificationCarouselItem_Hover_ForegroundColor { get; set; }

    public Color NotificationCarouselItem_Selected_ForegroundColor { get; set; }

    public Color NotificationCard_TextUnreaded_ForegroundColor { get; set; }

    public Color NotificationCard_TextReaded_ForegroundColor { get; set; }

    public Color NotificationCard_DateTimeUnreaded_ForegroundColor { get; set; }

    public Color NotificationCard_DateTimeReaded_ForegroundColor { get; set; }

    public Color NotificationCard_BorderColor { get; set; }

    public Color NotificationCard_SelectedBorderColor { get; set; }

    public Color NotificationCard_HoveredBorderColor { get; set; }

    public Color NotificationCard_TextTitle_ForegroundColor { get; set; }

    /// <summary>
    /// The last palette slot. Like the other notification slots it is unkeyed, so notification
    /// cards keep code-assigned colours regardless of the XML loaded.
    /// </summary>
    public Color NotificationCarouselItem_Selected_BackgroundColor { get; set; }

    /// <summary>
    /// Returns a Colors element holding at most one color element per BaseColor value, each with
    /// name, color and opacity attributes. The element belongs to an XmlDocument created here and
    /// never attached. A caller adding it to another document has to ImportNode it first, since
    /// XmlNode.AppendChild throws for a node from a different document.
    /// </summary>
    public XmlNode ToXml()
    {
        // This document serves only as the owner and factory for the nodes built below, and ToXml
        // does not return it.
        XmlDocument xmlDocument = new();
        // FromXml does not check this root name, because it searches for color elements anywhere
        // in the document.
        XmlElement xmlElement = xmlDocument.CreateElement("Colors");
        // Enum.GetValues returns the values sorted by their underlying numbers, so the color
        // elements come out in that order, not in property declaration order.
        foreach (object baseColor in Enum.GetValues(typeof(BaseColor)))
        {
            // GetProperties and every property's attributes are scanned again for each BaseColor
            // value. FirstOrDefault keeps only the first property with the matching display name,
            // so a key shared by many slots, such as PrimaryColor, is saved from one of them only.
            PropertyInfo propertyInfo = GetType().GetProperties().FirstOrDefault(i => GetObjectName(i) == baseColor.ToString());
            // For a matched property this reads the same string as baseColor.ToString(); it
            // becomes the name attribute.
            string name = GetObjectName(propertyInfo);
            // Both strings start empty and stay empty when the slot's value is neither colour
            // type. The empty colour is what later keeps such an entry out of the output.
            string color = string.Empty;
            string opacity = string.Empty;

            // The pattern only matches a boxed System.Drawing.Color. A null propertyInfo also
            // lands in neither branch, because of the null-conditional call.
            if (propertyInfo?.GetValue(this) is Color clr)
            {
                // Alpha is dropped from the hex and written separately. For A=128, R=255, G=0,
                // B=16 this gives "#FF0010" here and "0.50" as the opacity.
                color = RgbToHex(clr.R, clr.G, clr.B);
                // See OpacityToString for the rounding; an alpha of 255 becomes "1.00" and 0
                // becomes "0.00".
                opacity = OpacityToString(clr.A);
            }
            else if (propertyInfo != null)
            {
                // Anything that is not a System.Drawing.Color goes to MediaColorToXml, which fills
                // the two strings only for a WPF colour and leaves them empty otherwise.
                MediaColorToXml(propertyInfo.GetValue(this), ref color, ref opacity);
            }

            // Only a non-empty hex string produces an element. A Color.Empty value still yields
            // "#000000" and is written with opacity "0.00", because the check looks at the string,
            // not at IsEmpty.
            if (!string.IsNullOrEmpty(color))
            {
                // The three attributes are created and appended first, then filled by indexer
                // below, so each element always has name, color and opacity in that order.
                XmlElement element = xmlDocument.CreateElement("color");
                element.Attributes.Append(xmlDocument.CreateAttribute("name"));
                element.Attributes.Append(xmlDocument.CreateAttribute("color"));
                element.Attributes.Append(xmlDocument.CreateAttribute("opacity"));
                element.Attributes["name"].Value = name;
                element.Attributes["color"].Value = color;
                element.Attributes["opacity"].Value = opacity;
                xmlElement.AppendChild(element);
            }

        }

        // The root element is returned without ever being appended to its owner document.
        return xmlElement;
    }

    /// <summary>
    /// Maps an alpha byte from 0 to 255 to a two-decimal fraction of 255 as a string.
    /// </summary>
    private static string OpacityToString(byte a)
    {
        return $"{a / 255.00:N2}";
    }

    /// <summary>
    /// Builds the "#RRGGBB" form that ColorTranslator.FromHtml and the WPF ColorConverter both
    /// parse back.
    /// </summary>
    private static string RgbToHex(byte r, byte g, byte b)
    {
        // X2 pads each channel to two upper-case hex digits, so (5, 0, 255) becomes "#0500FF" and
        // the string is always seven characters.
        return $"#{r:X2}{g:X2}{b:X2}";
    }

    /// <summary>
    /// Returns the DisplayName a property carries, or null when it has none. This null is why
    /// unkeyed slots never match a name in ToXml or FromXml.
    /// </summary>
    private string GetObjectName(PropertyInfo item)
    {
        // DisplayNameAttribute allows one instance per member, so SingleOrDefault sees zero or
        // one. Passing false for inherit means a display name declared only on an overridden base
        // property is not found.
        return (item.GetCustomAttributes(typeof(DisplayNameAttribute), false).SingleOrDefault() as DisplayNameAttribute)?.DisplayName;
    }

    /// <summary>
    /// Reads every color element in the document owning rootNode and assigns each one to every
    /// property whose display name equals its name. Elements with a missing or empty attribute are
    /// skipped. A parse failure throws out of the loop, leaving slots already assigned by earlier
    /// elements changed.
    /// </summary>
    internal void FromXml(XmlElement rootNode)
    {
        // An XPath that starts with // searches the whole owner document, not just the subtree
        // under rootNode, so color elements outside the passed root are applied too. Later
        // elements overwrite earlier ones that share a name.
        foreach (XmlNode xmlNode in rootNode.SelectNodes("//color"))
        {
            // The null-conditional access gives null when an attribute is absent, which the check
            // below treats like an empty value.
            var name = xmlNode.Attributes["name"]?.Value;
            var color = xmlNode.Attributes["color"]?.Value;
            var opacity = xmlNode.Attributes["opacity"]?.Value;

            // All three attributes must be non-empty. An element without opacity is ignored
            // entirely rather than taken as opaque.
            if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(color) || string.IsNullOrEmpty(opacity))
                continue;

            // Unlike ToXml's FirstOrDefault, Where yields every match, so one element recolours
            // the whole group that shares its key. A name no property carries does nothing and
            // raises no error.
            foreach (var propertyInfo in GetType().GetProperties().Where(c => GetObjectName(c) == name))
            {
                // The match is on the exact type, so the WPF-typed slots fall through to the else
                // branch.
                if (propertyInfo.PropertyType == typeof(Color))
                {
                    // FromHtml parses "#RRGGBB" and also known colour names such as "Red",
                    // throwing on unrecognised text. The alpha is opacity × 255 truncated: "1.00"
                    // gives 255, "0.50" gives 127. FromArgb keeps the parsed red, green and blue
                    // and replaces only the alpha.
                    Color newColor = Color.FromArgb(
                        (byte)(ToDouble(opacity) * 255),
                        ColorTranslator.FromHtml(color));
                    // The value goes through the property's own setter, which for these
                    // auto-properties simply stores it.
                    propertyInfo.SetValue(this, newColor);
                }
                else
                {
                    // Delegates non-Drawing types so that this method names no WPF type itself.
                    // MediaColorFromXml ignores any type other than the WPF colour.
                    MediaColorFromXml(propertyInfo, color, opacity);
                }
            }
        }
    }

    /// <summary>
    /// ThemeManager.ThemePalette hands out the active theme's colours, and its callers take the
    /// theme's images and cursors from the same object; these go to the active theme.
    /// </summary>
    /// <summary>The active theme's bitmap for the calling thread (Theme.GetBitmap(path, ScaleMode)).</summary>
    public Bitmap GetBitmap(string path, App.Runtime.ScaleMode callingThread)
    {
        // ActiveTheme is looked up on every call, not cached, so after a theme switch the next
        // call already gets the new theme's bitmap.
        return App.Runtime.ThemeManager.Instance.ActiveTheme.GetBitmap(path, callingThread);
    }

    /// <summary>
    /// Forwards path and onlySpecificTheme unchanged to the active theme's overload of the same
    /// name.
    /// </summary>
    public Bitmap GetBitmap(string path, bool onlySpecificTheme = false)
    {
        return App.Runtime.ThemeManager.Instance.ActiveTheme.GetBitmap(path, onlySpecificTheme);
    }

    /// <summary>
    /// Like the other resource lookups, this resolves against whichever theme is active when it
    /// runs.
    /// </summary>
    public Icon GetIcon(string path)
    {
        return App.Runtime.ThemeManager.Instance.ActiveTheme.GetIcon(path);
    }

    /// <summary>
    /// Returns a Windows Forms cursor from the active theme, resolved at call time like the bitmap
    /// and icon lookups.
    /// </summary>
    public System.Windows.Forms.Cursor GetCursor(string path)
    {
        return App.Runtime.ThemeManager.Instance.ActiveTheme.GetCursor(path);
    }

    /// <summary>
    /// Passes the active theme's string through unchanged at each read; the value is a string, not
    /// a cursor object.
    /// </summary>
    public string Chart_BilletHoverCursor => App.Runtime.ThemeManager.Instance.ActiveTheme.Chart_BilletHoverCursor;

    /// <summary>
    /// The theme's named fonts: the UI font of the active theme at that pixel size and style.
    /// </summary>
    public Font Font_12px_bold => App.Runtime.ThemeManager.Instance.GetFonts().Font12Bold;
    /// <summary>
    /// Each font property calls ThemeManager.Instance.GetFonts() on every read, so the returned
    /// Font reflects the fonts in effect at that moment. This class does not hold on to a Font
    /// between reads.
    /// </summary>
    public Font Font_11_25px_regular => App.Runtime.ThemeManager.Instance.GetFonts().Font11_25;
    public Font Font_12px_regular => App.Runtime.ThemeManager.Instance.GetFonts().Font12;
    public Font Font_13px_regular => App.Runtime.ThemeManager.Instance.GetFonts().Font13;
    public Font Font_9px_regular => App.Runtime.ThemeManager.Instance.GetFonts().Font9;
    public Font Font_9px_bold => App.Runtime.ThemeManager.Instance.GetFonts().Font9Bold;
    public Font Font_15px_regular => App.Runtime.ThemeManager.Instance.GetFonts().Font15;
    public Font Font_15px_bold => App.Runtime.ThemeManager.Instance.GetFonts().Font15Bold;
    public Font Font_17_5px_regular => App.Runtime.ThemeManager.Instance.GetFonts().Font17_5;
    public Font Font_11_25px_bold => App.Runtime.ThemeManager.Instance.GetFonts().Font11_25Bold;
    public Font Font_7px_bold => App.Runtime.ThemeManager.Instance.GetFonts().Font7;
    public Font Font_10_25px_regular => App.Runtime.ThemeManager.Instance.GetFonts().Font10_25;
    public Font Font_16px_bold => App.Runtime.ThemeManager.Instance.GetFonts().Font16Bold;
    public Font Font_14px_bold => App.Runtime.ThemeManager.Instance.GetFonts().Font14Bold;
    public Font Font_11px_regular => App.Runtime.ThemeManager.Instance.GetFonts().Font11;
    public Font Font_10px_regular => App.Runtime.ThemeManager.Instance.GetFonts().Font10;
    public Font Font_20px_regular => App.Runtime.ThemeManager.Instance.GetFonts().Font20;
    public Font Font_18px_bold => App.Runtime.ThemeManager.Instance.GetFonts().Font18Bold;
    public Font Font_14px_regular => App.Runtime.ThemeManager.Instance.GetFonts().Font14;
    public Font Font_10px_bold => App.Runtime.ThemeManager.Instance.GetFonts().Font10Bold;

    /// <summary>
    /// The WPF colour slots live in methods of their own: a method that names a WPF type fails as
    /// a whole where WPF is absent (Mono), and ToXml, FromXml and the class itself must work there.
    /// The slots keep their values boxed, keyed by property name.
    /// </summary>
    private readonly System.Collections.Generic.Dictionary<string, object> mediaColors = new();

    /// <summary>
    /// For a call from a property accessor, CallerMemberName yields the property name, such as
    /// OnBoardinTextColor. Getter and setter therefore share one key without naming it. A name
    /// never set returns default(T). The unboxing cast needs the stored object to be exactly a T,
    /// which holds because each setter stores its own property's type.
    /// </summary>
    private T GetMediaColor<T>([System.Runtime.CompilerServices.CallerMemberName] string name = null)
    {
        return mediaColors.TryGetValue(name, out object value) ? (T)value : default(T);
    }

    /// <summary>
    /// Uses the same CallerMemberName key as the getter, so a property reads back exactly what its
    /// own setter last stored.
    /// </summary>
    private void SetMediaColor(object value, [System.Runtime.CompilerServices.CallerMemberName] string name = null)
    {
        // The indexer adds or overwrites, so repeated sets keep one entry per property and never
        // throw on a duplicate key.
        mediaColors[name] = value;
    }

    /// <summary>
    /// Fills the two strings only for a boxed WPF colour. Any other value, null included, leaves
    /// them as they were, which in ToXml means empty, so no element is written.
    /// </summary>
    private static void MediaColorToXml(object value, ref string color, ref string opacity)
    {
        if (value is System.Windows.Media.Color media)
        {
            // The same RgbToHex and OpacityToString give WPF slots the identical "#RRGGBB" and
            // two-decimal format as Drawing slots, so FromXml can read both kinds alike.
            color = RgbToHex(media.R, media.G, media.B);
            opacity = OpacityToString(media.A);
        }
    }

    /// <summary>
    /// Assigns a parsed WPF colour to the property when its type is exactly
    /// System.Windows.Media.Color; for any other type it does nothing.
    /// </summary>
    private void MediaColorFromXml(PropertyInfo propertyInfo, string color, string opacity)
    {
        if (propertyInfo.PropertyType == typeof(System.Windows.Media.Color))
        {
            // ConvertFromString accepts "#RRGGBB", "#AARRGGBB" and named colours, and throws a
            // FormatException on text it cannot parse, which aborts the rest of FromXml.
            System.Windows.Media.Color newColor = (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(color);
            // The alpha from the opacity attribute always replaces any alpha parsed from the
            // string, truncating as in the Drawing branch, so "0.50" gives 127. Setting A on this
            // local struct copy is what makes the change land in the value assigned below.
            newColor.A = (byte)(ToDouble(opacity) * 255);
            // SetValue boxes the struct and calls the property's setter, which for the
            // dictionary-backed slots stores it in mediaColors under that property's name.
            propertyInfo.SetValue(this, newColor);
        }
    }
}
