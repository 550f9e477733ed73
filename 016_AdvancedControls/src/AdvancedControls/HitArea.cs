using System;

namespace AdvancedControls
{
    /// <summary>
    /// Flags, so a hit may cover both the text and the icon at once.
    /// </summary>
    [Flags]
    public enum HitArea
    {
        None = 0,
        
        Text = 1,
        
        Icon = 2,

        // AdvancedNumeric.LostFocusAction: round to the increment, rewrite the text.
        Correct = 4,

        ResetText = 8,

        // The forms' names of the lost-focus actions: apply (round to the increment) and custom (the form handles it).
        Apply = Correct,
        Custom = None
	}
}
