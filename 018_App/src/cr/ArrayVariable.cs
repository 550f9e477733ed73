/*
 * Keyed value that can be read, set, or filled from an ArrayList, optionally in reverse.
 */
using System.Collections;

namespace cr
{
	public interface ArrayVariable
	{
		object GetValue();

		bool SetValue(object obj);

		bool SetArray(ArrayList array, bool reverse);

		string Key
		{
			get;
		}
	}
}
