/*
 * Gives a method a timeout number. The constructor raises negative values to zero, but the Timeout
 * setter stores any value unchanged.
 */
using System;
using System.Reflection;

namespace Runtime.Script
{
	[Obfuscation(ApplyToMembers = true, Exclude = true)]
	[AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = false)]
	public class TimeoutAttribute : Attribute
	{
		private int timeout;

		public int Timeout
		{
			get
			{
				return timeout;
			}
			set
			{
				timeout = value;
			}
		}

		public TimeoutAttribute(int timeout)
		{
			this.timeout = Math.Max(timeout, 0);
		}
	}
}
