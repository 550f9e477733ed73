namespace AppHost
{
    public delegate void ThemeCallback();
}
