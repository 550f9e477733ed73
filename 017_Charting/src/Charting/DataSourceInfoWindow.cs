/*
 * Places a collapsible data-source panel, bkl, in the lower-left corner of the chart and forwards
 * drawing, mouse input, theme, localization and disposal to it. Visibility follows
 * bkl.IsAllowDataSource whenever an instrument is applied. The panel and its button rectangles are
 * recomputed from the window size on each Draw, so they follow resizing.
 */
using __n3c2acbbd33134d44b42e9fe7;
using __n4213259fa8c174876b80601c;
using __n82ec3be4aa82f744fbf38ebd;
using __nea952cebd9d84b68f296905b;
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Charting
{
    internal partial class DataSourceInfoWindow : ChartIndicatorBase, IAutoscaleSource
    {
        public Trading.Orders.IInstrument Instrument
        {
            get
            {
                return bkl.Instrument;
            }
            set
            {
                bkl.TryApplyInstrument(value);
                // Visible is refreshed after the instrument is applied, so an instrument that the
                // panel does not allow hides the indicator.
                Visible = bkl.IsAllowDataSource;
            }
        }

        public DataSourceInfoWindow(AdvancedChartControl advancedChart)
        {
            bkl = new CollapsibleDataSourcePanel(advancedChart);
        }

        public override void Draw(Graphics gr, ChartWindow window, ChartWindowManager windowsContainer, object advParams = null)
        {
            if (window != null && Visible && bkl.IsAllowDataSource)
            {
                Rectangle clientRectangle = window.ClientRectangle;
                // Example: an 800x600 client area gives a section of (0, 506, 300, 94) and a
                // button of (0, 576, 92, 24). A client narrower than 300 narrows the section to
                // its width.
                int sectionRectWidth = Math.Min(300, clientRectangle.Width);
                int sectionRectHeight = 94;
                int sectionRectX = 0;
                int sectionRectY = clientRectangle.Height - sectionRectHeight;
                Rectangle sectionRectangle = new Rectangle(sectionRectX, sectionRectY, sectionRectWidth, sectionRectHeight);
                sectionRectWidth = 92;
                sectionRectHeight = 24;
                sectionRectX = 0;
                sectionRectY = clientRectangle.Height - sectionRectHeight;
                Rectangle buttonRectangle = new Rectangle(sectionRectX, sectionRectY, sectionRectWidth, sectionRectHeight);
                bkl.SetRectangles(sectionRectangle, buttonRectangle);
                bkl.Draw(gr);
            }
        }

        public override bool ProcessMouseDown(ChartHitMouseEventArgs e)
        {
            if (!Visible || e?.CursorInObject == null)
            {
                return base.ProcessMouseDown(e);
            }
            // A press on the object while it is visible toggles the panel with validation, and the
            // toggle result is returned as the handled flag.
            return bkl.TryToggle(useValidation: true);
        }

        public override bool ProcessMouseMove(ChartHitMouseEventArgs e)
        {
            if (Visible && e?.CursorInObject != null)
            {
                // Hover state is updated first; the return value reports whether the pointer is
                // over the arrow.
                bkl.MouseMove(e.X, e.Y);
                return bkl.HitTestArrow(e.X, e.Y);
            }
            return base.ProcessMouseMove(e);
        }

        public override void ProcessMouseLeave(EventArgs e)
        {
            base.ProcessMouseLeave(e);
            bkl.ResetHover();
        }

        public override bool ProcessMouseClick(ChartHitMouseEventArgs e)
        {
            // Clicks on the arrow are reported as handled and are not passed to the base class.
            if (bkl.HitTestArrow(e.X, e.Y))
            {
                return true;
            }
            return base.ProcessMouseClick(e);
        }

        public override void ThemeChanged()
        {
            base.ThemeChanged();
            bkl.ThemeChanged();
        }

        public override void Localize()
        {
            base.Localize();
            bkl.Localize();
        }

        internal override Cursor GetCursor(ChartHitMouseEventArgs e)
        {
            // Over the arrow, the default cursor replaces the base class cursor.
            if (bkl.HitTestArrow(e.X, e.Y))
            {
                return Cursors.Default;
            }
            return base.GetCursor(e);
        }

        public override void Dispose()
        {
            base.Dispose();
            // The panel is disposed after the base indicator.
            bkl.Dispose();
        }

        #region Fields

        protected internal CollapsibleDataSourcePanel bkl;

        #endregion
    }
}
