using System.Drawing;

namespace Instruments2
{
    /// <summary>
    /// The colours the event log gives its rows by event kind (a request, a margin call, a refusal,
    /// a fill, a modification, a creation, a removal, a risk warning), a fore and a back colour each.
    /// The panel fills them from the theme's EventLog_* colours when the theme changes; a row of
    /// another kind keeps the table's own colours.
    /// </summary>
    public class EventColoring
    {
        public Color RequestBackColor { get; set; }
        public Color RequestForeColor { get; set; }

        public Color MarginCallBackColor { get; set; }
        public Color MarginCallForeColor { get; set; }

        public Color RefusedBackColor { get; set; }
        public Color RefusedForeColor { get; set; }

        public Color FilledBackColor { get; set; }
        public Color FilledForeColor { get; set; }

        public Color ModifyBackColor { get; set; }
        public Color ModifyForeColor { get; set; }

        public Color CreateBackColor { get; set; }
        public Color CreateForeColor { get; set; }

        public Color RemoveBackColor { get; set; }
        public Color RemoveForeColor { get; set; }

        public Color RiskWarningBackColor { get; set; }
        public Color RiskWarningForeColor { get; set; }
    }
}
