using Core2;
using Instruments2;
using ITableItem2;
using Resources;
using AccountSelection;
using com.TalnoNor.Trading.util;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.message;

namespace Accounts
{
	/// <summary>
	/// What the position balance panel reads and sets on a row: its instrument, and the account its trading
	/// actions use (set when the row is created, when one account is linked; else null).
	/// </summary>
	public partial class PositionBalanceRow
	{

		public Account LinkedAccount
		{
			get { return _selectedAccount; }
			set { _selectedAccount = value; }
		}
	}
}
