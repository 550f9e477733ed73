using System.Windows.Forms;

namespace Controls2
{
    /// <summary>
    /// The progress bar of the themed forms (the updater's download progress): a plain ProgressBar.
    /// </summary>
    public class ThemedProgressBar : ProgressBar
    {
    }
}
