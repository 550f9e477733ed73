/*
 * Describes a set of algorithm parameters together with display and numeric metadata: name,
 * description, order, category, unit, an integer range, a default, a precision and a step. The
 * Parameters list starts empty and is a public field, so callers add AlgorithmParameter items
 * straight into it. Every property only stores and returns its field.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;


namespace App.Alerts
{
	public class AlgorithmParameterSet
	{
		public List<AlgorithmParameter> Parameters = new List<AlgorithmParameter>();

		private string name;
		private string description;
		private int order;
		private string category;

		private string unit;
		/// <summary>
		/// Setters store values as given, so any ordering such as MinValue ≤ DefaultValue ≤
		/// MaxValue holds only if callers keep it; DefaultValue is a double while the bounds and
		/// Step are ints.
		/// </summary>
		private int minValue;
		private int maxValue;

		private double defaultValue;
		/// <summary>
		/// Precision is a byte, so it ranges from 0 to 255.
		/// </summary>
		private byte precision;
		private int step;

		public string Name
		{
			get => this.name;
			set => this.name = value;
		}

		public string Description
		{
			get => this.description;
			set => this.description = value;
		}

		public int Order
		{
			get => this.order;
			set => this.order = value;
		}

		public string Category
		{
			get => this.category;
			set => this.category = value;
		}

		public string Unit
		{
			get => this.unit;
			set => this.unit = value;
		}

		public int MinValue
		{
			get => this.minValue;
			set => this.minValue = value;
		}

		public int MaxValue
		{
			get => this.maxValue;
			set => this.maxValue = value;
		}

		public double DefaultValue
		{
			get => this.defaultValue;
			set => this.defaultValue = value;
		}

		public byte Precision
		{
			get => this.precision;
			set => this.precision = value;
		}

		public int Step
		{
			get => this.step;
			set => this.step = value;
		}
	}
}
