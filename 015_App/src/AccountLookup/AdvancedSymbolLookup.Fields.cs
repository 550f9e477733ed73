using System.Drawing;
using System.Windows.Forms;
using App.Panels;

namespace AccountLookup
{
    /// <summary>
    /// The state of the symbol lookup: its text box, the selected instrument's icons, the brushes
    /// and pens of its look, the search in progress and the delay marks.
    /// </summary>
    public partial class AdvancedSymbolLookup
    {
        private App.Panels.ChartSymbol accountProvider;
        private Brush activeBrush;
        private Pen activePen;
        private CachedInstrument allInstrument;
        private bool allowAllItem;
        private Brush backgroundBrush;
        private Pen borderPen;
        private SolidBrush countTextBrush;
        private InstrumentDataProvider dataProvider;
        private Bitmap delayIcon;
        private int delayMinutes;
        private int delayMinutesOverride;
        private string descriptionText;
        private Brush disabledBrush;
        private Pen disabledPen;
        private Bitmap dropDownIcon;
        private bool hasPendingSearch;
        private Brush hoverBrush;
        private Pen hoverPen;
        private string instanceGuid;
        private Image instrumentIcon;
        private Image instrumentIconAlt;
        private TradeHistory.SubscriptionFlags instrumentSubscriptions;
        private bool isDisposed;
        private bool isDropDownHovered;
        private bool isFocused;
        private bool isListMode;
        private bool isMouseDownInButton;
        private bool isMouseHovered;
        private bool isReadOnlyOverride;
        private bool isSettingText;
        private bool isUpdatingSelection;
        private bool isValid;
        private LookupResult lastLookupResult;
        private Bitmap menuIconHover;
        private Bitmap menuIconNormal;
        private bool needsSelectAll;
        private Bitmap nonFixedDelayIcon;
        private int pendingTickCount;
        private string syntheticText;
        private TextBox textBox;
        private int tickCounter;
        private int toolStripGroupIndex;
        private string toolStripText;
        private AdvancedControls.TooltipPlacement tooltipDirection;
        private string tooltipText;
        private StringFormat trimmingStringFormat;
        private StringFormat wrapStringFormat;
    }
}
