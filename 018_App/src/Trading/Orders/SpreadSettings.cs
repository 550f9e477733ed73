/*
 * Immutable spread choice whose measure and value are exposed only when the type is SpreadMeasure.
 */
using System.Reflection;
namespace Trading.Orders
{
	public class SpreadSettings
	{
		[Obfuscation(ApplyToMembers = true, Exclude = true)]
		public enum SpreadType
		{
			NoSpread,
			UserSpread,
			SpreadMeasure
		}

		[Obfuscation(ApplyToMembers = true, Exclude = true)]
		public enum SpreadMeasure
		{
			Ticks,
			Price,
			BasisPoints
		}

		private SpreadType spreadType;
		private SpreadMeasure spreadMeasure;
		private double spreadValue;

		public SpreadType Kind
		{
			get { return spreadType; }
		}

		public SpreadMeasure? Measure
		{
			// For NoSpread or UserSpread, Measure and Value are both null even though the
			// constructor stored them; for example, (UserSpread, Ticks, 2) gives null and null.
			get { return spreadType == SpreadType.SpreadMeasure ? spreadMeasure : null; }
		}

		public double? Value
		{
			get { return spreadType == SpreadType.SpreadMeasure ? spreadValue : null; }
		}

		public SpreadSettings(SpreadType spreadType, SpreadMeasure spreadMeasure, double spreadValue)
		{
			this.spreadType = spreadType;
			this.spreadMeasure = spreadMeasure;
			this.spreadValue = spreadValue;
		}
	}
}
