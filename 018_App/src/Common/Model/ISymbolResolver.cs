/*
 * Resolves by an il name or a full string name, each optionally with parameters.
 */
namespace Common.Model
{
	public interface ISymbolResolver
	{
		ig Resolve(il name);

		ig Resolve(il name, ne parameters);

		ig Resolve(string fullName);

		ig Resolve(string fullName, ne parameters);
	}
}
