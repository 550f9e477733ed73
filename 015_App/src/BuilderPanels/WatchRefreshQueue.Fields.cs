using System.Windows.Forms;

namespace BuilderPanels
{
    partial class WatchRefreshQueue
    {
        private object lockObject;
    }
}
