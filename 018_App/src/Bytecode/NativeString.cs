using System.Runtime.InteropServices;

namespace Bytecode
{
	/// <summary>
	/// One element of a string array as a native library gets it (ScriptArray.AllocateNative):
	/// the length, then a pointer to the ANSI text. Marshal.DestroyStructure frees the text.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	internal struct NativeString
	{
		internal int axen;

		[MarshalAs(UnmanagedType.LPStr)]
		internal string axem;

		internal NativeString(string value)
		{
			axen = value == null ? 0 : value.Length;
			axem = value;
		}
	}
}
