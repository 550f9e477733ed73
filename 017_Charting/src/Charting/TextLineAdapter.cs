/*
 * Presents a LineRenderer as a PlateBase by forwarding line count, header, per-line brushes,
 * rounded line values and visibility to it.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;

namespace Charting
{
    public partial class TextLineAdapter : PlateBase
    {
        #region Public Properties

        /// <summary>
        /// Never narrower than 80: a contentWidth of 50 gives 80, and 120 gives 120.
        /// </summary>
        public override int Width
        {
            get
            {
                return Math.Max(contentWidth, 80);
            }
        }

        public override bool Visible { get => renderer.Visible; set => renderer.Visible = value; }

        #endregion

        #region Public Constructors

        public TextLineAdapter(LineRenderer renderer)
        {
            this.renderer = renderer;
        }

        #endregion

        #region Public Methods

        public override Brush getBrush(int lineNumber)
        {
            return renderer.GetLineBrush(lineNumber);
        }


        public override int getLinesCount()
        {
            return renderer._linesCount;
        }

        public override string getTextName()
        {
            return renderer._header;
        }

        /// <summary>
        /// The settings argument is ignored; the text comes from the renderer for the hovered bar
        /// and the given line.
        /// </summary>
        public override string getTextValue(int lastMouseHoverBarIndex, int lineNumber, ChartSettings seriesSettings = null)
        {
            return renderer.GetLineDataRounded(lastMouseHoverBarIndex, lineNumber);
        }

        /// <summary>
        /// Drops the reference without disposing the renderer itself.
        /// </summary>
        public override void Dispose()
        {
            renderer = null;
           
        }

        #endregion
    }
}
