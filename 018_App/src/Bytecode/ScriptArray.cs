/*
 * Holds a script array of any rank as nested ArrayLists, with the outermost list indexed by the
 * first subscript and the innermost lists holding boxed values of a single element type. When
 * reversing is set, the first subscript is flipped against the top-level count. GetValue and
 * SetValue flip it through ApplyReversing, and the indexers, PhysicalIndex and GetNumeric flip it
 * inline; GetRaw, SetRaw, GetVector, GetMatrix and most native transfers use physical order
 * instead. GetCount derives the current shape from the lists, falling back to the sizes field for
 * empty levels, and Length, Resize, Clone and every conversion rely on it. On top of this storage
 * the class converts to System.Array and to unmanaged buffers and back, and provides quicksort,
 * binary search and min/max over the first subscript.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Text;
using ArrayVariable = cr.ArrayVariable;
namespace Bytecode
{
    /// <summary>
    /// Instances can be remoted because the class derives from MarshalByRefObject. ICloneable is
    /// met by Clone, which copies the nested lists element by element.
    /// </summary>
    internal class ScriptArray : MarshalByRefObject, Runtime.Script.IArray, Runtime.Shared.Interfaces.IArrayReferenced, ICloneable
    {
        public ArrayList GetArrayList() => items;
        /// <summary>
        /// Nested storage with one list level per dimension. GetCount assumes a rectangular shape
        /// and measures each level from its first child only.
        /// </summary>
        ArrayList items;
        /// <summary>
        /// Rank of the array. The ArrayList constructor and SetCount reset it, and every
        /// dimension-specific branch tests it.
        /// </summary>
        int dimensions;
        internal int Dimensions => dimensions;
        /// <summary>
        /// CLR type that ScriptUtilities.ParseTypeName returns for the enum name of dataType.
        /// CreateVector uses it for fresh storage, and the setters use it as the Convert.ChangeType
        /// target when a value's runtime type differs.
        /// </summary>
        Type elementType;
        internal Type ElementType => elementType;
        /// <summary>
        /// Script-level type. It selects the default value, the numeric conversion in GetNumeric
        /// and the branch taken in the native transfer methods.
        /// </summary>
        Runtime.Shared.ScriptDataTypes dataType;
        public Runtime.Shared.ScriptDataTypes DataType => dataType;
        bool reversing;
        /// <summary>
        /// When true, logical first index i maps to physical index count0 - i - 1. For example,
        /// with 5 top-level entries, logical 0 reads physical 4.
        /// </summary>
        public bool Reversing
        {
            get => reversing;
            set => reversing = value;
        }
        bool isTimeSerie;
        public bool IsTimeSerie
        {
            get => isTimeSerie;
            set => isTimeSerie = value;
        }
        bool isRateArray;
        /// <summary>
        /// When true, AllocateNative uses the per-row NativeRateBar layout instead of the
        /// type-based layouts, and ReadFromNative returns without reading anything.
        /// </summary>
        public bool IsRateArray
        {
            get => isRateArray;
            set => isRateArray = value;
        }
        /// <summary>
        /// Fallback counts in outermost-first order. GetCount substitutes an entry whenever the
        /// measured count of that level is zero, so an empty top level still reports its declared
        /// inner sizes.
        /// </summary>
        int[] sizes;
        /// <summary>
        /// Value that bounds-checked reads return for out-of-range subscripts and that the indexers
        /// return for a rank mismatch.
        /// </summary>
        object defaultValue;
        ArrayVariable owner;
        /// <summary>
        /// When true, the one- and two-subscript indexers return defaultValue or drop writes for
        /// out-of-range subscripts. The three- and four-subscript indexers pass !checkBounds as
        /// throwExceptions, so they behave the same way; when false, the ArrayList indexer throws
        /// instead.
        /// </summary>
        bool checkBounds;
        /// <summary>
        /// sizes is outermost-first, and the stored field refers to the caller's array, which
        /// Resize later writes into. BuildList expects innermost-first counts, hence ReverseSizes.
        /// For example, sizes {3, 4} gives 3 top-level lists, each a vector of 4 default elements.
        /// </summary>
        internal ScriptArray(Runtime.Shared.ScriptDataTypes dataType, int[] sizes)
        {
            this.sizes = sizes;
            this.dataType = dataType;
            elementType = ScriptUtilities.ParseTypeName(this.dataType.ToString());
            dimensions = sizes.Length;
            items = BuildList(sizes.Length - 1, elementType, ReverseSizes(sizes));
            defaultValue = GetDefaultValue();
        }
        /// <summary>
        /// Rank-only form. Every declared size is 0, so the storage is empty at each level until
        /// SetCount, Resize or Add gives it a shape.
        /// </summary>
        internal ScriptArray(Runtime.Shared.ScriptDataTypes dataType, int dimension) : this(dataType, new int[dimension])
        {
        }
        /// <summary>
        /// Wraps an existing nested list in place; the caller's list becomes the storage. The
        /// delegated constructor only sets the type fields and a throwaway one-dimensional shape,
        /// and the rank and sizes are then recomputed from al.
        /// </summary>
        public ScriptArray(ArrayList al, Runtime.Shared.ScriptDataTypes type, bool reverse) : this(type, 1)
        {
            reversing = reverse;
            items = al;
            // Rank is measured by following first elements while they are ArrayLists. Two lists of
            // three doubles give depth 2, and an empty al still gives depth 1.
            int depth = 0;
            ArrayList list = al;
            while (list != null)
            {
                depth++;
                list = list.Count > 0 ? list[0] as ArrayList : null;
            }
            dimensions = depth;
            // sizes was {0} from the delegated constructor. Recomputing it after dimensions is set
            // gives GetCount one fallback slot per dimension, such as {2, 3} for the example
            // above.
            sizes = GetCount();
        }
        /// <summary>
        /// Convenience overload that treats the wrapped data as Double.
        /// </summary>
        public ScriptArray(ArrayList al, bool reverse) : this(al, Runtime.Shared.ScriptDataTypes.Double, reverse)
        {
        }
        /// <summary>
        /// A null lease keeps a remoted instance alive without lease expiry.
        /// </summary>
        public override object InitializeLifetimeService() => null;
        /// <summary>
        /// Recursive builder. level counts down to 0, and sizes[level] is the entry count at that
        /// level, so the last entry of sizes is the top-level count and sizes[0] is the leaf vector
        /// length.
        /// </summary>
        ArrayList BuildList(int level, Type type, int[] sizes)
        {
            if (level == 0)
            {
                // Only the innermost level holds values. Every level above it holds ArrayLists.
                return CreateVector(type, sizes[0]);
            }
            ArrayList array = new ArrayList(sizes[level]);
            for (int i = 0; i < sizes[level]; i++)
            {
                array.Add(BuildList(level - 1, type, sizes));
            }
            return array;
        }
        /// <summary>
        /// Value used for out-of-range reads and for Add and Insert. DateTime is represented as a
        /// long 0 and Color as an int 0, and types not listed get null.
        /// </summary>
        object GetDefaultValue()
        {
            switch (dataType)
            {
                case Runtime.Shared.ScriptDataTypes.Double:
                    return 0.0;
                case Runtime.Shared.ScriptDataTypes.Int:
                case Runtime.Shared.ScriptDataTypes.Color:
                    return 0;
                case Runtime.Shared.ScriptDataTypes.String:
                    return "";
                case Runtime.Shared.ScriptDataTypes.Boolean:
                    return false;
                case Runtime.Shared.ScriptDataTypes.DateTime:
                    return (long)0;
                case Runtime.Shared.ScriptDataTypes.Char:
                    return (char)0;
                default:
                    return null;
            }
        }
        /// <summary>
        /// Array.CreateInstance fills the vector with the CLR default of the element type, such as
        /// 0 or false, and the ArrayList constructor copies those elements out.
        /// </summary>
        ArrayList CreateVector(Type type, int size)
        {
            Array array = Array.CreateInstance(type, size);
            // Strings would otherwise start as null, so they are set to empty to match
            // GetDefaultValue.
            if (type == typeof(string))
            {
                for (int j = 0; j < array.Length; j++)
                {
                    array.SetValue(string.Empty, j);
                }
            }
            return new ArrayList(array);
        }
        /// <summary>
        /// Returns a new array in reverse order, so the input is left untouched. For example, {3,
        /// 4} becomes {4, 3}.
        /// </summary>
        int[] ReverseSizes(int[] indexes)
        {
            int[] array = new int[indexes.Length];
            for (int i = 0; i < indexes.Length; i++)
            {
                array[i] = indexes[indexes.Length - i - 1];
            }
            return array;
        }
        /// <summary>
        /// Shape in outermost-first order, measured along the first child of each level. For
        /// example, 3 lists of 4 give {3, 4}.
        /// </summary>
        public int[] GetCount()
        {
            ArrayList arrayList = items;
            int[] array = new int[dimensions];
            array[0] = arrayList.Count;
            int num = 1;
            while (num < dimensions && arrayList != null)
            {
                // Descent stops at an empty list or at a non-list element, and the deeper counts
                // then stay 0 until the fallback below.
                arrayList = (((arrayList.Count <= 0) ? null : (arrayList[0] as ArrayList)) as ArrayList);
                if (arrayList == null)
                {
                    break;
                }
                array[num] = arrayList.Count;
                num++;
            }
            // Zero counts are replaced from sizes. For example, with sizes {0, 5} and an empty top
            // list, the result is {0, 5}, so Length stays 0 while the inner size is preserved.
            for (int num2 = 0; num2 < array.Length; num2++)
            {
                if (array[num2] == 0 && num2 < sizes.Length)
                {
                    array[num2] = sizes[num2];
                }
            }
            return array;
        }
        /// <summary>
        /// Discards all contents. values goes straight to BuildList, so it is read innermost-first,
        /// unlike the constructor, and the sizes field is left unchanged.
        /// </summary>
        public void SetCount(int[] values)
        {
            dimensions = values.Length;
            items = BuildList(values.Length - 1, elementType, values);
        }
        /// <summary>
        /// Flips only the first subscript, and it writes into the array it is given. Callers that
        /// need the original subscripts afterwards must pass a clone.
        /// </summary>
        static int[] ApplyReversing(int[] indexes, int[] sizes, bool reversing)
        {
            if (reversing)
            {
                indexes[0] = sizes[0] - indexes[0] - 1;
            }
            return indexes;
        }
        /// <summary>
        /// Physical access with no reversal and no bounds check. Used by the native transfers for
        /// three or more dimensions.
        /// </summary>
        object GetRaw(int[] indexes)
        {
            ArrayList al = items;
            for (int i = 0; i < indexes.Length - 1; i++)
            {
                al = (ArrayList)al[indexes[i]];
            }
            return al[indexes[indexes.Length - 1]];
        }
        /// <summary>
        /// Reversal is applied before the bounds test, so a logical subscript is checked after
        /// mapping. With throwExceptions true, an out-of-range subscript lets the ArrayList indexer
        /// throw ArgumentOutOfRangeException.
        /// </summary>
        public object GetValue(int[] indexes, bool throwExceptions)
        {
            ArrayList al = items;
            int[] count = GetCount();
            // Mutates the caller's indexes array, as noted on ApplyReversing.
            indexes = ApplyReversing(indexes, count, reversing);
            if (!throwExceptions)
            {
                for (int i = 0; i < indexes.Length; i++)
                {
                    if (indexes[i] < 0 || indexes[i] >= count[i])
                    {
                        return defaultValue;
                    }
                }
            }
            // Walks one list level per leading subscript. The last subscript then selects the leaf
            // value.
            for (int j = 0; j < indexes.Length - 1; j++)
            {
                al = (ArrayList)al[indexes[j]];
            }
            return al[indexes[indexes.Length - 1]];
        }
        /// <summary>
        /// Always checks by throwing, so out-of-range subscripts raise instead of yielding
        /// defaultValue.
        /// </summary>
        internal object GetValueAt(params int[] indexes)
        {
            return GetValue(indexes, true);
        }
        /// <summary>
        /// Physical counterpart of GetRaw for writes, with the same lack of reversal and bounds
        /// checks.
        /// </summary>
        void SetRaw(int[] indexes, object value)
        {
            ArrayList al = items;
            for (int i = 0; i < indexes.Length - 1; i++)
            {
                al = (ArrayList)al[indexes[i]];
            }
            al[indexes[indexes.Length - 1]] = value;
        }
        /// <summary>
        /// The shape used for reversal and bounds comes from this instance, whatever list is
        /// passed. Resize relies on that to write into a list it is still building, using the old
        /// counts.
        /// </summary>
        void SetValueInList(ArrayList list, int[] indexes, object value, bool throwExceptions)
        {
            // An out-of-range write with throwExceptions false is silently dropped.
            int[] count = GetCount();
            indexes = ApplyReversing(indexes, count, reversing);
            if (!throwExceptions)
            {
                for (int i = 0; i < indexes.Length; i++)
                {
                    if (indexes[i] < 0 || indexes[i] >= count[i])
                    {
                        return;
                    }
                }
            }
            for (int j = 0; j < indexes.Length - 1; j++)
            {
                list = (ArrayList)list[indexes[j]];
            }
            list[indexes[indexes.Length - 1]] = value;
        }
        /// <summary>
        /// General write path for any rank, including reversal and the optional bounds check.
        /// </summary>
        public void SetValue(int[] indexes, object value, bool throwExceptions)
        {
            SetValueInList(items, indexes, value, throwExceptions);
        }
        /// <summary>
        /// Throwing variant used by Clone and FillFromArray, where every subscript comes from the
        /// current shape.
        /// </summary>
        internal void SetValueAt(int[] indexes, object value)
        {
            SetValue(indexes, value, true);
        }
        /// <summary>
        /// Returns the one-dimensional items in physical order, without reversal, or null for any
        /// other rank.
        /// </summary>
        public object[] GetVector()
        {
            if (dimensions == 1)
            {
                return items.ToArray();
            }
            return null;
        }
        /// <summary>
        /// A positive count smaller than the item count truncates to the first count physical
        /// items. Otherwise all items are returned, and the result is null unless the array is
        /// one-dimensional.
        /// </summary>
        public double[] GetVector(int count)
        {
            if (dimensions != 1)
            {
                return null;
            }
            if (count > 0 && items.Count > count)
            {
                double[] array = new double[count];
                items.CopyTo(0, array, 0, count);
                return array;
            }
            return (double[])items.ToArray(typeof(double));
        }
        /// <summary>
        /// Jagged copy of a two-dimensional array in physical row order. The rows are new arrays,
        /// but reference elements are shared.
        /// </summary>
        public object[][] GetMatrix()
        {
            if (dimensions == 2)
            {
                object[][] array = new object[items.Count][];
                for (int i = 0; i < items.Count; i++)
                {
                    ArrayList arrayList = (ArrayList)items[i];
                    object[] array2 = new object[arrayList.Count];
                    for (int j = 0; j < arrayList.Count; j++)
                    {
                        array2[j] = arrayList[j];
                    }
                    array[i] = array2;
                }
                return array;
            }
            return null;
        }
        /// <summary>
        /// Returns false for a bad dimension or a negative size. Otherwise it rebuilds the storage
        /// with one count changed, copies over every element that still fits, and returns true.
        /// </summary>
        public bool Resize(int dimension, int new_size)
        {
            if (dimension >= 0 && dimension < dimensions && new_size >= 0)
            {
                // Two separate GetCount calls give independent arrays, so count keeps the old
                // shape while count2 is edited into the new one.
                int[] count = GetCount();
                int[] count2 = GetCount();
                if (count2[dimension] == new_size)
                {
                    return true;
                }
                // Keeps the fallback counts in step, so an empty level still reports the new size
                // through GetCount.
                if (dimension < sizes.Length)
                {
                    sizes[dimension] = new_size;
                }
                count2[dimension] = new_size;
                // New storage holds default elements. For example, resizing {3, 4} on dimension 1
                // to 2 builds 3 rows of 2, and the 12-element loop below copies the 6 elements
                // whose column is below 2.
                ArrayList arrayList = BuildList(count2.Length - 1, elementType, ReverseSizes(count2));
                int num = 1;
                for (int i = 0; i < count.Length; i++)
                {
                    num *= count[i];
                }
                // Every flat index of the old shape is visited. An element is kept only when all
                // of its physical coordinates fit the new shape, so shrinking drops the trailing
                // elements and growing pads with defaults.
                for (int j = 0; j < num; j++)
                {
                    int[] indexes = ScriptUtilities.ComputeIndices(j, count);
                    int[] physical = ApplyReversing((int[])indexes.Clone(), count, reversing);
                    bool flag = true;
                    for (int k = 0; k < indexes.Length; k++)
                    {
                        flag = (flag && physical[k] < count2[k]);
                    }
                    if (flag)
                    {
                        // When reversing is on, both the read and the write flip the first index
                        // against the old counts. Both flips map the same logical index, so each
                        // element lands at the same physical position.
                        object value = GetValueAt((int[])indexes.Clone());
                        SetValueInList(arrayList, indexes, value, true);
                    }
                }
                items = arrayList;
                return true;
            }
            return false;
        }
        /// <summary>
        /// Appends count defaults at the physical end, which is the logical front when reversing is
        /// set. A zero or negative count adds nothing but still returns true, and any rank other
        /// than 1 returns false.
        /// </summary>
        public bool Add(int count)
        {
            if (dimensions == 1)
            {
                object value = GetDefaultValue();
                for (int i = 0; i < count; i++)
                {
                    items.Add(value);
                }
                return true;
            }
            return false;
        }
        /// <summary>
        /// Inserts count defaults at physical index 0, which is the logical end when reversing is
        /// set. The return values match Add.
        /// </summary>
        public bool Insert(int count)
        {
            if (dimensions == 1)
            {
                object value = GetDefaultValue();
                for (int i = 0; i < count; i++)
                {
                    items.Insert(0, value);
                }
                return true;
            }
            return false;
        }
        /// <summary>
        /// Product of all counts. It is 0 when any level is empty, and GetCount is recomputed on
        /// each read.
        /// </summary>
        public int Length
        {
            get
            {
                int[] count = GetCount();
                int num = 1;
                for (int i = 0; i < count.Length; i++)
                {
                    num *= count[i];
                }
                return num;
            }
        }
        /// <summary>
        /// Top level in logical order, taken from a reordered copy so this instance is not changed.
        /// </summary>
        ArrayList GetOrderedList()
        {
            return CloneOrdered().items;
        }
        /// <summary>
        /// Builds a rectangular System.Array of elementType with the current shape, filled in
        /// logical order.
        /// </summary>
        internal Array ToSystemArray()
        {
            ScriptArray ordered = CloneOrdered();
            int[] count = ordered.GetCount();
            Array array = Array.CreateInstance(elementType, count);
            int length = ordered.Length;
            int j = 0;
            while (j < length)
            {
                int[] indexes = ScriptUtilities.ComputeIndices(j, count);
                // GetValueAt flips the clone in place, so the unflipped indexes stay valid for
                // SetValue on the target array.
                object value = GetValueAt((int[])indexes.Clone());
                array.SetValue(value, indexes);
                j++;
            }
            return array;
        }
        /// <summary>
        /// Copies from a rectangular array that must have at least this array's shape. Values are
        /// stored without type conversion, and reversal applies on the write.
        /// </summary>
        internal void FillFromArray(Array array)
        {
            int[] count = GetCount();
            int length = Length;
            int j = 0;
            while (j < length)
            {
                int[] indexes = ScriptUtilities.ComputeIndices(j, count);
                // The source is read before SetValueAt flips indexes in place, so the read uses
                // the unflipped logical position.
                object value = array.GetValue(indexes);
                SetValueAt(indexes, value);
                j++;
            }
        }
        /// <summary>
        /// Returns an unmanaged buffer, or IntPtr.Zero for element types with no branch here. Rate
        /// arrays and strings use CoTaskMem, and the other layouts use HGlobal, so the caller must
        /// release each with the matching Free call; ReadFromNative does so when disposePtr is
        /// true.
        /// </summary>
        internal IntPtr AllocateNative()
        {
            IntPtr intPtr = IntPtr.Zero;
            int[] array = GetCount();
            int length = Length;
            if (isRateArray)
            {
                // One NativeRateBar is written per top-level row, each NativeRateBar.axel bytes
                // after the previous one. The six fields come from columns 0 to 5 of that row
                // through GetValueAt, so reversal applies and each value must be a boxed double.
                intPtr = Marshal.AllocCoTaskMem(NativeRateBar.axel * array[0]);
                int[] array2 = new int[2];
                for (int i = 0; i < array[0]; i++)
                {
                    array2[0] = i;
                    array2[1] = 0;
                    NativeRateBar bar = new NativeRateBar
                    {
                        tkf = (uint)(double)GetValueAt(array2)
                    };
                    array2[1]++;
                    bar.axeg = (double)GetValueAt(array2);
                    array2[1]++;
                    bar.axeh = (double)GetValueAt(array2);
                    array2[1]++;
                    bar.axei = (double)GetValueAt(array2);
                    array2[1]++;
                    bar.axej = (double)GetValueAt(array2);
                    array2[1]++;
                    bar.axek = (double)GetValueAt(array2);
                    IntPtr ptr = (IntPtr)((long)intPtr + NativeRateBar.axel * i);
                    Marshal.StructureToPtr(bar, ptr, false);
                }
            }
            else if (dimensions == 1)
            {
                // One-dimensional transfers read items directly in physical order. The allocation
                // is a few elements larger than length, and only the first length elements are
                // written.
                if (dataType == Runtime.Shared.ScriptDataTypes.Double)
                {
                    double[] array3 = new double[length];
                    for (int j = 0; j < length; j++)
                    {
                        array3[j] = (double)items[j];
                    }
                    intPtr = Marshal.AllocHGlobal((length + 1) * 8);
                    Marshal.Copy(array3, 0, intPtr, length);
                }
                else if (dataType == Runtime.Shared.ScriptDataTypes.Int)
                {
                    int[] array4 = new int[length];
                    for (int k = 0; k < length; k++)
                    {
                        array4[k] = (int)items[k];
                    }
                    intPtr = Marshal.AllocHGlobal((length + 10) * 4);
                    Marshal.Copy(array4, 0, intPtr, length);
                }
                else if (dataType == Runtime.Shared.ScriptDataTypes.Char)
                {
                    char[] array5 = new char[length];
                    for (int l = 0; l < length; l++)
                    {
                        array5[l] = (char)items[l];
                    }
                    intPtr = Marshal.AllocHGlobal((length + 10) * 2);
                    Marshal.Copy(array5, 0, intPtr, length);
                }
                else if (dataType == Runtime.Shared.ScriptDataTypes.Boolean)
                {
                    // Booleans travel as one byte each, 1 for true and 0 for false.
                    byte[] array6 = new byte[length];
                    for (int m = 0; m < length; m++)
                    {
                        if ((bool)items[m])
                        {
                            array6[m] = 1;
                        }
                    }
                    intPtr = Marshal.AllocHGlobal(length + 10);
                    Marshal.Copy(array6, 0, intPtr, length);
                }
                else if (dataType == Runtime.Shared.ScriptDataTypes.String)
                {
                    // Each string is wrapped in a NativeString, and the structures are written 8
                    // bytes apart from the buffer start.
                    NativeString[] array7 = new NativeString[length];
                    for (int n = 0; n < length; n++)
                    {
                        array7[n] = new NativeString((string)items[n]);
                    }
                    int num = 8;
                    intPtr = Marshal.AllocCoTaskMem(num * 8 * (length + 1));
                    for (int num2 = 0; num2 < length; num2++)
                    {
                        IntPtr ptr2 = (IntPtr)((long)intPtr + num * num2);
                        Marshal.StructureToPtr(array7[num2], ptr2, false);
                    }
                }
            }
            else if (dimensions == 2)
            {
                // Two-dimensional data is flattened row by row in physical order. For example, in
                // a 2 x 3 array, element (1, 2) lands at flat position 1 * 3 + 2 = 5.
                if (dataType == Runtime.Shared.ScriptDataTypes.Double)
                {
                    double[] array8 = new double[length];
                    int num3 = 0;
                    for (int num4 = 0; num4 < array[0]; num4++)
                    {
                        ArrayList arrayList = (ArrayList)items[num4];
                        for (int num5 = 0; num5 < array[1]; num5++)
                        {
                            array8[num3++] = (double)arrayList[num5];
                        }
                    }
                    intPtr = Marshal.AllocHGlobal((length + 1) * 8);
                    Marshal.Copy(array8, 0, intPtr, length);
                }
                else if (dataType == Runtime.Shared.ScriptDataTypes.Int)
                {
                    int[] array9 = new int[length];
                    int num6 = 0;
                    for (int num7 = 0; num7 < array[0]; num7++)
                    {
                        ArrayList arrayList2 = (ArrayList)items[num7];
                        for (int num8 = 0; num8 < array[1]; num8++)
                        {
                            array9[num6++] = (int)arrayList2[num8];
                        }
                    }
                    intPtr = Marshal.AllocHGlobal((length + 10) * 4);
                    Marshal.Copy(array9, 0, intPtr, length);
                }
                else if (dataType == Runtime.Shared.ScriptDataTypes.Char)
                {
                    char[] array10 = new char[length];
                    int num9 = 0;
                    for (int num10 = 0; num10 < array[0]; num10++)
                    {
                        ArrayList arrayList3 = (ArrayList)items[num10];
                        for (int num11 = 0; num11 < array[1]; num11++)
                        {
                            array10[num9++] = (char)arrayList3[num11];
                        }
                    }
                    intPtr = Marshal.AllocHGlobal((length + 10) * 2);
                    Marshal.Copy(array10, 0, intPtr, length);
                }
                else if (dataType == Runtime.Shared.ScriptDataTypes.Boolean)
                {
                    // The explicit row * columns + column position gives the same row-by-row
                    // layout as the counters in the other branches.
                    byte[] array11 = new byte[length];
                    for (int num12 = 0; num12 < array[0]; num12++)
                    {
                        ArrayList arrayList4 = (ArrayList)items[num12];
                        for (int num13 = 0; num13 < array[1]; num13++)
                        {
                            if ((bool)arrayList4[num13])
                            {
                                array11[num12 * array[1] + num13] = 1;
                            }
                        }
                    }
                    intPtr = Marshal.AllocHGlobal(length + 10);
                    Marshal.Copy(array11, 0, intPtr, length);
                }
                else if (dataType == Runtime.Shared.ScriptDataTypes.String)
                {
                    NativeString[] array12 = new NativeString[length];
                    int num14 = 0;
                    for (int num15 = 0; num15 < array[0]; num15++)
                    {
                        ArrayList arrayList5 = (ArrayList)items[num15];
                        for (int num16 = 0; num16 < array[1]; num16++)
                        {
                            array12[num14++] = new NativeString((string)arrayList5[num16]);
                        }
                    }
                    int num17 = 8;
                    intPtr = Marshal.AllocCoTaskMem(num17 * 8 * (length + 1));
                    for (int num18 = 0; num18 < length; num18++)
                    {
                        IntPtr ptr3 = (IntPtr)((long)intPtr + num17 * num18);
                        Marshal.StructureToPtr(array12[num18], ptr3, false);
                    }
                }
            }
            else if (dataType == Runtime.Shared.ScriptDataTypes.Double)
            {
                // For three or more dimensions, each flat position is turned into subscripts by
                // ComputeIndices against the current counts and read physically through GetRaw,
                // without reversal.
                double[] array13 = new double[length];
                for (int num19 = 0; num19 < length; num19++)
                {
                    int[] indexes2 = ScriptUtilities.ComputeIndices(num19, array);
                    array13[num19] = (double)GetRaw(indexes2);
                }
                intPtr = Marshal.AllocHGlobal((length + 1) * 8);
                Marshal.Copy(array13, 0, intPtr, length);
            }
            else if (dataType == Runtime.Shared.ScriptDataTypes.Int)
            {
                int[] array14 = new int[length];
                for (int num20 = 0; num20 < length; num20++)
                {
                    int[] indexes3 = ScriptUtilities.ComputeIndices(num20, array);
                    array14[num20] = (int)GetRaw(indexes3);
                }
                intPtr = Marshal.AllocHGlobal((length + 10) * 4);
                Marshal.Copy(array14, 0, intPtr, length);
            }
            else if (dataType == Runtime.Shared.ScriptDataTypes.Char)
            {
                char[] array15 = new char[length];
                for (int num21 = 0; num21 < length; num21++)
                {
                    int[] indexes4 = ScriptUtilities.ComputeIndices(num21, array);
                    array15[num21] = (char)GetRaw(indexes4);
                }
                intPtr = Marshal.AllocHGlobal((length + 10) * 2);
                Marshal.Copy(array15, 0, intPtr, length);
            }
            else if (dataType == Runtime.Shared.ScriptDataTypes.Boolean)
            {
                byte[] array16 = new byte[length];
                for (int num22 = 0; num22 < length; num22++)
                {
                    int[] indexes5 = ScriptUtilities.ComputeIndices(num22, array);
                    array16[num22] = Convert.ToByte((bool)GetRaw(indexes5));
                }
                intPtr = Marshal.AllocHGlobal(length + 10);
                Marshal.Copy(array16, 0, intPtr, length);
            }
            else if (dataType == Runtime.Shared.ScriptDataTypes.String)
            {
                NativeString[] array17 = new NativeString[length];
                for (int num23 = 0; num23 < length; num23++)
                {
                    int[] indexes6 = ScriptUtilities.ComputeIndices(num23, array);
                    array17[num23] = new NativeString((string)GetRaw(indexes6));
                }
                int num24 = 8;
                intPtr = Marshal.AllocCoTaskMem(num24 * 8 * (length + 1));
                for (int num25 = 0; num25 < length; num25++)
                {
                    IntPtr ptr4 = (IntPtr)((long)intPtr + num24 * num25);
                    Marshal.StructureToPtr(array17[num25], ptr4, false);
                }
            }
            // IntPtr.Zero is returned when no branch matched, for example a DateTime or Color
            // array that is not a rate array.
            return intPtr;
        }
        /// <summary>
        /// Inverse of AllocateNative. Values are written into the existing storage using its
        /// current shape, so the buffer must hold Length elements in the same layout.
        /// </summary>
        internal void ReadFromNative(IntPtr ptr, bool disposePtr)
        {
            // Keeps the start address, because the string loops advance ptr and the buffer must be
            // freed from its start.
            IntPtr buffer = ptr;
            int[] count = GetCount();
            int length = Length;
            // Rate arrays are not read back, and the buffer is not freed on this path.
            if (isRateArray)
            {
                return;
            }
            if (dimensions == 1)
            {
                if (dataType == Runtime.Shared.ScriptDataTypes.Double)
                {
                    double[] array = new double[length];
                    Marshal.Copy(ptr, array, 0, length);
                    int i = 0;
                    int num = length;
                    while (i < num)
                    {
                        items[i] = array[i];
                        i++;
                    }
                }
                else if (dataType == Runtime.Shared.ScriptDataTypes.Int)
                {
                    int[] array2 = new int[length];
                    Marshal.Copy(ptr, array2, 0, length);
                    int j = 0;
                    int num2 = length;
                    while (j < num2)
                    {
                        items[j] = array2[j];
                        j++;
                    }
                }
                else if (dataType == Runtime.Shared.ScriptDataTypes.Char)
                {
                    char[] array3 = new char[length];
                    Marshal.Copy(ptr, array3, 0, length);
                    int k = 0;
                    int num3 = length;
                    while (k < num3)
                    {
                        items[k] = array3[k];
                        k++;
                    }
                }
                else if (dataType == Runtime.Shared.ScriptDataTypes.Boolean)
                {
                    byte[] array4 = new byte[length];
                    Marshal.Copy(ptr, array4, 0, length);
                    int l = 0;
                    int num4 = length;
                    while (l < num4)
                    {
                        // Only byte value 1 becomes true here. The branch for three or more
                        // dimensions uses Convert.ToBoolean, which treats any nonzero byte as
                        // true.
                        items[l] = (array4[l] == 1);
                        l++;
                    }
                }
                else if (dataType == Runtime.Shared.ScriptDataTypes.String)
                {
                    for (int m = 0; m < length; m++)
                    {
                        // DestroyStructure releases the unmanaged memory owned by each marshaled
                        // structure after its managed copy is taken.
                        NativeString value = (NativeString)Marshal.PtrToStructure(ptr, typeof(NativeString));
                        Marshal.DestroyStructure(ptr, typeof(NativeString));
                        ptr = (IntPtr)((long)ptr + 8L);
                        items[m] = value.axem;
                    }
                    // String buffers came from CoTaskMem, so they are freed with FreeCoTaskMem.
                    // Clearing disposePtr stops the final FreeHGlobal from releasing the same
                    // buffer a second time.
                    if (disposePtr)
                    {
                        Marshal.FreeCoTaskMem(buffer);
                        ptr = IntPtr.Zero;
                        disposePtr = false;
                    }
                }
            }
            else if (dimensions == 2)
            {
                if (dataType == Runtime.Shared.ScriptDataTypes.Double)
                {
                    // Unflattens row by row, mirroring the two-dimensional layout of
                    // AllocateNative.
                    double[] array5 = new double[length];
                    Marshal.Copy(ptr, array5, 0, length);
                    int num5 = 0;
                    for (int n = 0; n < count[0]; n++)
                    {
                        ArrayList arrayList = (ArrayList)items[n];
                        for (int num6 = 0; num6 < count[1]; num6++)
                        {
                            arrayList[num6] = array5[num5++];
                        }
                    }
                }
                else if (dataType == Runtime.Shared.ScriptDataTypes.Int)
                {
                    int[] array6 = new int[length];
                    Marshal.Copy(ptr, array6, 0, length);
                    int num7 = 0;
                    for (int num8 = 0; num8 < count[0]; num8++)
                    {
                        ArrayList arrayList2 = (ArrayList)items[num8];
                        for (int num9 = 0; num9 < count[1]; num9++)
                        {
                            arrayList2[num9] = array6[num7++];
                        }
                    }
                }
                else if (dataType == Runtime.Shared.ScriptDataTypes.Char)
                {
                    char[] array7 = new char[length];
                    Marshal.Copy(ptr, array7, 0, length);
                    int num10 = 0;
                    for (int num11 = 0; num11 < count[0]; num11++)
                    {
                        ArrayList arrayList3 = (ArrayList)items[num11];
                        for (int num12 = 0; num12 < count[1]; num12++)
                        {
                            arrayList3[num12] = array7[num10++];
                        }
                    }
                }
                else if (dataType == Runtime.Shared.ScriptDataTypes.Boolean)
                {
                    byte[] array8 = new byte[length];
                    Marshal.Copy(ptr, array8, 0, length);
                    int num13 = 0;
                    for (int num14 = 0; num14 < count[0]; num14++)
                    {
                        ArrayList arrayList4 = (ArrayList)items[num14];
                        for (int num15 = 0; num15 < count[1]; num15++)
                        {
                            arrayList4[num15] = (array8[num13++] == 1);
                        }
                    }
                }
                else if (dataType == Runtime.Shared.ScriptDataTypes.String)
                {
                    for (int num16 = 0; num16 < count[0]; num16++)
                    {
                        ArrayList arrayList5 = (ArrayList)items[num16];
                        for (int num17 = 0; num17 < count[1]; num17++)
                        {
                            NativeString value = (NativeString)Marshal.PtrToStructure(ptr, typeof(NativeString));
                            Marshal.DestroyStructure(ptr, typeof(NativeString));
                            ptr = (IntPtr)((long)ptr + 8L);
                            arrayList5[num17] = value.axem;
                        }
                    }
                    if (disposePtr)
                    {
                        Marshal.FreeCoTaskMem(buffer);
                        ptr = IntPtr.Zero;
                        disposePtr = false;
                    }
                }
            }
            else if (dataType == Runtime.Shared.ScriptDataTypes.Double)
            {
                double[] array9 = new double[length];
                Marshal.Copy(ptr, array9, 0, length);
                for (int num18 = 0; num18 < length; num18++)
                {
                    // Physical placement through SetRaw, matching the GetRaw order used when the
                    // buffer was filled.
                    int[] indexes = ScriptUtilities.ComputeIndices(num18, count);
                    SetRaw(indexes, array9[num18]);
                }
            }
            else if (dataType == Runtime.Shared.ScriptDataTypes.Int)
            {
                int[] array10 = new int[length];
                Marshal.Copy(ptr, array10, 0, length);
                for (int num19 = 0; num19 < length; num19++)
                {
                    int[] indexes2 = ScriptUtilities.ComputeIndices(num19, count);
                    SetRaw(indexes2, array10[num19]);
                }
            }
            else if (dataType == Runtime.Shared.ScriptDataTypes.Char)
            {
                char[] array11 = new char[length];
                Marshal.Copy(ptr, array11, 0, length);
                int num20 = 0;
                int num21 = length - 1;
                for (int num22 = num20; num22 <= num21; num22++)
                {
                    int[] indexes3 = ScriptUtilities.ComputeIndices(num22, count);
                    SetRaw(indexes3, array11[num22]);
                }
            }
            else if (dataType == Runtime.Shared.ScriptDataTypes.Boolean)
            {
                byte[] array12 = new byte[length];
                Marshal.Copy(ptr, array12, 0, length);
                for (int num23 = 0; num23 < length; num23++)
                {
                    int[] indexes4 = ScriptUtilities.ComputeIndices(num23, count);
                    SetRaw(indexes4, Convert.ToBoolean(array12[num23]));
                }
            }
            else if (dataType == Runtime.Shared.ScriptDataTypes.String)
            {
                for (int num24 = 0; num24 < length; num24++)
                {
                    NativeString value2 = (NativeString)Marshal.PtrToStructure(ptr, typeof(NativeString));
                    Marshal.DestroyStructure(ptr, typeof(NativeString));
                    ptr = (IntPtr)((long)ptr + 8L);
                    int[] indexes5 = ScriptUtilities.ComputeIndices(num24, count);
                    SetRaw(indexes5, value2.axem);
                }
                if (disposePtr)
                {
                    Marshal.FreeCoTaskMem(buffer);
                    ptr = IntPtr.Zero;
                    disposePtr = false;
                }
            }
            // All HGlobal layouts are freed here. The string branches have already cleared
            // disposePtr, so this frees only buffers from the HGlobal branches.
            if (disposePtr)
            {
                Marshal.FreeHGlobal(ptr);
                ptr = IntPtr.Zero;
            }
        }
        internal ArrayVariable Owner
        {
            get => owner;
            set => owner = value;
        }
        /// <summary>
        /// Arrays with more than 10000 elements are not rendered. Smaller ones are formatted from
        /// the logically ordered top-level list.
        /// </summary>
        public override string ToString()
        {
            if (Length > 10000)
            {
                return "{ array is too big... }";
            }
            ArrayList list = GetOrderedList();
            StringBuilder stringBuilder = new StringBuilder();
            ScriptUtilities.AppendArrayView(list, ref stringBuilder);
            return stringBuilder.ToString();
        }
        /// <summary>
        /// The copy gets the current shape, defaultValue and reversing. It does not get
        /// checkBounds, isRateArray, isTimeSerie or owner, which keep their default values.
        /// </summary>
        public object Clone()
        {
            int[] count = GetCount();
            ScriptArray copy = new ScriptArray(dataType, count);
            // Overrides the value the constructor derived, so a customised default carries over.
            copy.defaultValue = defaultValue;
            copy.reversing = reversing;
            int length = Length;
            int j = 0;
            while (j < length)
            {
                int[] indexes = ScriptUtilities.ComputeIndices(j, count);
                // Both GetValueAt and SetValueAt flip the first subscript under reversal, so each
                // element keeps its physical position. Value types are copied as boxes, while
                // reference elements such as strings are shared.
                object value = GetValueAt((int[])indexes.Clone());
                copy.SetValueAt(indexes, value);
                j++;
            }
            return copy;
        }
        /// <summary>
        /// Produces a copy whose physical order is the logical order. Note that
        /// ArrayList.Reverse(index, count) reverses only a range of the top-level list, which holds
        /// the only dimension that reversal flips.
        /// </summary>
        ScriptArray CloneOrdered()
        {
            ScriptArray copy = (ScriptArray)Clone();
            if (reversing)
            {
                int[] count = GetCount();
                // The copy keeps reversing set, so only its raw items are in logical order.
                // Reading it through the indexers would flip the first subscript again.
                copy.items.Reverse(0, count[0]);
            }
            return copy;
        }
        internal bool CheckBounds
        {
            get => checkBounds;
            set => checkBounds = value;
        }
        /// <summary>
        /// One-dimensional fast path. Any other rank reads defaultValue and ignores writes.
        /// </summary>
        public virtual object this[int index]
        {
            get
            {
                if (dimensions == 1)
                {
                    int count = items.Count;
                    if (reversing)
                    {
                        // For example, with 5 items and reversing on, logical 1 maps to physical
                        // 3. A logical -1 maps to 5 and is then caught by the bounds check.
                        index = count - index - 1;
                    }
                    // With checkBounds off, an out-of-range index reaches the ArrayList indexer
                    // and throws.
                    if (checkBounds && (index < 0 || index >= count))
                    {
                        return defaultValue;
                    }
                    return items[index];
                }
                return defaultValue;
            }
            set
            {
                if (dimensions == 1)
                {
                    int count = items.Count;
                    if (reversing)
                    {
                        index = count - index - 1;
                    }
                    if (checkBounds && (index < 0 || index >= count))
                    {
                        return;
                    }
                    // value must not be null, because GetType is called on it. A mismatched type
                    // is converted with Convert.ChangeType, so an int written to a Double array is
                    // stored as a double.
                    if (value.GetType() == elementType)
                    {
                        items[index] = value;
                        return;
                    }
                    items[index] = Convert.ChangeType(value, elementType);
                }
            }
        }
        /// <summary>
        /// Under reversal only the first index is flipped, as GetValue does.
        /// </summary>
        public object this[int index1, int index2]
        {
            get
            {
                if (dimensions != 2)
                {
                    return defaultValue;
                }
                // Reversal and the first bounds check use the top-level count. The second
                // subscript is checked against the length of the row it selects.
                int count = items.Count;
                if (reversing)
                {
                    index1 = count - index1 - 1;
                }
                if (checkBounds && (index1 < 0 || index1 >= count))
                {
                    return defaultValue;
                }
                ArrayList arrayList = (ArrayList)items[index1];
                int count2 = arrayList.Count;
                if (checkBounds && (index2 < 0 || index2 >= count2))
                {
                    return defaultValue;
                }
                return arrayList[index2];
            }
            set
            {
                if (dimensions == 2)
                {
                    int count = items.Count;
                    if (reversing)
                    {
                        index1 = count - index1 - 1;
                    }
                    if (checkBounds && (index1 < 0 || index1 >= count))
                    {
                        return;
                    }
                    ArrayList arrayList = (ArrayList)items[index1];
                    int count2 = arrayList.Count;
                    if (checkBounds && (index2 < 0 || index2 >= count2))
                    {
                        return;
                    }
                    if (value.GetType() == elementType)
                    {
                        arrayList[index2] = value;
                        return;
                    }
                    arrayList[index2] = Convert.ChangeType(value, elementType);
                }
            }
        }
        /// <summary>
        /// Delegates to GetValue and SetValue. A rank mismatch reads defaultValue and ignores
        /// writes.
        /// </summary>
        public object this[int index1, int index2, int index3]
        {
            get
            {
                if (dimensions != 3)
                {
                    return defaultValue;
                }
                return GetValue(new int[]
                {
                    index1,
                    index2,
                    index3
                }, !checkBounds);
            }
            set
            {
                if (dimensions == 3)
                {
                    // The value is converted before the call, because SetValue stores it as given.
                    SetValue(new int[]
                    {
                        index1,
                        index2,
                        index3
                    }, (value.GetType() == elementType) ? value : Convert.ChangeType(value, elementType), !checkBounds);
                }
            }
        }
        public object this[int index1, int index2, int index3, int index4]
        {
            get
            {
                if (dimensions != 4)
                {
                    return defaultValue;
                }
                return GetValue(new int[]
                {
                    index1,
                    index2,
                    index3,
                    index4
                }, !checkBounds);
            }
            set
            {
                if (dimensions == 4)
                {
                    SetValue(new int[]
                    {
                        index1,
                        index2,
                        index3,
                        index4
                    }, (value.GetType() == elementType) ? value : Convert.ChangeType(value, elementType), !checkBounds);
                }
            }
        }
        /// <summary>
        /// Reads a physical index that is never flipped by reversing. Out-of-range values fall back
        /// to defaultValue only when checkBounds is on.
        /// </summary>
        public object GetValueByRealIndex(int index)
        {
            if (dimensions != 1)
            {
                return defaultValue;
            }
            if (checkBounds && (index < 0 || index >= items.Count))
            {
                return defaultValue;
            }
            return items[index];
        }
        /// <summary>
        /// Reads the value at a logical first subscript as a double for sorting and searching. Int
        /// values widen, Boolean becomes 1.0 or 0.0, and every other type reads 0.0.
        /// </summary>
        double GetNumeric(int index)
        {
            if (dimensions == 1)
            {
                if (reversing)
                {
                    index = items.Count - index - 1;
                }
                // Out-of-range indexes always yield defaultValue here, whatever checkBounds is set
                // to, so the sort and search loops can probe past the ends.
                object obj = (index < 0 || index >= items.Count) ? defaultValue : items[index];
                Runtime.Shared.ScriptDataTypes scriptDataTypes = dataType;
                if (scriptDataTypes != Runtime.Shared.ScriptDataTypes.Double)
                {
                    if (scriptDataTypes != Runtime.Shared.ScriptDataTypes.Int)
                    {
                        if (scriptDataTypes != Runtime.Shared.ScriptDataTypes.Boolean)
                        {
                            return 0.0;
                        }
                        return (!(bool)obj) ? 0.0 : 1.0;
                    }
                    else
                    {
                        return (int)obj;
                    }
                }
                else
                {
                    return (double)obj;
                }
            }
            else
            {
                // For higher ranks, only the first subscript varies and the rest stay 0. A
                // two-dimensional array is therefore keyed by column 0, and GetValue applies both
                // reversal and the bounds check.
                int[] indexes = new int[dimensions];
                indexes[0] = index;
                if (dataType == Runtime.Shared.ScriptDataTypes.Double)
                {
                    return (double)GetValue(indexes, false);
                }
                if (dataType == Runtime.Shared.ScriptDataTypes.Int)
                {
                    return (int)GetValue(indexes, false);
                }
                if (dataType == Runtime.Shared.ScriptDataTypes.Boolean)
                {
                    return ((bool)GetValue(indexes, false)) ? 1.0 : 0.0;
                }
            }
            return 0.0;
        }
        /// <summary>
        /// Same flip as the indexers, taken against the top-level count, so sort swaps move whole
        /// rows in arrays with two or more dimensions.
        /// </summary>
        int PhysicalIndex(int index)
        {
            return reversing ? items.Count - index - 1 : index;
        }
        /// <summary>
        /// Quicksort over the inclusive range [start, finish] of logical indices, with the
        /// arguments in the order finish then start. Swaps map logical indices to physical items
        /// the same way GetNumeric does.
        /// </summary>
        public void SortAsc(int finish, int start)
        {
            int num = start;
            int num2 = num;
            int num3 = finish;
            int num4 = num3;
            // The pivot is the value at the middle logical index. For [3, 1, 2] sorted over (2,
            // 0), the pivot is 1, the first pass swaps 3 and 1, and the recursion on (2, 1) swaps
            // 3 and 2, giving [1, 2, 3].
            int index = (finish + start) / 2;
            double num5 = GetNumeric(index);
            while (num2 < num4)
            {
                while (GetNumeric(num2) < num5)
                {
                    num2++;
                }
                while (num5 < GetNumeric(num4))
                {
                    num4--;
                }
                // Elements are swapped only when strictly out of order, so equal keys are not
                // moved by the swap itself.
                if (num2 <= num4)
                {
                    double num6 = GetNumeric(num2);
                    double num7 = GetNumeric(num4);
                    if (num6 > num7)
                    {
                        object value = items[PhysicalIndex(num2)];
                        items[PhysicalIndex(num2)] = items[PhysicalIndex(num4)];
                        items[PhysicalIndex(num4)] = value;
                    }
                    num2++;
                    num4--;
                }
            }
            // After partitioning, [num2, finish] and [start, num4] are sorted recursively. A range
            // of one element skips the loop and recurses no further.
            if (num3 > num2)
            {
                SortAsc(num3, num2);
            }
            if (num4 > num)
            {
                SortAsc(num4, num);
            }
        }
        /// <summary>
        /// Mirror of SortAsc that orders values from largest to smallest, with the same argument
        /// order and the same logical-to-physical swap mapping.
        /// </summary>
        public void SortDesc(int finish, int start)
        {
            int num = start;
            int num2 = num;
            int num3 = finish;
            int num4 = num3;
            int index = (finish + start) / 2;
            double num5 = GetNumeric(index);
            while (num2 < num4)
            {
                while (GetNumeric(num2) > num5)
                {
                    num2++;
                }
                while (num5 > GetNumeric(num4))
                {
                    num4--;
                }
                if (num2 <= num4)
                {
                    double num6 = GetNumeric(num2);
                    double num7 = GetNumeric(num4);
                    if (num6 < num7)
                    {
                        object value = items[PhysicalIndex(num2)];
                        items[PhysicalIndex(num2)] = items[PhysicalIndex(num4)];
                        items[PhysicalIndex(num4)] = value;
                    }
                    num2++;
                    num4--;
                }
            }
            if (num3 > num2)
            {
                SortDesc(num3, num2);
            }
            if (num4 > num)
            {
                SortDesc(num4, num);
            }
        }
        /// <summary>
        /// Searches ascending data over logical indices [start, start + count - 1]. It returns the
        /// midpoint on an exact hit; otherwise it returns the lower bound when the range closes.
        /// For [1, 3, 5, 7], searching 4 returns 2 and searching 6 returns 3.
        /// </summary>
        public int BSearchAsc(double value, int start, int count)
        {
            int num = start;
            int num2 = count + start - 1;
            // The loop ends while one candidate is left unprobed, so a miss returns a nearby
            // position rather than a sentinel. A count of 0 returns start.
            while (num < num2)
            {
                int num3 = (num + num2) / 2;
                double num4 = GetNumeric(num3);
                if (value < num4)
                {
                    num2 = num3 - 1;
                }
                else if (value > num4)
                {
                    num = num3 + 1;
                }
                else
                {
                    return num3;
                }
            }
            return num;
        }
        /// <summary>
        /// Mirror of BSearchAsc for descending data. A larger key moves the upper bound down and a
        /// smaller key moves the lower bound up.
        /// </summary>
        public int BSearchDesc(double value, int start, int count)
        {
            int num = start;
            int num2 = count + start - 1;
            while (num < num2)
            {
                int num3 = (num + num2) / 2;
                double num4 = GetNumeric(num3);
                if (value < num4)
                {
                    num = num3 + 1;
                }
                else if (value > num4)
                {
                    num2 = num3 - 1;
                }
                else
                {
                    return num3;
                }
            }
            return num;
        }
        /// <summary>
        /// Scans logical indices from start up to but excluding end, keeping the first index of the
        /// largest value. When end &lt;= start + 1, start is returned unchanged.
        /// </summary>
        public int ArrayMaximum(int start, int end)
        {
            int result = start;
            double num = GetNumeric(start);
            int num2 = start + 1;
            while (num2 < end)
            {
                double num3 = GetNumeric(num2);
                if (num3 > num)
                {
                    num = num3;
                    result = num2;
                }
                num2++;
            }
            return result;
        }
        /// <summary>
        /// Same scan as ArrayMaximum, keeping the first index of the smallest value, so for [4, 2,
        /// 2] over (0, 3) it returns 1.
        /// </summary>
        public int ArrayMinimum(int start, int end)
        {
            int result = start;
            double num = GetNumeric(start);
            int num2 = start + 1;
            while (num2 < end)
            {
                double num3 = GetNumeric(num2);
                if (num3 < num)
                {
                    num = num3;
                    result = num2;
                }
                num2++;
            }
            return result;
        }
    }
}
