namespace com.TalnoNor.Trading.util
{
    public partial class Utils
    {
        /// <summary>
        /// Closing the auto-trading panel while strategies run asks first (the warning's "don't ask again" check box
        /// clears it).
        /// </summary>
        public static bool ConfirmCloseWithRunningStrategies = true;
    }
}
