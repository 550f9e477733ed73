/*
 * Array-backed object stack in which topIndex is -1 when empty. Push doubles the array when it is
 * full. Pop and Peek do no bounds check, and Release drops several items at once after checking
 * for underflow.
 */
namespace Bytecode
{
	internal class ValueStack : DateEncoding.IIndexedStack
	{
		internal const int DefaultCapacity = 500;

		private object[] items = new object[500];

		protected int capacity = 500;

		protected internal int topIndex = -1;

		public int TopIndex
		{
			get
			{
				return topIndex;
			}
		}

		public int Capacity
		{
			get
			{
				return capacity;
			}
		}

		public int Count
		{
			get
			{
				return topIndex + 1;
			}
		}

		[System.Runtime.CompilerServices.IndexerName("Items")]
		public object this[int index]
		{
			get
			{
				return items[index];
			}
			set
			{
				items[index] = value;
			}
		}

		private void Grow(int addedLength)
		{
			capacity += addedLength;
			object[] array = new object[capacity];
			// Old slots are cleared after copying, which drops the references held by the
			// discarded array.
			for (int i = 0; i < items.Length; i++)
			{
				array[i] = items[i];
				items[i] = null;
			}
			items = array;
		}

		public void Reset()
		{
			// Only the index moves; earlier entries keep their references until they are
			// overwritten.
			topIndex = -1;
		}

		public void Push(object what)
		{
			// For example, the 501st push reaches index 500, which equals capacity, and grows the
			// array to 1000.
			if ((topIndex = topIndex + 1) == capacity)
			{
				Grow(items.Length);
			}
			items[topIndex] = what;
		}

		public object Pop()
		{
			return items[topIndex--];
		}

		internal object Peek()
		{
			return items[topIndex];
		}

		internal void Release(int size)
		{
			// Allowed while at least an empty stack remains: with topIndex 2, size can be up to 3.
			// The released slots are not cleared.
			if (topIndex - size >= -1)
			{
				topIndex -= size;
				return;
			}
			throw new Bytecode.ScriptException(Bytecode.ExceptionKind.StackUnderflow, "Script Runtime reports: Runtime tries to release more objects from stack than it's current size! ");
		}
	}
}
