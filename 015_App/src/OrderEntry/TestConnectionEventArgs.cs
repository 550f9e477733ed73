using System;
using com.TalnoNor.Trading.controls.AdvancedStyle;

namespace OrderEntry
{
    /// <summary>
    /// A connection test the tester asks for: the host to try, and where to report the outcome (Ok
    /// or Error: the tester marks its host box so and enables its button again).
    /// </summary>
    public class TestConnectionEventArgs : EventArgs
    {
        public TestConnectionEventArgs(string host, Action<AdvancedTextBoxState> onResult)
        {
            Host = host;
            OnResult = onResult;
        }

        public string Host { get; }

        public Action<AdvancedTextBoxState> OnResult { get; }
    }
}
