/*
 * Builds the light colour palette: CreateDefaultTheme2 creates one ThemeColors object, assigns a
 * fixed System.Drawing colour to each field group by group, passes the same object to
 * SetMediaColors2 for the WPF-typed login and onboarding fields, and returns it. Each call builds
 * a new object and shares nothing with other calls. Window_BorderFocused is the only field that is
 * read back, so it must be set before the translucent variant derived from it. If the WPF assembly
 * or a type in it is missing, only the SetMediaColors2 step is skipped and every later group is
 * still assigned. A small set of hex tokens recurs throughout, so a consistent change means
 * replacing a token everywhere it appears.
 */
using com.TalnoNor.Trading;
using Drawing;
using System.Drawing;

namespace App.Runtime
{
    public partial class ThemeManager
    {
        /// <summary>
        /// Every value assigned here is a literal or comes from a field set earlier in the same
        /// call. Repeated calls therefore build separate objects, and a caller may change its copy
        /// without affecting the next one. The method is private and static, so it reads nothing
        /// from a ThemeManager instance.
        /// </summary>
        private static ThemeColors CreateDefaultTheme2()
        {
            // The method fills this single instance in place and returns it at the end. Any field
            // the method never assigns keeps whatever value the ThemeColors type gives it on
            // construction.
            ThemeColors colors = new ThemeColors();
            // 33,33,33 is #212121, slightly lighter than the #1F1F1F used for most dark text
            // below. DataBar_Text1 and DataBar_Text2 are assigned again, with the same values,
            // after the AdvancedStatusLine group. The later assignment is the one the returned
            // object holds, so changing only this line has no effect.
            colors.DataBar_Text1 = Color.FromArgb(33, 33, 33);
            // Color.White is a known colour. It has the same ARGB value as Color.FromArgb(255,
            // 255, 255), but the Color == operator also compares known-colour state, so the two
            // compare unequal. Code that compares theme colours should use ToArgb() when the way a
            // colour was written here must not matter.
            colors.DataBar_Text2 = Color.White;
            // The white backgrounds from here on use the three-argument FromArgb, which fixes
            // alpha at 255. Each channel must lie in 0–255, otherwise FromArgb throws
            // ArgumentException. Nothing around these lines catches that exception, so it would
            // stop the whole palette from being built.
            colors.AdvancedMenuStrip_BackColor = Color.FromArgb(255, 255, 255);
            colors.AdvancedToolStrip_BackColor = Color.FromArgb(255, 255, 255);
            colors.AdvancedToolStrip_OverflowButton_BackColor = Color.FromArgb(255, 255, 255);
            colors.EntitlementProgressBarControl_BackColor = Color.FromArgb(255, 255, 255);
            colors.EntitlementProgressBarControl_ProgressControl_BackColor = Color.FromArgb(255, 255, 255);
            colors.InfoBarToolStrip_BackColor = Color.FromArgb(255, 255, 255);
            colors.InfoBarToolStrip_GradientColor = Color.FromArgb(255, 255, 255);
            colors.OptionTraderClassicControl_AtmStrikeCellColor = Color.FromArgb(255, 255, 255);
            colors.OptionTraderClassicControl_StrikeCellColor = Color.FromArgb(255, 255, 255);
            colors.ReportSelector_BorderPanel_BackColor = Color.FromArgb(255, 255, 255);
            colors.ReportSelector_BorderPanel_SeparatorTopColor = Color.FromArgb(255, 255, 255);
            colors.ReportSelector_BorderPanel_SeparatorBottomColor = Color.FromArgb(255, 255, 255);
            colors.ScalperControl_TooltipError_BackColor = Color.FromArgb(255, 255, 255);
            colors.NavigationControl_BackColor = Color.FromArgb(255, 255, 255);
            colors.NewDictionaryPanel_ContentTree_BackColor = Color.FromArgb(255, 255, 255);
            colors.ObbemexTraderForm_BackColor = Color.FromArgb(255, 255, 255);
            colors.ObbemexTraderForm_StatusPanel_BackColor = Color.FromArgb(255, 255, 255);
            colors.ModifyScreenAdvanced_BackColor = Color.FromArgb(255, 255, 255);
            colors.NewNetTrader_BottomWindowPanel_BackColor = Color.FromArgb(255, 255, 255);
            colors.NewNetTrader_ToolStripContainer_TopToolStripPanel_BackColor = Color.FromArgb(255, 255, 255);
            colors.NewNetTrader_ToolStripContainer_ContentPanel_BackColor = Color.FromArgb(255, 255, 255);
            colors.NewNetTrader_ToolStripContainer_BottomToolStripPanel_BackColor = Color.FromArgb(255, 255, 255);
            colors.NewNetTrader_ToolStripContainer_RightToolStripPanel_BackColor = Color.FromArgb(255, 255, 255);
            colors.NewNetTrader_ToolStripContainer_LeftToolStripPanel_BackColor = Color.FromArgb(255, 255, 255);
            colors.TradingIdeasListControl_BackColor = Color.FromArgb(255, 255, 255);
            colors.TradingIdeasListControl_MainPanel_BackColor = Color.FromArgb(255, 255, 255);
            // 71,71,71 is #474747. In this otherwise all-white block, this field is the only one
            // that carries a dark grey.
            colors.ObbemexTraderForm_StatusPanel_BottomBorderDescription_OuterColor = Color.FromArgb(71, 71, 71);
            colors.PanelSettingsScreenBackColor = Color.FromArgb(255, 255, 255);
            // #C4C4C4 is 196,196,196, the neutral border grey used all through the palette, partly
            // as FromArgb(196,196,196). FromHtml parses the string at run time, so a mistyped hex
            // string throws while the palette is being built; this line is outside the try block
            // further down, so the exception ends the method.
            colors.ObbemexTraderForm_BorderDescription_OuterColor = ColorTranslator.FromHtml("#C4C4C4");
            colors.MainFormBase_BackgroundColor = ColorTranslator.FromHtml("#C4C4C4");
            colors.MainFormBase_BorderSecription_OuterColor = ColorTranslator.FromHtml("#C4C4C4");
            // The caption panel is white while the form background and border just above are
            // #C4C4C4 grey, so the caption reads as a separate light strip against a grey frame.
            colors.MainFormBase_CaptionPanel_BackColor = ColorTranslator.FromHtml("#FFFFFF");
            // 214,214,214 is #D6D6D6. The same grey is used for AdvancedToolStrip_BorderColor,
            // ToolStripSeparatorColor and BrowserPanelTopPanelColor, so those separators match.
            colors.AccountItem_SeparatorColor = Color.FromArgb(214, 214, 214);
            // #1F1F1F is the standard dark text colour of this palette. It is reused for text
            // boxes, tables, trees, menus and many labels below.
            colors.AboutScreenInfoForegroundColor = ColorTranslator.FromHtml("#1F1F1F");
            // This eight-digit string is read alpha first, as in the login background comment, so
            // 0x7A (122 of 255, about 48%) is alpha over #2862AC. That gives the same ARGB value
            // as FromArgb(122, FromHtml("#2862AC")), used for the chart plates and
            // DataSourceBackGroundColor, and as Chart_InfoWindowBackColor.
            colors.AboutScreenInfoBackgroundColor = ColorTranslator.FromHtml("#7A2862AC");
            // The background and the border both get #98B4D7, so the border does not stand out
            // from the fill. The same tone fills the chart text tool, the notify window and the
            // drawing toolbar's default buttons.
            colors.UnlockTradingScreen_BackgroundColor = ColorTranslator.FromHtml("#98B4D7");
            colors.UnlockTradingScreen_BorderColor = ColorTranslator.FromHtml("#98B4D7");
            // White text on the #98B4D7 fill above. The error label on the next line uses the
            // palette's alert red instead.
            colors.UnlockTradingScreen_ForegroundColor = ColorTranslator.FromHtml("#FFFFFF");
            // #FF453A is the palette's red. It marks errors, sell actions, down values and
            // close-button hovers, so changing it consistently means replacing every occurrence.
            colors.UnlockTradingScreen_ErrorLabel_ForeColor = ColorTranslator.FromHtml("#FF453A");

            // The default and hover foregrounds are both #1F1F1F, so hovering over a drop-down
            // item leaves its text unchanged. The hover state is shown instead by the #F1F3F6
            // background and the #3EA7DE border set just below.
            colors.AdvancedSymbolLookupNew_DropDownItem_ForegroundDefaultColor = ColorTranslator.FromHtml("#1F1F1F");
            colors.AdvancedSymbolLookupNew_DropDownItem_ForegroundHoverColor = ColorTranslator.FromHtml("#1F1F1F");
            colors.AdvancedSymbolLookupNew_DropDownItem_BackColor = ColorTranslator.FromHtml("#FFFFFF");
            // #F1F3F6 is the palette's pale hover background. It recurs for table rows,
            // collapsible headers, product cards, tab items and calendar cells.
            colors.AdvancedSymbolLookupNew_DropDownItem_Hover_BackColor = ColorTranslator.FromHtml("#F1F3F6");
            // #3EA7DE is the main accent blue: 0x3E, 0xA7, 0xDE are 62, 167, 222. So FromArgb(62,
            // 167, 222), which appears in many places below, is the same colour written another
            // way.
            colors.AdvancedSymbolLookupNew_DropDownItem_BorderHoverColor = ColorTranslator.FromHtml("#3EA7DE");
            // The description and exchange texts use two slightly different mid greys (#818181 and
            // #828F9D) so that they sit below the #1F1F1F item text.
            colors.AdvancedSymbolLookupNew_DescriptionForegroundColor = ColorTranslator.FromHtml("#818181");
            colors.AdvancedSymbolLookupNew_ExchangeForegroundColor = ColorTranslator.FromHtml("#828F9D");
            // 77,77,77 is #4D4D4D, the palette's secondary text grey. The three tool-strip text
            // states that follow all use it, so the active drop-down item gets no colour change
            // from these fields.
            colors.AdvancedToolStrip_Item_TextColor = Color.FromArgb(77, 77, 77);
            colors.AdvancedToolStrip_DropDownItem_TextColor = Color.FromArgb(77, 77, 77);
            colors.AdvancedToolStrip_DropDownItem_ActiveTextColor = Color.FromArgb(77, 77, 77);
            // 61,156,228 is #3D9CE4. The same value recurs as EvoCodeTab_text_active, the
            // radio-button hover border and checked background, and
            // TableSearchMatchBackgroundColor. It is close to the accent blue but not equal to it.
            colors.AdvancedColorDialog_Pen_HoverColor = Color.FromArgb(61, 156, 228);
            // Only the active top-level tool-strip item switches to the accent blue; the normal
            // and drop-down item texts above stay #4D4D4D.
            colors.AdvancedToolStrip_ActiveItem_TextColor = ColorTranslator.FromHtml("#3EA7DE");
            // FromArgb(62, 167, 222) equals #3EA7DE, so link items in this screen match the accent
            // used elsewhere.
            colors.ExternalTradingToolsScreen_LinkItem_ForeColor = Color.FromArgb(62, 167, 222);
            // The inner bottom border of the registration panel uses the neutral #C4C4C4 border
            // grey.
            colors.RegistrationScreen_Panel_BottomBorderDescription_InnerColor = ColorTranslator.FromHtml("#C4C4C4");
            // 97,109,123 is a muted slate grey for the scalper error tooltip header. The tooltip's
            // background is the white set earlier in the method.
            colors.ScalperControl_TooltipError_HeaderTextColor = Color.FromArgb(97, 109, 123);

            // A two-level text scheme is kept here and in several later groups: names and headers
            // in #4D4D4D, main values and body text in the darker #1F1F1F.
            colors.AdvancedToolTipInfo_Label_HeaderTextColor = ColorTranslator.FromHtml("#4D4D4D");
            colors.AdvancedToolTipInfo_Label_MainTextColor = ColorTranslator.FromHtml("#1F1F1F");

            // The detail-quote background uses the pale #F1F3F6 tone rather than pure white, which
            // separates it from white panels.
            colors.DetailQuoteDesign_BackColor = ColorTranslator.FromHtml("#F1F3F6");
            colors.DetailQuoteDesign_ItemName_ForeColor = ColorTranslator.FromHtml("#4D4D4D");
            colors.DetailQuoteDesign_ItemValue_ForeColor = ColorTranslator.FromHtml("#1F1F1F");

            // Inactive headers use #939393, the palette's muted grey; the active header on the
            // next line switches to #1F1F1F.
            colors.ApplcationPanelNew_HeaderTextColor = ColorTranslator.FromHtml("#939393");
            colors.ApplicationPanelNew_ActiveHeaderTextColor = ColorTranslator.FromHtml("#1F1F1F");

            // Read alpha first, 0x78 is 120 of 255, about 47%, over the #F1F3F6 hover tone. The
            // drag window is therefore a translucent tint with a solid #3EA7DE border.
            colors.AccountDetailsWidgetDragWindow_BackgroundColor = ColorTranslator.FromHtml("#78F1F3F6");
            colors.AccountDetailsWidgetDragWindow_BorderColor = ColorTranslator.FromHtml("#3EA7DE");

            // The widget itself and its buttons use the same hover pair: #F1F3F6 fill with a
            // #3EA7DE border.
            colors.AccountDetailsWidget_HoverBackColor = ColorTranslator.FromHtml("#F1F3F6");
            colors.AccountDetailsWidget_HoverBorderColor = ColorTranslator.FromHtml("#3EA7DE");

            colors.AccountDetailsWidget_ButtonHoverBackColor = ColorTranslator.FromHtml("#F1F3F6");
            colors.AccountDetailsWidget_ButtonHoverBorderColor = ColorTranslator.FromHtml("#3EA7DE");

            colors.AccountDetailsWidget_ItemForegroundColor = ColorTranslator.FromHtml("#1F1F1F");

            // In the selected item, a default row shows its text in the strong blue #005CFF, while
            // a selected row switches to white.
            colors.AccountDetailsWidget_SelectedItem_DefaultRow_ForegroundColor = ColorTranslator.FromHtml("#005CFF");
            colors.AccountDetailsWidget_SelectedItem_SelectedRow_ForegroundColor = ColorTranslator.FromHtml("#FFFFFF");

            // Strike table rows are white like the strike cells set near the top of the method.
            colors.OptionTraderClassicControl_TableStrikes_RowBackColor = Color.FromArgb(255, 255, 255);
            // #005CFF is the darker blue used for hover, pressed and checked states throughout.
            // DragFormBackColor, a separate field set further down, gets mid grey 150,150,150; the
            // two fields are independent.
            colors.DragForm_BackColor = ColorTranslator.FromHtml("#005CFF");

            // 255,40,81 is also MarketDepth_Layer0_Offers_BackColor and TickLevel2_AskNewColor. It
            // is not the #FF453A red used for the window close-button hover.
            colors.CodeTextEditor_ButtonCloseHoverColor = Color.FromArgb(255, 40, 81);

            // Gainers Losers Panel
            colors.GainersLosersPanel_PanelBorderColor = ColorTranslator.FromHtml("#FFFFFF");
            // The gainers/losers panel and the high/low panel below get identical pairs: a white
            // border and a #C4C4C4 separator.
            colors.GainersLosersPanel_PanelSeparatorColor = ColorTranslator.FromHtml("#C4C4C4");

            // High/Low list Panel
            colors.HighLowListPanel_PanelBorderColor = ColorTranslator.FromHtml("#FFFFFF");
            // Same pair as the gainers/losers panel, so both list panels look alike.
            colors.HighLowListPanel_PanelSeparatorColor = ColorTranslator.FromHtml("#C4C4C4");

            // Textbox Border Colors
            colors.TextBox_Border_Default_Color = Color.FromArgb(196, 196, 196);
            // The default border is 196,196,196 (#C4C4C4) and the hover border 62,167,222
            // (#3EA7DE).
            colors.TextBox_Border_Hover_Color = Color.FromArgb(62, 167, 222);
            // The active text-box border returns to the default grey. Input_Border_Active_Color
            // further down uses the accent instead, so the two input styles differ while focused.
            colors.TextBox_Border_Active_Color = Color.FromArgb(196, 196, 196);

            //MamManage
            colors.MamManagerCtrl_PanelOE_BorderDescription_OuterColor = Color.FromArgb(255, 255, 255);
            // The outer and inner borders are both white, the same as the white backgrounds above.
            colors.MamManagerCtrl_PanelOE_BorderDescription_InnerColor = Color.FromArgb(255, 255, 255);


            //Label forecolors
            colors.LabelCustomForeColor = Color.FromArgb(98, 183, 255);

            // 80,80,80 is the same grey as Editor_HighLightBackColor and Chart_DaySeparateColor.
            colors.CodeTextEditor_CaretReferenceHighlight_BackColor = Color.FromArgb(80, 80, 80);

            // PropertySetupScreen
            colors.PropertySetupScreen_GroupsTable_SelectedForeColor = Color.FromArgb(77, 77, 77);

            // PropertySetupScreen
            colors.PropertySetupScreen_BackColor = Color.FromArgb(255, 255, 255);

            // NewsItem
            colors.NewsItem_QuickTableRow_Readed_ForeColor = Color.FromArgb(228, 226, 226);

            // MamAccountMrg
            colors.MamAccountMrg_QuickTableRow_Disabled_ForeColor = Color.FromArgb(122, 130, 148);

            // CodeTextEditor
            colors.CodeTextEditor_ButtonBackColor = Color.FromArgb(62, 167, 222);

            //Heatmap Panel
            colors.HeatmapPanel_ToolbarPanel_BackColor = ColorTranslator.FromHtml("#1C2333");
            // The hovered navigation item stays dark (#1E2B3B), with its text in the light blue
            // #5CB5EF.
            colors.HeatmapPanel_NavigationControl_HoveredBackColor = ColorTranslator.FromHtml("#1E2B3B");
            colors.HeatmapPanel_NavigationControl_HoveredForegroundColor = ColorTranslator.FromHtml("#5CB5EF");

            //Tool Strip
            colors.AdvancedToolStrip_BorderColor = Color.FromArgb(214, 214, 214);
            // The separator above the chart order-entry area uses the neutral #C4C4C4 grey.
            colors.AdvancedChartOE_SeparatorTopColor = ColorTranslator.FromHtml("#C4C4C4");

            //New Time Selector
            colors.TimeSelector_Scale_BackColor = Color.FromArgb(255, 255, 255);

            // The window background is white; the dark border is the neutral #C4C4C4.
            colors.AppWindow_BackgroundColor = Color.FromArgb(255, 255, 255);
            colors.AppWindow_DarkBorderColor = ColorTranslator.FromHtml("#C4C4C4");
            // 153,153,153 is #999999. It is slightly different from the #939393 used for muted
            // text elsewhere.
            colors.AppWindow_MenuTextColor = Color.FromArgb(153, 153, 153);

            // 119,119,119 is #777777, the tab-strip text grey.
            colors.AdvancedTabStrip_ForeColor = Color.FromArgb(119, 119, 119);
            // The more-actions button background uses the accent blue.
            colors.AppWindow_MoreActionBackColor = ColorTranslator.FromHtml("#3EA7DE");


            // Drop-down menu: white background, text #1F1F1F, and an active item shown as white
            // text on a #3EA7DE background.
            colors.DropdownMenu_BackgroundColor = Color.FromArgb(255, 255, 255);
            // 67,167,222 is #43A7DE. The same value is used for DropdownMenu_SplitterTopColor and
            // TableValueBlueBackColor.
            colors.DropdownMenu_BorderColor = Color.FromArgb(67, 167, 222);
            colors.DropdownMenu_TextColor = ColorTranslator.FromHtml("#1F1F1F");
            colors.DropdownMenu_ActiveTextColor = ColorTranslator.FromHtml("#FFFFFF");
            colors.DropdownMenu_ActiveItemBackColor = ColorTranslator.FromHtml("#3EA7DE");
            // An active main-menu item is shown differently from a drop-down item: accent text
            // (62,167,222) on the #F1F3F6 hover tone (241,243,246).
            colors.DropdownMenu_MainMenuActiveItemForeColor = Color.FromArgb(62, 167, 222);
            colors.DropdownMenu_MainMenuActiveItemBackColor = Color.FromArgb(241, 243, 246);
            colors.DropdownMenu_SplitterTopColor = Color.FromArgb(67, 167, 222);


            // The window background is white, with a #C4C4C4 dark border and a #C4C4C4 default
            // border.
            colors.Window_BackgroundColor = ColorTranslator.FromHtml("#FFFFFF");
            colors.Window_DarkBorderColor = ColorTranslator.FromHtml("#C4C4C4");

            colors.Window_BorderDefault = ColorTranslator.FromHtml("#C4C4C4");

            // An active window gets #1F1F1F header text and an accent border.
            colors.Window_ActiveHeaderTextColor = ColorTranslator.FromHtml("#1F1F1F");
            colors.Window_ActiveBorderColor = ColorTranslator.FromHtml("#3EA7DE");
            // The confirm area and the info area are both white, the same as the window body.
            colors.Window_ConfirmAreaBackgroundColor = Color.FromArgb(255, 255, 255);
            colors.Window_InfoAreaColor = ColorTranslator.FromHtml("#FFFFFF");
            colors.Window_SeparatorTopColor = Color.FromArgb(255, 255, 255);
            // Only the bottom separator is visible against the white body: 204,204,204 is #CCCCCC.
            // The top separator and both confirm separators are white.
            colors.Window_SeparatorBottomColor = Color.FromArgb(204, 204, 204);
            colors.Window_SeparatorConfirmTopColor = Color.FromArgb(255, 255, 255);
            colors.Window_SeparatorConfirmBottomColor = Color.FromArgb(255, 255, 255);
            // Window_BorderFocused must be assigned before the next line, which reads it back from
            // the same object.
            colors.Window_BorderFocused = ColorTranslator.FromHtml("#3EA7DE");
            // FromArgb(alpha, baseColor) keeps the base colour's RGB and replaces its alpha. 140
            // of 255 is about 55% of the #3EA7DE focus border. If the line above were moved below
            // this one, the derived colour would be built from whatever value the field held
            // before.
            colors.Window_BorderFocusedOpacity03 = Color.FromArgb(140, colors.Window_BorderFocused);
            // Header buttons turn accent blue on hover, except the close button, which turns
            // #FF453A red.
            colors.Window_HeaderButtonHoverStateBackgroundColor = ColorTranslator.FromHtml("#3EA7DE");
            colors.Window_HeaderCloseButtonHoverStateBackgroundColor = ColorTranslator.FromHtml("#FF453A");

            // A disabled numeric field keeps a white background; only its text fades to #CCCCCC.
            colors.AdvancedNumeric_BackgroundDisabledColor = Color.White;
            colors.AdvancedNumeric_ForegroundDisabledColor = ColorTranslator.FromHtml("#CCCCCC");

            // The active docked tab and the focused active tab are both white, so focus does not
            // change their fill. Inactive tabs are #E3E3E3 and hovered tabs #F1F3F6.
            colors.App_DockedActiveTab = Color.FromArgb(255, 255, 255);
            colors.App_DockedActiveTabFocused = Color.FromArgb(255, 255, 255);
            colors.App_DockedTab = ColorTranslator.FromHtml("#E3E3E3");
            colors.App_DockedTabHovered = ColorTranslator.FromHtml("#F1F3F6");
            // The application and workspace backgrounds are #C4C4C4 grey, which frames the white
            // docked content.
            colors.App_BackgroundColor = ColorTranslator.FromHtml("#C4C4C4");
            colors.App_WorkspaceForm_BackgroundColor = ColorTranslator.FromHtml("#C4C4C4");

            // The scrollbar has a white track, a #C4C4C4 thumb, and a #939393 thumb on hover, so
            // the thumb darkens when hovered.
            colors.scrollbackgroundColor = ColorTranslator.FromHtml("#FFFFFF");
            colors.scrollThumbColor = ColorTranslator.FromHtml("#C4C4C4");
            colors.scrollThumbHoverColor = ColorTranslator.FromHtml("#939393");

            // 200,200,200 is a light grey for the combo box's enabled button text.
            colors.AdvancedComboBox_EnabledButton_TextColor = Color.FromArgb(200, 200, 200);

            // The three-argument FromArgb gives opaque black (alpha 255) for the tooltip header
            // text shadow.
            colors.AdvancedToolTipInfo_Header_TextShadowColor = Color.FromArgb(0, 0, 0);

            //AdvancedStatusLine
            colors.ContentBackGroundColor = ColorTranslator.FromHtml("#FFFFFF");

            // 9,68,100 is a dark blue data-bar background; the two data-bar text colours follow.
            colors.DataBar_Back = Color.FromArgb(9, 68, 100);
            // These repeat the values set at the top of the method. Being later, they are what the
            // returned object holds.
            colors.DataBar_Text1 = Color.FromArgb(33, 33, 33);
            colors.DataBar_Text2 = Color.White;

            // The input border grey is #C4C4C4 by default and when disabled, and turns accent on
            // hover and while active. Error and OK borders are set below as red 235,93,75 and
            // green 119,188,0.
            colors.Input_Border_Color = ColorTranslator.FromHtml("#C4C4C4");
            colors.Input_Border_Hover_Color = ColorTranslator.FromHtml("#3EA7DE");
            colors.Input_Border_Active_Color = ColorTranslator.FromHtml("#3EA7DE");
            colors.Input_Border_Disabled_Color = ColorTranslator.FromHtml("#C4C4C4");
            colors.Input_Border_Error_Color = Color.FromArgb(235, 93, 75);
            colors.Input_Border_Ok_Color = Color.FromArgb(119, 188, 0);

            // The alternative input style keeps every background state at 247,247,247 (#F7F7F7),
            // so background alone does not show hover, focus or disabled.
            colors.Input_Alternative_BackGround_Color = Color.FromArgb(247, 247, 247);
            colors.Input_Alternative_BackGround_Hover_Color = Color.FromArgb(247, 247, 247);
            colors.Input_Alternative_BackGround_Active_Color = Color.FromArgb(247, 247, 247);
            colors.Input_Alternative_BackGround_Disabled_Color = Color.FromArgb(247, 247, 247);
            // All foreground states and the watermark use 77,77,77 (#4D4D4D).
            colors.Input_Alternative_ForeGround_Color = Color.FromArgb(77, 77, 77);
            colors.Input_Alternative_ForeGround_Hover_Color = Color.FromArgb(77, 77, 77);
            colors.Input_Alternative_ForeGround_Active_Color = Color.FromArgb(77, 77, 77);
            colors.Input_Alternative_ForeGround_Disabled_Color = Color.FromArgb(77, 77, 77);
            colors.Input_Alternative_WaterMark_Font_Color = Color.FromArgb(77, 77, 77);
            // The border carries the state: 196 grey by default, accent when hovered or active,
            // and a pale blue 175,200,219 when disabled.
            colors.Input_Alternative_Border_Color = Color.FromArgb(196, 196, 196);
            colors.Input_Alternative_Border_Hover_Color = Color.FromArgb(62, 167, 222);
            colors.Input_Alternative_Border_Active_Color = Color.FromArgb(62, 167, 222);
            colors.Input_Alternative_Border_Disabled_Color = Color.FromArgb(175, 200, 219);

            // The info icon uses the #4D4D4D secondary text grey.
            colors.InfoIcon_ForegroundColor = ColorTranslator.FromHtml("#4D4D4D");

            //TextBox and ComboBox Colors
            colors.TextBox_BackGround_Color = ColorTranslator.FromHtml("#FFFFFF");
            colors.TextBox_BackGround_Hover_Color = ColorTranslator.FromHtml("#FFFFFF");
            colors.TextBox_BackGround_Active_Color = ColorTranslator.FromHtml("#FFFFFF");
            colors.TextBox_BackGround_Disabled_Color = ColorTranslator.FromHtml("#FFFFFF");

            colors.TextBox_ForeGround_Color = ColorTranslator.FromHtml("#1F1F1F");
            colors.TextBox_ForeGround_Hover_Color = ColorTranslator.FromHtml("#1F1F1F");
            colors.TextBox_ForeGround_Active_Color = ColorTranslator.FromHtml("#1F1F1F");
            colors.TextBox_ForeGround_Disabled_Color = ColorTranslator.FromHtml("#939393");

            // Watermark text uses the #C4C4C4 border grey, lighter than any real text colour.
            colors.TextBox_Foreground_WaterMark_Color = ColorTranslator.FromHtml("#C4C4C4");

            // Docking guides: a dark grey 70,70,70 background, an active background in the light
            // blue 98,183,255 (#62B7FF), and black text.
            colors.Docking_BackgroundColor = Color.FromArgb(70, 70, 70);
            colors.DockingActive_BackgroundColor = Color.FromArgb(98, 183, 255);
            colors.DockingTextColor = Color.FromArgb(0, 0, 0);

            // The login screen border uses the accent blue.
            colors.LoginScreen_Border_Color = ColorTranslator.FromHtml("#3EA7DE");

            //Depth Color
            colors.MarketDepth_Layer0_Bids_BackColor = Color.FromArgb(84, 199, 252);
            colors.MarketDepth_Layer1_Bids_BackColor = Color.FromArgb(29, 133, 215);
            colors.MarketDepth_Layer2_Bids_BackColor = Color.FromArgb(25, 121, 198);
            colors.MarketDepth_Layer3_Bids_BackColor = Color.FromArgb(23, 103, 167);
            colors.MarketDepth_Layer4_Bids_BackColor = Color.FromArgb(19, 85, 137);
            // Offer layers follow the same pattern: layer 0 is 255,40,81, then 177,63,63 down to
            // 122,41,41, darkening with depth.
            colors.MarketDepth_Layer0_Offers_BackColor = Color.FromArgb(255, 40, 81);
            colors.MarketDepth_Layer1_Offers_BackColor = Color.FromArgb(177, 63, 63);
            colors.MarketDepth_Layer2_Offers_BackColor = Color.FromArgb(154, 54, 54);
            colors.MarketDepth_Layer3_Offers_BackColor = Color.FromArgb(136, 48, 48);
            colors.MarketDepth_Layer4_Offers_BackColor = Color.FromArgb(122, 41, 41);
            // All ten layer foregrounds, bids and offers, are white, for contrast on the coloured
            // layer fills.
            colors.MarketDepth_Layer0_Bids_ForeColor = Color.FromArgb(255, 255, 255);
            colors.MarketDepth_Layer1_Bids_ForeColor = Color.FromArgb(255, 255, 255);
            colors.MarketDepth_Layer2_Bids_ForeColor = Color.FromArgb(255, 255, 255);
            colors.MarketDepth_Layer3_Bids_ForeColor = Color.FromArgb(255, 255, 255);
            colors.MarketDepth_Layer4_Bids_ForeColor = Color.FromArgb(255, 255, 255);
            colors.MarketDepth_Layer0_Offers_ForeColor = Color.FromArgb(255, 255, 255);
            colors.MarketDepth_Layer1_Offers_ForeColor = Color.FromArgb(255, 255, 255);
            colors.MarketDepth_Layer2_Offers_ForeColor = Color.FromArgb(255, 255, 255);
            colors.MarketDepth_Layer3_Offers_ForeColor = Color.FromArgb(255, 255, 255);
            colors.MarketDepth_Layer4_Offers_ForeColor = Color.FromArgb(255, 255, 255);

            // The most saturated ask and bid cells use white text on the palette's sell red and
            // buy blue.
            colors.MostSaturatedAskForeColor = ColorTranslator.FromHtml("#FFFFFF");
            colors.MostSaturatedAskBackColor = ColorTranslator.FromHtml("#FF453A");
            colors.MostSaturatedBidForeColor = ColorTranslator.FromHtml("#FFFFFF");
            colors.MostSaturatedBidBackColor = ColorTranslator.FromHtml("#3EA7DE");

            // The new-order highlight background equals MarketDepth_Layer0_Bids_BackColor
            // (84,199,252). Its text is a light grey, 208,208,208.
            colors.HighLightNewOrderBackColor = Color.FromArgb(84, 199, 252);
            colors.HighLightNewOrderForeColor = Color.FromArgb(208, 208, 208);

            // The depth table background is white.
            colors.MarketDepth_TableBackColor = Color.FromArgb(255, 255, 255);

            // Limit orders use green #44DB5E and stop orders light green #BEF67A, both with
            // #4D4D4D text.
            colors.LimitOrderColorBack = ColorTranslator.FromHtml("#44DB5E");
            colors.LimitOrderColorFore = ColorTranslator.FromHtml("#4D4D4D");
            colors.StopOrderColorBack = ColorTranslator.FromHtml("#BEF67A");
            colors.StopOrderColorFore = ColorTranslator.FromHtml("#4D4D4D");

            // Buy is the accent #3EA7DE and sell the red #FF453A. The chart bars, the scalper's
            // best bid/ask cells and the snapshot bid/ask texts use the same pair.
            colors.BuyColor = ColorTranslator.FromHtml("#3EA7DE");
            colors.SellColor = ColorTranslator.FromHtml("#FF453A");

            // A focused depth item gets the light blue 98,183,255 with #1F1F1F text.
            colors.MarketDepth_focused_item_color = Color.FromArgb(98, 183, 255);
            colors.MarketDepth_focused_item_fore_color = ColorTranslator.FromHtml("#1F1F1F");

            // 72,87,116 is a blue-grey default for the size histogram text.
            colors.MarketDepth_SizeHistogram_DefaultForeColor = Color.FromArgb(72, 87, 116);

            //Chart
            colors.Chart_BilletForeColor = ColorTranslator.FromHtml("#FFFFFF");
            // The text tool uses dark #1F1F1F text on the #98B4D7 fill also used by the unlock
            // screen.
            colors.Chart_TextToolForeColor = ColorTranslator.FromHtml("#1F1F1F");
            colors.Chart_TextToolBackColor = ColorTranslator.FromHtml("#98B4D7");
            colors.Chart_BilletBackColor = ColorTranslator.FromHtml("#2862AC");
            // 98,143,255 is the default drawing tool colour.
            colors.Chart_ToolsDefaultColor = Color.FromArgb(98, 143, 255);
            // Alpha 50 of 255 is about 20% white, a light wash over selected tools.
            colors.Chart_ToolsSelectionColor = Color.FromArgb(50, 255, 255, 255);
            // The indicator background is white, and a hovered indicator line shows in the light
            // blue 98,183,255.
            colors.Chart_IndicatorBack = Color.FromArgb(255, 255, 255);
            colors.Chart_IndicatorLineHover = Color.FromArgb(98, 183, 255);
            // Alpha 128 is about 50% over 40,170,240, so the load indicator is half transparent,
            // with white text.
            colors.Chart_LoadIndicatorColor = Color.FromArgb(128, 40, 170, 240);
            colors.Chart_LoadIndicatorForeColor = Color.White;
            // Up and down bars, their borders and their wicks all use the buy blue and sell red,
            // so each candle is one solid colour.
            colors.Chart_BarsUpColor = ColorTranslator.FromHtml("#3EA7DE");
            colors.Chart_BarsDownColor = ColorTranslator.FromHtml("#FF453A");
            colors.Chart_BarsUpBorderColor = ColorTranslator.FromHtml("#3EA7DE");
            colors.Chart_BarsDownBorderColor = ColorTranslator.FromHtml("#FF453A");
            colors.Chart_WickUpBorderColor = ColorTranslator.FromHtml("#3EA7DE");
            colors.Chart_WickDownBorderColor = ColorTranslator.FromHtml("#FF453A");
            // The high/low bar colour is white, the same as Chart_BackgroundColor set a few lines
            // below.
            colors.Chart_BarsHiLowColor = Color.FromArgb(255, 255, 255);
            // #00A32C is the palette's green. It also marks up values in tables, filled and
            // created events, the connected status and long consensus bars.
            colors.Chart_SolidPriceColor = ColorTranslator.FromHtml("#00A32C");
            // 5,125,220 is the forest bar colour.
            colors.Chart_BarsForestColor = Color.FromArgb(5, 125, 220);
            colors.Chart_BackgroundColor = ColorTranslator.FromHtml("#FFFFFF");
            // Fixed volume bars use the #C4C4C4 grey. Up and down volume use dark green 28,84,0
            // and dark red 92,0,24, with white bar text.
            colors.Chart_VolumeFixedColor = ColorTranslator.FromHtml("#C4C4C4");
            colors.Chart_VolumeUpColor = Color.FromArgb(28, 84, 0);
            colors.Chart_VolumeDownColor = Color.FromArgb(92, 0, 24);
            colors.Chart_VolumeBarFontColor = ColorTranslator.FromHtml("#FFFFFF");
            // Both cursor tracking labels, price and time, are white text on the accent blue.
            colors.Chart_TrackCursorPriceColor = ColorTranslator.FromHtml("#3EA7DE");
            colors.Chart_TrackCursorPriceFontColor = ColorTranslator.FromHtml("#FFFFFF");
            colors.Chart_TrackCursorTimeColor = ColorTranslator.FromHtml("#3EA7DE");
            colors.Chart_TrackCursorTimeFontColor = ColorTranslator.FromHtml("#FFFFFF");
            // The price and time scales are set in parallel: #C4C4C4 axis, white background,
            // 77,77,77 text and an accent plate.
            colors.Chart_PriceScaleAxisColor = ColorTranslator.FromHtml("#C4C4C4");
            colors.Chart_PriceScaleBackColor = ColorTranslator.FromHtml("#FFFFFF");
            colors.Chart_PriceScaleTextColor = Color.FromArgb(77, 77, 77);
            colors.Chart_PriceScalePlateBackgroundColor = ColorTranslator.FromHtml("#3EA7DE");
            colors.Chart_TimeScaleAxisColor = ColorTranslator.FromHtml("#C4C4C4");
            colors.Chart_TimeScaleBackColor = ColorTranslator.FromHtml("#FFFFFF");
            colors.Chart_TimeScaleTextColor = Color.FromArgb(77, 77, 77);
            colors.Chart_TimeScalePlateBackgroundColor = ColorTranslator.FromHtml("#3EA7DE");
            // 126 of 255 is about 49% alpha over 64,76,90. Price and time grids match, and
            // AccountPerformance_CumulativePlChartGridColor uses the same value.
            colors.Chart_GridPriceColor = Color.FromArgb(126, 64, 76, 90);
            colors.Chart_GridTimeColor = Color.FromArgb(126, 64, 76, 90);
            // The info window and info line share the translucent #7A2862AC background with white
            // text. The info line is drawn in the accent blue.
            colors.Chart_InfoWindowBackColor = ColorTranslator.FromHtml("#7A2862AC");
            colors.Chart_InfoWindowForeColor = ColorTranslator.FromHtml("#FFFFFF");
            colors.Chart_InfoLine_BackgroundColor = ColorTranslator.FromHtml("#7A2862AC");
            colors.Chart_InfoLine_ForegroundColor = ColorTranslator.FromHtml("#FFFFFF");
            colors.Chart_InfoLine_LineColor = ColorTranslator.FromHtml("#3EA7DE");
            // Each date-range type gets its own hue: orange for all prices, two purples for left
            // and right volume profiles, and teal for time and sales.
            colors.Chart_AllPriceDateRangeColor = Color.FromArgb(215, 140, 16);
            colors.Chart_LeftVolumeProfileDateRangeColor = Color.FromArgb(123, 42, 247);
            colors.Chart_RightVolumeProfileDateRangeColor = Color.FromArgb(158, 111, 234);
            colors.Chart_TimeSalesDateRangeColor = Color.FromArgb(42, 187, 180);

            // Selection and hover share the RGB 7,118,200 with the selection pen below and the bar
            // pattern selection. Only alpha differs: 50 (about 20%) when selected, 25 (about 10%)
            // on hover.
            colors.Chart_TimeSalesBarSelectorSelectionColor = Color.FromArgb(50, 7, 118, 200);
            colors.Chart_TimeSalesBarSelectorHoverColor = Color.FromArgb(25, 7, 118, 200);

            // Small-size selectors are opaque: selection in blue 16,124,202, hover in grey
            // 100,100,100.
            colors.Chart_TimeSalesBarSmallSizeSelectorSelectionColor = Color.FromArgb(16, 124, 202);
            colors.Chart_TimeSalesBarSmallSizeSelectorHoverColor = Color.FromArgb(100, 100, 100);

            // Opaque 7,118,200, the same RGB as the translucent selector fills above.
            colors.Chart_TimeSalesBarSelectionPenColor = Color.FromArgb(7, 118, 200);

            // volume profile
            colors.Chart_VolumeProfileMaxValueColor = Color.FromArgb(0, 115, 75);
            colors.Chart_VolumeProfileNegativeValueColor = Color.FromArgb(92, 0, 24);
            colors.Chart_VolumeProfilePositiveValueColor = Color.FromArgb(14, 52, 97);


            //BarPattern & Pinning
            colors.Chart_BarPatternSelectionColor = Color.FromArgb(7, 118, 200);

            // SeasonalityChart
            colors.Chart_SesonalityLine_1_Color = Color.FromArgb(173, 138, 238);
            colors.Chart_SesonalityLine_2_Color = Color.FromArgb(242, 183, 47);
            colors.Chart_SesonalityLine_3_Color = Color.FromArgb(53, 142, 210);

            // The separators go from darkest to lightest grey, day 80 and week 120, then green for
            // months and brown for years. Color.Black for the separator text is a known colour.
            colors.Chart_DaySeparateColor = Color.FromArgb(80, 80, 80);
            colors.Chart_WeekSeparateColor = Color.FromArgb(120, 120, 120);
            colors.Chart_MonthSeparateColor = Color.FromArgb(22, 84, 0);
            colors.Chart_YearSeparateColor = Color.FromArgb(170, 100, 0);
            colors.Chart_TextSeparateColor = Color.Black;

            // TimeToNextBar
            colors.Chart_TimeToNextBar = ColorTranslator.FromHtml("#1F1F1F");

            // HighLow
            colors.Chart_HighLow = Color.FromArgb(80, 180, 170);

            // last price and last volume types
            colors.Chart_lastPrice_LastIndicatorColor = Color.FromArgb(237, 194, 52);

            //ToolSelector
            colors.Chart_ToolSelectorRectBrushColor = Color.FromArgb(100, 240, 240, 240);
            colors.Chart_ToolSelectorRectPenColor = Color.Gray;

            // plate
            colors.Chart_DefaultPlateColor = Color.FromArgb(122, ColorTranslator.FromHtml("#2862AC"));
            colors.Chart_HoverPlateColor = Color.FromArgb(122, ColorTranslator.FromHtml("#2862AC"));
            colors.Chart_SelectedPlateColor = Color.FromArgb(122, ColorTranslator.FromHtml("#2862AC"));
            colors.Chart_SelectionHoverPlateColor = ColorTranslator.FromHtml("#FFFFFF");

            // bar statistics
            colors.Chart_BarStatistics_Delta_PositiveHighLightColor = Color.FromArgb(22, 84, 0);
            colors.Chart_BarStatistics_DeltaPercent_PositiveHighLightColor = Color.FromArgb(22, 84, 0);
            colors.Chart_BarStatistics_TotalVolume_PositiveHighLightColor = Color.FromArgb(64, 16, 142);
            colors.Chart_BarStatistics_BuyVolume_PositiveHighLightColor = Color.FromArgb(22, 84, 0);
            colors.Chart_BarStatistics_SellVolume_PositiveHighLightColor = Color.FromArgb(92, 0, 24);
            colors.Chart_BarStatistics_AverageTotalSize_PositiveHighLightColor = Color.FromArgb(47, 47, 47);
            colors.Chart_BarStatistics_AverageBuySize_PositiveHighLightColor = Color.FromArgb(47, 47, 47);
            colors.Chart_BarStatistics_AverageSellSize_PositiveHighLightColor = Color.FromArgb(47, 47, 47);
            colors.Chart_BarStatistics_CustomTotalVolumePercent_PositiveHighLightColor = Color.FromArgb(64, 16, 142);
            colors.Chart_BarStatistics_CustomBuyVolumePercent_PositiveHighLightColor = Color.FromArgb(22, 84, 0);
            colors.Chart_BarStatistics_CustomSellVolumePercent_PositiveHighLightColor = Color.FromArgb(92, 0, 24);
            colors.Chart_BarStatistics_Trades_PositiveHighLightColor = Color.FromArgb(47, 47, 47);
            colors.Chart_BarStatistics_BuyVolumePercent_PositiveHighLightColor = Color.FromArgb(22, 84, 0);
            colors.Chart_BarStatistics_SellVolumePercent_PositiveHighLightColor = Color.FromArgb(92, 0, 24);
            // The negative highlight uses the same dark red 92,0,24 as the sell figures above.
            colors.Chart_BarStatistics_NegativeHighLightColor = Color.FromArgb(92, 0, 24);

            //Cluster
            colors.Chart_ClusterBorderColor = Color.FromArgb(60, 60, 60);
            colors.Chart_ClusterColorSchemeDeltaSellSourceColor = Color.FromArgb(92, 0, 24);
            colors.Chart_ClusterColorSchemeDeltaBuySourceColor = Color.FromArgb(22, 84, 0);
            // Regular cluster text is a light grey, 208,208,208. The maximum cluster is orange
            // 255,168,0 with black text.
            colors.Chart_ClusterRegularFontColor = Color.FromArgb(208, 208, 208);
            colors.Chart_ClusterMaxBackColor = Color.FromArgb(255, 168, 0);
            colors.Chart_ClusterMaxTextColor = Color.FromArgb(0, 0, 0);
            // The volume scheme is a dark blue 22,81,131. Strong buys show in bright blue and
            // strong sells in dark red.
            colors.Chart_ClusterVolumeSchemeColor = Color.FromArgb(22, 81, 131);
            colors.Chart_ClusterStrongBuyTextColor = Color.FromArgb(40, 150, 255);
            colors.Chart_ClusterStrongSellTextColor = Color.FromArgb(123, 0, 0);

            // Neutral text is a mid grey, 96,96,96.
            colors.Chart_ClusterNeturalTextColor = Color.FromArgb(96, 96, 96);

            // Market Profile
            colors.Chart_MarketProfileRegularColor = Color.FromArgb(240, 240, 240);
            colors.Chart_MarketProfileVAColor = Color.FromArgb(6, 118, 200);
            colors.Chart_MarketProfilePocColor = Color.FromArgb(255, 0, 67);
            colors.Chart_MarketProfileSingleColor = Color.FromArgb(125, 125, 125);
            // Volume is a light blue. The gradient has alpha 178 (about 70%) over 0,59,139.
            // Positive is green 0,200,0 and negative red 254,0,0.
            colors.Chart_MarketProfileVolumeColor = Color.FromArgb(120, 192, 255);
            colors.Chart_MarketProfileGradientColor = Color.FromArgb(178, 0, 59, 139);
            colors.Chart_MarketProfilePositiveColor = Color.FromArgb(0, 200, 0);
            colors.Chart_MarketProfileNegativeColor = Color.FromArgb(254, 0, 0);

            //Chart editor
            colors.Chart_WindowBorderColor = ColorTranslator.FromHtml("#C4C4C4");
            colors.Chart_WindowContainerHeaderBackColor = Color.FromArgb(24, 24, 24);

            // Alpha 40 is about 16% over pure red 235,0,0, a faint warning tint for an incorrect
            // spread.
            colors.Chart_SpreadIncorrectBackColor = Color.FromArgb(40, 235, 0, 0);

            // tool
            colors.Chart_ButterflyToolColor = Color.FromArgb(115, 0, 140, 255);

            // charts
            colors.Chart_PreviewRendererBorderColor = Color.FromArgb(0, 125, 220);
            colors.Chart_PreviewRendererTextColor = Color.FromArgb(120, 120, 120);

            // VolumeBars
            colors.Chart_VolumeBars_MovingAverageColor = Color.FromArgb(98, 183, 255);

            // Chart dots use the accent blue.
            colors.Chart_DotsColor = ColorTranslator.FromHtml("#3EA7DE");

            // VWAP
            colors.Chart_VWAPRenderer_Line1Color = Color.FromArgb(255, 102, 0);
            colors.Chart_VWAPRenderer_Line2Color = Color.FromArgb(102, 153, 255);
            colors.Chart_VWAPRenderer_Line3Color = Color.FromArgb(149, 117, 205);

            //Chart Watermark
            colors.Chart_Watermark_ForegroundColor = ColorTranslator.FromHtml("#C4C4C4");

            // zoom on chart
            colors.Chart_ZoomRenderer_BackgroundDefaultColor = ColorTranslator.FromHtml("#FFFFFF");
            colors.Chart_ZoomRenderer_BackgroundHoverColor = ColorTranslator.FromHtml("#3EA7DE");
            colors.Chart_ZoomRenderer_BorderDefaultColor = ColorTranslator.FromHtml("#3EA7DE");
            colors.Chart_ZoomRenderer_BorderHoverColor = ColorTranslator.FromHtml("#3EA7DE");

            // The link colour equals #3EA7DE. An active link becomes 0,120,255, and the shadow is
            // opaque black.
            colors.LinkColor = Color.FromArgb(62, 167, 222);
            colors.LinkShadowColor = Color.FromArgb(0, 0, 0);
            colors.ActiveLinkColor = Color.FromArgb(0, 120, 255);

            // Splitters are white and turn #E3E3E3 on hover.
            colors.SplitterDefaultColor = ColorTranslator.FromHtml("#FFFFFF");
            colors.SplitterHoverColor = ColorTranslator.FromHtml("#E3E3E3");

            // Label text uses 77,77,77 (#4D4D4D) with an opaque black shadow.
            colors.LabelForeColor = Color.FromArgb(77, 77, 77);
            colors.LabelShadowColor = Color.FromArgb(0, 0, 0);

            // Editor states: highlight is white on 80,80,80, a breakpoint is black on yellow
            // 255,237,0, and the stop line is near-white 220,220,218 on a muted red 171,97,107.
            colors.Editor_HighLightBackColor = Color.FromArgb(80, 80, 80);
            colors.Editor_HighLightForeColor = Color.FromArgb(255, 255, 255);

            colors.Editor_BreakpointBackColor = Color.FromArgb(255, 237, 0);
            colors.Editor_BreakpointForeColor = Color.FromArgb(0, 0, 0);

            colors.Editor_StoplineBackColor = Color.FromArgb(171, 97, 107);
            colors.Editor_StoplineForeColor = Color.FromArgb(220, 220, 218);

            // Reference lines: previous close in grey 120, session highlight in #E3E3E3,
            // settlement in olive 93,129,18 and previous settlement in amber 165,116,0.
            colors.PrevCloseLineColor = Color.FromArgb(120, 120, 120);
            colors.HighLightSessionColor = ColorTranslator.FromHtml("#E3E3E3");
            colors.SettlementPriceLineColor = Color.FromArgb(93, 129, 18);
            colors.PrevSettlementPriceLineColor = Color.FromArgb(165, 116, 0);

            // Checkbox borders are accent in every state except two: an unchecked hover turns
            // #005CFF and disabled turns the pale #A2D5EF. The alternative style below repeats
            // these values field for field.
            colors.CheckBoxBorderDefaultColor = ColorTranslator.FromHtml("#3EA7DE");
            colors.CheckBoxBorderDefaultCheckedColor = ColorTranslator.FromHtml("#3EA7DE");
            colors.CheckBoxBorderHoverCheckedColor = ColorTranslator.FromHtml("#3EA7DE");
            colors.CheckBoxBorderHoverColor = ColorTranslator.FromHtml("#005CFF");
            colors.CheckBoxBorderDisableColor = ColorTranslator.FromHtml("#A2D5EF");

            // Identical to the standard checkbox borders above, so the two styles currently differ
            // only if one of these fields is changed.
            colors.CheckBoxAlternativeBorderDefaultColor = ColorTranslator.FromHtml("#3EA7DE");
            colors.CheckBoxAlternativeBorderDefaultCheckedColor = ColorTranslator.FromHtml("#3EA7DE");
            colors.CheckBoxAlternativeBorderHoverCheckedColor = ColorTranslator.FromHtml("#3EA7DE");
            colors.CheckBoxAlternativeBorderHoverColor = ColorTranslator.FromHtml("#005CFF");
            colors.CheckBoxAlternativeBorderDisableColor = ColorTranslator.FromHtml("#A2D5EF");

            // All five background states are white, in both the standard and the alternative
            // checkbox.
            colors.CheckBoxBackgroundDefaultColor = ColorTranslator.FromHtml("#FFFFFF");
            colors.CheckBoxBackgroundDefaultCheckedColor = ColorTranslator.FromHtml("#FFFFFF");
            colors.CheckBoxBackgroundHoverColor = ColorTranslator.FromHtml("#FFFFFF");
            colors.CheckBoxBackgroundHoverCheckedColor = ColorTranslator.FromHtml("#FFFFFF");
            colors.CheckBoxBackgroundDisableColor = ColorTranslator.FromHtml("#FFFFFF");

            colors.CheckBoxAlternativeBackgroundDefaultColor = ColorTranslator.FromHtml("#FFFFFF");
            colors.CheckBoxAlternativeBackgroundDefaultCheckedColor = ColorTranslator.FromHtml("#FFFFFF");
            colors.CheckBoxAlternativeBackgroundHoverColor = ColorTranslator.FromHtml("#FFFFFF");
            colors.CheckBoxAlternativeBackgroundHoverCheckedColor = ColorTranslator.FromHtml("#FFFFFF");
            colors.CheckBoxAlternativeBackgroundDisableColor = ColorTranslator.FromHtml("#FFFFFF");

            // #334D4D4D read alpha first is 0x33, 51 of 255, about 20% of the #4D4D4D default
            // text. A disabled label therefore keeps its hue and fades.
            colors.CheckBoxTextDisable = ColorTranslator.FromHtml("#334D4D4D");
            colors.CheckBoxTextDefault = ColorTranslator.FromHtml("#4D4D4D");

            // The same faded and default pair as the standard checkbox text.
            colors.CheckBoxAlternativeTextDisable = ColorTranslator.FromHtml("#334D4D4D");
            colors.CheckBoxAlternativeTextDefault = ColorTranslator.FromHtml("#4D4D4D");

            // A disabled combo box drops its text from #1F1F1F to #939393.
            colors.AdvancedCombobox_ForegroundDefaultColor = ColorTranslator.FromHtml("#1F1F1F");
            colors.AdvancedCombobox_ForegroundDisabledColor = ColorTranslator.FromHtml("#939393");

            // The combo popup has a white background with an accent border. A hovered item shows
            // white text on accent, the same as the drop-down menu's active item.
            colors.AdvancedCombobox_PopupMenu_BackgroundColor = ColorTranslator.FromHtml("#FFFFFF");
            colors.AdvancedCombobox_PopupMenu_BorderColor = ColorTranslator.FromHtml("#3EA7DE");
            colors.AdvancedCombobox_PopupMenu_Item_ForegroundDefaultColor = ColorTranslator.FromHtml("#1F1F1F");
            colors.AdvancedCombobox_PopupMenu_Item_ForegroundHoverColor = ColorTranslator.FromHtml("#FFFFFF");
            colors.AdvancedCombobox_PopupMenu_Item_BackgroundHoverColor = ColorTranslator.FromHtml("#3EA7DE");

            // 34,34,34 is near-black; BrowserPanelBackgroundColor uses the same value.
            colors.OldPanelBorderColor = Color.FromArgb(34, 34, 34);

            //Buttons
            colors.Button_Standard_BackgroundDefaultColor = ColorTranslator.FromHtml("#3EA7DE");
            colors.Button_Standard_BackgroundHoverColor = ColorTranslator.FromHtml("#005CFF");
            colors.Button_Standard_BackgroundDisabledColor = ColorTranslator.FromHtml("#A2D5EF");
            colors.Button_Standard_BackgroundPressedColor = ColorTranslator.FromHtml("#005CFF");

            // Checked default, hover and pressed are all #005CFF, so a checked button gives no
            // visible hover or press feedback through its fill.
            colors.Button_Standard_BackgroundCheckedDefaultColor = ColorTranslator.FromHtml("#005CFF");
            colors.Button_Standard_BackgroundCheckedHoverColor = ColorTranslator.FromHtml("#005CFF");
            colors.Button_Standard_BackgroundCheckedDisabledColor = ColorTranslator.FromHtml("#A0D2ED");
            colors.Button_Standard_BackgroundCheckedPressedColor = ColorTranslator.FromHtml("#005CFF");

            // All eight foreground states are white.
            colors.Button_Standard_ForegroundDefaultColor = ColorTranslator.FromHtml("#FFFFFF");
            colors.Button_Standard_ForegroundHoverColor = ColorTranslator.FromHtml("#FFFFFF");
            colors.Button_Standard_ForegroundDisabledColor = ColorTranslator.FromHtml("#FFFFFF");
            colors.Button_Standard_ForegroundPressedColor = ColorTranslator.FromHtml("#FFFFFF");

            colors.Button_Standard_ForegroundCheckedDefaultColor = ColorTranslator.FromHtml("#FFFFFF");
            colors.Button_Standard_ForegroundCheckedHoverColor = ColorTranslator.FromHtml("#FFFFFF");
            colors.Button_Standard_ForegroundCheckedDisabledColor = ColorTranslator.FromHtml("#FFFFFF");
            colors.Button_Standard_ForegroundCheckedPressedColor = ColorTranslator.FromHtml("#FFFFFF");

            // The border values match the background values state for state, so the border merges
            // with the fill.
            colors.Button_Standard_BorderDefaultColor = ColorTranslator.FromHtml("#3EA7DE");
            colors.Button_Standard_BorderHoverColor = ColorTranslator.FromHtml("#005CFF");
            colors.Button_Standard_BorderDisabledColor = ColorTranslator.FromHtml("#A2D5EF");
            colors.Button_Standard_BorderPressedColor = ColorTranslator.FromHtml("#005CFF");

            colors.Button_Standard_BorderCheckedDefaultColor = ColorTranslator.FromHtml("#005CFF");
            colors.Button_Standard_BorderCheckedHoverColor = ColorTranslator.FromHtml("#005CFF");
            colors.Button_Standard_BorderCheckedDisabledColor = ColorTranslator.FromHtml("#A0D2ED");
            colors.Button_Standard_BorderCheckedPressedColor = ColorTranslator.FromHtml("#005CFF");



            // The cancel button keeps a white fill in all eight states. The state is shown only
            // through text and border.
            colors.Button_CancelButton_BackgroundDefaultColor = ColorTranslator.FromHtml("#FFFFFF");
            colors.Button_CancelButton_BackgroundHoverColor = ColorTranslator.FromHtml("#FFFFFF");
            colors.Button_CancelButton_BackgroundDisabledColor = ColorTranslator.FromHtml("#FFFFFF");
            colors.Button_CancelButton_BackgroundPressedColor = ColorTranslator.FromHtml("#FFFFFF");

            colors.Button_CancelButton_BackgroundCheckedDefaultColor = ColorTranslator.FromHtml("#FFFFFF");
            colors.Button_CancelButton_BackgroundCheckedHoverColor = ColorTranslator.FromHtml("#FFFFFF");
            colors.Button_CancelButton_BackgroundCheckedDisabledColor = ColorTranslator.FromHtml("#FFFFFF");
            colors.Button_CancelButton_BackgroundCheckedPressedColor = ColorTranslator.FromHtml("#FFFFFF");

            // Text follows the blue scale: accent by default, #005CFF on hover, pressed and
            // checked, and #A2D5EF when disabled.
            colors.Button_CancelButton_ForegroundDefaultColor = ColorTranslator.FromHtml("#3EA7DE");
            colors.Button_CancelButton_ForegroundHoverColor = ColorTranslator.FromHtml("#005CFF");
            colors.Button_CancelButton_ForegroundDisabledColor = ColorTranslator.FromHtml("#A2D5EF");
            colors.Button_CancelButton_ForegroundPressedColor = ColorTranslator.FromHtml("#005CFF");

            colors.Button_CancelButton_ForegroundCheckedDefaultColor = ColorTranslator.FromHtml("#005CFF");
            colors.Button_CancelButton_ForegroundCheckedHoverColor = ColorTranslator.FromHtml("#005CFF");
            colors.Button_CancelButton_ForegroundCheckedDisabledColor = ColorTranslator.FromHtml("#A2D5EF");
            colors.Button_CancelButton_ForegroundCheckedPressedColor = ColorTranslator.FromHtml("#005CFF");

            // Border colours repeat the foreground values state for state.
            colors.Button_CancelButton_BorderDefaultColor = ColorTranslator.FromHtml("#3EA7DE");
            colors.Button_CancelButton_BorderHoverColor = ColorTranslator.FromHtml("#005CFF");
            colors.Button_CancelButton_BorderDisabledColor = ColorTranslator.FromHtml("#A2D5EF");
            colors.Button_CancelButton_BorderPressedColor = ColorTranslator.FromHtml("#005CFF");

            colors.Button_CancelButton_BorderCheckedDefaultColor = ColorTranslator.FromHtml("#005CFF");
            colors.Button_CancelButton_BorderCheckedHoverColor = ColorTranslator.FromHtml("#005CFF");
            colors.Button_CancelButton_BorderCheckedDisabledColor = ColorTranslator.FromHtml("#A2D5EF");
            colors.Button_CancelButton_BorderCheckedPressedColor = ColorTranslator.FromHtml("#005CFF");



            // The toolbar button is white when idle or disabled and accent when hovered or
            // pressed. When checked it is accent, and #005CFF on hover or press.
            colors.Button_Toolbar_BackgroundDefaultColor = ColorTranslator.FromHtml("#FFFFFF");
            colors.Button_Toolbar_BackgroundHoverColor = ColorTranslator.FromHtml("#3EA7DE");
            colors.Button_Toolbar_BackgroundDisabledColor = ColorTranslator.FromHtml("#FFFFFF");
            colors.Button_Toolbar_BackgroundPressedColor = ColorTranslator.FromHtml("#3EA7DE");

            colors.Button_Toolbar_BackgroundCheckedDefaultColor = ColorTranslator.FromHtml("#3EA7DE");
            colors.Button_Toolbar_BackgroundCheckedHoverColor = ColorTranslator.FromHtml("#005CFF");
            colors.Button_Toolbar_BackgroundCheckedDisabledColor = ColorTranslator.FromHtml("#FFFFFF");
            colors.Button_Toolbar_BackgroundCheckedPressedColor = ColorTranslator.FromHtml("#005CFF");

            // Unchecked text is the light #E3E3E3, so on the white idle fill it shows mainly when
            // the fill turns accent. Disabled text is #666666.
            colors.Button_Toolbar_ForegroundDefaultColor = ColorTranslator.FromHtml("#E3E3E3");
            colors.Button_Toolbar_ForegroundHoverColor = ColorTranslator.FromHtml("#E3E3E3");
            colors.Button_Toolbar_ForegroundDisabledColor = ColorTranslator.FromHtml("#666666");
            colors.Button_Toolbar_ForegroundPressedColor = ColorTranslator.FromHtml("#E3E3E3");

            // Checked text turns dark #323232, except checked pressed, which stays #E3E3E3.
            colors.Button_Toolbar_ForegroundCheckedDefaultColor = ColorTranslator.FromHtml("#323232");
            colors.Button_Toolbar_ForegroundCheckedHoverColor = ColorTranslator.FromHtml("#323232");
            colors.Button_Toolbar_ForegroundCheckedDisabledColor = ColorTranslator.FromHtml("#666666");
            colors.Button_Toolbar_ForegroundCheckedPressedColor = ColorTranslator.FromHtml("#E3E3E3");

            // Toolbar borders repeat the toolbar background values state for state.
            colors.Button_Toolbar_BorderDefaultColor = ColorTranslator.FromHtml("#FFFFFF");
            colors.Button_Toolbar_BorderHoverColor = ColorTranslator.FromHtml("#3EA7DE");
            colors.Button_Toolbar_BorderDisabledColor = ColorTranslator.FromHtml("#FFFFFF");
            colors.Button_Toolbar_BorderPressedColor = ColorTranslator.FromHtml("#3EA7DE");

            colors.Button_Toolbar_BorderCheckedDefaultColor = ColorTranslator.FromHtml("#3EA7DE");
            colors.Button_Toolbar_BorderCheckedHoverColor = ColorTranslator.FromHtml("#005CFF");
            colors.Button_Toolbar_BorderCheckedDisabledColor = ColorTranslator.FromHtml("#FFFFFF");
            colors.Button_Toolbar_BorderCheckedPressedColor = ColorTranslator.FromHtml("#005CFF");


            // The blue button matches the standard button everywhere except the checked disabled
            // state, where it uses #A2D5EF instead of #A0D2ED.
            colors.Button_Blue_BackgroundDefaultColor = ColorTranslator.FromHtml("#3EA7DE");
            colors.Button_Blue_BackgroundHoverColor = ColorTranslator.FromHtml("#005CFF");
            colors.Button_Blue_BackgroundDisabledColor = ColorTranslator.FromHtml("#A2D5EF");
            colors.Button_Blue_BackgroundPressedColor = ColorTranslator.FromHtml("#005CFF");

            colors.Button_Blue_BackgroundCheckedDefaultColor = ColorTranslator.FromHtml("#005CFF");
            colors.Button_Blue_BackgroundCheckedHoverColor = ColorTranslator.FromHtml("#005CFF");
            colors.Button_Blue_BackgroundCheckedDisabledColor = ColorTranslator.FromHtml("#A2D5EF");
            colors.Button_Blue_BackgroundCheckedPressedColor = ColorTranslator.FromHtml("#005CFF");

            // All foreground states are white.
            colors.Button_Blue_ForegroundDefaultColor = ColorTranslator.FromHtml("#FFFFFF");
            colors.Button_Blue_ForegroundHoverColor = ColorTranslator.FromHtml("#FFFFFF");
            colors.Button_Blue_ForegroundDisabledColor = ColorTranslator.FromHtml("#FFFFFF");
            colors.Button_Blue_ForegroundPressedColor = ColorTranslator.FromHtml("#FFFFFF");

            colors.Button_Blue_ForegroundCheckedDefaultColor = ColorTranslator.FromHtml("#FFFFFF");
            colors.Button_Blue_ForegroundCheckedHoverColor = ColorTranslator.FromHtml("#FFFFFF");
            colors.Button_Blue_ForegroundCheckedDisabledColor = ColorTranslator.FromHtml("#FFFFFF");
            colors.Button_Blue_ForegroundCheckedPressedColor = ColorTranslator.FromHtml("#FFFFFF");

            // Borders match the blue backgrounds state for state.
            colors.Button_Blue_BorderDefaultColor = ColorTranslator.FromHtml("#3EA7DE");
            colors.Button_Blue_BorderHoverColor = ColorTranslator.FromHtml("#005CFF");
            colors.Button_Blue_BorderDisabledColor = ColorTranslator.FromHtml("#A2D5EF");
            colors.Button_Blue_BorderPressedColor = ColorTranslator.FromHtml("#005CFF");

            colors.Button_Blue_BorderCheckedDefaultColor = ColorTranslator.FromHtml("#005CFF");
            colors.Button_Blue_BorderCheckedHoverColor = ColorTranslator.FromHtml("#005CFF");
            colors.Button_Blue_BorderCheckedDisabledColor = ColorTranslator.FromHtml("#A2D5EF");
            colors.Button_Blue_BorderCheckedPressedColor = ColorTranslator.FromHtml("#005CFF");



            // The buy button's 24 values are identical to the blue button's, field by field. They
            // are separate fields, so changing one button does not change the other.
            colors.Button_Buy_BackgroundDefaultColor = ColorTranslator.FromHtml("#3EA7DE");
            colors.Button_Buy_BackgroundHoverColor = ColorTranslator.FromHtml("#005CFF");
            colors.Button_Buy_BackgroundDisabledColor = ColorTranslator.FromHtml("#A2D5EF");
            colors.Button_Buy_BackgroundPressedColor = ColorTranslator.FromHtml("#005CFF");

            colors.Button_Buy_BackgroundCheckedDefaultColor = ColorTranslator.FromHtml("#005CFF");
            colors.Button_Buy_BackgroundCheckedHoverColor = ColorTranslator.FromHtml("#005CFF");
            colors.Button_Buy_BackgroundCheckedDisabledColor = ColorTranslator.FromHtml("#A2D5EF");
            colors.Button_Buy_BackgroundCheckedPressedColor = ColorTranslator.FromHtml("#005CFF");

            // All buy foreground states are white.
            colors.Button_Buy_ForegroundDefaultColor = ColorTranslator.FromHtml("#FFFFFF");
            colors.Button_Buy_ForegroundHoverColor = ColorTranslator.FromHtml("#FFFFFF");
            colors.Button_Buy_ForegroundDisabledColor = ColorTranslator.FromHtml("#FFFFFF");
            colors.Button_Buy_ForegroundPressedColor = ColorTranslator.FromHtml("#FFFFFF");

            colors.Button_Buy_ForegroundCheckedDefaultColor = ColorTranslator.FromHtml("#FFFFFF");
            colors.Button_Buy_ForegroundCheckedHoverColor = ColorTranslator.FromHtml("#FFFFFF");
            colors.Button_Buy_ForegroundCheckedDisabledColor = ColorTranslator.FromHtml("#FFFFFF");
            colors.Button_Buy_ForegroundCheckedPressedColor = ColorTranslator.FromHtml("#FFFFFF");

            // Buy borders repeat the buy backgrounds.
            colors.Button_Buy_BorderDefaultColor = ColorTranslator.FromHtml("#3EA7DE");
            colors.Button_Buy_BorderHoverColor = ColorTranslator.FromHtml("#005CFF");
            colors.Button_Buy_BorderDisabledColor = ColorTranslator.FromHtml("#A2D5EF");
            colors.Button_Buy_BorderPressedColor = ColorTranslator.FromHtml("#005CFF");

            colors.Button_Buy_BorderCheckedDefaultColor = ColorTranslator.FromHtml("#005CFF");
            colors.Button_Buy_BorderCheckedHoverColor = ColorTranslator.FromHtml("#005CFF");
            colors.Button_Buy_BorderCheckedDisabledColor = ColorTranslator.FromHtml("#A2D5EF");
            colors.Button_Buy_BorderCheckedPressedColor = ColorTranslator.FromHtml("#005CFF");



            // The sell button mirrors the buy layout with a red scale: #FF453A by default, the
            // dark #901919 for hover, pressed and checked, and the pale #FFA6A0 when disabled.
            colors.Button_Sell_BackgroundDefaultColor = ColorTranslator.FromHtml("#FF453A");
            colors.Button_Sell_BackgroundHoverColor = ColorTranslator.FromHtml("#901919");
            colors.Button_Sell_BackgroundDisabledColor = ColorTranslator.FromHtml("#FFA6A0");
            colors.Button_Sell_BackgroundPressedColor = ColorTranslator.FromHtml("#901919");

            colors.Button_Sell_BackgroundCheckedDefaultColor = ColorTranslator.FromHtml("#901919");
            colors.Button_Sell_BackgroundCheckedHoverColor = ColorTranslator.FromHtml("#901919");
            colors.Button_Sell_BackgroundCheckedDisabledColor = ColorTranslator.FromHtml("#FFA6A0");
            colors.Button_Sell_BackgroundCheckedPressedColor = ColorTranslator.FromHtml("#901919");

            // All sell foreground states are white. The order of the states differs from the other
            // groups but does not change the values.
            colors.Button_Sell_ForegroundDefaultColor = ColorTranslator.FromHtml("#FFFFFF");
            colors.Button_Sell_ForegroundDisabledColor = ColorTranslator.FromHtml("#FFFFFF");
            colors.Button_Sell_ForegroundHoverColor = ColorTranslator.FromHtml("#FFFFFF");
            colors.Button_Sell_ForegroundPressedColor = ColorTranslator.FromHtml("#FFFFFF");

            colors.Button_Sell_ForegroundCheckedDefaultColor = ColorTranslator.FromHtml("#FFFFFF");
            colors.Button_Sell_ForegroundCheckedDisabledColor = ColorTranslator.FromHtml("#FFFFFF");
            colors.Button_Sell_ForegroundCheckedHoverColor = ColorTranslator.FromHtml("#FFFFFF");
            colors.Button_Sell_ForegroundCheckedPressedColor = ColorTranslator.FromHtml("#FFFFFF");

            // Sell borders repeat the sell backgrounds state for state.
            colors.Button_Sell_BorderDefaultColor = ColorTranslator.FromHtml("#FF453A");
            colors.Button_Sell_BorderHoverColor = ColorTranslator.FromHtml("#901919");
            colors.Button_Sell_BorderDisabledColor = ColorTranslator.FromHtml("#FFA6A0");
            colors.Button_Sell_BorderPressedColor = ColorTranslator.FromHtml("#901919");

            colors.Button_Sell_BorderCheckedDefaultColor = ColorTranslator.FromHtml("#901919");
            colors.Button_Sell_BorderCheckedHoverColor = ColorTranslator.FromHtml("#901919");
            colors.Button_Sell_BorderCheckedDisabledColor = ColorTranslator.FromHtml("#FFA6A0");
            colors.Button_Sell_BorderCheckedPressedColor = ColorTranslator.FromHtml("#901919");



            // The numeric button is white when idle or disabled and accent on hover or press. When
            // checked it is accent, and #005CFF on hover or press.
            colors.Button_NumericButton_BackgroundDefaultColor = ColorTranslator.FromHtml("#FFFFFF");
            colors.Button_NumericButton_BackgroundDisabledColor = ColorTranslator.FromHtml("#FFFFFF");
            colors.Button_NumericButton_BackgroundHoverColor = ColorTranslator.FromHtml("#3EA7DE");
            colors.Button_NumericButton_BackgroundPressedColor = ColorTranslator.FromHtml("#3EA7DE");

            colors.Button_NumericButton_BackgroundCheckedDefaultColor = ColorTranslator.FromHtml("#3EA7DE");
            colors.Button_NumericButton_BackgroundCheckedDisabledColor = ColorTranslator.FromHtml("#FFFFFF");
            colors.Button_NumericButton_BackgroundCheckedHoverColor = ColorTranslator.FromHtml("#005CFF");
            colors.Button_NumericButton_BackgroundCheckedPressedColor = ColorTranslator.FromHtml("#005CFF");

            // Unchecked text turns white on the accent hover and pressed fills. Checked hover and
            // pressed stay #1F1F1F although their fill is #005CFF.
            colors.Button_NumericButton_ForegroundDefaultColor = ColorTranslator.FromHtml("#1F1F1F");
            colors.Button_NumericButton_ForegroundDisabledColor = ColorTranslator.FromHtml("#939393");
            colors.Button_NumericButton_ForegroundHoverColor = ColorTranslator.FromHtml("#FFFFFF");
            colors.Button_NumericButton_ForegroundPressedColor = ColorTranslator.FromHtml("#FFFFFF");

            colors.Button_NumericButton_ForegroundCheckedDefaultColor = ColorTranslator.FromHtml("#1F1F1F");
            colors.Button_NumericButton_ForegroundCheckedDisabledColor = ColorTranslator.FromHtml("#939393");
            colors.Button_NumericButton_ForegroundCheckedHoverColor = ColorTranslator.FromHtml("#1F1F1F");
            colors.Button_NumericButton_ForegroundCheckedPressedColor = ColorTranslator.FromHtml("#1F1F1F");

            // All eight numeric button borders are the neutral #C4C4C4.
            colors.Button_NumericButton_BorderDefaultColor = ColorTranslator.FromHtml("#C4C4C4");
            colors.Button_NumericButton_BorderDisabledColor = ColorTranslator.FromHtml("#C4C4C4");
            colors.Button_NumericButton_BorderHoverColor = ColorTranslator.FromHtml("#C4C4C4");
            colors.Button_NumericButton_BorderPressedColor = ColorTranslator.FromHtml("#C4C4C4");

            colors.Button_NumericButton_BorderCheckedDefaultColor = ColorTranslator.FromHtml("#C4C4C4");
            colors.Button_NumericButton_BorderCheckedDisabledColor = ColorTranslator.FromHtml("#C4C4C4");
            colors.Button_NumericButton_BorderCheckedHoverColor = ColorTranslator.FromHtml("#C4C4C4");
            colors.Button_NumericButton_BorderCheckedPressedColor = ColorTranslator.FromHtml("#C4C4C4");



            // The hot button is white at rest, with a pink hover and press fill (#FFA6A0). When
            // checked it uses the slightly lighter #FFB8B4, except that checked disabled stays
            // white.
            colors.Button_Hot_BackgroundDefaultColor = ColorTranslator.FromHtml("#FFFFFF");
            colors.Button_Hot_BackgroundDisabledColor = ColorTranslator.FromHtml("#FFFFFF");
            colors.Button_Hot_BackgroundHoverColor = ColorTranslator.FromHtml("#FFA6A0");
            colors.Button_Hot_BackgroundPressedColor = ColorTranslator.FromHtml("#FFA6A0");

            colors.Button_Hot_BackgroundCheckedDefaultColor = ColorTranslator.FromHtml("#FFB8B4");
            colors.Button_Hot_BackgroundCheckedDisabledColor = ColorTranslator.FromHtml("#FFFFFF");
            colors.Button_Hot_BackgroundCheckedHoverColor = ColorTranslator.FromHtml("#FFB8B4");
            colors.Button_Hot_BackgroundCheckedPressedColor = ColorTranslator.FromHtml("#FFB8B4");

            // The text is the alert red #FF453A in every state except disabled, which fades to
            // #FFA6A0.
            colors.Button_Hot_ForegroundDefaultColor = ColorTranslator.FromHtml("#FF453A");
            colors.Button_Hot_ForegroundDisabledColor = ColorTranslator.FromHtml("#FFA6A0");
            colors.Button_Hot_ForegroundHoverColor = ColorTranslator.FromHtml("#FF453A");
            colors.Button_Hot_ForegroundPressedColor = ColorTranslator.FromHtml("#FF453A");

            colors.Button_Hot_ForegroundCheckedDefaultColor = ColorTranslator.FromHtml("#FF453A");
            colors.Button_Hot_ForegroundCheckedDisabledColor = ColorTranslator.FromHtml("#FFA6A0");
            colors.Button_Hot_ForegroundCheckedHoverColor = ColorTranslator.FromHtml("#FF453A");
            colors.Button_Hot_ForegroundCheckedPressedColor = ColorTranslator.FromHtml("#FF453A");

            // Borders are red, and #FFA6A0 when disabled. The states are listed in another order,
            // but the values match the text colours.
            colors.Button_Hot_BorderDefaultColor = ColorTranslator.FromHtml("#FF453A");
            colors.Button_Hot_BorderPressedColor = ColorTranslator.FromHtml("#FF453A");
            colors.Button_Hot_BorderHoverColor = ColorTranslator.FromHtml("#FF453A");
            colors.Button_Hot_BorderDisabledColor = ColorTranslator.FromHtml("#FFA6A0");

            colors.Button_Hot_BorderCheckedDefaultColor = ColorTranslator.FromHtml("#FF453A");
            colors.Button_Hot_BorderCheckedPressedColor = ColorTranslator.FromHtml("#FF453A");
            colors.Button_Hot_BorderCheckedHoverColor = ColorTranslator.FromHtml("#FF453A");
            colors.Button_Hot_BorderCheckedDisabledColor = ColorTranslator.FromHtml("#FFA6A0");



            // The group button is white in every unchecked state. Checking swaps the roles: the
            // fill takes the blue scale and the text turns white.
            colors.Button_GroupButton_BackgroundDefaultColor = ColorTranslator.FromHtml("#FFFFFF");
            colors.Button_GroupButton_BackgroundDisabledColor = ColorTranslator.FromHtml("#FFFFFF");
            colors.Button_GroupButton_BackgroundHoverColor = ColorTranslator.FromHtml("#FFFFFF");
            colors.Button_GroupButton_BackgroundPressedColor = ColorTranslator.FromHtml("#FFFFFF");

            colors.Button_GroupButton_BackgroundCheckedDefaultColor = ColorTranslator.FromHtml("#3EA7DE");
            colors.Button_GroupButton_BackgroundCheckedDisabledColor = ColorTranslator.FromHtml("#A2D5EF");
            colors.Button_GroupButton_BackgroundCheckedHoverColor = ColorTranslator.FromHtml("#005CFF");
            colors.Button_GroupButton_BackgroundCheckedPressedColor = ColorTranslator.FromHtml("#005CFF");

            // Unchecked text follows the blue scale: accent, #A2D5EF disabled, #005CFF on hover
            // and press.
            colors.Button_GroupButton_ForegroundDefaultColor = ColorTranslator.FromHtml("#3EA7DE");
            colors.Button_GroupButton_ForegroundDisabledColor = ColorTranslator.FromHtml("#A2D5EF");
            colors.Button_GroupButton_ForegroundHoverColor = ColorTranslator.FromHtml("#005CFF");
            colors.Button_GroupButton_ForegroundPressedColor = ColorTranslator.FromHtml("#005CFF");

            colors.Button_GroupButton_ForegroundCheckedDefaultColor = ColorTranslator.FromHtml("#FFFFFF");
            colors.Button_GroupButton_ForegroundCheckedDisabledColor = ColorTranslator.FromHtml("#FFFFFF");
            colors.Button_GroupButton_ForegroundCheckedHoverColor = ColorTranslator.FromHtml("#FFFFFF");
            colors.Button_GroupButton_ForegroundCheckedPressedColor = ColorTranslator.FromHtml("#FFFFFF");

            // The border is the same whether checked or not: accent, #A2D5EF disabled, #005CFF on
            // hover and press.
            colors.Button_GroupButton_BorderDefaultColor = ColorTranslator.FromHtml("#3EA7DE");
            colors.Button_GroupButton_BorderDisabledColor = ColorTranslator.FromHtml("#A2D5EF");
            colors.Button_GroupButton_BorderHoverColor = ColorTranslator.FromHtml("#005CFF");
            colors.Button_GroupButton_BorderPressedColor = ColorTranslator.FromHtml("#005CFF");

            colors.Button_GroupButton_BorderCheckedDefaultColor = ColorTranslator.FromHtml("#3EA7DE");
            colors.Button_GroupButton_BorderCheckedDisabledColor = ColorTranslator.FromHtml("#A2D5EF");
            colors.Button_GroupButton_BorderCheckedHoverColor = ColorTranslator.FromHtml("#005CFF");
            colors.Button_GroupButton_BorderCheckedPressedColor = ColorTranslator.FromHtml("#005CFF");



            // The heatmap toolbar button is dark navy at rest, matching the heatmap toolbar, and
            // #30394B when disabled. It is accent on hover, press and every checked state except
            // checked disabled.
            colors.Button_HeatmapToolbarButton_BackgroundDefaultColor = ColorTranslator.FromHtml("#1C2333");
            colors.Button_HeatmapToolbarButton_BackgroundDisabledColor = ColorTranslator.FromHtml("#30394B");
            colors.Button_HeatmapToolbarButton_BackgroundHoverColor = ColorTranslator.FromHtml("#3EA7DE");
            colors.Button_HeatmapToolbarButton_BackgroundPressedColor = ColorTranslator.FromHtml("#3EA7DE");

            colors.Button_HeatmapToolbarButton_BackgroundCheckedDefaultColor = ColorTranslator.FromHtml("#3EA7DE");
            colors.Button_HeatmapToolbarButton_BackgroundCheckedDisabledColor = ColorTranslator.FromHtml("#30394B");
            colors.Button_HeatmapToolbarButton_BackgroundCheckedHoverColor = ColorTranslator.FromHtml("#3EA7DE");
            colors.Button_HeatmapToolbarButton_BackgroundCheckedPressedColor = ColorTranslator.FromHtml("#3EA7DE");

            // Text is #E3E3E3, and #666666 when disabled. When checked it is dark #323232 for
            // default and pressed but stays #E3E3E3 on hover.
            colors.Button_HeatmapToolbarButton_ForegroundDefaultColor = ColorTranslator.FromHtml("#E3E3E3");
            colors.Button_HeatmapToolbarButton_ForegroundDisabledColor = ColorTranslator.FromHtml("#666666");
            colors.Button_HeatmapToolbarButton_ForegroundHoverColor = ColorTranslator.FromHtml("#E3E3E3");
            colors.Button_HeatmapToolbarButton_ForegroundPressedColor = ColorTranslator.FromHtml("#E3E3E3");

            colors.Button_HeatmapToolbarButton_ForegroundCheckedDefaultColor = ColorTranslator.FromHtml("#323232");
            colors.Button_HeatmapToolbarButton_ForegroundCheckedDisabledColor = ColorTranslator.FromHtml("#666666");
            colors.Button_HeatmapToolbarButton_ForegroundCheckedHoverColor = ColorTranslator.FromHtml("#E3E3E3");
            colors.Button_HeatmapToolbarButton_ForegroundCheckedPressedColor = ColorTranslator.FromHtml("#323232");

            // Borders repeat the heatmap button backgrounds, so no separate outline shows.
            colors.Button_HeatmapToolbarButton_BorderDefaultColor = ColorTranslator.FromHtml("#1C2333");
            colors.Button_HeatmapToolbarButton_BorderDisabledColor = ColorTranslator.FromHtml("#30394B");
            colors.Button_HeatmapToolbarButton_BorderHoverColor = ColorTranslator.FromHtml("#3EA7DE");
            colors.Button_HeatmapToolbarButton_BorderPressedColor = ColorTranslator.FromHtml("#3EA7DE");

            colors.Button_HeatmapToolbarButton_BorderCheckedDefaultColor = ColorTranslator.FromHtml("#3EA7DE");
            colors.Button_HeatmapToolbarButton_BorderCheckedDisabledColor = ColorTranslator.FromHtml("#30394B");
            colors.Button_HeatmapToolbarButton_BorderCheckedHoverColor = ColorTranslator.FromHtml("#3EA7DE");
            colors.Button_HeatmapToolbarButton_BorderCheckedPressedColor = ColorTranslator.FromHtml("#3EA7DE");

            // The terminal-action toolbar button repeats the hot button value for value: white at
            // rest, pink hover, #FFB8B4 when checked, red text and red border.
            colors.Button_ToolbarTerminalAction_BackgroundDefaultColor = ColorTranslator.FromHtml("#FFFFFF");
            colors.Button_ToolbarTerminalAction_BackgroundDisabledColor = ColorTranslator.FromHtml("#FFFFFF");
            colors.Button_ToolbarTerminalAction_BackgroundHoverColor = ColorTranslator.FromHtml("#FFA6A0");
            colors.Button_ToolbarTerminalAction_BackgroundPressedColor = ColorTranslator.FromHtml("#FFA6A0");

            colors.Button_ToolbarTerminalAction_BackgroundCheckedDefaultColor = ColorTranslator.FromHtml("#FFB8B4");
            colors.Button_ToolbarTerminalAction_BackgroundCheckedDisabledColor = ColorTranslator.FromHtml("#FFFFFF");
            colors.Button_ToolbarTerminalAction_BackgroundCheckedHoverColor = ColorTranslator.FromHtml("#FFB8B4");
            colors.Button_ToolbarTerminalAction_BackgroundCheckedPressedColor = ColorTranslator.FromHtml("#FFB8B4");

            // Red text in all states except disabled, which is #FFA6A0, the same as the hot
            // button.
            colors.Button_ToolbarTerminalAction_ForegroundDefaultColor = ColorTranslator.FromHtml("#FF453A");
            colors.Button_ToolbarTerminalAction_ForegroundDisabledColor = ColorTranslator.FromHtml("#FFA6A0");
            colors.Button_ToolbarTerminalAction_ForegroundHoverColor = ColorTranslator.FromHtml("#FF453A");
            colors.Button_ToolbarTerminalAction_ForegroundPressedColor = ColorTranslator.FromHtml("#FF453A");

            colors.Button_ToolbarTerminalAction_ForegroundCheckedDefaultColor = ColorTranslator.FromHtml("#FF453A");
            colors.Button_ToolbarTerminalAction_ForegroundCheckedDisabledColor = ColorTranslator.FromHtml("#FFA6A0");
            colors.Button_ToolbarTerminalAction_ForegroundCheckedHoverColor = ColorTranslator.FromHtml("#FF453A");
            colors.Button_ToolbarTerminalAction_ForegroundCheckedPressedColor = ColorTranslator.FromHtml("#FF453A");

            // Red borders, with #FFA6A0 when disabled, the same as the hot button.
            colors.Button_ToolbarTerminalAction_BorderDefaultColor = ColorTranslator.FromHtml("#FF453A");
            colors.Button_ToolbarTerminalAction_BorderPressedColor = ColorTranslator.FromHtml("#FF453A");
            colors.Button_ToolbarTerminalAction_BorderHoverColor = ColorTranslator.FromHtml("#FF453A");
            colors.Button_ToolbarTerminalAction_BorderDisabledColor = ColorTranslator.FromHtml("#FFA6A0");

            colors.Button_ToolbarTerminalAction_BorderCheckedDefaultColor = ColorTranslator.FromHtml("#FF453A");
            colors.Button_ToolbarTerminalAction_BorderCheckedPressedColor = ColorTranslator.FromHtml("#FF453A");
            colors.Button_ToolbarTerminalAction_BorderCheckedHoverColor = ColorTranslator.FromHtml("#FF453A");
            colors.Button_ToolbarTerminalAction_BorderCheckedDisabledColor = ColorTranslator.FromHtml("#FFA6A0");



            //RadioButtons        
            colors.RadioButton_DisabledBorderColor = Color.FromArgb(247, 247, 247);
            colors.RadioButton_DefaultBorderColor = Color.FromArgb(82, 97, 128);
            colors.RadioButton_HoverBorderColor = Color.FromArgb(61, 156, 228);
            colors.RadioButton_CheckedDefaultBackgroundColor = Color.FromArgb(61, 156, 228);
            colors.RadioButton_CheckedDisabledBackgroundColor = Color.FromArgb(247, 247, 247);
            // Radio text is #1F1F1F, and #939393 when disabled.
            colors.RadioButton_DefaultForegroundColor = ColorTranslator.FromHtml("#1F1F1F");
            colors.RadioButton_DisabledForegroundColor = ColorTranslator.FromHtml("#939393");

            //Tabbed panel            
            colors.Tab_text_default = ColorTranslator.FromHtml("#939393");
            colors.Tab_text_hovered = ColorTranslator.FromHtml("#939393");
            colors.Tab_text_active = ColorTranslator.FromHtml("#1F1F1F");
            colors.Tab_text_disabled = ColorTranslator.FromHtml("#424242");

            // Workspace tabs use the same three text colours as ordinary tabs.
            colors.WorkspaceTab_text_default = ColorTranslator.FromHtml("#939393");
            colors.WorkspaceTab_text_hovered = ColorTranslator.FromHtml("#939393");
            colors.WorkspaceTab_text_active = ColorTranslator.FromHtml("#1F1F1F");

            // Code tabs use a slate #4E5D7A at rest and on hover. When active they switch to
            // #3D9CE4, which equals 61,156,228.
            colors.EvoCodeTab_text_default = ColorTranslator.FromHtml("#4E5D7A");
            colors.EvoCodeTab_text_hovered = ColorTranslator.FromHtml("#4E5D7A");
            colors.EvoCodeTab_text_active = ColorTranslator.FromHtml("#3D9CE4");

            colors.ExternalLinkToolStrip_TextColor = ColorTranslator.FromHtml("#3EA7DE");

            // A workspace tab is #E3E3E3 at rest and white when hovered or selected, so hover and
            // selection look the same.
            colors.Tabs_WorkspaceTabItemDefaultColor = ColorTranslator.FromHtml("#E3E3E3");
            colors.Tabs_WorkspaceTabItemHoverColor = ColorTranslator.FromHtml("#FFFFFF");
            colors.Tabs_WorkspaceTabItemSelectedColor = ColorTranslator.FromHtml("#FFFFFF");

            // Standard and dynamic-property tabs share one set: #C4C4C4 border, #E3E3E3 at rest,
            // #F1F3F6 hovered and white selected.
            colors.Tabs_StandartBorderColor = ColorTranslator.FromHtml("#C4C4C4");
            colors.Tabs_StandartTabItemDefaultColor = ColorTranslator.FromHtml("#E3E3E3");
            colors.Tabs_StandartTabItemHoverColor = ColorTranslator.FromHtml("#F1F3F6");
            colors.Tabs_StandartTabItemSelectedColor = ColorTranslator.FromHtml("#FFFFFF");

            colors.Tabs_DynPropertyBorderColor = ColorTranslator.FromHtml("#C4C4C4");
            colors.Tabs_DynPropertyTabItemDefaultColor = ColorTranslator.FromHtml("#E3E3E3");
            colors.Tabs_DynPropertyTabItemHoverColor = ColorTranslator.FromHtml("#F1F3F6");
            colors.Tabs_DynPropertyTabItemSelectedColor = ColorTranslator.FromHtml("#FFFFFF");

            // Code tab items are a dark #18222F at rest and #D6D6D6 when hovered or selected.
            colors.Tabs_EvoCodeTabItemDefaultColor = ColorTranslator.FromHtml("#18222F");
            colors.Tabs_EvoCodeTabItemHoverColor = ColorTranslator.FromHtml("#D6D6D6");
            colors.Tabs_EvoCodeTabItemSelectedColor = ColorTranslator.FromHtml("#D6D6D6");

            // The products tab has a white background, and its text turns accent when hovered or
            // selected.
            colors.Tabs_ProductsBackgroundColor = ColorTranslator.FromHtml("#FFFFFF");
            colors.Tabs_ProductsForegroundDefaultColor = ColorTranslator.FromHtml("#1F1F1F");
            colors.Tabs_ProductsForegroundHoveredColor = ColorTranslator.FromHtml("#3EA7DE");
            colors.Tabs_ProductsForegroundSelectedColor = ColorTranslator.FromHtml("#3EA7DE");

            // Status Bar            
            colors.StatusBar_DefaultTextColor = ColorTranslator.FromHtml("#1F1F1F");
            colors.StatusBar_DefaultTextHoverColor = ColorTranslator.FromHtml("#939393");
            // Each deal ticket pairs a default colour with a darker hover shade: green
            // #00A32C/#08571D, red #FF453A/#901919 and amber #FFB300/#C58A00. The alert importance
            // levels use the same pairs.
            colors.StatusBar_DealTicket_NormalTitleColor = ColorTranslator.FromHtml("#00A32C");
            colors.StatusBar_DealTicket_NormalTitleHoverColor = ColorTranslator.FromHtml("#08571D");
            colors.StatusBar_DealTicket_RejectTitleColor = ColorTranslator.FromHtml("#FF453A");
            colors.StatusBar_DealTicket_RejectTitleHoverColor = ColorTranslator.FromHtml("#901919");
            colors.StatusBar_Trading_Idea_DealTicket_NormalTitleColorBrush = ColorTranslator.FromHtml("#FFB300");
            colors.StatusBar_Trading_Idea_DealTicket_NormalTitleHoverColorBrush = ColorTranslator.FromHtml("#C58A00");
            // 62,167,222 equals the accent #3EA7DE.
            colors.StatusBar_EntitlementProduct_DealTicket_NormalTitleBrush = Color.FromArgb(62, 167, 222);
            // The update badge has #1F1F1F text and an amber #FFB300 border. Its white background
            // becomes the pale amber #FFDB85 on hover.
            colors.StatusBar_Update_ForegroundColor = ColorTranslator.FromHtml("#1F1F1F");
            colors.StatusBar_Update_BorderColor = ColorTranslator.FromHtml("#FFB300");
            colors.StatusBar_Update_BackgroundDefaultColor = ColorTranslator.FromHtml("#FFFFFF");
            colors.StatusBar_Update_BackgroundHoverColor = ColorTranslator.FromHtml("#FFDB85");

            // When locked, the lock button uses accent and #005CFF on hover. When unlocked its
            // default fill is Color.Empty, which has IsEmpty true and compares unequal to
            // Color.Transparent, so code reading it can tell "no colour" apart from a real colour.
            colors.StatusBar_LockTrading_Button_BackgroundLockedDefaultColor = ColorTranslator.FromHtml("#3EA7DE");
            colors.StatusBar_LockTrading_Button_BackgroundLockedHoverColor = ColorTranslator.FromHtml("#005CFF");
            colors.StatusBar_LockTrading_Button_BackgroundUnlockedDefaultColor = Color.Empty;
            colors.StatusBar_LockTrading_Button_BackgroundUnlockedHoverColor = ColorTranslator.FromHtml("#3EA7DE");

            // The scalper has a white background and a #C4C4C4 grid.
            colors.ScalperControlBackGroundColor = ColorTranslator.FromHtml("#FFFFFF");

            colors.ScalperGridColor = ColorTranslator.FromHtml("#C4C4C4");

            // 255,153,0 is the orange pen for new orders. The high/low fonts are #1F1F1F on teal
            // #38B095 and orange #FF7900.
            colors.ScalperGeneralSettingNewOrderPenColor = Color.FromArgb(255, 153, 0);
            colors.ScalperGeneralSettingHighFontColor = ColorTranslator.FromHtml("#1F1F1F");
            colors.ScalperGeneralSettingLowFontColor = ColorTranslator.FromHtml("#1F1F1F");
            colors.ScalperGeneralSettingHighColor = ColorTranslator.FromHtml("#38B095");
            colors.ScalperGeneralSettingLowColor = ColorTranslator.FromHtml("#FF7900");
            // The spread space uses the pale #E3E3E3, which also fills the scalper depth
            // backgrounds below.
            colors.ScalperGeneralSettingSpreadSpaceColor = ColorTranslator.FromHtml("#E3E3E3");

            // The high/low renderer has a white background, #C4C4C4 bars and a #4D4D4D spread.
            colors.ScalperHighLowRendererBackColor = ColorTranslator.FromHtml("#FFFFFF");
            colors.ScalperHighLowRendererBarColor = ColorTranslator.FromHtml("#C4C4C4");
            colors.ScalperHighLowRendererSpreadColor = ColorTranslator.FromHtml("#4D4D4D");

            // The header uses #4D4D4D text on white with #C4C4C4 separators.
            colors.ScalperHeaderRendererFontColor = ColorTranslator.FromHtml("#4D4D4D");
            colors.ScalperHeaderRendererBackColor = ColorTranslator.FromHtml("#FFFFFF");
            colors.ScalperHeaderRendererSeparatorColor = ColorTranslator.FromHtml("#C4C4C4");

            // Mouse-trading backgrounds reuse the pale disabled tints of buy (#A2D5EF) and sell
            // (#FFA6A0).
            colors.ScalperMouseTradingBuyBackColor = ColorTranslator.FromHtml("#A2D5EF");
            colors.ScalperMouseTradingSellBackColor = ColorTranslator.FromHtml("#FFA6A0");

            // The best bid and best ask cells use white text on buy blue and sell red. Ordinary
            // prices are #1F1F1F.
            colors.ScalperPriceRendererBestBidFontColor = ColorTranslator.FromHtml("#FFFFFF");
            colors.ScalperPriceRendererBestAskFontColor = ColorTranslator.FromHtml("#FFFFFF");
            colors.ScalperPriceRendererBestAskCellColor = ColorTranslator.FromHtml("#FF453A");
            colors.ScalperPriceRendererBestBidCellColor = ColorTranslator.FromHtml("#3EA7DE");
            colors.ScalperPriceRendererPriceFontColor = ColorTranslator.FromHtml("#1F1F1F");

            // Size text is #1F1F1F, and size bars are amber #FFB300.
            colors.ScalperSizeRendererFontColor = ColorTranslator.FromHtml("#1F1F1F");
            colors.ScalperSizeRendererSizeBarColor = ColorTranslator.FromHtml("#FFB300");

            //  Scalper Info
            colors.Scalper_Info_GridColor = ColorTranslator.FromHtml("#C4C4C4");
            colors.Scalper_PositionInfo_Buy_BackGrountColor = ColorTranslator.FromHtml("#3EA7DE");
            colors.Scalper_PositionInfo_Buy_TextColor = Color.White;
            colors.Scalper_PositionInfo_Sell_BackGrountColor = ColorTranslator.FromHtml("#FF453A");
            colors.Scalper_PositionInfo_Sell_TextColor = Color.White;
            // The single-int FromArgb overload takes all four channels packed into one 32-bit
            // value, alpha in the top byte, so it also sets alpha. Negative literals are just
            // packed values whose top bit is set.
            colors.Scalper_PositionInfo_Profit_BackGrountColor = Color.FromArgb(-13192862);
            colors.Scalper_PositionInfo_Profit_TextColor = Color.White;
            colors.Scalper_PositionInfo_Loss_BackGrountColor = ColorTranslator.FromHtml("#FF453A");
            colors.Scalper_PositionInfo_Loss_TextColor = Color.White;
            // The info background is white with a #E3E3E3 SL/TP strip. Labels and values are both
            // #4D4D4D.
            colors.Scalper_Info_BackGrountColor = Color.FromArgb(255, 255, 255);
            colors.Scalper_Info_SLTPBackGroundColor = ColorTranslator.FromHtml("#E3E3E3");
            colors.Scalper_Info_TextLabelColor = ColorTranslator.FromHtml("#4D4D4D");
            colors.Scalper_Info_TextValueColor = ColorTranslator.FromHtml("#4D4D4D");
            // The buy/sell cell has white text on a white fill. The no-PnL cell has #4D4D4D text
            // on white.
            colors.Scalper_PositionInfo_BuySell_BackGrountColor = ColorTranslator.FromHtml("#FFFFFF");
            colors.Scalper_PositionInfo_BuySell_TextColor = ColorTranslator.FromHtml("#FFFFFF");
            colors.Scalper_PositionInfo_NonePnL_BackGrountColor = ColorTranslator.FromHtml("#FFFFFF");
            colors.Scalper_PositionInfo_NonePnL_TextColor = ColorTranslator.FromHtml("#4D4D4D");
            // 68,68,68 is a dark grey hover background for position info.
            colors.Scalper_PositionInfo_BackgroundHoverColor = Color.FromArgb(68, 68, 68);
            colors.Scalper_BackGroundColor = Color.FromArgb(255, 255, 255);

            //  Impulce Indicator
            colors.Scalper_ImpulceIndicator_WeakGridColor = Color.FromArgb(202, 196, 196, 196);
            colors.Scalper_ImpulceIndicator_StrongGridColor = Color.FromArgb(202, 196, 196, 196);
            // The packed values recur: -4438715 is also Scalper_Tick_AskColor, and -14905882 is
            // both Scalper_TimeSales_SellBackGroundColor and Scalper_Tick_BidColor. Changing one
            // side of such a pair does not change the other.
            colors.Scalper_TimeSales_BuyBackGroundColor = Color.FromArgb(-4438715);
            colors.Scalper_TimeSales_SellTextColor = Color.FromArgb(77, 77, 77);
            colors.Scalper_TimeSales_SellBackGroundColor = Color.FromArgb(-14905882);
            colors.Scalper_TimeSales_SpreadTextColor = Color.FromArgb(77, 77, 77);
            // -8355712 is also Scalper_MarketDepth_SpreadTextColor.
            colors.Scalper_TimeSales_SpreadBackGroundColor = Color.FromArgb(-8355712);
            colors.Scalper_Tick_BidColor = Color.FromArgb(-14905882);
            colors.Scalper_Tick_AskColor = Color.FromArgb(-4438715);
            // Volume increase backgrounds reuse the pale sell and buy tints. Both texts share the
            // packed value -986896.
            colors.Scalper_IncreaseVolumeIndicator_AskBackgroundColor = ColorTranslator.FromHtml("#FFA6A0");
            colors.Scalper_IncreaseVolumeIndicator_BidBackgroundColor = ColorTranslator.FromHtml("#A2D5EF");
            colors.Scalper_IncreaseVolumeIndicator_AskTextColor = Color.FromArgb(-986896);
            colors.Scalper_IncreaseVolumeIndicator_BidTextColor = Color.FromArgb(-986896);
            // Depth text is red for asks and #005CFF for bids, both on #E3E3E3.
            colors.Scalper_MarketDepth_AskTextColor = ColorTranslator.FromHtml("#FF453A");
            colors.Scalper_MarketDepth_BidTextColor = ColorTranslator.FromHtml("#005CFF");
            colors.Scalper_MarketDepth_AskBackgroundColor = ColorTranslator.FromHtml("#E3E3E3");
            colors.Scalper_MarketDepth_BidBackgroundColor = ColorTranslator.FromHtml("#E3E3E3");
            // The full-sum indicators use the standard bid blue and ask red. The best ask and best
            // bid use the darker #901919 and #005CFF, with white text.
            colors.Scalper_IncreaseVolumeIndicator_BidFullSumColor = ColorTranslator.FromHtml("#3EA7DE");
            colors.Scalper_IncreaseVolumeIndicator_AskFullSumColor = ColorTranslator.FromHtml("#FF453A");
            colors.Scalper_MarketDepth_BestAskBackgroundColor = ColorTranslator.FromHtml("#901919");
            colors.Scalper_MarketDepth_BestBidBackgroundColor = ColorTranslator.FromHtml("#005CFF");
            colors.Scalper_MarketDepth_SpreadBackgroundColor = ColorTranslator.FromHtml("#E3E3E3");
            colors.Scalper_MarketDepth_SpreadTextColor = Color.FromArgb(-8355712);
            colors.Scalper_MarketDepth_BestAskTextColor = ColorTranslator.FromHtml("#FFFFFF");
            colors.Scalper_MarketDepth_BestBidTextColor = ColorTranslator.FromHtml("#FFFFFF");
            // The depth grid is #E3E3E3, and a hovered row gets an amber #FFB300 pen.
            colors.Scalper_MarketDepth_GridColor = ColorTranslator.FromHtml("#E3E3E3");
            colors.Scalper_MarketDepth_HoverPenColor = ColorTranslator.FromHtml("#FFB300");
            // Volume text is #4D4D4D, with red and blue backgrounds for asks and bids.
            colors.Scalper_MarketDepth_VolumeAskTextColor = ColorTranslator.FromHtml("#4D4D4D");
            colors.Scalper_MarketDepth_VolumeBidTextColor = ColorTranslator.FromHtml("#4D4D4D");
            colors.Scalper_MarketDepth_VolumeAskBackgroundColor = ColorTranslator.FromHtml("#FF453A");
            colors.Scalper_MarketDepth_VolumeBidBackgroundColor = ColorTranslator.FromHtml("#3EA7DE");
            // The plus and minus order cells use Color.Transparent, a known colour with alpha 0.
            // It is not Color.Empty, so code that checks IsEmpty treats it as a real colour. Only
            // the text colours, green and red, show.
            colors.Scalper_MarketDepth_PlusOrderBackgroundColor = Color.Transparent;
            colors.Scalper_MarketDepth_PlusOrderTextColor = ColorTranslator.FromHtml("#00A32C");
            colors.Scalper_MarketDepth_MinusOrderBackgroundColor = Color.Transparent;
            colors.Scalper_MarketDepth_MinusOrderTextColor = ColorTranslator.FromHtml("#FF453A");
            // The maximum ask and bid volumes share the packed value -256. Modified orders use mid
            // grey 128.
            colors.Scalper_MarketDepth_MaxVolumeAskBackgroundColor = Color.FromArgb(-256);
            colors.Scalper_MarketDepth_MaxVolumeBidBackgroundColor = Color.FromArgb(-256);
            colors.Scalper_MarketDepth_ModifyOrderBackground = Color.FromArgb(128, 128, 128);
            // Impulse buy and sell bars use buy blue and sell red. Both overflow parts share
            // -2894893, with a #CCCCCC border pen.
            colors.Scalper_ImpulceIndicator_BuyBarColor = ColorTranslator.FromHtml("#3EA7DE");
            colors.Scalper_ImpulceIndicator_SellBarColor = ColorTranslator.FromHtml("#FF453A");
            colors.Scalper_ImpulceIndicator_BuyBarOverflowColor = Color.FromArgb(-2894893);
            colors.Scalper_ImpulceIndicator_SellBarOverflowColor = Color.FromArgb(-2894893);
            colors.Scalper_ImpulceIndicator_BorderPenColor = Color.FromArgb(204, 204, 204);
            //  OverlayIndicator
            colors.Scalper_OverlayIndicator_1_Color = Color.FromArgb(-3368653);
            colors.Scalper_OverlayIndicator_2_Color = Color.FromArgb(-3381607);
            colors.Scalper_OverlayIndicator_3_Color = Color.FromArgb(-13395559);

            //TimeSales
            colors.Scalper_TimeSales_BuyTextColor = Color.White;

            // Alpha 190 of 255 is about 75% black. FromArgb(alpha, baseColor) gives an ordinary
            // ARGB colour, no longer the known Black.
            colors.Scalper_FadeBackGroundColor = Color.FromArgb(190, Color.Black);

            //TableControl
            colors.TableHeaderBackColor = Color.Empty;
            colors.TableHeaderForeColor = ColorTranslator.FromHtml("#4D4D4D");
            colors.TableBackcolor = ColorTranslator.FromHtml("#FFFFFF");
            colors.TableAlternativeBackgroundColor = ColorTranslator.FromHtml("#FFFFFF");
            // The grid colour is white, the same value as TableBackcolor.
            colors.TableGridColor = ColorTranslator.FromHtml("#FFFFFF");
            // The cell being edited gets a #005CFF border. Parent rows use #E3E3E3, with an expand
            // glyph in #1F1F1F that turns #005CFF on hover.
            colors.TableEditingCellBorderColor = ColorTranslator.FromHtml("#005CFF");
            colors.TableRowBackColor = Color.Empty;
            colors.TableParentRowBackColor = ColorTranslator.FromHtml("#E3E3E3");
            colors.TableParentRowExpandCollapseDefaultColor = ColorTranslator.FromHtml("#1F1F1F");
            colors.TableParentRowExpandCollapseHoverColor = ColorTranslator.FromHtml("#005CFF");
            colors.TableAlternativeRowBackColor = Color.Empty;
            colors.TableAlternativeRowForeColor = ColorTranslator.FromHtml("#1F1F1F");
            // Totals, expanded groups and parent hovers use #005CFF text. Ordinary text is
            // #1F1F1F.
            colors.TableForeColor = ColorTranslator.FromHtml("#1F1F1F");
            colors.TableTotalBackColor = ColorTranslator.FromHtml("#FFFFFF");
            colors.TableTotalForeColor = ColorTranslator.FromHtml("#005CFF");
            colors.TableGroupForeColor = ColorTranslator.FromHtml("#1F1F1F");
            colors.TableExpandedGroupForeColor = ColorTranslator.FromHtml("#005CFF");
            // A selection shows white text on accent. A hovered row uses the #F1F3F6 fill with an
            // accent border, the same pair as other hover cards.
            colors.TableSelectionBackColor = ColorTranslator.FromHtml("#3EA7DE");
            colors.TableSelectionForeColor = ColorTranslator.FromHtml("#FFFFFF");
            colors.TableHoveredBackgroundColor = ColorTranslator.FromHtml("#F1F3F6");
            colors.TableHoveredBorderColor = ColorTranslator.FromHtml("#3EA7DE");
            // Disabled table text is a dark grey, #5C5C5C.
            colors.TableDisabledForeColor = ColorTranslator.FromHtml("#5C5C5C");
            // 67,167,222 is the same as DropdownMenu_BorderColor.
            colors.TableValueBlueBackColor = Color.FromArgb(67, 167, 222);
            colors.TableValueRedBackColor = ColorTranslator.FromHtml("#FF453A");
            // Up and down values colour only the text, green and red. Their backgrounds are
            // Color.Empty.
            colors.TableValueUpForeColor = ColorTranslator.FromHtml("#00A32C");
            colors.TableValueUpBackColor = Color.Empty;
            colors.TableValueDownForeColor = ColorTranslator.FromHtml("#FF453A");
            colors.TableValueDownBackColor = Color.Empty;
            // Vertical tables use the name/value pair #4D4D4D/#1F1F1F.
            colors.TableVerticalNameForegroundColor = ColorTranslator.FromHtml("#4D4D4D");
            colors.TableVerticalValueForegroundColor = ColorTranslator.FromHtml("#1F1F1F");

            // Group rows are #E3E3E3 with a matching border, so the border only shows when
            // hovering turns it accent over #F1F3F6.
            colors.TableGroupRowDefaultBackgroundColor = ColorTranslator.FromHtml("#E3E3E3");
            colors.TableGroupRowHoverBackgroundColor = ColorTranslator.FromHtml("#F1F3F6");

            colors.TableGroupRowDefaultBorderColor = ColorTranslator.FromHtml("#E3E3E3");
            colors.TableGroupRowHoverBorderColor = ColorTranslator.FromHtml("#3EA7DE");

            // Search matches show white text on 61,156,228 (#3D9CE4).
            colors.TableSearchMatchBackgroundColor = Color.FromArgb(61, 156, 228);
            colors.TableSearchMatchForegroundColor = Color.FromArgb(255, 255, 255);

            //TimeFrameEditForm            
            colors.TimeFrameEditForm_TableRow_BackgroudDefaultColor = ColorTranslator.FromHtml("#FFFFFF");
            colors.TimeFrameEditForm_TableRow_BackgroudHoverColor = ColorTranslator.FromHtml("#3EA7DE");
            colors.TimeFrameEditForm_TableRow_ForegroundHoverColor = ColorTranslator.FromHtml("#FFFFFF");

            // The header uses #4D4D4D text on white, with #C4C4C4 separators.
            colors.TimeFrameEditForm_TableHeaderBackColor = ColorTranslator.FromHtml("#FFFFFF");
            colors.TimeFrameEditForm_TableHeaderForeColor = ColorTranslator.FromHtml("#4D4D4D");
            colors.TimeFrameEditForm_SeparatorColor = ColorTranslator.FromHtml("#C4C4C4");
            colors.TFInfoPopupForm_BackColor = ColorTranslator.FromHtml("#FFFFFF");

            // Alpha 128 is 50% white laid over a disabled table. Column resize guides are #C4C4C4,
            // and #005CFF while dragging.
            colors.QuickTable_BorderColor = ColorTranslator.FromHtml("#FFFFFF");
            colors.QuickTable_DisableTableColor = Color.FromArgb(128, 255, 255, 255);
            colors.QuickTable_ColumnResizeNotActiveColor = ColorTranslator.FromHtml("#C4C4C4");
            colors.QuickTable_ColumnResizeActiveColor = ColorTranslator.FromHtml("#005CFF");
            // Old items use Color.Transparent. Buy and sell sides use #005CFF and the red.
            colors.QuickTable_OldItemBackColor = Color.Transparent;
            colors.QuickTable_Side_BuyColor = ColorTranslator.FromHtml("#005CFF");
            colors.QuickTable_Side_SellColor = ColorTranslator.FromHtml("#FF453A");

            // Settings categories are white and #F1F3F6 on hover. The selected category has white
            // text on accent; others have black text.
            colors.TableSettingsCategoriesColor = ColorTranslator.FromHtml("#FFFFFF");
            colors.TableSettingsCategoriesBackgroundHoverColor = ColorTranslator.FromHtml("#F1F3F6");
            colors.TableSettingsCategoriesBorderColor = ColorTranslator.FromHtml("#C4C4C4");
            colors.TableSettingsSelectedCategoriesColor = ColorTranslator.FromHtml("#3EA7DE");
            colors.TableSettingsCategoriesForeColor = Color.FromArgb(0, 0, 0);
            colors.TableSettingsCategoriesSelectedForeColor = Color.FromArgb(255, 255, 255);

            // The four-argument FromArgb sets alpha first. Disabled is 128 (50%) over the accent
            // and white, regular and normal are 255, so they equal #3EA7DE and white. Hover
            // 0,92,255 is #005CFF.
            colors.TableCustomColumnButtonBackgroundDisabledColor = Color.FromArgb(128, 62, 167, 222);
            colors.TableCustomColumnButtonBackgroundRegularColor = Color.FromArgb(255, 62, 167, 222);
            colors.TableCustomColumnButtonBackgroundHoverColor = Color.FromArgb(255, 0, 92, 255);
            colors.TableCustomColumnButtonForegroundDisabledColor = Color.FromArgb(128, 255, 255, 255);
            colors.TableCustomColumnButtonForegroundNormalColor = Color.FromArgb(255, 255, 255, 255);

            //quick tree
            colors.QuickTree_BackgroundColor = ColorTranslator.FromHtml("#FFFFFF");
            colors.QuickTree_Node_BackgroundSelectedColor = ColorTranslator.FromHtml("#3EA7DE");
            colors.QuickTree_Node_ForegroundDefaultColor = ColorTranslator.FromHtml("#1F1F1F");
            colors.QuickTree_Node_ForegroundSelectedColor = ColorTranslator.FromHtml("#FFFFFF");
            // A collapsed node's glyph is #1F1F1F and turns #005CFF on hover, including when the
            // node is selected.
            colors.QuickTree_Node_Collapsed_ForegroundDefaultColor = ColorTranslator.FromHtml("#1F1F1F");
            colors.QuickTree_Node_Collapsed_ForegroundHoverColor = ColorTranslator.FromHtml("#005CFF");
            colors.QuickTree_Node_Collapsed_ForegroundSelectedDefaultColor = ColorTranslator.FromHtml("#FFFFFF");
            colors.QuickTree_Node_Collapsed_ForegroundSelectedHoverColor = ColorTranslator.FromHtml("#005CFF");
            // An expanded node's glyph is accent at rest. Otherwise its states match the collapsed
            // ones.
            colors.QuickTree_Node_Expanded_ForegroundDefaultColor = ColorTranslator.FromHtml("#3EA7DE");
            colors.QuickTree_Node_Expanded_ForegroundHoverColor = ColorTranslator.FromHtml("#005CFF");
            colors.QuickTree_Node_Expanded_ForegroundSelectedDefaultColor = ColorTranslator.FromHtml("#FFFFFF");
            colors.QuickTree_Node_Expanded_ForegroundSelectedHoverColor = ColorTranslator.FromHtml("#005CFF");
            // Description and exchange texts are #4D4D4D, and white when the node is selected.
            colors.QuickTree_Node_DescriptionForegroundDefaultColor = ColorTranslator.FromHtml("#4D4D4D");
            colors.QuickTree_Node_DescriptionForegroundSelectedColor = ColorTranslator.FromHtml("#FFFFFF");
            colors.QuickTree_Node_ExchangeForegroundDefaultColor = ColorTranslator.FromHtml("#4D4D4D");
            colors.QuickTree_Node_ExchangeForegroundSelectedColor = ColorTranslator.FromHtml("#FFFFFF");
            // #6600A6 purple marks search matches. #005CFF draws the drag-and-drop line.
            colors.QuickTree_Node_SearchMatchForegroundColor = ColorTranslator.FromHtml("#6600A6");
            colors.QuickTree_Node_DragDropLineColor = ColorTranslator.FromHtml("#005CFF");

            //QuickPanel
            colors.ContentColor = ColorTranslator.FromHtml("#1F1F1F");
            colors.ContentShadowColor = ColorTranslator.FromHtml("#1F1F1F");

            //TimeSales
            colors.TS_TableBackColor = ColorTranslator.FromHtml("#FFFFFF");
            colors.TS_GridColor = ColorTranslator.FromHtml("#FFFFFF");
            colors.TS_RowBackColor = ColorTranslator.FromHtml("#FFFFFF");
            colors.TS_SelectionBackColor = ColorTranslator.FromHtml("#3EA7DE");
            colors.TS_SelectionForeColor = ColorTranslator.FromHtml("#FFFFFF");
            // Up values have accent text on pale blue, and down values red text on pale red.
            colors.TS_ValueUpBackColor = ColorTranslator.FromHtml("#A2D5EF");
            colors.TS_ValueUpForeColor = ColorTranslator.FromHtml("#3EA7DE");
            colors.TS_ValueDownBackColor = ColorTranslator.FromHtml("#FFA6A0");
            colors.TS_ValueDownForeColor = ColorTranslator.FromHtml("#FF453A");
            // The quote category text colours are: mid-point low grey, bid-low #4D4D4D, bid red,
            // ask-high #4D4D4D, ask blue, quote #1F1F1F.
            colors.TS_cMIDLO = ColorTranslator.FromHtml("#939393");
            colors.TS_cBIDLO = ColorTranslator.FromHtml("#4D4D4D");
            colors.TS_cBID = ColorTranslator.FromHtml("#FF453A");
            colors.TS_cASKHI = ColorTranslator.FromHtml("#4D4D4D");
            colors.TS_cASK = ColorTranslator.FromHtml("#3EA7DE");
            colors.TS_cQUOTE = ColorTranslator.FromHtml("#1F1F1F");
            // Only bid-low (pale red) and ask-high (pale blue) get a tinted background. The other
            // four categories are white.
            colors.TS_cMIDLObackground = ColorTranslator.FromHtml("#FFFFFF");
            colors.TS_cBIDLObackground = ColorTranslator.FromHtml("#FFA6A0");
            colors.TS_cBIDbackground = ColorTranslator.FromHtml("#FFFFFF");
            colors.TS_cASKHIbackground = ColorTranslator.FromHtml("#A2D5EF");
            colors.TS_cASKbackground = ColorTranslator.FromHtml("#FFFFFF");
            colors.TS_cQUOTEbackground = ColorTranslator.FromHtml("#FFFFFF");


            // EventLog
            colors.EventLog_RequestBackColor = Color.Empty;
            colors.EventLog_RequestForeColor = ColorTranslator.FromHtml("#1F1F1F");
            colors.EventLog_RefusedBackColor = Color.Empty;
            colors.EventLog_RefusedForeColor = ColorTranslator.FromHtml("#FF453A");
            // A margin call fills the whole row red, with #1F1F1F text.
            colors.EventLog_MarginCallBackColor = ColorTranslator.FromHtml("#FF453A");
            colors.EventLog_MarginCallForeColor = ColorTranslator.FromHtml("#1F1F1F");
            colors.EventLog_FilledBackColor = Color.Empty;
            colors.EventLog_FilledForeColor = ColorTranslator.FromHtml("#00A32C");
            colors.EventLog_CreateBackColor = Color.Empty;
            colors.EventLog_CreateForeColor = ColorTranslator.FromHtml("#00A32C");
            colors.EventLog_ModifyBackColor = Color.Empty;
            colors.EventLog_ModifyForeColor = ColorTranslator.FromHtml("#00A32C");
            colors.EventLog_RemoveBackColor = Color.Empty;
            colors.EventLog_RemoveForeColor = ColorTranslator.FromHtml("#FF453A");

            // A risk warning fills the row with 235,93,72 behind #1F1F1F text.
            colors.EventLog_RiskWarningBackColor = Color.FromArgb(235, 93, 72);
            colors.EventLog_RiskWarningForeColor = ColorTranslator.FromHtml("#1F1F1F");

            // OPtion Master
            colors.OptionMaster_RightPanelLeftBorderColor = ColorTranslator.FromHtml("#C4C4C4");
            colors.OptionMaster_InfoPanel_BorderColor = ColorTranslator.FromHtml("#C4C4C4");
            colors.OptionMaster_AtmStrikeColor = Color.Empty;
            colors.OptionMaster_StdColor = Color.Empty;
            colors.OptionMaster_stdColor_x_2 = Color.Empty;
            colors.OptionMasterAnalyzerIntrinsicPnLColor = Color.Empty;
            colors.OptionMasterAnalyzerPnLColor = Color.Empty;
            // 204,51,0 is an orange-red for the Vanna-Volga model.
            colors.OptionMasterVolatilityModel_VannaVolga = Color.FromArgb(204, 51, 0);

            // The info panel background is white.
            colors.OptionMaster_InfoPanel_BackgroundColor = ColorTranslator.FromHtml("#FFFFFF");

            // A cool grey 143,142,147 for calculator separators and a salmon 225,121,97 for the
            // deny-short setting.
            colors.OptionMasterCalculatorSeparatorColor = Color.FromArgb(143, 142, 147);
            colors.OptionMasterTestOnPaperDenyShortPositionsColor = Color.FromArgb(225, 121, 97);

            //Tool tip
            colors.Tooltip_BackColor = ColorTranslator.FromHtml("#5381BD");
            colors.Tooltip_ForeColor = ColorTranslator.FromHtml("#FFFFFF");

            //NotifyWindow
            colors.NotifyWindow_BackgroundColor = ColorTranslator.FromHtml("#98B4D7");
            colors.NotifyWindow_ForegroundColor = Color.White;

            // New DatePicker
            colors.DatePicker_RectFill = Color.FromArgb(51, 153, 255);
            colors.DatePicker_Text = ColorTranslator.FromHtml("#1F1F1F");
            colors.DatePicker_TextDisabled = ColorTranslator.FromHtml("#939393");
            colors.DatePicker_TextInRect = Color.White;

            // Month Calendar
            colors.MonthCalendar_Text = ColorTranslator.FromHtml("#1F1F1F");
            colors.MonthCalendar_DaysHeaderText = ColorTranslator.FromHtml("#1F1F1F");
            colors.MonthCalendar_TextBlue = ColorTranslator.FromHtml("#3EA7DE");
            colors.MonthCalendar_TextPrevNext = ColorTranslator.FromHtml("#939393");
            colors.MonthCalendar_TextMinMax = ColorTranslator.FromHtml("#C4C4C4");
            colors.MonthCalendar_Back = ColorTranslator.FromHtml("#FFFFFF");
            // The selected date is filled accent. The current date and the selected day get accent
            // borders.
            colors.MonthCalendar_SelectedDateFill = ColorTranslator.FromHtml("#3EA7DE");
            // Day cells are outlined in #C4C4C4. The day-name strip is #E3E3E3 and highlighted
            // rectangles are #F1F3F6.
            colors.MonthCalendar_DaysRect = ColorTranslator.FromHtml("#C4C4C4");
            colors.MonthCalendar_DaysNamesBackgroundColor = ColorTranslator.FromHtml("#E3E3E3");
            colors.MonthCalendar_CurDateBorder = ColorTranslator.FromHtml("#3EA7DE");
            colors.MonthCalendar_Rect = ColorTranslator.FromHtml("#F1F3F6");
            colors.MonthCalendar_TextInRect = ColorTranslator.FromHtml("#1F1F1F");
            colors.MonthCalendar_Panel_BackColor = ColorTranslator.FromHtml("#FFFFFF");
            colors.MonthCalendar_Label_BackColor = ColorTranslator.FromHtml("#FFFFFF");
            colors.MonthCalendar_Label_ForeColor = ColorTranslator.FromHtml("#1F1F1F");
            colors.MonthCalendar_BackColor = ColorTranslator.FromHtml("#FFFFFF");
            colors.MonthCalendar_Border = ColorTranslator.FromHtml("#C4C4C4");
            colors.MonthCalendar_SelectedDay_BorderColor = ColorTranslator.FromHtml("#3EA7DE");

            //TimePicker
            colors.TimePicker_Text_Color = Color.FromArgb(77, 77, 77);
            colors.TimePicker_Score_BackgroundDefault_Color = Color.FromArgb(247, 247, 247);
            colors.TimePicker_Score_BackgroundFocused_Color = Color.FromArgb(53, 65, 90);
            colors.TimePicker_Border_Color = Color.FromArgb(239, 239, 239);
            colors.TimePicker_Slider_Default_Color = Color.FromArgb(85, 101, 131);
            colors.TimePicker_Slider_Filled_Color = Color.FromArgb(62, 167, 222);
            // 17,17,17 is a near-black palette border.
            colors.ColorDialog_BorderPaletteColor = Color.FromArgb(17, 17, 17);
            // The colour selector border is #C4C4C4, accent on hover and #E3E3E3 when disabled. A
            // disabled selector shows white.
            colors.ColorAdvancedSelector_BorderHoverColor = ColorTranslator.FromHtml("#3EA7DE");
            colors.ColorAdvancedSelector_BorderDefaultColor = ColorTranslator.FromHtml("#C4C4C4");
            colors.ColorAdvancedSelector_BorderDisabledColor = ColorTranslator.FromHtml("#E3E3E3");
            colors.ColorAdvancedSelector_DisabledColor = ColorTranslator.FromHtml("#FFFFFF");

            // Advanced ToolTipInfo
            colors.ToolTipInfo_ErrorColor = ColorTranslator.FromHtml("#FF453A");
            colors.ToolTipInfo_InfoColor = Color.FromArgb(0, 193, 0);
            colors.ToolTipInfo_TopLineColor = Color.FromArgb(71, 71, 71);
            colors.ToolTipInfo_BottomLineColor = Color.FromArgb(69, 69, 69);

            //HistoryScrollBar
            colors.HistoryScrollBar_ScrollColor = Color.FromArgb(170, 170, 170);
            colors.HistoryScrollBar_BorderColor = Color.FromArgb(0, 0, 0);

            //Browser Panel
            colors.BrowserPanelBackgroundColor = Color.FromArgb(34, 34, 34);
            colors.BrowserPanelTopPanelColor = Color.FromArgb(214, 214, 214);
            colors.BrowserPanelButtonsColor = Color.FromArgb(204, 204, 204);
            colors.BrowserPanelButtonsBorderColor = Color.FromArgb(255, 255, 255);
            colors.BrowserPanelNoDocumentBackColor = Color.FromArgb(255, 255, 255);
            colors.BrowserPanelForeColor = Color.FromArgb(170, 170, 170);

            // Sigarete
            colors.Sigarete_LeftColor = Color.FromArgb(215, 90, 60);
            colors.Sigarete_RightColor = Color.FromArgb(100, 180, 255);
            colors.Sigarete_TextSubItemsColor = Color.FromArgb(200, 200, 200);
            colors.Sigarete_TopLabelColor = Color.FromArgb(200, 200, 200);
            colors.Sigarete_EmptyBarColor = Color.FromArgb(20, 20, 20);
            colors.Sigarete_BorderColor = Color.Black;

            // Collapsible Panel
            colors.CollapsiblePanel_BackColor = ColorTranslator.FromHtml("#FFFFFF");
            colors.CollapsiblePanel_HeaderBackColor = ColorTranslator.FromHtml("#E3E3E3");
            colors.CollapsiblePanel_HeaderHoverBackColor = ColorTranslator.FromHtml("#F1F3F6");
            colors.CollapsiblePanel_HeaderBorderColor = Color.FromArgb(225, 225, 225);
            colors.CollapsiblePanel_HeaderHoverBorderColor = ColorTranslator.FromHtml("#3EA7DE");
            colors.CollapsiblePanel_HeaderTextColor = ColorTranslator.FromHtml("#1F1F1F");
            colors.CollapsiblePanel_HeaderHoverTextColor = ColorTranslator.FromHtml("#005CFF");

            // LabelsControl
            colors.LabelsControl_PositiveColor = Color.FromArgb(233, 176, 78);
            colors.LabelsControl_NegativeColor = Color.FromArgb(215, 90, 60);
            colors.LabelsControl_NAColor = Color.FromArgb(166, 168, 171);
            colors.LabelsControl_TextColor = ColorTranslator.FromHtml("#4D4D4D");
            // Additional text uses amber #FFB300. The separators are 17,17,17.
            colors.LabelsControl_AdditionalTextColor = ColorTranslator.FromHtml("#FFB300");
            colors.LabelsControl_SeparatorColor = Color.FromArgb(17, 17, 17);

            //AccontPerformance
            colors.AccountPerformance_ContainerBackColor = Color.FromArgb(255, 255, 255);
            colors.AccountPerformance_CollapsedPanelBackColor = Color.FromArgb(255, 255, 255);

            // Trade Population chart
            colors.AccountPerformance_TradePopulationLegendFontColor = Color.FromArgb(198, 198, 198);
            colors.AccountPerformance_TradePopulationLegendSelectedFontColor = Color.FromArgb(45, 170, 225);

            // Drawdowns chart
            colors.AccountPerformance_DrawDownsMaximalLabelColor = Color.FromArgb(233, 176, 78);
            colors.AccountPerformance_DrawDownsMaximalValueColor = Color.FromArgb(77, 77, 77);
            colors.AccountPerformance_DrawDownsMaximalValuePercentColor = Color.FromArgb(125, 128, 132);
            colors.AccountPerformance_DrawDownsMaximalLineColor = Color.FromArgb(233, 176, 78);

            // The average drawdown uses 77,77,77 (#4D4D4D) for its label, value and line.
            colors.AccountPerformance_DrawDownsAverageLabelColor = Color.FromArgb(77, 77, 77);
            colors.AccountPerformance_DrawDownsAverageValueColor = Color.FromArgb(77, 77, 77);
            colors.AccountPerformance_DrawDownsAverageValuePercentColor = Color.FromArgb(125, 128, 132);
            colors.AccountPerformance_DrawDownsAverageLineColor = Color.FromArgb(77, 77, 77);

            // The absolute drawdown has a 150 grey label and a value in 215,90,60.
            colors.AccountPerformance_DrawDownsAbsoluteLabelColor = Color.FromArgb(150, 150, 150);
            colors.AccountPerformance_DrawDownsAbsoluteValueColor = Color.FromArgb(215, 90, 60);

            // Cumulative P/L chart
            colors.AccountPerformance_CumulativePlChartBackColor = ColorTranslator.FromHtml("#FFFFFF");
            colors.AccountPerformance_CumulativePlChartGridColor = Color.FromArgb(126, 64, 76, 90);
            // The scale background is 214,214,214 (#D6D6D6) with 166,168,171 text.
            colors.AccountPerformance_CumulativePlChartScaleBackColor = Color.FromArgb(214, 214, 214);
            colors.AccountPerformance_CumulativePlChartScaleTextColor = Color.FromArgb(166, 168, 171);

            // Aggregate P/L chart
            colors.AccountPerformance_AgregatePlChartGrossPositive = Color.FromArgb(38, 99, 45);
            colors.AccountPerformance_AgregatePlChartNetPositive = Color.FromArgb(4, 176, 96);
            colors.AccountPerformance_AgregatePlChartGrossNegative = Color.FromArgb(168, 39, 8);
            colors.AccountPerformance_AgregatePlChartNetNegative = Color.FromArgb(193, 89, 58);
            // The zero line is slate 76,90,117.
            colors.AccountPerformance_AgregatePlChartZeroLineColor = Color.FromArgb(76, 90, 117);

            // Available trade states
            colors.AccountPerformance_TradePopulationSerieColor1 = Color.FromArgb(80, 70, 190, 162);
            colors.AccountPerformance_TradePopulationSerieColor2 = Color.FromArgb(80, 156, 200, 65);
            colors.AccountPerformance_TradePopulationSerieColor3 = Color.FromArgb(80, 250, 232, 62);
            colors.AccountPerformance_TradePopulationSerieColor4 = Color.FromArgb(80, 245, 128, 35);
            colors.AccountPerformance_TradePopulationSerieColor5 = Color.FromArgb(80, 236, 28, 90);
            colors.AccountPerformance_TradePopulationSerieColor6 = Color.FromArgb(80, 100, 75, 158);
            colors.AccountPerformance_TradePopulationSerieColor7 = Color.FromArgb(80, 61, 129, 194);
            // From here the series colours are opaque, given as six-digit hex strings.
            colors.AccountPerformance_TradePopulationSerieColor8 = ColorTranslator.FromHtml("#FF0033");
            colors.AccountPerformance_TradePopulationSerieColor9 = ColorTranslator.FromHtml("#0099FF");
            colors.AccountPerformance_TradePopulationSerieColor10 = ColorTranslator.FromHtml("#6633FF");
            colors.AccountPerformance_TradePopulationSerieColor11 = ColorTranslator.FromHtml("#CCCC00");
            colors.AccountPerformance_TradePopulationSerieColor12 = ColorTranslator.FromHtml("#FF33CC");
            colors.AccountPerformance_TradePopulationSerieColor13 = ColorTranslator.FromHtml("#FF9999");
            colors.AccountPerformance_TradePopulationSerieColor14 = ColorTranslator.FromHtml("#CC3366");
            colors.AccountPerformance_TradePopulationSerieColor15 = ColorTranslator.FromHtml("#CC00FF");
            colors.AccountPerformance_TradePopulationSerieColor16 = ColorTranslator.FromHtml("#FF9966");
            colors.AccountPerformance_TradePopulationSerieColor17 = ColorTranslator.FromHtml("#CC6600");
            colors.AccountPerformance_TradePopulationSerieColor18 = ColorTranslator.FromHtml("#FFCC00");
            colors.AccountPerformance_TradePopulationSerieColor19 = ColorTranslator.FromHtml("#66FFFF");
            colors.AccountPerformance_TradePopulationSerieColor20 = ColorTranslator.FromHtml("#FFFF33");
            colors.AccountPerformance_TradePopulationSerieColor21 = ColorTranslator.FromHtml("#33FF00");

            // Advanced CroshHair
            colors.AccountPerformance_AdvancedCroshHairBackColor = Color.FromArgb(128, Color.Black);
            colors.AccountPerformance_AdvancedCroshHairLabelsColor = Color.FromArgb(180, 180, 180);
            colors.AccountPerformance_AdvancedCroshHairDataPositiveColor = Color.FromArgb(25, 150, 250);
            colors.AccountPerformance_AdvancedCroshHairDataNegativeColor = Color.FromArgb(215, 90, 60);
            colors.AccountPerformance_AdvancedCroshHairAdditionalDataColor = Color.White;

            // Chart Visuals
            colors.AccountPerformance_ChartHaloPenColor = Color.FromArgb(60, Color.White);
            colors.AccountPerformance_ChartPointColor = Color.FromArgb(0, 110, 200);

            // Table
            colors.AccountPerformance_Table_WinColor = ColorTranslator.FromHtml("#00A32C");
            colors.AccountPerformance_Table_LossColor = ColorTranslator.FromHtml("#FF453A");
            colors.AccountPerformance_Table_BluePositiveColor = ColorTranslator.FromHtml("#005CFF");

            // Search, DragDrop
            colors.SearchBorderColor = ColorTranslator.FromHtml("#1F1F1F");
            colors.SearchControlBackground = Color.FromArgb(255, 255, 255);
            colors.SearchControlForegroundInfoTextColor = Color.FromArgb(132, 132, 132);
            colors.SearchControlInfoTextSeparatorColor = Color.FromArgb(58, 82, 112);

            // Chat
            colors.ChatRoomLabelForeColor = Color.FromArgb(220, 220, 220);
            colors.ChatMessagePanelBackColor = Color.FromArgb(0, 0, 0);
            colors.ChatSelectedRowBackColor = Color.FromArgb(14, 44, 75);
            colors.ChatMessageInColor = Color.FromArgb(17, 44, 75);
            colors.ChatMessageOutColor = Color.FromArgb(16, 62, 84);
            colors.ChatMessageTextColor = Color.FromArgb(200, 200, 200);
            colors.ChatMessageTimeColor = Color.FromArgb(150, 150, 150);
            // Message headers are light blue 100,185,255. Separators and selection are deeper
            // blues.
            colors.ChatMessageHeaderTextColor = Color.FromArgb(100, 185, 255);
            colors.ChatMessageSeparatorColor = Color.FromArgb(25, 105, 190);
            colors.ChatMessageSelectionColor = Color.FromArgb(0, 105, 200);
            // Member labels are 130 grey and turn 0,120,255 on hover.
            colors.ChatMemberLabelForeColor = Color.FromArgb(130, 130, 130);
            colors.ChatMemberLabelHoverColor = Color.FromArgb(0, 120, 255);

            // This field is separate from DragForm_BackColor (#005CFF) set near the top of the
            // method.
            colors.DragFormBackColor = Color.FromArgb(150, 150, 150);

            //Pin Screens
            colors.DealTicket_MarginTitleColor = ColorTranslator.FromHtml("#1F1F1F");
            colors.DealTicket_MessageColor = ColorTranslator.FromHtml("#4D4D4D");

            // Pinned groups have white backgrounds with the name/value text pair: names and values
            // #1F1F1F, labels #4D4D4D.
            colors.AccountGroupBackColor = ColorTranslator.FromHtml("#FFFFFF");

            colors.AccountNameColor = ColorTranslator.FromHtml("#1F1F1F");
            colors.AccountItemLabelColor = ColorTranslator.FromHtml("#4D4D4D");
            colors.AccountItemValueColor = ColorTranslator.FromHtml("#1F1F1F");

            // The clock group uses #4D4D4D for the town and UTC labels and #1F1F1F for the time.
            colors.ClockGroupBackColor = ColorTranslator.FromHtml("#FFFFFF");

            colors.ClockTownLabelColor = ColorTranslator.FromHtml("#4D4D4D");
            colors.ClockTimeLabelColor = ColorTranslator.FromHtml("#1F1F1F");
            colors.ClockUTCLabelColor = ColorTranslator.FromHtml("#4D4D4D");

            // The symbol group shows a #4D4D4D name and a #1F1F1F last price, with a red or green
            // change.
            colors.SymbolGroupBackColor = ColorTranslator.FromHtml("#FFFFFF");

            colors.SymbolNameColor = ColorTranslator.FromHtml("#4D4D4D");
            colors.SymbolLastPriceColor = ColorTranslator.FromHtml("#1F1F1F");
            colors.SymbolNegativeChangeColor = ColorTranslator.FromHtml("#FF453A");
            colors.SymbolPostitiveChangeColor = ColorTranslator.FromHtml("#00A32C");

            // Volatility Smily
            // Lines
            colors.VolatilitySmily_LineColor_Color2 = Color.FromArgb(255, 255, 127);
            colors.VolatilitySmily_LineColor_Color3 = Color.FromArgb(127, 255, 216);
            colors.VolatilitySmily_LineColor_Color4 = Color.FromArgb(230, 185, 51);
            colors.VolatilitySmily_LineColor_Color5 = Color.FromArgb(255, 50, 166);
            colors.VolatilitySmily_LineColor_Color6 = Color.FromArgb(77, 255, 122);
            colors.VolatilitySmily_LineColor_Color7 = Color.FromArgb(51, 140, 230);
            colors.VolatilitySmily_LineColor_Color8 = Color.FromArgb(216, 127, 255);
            colors.VolatilitySmily_LineColor_Color9 = Color.FromArgb(216, 255, 127);
            colors.VolatilitySmily_LineColor_Color10 = Color.FromArgb(26, 205, 160);
            colors.VolatilitySmily_LineColor_Color11 = Color.FromArgb(255, 166, 77);
            colors.VolatilitySmily_LineColor_Color12 = Color.FromArgb(255, 102, 147);
            colors.VolatilitySmily_LineColor_Color13 = Color.FromArgb(147, 255, 102);
            colors.VolatilitySmily_LineColor_Color14 = Color.FromArgb(102, 236, 255);
            colors.VolatilitySmily_LineColor_Color15 = Color.FromArgb(127, 172, 255);
            colors.VolatilitySmily_LineColor_Color16 = Color.FromArgb(230, 230, 51);
            colors.VolatilitySmily_LineColor_Color17 = Color.FromArgb(102, 102, 255);
            colors.VolatilitySmily_LineColor_Color18 = Color.FromArgb(255, 127, 255);
            colors.VolatilitySmily_LineColor_Color19 = Color.FromArgb(26, 205, 205);
            colors.VolatilitySmily_LineColor_Color20 = Color.FromArgb(236, 102, 255);
            colors.VolatilitySmily_LineColor_Color21 = Color.FromArgb(255, 224, 179);
            colors.VolatilitySmily_LineColor_Color22 = Color.FromArgb(255, 77, 211);
            colors.VolatilitySmily_LineColor_Color23 = Color.FromArgb(102, 255, 102);
            colors.VolatilitySmily_LineColor_Color24 = Color.FromArgb(172, 127, 255);
            colors.VolatilitySmily_LineColor_Color25 = Color.FromArgb(255, 77, 77);

            // Algorithm Dictionary highlight            
            colors.AlgoNewDictionary_SyntaxHighlight_Keyword = Color.MediumTurquoise;
            colors.AlgoNewDictionary_SyntaxHighlight_Namespace = Color.MediumTurquoise;
            colors.AlgoNewDictionary_SyntaxHighlight_MethodParameter = Color.MediumTurquoise;
            colors.AlgoNewDictionary_SyntaxHighlight_Statement = Color.MediumTurquoise;
            colors.AlgoNewDictionary_SyntaxHighlight_Modifier = Color.MediumTurquoise;
            colors.AlgoNewDictionary_SyntaxHighlight_ValueType = Color.MediumTurquoise;
            colors.AlgoNewDictionary_SyntaxHighlight_ReferenceType = Color.MediumTurquoise;
            colors.AlgoNewDictionary_SyntaxHighlight_Operator = Color.Thistle;
            colors.AlgoNewDictionary_SyntaxHighlight_String = Color.LightGray;
            colors.AlgoNewDictionary_SyntaxHighlight_VerbatimString = Color.LightGray;
            colors.AlgoNewDictionary_SyntaxHighlight_Comment = Color.LightGreen;
            colors.AlgoNewDictionary_SyntaxHighlight_MultiLineComment = Color.LightGreen;
            colors.AlgoNewDictionary_SyntaxHighlight_PreprocessorDirective = Color.MediumTurquoise;
            colors.AlgoNewDictionary_SyntaxHighlight_Default = Color.White;

            // The dictionary panel text is 204 grey and subheaders white. Mono blocks use a 214
            // grey background.
            colors.AlgoNewDictionary_PanelTextColor = Color.FromArgb(204, 204, 204);
            colors.AlgoNewDictionary_SubheaderColor = Color.FromArgb(255, 255, 255);
            colors.AlgoNewDictionary_MonoBlockBackgroudColor = Color.FromArgb(214, 214, 214);
            // Type names are 190 grey, header borders 74 grey and argument descriptions 102 grey.
            colors.AlgoNewDictionary_HeaderTypeNameColor = Color.FromArgb(190, 190, 190);
            colors.AlgoNewDictionary_PanelHeaderBorderColor = Color.FromArgb(74, 74, 74);
            colors.AlgoNewDictionary_ArgumentDescriptionTextColor = Color.FromArgb(102, 102, 102);

            // TickLevel2 Panel
            colors.TickLevel2_BidColor = Color.FromArgb(70, 17, 134, 225);
            colors.TickLevel2_AskColor = Color.FromArgb(70, 255, 40, 81);
            colors.TickLevel2_BidNewColor = Color.FromArgb(17, 134, 225);
            colors.TickLevel2_AskNewColor = Color.FromArgb(255, 40, 81);
            // Alpha 155 is about 61% white for the text.
            colors.TickLevel2_FontColor = Color.FromArgb(155, 255, 255, 255);

            // ToolStip
            colors.ToolStripSeparatorColor = Color.FromArgb(214, 214, 214);
            colors.ToolStripItemBackColor = Color.FromArgb(255, 255, 255);
            colors.ToolStripItemActiveBackColor = Color.FromArgb(62, 167, 222);
            colors.ToolStripItemActiveHoverBackColor = Color.FromArgb(62, 167, 222);

            // Tool-strip item text and images use #1F1F1F.
            colors.ToolStripItemImageAndTextForeColor = ColorTranslator.FromHtml("#1F1F1F");

            // Loader
            colors.LoadAnimationControl_BackgroundColor = ColorTranslator.FromHtml("#FFFFFF");

            //DrawingToolBar
            colors.DrawingToolBar_HoverButtonBackgroundColor = ColorTranslator.FromHtml("#3EA7DE");
            colors.DrawingToolBar_DefaultButtonBackgroundColor = ColorTranslator.FromHtml("#98B4D7");
            colors.DrawingToolBar_ActiveDefaultButtonBackgroundColor = ColorTranslator.FromHtml("#3EA7DE");
            colors.DrawingToolBar_ActiveHoverButtonBackgroundColor = ColorTranslator.FromHtml("#3EA7DE");

            // The drawing tools toolbar is white with #1F1F1F text. On hover it turns accent with
            // white text.
            colors.DrawingToolsToolBar_DefaultBackgroundColor = ColorTranslator.FromHtml("#FFFFFF");
            colors.DrawingToolsToolBar_DefaultForegroundColor = ColorTranslator.FromHtml("#1F1F1F");

            colors.DrawingToolsToolBar_HoverBackgroundColor = ColorTranslator.FromHtml("#3EA7DE");
            colors.DrawingToolsToolBar_HoverForegroundColor = ColorTranslator.FromHtml("#FFFFFF");

            //OeMarketDataControl
            colors.OeMarketDataControl_BackgroundHoverColor = ColorTranslator.FromHtml("#F1F3F6");
            colors.OeMarketDataControl_BackgroundDefaultColor = ColorTranslator.FromHtml("#FFFFFF");

            colors.OeMarketDataControl_BorderHoverColor = ColorTranslator.FromHtml("#3EA7DE");
            colors.OeMarketDataControl_BorderDefaultColor = ColorTranslator.FromHtml("#C4C4C4");

            //OeMarketDataControl_ShowVwapPanel
            colors.OeMarketDataControl_ShowVwapPanel_BackgroundDefaultColor = ColorTranslator.FromHtml("#FFFFFF");
            colors.OeMarketDataControl_ShowVwapPanel_BackgroundHoverColor = ColorTranslator.FromHtml("#F1F3F6");
            colors.OeMarketDataControl_ShowVwapPanel_BorderDefaultColor = ColorTranslator.FromHtml("#C4C4C4");
            colors.OeMarketDataControl_ShowVwapPanel_BorderHoverColor = ColorTranslator.FromHtml("#3EA7DE");
            colors.OeMarketDataControl_ShowVwapPanel_SpreadLabelForegroundColor = ColorTranslator.FromHtml("#1F1F1F");

            //Account Lookup
            colors.AccountLookupFoundNodeColor = ColorTranslator.FromHtml("#1F1F1F");
            colors.AccountLookupNotOwnerColor = ColorTranslator.FromHtml("#4D4D4D");
            colors.AccountLookupLoggedColor = ColorTranslator.FromHtml("#C4C4C4");

            // Menu Strip
            colors.MenuStripDotColor = Color.FromArgb(98, 183, 255);

            // Chat            
            colors.menuUnreadedStateColor = Color.FromArgb(98, 183, 255);


            //Time Selector
            colors.TimeSelectorScaleRegionColor = ColorTranslator.FromHtml("#3EA7DE");
            colors.TimeSelectorScaleRegionDisabledColor = ColorTranslator.FromHtml("#A2D5EF");
            colors.TimeSelectorScaleRegionHoverColor = ColorTranslator.FromHtml("#005CFF");
            // The hovered billet is white. Font is #1F1F1F, and #939393 when disabled.
            colors.TimeSelectorBilletBackColorHover = ColorTranslator.FromHtml("#FFFFFF");
            colors.TimeSelectorFontColorDisabled = ColorTranslator.FromHtml("#939393");
            colors.TimeSelectorFontColor = ColorTranslator.FromHtml("#1F1F1F");

            //Forward Curve
            colors.ForwardCurveLine1Color = Color.FromArgb(239, 83, 80);
            colors.ForwardCurveLine2Color = Color.FromArgb(102, 187, 106);
            colors.ForwardCurveLine3Color = Color.FromArgb(171, 71, 188);
            colors.ForwardCurveLine4Color = Color.FromArgb(255, 167, 38);
            colors.ForwardCurveLine5Color = Color.FromArgb(92, 107, 192);

            //Diagram Chart
            colors.DiagramBackColor = Color.FromArgb(20, 20, 20);
            colors.DiagramFontColor = Color.FromArgb(255, 255, 255);

            //TRADING IDEAS            
            colors.TradingIdeas_StrategyCard_NameColor = Color.FromArgb(98, 183, 255);
            colors.TradingIdeas_CurrentStep = Color.FromArgb(108, 108, 108);
            // The trading idea title is accent, the name #1F1F1F, and company and lifetime
            // #4D4D4D. An expired lifetime turns pure red 255,0,0.
            colors.TradingIdeas_TradingIdeaControl_TitleForeColor = ColorTranslator.FromHtml("#3EA7DE");
            colors.TradingIdeas_TradingIdeaControl_NameForeColor = ColorTranslator.FromHtml("#1F1F1F");
            colors.TradingIdeas_TradingIdeaControl_CompanyForeColor = ColorTranslator.FromHtml("#4D4D4D");
            colors.TradingIdeas_TradingIdeaControl_LifeTimeForeColor = ColorTranslator.FromHtml("#4D4D4D");
            colors.TradingIdeas_TradingIdeaControl_LifeTimeExpiredColor = Color.FromArgb(255, 0, 0);
            // The attachment extension is 196 grey at rest and bright blue 3,169,244 on hover. The
            // attachment text is green 135,177,91.
            colors.TradingIdeas_TradingIdeaControl_AttachmentExtHoverForeColor = Color.FromArgb(3, 169, 244);
            colors.TradingIdeas_TradingIdeaControl_AttachmentExtDefaultForeColor = Color.FromArgb(196, 196, 196);
            colors.TradingIdeas_TradingIdeaControl_AttachmentForeColor = Color.FromArgb(135, 177, 91);

            // Idea cards use the #F1F3F6 hover fill with an accent border, and a #C4C4C4 border at
            // rest.
            colors.TradingIdeas_TradingIdeaControl_HoverBackColor = ColorTranslator.FromHtml("#F1F3F6");
            colors.TradingIdeas_TradingIdeaControl_HoverBorderColor = ColorTranslator.FromHtml("#3EA7DE");
            colors.TradingIdeas_TradingIdeaControl_DefaultBorderColor = ColorTranslator.FromHtml("#C4C4C4");

            // The counter has white text on yellow 255,205,0. Unseen ideas keep a white
            // background.
            colors.TradingIdeas_BackGround_CounterColor = Color.FromArgb(255, 205, 0);
            colors.TradingIdeas_TradingIdeaControl_NotSeenBackgroundColor = Color.FromArgb(255, 255, 255);
            colors.TradingIdeas_ForeGround_CounterColor = Color.FromArgb(255, 255, 255);

            // The four expiry circles are amber for days, green for hours, purple for minutes and
            // red for seconds.
            colors.TradingIdeas_ExpirationDateLabel_DayCircle_Color = ColorTranslator.FromHtml("#FFB300");
            colors.TradingIdeas_ExpirationDateLabel_HourCircle_Color = ColorTranslator.FromHtml("#00A32C");
            colors.TradingIdeas_ExpirationDateLabel_MinuteCircle_Color = ColorTranslator.FromHtml("#6600A6");
            colors.TradingIdeas_ExpirationDateLabel_SecondCircle_Color = ColorTranslator.FromHtml("#FF453A");

            // Take-profit is green and stop-loss red. Limit values are #1F1F1F and labels #4D4D4D.
            colors.TradingIdeas_TradingIdeaControl_OE_TpValueColor = ColorTranslator.FromHtml("#00A32C");
            colors.TradingIdeas_TradingIdeaControl_OE_SlValueColor = ColorTranslator.FromHtml("#FF453A");
            colors.TradingIdeas_TradingIdeaControl_OE_LimitValueColor = ColorTranslator.FromHtml("#1F1F1F");
            colors.TradingIdeas_TradingIdeaControl_OE_LabelColor = ColorTranslator.FromHtml("#4D4D4D");

            // The client background is the pale blue #A2D5EF.
            colors.TradingIdeas_ClientBackColor = ColorTranslator.FromHtml("#A2D5EF");

            // Comments are #1F1F1F. Sell and buy icons use the standard red and accent blue.
            colors.TradingIdeas_Comment_TextColor = ColorTranslator.FromHtml("#1F1F1F");
            colors.TradingIdeas_SellIconColor = ColorTranslator.FromHtml("#FF453A");
            colors.TradingIdeas_BuyIconColor = ColorTranslator.FromHtml("#3EA7DE");

            // The chart control border is #C4C4C4.
            colors.TradingIdeas_ChartControl_BorderColor = ColorTranslator.FromHtml("#C4C4C4");

            // Each carousel asset class gets a default colour and a darker hovered shade of it.
            // For example, bonds are #3DA646 at rest and #318138 on hover.
            colors.TradingIdeaCarouselBondHoveredColor = ColorTranslator.FromHtml("#318138");
            colors.TradingIdeaCarouselBondDefaultColor = ColorTranslator.FromHtml("#3DA646");

            colors.TradingIdeaCarouselCFDHoveredColor = ColorTranslator.FromHtml("#965BAE");
            colors.TradingIdeaCarouselCFDDefaultColor = ColorTranslator.FromHtml("#DA80FF");

            colors.TradingIdeaCarouselCRYHoveredColor = ColorTranslator.FromHtml("#3AA99A");
            colors.TradingIdeaCarouselCRYDefaultColor = ColorTranslator.FromHtml("#55EFDB");

            colors.TradingIdeaCarouselEquitiesHoveredColor = ColorTranslator.FromHtml("#B24545");
            colors.TradingIdeaCarouselEquitiesDefaultColor = ColorTranslator.FromHtml("#FF6767");

            colors.TradingIdeaCarouselETFHoveredColor = ColorTranslator.FromHtml("#6C94B0");
            colors.TradingIdeaCarouselETFDefaultColor = ColorTranslator.FromHtml("#96D3FF");

            colors.TradingIdeaCarouselFuturesHoveredColor = ColorTranslator.FromHtml("#B77724");
            colors.TradingIdeaCarouselFuturesDefaultColor = ColorTranslator.FromHtml("#FFA531");

            colors.TradingIdeaCarouselForwardHoveredColor = ColorTranslator.FromHtml("#0E9F23");
            colors.TradingIdeaCarouselForwardDefaultColor = ColorTranslator.FromHtml("#0ED92B");

            colors.TradingIdeaCarouselForexHoveredColor = ColorTranslator.FromHtml("#297AB1");
            colors.TradingIdeaCarouselForexDefaultColor = ColorTranslator.FromHtml("#329AE1");

            colors.TradingIdeaCarouselIndicesHoveredColor = ColorTranslator.FromHtml("#B5B32D");
            colors.TradingIdeaCarouselIndicesDefaultColor = ColorTranslator.FromHtml("#FFFD3B");

            // Options are white at rest and light grey #B7B2B2 on hover.
            colors.TradingIdeaCarouselOptionsHoveredColor = ColorTranslator.FromHtml("#B7B2B2");
            colors.TradingIdeaCarouselOptionsDefaultColor = ColorTranslator.FromHtml("#FFFFFF");

            colors.TradingIdeaCarouselPFLHoveredColor = ColorTranslator.FromHtml("#736F6F");
            colors.TradingIdeaCarouselPFLDefaultColor = ColorTranslator.FromHtml("#BABABA");

            colors.TradingIdeaCarouselSBHoveredColor = ColorTranslator.FromHtml("#759908");
            colors.TradingIdeaCarouselSBDefaultColor = ColorTranslator.FromHtml("#A8DF00");

            colors.TradingIdeaCarouselSpotHoveredColor = ColorTranslator.FromHtml("#228E84");
            colors.TradingIdeaCarouselSpotDefaultColor = ColorTranslator.FromHtml("#26A69A");

            colors.TradingIdeaCarouselTBillHoveredColor = ColorTranslator.FromHtml("#A1A1A1");
            colors.TradingIdeaCarouselTBillDefaultColor = ColorTranslator.FromHtml("#D0D0D0");

            colors.TradingIdeaCarouselCorporateHoveredColor = ColorTranslator.FromHtml("#3950B0");
            colors.TradingIdeaCarouselCorporateDefaultColor = ColorTranslator.FromHtml("#5677FC");

            // Carousel text is #1F1F1F and turns accent on hover, over a white background.
            colors.TradingIdeasCarouselDefaultForeColor = ColorTranslator.FromHtml("#1F1F1F");
            colors.TradingIdeasCarouselHoveredForeColor = ColorTranslator.FromHtml("#3EA7DE");
            colors.TradingIdeasCarouselBackColor = ColorTranslator.FromHtml("#FFFFFF");

            // InertButton
            colors.InertButtonBackgroundHoverColor = ColorTranslator.FromHtml("#3EA7DE");

            //Header Status Panel
            colors.HeaderStatusPanel_BackgroundColor = Color.FromArgb(255, 255, 255);

            // ConnectionStatus Control
            colors.ConnectionStatus_ConnectedColor = ColorTranslator.FromHtml("#00A32C");
            colors.ConnectionStatus_DisconnectedColor = ColorTranslator.FromHtml("#FF453A");
            colors.ConnectionStatus_ReconnectingColor = ColorTranslator.FromHtml("#FFB300");

            //Chart Visual Trading            
            colors.ChartVisualTrading_sellBackgroundDefaultColor = ColorTranslator.FromHtml("#FF453A");
            colors.ChartVisualTrading_sellBackgroundActiveColor = ColorTranslator.FromHtml("#901919");
            colors.ChartVisualTrading_buyBackgroundDefaultColor = ColorTranslator.FromHtml("#3EA7DE");
            colors.ChartVisualTrading_buyBackgroundActiveColor = ColorTranslator.FromHtml("#005CFF");

            // Trailing orders use the same active colours as plain orders, plus #4D4D4D for the
            // grey variant.
            colors.ChartVisualTrading_TrailingSellBackgroundActiveColor = ColorTranslator.FromHtml("#901919");
            colors.ChartVisualTrading_TrailingBuyBackgroundActiveColor = ColorTranslator.FromHtml("#005CFF");
            colors.ChartVisualTrading_TrailingGrayBackgroundActiveColor = ColorTranslator.FromHtml("#4D4D4D");

            // Read alpha first, #99969AA1 is 0x99, 153 of 255 (about 60%), over #969AA1. The grey
            // plate is translucent by default and an opaque #4D4D4D when active.
            colors.ChartVisualTrading_grayBackgroundDefaultColor = ColorTranslator.FromHtml("#99969AA1");
            colors.ChartVisualTrading_grayBackgroundActiveColor = ColorTranslator.FromHtml("#4D4D4D");
            // Grey, buy and sell separators are all white.
            colors.ChartVisualTrading_graySeparatorColor = ColorTranslator.FromHtml("#FFFFFF");
            colors.ChartVisualTrading_buySeparatorColor = ColorTranslator.FromHtml("#FFFFFF");
            colors.ChartVisualTrading_sellSeparatorColor = ColorTranslator.FromHtml("#FFFFFF");

            // Linking uses amber #FFB300, #C58A00 on hover, with a white separator.
            colors.ChartVisualTrading_linkingBackgroundDefaultColor = ColorTranslator.FromHtml("#FFB300");
            colors.ChartVisualTrading_linkingBackgroundHoverColor = ColorTranslator.FromHtml("#C58A00");
            colors.ChartVisualTrading_linkingSeparatorColor = ColorTranslator.FromHtml("#FFFFFF");
            // The three-dots active colours repeat the buy and sell active colours, #005CFF and
            // #901919.
            colors.ChartVisualTrading_ThreeDotsBuyBackgroundActiveColor = ColorTranslator.FromHtml("#005CFF");
            colors.ChartVisualTrading_ThreeDotsSellBackgroundActiveColor = ColorTranslator.FromHtml("#901919");

            //Trade Screen Risk Details Panel
            colors.RiskDetailsPanelBackgroundDefaultColor = ColorTranslator.FromHtml("#3EA7DE");
            colors.RiskDetailsPanelBackgroundHoverColor = ColorTranslator.FromHtml("#005CFF");

            // Matrix cell control
            colors.MatrixCellControl_BackgroundColor = ColorTranslator.FromHtml("#C4C4C4");
            colors.MatrixCellControl_ForegroundColor = ColorTranslator.FromHtml("#FFFFFF");
            colors.MatrixCellControl_DetailQuoteDesign_DefaultBackgroundColor = ColorTranslator.FromHtml("#3EA7DE");
            colors.MatrixCellControl_DetailQuoteDesign_HoverBackgroundColor = ColorTranslator.FromHtml("#005CFF");
            colors.MatrixCellControl_DetailQuoteDesign_PressedBackgroundColor = ColorTranslator.FromHtml("#3EA7DE");
            colors.MatrixCellControl_DetailQuoteDesign_DefaultBorderColor = ColorTranslator.FromHtml("#FFFFFF");

            // The add-new cell is white with an accent border that turns #005CFF on hover.
            colors.MatrixCellControl_DetailQuoteDesign_AddNew_DefaultBackground = ColorTranslator.FromHtml("#FFFFFF");
            colors.MatrixCellControl_DetailQuoteDesign_AddNew_DefaultBorderColor = ColorTranslator.FromHtml("#3EA7DE");
            colors.MatrixCellControl_DetailQuoteDesign_AddNew_HoverBorderColor = ColorTranslator.FromHtml("#005CFF");

            // The bottom separator is white.
            colors.MatrixCellControl_SeparatorBottomColor = ColorTranslator.FromHtml("#FFFFFF");

            // An activated buy trailing stop is the brick 153,51,38; a sell one is the blue
            // 58,92,158.
            colors.TrailingStopBuyActivatedColor = Color.FromArgb(153, 51, 38);
            colors.TrailingStopSellActivatedColor = Color.FromArgb(58, 92, 158);

            // The refresh timer's background and pie are #C4C4C4 and accent, darkening to #4D4D4D
            // and #005CFF on hover.
            colors.TimerRefresh_BackgroundColor_Default = ColorTranslator.FromHtml("#C4C4C4");
            colors.TimerRefresh_FillPieColor_Default = ColorTranslator.FromHtml("#3EA7DE");
            colors.TimerRefresh_BackgroundColor_Hover = ColorTranslator.FromHtml("#4D4D4D");
            colors.TimerRefresh_FillPieColor_Hover = ColorTranslator.FromHtml("#005CFF");
            // #00000000 has alpha 0, so the border is fully transparent and draws nothing visible.
            colors.TimerRefresh_BorderColor = ColorTranslator.FromHtml("#00000000");
            // The confirmation screen uses white header, content, label and checkbox text on
            // #4E7CB8.
            colors.ConfirmationScreen_HeaderForegroundColor = ColorTranslator.FromHtml("#FFFFFF");
            colors.ConfirmationScreen_ContentForegroundColor = ColorTranslator.FromHtml("#FFFFFF");
            colors.ConfirmationScreen_LabelForegroundColor = ColorTranslator.FromHtml("#FFFFFF");
            colors.ConfirmationScreen_BackgroundColor = ColorTranslator.FromHtml("#4E7CB8");
            colors.ConfirmationScreen_CheckBoxForegroundColor = ColorTranslator.FromHtml("#FFFFFF");

            // The exit-full-screen button is #2F98EC and darker #055B99 on hover, with white text.
            colors.ExitFullScreen_BackgroundDefaultColor = ColorTranslator.FromHtml("#2F98EC");
            colors.ExitFullScreen_BackgroundHoverColor = ColorTranslator.FromHtml("#055B99");
            colors.ExitFullScreen_ForegroundColor = ColorTranslator.FromHtml("#FFFFFF");

            // The progress bar is dark, 15,21,29, with a green fill 7,84,47 and light grey text.
            colors.ProgressBar_ForegroundColor = Color.FromArgb(176, 191, 182);
            colors.ProgressBar_BackgroundColor = Color.FromArgb(15, 21, 29);
            colors.ProgressBar_FillColor = Color.FromArgb(7, 84, 47);

            // The colour slider is dark, 19,27,38, with a gold fill 234,176,77.
            colors.ColorSlider_BackgroundColor = Color.FromArgb(19, 27, 38);
            colors.ColorSlider_FillColor = Color.FromArgb(234, 176, 77);

            //statistics renderer
            colors.Chart_SM_StatisticsRenderer_BackgroundColor = ColorTranslator.FromHtml("#E000A32C");
            // Pin/unpin hovers in accent and close in red. Description, value and header texts are
            // white.
            colors.Chart_SM_StatisticsRenderer_PinUnpinBackgroundHoverColor = ColorTranslator.FromHtml("#3EA7DE");
            colors.Chart_SM_StatisticsRenderer_CloseBackgroundHoverColor = ColorTranslator.FromHtml("#FF453A");
            colors.Chart_SM_StatisticsRenderer_DescriptionForeColor = ColorTranslator.FromHtml("#FFFFFF");
            colors.Chart_SM_StatisticsRenderer_ValueForeColor = ColorTranslator.FromHtml("#FFFFFF");
            colors.Chart_SM_StatisticsRenderer_HeaderForeColor = ColorTranslator.FromHtml("#FFFFFF");

            // The WPF colours (login screen, onboarding) are set in a method of their own, so that
            // where WPF is absent (Mono) only they stay unset.
            try
            {
                // The when filter catches only FileNotFoundException and TypeLoadException. Any
                // other exception type still leaves this method. The handler is empty, so when it
                // runs, the groups below are still assigned and the object is returned as usual.
                SetMediaColors2(colors);
            }
            catch (System.Exception e) when (e is System.IO.FileNotFoundException || e is System.TypeLoadException)
            {
            }

            //Updater progreesbar
            colors.UpdaterScreenProgressBar_Color = Color.FromArgb(62, 167, 222);
            colors.UpdaterScreenProgressLineEmpty_Color = Color.FromArgb(38, 38, 38);
            colors.UpdaterScreenProgressBackground_Color = Color.FromArgb(0, 0, 0);
            colors.UpdaterScreenText_Color = Color.FromArgb(255, 255, 255);

            // TradingCentral
            colors.TradingCentral_ResistanceColor = Color.FromKnownColor(KnownColor.Red);
            colors.TradingCentral_SupportColor = Color.FromArgb(0, 128, 0);
            colors.TradingCentral_PivotColor = Color.FromArgb(0, 139, 255);
            // Alpha 204 is 80%. The plate is 115 grey behind 80% white text.
            colors.TradingCentral_PlateBackgroundColor = Color.FromArgb(204, 115, 115, 115);
            colors.TradingCentral_PlateForegroundColor = Color.FromArgb(204, 255, 255, 255);

            // ClosePosition
            colors.ClosePosition_Info_BackgroundColor = ColorTranslator.FromHtml("#FFFFFF");

            // Alerts
            colors.AlertScreen_ImportanceMedium_DefaultColor = ColorTranslator.FromHtml("#FFB300");
            colors.AlertScreen_ImportanceMedium_HoverColor = ColorTranslator.FromHtml("#C58A00");
            colors.AlertScreen_ImportanceMedium_DisabledColor = ColorTranslator.FromHtml("#FFDB85");
            colors.AlertScreen_ImportanceLow_DefaultColor = ColorTranslator.FromHtml("#00A32C");
            colors.AlertScreen_ImportanceLow_HoverColor = ColorTranslator.FromHtml("#08571D");
            colors.AlertScreen_ImportanceLow_DisabledColor = ColorTranslator.FromHtml("#85D39A");
            colors.AlertScreen_ImportanceHigh_DefaultColor = ColorTranslator.FromHtml("#FF453A");
            colors.AlertScreen_ImportanceHigh_HoverColor = ColorTranslator.FromHtml("#901919");
            colors.AlertScreen_ImportanceHigh_DisabledColor = ColorTranslator.FromHtml("#FFA6A0");
            // #B3FFB300 read alpha first is 0xB3, 179 of 255 (about 70%), over #FFB300, the
            // hovered colour on the next line. Disabled alerts use an opaque dark #6D5416.
            colors.Chart_AlertReneder_NormalColor = ColorTranslator.FromHtml("#B3FFB300");
            colors.Chart_AlertReneder_HoveredColor = ColorTranslator.FromHtml("#FFB300");
            colors.Chart_AlertReneder_DisabledColor = ColorTranslator.FromHtml("#6D5416");

            // Account details widget
            colors.AccountDetailsWidget_AlertsForegroundCounterColor = ColorTranslator.FromHtml("#FFFFFF");
            colors.AccountDetailsWidget_AlertsBackgroundCounterColor = ColorTranslator.FromHtml("#3EA7DE");
            colors.AccountDetailsWidget_LiveStreamBackgroundColor = ColorTranslator.FromHtml("#121A24");
            colors.AccountDetailsWidget_LiveStreamForegroundDefaultColor = ColorTranslator.FromHtml("#E34234");
            colors.AccountDetailsWidget_LiveStreamForegroundHoverColor = ColorTranslator.FromHtml("#FF0000");

            //Model Card List  
            colors.ModelCardList_BackgroundColor = ColorTranslator.FromHtml("#FFFFFF");
            colors.ModelCardList_AddItemButtonBackgroundDefaultColor = ColorTranslator.FromHtml("#FFFFFF");
            colors.ModelCardList_AddItemButtonBorderDefaultColor = ColorTranslator.FromHtml("#C4C4C4");

            //Model Card            
            colors.ModelCard_BackgroundColor = ColorTranslator.FromHtml("#2A3C53");
            colors.ModelCard_ModelNameForegroudColor = ColorTranslator.FromHtml("#E3E1E2");
            colors.ModelCard_ModelDescriptionBackgroundColor = ColorTranslator.FromHtml("#121A24");
            colors.ModelCard_ModelDescriptionForegroundColor = ColorTranslator.FromHtml("#FFFFFF");
            colors.ModelCard_ModelLastUpdateForegroundColor = ColorTranslator.FromHtml("#8D97A3");
            colors.ModelCard_ModelLastUpdateDateForegroundColor = ColorTranslator.FromHtml("#3EA7DE");

            //Add Metrics Screen
            colors.AddMetricsScreen_BackColor = ColorTranslator.FromHtml("#FFFFFF");
            colors.AddMetricsControl_BackColor = ColorTranslator.FromHtml("#FFFFFF");
            colors.AddMetricsControl_SelectedBackColor = ColorTranslator.FromHtml("#F7F7F7");
            // Metric cards are white with a #C4C4C4 border that turns accent on hover.
            colors.MetricCard_BackgroundColor = ColorTranslator.FromHtml("#FFFFFF");
            colors.MetricCard_BorderDefaultColor = ColorTranslator.FromHtml("#C4C4C4");
            colors.MetricCard_BorderHoverColor = ColorTranslator.FromHtml("#3EA7DE");
            colors.MetricCard_NameBackgroundColor = ColorTranslator.FromHtml("#FFFFFF");

            // Portfolio Management screen
            colors.PortfolioManagementOwnerColumnColor = ColorTranslator.FromHtml("#FFB300");
            colors.PortfolioManagementOrdersPreviewBuyColumnColor = ColorTranslator.FromHtml("#3EA7DE");
            colors.PortfolioManagementOrdersPreviewBuyRowColor = ColorTranslator.FromHtml("#00A32C");
            colors.PortfolioManagementOrdersPreviewSellRowColor = ColorTranslator.FromHtml("#DE3E3E");

            // Position size calculator
            colors.PositionSizeCalculator_BackgroundCheckedHoverColor = ColorTranslator.FromHtml("#005CFF");
            colors.PositionSizeCalculator_BackgroundCheckedColor = ColorTranslator.FromHtml("#3EA7DE");

            // Drawdowns
            colors.DrawdownsMaxValueColor = Color.FromArgb(51, 251, 86, 60);

            // Entitlement progress bar
            colors.EntitlementProgressBarFilledColor = ColorTranslator.FromHtml("#3EA7DE");
            colors.EntitlementProgressBarUnselectedBorderColor = ColorTranslator.FromHtml("#101720");

            // Snapshot panel
            colors.OeSnapshotControlTextBoxForegroundColor = ColorTranslator.FromHtml("#4D4D4D");

            // Snapshot screen
            colors.SnapshotScreenVolumeForegroundColor = ColorTranslator.FromHtml("#1F1F1F");
            colors.SnapshotScreenBidForegroundColor = ColorTranslator.FromHtml("#3EA7DE");
            colors.SnapshotScreenAskForegroundColor = ColorTranslator.FromHtml("#FF453A");
            colors.SnapshotScreenChangeForegroundColor = ColorTranslator.FromHtml("#00A32C");
            colors.SnapshotScreenMainBackgroundColor = ColorTranslator.FromHtml("#FFFFFF");
            // The get-snapshot link follows the blue scale: accent, #005CFF on hover, #A2D5EF when
            // disabled. Delayed data is #4D4D4D.
            colors.SnapshotScreenGetSnapshotForegroundDefault = ColorTranslator.FromHtml("#3EA7DE");
            colors.SnapshotScreenGetSnapshotForegroundHover = ColorTranslator.FromHtml("#005CFF");
            colors.SnapshotScreenGetSnapshotForegroundDisabled = ColorTranslator.FromHtml("#A2D5EF");
            colors.SnapshotScreenDelayedDataForegroundDefault = ColorTranslator.FromHtml("#4D4D4D");

            //Products Catalouge Control
            colors.ProductsCatalougeBackgroundColor = ColorTranslator.FromHtml("#FFFFFF");
            colors.ProductsCatalougeHeaderBackgroundColor = ColorTranslator.FromHtml("#FFFFFF");
            colors.ProductsCategoryForegroundCollapsedColor = ColorTranslator.FromHtml("#1F1F1F");
            colors.ProductsCategoryForegroundExpandedColor = ColorTranslator.FromHtml("#005CFF");
            colors.ProductsCategoryBackgroundDefaultColor = ColorTranslator.FromHtml("#E3E3E3");
            // Hovered categories take the #F1F3F6 fill and an accent border. At rest the border
            // matches the #E3E3E3 fill.
            colors.ProductsCategoryBackgroundHoverColor = ColorTranslator.FromHtml("#F1F3F6");
            colors.ProductsCategoryBorderDefaultColor = ColorTranslator.FromHtml("#E3E3E3");
            colors.ProductsCategoryBorderHoverColor = ColorTranslator.FromHtml("#3EA7DE");

            //Product Card Control
            colors.ProductCardBackgroundDefaultColor = ColorTranslator.FromHtml("#FFFFFF");
            colors.ProductCardBackgroundHoverColor = ColorTranslator.FromHtml("#F1F3F6");
            colors.ProductCardBorderDefaultColor = ColorTranslator.FromHtml("#C4C4C4");
            colors.ProductCardBorderHoverColor = ColorTranslator.FromHtml("#3EA7DE");
            colors.ProductCardDescriptionForegroundColor = ColorTranslator.FromHtml("#1F1F1F");
            colors.ProductCardPriceDescriptionForegroundColor = ColorTranslator.FromHtml("#00A32C");
            // The subscribe button is accent with a matching border, #005CFF on hover and press,
            // with white text in all three states.
            colors.ProductCardSubscribeButtonDefaultBackgroundColor = ColorTranslator.FromHtml("#3EA7DE");
            colors.ProductCardSubscribeButtonHoverBackgroundColor = ColorTranslator.FromHtml("#005CFF");
            colors.ProductCardSubscribeButtonPressedBackgroundColor = ColorTranslator.FromHtml("#005CFF");
            colors.ProductCardSubscribeButtonDefaultBorderColor = ColorTranslator.FromHtml("#3EA7DE");
            colors.ProductCardSubscribeButtonHoverBorderColor = ColorTranslator.FromHtml("#005CFF");
            colors.ProductCardSubscribeButtonPressedBorderColor = ColorTranslator.FromHtml("#005CFF");
            colors.ProductCardSubscribeButtonDefaultForegroundColor = ColorTranslator.FromHtml("#FFFFFF");
            colors.ProductCardSubscribeButtonHoverForegroundColor = ColorTranslator.FromHtml("#FFFFFF");
            colors.ProductCardSubscribeButtonPressedForegroundColor = ColorTranslator.FromHtml("#FFFFFF");
            // The unsubscribe button is grey #C4C4C4 at rest, red on hover and #901919 when
            // pressed, with white text.
            colors.ProductCardUnsubscribeButtonDefaultBackgroundColor = ColorTranslator.FromHtml("#C4C4C4");
            colors.ProductCardUnsubscribeButtonHoverBackgroundColor = ColorTranslator.FromHtml("#FF453A");
            colors.ProductCardUnsubscribeButtonPressedBackgroundColor = ColorTranslator.FromHtml("#901919");
            colors.ProductCardUnsubscribeButtonDefaultBorderColor = ColorTranslator.FromHtml("#C4C4C4");
            colors.ProductCardUnsubscribeButtonHoverBorderColor = ColorTranslator.FromHtml("#FF453A");
            colors.ProductCardUnsubscribeButtonPressedBorderColor = ColorTranslator.FromHtml("#901919");
            colors.ProductCardUnsubscribeButtonDefaultForegroundColor = ColorTranslator.FromHtml("#FFFFFF");
            colors.ProductCardUnsubscribeButtonHoverForegroundColor = ColorTranslator.FromHtml("#FFFFFF");
            colors.ProductCardUnsubscribeButtonPressedForegroundColor = ColorTranslator.FromHtml("#FFFFFF");
            // Cancel-request stays white. Its border and text are accent, #005CFF on hover and
            // press, like the cancel button.
            colors.ProductCardCancelRequestButtonDefaultBackgroundColor = ColorTranslator.FromHtml("#FFFFFF");
            colors.ProductCardCancelRequestButtonHoverBackgroundColor = ColorTranslator.FromHtml("#FFFFFF");
            colors.ProductCardCancelRequestButtonPressedBackColor = ColorTranslator.FromHtml("#FFFFFF");
            colors.ProductCardCancelRequestButtonDefaultBorderColor = ColorTranslator.FromHtml("#3EA7DE");
            colors.ProductCardCancelRequestButtonHoverBorderColor = ColorTranslator.FromHtml("#005CFF");
            colors.ProductCardCancelRequestButtonPressedBorderColor = ColorTranslator.FromHtml("#005CFF");
            colors.ProductCardCancelRequestButtonDefaultForegroundColor = ColorTranslator.FromHtml("#3EA7DE");
            colors.ProductCardCancelRequestButtonHoverForegroundColor = ColorTranslator.FromHtml("#005CFF");
            colors.ProductCardCancelRequestButtonPressedForegroundColor = ColorTranslator.FromHtml("#005CFF");
            // History item states: subscribe #005CFF, approved green, rejected red, cancelled
            // #939393.
            colors.ProductHistoryItemSubscribeForegroundColor = ColorTranslator.FromHtml("#005CFF");
            colors.ProductHistoryItemApprovedForegroundColor = ColorTranslator.FromHtml("#00A32C");
            colors.ProductHistoryItemRejectedForegroundColor = ColorTranslator.FromHtml("#FF453A");
            colors.ProductHistoryItemCancelledForegroundColor = ColorTranslator.FromHtml("#939393");

            // Data Source Control
            colors.DataSourceDefaultTextColor = ColorTranslator.FromHtml("#FFFFFF");
            colors.DataSourceHoveredTextColor = ColorTranslator.FromHtml("#005CFF");
            colors.DataSourceDisabledTextColor = ColorTranslator.FromHtml("#7AFFFFFF");
            // The order-entry variant uses the blue scale for the link, #4D4D4D/#1F1F1F for label
            // and value, and an accent or #C4C4C4 border pen.
            colors.DataSourceOeDefaultTextColor = ColorTranslator.FromHtml("#3EA7DE");
            colors.DataSourceOeHoveredTextColor = ColorTranslator.FromHtml("#005CFF");
            colors.DataSourceOeDisabledTextColor = ColorTranslator.FromHtml("#A2D5EF");
            colors.DataSourceOeLabelTextColor = ColorTranslator.FromHtml("#4D4D4D");
            colors.DataSourceOeValueTextColor = ColorTranslator.FromHtml("#1F1F1F");
            colors.DataSourceOeHoveredBorderPenColor = ColorTranslator.FromHtml("#3EA7DE");
            colors.DataSourceOeDefaultBorderPenColor = ColorTranslator.FromHtml("#C4C4C4");
            colors.DataSourceLabelTextColor = ColorTranslator.FromHtml("#FFFFFF");
            colors.DataSourceValueTextColor = ColorTranslator.FromHtml("#FFFFFF");
            // The expanded control is #98B4D7.
            colors.DataSourceExpandedControlBackgroundColor = ColorTranslator.FromHtml("#98B4D7");
            // Alpha 122 over #2862AC is the same ARGB value as the chart plates and #7A2862AC.
            colors.DataSourceBackGroundColor = Color.FromArgb(122, ColorTranslator.FromHtml("#2862AC"));
            // The trading idea order entry is white, #F1F3F6 when hovered.
            colors.DataSourceTradingIdeaOeBackgroundColor = ColorTranslator.FromHtml("#FFFFFF");
            colors.DataSourceTradingIdeaOeBackgroundHoveredColor = ColorTranslator.FromHtml("#F1F3F6");

            // Sign Screen
            colors.SignScreen_NameLabelForegroundColor = ColorTranslator.FromHtml("#1F1F1F");
            colors.SignScreen_NamePanelBackgroundColor = ColorTranslator.FromHtml("#FFFFFF");
            colors.SignScreen_WebBrowserBackgroundColor = ColorTranslator.FromHtml("#FFFFFF");
            colors.SignScreen_WebBrowserForegroundColor = ColorTranslator.FromHtml("#1F1F1F");

            //Market Consensus Panel            
            colors.MarketConsensusPanel_ProgressBarBackgroundColor = ColorTranslator.FromHtml("#C4C4C4");
            colors.MarketConsensusPanel_ProgressBarLongForegroundColor = ColorTranslator.FromHtml("#00A32C");
            colors.MarketConsensusPanel_ProgressBarShortForegroundColor = ColorTranslator.FromHtml("#FF453A");
            // The filter panel is white. Its text is #1F1F1F, and accent when selected.
            colors.MarketConsensusPanel_FilterPanelBackgroundColor = ColorTranslator.FromHtml("#FFFFFF");
            colors.MarketConsensusPanel_FilterPanelForegroundDefaultColor = ColorTranslator.FromHtml("#1F1F1F");
            colors.MarketConsensusPanel_FilterPanelForegroundSelectedColor = ColorTranslator.FromHtml("#3EA7DE");

            //Advanced Switcher      
            colors.AdvancedSwitcher_CheckedForegroundColor = ColorTranslator.FromHtml("#9298A1");
            colors.AdvancedSwitcher_UncheckedForegroundColor = ColorTranslator.FromHtml("#404C64");

            // IPO Calendar Panel
            colors.IPOCalendarPanel_CalendarRangeLabelForegroundColor = ColorTranslator.FromHtml("#8D97A3");
            colors.IPOCalendarPanel_InfoWindowBackgroundColor = ColorTranslator.FromHtml("#23374C");

            // Heatmap Panel
            colors.HeatmapPanelSectorLevelBackgroundColor = ColorTranslator.FromHtml("#FFFFFF");
            colors.HeatmapPanelSectorLevelFontColor = ColorTranslator.FromHtml("#1F1F1F");

            colors.HeatmapPanelIndustryLevelBackgroundColor = ColorTranslator.FromHtml("#FFFFFF");
            colors.HeatmapPanelIndustryLevelFontColor = ColorTranslator.FromHtml("#1F1F1F");

            colors.HeatmapPanelSymbolLevelFontColor = ColorTranslator.FromHtml("#1F1F1F");

            colors.HeatmapPanelNumberOfDisplayedSymbolsColor = ColorTranslator.FromHtml("#1F1F1F");
            // The decrease colour is the accent blue and the increase colour is the red #FF453A. A
            // selected border is #6495CD.
            colors.HeatmapPanelSymbolDecreaseColor = ColorTranslator.FromHtml("#3EA7DE");
            colors.HeatmapPanelSymbolIncreaseColor = ColorTranslator.FromHtml("#FF453A");
            colors.HeatmapPanelBorderSelectedColor = ColorTranslator.FromHtml("#6495CD");

            // Dividend Calendar Panel
            colors.DividendsClendarPanel_Renderer_DividendsIconDefault = ColorTranslator.FromHtml("#F93501");
            colors.DividendsClendarPanel_Renderer_DividendsIconHover = ColorTranslator.FromHtml("#FFFFFF");
            colors.DividendsClendarPanel_Renderer_Background = ColorTranslator.FromHtml("#F1F3F6");
            colors.DividendsClendarPanel_Renderer_HeaderForeground = ColorTranslator.FromHtml("#00D0FE");
            colors.DividendsClendarPanel_Renderer_ItemForeground = ColorTranslator.FromHtml("#1F1F1F");
            colors.DividendsClendarPanel_Renderer_ItemAmountForeground = ColorTranslator.FromHtml("#FFB300");

            // Instrument Logo
            colors.InstrumentLogoBackgroundColor = ColorTranslator.FromHtml("#7EC8EB");
            colors.InstrumentLogoForegroundColor = ColorTranslator.FromHtml("#E3E3E3");

            // ChartQuantityBar
            colors.ChartQuantityBar_SeparatorColor = ColorTranslator.FromHtml("#FFFFFF");
            colors.ChartQuantityBar_BackgroundColor = ColorTranslator.FromHtml("#98B4D7");


            // GroupPanel
            colors.GroupPanelBorderColor = Color.Empty;
            colors.GroupPanelForegroundColor = ColorTranslator.FromHtml("#1F1F1F");

            //Portfolio Control
            colors.PortfolioControl_TableBorderColor = ColorTranslator.FromHtml("#C4C4C4");
            colors.InformationSeparatorColor = ColorTranslator.FromHtml("#667487");
            colors.BrokerInfoLabelForegroundColor = ColorTranslator.FromHtml("#1F1F1F");

            //Notification
            colors.NotificationPanel_NoData_ForegroundColor = ColorTranslator.FromHtml("#1F1F1F");

            // Notification Carousel Item
            colors.NotificationCarouselItem_Default_ForegroundColor = ColorTranslator.FromHtml("#1F1F1F");
            colors.NotificationCarouselItem_Hover_ForegroundColor = ColorTranslator.FromHtml("#1F1F1F");
            colors.NotificationCarouselItem_Selected_ForegroundColor = ColorTranslator.FromHtml("#3EA7DE");

            // Notification Card
            colors.NotificationCard_TextUnreaded_ForegroundColor = ColorTranslator.FromHtml("#1F1F1F");
            colors.NotificationCard_TextReaded_ForegroundColor = ColorTranslator.FromHtml("#939393");
            colors.NotificationCard_DateTimeUnreaded_ForegroundColor = ColorTranslator.FromHtml("#03A9F4");
            colors.NotificationCard_DateTimeReaded_ForegroundColor = ColorTranslator.FromHtml("#8003A9F4");
            // Card borders are #C4C4C4, accent when selected or hovered. The title is #1F1F1F.
            colors.NotificationCard_BorderColor = ColorTranslator.FromHtml("#C4C4C4");
            colors.NotificationCard_SelectedBorderColor = ColorTranslator.FromHtml("#3EA7DE");
            colors.NotificationCard_HoveredBorderColor = ColorTranslator.FromHtml("#3EA7DE");
            colors.NotificationCard_TextTitle_ForegroundColor = ColorTranslator.FromHtml("#1F1F1F");
            colors.NotificationCarouselItem_Selected_BackgroundColor = ColorTranslator.FromHtml("#E1F1FA");

            // Returns the object built in this call. It holds no reference to any other
            // ThemeColors, so the caller owns it.
            return colors;
        }

        /// <summary>
        /// The WPF colours of the light palette; see CreateDefaultTheme2.
        /// </summary>
        private static void SetMediaColors2(ThemeColors colors)
        {
            // #DEFFFFFF is white with alpha 0xDE (222 of 255, about 87%), so the login background
            // is slightly translucent. The result goes through ToMediaColor before it is stored,
            // as do the next two colours.
            colors.LoginScreen_Background_Color = ColorExtensions.ToMediaColor(ColorTranslator.FromHtml("#DEFFFFFF"));
            // The close button is #1F1F1F at rest and pure red #FF0000 on hover, unlike the
            // #FF453A used for the System.Drawing window close-button hover.
            colors.LoginScreen_CloseButton_DefaultColor = ColorExtensions.ToMediaColor(ColorTranslator.FromHtml("#1F1F1F"));
            colors.LoginScreen_CloseButton_HoverColor = ColorExtensions.ToMediaColor(ColorTranslator.FromHtml("#FF0000"));

            //OnBoarding Screen
            colors.OnBoardingBackDefaultColor = System.Windows.Media.Color.FromArgb(0xB2, 0x1F, 0x24, 0x20);
            // FromRgb sets alpha to 0xFF, so this and the other FromRgb colours are opaque.
            colors.OnBoardingButtonBackDefaultColor = System.Windows.Media.Color.FromRgb(0x4D, 0x5B, 0x78);
            // The button hover and the start button hover on the next lines share #1F2C4E.
            colors.OnBoardingButtonBackHoverColor = System.Windows.Media.Color.FromRgb(0x1F, 0x2C, 0x4E);
            // 0xFF, 0x28, 0x51 is 255,40,81, the same RGB as CodeTextEditor_ButtonCloseHoverColor.
            // That field is a System.Drawing colour and this one a WPF colour, so one value cannot
            // be assigned to the other directly.
            colors.OnBoardingCloseButtonBackHoverColor = System.Windows.Media.Color.FromRgb(0xFF, 0x28, 0x51);
            colors.OnBoardingStartButtonHoverColor = System.Windows.Media.Color.FromRgb(0x1F, 0x2C, 0x4E);
            colors.OnBoardingButtonTextDefaultColor = System.Windows.Media.Color.FromRgb(0xFF, 0xFF, 0xFF);
            // 0x4C is 76 of 255, about 30% white, for inactive paging points.
            colors.OnBoardingPagingPointDefaultColor = System.Windows.Media.Color.FromArgb(0x4C, 0xFF, 0xFF, 0xFF);
            // #FFB300 is the same amber the System.Drawing fields use for badges and alerts. The
            // onboarding text is opaque white.
            colors.OnBoardinHeaderColor = System.Windows.Media.Color.FromRgb(0xFF, 0xB3, 0x00);
            colors.OnBoardinTextColor = System.Windows.Media.Color.FromRgb(0xFF, 0xFF, 0xFF);
        }
    }
}
