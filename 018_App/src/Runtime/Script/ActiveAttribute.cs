/*
 * Marker attribute without data, placed at most once on a class and not inherited by derived
 * classes.
 */
using System;
using System.Reflection;

namespace Runtime.Script
{
	[Obfuscation(ApplyToMembers = true, Exclude = true)]
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
	public class ActiveAttribute : Attribute
	{
		public ActiveAttribute()
		{
		}
	}
}
