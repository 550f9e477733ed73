using System.Drawing;
// The toolbar is the chart's drawing toolbar; the item edits its selected drawing.
using ToolbarRenderer = Charting.DrawingToolBar;
using ChartModel2 = Charting.ChartDrawing;

namespace Charting
{
    public abstract partial class ToolbarButtonBase
    {
        private string _toolTip;

        public virtual System.Drawing.Image DefaultImage { get; protected set; }

        public virtual System.Drawing.Image CheckedImage { get; protected set; }

        public virtual string ToolTip
        {
            get { return _toolTip; }
            protected set { _toolTip = value; }
        }

        protected virtual string ImageKey { get; } = string.Empty;

        protected virtual string TooltipKey { get; } = string.Empty;

        public ChartModel2 Chart { get { return renderer.ToolsRenderer; } }

        /// <summary>The style (line, colour, lock) of the drawing the toolbar edits, when the drawing has one.</summary>
        public IDrawingStyle ChartSettings { get { return Chart as IDrawingStyle; } }

        public virtual bool IsVisible { get; } = true;


        public virtual void ProcessAction() { }

        public virtual void Initialize(ToolbarRenderer renderer)
        {
            this.renderer = renderer;
            
        }

        /// <summary>
        /// Bitmap keys are built from ImageKey, so a subclass that leaves it empty gets the bare
        /// "h_chart.new_toolbar..png" names.
        /// </summary>
        public virtual void ThemeChanged()
        {
            string toolKey = ImageKey ?? string.Empty;
            DefaultImage = ThemeManager.Instance.ActiveTheme.GetBitmap("h_chart.new_toolbar." + toolKey + ".png", false);
            CheckedImage = ThemeManager.Instance.ActiveTheme.GetBitmap("h_chart.new_toolbar." + toolKey + "_checked.png", false);
        }

        /// <summary>
        /// Has to run again after a language change, since the tooltip is stored, not looked up on
        /// each read.
        /// </summary>
        public virtual void Localize()
        {
            ToolTip = Localization2.Translate("chart.tools.new_toolbar.buttons." + TooltipKey);
        }
    }

    internal abstract class ColorToolbarButton : ToolbarButtonBase, IColored
    {
        public abstract Color Color { get; protected set; }

        /// <summary>
        /// The selector form is the program's shared colour picker (AdvancedControls.PickerHost). Its size is read first so the renderer can place it; the
        /// chosen colour comes back through the callback.
        /// </summary>
        public override void ProcessAction()
        {
            AdvancedControls.ColorChangedHandler callback = HandleSelectedColor;
            var selectorSize = ((System.Windows.Forms.Form)AdvancedControls.PickerHost.Instance).Size;
            var showLocation = renderer.GetMenuScreenPosition(selectorSize);
            AdvancedControls.PickerHost.Instance.ShowForm(showLocation, new AdvancedControls.ColorEntry
            {
                SampledColor = Color,
                Owner = callback
            });
        }

        private void HandleSelectedColor(Color value)
        {
            Color = value;
        }
    }
}
