namespace HtmlTools
{
    /// <summary>
    /// Builds the small HTML pages the panels hand to the browser panel.
    /// </summary>
    public static class HtmlBuilder
    {
        /// <summary>
        /// An HTML fragment (e.g. a news story's summary) as a whole page: the fragment inside a div of the
        /// given class, in a UTF-8 document. A null fragment gives an empty page.
        /// </summary>
        public static string Wrap(string htmlContent, string cssClass)
        {
            return "<!DOCTYPE html><html><head><meta charset=\"utf-8\"/></head><body><div class=\""
                + System.Net.WebUtility.HtmlEncode(cssClass ?? string.Empty) + "\">"
                + (htmlContent ?? string.Empty) + "</div></body></html>";
        }
    }
}
