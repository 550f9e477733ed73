using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Core2;

namespace TradingIdeas2
{
    partial class LiveStreamOvalPictureBox
    {
        private Pen outlinePen;
        private SolidBrush fillBrush;
        private string instanceGuid;
    }
}
