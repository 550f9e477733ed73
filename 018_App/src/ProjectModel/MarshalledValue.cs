using System;
using System.Collections;
using System.Runtime.InteropServices;
using Bytecode;
using cr;
using Runtime.Shared;
using Runtime.Shared.Interfaces;
using Scripting2;

namespace ProjectModel
{
    /// <summary>
    /// A script variable passed by reference: an entry of a data or local table, a platform
    /// property ("system." / "platform." names, read and written through its accessor), or a
    /// value read from another module. The interpreter pushes it for by-reference arguments; the
    /// platform functions read and replace it as an ArrayVariable, the debugger as a ValueProxy,
    /// and a native call gets it as a pointer (GetPointer) and writes the result back
    /// (SetPointer).
    /// </summary>
    public class MarshalledValue : ValueProxy, ArrayVariable
    {
        private readonly string key;
        private readonly Hashtable table;
        private readonly IScriptPropertyAccess source;
        private readonly ErrorReporter owner;
        private object value;
        private object pointerValue;

        public MarshalledValue(string key, Hashtable table)
        {
            this.key = key;
            this.table = table;
        }

        public MarshalledValue(string key, object value)
        {
            this.key = key;
            this.value = value;
        }

        public MarshalledValue(string key, IScriptPropertyAccess source, ErrorReporter owner)
        {
            this.key = key;
            this.source = source;
            this.owner = owner;
        }

        public string Key => key;

        public override object GetValue()
        {
            if (table != null)
            {
                return table[key];
            }
            if (source != null)
            {
                return source.GetProperty(owner, key);
            }
            return value;
        }

        public override bool SetValue(object obj)
        {
            if (table != null)
            {
                table[key] = obj;
            }
            else if (source != null)
            {
                source.SetProperty(owner, key, obj);
            }
            else
            {
                value = obj;
            }
            return true;
        }

        /// <summary>
        /// Replaces the referenced array with the items given, keeping its element type.
        /// </summary>
        public bool SetArray(ArrayList array, bool reverse)
        {
            ScriptArray current = GetValue() as ScriptArray;
            ScriptDataTypes type = current != null ? current.DataType
                : ScriptUtilities.GetScriptDataType(array.Count > 0 ? array[0].GetType() : typeof(double));
            return SetValue(new ScriptArray(array, type, reverse));
        }

        /// <summary>
        /// The value as a native argument: an array or a string as native memory, a number or a
        /// flag as a pointer to it; other values as they are.
        /// </summary>
        internal object GetPointer()
        {
            pointerValue = GetValue();
            if (pointerValue is ScriptArray)
            {
                return ((ScriptArray)pointerValue).AllocateNative();
            }
            if (pointerValue is string)
            {
                return StringMarshaler.ToNativePtr((string)pointerValue);
            }
            if (pointerValue is double)
            {
                IntPtr ptr = Marshal.AllocHGlobal(sizeof(double));
                Marshal.StructureToPtr((double)pointerValue, ptr, false);
                return ptr;
            }
            if (pointerValue is int || pointerValue is bool)
            {
                IntPtr ptr = Marshal.AllocHGlobal(sizeof(int));
                Marshal.WriteInt32(ptr, pointerValue is bool ? ((bool)pointerValue ? 1 : 0) : (int)pointerValue);
                return ptr;
            }
            return pointerValue;
        }

        /// <summary>
        /// Reads back what the native call left in the memory GetPointer gave, stores it in the
        /// variable and frees the memory.
        /// </summary>
        internal void SetPointer(object pointer)
        {
            if (!(pointer is IntPtr) || pointerValue == null)
            {
                return;
            }
            IntPtr ptr = (IntPtr)pointer;
            if (pointerValue is ScriptArray)
            {
                ((ScriptArray)pointerValue).ReadFromNative(ptr, true);
                return;
            }
            if (pointerValue is string)
            {
                SetValue(StringMarshaler.ReadNativeString(ptr, -1, false));
            }
            else if (pointerValue is double)
            {
                SetValue((double)Marshal.PtrToStructure(ptr, typeof(double)));
            }
            else if (pointerValue is int)
            {
                SetValue(Marshal.ReadInt32(ptr));
            }
            else if (pointerValue is bool)
            {
                SetValue(Marshal.ReadInt32(ptr) != 0);
            }
            Marshal.FreeHGlobal(ptr);
        }
    }
}
