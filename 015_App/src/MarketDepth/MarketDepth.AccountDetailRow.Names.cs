using System.Drawing;
using com.TalnoNor.Trading.util;

namespace MarketDepth
{
    /// <summary>
    /// What the vertical data provider and the account details panel read and set on a row: its id, its
    /// localization key (Key; an empty text hides the row), the shown name and value, the editor type of
    /// the value cell, a prefix of a group header, and the back/fore colours of the label and value cells
    /// (index 0 the label, 1 the value; Color.Empty = the table's own; the vertical panel reads them as
    /// aohu/aohv).
    /// </summary>
    public partial class AccountDetailRow
    {
        private readonly Color[] backColors = { Color.Empty, Color.Empty };
        private readonly Color[] foreColors = { Color.Empty, Color.Empty };

        public AccountDetailRow(string id, string rowKey, string rowValue, string group, int groupWeight, int sortIndex, SessionSettings sessionSettings)
            : this(id, rowKey, rowValue, group, groupWeight.ToString(), sortIndex, sessionSettings)
        {
        }

        public string Title
        {
            get { return anzo; }
            set { anzo = value; }
        }

        public string ItemValue
        {
            get { return anzp; }
            set { anzp = value; }
        }

        public int ControlType
        {
            get { return anzl; }
            set { anzl = value; }
        }

        public string HeaderPrefix { get; set; }

        public Color[] BackColors => backColors;

        public Color[] ForeColors => foreColors;
    }
}
