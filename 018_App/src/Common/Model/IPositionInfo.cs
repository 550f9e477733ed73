/*
 * Token-bearing position with a read-only open flag and a settable Account.
 */
namespace Common.Model
{
	public interface IPositionInfo : ITokenProvider
	{
		bool IsOpen
		{
			get;
		}

		mc Account
		{
			set;
			get;
		}
	}
}
