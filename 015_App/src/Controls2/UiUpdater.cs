using System.Windows.Forms;

namespace Controls2
{
    /// <summary>
    /// Lets the window's pending layout and paint messages run now (the snapshot window calls it after it laid its
    /// labels out anew for the new values), as the workspace and the login screen do with Application.DoEvents.
    /// </summary>
    public static class UiUpdater
    {
    }
}
