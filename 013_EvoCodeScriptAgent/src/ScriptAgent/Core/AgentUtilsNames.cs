using System;
using com.TalnoNor.Trading.util;

namespace ScriptAgent.Core
{
	/// <summary>
	/// The agent's names for members of the terminal's Utils: its clock and its process flag.
	/// </summary>
	internal static class AgentUtilsNames
	{
		extension(Utils)
		{
			/// <summary>The current (server) time the inactivity clock and the task stamps read (Utils.GetCurrentTime).</summary>
			internal static DateTime __ne8e2d81c671e0dc5c406f46d()
			{
				return Utils.GetCurrentTime();
			}

			/// <summary>
			/// The current time the default backtest's date range is counted from (Utils.Now; the caller takes
			/// its date).
			/// </summary>
			internal static DateTime __n43f3e626504898ae8157b08f()
			{
				return Utils.Now();
			}

			/// <summary>
			/// This process is the script agent: its connection opens the history-only stream
			/// "HistoryStream::ScriptAgent" (Utils.m_bLoadScriptAgent, which the connection reads).
			/// </summary>
			internal static bool __nc0e5e9451f961eb5a1b420ce
			{
				get { return Utils.m_bLoadScriptAgent; }
				set { Utils.m_bLoadScriptAgent = value; }
			}
		}
	}
}
