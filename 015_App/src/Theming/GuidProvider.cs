namespace Theming
{
    /// <summary>A new unique id as text (Infrastructure.GuidFactory.NewGuid), the one the order entry panels keep.</summary>
    public static class GuidProvider
    {
    }
}
