/*
 * Three Resolve overloads, one for each argument type: ou, ld and mw.
 */
namespace Common.Model
{
	public interface IMemberResolver
	{
		oo Resolve(ou type);

		lc Resolve(ld field);

		mu Resolve(mw method);
	}
}
