using CachedOrder = OrderTypes.PositionBase;

namespace App.ConnectionSetup
{
    public partial class CloseRequest
    {
        /// <summary>The position to close (Position).</summary>
        private CachedOrder posToClose;
    }
}
