using System;

namespace App.IxmevoHistory
{
    /// <summary>
    /// The replay's clock: told the time of the last quote before each trading command.
    /// </summary>
    internal class EmulationClock
    {
        public Action<DateTime> TimeRequested;
    }
}
