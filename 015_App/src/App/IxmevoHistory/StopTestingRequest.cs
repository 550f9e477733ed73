namespace App.IxmevoHistory
{
    /// <summary>
    /// Ends a test run: the simulated trade server stops updating the account's balance and drops the
    /// run's clock.
    /// </summary>
    internal class StopTestingRequest : EmulatorMessage
    {
        public override MessageType GetMessageType() => MessageType.Disconnect;
    }
}
