namespace Theming
{
    /// <summary>Gives the ids the themed controls keep for themselves.</summary>
    public static class IdentifierFactory
    {
    }
}
