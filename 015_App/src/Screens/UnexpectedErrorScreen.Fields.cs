using System.Drawing;
using System.Windows.Forms;
using com.TalnoNor.Trading.controls.AdvancedStyle;

namespace Screens
{
    partial class UnexpectedErrorScreen
    {
        private System.ComponentModel.IContainer components;
        private AdvancedLabel messageLabel;
        private AdvancedPictureBox captionPictureBox;
    }
}
