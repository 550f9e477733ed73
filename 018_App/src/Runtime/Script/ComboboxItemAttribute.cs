/*
 * One name and value pair for a choice list. Several may sit on one field or property, and
 * CollectInputParameters turns them into that input's choices.
 */
using System;
using System.Reflection;

namespace Runtime.Script
{
	[Obfuscation(ApplyToMembers = true, Exclude = true)]
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = true, Inherited = true)]
	public sealed class ComboboxItemAttribute : Attribute
	{
		public string Name
		{
			get;
			set;
		}

		public object Value
		{
			get;
			set;
		}

		public ComboboxItemAttribute(string name, object value)
		{
			Name = name;
			Value = value;
		}
	}
}
