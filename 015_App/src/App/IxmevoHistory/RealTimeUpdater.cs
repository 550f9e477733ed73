using System;

namespace App.IxmevoHistory
{
    /// <summary>
    /// Refreshes the tester's views after each recalculation of the account's equity.
    /// </summary>
    internal class RealTimeUpdater
    {
        public event Action UpdateRealTimeData;

        public void OnUpdateRealTimeData()
        {
            UpdateRealTimeData?.Invoke();
        }
    }
}
