/*
 * Adapts a set of delegates to IConvertible, IArray and IArrayReferenced: _invoke0 through
 * _invoke4 read a value by zero to four indices, _set1 to _set3 write, and _getCount gives the
 * length. The delegates are public fields that are assigned from outside; any member whose
 * delegate is unassigned throws NullReferenceException when called. Conversions read the scalar
 * through _invoke0, and array-style members read through the indexed delegates. IArray writes,
 * resizing and sorting are no-ops, so through those interfaces the data is read-only and its
 * length is whatever _getCount reports.
 */
using System;
using System.Collections;
using System.Reflection;
using Runtime.Shared;
using Runtime.Shared.Interfaces;

namespace Runtime.Script
{
   [Obfuscation(ApplyToMembers = true, Exclude = true)]
    [Obsolete]
    public class Wrapper<T> : IConvertible, IArray, IArrayReferenced
    {
        /// <summary>
        /// Scalar accessor used by every IConvertible member and by the implicit conversion in
        /// Vector.
        /// </summary>
        public Func<T> _invoke0;
        public Func<int, T> _invoke1;
        public Func<int, int, T> _invoke2;
        public Func<int, int, int, T> _invoke3;
        public Func<int, int, int, int, T> _invoke4;
        /// <summary>
        /// Only Buffer calls the setters; IArray writes never reach them.
        /// </summary>
        public Action<int, T> _set1;
        public Action<int, int, T> _set2;
        public Action<int, int, int, T> _set3;
        public Func<int> _getCount;

        internal Wrapper() { }

		#region IConvertible

        /// <summary>
        /// No type code is reported; every other conversion converts the _invoke0 value with
        /// Convert and ignores the provider.
        /// </summary>
        TypeCode IConvertible.GetTypeCode()
		{
			throw new NotSupportedException();
		}

        bool IConvertible.ToBoolean(IFormatProvider provider)
		{
			return Convert.ToBoolean(_invoke0());
		}

        byte IConvertible.ToByte(IFormatProvider provider)
		{
			return Convert.ToByte(_invoke0());
		}

        char IConvertible.ToChar(IFormatProvider provider)
		{
            return Convert.ToChar(_invoke0());
		}

        DateTime IConvertible.ToDateTime(IFormatProvider provider)
		{
			return Convert.ToDateTime(_invoke0());
		}

        decimal IConvertible.ToDecimal(IFormatProvider provider)
		{
			return Convert.ToDecimal(_invoke0());
		}

        double IConvertible.ToDouble(IFormatProvider provider)
		{
			return Convert.ToDouble(_invoke0());
		}

        short IConvertible.ToInt16(IFormatProvider provider)
		{
			return Convert.ToInt16(_invoke0());
		}

        int IConvertible.ToInt32(IFormatProvider provider)
		{
			return Convert.ToInt32(_invoke0());
		}

        long IConvertible.ToInt64(IFormatProvider provider)
		{
			return Convert.ToInt64(_invoke0());
		}

        sbyte IConvertible.ToSByte(IFormatProvider provider)
		{
			return Convert.ToSByte(_invoke0());
		}

        float IConvertible.ToSingle(IFormatProvider provider)
		{
			return Convert.ToSingle(_invoke0());
		}

        string IConvertible.ToString(IFormatProvider provider)
		{
			return Convert.ToString(_invoke0());
		}

        object IConvertible.ToType(Type conversionType, IFormatProvider provider)
		{
			// ChangeType is called without the provider, so the current culture applies.
			return Convert.ChangeType(_invoke0(), conversionType);
		}

        ushort IConvertible.ToUInt16(IFormatProvider provider)
		{
			return Convert.ToUInt16(_invoke0());
		}

        uint IConvertible.ToUInt32(IFormatProvider provider)
		{
			return Convert.ToUInt32(_invoke0());
		}

        ulong IConvertible.ToUInt64(IFormatProvider provider)
		{
			return Convert.ToUInt64(_invoke0());
		}

		#endregion

		#region Object Overrides

		/// <summary>
		/// Tries the delegates in order and uses index 0 for indexed ones; when only _invoke2 is
		/// set, this returns _invoke2(0, 0).ToString(). _invoke4 is never tried, and with none set
		/// the type name is returned.
		/// </summary>
		public override string ToString()
		{
            if (_invoke0 != null)
                return _invoke0().ToString();
            if (_invoke1 != null)
                return _invoke1(0).ToString();
            if (_invoke2 != null)
                return _invoke2(0, 0).ToString();
            if (_invoke3 != null)
                return _invoke3(0, 0, 0).ToString();
            return base.ToString();
		}

		#endregion

        #region IArray Members
        /// <summary>
        /// Setters are empty, so any write through IArray is discarded.
        /// </summary>
        object IArray.this[int index] { get { return _invoke1(index); } set { }  }

        object IArray.this[int index1, int index2] {
            get { return _invoke2(index1, index2); } 
            set { } }

        object IArray.this[int index1, int index2, int index3] {
            get { return _invoke3(index1, index2, index3); }
            set { }
        }

        object IArray.this[int index1, int index2, int index3, int index4] {
            get { return _invoke4(index1, index2, index3, index4); } 
            set { } }

        /// <summary>
        /// Always reports a single dimension, whose size is the current _getCount result.
        /// </summary>
        public int[] GetCount()
        {
            return new int[] { _getCount() };
        }

        public void SetCount(int[] values)
        {
        }

        /// <summary>
        /// Picks the accessor by the number of indices; any other count, including zero, returns a
        /// boxed 0d. throwExceptions does not change the behaviour.
        /// </summary>
        public object GetValue(int[] indexes, bool throwExceptions)
        {
            switch (indexes.Length)
            {
                case 1:
                    return _invoke1(indexes[0]);
                case 2:
                    return _invoke2(indexes[0], indexes[1]);
                case 3:
                    return _invoke3(indexes[0], indexes[1], indexes[2]);
                case 4:
                    return _invoke4(indexes[0], indexes[1], indexes[2], indexes[3]);
            }
            return 0d;
        }

        public object GetValueByRealIndex(int index)
        {
            return _invoke1(index);
        }

        public void SetValue(int[] indexes, object value, bool throwExceptions)
        {
        }

        public object[] GetVector()
        {
            // Copies every element by calling _invoke1 once per index from 0 to _getCount() - 1.
            int count = _getCount();
            object[] ret = new object[count];
            for (int i = 0; i < count; i++)
                ret[i] = _invoke1(i);
            return ret;
        }

        public double[] GetVector(int startIndex)
        {
            int count = _getCount();
            double[] ret = new double[count];
            for (int i = 0; i < count; i++)
                ret[i] = Convert.ToDouble(_invoke1(i));
            return ret;
        }

        public object[][] GetMatrix()
        {
            // Always an empty matrix, whatever the data.
            return new object[0][];
        }

        public bool Resize(int dimension, int new_size)
        {
            return false;
        }

        public ScriptDataTypes DataType
        {
            // Reports Double regardless of T.
            get { return ScriptDataTypes.Double; }
        }

        public int Length
        {
            get { return _getCount(); }
        }

        /// <summary>
        /// Add, Insert and Resize all report false, since the length comes only from _getCount.
        /// </summary>
        public bool Add(int count)
        {
            return false;
        }

        public bool Insert(int count)
        {
            return false;
        }

        public ArrayList GetArrayList()
        {
            int count = _getCount();
            ArrayList ret = new ArrayList(count);
            for (int i = 0; i < count; i++)
                ret.Add(_invoke1(i));
            return ret;
        }

        /// <summary>
        /// Binary search over indices start to start + count - 1 of ascending data; the unboxing
        /// cast requires elements boxed as double. For 1, 3, 5 with value 3: mid 1 matches and
        /// returns 1. With value 4: mid 1 holds 3, so min becomes 2, the loop ends, and it returns
        /// 2.
        /// </summary>
        public int BSearchAsc(double value, int start, int count)
        {
            int min = start;
            int max = count + start - 1;
            while(min < max)
            {
                int mid = (min + max) / 2;
                double val = (double)((IArray) this)[mid];
                if(value < val)
                    max = mid - 1;
                else if(value > val)
                    min = mid + 1;
                else
                    return mid;
            }
            return min;
        }

        /// <summary>
        /// Mirror of BSearchAsc for descending data: a larger value moves max down. For 5, 3, 1
        /// with value 3, mid 1 matches and returns 1.
        /// </summary>
        public int BSearchDesc(double value, int start, int count)
        {
            int min = start;
            int max = count + start - 1;
            while(min < max)
            {
                int mid = (min + max) / 2;
                double val = (double)((IArray) this)[mid];
                if(value < val)
                    min = mid + 1;
                else if(value > val)
                    max = mid - 1;
                else
                    return mid;
            }
            return min;
        }

        #endregion

        #region IArrayReferenced Members
        /// <summary>
        /// These flags are fixed; their setters ignore the value.
        /// </summary>
        public bool IsRateArray { get { return false; } set { } } //read only
        public bool Reversing { get { return true; } set { } }
        public bool IsTimeSerie { get { return true; } set { } }
        /// <summary>
        /// Sorting requests are accepted and do nothing.
        /// </summary>
        public void SortAsc(int finish, int start) { }
        public void SortDesc(int finish, int start) { }

        /// <summary>
        /// Scans start up to end - 1 and returns the first index holding the largest value; for 2,
        /// 7, 7 with start 0 and end 3, the result is 1. The element at start is read before the
        /// loop, so start must be a valid index, and when end &lt;= start + 1 the result is start.
        /// </summary>
        public int ArrayMaximum(int start, int end)
        {
            int index = start;
            double max = (double) ((IArray) this)[start];
            for(int i = start + 1; i < end; i++)
            {
                double val = (double) ((IArray) this)[i];
                if (val > max)
                {
                    max = val;
                    index = i;
                }
            }
            return index;
        }

        /// <summary>
        /// Same scan as ArrayMaximum with the comparison reversed: it returns the first index of
        /// the smallest value, and ties keep the earlier index.
        /// </summary>
        public int ArrayMinimum(int start, int end)
        {
            int index = start;
            double min = (double)((IArray)this)[start];
            for (int i = start + 1; i < end; i++)
            {
                double val = (double)((IArray)this)[i];
                if (val < min)
                {
                    min = val;
                    index = i;
                }
            }
            return index;
        }
        #endregion
    }

}
