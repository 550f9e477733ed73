/*
 * Exposes the Windows DDE management functions in user32 to managed code. It holds named numeric
 * constants, extern declarations that each map one exported function, and one managed helper that
 * copies a data handle's bytes into an array. Callers start an instance with DdeInitialize, create
 * string handles, connect and run client transactions, then free their handles and uninitialize
 * using the same instance id. Instance ids are uint and handles are IntPtr throughout. The class
 * keeps no state of its own, so pairing calls and keeping the callback alive are up to callers.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace DdeNative2
{
	/// <summary>
	/// Every extern names its export through EntryPoint and marshals strings as ANSI, because
	/// CharSet.Ansi is set on each declaration.
	/// </summary>
	public static class DdeNative
	{
		/// <summary>
		/// These are raw numbers passed as arguments and flags to the calls below. Several names
		/// share one value; for example, six names hold 16384. A switch over them can therefore
		/// list only one name per value, or it will not compile. Value255 is an int, while
		/// Value255Alt is a uint.
		/// </summary>
		public const int Value255 = 255;
		public const uint Value32768 = 32768u;
		public const uint Value16384 = 16384u;
		public const uint Value16384Alt = 16384u;
		public const uint Value32768Alt = 32768u;
		public const uint Value8192 = 8192u;
		public const uint Value4096 = 4096u;
		public const uint Value255Alt = 255u;
		public const uint Value0 = 0u;
		public const uint Value0Alt = 0u;
		public const uint Value16384Alt2 = 16384u;
		public const uint Value16384Alt3 = 16384u;
		public const uint Value16385 = 16385u;
		public const uint Value16386 = 16386u;
		public const uint Value16387 = 16387u;
		public const uint Value16388 = 16388u;
		public const uint Value16389 = 16389u;
		public const uint Value16390 = 16390u;
		public const uint Value16391 = 16391u;
		public const uint Value16392 = 16392u;
		public const uint Value16393 = 16393u;
		public const uint Value16394 = 16394u;
		public const uint Value16395 = 16395u;
		public const uint Value16396 = 16396u;
		public const uint Value16397 = 16397u;
		public const uint Value16398 = 16398u;
		public const uint Value16399 = 16399u;
		public const uint Value16400 = 16400u;
		public const uint Value16401 = 16401u;
		public const uint Value16401Alt = 16401u;
		/// <summary>
		/// Equals uint.MaxValue, with all 32 bits set; the two Alt names further down hold the same
		/// value.
		/// </summary>
		public const uint Value4294967295 = 4294967295u;
		public const uint Value4096Alt = 4096u;
		public const uint Value8192Alt = 8192u;
		public const uint Value16384Alt4 = 16384u;
		public const uint Value32768Alt2 = 32768u;
		public const uint Value65536 = 65536u;
		public const uint Value131072 = 131072u;
		public const uint Value258048 = 258048u;
		public const uint Value262144 = 262144u;
		public const uint Value524288 = 524288u;
		public const uint Value1048576 = 1048576u;
		public const uint Value2097152 = 2097152u;
		public const uint Value3932160 = 3932160u;
		public const uint Value16 = 16u;
		public const uint Value32 = 32u;
		public const uint Value4080 = 4080u;
		public const uint Value0Alt2 = 0u;
		public const uint Value15 = 15u;
		public const uint Value2 = 2u;
		public const uint Value4 = 4u;
		public const uint Value8 = 8u;
		public const uint Value64512 = 64512u;
		public const uint Value4096Alt2 = 4096u;
		public const uint Value8192Alt2 = 8192u;
		public const uint Value16384Alt5 = 16384u;
		public const uint Value32768Alt3 = 32768u;
		public const uint Value32770 = 32770u;
		public const uint Value16400Alt = 16400u;
		public const uint Value8226 = 8226u;
		public const uint Value4144 = 4144u;
		public const uint Value32832 = 32832u;
		public const uint Value16464 = 16464u;
		public const uint Value4194 = 4194u;
		public const uint Value32882 = 32882u;
		public const uint Value32896 = 32896u;
		public const uint Value16528 = 16528u;
		public const uint Value32930 = 32930u;
		public const uint Value8368 = 8368u;
		public const uint Value32962 = 32962u;
		public const uint Value32978 = 32978u;
		public const uint Value8418 = 8418u;
		public const uint Value33010 = 33010u;
		public const uint Value240 = 240u;
		public const uint Value4Alt = 4u;
		public const uint Value0Alt3 = 0u;
		public const uint Value128 = 128u;
		public const uint Value8Alt = 8u;
		public const uint Value2Alt = 2u;
		public const uint Value1 = 1u;
		public const uint Value2Alt2 = 2u;
		public const uint Value4Alt2 = 4u;
		public const uint Value8Alt2 = 8u;
		public const uint Value1Alt = 1u;
		public const uint Value4294967295Alt = 4294967295u;
		public const uint Value4294967295Alt2 = 4294967295u;
		/// <summary>
		/// Unlike most constants here, these two are declared int and not uint, so they fit int
		/// parameters without a cast.
		/// </summary>
		public const int Value1004 = 1004;
		public const int Value1200 = 1200;
		public const uint Value1Alt2 = 1u;
		public const uint Value2Alt3 = 2u;
		public const uint Value3 = 3u;
		public const uint Value4Alt3 = 4u;
		public const uint Value5 = 5u;
		public const uint Value6 = 6u;
		public const uint Value7 = 7u;
		public const uint Value8Alt3 = 8u;
		public const uint Value9 = 9u;
		public const uint Value10 = 10u;
		public const uint Value11 = 11u;
		public const uint Value12 = 12u;
		public const uint Value13 = 13u;
		public const uint Value14 = 14u;
		public const uint Value15Alt = 15u;
		public const uint Value16Alt = 16u;
		public const uint Value17 = 17u;
		public const uint Value18 = 18u;
		public const uint Value128Alt = 128u;
		public const uint Value129 = 129u;
		public const uint Value130 = 130u;
		public const uint Value131 = 131u;
		public const uint Value142 = 142u;
		public const uint Value512 = 512u;
		public const uint Value767 = 767u;
		public const uint Value768 = 768u;
		public const uint Value1023 = 1023u;

		/// <summary>
		/// Return types declared bool are marshalled from the native 4-byte BOOL, so a nonzero
		/// native result arrives as true.
		/// </summary>
		[DllImport("user32.dll", EntryPoint = "DdeAbandonTransaction", CharSet = CharSet.Ansi)]
		public static extern bool DdeAbandonTransaction(uint idInst, IntPtr hConv, uint idTransaction);

		/// <summary>
		/// Kept private: the native call returns a pointer into the data handle's memory and writes
		/// the byte count into pcbDataSize. The public wrapper below turns that into a managed
		/// array.
		/// </summary>
		[DllImport("user32.dll", EntryPoint = "DdeAccessData", CharSet = CharSet.Ansi)]
		private static extern IntPtr DdeAccessDataNative(IntPtr hData, ref uint pcbDataSize);

		/// <summary>
		/// Copies the handle's bytes out in one step. For example, a handle holding 12 bytes sets
		/// pcbDataSize to 12 and returns a 12-byte array. A zero pointer returns null, and
		/// pcbDataSize keeps whatever the native call wrote. The data stays accessed after the
		/// copy, so callers pair this with DdeUnaccessData on the same handle.
		/// </summary>
		public static byte[] DdeAccessData(IntPtr hData, ref uint pcbDataSize)
		{
			IntPtr p = DdeAccessDataNative(hData, ref pcbDataSize);
			if (p == IntPtr.Zero)
			{
				return null;
			}
			byte[] data = new byte[pcbDataSize];
			Marshal.Copy(p, data, 0, (int)pcbDataSize);
			return data;
		}

		/// <summary>
		/// Writes cb bytes from pSrc into the data handle starting at byte offset cbOff and returns
		/// the handle to use from then on.
		/// </summary>
		[DllImport("user32.dll", EntryPoint = "DdeAddData", CharSet = CharSet.Ansi)]
		public static extern IntPtr DdeAddData(IntPtr hData, byte[] pSrc, uint cb, uint cbOff);

		/// <summary>
		/// The two DdeClientTransaction overloads bind the same export. This form passes a raw
		/// pointer, which may be IntPtr.Zero when no data is sent.
		/// </summary>
		[DllImport("user32.dll", EntryPoint = "DdeClientTransaction", CharSet = CharSet.Ansi)]
		public static extern IntPtr DdeClientTransaction(IntPtr pData, uint cbData, IntPtr hConv, IntPtr hszItem, uint wFmt, uint wType, uint dwTimeout, ref uint pdwResult);

		/// <summary>
		/// This form pins and passes a managed buffer, and cbData should not exceed its length. In
		/// both forms, pdwResult receives the transaction's result value through the ref parameter.
		/// </summary>
		[DllImport("user32.dll", EntryPoint = "DdeClientTransaction", CharSet = CharSet.Ansi)]
		public static extern IntPtr DdeClientTransaction(byte[] pData, uint cbData, IntPtr hConv, IntPtr hszItem, uint wFmt, uint wType, uint dwTimeout, ref uint pdwResult);

		/// <summary>
		/// Returns a comparison result of negative, zero or positive, so zero means both handles
		/// name the same string.
		/// </summary>
		[DllImport("user32.dll", EntryPoint = "DdeCmpStringHandles", CharSet = CharSet.Ansi)]
		public static extern int DdeCmpStringHandles(IntPtr hsz1, IntPtr hsz2);

		[DllImport("user32.dll", EntryPoint = "DdeConnect", CharSet = CharSet.Ansi)]
		public static extern IntPtr DdeConnect(uint idInst, IntPtr hszService, IntPtr hszTopic, IntPtr pCC);

		[DllImport("user32.dll", EntryPoint = "DdeConnectList", CharSet = CharSet.Ansi)]
		public static extern IntPtr DdeConnectList(uint idInst, IntPtr hszService, IntPtr hszTopic, IntPtr hConvList, IntPtr pCC);

		[DllImport("user32.dll", EntryPoint = "DdeCreateDataHandle", CharSet = CharSet.Ansi)]
		public static extern IntPtr DdeCreateDataHandle(uint idInst, byte[] pSrc, uint cb, uint cbOff, IntPtr hszItem, uint wFmt, uint afCmd);

		/// <summary>
		/// psz is converted to ANSI by the marshaller before the call. The returned handle belongs
		/// to instance idInst and is released with DdeFreeStringHandle on that instance.
		/// </summary>
		[DllImport("user32.dll", EntryPoint = "DdeCreateStringHandle", CharSet = CharSet.Ansi)]
		public static extern IntPtr DdeCreateStringHandle(uint idInst, string psz, int iCodePage);

		[DllImport("user32.dll", EntryPoint = "DdeDisconnect", CharSet = CharSet.Ansi)]
		public static extern bool DdeDisconnect(IntPtr hConv);

		[DllImport("user32.dll", EntryPoint = "DdeDisconnectList", CharSet = CharSet.Ansi)]
		public static extern bool DdeDisconnectList(IntPtr hConvList);

		[DllImport("user32.dll", EntryPoint = "DdeEnableCallback", CharSet = CharSet.Ansi)]
		public static extern bool DdeEnableCallback(uint idInst, IntPtr hConv, uint wCmd);

		[DllImport("user32.dll", EntryPoint = "DdeFreeDataHandle", CharSet = CharSet.Ansi)]
		public static extern bool DdeFreeDataHandle(IntPtr hData);

		[DllImport("user32.dll", EntryPoint = "DdeFreeStringHandle", CharSet = CharSet.Ansi)]
		public static extern bool DdeFreeStringHandle(uint idInst, IntPtr hsz);

		/// <summary>
		/// [Out] copies the native writes back into pDst after the call. At most cbMax bytes are
		/// read, starting cbOff bytes into the data, and the return value is the count of bytes
		/// handled.
		/// </summary>
		[DllImport("user32.dll", EntryPoint = "DdeGetData", CharSet = CharSet.Ansi)]
		public static extern uint DdeGetData(IntPtr hData, [Out] byte[] pDst, uint cbMax, uint cbOff);

		[DllImport("user32.dll", EntryPoint = "DdeGetLastError", CharSet = CharSet.Ansi)]
		public static extern uint DdeGetLastError(uint idInst);

		[DllImport("user32.dll", EntryPoint = "DdeImpersonateClient", CharSet = CharSet.Ansi)]
		public static extern bool DdeImpersonateClient(IntPtr hConv);

		/// <summary>
		/// pidInst is in/out and receives the instance id used by later calls. The native side
		/// keeps only a function pointer to pfnCallback, so the caller must hold a reference to the
		/// delegate for the instance's whole lifetime; otherwise the garbage collector can free it
		/// while DDE still calls into it.
		/// </summary>
		[DllImport("user32.dll", EntryPoint = "DdeInitialize", CharSet = CharSet.Ansi)]
		public static extern uint DdeInitialize(ref uint pidInst, DdeCallback pfnCallback, uint afCmd, uint ulRes);

		[DllImport("user32.dll", EntryPoint = "DdeKeepStringHandle", CharSet = CharSet.Ansi)]
		public static extern bool DdeKeepStringHandle(uint idInst, IntPtr hsz);

		[DllImport("user32.dll", EntryPoint = "DdeNameService", CharSet = CharSet.Ansi)]
		public static extern IntPtr DdeNameService(uint idInst, IntPtr hsz1, IntPtr hsz2, uint afCmd);

		[DllImport("user32.dll", EntryPoint = "DdePostAdvise", CharSet = CharSet.Ansi)]
		public static extern bool DdePostAdvise(uint idInst, IntPtr hszTopic, IntPtr hszItem);

		[DllImport("user32.dll", EntryPoint = "DdeQueryConvInfo", CharSet = CharSet.Ansi)]
		public static extern uint DdeQueryConvInfo(IntPtr hConv, uint idTransaction, IntPtr pConvInfo);

		[DllImport("user32.dll", EntryPoint = "DdeQueryNextServer", CharSet = CharSet.Ansi)]
		public static extern IntPtr DdeQueryNextServer(IntPtr hConvList, IntPtr hConvPrev);

		/// <summary>
		/// psz should have a capacity of at least cchMax characters. The return value is the string
		/// length, which can be read before building the StringBuilder.
		/// </summary>
		[DllImport("user32.dll", EntryPoint = "DdeQueryString", CharSet = CharSet.Ansi)]
		public static extern uint DdeQueryString(uint idInst, IntPtr hsz, StringBuilder psz, uint cchMax, int iCodePage);

		[DllImport("user32.dll", EntryPoint = "DdeReconnect", CharSet = CharSet.Ansi)]
		public static extern IntPtr DdeReconnect(IntPtr hConv);

		[DllImport("user32.dll", EntryPoint = "DdeSetUserHandle", CharSet = CharSet.Ansi)]
		public static extern bool DdeSetUserHandle(IntPtr hConv, uint id, uint hUser);

		/// <summary>
		/// Ends the access opened by DdeAccessData. The byte array returned by the wrapper stays
		/// valid afterwards because it is a copy.
		/// </summary>
		[DllImport("user32.dll", EntryPoint = "DdeUnaccessData", CharSet = CharSet.Ansi)]
		public static extern bool DdeUnaccessData(IntPtr hData);

		/// <summary>
		/// Ends the instance started by DdeInitialize, after which its id and handles are no longer
		/// usable.
		/// </summary>
		[DllImport("user32.dll", EntryPoint = "DdeUninitialize", CharSet = CharSet.Ansi)]
		public static extern bool DdeUninitialize(uint idInst);

		/// <summary>
		/// Signature of the callback passed to DdeInitialize. The IntPtr it returns goes back to
		/// the native side as the callback's result.
		/// </summary>
		public delegate IntPtr DdeCallback(uint uType, uint uFmt, IntPtr hConv, IntPtr hsz1, IntPtr hsz2, IntPtr hData, uint dwData1, uint dwData2);
	}

	public delegate void SenderArgsHandler(object sender, SelectionEventArgs args);
}
