using System;

namespace Interop
{
	/// <summary>
	/// What a mouse record of the input simulation does (the flags of a mouse input): a move, a
	/// button going down or up, a turn of the wheel; with Absolute the coordinates are absolute.
	/// </summary>
	[Flags]
	internal enum RecordPayload : uint
	{
		Move = 0x0001,
		LeftDown = 0x0002,
		LeftUp = 0x0004,
		RightDown = 0x0008,
		RightUp = 0x0010,
		MiddleDown = 0x0020,
		MiddleUp = 0x0040,
		Wheel = 0x0800,
		Absolute = 0x8000
	}
}
