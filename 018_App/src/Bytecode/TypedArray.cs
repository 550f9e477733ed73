/*
 * Generic face of ScriptArray: it implements IArray<T> explicitly for one to four indices. Reads
 * cast the stored object to T, and writes store values through the base indexers. A stored value
 * that is not a T makes the cast throw on read.
 */
using Runtime.Script;
using Runtime.Shared;
using Runtime.Shared.Interfaces;

namespace Bytecode
{
	internal class TypedArray<T> : Bytecode.ScriptArray, Runtime.Script.IArray<T>, Runtime.Script.IArray, Runtime.Shared.Interfaces.IArrayReferenced
	{
		/// <summary>
		/// These indexers are explicit, so only an IArray&lt;T&gt; reference reaches them; code
		/// using ScriptArray directly still gets object values.
		/// </summary>
		T Runtime.Script.IArray<T>.this[int index]
		{
			get
			{
				return (T)base[index];
			}
			set
			{
				base[index] = value;
			}
		}

		T Runtime.Script.IArray<T>.this[int index1, int index2]
		{
			get
			{
				return (T)this[index1, index2];
			}
			set
			{
				this[index1, index2] = value;
			}
		}

		T Runtime.Script.IArray<T>.this[int index1, int index2, int index3]
		{
			get
			{
				return (T)this[index1, index2, index3];
			}
			set
			{
				this[index1, index2, index3] = value;
			}
		}

		T Runtime.Script.IArray<T>.this[int index1, int index2, int index3, int index4]
		{
			get
			{
				return (T)this[index1, index2, index3, index4];
			}
			set
			{
				this[index1, index2, index3, index4] = value;
			}
		}

		internal TypedArray(ScriptDataTypes dataType, int[] sizes)
			: base(dataType, sizes)
		{
		}
	}
}
