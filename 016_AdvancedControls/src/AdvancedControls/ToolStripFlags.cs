using System;

namespace AdvancedControls
{
    /// <summary>
    /// Both combines the Left and Right bits; None adds nothing to it.
    /// </summary>
    [Flags]
    public enum ToolStripFlags
    {
        None = 0,
        
        Left = 1,
        
        Right = 2,
        
        Both = None | Left | Right,

        // AdvancedForm.ResizeMode: sizing across (left and right edges) and up and down.
        Horizontal = Left,

        Vertical = Right
	}
}
