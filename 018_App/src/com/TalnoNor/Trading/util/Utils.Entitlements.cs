namespace com.TalnoNor.Trading.util
{
    /// <summary>
    /// The script builder's entitlement switches. Nothing in this program grants them (no rule, licence or
    /// server flag names them), so they stay closed: the parameter optimizer's settings show only in the Pro
    /// build, as the builder's own check already allows, and the business modelling scheme is not offered.
    /// </summary>
    public partial class Utils
    {
        /// <summary>The parameter optimizer is licensed for the user.</summary>
        public static bool IsParameterOptimizerAvailable { get; private set; }

        /// <summary>The user is a shareholder, to whom the business modelling scheme is offered.</summary>
        public static bool IsShareHolder() => false;
    }
}
