using Message = com.TalnoNor.Trading.message.Message;

namespace App.MutualClosing;

/// <summary>
/// The login screen's names for the codes of the messages a connection receives while it logs in
/// (Message.CODE_*): the screen tells the user which part of the data is loading.
/// </summary>
public static partial class OffsetMode
{
	public enum MessageCode
	{
		Instrument = Message.CODE_INSTRUMENT,
		InstrumentType = Message.CODE_INSTRUMENT_TYPE,
		/// <summary>The user's groups arrive with the user's accounts.</summary>
		Account = Message.CODE_USER_GROUP,
		AccountState = Message.CODE_ACCOUNTSTATUS,
		/// <summary>The risk plan carries the trading rules of the accounts.</summary>
		Rules = Message.CODE_SELVIFEN_RISK_PLAN_MESSAGE,
		Route = Message.CODE_ROUTE,
		Position = Message.CODE_OPENPOSITION,
		Order = Message.CODE_OPENORDER,
		Report = Message.CODE_XML_REPORT
	}
}
