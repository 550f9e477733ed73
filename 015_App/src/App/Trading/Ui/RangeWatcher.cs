using System;

namespace App.Trading.Ui
{
    /// <summary>
    /// Stand-in for the link to a running spreadsheet application that reports the cells the user
    /// selects there (the cell-address box of the binding form shows them). No spreadsheet
    /// application is reachable from this build, so Start() attaches to nothing and RangeChanged
    /// is never raised; subscribing and disposing work as with the real link.
    /// </summary>
    public class RangeWatcher : IDisposable
    {
        /// <summary>Raised with (worksheet, range) when the selection changes.</summary>
#pragma warning disable 67
        public event RangeChangedHandler RangeChanged;
#pragma warning restore 67

        public void Start()
        {
        }

        public void Dispose()
        {
            RangeChanged = null;
        }
    }
}
