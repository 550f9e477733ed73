/*
 * Holds one bytecode instruction: an integer opcode, up to four untyped operands, an offset, and
 * previous/next links. The links let instructions form a doubly linked list. ToXml and FromXml
 * carry an instruction to and from a "codeItem" element. Both switch on the opcode to decide which
 * operand attributes exist and how each is typed. Opcode names in XML are mapped to and from
 * numbers through OpCodeTable. An opcode that neither switch lists keeps only its offset and
 * opcode, with all operands null.
 */
using Runtime.Shared;
using System;
using System.Collections;
using System.Xml;
namespace Bytecode
{
	public class CodeItem
	{
		public int OpCode;
		private int offset;
		public object Operand1;
		public object Operand2;
		public object Operand3;
		public object Operand4;
		/// <summary>
		/// Previous and Next are only set from outside; the constructors start both links as null.
		/// </summary>
		private CodeItem previous;
		private CodeItem next;
		public int Offset
		{
			get
			{
				return this.offset;
			}
			set
			{
				this.offset = value;
			}
		}
		public CodeItem() : this(0)
		{
		}
		public CodeItem(int opCode)
		{
			this.OpCode = opCode;
			this.Operand1 = null;
			this.Operand2 = null;
			this.Operand3 = null;
			this.Operand4 = null;
			this.previous = null;
			this.next = null;
		}
		/// <summary>
		/// Operands fill Operand1 to Operand4 in order. Missing ones stay null, and anything past
		/// the fourth is ignored.
		/// </summary>
		public CodeItem(int opCode, params object[] operands) : this(opCode)
		{
			if (operands.Length >= 1)
			{
				this.Operand1 = operands[0];
			}
			if (operands.Length >= 2)
			{
				this.Operand2 = operands[1];
			}
			if (operands.Length >= 3)
			{
				this.Operand3 = operands[2];
			}
			if (operands.Length >= 4)
			{
				this.Operand4 = operands[3];
			}
		}
		public CodeItem Previous
		{
			get
			{
				return this.previous;
			}
			set
			{
				this.previous = value;
			}
		}
		public CodeItem Next
		{
			get
			{
				return this.next;
			}
			set
			{
				this.next = value;
			}
		}
		/// <summary>
		/// The copy keeps opcode, operands and offset but not the list links, so it starts
		/// detached. Operands are copied by reference, so a table held in Operand1 is shared with
		/// the original.
		/// </summary>
		public CodeItem Clone()
		{
			return new CodeItem(this.OpCode, new object[]
			{
				this.Operand1,
				this.Operand2,
				this.Operand3,
				this.Operand4
			})
			{
				Offset = this.Offset
			};
		}
		public XmlNode ToXml()
		{
			XmlNode xmlNode = ScriptUtilities.CreateElement("codeItem");
			xmlNode.Attributes.Append(ScriptUtilities.CreateAttribute("offset", this.offset));
			xmlNode.Attributes.Append(ScriptUtilities.CreateAttribute("opCode", OpCodeTable.GetOpCodeName(this.OpCode)));
			// Each group writes only the operands its opcode uses; FromXml below must read the
			// same attribute names for a round trip to work.
			switch (this.OpCode)
			{
			case 1025:
			case 1026:
			case 1027:
				xmlNode.Attributes.Append(ScriptUtilities.CreateAttribute("op1", this.Operand1));
				break;
			case 1028:
				// For opcode 1028, Operand1 is a Hashtable of case values written as child nodes,
				// and Operand2 is written as op2.
				ScriptUtilities.AppendCaseNodes(xmlNode, (Hashtable)this.Operand1);
				xmlNode.Attributes.Append(ScriptUtilities.CreateAttribute("op2", this.Operand2));
				break;
			case 1538:
			case 1539:
			case 1540:
			case 1541:
			case 1543:
				xmlNode.Attributes.Append(ScriptUtilities.CreateAttribute("op1", this.Operand1));
				xmlNode.Attributes.Append(ScriptUtilities.CreateAttribute("op2", this.Operand2));
				break;
			case 1537:
				xmlNode.Attributes.Append(ScriptUtilities.CreateAttribute("op1", this.Operand1));
				xmlNode.Attributes.Append(ScriptUtilities.CreateAttribute("op2", this.Operand2));
				// A null Operand3 is written as the text "null" rather than leaving the attribute
				// out.
				xmlNode.Attributes.Append(ScriptUtilities.CreateAttribute("op3", (this.Operand3 == null) ? "null" : this.Operand3));
				if (this.Operand4 == null)
				{
					xmlNode.Attributes.Append(ScriptUtilities.CreateAttribute("op4", "null"));
				}
				else
				{
					// An int array in Operand4 is joined with a trailing "$" after each element,
					// so {2, 3} becomes "2$3$"; a string array is joined the same way.
					if (this.Operand4 is int[])
					{
						string text = "";
						int[] array = (int[])this.Operand4;
						for (int i = 0; i < array.Length; i++)
						{
							text = text + array[i].ToString() + "$";
						}
						xmlNode.Attributes.Append(ScriptUtilities.CreateAttribute("op4", text));
					}
					if (this.Operand4 is string)
					{
						xmlNode.Attributes.Append(ScriptUtilities.CreateAttribute("op4", this.Operand4));
					}
					if (this.Operand4 is string[])
					{
						string text = "";
						string[] array2 = (string[])this.Operand4;
						string[] array3 = new string[array2.Length];
						for (int i = 0; i < array2.Length; i++)
						{
							array3[i] = array2[i];
							text = text + array2[i] + "$";
						}
						xmlNode.Attributes.Append(ScriptUtilities.CreateAttribute("op4", text));
					}
				}
				break;
			case 1281:
				xmlNode.Attributes.Append(ScriptUtilities.CreateAttribute("op1", this.Operand1));
				xmlNode.Attributes.Append(ScriptUtilities.CreateAttribute("op2", this.Operand2));
				break;
			case 1:
				// Whichever of Operand1 and Operand2 is null is written as "null"; if Operand1 is
				// null, Operand2 is written as it stands.
				if (this.Operand1 == null)
				{
					xmlNode.Attributes.Append(ScriptUtilities.CreateAttribute("op1", "null"));
					xmlNode.Attributes.Append(ScriptUtilities.CreateAttribute("op2", this.Operand2));
				}
				else
				{
					xmlNode.Attributes.Append(ScriptUtilities.CreateAttribute("op1", this.Operand1));
					xmlNode.Attributes.Append(ScriptUtilities.CreateAttribute("op2", (this.Operand2 == null) ? "null" : this.Operand2));
				}
				break;
			case 18:
				xmlNode.Attributes.Append(ScriptUtilities.CreateAttribute("op1", this.Operand1));
				break;
			case 2:
			case 3:
			case 4:
			case 10:
			case 11:
			case 12:
			case 17:
				xmlNode.Attributes.Append(ScriptUtilities.CreateAttribute("op1", this.Operand1));
				break;
			case 1545:
				xmlNode.Attributes.Append(ScriptUtilities.CreateAttribute("op1", this.Operand1));
				xmlNode.Attributes.Append(ScriptUtilities.CreateAttribute("op2", this.Operand2));
				xmlNode.Attributes.Append(ScriptUtilities.CreateAttribute("op3", this.Operand3));
				break;
			case 5:
			case 6:
			case 7:
			case 8:
			case 13:
			case 14:
			case 15:
			case 16:
				xmlNode.Attributes.Append(ScriptUtilities.CreateAttribute("op1", this.Operand1));
				xmlNode.Attributes.Append(ScriptUtilities.CreateAttribute("op2", this.Operand2));
				break;
			}
			return xmlNode;
		}
		/// <summary>
		/// Throws if a required attribute is missing or fails to parse, since each lookup and Parse
		/// call is unguarded.
		/// </summary>
		internal static CodeItem FromXml(ProjectModel.ErrorReporter sender, XmlNode xml)
		{
			int num = OpCodeTable.GetOpCode(xml.Attributes["opCode"].Value);
			CodeItem codeItem = new CodeItem(num);
			codeItem.Offset = int.Parse(xml.Attributes["offset"].Value);
			switch (num)
			{
			case 1025:
			case 1026:
			case 1027:
				codeItem.Operand1 = int.Parse(xml.Attributes["op1"].Value);
				break;
			case 1028:
			{
				Hashtable hashtable = new Hashtable();
				// Each child supplies a case value, its data type and a "jmp" integer; the parsed
				// value becomes the table key and the jump integer the entry.
				foreach (XmlNode xmlNode in xml.ChildNodes)
				{
					ScriptDataTypes scriptDataTypes = (ScriptDataTypes)Enum.Parse(typeof(ScriptDataTypes), xmlNode.Attributes["dataType"].Value);
					int key = int.Parse(xmlNode.Attributes["jmp"].Value);
					try
					{
						object key2 = DataItem.ParseValue(xmlNode.Attributes["value"].Value, scriptDataTypes);
						hashtable.Add(key2, key);
					}
					catch (FormatException)
					{
						// If the value text doesn't parse as its declared type, the raw string is
						// used as the key instead. A repeated key makes Hashtable.Add throw.
						hashtable.Add(xmlNode.Attributes["value"].Value, key);
					}
				}
				codeItem.Operand1 = hashtable;
				codeItem.Operand2 = int.Parse(xml.Attributes["op2"].Value);
				break;
			}
			case 1538:
				codeItem.Operand1 = xml.Attributes["op1"].Value;
				codeItem.Operand2 = int.Parse(xml.Attributes["op2"].Value);
				break;
			case 1539:
			case 1540:
			case 1541:
			case 1543:
				codeItem.Operand1 = bool.Parse(xml.Attributes["op1"].Value);
				codeItem.Operand2 = int.Parse(xml.Attributes["op2"].Value);
				break;
			case 1537:
				codeItem.Operand1 = xml.Attributes["op1"].Value;
				codeItem.Operand2 = (ScriptDataTypes)Enum.Parse(typeof(ScriptDataTypes), xml.Attributes["op2"].Value);
				// The op4 text picks the layout. "Scalar" parses op3 as a typed value. "Array"
				// parses op3 as bracketed sizes, so "[2][3]" gives {2, 3}. Any other text leaves
				// Operand3 and Operand4 null.
				switch (xml.Attributes["op4"].Value)
				{
				case "Scalar":
					codeItem.Operand3 = DataItem.ParseTypedValue(sender, xml.Attributes["op3"].Value, (ScriptDataTypes)codeItem.Operand2);
					codeItem.Operand4 = null;
					break;
				case "Array":
					codeItem.Operand3 = null;
					codeItem.Operand4 = DataItem.ParseSizes(xml.Attributes["op3"].Value);
					break;
				}
				break;
			case 1281:
				codeItem.Operand1 = int.Parse(xml.Attributes["op1"].Value);
				// The op2 attribute is optional here, and Operand2 stays null when it is absent.
				if (xml.Attributes.GetNamedItem("op2") != null)
				{
					codeItem.Operand2 = xml.Attributes["op2"].Value;
				}
				break;
			case 1:
				// Operand2 is parsed first because its data type is needed to parse op1.
				codeItem.Operand2 = (ScriptDataTypes)Enum.Parse(typeof(ScriptDataTypes), xml.Attributes["op2"].Value);
				codeItem.Operand1 = DataItem.ParseValue(xml.Attributes["op1"].Value, (ScriptDataTypes)codeItem.Operand2);
				break;
			// Opcodes in this group keep op1 as a string, while 3, 4, 11 and 12 below parse it as
			// an integer.
			case 18:
			case 2:
			case 10:
			case 17:
				codeItem.Operand1 = xml.Attributes["op1"].Value;
				break;
			case 3:
			case 4:
			case 11:
			case 12:
				codeItem.Operand1 = int.Parse(xml.Attributes["op1"].Value);
				break;
			case 1545:
				codeItem.Operand1 = xml.Attributes["op1"].Value;
				codeItem.Operand2 = bool.Parse(xml.Attributes["op2"].Value);
				codeItem.Operand3 = int.Parse(xml.Attributes["op3"].Value);
				break;
			case 5:
			case 7:
			case 13:
			case 15:
				codeItem.Operand1 = xml.Attributes["op1"].Value;
				codeItem.Operand2 = int.Parse(xml.Attributes["op2"].Value);
				break;
			case 6:
			case 8:
			case 14:
			case 16:
				codeItem.Operand1 = int.Parse(xml.Attributes["op1"].Value);
				codeItem.Operand2 = int.Parse(xml.Attributes["op2"].Value);
				break;
			}
			return codeItem;
		}
	}
}
