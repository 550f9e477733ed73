/*
 * Reports whether a given name string is valid.
 */
namespace Trading.Internal.Events
{
	internal interface IInternalValidator
	{
		bool IsValid(string name);
	}
}
