using System.Collections.Generic;
using App.Alerts;

namespace MostTraded
{
    /// <summary>
    /// One result of a most-traded algorithm as the most-traded panel reads it in ProcessMessage: its list of
    /// instruments (MostTradedData) and how many of them the list shows (null: all of them).
    /// </summary>
    public class MostTradedMessage : AlgorithmBaseMessage
    {
        private List<MostTradedData> items = new List<MostTradedData>();

        public int? Top;

        public List<MostTradedData> GetItems() => items;

    }
}
