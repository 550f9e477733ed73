/*
 * Picks the spacing between labels on a chart axis and formats axis values. CalcStep turns the
 * value span that one label height covers into the nearest entry of a descending table of round
 * steps. NormalizeValue aligns the first label to a multiple of that step, and FormatValue renders
 * a value with the settings' per-axis format.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Charting
{
	public class ChartScaleBase : SettingsIndicator, IChartElement
	{
		#region Data

		/// <summary>
		/// Round step sizes ordered from largest to smallest. CalcStep's bracket search depends on
		/// that descending order, and a subclass can supply its own table through FixedSteps.
		/// </summary>
		private static readonly double[] fixedSteps = new[]
		{
			10000000000.00d, 5000000000.00d, 1000000000.00d, 500000000.00d, 100000000.00d, 50000000.00,
			10000000.00d, 5000000.00d, 1000000.00d, 500000.00d, 100000.00d, 50000.00d, 20000.00d, 10000.00d, 5000.00d,
			2000.00d, 1000.00d, 500.00d, 200.00d, 100.00d, 50.00d, 20.00d, 10.00d, 7.5d, 5.00d, 2.50d, 1.00d, 0.50d,
			0.2d, 0.1d, 0.05d,
			0.02d, 0.01d, 0.005d, 0.002d, 0.001d, 0.0005d, 0.0002, 0.0001d, 0.00005d, 0.00002d, 0.00001d, 0.000005d,
			0.000002d, 0.000001d, 0.0000005d, 0.0000002d, 0.0000001d, 0.00000005d, 0.00000002, 0.00000001d, 0.000000005d, 0.000000002d, 0.000000001d
		};

		protected virtual double[] FixedSteps => fixedSteps;

		private decimal minimumStep;

		private ChartScaleSettings settings;

		#endregion

		#region Public

		public virtual DockStyle Docking { get; set; }
		public virtual Size Size { get; set; }
		public virtual Rectangle Rectangle { get { return _bounds; } set { _bounds = value; } }
		protected internal Rectangle _bounds;
		/// <summary>The scale's settings (colours, font, formats).</summary>
		public ChartScaleSettings Settings => settings;

		public ChartScaleBase(ChartScaleSettings settings)
			: base(settings)
		{
			// Floor passed to RoundTo at the end of CalcStep.
			minimumStep = 0.000000001m;
			this.settings = settings;
			// ThemeChanged is virtual, so overrides run here, before any derived constructor body
			// has run; they must not rely on fields that derived constructors set.
			ThemeChanged();
		}

		protected virtual double CalcStep(double maxV, double minV, double maxC, double minC, int itemheight = 38)
		{
			double step = 10d;
			var fixedsteps = FixedSteps;
			// Value span covered by itemheight pixels. Example: itemheight 38 with values 100 to
			// 200 over pixels 0 to 380 gives 38*100/380 = 10.
			var currentDx = itemheight*(maxV - minV)/(maxC - minC);

			if (currentDx > fixedsteps[0])
			{
				step = fixedsteps[0];
			}
			else
			{
				// Finds the pair with fixedsteps[i] <= currentDx < fixedsteps[i-1] and keeps the
				// nearer one; a tie keeps the smaller. Example: 8 lies between 7.5 and 10, and
				// 8-7.5=0.5 is not more than 10-8=2, so the step is 7.5. Below the smallest entry
				// no pair matches and step stays 10.
				for (var i = 1; i < fixedsteps.Length; i++)
				{
					if ((currentDx >= fixedsteps[i]) && (currentDx < fixedsteps[i - 1]))
					{
						if (currentDx - fixedsteps[i] > fixedsteps[i - 1] - currentDx)
						{
							step = fixedsteps[i - 1];
						}
						else
						{
							step = fixedsteps[i];
						}
					}
				}
			}

			return (double) com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedNumeric.RoundTo((decimal) step, minimumStep);
		}

		protected double NormalizeValue(double step, double minV)
		{
			// Rounds minV to the nearest multiple of step. Example: step 0.5 and minV 3.3 give
			// temp 2, Math.Round(6.6)=7, result 3.5. Math.Round's default rounds halves to even.
			var temp = 1/step;
			return Math.Round(minV*temp)/temp;
		}

		protected virtual string FormatValue(double value, AxisKind axis = AxisKind.RIGHT)
		{
			// Without settings a fixed fallback pattern is used; otherwise the format chosen for
			// the axis.
			return value.ToString(settings == null ? "############0.#################" : settings.GetAxisFormat(axis));
		}

		#endregion
	}
}
