/*
 * Draws the time left until the next bar as text near the right edge of a chart window's content
 * area, and exposes its visibility and colour to a property editor. Draw takes the text from the
 * CashSeries source of the chart data passed in advParams. It centres the text on the last bar
 * slot, keeps it inside the right edge and moves it above an info window docked at the bottom. The
 * brush is created in ThemeChanged; until it exists, Properties omits the colour entry and
 * callBack skips it.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using com.TalnoNor.Trading.util;
using AppCore;
using Localization;
using Graphics = System.Drawing.Graphics;

namespace Charting
{
	public partial class TimeToNextBarRenderer : ChartElement
	{	
		public TimeToNextBarRenderer(AdvancedChart2 chart)
		{
			this.chart = chart;
		}

		public override void ThemeChanged()
		{
			base.ThemeChanged();
			timeFont = ThemeProvider.ThemeManager().CurrentTheme.Font_12px_bold;
			// The old brush is disposed before it is replaced, so repeated theme changes do not
			// pile up undisposed brushes.
			if (timeBrush != null)
				timeBrush.Dispose();
			timeBrush = new SolidBrush(ThemeProvider.ThemeManager().CurrentTheme.Chart_TimeToNextBar);
		}

		public override void Draw(Graphics gr, ChartWindow2 window, WindowsContainer windowsContainer, object advParams = null)
		{
			DrawParams chartDrawingContextHandler = advParams as DrawParams;

			// Nothing is drawn unless advParams is a DrawParams whose chart data holds a
			// CashSeries.
			if (chartDrawingContextHandler == null || chartDrawingContextHandler.ChartData == null)
				return;
			
			CashSeries timeChart = chartDrawingContextHandler.ChartData.Series as CashSeries;

			if (timeChart == null)
				return;
															
			if (Visible)
			{
				try
				{
					String str = timeChart.Source.GetTimeToNext();

					if (!String.IsNullOrEmpty(str))
					{

						Rectangle rect = window.ContentRectangle;
						gr.SetClip(rect);

						SizeF size = gr.MeasureString(str, timeFont);

						float fontWidth = size.Width;

						int width = (int) window.BarWidth;
						// The text is centred on half a bar from the right edge; width/2 is
						// integer division. Example: Right 800, BarWidth 10, text width 40 gives
						// startpoint 795. Since 795+20 exceeds 800, the text is pinned at
						// 800-24-40 = 736. With BarWidth 200, startpoint is 700, neither test
						// holds, and indentLeft is 680.
						double startpoint = rect.Right - width/2;

						int indentLeft = (int)(startpoint - fontWidth / 2);

						if ((startpoint + fontWidth / 2 > rect.Right) || startpoint > rect.Right - 24 - fontWidth)
							indentLeft = (int) (rect.Right - 24 - fontWidth);

						int indentTop = (window.Host.Options.ShiftTimeLabel) ? (int)(rect.Bottom - size.Height) + 5 : (int)(rect.Bottom - size.Height);

						// The text is raised by the info window's height only when that window is
						// docked at the bottom and reaches horizontally to the text's left edge.
						if (window.Container.Panel.InfoWindow.Docked == InfoWindow.DockState.Bottom && window.Container.Panel.InfoWindow.Bounds.Right >= indentLeft)
						{
							indentTop -= window.Container.Panel.InfoWindow.Bounds.Height;
						}

						gr.DrawString(str, timeFont, timeBrush, indentLeft, indentTop, Utils.defaultStringFormat);

						gr.ResetClip();
					}
				}
				catch
				{ }
			}
		}

		public override ArrayList Properties
        {
            get
            {
				ArrayList lp = new ArrayList(); 
            	// The list stays empty unless the chart's TimeToNextBar show action is checked.
            	// The colour entry is linked to the show toggle through AssignedProperty and is
            	// enabled only while the text is visible.
            	if(chart.Actions.GetAdvancedChartActionState(MenuItemFactory.Create(MenuItemKind.TimeToNextBar, ActionId.Show, true)).Checked == true)
            	{
					String sepGroup1 = "#2#" + Localizer.Localize("property.SeparatorGroup.TimeToNextBar");
					DynProperty property1 = new DynProperty("property.ShowTimeToNextBar", Visible, 4, "property.appearance");
					property1.SeparatorGroup = sepGroup1;
					property1.AssignedProperty = new System.Collections.Generic.List<string> { "property.TimeToNextBarColor" };
					property1.SortIndex = 0;
					lp.Add(property1);
					if (timeBrush != null)
					{
					    property1 = new DynProperty("property.TimeToNextBarColor", timeBrush.Color.ToArgb(),  2, "property.appearance");
					    property1.SeparatorGroup = sepGroup1;
					    property1.SortIndex = 2;
						property1.Enabled = Visible;
					    lp.Add(property1);
					}
				}
				return lp;
			}
		}
		
		public override void callBack(ArrayList properties)
		{
			// Each value falls back to its current setting, so entries missing from the list leave
			// it unchanged.
			Visible = (bool) DynProperty.GetValue(properties, "property.ShowTimeToNextBar", Visible);

			if (timeBrush != null)
			{
				timeBrush.Color = Color.FromArgb((int)DynProperty.GetValue(properties, "property.TimeToNextBarColor", timeBrush.Color.ToArgb()));
			}
		}

		public override void Dispose()
		{
			// The chart reference and the brush are released before base.Dispose runs. Nulling the
			// brush also makes a later ThemeChanged or Properties call skip the disposed brush.
			chart = null;
			if (timeBrush != null)
			{
				timeBrush.Dispose();
				timeBrush = null;
			}
			base.Dispose();
		}
	}
}
