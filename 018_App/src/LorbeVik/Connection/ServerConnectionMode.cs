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
		MODE_HISTORYSTREAM = 4
	}
}
