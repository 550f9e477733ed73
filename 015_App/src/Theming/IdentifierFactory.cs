namespace Theming
{
    /// <summary>Gives the ids the themed controls keep for themselves.</summary>
    public static class IdentifierFactory
    {
        /// <summary>A new unique id as text (32 hex digits).</summary>
        public static string StringToGUID()
        {
            return Infrastructure.GuidFactory.NewGuid();
        }
    }
}
