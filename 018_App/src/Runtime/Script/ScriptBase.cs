/*
 * Base for script classes. It supplies arrays whose bounds checking follows the
 * KillExceptionsAttribute on the concrete class, and converts between tick counts and int values
 * through Runtime.ScriptSystem.Convert. The constructor reads the attribute once, and each
 * instance GetArray overload passes the resulting flag on as CheckBounds.
 */
using System;
using System.Collections;
using System.Reflection;
using Runtime.Shared;

namespace Runtime.Script
{
	[Obfuscation(ApplyToMembers = true, Exclude = true)]
	public class ScriptBase
	{
		private bool FKillExceptions;

		protected ScriptBase()
		{
			// With inherit set to false, only an attribute on the concrete type counts, not one on
			// a base class. Without the attribute the flag stays false.
			object[] array = GetType().GetCustomAttributes(typeof(KillExceptionsAttribute), inherit: false);
			if (array.Length != 0 && array[0] is KillExceptionsAttribute killExceptionsAttribute)
			{
				FKillExceptions = killExceptionsAttribute.Value;
			}
		}

		public IArray GetArray(ArrayList array, bool reverse)
		{
			return new Bytecode.ScriptArray(array, reverse)
			{
				CheckBounds = FKillExceptions
			};
		}

		public IArray GetArray(ArrayList array)
		{
			return GetArray(array, reverse: false);
		}

		public IArray GetArray(Type type, int[] sizes)
		{
			return GetArray(type, sizes, FKillExceptions);
		}

		/// <summary>
		/// Static form for callers that have no script instance. Types that map to Void are
		/// rejected with an ArgumentException.
		/// </summary>
		public static IArray GetArray(Type type, int[] sizes, bool killExceptions)
		{
			ScriptDataTypes scriptDataTypes = Bytecode.ScriptUtilities.GetScriptDataType(type);
			if (scriptDataTypes == ScriptDataTypes.Void)
			{
				throw new ArgumentException("Type is not supported", "type");
			}
			return new Bytecode.ScriptArray(scriptDataTypes, sizes)
			{
				CheckBounds = killExceptions
			};
		}

		public static IArray<T> GetArray<T>(Type type, int[] sizes, bool killExceptions)
		{
			ScriptDataTypes scriptDataTypes = Bytecode.ScriptUtilities.GetScriptDataType(type);
			if (scriptDataTypes == ScriptDataTypes.Void)
			{
				throw new ArgumentException("Type is not supported", "type");
			}
			return new Bytecode.TypedArray<T>(scriptDataTypes, sizes)
			{
				CheckBounds = killExceptions
			};
		}

		public static int TimeToInt(long time)
		{
			// Zero or negative ticks map to 0 and are never passed to the converter.
			if (time <= 0)
			{
				return 0;
			}
			return Runtime.ScriptSystem.Convert.DateTimeToInt(time);
		}

		public static long IntToTime(int value)
		{
			return Runtime.ScriptSystem.Convert.UnixSecondsToDateTime(value).Ticks;
		}
	}
}
