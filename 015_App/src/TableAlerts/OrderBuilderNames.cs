namespace TableAlerts
{
    /// <summary>
    /// The table alert's hashed call on its order builder, right after it registers the group and
    /// allocation confirmations: jggB(false) is SetSilentMode(false) - the group confirmation's
    /// answer decides (the builder's only switch about the checks just registered; the plainest
    /// reading of the hashed name).
    /// </summary>
    internal static class OrderBuilderNames
    {
        public static void jggB(this OrderBuilder builder, bool silent)
        {
            builder.SilentGroupOrder = silent;
        }
    }
}
