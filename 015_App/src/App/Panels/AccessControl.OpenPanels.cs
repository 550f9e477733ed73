using System;

namespace App.Panels
{
    /// <summary>
    /// The "open panel" menu items of the positions, orders and watchlist panels: the item's tag names the
    /// panel, which the panel factory opens with the source panel's context (its instrument and account).
    /// </summary>
    public partial class AccessControl
    {

    }
}
