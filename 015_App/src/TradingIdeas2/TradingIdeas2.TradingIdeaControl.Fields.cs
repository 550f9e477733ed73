using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing.Drawing2D;
using App.Panels;
using Attachments;
using OrderEntry2;
using RssManagement;
using Core2;
using Resources;
using Controls2;
using Instruments2;
using j;
using cl;
using KAkB;
using __nea952cebd9d84b68f296905b;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.controls.element;
using com.TalnoNor.Trading.util;
using LorbeVik.Cache.Instruments;
using IItemListControl = Collapsible.IHeightCoordinator;
using TradingIdeaInfo = global::TradingIdeas.TradingSignal;

namespace TradingIdeas2
{
    partial class TradingIdeaControl
    {
        private bool layoutDirty;
        private int baseExpandedHeight;
        private bool collapsed;
        private bool canRemoveExpanded;
        private string guid;
        private TradingIdeaInfo idea;
        private int radius;
        private bool hovered;
        private bool canRemoveCollapsed;
        private AttachmentControl fileAttachment;
        private AttachmentControl screenAttachment;
        private TradingIdeaCommentControl commentControl;
        private TradingIdeaAdvancedOrderEntry orderEntry;
        private AdvancedLabel labelTitle;
        private AdvancedLabel labelName;
        private AdvancedLabel labelCompanyName;
        private AdvancedLabel labelSymbol;
        private AdvancedLabel labelComment;
        private OvalPictureBox ideaCreatorPictureBox;
        private AdvancedButton btnRemoveIdea;
        private TradingIdeaChartControl chartControl;
        private FlatPanel collapsePanel;
        private AdvancedPictureBox buySellPictureBox;
        private LifeTimeLabel labelLifeTime;
        private System.ComponentModel.IContainer components;
        private IItemListControl parentInsideControl;
        private Charting.AppContext appContext;
        private static Color backgroundColor;
        private static Color notSeenBackgroundColor;
        private static Pen defaultBorderPen;
        private static Pen hoverBorderPen;
        private static Color attachmentForeColor;
        private static Color attachmentExtDefaultForeColor;
        private static Color attachmentExtHoverForeColor;
    }
}
