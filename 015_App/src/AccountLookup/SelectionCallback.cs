using System.Collections.Generic;

namespace AccountLookup
{
    /// <summary>
    /// Gets the check-box popup's values when it closes (each value with its checked state).
    /// </summary>
    public delegate void SelectionCallback(List<BoolValue> values);
}
