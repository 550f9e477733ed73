/*
 * Exposes a native library's verification and signing entry points through P/Invoke, alongside the
 * disposable managed interfaces ISigner and IMessageVerifier. Native verifier and signer instances
 * are opaque IntPtr handles: each is created from a certificate pointer or handle, used for
 * verifying or signing, then passed to its matching release function.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Security.Cryptography.X509Certificates;

namespace Certificates
{
	public interface ISigner : IDisposable
	{
		byte[] SignMessage(byte[] msg);
	}

	public static class SignatureNative
	{
		//Verification API
		[DllImport("ProSignalComWrapper.dll", SetLastError = true, CharSet = CharSet.Auto)]
		public static extern IntPtr VerifiyerCreateInstance(IntPtr certPtr);
		/// <summary>
		/// SetLastError = true lets Marshal.GetLastWin32Error read the native error after the call,
		/// and the uint lengths must match the arrays passed.
		/// </summary>
		[DllImport("ProSignalComWrapper.dll", SetLastError = true, CharSet = CharSet.Auto)]
		public static extern bool VerifySign(IntPtr instance, byte[] data, uint dataLen, byte[] signature, uint signatureLen);
		[DllImport("ProSignalComWrapper.dll", SetLastError = true, CharSet = CharSet.Auto)]
		public static extern IntPtr VerifiyerReleaseInstance(IntPtr instance);
		//Signer API
		[DllImport("ProSignalComWrapper.dll", SetLastError = true, CharSet = CharSet.Auto)]
		public static extern IntPtr SignerCreateInstance(IntPtr certificateHandle);
		[DllImport("ProSignalComWrapper.dll", SetLastError = true, CharSet = CharSet.Auto)]
		public static extern IntPtr SignerReleaseInstance(IntPtr instance);
		/// <summary>
		/// The signature comes back as a pointer, and its byte count arrives through the out
		/// parameter, which a caller needs to copy the bytes.
		/// </summary>
		[DllImport("ProSignalComWrapper.dll", SetLastError = true, CharSet = CharSet.Auto)]
		public static extern IntPtr SignerSignData(IntPtr instance, byte[] data, uint dataLength, out IntPtr signatureLength);
		/// <summary>
		/// Like signing, this returns a pointer plus its length through the out parameter.
		/// </summary>
		[DllImport("ProSignalComWrapper.dll", SetLastError = true, CharSet = CharSet.Auto)]
		public static extern IntPtr SignerGetPublicKeyBlob(IntPtr instance, out IntPtr publicKeyLength);
		[DllImport("ProSignalComWrapper.dll", SetLastError = true, CharSet = CharSet.Auto)]
		public static extern IntPtr GetCertificateContext();
	}

	public interface IMessageVerifier : IDisposable
	{
		bool VerifyMessage(byte[] msg, byte[] signature);
	}
}
