using com.TalnoNor.Trading.cache;

namespace AccountPerformance
{
    /// <summary>
    /// The drag payloads of the panels that the factory's drop check lists (ConfigurePanel) and its drop handler
    /// reads (HandleDroppedItems) and that no panel of this build holds as a row: a symbol description row, an
    /// index row, a trader's row (its user, whose accounts a drop links), a running script, a group of dragged
    /// instruments (its current one), an order ticket (its order, whose instrument a drop links).
    /// </summary>
    public partial class PanelManager
    {
        public class DescriptionRow
        {
        }

        public class IndexRow
        {
        }

        public class ScriptProcess
        {
        }

        public class TraderRow
        {
            public User Account { get; set; }
        }

        public class DragGroup
        {
            private Trading.Orders.IInstrument currentInstrument;

            public DragGroup(Trading.Orders.IInstrument currentInstrument)
            {
                this.currentInstrument = currentInstrument;
            }

            public Trading.Orders.IInstrument GetCurrentInstrument()
            {
                return currentInstrument;
            }
        }

        public class OrderTicket
        {
            public OrderTypes.ProtectiveOrder Order { get; set; }
        }
    }
}
