using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using com.TalnoNor.Trading.cache.Tools;
using Charting;

namespace OrderEntry2
{
    partial class DrawingsPopupForm
    {
        private static Lazy<DrawingsPopupForm> instance;

        /// <summary>The toolbar button the popup is open for; its Tag is the group button whose Items it lists.</summary>
        internal ToolStripButton OwnerButton;
        private ChartActionProcessor chartProcessor;
        private DockStyle currentDock;
        private int maxTextWidth;
        private DrawingToolbarButton activeItem;
        private bool eventAlreadyProcessedInParent;
        private SolidBrush hoverBackgroundBrush;
        private SolidBrush defaultForegroundBrush;
        private SolidBrush hoverForegroundBrush;
    }

    partial class DrawingToolbarButton
    {
        /// <summary>The tool group of a group button; None for a button built from one action.</summary>
        public DataCacheToolGroup Group { get; private set; }

        /// <summary>The tools of a group button (null for a plain button).</summary>
        public List<DrawingToolbarButton> Items { get; private set; }

        /// <summary>The action the button runs: its own, or a group's last chosen tool.</summary>
        public ChartAction Action { get; private set; }

        private Image normalImage;
        private Image hoverImage;
        private Image checkedImage;
        private string normalImagePath;
        private string hoverImagePath;
        private string checkedImagePath;
        private string tooltipKey;
    }
}
