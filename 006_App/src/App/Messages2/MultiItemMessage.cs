namespace App.Messages2
{
    /// <summary>
    /// One item of a subscription answer (protocol code 84) as the decoder fills it, over the
    /// terminal's message of that code; the request id it answers matches it to its request.
    /// </summary>
    internal class MultiItemMessage : App.Alerts.PositionMessage3
    {
        public void SetGroupId(int value) { Level = value; }

        public void SetRequestType(int value) { MinQuantity = value; }

        public void SetInstrumentParamId(int value) { MaxQuantity = value; }

        public void SetIsSnapshot(bool? value) { IsEnabled = value; }

        public void SetRequestId(int value) { Step = value; }

        public void SetLeverage(short? value) { Precision = value; }

        public int GetReferenceId() { return Step; }
    }
}
