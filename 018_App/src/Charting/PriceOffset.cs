/*
 * Converts between a count entered in the offset's mode and the price distance that count means. A
 * tick counts as one, a fractional forex tick as 0.1, and in Points mode the count is multiplied
 * by the point size. TickValue and DecimalPlaces give the step and the precision for showing the
 * count, and an unlisted mode acts like Ticks.
 */
using com.TalnoNor.Trading.util;

namespace Charting {
	public class PriceOffset {
		private double ticks, pointSize;
		private OffsetModeView mode;

		// Properties
		public double Ticks { get => this.ticks; set => this.ticks = value; }
		public decimal TickValue {
			get {
				switch (this.mode) {
					case OffsetModeView.TicksFractionalForForex:
						return 0.1M;
					case OffsetModeView.Ticks:
						return 1.0M;
					case OffsetModeView.Points:
						return (decimal)this.pointSize;
					default:
						return 1.0M;
				}
			}
		}

		public int DecimalPlaces {
			get {
				switch (this.mode) {
					case OffsetModeView.Ticks:
						return 0;
					case OffsetModeView.TicksFractionalForForex:
						return 1;
					case OffsetModeView.Points:
						return Utils.GetDecimalPlaces((decimal)this.pointSize);
					default:
						return 0;
				}
			}
		}

		// Constructors
		public PriceOffset(double initTicks, double pointSize, OffsetModeView mode) {
			this.ticks = initTicks;
			this.pointSize = pointSize;
			this.mode = mode;
		}

		// Methods
		public decimal GetPriceOffset() {
			switch (this.mode) {
				case OffsetModeView.Ticks:
					return (decimal)this.ticks;
				case OffsetModeView.TicksFractionalForForex:
					return (decimal)this.ticks * 0.1M;
				case OffsetModeView.Points:
					return (decimal)this.ticks * (decimal)this.pointSize;
				default:
					return (decimal)this.ticks;
			}
		}

		/// <summary>
		/// Reverses GetPriceOffset: in Points mode, 1.00 with point size 0.25 gives back 4 ticks.
		/// </summary>
		public void SetFromPrice(decimal offset) {
			switch (this.mode) {
				case OffsetModeView.Ticks:
					this.ticks = (double)offset;
					break;
				case OffsetModeView.TicksFractionalForForex:
					this.ticks = (double)(offset / 0.1M);
					break;
				case OffsetModeView.Points:
					// A zero point size would make the decimal division throw
					// DivideByZeroException, so in that case the offset is stored unchanged as the
					// tick count.
					this.ticks = this.pointSize != 0.0 ? (double)(offset / (decimal)this.pointSize) : (double)offset;
					break;
				default:
					this.ticks = (double)offset;
					break;
			}
		}
	}
}
