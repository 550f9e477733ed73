namespace AppHost
{
    public delegate void ReloadResourcesHandler();
}
