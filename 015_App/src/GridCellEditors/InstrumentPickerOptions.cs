using System;

namespace GridCellEditors
{
    /// <summary>How an instrument picker shows itself: with the instrument's name, embedded in a cell (no frame of its own).</summary>
    [Flags]
    public enum InstrumentPickerOptions
    {
        None = 0,
        ShowName = 1,
        Embedded = 2
    }
}
