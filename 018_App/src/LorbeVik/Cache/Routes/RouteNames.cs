/*
 * Route ids with fixed negative values, each distinct, from -1000 (HISTORY_INSTRUMENT) up to -1
 * (INVALID).
 */
using System.Reflection;
namespace LorbeVik.Cache.Routes
{
	[Obfuscation(ApplyToMembers = true, Exclude = true)]
	public enum RouteNames : int
	{
		DEFAULT = -100,
		TESTER = -200,
		HISTORY_INSTRUMENT = -1000,
		SYNTETIC = -10,
		INVALID = -1
	}
}
