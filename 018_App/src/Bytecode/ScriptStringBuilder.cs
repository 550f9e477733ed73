/*
 * Wraps a StringBuilder to give scripts a mutable string with indexing, chained edits and
 * searching. Every editing method changes the one wrapped builder in place and returns the same
 * instance, so calls can be chained. The static Concatenate overloads also change the
 * ScriptStringBuilder passed in instead of building a new one. EndsWith and IndexOf are
 * hand-written ordinal character comparisons over the builder's current text.
 */
using System;
using System.Text;

namespace Bytecode
{
	public class ScriptStringBuilder
	{
		private StringBuilder builder;

		public int Length
		{
			get
			{
				return builder.Length;
			}
		}

		[System.Runtime.CompilerServices.IndexerName("Chars")]
		public char this[int index]
		{
			get
			{
				return builder[index];
			}
			set
			{
				builder[index] = value;
			}
		}

		public ScriptStringBuilder()
		{
			builder = new StringBuilder();
		}

		public ScriptStringBuilder(string str)
			: this()
		{
			builder = builder.Append(str);
		}

		public ScriptStringBuilder Insert(int index, string value)
		{
			builder = builder.Insert(index, value);
			return this;
		}

		/// <summary>
		/// Removes from startIndex to the end; for example, "abcdef" with 3 leaves "abc".
		/// </summary>
		public ScriptStringBuilder Remove(int startIndex)
		{
			builder = builder.Remove(startIndex, builder.Length - startIndex);
			return this;
		}

		public ScriptStringBuilder Remove(int startIndex, int length)
		{
			builder = builder.Remove(startIndex, length);
			return this;
		}

		public ScriptStringBuilder Replace(char oldChar, char newChar)
		{
			builder = builder.Replace(oldChar, newChar);
			return this;
		}

		public ScriptStringBuilder Replace(string oldString, string newString)
		{
			builder = builder.Replace(oldString, newString);
			return this;
		}

		public override string ToString()
		{
			return builder.ToString();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public static ScriptStringBuilder Concatenate(ScriptStringBuilder sb, string str)
		{
			sb.builder = sb.builder.Append(str);
			return sb;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public static ScriptStringBuilder Concatenate(string str, ScriptStringBuilder sb)
		{
			// Prepends str by inserting it at position 0 of the existing builder.
			sb.builder = sb.builder.Insert(0, str);
			return sb;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public static ScriptStringBuilder FromString(string str)
		{
			return new ScriptStringBuilder(str);
		}

		public string Substring(int startIndex, int length)
		{
			// Copies exactly length characters starting at startIndex; a range past Length makes
			// StringBuilder.CopyTo throw.
			char[] array = new char[length];
			builder.CopyTo(startIndex, array, 0, length);
			return new string(array);
		}

		public bool EndsWith(string str)
		{
			// num is the position where str would have to start for it to end the text; a negative
			// value means str is longer than the text.
			int num = builder.Length - str.Length;
			if (num < 0)
			{
				return false;
			}
			for (int i = 0; i < str.Length; i++)
			{
				if (builder[i + num] != str[i])
				{
					return false;
				}
			}
			return true;
		}

		public int IndexOf(string str)
		{
			return IndexOf(str, 0);
		}

		/// <summary>
		/// Tries each start position from startIndex up to Length minus str.Length, comparing
		/// characters from the end of str backwards, and returns the first full match. For example,
		/// "abcabc" with "ca" fails at 0 and 1 and matches at 2. For an empty str, the inner loop
		/// ends at once and startIndex is returned.
		/// </summary>
		public int IndexOf(string str, int startIndex)
		{
			int num = startIndex;
			int length = str.Length;
			int num2 = builder.Length - length;
			while (num <= num2)
			{
				int num3 = length - 1;
				while (num3 >= 0 && str[num3] == builder[num + num3])
				{
					num3--;
				}
				if (num3 < 0)
				{
					return num;
				}
				num++;
			}
			return -1;
		}

		public ScriptStringBuilder Append(string value)
		{
			builder.Append(value);
			return this;
		}

		public ScriptStringBuilder Append(int value)
		{
			builder.Append(value);
			return this;
		}

		public ScriptStringBuilder Append(object value)
		{
			builder.Append(value);
			return this;
		}
	}
}
