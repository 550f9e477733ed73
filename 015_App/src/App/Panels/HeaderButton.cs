namespace App.Panels
{
    /// <summary>
    /// The zones of a panel's header: its caption and its buttons. The header's painter and its mouse-down
    /// handler name each zone one way (Close, Minimize, ...); its tooltips (HitIn...), its hit test
    /// (HitTestBorder2, also named HitZone) and the placement of its menus name the same zones another way:
    /// those names stand for the same values.
    /// </summary>
    public enum HeaderButton
    {
        None,
        HitInVoid,
        Caption,
        Close,
        Minimize,
        Maximize,
        Menu,
        Help,
        Linking,
        HotKeyGroup,
        MultiWndAccounts,
        HitInHeaderText = Caption,
        Header = Caption,
        HitInCloseButton = Close,
        HitInMinimizeButton = Minimize,
        CloseZone = Minimize,
        HitInMaximizeButton = Maximize,
        // The link-colour menu button.
        HitIAccountLinkText = Menu,
        Lock = Menu,
        LinkMenu = Menu,
        // The panel's actions (or help) button.
        HitInMenuButton = Help,
        Actions = Help,
        HitInExpandButton = Linking,
        Dock = Linking,
        HitInShowInFullSize = HotKeyGroup,
        FullSize = HotKeyGroup,
        HitIAccountLinkButton = MultiWndAccounts,
        AccountLink = MultiWndAccounts,
    }
}
