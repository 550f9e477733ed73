namespace App.Panels
{
    /// <summary>The buttons a panel's header shows.</summary>
    [System.Flags]
    public enum HeaderButtonFlags
    {
        None = 0,
        Linking = 1,
        HotKeyGroup = 2,
        Maximize = 4,
        Fullscreen = 8,
        Settings = 16,
        RealTime = 32,
        SymbolAndAccount = 64,
        Link = Linking,
        Default = Linking | Maximize | Fullscreen
    }
}
