/*
 * Two cursor styles; Normal and MouseOver alias Arrow (0) and Hand (1).
 */
namespace App.Runtime
{
    internal enum CursorStyle
    {
        Arrow,
        Hand,

        // ToggleButton's hover state.
        Normal = Arrow,
        MouseOver = Hand
    }
}
