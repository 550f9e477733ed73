using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using com.TalnoNor.Trading.Charts;

namespace Positions
{
	/// <summary>
	/// The aggressor balance panel's evolution chart, a plain stand-in for the terminal's chart control:
	/// one line per charted broker (its balance over the session, in the broker's colour), over a
	/// shared time axis and value range with a zero line (a control host, as the performance chart views). SetHistories takes the brokers'
	/// histories and draws them; Clear empties the chart.
	/// </summary>
	public class AggressorBalanceChart : ChartViews.ChartHost
	{
		private List<ColorAndHistoryPair> series = new List<ColorAndHistoryPair>();

		/// <summary>Some broker has a point to draw.</summary>
		public override bool HasCorrectData
		{
			get { return series.Any(s => s.history != null && s.history.Count > 0); }
		}

		/// <summary>Shows the given brokers' histories (keyed by broker), replacing what was shown.</summary>
		public void SetHistories(ConcurrentDictionary<string, ColorAndHistoryPair> histories)
		{
			series = histories == null ? new List<ColorAndHistoryPair>() : histories.Values.Where(v => v != null).ToList();
			Invalidate();
		}

		public void Clear()
		{
			series = new List<ColorAndHistoryPair>();
			Invalidate();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			var points = series.Where(s => s.history != null).SelectMany(s => s.history).ToList();
			if (points.Count == 0 || Width < 4 || Height < 4)
				return;
			long minTime = points.Min(p => p.Key.Ticks), maxTime = points.Max(p => p.Key.Ticks);
			double minValue = Math.Min(0d, points.Min(p => p.Value)), maxValue = Math.Max(0d, points.Max(p => p.Value));
			if (maxTime == minTime)
				maxTime = minTime + 1;
			if (maxValue == minValue)
				maxValue = minValue + 1;
			Rectangle area = new Rectangle(4, 4, Width - 8, Height - 8);
			Func<long, double, PointF> map = (t, v) => new PointF(
				area.Left + (float)((t - minTime) / (double)(maxTime - minTime) * area.Width),
				area.Bottom - (float)((v - minValue) / (maxValue - minValue) * area.Height));
			using (var zeroPen = new Pen(Color.FromArgb(128, ForeColor)))
			{
				float y = map(minTime, 0d).Y;
				e.Graphics.DrawLine(zeroPen, area.Left, y, area.Right, y);
			}
			foreach (var broker in series)
			{
				if (broker.history == null || broker.history.Count == 0)
					continue;
				var line = broker.history.OrderBy(p => p.Key).Select(p => map(p.Key.Ticks, p.Value)).ToArray();
				using (var pen = new Pen(broker.color.IsEmpty ? ForeColor : broker.color, 1.5f))
				{
					if (line.Length == 1)
						e.Graphics.DrawEllipse(pen, line[0].X - 1, line[0].Y - 1, 2, 2);
					else
						e.Graphics.DrawLines(pen, line);
				}
			}
		}
	}
}
