/*
 * Token-bearing holder of an object Value alongside a HasValue flag.
 */
namespace Common.Model
{
	public interface IIdentified : ITokenProvider
	{
		bool HasValue
		{
			set;
			get;
		}

		object Value
		{
			set;
			get;
		}
	}
}
