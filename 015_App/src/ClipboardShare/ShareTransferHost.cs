/*
 * Gets a DataTransferManager bound to a given window handle by casting the DataTransferManager
 * activation factory to its interop interface and calling GetForWindow, then exposes it through
 * TransferManager until Unregister clears the reference.
 */
using Windows.ApplicationModel.DataTransfer;

namespace ClipboardShare
{
    using System;
    using System.Runtime.InteropServices.WindowsRuntime;

    internal class ShareTransferHost
    {
        private const string DataTransferManagerIid = "a5caee9b-8708-49d1-8d36-67d25a8da00c";

        private DataTransferManager dataTransferManager;
        private readonly IDataTransferManagerInterop interop;
        private readonly IntPtr windowHandle;

        public DataTransferManager TransferManager
        {
            get { return dataTransferManager; }
            private set { dataTransferManager = value; }
        }

        public ShareTransferHost(IntPtr handle)
        {
            var factory = WindowsRuntimeMarshal.GetActivationFactory(typeof(DataTransferManager));
            // The cast throws InvalidCastException if the factory does not implement the interop
            // interface.
            interop = (IDataTransferManagerInterop)factory;
            windowHandle = handle;

            DataTransferManager dtm = null;
            Guid iid = new Guid(DataTransferManagerIid);
            // The interface id is parsed from the constant on every construction and passed by
            // ref; dtm receives the manager for this handle.
            interop.GetForWindow(windowHandle, ref iid, out dtm);

            TransferManager = dtm;
        }

        /// <summary>
        /// Releases the DataTransferManager obtained for the window this host was created with.
        /// </summary>
        public void Unregister()
        {
            TransferManager = null;
        }
    }
}
