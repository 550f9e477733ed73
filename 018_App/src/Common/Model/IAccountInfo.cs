/*
 * Token-bearing account state with active and locked flags, a balance, a currency, a read-only
 * limit and an observable Entries value.
 */
namespace Common.Model
{
	public interface IAccountInfo : ITokenProvider
	{
		bool IsActive
		{
			set;
			get;
		}

		bool IsLocked
		{
			set;
			get;
		}

		Unit Balance
		{
			set;
			get;
		}

		bool IsReadOnly
		{
			get;
		}

		cv.ObservableValue<nq> Entries
		{
			get;
		}

		ou Currency
		{
			set;
			get;
		}

		mx Limit
		{
			get;
		}
	}
}
