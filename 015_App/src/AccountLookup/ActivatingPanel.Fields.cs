using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using com.TalnoNor.Trading.controls.AdvancedStyle;

namespace AccountLookup
{
    partial class ActivatingPanel
    {
        private int contentWidth;
        private Control content;
        private AdvancedButton activatingButton;
        private Overlays.OverlayLabel placeholderLabel;
        private Rectangle gapBounds;
        private System.ComponentModel.IContainer components;
        private AppSettings.IImageStateSource imageStateSource;
        private bool keepActivated;
        private Image actionImage;
    }
}
