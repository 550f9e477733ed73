/*
 * Wraps a string dictionary; the constructor keeps the caller's instance without copying it, so
 * later changes to it show through Values.
 */
using System.Collections.Generic;
using com.TalnoNor.Trading.message;


namespace App.Alerts
{
	public class StringMapMessage : Message
	{   
		private Dictionary<string,string> values;
		public Dictionary<string,string> Values => values;

		public StringMapMessage(Dictionary<string,string> dictionary)
		{
			this.Code = 174;
			values = dictionary;
		}
	}
}
