using System.Runtime.InteropServices;

namespace Bytecode
{
	/// <summary>
	/// One row of a rate array as a native library gets it (ScriptArray.AllocateNative): the bar
	/// time in seconds, then open, low, high, close and volume, packed with no padding.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	internal struct NativeRateBar
	{
		/// <summary>
		/// The size of one row in native memory, the stride between rows.
		/// </summary>
		internal static readonly int axel = Marshal.SizeOf(typeof(NativeRateBar));

		internal uint tkf;
		internal double axeg;
		internal double axeh;
		internal double axei;
		internal double axej;
		internal double axek;
	}
}
