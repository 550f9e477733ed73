/*
 * Tags a method with a key string, which only this assembly can read through Key. One per method,
 * not inherited.
 */
using System;
using System.Reflection;

namespace Runtime.Script
{
	[AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = false)]
	[Obfuscation(ApplyToMembers = true, Exclude = true)]
	public class DLLMethodAttribute : Attribute
	{
		private string _key;

		internal string Key
		{
			get
			{
				return _key;
			}
		}

		public DLLMethodAttribute(string key)
		{
			_key = key;
		}
	}
}
