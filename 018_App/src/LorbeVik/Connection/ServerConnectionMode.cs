using System;
using System.Reflection;
namespace LorbeVik.Connection
{
	/// <summary>
	/// Bit flags: quote plus trade stream gives 3. MODE_SESSION_LESS is 0, so HasFlag returns true
	/// for it on any value.
	/// </summary>
	[Flags, Obfuscation(ApplyToMembers = true, Exclude = true)]
	public enum ServerConnectionMode : int
	{
		MODE_SESSION_LESS = 0,
		MODE_QUOTESTREAM = 1,
		MODE_TRADESTREAM = 2,
		MODE_HISTORYSTREAM = 4,

		// The names the connection code gives the same bits, and two flags no stream is opened
		// with: the web FIX messages and the backup connection.
		None = MODE_SESSION_LESS,
		Default = MODE_SESSION_LESS,
		Socket = MODE_SESSION_LESS,
		Undefined = MODE_SESSION_LESS,
		Quote = MODE_QUOTESTREAM,
		UNI = MODE_QUOTESTREAM,
		QuoteStream = MODE_QUOTESTREAM,
		Trade = MODE_TRADESTREAM,
		CROSS = MODE_TRADESTREAM,
		InformationalData = MODE_TRADESTREAM,
		Primary = MODE_TRADESTREAM,
		TradeStream = MODE_TRADESTREAM,
		FullTrade = MODE_TRADESTREAM,
		History = MODE_HISTORYSTREAM,
		Historical = MODE_HISTORYSTREAM,
		ScriptAgentStream = MODE_HISTORYSTREAM,
		WebFixMessages = 8,
		Backup = 16
	}
}
