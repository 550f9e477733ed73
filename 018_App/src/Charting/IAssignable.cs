/*
 * Paired Assign and UnAssign calls, each taking any object.
 */
namespace Charting
{
	public interface IAssignable
	{
		void Assign(object obj);

		void UnAssign(object obj);
	}
}
