namespace App.Panels
{
    /// <summary>The part of a panel's header under the mouse (a button, the caption, the account link ...); also named HitZone.</summary>
    public enum HeaderButton
    {
        None,
        HitInVoid,
        HitInHeaderText,
        HitInCloseButton,
        HitInMinimizeButton,
        HitInMaximizeButton,
        HitInShowInFullSize,
        HitInMenuButton,
        HitInExpandButton,
        HitIAccountLinkText,
        HitIAccountLinkButton,
        Caption,
        Close,
        Minimize,
        Maximize,
        Menu,
        Help,
        Linking,
        HotKeyGroup,
        MultiWndAccounts,
        // The zones HitTestBorder2 reports (also named HitZone).
        Header,
        Actions,
        LinkMenu,
        AccountLink,
        Lock,
        Dock,
        FullSize,
        CloseZone
    }
}
