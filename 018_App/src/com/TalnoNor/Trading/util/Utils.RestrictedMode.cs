namespace com.TalnoNor.Trading.util
{
    public partial class Utils
    {
        /// <summary>The program runs in its restricted mode (the feature toggles' IsRestrictedMode): panels offer no additions.</summary>
        public static bool IsRestrictedMode => global::FeatureToggles.IsRestrictedMode();
    }
}
