/*
 * Static helpers for the bytecode runtime: zip and secure-file wrappers, culture-independent
 * number and date parsing, XML node creation from one shared factory document, saving and loading
 * compiled units through the host store, mapping of type names to CLR types and ScriptDataTypes,
 * and display formatting of runtime values. The static constructor prepares a shared Random, a
 * number format with a '.' decimal separator and no grouping, and a flag that controls comma
 * rewriting in ParseDouble. Nodes made by CreateElement and CreateAttribute belong to the factory
 * document, so they must be imported before they are inserted into another XmlDocument.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Xml;
using Scripting2;
using App.Security;
using ProjectModel;
using Runtime.Script;
using Runtime.Shared;
using Runtime.Shared.Interfaces;

namespace Bytecode
{
	public sealed class ScriptUtilities
	{
		public const string InstrumentTypeName = "TradeApi.Instruments.Instrument";

		public const string AccountTypeName = "TradeApi.Trading.Account";

		private static XmlDocument xmlFactory = new XmlDocument();

		/// <summary>
		/// True when the current culture's group separator is not a comma; ParseDouble then reads
		/// commas as decimal points.
		/// </summary>
		private static bool replaceComma;

		private static NumberFormatInfo numberFormat = new NumberFormatInfo();

		private static Random random;

		private static string defaultPassword;

		public static Random SharedRandom
		{
			get
			{
				return random;
			}
		}

		public static string DefaultPassword
		{
			get
			{
				return defaultPassword;
			}
			set
			{
				defaultPassword = value;
			}
		}

		static ScriptUtilities()
		{
			ScriptUtilities.random = new Random();
			ScriptUtilities.numberFormat.NumberDecimalSeparator = ".";
			ScriptUtilities.numberFormat.NumberGroupSeparator = "";
			// This is read once, when the type is first used; later changes to the thread culture
			// do not update it.
			ScriptUtilities.replaceComma = NumberFormatInfo.CurrentInfo.NumberGroupSeparator != ",";
		}

		/// <summary>
		/// Any failure, including a missing source or a locked target, is turned into false, and
		/// the exception is discarded.
		/// </summary>
		public static bool ZipDirectory(string zipName, string sourceDir, string filter)
		{
			try
			{
				new Utilities.ZipArchiver().Compress(zipName, sourceDir, false, filter);
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}

		public static bool UnzipFile(string zipName, string outDir)
		{
			try
			{
				new Utilities.ZipArchiver().Extract(zipName, outDir, null);
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}

		public static XmlDocument LoadXmlFile(string fileName)
		{
			return LoadXmlFile(fileName, null);
		}

		public static XmlDocument LoadXmlFile(string fileName, string password)
		{
			XmlDocument result = new XmlDocument();
			Utilities.SecureFileStore store = new Utilities.SecureFileStore();
			// A null password leaves the store's own default password in place.
			if (password != null)
			{
				store.Password = password;
			}
			store.Read(fileName, ref result);
			return result;
		}

		public static string ReadFileText(string fileName)
		{
			Utilities.SecureFileStore store = new Utilities.SecureFileStore();
			return store.Read(fileName);
		}

		public static byte[] ReadFileBytes(string fileName)
		{
			Utilities.SecureFileStore store = new Utilities.SecureFileStore();
			return store.ReadBytes(fileName);
		}

		public static byte[] ReadFileBlocks(string fileName, int blocksCount, out long size)
		{
			return new Utilities.SecureFileStore().ReadBlocks(fileName, blocksCount, out size);
		}

		public static void WriteFileBytes(string fileName, byte[] bytes)
		{
			new Utilities.SecureFileStore
			{
				Password = ""
			}.WriteBytes(fileName, bytes);
		}

		public static double ParseDouble(string value)
		{
			return ParseDouble(value, false);
		}

		public static double ParseDouble(string value, bool fromServer)
		{
			// Commas become dots when the culture does not group with commas, or when the text
			// comes from the server; for example, "1,5" becomes "1.5" and parses as 1.5.
			if (ScriptUtilities.replaceComma || fromServer)
			{
				value = value.Replace(",", ".");
			}
			value = value.Replace("\u00A0", "");
			if (double.TryParse(value, NumberStyles.Any, ScriptUtilities.numberFormat, out var result))
			{
				return result;
			}
			// Fallback for repeated dots: the text is scanned from right to left, the last '.' is
			// kept and earlier dots found during the scan are deleted. For example, "1.234.5"
			// becomes "1234.5".
			bool flag = false;
			int i = 0;
			for (int length = value.Length; i < length; i++)
			{
				int num = value.Length - 1 - i;
				if (num < 0)
				{
					break;
				}
				if (value[num] == '.')
				{
					if (flag)
					{
						value = value.Remove(num, 1);
						continue;
					}
					flag = true;
				}
			}
			if (double.TryParse(value, NumberStyles.Any, ScriptUtilities.numberFormat, out result))
			{
				return result;
			}
			// NaN means that both parse attempts failed; this method does not throw on text it
			// cannot parse.
			return double.NaN;
		}

		internal static void AppendCaseNodes(XmlNode xml, Hashtable caseTable)
		{
			// Each case key is serialised with ToXml and given a "jmp" attribute holding its table
			// value. Hashtable key order is unspecified, so the order of the child nodes is not
			// stable.
			foreach (CaseDescriptor key in caseTable.Keys)
			{
				XmlNode xmlNode = key.ToXml();
				xmlNode.Attributes.Append(ScriptUtilities.CreateAttribute("jmp", caseTable[key]));
				xml.AppendChild(xmlNode);
			}
		}

		internal static Hashtable CaseTableFromXml(XmlNode xml)
		{
			return null;
		}

		public static XmlAttribute CreateAttribute(string name, object value)
		{
			XmlAttribute xmlAttribute = ScriptUtilities.xmlFactory.CreateAttribute(name);
			// A null value throws NullReferenceException here.
			xmlAttribute.Value = value.ToString();
			return xmlAttribute;
		}

		public static XmlElement CreateElement(string name)
		{
			return ScriptUtilities.xmlFactory.CreateElement(name);
		}

		public static XmlElement CreateElement(string name, object innerText)
		{
			XmlElement xmlElement = ScriptUtilities.xmlFactory.CreateElement(name);
			xmlElement.InnerText = innerText.ToString();
			return xmlElement;
		}

		public static XmlNode ImportNode(XmlNode xmlNode)
		{
			return ScriptUtilities.xmlFactory.ImportNode(xmlNode, deep: true);
		}

		/// <summary>
		/// Searches only direct children and compares names exactly and case-sensitively; it
		/// returns null when no child matches.
		/// </summary>
		public static XmlNode FindChildNode(XmlNode parentNode, string name)
		{
			for (int i = 0; i < parentNode.ChildNodes.Count; i++)
			{
				if (parentNode.ChildNodes[i].Name == name)
				{
					return parentNode.ChildNodes[i];
				}
			}
			return null;
		}

		/// <summary>
		/// Wraps the compiled unit's node, deep-imported, in a &lt;compilation&gt; root and makes
		/// sure the directory of xmlFileName exists. It then has the host store write the document
		/// to fileName. On failure, errorMsg holds the exception message, and the returned document
		/// may be null or only partly built.
		/// </summary>
		public static XmlDocument SaveCompiledUnit(string fileName, string xmlFileName, CompiledUnit compiledUnit, string cryptoMethod, out string errorMsg)
		{
			XmlDocument xmlDocument = null;
			errorMsg = null;
			try
			{
				xmlDocument = new XmlDocument();
				xmlDocument.LoadXml("<?xml version=\"1.0\" encoding=\"utf-8\" ?><!-- Automation Implementation System --><!-- Intermediate code --> <compilation version=\"1.0\" />");
				xmlDocument.GetElementsByTagName("compilation")[0].AppendChild(xmlDocument.ImportNode(compiledUnit.GetXmlNode(), deep: true));
				string directoryName = Path.GetDirectoryName(xmlFileName);
				if (!Directory.Exists(directoryName))
				{
					Directory.CreateDirectory(directoryName);
				}
				((IXmlStore)SaltedHashCodec.Host).SaveXmlDocument(fileName, xmlDocument, cryptoMethod);
				return xmlDocument;
			}
			catch (Exception ex)
			{
				errorMsg = ex.Message;
				return xmlDocument;
			}
		}

		/// <summary>
		/// Returns 0 when the host store produced a document and 1 when it returned null; xmlDoc is
		/// overwritten in both cases.
		/// </summary>
		public static int LoadXmlDocument(string fileName, ref XmlDocument xmlDoc)
		{
			xmlDoc = ((IXmlStore)SaltedHashCodec.Host).LoadXmlDocument(fileName);
			if (xmlDoc != null)
			{
				return 0;
			}
			return 1;
		}

		/// <summary>
		/// Fills 16 bytes by cycling through the password and keeping only the low byte of each
		/// character. For example, "abc" yields a,b,c,a,b,c… Characters past the sixteenth are
		/// ignored.
		/// </summary>
		internal static Guid PasswordToGuid(string password)
		{
			byte[] array = new byte[16];
			int num = 0;
			for (int i = 0; i < 16; i++)
			{
				array[i] = (byte)password[num];
				num = ((num >= password.Length - 1) ? 0 : (num + 1));
			}
			return new Guid(BitConverter.ToInt32(array, 0), BitConverter.ToInt16(array, 4), BitConverter.ToInt16(array, 6), array[8], array[9], array[10], array[11], array[12], array[13], array[14], array[15]);
		}

		/// <summary>
		/// Drops everything up to and including the first dot, then up to and including the next
		/// dot; if there is no second dot, the result is empty. Next, "refN." markers for N from 0
		/// to 4 become just the digit, and the rest is split on dots. For example, "A.B.x.ref1.y"
		/// gives "x.ref1.y", then "x.1y", then ["x","1y"].
		/// </summary>
		internal static string[] SplitFunctionName(string fullFuncName)
		{
			string text = fullFuncName.Remove(0, fullFuncName.IndexOf(".") + 1);
			int num = text.IndexOf(".") + 1;
			if (num == 0)
			{
				return new string[0];
			}
			text = text.Remove(0, num);
			for (int i = 0; i <= 4; i++)
			{
				text = text.Replace("ref" + i + ".", i.ToString());
			}
			return text.Split(new char[1]
			{
				'.'
			}, StringSplitOptions.RemoveEmptyEntries);
		}

		/// <summary>
		/// An optional leading digit gives the array rank, and datasize selects a narrower width.
		/// For example, "2double" gives "System.Double[][]", which becomes "System.Double[,]", a
		/// 2-D array type. The int type maps to byte with "1", ushort with "2U" and uint with "4U";
		/// double maps to float with "4". Unknown names give null.
		/// </summary>
		public static Type ParseTypeName(string type, string datasize)
		{
			if (type.Length < 1)
			{
				return null;
			}
			char c = type[0];
			int num = 0;
			if (char.IsDigit(c))
			{
				type = type.Substring(1);
				num = int.Parse(c.ToString());
			}
			Type type2;
			switch (type.ToLower(CultureInfo.InvariantCulture))
			{
			case "int":
				type2 = ((!(datasize == "1")) ? ((!(datasize == "2U")) ? ((!(datasize == "4U")) ? typeof(int) : typeof(uint)) : typeof(ushort)) : typeof(byte));
				break;
			case "double":
				type2 = ((!(datasize == "4")) ? typeof(double) : typeof(float));
				break;
			case "string":
				type2 = typeof(string);
				break;
			case "boolean":
			case "bool":
				type2 = typeof(bool);
				break;
			case "color":
			case "datetime":
				// Both color and datetime are carried as long values.
				type2 = typeof(long);
				break;
			case "char":
				type2 = typeof(char);
				break;
			case "void":
				type2 = typeof(void);
				break;
			default:
				return null;
			}
			string text = type2.ToString();
			int i = 0;
			for (; i < num; i++)
			{
				text += "[]";
			}
			text = text.Replace("][", ",");
			return Type.GetType(text);
		}

		public static Type ParseTypeName(string type)
		{
			return ScriptUtilities.ParseTypeName(type, "");
		}

		public static ScriptDataTypes GetScriptDataType(Type type)
		{
			// The checks run in order. Arrays of a type and by-ref types (names ending in "&") map
			// to the same kind as the element, enums count as Int, and long, long[] and Color all
			// map to Color. Anything left unmatched becomes Void.
			if (type == typeof(int) || type == typeof(int[]) || type.Name == "Int32&" || type.IsEnum)
			{
				return ScriptDataTypes.Int;
			}
			if (type == typeof(double) || type == typeof(double[]) || type.Name == "Double&")
			{
				return ScriptDataTypes.Double;
			}
			if (type == typeof(string) || type == typeof(string[]) || type.Name == "String&")
			{
				return ScriptDataTypes.String;
			}
			if (type == typeof(bool) || type == typeof(bool[]) || type.Name == "Boolean&")
			{
				return ScriptDataTypes.Boolean;
			}
			if (type == typeof(char) || type == typeof(char[]) || type.Name == "Char&")
			{
				return ScriptDataTypes.Char;
			}
			if (type == typeof(long) || type == typeof(long[]) || type.Name == "Int64&" || type == typeof(Color))
			{
				return ScriptDataTypes.Color;
			}
			if (type.FullName == "TradeApi.Instruments.Instrument")
			{
				return ScriptDataTypes.ScriptInstrument;
			}
			if (type.FullName == "TradeApi.Trading.Account")
			{
				return ScriptDataTypes.ScriptAccount;
			}
			if (type == typeof(DateTime) || type == typeof(DateTime[]) || type.Name == "DateTime&")
			{
				return ScriptDataTypes.DateTime;
			}
			if (type == typeof(TimeSpan) || type == typeof(TimeSpan[]) || type.Name == "TimeSpan&")
			{
				return ScriptDataTypes.TimeSpan;
			}
			if (type == typeof(TimeInterval))
			{
				return ScriptDataTypes.TimeInterval;
			}
			if (type == typeof(TimeZoneInfo))
			{
				return ScriptDataTypes.TimeZoneInfo;
			}
			return ScriptDataTypes.Void;
		}

		public static ScriptDataTypes GetScriptDataType(object value)
		{
			// A long value up to uint.MaxValue is treated as a Color and a larger one as a
			// DateTime, so the numeric range alone decides the kind. A ScriptArray reports its own
			// element kind; null throws at GetType.
			if (value is long)
			{
				if ((long)value <= 4294967295L)
				{
					return ScriptDataTypes.Color;
				}
				return ScriptDataTypes.DateTime;
			}
			if (value is ScriptArray scriptArray)
			{
				return scriptArray.DataType;
			}
			return ScriptUtilities.GetScriptDataType(value.GetType());
		}

		/// <summary>
		/// If the first element is an ArrayList, every element is cast to ArrayList and rendered
		/// recursively. Otherwise each element is formatted and the last ", " is cut off. For
		/// example, [[1,2],[]] gives "{ { 1, 2 }, { } }".
		/// </summary>
		public static void AppendArrayView(ArrayList array, ref StringBuilder view)
		{
			if (array.Count == 0)
			{
				view.Append("{ }");
				return;
			}
			if (array[0] is ArrayList)
			{
				view.Append("{ ");
				for (int i = 0; i < array.Count - 1; i++)
				{
					ScriptUtilities.AppendArrayView((ArrayList)array[i], ref view);
					view.Append(", ");
				}
				ScriptUtilities.AppendArrayView((ArrayList)array[array.Count - 1], ref view);
				view.Append(" }");
				return;
			}
			view.Append("{ ");
			for (int j = 0; j < array.Count; j++)
			{
				view.Append($"{ScriptUtilities.FormatValue(array[j])}, ");
			}
			view = view.Remove(view.Length - 2, 2);
			view.Append(" }");
		}

		public static string FormatValue(object runtimeValue)
		{
			string result = "";
			if (runtimeValue is string)
			{
				// Newline, tab, carriage return and both quote characters are escaped so that
				// UnquoteString can reverse them.
				result = "\"" + ((string)runtimeValue).Replace("\n", "\\n").Replace("\t", "\\t").Replace("\r", "\\r").Replace("'", "\\'")
					.Replace("\"", "\\\"") + "\"";
			}
			else if (runtimeValue is char)
			{
				result = "'" + ((char)runtimeValue).ToString() + "'";
			}
			else if (runtimeValue is double)
			{
				result = Runtime.ScriptSystem.Convert.FormatValue(runtimeValue, Runtime.ScriptSystem.Convert.DoubleDigits.FullPrecision);
			}
			else if (runtimeValue is ArrayList)
			{
				ArrayList array = (ArrayList)runtimeValue;
				StringBuilder view = new StringBuilder();
				ScriptUtilities.AppendArrayView(array, ref view);
				result = view.ToString();
			}
			else
			{
				if (runtimeValue is ICollection)
				{
					return ScriptUtilities.FormatCollection((ICollection)runtimeValue);
				}
				if (runtimeValue is IArrayReferenced && ((IArrayReferenced)runtimeValue).GetCount().Length == 1)
				{
					IArrayReferenced arrayReferenced = (IArrayReferenced)runtimeValue;
					StringBuilder stringBuilder = new StringBuilder();
					int[] number = new int[1];
					object value = null;
					int num = 0;
					// At most 50 elements are shown. The loop index ending at 50 is what adds the
					// ", ... " marker. Null elements add nothing.
					for (num = 0; num < arrayReferenced.Length && num < 50; num++)
					{
						number[0] = num;
						value = arrayReferenced.GetValue(number, throwExceptions: false);
						stringBuilder.Append((value == null) ? "" : (value.ToString() + ", "));
					}
					return "Array[" + arrayReferenced.Length + "]: [" + stringBuilder.ToString().TrimEnd(',', ' ') + ((num == 50) ? ", ... " : "") + "]";
				}
				if (runtimeValue != null)
				{
					result = runtimeValue.ToString();
				}
			}
			return result;
		}

		private static string FormatCollection(ICollection coll)
		{
			StringBuilder stringBuilder = new StringBuilder();
			IEnumerator enumerator = coll.GetEnumerator();
			enumerator.Reset();
			int i = 0;
			object current = null;
			// Nested collections are rendered recursively inside brackets; the 50-item cap and the
			// "..." marker work as in FormatValue.
			for (; enumerator.MoveNext() && i < 50; i++)
			{
				current = enumerator.Current;
				if (current is ICollection)
				{
					stringBuilder.Append(" [" + ScriptUtilities.FormatCollection((ICollection)current) + "],");
				}
				else
				{
					stringBuilder.Append((current == null) ? "" : (current.ToString() + ", "));
				}
			}
			return "Array[" + coll.Count + "]: [" + stringBuilder.ToString().TrimEnd(',', ' ') + ((i == 50) ? ", ... " : "") + "]";
		}

		public static object UnquoteString(string view)
		{
			// Unescaping happens only when the text is wrapped in matching double or single
			// quotes; any other text is returned unchanged.
			if ((view.StartsWith("\"") && view.EndsWith("\"")) || (view.StartsWith("'") && view.EndsWith("'")))
			{
				view = view.Remove(0, 1);
				view = view.Remove(view.Length - 1, 1);
				view = view.Replace("\\n", "\n").Replace("\\t", "\t").Replace("\\r", "\r").Replace("\\'", "'")
					.Replace("\\\"", "\"");
				return view;
			}
			return view;
		}

		/// <summary>
		/// Turns a flat row-major index into per-dimension indices, with the last dimension
		/// changing fastest. For example, 5 with sizes [2,3] gives 5%3=2, then (5-2)/3=1, then
		/// 1%2=1, so [1,2].
		/// </summary>
		public static int[] ComputeIndices(int number, int[] sizes)
		{
			int[] array = new int[sizes.Length];
			for (int num = array.Length - 1; num >= 0; num--)
			{
				array[num] = number % sizes[num];
				number -= array[num];
				number /= sizes[num];
			}
			return array;
		}

		/// <summary>
		/// The first attempt reads day, month and year, taking "." or "/" as the separator; a
		/// separator at position 0 does not count. A literal "YYYY" year is replaced by a fixed
		/// year, parts that are not numbers keep today's value, and years below 2000 have 2000
		/// added, so a year part of 24 becomes 2024. If that date is invalid, the same numbers are
		/// tried as year, month, day. After that, DateTime.Parse is tried, and DateTime.Now is the
		/// final fallback, so the method never throws.
		/// </summary>
		public static DateTime ParseDate(string text)
		{
			DateTime result;
			int[] array = null;
			try
			{
				string[] array2 = null;
				if (text.IndexOf(".") > 0)
				{
					array2 = text.Split('.');
				}
				else if (text.IndexOf("/") > 0)
				{
					array2 = text.Split('/');
				}
				if (array2 == null)
				{
					throw new Exception();
				}
				if (array2[2] == "YYYY")
				{
					array2[2] = "2007";
				}
				array = new int[3]
				{
					DateTime.Now.Year,
					DateTime.Now.Month,
					DateTime.Now.Day
				};
				for (int i = 0; i < 3; i++)
				{
					try
					{
						array[i] = int.Parse(array2[i]);
					}
					catch (FormatException)
					{
					}
				}
				result = new DateTime((array[2] < 2000) ? (array[2] + 2000) : array[2], array[1], array[0]);
			}
			catch (Exception)
			{
				try
				{
					// For example, "2024/03/05" first fails as day 2024 and only succeeds here.
					// When no separator was found, array is still null, the resulting exception is
					// caught, and control moves on to DateTime.Parse.
					result = new DateTime((array[0] < 2000) ? (array[0] + 2000) : array[0], array[1], array[2]);
				}
				catch (Exception)
				{
					try
					{
						result = DateTime.Parse(text);
					}
					catch (Exception)
					{
						result = DateTime.Now;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// includeFolder and internalIncludeFolder both map to "Include"; modes that are not listed
		/// return path unchanged.
		/// </summary>
		public static string GetLoadFolderPath(string path, StepMode LoadFolderType)
		{
			switch (LoadFolderType)
			{
			case StepMode.rootFolder:
				return Path.Combine(path, "Import");
			case StepMode.includeFolder:
			case StepMode.internalIncludeFolder:
				return Path.Combine(path, "Include");
			case StepMode.experts_librariesFolder:
				return Path.Combine(path, "experts", "libraries");
			case StepMode.libraries:
				return Path.Combine(path, "libraries");
			case StepMode.packagesFolder:
				return Path.Combine(path, "Packages");
			case StepMode.filesFolder:
				return Path.Combine(path, "Files");
			default:
				return path;
			}
		}

		public static string GetLoadFolderPath(StepMode LoadFolderType)
		{
			// GetEntryAssembly can be null, for example when the code is hosted from unmanaged
			// code; an empty string is returned then.
			if (Assembly.GetEntryAssembly() == null)
			{
				return "";
			}
			return ScriptUtilities.GetLoadFolderPath(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), LoadFolderType);
		}
	}
}
