using System.Windows.Forms;
using System;
using System.Drawing;
using System.IO;
using Controls2;
using com.TalnoNor.Trading.controls.AdvancedStyle;

namespace Attachments
{
    partial class AttachmentControl
    {
        private string guid;
        private string attachmentPath;
        private AdvancedLabel titleLabel;
        private AdvancedButton pictureButton;
        private AdvancedLabel extensionLabel;
        private System.ComponentModel.IContainer components;
        private Color defaultColor;
        private Color hoveredColor;
        private Image defaultImage;
        private Image hoveredImage;
    }
}
