namespace AppHost
{
    public delegate bool Condition();
}
