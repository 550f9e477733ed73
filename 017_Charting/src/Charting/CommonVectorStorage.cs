using System.Drawing;

namespace Charting
{
    /// <summary>
    /// The per-bar marker colours of an indicator line: where a bar has a colour, the curve takes
    /// it there instead of the line's colour (Empty: none).
    /// </summary>
    public interface CommonVectorStorage
    {
        int GetCount();

        Color GetColor(int index);
    }
}
