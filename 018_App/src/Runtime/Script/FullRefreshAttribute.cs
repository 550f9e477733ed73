/*
 * Class-level flag whose parameterless form means true. Only this assembly can read the value, and
 * derived classes do not inherit the attribute.
 */
using System;
using System.Reflection;

namespace Runtime.Script
{
	[Obfuscation(ApplyToMembers = true, Exclude = true)]
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
	public class FullRefreshAttribute : Attribute
	{
		private bool _value;

		internal bool Value
		{
			get
			{
				return _value;
			}
		}

		public FullRefreshAttribute()
			: this(value: true)
		{
		}

		public FullRefreshAttribute(bool value)
		{
			_value = value;
		}
	}
}
