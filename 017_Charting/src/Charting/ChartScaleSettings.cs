/*
 * Holds the look of a chart scale: the label font, the grid pen and the number format of each axis
 * kind, and refreshes them from the active theme. The grid colour and width properties write
 * straight into the shared gridPen, so drawing code that holds the pen sees the change.
 * GetAxisFormat maps an axis kind to its format string, with YLabelFormat and XLabelFormat as the
 * writable entries. Properties and callBack expose no editable items here; TimeScaleSettings
 * builds on the empty list.
 */
using System.Collections;
using System.Drawing;
using com.TalnoNor.Trading.util;

namespace Charting
{
    public class ChartScaleSettings : GridSettings
    {
        #region Data

        /// <summary>
        /// The three axis formats start equal; only axisFormatTwo can be changed afterwards,
        /// through YLabelFormat.
        /// </summary>
        private string axisFormatOne = ChartStyles.NumberFormats.GetFormat(4, "");
        private string axisFormatTwo = ChartStyles.NumberFormats.GetFormat(4, "");
        private string axisFormatFour = ChartStyles.NumberFormats.GetFormat(4, "");
        private Color gridPenColor = ThemeManager.Instance.ActiveTheme.Colors.Chart_GridPriceColor;
        private int gridPenWidth = 1;
        /// <summary>
        /// Created once with width 1; GridLineColor and GridLineWidth change this same instance
        /// instead of replacing it.
        /// </summary>
        internal Pen gridPen = Utils.ConfigurePen(new Pen(ThemeManager.Instance.ActiveTheme.Colors.Chart_GridPriceColor), 1);
        /// <summary>
        /// Replaced with a new Font object on every ThemeChanged; Font and plateFont both return
        /// the current instance.
        /// </summary>
        internal Font labelFont = new Font(AppHost.AppContext2.GetInstance().FontList.GetMonospacedFont(), FontStyle.Regular);

        #endregion

		#region Angler properties

		/// <summary>
		/// Setting the colour also recolours gridPen, keeping the two in step.
		/// </summary>
		public Color GridLineColor
		{
			get { return gridPenColor; }
			set
			{
				gridPenColor = value;
				gridPen.Color = gridPenColor;
			}
		}

		/// <summary>
		/// Setting the width also resizes gridPen.
		/// </summary>
		public int GridLineWidth {
			get { return gridPenWidth; }
			set
			{
				gridPenWidth = value;
				gridPen.Width = gridPenWidth;
			}
		}

		#endregion

        #region Public methods

        /// <summary>
        /// Возвращает строку вывода для выбранной оси
        /// </summary>
        /// <param name="axis"></param>
        /// <returns></returns>
        public string GetAxisFormat(AxisKind axis)
        {
            // LEFT, RIGHT and CONCURRENT map to their own stored formats; an unlisted axis kind
            // falls back to the RIGHT format.
            switch (axis)
            {
                case AxisKind.LEFT:
                    return axisFormatOne;
                case AxisKind.RIGHT:
                    return axisFormatTwo;
                case AxisKind.CONCURRENT:
                    return axisFormatFour;
                // A null XLabelFormat, its default, also falls back to the RIGHT format.
                case AxisKind.Time:
                    // The horizontal scale of an x/y chart takes the x format its chart sets (XYAxlesChart.XPrecision).
                    return XLabelFormat ?? axisFormatTwo;
                default:
                    return axisFormatTwo;
            }
        }

        #endregion


        /// <summary>
        /// Тема изменилась.
        /// </summary>
        public override void ThemeChanged()
        {
            // Base colours are refreshed first, then the scale's own axis, back, text and grid
            // colours are taken from the active theme.
            base.ThemeChanged();
            PriceScaleAxisColor = ThemeManager.Instance.ActiveTheme.Colors.Chart_PriceScaleAxisColor;
            PriceScaleBackColor = ThemeManager.Instance.ActiveTheme.Colors.Chart_BackgroundColor;
            PriceScaleTextColor = ThemeManager.Instance.ActiveTheme.Colors.TableForeColor;
           
            GridColor = ThemeManager.Instance.ActiveTheme.Colors.Chart_GridPriceColor;
			// Goes through the GridLineColor setter, not the field, so gridPen picks up the theme
			// colour as well.
			GridLineColor = ThemeManager.Instance.ActiveTheme.Colors.Chart_GridPriceColor;            
            labelFont = new Font(AppHost.AppContext2.GetInstance().FontList.GetMonospacedFont(), FontStyle.Regular);
        }

        #region GridSettings override
        public override ArrayList Properties
        {
            get
            {
                // A fresh empty list on each call, so callers such as TimeScaleSettings can add to
                // it without touching shared state.
                return new ArrayList();
            }
        }

        /// <summary>
        /// Nothing is read back because Properties offers no items.
        /// </summary>
        public override void callBack(ArrayList props)
        {
        }
        #endregion

        #region Fields

        /// <summary>The font of the scale's labels.</summary>
        public Font Font { get { return labelFont; } set { labelFont = value; } }
        /// <summary>The font of the value plates drawn on the scale (the labels' font).</summary>
        public Font plateFont => labelFont;
        public Pen GridPen => gridPen;
        /// <summary>The grid lines are drawn.</summary>
        public bool ShowGrid { get { return showGrid; } set { showGrid = value; } }
        public Pen AxisPen => axisPen;
        public SolidBrush BackgroundBrush => backBrush;
        public SolidBrush TextBrush => textBrush;
        public string SecondaryFormat { get; set; }

        #endregion

        #region Fields the code above uses

        /// <summary>
        /// Reads and writes axisFormatTwo, the format used for RIGHT, for Time without an x format,
        /// and for any other axis kind.
        /// </summary>
        public string YLabelFormat { get { return axisFormatTwo; } set { axisFormatTwo = value; } }

        #endregion

        #region Fields the code above uses

        public string XLabelFormat { get; set; }

        #endregion
    }
}
