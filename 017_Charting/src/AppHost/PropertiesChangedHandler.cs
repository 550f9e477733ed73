namespace AppHost
{
    public delegate void PropertiesChangedHandler();
}
