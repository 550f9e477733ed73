namespace App.Panels
{
    public abstract partial class ApplicationPanelBase
    {
        /// <summary>
        /// The terminal's switches and the session's rights as the panels reach them: the panels read
        /// FeatureToggles.IsReportingPlugin(), FeatureToggles.IsRestrictedMode() ... through it and test it for null
        /// before the session is there. Its members are FeatureToggles' static ones.
        /// </summary>
        protected global::FeatureToggles FeatureToggles { get; set; } = global::FeatureToggles.Current;
    }
}
