namespace App.Panels
{
    /// <summary>
    /// Markup the browser panel shows instead of a web address: a dark and a light variant (the
    /// panel shows the one of the active theme, else the other), whether it is a page of its own
    /// shown as is (it reports its size and the panel fits it) and the id of the content it came from.
    /// </summary>
    public class PageContent
    {
        public int ContentId { get; set; } = int.MinValue;

        public string ContentDark { get; set; }

        public string ContentLight { get; set; }

        public bool ShowAsIs { get; set; }

        /// <summary>The markup for the theme: the dark or the light variant, the other one when it is missing.</summary>
        public string Theme(bool isDark)
        {
            string first = isDark ? ContentDark : ContentLight;
            string second = isDark ? ContentLight : ContentDark;
            return !string.IsNullOrEmpty(first) ? first : (second ?? string.Empty);
        }
    }
}
