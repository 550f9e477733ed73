/*
 * Declares a COM IUnknown interface for managing an assembly cache: uninstalling, querying,
 * creating cache items and scavengers, and installing. Every method is PreserveSig, so it returns
 * the raw HRESULT instead of throwing, and callers must check the int result themselves. The using
 * alias makes CreateAssemblyCacheItem return the interface declared as IAssemblyStreamCache.
 */
using System;
using System.Runtime.InteropServices;
// The cache item the manager creates is the interface of that Guid, 9E3AAEB4-D1CD-11D2-BAB9-00C04F8ECEAE.
using IAssemblyCacheItem = AssemblyCache.IAssemblyStreamCache;

namespace AssemblyCache
{
    [ComImport]
    [Guid("E707DCDE-D1CD-11D2-BAB9-00C04F8ECEAE")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IAssemblyCacheManager
    {
        /// <summary>
        /// For a ComImport IUnknown interface, the declaration order is the vtable order, so
        /// reordering or inserting a method calls the wrong native slot.
        /// </summary>
        [PreserveSig]
        int UninstallAssembly(uint dwFlags, [MarshalAs(UnmanagedType.LPWStr)] string pszAssemblyName, IntPtr pvReserved, out uint pulDisposition);
        [PreserveSig]
        int QueryAssemblyInfo(uint dwFlags, [MarshalAs(UnmanagedType.LPWStr)] string pszAssemblyName, IntPtr pAsmInfo);
        [PreserveSig]
        int CreateAssemblyCacheItem(uint dwFlags, IntPtr pvReserved, out IAssemblyCacheItem ppAsmItem, [MarshalAs(UnmanagedType.LPWStr)] string pszAssemblyName);
        [PreserveSig]
        int CreateAssemblyScavenger(out object ppAsmScavenger);
        [PreserveSig]
        int InstallAssembly(uint dwFlags, [MarshalAs(UnmanagedType.LPWStr)] string pszManifestFilePath, IntPtr pvReserved);
    }
}
