namespace ChartTemplates
{
    /// <summary>
    /// What a chart template's name may be. The store keeps each template under its name as the
    /// path, so the name must make a file name: the characters a file name can't hold are
    /// refused, and so are the names the file system reserves for devices (checked
    /// case-insensitively by the template menu).
    /// </summary>
    internal static class NameRules
    {
        public static readonly char[] InvalidChars = System.IO.Path.GetInvalidFileNameChars();

        public static readonly string[] ReservedPatterns =
        {
            @"^(CON|PRN|AUX|NUL)(\..*)?$",
            @"^(COM|LPT)[1-9](\..*)?$",
        };
    }
}
