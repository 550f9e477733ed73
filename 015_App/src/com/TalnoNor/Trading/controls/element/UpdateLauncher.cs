namespace com.TalnoNor.Trading.controls.element
{
    /// <summary>
    /// Stand-in for the broker's software-update installer, which is not rebuilt here: a click on
    /// the status bar's update panel asks it to install the new version; here it only writes to the
    /// log that no update service is available.
    /// </summary>
    public static class UpdateLauncher
    {
        public static void Run(object parameter)
        {
            com.TalnoNor.Trading.util.Utils.Log("Update requested: no update service is available in this build.");
        }
    }
}
