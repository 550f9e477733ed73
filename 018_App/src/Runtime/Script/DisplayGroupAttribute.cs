/*
 * Gives a class a group name through a settable property. One per class, and derived classes do
 * not inherit it.
 */
using System;
using System.Reflection;

namespace Runtime.Script
{
	[Obfuscation(ApplyToMembers = true, Exclude = true)]
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
	public class DisplayGroupAttribute : Attribute
	{
		public string GroupName
		{
			get;
			set;
		}

		public DisplayGroupAttribute(string groupName)
		{
			GroupName = groupName;
		}
	}
}
