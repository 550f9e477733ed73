namespace Charting
{
    /// <summary>
    /// A checked amount (type 186, e.g. the price scale's highlighted markings: on/off and their
    /// step) under the names the scale settings read.
    /// </summary>
    public static class CheckedValueNames
    {
        extension(CheckedValue v)
        {
            /// <summary>The check box: the highlighting is on.</summary>
            public bool AllowNoneColor => v.IsChecked;

            /// <summary>The amount as a whole step.</summary>
            public int Step => (int)v.Amount;
        }
    }
}
