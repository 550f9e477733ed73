namespace App.ConnectionSetup
{
    /// <summary>
    /// What is open on top of the pop-up forms of the session. The time-frame edit form closes
    /// itself when it loses focus only while nothing is set here: a window opened from it (a
    /// drop-down or dialog of its own) sets oqq while it is shown and clears it after.
    /// </summary>
    public static class SessionState
    {
        /// <summary>The window open on top of a pop-up form, or null.</summary>
        public static object oqq;
    }
}
