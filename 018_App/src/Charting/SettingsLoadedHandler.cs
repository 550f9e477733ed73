/*
 * Callback type taking one Hashtable of arguments.
 */
using System.Collections;

namespace Charting
{
	public delegate void SettingsLoadedHandler(Hashtable args);
}
