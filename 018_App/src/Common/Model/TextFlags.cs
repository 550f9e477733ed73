/*
 * CharSetMask 6, CallConvMask 1792, BestFitMask 48 and ThrowOnUnmappableCharMask 12288 each pick
 * out one field's value. For example, 772 masks to CharSetUnicode (4) and CallConvStdCall (768).
 */
using System;

namespace Common.Model
{
	[Flags]
	public enum TextFlags : ushort
	{
		NoMangle = 1,
		CharSetMask = 6,
		CharSetNotSpec = 0,
		CharSetAnsi = 2,
		CharSetUnicode = 4,
		CharSetAuto = 6,
		SupportsLastError = 64,
		CallConvMask = 1792,
		CallConvWinapi = 256,
		CallConvCdecl = 512,
		CallConvStdCall = 768,
		CallConvThisCall = 1024,
		CallConvFastCall = 1280,
		BestFitMask = 48,
		BestFitEnabled = 16,
		BestFitDisabled = 32,
		ThrowOnUnmappableCharMask = 12288,
		ThrowOnUnmappableCharEnabled = 4096,
		ThrowOnUnmappableCharDisabled = 8192
	}
}
