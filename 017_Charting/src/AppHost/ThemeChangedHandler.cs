namespace AppHost
{
    public delegate void ThemeChangedHandler();
}
