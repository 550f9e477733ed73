/*
 * Holds model enums, three of them bit flags, and IDataSource, a read-only view of a source's
 * snapshot, its ready and active state, and two observable values of IRecord updates.
 */
namespace Common.Model
{
	using System;

	internal enum SwitchState : uint
	{
		Off = 0,
		On = 1
	}

    public interface IDataSource
	{
		Snapshot Snapshot
		{
			get;
		}

		bool IsReady
		{
			get;
		}

		bool IsActive
		{
			get;
		}

		Utilities.ObservableValue<IRecord> PendingUpdates
		{
			get;
		}

		Utilities.ObservableValue<IRecord> ObservableUpdates
		{
			get;
		}
	}

	public enum DisplayMode
	{
		Default,
		Compact,
		Expanded,
		Custom
	}

	public enum RenderPhase
	{
		Initial,
		Measuring,
		Arranging,
		Finished
	}

	
	/// <summary>
	/// The bits are 1, 2, 8 and 0x20000 (131072), combined with |; for example Read|Write is 3.
	/// </summary>
	[FlagsAttribute()]
	public enum AccessFlags
	{
		Read = 1,
		Write = 2,
		Execute = 8,
		Administer = 0x20000
	}

	[FlagsAttribute()]
	public enum ViewFlags
	{
		Bordered = 0x20,
		Filled = 0x40,
		Hidden = 0x400,
		Bold = 0x100,
		Locked = 0x1000,
		Pinned = 0x8000
	}

    /// <summary>
    /// None is 0 even though it is declared second; declaration order does not matter here, and
    /// HasFlag(None) is true for every value.
    /// </summary>
    [FlagsAttribute()]
    public enum ExportOptions : uint
    {
        IncludeHeader = 1,
        None = 0,
        Quoted = 0x100,
        Escaped = 0x200,
        Compressed = 0x4000,
        Encrypted = 0x8000
    }

    /// <summary>
    /// Each name gives the decimal value, which is written partly in hex (Code31 = 0x1F).
    /// Declaration order is not numeric order, and Enum.GetValues returns the members sorted by
    /// value.
    /// </summary>
    public enum ResultCode
	{
		Code102 = 102,
		Code2 = 2,
		Code3 = 3,
		Code4 = 4,
		Code5 = 5,
		Code6 = 6,
		Code7 = 7,
		Code8 = 8,
		Code9 = 9,
		Code10 = 10,
		Code11 = 11,
		Code12 = 12,
		Code20 = 20,
		Code31 = 0x1F,
		Code32 = 0x20,
		Code38 = 0x26,
		Code42 = 0x2A,
		Code15 = 15,
		Code19 = 0x13,
		Code21 = 0x15,
		Code22 = 0x16,
		Code23 = 0x17,
		Code25 = 0x19,
		Code26 = 0x1A,
		Code27 = 0x1B,
		Code28 = 0x1C,
		Code29 = 0x1D,
		Code30 = 0x1E,
		Code34 = 0x22,
		Code35 = 0x23,
		Code36 = 0x24,
		Code37 = 0x25,
		Code40 = 40,
		Code43 = 0x2B,
		Code44 = 0x2C,
		Code45 = 0x2D,
		Code80 = 0x50
	}

    public enum RequestKind : uint
	{
		Unknown = 0,
		Request32771 = 0x8003,
		Request32772 = 0x8004
	}
}
