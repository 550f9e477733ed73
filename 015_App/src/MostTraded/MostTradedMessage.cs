using System.Collections.Generic;
using App.Alerts;

namespace MostTraded
{
    /// <summary>
    /// One result of a most-traded algorithm: its list of instruments (MostTradedData) and how many of them the
    /// list shows (null: all of them). The algorithm cache hands it to the subscribed most-traded panels.
    /// </summary>
    public class MostTradedMessage : AlgorithmBaseMessage
    {
        private List<MostTradedData> items = new List<MostTradedData>();

        public int? Top;

        public List<MostTradedData> GetItems() => items;

        public int? GetTop() => Top;
    }
}
