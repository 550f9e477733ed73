namespace RssManagement
{
    /// <summary>
    /// The program's run state as the start reads it: once the program is asked to quit, the main
    /// window no longer logs in and runs (MainFormBase.Run).
    /// </summary>
    public static class TradeController
    {
        public static bool ExitRequested { get; set; }
    }
}
