namespace App.Panels
{
    /// <summary>The zones of a panel's header a menu opens from or a click lands in.</summary>
    public enum HitZone
    {
        None,
        Header,
        Actions,
        LinkMenu,
        AccountLink,
        Help,
        Lock,
        Dock,
        Maximize,
        FullSize,
        Close,
        CloseZone
    }
}
