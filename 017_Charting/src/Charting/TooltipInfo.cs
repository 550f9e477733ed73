using System;
using System.Collections.Generic;
using System.Drawing;
using TooltipDirection = AdvancedControls.TooltipPlacement;

namespace Charting {
	/// <summary>
	/// A single tooltip in the graph/figure.
	/// </summary>
	public partial class TooltipInfo : IEquatable<TooltipInfo> {
		public readonly string Text;
		public readonly Rectangle Area;
		/// <summary>The side of Area the tooltip opens on.</summary>
		public readonly TooltipDirection Direction;
		/// <summary>The data source control's name of Area.</summary>
		public Rectangle Bounds => Area;

		public TooltipInfo( string tooltip, TooltipDirection tooltipDirection = TooltipDirection.Auto, Rectangle tooltipArea = default ) {
			Text = tooltip;
			Direction = tooltipDirection;
			Area = tooltipArea;
		}

		/// <summary>
		/// The legend's form: the chart's alignment names the side (Top, Bottom, Right); other
		/// alignments leave the side to the tooltip.
		/// </summary>
		public TooltipInfo( string tooltip, TooltipTypes.TooltipAlignment alignment, Rectangle tooltipArea = default )
			: this( tooltip, ToDirection( alignment ), tooltipArea ) {
		}

		private static TooltipDirection ToDirection( TooltipTypes.TooltipAlignment alignment ) {
			switch ( alignment ) {
				case TooltipTypes.TooltipAlignment.Top:
				case TooltipTypes.TooltipAlignment.TopCenter:
					return TooltipDirection.Top;
				case TooltipTypes.TooltipAlignment.Bottom:
				case TooltipTypes.TooltipAlignment.BottomCenter:
					return TooltipDirection.Bottom;
				case TooltipTypes.TooltipAlignment.Right:
					return TooltipDirection.Right;
				default:
					return TooltipDirection.Auto;
			}
		}

		public override bool Equals( object obj ) => Equals( obj as TooltipInfo );

		public bool Equals( TooltipInfo other ) => other != null && Text == other.Text && Direction == other.Direction && EqualityComparer<Rectangle>.Default.Equals( Area, other.Area );

		/// <summary>
		/// Hashes the same three fields that Equals compares, so equal tooltips hash alike. The
		/// constant product overflows int, so it needs unchecked to compile.
		/// </summary>
		public override int GetHashCode() => ( ( unchecked( 556681938 * -1521134295 ) + EqualityComparer<string>.Default.GetHashCode( Text ) ) * -1521134295 + Direction.GetHashCode() ) * -1521134295 + EqualityComparer<Rectangle>.Default.GetHashCode( Area );

		/// <summary>
		/// The comparer checks for null first: two nulls are equal, and a single null is unequal.
		/// </summary>
		public static bool operator ==( TooltipInfo params1, TooltipInfo params2 ) => EqualityComparer<TooltipInfo>.Default.Equals( params1, params2 );

		public static bool operator !=( TooltipInfo params1, TooltipInfo params2 ) => !( params1 == params2 );
	}
}
