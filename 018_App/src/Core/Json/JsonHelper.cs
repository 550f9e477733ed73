/*
 * Wraps Newtonsoft.Json calls so that failures come back as values instead of exceptions.
 * Deserialize and Serialize log the exception and return default(T) or null, so callers cannot
 * tell a failed parse from a real default. DeserializeOrFallback drops errors without logging and
 * hands the text to a second parser.
 */
using Newtonsoft.Json;

using System;

namespace Core.Json
{
	public static class JsonHelper
	{
		public static T Deserialize<T>(string value)
		{
			try
			{
				return JsonConvert.DeserializeObject<T>(value);
			}
			catch (Exception ex)
			{
				com.TalnoNor.Trading.util.Utils.LogException(ex);
				return default(T);
			}
		}

		public static T Deserialize<T>(string value, JsonSerializerSettings sett) 
        {
			try
			{
				return JsonConvert.DeserializeObject<T>(value, sett);
			}
			catch (Exception ex)
			{
				com.TalnoNor.Trading.util.Utils.LogException(ex);
				return default(T);
            }
		}

		public static string Serialize(object value)
        {
			try
			{
				return JsonConvert.SerializeObject(value);
			}
			catch (Exception ex)
			{
				com.TalnoNor.Trading.util.Utils.LogException(ex);
				return null;
            }
		}

		public static T DeserializeOrFallback<T>(string value) where T : class
		{
			T val = null;
			try
			{
				val = JsonConvert.DeserializeObject<T>(value);
			}
			catch
			{
			}

			// The fallback also runs when parsing succeeds but yields null, for example for the
			// input "null".
			return val ?? (T)Charting.JsonFallbackParser.Deserialize(value);
		}
	}
}
