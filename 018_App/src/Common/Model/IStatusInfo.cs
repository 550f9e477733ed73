/*
 * Read-only TransactionKind status with a settable message string.
 */
namespace Common.Model
{
	public interface IStatusInfo : ITokenProvider
	{
		TransactionKind Status
		{
			get;
		}

		string Message
		{
			set;
			get;
		}
	}
}
