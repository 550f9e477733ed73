using System;
using System.Drawing;
using System.Windows.Forms;

namespace OrderEntry2
{
    /// <summary>
    /// The widget's state that its drawing, mouse and layout code share: the three metric tiles and
    /// their bounds, the account badge, the theme brushes, pens and icons (set by ThemeChanged), and
    /// the details popup it opens.
    /// </summary>
    public partial class AccountDetailsWidget
    {
        /// <summary>The part of the widget under the mouse.</summary>
        private enum HoverArea
        {
            None,
            LeftMetric,
            CenterMetric,
            RightMetric,
            AccountType,
            LinkIcon,
            AccountName,
            LeftDrop,
            CenterDrop,
            RightDrop
        }

        private System.ComponentModel.Container components;
        private App.Panels.AccountDetailsPanel panel;
        private AccountDetailsRenderer renderer;
        private AccountLinkControl linkControl;
        private IAccountDetailsDragPreview dragPreview;
        private ChartActionToolStrip accountsMenu;
        private String guid;
        private HoverArea hoverArea;
        private Boolean isDragging;
        private Boolean isMouseOver;

        private WidgetItem leftItem;
        private WidgetItem centerItem;
        private WidgetItem rightItem;
        private String leftRowKey;
        private String centerRowKey;
        private String rightRowKey;
        private Double? nameColumnWidth;
        private Double? valueColumnWidth;
        private String headerText;
        private String tooltipText;

        private Rectangle leftItemBounds;
        private Rectangle centerItemBounds;
        private Rectangle rightItemBounds;
        private Rectangle accountTypeBounds;
        private Rectangle accountNameBounds;
        private Rectangle linkIconBounds;

        private StringFormat headerFormat;
        private StringFormat valueFormat;
        private StringFormat compactFormat;
        private StringFormat previewFormat;
        private StringFormat badgeFormat;
        private Font badgeFont;

        private Brush foregroundBrush;
        private Brush accountBrush;
        private Brush accountTypeTextBrush;
        private Brush selectedRowBrush;
        private Brush defaultRowBrush;
        private Brush demoBrush;
        private Brush liveBrush;
        private Brush contestBrush;
        private Brush challengeBrush;
        private Brush fundedBrush;
        private Pen borderPen;
        private Pen activeBorderPen;
        private Pen demoPen;
        private Pen livePen;
        private Pen contestPen;
        private Pen challengePen;
        private Pen fundedPen;

        private Bitmap accountIcon;
        private Bitmap linkedAccountIcon;
        private Bitmap linkActiveHoverIcon;
        private Bitmap linkInactiveHoverIcon;
        private Bitmap dropIcon;
        private Bitmap dropHoverIcon;
        private Bitmap arrowIcon;
        private Bitmap separatorImage;

        /// <summary>One metric tile: its title and tooltip are the localized keys.</summary>
        partial class WidgetItem
        {
            public String Title { get; private set; }
            public String Tooltip { get; private set; }
            public String ValueId { get; private set; }
            public String DescriptionKey { get; private set; }
            public String TooltipKey { get; private set; }
        }
    }
}
