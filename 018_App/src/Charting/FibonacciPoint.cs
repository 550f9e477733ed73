/*
 * Stores one point of a Fibonacci drawing: a bar index, a price, a time, a direction flag, a
 * coefficient and a visibility flag. Every constructor leaves the point visible, and the
 * four-argument constructor sets the coefficient to 0.0.
 */
using System;

namespace Charting {
	public class FibonacciPoint
	{
		private int index;
		private double price, time;
		private bool direction, isVisible;
		private double fibonacciCoef;

		public int Index { get => this.index; set => this.index = value; }
		public double Price { get => this.price; set => this.price = value; }
		public double Time { get => this.time; set => this.time = value; }
		public bool Direction { get => this.direction; set => this.direction = value; }
		public bool IsVisible { get => this.isVisible; set => this.isVisible = value; }
		public double FibonacciCoef { get => this.fibonacciCoef; set => this.fibonacciCoef = value; }

		public FibonacciPoint() => this.IsVisible = true;

		public FibonacciPoint(int indexBar, double price, double time, bool direction) : this(indexBar, price, time, direction, 0.0)
		{
		}

		public FibonacciPoint(int indexBar, double price, double time, bool direction, double fibonacciCoef)
		{
			this.Index = indexBar;
			this.Price = price;
			this.Time = time;
			this.Direction = direction;
			this.FibonacciCoef = fibonacciCoef;
			this.IsVisible = true;
		}

		/// <summary>
		/// IsVisible is not passed to the new point, so the copy starts visible even when this
		/// point is hidden.
		/// </summary>
		public FibonacciPoint Clone() => new FibonacciPoint(this.Index, this.Price, this.Time, this.Direction, this.FibonacciCoef);
	}
}
