/*
 * Shared contracts for the account performance part of the program: delegates that carry a new
 * account, a panel state or a trading object to check, interfaces for opening a project, handling
 * hot key codes and reporting single-instance use, and enums whose values carry only ordinal
 * names. Nothing here holds state or runs code, so behaviour comes from whatever implements or
 * raises these types.
 */
using System;

namespace AccountPerformance
{
	public delegate void AccountChangedHandler(string newAccount);

	internal interface IProjectLoader
	{
		bool OpenProject(string filename, string projectName);
	}

	internal enum ToolbarAction
	{
		Option0,
		Option1,
		Option2,
		Option3,
		Option4,
		Option5
	}

	public enum ToolbarCommand
	{
		Option0,
		Option1,
		Option2,
		Option3,
		Option4,
		Option5,
		Option6,
		Option7,
		Option8,
		Option9
	}

	public enum PanelState
	{
		Option0,
		Option1,
		Option2
	}

	public delegate void PanelStateHandler(PanelState panelState);

	/// <summary>
	/// A bit-flag set: None is 0 and each other value is its own bit, so values combine with |. For
	/// example, Option1 | Option2 gives 3, and (flags &amp; Option2) != 0 tests for the second bit.
	/// </summary>
	[Flags]
	public enum WindowFlags
	{
		None = 0,
		Option1 = 1,
		Option2 = 2
	}

	public enum StartupMode
	{
		Option0,
		Option1
	}

	public interface IHotKeyHandler
	{
		void CallHotkeyFunction(int code);
	}

	public interface ISingleInstanceApp
	{
		bool OnlySinleInstance { get; }
	}

	public enum LoginMode
	{
		Option0,
		Option1
	}

	public enum ConnectionMode
	{
		Option0,
		Option1
	}

	public enum ReportSection
	{
		Option0,
		Option1,
		Option2,
		Option3,
		Option4,
		Option5
	}

	public delegate bool TradingCheckHandler(object trading);

	public enum TradingKind
	{
		Option0,
		Option1,
		Option2
	}

	public enum TradingRole
	{
		Option0,
		Option1,
		Option2,
		Option3
	}
}
