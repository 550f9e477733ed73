/*
 * A TimeoutAttribute whose timeout is int.MaxValue, the largest value its constructor can store.
 */
using System;
using System.Reflection;

namespace Runtime.Script
{
	[Obfuscation(ApplyToMembers = true, Exclude = true)]
	[AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = false)]
	public class NonTimeoutedAttribute : TimeoutAttribute
	{
		public NonTimeoutedAttribute()
			: base(int.MaxValue)
		{
		}
	}
}
