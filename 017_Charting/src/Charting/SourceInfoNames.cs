using System.Drawing;
using App.Trading.MultiInstruments;

namespace Charting
{
    /// <summary>
    /// The data-source box reads the quote texts of its source (DataSourceInfo, filled by the
    /// source watcher from the instrument's level-1 data: last, bid and ask, each as price, size
    /// and venue) under the box's names, and makes its brushes from the theme's colours.
    /// </summary>
    internal static class SourceInfoNames
    {
        extension(DataSourceInfo info)
        {

            /// <summary>Takes the texts of another info.</summary>
            public void GetCopyFrom(DataSourceInfo from) { if (from != null) info.CopyFrom(from); }
        }

        extension(Color color)
        {
            /// <summary>A new brush of the colour (the caller owns and disposes it).</summary>
            public SolidBrush ToBrush() { return new SolidBrush(color); }
        }
    }
}
