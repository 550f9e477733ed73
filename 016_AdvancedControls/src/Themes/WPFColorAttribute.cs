using System;

namespace Themes
{
	/// <summary>
	/// Tags a ThemeColors slot whose colour is also shown by WPF views. It carries no data and
	/// nothing reads it.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property)]
	public class WPFColorAttribute : Attribute
	{
	}
}
