/*
 * Delegate returning a Hashtable for a given locale name.
 */
using System.Collections;

namespace Charting
{
	public delegate Hashtable LocaleResolver(string localeName);
}
