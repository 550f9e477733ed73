/*
 * Named value that records, in UTC, the time of each read or write of Value, including the
 * assignment made by the constructor. ToString reads the field directly, so printing the value
 * does not update that time.
 */
using System;

namespace Runtime.ScriptSystem
{
	[Serializable]
	public class GlobalValue
	{
		private string FName;

		private DateTime FLastAccessTime;

		private object FValue;

		public string Name => this.FName;

		public DateTime LastAccessTime => this.FLastAccessTime;

		public object Value
		{
			get
			{
				this.FLastAccessTime = DateTime.UtcNow;
				return this.FValue;
			}
			set
			{
				this.FLastAccessTime = DateTime.UtcNow;
				this.FValue = value;
			}
		}

		public GlobalValue(string name, object value)
		{
			this.FName = name;
			this.Value = value;
		}

		public override string ToString()
		{
			return this.FName + " = " + this.FValue?.ToString();
		}
	}
}
