namespace TradeGraphics
{
    /// <summary>
    /// The program's embedded resources: the prefix their manifest names start with (the default
    /// properties folder the resource loader reads its pictures and streams from).
    /// </summary>
    public static class ResourcesTrade
    {
        private const string ResourceName = "com.TalnoNor.Trading.properties.default.";

        public static string GetResourceName()
        {
            return ResourceName;
        }
    }
}
