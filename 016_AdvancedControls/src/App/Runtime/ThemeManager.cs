/*
 * Builds the dark default palette as one ThemeColors object. CreateDefaultTheme assigns hundreds
 * of System.Drawing colours, property by property, and returns the filled instance; the few
 * properties given WPF colours are filled by SetMediaColors, which it calls partway through. The
 * colours come from three kinds of source: RGB written in decimal or hex through Color.FromArgb,
 * packed 32-bit ARGB integers, and HTML-style strings that ColorTranslator.FromHtml parses at run
 * time. A few named and derived colours are mixed in. Only the order of assignment matters: a
 * derived colour must follow its base, and a property assigned twice keeps the later value.
 */
using System;
using System.Drawing;
using com.TalnoNor.Trading;
using MediaColor = System.Windows.Media.Color;
using ColorHelper = Drawing.ColorExtensions;

namespace App.Runtime
{
    public partial class ThemeManager
    {
        /// <summary>
        /// Static and parameterless, so each call allocates a new ThemeColors, fills it and hands
        /// it back; two callers never share one instance through this method. Nothing outside the
        /// literals and library colours is read, so every call yields the same values. Any property
        /// not assigned here or in SetMediaColors keeps whatever ThemeColors starts with.
        /// </summary>
        static ThemeColors CreateDefaultTheme()
        {
            // Every assignment below targets this one local, and it leaves only through the return
            // at the end. If an assignment throws (an alpha or channel outside 0–255, or a
            // malformed FromHtml string), the exception propagates and no theme comes back. The
            // only exceptions absorbed are the two filtered around SetMediaColors.
            ThemeColors theme = new ThemeColors();

            {
                // DataBar_Text1 and DataBar_Text2 are assigned again next to DataBar_Back further
                // down, with the same values. The later assignment is the one that stands, so
                // changing only these two lines has no effect on the returned theme.
                theme.DataBar_Text1 = Color.FromArgb(0x21, 0x21, 0x21);
                theme.DataBar_Text2 = Color.White;
                // Decimal 42, 60, 83 is hex 0x2A, 0x3C, 0x53 and HTML "#2A3C53". This one panel
                // tone appears in all three spellings across the method, so a search for one
                // spelling misses the rest. Every property from here down to
                // TradingIdeasListControl_MainPanel_BackColor gets it, except
                // NavigationControl_BackColor.
                theme.AdvancedMenuStrip_BackColor = Color.FromArgb(42, 60, 83);
                theme.AdvancedToolStrip_BackColor = Color.FromArgb(42, 60, 83);
                theme.AdvancedToolStrip_OverflowButton_BackColor = Color.FromArgb(42, 60, 83);
                theme.EntitlementProgressBarControl_BackColor = Color.FromArgb(42, 60, 83);
                theme.EntitlementProgressBarControl_ProgressControl_BackColor = Color.FromArgb(42, 60, 83);
                theme.InfoBarToolStrip_BackColor = Color.FromArgb(42, 60, 83);
                theme.InfoBarToolStrip_GradientColor = Color.FromArgb(42, 60, 83);
                theme.OptionTraderClassicControl_AtmStrikeCellColor = Color.FromArgb(42, 60, 83);
                theme.OptionTraderClassicControl_StrikeCellColor = Color.FromArgb(42, 60, 83);
                theme.ReportSelector_BorderPanel_BackColor = Color.FromArgb(42, 60, 83);
                theme.ReportSelector_BorderPanel_SeparatorTopColor = Color.FromArgb(42, 60, 83);
                theme.ReportSelector_BorderPanel_SeparatorBottomColor = Color.FromArgb(42, 60, 83);
                theme.ScalperControl_TooltipError_BackColor = Color.FromArgb(42, 60, 83);
                // FromHtml with six hex digits gives an opaque colour. "#121A24" is 18, 26, 36,
                // the same value that TableRowBackColor writes in decimal and
                // TableAlternativeBackgroundColor writes in hex.
                theme.NavigationControl_BackColor = ColorTranslator.FromHtml("#121A24");
                theme.NewDictionaryPanel_ContentTree_BackColor = Color.FromArgb(42, 60, 83);
                theme.ObbemexTraderForm_BackColor = Color.FromArgb(42, 60, 83);
                theme.ObbemexTraderForm_StatusPanel_BackColor = Color.FromArgb(42, 60, 83);
                theme.ModifyScreenAdvanced_BackColor= Color.FromArgb(42, 60, 83);
                theme.NewNetTrader_BottomWindowPanel_BackColor= Color.FromArgb(42, 60, 83);
                theme.NewNetTrader_ToolStripContainer_TopToolStripPanel_BackColor= Color.FromArgb(42, 60, 83);
                theme.NewNetTrader_ToolStripContainer_ContentPanel_BackColor= Color.FromArgb(42, 60, 83);
                theme.NewNetTrader_ToolStripContainer_BottomToolStripPanel_BackColor= Color.FromArgb(42, 60, 83);
                theme.NewNetTrader_ToolStripContainer_RightToolStripPanel_BackColor= Color.FromArgb(42, 60, 83);
                theme.NewNetTrader_ToolStripContainer_LeftToolStripPanel_BackColor= Color.FromArgb(42, 60, 83);
                theme.TradingIdeasListControl_BackColor= Color.FromArgb(42, 60, 83);
                theme.TradingIdeasListControl_MainPanel_BackColor= Color.FromArgb(42, 60, 83);

                // The three-argument FromArgb always gives alpha 255. Each channel must lie in
                // 0–255, or the call throws ArgumentException and aborts the whole theme.
                theme.ObbemexTraderForm_StatusPanel_BottomBorderDescription_OuterColor = Color.FromArgb(71, 71, 71);
                // 16, 23, 32 is the darkest base tone, written elsewhere as 0x10, 0x17, 0x20 and
                // as "#101720". It backs the main form, the chart background, the app background
                // and many borders and separators, so changing it here alone leaves those other
                // spellings untouched.
                theme.PanelSettingsScreenBackColor = Color.FromArgb(16, 23, 32);
                theme.ObbemexTraderForm_BorderDescription_OuterColor = Color.FromArgb(16, 23, 32);
                theme.MainFormBase_BackgroundColor = Color.FromArgb(16, 23, 32);
                theme.MainFormBase_BorderSecription_OuterColor = Color.FromArgb(16, 23, 32);
                // The caption panel uses the panel tone rather than the darker base that the form
                // background and border use, so the caption reads as a lighter strip above the
                // form.
                theme.MainFormBase_CaptionPanel_BackColor = Color.FromArgb(42, 60, 83);
                theme.AccountItem_SeparatorColor = Color.FromArgb(16, 23, 32);
                // 153 is 0x99. The same grey is written as 0x99 for AppWindow_MenuTextColor and
                // Scalper_Info_TextLabelColor, and as decimal again for
                // UnlockTradingScreen_ForegroundColor.
                theme.AboutScreenInfoForegroundColor = Color.FromArgb(153, 153, 153);
                // An eight-digit FromHtml string is read as alpha first, then red, green and blue.
                // "#7A2862AC" is alpha 0x7A (122 of 255, about 48 % opaque) over 0x28, 0x62, 0xAC,
                // and that RGB is the opaque ConfirmationScreen_BackgroundColor further down.
                theme.AboutScreenInfoBackgroundColor = ColorTranslator.FromHtml("#7A2862AC");
                // "#7F000000" is black at alpha 127, about half opaque, so the content behind the
                // unlock screen stays dimly visible. SetMediaColors passes the same string to
                // LoginScreen_Background_Color after converting it to a WPF colour.
                theme.UnlockTradingScreen_BackgroundColor = ColorTranslator.FromHtml("#7F000000");
                // 98, 183, 255 is 0x62, 0xB7, 0xFF, the light accent blue. It is reused for the
                // login border, labels, links, the focused market-depth item, chart plates and the
                // editing-cell border, sometimes in hex and sometimes in decimal.
                theme.UnlockTradingScreen_BorderColor = Color.FromArgb(98, 183, 255);
                theme.UnlockTradingScreen_ForegroundColor = Color.FromArgb(153, 153, 153);
                // 235, 93, 75 is 0xEB, 0x5D, 0x4B, the value Input_Border_Error_Color writes in
                // hex. The label and the input border therefore show errors in one red.
                theme.UnlockTradingScreen_ErrorLabel_ForeColor = Color.FromArgb(235, 93, 75);

                // 0xE3 is 227. The light text colour 227, 227, 227 (also "#E3E3E3") is the
                // standard foreground throughout. Default and hover foregrounds are equal here, so
                // a hovered drop-down item differs only by the background change two lines down.
                theme.AdvancedSymbolLookupNew_DropDownItem_ForegroundDefaultColor = Color.FromArgb(0xe3, 0xe3, 0xe3);
                theme.AdvancedSymbolLookupNew_DropDownItem_ForegroundHoverColor = Color.FromArgb(0xe3, 0xe3, 0xe3);
                // 0x1A, 0x25, 0x35 is also DropdownMenu_BackgroundColor and
                // AdvancedCombobox_PopupMenu_BackgroundColor, so the symbol lookup list, menus and
                // combo popups share one dark surface.
                theme.AdvancedSymbolLookupNew_DropDownItem_BackColor = Color.FromArgb(0x1a, 0x25, 0x35);
                // 0x40, 0x4C, 0x64 is "#404C64". It recurs as the numeric-button default, the
                // selected tree node, the disabled radio border and the logged account colour, so
                // it serves as a general raised or selected surface.
                theme.AdvancedSymbolLookupNew_DropDownItem_Hover_BackColor = Color.FromArgb(0x40, 0x4c, 0x64);
                // Color.Empty is not the same as Color.Transparent. Empty reports IsEmpty true and
                // has no name, so code that tests IsEmpty can treat it as "not set". Transparent
                // is a named colour with alpha 0 and IsEmpty false. The same distinction applies
                // to every Color.Empty assignment below.
                theme.AdvancedSymbolLookupNew_DropDownItem_BorderHoverColor = Color.Empty;
                // "#828F9D" is reused for the tree node exchange text, the snapshot text box and
                // the product category labels, so exchange names look alike across those views.
                theme.AdvancedSymbolLookupNew_DescriptionForegroundColor= ColorTranslator.FromHtml("#818181");
                theme.AdvancedSymbolLookupNew_ExchangeForegroundColor = ColorTranslator.FromHtml("#828F9D");

                // All three toolstrip text states are the same light grey. Only the active item
                // text below switches to the accent, so an active drop-down item is not set apart
                // by text colour.
                theme.AdvancedToolStrip_Item_TextColor = Color.FromArgb(0xe3, 0xe3, 0xe3);
                theme.AdvancedToolStrip_DropDownItem_TextColor = Color.FromArgb(0xe3, 0xe3, 0xe3);
                theme.AdvancedToolStrip_DropDownItem_ActiveTextColor = Color.FromArgb(0xe3, 0xe3, 0xe3);
                // 0x3D, 0x9C, 0xE4 is 61, 156, 228 ("#3D9CE4"). It is a second accent, a few steps
                // from 62, 167, 222 ("#3EA7DE"), and both appear many times. Check which of the
                // two a line uses before retuning one of them, because they are not
                // interchangeable literals.
                theme.AdvancedColorDialog_Pen_HoverColor = Color.FromArgb(0x3d, 0x9c, 0xe4);
                // 0x3E, 0xA7, 0xDE is 62, 167, 222 ("#3EA7DE"), the hover and active accent that
                // toolbar buttons, table-settings hover and several "hovered" text colours share.
                theme.AdvancedToolStrip_ActiveItem_TextColor = Color.FromArgb(0x3e, 0xa7, 0xde);

                theme.ExternalTradingToolsScreen_LinkItem_ForeColor = Color.FromArgb(0x3e, 0xa7, 0xde);
                // 0x10, 0x17, 0x20 is the darkest base tone again, in hex.
                theme.RegistrationScreen_Panel_BottomBorderDescription_InnerColor = Color.FromArgb(0x10, 0x17, 0x20);

                // 0x61, 0x6D, 0x7B is "#616D7B", which Tab_text_default and Tab_text_hovered also
                // use. Panel headers, tooltip headers and inactive tabs therefore share one muted
                // text colour.
                theme.ScalperControl_TooltipError_HeaderTextColor = Color.FromArgb(0x61, 0x6d, 0x7b);
                theme.ApplcationPanelNew_HeaderTextColor = Color.FromArgb(0x61, 0x6d, 0x7b);
                theme.AdvancedToolTipInfo_Label_HeaderTextColor = Color.FromArgb(0x61, 0x6d, 0x7b);
                // The tooltip main text is left as Color.Empty while its header gets a real
                // colour, so whatever reads this property receives an IsEmpty value rather than a
                // visible colour.
                theme.AdvancedToolTipInfo_Label_MainTextColor = Color.Empty;

                // "#101720" is 16, 23, 32. "#8D97A3" is 141, 151, 163, the grey used for active
                // panel headers, active window headers and table header text, so the detail quote
                // names and values blend with those headers.
                theme.DetailQuoteDesign_BackColor = ColorTranslator.FromHtml("#101720");
                theme.DetailQuoteDesign_ItemName_ForeColor = ColorTranslator.FromHtml("#8D97A3");
                theme.DetailQuoteDesign_ItemValue_ForeColor = ColorTranslator.FromHtml("#8D97A3");

                // 0x8D, 0x97, 0xA3 is the "#8D97A3" of the two lines above, in hex.
                theme.ApplicationPanelNew_ActiveHeaderTextColor = Color.FromArgb(0x8d, 0x97, 0xa3);//custom
                // "#78101720" is alpha 0x78 (120 of 255, about 47 %) over the 16, 23, 32 base, so
                // the drag window is a translucent shadow of the app background.
                theme.AccountDetailsWidgetDragWindow_BackgroundColor = ColorTranslator.FromHtml("#78101720");
                // "#70A7E6" is 112, 167, 230, the same focus blue as Window_ActiveBorderColor,
                // Window_BorderFocused, Input_Border_Active_Color and the drop-down menu border.
                theme.AccountDetailsWidgetDragWindow_BorderColor = ColorTranslator.FromHtml("#70A7E6");
                // Hover background and hover border are equal, so the border does not stand out
                // from the fill on hover. The button pair below does the same in a darker tone.
                theme.AccountDetailsWidget_HoverBackColor = ColorTranslator.FromHtml("#3F4B64");
                theme.AccountDetailsWidget_HoverBorderColor = ColorTranslator.FromHtml("#3F4B64");
                theme.AccountDetailsWidget_ButtonHoverBackColor = ColorTranslator.FromHtml("#233144");
                theme.AccountDetailsWidget_ButtonHoverBorderColor = ColorTranslator.FromHtml("#233144");
                theme.AccountDetailsWidget_ItemForegroundColor = ColorTranslator.FromHtml("#E3E3E3");
                // Default-row and selected-row foregrounds of the selected item are equal, so row
                // selection does not change the text colour of that item.
                theme.AccountDetailsWidget_SelectedItem_DefaultRow_ForegroundColor = ColorTranslator.FromHtml("#62B6FF");
                theme.AccountDetailsWidget_SelectedItem_SelectedRow_ForegroundColor = ColorTranslator.FromHtml("#62B6FF");

                // The strike-table row background is the panel tone, like the ATM and plain strike
                // cells set near the top of the method.
                theme.OptionTraderClassicControl_TableStrikes_RowBackColor = Color.FromArgb(42, 60, 83);
                // 112, 167, 230 is the focus blue "#70A7E6" written in decimal. The separately
                // named DragFormBackColor set later has a different value.
                theme.DragForm_BackColor = Color.FromArgb(112, 167, 230);
                // 194, 26, 45 is "#C21A2D". It is the close-button hover red also used for window
                // header close buttons, the chart statistics renderer close button and, through
                // SetMediaColors, the onboarding close button.
                theme.CodeTextEditor_ButtonCloseHoverColor = Color.FromArgb(194, 26, 45);
                // Border (hex) and separator (decimal) are the same colour, and the
                // HighLowListPanel pair below repeats them. On either panel a separator is
                // indistinguishable from the border.
                theme.GainersLosersPanel_PanelBorderColor = Color.FromArgb(0x10, 0x17, 0x20);
                theme.GainersLosersPanel_PanelSeparatorColor = Color.FromArgb(16, 23, 32);//custom
                theme.HighLowListPanel_PanelBorderColor = Color.FromArgb(0x10, 0x17, 0x20);
                theme.HighLowListPanel_PanelSeparatorColor = Color.FromArgb(16, 23, 32);//custom

                // Default and active text-box borders are equal and hover is darker, so focus does
                // not change the border. The Input_Border_* set below differs here: its active
                // border is the focus blue.
                theme.TextBox_Border_Default_Color = Color.FromArgb(0x2c, 0x33, 0x47);
                // 0x17, 0x1C, 0x2B is "#171C2B", the NumericButton hover border as well, so
                // numeric buttons and text boxes darken their borders alike on hover.
                theme.TextBox_Border_Hover_Color =  Color.FromArgb(0x17, 0x1c, 0x2b);
                theme.TextBox_Border_Active_Color = Color.FromArgb(0x2c, 0x33, 0x47);

                // Outer (hex) and inner (decimal) border colours are both the panel tone, so the
                // double border reads as one band.
                theme.MamManagerCtrl_PanelOE_BorderDescription_OuterColor = Color.FromArgb(0x2a, 0x3c, 0x53);
                theme.MamManagerCtrl_PanelOE_BorderDescription_InnerColor = Color.FromArgb(42, 60, 83);//custom

                theme.LabelCustomForeColor = Color.FromArgb(98, 183, 255);
                // 80, 80, 80 is also Editor_HighLightBackColor and Chart_DaySeparateColor.
                theme.CodeTextEditor_CaretReferenceHighlight_BackColor = Color.FromArgb(80, 80, 80);



                // The selected group row keeps the standard light text, and the screen background
                // is the panel tone in hex.
                theme.PropertySetupScreen_GroupsTable_SelectedForeColor = Color.FromArgb(0xe3, 0xe3, 0xe3);
                theme.PropertySetupScreen_BackColor = Color.FromArgb(0x2a, 0x3c, 0x53);

                // 0xE4, 0xE2, 0xE2 is "#E4E2E2" (228, 226, 226), the near-white used by most
                // button text. TextBox_Foreground_WaterMark_Color further down is derived from it.
                theme.NewsItem_QuickTableRow_Readed_ForeColor = Color.FromArgb(0xe4, 0xe2, 0xe2);
                // 122, 130, 148 is "#7A8294", the disabled foreground of the Standard,
                // CancelButton and NumericButton styles.
                theme.MamAccountMrg_QuickTableRow_Disabled_ForeColor = Color.FromArgb(122, 130, 148);

                // 62, 167, 222 is the "#3EA7DE" accent written in decimal.
                theme.CodeTextEditor_ButtonBackColor = Color.FromArgb(62, 167, 222);
                // "#1C2333" is also the HeatmapToolbarButton default background and border and the
                // products tab background, so those buttons blend into this toolbar when idle.
                theme.HeatmapPanel_ToolbarPanel_BackColor = ColorTranslator.FromHtml("#1C2333");
                // "#5CB5EF" recurs as the selected products-tab text and the selected notification
                // carousel item text.
                theme.HeatmapPanel_NavigationControl_HoveredBackColor = ColorTranslator.FromHtml("#1E2B3B");
                theme.HeatmapPanel_NavigationControl_HoveredForegroundColor = ColorTranslator.FromHtml("#5CB5EF");

                // The toolstrip border and the chart order-entry separator both take the darkest
                // base in hex.
                theme.AdvancedToolStrip_BorderColor = Color.FromArgb(0x10, 0x17, 0x20);
                theme.AdvancedChartOE_SeparatorTopColor = Color.FromArgb(0x10, 0x17, 0x20);

                // 32, 38, 51 is 0x20, 0x26, 0x33, the TableGridColor value.
                theme.TimeSelector_Scale_BackColor = Color.FromArgb(32, 38, 51);

                //app window
                theme.AppWindow_BackgroundColor = Color.FromArgb(0x2a, 0x3c, 0x53);
                // App window and Window share the same background, dark border and header colours
                // below, so changing one set without the other makes the two window kinds look
                // different.
                theme.AppWindow_DarkBorderColor = Color.FromArgb(0x10, 0x17, 0x20);
                // 0x99 is 153, the same grey as the about and unlock screen foregrounds.
                theme.AppWindow_MenuTextColor = Color.FromArgb(0x99, 0x99, 0x99);
                // 0x77 is 119. The same grey is used for the scalper size text and, in decimal,
                // for the notify window background.
                theme.AdvancedTabStrip_ForeColor= Color.FromArgb(0x77, 0x77, 0x77);
                // The "more action" background is the panel tone, so the button blends into the
                // window background.
                theme.AppWindow_MoreActionBackColor = Color.FromArgb(42, 60, 83);

                //AdvancedMenuStrip
                theme.DropdownMenu_BackgroundColor = Color.FromArgb(0x1a, 0x25, 0x35); //26 37 53
                // 112, 167, 230 is the focus blue. Drop-down menus, combo popups and focused
                // windows share this border.
                theme.DropdownMenu_BorderColor = Color.FromArgb(0x70, 0xa7, 0xe6);//112 167 230
                theme.DropdownMenu_TextColor = Color.FromArgb(0xe3, 0xe3, 0xe3); //227 227 227
                theme.DropdownMenu_ActiveTextColor = Color.FromArgb(0xe3, 0xe3, 0xe3);//227 227 227
                // Drop-down items fill the active row with "#3D9CE4". The main menu's active item
                // keeps the drop-down background and changes only its text to "#3EA7DE", so the
                // top-level menu shows activity by text colour alone.
                theme.DropdownMenu_ActiveItemBackColor = Color.FromArgb(0x3d, 0x9c, 0xe4); //61 156 228
                theme.DropdownMenu_MainMenuActiveItemForeColor = Color.FromArgb(0x3e, 0xa7, 0xde); //62 167 222
                theme.DropdownMenu_MainMenuActiveItemBackColor = Color.FromArgb(0x1a, 0x25, 0x35);//26 37 53
                // 49, 62, 78 appears only here.
                theme.DropdownMenu_SplitterTopColor = Color.FromArgb(49, 62, 78);//custom

                //Window
                theme.Window_BackgroundColor = Color.FromArgb(0x2a, 0x3c, 0x53);
                // The dark border and the default border are both the darkest base, so an
                // unfocused window shows no difference between the two.
                theme.Window_DarkBorderColor = Color.FromArgb(0x10, 0x17, 0x20);
                theme.Window_BorderDefault = Color.FromArgb(0x10, 0x17, 0x20);
                // Active header text is the "#8D97A3" grey, the same as
                // ApplicationPanelNew_ActiveHeaderTextColor.
                theme.Window_ActiveHeaderTextColor = Color.FromArgb(0x8d, 0x97, 0xa3);
                // The active border is the focus blue, the same as the focused border set a few
                // lines down.
                theme.Window_ActiveBorderColor = Color.FromArgb(0x70, 0xa7, 0xe6);
                // The confirm area matches the window background, while the info area takes the
                // darkest base.
                theme.Window_ConfirmAreaBackgroundColor = Color.FromArgb(0x2a, 0x3c, 0x53);
                theme.Window_InfoAreaColor = Color.FromArgb(0x10, 0x17, 0x20);
                // All four separators equal the window background 42, 60, 83, so they blend in
                // until the background or a separator is changed on its own.
                theme.Window_SeparatorTopColor = Color.FromArgb(42, 60, 83);//custom
                theme.Window_SeparatorBottomColor = Color.FromArgb(42, 60, 83); //custom
                theme.Window_SeparatorConfirmTopColor = Color.FromArgb(42, 60, 83);//custom
                theme.Window_SeparatorConfirmBottomColor = Color.FromArgb(42, 60, 83);//custom

                // Window_BorderFocusedOpacity03, the next line, reads this property, so this line
                // must stay before it.
                theme.Window_BorderFocused = Color.FromArgb(0x70, 0xa7, 0xe6);
                // Keeps the red, green and blue of Window_BorderFocused (112, 167, 230) and
                // replaces only the alpha, with 140 (about 55 % of 255). If the line moved above
                // the assignment it reads, it would pick up whatever value ThemeColors holds
                // before that assignment.
                theme.Window_BorderFocusedOpacity03 = Color.FromArgb(140, theme.Window_BorderFocused);
                // Ordinary header buttons hover in the "#3EA7DE" accent, while the close button
                // hovers in the "#C21A2D" red on the next line.
                theme.Window_HeaderButtonHoverStateBackgroundColor = Color.FromArgb(0x3e, 0xa7, 0xde);
                theme.Window_HeaderCloseButtonHoverStateBackgroundColor = Color.FromArgb(0xc2, 0x1a, 0x2d);

                // Numerics
                theme.AdvancedNumeric_BackgroundDisabledColor = Color.FromArgb(48, 57, 75);
                // 0x78, 0x7D, 0x87 is 120, 125, 135, the TextBox_ForeGround_Disabled_Color and
                // AdvancedCombobox_ForegroundDisabledColor value, so disabled text matches across
                // numeric fields, text boxes and combos. The disabled background just above, 48,
                // 57, 75, is "#30394B".
                theme.AdvancedNumeric_ForegroundDisabledColor = Color.FromArgb(0x78, 0x7d, 0x87);

                //Application
                theme.App_DockedActiveTab = Color.FromArgb(42, 60, 83); //0x2a, 0x3c, 0x53
                // Active and active-focused docked tabs are equal, so focus does not change an
                // active docked tab's colour.
                theme.App_DockedActiveTabFocused = Color.FromArgb(42, 60, 83);//0x2a, 0x3c, 0x53
                // 32, 46, 64 is "#202E40", the default item colour of the workspace, standard and
                // dynamic-property tabs.
                theme.App_DockedTab = Color.FromArgb(32, 46, 64); //0x20, 0x2E, 0x40
                // 47, 68, 96 is "#2F4460", the hover colour of the standard and dynamic-property
                // tabs.
                theme.App_DockedTabHovered = Color.FromArgb(47, 68, 96);//custom
                // The app background is the darkest base, the same as the chart and the main form.
                theme.App_BackgroundColor = Color.FromArgb(0x10, 0x17, 0x20);
                // 27, 31, 42 appears only here, so workspace forms sit slightly apart from the app
                // background.
                theme.App_WorkspaceForm_BackgroundColor = Color.FromArgb(27, 31, 42);

                // The scroll track is the darkest base. The thumb is 0x39, 0x4A, 0x69 and
                // brightens to 54, 85, 141 on hover.
                theme.scrollbackgroundColor = Color.FromArgb(0x10, 0x17, 0x20);
                theme.scrollThumbColor = Color.FromArgb(0x39, 0x4a, 0x69);
                theme.scrollThumbHoverColor = Color.FromArgb(54, 85, 141);
                theme.AdvancedComboBox_EnabledButton_TextColor = Color.FromArgb(200, 200, 200); //custom
                // Tooltip header shadows, link shadows, label shadows and content shadows are all
                // opaque black.
                theme.AdvancedToolTipInfo_Header_TextShadowColor = Color.FromArgb(0, 0, 0);
                // The content background is the darkest base again.
                theme.ContentBackGroundColor = Color.FromArgb(0x10, 0x17, 0x20);

                // 0x09, 0x44, 0x64 appears only here. The two text lines after it repeat the
                // values assigned at the top of the method.
                theme.DataBar_Back = Color.FromArgb(0x09, 0x44, 0x64);
                theme.DataBar_Text1 = Color.FromArgb(0x21, 0x21, 0x21);
                theme.DataBar_Text2 = Color.White;

                //Inputs
                theme.Input_Border_Color = Color.FromArgb(0x2c, 0x33, 0x47);
                // Default and hover input borders equal the TextBox_Border_* pair above, but the
                // active border here is the focus blue.
                theme.Input_Border_Hover_Color = Color.FromArgb(0x17, 0x1c, 0x2b);
                theme.Input_Border_Active_Color = Color.FromArgb(0x70, 0xa7, 0xe6);
                // 0x29, 0x30, 0x41 is "#293041", the disabled border shared with check boxes and
                // numeric buttons.
                theme.Input_Border_Disabled_Color = Color.FromArgb(0x29, 0x30, 0x41);
                // Error red and OK green are the only validation-state colours in this group.
                theme.Input_Border_Error_Color = Color.FromArgb(0xeb, 0x5d, 0x4b);
                theme.Input_Border_Ok_Color = Color.FromArgb(0x77, 0xbc, 0x00);

                // All four alternative background states are 4, 27, 38 ("#041B26"), the value that
                // every alternative check-box background below also uses. In the alternative style
                // only the border changes with state.
                theme.Input_Alternative_BackGround_Color = Color.FromArgb(4, 27, 38);
                theme.Input_Alternative_BackGround_Hover_Color = Color.FromArgb(4, 27, 38);
                theme.Input_Alternative_BackGround_Active_Color = Color.FromArgb(4, 27, 38);
                theme.Input_Alternative_BackGround_Disabled_Color = Color.FromArgb(4, 27, 38);

                // All alternative foreground states and the watermark are 0xAF, 0xC8, 0xDB, so in
                // this style a watermark has the same colour as typed text.
                theme.Input_Alternative_ForeGround_Color = Color.FromArgb(0xAF, 0xC8, 0xDB);
                theme.Input_Alternative_ForeGround_Hover_Color = Color.FromArgb(0xAF, 0xC8, 0xDB);
                theme.Input_Alternative_ForeGround_Active_Color = Color.FromArgb(0xAF, 0xC8, 0xDB);
                theme.Input_Alternative_ForeGround_Disabled_Color = Color.FromArgb(0xAF, 0xC8, 0xDB);
                theme.Input_Alternative_WaterMark_Font_Color = Color.FromArgb(0xAF, 0xC8, 0xDB);

                // The alternative default and disabled borders equal the alternative foreground.
                // Hover and active switch to the "#3EA7DE" accent.
                theme.Input_Alternative_Border_Color = Color.FromArgb(0xAF, 0xC8, 0xDB);
                theme.Input_Alternative_Border_Hover_Color = Color.FromArgb(0x3E, 0xA7, 0xDE);
                theme.Input_Alternative_Border_Active_Color = Color.FromArgb(0x3E, 0xA7, 0xDE);
                theme.Input_Alternative_Border_Disabled_Color = Color.FromArgb(0xAF, 0xC8, 0xDB);

                theme.InfoIcon_ForegroundColor = Color.FromArgb(0xe3, 0xe3, 0xe3);
                // 0x3F, 0x4B, 0x64 is "#3F4B64", the same as TableSelectionBackColor and
                // AccountDetailsWidget_HoverBackColor.
                theme.TextBox_BackGround_Color = Color.FromArgb(0x3f, 0x4b, 0x64);
                // Hover and active backgrounds are both 0x1D, 0x2E, 0x48 ("#1D2E48"), the same as
                // the NumericButton hover background and MonthCalendar_Rect.
                theme.TextBox_BackGround_Hover_Color = Color.FromArgb(0x1d, 0x2e, 0x48);
                theme.TextBox_BackGround_Active_Color = Color.FromArgb(0x1d, 0x2e, 0x48);
                // 0x30, 0x39, 0x4B is the "#30394B" disabled tone used by toolbar buttons.
                theme.TextBox_BackGround_Disabled_Color = Color.FromArgb(0x30, 0x39, 0x4b);
                theme.TextBox_ForeGround_Color = Color.FromArgb(0xe3, 0xe3, 0xe3);
                theme.TextBox_ForeGround_Hover_Color = Color.FromArgb(0xe3, 0xe3, 0xe3);
                theme.TextBox_ForeGround_Active_Color = Color.FromArgb(0xe3, 0xe3, 0xe3);
                theme.TextBox_ForeGround_Disabled_Color = Color.FromArgb(120, 125, 135);
                // Color.FromArgb(alpha, baseColor) keeps the base RGB, here 228, 226, 226, and
                // sets alpha to 126 (about 49 %). The watermark therefore shows as roughly
                // half-strength text, blended with whatever background lies under it.
                theme.TextBox_Foreground_WaterMark_Color = Color.FromArgb(126, Color.FromArgb(0xe4, 0xe2, 0xe2));

                ////Docking
                theme.Docking_BackgroundColor = Color.FromArgb(0x46, 0x46, 0x46);
                // 98, 183, 255 is the light accent, so an active docking target matches link and
                // label accents. The docking text two lines below is black.
                theme.DockingActive_BackgroundColor = Color.FromArgb(98, 183, 255);
                theme.DockingTextColor = Color.FromArgb(0x00, 0x00, 0x00);


                // LoginScreen
                theme.LoginScreen_Border_Color = Color.FromArgb(98, 183, 255);
                ///Market depth
                theme.MarketDepth_Layer0_Bids_BackColor = Color.FromArgb(31, 143, 231);
                // The five bid layers darken step by step from layer 0: red 31, 29, 25, 23, 19;
                // green 143, 133, 121, 103, 85; blue 231, 215, 198, 167, 137. Keep the order when
                // retuning, so that each layer stays darker than the one before.
                theme.MarketDepth_Layer1_Bids_BackColor = Color.FromArgb(29, 133, 215);
                theme.MarketDepth_Layer2_Bids_BackColor = Color.FromArgb(25, 121, 198);
                theme.MarketDepth_Layer3_Bids_BackColor = Color.FromArgb(23, 103, 167);
                theme.MarketDepth_Layer4_Bids_BackColor = Color.FromArgb(19, 85, 137);

                // Offer layers darken in the same way, red 190, 177, 154, 136, 122, with green and
                // blue equal within each layer. Layer 0, 190, 70, 70, is also
                // MostSaturatedAskBackColor, TS_ValueDownForeColor and TickLevel2_AskNewColor.
                theme.MarketDepth_Layer0_Offers_BackColor = Color.FromArgb(190, 70, 70);
                theme.MarketDepth_Layer1_Offers_BackColor = Color.FromArgb(177, 63, 63);
                theme.MarketDepth_Layer2_Offers_BackColor = Color.FromArgb(154, 54, 54);
                theme.MarketDepth_Layer3_Offers_BackColor = Color.FromArgb(136, 48, 48);
                theme.MarketDepth_Layer4_Offers_BackColor = Color.FromArgb(122, 41, 41);

                // Every bid and offer layer uses white text, so a change of text contrast per
                // layer means editing all ten lines.
                theme.MarketDepth_Layer0_Bids_ForeColor = Color.FromArgb(0xff, 0xff, 0xff);
                theme.MarketDepth_Layer1_Bids_ForeColor = Color.FromArgb(0xff, 0xff, 0xff);
                theme.MarketDepth_Layer2_Bids_ForeColor = Color.FromArgb(0xff, 0xff, 0xff);
                theme.MarketDepth_Layer3_Bids_ForeColor = Color.FromArgb(0xff, 0xff, 0xff);
                theme.MarketDepth_Layer4_Bids_ForeColor = Color.FromArgb(0xff, 0xff, 0xff);

                theme.MarketDepth_Layer0_Offers_ForeColor = Color.FromArgb(0xff, 0xff, 0xff);
                theme.MarketDepth_Layer1_Offers_ForeColor = Color.FromArgb(0xff, 0xff, 0xff);
                theme.MarketDepth_Layer2_Offers_ForeColor = Color.FromArgb(0xff, 0xff, 0xff);
                theme.MarketDepth_Layer3_Offers_ForeColor = Color.FromArgb(0xff, 0xff, 0xff);
                theme.MarketDepth_Layer4_Offers_ForeColor = Color.FromArgb(0xff, 0xff, 0xff);


                // Most saturated ask and bid backgrounds are the layer 0 offer and bid colours,
                // with 0xD0 (208) grey text.
                theme.MostSaturatedAskForeColor = Color.FromArgb(0xd0, 0xd0, 0xd0);
                theme.MostSaturatedAskBackColor = Color.FromArgb(190, 70, 70);

                theme.MostSaturatedBidForeColor = Color.FromArgb(0xd0, 0xd0, 0xd0);
                theme.MostSaturatedBidBackColor = Color.FromArgb(31, 143, 231);

                // A highlighted new order uses the same blue as bid layer 0 and the most saturated
                // bid.
                theme.HighLightNewOrderBackColor = Color.FromArgb(31, 143, 231);
                theme.HighLightNewOrderForeColor = Color.FromArgb(0xd0, 0xd0, 0xd0);

                // 38, 44, 59 is 0x26, 0x2C, 0x3B, the TableBackcolor and TS_TableBackColor value.
                // QuickTable_DisableTableColor is the same RGB at alpha 128.
                theme.MarketDepth_TableBackColor = Color.FromArgb(38, 44, 59);

                // The four-argument FromArgb takes alpha first: 230 (about 90 %) over 216, 216,
                // 44. The stop-order colour two lines down uses the same alpha over 153, 204, 153.
                theme.LimitOrderColorBack = Color.FromArgb(230, 216, 216, 44);//custom
                theme.LimitOrderColorFore = Color.FromArgb(0, 0, 0);//custom
                theme.StopOrderColorBack = Color.FromArgb(230, 153, 204, 153);//custom
                theme.StopOrderColorFore = Color.FromArgb(0, 0, 0);//custom

                // 47, 152, 236 is "#2F98EC", the Buy button default, also used for chart up bars
                // and the quick-table buy side. The sell colour on the next line, 235, 93, 72
                // (0xEB, 0x5D, 0x48), is also QuickTable_Side_SellColor and the margin-call and
                // risk-warning backgrounds of the event log.
                theme.BuyColor = Color.FromArgb(47, 152, 236);
                theme.SellColor = Color.FromArgb(235, 93, 72);


                // The focused depth item takes the light accent, with 208 grey text.
                theme.MarketDepth_focused_item_color = Color.FromArgb(98, 183, 255);
                theme.MarketDepth_focused_item_fore_color = Color.FromArgb(0xd0, 0xd0, 0xd0);

                // 72, 87, 116 appears only here.
                theme.MarketDepth_SizeHistogram_DefaultForeColor = Color.FromArgb(72, 87, 116);

                ///////Chart
                theme.Chart_BilletForeColor = Color.FromArgb(255, 255, 255, 255);
                // The text tool is white on 0x2A grey. The billet just above is opaque white
                // written with an explicit alpha of 255, which matches the three-argument form.
                theme.Chart_TextToolForeColor = Color.FromArgb(0xff, 0xff, 0xff);
                theme.Chart_TextToolBackColor = Color.FromArgb(0x2a, 0x2a, 0x2a);
                theme.Chart_BilletBackColor = Color.FromArgb(0x59, 0x59, 0x59);

                // 98, 143, 255 appears only here. The selection colour on the next line is white
                // at alpha 50 (about 20 %), a light wash over the tool.
                theme.Chart_ToolsDefaultColor = Color.FromArgb(98, 143, 255);
                theme.Chart_ToolsSelectionColor = Color.FromArgb(50, 255, 255, 255);

                // The indicator background is the panel tone. Indicator hover lines take the light
                // accent.
                theme.Chart_IndicatorBack = Color.FromArgb(42, 60, 83);
                theme.Chart_IndicatorLineHover = Color.FromArgb(0x62, 0xb7, 0xff);

                // Alpha 128 (50 %) over 40, 170, 240, the RGB the track-cursor price and time
                // plates use opaquely.
                theme.Chart_LoadIndicatorColor = Color.FromArgb(128, 40, 170, 240);
                theme.Chart_LoadIndicatorForeColor = Color.White;

                // Bars, bar borders and wicks each use one up colour and one down colour, so
                // bodies carry no separate outline. The down colour, 180, 61, 61, is "#B43D3D",
                // the Sell button default.
                theme.Chart_BarsUpColor = Color.FromArgb(47, 152, 236);
                theme.Chart_BarsDownColor = Color.FromArgb(180, 61, 61);

                theme.Chart_BarsUpBorderColor = Color.FromArgb(47, 152, 236);
                theme.Chart_BarsDownBorderColor = Color.FromArgb(180, 61, 61);

                theme.Chart_WickUpBorderColor = Color.FromArgb(47, 152, 236);
                theme.Chart_WickDownBorderColor = Color.FromArgb(180, 61, 61);

                // White high/low bars and the forest colour 5, 125, 220 appear only in this block.
                theme.Chart_BarsHiLowColor = Color.FromArgb(0xff, 0xff, 0xff);
                theme.Chart_SolidPriceColor = Color.FromArgb(156, 204, 101);
                theme.Chart_BarsForestColor = Color.FromArgb(5, 125, 220);
                
                // The chart background is the darkest base, matching the app and main form
                // backgrounds.
                theme.Chart_BackgroundColor = Color.FromArgb(16, 23, 32);

                // Volume up is 28, 84, 0, close to but distinct from the 22, 84, 0 green of
                // separators and statistics. Volume down, 92, 0, 24, equals
                // Chart_VolumeProfileNegativeValueColor and the sell statistics highlights.
                theme.Chart_VolumeFixedColor = Color.FromArgb(36, 53, 74);
                theme.Chart_VolumeUpColor = Color.FromArgb(28, 84, 0);
                theme.Chart_VolumeDownColor = Color.FromArgb(92, 0, 24);

                theme.Chart_VolumeBarFontColor = Color.FromArgb(209, 209, 209);

                // Price and time track cursors are identical, each white text on 40, 170, 240.
                theme.Chart_TrackCursorPriceColor = Color.FromArgb(40, 170, 240);
                theme.Chart_TrackCursorPriceFontColor = Color.FromArgb(0xff, 0xff, 0xff);
                theme.Chart_TrackCursorTimeColor = Color.FromArgb(40, 170, 240);
                theme.Chart_TrackCursorTimeFontColor = Color.FromArgb(0xff, 0xff, 0xff);

                // The price and time scales below mirror each other line for line. Their text is
                // alpha 126 (about 49 %) over 227 grey, so axis labels read dimmer than standard
                // text.
                theme.Chart_PriceScaleAxisColor = Color.FromArgb(81, 95, 123);
                theme.Chart_PriceScaleBackColor = Color.FromArgb(42, 60, 83);
                theme.Chart_PriceScaleTextColor = Color.FromArgb(126, 227, 227, 227);
                theme.Chart_PriceScalePlateBackgroundColor = Color.FromArgb(98, 183, 255);

                theme.Chart_TimeScaleAxisColor = Color.FromArgb(81, 95, 123);
                theme.Chart_TimeScaleBackColor = Color.FromArgb(42, 60, 83);
                theme.Chart_TimeScaleTextColor = Color.FromArgb(126, 227, 227, 227);
                theme.Chart_TimeScalePlateBackgroundColor = Color.FromArgb(98, 183, 255);

                // Both grids are alpha 126 over 64, 76, 90, the value
                // AccountPerformance_CumulativePlChartGridColor repeats.
                theme.Chart_GridPriceColor = Color.FromArgb(126, 64, 76, 90);
                theme.Chart_GridTimeColor = Color.FromArgb(126, 64, 76, 90);

                // The info window and the info line share alpha 153 (60 %) over 30, 69, 118, with
                // 123, 137, 157 text.
                theme.Chart_InfoWindowBackColor = Color.FromArgb(153, 30, 69, 118);
                theme.Chart_InfoWindowForeColor = Color.FromArgb(123, 137, 157);

                theme.Chart_InfoLine_BackgroundColor = Color.FromArgb(153, 30, 69, 118);
                theme.Chart_InfoLine_ForegroundColor = Color.FromArgb(123, 137, 157);
                theme.Chart_InfoLine_LineColor = Color.FromArgb(123, 137, 157);

                // Each date-range tool has its own colour: orange for all prices, two purples for
                // the left and right volume profiles, teal for time and sales.
                theme.Chart_AllPriceDateRangeColor = Color.FromArgb(215, 140, 16);
                theme.Chart_LeftVolumeProfileDateRangeColor = Color.FromArgb(0x7b, 0x2a, 0xf7);
                theme.Chart_RightVolumeProfileDateRangeColor = Color.FromArgb(0x9e, 0x6f, 0xea);
                theme.Chart_TimeSalesDateRangeColor = Color.FromArgb(0x2a, 0xbb, 0xb4);

                // Selection and hover share 7, 118, 200, at alpha 50 and 25, so hover is half as
                // opaque as selection. The pen and the bar-pattern selection use the same RGB
                // opaquely.
                theme.Chart_TimeSalesBarSelectorSelectionColor = Color.FromArgb(50, 7, 118, 200);
                theme.Chart_TimeSalesBarSelectorHoverColor = Color.FromArgb(25, 7, 118, 200);
                theme.Chart_TimeSalesBarSmallSizeSelectorSelectionColor = Color.FromArgb(16, 124, 202);
                theme.Chart_TimeSalesBarSmallSizeSelectorHoverColor = Color.FromArgb(0x64, 0x64, 0x64);

                theme.Chart_TimeSalesBarSelectionPenColor = Color.FromArgb(7, 118, 200);

                // The volume profile maximum is 0x00, 0x73, 0x4B. Negative values use the 92, 0,
                // 24 dark red of volume-down bars.
                theme.Chart_VolumeProfileMaxValueColor = Color.FromArgb(0x00, 0x73, 0x4b);
                theme.Chart_VolumeProfileNegativeValueColor = Color.FromArgb(0x5c, 0x00, 0x18);
                theme.Chart_VolumeProfilePositiveValueColor = Color.FromArgb(0x0e, 0x34, 0x61);


                theme.Chart_BarPatternSelectionColor = Color.FromArgb(7, 118, 200);

                // The three seasonality lines have distinct hues; a fourth line would need a new
                // property.
                theme.Chart_SesonalityLine_1_Color = Color.FromArgb(0xad, 0x8a, 0xee);
                theme.Chart_SesonalityLine_2_Color = Color.FromArgb(0xf2, 0xb7, 0x2f);
                theme.Chart_SesonalityLine_3_Color = Color.FromArgb(0x35, 0x8e, 0xd2);

                // Day and week separators are greys, 80 and 120. Month uses the 22, 84, 0 green
                // and year 170, 100, 0, with black separator text.
                theme.Chart_DaySeparateColor = Color.FromArgb(80, 80, 80);
                theme.Chart_WeekSeparateColor = Color.FromArgb(120, 120, 120);
                theme.Chart_MonthSeparateColor = Color.FromArgb(22, 84, 0);
                theme.Chart_YearSeparateColor = Color.FromArgb(170, 100, 0);
                theme.Chart_TextSeparateColor = Color.Black;

                // The time to next bar is 0xC0 grey, and the high/low marker is 0x50, 0xB4, 0xAA.
                theme.Chart_TimeToNextBar = Color.FromArgb(0xc0, 0xc0, 0xc0);
                theme.Chart_HighLow = Color.FromArgb(0x50, 0xb4, 0xaa);

                // 237, 194, 52 recurs as TableParentRowExpandCollapseDefaultColor,
                // TableTotalForeColor and the day circle of the trading-idea expiration label.
                theme.Chart_lastPrice_LastIndicatorColor = Color.FromArgb(237, 194, 52);

                // The tool selector rectangle is filled at alpha 100 (about 39 %) over 240 grey,
                // and its outline uses the named Gray.
                theme.Chart_ToolSelectorRectBrushColor = Color.FromArgb(100, 240, 240, 240);
                theme.Chart_ToolSelectorRectPenColor = Color.Gray;

                // The default, hover, selected and selection-hover plate colours come from HTML
                // strings, all opaque.
                theme.Chart_DefaultPlateColor = ColorTranslator.FromHtml("#103865");
                theme.Chart_HoverPlateColor = ColorTranslator.FromHtml("#062D56");
                theme.Chart_SelectedPlateColor = ColorTranslator.FromHtml("#0B82E8");
                theme.Chart_SelectionHoverPlateColor = ColorTranslator.FromHtml("#FFFFFF");

                // The statistics highlights reuse four tones: 22, 84, 0 for delta and buy columns,
                // 92, 0, 24 for sell columns, 64, 16, 142 for total-volume columns, and 47, 47, 47
                // for averages and trades. The single negative highlight at the end of the block
                // is the same 92, 0, 24 for every column.
                theme.Chart_BarStatistics_Delta_PositiveHighLightColor = Color.FromArgb(22, 84, 0);
                theme.Chart_BarStatistics_DeltaPercent_PositiveHighLightColor = Color.FromArgb(22, 84, 0);
                theme.Chart_BarStatistics_TotalVolume_PositiveHighLightColor = Color.FromArgb(64, 16, 142);
                theme.Chart_BarStatistics_BuyVolume_PositiveHighLightColor = Color.FromArgb(22, 84, 0);
                theme.Chart_BarStatistics_SellVolume_PositiveHighLightColor = Color.FromArgb(92, 0, 24);
                theme.Chart_BarStatistics_AverageTotalSize_PositiveHighLightColor = Color.FromArgb(47, 47, 47);
                theme.Chart_BarStatistics_AverageBuySize_PositiveHighLightColor = Color.FromArgb(47, 47, 47);
                theme.Chart_BarStatistics_AverageSellSize_PositiveHighLightColor = Color.FromArgb(47, 47, 47);
                theme.Chart_BarStatistics_CustomTotalVolumePercent_PositiveHighLightColor = Color.FromArgb(64, 16, 142);
                theme.Chart_BarStatistics_CustomBuyVolumePercent_PositiveHighLightColor = Color.FromArgb(22, 84, 0);
                theme.Chart_BarStatistics_CustomSellVolumePercent_PositiveHighLightColor = Color.FromArgb(92, 0, 24);
                theme.Chart_BarStatistics_Trades_PositiveHighLightColor = Color.FromArgb(47, 47, 47);
                theme.Chart_BarStatistics_BuyVolumePercent_PositiveHighLightColor = Color.FromArgb(22, 84, 0);
                theme.Chart_BarStatistics_SellVolumePercent_PositiveHighLightColor = Color.FromArgb(92, 0, 24);
                theme.Chart_BarStatistics_NegativeHighLightColor = Color.FromArgb(92, 0, 24);


                // The delta sell and buy source colours equal the sell and buy statistics
                // highlights above.
                theme.Chart_ClusterBorderColor = Color.FromArgb(60, 60, 60);
                theme.Chart_ClusterColorSchemeDeltaSellSourceColor = Color.FromArgb(92, 0, 24);
                theme.Chart_ClusterColorSchemeDeltaBuySourceColor = Color.FromArgb(22, 84, 0);
                theme.Chart_ClusterRegularFontColor = Color.FromArgb(208, 208, 208);
                // The maximum cluster is orange with black text. Strong buy and strong sell text
                // take their own blue and dark red.
                theme.Chart_ClusterMaxBackColor = Color.FromArgb(255, 168, 0);
                theme.Chart_ClusterMaxTextColor = Color.FromArgb(0, 0, 0);
                theme.Chart_ClusterVolumeSchemeColor = Color.FromArgb(22, 81, 131);
                theme.Chart_ClusterStrongBuyTextColor = Color.FromArgb(40, 150, 255);
                theme.Chart_ClusterStrongSellTextColor = Color.FromArgb(123, 0, 0);
                theme.Chart_ClusterNeturalTextColor = Color.FromArgb(96, 96, 96);

                // The value area, 6, 118, 200, is near the 7, 118, 200 of the time-and-sales
                // selection but is a separate literal.
                theme.Chart_MarketProfileRegularColor = Color.FromArgb(0xf0, 0xf0, 0xf0);
                theme.Chart_MarketProfileVAColor = Color.FromArgb(6, 118, 200);
                theme.Chart_MarketProfilePocColor = Color.FromArgb(255, 0, 67);
                theme.Chart_MarketProfileSingleColor = Color.FromArgb(125, 125, 125);

                // The gradient colour below has alpha 178 (about 70 %) over 0, 59, 139.
                theme.Chart_MarketProfileVolumeColor = Color.FromArgb(120, 192, 255);
                theme.Chart_MarketProfileGradientColor = Color.FromArgb(178, 0, 59, 139);

                // Positive and negative profile colours are pure-leaning green and red, distinct
                // from the muted statistics tones.
                theme.Chart_MarketProfilePositiveColor = Color.FromArgb(0, 200, 0);
                theme.Chart_MarketProfileNegativeColor = Color.FromArgb(254, 0, 0);

                // The chart window border is the darkest base. The container header is 0x18 (24)
                // grey.
                theme.Chart_WindowBorderColor = Color.FromArgb(0x10, 0x17, 0x20);
                theme.Chart_WindowContainerHeaderBackColor = Color.FromArgb(0x18, 0x18, 0x18);

                // An incorrect spread is shaded red at alpha 40 (about 16 %). The butterfly tool
                // on the next line uses alpha 115 (about 45 %) over 0, 140, 255.
                theme.Chart_SpreadIncorrectBackColor = Color.FromArgb(40, 235, 0, 0);
                theme.Chart_ButterflyToolColor = Color.FromArgb(115, 0, 140, 255);

                ////preview
                theme.Chart_PreviewRendererBorderColor = Color.FromArgb(0, 125, 220);
                // The preview border blue 0, 125, 220 is also the buy-active colour of the chart
                // visual-trading controls, written 1, 125, 220 there.
                theme.Chart_PreviewRendererTextColor = Color.FromArgb(120, 120, 120);

                // The moving average over volume bars takes the light accent.
                theme.Chart_VolumeBars_MovingAverageColor = Color.FromArgb(98, 183, 255);

                /////Dots
                theme.Chart_DotsColor = Color.FromArgb(119, 161, 246);

                // The three VWAP line colours appear only here.
                theme.Chart_VWAPRenderer_Line1Color = Color.FromArgb(0xff, 0x66, 0x00);
                theme.Chart_VWAPRenderer_Line2Color = Color.FromArgb(0x66, 0x99, 0xff);
                theme.Chart_VWAPRenderer_Line3Color = Color.FromArgb(0x95, 0x75, 0xcd);

                // Alpha 0x41 (65 of 255, about 25 %) over 0xA0 (160) grey, so the chart watermark
                // stays faint against the chart.
                theme.Chart_Watermark_ForegroundColor = Color.FromArgb(0x41, 0xa0, 0xa0, 0xa0);

                ///////Zoom

                theme.Chart_ZoomRenderer_BackgroundDefaultColor = Color.Empty;
                // Only the hover background carries a colour; the other three zoom colours are
                // Color.Empty.
                theme.Chart_ZoomRenderer_BackgroundHoverColor = ColorTranslator.FromHtml("#3D9CE4");
                theme.Chart_ZoomRenderer_BorderDefaultColor = Color.Empty;
                theme.Chart_ZoomRenderer_BorderHoverColor = Color.Empty;

                // Links use the light accent with a black shadow, and the active link uses 0, 120,
                // 255, the same as ChatMemberLabelHoverColor.
                theme.LinkColor = Color.FromArgb(98, 183, 255);
                theme.LinkShadowColor = Color.FromArgb(0, 0, 0);
                theme.ActiveLinkColor = Color.FromArgb(0, 120, 255);
                // A default splitter matches the panel tone and so does not show against panels;
                // hover darkens it to 0x21, 0x30, 0x44.
                theme.SplitterDefaultColor = Color.FromArgb(0x2a, 0x3c, 0x53);
                theme.SplitterHoverColor = Color.FromArgb(0x21, 0x30, 0x44);

                // Labels use the standard light text with a black shadow.
                theme.LabelForeColor = Color.FromArgb(0xe3, 0xe3, 0xe3);
                theme.LabelShadowColor = Color.FromArgb(0, 0, 0);

                // The editor highlight background, 80, 80, 80, is the same as
                // CodeTextEditor_CaretReferenceHighlight_BackColor.
                theme.Editor_HighLightBackColor = Color.FromArgb(80, 80, 80);
                theme.Editor_HighLightForeColor = Color.FromArgb(0xff, 0xff, 0xff);

                // Breakpoint lines are yellow with black text. The stop line after them is a muted
                // red with near-white text.
                theme.Editor_BreakpointBackColor = Color.FromArgb(0xff, 0xed, 0x00);
                theme.Editor_BreakpointForeColor = Color.FromArgb(0x00, 0x00, 0x00);

                theme.Editor_StoplineBackColor = Color.FromArgb(0xab, 0x61, 0x6b);
                theme.Editor_StoplineForeColor = Color.FromArgb(0xdc, 0xdc, 0xda);

                // The previous-close line is 120 grey, the same as the week separator. The
                // settlement and previous-settlement lines are green and amber.
                theme.PrevCloseLineColor = Color.FromArgb(120, 120, 120);
                theme.HighLightSessionColor = Color.FromArgb(30, 30, 30);
                theme.SettlementPriceLineColor = Color.FromArgb(93, 129, 18);
                theme.PrevSettlementPriceLineColor = Color.FromArgb(165, 116, 0);

                // A default check-box border is white. Checked, hover-checked and hover borders
                // are all "#3D9CE4", and the disabled border is "#293041".
                theme.CheckBoxBorderDefaultColor= ColorTranslator.FromHtml("#FFFFFF");
                theme.CheckBoxBorderDefaultCheckedColor= ColorTranslator.FromHtml("#3D9CE4");
                theme.CheckBoxBorderHoverCheckedColor= ColorTranslator.FromHtml("#3D9CE4");
                theme.CheckBoxBorderHoverColor= ColorTranslator.FromHtml("#3D9CE4");
                theme.CheckBoxBorderDisableColor= ColorTranslator.FromHtml("#293041");

                // In the alternative style only the hover border changes, to "#3EA7DE". Every
                // other state stays at "#AFC8DB".
                theme.CheckBoxAlternativeBorderDefaultColor= ColorTranslator.FromHtml("#AFC8DB");
                theme.CheckBoxAlternativeBorderDefaultCheckedColor= ColorTranslator.FromHtml("#AFC8DB");
                theme.CheckBoxAlternativeBorderHoverCheckedColor= ColorTranslator.FromHtml("#AFC8DB");
                theme.CheckBoxAlternativeBorderHoverColor= ColorTranslator.FromHtml("#3EA7DE");
                theme.CheckBoxAlternativeBorderDisableColor= ColorTranslator.FromHtml("#AFC8DB");

                // Unchecked backgrounds are Color.Transparent, a real colour with alpha 0, not
                // Color.Empty. Checked backgrounds fill with "#3D9CE4".
                theme.CheckBoxBackgroundDefaultColor= Color.Transparent;
                theme.CheckBoxBackgroundDefaultCheckedColor= ColorTranslator.FromHtml("#3D9CE4");
                theme.CheckBoxBackgroundHoverColor= Color.Transparent;
                theme.CheckBoxBackgroundHoverCheckedColor= ColorTranslator.FromHtml("#3D9CE4");
                theme.CheckBoxBackgroundDisableColor= Color.Transparent; 

                // Every alternative background state is "#041B26", matching the alternative input
                // backgrounds.
                theme.CheckBoxAlternativeBackgroundDefaultColor= ColorTranslator.FromHtml("#041B26");
                theme.CheckBoxAlternativeBackgroundDefaultCheckedColor= ColorTranslator.FromHtml("#041B26");
                theme.CheckBoxAlternativeBackgroundHoverColor= ColorTranslator.FromHtml("#041B26");
                theme.CheckBoxAlternativeBackgroundHoverCheckedColor= ColorTranslator.FromHtml("#041B26");
                theme.CheckBoxAlternativeBackgroundDisableColor= ColorTranslator.FromHtml("#041B26"); 

                // "#33E3E3E3" is alpha 0x33 (51, 20 %) over the light text grey, so disabled
                // check-box text is faint. RadioButton_DisabledForegroundColor uses the same value
                // through FromArgb. The alternative disabled and default texts are equal.
                theme.CheckBoxTextDisable= ColorTranslator.FromHtml("#33E3E3E3");
                theme.CheckBoxTextDefault= ColorTranslator.FromHtml("#E3E3E3");
                theme.CheckBoxAlternativeTextDisable= ColorTranslator.FromHtml("#AFC8DB");
                theme.CheckBoxAlternativeTextDefault= ColorTranslator.FromHtml("#AFC8DB");

                // The combo foregrounds mirror the text-box ones (light, or 120, 125, 135 when
                // disabled). The popup reuses the drop-down menu surface, focus-blue border and
                // "#3D9CE4" item hover.
                theme.AdvancedCombobox_ForegroundDefaultColor= Color.FromArgb(0xe3, 0xe3, 0xe3);
                theme.AdvancedCombobox_ForegroundDisabledColor= Color.FromArgb(120, 125, 135);//custom
                theme.AdvancedCombobox_PopupMenu_BackgroundColor= Color.FromArgb(0x1a, 0x25, 0x35);
                theme.AdvancedCombobox_PopupMenu_BorderColor= Color.FromArgb(0x70, 0xa7, 0xe6);
                theme.AdvancedCombobox_PopupMenu_Item_ForegroundDefaultColor= Color.FromArgb(0xe3, 0xe3, 0xe3);
                theme.AdvancedCombobox_PopupMenu_Item_ForegroundHoverColor= Color.FromArgb(0xe3, 0xe3, 0xe3);
                theme.AdvancedCombobox_PopupMenu_Item_BackgroundHoverColor= Color.FromArgb(61, 156, 228);

                // 0x22 (34) grey, the same as BrowserPanelBackgroundColor and the event-log
                // margin-call text.
                theme.OldPanelBorderColor = Color.FromArgb(0x22, 0x22, 0x22);


                /////buttons
                /// Standard ///
                theme.Button_Standard_BackgroundDefaultColor = ColorTranslator.FromHtml("#4D5B78"); //rgba(77, 91, 120, 1)
                // Each button style assigns 24 properties: background, foreground and border, each
                // for Default, Hover, Disabled and Pressed, and each again for the Checked
                // variants. In Standard every border equals its background, so the border never
                // shows as a separate line.
                theme.Button_Standard_BackgroundHoverColor = ColorTranslator.FromHtml("#1F2C4E"); //rgba(31, 44, 78, 1)
                theme.Button_Standard_BackgroundDisabledColor = ColorTranslator.FromHtml("#414C66"); //rgba(65, 76, 102, 1)
                theme.Button_Standard_BackgroundPressedColor = ColorTranslator.FromHtml("#1F2C4E"); //rgba(31, 44, 78, 1)

                // Checked Standard buttons reuse the hover and pressed "#1F2C4E", so a checked
                // button looks like a pressed one; disabled stays "#414C66" either way.
                theme.Button_Standard_BackgroundCheckedDefaultColor = ColorTranslator.FromHtml("#1F2C4E");
                theme.Button_Standard_BackgroundCheckedHoverColor = ColorTranslator.FromHtml("#1F2C4E");
                theme.Button_Standard_BackgroundCheckedDisabledColor = ColorTranslator.FromHtml("#414C66");
                theme.Button_Standard_BackgroundCheckedPressedColor = ColorTranslator.FromHtml("#1F2C4E");

                // Only disabled text differs ("#7A8294"); all other text states, checked or not,
                // are "#E4E2E2".
                theme.Button_Standard_ForegroundDefaultColor = ColorTranslator.FromHtml("#E4E2E2");
                theme.Button_Standard_ForegroundHoverColor = ColorTranslator.FromHtml("#E4E2E2");
                theme.Button_Standard_ForegroundDisabledColor = ColorTranslator.FromHtml("#7A8294");
                theme.Button_Standard_ForegroundPressedColor = ColorTranslator.FromHtml("#E4E2E2");

                theme.Button_Standard_ForegroundCheckedDefaultColor = ColorTranslator.FromHtml("#E4E2E2");
                theme.Button_Standard_ForegroundCheckedHoverColor = ColorTranslator.FromHtml("#E4E2E2");
                theme.Button_Standard_ForegroundCheckedDisabledColor = ColorTranslator.FromHtml("#7A8294");
                theme.Button_Standard_ForegroundCheckedPressedColor = ColorTranslator.FromHtml("#E4E2E2");

                theme.Button_Standard_BorderDefaultColor = ColorTranslator.FromHtml("#4D5B78"); //rgba(77, 91, 120, 1)
                theme.Button_Standard_BorderHoverColor = ColorTranslator.FromHtml("#1F2C4E"); //rgba(31, 44, 78, 1)
                theme.Button_Standard_BorderDisabledColor = ColorTranslator.FromHtml("#414C66"); //rgba(65, 76, 102, 1)
                theme.Button_Standard_BorderPressedColor = ColorTranslator.FromHtml("#1F2C4E"); //rgba(31, 44, 78, 1)

                theme.Button_Standard_BorderCheckedDefaultColor = ColorTranslator.FromHtml("#1F2C4E");
                theme.Button_Standard_BorderCheckedHoverColor = ColorTranslator.FromHtml("#1F2C4E");
                theme.Button_Standard_BorderCheckedDisabledColor = ColorTranslator.FromHtml("#414C66");
                theme.Button_Standard_BorderCheckedPressedColor = ColorTranslator.FromHtml("#1F2C4E");


                /// CancelButton
                theme.Button_CancelButton_BackgroundDefaultColor = ColorTranslator.FromHtml("#4D5B78"); //rgba(77, 91, 120, 1)
                // CancelButton matches Standard in every state except BorderPressedColor, which is
                // "#4D5B78" here instead of "#1F2C4E". A pressed cancel button therefore shows its
                // lighter default border around the darker pressed fill.
                theme.Button_CancelButton_BackgroundHoverColor = ColorTranslator.FromHtml("#1F2C4E"); //rgba(31, 44, 78, 1)
                theme.Button_CancelButton_BackgroundDisabledColor = ColorTranslator.FromHtml("#414C66"); //rgba(65, 76, 102, 1)
                theme.Button_CancelButton_BackgroundPressedColor = ColorTranslator.FromHtml("#1F2C4E"); //rgba(31, 44, 78, 1)

                theme.Button_CancelButton_BackgroundCheckedDefaultColor = ColorTranslator.FromHtml("#1F2C4E");
                theme.Button_CancelButton_BackgroundCheckedHoverColor = ColorTranslator.FromHtml("#1F2C4E");
                theme.Button_CancelButton_BackgroundCheckedDisabledColor = ColorTranslator.FromHtml("#414C66");
                theme.Button_CancelButton_BackgroundCheckedPressedColor = ColorTranslator.FromHtml("#1F2C4E");

                theme.Button_CancelButton_ForegroundDefaultColor = ColorTranslator.FromHtml("#E4E2E2");
                theme.Button_CancelButton_ForegroundHoverColor = ColorTranslator.FromHtml("#E4E2E2");
                theme.Button_CancelButton_ForegroundDisabledColor = ColorTranslator.FromHtml("#7A8294");
                theme.Button_CancelButton_ForegroundPressedColor = ColorTranslator.FromHtml("#E4E2E2");

                theme.Button_CancelButton_ForegroundCheckedDefaultColor = ColorTranslator.FromHtml("#E4E2E2");
                theme.Button_CancelButton_ForegroundCheckedHoverColor = ColorTranslator.FromHtml("#E4E2E2");
                theme.Button_CancelButton_ForegroundCheckedDisabledColor = ColorTranslator.FromHtml("#7A8294");
                theme.Button_CancelButton_ForegroundCheckedPressedColor = ColorTranslator.FromHtml("#E4E2E2");

                theme.Button_CancelButton_BorderDefaultColor = ColorTranslator.FromHtml("#4D5B78"); //rgba(77, 91, 120, 1)
                theme.Button_CancelButton_BorderHoverColor = ColorTranslator.FromHtml("#1F2C4E"); //rgba(31, 44, 78, 1)
                theme.Button_CancelButton_BorderDisabledColor = ColorTranslator.FromHtml("#414C66"); //rgba(65, 76, 102, 1)
                theme.Button_CancelButton_BorderPressedColor = ColorTranslator.FromHtml("#4D5B78"); //rgba(77, 91, 120, 1)

                theme.Button_CancelButton_BorderCheckedDefaultColor = ColorTranslator.FromHtml("#1F2C4E");
                theme.Button_CancelButton_BorderCheckedHoverColor = ColorTranslator.FromHtml("#1F2C4E");
                theme.Button_CancelButton_BorderCheckedDisabledColor = ColorTranslator.FromHtml("#414C66");
                theme.Button_CancelButton_BorderCheckedPressedColor = ColorTranslator.FromHtml("#1F2C4E");


                ///Toolbar
                theme.Button_Toolbar_BackgroundDefaultColor = ColorTranslator.FromHtml("#2A3C53"); //rgba(42, 60, 83, 1)
                // The toolbar default background and border equal the toolstrip background, so
                // idle toolbar buttons blend into the strip. Hover, pressed and checked states
                // switch to "#3EA7DE".
                theme.Button_Toolbar_BackgroundHoverColor = ColorTranslator.FromHtml("#3EA7DE"); //rgba(62,167,222, 1)
                theme.Button_Toolbar_BackgroundDisabledColor = ColorTranslator.FromHtml("#30394B"); //rgba(48,57,75, 1)
                theme.Button_Toolbar_BackgroundPressedColor = ColorTranslator.FromHtml("#3EA7DE"); //rgba(62,167,222, 1)

                theme.Button_Toolbar_BackgroundCheckedDefaultColor = ColorTranslator.FromHtml("#3EA7DE");
                // Checked-hover darkens to "#276899", so hovering a checked toolbar button is the
                // one state that dims it.
                theme.Button_Toolbar_BackgroundCheckedHoverColor = ColorTranslator.FromHtml("#276899");
                theme.Button_Toolbar_BackgroundCheckedDisabledColor = ColorTranslator.FromHtml("#30394B");
                theme.Button_Toolbar_BackgroundCheckedPressedColor = ColorTranslator.FromHtml("#3EA7DE");

                theme.Button_Toolbar_ForegroundDefaultColor = ColorTranslator.FromHtml("#E3E3E3");
                theme.Button_Toolbar_ForegroundHoverColor = ColorTranslator.FromHtml("#E3E3E3");
                theme.Button_Toolbar_ForegroundDisabledColor = ColorTranslator.FromHtml("#666666");
                theme.Button_Toolbar_ForegroundPressedColor = ColorTranslator.FromHtml("#E3E3E3");

                // The checked default and checked hover text is dark "#323232" against the light
                // accent fill. Checked pressed returns to "#E3E3E3".
                theme.Button_Toolbar_ForegroundCheckedDefaultColor = ColorTranslator.FromHtml("#323232");
                theme.Button_Toolbar_ForegroundCheckedHoverColor = ColorTranslator.FromHtml("#323232");
                theme.Button_Toolbar_ForegroundCheckedDisabledColor = ColorTranslator.FromHtml("#666666");
                theme.Button_Toolbar_ForegroundCheckedPressedColor = ColorTranslator.FromHtml("#E3E3E3");

                theme.Button_Toolbar_BorderDefaultColor = ColorTranslator.FromHtml("#2A3C53"); //rgba(42, 60, 83, 1)
                theme.Button_Toolbar_BorderHoverColor = ColorTranslator.FromHtml("#3EA7DE"); //rgba(62,167,222, 1)
                theme.Button_Toolbar_BorderDisabledColor = ColorTranslator.FromHtml("#30394B"); //rgba(48,57,75, 1)
                theme.Button_Toolbar_BorderPressedColor = ColorTranslator.FromHtml("#3EA7DE");

                theme.Button_Toolbar_BorderCheckedDefaultColor = ColorTranslator.FromHtml("#3EA7DE");
                theme.Button_Toolbar_BorderCheckedHoverColor = ColorTranslator.FromHtml("#276899");
                theme.Button_Toolbar_BorderCheckedDisabledColor = ColorTranslator.FromHtml("#30394B");
                theme.Button_Toolbar_BorderCheckedPressedColor = ColorTranslator.FromHtml("#3EA7DE");

                /// Blue
                theme.Button_Blue_BackgroundDefaultColor = ColorTranslator.FromHtml("#3B8CCB"); //rgba(59,140,203,1)
                // The Blue style assigns Disabled before Hover, unlike Standard. The order has no
                // effect, because each line writes its own property.
                theme.Button_Blue_BackgroundDisabledColor = ColorTranslator.FromHtml("#456A92"); //rgba(69, 106, 146, 1)
                theme.Button_Blue_BackgroundHoverColor = ColorTranslator.FromHtml("#2858A6"); //rgba(40,88,166,1)
                theme.Button_Blue_BackgroundPressedColor = ColorTranslator.FromHtml("#2858A6");//rgba(40,88,166,1)

                // Checked Blue backgrounds reuse the hover and pressed "#2858A6", the same colour
                // as the GroupButton hover.
                theme.Button_Blue_BackgroundCheckedDefaultColor = ColorTranslator.FromHtml("#2858A6");
                theme.Button_Blue_BackgroundCheckedDisabledColor = ColorTranslator.FromHtml("#456A92");
                theme.Button_Blue_BackgroundCheckedHoverColor = ColorTranslator.FromHtml("#2858A6");
                theme.Button_Blue_BackgroundCheckedPressedColor = ColorTranslator.FromHtml("#2858A6");

                theme.Button_Blue_ForegroundDefaultColor = ColorTranslator.FromHtml("#E4E2E2"); //rgba(228, 226, 226, 1)
                // Disabled Blue text is "#6A88A8", kept close to the disabled background "#456A92"
                // so that disabled buttons look washed out.
                theme.Button_Blue_ForegroundDisabledColor = ColorTranslator.FromHtml("#6A88A8"); //rgba(106, 136, 168, 1)
                theme.Button_Blue_ForegroundHoverColor = ColorTranslator.FromHtml("#E4E2E2"); //rgba(228, 226, 226, 1)
                theme.Button_Blue_ForegroundPressedColor = ColorTranslator.FromHtml("#E4E2E2"); //rgba(228, 226, 226, 1)

                theme.Button_Blue_ForegroundCheckedDefaultColor = ColorTranslator.FromHtml("#E4E2E2");
                theme.Button_Blue_ForegroundCheckedDisabledColor = ColorTranslator.FromHtml("#6A88A8");
                theme.Button_Blue_ForegroundCheckedHoverColor = ColorTranslator.FromHtml("#E4E2E2");
                theme.Button_Blue_ForegroundCheckedPressedColor = ColorTranslator.FromHtml("#E4E2E2");

                theme.Button_Blue_BorderDefaultColor = ColorTranslator.FromHtml("#3B8CCB"); //rgba(59, 140, 203, 1)
                theme.Button_Blue_BorderDisabledColor = ColorTranslator.FromHtml("#456A92"); //rgba(69, 106, 146, 1)
                theme.Button_Blue_BorderHoverColor = ColorTranslator.FromHtml("#2858A6"); //rgba(40, 88, 166, 1)
                theme.Button_Blue_BorderPressedColor= ColorTranslator.FromHtml("#2858A6"); //rgba(40, 88, 166, 1)

                theme.Button_Blue_BorderCheckedDefaultColor= ColorTranslator.FromHtml("#2858A6");
                theme.Button_Blue_BorderCheckedDisabledColor= ColorTranslator.FromHtml("#456A92");
                theme.Button_Blue_BorderCheckedHoverColor= ColorTranslator.FromHtml("#2858A6");
                theme.Button_Blue_BorderCheckedPressedColor= ColorTranslator.FromHtml("#2858A6");


                // Buy ///
                theme.Button_Buy_BackgroundDefaultColor = ColorTranslator.FromHtml("#2F98EC"); //rgba(47, 152, 236, 1)
                // Buy hover and pressed both darken to "#055B99", and the disabled background
                // "#334F72" is also the GroupButton disabled background.
                theme.Button_Buy_BackgroundHoverColor = ColorTranslator.FromHtml("#055B99"); //rgba(5, 91, 153, 1)
                theme.Button_Buy_BackgroundDisabledColor= ColorTranslator.FromHtml("#334F72"); //rgba(51, 79, 114, 1)
                theme.Button_Buy_BackgroundPressedColor = ColorTranslator.FromHtml("#055B99"); //rgba(5, 91, 153, 1)

                theme.Button_Buy_BackgroundCheckedDefaultColor = ColorTranslator.FromHtml("#055B99"); //rgba(5, 91, 153, 1)
                theme.Button_Buy_BackgroundCheckedHoverColor = ColorTranslator.FromHtml("#055B99"); //rgba(5, 91, 153, 1)
                theme.Button_Buy_BackgroundCheckedDisabledColor = ColorTranslator.FromHtml("#334F72"); //rgba(51, 79, 114, 1)
                theme.Button_Buy_BackgroundCheckedPressedColor = ColorTranslator.FromHtml("#055B99"); //rgba(5, 91, 153, 1)

                theme.Button_Buy_ForegroundDefaultColor = ColorTranslator.FromHtml("#FFFFFF"); //rgba(255, 255, 255, 1)
                theme.Button_Buy_ForegroundHoverColor = ColorTranslator.FromHtml("#FFFFFF"); //rgba(255, 255, 255, 1)
                theme.Button_Buy_ForegroundDisabledColor = ColorTranslator.FromHtml("#5C728E"); //rgba(92, 114, 142, 1)
                theme.Button_Buy_ForegroundPressedColor = ColorTranslator.FromHtml("#FFFFFF"); //rgba(255, 255, 255, 1)

                theme.Button_Buy_ForegroundDefaultColor = ColorTranslator.FromHtml("#FFFFFF");
                theme.Button_Buy_ForegroundHoverColor = ColorTranslator.FromHtml("#FFFFFF");
                theme.Button_Buy_ForegroundDisabledColor= ColorTranslator.FromHtml("#5C728E");
                theme.Button_Buy_ForegroundPressedColor = ColorTranslator.FromHtml("#FFFFFF");

                // Buy borders repeat the Buy backgrounds state for state, so the border is not
                // visible as a separate outline.
                theme.Button_Buy_BorderDefaultColor = ColorTranslator.FromHtml("#2F98EC"); //rgba(47, 152, 236, 1)
                theme.Button_Buy_BorderHoverColor = ColorTranslator.FromHtml("#055B99"); //rgba(5, 91, 153, 1)
                theme.Button_Buy_BorderDisabledColor = ColorTranslator.FromHtml("#334F72"); //rgba(51, 79, 114, 1)
                theme.Button_Buy_BorderPressedColor = ColorTranslator.FromHtml("#055B99"); //rgba(5, 91, 153, 1)

                theme.Button_Buy_BorderCheckedDefaultColor = ColorTranslator.FromHtml("#055B99"); //rgba(5, 91, 153, 1)
                theme.Button_Buy_BorderCheckedHoverColor = ColorTranslator.FromHtml("#055B99"); //rgba(5, 91, 153, 1)
                theme.Button_Buy_BorderCheckedDisabledColor = ColorTranslator.FromHtml("#334F72"); //rgba(51, 79, 114, 1)
                theme.Button_Buy_BorderCheckedPressedColor = ColorTranslator.FromHtml("#055B99"); //rgba(5, 91, 153, 1)


                ///// Sell ///
                theme.Button_Sell_BackgroundDefaultColor = ColorTranslator.FromHtml("#B43D3D"); //rgba(180, 61, 61, 1)
                // Sell hover and pressed both darken to "#901919". The disabled "#743D48" is also
                // the high-importance alert disabled colour.
                theme.Button_Sell_BackgroundHoverColor = ColorTranslator.FromHtml("#901919"); //rgba(144, 25, 25, 1)
                theme.Button_Sell_BackgroundDisabledColor = ColorTranslator.FromHtml("#743D48"); //rgba(116, 61, 72, 1)
                theme.Button_Sell_BackgroundPressedColor = ColorTranslator.FromHtml("#901919"); //rgba(144, 25, 25, 1)

                theme.Button_Sell_BackgroundCheckedDefaultColor = ColorTranslator.FromHtml("#901919");
                theme.Button_Sell_BackgroundCheckedHoverColor = ColorTranslator.FromHtml("#901919");
                theme.Button_Sell_BackgroundCheckedDisabledColor = ColorTranslator.FromHtml("#743D48");
                theme.Button_Sell_BackgroundCheckedPressedColor = ColorTranslator.FromHtml("#901919");

                theme.Button_Sell_ForegroundDefaultColor = ColorTranslator.FromHtml("#FFFFFF"); //rgba(255, 255, 255, 1)
                // Disabled Sell text "#AC9095" is a pinkish grey matched to the red disabled fill;
                // all other Sell text is white.
                theme.Button_Sell_ForegroundDisabledColor= ColorTranslator.FromHtml("#AC9095"); //rgba(172, 144, 149, 1)
                theme.Button_Sell_ForegroundHoverColor = ColorTranslator.FromHtml("#FFFFFF"); //rgba(255, 255, 255, 1)
                theme.Button_Sell_ForegroundPressedColor = ColorTranslator.FromHtml("#FFFFFF"); //rgba(255, 255, 255, 1)

                theme.Button_Sell_ForegroundCheckedDefaultColor = ColorTranslator.FromHtml("#FFFFFF");
                theme.Button_Sell_ForegroundCheckedDisabledColor = ColorTranslator.FromHtml("#AC9095");
                theme.Button_Sell_ForegroundCheckedHoverColor = ColorTranslator.FromHtml("#FFFFFF");
                theme.Button_Sell_ForegroundCheckedPressedColor = ColorTranslator.FromHtml("#FFFFFF");

                // Sell borders repeat the Sell backgrounds state for state.
                theme.Button_Sell_BorderDefaultColor = ColorTranslator.FromHtml("#B43D3D"); //rgba(180, 61, 61, 1)
                theme.Button_Sell_BorderHoverColor = ColorTranslator.FromHtml("#901919"); //rgba(144, 25, 25, 1)
                theme.Button_Sell_BorderDisabledColor = ColorTranslator.FromHtml("#743D48"); //rgba(116, 61, 72, 1)
                theme.Button_Sell_BorderPressedColor = ColorTranslator.FromHtml("#901919"); //rgba(144, 25, 25, 1)


                theme.Button_Sell_BorderCheckedDefaultColor = ColorTranslator.FromHtml("#901919");
                theme.Button_Sell_BorderCheckedHoverColor = ColorTranslator.FromHtml("#901919");
                theme.Button_Sell_BorderCheckedDisabledColor = ColorTranslator.FromHtml("#743D48");
                theme.Button_Sell_BorderCheckedPressedColor = ColorTranslator.FromHtml("#901919");

                ///// NumericButton ///
                theme.Button_NumericButton_BackgroundDefaultColor = ColorTranslator.FromHtml("#404C64"); //rgba(64, 76, 100, 1)
                // Pressed and checked numeric buttons fill with "#3D9CE4". Hover uses "#1D2E48",
                // the text-box hover background, so numeric buttons and text boxes darken alike.
                theme.Button_NumericButton_BackgroundDisabledColor = ColorTranslator.FromHtml("#33435A"); //rgba(51, 67, 90, 1)
                theme.Button_NumericButton_BackgroundHoverColor = ColorTranslator.FromHtml("#1D2E48"); //rgba(29, 46, 72, 1)
                theme.Button_NumericButton_BackgroundPressedColor = ColorTranslator.FromHtml("#3D9CE4"); //rgba(61, 156, 228, 1)


                theme.Button_NumericButton_BackgroundCheckedDefaultColor = ColorTranslator.FromHtml("#3D9CE4");
                theme.Button_NumericButton_BackgroundCheckedDisabledColor = ColorTranslator.FromHtml("#33435A");
                theme.Button_NumericButton_BackgroundCheckedHoverColor = ColorTranslator.FromHtml("#1D2E48");
                theme.Button_NumericButton_BackgroundCheckedPressedColor = ColorTranslator.FromHtml("#3D9CE4");



                // Numeric button text is "#E4E2E2" in every state except disabled, "#7A8294".
                theme.Button_NumericButton_ForegroundDefaultColor = ColorTranslator.FromHtml("#E4E2E2"); //rgba(228, 226, 226, 1)
                theme.Button_NumericButton_ForegroundDisabledColor = ColorTranslator.FromHtml("#7A8294"); //rgba(122, 130, 148, 1)
                theme.Button_NumericButton_ForegroundHoverColor = ColorTranslator.FromHtml("#E4E2E2"); //rgba(228, 226, 226, 1)
                theme.Button_NumericButton_ForegroundPressedColor = ColorTranslator.FromHtml("#E4E2E2"); //rgba(228, 226, 226, 1)


                theme.Button_NumericButton_ForegroundCheckedDefaultColor = ColorTranslator.FromHtml("#E4E2E2");
                theme.Button_NumericButton_ForegroundCheckedDisabledColor = ColorTranslator.FromHtml("#7A8294");
                theme.Button_NumericButton_ForegroundCheckedHoverColor = ColorTranslator.FromHtml("#E4E2E2");
                theme.Button_NumericButton_ForegroundCheckedPressedColor = ColorTranslator.FromHtml("#E4E2E2");

                // Default "#2C3347" and hover "#171C2B" borders equal the text-box default and
                // hover borders, so spin buttons sit flush with their text boxes.
                theme.Button_NumericButton_BorderDefaultColor = ColorTranslator.FromHtml("#2C3347"); //rgba(44, 51, 71, 1)
                theme.Button_NumericButton_BorderDisabledColor = ColorTranslator.FromHtml("#293041"); //rgba(41, 48, 65, 1)
                theme.Button_NumericButton_BorderHoverColor = ColorTranslator.FromHtml("#171C2B"); //rgba(23, 28, 43, 1)
                theme.Button_NumericButton_BorderPressedColor = ColorTranslator.FromHtml("#2C3347"); //rgba(44, 51, 71, 1)

                // Checked borders follow the checked backgrounds ("#3D9CE4", or "#1D2E48" on
                // hover), so a checked button shows no separate outline.
                theme.Button_NumericButton_BorderCheckedDefaultColor = ColorTranslator.FromHtml("#3D9CE4");
                theme.Button_NumericButton_BorderCheckedDisabledColor = ColorTranslator.FromHtml("#293041");
                theme.Button_NumericButton_BorderCheckedHoverColor = ColorTranslator.FromHtml("#1D2E48");
                theme.Button_NumericButton_BorderCheckedPressedColor = ColorTranslator.FromHtml("#3D9CE4");


                //// Hot ///
                theme.Button_Hot_BackgroundDefaultColor = ColorTranslator.FromHtml("#2A3C53"); //rgba(42, 60, 83, 1)
                // Default and disabled Hot backgrounds are equal ("#2A3C53"), so a disabled Hot
                // button differs only through its text "#687887" and its border "#6F3D48".
                theme.Button_Hot_BackgroundDisabledColor = ColorTranslator.FromHtml("#2A3C53"); //rgba(42, 60, 83, 1)
                theme.Button_Hot_BackgroundHoverColor = ColorTranslator.FromHtml("#5A3C4B"); //rgba(90, 60, 75, 1)
                theme.Button_Hot_BackgroundPressedColor = ColorTranslator.FromHtml("#5A3C4B"); //rgba(90, 60, 75, 1)

                theme.Button_Hot_BackgroundCheckedDefaultColor = ColorTranslator.FromHtml("#5A3C4B");
                theme.Button_Hot_BackgroundCheckedDisabledColor = ColorTranslator.FromHtml("#2A3C53");
                theme.Button_Hot_BackgroundCheckedHoverColor = ColorTranslator.FromHtml("#5A3C4B");
                theme.Button_Hot_BackgroundCheckedPressedColor = ColorTranslator.FromHtml("#5A3C4B");

                theme.Button_Hot_ForegroundDefaultColor = ColorTranslator.FromHtml("#E4E2E2"); //rgba(228, 226, 226, 1)
                theme.Button_Hot_ForegroundDisabledColor = ColorTranslator.FromHtml("#687887"); //rgba(104, 120, 135, 1)
                theme.Button_Hot_ForegroundHoverColor = ColorTranslator.FromHtml("#E4E2E2"); //rgba(228, 226, 226, 1)
                theme.Button_Hot_ForegroundPressedColor = ColorTranslator.FromHtml("#E4E2E2"); //rgba(228, 226, 226, 1)

                theme.Button_Hot_ForegroundCheckedDefaultColor = ColorTranslator.FromHtml("#E4E2E2");
                theme.Button_Hot_ForegroundCheckedDisabledColor = ColorTranslator.FromHtml("#687887");
                theme.Button_Hot_ForegroundCheckedHoverColor = ColorTranslator.FromHtml("#E4E2E2");
                theme.Button_Hot_ForegroundCheckedPressedColor = ColorTranslator.FromHtml("#E4E2E2");

                // The Hot border is "#B43D3D" (the Sell red) in every state except disabled, so
                // the red outline is what marks this style.
                theme.Button_Hot_BorderDefaultColor = ColorTranslator.FromHtml("#B43D3D"); //rgba(180, 61, 61, 1)
                theme.Button_Hot_BorderPressedColor = ColorTranslator.FromHtml("#B43D3D"); //rgba(180, 61, 61, 1)
                theme.Button_Hot_BorderHoverColor = ColorTranslator.FromHtml("#B43D3D"); //rgba(180, 61, 61, 1)
                theme.Button_Hot_BorderDisabledColor = ColorTranslator.FromHtml("#6F3D48"); //rgba(111, 61, 72, 1)

                theme.Button_Hot_BorderCheckedDefaultColor = ColorTranslator.FromHtml("#B43D3D");
                theme.Button_Hot_BorderCheckedPressedColor = ColorTranslator.FromHtml("#B43D3D");
                theme.Button_Hot_BorderCheckedHoverColor = ColorTranslator.FromHtml("#B43D3D");
                theme.Button_Hot_BorderCheckedDisabledColor = ColorTranslator.FromHtml("#6F3D48"); 

                ///// ToolbarTerminalAction ///

                theme.Button_ToolbarTerminalAction_BackgroundDefaultColor= ColorTranslator.FromHtml("#2A3C53"); //rgba(42, 60, 83, 1)
                // ToolbarTerminalAction has the same backgrounds and foregrounds as Hot. Only its
                // borders differ, using "#687585" grey in place of red.
                theme.Button_ToolbarTerminalAction_BackgroundDisabledColor= ColorTranslator.FromHtml("#2A3C53"); //rgba(42, 60, 83, 1)
                theme.Button_ToolbarTerminalAction_BackgroundHoverColor= ColorTranslator.FromHtml("#5A3C4B"); //rgba(90, 60, 75, 1)
                theme.Button_ToolbarTerminalAction_BackgroundPressedColor= ColorTranslator.FromHtml("#5A3C4B"); //rgba(90, 60, 75, 1)

                theme.Button_ToolbarTerminalAction_BackgroundCheckedDefaultColor = ColorTranslator.FromHtml("#5A3C4B");
                theme.Button_ToolbarTerminalAction_BackgroundCheckedDisabledColor = ColorTranslator.FromHtml("#2A3C53");
                theme.Button_ToolbarTerminalAction_BackgroundCheckedHoverColor = ColorTranslator.FromHtml("#5A3C4B");
                theme.Button_ToolbarTerminalAction_BackgroundCheckedPressedColor = ColorTranslator.FromHtml("#5A3C4B");

                theme.Button_ToolbarTerminalAction_ForegroundDefaultColor= ColorTranslator.FromHtml("#E4E2E2"); //rgba(228, 226, 226, 1)
                theme.Button_ToolbarTerminalAction_ForegroundDisabledColor= ColorTranslator.FromHtml("#687887"); //rgba(104, 120, 135, 1)
                theme.Button_ToolbarTerminalAction_ForegroundHoverColor= ColorTranslator.FromHtml("#E4E2E2"); //rgba(228, 226, 226, 1)
                theme.Button_ToolbarTerminalAction_ForegroundPressedColor= ColorTranslator.FromHtml("#E4E2E2"); //rgba(228, 226, 226, 1)

                theme.Button_ToolbarTerminalAction_ForegroundCheckedDefaultColor = ColorTranslator.FromHtml("#E4E2E2");
                theme.Button_ToolbarTerminalAction_ForegroundCheckedDisabledColor = ColorTranslator.FromHtml("#687887");
                theme.Button_ToolbarTerminalAction_ForegroundCheckedHoverColor = ColorTranslator.FromHtml("#E4E2E2");
                theme.Button_ToolbarTerminalAction_ForegroundCheckedPressedColor = ColorTranslator.FromHtml("#E4E2E2");

                theme.Button_ToolbarTerminalAction_BorderDefaultColor = ColorTranslator.FromHtml("#687585"); //rgba(104, 117, 133, 1)
                theme.Button_ToolbarTerminalAction_BorderPressedColor = ColorTranslator.FromHtml("#687585"); //rgba(104, 117, 133, 1)
                // Hover and disabled borders here are "#5A3C4B", the hover background, so on hover
                // the border merges into the fill.
                theme.Button_ToolbarTerminalAction_BorderHoverColor = ColorTranslator.FromHtml("#5A3C4B"); //rgba(90, 60, 75, 1)
                theme.Button_ToolbarTerminalAction_BorderDisabledColor = ColorTranslator.FromHtml("#5A3C4B"); //rgba(90, 60, 75, 1)

                theme.Button_ToolbarTerminalAction_BorderCheckedDefaultColor = ColorTranslator.FromHtml("#687585");
                theme.Button_ToolbarTerminalAction_BorderCheckedPressedColor = ColorTranslator.FromHtml("#687585");
                theme.Button_ToolbarTerminalAction_BorderCheckedHoverColor = ColorTranslator.FromHtml("#687585");
                theme.Button_ToolbarTerminalAction_BorderCheckedDisabledColor = ColorTranslator.FromHtml("#5A3C4B");

                /// GroupButton ///
                theme.Button_GroupButton_BackgroundDefaultColor = ColorTranslator.FromHtml("#3D5778"); //rgba(61, 87, 120, 1)
                // Unchecked GroupButton states fill with "#3D5778" ("#2858A6" on hover). Checked
                // states fill with "#6896E0", so the selected member of a group stands out by
                // fill.
                theme.Button_GroupButton_BackgroundDisabledColor = ColorTranslator.FromHtml("#334F72"); //rgba(51, 79, 114, 1)
                theme.Button_GroupButton_BackgroundHoverColor = ColorTranslator.FromHtml("#2858A6"); //rgba(40, 88, 166, 1)
                theme.Button_GroupButton_BackgroundPressedColor = ColorTranslator.FromHtml("#3D5778"); //rgba(61, 87, 120, 1)

                theme.Button_GroupButton_BackgroundCheckedDefaultColor = ColorTranslator.FromHtml("#6896E0");
                theme.Button_GroupButton_BackgroundCheckedDisabledColor = ColorTranslator.FromHtml("#30394B");
                theme.Button_GroupButton_BackgroundCheckedHoverColor = ColorTranslator.FromHtml("#6896E0");
                theme.Button_GroupButton_BackgroundCheckedPressedColor = ColorTranslator.FromHtml("#6896E0");

                // Every unchecked text state is half-transparent, and checked text is opaque
                // "#E4E2E2" except checked disabled. Text opacity therefore marks the selected
                // member along with the fill.
                theme.Button_GroupButton_ForegroundDefaultColor = ColorTranslator.FromHtml("#7FE4E2E2"); //rgba(228,226, 226, 0.5))
                theme.Button_GroupButton_ForegroundDisabledColor = ColorTranslator.FromHtml("#7FE4E2E2"); //rgba(228,226, 226, 0.5))
                theme.Button_GroupButton_ForegroundHoverColor = ColorTranslator.FromHtml("#7FE4E2E2"); //rgba(228,226, 226, 0.5))
                theme.Button_GroupButton_ForegroundPressedColor = ColorTranslator.FromHtml("#7FE4E2E2"); //rgba(228,226, 226, 0.5))

                theme.Button_GroupButton_ForegroundCheckedDefaultColor = ColorTranslator.FromHtml("#E4E2E2");
                theme.Button_GroupButton_ForegroundCheckedDisabledColor = ColorTranslator.FromHtml("#7FE4E2E2");
                theme.Button_GroupButton_ForegroundCheckedHoverColor = ColorTranslator.FromHtml("#E4E2E2");
                theme.Button_GroupButton_ForegroundCheckedPressedColor = ColorTranslator.FromHtml("#E4E2E2");

                theme.Button_GroupButton_BorderDefaultColor = ColorTranslator.FromHtml("#3D5778"); //rgba(61, 87, 120, 1)
                theme.Button_GroupButton_BorderDisabledColor = ColorTranslator.FromHtml("#334F72"); //rgba(51, 79, 114, 1)
                theme.Button_GroupButton_BorderHoverColor = ColorTranslator.FromHtml("#2858A6"); //rgba(40, 88, 166, 1)
                theme.Button_GroupButton_BorderPressedColor = ColorTranslator.FromHtml("#3D5778"); //rgba(61, 87, 120, 1)

                theme.Button_GroupButton_BorderCheckedDefaultColor = ColorTranslator.FromHtml("#6896E0");
                theme.Button_GroupButton_BorderCheckedDisabledColor = ColorTranslator.FromHtml("#334F72");
                theme.Button_GroupButton_BorderCheckedHoverColor = ColorTranslator.FromHtml("#6896E0");
                theme.Button_GroupButton_BorderCheckedPressedColor = ColorTranslator.FromHtml("#6896E0");

                /// HeatmapToolbarButton
                theme.Button_HeatmapToolbarButton_BackgroundDefaultColor = ColorTranslator.FromHtml("#1C2333"); 
                // HeatmapToolbarButton follows the Toolbar style in most states. Its default
                // background and border are "#1C2333", the heatmap toolbar background, rather than
                // the panel tone.
                theme.Button_HeatmapToolbarButton_BackgroundDisabledColor = ColorTranslator.FromHtml("#30394B");
                theme.Button_HeatmapToolbarButton_BackgroundHoverColor = ColorTranslator.FromHtml("#3EA7DE"); 
                theme.Button_HeatmapToolbarButton_BackgroundPressedColor = ColorTranslator.FromHtml("#3EA7DE");

                theme.Button_HeatmapToolbarButton_BackgroundCheckedDefaultColor = ColorTranslator.FromHtml("#3EA7DE");
                theme.Button_HeatmapToolbarButton_BackgroundCheckedDisabledColor = ColorTranslator.FromHtml("#30394B");
                theme.Button_HeatmapToolbarButton_BackgroundCheckedHoverColor = ColorTranslator.FromHtml("#276899");
                theme.Button_HeatmapToolbarButton_BackgroundCheckedPressedColor = ColorTranslator.FromHtml("#3EA7DE");

                theme.Button_HeatmapToolbarButton_ForegroundDefaultColor = ColorTranslator.FromHtml("#E3E3E3");
                theme.Button_HeatmapToolbarButton_ForegroundDisabledColor = ColorTranslator.FromHtml("#666666");
                theme.Button_HeatmapToolbarButton_ForegroundHoverColor = ColorTranslator.FromHtml("#E3E3E3");
                theme.Button_HeatmapToolbarButton_ForegroundPressedColor = ColorTranslator.FromHtml("#E3E3E3");

                // Checked default text is dark "#323232" on the light accent. Unlike the Toolbar
                // style, checked hover here is light and checked pressed is dark.
                theme.Button_HeatmapToolbarButton_ForegroundCheckedDefaultColor = ColorTranslator.FromHtml("#323232");
                theme.Button_HeatmapToolbarButton_ForegroundCheckedDisabledColor = ColorTranslator.FromHtml("#666666");
                theme.Button_HeatmapToolbarButton_ForegroundCheckedHoverColor = ColorTranslator.FromHtml("#E3E3E3");
                theme.Button_HeatmapToolbarButton_ForegroundCheckedPressedColor = ColorTranslator.FromHtml("#323232");

                theme.Button_HeatmapToolbarButton_BorderDefaultColor = ColorTranslator.FromHtml("#1C2333"); 
                theme.Button_HeatmapToolbarButton_BorderDisabledColor = ColorTranslator.FromHtml("#30394B");
                theme.Button_HeatmapToolbarButton_BorderHoverColor = ColorTranslator.FromHtml("#3EA7DE");
                theme.Button_HeatmapToolbarButton_BorderPressedColor = ColorTranslator.FromHtml("#3EA7DE");

                theme.Button_HeatmapToolbarButton_BorderCheckedDefaultColor = ColorTranslator.FromHtml("#3EA7DE");
                theme.Button_HeatmapToolbarButton_BorderCheckedDisabledColor = ColorTranslator.FromHtml("#30394B");
                theme.Button_HeatmapToolbarButton_BorderCheckedHoverColor = ColorTranslator.FromHtml("#276899");
                theme.Button_HeatmapToolbarButton_BorderCheckedPressedColor = ColorTranslator.FromHtml("#3EA7DE");

                // Disabled radio border and disabled checked fill are both 0x40, 0x4C, 0x64, so a
                // disabled checked radio shows a filled dot of the same tone as its ring.
                theme.RadioButton_DisabledBorderColor= Color.FromArgb(0x40, 0x4c, 0x64);
                theme.RadioButton_DefaultBorderColor= Color.FromArgb(0x52, 0x61, 0x80);
                theme.RadioButton_HoverBorderColor= Color.FromArgb(0x3d, 0x9c, 0xe4);
                theme.RadioButton_CheckedDefaultBackgroundColor= Color.FromArgb(0x3d, 0x9c, 0xe4);
                theme.RadioButton_CheckedDisabledBackgroundColor= Color.FromArgb(0x40, 0x4c, 0x64);
                theme.RadioButton_DefaultForegroundColor= Color.FromArgb(0xe3, 0xe3, 0xe3);
                theme.RadioButton_DisabledForegroundColor= Color.FromArgb(0x33, 0xe3, 0xe3, 0xe3);

                ////Tabs
                theme.Tab_text_default= ColorTranslator.FromHtml("#616D7B"); 
                // Default and hovered tab text are equal, so tab hover is not shown by text
                // colour. Only the active and disabled states differ.
                theme.Tab_text_hovered= ColorTranslator.FromHtml("#616D7B"); 
                theme.Tab_text_active= ColorTranslator.FromHtml("#E3E3E3"); 
                theme.Tab_text_disabled= ColorTranslator.FromHtml("#424242"); 

                /////WorkspaceTabs
                theme.WorkspaceTab_text_default= ColorTranslator.FromHtml("#B6B6B6"); //rgba(182, 182, 182, 1)
                // Workspace tabs keep "#B6B6B6" for default and hover and mark the active tab with
                // "#3D9CE4".
                theme.WorkspaceTab_text_hovered= ColorTranslator.FromHtml("#B6B6B6"); //rgba(182, 182, 182, 1)
                theme.WorkspaceTab_text_active= ColorTranslator.FromHtml("#3D9CE4"); //rgba(61, 156, 228, 1)

                // EvoCode tabs follow the same pattern as workspace tabs, with a darker "#4E5D7A"
                // for inactive text.
                theme.EvoCodeTab_text_default= ColorTranslator.FromHtml("#4E5D7A"); //rgba(78, 93, 122, 1)
                theme.EvoCodeTab_text_hovered= ColorTranslator.FromHtml("#4E5D7A"); //rgba(78, 93, 122, 1)
                theme.EvoCodeTab_text_active= ColorTranslator.FromHtml("#3D9CE4"); //rgba(61, 156, 228, 1)

                ////ExternalLinks
                theme.ExternalLinkToolStrip_TextColor = ColorTranslator.FromHtml("#2A3C53");

                // Workspace tab items hover to "#102550" and select to "#101720", the darkest
                // base.
                theme.Tabs_WorkspaceTabItemDefaultColor= ColorTranslator.FromHtml("#202E40");
                theme.Tabs_WorkspaceTabItemHoverColor= ColorTranslator.FromHtml("#102550");
                theme.Tabs_WorkspaceTabItemSelectedColor= ColorTranslator.FromHtml("#101720");
                // The standard tab border is the darkest base, while the dynamic-property tab
                // border below is the panel tone.
                theme.Tabs_StandartBorderColor= ColorTranslator.FromHtml("#101720");
                theme.Tabs_StandartTabItemDefaultColor= ColorTranslator.FromHtml("#202E40");
                theme.Tabs_StandartTabItemHoverColor= ColorTranslator.FromHtml("#2F4460");
                // A selected standard tab takes the panel tone, so it merges with a panel of that
                // tone under it.
                theme.Tabs_StandartTabItemSelectedColor= ColorTranslator.FromHtml("#2A3C53");
                theme.Tabs_DynPropertyBorderColor= ColorTranslator.FromHtml("#2A3C53");
                theme.Tabs_DynPropertyTabItemDefaultColor= ColorTranslator.FromHtml("#202E40");
                theme.Tabs_DynPropertyTabItemHoverColor= ColorTranslator.FromHtml("#2F4460");
                // Selected dynamic-property tabs and all EvoCode hover and selected items use
                // "#101720", the darkest base.
                theme.Tabs_DynPropertyTabItemSelectedColor= ColorTranslator.FromHtml("#101720");
                theme.Tabs_EvoCodeTabItemDefaultColor= ColorTranslator.FromHtml("#18222F");
                theme.Tabs_EvoCodeTabItemHoverColor= ColorTranslator.FromHtml("#101720");
                theme.Tabs_EvoCodeTabItemSelectedColor= ColorTranslator.FromHtml("#101720");
                // Product tab text is white by default and on hover, and "#5CB5EF" when selected.
                theme.Tabs_ProductsBackgroundColor= ColorTranslator.FromHtml("#1C2333");
                theme.Tabs_ProductsForegroundDefaultColor= ColorTranslator.FromHtml("#FFFFFF");
                theme.Tabs_ProductsForegroundHoveredColor= ColorTranslator.FromHtml("#FFFFFF");
                theme.Tabs_ProductsForegroundSelectedColor= ColorTranslator.FromHtml("#5CB5EF");

                //update
                theme.StatusBar_DefaultTextColor= Color.FromArgb(0xbd, 0xbd, 0xbd);
                // Each status-bar hover colour is about 70 % of its default in every channel: 0xBD
                // (189) becomes 0x86 (134), 0xB5 (181) becomes 0x80 (128), 0xFD (253) becomes 0xB4
                // (180). Hovered status text therefore dims rather than brightens. Keep that ratio
                // when adding a new pair.
                theme.StatusBar_DefaultTextHoverColor= Color.FromArgb(0x86, 0x86, 0x86);
                theme.StatusBar_DealTicket_NormalTitleColor = Color.FromArgb(0xb5, 0xd3, 0x6c);
                theme.StatusBar_DealTicket_NormalTitleHoverColor = Color.FromArgb(0x80, 0x93, 0x50);
                theme.StatusBar_DealTicket_RejectTitleColor = Color.FromArgb(0xec, 0x56, 0x45);
                theme.StatusBar_DealTicket_RejectTitleHoverColor = Color.FromArgb(0x9d, 0x47, 0x3d);
                theme.StatusBar_Trading_Idea_DealTicket_NormalTitleColorBrush = Color.FromArgb(0xfd, 0xa5, 0x31);
                theme.StatusBar_Trading_Idea_DealTicket_NormalTitleHoverColorBrush = Color.FromArgb(0xb4, 0x77, 0x27);
                theme.StatusBar_EntitlementProduct_DealTicket_NormalTitleBrush = Color.FromArgb(0x3e, 0xa7, 0xde);

                // The update button text is the standard light grey on the panel-tone background.
                theme.StatusBar_Update_ForegroundColor= Color.FromArgb(0xe3, 0xe3, 0xe3);
                // The hover background on this block's last line is this same amber, 249, 183, 16,
                // at alpha 64 (25 %), so hovering tints the button with its own border colour.
                theme.StatusBar_Update_BorderColor= Color.FromArgb(249, 183, 16);//custom
                theme.StatusBar_Update_BackgroundDefaultColor= Color.FromArgb(0x2a, 0x3c, 0x53);
                theme.StatusBar_Update_BackgroundHoverColor= Color.FromArgb(64, 249, 183, 16);//custom

                ////Lock Trading
                theme.StatusBar_LockTrading_Button_BackgroundLockedDefaultColor= ColorTranslator.FromHtml("#3EA7DE"); 
                // Locked trading shows "#3EA7DE" with or without hover. Both unlocked states are
                // Color.Empty, so whatever paints the button gets an IsEmpty value when unlocked.
                theme.StatusBar_LockTrading_Button_BackgroundLockedHoverColor= ColorTranslator.FromHtml("#3EA7DE");
                theme.StatusBar_LockTrading_Button_BackgroundUnlockedDefaultColor= Color.Empty; 
                theme.StatusBar_LockTrading_Button_BackgroundUnlockedHoverColor= Color.Empty;

                ///// Scalper ///

                theme.ScalperControlBackGroundColor = Color.FromArgb(0x00, 0x00, 0x00);
                // The scalper grid is 0x0D, nearly black, on the pure black background.
                theme.ScalperGridColor = Color.FromArgb(0x0d, 0x0d, 0x0d);
                theme.ScalperGeneralSettingNewOrderPenColor = Color.FromArgb(0xff, 0x99,0x00);
                theme.ScalperGeneralSettingHighFontColor = Color.FromArgb(3, 67, 53);
                theme.ScalperGeneralSettingLowFontColor = Color.FromArgb(0x41, 0x16, 0x00);
                // High and low markers are green 0x38, 0xB0, 0x95 and orange 0xFF, 0x79, 0x00;
                // their font colours above are much darker tones of the same hues.
                theme.ScalperGeneralSettingHighColor = Color.FromArgb(0x38, 0xb0, 0x95);
                theme.ScalperGeneralSettingLowColor = Color.FromArgb(0xff, 0x79, 0x00);
                // 20, 20, 20 is also the high/low renderer background 0x14 and DiagramBackColor.
                theme.ScalperGeneralSettingSpreadSpaceColor = Color.FromArgb(20, 20, 20);//Updated

                // The high/low bar is 0x33 grey, and the spread is a light 0xB4 grey.
                theme.ScalperHighLowRendererBackColor = Color.FromArgb(0x14, 0x14, 0x14);
                theme.ScalperHighLowRendererBarColor = Color.FromArgb(0x33,0x33,0x33);
                theme.ScalperHighLowRendererSpreadColor = Color.FromArgb(0xb4, 0xb4, 0xb4);

                // The header uses 0x96 (150) text on 0x22 (34), the 150 grey also used for chat
                // message times.
                theme.ScalperHeaderRendererFontColor = Color.FromArgb(0x96, 0x96, 0x96);
                theme.ScalperHeaderRendererBackColor = Color.FromArgb(0x22, 0x22, 0x22);
                theme.ScalperHeaderRendererSeparatorColor = Color.FromArgb(0x10, 0x10, 0x10);

                // The buy and sell mouse-trading backgrounds are dark tints of blue and red.
                theme.ScalperMouseTradingBuyBackColor = Color.FromArgb(8, 32, 53);
                theme.ScalperMouseTradingSellBackColor = Color.FromArgb(54, 14, 14);

                // Best bid, best ask and price text are all 200 grey; only the cell colours tell
                // the sides apart.
                theme.ScalperPriceRendererBestBidFontColor = Color.FromArgb(200, 200, 200);
                theme.ScalperPriceRendererBestAskFontColor = Color.FromArgb(200, 200, 200);
                // The best-ask cell 182, 64, 64 and the best-bid cell 0x03, 0x7F, 0xDD sit near,
                // but not on, the depth layer 0 colours.
                theme.ScalperPriceRendererBestAskCellColor = Color.FromArgb(182, 64, 64);
                theme.ScalperPriceRendererBestBidCellColor = Color.FromArgb(0x03, 0x7f, 0xdd);
                theme.ScalperPriceRendererPriceFontColor = Color.FromArgb(200, 200, 200);

                // The size text is 0x77 grey, and size bars are amber 0xFF, 0xBE, 0x00.
                theme.ScalperSizeRendererFontColor = Color.FromArgb(0x77, 0x77, 0x77);
                theme.ScalperSizeRendererSizeBarColor = Color.FromArgb(0xff, 0xbe, 0x00);

                //scalper info
                theme.Scalper_Info_GridColor = Color.FromArgb(0x33, 0x33, 0x33);
                // Color.FromArgb(int) takes one packed 32-bit value with alpha in the top byte,
                // then red, green and blue; a negative literal is one whose top bit is set. In
                // this block -16482339 is reused for buy-side items (full sum, volume background,
                // impulse bar) and -4833216 for the matching sell or ask items. Changing a side
                // consistently means searching for the number.
                theme.Scalper_PositionInfo_Buy_BackGrountColor = Color.FromArgb(-16482339);
                theme.Scalper_PositionInfo_Buy_TextColor = Color.White;
                theme.Scalper_PositionInfo_Sell_BackGrountColor = Color.FromArgb(-4833216);
                theme.Scalper_PositionInfo_Sell_TextColor = Color.White;
                // -13192862 is reused as the plus-order text colour and -3912628 as the
                // minus-order text colour, so profit and loss match order-change highlights.
                theme.Scalper_PositionInfo_Profit_BackGrountColor = Color.FromArgb(-13192862);
                theme.Scalper_PositionInfo_Profit_TextColor = Color.White;
                theme.Scalper_PositionInfo_Loss_BackGrountColor = Color.FromArgb(-3912628);
                theme.Scalper_PositionInfo_Loss_TextColor = Color.White;
                // The info panel is black with 0x46 grey SL/TP cells, 0x99 labels and 0xCC values.
                theme.Scalper_Info_BackGrountColor = Color.Black;
                theme.Scalper_Info_SLTPBackGroundColor = Color.FromArgb(0x46, 0x46, 0x46);
                theme.Scalper_Info_TextLabelColor = Color.FromArgb(0x99, 0x99, 0x99);
                theme.Scalper_Info_TextValueColor = Color.FromArgb(0xcc, 0xcc, 0xcc);

                // Buy/sell and no-PnL position info fall back to black with 0xCC text. Only
                // specific sides and results take the coloured backgrounds above.
                theme.Scalper_PositionInfo_BuySell_BackGrountColor = Color.Black;
                theme.Scalper_PositionInfo_BuySell_TextColor = Color.FromArgb(0xcc, 0xcc, 0xcc);
                theme.Scalper_PositionInfo_NonePnL_BackGrountColor = Color.Black;
                theme.Scalper_PositionInfo_NonePnL_TextColor = Color.FromArgb(0xcc, 0xcc, 0xcc);
                // The hover background, 68, 68, 68, is the same grey as MonthCalendar_TextMinMax.
                theme.Scalper_PositionInfo_BackgroundHoverColor= Color.FromArgb(68, 68, 68);

                theme.Scalper_BackGroundColor = Color.Black;
                // Weak and strong impulse grids are identical, alpha 202 (about 79 %) over 52
                // grey.
                theme.Scalper_ImpulceIndicator_WeakGridColor = Color.FromArgb(202, 52, 52, 52);
                theme.Scalper_ImpulceIndicator_StrongGridColor = Color.FromArgb(202, 52, 52, 52);
                // -4438715 is reused below as Scalper_Tick_AskColor, and -14905882, the sell
                // background, as Scalper_Tick_BidColor.
                theme.Scalper_TimeSales_BuyBackGroundColor = Color.FromArgb(-4438715);//custom
                theme.Scalper_TimeSales_SellTextColor = Color.White;
                theme.Scalper_TimeSales_SellBackGroundColor = Color.FromArgb(-14905882);//custom
                theme.Scalper_TimeSales_SpreadTextColor = Color.White;
                // -8355712 is reused as Scalper_MarketDepth_SpreadTextColor.
                theme.Scalper_TimeSales_SpreadBackGroundColor = Color.FromArgb(-8355712);//custom
                theme.Scalper_Tick_BidColor = Color.FromArgb(-14905882);
                theme.Scalper_Tick_AskColor = Color.FromArgb(-4438715);
                // These two packed values are positive and so have the top bit clear. -986896,
                // used for both texts on the following lines, is also the best ask and best bid
                // text.
                theme.Scalper_IncreaseVolumeIndicator_AskBackgroundColor = Color.FromArgb(901662278);
                theme.Scalper_IncreaseVolumeIndicator_BidBackgroundColor= Color.FromArgb(841717483);
                theme.Scalper_IncreaseVolumeIndicator_AskTextColor= Color.FromArgb(-986896);
                theme.Scalper_IncreaseVolumeIndicator_BidTextColor= Color.FromArgb(-986896);
                // Depth ask text is 249, 114, 109 and bid text 93, 177, 249. Both backgrounds
                // below are alpha 128 (50 %) over 39 grey.
                theme.Scalper_MarketDepth_AskTextColor= Color.FromArgb(249, 114, 109);//custom
                theme.Scalper_MarketDepth_BidTextColor= Color.FromArgb(93, 177, 249);//custom
                theme.Scalper_MarketDepth_AskBackgroundColor = Color.FromArgb(128, 39, 39, 39); //custom
                theme.Scalper_MarketDepth_BidBackgroundColor = Color.FromArgb(128, 39, 39, 39); //custom
                theme.Scalper_IncreaseVolumeIndicator_BidFullSumColor = Color.FromArgb(-16482339);
                theme.Scalper_IncreaseVolumeIndicator_AskFullSumColor = Color.FromArgb(-4833216);
                // The best ask and best bid backgrounds are negative packed values, each used
                // once.
                theme.Scalper_MarketDepth_BestAskBackgroundColor = Color.FromArgb(-2083448300);
                theme.Scalper_MarketDepth_BestBidBackgroundColor = Color.FromArgb(-2079299403);
                // FromArgb(0, 0, 0, 0) is fully transparent black. Its ARGB equals that of
                // Color.Empty, but Color equality also compares state and name, so it is not ==
                // Color.Empty and does not report IsEmpty; nor is it the named Color.Transparent.
                theme.Scalper_MarketDepth_SpreadBackgroundColor = Color.FromArgb(0,0,0,0);//custom
                theme.Scalper_MarketDepth_SpreadTextColor= Color.FromArgb(-8355712);//custom
                theme.Scalper_MarketDepth_BestAskTextColor = Color.FromArgb(-986896);
                theme.Scalper_MarketDepth_BestBidTextColor = Color.FromArgb(-986896);
                // Grid and hover pen are single packed values, each used once.
                theme.Scalper_MarketDepth_GridColor = Color.FromArgb(-952880076);
                theme.Scalper_MarketDepth_HoverPenColor = Color.FromArgb(-26368);
                // Ask and bid volume texts are both 227 grey, on the sell and buy packed
                // backgrounds assigned next.
                theme.Scalper_MarketDepth_VolumeAskTextColor = Color.FromArgb(227, 227, 227);
                theme.Scalper_MarketDepth_VolumeBidTextColor = Color.FromArgb(227, 227, 227);
                theme.Scalper_MarketDepth_VolumeAskBackgroundColor= Color.FromArgb(-4833216);//custom
                theme.Scalper_MarketDepth_VolumeBidBackgroundColor = Color.FromArgb(-16482339); //custom
                // Plus and minus orders have transparent backgrounds, so only their text colours
                // mark them.
                theme.Scalper_MarketDepth_PlusOrderBackgroundColor = Color.Transparent;//custom
                theme.Scalper_MarketDepth_PlusOrderTextColor = Color.FromArgb(-13192862);
                theme.Scalper_MarketDepth_MinusOrderBackgroundColor = Color.Transparent;//custom
                theme.Scalper_MarketDepth_MinusOrderTextColor = Color.FromArgb(-3912628);
                // Ask and bid maximum-volume backgrounds share one packed value.
                theme.Scalper_MarketDepth_MaxVolumeAskBackgroundColor = Color.FromArgb(-256);//custom
                theme.Scalper_MarketDepth_MaxVolumeBidBackgroundColor = Color.FromArgb(-256);//custom
                // The modify-order background is mid grey 128.
                theme.Scalper_MarketDepth_ModifyOrderBackground = Color.FromArgb(128, 128, 128);
                theme.Scalper_ImpulceIndicator_BuyBarColor = Color.FromArgb(-16482339);
                theme.Scalper_ImpulceIndicator_SellBarColor = Color.FromArgb(-4833216);
                // Both overflow colours share one packed value, while the in-range buy and sell
                // bars use the side colours above.
                theme.Scalper_ImpulceIndicator_BuyBarOverflowColor= Color.FromArgb(-2894893);
                theme.Scalper_ImpulceIndicator_SellBarOverflowColor = Color.FromArgb(-2894893);
                // The impulse border is 0x33 grey, the same as Scalper_Info_GridColor.
                theme.Scalper_ImpulceIndicator_BorderPenColor = Color.FromArgb(0x33, 0x33, 0x33);
                // The three overlay indicator colours are packed values used only here.
                theme.Scalper_OverlayIndicator_1_Color = Color.FromArgb(-3368653);
                theme.Scalper_OverlayIndicator_2_Color = Color.FromArgb(-3381607);
                theme.Scalper_OverlayIndicator_3_Color = Color.FromArgb(-13395559);
                // This buy-text assignment sits apart from the other TimeSales lines. Placement
                // has no effect, because the property is set only once.
                theme.Scalper_TimeSales_BuyTextColor = Color.White;

                ////scalper
                theme.Scalper_FadeBackGroundColor = Color.FromArgb(190, Color.Black);

                ////// Table /////
                theme.TableHeaderBackColor = Color.FromArgb(0x18, 0x27, 0x37); //rgba(24, 39, 55, 1)
                // Table header text is "#8D97A3" on 0x18, 0x27, 0x37 ("#182737"). Total rows reuse
                // that header background.
                theme.TableHeaderForeColor = Color.FromArgb(0x8d, 0x97, 0xa3); //rgba(141, 151, 163, 1)
                // 0x26, 0x2C, 0x3B is 38, 44, 59, which MarketDepth_TableBackColor and
                // TS_TableBackColor also use.
                theme.TableBackcolor = Color.FromArgb(0x26, 0x2c, 0x3b);  //rgba(38, 44, 59, 1)
                // TableAlternativeBackgroundColor (0x121A24) equals TableRowBackColor below, while
                // TableAlternativeRowBackColor is a separate property with 0x141C27. The two
                // similarly named properties hold different values.
                theme.TableAlternativeBackgroundColor= Color.FromArgb(0x12, 0x1a, 0x24);//#121A24
                // The grid colour 0x20, 0x26, 0x33 is also TimeSelector_Scale_BackColor.
                theme.TableGridColor = Color.FromArgb(0x20, 0x26, 0x33); //rgba(32, 38, 51, 1)
                theme.TableEditingCellBorderColor = Color.FromArgb(0x62, 0xb7, 0xff); //custom //rgba(98, 183, 255, 1)

                // 18, 26, 36 is "#121A24". The time-frame edit rows and the account widget
                // live-stream background use the same value.
                theme.TableRowBackColor = Color.FromArgb(18, 26, 36);//#121A24
                // Parent rows are a lighter blue, 49, 82, 118. Their expand/collapse glyph is 237,
                // 194, 52, turning white on hover.
                theme.TableParentRowBackColor= Color.FromArgb(49, 82, 118);
                theme.TableParentRowExpandCollapseDefaultColor= Color.FromArgb(237, 194, 52);//#EDC234
                theme.TableParentRowExpandCollapseHoverColor= Color.White;
                // 0x14, 0x1C, 0x27 is "#141C27", also the metric card, carousel and
                // market-consensus filter background. It doubles as
                // TableSearchMatchForegroundColor, written 20, 28, 39.
                theme.TableAlternativeRowBackColor = Color.FromArgb(0x14, 0x1c, 0x27);
                theme.TableAlternativeRowForeColor = Color.FromArgb(0xe3, 0xe3, 0xe3); //rgba(227, 227, 227, 1)
                theme.TableForeColor = Color.FromArgb(0xe3, 0xe3, 0xe3); //rgba(227, 227, 227, 1)
                // Total text uses amber 237, 194, 52, the same as the parent-row glyph.
                theme.TableTotalBackColor = Color.FromArgb(0x18, 0x27, 0x37); //rgba(24, 39, 55, 1)
                theme.TableTotalForeColor = Color.FromArgb(237, 194, 52); //custom
                theme.TableGroupForeColor = Color.FromArgb(0xe3, 0xe3, 0xe3); //rgba(227, 227, 227, 1)
                theme.TableExpandedGroupForeColor = Color.FromArgb(0xe3, 0xe3, 0xe3); //rgba(227, 227, 227, 1)
                // A selection keeps the standard light text, and only the background changes to
                // "#3F4B64".
                theme.TableSelectionBackColor = Color.FromArgb(0x3f, 0x4b, 0x64); //rgba(63, 75, 100, 1)
                theme.TableSelectionForeColor = Color.FromArgb(0xe3, 0xe3, 0xe3); //rgba(227, 227, 227, 1)

                // Both hovered colours are Color.Empty, so table hover receives IsEmpty values
                // rather than a visible colour.
                theme.TableHoveredBackgroundColor = Color.Empty;
                theme.TableHoveredBorderColor = Color.Empty;

                theme.TableDisabledForeColor= ColorTranslator.FromHtml("#5C5C5C");
                // Blue 112, 167, 230 is the focus blue. Red 233, 81, 60 is also the active sell
                // background of the chart visual-trading controls.
                theme.TableValueBlueBackColor = Color.FromArgb(112, 167, 230);
                theme.TableValueRedBackColor = Color.FromArgb(233, 81, 60);
                theme.TableValueUpForeColor = Color.FromArgb(169, 200, 24);
                // Up and down values set only a foreground; both backgrounds are Color.Empty.
                theme.TableValueUpBackColor = Color.Empty;//changed
                theme.TableValueDownForeColor = Color.FromArgb(255, 29, 29);
                theme.TableValueDownBackColor = Color.Empty;//changed

                // Vertical name and value text use the same light grey, so in vertical tables
                // names and values differ only by position.
                theme.TableVerticalNameForegroundColor = Color.FromArgb(0xe3, 0xe3, 0xe3);
                theme.TableVerticalValueForegroundColor = Color.FromArgb(0xe3, 0xe3, 0xe3);

                // Each group-row state uses one colour for both background and border, so group
                // rows have no visible outline.
                theme.TableGroupRowDefaultBackgroundColor= ColorTranslator.FromHtml("#243347");
                theme.TableGroupRowHoverBackgroundColor= ColorTranslator.FromHtml("#2B3D55");
                theme.TableGroupRowDefaultBorderColor= ColorTranslator.FromHtml("#243347");
                theme.TableGroupRowHoverBorderColor= ColorTranslator.FromHtml("#2B3D55");

                // A search match is the "#3D9CE4" fill with text in the dark alternative-row tone.
                theme.TableSearchMatchBackgroundColor = Color.FromArgb(61, 156, 228);
                theme.TableSearchMatchForegroundColor = Color.FromArgb(20, 28, 39);

                /////////TimeFrame
                theme.TimeFrameEditForm_TableRow_BackgroudDefaultColor= ColorTranslator.FromHtml("#121A24");//rgba(18, 26, 36, 1)
                // Hovered time-frame rows fill with "#3D9CE4" with light text. The default rows
                // use the table row background.
                theme.TimeFrameEditForm_TableRow_BackgroudHoverColor= ColorTranslator.FromHtml("#3D9CE4"); //rgba(61, 156, 228, 1)
                theme.TimeFrameEditForm_TableRow_ForegroundHoverColor= ColorTranslator.FromHtml("#E3E3E3"); //rgba(227,227,227, 1)

                // Time-frame headers copy the table header colours, in HTML form.
                theme.TimeFrameEditForm_TableHeaderBackColor= ColorTranslator.FromHtml("#182737");  //rgba(24, 39, 55, 1)
                theme.TimeFrameEditForm_TableHeaderForeColor= ColorTranslator.FromHtml("#8D97A3");  //rgba(141, 151, 163, 1)
                // The separator is the panel tone, the same as the popup background set next.
                theme.TimeFrameEditForm_SeparatorColor= ColorTranslator.FromHtml("#2A3C53");

                //TFInfoPopupForm
                theme.TFInfoPopupForm_BackColor= ColorTranslator.FromHtml("#2A3C53");

                /////QuickTable ///
                theme.QuickTable_BorderColor = Color.FromArgb(0x10, 0x17, 0x20);
                // Alpha 128 (50 %) over the table background 38, 44, 59, so a disabled table dims
                // whatever lies behind it.
                theme.QuickTable_DisableTableColor = Color.FromArgb(128, 38, 44, 59);
                // Inactive column-resize lines are "#A9A9A9" (169 grey); active ones use the light
                // accent.
                theme.QuickTable_ColumnResizeNotActiveColor = ColorTranslator.FromHtml("#A9A9A9");
                theme.QuickTable_ColumnResizeActiveColor = Color.FromArgb(98, 183, 255);
                // Old items have a transparent background rather than Color.Empty.
                theme.QuickTable_OldItemBackColor = Color.Transparent;

                // Buy side equals BuyColor. Sell side, 0xEB, 0x5D, 0x48, equals SellColor.
                theme.QuickTable_Side_BuyColor = Color.FromArgb(47, 152, 236);
                theme.QuickTable_Side_SellColor= Color.FromArgb(0xeb, 0x5d, 0x48);

                ///// TableSettings ///
                theme.TableSettingsCategoriesColor = Color.FromArgb(0x10, 0x17, 0x20);
                // Category hover uses the "#3EA7DE" accent over the darkest-base categories, with
                // a panel-tone border.
                theme.TableSettingsCategoriesBackgroundHoverColor = Color.FromArgb(0x3e, 0xa7, 0xde);
                theme.TableSettingsCategoriesBorderColor = Color.FromArgb(0x2a, 0x3c, 0x53);
                // Selected categories are 0x5A, 0x6C, 0x90, the same as
                // DrawingToolsToolBar_HoverBackgroundColor. Text is light grey both selected and
                // unselected.
                theme.TableSettingsSelectedCategoriesColor = Color.FromArgb(0x5a, 0x6c, 0x90);
                theme.TableSettingsCategoriesForeColor = Color.FromArgb(0xe3, 0xe3, 0xe3);
                theme.TableSettingsCategoriesSelectedForeColor = Color.FromArgb(0xe3, 0xe3, 0xe3);

                //TableCustomColumn
                theme.TableCustomColumnButtonBackgroundDisabledColor = Color.FromArgb(128, 62, 167, 222);
                // The disabled background above is this blue at alpha 128 (50 %), and the disabled
                // foreground below is white at 128. A disabled custom-column button is a faded
                // copy of the regular one.
                theme.TableCustomColumnButtonBackgroundRegularColor = Color.FromArgb(255, 62, 167, 222); //255 62 167 222
                theme.TableCustomColumnButtonBackgroundHoverColor = Color.FromArgb(255, 15, 95, 204); //255 15 95 204
                theme.TableCustomColumnButtonForegroundDisabledColor = Color.FromArgb(128, 255, 255, 255);
                theme.TableCustomColumnButtonForegroundNormalColor = Color.FromArgb(255, 255, 255, 255);

                //QuickTree
                theme.QuickTree_BackgroundColor = Color.FromArgb(0x10, 0x17, 0x20); 

                // A selected node fills with 0x40, 0x4C, 0x64 and turns its text "#3D9CE4". The
                // drag-drop line below reuses the selected fill.
                theme.QuickTree_Node_BackgroundSelectedColor = Color.FromArgb(0x40, 0x4c, 0x64);
                theme.QuickTree_Node_ForegroundDefaultColor = Color.FromArgb(0xe3, 0xe3, 0xe3);  //rgba(227,227,227, 1)
                theme.QuickTree_Node_ForegroundSelectedColor = Color.FromArgb(0x3d, 0x9c, 0xe4);  //rgba(61, 156, 228, 1)

                // The description text 0x7A, 0x7D, 0x81 is dimmer than node names, and becomes
                // "#3D9CE4" when the node is selected.
                theme.QuickTree_Node_DescriptionForegroundDefaultColor = Color.FromArgb(0x7a, 0x7d, 0x81);  //rgba(122, 125, 129, 1)

                // Collapsed and expanded nodes use identical colours in every state, so the expand
                // state is not shown by colour. Hover matches default, and selected matches
                // selected-hover.
                theme.QuickTree_Node_Collapsed_ForegroundDefaultColor = Color.FromArgb(0xe3, 0xe3, 0xe3); //rgba(227,227,227, 1)
                theme.QuickTree_Node_Collapsed_ForegroundHoverColor = Color.FromArgb(0xe3, 0xe3, 0xe3);  //rgba(227,227,227, 1)
                theme.QuickTree_Node_Collapsed_ForegroundSelectedDefaultColor = Color.FromArgb(0x3d, 0x9c, 0xe4); //rgba(61, 156, 228, 1)
                theme.QuickTree_Node_Collapsed_ForegroundSelectedHoverColor = Color.FromArgb(0x3d, 0x9c, 0xe4); //rgba(61, 156, 228, 1)

                theme.QuickTree_Node_Expanded_ForegroundDefaultColor = Color.FromArgb(0xe3, 0xe3, 0xe3); //rgba(227,227,227, 1)
                theme.QuickTree_Node_Expanded_ForegroundHoverColor = Color.FromArgb(0xe3, 0xe3, 0xe3);  //rgba(227,227,227, 1)
                theme.QuickTree_Node_Expanded_ForegroundSelectedDefaultColor = Color.FromArgb(0x3d, 0x9c, 0xe4); //rgba(61, 156, 228, 1)
                theme.QuickTree_Node_Expanded_ForegroundSelectedHoverColor = Color.FromArgb(0x3d, 0x9c, 0xe4); //rgba(61, 156, 228, 1)

                theme.QuickTree_Node_DescriptionForegroundSelectedColor = Color.FromArgb(0x3d, 0x9c, 0xe4); //rgba(61, 156, 228, 1)

                // "#828F9D" is the same exchange colour as the symbol lookup list.
                theme.QuickTree_Node_ExchangeForegroundDefaultColor= ColorTranslator.FromHtml("#828F9D");
                theme.QuickTree_Node_ExchangeForegroundSelectedColor= Color.FromArgb(0x3d, 0x9c, 0xe4); //rgba(61, 156, 228, 1)

                // "#FFB300" amber recurs for the portfolio owner column, the position-size
                // calculator, chart alerts and, as 255, 179, 0, the onboarding header.
                theme.QuickTree_Node_SearchMatchForegroundColor = ColorTranslator.FromHtml("#FFB300");

                // The drag-drop line uses the selected node fill.
                theme.QuickTree_Node_DragDropLineColor = Color.FromArgb(0x40, 0x4c, 0x64); //rgba(64, 76, 100, 1)

                //// Content
                theme.ContentColor = Color.FromArgb(0xe3, 0xe3, 0xe3);
                // Content text is the light grey with a black shadow, like labels and links.
                theme.ContentShadowColor = Color.FromArgb(0, 0, 0);

                //// TimeSales ///
                theme.TS_TableBackColor = Color.FromArgb(38, 44, 59);
                // The time-and-sales grid 49, 57, 73 and row 42, 49, 65 are just lighter than the
                // 38, 44, 59 table background.
                theme.TS_GridColor = Color.FromArgb(49, 57, 73);
                theme.TS_RowBackColor = Color.FromArgb(42, 49, 65);
                theme.TS_SelectionBackColor = Color.FromArgb(0x17, 0x21, 0x2e);
                theme.TS_SelectionForeColor = Color.FromArgb(227, 227, 227);
                // Up and down rows get very dark green and red backgrounds, 0x1A in one channel.
                // Up text 0x1186E1 equals TS_cASK, and down text 190, 70, 70 equals the depth
                // layer 0 offer.
                theme.TS_ValueUpBackColor = Color.FromArgb(0x00, 0x1a, 0x00);
                theme.TS_ValueUpForeColor = Color.FromArgb(0x11, 0x86, 0xe1);
                theme.TS_ValueDownBackColor = Color.FromArgb(0x1a, 0x00, 0x00);
                theme.TS_ValueDownForeColor = Color.FromArgb(190, 70, 70);

                // These six text colours pair with the six background properties below by the same
                // name plus "background".
                theme.TS_cMIDLO = Color.FromArgb(0xcd, 0xcd, 0xcd);
                theme.TS_cBIDLO = Color.FromArgb(0xff, 0x80, 0x80);
                theme.TS_cBID = Color.FromArgb(0xbe, 0x46, 0x46);
                theme.TS_cASKHI = Color.FromArgb(0x7a, 0xdf, 0xff);
                theme.TS_cASK = Color.FromArgb(0x11, 0x86, 0xe1);
                theme.TS_cQUOTE = Color.FromArgb(0x95, 0x95, 0x95);

                // Four of the six backgrounds are pure black. Only the BIDLO and ASKHI pair get
                // faint red and blue tints.
                theme.TS_cMIDLObackground = Color.FromArgb(0x00, 0x00, 0x00);
                theme.TS_cBIDLObackground = Color.FromArgb(0x22, 0x00, 0x00);
                theme.TS_cBIDbackground = Color.FromArgb(0x00, 0x00, 0x00);
                theme.TS_cASKHIbackground = Color.FromArgb(0x00, 0x00, 0x22);
                theme.TS_cASKbackground = Color.FromArgb(0x00, 0x00, 0x00);
                theme.TS_cQUOTEbackground = Color.FromArgb(0x00, 0x00, 0x00);

                /////EventLog
                theme.EventLog_RequestBackColor = Color.Empty;
                // Every event kind except margin call and risk warning leaves its background as
                // Color.Empty and sets only text.
                theme.EventLog_RequestForeColor = Color.FromArgb(200, 200, 200);

                theme.EventLog_RefusedBackColor = Color.Empty;
                // Refused and Remove share the text colour 180, 51, 30.
                theme.EventLog_RefusedForeColor= Color.FromArgb(180, 51, 30);

                // Margin call, and risk warning below, use the sell red with 34 grey text.
                theme.EventLog_MarginCallBackColor = Color.FromArgb(0xeb, 0x5d, 0x48);
                theme.EventLog_MarginCallForeColor = Color.FromArgb(34, 34, 34);

                theme.EventLog_FilledBackColor = Color.Empty;
                // Filled, Create and Modify share the green text 55, 117, 14, so those events
                // differ only by text.
                theme.EventLog_FilledForeColor = Color.FromArgb(55, 117, 14);

                theme.EventLog_CreateBackColor = Color.Empty;
                theme.EventLog_CreateForeColor = Color.FromArgb(55, 117, 14);

                theme.EventLog_ModifyBackColor = Color.Empty;
                theme.EventLog_ModifyForeColor = Color.FromArgb(55, 117, 14);

                theme.EventLog_RemoveBackColor = Color.Empty;
                theme.EventLog_RemoveForeColor = Color.FromArgb(180, 51, 30);

                theme.EventLog_RiskWarningBackColor = Color.FromArgb(0xeb, 0x5d, 0x48);
                theme.EventLog_RiskWarningForeColor = Color.FromArgb(34, 34, 34);

                ////OptionMaster
                theme.OptionMaster_RightPanelLeftBorderColor = Color.Empty;
                // Both option-master borders are Color.Empty.
                theme.OptionMaster_InfoPanel_BorderColor = Color.Empty;
                // ATM strike, standard and double-standard bands get progressively darker blues.
                theme.OptionMaster_AtmStrikeColor = Color.FromArgb(0x00, 0x25, 0x3d);
                theme.OptionMaster_StdColor = Color.FromArgb(0x0b, 0x1a, 0x26);
                theme.OptionMaster_stdColor_x_2 = Color.FromArgb(0x08, 0x14, 0x1d);

                // The intrinsic PnL and the VannaVolga model share 204, 51, 0. Ordinary PnL takes
                // the light accent.
                theme.OptionMasterAnalyzerIntrinsicPnLColor = Color.FromArgb(204, 51, 0);
                theme.OptionMasterAnalyzerPnLColor = Color.FromArgb(0x62, 0xb7, 0xff);
                theme.OptionMasterVolatilityModel_VannaVolga = Color.FromArgb(204, 51, 0);

                // The info panel is 0x19, 0x28, 0x3E, and the calculator separator is "#3F4B64".
                theme.OptionMaster_InfoPanel_BackgroundColor = Color.FromArgb(0x19, 0x28, 0x3e);
                theme.OptionMasterCalculatorSeparatorColor = Color.FromArgb(0x3f, 0x4b, 0x64);
                theme.OptionMasterTestOnPaperDenyShortPositionsColor = Color.FromArgb(225, 121, 97);

                ///Tooltip
                theme.Tooltip_BackColor = Color.FromArgb(0x8d, 0xa4, 0xc1);
                // Tooltips are dark text, 0x121A24, on a light 0x8D, 0xA4, 0xC1, the reverse of
                // most panels.
                theme.Tooltip_ForeColor = Color.FromArgb(0x12, 0x1a, 0x24);

                ///NotifyWindow
                theme.NotifyWindow_BackgroundColor = Color.FromArgb(119, 119, 119);
                // The notify window uses black text on 119 grey.
                theme.NotifyWindow_ForegroundColor = Color.Black;

                //DatePicker
                theme.DatePicker_RectFill = Color.FromArgb(51, 153, 255);
                // Date-picker text is light grey, or 95 grey when disabled, and white inside the
                // 51, 153, 255 selection rectangle.
                theme.DatePicker_Text = Color.FromArgb(0xe3, 0xe3, 0xe3);
                theme.DatePicker_TextDisabled = Color.FromArgb(95, 95, 95);
                theme.DatePicker_TextInRect = Color.White;

                // MonthCalendar
                theme.MonthCalendar_Text = Color.FromArgb(0xe3, 0xe3, 0xe3);
                // The text of neighbouring months is alpha 104 (about 41 %) over the light grey,
                // so those days look faded.
                theme.MonthCalendar_DaysHeaderText = Color.FromArgb(0xe3, 0xe3, 0xe3);
                theme.MonthCalendar_TextBlue = Color.FromArgb(60, 135, 195);
                theme.MonthCalendar_TextPrevNext = Color.FromArgb(104, 227, 227, 227);
                theme.MonthCalendar_TextMinMax = Color.FromArgb(68, 68, 68);
                // Back, border and TimePicker_Border_Color all use 0x07, 0x0F, 0x1A.
                theme.MonthCalendar_Back = Color.FromArgb(0x7, 0xf, 0x1a);
                // Selected date fill and current-date border are both "#3D9CE4".
                theme.MonthCalendar_SelectedDateFill = Color.FromArgb(0x3d, 0x9c, 0xe4);
                theme.MonthCalendar_DaysRect = Color.FromArgb(0x3f, 0x4c, 0x65);
                theme.MonthCalendar_DaysNamesBackgroundColor = Color.FromArgb(0x3f, 0x4c, 0x65);
                theme.MonthCalendar_CurDateBorder = Color.FromArgb(0x3d, 0x9c, 0xe4);
                theme.MonthCalendar_Rect = Color.FromArgb(0x1d, 0x2e, 0x48);
                theme.MonthCalendar_TextInRect = Color.FromArgb(227, 227, 227);
                // The panel, label and calendar backgrounds are all the panel tone.
                theme.MonthCalendar_Panel_BackColor = Color.FromArgb(0x2a, 0x3c, 0x53);
                theme.MonthCalendar_Label_BackColor = Color.FromArgb(0x2a, 0x3c, 0x53);
                theme.MonthCalendar_Label_ForeColor = Color.FromArgb(0xe3, 0xe3, 0xe3);
                theme.MonthCalendar_BackColor = Color.FromArgb(0x2a, 0x3c, 0x53);
                theme.MonthCalendar_Border = Color.FromArgb(0x7, 0xf, 0x1a);
                // The selected-day border is transparent, so a selected day is shown by its fill
                // only.
                theme.MonthCalendar_SelectedDay_BorderColor = Color.Transparent;
                

                //TimePicker
                theme.TimePicker_Text_Color = Color.FromArgb(0xe3, 0xe3, 0xe3);
                // A focused time score darkens from 0x3F, 0x4B, 0x64 to 0x35, 0x41, 0x5A. The
                // slider fills with "#3EA7DE".
                theme.TimePicker_Score_BackgroundDefault_Color = Color.FromArgb(0x3f, 0x4b, 0x64);
                theme.TimePicker_Score_BackgroundFocused_Color = Color.FromArgb(0x35, 0x41, 0x5a);
                theme.TimePicker_Border_Color = Color.FromArgb(0x7, 0xf, 0x1a);
                theme.TimePicker_Slider_Default_Color = Color.FromArgb(0x55, 0x65, 0x83);
                theme.TimePicker_Slider_Filled_Color = Color.FromArgb(0x3e, 0xa7, 0xde);

                // AdvancedColorDialog
                theme.ColorDialog_BorderPaletteColor= Color.FromArgb(17,17,17);

                //ColorPicker
                theme.ColorAdvancedSelector_BorderHoverColor= Color.FromArgb(61,156, 228);
                // The default border 44, 51, 71 is "#2C3347", the text-box border. Hover is
                // "#3D9CE4".
                theme.ColorAdvancedSelector_BorderDefaultColor = Color.FromArgb(44, 51, 71);
                theme.ColorAdvancedSelector_BorderDisabledColor = Color.FromArgb(0x08, 0x0b, 0x10);
                // The disabled border and disabled fill are the same near-black, so a disabled
                // selector shows as a solid dark block.
                theme.ColorAdvancedSelector_DisabledColor = Color.FromArgb(0x08, 0x0b, 0x10);

                //AdvancedToolTip
                theme.ToolTipInfo_ErrorColor= Color.FromArgb(255, 88, 88);
                // Error is 255, 88, 88 and info is 0, 193, 0.
                theme.ToolTipInfo_InfoColor= Color.FromArgb(0,193, 0);

                // The top and bottom lines, 71 and 69 grey, are nearly the same.
                theme.ToolTipInfo_TopLineColor= Color.FromArgb(71, 71, 71);
                theme.ToolTipInfo_BottomLineColor= Color.FromArgb(69, 69, 69);

                // HistoryScrollBar
                theme.HistoryScrollBar_ScrollColor= Color.FromArgb(170, 170, 170);
                // Scroll 170 grey with a black border.
                theme.HistoryScrollBar_BorderColor= Color.FromArgb(0, 0, 0);

                //Browser
                theme.BrowserPanelBackgroundColor = Color.FromArgb(34, 34, 34);
                // The browser top panel is the darkest base, the buttons use the table-header
                // background, and a page with no document gets the table background.
                theme.BrowserPanelTopPanelColor = Color.FromArgb(16, 23, 32);
                theme.BrowserPanelButtonsColor = Color.FromArgb(0x18, 0x27, 0x37);
                theme.BrowserPanelButtonsBorderColor= Color.FromArgb(0x2a, 0x3c, 0x53);
                theme.BrowserPanelNoDocumentBackColor= Color.FromArgb(38, 44, 59);
                theme.BrowserPanelForeColor = Color.FromArgb(170, 170, 170);

                //AccountPerformance
                theme.Sigarete_LeftColor = Color.FromArgb(215, 90, 60);
                // Left and right bars use distinct orange-red and blue. Empty bars are near-black
                // 20 grey with black borders.
                theme.Sigarete_RightColor = Color.FromArgb(100, 180, 255);
                theme.Sigarete_TextSubItemsColor = Color.FromArgb(200, 200, 200);
                theme.Sigarete_TopLabelColor = Color.FromArgb(200, 200, 200);
                theme.Sigarete_EmptyBarColor = Color.FromArgb(20, 20, 20);
                theme.Sigarete_BorderColor = Color.Black;

                // Header hover equals header default for background, border and text, so
                // collapsible headers show no hover change by colour.
                theme.CollapsiblePanel_BackColor = Color.FromArgb(31, 45, 62);
                theme.CollapsiblePanel_HeaderBackColor = Color.FromArgb(0x2a, 0x3c, 0x53);
                theme.CollapsiblePanel_HeaderHoverBackColor= Color.FromArgb(0x2a, 0x3c, 0x53);
                theme.CollapsiblePanel_HeaderBorderColor= Color.FromArgb(24, 24, 24);
                theme.CollapsiblePanel_HeaderHoverBorderColor = Color.FromArgb(24, 24, 24);
                theme.CollapsiblePanel_HeaderTextColor = Color.FromArgb(0xe3, 0xe3, 0xe3);
                theme.CollapsiblePanel_HeaderHoverTextColor= Color.FromArgb(0xe3, 0xe3, 0xe3);

                // Positive is amber 233, 176, 78 and negative 215, 90, 60. Both recur in the
                // drawdown colours below. N/A, text and additional text share 166, 168, 171.
                theme.LabelsControl_PositiveColor= Color.FromArgb(233, 176, 78);
                theme.LabelsControl_NegativeColor= Color.FromArgb(215, 90, 60);
                theme.LabelsControl_NAColor= Color.FromArgb(166, 168, 171);
                theme.LabelsControl_TextColor= Color.FromArgb(166, 168, 171);
                theme.LabelsControl_AdditionalTextColor= Color.FromArgb(166, 168, 171);
                theme.LabelsControl_SeparatorColor= Color.FromArgb(17, 17, 17);

                // The container and collapsed panels match CollapsiblePanel_BackColor, 31, 45, 62.
                theme.AccountPerformance_ContainerBackColor= Color.FromArgb(31, 45, 62);
                theme.AccountPerformance_CollapsedPanelBackColor= Color.FromArgb(31, 45, 62);

                // Selected legend text is 45, 170, 225 against 198 grey.
                theme.AccountPerformance_TradePopulationLegendFontColor= Color.FromArgb(198, 198, 198);
                theme.AccountPerformance_TradePopulationLegendSelectedFontColor= Color.FromArgb(45, 170, 225);
                
                // The maximal drawdown label and line share the positive amber, the average label
                // and line share light grey, and both percent values use 125, 128, 132.
                theme.AccountPerformance_DrawDownsMaximalLabelColor= Color.FromArgb(233, 176, 78);
                theme.AccountPerformance_DrawDownsMaximalValueColor= Color.FromArgb(227, 227, 227);
                theme.AccountPerformance_DrawDownsMaximalValuePercentColor= Color.FromArgb(125, 128, 132);
                theme.AccountPerformance_DrawDownsMaximalLineColor= Color.FromArgb(233, 176, 78);

                theme.AccountPerformance_DrawDownsAverageLabelColor= Color.FromArgb(227, 227, 227);
                theme.AccountPerformance_DrawDownsAverageValueColor= Color.FromArgb(227, 227, 227);
                theme.AccountPerformance_DrawDownsAverageValuePercentColor= Color.FromArgb(125, 128, 132);
                theme.AccountPerformance_DrawDownsAverageLineColor= Color.FromArgb(227, 227, 227);

                theme.AccountPerformance_DrawDownsAbsoluteLabelColor= Color.FromArgb(150, 150, 150);
                // The absolute drawdown value uses the negative 215, 90, 60, the same as the
                // crosshair negative data and Sigarete_LeftColor.
                theme.AccountPerformance_DrawDownsAbsoluteValueColor= Color.FromArgb(215, 90, 60);
                // The cumulative PnL chart uses the darkest base as background and scale, and the
                // chart grid's alpha-126 grey.
                theme.AccountPerformance_CumulativePlChartBackColor= Color.FromArgb(16, 23, 32);
                theme.AccountPerformance_CumulativePlChartGridColor= Color.FromArgb(126, 64, 76, 90);
                theme.AccountPerformance_CumulativePlChartScaleBackColor = Color.FromArgb(0x10, 0x17, 0x20);
                theme.AccountPerformance_CumulativePlChartScaleTextColor = Color.FromArgb(0xa6, 0xa8, 0xab);

                // Gross positive and negative bars are darker than their net counterparts, so net
                // stands out within each sign.
                theme.AccountPerformance_AgregatePlChartGrossPositive = Color.FromArgb(38, 99, 45);
                theme.AccountPerformance_AgregatePlChartNetPositive = Color.FromArgb(4, 176, 96);
                theme.AccountPerformance_AgregatePlChartGrossNegative = Color.FromArgb(168, 39, 8);
                theme.AccountPerformance_AgregatePlChartNetNegative = Color.FromArgb(193, 89, 58);
                theme.AccountPerformance_AgregatePlChartZeroLineColor= Color.FromArgb(76, 90, 117);

                // Series 1 to 7 are alpha 80 (about 31 %) through FromArgb; series 8 to 21 come
                // opaque from HTML strings, so the first seven look lighter on the chart.
                theme.AccountPerformance_TradePopulationSerieColor1= Color.FromArgb(80, 70, 190, 162);
                theme.AccountPerformance_TradePopulationSerieColor2= Color.FromArgb(80, 156, 200, 65);
                theme.AccountPerformance_TradePopulationSerieColor3= Color.FromArgb(80, 250, 232, 62); 
                theme.AccountPerformance_TradePopulationSerieColor4= Color.FromArgb(80, 245, 128, 35);
                theme.AccountPerformance_TradePopulationSerieColor5= Color.FromArgb(80, 236,  28, 90);
                theme.AccountPerformance_TradePopulationSerieColor6= Color.FromArgb(80, 100, 75, 158);  
                theme.AccountPerformance_TradePopulationSerieColor7= Color.FromArgb(80, 61, 129, 194); 

                // These fourteen opaque series colours continue the numbering from the translucent
                // group above.
                theme.AccountPerformance_TradePopulationSerieColor8= ColorTranslator.FromHtml("#FF0033"); 
                theme.AccountPerformance_TradePopulationSerieColor9= ColorTranslator.FromHtml("#0099FF");
                theme.AccountPerformance_TradePopulationSerieColor10= ColorTranslator.FromHtml("#6633FF");
                theme.AccountPerformance_TradePopulationSerieColor11= ColorTranslator.FromHtml("#CCCC00");
                theme.AccountPerformance_TradePopulationSerieColor12= ColorTranslator.FromHtml("#FF33CC");
                theme.AccountPerformance_TradePopulationSerieColor13= ColorTranslator.FromHtml("#FF9999");
                theme.AccountPerformance_TradePopulationSerieColor14= ColorTranslator.FromHtml("#CC3366");
                theme.AccountPerformance_TradePopulationSerieColor15= ColorTranslator.FromHtml("#CC00FF");
                theme.AccountPerformance_TradePopulationSerieColor16= ColorTranslator.FromHtml("#FF9966");
                theme.AccountPerformance_TradePopulationSerieColor17= ColorTranslator.FromHtml("#CC6600");
                theme.AccountPerformance_TradePopulationSerieColor18= ColorTranslator.FromHtml("#FFCC00");
                theme.AccountPerformance_TradePopulationSerieColor19= ColorTranslator.FromHtml("#66FFFF");
                theme.AccountPerformance_TradePopulationSerieColor20= ColorTranslator.FromHtml("#FFFF33");
                theme.AccountPerformance_TradePopulationSerieColor21= ColorTranslator.FromHtml("#33FF00");

                // The crosshair background is black at alpha 128 (50 %).
                theme.AccountPerformance_AdvancedCroshHairBackColor= Color.FromArgb(128, Color.Black);
                theme.AccountPerformance_AdvancedCroshHairLabelsColor = Color.FromArgb(180, 180, 180);
                theme.AccountPerformance_AdvancedCroshHairDataPositiveColor = Color.FromArgb(25, 150, 250);
                theme.AccountPerformance_AdvancedCroshHairDataNegativeColor = Color.FromArgb(215, 90, 60);
                theme.AccountPerformance_AdvancedCroshHairAdditionalDataColor = Color.White;

                // The halo pen is white at alpha 60 (about 24 %).
                theme.AccountPerformance_ChartHaloPenColor = Color.FromArgb(60, Color.White);
                theme.AccountPerformance_ChartPointColor = Color.FromArgb(0, 110, 200);

                // Win green, loss red and blue-positive are the three table value colours.
                theme.AccountPerformance_Table_WinColor = Color.FromArgb(103, 162, 61);
                theme.AccountPerformance_Table_LossColor = Color.FromArgb(255, 0, 0);
                theme.AccountPerformance_Table_BluePositiveColor = Color.FromArgb(0, 174, 255);

                //Search
                theme.SearchBorderColor= Color.FromArgb(0,0,0);
                // The search control is the panel tone with a black border, 0x84 grey info text
                // and a 0x3A, 0x52, 0x70 separator.
                theme.SearchControlBackground= Color.FromArgb(0x2a, 0x3c, 0x53);
                theme.SearchControlForegroundInfoTextColor= Color.FromArgb(0x84, 0x84, 0x84);
                theme.SearchControlInfoTextSeparatorColor= Color.FromArgb(0x3a, 0x52, 0x70);

                //chat
                theme.ChatRoomLabelForeColor = Color.FromArgb(220, 220, 220);
                // The chat panel is black. Incoming and outgoing messages get two dark blues, and
                // selection uses 0, 105, 200.
                theme.ChatMessagePanelBackColor = Color.FromArgb(0, 0, 0);
                theme.ChatSelectedRowBackColor = Color.FromArgb(14, 44, 75);
                theme.ChatMessageInColor = Color.FromArgb(17, 44, 75);
                theme.ChatMessageOutColor = Color.FromArgb(16, 62, 84);
                theme.ChatMessageTextColor = Color.FromArgb(200, 200, 200);
                theme.ChatMessageTimeColor = Color.FromArgb(0x96, 0x96, 0x96);
                theme.ChatMessageHeaderTextColor = Color.FromArgb(100, 185, 255);
                theme.ChatMessageSeparatorColor= Color.FromArgb(25, 105, 190);
                theme.ChatMessageSelectionColor= Color.FromArgb(0, 105, 200);
                theme.ChatMemberLabelForeColor = Color.FromArgb(130, 130, 130);
                theme.ChatMemberLabelHoverColor = Color.FromArgb(0, 120, 255);    
                // DragFormBackColor is a separate property from DragForm_BackColor set earlier,
                // with a different value.
                theme.DragFormBackColor = Color.FromArgb(150,150,150);

                //Deal Ticket
                theme.DealTicket_MarginTitleColor = Color.FromArgb(0xe3, 0xe3, 0xe3);
                // Margin titles are light grey, and messages use 130, 143, 157.
                theme.DealTicket_MessageColor = Color.FromArgb(130, 143, 157);

                ///// Dashboard ///
                theme.AccountGroupBackColor = Color.FromArgb(0x20, 0x2e, 0x3f); //rgba(32, 46, 63, 1)
                // Account, clock and symbol groups share the 0x20, 0x2E, 0x3F background, 0xA0
                // labels and 0xE6 values.
                theme.AccountNameColor = Color.FromArgb(0xe6, 0xe6, 0xe6); //rgba(230, 230, 230, 1)
                theme.AccountItemLabelColor = Color.FromArgb(0xa0, 0xa0, 0xa0); //rgba(160, 160, 160, 1)
                theme.AccountItemValueColor = Color.FromArgb(0xe6, 0xe6, 0xe6); //rgba(230, 230, 230, 1)
                theme.ClockGroupBackColor = Color.FromArgb(0x20, 0x2e, 0x3f); //rgba(32, 46, 63, 1)
                theme.ClockTownLabelColor = Color.FromArgb(0xa0, 0xa0, 0xa0); //rgba(160, 160, 160, 1)
                theme.ClockTimeLabelColor = Color.FromArgb(0xe6, 0xe6, 0xe6); //rgba(230, 230, 230, 1)
                // The UTC label is 0xBD, between the label and value greys.
                theme.ClockUTCLabelColor = Color.FromArgb(0xbd, 0xbd, 0xbd); //rgba(189, 189, 189, 1)

                // Symbol groups follow the same background and grey scheme as account and clock
                // groups.
                theme.SymbolGroupBackColor = Color.FromArgb(0x20, 0x2e, 0x3f); //rgba(32, 46, 63, 1)
                theme.SymbolNameColor = Color.FromArgb(0xa0, 0xa0, 0xa0); //rgba(160, 160, 160, 1)
                theme.SymbolLastPriceColor = Color.FromArgb(0xe6, 0xe6, 0xe6); //rgba(230, 230, 230, 1)
                // Negative change is 0xBE, 0x32, 0x19 and positive 0x5F, 0x91, 0x19, both muted
                // compared with the table up and down colours.
                theme.SymbolNegativeChangeColor = Color.FromArgb(0xbe, 0x32, 0x19); //rgba(190, 50, 25, 1)
                theme.SymbolPostitiveChangeColor = Color.FromArgb(0x5f, 0x91, 0x19); //rgba(95, 145, 25, 1)

                //Smily
                theme.VolatilitySmily_LineColor_Color2 = Color.FromArgb(255, 255, 127);
                // Each numbered smile line has its own distinct hue, assigned in numeric order.
                theme.VolatilitySmily_LineColor_Color3 = Color.FromArgb(127, 255, 216);
                theme.VolatilitySmily_LineColor_Color4 = Color.FromArgb(230, 185, 51);
                theme.VolatilitySmily_LineColor_Color5 = Color.FromArgb(255, 50, 166);
                theme.VolatilitySmily_LineColor_Color6 = Color.FromArgb(77, 255, 122);
                theme.VolatilitySmily_LineColor_Color7 = Color.FromArgb(51, 140, 230);
                theme.VolatilitySmily_LineColor_Color8 = Color.FromArgb(216, 127, 255);
                theme.VolatilitySmily_LineColor_Color9 = Color.FromArgb(216, 255, 127);
                theme.VolatilitySmily_LineColor_Color10 = Color.FromArgb(26, 205, 160);
                theme.VolatilitySmily_LineColor_Color11 = Color.FromArgb(255, 166, 77);
                theme.VolatilitySmily_LineColor_Color12 = Color.FromArgb(255, 102, 147);
                theme.VolatilitySmily_LineColor_Color13 = Color.FromArgb(147, 255, 102);
                theme.VolatilitySmily_LineColor_Color14 = Color.FromArgb(102, 236, 255);
                theme.VolatilitySmily_LineColor_Color15 = Color.FromArgb(127, 172, 255);
                theme.VolatilitySmily_LineColor_Color16 = Color.FromArgb(230, 230, 51);
                theme.VolatilitySmily_LineColor_Color17 = Color.FromArgb(102, 102, 255);
                theme.VolatilitySmily_LineColor_Color18 = Color.FromArgb(255, 127, 255);
                theme.VolatilitySmily_LineColor_Color19 = Color.FromArgb(26, 205, 205);
                theme.VolatilitySmily_LineColor_Color20 = Color.FromArgb(236, 102, 255);
                theme.VolatilitySmily_LineColor_Color21 = Color.FromArgb(255, 224, 179);
                theme.VolatilitySmily_LineColor_Color22 = Color.FromArgb(255, 77, 211);
                theme.VolatilitySmily_LineColor_Color23 = Color.FromArgb(102, 255, 102);
                theme.VolatilitySmily_LineColor_Color24 = Color.FromArgb(172, 127, 255);
                theme.VolatilitySmily_LineColor_Color25 = Color.FromArgb(255, 77, 77);

                //NewDictionary 
                theme.AlgoNewDictionary_SyntaxHighlight_Keyword = Color.MediumTurquoise;
                // Syntax categories mostly share MediumTurquoise. Operators are Thistle, strings
                // and verbatim strings LightGray, both comment kinds LightGreen, and default text
                // White.
                theme.AlgoNewDictionary_SyntaxHighlight_Namespace = Color.MediumTurquoise;
                theme.AlgoNewDictionary_SyntaxHighlight_MethodParameter = Color.MediumTurquoise;
                theme.AlgoNewDictionary_SyntaxHighlight_Statement = Color.MediumTurquoise;
                theme.AlgoNewDictionary_SyntaxHighlight_Modifier = Color.MediumTurquoise;
                theme.AlgoNewDictionary_SyntaxHighlight_ValueType = Color.MediumTurquoise;
                theme.AlgoNewDictionary_SyntaxHighlight_ReferenceType= Color.MediumTurquoise;
                theme.AlgoNewDictionary_SyntaxHighlight_Operator = Color.Thistle;
                theme.AlgoNewDictionary_SyntaxHighlight_String = Color.LightGray;
                theme.AlgoNewDictionary_SyntaxHighlight_VerbatimString = Color.LightGray;
                theme.AlgoNewDictionary_SyntaxHighlight_Comment = Color.LightGreen;
                theme.AlgoNewDictionary_SyntaxHighlight_MultiLineComment = Color.LightGreen;
                theme.AlgoNewDictionary_SyntaxHighlight_PreprocessorDirective = Color.MediumTurquoise;
                theme.AlgoNewDictionary_SyntaxHighlight_Default= Color.White;

                // The dictionary panel text is 0xCC grey, subheaders white, and mono blocks sit on
                // the darkest base.
                theme.AlgoNewDictionary_PanelTextColor = Color.FromArgb(0xcc, 0xcc, 0xcc);
                theme.AlgoNewDictionary_SubheaderColor = Color.FromArgb(255, 255, 255);
                theme.AlgoNewDictionary_MonoBlockBackgroudColor = Color.FromArgb(0x10, 0x17, 0x20);
                theme.AlgoNewDictionary_HeaderTypeNameColor = Color.FromArgb(0xbe, 0xbe, 0xbe);
                // The header border is 0x4A grey, and argument descriptions are a dim 0x66 grey.
                theme.AlgoNewDictionary_PanelHeaderBorderColor = Color.FromArgb(0x4a, 0x4a, 0x4a);
                theme.AlgoNewDictionary_ArgumentDescriptionTextColor = Color.FromArgb(0x66, 0x66, 0x66);



                //// Level2 ///
                theme.TickLevel2_BidColor = Color.FromArgb(70, 17, 134, 225);
                // The old bid and ask entries are the new colours below at alpha 70 (about 27 %).
                // New bid 17, 134, 225 equals TS_cASK, and new ask 190, 70, 70 equals TS_cBID.
                theme.TickLevel2_AskColor = Color.FromArgb(70, 190, 70, 70);
                theme.TickLevel2_BidNewColor = Color.FromArgb(17, 134, 225);
                theme.TickLevel2_AskNewColor = Color.FromArgb(190, 70, 70);

                //FillSettings
                theme.TickLevel2_FontColor = Color.FromArgb(155, 255, 255, 255);

                //ToolStrip
                theme.ToolStripSeparatorColor=  Color.FromArgb(0x10, 0x17, 0x20);
                // Toolstrip items take the panel tone; active and active-hover items both use
                // "#3EA7DE", so hover does not change an active item.
                theme.ToolStripItemBackColor=  Color.FromArgb(0x2a, 0x3c, 0x53);
                theme.ToolStripItemActiveBackColor= Color.FromArgb(0x3e, 0xa7, 0xde);
                theme.ToolStripItemActiveHoverBackColor= Color.FromArgb(0x3e, 0xa7, 0xde);
                // 0xA3, 0xAD, 0xBA appears only here.
                theme.ToolStripItemImageAndTextForeColor = Color.FromArgb(0xa3, 0xad, 0xba);

                //LoadAnimation
                theme.LoadAnimationControl_BackgroundColor = Color.FromArgb(0x10, 0x17, 0x20);

                //DrawingToolBar
                theme.DrawingToolBar_HoverButtonBackgroundColor = Color.FromArgb(0x3e, 0xa7, 0xde);
                // Only the idle, inactive button uses the panel tone. Hover, active and
                // active-hover all use the "#3EA7DE" accent.
                theme.DrawingToolBar_DefaultButtonBackgroundColor = Color.FromArgb(0x2a, 0x3c, 0x53);
                theme.DrawingToolBar_ActiveDefaultButtonBackgroundColor = Color.FromArgb(0x3e, 0xa7, 0xde);
                theme.DrawingToolBar_ActiveHoverButtonBackgroundColor = Color.FromArgb(0x3e, 0xa7, 0xde);

                //DrawingToolsToolBar
                theme.DrawingToolsToolBar_DefaultBackgroundColor = Color.FromArgb(0x3f, 0x4b, 0x63);
                // The drawing-tools text stays light grey on hover, while the background lightens
                // from 0x3F, 0x4B, 0x63 to 0x5A, 0x6C, 0x90.
                theme.DrawingToolsToolBar_DefaultForegroundColor = Color.FromArgb(0xe3, 0xe3, 0xe3);
                theme.DrawingToolsToolBar_HoverBackgroundColor = Color.FromArgb(0x5a, 0x6c, 0x90);
                theme.DrawingToolsToolBar_HoverForegroundColor = Color.FromArgb(0xe3, 0xe3, 0xe3);

                //OeMarketDataControl ///
                theme.OeMarketDataControl_BackgroundHoverColor = Color.FromArgb(18, 26, 36);
                // Default background and border are the header tone 0x182737, and hover background
                // and border are 18, 26, 36. Each state's border matches its fill.
                theme.OeMarketDataControl_BackgroundDefaultColor = Color.FromArgb(0x18, 0x27, 0x37);
                theme.OeMarketDataControl_BorderHoverColor = Color.FromArgb(18, 26, 36);
                theme.OeMarketDataControl_BorderDefaultColor = Color.FromArgb(0x18, 0x27, 0x37);
                // The VWAP panel hover background goes to the header tone, while both its borders
                // stay at the panel tone.
                theme.OeMarketDataControl_ShowVwapPanel_BackgroundDefaultColor = Color.FromArgb(0x2a, 0x3c, 0x53);
                theme.OeMarketDataControl_ShowVwapPanel_BackgroundHoverColor = Color.FromArgb(0x18, 0x27, 0x37);
                theme.OeMarketDataControl_ShowVwapPanel_BorderDefaultColor = Color.FromArgb(0x2a, 0x3c, 0x53);
                theme.OeMarketDataControl_ShowVwapPanel_BorderHoverColor = Color.FromArgb(0x2a, 0x3c, 0x53);
                // The spread label text is the standard light grey.
                theme.OeMarketDataControl_ShowVwapPanel_SpreadLabelForegroundColor = Color.FromArgb(0xe3, 0xe3, 0xe3);

                // Found nodes use 0xB4 grey, non-owner accounts light grey, and logged accounts
                // 0x40, 0x4C, 0x64.
                theme.AccountLookupFoundNodeColor = Color.FromArgb(0xb4, 0xb4, 0xb4);
                theme.AccountLookupNotOwnerColor = Color.FromArgb(0xe3, 0xe3, 0xe3);
                theme.AccountLookupLoggedColor = Color.FromArgb(0x40, 0x4c, 0x64);

                //Menus
                theme.MenuStripDotColor= Color.FromArgb(98, 183, 255); 
                // The menu dot and the unread state both use the light accent.
                theme.menuUnreadedStateColor= Color.FromArgb(98, 183, 255);

                //Time Selector
                theme.TimeSelectorScaleRegionColor= Color.FromArgb(98, 183, 255);
                // The disabled region 48, 57, 75 is the "#30394B" disabled tone. Hover brightens
                // to 38, 158, 226.
                theme.TimeSelectorScaleRegionDisabledColor= Color.FromArgb(48, 57, 75);
                theme.TimeSelectorScaleRegionHoverColor= Color.FromArgb(38, 158, 226);
                theme.TimeSelectorBilletBackColorHover= Color.FromArgb(0x18, 0x18, 0x18);
                theme.TimeSelectorFontColorDisabled = Color.FromArgb(122, 125, 130);
                // Enabled scale text is the named Gray (128), and disabled text is 122, 125, 130.
                theme.TimeSelectorFontColor = Color.Gray;

                //Forward Curve
                theme.ForwardCurveLine1Color = Color.FromArgb(239, 83, 80);
                // Five forward-curve lines with distinct hues.
                theme.ForwardCurveLine2Color = Color.FromArgb(102, 187, 106);
                theme.ForwardCurveLine3Color = Color.FromArgb(0xab, 0x47, 0xbc);
                theme.ForwardCurveLine4Color = Color.FromArgb(255, 167, 38);
                theme.ForwardCurveLine5Color = Color.FromArgb(92, 107, 192);

                //Diagram
                theme.DiagramBackColor = Color.FromArgb(20, 20, 20);
                // The diagram is white text on 20 grey.
                theme.DiagramFontColor = Color.FromArgb(255, 255, 255);

                //Trading Ideas
                theme.TradingIdeas_StrategyCard_NameColor = Color.FromArgb(98, 183, 255);
                // Strategy-card names take the light accent; the current step is a 0x6C grey.
                theme.TradingIdeas_CurrentStep = Color.FromArgb(0x6c, 0x6c, 0x6c);
                theme.TradingIdeas_TradingIdeaControl_TitleForeColor = Color.FromArgb(255, 190, 0);
                theme.TradingIdeas_TradingIdeaControl_NameForeColor = Color.FromArgb(255, 255, 255);
                // Company text 135, 178, 91 and attachment text 135, 177, 91 are separate literals
                // that differ by one in green.
                theme.TradingIdeas_TradingIdeaControl_CompanyForeColor = Color.FromArgb(135, 178, 91);
                theme.TradingIdeas_TradingIdeaControl_LifeTimeForeColor = Color.FromArgb(54, 173, 255);
                // Expired lifetime text is pure red, against 54, 173, 255 for an active lifetime.
                theme.TradingIdeas_TradingIdeaControl_LifeTimeExpiredColor = Color.FromArgb(255, 0, 0);
                theme.TradingIdeas_TradingIdeaControl_AttachmentExtHoverForeColor = Color.FromArgb(3, 169, 244);
                theme.TradingIdeas_TradingIdeaControl_AttachmentExtDefaultForeColor = Color.FromArgb(0xc4, 0xc4, 0xc4);
                theme.TradingIdeas_TradingIdeaControl_AttachmentForeColor = Color.FromArgb(135, 177, 91);
                // The hover background is 28, 60, 85 with a darkest-base border. The default
                // border is Color.Empty.
                theme.TradingIdeas_TradingIdeaControl_HoverBackColor = Color.FromArgb(28, 60, 85);
                theme.TradingIdeas_TradingIdeaControl_HoverBorderColor = Color.FromArgb(0x10, 0x17, 0x20);
                theme.TradingIdeas_TradingIdeaControl_DefaultBorderColor = Color.Empty;
                // The counter background 255, 190, 0 is the same amber as the title text and
                // ConnectionStatus_ReconnectingColor. The counter text is the panel tone.
                theme.TradingIdeas_BackGround_CounterColor = Color.FromArgb(255, 190, 0);
                theme.TradingIdeas_TradingIdeaControl_NotSeenBackgroundColor = Color.FromArgb(0x20, 0x2e, 0x40);
                theme.TradingIdeas_ForeGround_CounterColor = Color.FromArgb(0x2a, 0x3c, 0x53);

                // Day, hour, minute and second circles each get a distinct colour; the day circle
                // reuses amber 237, 194, 52.
                theme.TradingIdeas_ExpirationDateLabel_DayCircle_Color = Color.FromArgb(237, 194, 52);
                theme.TradingIdeas_ExpirationDateLabel_HourCircle_Color = Color.FromArgb(0x8f, 0x00, 0xff);
                theme.TradingIdeas_ExpirationDateLabel_MinuteCircle_Color = Color.FromArgb(93, 156, 24);
                theme.TradingIdeas_ExpirationDateLabel_SecondCircle_Color = Color.FromArgb(0xde, 0x3e, 0x3e);

                // Take-profit is green, stop-loss red, and limit values the light accent. The
                // label colour is Color.Empty.
                theme.TradingIdeas_TradingIdeaControl_OE_TpValueColor = Color.FromArgb(0x7d, 0xc0, 0x37);
                theme.TradingIdeas_TradingIdeaControl_OE_SlValueColor = Color.FromArgb(251, 9, 9);
                theme.TradingIdeas_TradingIdeaControl_OE_LimitValueColor = Color.FromArgb(98, 183, 255);
                theme.TradingIdeas_TradingIdeaControl_OE_LabelColor = Color.Empty;

                // The client background is the panel tone, and comment text light grey.
                theme.TradingIdeas_ClientBackColor = Color.FromArgb(0x2a, 0x3c, 0x53);
                theme.TradingIdeas_Comment_TextColor = Color.FromArgb(0xe3, 0xe3, 0xe3);

                // The sell icon 186, 6, 6 and the buy icon 51, 157, 230 are distinct from BuyColor
                // and SellColor.
                theme.TradingIdeas_SellIconColor = Color.FromArgb(186,6,6);
                theme.TradingIdeas_BuyIconColor = Color.FromArgb(51, 157, 230);

                // The chart-control border is the panel tone.
                theme.TradingIdeas_ChartControl_BorderColor= Color.FromArgb(0x2a, 0x3c, 0x53);

                //Automated Trading Ideas
                theme.TradingIdeaCarouselBondHoveredColor = ColorTranslator.FromHtml("#318138");
                // For every asset class in the carousel, the hovered colour is a darker shade of
                // the default colour.
                theme.TradingIdeaCarouselBondDefaultColor = ColorTranslator.FromHtml("#3DA646");

                theme.TradingIdeaCarouselCFDHoveredColor = ColorTranslator.FromHtml("#965BAE");
                theme.TradingIdeaCarouselCFDDefaultColor = ColorTranslator.FromHtml("#DA80FF");

                theme.TradingIdeaCarouselCRYHoveredColor = ColorTranslator.FromHtml("#3AA99A");
                theme.TradingIdeaCarouselCRYDefaultColor = ColorTranslator.FromHtml("#55EFDB");

                theme.TradingIdeaCarouselEquitiesHoveredColor = ColorTranslator.FromHtml("#B24545");
                theme.TradingIdeaCarouselEquitiesDefaultColor = ColorTranslator.FromHtml("#FF6767");

                theme.TradingIdeaCarouselETFHoveredColor = ColorTranslator.FromHtml("#6C94B0");
                theme.TradingIdeaCarouselETFDefaultColor = ColorTranslator.FromHtml("#96D3FF");

                theme.TradingIdeaCarouselFuturesHoveredColor = ColorTranslator.FromHtml("#B77724");
                theme.TradingIdeaCarouselFuturesDefaultColor = ColorTranslator.FromHtml("#FFA531");

                theme.TradingIdeaCarouselForwardHoveredColor = ColorTranslator.FromHtml("#0E9F23");
                theme.TradingIdeaCarouselForwardDefaultColor = ColorTranslator.FromHtml("#0ED92B");

                theme.TradingIdeaCarouselForexHoveredColor = ColorTranslator.FromHtml("#297AB1");
                theme.TradingIdeaCarouselForexDefaultColor = ColorTranslator.FromHtml("#329AE1");

                theme.TradingIdeaCarouselIndicesHoveredColor = ColorTranslator.FromHtml("#B5B32D");
                theme.TradingIdeaCarouselIndicesDefaultColor = ColorTranslator.FromHtml("#FFFD3B");

                theme.TradingIdeaCarouselOptionsHoveredColor = ColorTranslator.FromHtml("#B7B2B2");
                theme.TradingIdeaCarouselOptionsDefaultColor = ColorTranslator.FromHtml("#FFFFFF");

                theme.TradingIdeaCarouselPFLHoveredColor = ColorTranslator.FromHtml("#736F6F");
                theme.TradingIdeaCarouselPFLDefaultColor = ColorTranslator.FromHtml("#BABABA");

                theme.TradingIdeaCarouselSBHoveredColor = ColorTranslator.FromHtml("#759908");
                theme.TradingIdeaCarouselSBDefaultColor = ColorTranslator.FromHtml("#A8DF00");

                theme.TradingIdeaCarouselSpotHoveredColor = ColorTranslator.FromHtml("#228E84");
                theme.TradingIdeaCarouselSpotDefaultColor = ColorTranslator.FromHtml("#26A69A");

                theme.TradingIdeaCarouselTBillHoveredColor = ColorTranslator.FromHtml("#A1A1A1");
                theme.TradingIdeaCarouselTBillDefaultColor = ColorTranslator.FromHtml("#D0D0D0");

                theme.TradingIdeaCarouselCorporateHoveredColor = ColorTranslator.FromHtml("#3950B0");
                theme.TradingIdeaCarouselCorporateDefaultColor = ColorTranslator.FromHtml("#5677FC");

                // Default carousel text is white, and hovered text darkens to "#4E545D".
                theme.TradingIdeasCarouselDefaultForeColor= ColorTranslator.FromHtml("#FFFFFF");
                theme.TradingIdeasCarouselHoveredForeColor= ColorTranslator.FromHtml("#4E545D");

                // The carousel background is "#141C27", the alternative table row tone.
                theme.TradingIdeasCarouselBackColor = ColorTranslator.FromHtml("#141C27");

                // 0x32, 0x4E, 0x7B appears only here.
                theme.InertButtonBackgroundHoverColor = Color.FromArgb(0x32, 0x4e, 0x7b);

                //HeaderStatusPanel ///Header Status Panel
                theme.HeaderStatusPanel_BackgroundColor = Color.FromArgb(0x23, 0x31, 0x44);

                ////Headerstatus Panel
                theme.ConnectionStatus_ConnectedColor = Color.FromArgb(129, 199, 132);
                // Disconnected is 245, 67, 53 and reconnecting amber 255, 190, 0. Connected, 129,
                // 199, 132, is set just above.
                theme.ConnectionStatus_DisconnectedColor = Color.FromArgb(245, 67, 53);
                theme.ConnectionStatus_ReconnectingColor = Color.FromArgb(255, 190, 0);

                ////////ChartVisual Trading User Controls
                theme.ChartVisualTrading_sellBackgroundDefaultColor = Color.FromArgb(153, 233, 81, 60);
                // Trailing active colours: sell 186, 63, 47, buy 58, 92, 158, gray 82 grey. The
                // three-dots controls below reuse the buy and sell values.
                theme.ChartVisualTrading_TrailingSellBackgroundActiveColor = Color.FromArgb(186, 63, 47);
                theme.ChartVisualTrading_TrailingBuyBackgroundActiveColor = Color.FromArgb(58, 92, 158);
                theme.ChartVisualTrading_TrailingGrayBackgroundActiveColor = Color.FromArgb(82, 82, 82);

                // Each default background is its active colour at alpha 153 (60 %). Sell default
                // is 233, 81, 60 at 153; buy default is 1, 125, 220 at 153, against the opaque
                // active values.
                theme.ChartVisualTrading_sellBackgroundActiveColor = Color.FromArgb(233, 81, 60);
                theme.ChartVisualTrading_buyBackgroundDefaultColor = Color.FromArgb(153, 1, 125, 220);
                theme.ChartVisualTrading_buyBackgroundActiveColor = Color.FromArgb(1, 125, 220);
                // The gray default is 0x96, 0x9A, 0xA1 at alpha 0x99 (153), the same 60 % rule in
                // hex, and active is the same RGB opaque.
                theme.ChartVisualTrading_grayBackgroundDefaultColor = Color.FromArgb(0x99, 0x96, 0x9a, 0xa1);
                theme.ChartVisualTrading_grayBackgroundActiveColor = Color.FromArgb(0x96, 0x9a, 0xa1);

                // Each separator is a dark shade of its side's colour.
                theme.ChartVisualTrading_graySeparatorColor = Color.FromArgb(0x51, 0x51, 0x51);
                theme.ChartVisualTrading_buySeparatorColor = Color.FromArgb(0, 67, 118);
                theme.ChartVisualTrading_sellSeparatorColor = Color.FromArgb(0x92, 0x34, 0x28);

                // The linking hover darkens 0xED, 0xC2, 0x34 to 0xBC, 0x9A, 0x29, and the linking
                // separator is darker still.
                theme.ChartVisualTrading_linkingBackgroundDefaultColor = Color.FromArgb(0xed, 0xc2, 0x34);
                theme.ChartVisualTrading_linkingBackgroundHoverColor= Color.FromArgb(0xbc, 0x9a, 0x29);
                theme.ChartVisualTrading_linkingSeparatorColor= Color.FromArgb(0x5d, 0x4c, 0x13);

                // The three-dots active colours equal the trailing buy and sell active colours
                // above.
                theme.ChartVisualTrading_ThreeDotsBuyBackgroundActiveColor= Color.FromArgb(58, 92, 158);
                theme.ChartVisualTrading_ThreeDotsSellBackgroundActiveColor= Color.FromArgb(186, 63, 47);

                /////Risk Details Panel
                theme.RiskDetailsPanelBackgroundDefaultColor = Color.FromArgb(0x20, 0x5e, 0xc5);
                // The risk panel hover darkens from 0x20, 0x5E, 0xC5 to 0x15, 0x34, 0x59.
                theme.RiskDetailsPanelBackgroundHoverColor = Color.FromArgb(0x15, 0x34, 0x59);

                /////MatrixCellControl
                theme.MatrixCellControl_BackgroundColor = ColorTranslator.FromHtml("#232937");
                // Matrix cells are "#E3E3E3" text on "#232937".
                theme.MatrixCellControl_ForegroundColor = ColorTranslator.FromHtml("#E3E3E3");

                //////DetailQuoteDesignBackgroundColor
                theme.MatrixCellControl_DetailQuoteDesign_DefaultBackgroundColor= ColorTranslator.FromHtml("#4D5B78");
                // The detail-quote fills copy the Standard button ("#4D5B78" default, "#1F2C4E"
                // hover and pressed).
                theme.MatrixCellControl_DetailQuoteDesign_HoverBackgroundColor= ColorTranslator.FromHtml("#1F2C4E");
                theme.MatrixCellControl_DetailQuoteDesign_PressedBackgroundColor= ColorTranslator.FromHtml("#1F2C4E");
                
                // The default border "#2C3347" is the text-box border.
                theme.MatrixCellControl_DetailQuoteDesign_DefaultBorderColor= ColorTranslator.FromHtml("#2C3347");

                // "#7E4D5B78" is the default fill at alpha 0x7E (126, about 49 %), so the "add
                // new" cell is a faded copy of a normal cell. Its hover border is "#3D9CE4".
                theme.MatrixCellControl_DetailQuoteDesign_AddNew_DefaultBackground = ColorTranslator.FromHtml("#7E4D5B78");
                theme.MatrixCellControl_DetailQuoteDesign_AddNew_DefaultBorderColor = ColorTranslator.FromHtml("#2C3347");
                theme.MatrixCellControl_DetailQuoteDesign_AddNew_HoverBorderColor = ColorTranslator.FromHtml("#3D9CE4");

                // The separator is the panel tone.
                theme.MatrixCellControl_SeparatorBottomColor= Color.FromArgb(0x2a, 0x3c, 0x53);

                //////StopOrder
                theme.TrailingStopBuyActivatedColor = Color.FromArgb(153, 51, 38);
                // The activated trailing-stop colours are separate properties from the chart
                // visual-trading trailing colours.
                theme.TrailingStopSellActivatedColor = Color.FromArgb(58, 92, 158);

                //Refresh Button
                theme.TimerRefresh_BackgroundColor_Default = Color.FromArgb(64, 76, 100);
                // On hover both the background and the pie fill darken: 64, 76, 100 to 38, 46, 60,
                // and 106, 158, 218 to 64, 95, 131.
                theme.TimerRefresh_FillPieColor_Default = Color.FromArgb(106, 158, 218);
                theme.TimerRefresh_BackgroundColor_Hover = Color.FromArgb(38, 46, 60);
                theme.TimerRefresh_FillPieColor_Hover = Color.FromArgb(64, 95, 131);
                theme.TimerRefresh_BorderColor = Color.FromArgb(28, 43, 60);

                //Confirmation Screen
                theme.ConfirmationScreen_HeaderForegroundColor= Color.FromArgb(16, 23, 32);
                // Header text is the darkest base and content light grey. Label and check-box
                // foregrounds are Color.Empty.
                theme.ConfirmationScreen_ContentForegroundColor= Color.FromArgb(0xe3, 0xe3, 0xe3);
                theme.ConfirmationScreen_LabelForegroundColor= Color.Empty;

                // The background 0x28, 0x62, 0xAC is the opaque RGB behind the translucent
                // AboutScreenInfoBackgroundColor.
                theme.ConfirmationScreen_BackgroundColor = Color.FromArgb(0x28, 0x62, 0xac);
                theme.ConfirmationScreen_CheckBoxForegroundColor = Color.Empty;

                //Exit Fullscreen Button
                theme.ExitFullScreen_BackgroundDefaultColor = Color.FromArgb(46, 152, 238);
                // Hover darkens 46, 152, 238 to 39, 104, 153; the text is 51 grey.
                theme.ExitFullScreen_BackgroundHoverColor = Color.FromArgb(39, 104, 153);
                theme.ExitFullScreen_ForegroundColor = Color.FromArgb(51, 51, 51);

                //Progress Bar
                theme.ProgressBar_ForegroundColor = Color.FromArgb(176, 191, 182);
                // The progress bar fills green 7, 84, 47 on near-black, with 176, 191, 182 text.
                theme.ProgressBar_BackgroundColor = Color.FromArgb(15, 21, 29);
                theme.ProgressBar_FillColor = Color.FromArgb(7, 84, 47);

                //Color Slider
                theme.ColorSlider_BackgroundColor = Color.FromArgb(19, 27, 38);
                // The slider fills amber 234, 176, 77 on 19, 27, 38.
                theme.ColorSlider_FillColor = Color.FromArgb(234, 176, 77);

                //CHARTING RENDERERS

                //SM Statistics Renderer
                theme.Chart_SM_StatisticsRenderer_BackgroundColor = Color.FromArgb(186, 0, 100, 90);
                // The statistics renderer background is alpha 186 (about 73 %) over 0, 100, 90.
                // Pin hover uses "#3EA7DE" and close hover "#C21A2D".
                theme.Chart_SM_StatisticsRenderer_PinUnpinBackgroundHoverColor = ColorTranslator.FromHtml("#3EA7DE");
                theme.Chart_SM_StatisticsRenderer_CloseBackgroundHoverColor = ColorTranslator.FromHtml("#C21A2D");
                theme.Chart_SM_StatisticsRenderer_DescriptionForeColor = Color.FromArgb(92, 210, 199);
                theme.Chart_SM_StatisticsRenderer_ValueForeColor = ColorTranslator.FromHtml("#FFFFFF");
                // Description 92, 210, 199 and header 98, 230, 217 are two close teals, with white
                // values.
                theme.Chart_SM_StatisticsRenderer_HeaderForeColor = Color.FromArgb(98, 230, 217);

                // The WPF colours (login screen, onboarding) are set in a method of their own, so
                // that where WPF is absent (Mono) only they stay unset.
                try
                {
                    // Within this file the WPF colour type is used only inside SetMediaColors, so
                    // a missing WPF assembly surfaces as an exception at this call rather than
                    // stopping CreateDefaultTheme from running. The filter passes only
                    // FileNotFoundException and TypeLoadException to the empty handler. Any other
                    // exception still propagates and no theme is returned. After a caught failure
                    // the assignments below still run.
                    SetMediaColors(theme);
                }
                catch (Exception e) when (e is System.IO.FileNotFoundException || e is TypeLoadException)
                {
                }

                //Updater Screen
                theme.UpdaterScreenProgressBar_Color = Color.FromArgb(0x3e, 0xa7, 0xde);
                // The progress bar uses "#3EA7DE"; the empty line is 0x26 grey on black, with
                // white text.
                theme.UpdaterScreenProgressLineEmpty_Color = Color.FromArgb(0x26, 0x26, 0x26);
                theme.UpdaterScreenProgressBackground_Color = Color.FromArgb(0, 0, 0);
                theme.UpdaterScreenText_Color = Color.FromArgb(0xff, 0xff, 0xff);

                //Trading Central
                theme.TradingCentral_ResistanceColor = Color.Red;
                // Resistance is the named Red, support 0, 128, 0 and pivot 0, 139, 255, the same
                // blue as HeatmapPanelSymbolIncreaseColor.
                theme.TradingCentral_SupportColor = Color.FromArgb(0, 128, 0);
                theme.TradingCentral_PivotColor = Color.FromArgb(0, 139, 255);
                // Plate background and text are both alpha 204 (80 %), so plates let the chart
                // show through slightly.
                theme.TradingCentral_PlateBackgroundColor = Color.FromArgb(204, 115, 115, 115);
                theme.TradingCentral_PlateForegroundColor = Color.FromArgb(204, 255, 255, 255);

                //Close Position
                theme.ClosePosition_Info_BackgroundColor = Color.FromArgb(0x10, 0x17, 0x20);

                //Alerts
                theme.AlertScreen_ImportanceMedium_DefaultColor = ColorTranslator.FromHtml("#FAA41B");
                // Every importance level has a default, hover and disabled colour. High reuses the
                // Sell button's "#901919" for hover and "#743D48" for disabled.
                theme.AlertScreen_ImportanceMedium_HoverColor = ColorTranslator.FromHtml("#C88E07");
                theme.AlertScreen_ImportanceMedium_DisabledColor = ColorTranslator.FromHtml("#806525");
                theme.AlertScreen_ImportanceLow_DefaultColor = ColorTranslator.FromHtml("#00982C");
                theme.AlertScreen_ImportanceLow_HoverColor = ColorTranslator.FromHtml("#0F742C");
                theme.AlertScreen_ImportanceLow_DisabledColor = ColorTranslator.FromHtml("#1E6533");
                theme.AlertScreen_ImportanceHigh_DefaultColor = ColorTranslator.FromHtml("#DF0504");
                theme.AlertScreen_ImportanceHigh_HoverColor = ColorTranslator.FromHtml("#901919");
                theme.AlertScreen_ImportanceHigh_DisabledColor = ColorTranslator.FromHtml("#743D48");

                // Normal is "#FFB300" at alpha 179 (about 70 %), while hovered is the same amber
                // opaque, so hovering an alert makes it solid.
                theme.Chart_AlertReneder_NormalColor = Color.FromArgb(179, ColorTranslator.FromHtml("#FFB300"));
                theme.Chart_AlertReneder_HoveredColor = ColorTranslator.FromHtml("#FFB300");
                theme.Chart_AlertReneder_DisabledColor = ColorTranslator.FromHtml("#6D5416");

                // The alerts counter uses panel-tone text on "#5AC8FA".
                theme.AccountDetailsWidget_AlertsForegroundCounterColor = ColorTranslator.FromHtml("#2A3C53");
                theme.AccountDetailsWidget_AlertsBackgroundCounterColor = ColorTranslator.FromHtml("#5AC8FA");
                theme.AccountDetailsWidget_LiveStreamBackgroundColor = ColorTranslator.FromHtml("#121A24");
                // Live-stream text goes from "#E34234" to pure red on hover, on the "#121A24"
                // background.
                theme.AccountDetailsWidget_LiveStreamForegroundDefaultColor = ColorTranslator.FromHtml("#E34234");
                theme.AccountDetailsWidget_LiveStreamForegroundHoverColor = ColorTranslator.FromHtml("#FF0000");

                //Model Cards
                theme.ModelCardList_BackgroundColor = ColorTranslator.FromHtml("#101720");
                // The add button uses the header tone "#182737" with a "#515F7B" border, the RGB
                // of the chart price-scale axis 81, 95, 123.
                theme.ModelCardList_AddItemButtonBackgroundDefaultColor = ColorTranslator.FromHtml("#182737");
                theme.ModelCardList_AddItemButtonBorderDefaultColor = ColorTranslator.FromHtml("#515F7B");
                theme.ModelCard_BackgroundColor = ColorTranslator.FromHtml("#2A3C53");
                // "#E3E1E2" is close to, but distinct from, the "#E3E3E3" light grey.
                theme.ModelCard_ModelNameForegroudColor = ColorTranslator.FromHtml("#E3E1E2");
                theme.ModelCard_ModelDescriptionBackgroundColor = ColorTranslator.FromHtml("#121A24");
                theme.ModelCard_ModelDescriptionForegroundColor = ColorTranslator.FromHtml("#FFFFFF");
                theme.ModelCard_ModelLastUpdateForegroundColor = ColorTranslator.FromHtml("#8D97A3");
                theme.ModelCard_ModelLastUpdateDateForegroundColor = ColorTranslator.FromHtml("#3EA7DE");

                //Metrics
                theme.AddMetricsScreen_BackColor = ColorTranslator.FromHtml("#101720");
                // Add-metrics controls sit on "#182737" and select to the darkest base. Metric
                // cards hover their border from "#515F7B" to "#3EA7DE".
                theme.AddMetricsControl_BackColor = ColorTranslator.FromHtml("#182737");
                theme.AddMetricsControl_SelectedBackColor = ColorTranslator.FromHtml("#101720");
                theme.MetricCard_BackgroundColor = ColorTranslator.FromHtml("#141C27");
                theme.MetricCard_BorderDefaultColor = ColorTranslator.FromHtml("#515F7B");
                theme.MetricCard_BorderHoverColor = ColorTranslator.FromHtml("#3EA7DE");
                theme.MetricCard_NameBackgroundColor = ColorTranslator.FromHtml("#182737");

                //Portfolio Management
                theme.PortfolioManagementOwnerColumnColor = ColorTranslator.FromHtml("#FFB300");
                // The buy column is "#3EA7DE". Buy and sell preview rows are green "#00A32C" and
                // red "#DE3E3E".
                theme.PortfolioManagementOrdersPreviewBuyColumnColor = ColorTranslator.FromHtml("#3EA7DE");
                theme.PortfolioManagementOrdersPreviewBuyRowColor = ColorTranslator.FromHtml("#00A32C");
                theme.PortfolioManagementOrdersPreviewSellRowColor = ColorTranslator.FromHtml("#DE3E3E");

                //Position Size Calculator
                theme.PositionSizeCalculator_BackgroundCheckedColor = ColorTranslator.FromHtml("#FFB300");
                // Checked and checked-hover are both "#FFB300", so hover does not change a checked
                // calculator option.
                theme.PositionSizeCalculator_BackgroundCheckedHoverColor = ColorTranslator.FromHtml("#FFB300");

                // Alpha 51 (20 %) over 251, 86, 60, a faint red shading.
                theme.DrawdownsMaxValueColor = Color.FromArgb(51, 251, 86, 60);

                //Entitlement
                theme.EntitlementProgressBarFilledColor = ColorTranslator.FromHtml("#3EA7DE");
                // The filled bar is "#3EA7DE" and the unselected border the darkest base.
                theme.EntitlementProgressBarUnselectedBorderColor = ColorTranslator.FromHtml("#101720");

                //Snapshot
                theme.OeSnapshotControlTextBoxForegroundColor = ColorTranslator.FromHtml("#828F9D");
                // Volume text is white, bid "#3EA7DE", ask "#FF453A" and change "#49BE49". The
                // long and short market-consensus bars reuse the last two.
                theme.SnapshotScreenVolumeForegroundColor = ColorTranslator.FromHtml("#FFFFFF");
                theme.SnapshotScreenBidForegroundColor = ColorTranslator.FromHtml("#3EA7DE");
                theme.SnapshotScreenAskForegroundColor = ColorTranslator.FromHtml("#FF453A");
                theme.SnapshotScreenChangeForegroundColor = ColorTranslator.FromHtml("#49BE49");
                theme.SnapshotScreenMainBackgroundColor = ColorTranslator.FromHtml("#182737");
                // The "get snapshot" text is white, "#3EA7DE" on hover and "#828F9D" when
                // disabled, the same grey as delayed data.
                theme.SnapshotScreenGetSnapshotForegroundDefault = ColorTranslator.FromHtml("#FFFFFF");
                theme.SnapshotScreenGetSnapshotForegroundHover = ColorTranslator.FromHtml("#3EA7DE");
                theme.SnapshotScreenGetSnapshotForegroundDisabled = ColorTranslator.FromHtml("#828F9D");
                theme.SnapshotScreenDelayedDataForegroundDefault = ColorTranslator.FromHtml("#828F9D");

                //Products Catalogue
                theme.ProductsCatalougeBackgroundColor = ColorTranslator.FromHtml("#101720");
                // The catalogue header and every category state use the panel tone, so categories
                // show no hover change by colour.
                theme.ProductsCatalougeHeaderBackgroundColor = ColorTranslator.FromHtml("#2A3C53");
                // Collapsed and expanded category text are both "#828F9D".
                theme.ProductsCategoryForegroundCollapsedColor = ColorTranslator.FromHtml("#828F9D");
                theme.ProductsCategoryForegroundExpandedColor = ColorTranslator.FromHtml("#828F9D");
                theme.ProductsCategoryBackgroundDefaultColor = ColorTranslator.FromHtml("#2A3C53");
                theme.ProductsCategoryBackgroundHoverColor = ColorTranslator.FromHtml("#2A3C53");
                theme.ProductsCategoryBorderDefaultColor = ColorTranslator.FromHtml("#2A3C53");
                theme.ProductsCategoryBorderHoverColor = ColorTranslator.FromHtml("#2A3C53");

                theme.ProductCardBackgroundDefaultColor = ColorTranslator.FromHtml("#1C2333");
                // Product cards use one colour for fill and border per state, "#1C2333" and
                // "#1A425C" on hover, so cards have no visible outline.
                theme.ProductCardBackgroundHoverColor = ColorTranslator.FromHtml("#1A425C");
                theme.ProductCardBorderDefaultColor = ColorTranslator.FromHtml("#1C2333");
                theme.ProductCardBorderHoverColor = ColorTranslator.FromHtml("#1A425C");
                theme.ProductCardDescriptionForegroundColor = ColorTranslator.FromHtml("#FFFFFF");
                theme.ProductCardPriceDescriptionForegroundColor = ColorTranslator.FromHtml("#7BBD36");

                theme.ProductCardSubscribeButtonDefaultBackgroundColor = ColorTranslator.FromHtml("#343F55");
                // Subscribe hover and pressed share "#1A425C" fill, "#185A80" border and "#1784C2"
                // text.
                theme.ProductCardSubscribeButtonHoverBackgroundColor = ColorTranslator.FromHtml("#1A425C");
                theme.ProductCardSubscribeButtonPressedBackgroundColor = ColorTranslator.FromHtml("#1A425C");
                theme.ProductCardSubscribeButtonDefaultBorderColor = ColorTranslator.FromHtml("#4D5B78");
                theme.ProductCardSubscribeButtonHoverBorderColor = ColorTranslator.FromHtml("#185A80");
                theme.ProductCardSubscribeButtonPressedBorderColor = ColorTranslator.FromHtml("#185A80");
                theme.ProductCardSubscribeButtonDefaultForegroundColor = ColorTranslator.FromHtml("#FFFFFF");
                theme.ProductCardSubscribeButtonHoverForegroundColor = ColorTranslator.FromHtml("#1784C2");
                theme.ProductCardSubscribeButtonPressedForegroundColor = ColorTranslator.FromHtml("#1784C2");

                theme.ProductCardUnsubscribeButtonDefaultBackgroundColor = ColorTranslator.FromHtml("#1F2C4E");
                // Unsubscribe hover and pressed share "#6E242C" fill. The hover border is
                // "#C12525" while the pressed border matches the fill.
                theme.ProductCardUnsubscribeButtonHoverBackgroundColor = ColorTranslator.FromHtml("#6E242C");
                theme.ProductCardUnsubscribeButtonPressedBackgroundColor = ColorTranslator.FromHtml("#6E242C");
                theme.ProductCardUnsubscribeButtonDefaultBorderColor = ColorTranslator.FromHtml("#1F2C4E");
                theme.ProductCardUnsubscribeButtonHoverBorderColor = ColorTranslator.FromHtml("#C12525");
                theme.ProductCardUnsubscribeButtonPressedBorderColor = ColorTranslator.FromHtml("#6E242C");
                // Default unsubscribe text "#385295" turns white on hover and press.
                theme.ProductCardUnsubscribeButtonDefaultForegroundColor = ColorTranslator.FromHtml("#385295");
                theme.ProductCardUnsubscribeButtonHoverForegroundColor = ColorTranslator.FromHtml("#FFFFFF");
                theme.ProductCardUnsubscribeButtonPressedForegroundColor = ColorTranslator.FromHtml("#FFFFFF");

                theme.ProductCardCancelRequestButtonDefaultBackgroundColor = ColorTranslator.FromHtml("#838588");
                // Cancel-request default is grey "#838588". Hover and pressed switch fill and
                // border to "#1F2C4E".
                theme.ProductCardCancelRequestButtonHoverBackgroundColor = ColorTranslator.FromHtml("#1F2C4E");
                theme.ProductCardCancelRequestButtonPressedBackColor = ColorTranslator.FromHtml("#1F2C4E");
                theme.ProductCardCancelRequestButtonDefaultBorderColor = ColorTranslator.FromHtml("#838588");
                theme.ProductCardCancelRequestButtonHoverBorderColor = ColorTranslator.FromHtml("#1F2C4E");
                theme.ProductCardCancelRequestButtonPressedBorderColor = ColorTranslator.FromHtml("#1F2C4E");
                theme.ProductCardCancelRequestButtonDefaultForegroundColor = ColorTranslator.FromHtml("#FFFFFF");
                theme.ProductCardCancelRequestButtonHoverForegroundColor = ColorTranslator.FromHtml("#FFFFFF");
                theme.ProductCardCancelRequestButtonPressedForegroundColor = ColorTranslator.FromHtml("#FFFFFF");

                theme.ProductHistoryItemSubscribeForegroundColor = ColorTranslator.FromHtml("#44C0FF");
                // History states: subscribe "#44C0FF", approved "#94C51C", rejected pure red,
                // cancelled "#646464".
                theme.ProductHistoryItemApprovedForegroundColor = ColorTranslator.FromHtml("#94C51C");
                theme.ProductHistoryItemRejectedForegroundColor = ColorTranslator.FromHtml("#FF0000");
                theme.ProductHistoryItemCancelledForegroundColor = ColorTranslator.FromHtml("#646464");

                //Data Source
                theme.DataSourceDefaultTextColor = ColorTranslator.FromHtml("#FFFFFF");
                // Hovered text uses "#3EA7DE". The Oe set below repeats the same five text values
                // line for line.
                theme.DataSourceHoveredTextColor = ColorTranslator.FromHtml("#3EA7DE");
                // White at alpha 50 (about 20 %), so disabled text is barely visible. The label
                // colour on the next line is "#E4E2E2" at alpha 48, slightly fainter still.
                theme.DataSourceDisabledTextColor = Color.FromArgb(50, ColorTranslator.FromHtml("#FFFFFF"));
                theme.DataSourceLabelTextColor = Color.FromArgb(48, ColorTranslator.FromHtml("#E4E2E2"));
                theme.DataSourceValueTextColor = ColorTranslator.FromHtml("#FFFFFF");
                theme.DataSourceOeDefaultTextColor = ColorTranslator.FromHtml("#FFFFFF");
                theme.DataSourceOeHoveredTextColor = ColorTranslator.FromHtml("#3EA7DE");
                theme.DataSourceOeDisabledTextColor = Color.FromArgb(50, ColorTranslator.FromHtml("#FFFFFF"));
                theme.DataSourceOeLabelTextColor = Color.FromArgb(48, ColorTranslator.FromHtml("#E4E2E2"));
                theme.DataSourceOeValueTextColor = ColorTranslator.FromHtml("#FFFFFF");
                // Both Oe border pens are Color.Empty.
                theme.DataSourceOeHoveredBorderPenColor = Color.Empty;
                theme.DataSourceOeDefaultBorderPenColor = Color.Empty;
                theme.DataSourceExpandedControlBackgroundColor = ColorTranslator.FromHtml("#000000");
                // Black at alpha 80 (about 31 %), a translucent backdrop. The expanded control
                // above is opaque black.
                theme.DataSourceBackGroundColor = Color.FromArgb(80, ColorTranslator.FromHtml("#000000"));
                // Trading-idea Oe backgrounds go from the header tone "#182737" to "#3F4B64" on
                // hover.
                theme.DataSourceTradingIdeaOeBackgroundColor = ColorTranslator.FromHtml("#182737");
                theme.DataSourceTradingIdeaOeBackgroundHoveredColor = ColorTranslator.FromHtml("#3F4B64");

                //Sign Screen
                theme.SignScreen_NameLabelForegroundColor = ColorTranslator.FromHtml("#FFFFFF");
                // The name panel is "#1C2333" with white text; the embedded browser uses the
                // darkest base with "#E4E2E2" text.
                theme.SignScreen_NamePanelBackgroundColor = ColorTranslator.FromHtml("#1C2333");
                theme.SignScreen_WebBrowserBackgroundColor = ColorTranslator.FromHtml("#101720");
                theme.SignScreen_WebBrowserForegroundColor = ColorTranslator.FromHtml("#E4E2E2");

                //Market Consensus
                theme.MarketConsensusPanel_ProgressBarBackgroundColor = ColorTranslator.FromHtml("#2E425A");
                // Long and short bars reuse the snapshot change green and ask red, on "#2E425A".
                theme.MarketConsensusPanel_ProgressBarLongForegroundColor = ColorTranslator.FromHtml("#49BE49");
                theme.MarketConsensusPanel_ProgressBarShortForegroundColor = ColorTranslator.FromHtml("#FF453A");
                theme.MarketConsensusPanel_FilterPanelBackgroundColor = ColorTranslator.FromHtml("#141C27");
                // Filter text is white, and "#3EA7DE" when selected.
                theme.MarketConsensusPanel_FilterPanelForegroundDefaultColor = ColorTranslator.FromHtml("#FFFFFF");
                theme.MarketConsensusPanel_FilterPanelForegroundSelectedColor = ColorTranslator.FromHtml("#3EA7DE");

                //Switcher
                theme.AdvancedSwitcher_CheckedForegroundColor = ColorTranslator.FromHtml("#9298A1");
                // Checked switcher text "#9298A1" is lighter than unchecked "#404C64".
                theme.AdvancedSwitcher_UncheckedForegroundColor = ColorTranslator.FromHtml("#404C64");

                //IPO Calendar
                theme.IPOCalendarPanel_CalendarRangeLabelForegroundColor = ColorTranslator.FromHtml("#8D97A3");
                // The calendar range label reuses the header grey "#8D97A3".
                theme.IPOCalendarPanel_InfoWindowBackgroundColor = ColorTranslator.FromHtml("#23374C");

                //Heatmap
                theme.HeatmapPanelSectorLevelBackgroundColor = Color.FromArgb(18, 26, 36);
                // The sector level is 18, 26, 36 with white text, and the industry level the panel
                // tone with "#E4E2E2" text.
                theme.HeatmapPanelSectorLevelFontColor = Color.White;
                theme.HeatmapPanelIndustryLevelBackgroundColor = Color.FromArgb(0x2a, 0x3c, 0x53);
                theme.HeatmapPanelIndustryLevelFontColor = Color.FromArgb(0xe4, 0xe2, 0xe2);
                theme.HeatmapPanelSymbolLevelFontColor = Color.White;
                theme.HeatmapPanelNumberOfDisplayedSymbolsColor = Color.FromArgb(0xe4, 0xe2, 0xe2);
                // Decrease is the named Red and increase 0, 139, 255. The selected border is
                // "#6495CD".
                theme.HeatmapPanelSymbolDecreaseColor = Color.Red;
                theme.HeatmapPanelSymbolIncreaseColor = Color.FromArgb(0, 139, 255);
                theme.HeatmapPanelBorderSelectedColor = ColorTranslator.FromHtml("#6495CD");

                //Dividends Calendar
                theme.DividendsClendarPanel_Renderer_DividendsIconDefault = ColorTranslator.FromHtml("#F93501");
                // The dividends icon turns from "#F93501" to white on hover. Amounts are "#FFC400"
                // on "#3B3B3B".
                theme.DividendsClendarPanel_Renderer_DividendsIconHover = ColorTranslator.FromHtml("#FFFFFF");
                theme.DividendsClendarPanel_Renderer_Background = ColorTranslator.FromHtml("#3B3B3B");
                theme.DividendsClendarPanel_Renderer_HeaderForeground = ColorTranslator.FromHtml("#00D0FE");
                theme.DividendsClendarPanel_Renderer_ItemForeground = ColorTranslator.FromHtml("#E3E3E3");
                theme.DividendsClendarPanel_Renderer_ItemAmountForeground = ColorTranslator.FromHtml("#FFC400");

                //Instrument Logo
                theme.InstrumentLogoBackgroundColor = ColorTranslator.FromHtml("#2A3C53");
                // Logos use light grey text on the panel tone.
                theme.InstrumentLogoForegroundColor = ColorTranslator.FromHtml("#E3E3E3");

                //Chart Quantity Bar
                theme.ChartQuantityBar_SeparatorColor = ColorTranslator.FromHtml("#202633");
                // The separator "#202633" is the table grid 32, 38, 51, and the background the
                // panel tone.
                theme.ChartQuantityBar_BackgroundColor = ColorTranslator.FromHtml("#2A3C53");

                //Group Panel
                theme.GroupPanelBorderColor = Color.FromArgb(42, 60, 83);
                // The group panel border is the panel tone, with light grey text.
                theme.GroupPanelForegroundColor = Color.FromArgb(227, 227, 227);

                theme.PortfolioControl_TableBorderColor = ColorTranslator.FromHtml("#101720");
                // "#667487" and "#62B7E1" appear only here.
                theme.InformationSeparatorColor = ColorTranslator.FromHtml("#667487");
                theme.BrokerInfoLabelForegroundColor = ColorTranslator.FromHtml("#62B7E1");

                //Notifications
                theme.NotificationPanel_NoData_ForegroundColor = ColorTranslator.FromHtml("#E4E2E2");
                // Default and hover carousel text are equal; selected becomes "#5CB5EF" on the
                // panel-tone background set at the end.
                theme.NotificationCarouselItem_Default_ForegroundColor = ColorTranslator.FromHtml("#E3E1E2");
                theme.NotificationCarouselItem_Hover_ForegroundColor = ColorTranslator.FromHtml("#E3E1E2");
                theme.NotificationCarouselItem_Selected_ForegroundColor = ColorTranslator.FromHtml("#5CB5EF");
                theme.NotificationCard_TextUnreaded_ForegroundColor = ColorTranslator.FromHtml("#E3E1E2");
                // "#80E3E1E2" is the unread text at alpha 0x80 (128, 50 %), so read cards show
                // half-strength text. The read date-time on the next lines fades "#03A9F4" the
                // same way.
                theme.NotificationCard_TextReaded_ForegroundColor = ColorTranslator.FromHtml("#80E3E1E2");
                theme.NotificationCard_DateTimeUnreaded_ForegroundColor = ColorTranslator.FromHtml("#03A9F4");
                theme.NotificationCard_DateTimeReaded_ForegroundColor = ColorTranslator.FromHtml("#8003A9F4");
                // The card border is the panel tone; selected and hovered borders are both the
                // focus blue "#70A7E6".
                theme.NotificationCard_BorderColor = ColorTranslator.FromHtml("#2A3C53");
                theme.NotificationCard_SelectedBorderColor = ColorTranslator.FromHtml("#70A7E6");
                theme.NotificationCard_HoveredBorderColor = ColorTranslator.FromHtml("#70A7E6");
                theme.NotificationCard_TextTitle_ForegroundColor = ColorTranslator.FromHtml("#E3E1E2");
                theme.NotificationCarouselItem_Selected_BackgroundColor = ColorTranslator.FromHtml("#2A3C53");
            }

            // Reached only when no unfiltered exception was thrown, so the returned theme has
            // every assignment above applied in order.
            return theme;
        }

        /// <summary>
        /// The WPF colours of the dark palette; see CreateDefaultTheme.
        /// </summary>
        static void SetMediaColors(ThemeColors theme)
        {
            // The login colours reuse HTML strings from the System.Drawing palette and pass them
            // through ColorHelper.ToMediaColor. "#7F000000" matches
            // UnlockTradingScreen_BackgroundColor, and "#62B7FF" is the 98, 183, 255 accent.
            theme.LoginScreen_Background_Color = ColorHelper.ToMediaColor(ColorTranslator.FromHtml("#7F000000"));
            theme.LoginScreen_CloseButton_DefaultColor= ColorHelper.ToMediaColor(ColorTranslator.FromHtml("#62B7FF"));
            theme.LoginScreen_CloseButton_HoverColor= ColorHelper.ToMediaColor(ColorTranslator.FromHtml("#FF0000"));

            //OnBoarding
            theme.OnBoardingBackDefaultColor = MediaColor.FromArgb(178, 31, 36, 32);
            // MediaColor.FromRgb always gives an opaque colour. The backdrop above is alpha 178
            // (about 70 %) over 31, 36, 32. The button values equal the Standard button default
            // "#4D5B78" (77, 91, 120) and hover "#1F2C4E" (31, 44, 78), written in decimal.
            theme.OnBoardingButtonBackDefaultColor = MediaColor.FromRgb(77, 91, 120);
            theme.OnBoardingButtonBackHoverColor = MediaColor.FromRgb(31, 44, 78);
            // 194, 26, 45 is the "#C21A2D" close-hover red, and the start button's hover reuses
            // the button hover tone.
            theme.OnBoardingCloseButtonBackHoverColor = MediaColor.FromRgb(194, 26, 45);
            theme.OnBoardingStartButtonHoverColor = MediaColor.FromRgb(31, 44, 78);
            theme.OnBoardingButtonTextDefaultColor = MediaColor.FromRgb(255, 255, 255);
            // White at alpha 76 (about 30 %), so unselected paging points are faint dots.
            theme.OnBoardingPagingPointDefaultColor = MediaColor.FromArgb(76, 255, 255, 255);
            // 255, 179, 0 is the "#FFB300" amber of chart alerts and the tree search match; body
            // text is white.
            theme.OnBoardinHeaderColor = MediaColor.FromRgb(255, 179, 0);
            theme.OnBoardinTextColor = MediaColor.FromRgb(255, 255, 255);
        }

    }
}
