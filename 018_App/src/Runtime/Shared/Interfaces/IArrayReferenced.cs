/*
 * A contract for script arrays of one or more dimensions. Sizes are given as one int per
 * dimension, and elements are read by index arrays or by a flat real index. It also covers
 * resizing, insertion, binary search, sorting and min/max scans, plus flags for rate, reversed and
 * time-series use.
 */
using System.Runtime.CompilerServices;

namespace Runtime.Shared.Interfaces
{
   using Runtime.Shared;
   using System.Collections;
   using System.Reflection;
   

   [Obfuscation(ApplyToMembers=true, Exclude=true)]
   public interface IArrayReferenced
   {
      int[] GetCount();
      void SetCount(int[] values);
      object GetValue(int[] indexes, bool throwExceptions);
      void SetValue(int[] indexes, object value, bool throwExceptions);
      object GetValueByRealIndex(int index);
      object[] GetVector();
      double[] GetVector(int startIndex);
      object[][] GetMatrix();
      bool Resize(int dimension, int new_size);
      ScriptDataTypes DataType { get; }
      int Length { get; }
      bool Add(int count);
      bool Insert(int count);
      ArrayList GetArrayList();
      int BSearchAsc(double value, int start, int count);
      int BSearchDesc(double value, int start, int count);
      bool IsRateArray { get; set; }
      bool Reversing { get; set; }
      bool IsTimeSerie { get; set; }
      /// <summary>
      /// Both sort methods take finish before start, the reverse of the (start, end) order that
      /// ArrayMaximum and ArrayMinimum use.
      /// </summary>
      void SortAsc(int finish, int start);
      void SortDesc(int finish, int start);
      int ArrayMaximum(int start, int end);
      int ArrayMinimum(int start, int end);
   }
}
