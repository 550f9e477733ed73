using System.Drawing;

namespace Scalper
{
    /// <summary>
    /// The cumulative-volume bars under the names the scalper's settings pieces use: the settings list calls
    /// it cumulativeVolumeRenderer (asks/bids colours, full-sum colour pairs), callBack volumeIndicator
    /// (sell/buy colours, full-sum back/fore per side). Buy is the bid side, sell the ask side; a full sum is
    /// drawn in its colour with the side's text colour.
    /// </summary>
    public partial class VolumeBarPainter
    {
        public bool Visible { get { return visible; } set { visible = value; } }
        public int WidthPercent { get { return barWidthPercent; } set { barWidthPercent = value; } }
        // The scalper hands the ladder's font to the bars (ScalperControl.Initialization, on each theme/settings change); the sums are drawn in it.
        public Font TextFont { get { return valueFont; } set { valueFont = value; } }
    
        /// <summary>The instrument whose sizes the bars show (the ladder hands it over on each switch).</summary>
        public Trading.Orders.IInstrument Instrument { get; set; }

        /// <summary>
        /// The paint piece's call: the bars of the ladder's rows and the two sums, in the ladder's font, the sums
        /// that do not fit their bar written in the side's brush. The sizes are shown as the user's lots setting
        /// says, unrounded; the two volume colours are the renderer's and leave the bars' own colours as set.
        /// </summary>
        public void Draw(Graphics gr, Rectangle rect, LadderItem[] items, double bidSum, double askSum, SolidBrush buyBrush, SolidBrush sellBrush,
            Font font, Trading.Orders.IInstrument instrument, Color buyVolumeColor, Color sellVolumeColor)
        {
            if (font != null)
                TextFont = font;
            DrawVolumes(gr, rect, items, bidSum, askSum, false, 0, Positions.LotsMode.General, instrument, buyBrush, sellBrush);
        }
}
}
