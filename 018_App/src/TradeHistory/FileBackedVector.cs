/*
 * Keeps a vector of doubles in a temporary file, with one slice of up to 10000 values loaded in
 * items. Add appends to the slice that holds the end and writes a full slice out before starting
 * the next. The indexer finds the slice for an index. When that slice is not loaded, it saves the
 * current one if it changed and then loads the other.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Collections;
using com.TalnoNor.Trading.util;
using System.IO;
using System.CodeDom.Compiler;


namespace TradeHistory
{
	public class FileBackedVector : VectorBase
	{
		private FileStream fs;
		private const int MaxSize = 10000;
		/// <summary>
		/// position is the byte offset of the loaded slice and pretendantSliceSize its first
		/// element index, at eight bytes per double; realSize counts stored elements.
		/// </summary>
		private long position;
		private int pretendantSliceSize;
		private int realSize;
		private bool wasChanges;

		/// <summary>
		/// Writes only if the slice changed since Load, as eight BitConverter bytes per double;
		/// errors are logged and give false.
		/// </summary>
		private bool Save()
		{
			try
			{
				if (!wasChanges)
					return false;

				byte[] data = new byte[items.Count * sizeof(double)];

				int counter = 0;
				for (int i=0; i<items.Count; i++)
				{
					byte[] doubleBytres = BitConverter.GetBytes((double)items[i]);
					for (int j=0; j<doubleBytres.Length; j++)
						data[counter++] = doubleBytres[j];
				}
				if (fs.Position != position)
					fs.Seek(position, SeekOrigin.Begin);

				fs.Write(data, 0, data.Length);

				return true;
			}
			catch (Exception ex)
			{
				Utils.LogException(ex);
				return false;
			}
		}

		private bool Load()
		{
			try
			{
				if (fs.Position != position)
					fs.Seek(position, SeekOrigin.Begin);

				// Reads up to MaxSize doubles; e.g. a 200000-byte file at position 160000 gives
				// 5000, and at the end of the file none.
				byte[] data = new byte[Math.Min((fs.Length - position)/sizeof(double), MaxSize)*sizeof(double)];
				fs.Read(data, 0, data.Length);

				int i=0;
				items.Clear();
				for (; i<data.Length; i+=sizeof(double))
					items.Add(BitConverter.ToDouble(data, i));
				wasChanges = false;

				return true;
			}
			catch (Exception ex)
			{
				Utils.LogException(ex);
				return false;
			}
		}

		public FileBackedVector() : this(0) { }
		public FileBackedVector(int count):base(count)
		{
			string fileName = new TempFileCollection().BasePath + GetHashCode().ToString() + ".tmp";
			fs = new FileStream(fileName, FileMode.Create, FileAccess.ReadWrite);
		}

		/// <summary>
		/// Skipped leading elements are not stored, but they add to Length, shift every index and
		/// read as 0.
		/// </summary>
		int skippedCount;
		internal int SkippedCount { get { return skippedCount; } set { skippedCount = value; } }
		public override void Add(double value)
		{
			lock (items)
			{
				// A loaded slice that starts more than 10000 elements before the end is swapped
				// for the slice holding the end; e.g. realSize 25000 loads start 20000 with 5000
				// values.
				if (pretendantSliceSize < realSize-10000)
				{
					Save();
					pretendantSliceSize = realSize/10000*10000;
					position = pretendantSliceSize*sizeof(double);
					Load();
				}

				if (items.Count < MaxSize)
				{
					base.Add(value);
					wasChanges = true;
				}
				else
				{
					// The slice is full: it is written and the next slice starts right after it in
					// the file, holding only this value.
					Save();
					position = position + items.Count*sizeof(double);
					pretendantSliceSize += items.Count;
					items.Clear();
					items.Add(value);
					wasChanges = true;
				}
				realSize++;
			}
		}

		public override void Clear()
		{
			try{
				lock (items)
				{
					fs.Close();
					fs = new FileStream(fs.Name, FileMode.Create, FileAccess.ReadWrite);
					position = 0;
					pretendantSliceSize = 0;
					realSize = 0;
					SkippedCount = 0;
					wasChanges = false;
				}
			}
			catch (Exception ex)
			{
				Utils.LogException(ex);
			}
			base.Clear ();
		}

		public override int Length 
		{ 
			get {return realSize+SkippedCount;}
			set{
					Clear ();
					// Sizes the file that Clear has just emptied to the count, so the new
					// elements read as zeros.
					fs.SetLength((long)value*sizeof(double));
					realSize = value;
					Load();
			}
		}

		public override double this[int index]
		{
			get 
			{ 
				// E.g. index 23456, with no offset or skip, lies in the slice starting at 20000,
				// loaded from byte 160000, as item 3456.
				index = index - offset - SkippedCount;
				if (index < 0 || index >= realSize)
					return 0f;

				lock (items)
				{
					if (index >= pretendantSliceSize && index < pretendantSliceSize+10000)
						return (double)items[index-pretendantSliceSize];
					else
					{
						Save();
						pretendantSliceSize = index/10000*10000;
						position = pretendantSliceSize*sizeof(double);
						Load();

						return (double)items[index-pretendantSliceSize];
					}
				}
			}
			set 
			{ 
				index = index-offset-SkippedCount;
				if (index < 0 || index >= realSize)
					return;

				lock (items)
				{
					if (index >= pretendantSliceSize && index < pretendantSliceSize+10000)
					{
						items[index-pretendantSliceSize] = value;
						wasChanges = true;
					}
					else
					{
						Save();
						pretendantSliceSize = index/10000*10000;
						position = pretendantSliceSize*sizeof(double);
						Load();

						items[index-pretendantSliceSize] = value;
						wasChanges = true;
					}
				}
			}
		}

		/// <summary>
		/// Deletes the temporary file and ignores errors; the finalizer also calls this, and the
		/// null check skips the file on a second run.
		/// </summary>
		public override void Dispose()
		{
			try
			{
				if (fs != null)
				{
					fs.Close();
					fs.Dispose();
					File.Delete(fs.Name);
					fs = null;
				}
			}
			catch (Exception)
			{}

			base.Dispose ();
		}

		~FileBackedVector()
		{
			Dispose();
		}
	}

	/// ArrayList view of a file-backed vector with double values (for optimization)
	public class FileBackedList : ArrayList, IDisposable
	{
		private FileBackedVector data;

		/// <summary>
		/// Indexing goes to the vector, and Count and Capacity come from its Length; Add, AddRange,
		/// Clear and Sort do nothing.
		/// </summary>
		public FileBackedList(FileBackedVector vectorFile):base(0) { data = vectorFile; }

		public override object this[int index]
		{
			get { return data[index]; }
			set { data[index]=(double)value; }
		}

		public override int Count{ get { return data.Length; }}

		public override void Sort() { }
    
		public void Dispose()
		{
			data=null;
		}

		public override int Add(object value) {return 0;  }
		public override void AddRange(ICollection c) { }
		public override int Capacity { get { return data.Length;} set {} }
		public override void Clear() { }
	}
}
