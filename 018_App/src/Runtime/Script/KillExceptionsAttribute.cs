/*
 * Class flag that is true when written without an argument. ScriptBase's constructor reads it from
 * the script's own class and uses it as CheckBounds on the arrays it creates.
 */
using System;
using System.Reflection;

namespace Runtime.Script
{
	[Obfuscation(ApplyToMembers = true, Exclude = true)]
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
	public class KillExceptionsAttribute : Attribute
	{
		private bool _value;

		internal bool Value
		{
			get
			{
				return _value;
			}
		}

		public KillExceptionsAttribute()
			: this(value: true)
		{
		}

		public KillExceptionsAttribute(bool value)
		{
			_value = value;
		}
	}
}
