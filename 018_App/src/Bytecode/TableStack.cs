/*
 * Keeps a stack of Hashtables used as variable scopes on top of the inherited value stack.
 * PushTable and PopTable move the same inherited topIndex and capacity as Push and Pop, so table
 * positions and value positions share one index. All variable operations act only on the table at
 * topIndex.
 */
using System.Collections;
using System.Collections.Generic;

namespace Bytecode
{
	internal class TableStack : Bytecode.ValueStack
	{
		private const int InitialCapacity = 20;

		/// <summary>
		/// Positions that have not been pushed yet hold null; GrowTables adds these placeholders so
		/// that list indexing works before assignment.
		/// </summary>
		private List<System.Collections.Hashtable> tables;

		[System.Runtime.CompilerServices.IndexerName("Tables")]
		public System.Collections.Hashtable this[int index]
		{
			get
			{
				return tables[index];
			}
			set
			{
				tables[index] = value;
			}
		}

		internal TableStack()
		{
			tables = new List<System.Collections.Hashtable>(20);
			capacity = 0;
			GrowTables(20);
		}

		private void GrowTables(int addedLength)
		{
			int num = capacity;
			capacity += addedLength;
			while (num < capacity)
			{
				tables.Add(null);
				num++;
			}
		}

		public void PushTable(System.Collections.Hashtable what)
		{
			// When the index reaches capacity, capacity doubles, for example from 20 to 40.
			if ((topIndex = topIndex + 1) == capacity)
			{
				GrowTables(capacity);
			}
			tables[topIndex] = what;
		}

		public System.Collections.Hashtable PopTable()
		{
			return tables[topIndex--];
		}

		internal System.Collections.Hashtable PeekTable()
		{
			return tables[topIndex];
		}

		internal object GetVariable(object key)
		{
			// Returns null both for an empty stack and for a key the top table lacks, so the two
			// cases cannot be told apart.
			if (topIndex <= -1)
			{
				return null;
			}
			return tables[topIndex][key];
		}

		internal void SetVariable(object key, object value)
		{
			// This assumes a table has been pushed; with topIndex at -1, the List indexer throws.
			tables[topIndex][key] = value;
		}

		internal bool HasVariable(object key)
		{
			return topIndex > -1 && tables[topIndex].ContainsKey(key);
		}

		internal void DeclareVariable(object key, Runtime.Shared.ScriptDataTypes dataType, object initValue, int[] sizes)
		{
			System.Collections.Hashtable hashtable = tables[topIndex];
			// With no sizes, the variable is a scalar holding initValue. A first size of -1 builds
			// the array from its rank alone; otherwise the given sizes fix its shape. Declaring
			// the same key again overwrites the old value.
			if (sizes == null)
			{
				hashtable[key] = initValue;
				return;
			}
			if (sizes[0] == -1)
			{
				hashtable[key] = new Bytecode.ScriptArray(dataType, sizes.Length);
			}
			else
			{
				hashtable[key] = new Bytecode.ScriptArray(dataType, sizes);
			}
		}
	}
}
