/*
 * COM interop declarations for unmanaged assembly-cache interfaces: a stream cache that creates
 * streams and commits or aborts, an identity object with name, version and property access, a
 * context, an enumerator over context and identity pairs, and an activation history. Each one is
 * an IUnknown-based ComImport bound by its Guid, so the runtime calls straight through the
 * unmanaged vtable. The interfaces refer to one another as parameters and out values.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace AssemblyCache
{
    /// <summary>
    /// Method order is the vtable order of the unmanaged interface, here and in every interface
    /// below; reordering, inserting or removing a member shifts each later call into the wrong
    /// slot.
    /// </summary>
    [ComImport()]
    [Guid("9E3AAEB4-D1CD-11D2-BAB9-00C04F8ECEAE")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IAssemblyStreamCache
    {
        void CreateStream([MarshalAs(UnmanagedType.LPWStr)] string pszName, uint dwFormat, uint dwFlags, uint dwMaxSize, out System.Runtime.InteropServices.ComTypes.IStream ppStream);
        void RegisterReference(IAssemblyIdentity pName);
        void Commit(uint dwFlags);
        void Abort(uint dwFlags);
    }

    [ComImport()]
    [Guid("CD193BC0-B4BC-11D2-9833-00C04FC31D2E")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IAssemblyIdentity
    {
        /// <summary>
        /// With PreserveSig the HRESULT comes back as the int return value and no exception is
        /// thrown, so callers must test it; members without the attribute, such as Commit or
        /// SetName, turn a failing HRESULT into an exception instead.
        /// </summary>
        [PreserveSig()]
        int SetProperty(uint PropertyId, System.IntPtr pvProperty, uint cbProperty);
        [PreserveSig()]
        int GetProperty(uint PropertyId, System.IntPtr pvProperty, ref uint pcbProperty);
        [PreserveSig()]
        int Reserve();
        /// <summary>
        /// The caller sizes szDisplayName and passes its capacity in pccDisplayName; the count is
        /// by ref, so the call can also write a length back to the caller.
        /// </summary>
        [PreserveSig()]
        int GetDisplayName([Out()] [MarshalAs(UnmanagedType.LPWStr)] StringBuilder szDisplayName, ref uint pccDisplayName, uint dwDisplayFlags);
        [PreserveSig()]
        int BindToObject(object refIID, object pAsmBindSink, IAssemblyContext pApplicationContext, [MarshalAs(UnmanagedType.LPWStr)] string szCodeBase, long llFlags, int pvReserved, uint cbReserved, out int ppv);
        [PreserveSig()]
        int GetName(ref uint lpcwBuffer, [Out()] [MarshalAs(UnmanagedType.LPWStr)] StringBuilder pwzName);
        [PreserveSig()]
        int GetVersion(out uint pdwVersionHi, out uint pdwVersionLow);
        [PreserveSig()]
        int IsEqual(IAssemblyIdentity pName, uint dwCmpFlags);
        [PreserveSig()]
        int Clone(out IAssemblyIdentity pName);
    }

    [ComImport()]
    [Guid("7C23FF90-33AF-11D3-95DA-00A024A85B51")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IAssemblyContext
    {
        void SetName(IAssemblyIdentity pName);
        void GetNameObject(out IAssemblyIdentity ppName);
        void SetProperty([MarshalAs(UnmanagedType.LPWStr)] string szName, int pvValue, uint cbValue, uint dwFlags);
        void GetProperty([MarshalAs(UnmanagedType.LPWStr)] string szName, out int pvValue, ref uint pcbValue, uint dwFlags);
        void GetDynamicDirectory(out int wzDynamicDir, ref uint pdwSize);
    }

    [ComImport()]
    [Guid("21B8916C-F28E-11D2-A473-00C04F8EF448")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IAssemblyEnumerator
    {
        /// <summary>
        /// GetNextAssembly reports through its int HRESULT rather than throwing, so an enumeration
        /// loop reads that value to know when to stop; Reset and Clone follow the same convention.
        /// </summary>
        [PreserveSig()]
        int GetNextAssembly(out IAssemblyContext ppAppCtx, out IAssemblyIdentity ppName, uint dwFlags);
        [PreserveSig()]
        int Reset();
        [PreserveSig()]
        int Clone(out IAssemblyEnumerator ppEnum);
    }

    [ComImport()]
    [Guid("1D23DF4D-A1E2-4B8B-93D6-6EA3DC285A54")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IAssemblyActivationHistory
    {
        [PreserveSig()]
        int GetModulePath([Out()] [MarshalAs(UnmanagedType.LPWStr)] StringBuilder wzFilePath, ref uint pdwSize);
        [PreserveSig()]
        int GetAppName([Out()] [MarshalAs(UnmanagedType.LPWStr)] StringBuilder wzAppName, ref uint pdwSize);
        [PreserveSig()]
        int GetExePath([Out()] [MarshalAs(UnmanagedType.LPWStr)] StringBuilder wzExePath, ref uint pdwSize);
        void GetActivationCount(out uint pdwNumActivations);
        void GetActivationDate(uint dwIdx, out long pftDate);
        [PreserveSig()]
        int GetRunTimeVersion(ref long pftActivationDate, [Out()] [MarshalAs(UnmanagedType.LPWStr)] StringBuilder wzRunTimeVersion, ref uint pdwSize);
        void GetAssemblyCount(ref long pftActivationDate, out uint pdwNumAsms);
        void GetAssemblyInHistory(ref long pftActivationDate, uint dwIdx, [MarshalAs(UnmanagedType.IUnknown)] out object ppHistAsm);
    }
}
