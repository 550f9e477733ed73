/*
 * Maps a name to its internal name and to its display name.
 */
namespace Trading.Internal.Events
{
	internal interface IInternalNameResolver
	{
		string GetInternalName(string name);

		string GetDisplayName(string name);
	}
}
