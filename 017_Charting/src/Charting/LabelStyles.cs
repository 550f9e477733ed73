using AllowedState = App.Trading.MultiInstruments.DataTelroNexte;

namespace Charting
{
    /// <summary>
    /// The tooltip texts of the data-source box's expand/collapse button, read when the box is
    /// localized: with an allowed source the button expands or collapses the box; otherwise the
    /// tooltip tells why no source can be shown (none set, or it links the instrument to itself
    /// without a supported route).
    /// </summary>
    public class LabelStyles
    {
        private string expandText = string.Empty;
        private string collapseText = string.Empty;
        private string missingSourceText = string.Empty;
        private string wrongRouteText = string.Empty;

        public void Localize()
        {
            expandText = Localization2.Translate("controls.DataSource.Expand");
            collapseText = Localization2.Translate("controls.DataSource.Collapse");
            missingSourceText = Localization2.Translate("controls.DataSource.MissingSource");
            wrongRouteText = Localization2.Translate("controls.DataSource.WrongRoute");
        }

        public string GetTooltipDataSourceAllowedText(AllowedState state, bool collapsed)
        {
            switch (state)
            {
                case AllowedState.OK_SRC:
                    return collapsed ? expandText : collapseText;
                case AllowedState.MISSING_SRC:
                    return missingSourceText;
                default:
                    return wrongRouteText;
            }
        }
    }
}
