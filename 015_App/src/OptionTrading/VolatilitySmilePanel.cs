using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using ChartStyles;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.util;
using Resources;
using Trading.Orders;

namespace OptionTrading
{
	using OptionTrader = PricingLibrary.OptionTrader;
	using BlackScholes = PricingLibrary.BlackScholes;

	/// <summary>
	/// The option trader's "Volatility smile" tab: the implied volatility of the underlying's calls and puts
	/// of the nearest expiration that has not passed, drawn against their strikes. Each option's volatility
	/// is solved (Black-Scholes) from the middle of its last bid and ask, with the underlying's middle price,
	/// the days left (the expiration day counted, as the chain counts them) and the trader's risk-free rate.
	/// An option without a two-sided quote gives no point. Which sides are drawn is saved with the panel.
	/// </summary>
	public class VolatilitySmilePanel : UserControl
	{
		private const string ShowCallsKey = "OptionsTrader.VolatilitySmile.ShowCalls";

		private const string ShowPutsKey = "OptionsTrader.VolatilitySmile.ShowPuts";

		private readonly OptionTrader optionTrader;

		private readonly List<PointF> callPoints = new List<PointF>();

		private readonly List<PointF> putPoints = new List<PointF>();

		private DateTime? expiration;

		private bool showCalls = true;

		private bool showPuts = true;

		private string titleText = string.Empty;

		private string noDataText = string.Empty;

		private Color callColor = Color.SeaGreen;

		private Color putColor = Color.IndianRed;

		private Color gridColor = Color.Gray;

		public VolatilitySmilePanel(OptionTrader optionTrader)
		{
			this.optionTrader = optionTrader;
			DoubleBuffered = true;
			ResizeRedraw = true;
			if (optionTrader != null)
			{
				optionTrader.ParametersChanged += OnParametersChanged;
			}
			ApplyTheme();
			ApplyLocalization();
		}

		/// <summary>The sides drawn, saved with the option trader panel.</summary>
		public ArrayList SettingsProperties
		{
			get
			{
				ArrayList list = new ArrayList();
				list.Add(new PropertyItem(ShowCallsKey, showCalls, 4, "property.hidden"));
				list.Add(new PropertyItem(ShowPutsKey, showPuts, 4, "property.hidden"));
				return list;
			}
		}

		/// <summary>Restores the sides <see cref="SettingsProperties"/> saved; a missing value keeps the current one.</summary>
		public void ApplyProperties(ArrayList properties)
		{
			if (properties == null)
			{
				return;
			}
			PropertyItem item = PropertyItem.Find(properties, ShowCallsKey);
			if (item != null && item.Value is bool calls)
			{
				showCalls = calls;
			}
			item = PropertyItem.Find(properties, ShowPutsKey);
			if (item != null && item.Value is bool puts)
			{
				showPuts = puts;
			}
			Invalidate();
		}

		/// <summary>Solves the volatilities again from the last quotes and redraws.</summary>
		public void Recalculate()
		{
			callPoints.Clear();
			putPoints.Clear();
			expiration = null;
			CachedInstrument underlying = optionTrader?.GetCurrentInstrument() as CachedInstrument;
			if (underlying != null)
			{
				try
				{
					Collect(underlying);
				}
				catch (Exception)
				{
					// A chain still loading gives no points this time; the next recalculation retries.
					callPoints.Clear();
					putPoints.Clear();
				}
			}
			Invalidate();
		}

		public void ApplyTheme()
		{
			var colors = Core2.AppContext2.Instance.ThemeColors.Colors;
			BackColor = colors.Window_BackgroundColor;
			ForeColor = colors.AdvancedTabStrip_ForeColor;
			callColor = colors.QuickTable_Side_BuyColor;
			putColor = colors.QuickTable_Side_SellColor;
			gridColor = colors.TableGridColor;
			Font = App.Runtime.ThemeManager.Instance.ThemeState.DefaultFont;
			Invalidate();
		}

		public void ApplyLocalization()
		{
			titleText = Charting.Localization2.Translate("OptionTraderPanel.Tab.Volatility smile");
			noDataText = Charting.Localization2.Translate("general.N_A");
			Invalidate();
		}

		private void OnParametersChanged()
		{
			if (IsDisposed)
			{
				return;
			}
			if (InvokeRequired)
			{
				BeginInvoke((Action)Recalculate);
				return;
			}
			Recalculate();
		}

		private void Collect(CachedInstrument underlying)
		{
			double underlyingPrice = MidPrice(optionTrader.__n587d5e202003d0acdc649b6b);
			if (double.IsNaN(underlyingPrice) || underlyingPrice <= 0.0)
			{
				return;
			}
			DateTime today = Utils.Now().Date;
			ExpirationSeriesInfo nearest = underlying.GetAllExpDates()?.Where(d => d.Date.Date >= today).OrderBy(d => d.Date).FirstOrDefault();
			if (nearest == null)
			{
				return;
			}
			expiration = nearest.Date;
			int days = (int)(nearest.Date - Utils.Now()).TotalDays + 1;
			double rate = optionTrader.RiskFreeRate;
			foreach (StrikePriceSettings strike in underlying.GetAllStrikePricesSettings(nearest) ?? new List<StrikePriceSettings>())
			{
				if (strike.CallEnabled)
				{
					AddPoint(callPoints, true, strike.TradableIdCall, strike.StrikePrice, underlyingPrice, days, rate);
				}
				if (strike.PutEnabled)
				{
					AddPoint(putPoints, false, strike.TradableIdPut, strike.StrikePrice, underlyingPrice, days, rate);
				}
			}
			callPoints.Sort((a, b) => a.X.CompareTo(b.X));
			putPoints.Sort((a, b) => a.X.CompareTo(b.X));
		}

		private void AddPoint(List<PointF> points, bool isCall, string tradableId, double strike, double underlyingPrice, int days, double rate)
		{
			IInstrument option = optionTrader.FindInstrument(tradableId);
			double price = MidPrice(option?.LastQuote);
			if (double.IsNaN(price) || price <= 0.0 || strike <= 0.0)
			{
				return;
			}
			double volatility = BlackScholes.ImpliedVolatility(isCall, 0.0, underlyingPrice, strike, days, price, rate);
			if (!double.IsNaN(volatility) && !double.IsInfinity(volatility) && volatility > 0.0)
			{
				points.Add(new PointF((float)strike, (float)volatility));
			}
		}

		private static double MidPrice(com.TalnoNor.Trading.message.Quote1Message quote)
		{
			if (quote == null || double.IsNaN(quote.Bid) || double.IsNaN(quote.Ask) || quote.Bid <= 0.0 || quote.Ask <= 0.0)
			{
				return double.NaN;
			}
			return (quote.Bid + quote.Ask) / 2.0;
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			Graphics g = e.Graphics;
			g.SmoothingMode = SmoothingMode.AntiAlias;
			string title = expiration.HasValue ? titleText + " " + expiration.Value.ToShortDateString() : titleText;
			using (Brush textBrush = new SolidBrush(ForeColor))
			{
				g.DrawString(title, Font, textBrush, 6f, 4f);
				List<PointF> all = new List<PointF>();
				if (showCalls)
				{
					all.AddRange(callPoints);
				}
				if (showPuts)
				{
					all.AddRange(putPoints);
				}
				Rectangle plot = new Rectangle(50, 28, Math.Max(1, Width - 70), Math.Max(1, Height - 58));
				if (all.Count == 0)
				{
					SizeF size = g.MeasureString(noDataText, Font);
					g.DrawString(noDataText, Font, textBrush, (Width - size.Width) / 2f, (Height - size.Height) / 2f);
					return;
				}
				float minX = all.Min(p => p.X), maxX = all.Max(p => p.X);
				float minY = all.Min(p => p.Y), maxY = all.Max(p => p.Y);
				if (maxX - minX <= 0f)
				{
					minX -= 1f;
					maxX += 1f;
				}
				if (maxY - minY <= 0f)
				{
					minY = Math.Max(0f, minY - 0.01f);
					maxY += 0.01f;
				}
				using (Pen gridPen = new Pen(gridColor))
				{
					g.DrawRectangle(gridPen, plot);
					for (int i = 0; i <= 4; i++)
					{
						float y = plot.Bottom - plot.Height * i / 4f;
						g.DrawLine(gridPen, plot.Left, y, plot.Right, y);
						float value = minY + (maxY - minY) * i / 4f;
						g.DrawString((value * 100f).ToString("0.#") + "%", Font, textBrush, 2f, y - Font.Height / 2f);
						float x = plot.Left + plot.Width * i / 4f;
						float strike = minX + (maxX - minX) * i / 4f;
						g.DrawString(strike.ToString("0.##"), Font, textBrush, x - 12f, plot.Bottom + 4f);
					}
				}
				Func<PointF, PointF> map = p => new PointF(
					plot.Left + (p.X - minX) / (maxX - minX) * plot.Width,
					plot.Bottom - (p.Y - minY) / (maxY - minY) * plot.Height);
				if (showCalls)
				{
					DrawSeries(g, callPoints.Select(map).ToList(), callColor);
				}
				if (showPuts)
				{
					DrawSeries(g, putPoints.Select(map).ToList(), putColor);
				}
			}
		}

		private static void DrawSeries(Graphics g, List<PointF> points, Color color)
		{
			if (points.Count == 0)
			{
				return;
			}
			using (Pen pen = new Pen(color, 2f))
			using (Brush brush = new SolidBrush(color))
			{
				if (points.Count > 1)
				{
					g.DrawLines(pen, points.ToArray());
				}
				foreach (PointF p in points)
				{
					g.FillEllipse(brush, p.X - 3f, p.Y - 3f, 6f, 6f);
				}
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && optionTrader != null)
			{
				optionTrader.ParametersChanged -= OnParametersChanged;
			}
			base.Dispose(disposing);
		}
	}
}
