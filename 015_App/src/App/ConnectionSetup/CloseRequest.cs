/*
 * Holds one close instruction that the close dialog hands back: the position, whether it is
 * active, and the quantity to close. Each property reads and writes its field directly, with no
 * checks.
 */
using BrokerModels;
// The position a close request is for: the positions' base class (as the order filter names it).
using CachedOrder = OrderTypes.PositionBase;

namespace App.ConnectionSetup
{
    public partial class CloseRequest
    {
        private bool active;

        /// <summary>
        /// The builder sets this to the row quantity divided by the lot-size multiplier (so it is
        /// in lots), or to 0 when the row is unselected.
        /// </summary>
        private double lotsToClose;

        public CachedOrder Position
        {
            get
            {
                return posToClose;
            }
            set
            {
                posToClose=value;
            }
        }

        public bool IsActive
        {
            get
            {
                return active;
            }
            set
            {
                active=value;
            }
        }

        public double CloseQuantity
        {
            get
            {
                return lotsToClose;
            }
            set
            {
                lotsToClose=value;
            }
        }

        public CloseRequest(CachedOrder pos, bool active, double closeQty)
        {
            this.active=true;
            Position=pos;
            IsActive=active;
            CloseQuantity=closeQty;
        }
    }
}
