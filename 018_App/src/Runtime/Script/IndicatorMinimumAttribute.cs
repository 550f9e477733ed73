/*
 * Holds one double bound for a class, fixed at construction and readable only within this
 * assembly. One per class, not inherited.
 */
using System;
using System.Reflection;

namespace Runtime.Script
{
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
	[Obfuscation(ApplyToMembers = true, Exclude = true)]
	public class IndicatorMinimumAttribute : Attribute
	{
		private double _value;

		internal double Value
		{
			get
			{
				return _value;
			}
		}

		public IndicatorMinimumAttribute(double value)
		{
			_value = value;
		}
	}
}
