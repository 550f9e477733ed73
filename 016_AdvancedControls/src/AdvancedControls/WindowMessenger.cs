/*
 * Moves byte arrays between processes with the Windows WM_COPYDATA message. FindProcess picks a
 * target process by name. SendData copies the bytes and a copy-data structure into unmanaged
 * memory, sends them synchronously to the target's main window, then frees both blocks.
 * ReceiveData unpacks such a structure from the pointer that the receiving side gets with the
 * message.
 */
using System;
using Interop;
using System.Diagnostics;
using System.Linq;

namespace AdvancedControls {
	public static class WindowMessenger {
		/// <summary>
		/// Id данных
		/// </summary>
		public const int DefaultFlag = 1;

		private const int WM_COPYDATA = 0x004A;

		/// <summary>
		/// Возвращает первый процесс по его имени
		/// </summary>
		/// <param name="processName">Имя процесса</param>
		public static Process FindProcess(string processName) {
			if (string.IsNullOrEmpty(processName))
				return null;
			// When several processes share the name, the first in the returned array is used; when
			// none match, the result is null.
			var processes = Process.GetProcessesByName(processName);
			if (processes == null)
				return null;

			return processes
				.FirstOrDefault();
		}

		/// <summary>
		/// Отопарвляет данные в указанный процесс
		/// </summary>
		/// <param name="dataID">ID данных</param>
		/// <param name="process">Процесс</param>
		/// <param name="data">Массив байт с данными</param>
		public static bool SendData(Process process, int dataID, byte[] data) {
			// A process with no main window handle cannot be reached, so the method returns false
			// without sending.
			if (process == null || process.MainWindowHandle == IntPtr.Zero)
				return false;

			var handle = process.MainWindowHandle;
			var cds = new NativeMethods.CopyDataStruct();
			var cdsPointer = IntPtr.Zero;
			var lParam = -1;

			try {
				// The id goes both into the structure's dwData and into wParam.
				cds.dwData = new IntPtr(dataID);
				cds.cbData = data.Length;
				cds.lpData = System.Runtime.InteropServices.Marshal.AllocCoTaskMem(data.Length);

				System.Runtime.InteropServices.Marshal.Copy(data, 0, cds.lpData, cds.cbData);

				cdsPointer = System.Runtime.InteropServices.Marshal.AllocCoTaskMem(System.Runtime.InteropServices.Marshal.SizeOf(cds));

				System.Runtime.InteropServices.Marshal.StructureToPtr(cds, cdsPointer, false);

				// SendMessage blocks until the target has handled the message, so both blocks can
				// be freed as soon as it returns.
				lParam = NativeMethods.SendMessage(handle, WM_COPYDATA, new IntPtr(dataID), cdsPointer);
			} finally {
				// Each block is freed only if it was allocated, so an exception partway through
				// still frees whatever exists.
				if (cds.lpData != IntPtr.Zero)
					System.Runtime.InteropServices.Marshal.FreeCoTaskMem(cds.lpData);
				if (cdsPointer != IntPtr.Zero)
					System.Runtime.InteropServices.Marshal.FreeCoTaskMem(cdsPointer);
			}

			// Success means the receiver's handler returned 0.
			return lParam == 0;
		}

		/// <summary>
		/// Получает данные из указанного пойнтера
		/// </summary>
		/// <param name="dataPointer">Пойнтер с данными</param>
		public static (int, byte[]) ReceiveData(IntPtr dataPointer) {
			// Any failure while reading gives (-1, null) instead of an exception.
			try {
				var cds = (NativeMethods.CopyDataStruct)System.Runtime.InteropServices.Marshal.PtrToStructure(dataPointer, typeof(NativeMethods.CopyDataStruct));
				// The bytes are copied into a managed array, which stays valid after the sender
				// frees its memory.
				var data = new byte[cds.cbData];
				System.Runtime.InteropServices.Marshal.Copy(cds.lpData, data, 0, cds.cbData);
				return ((int)cds.dwData, data);
			} catch {
			}

			return (-1, null);
		}
	}
}
