/*
 * Describes one script variable for the compiler: its module and name, data type, scalar or array
 * shape, initial value, input-parameter limits and choice lists. Instances come from an XML node
 * (FromXml, linked as Internal) or from a bytecode input item (FromDescriptor, linked as Input).
 * Key, which Address also returns, is "module.name" plus one "[]" per dimension and is cached in
 * keyCache; setting Name clears the cache, and AddDimension rebuilds it. Dimensions hold either
 * int sizes, with -1 for a dynamic extent, or ImportedConstRef objects, and the text properties
 * render them for display.
 */
using System;
using System.CodeDom;
using System.Collections; 
using System.Globalization;
using System.Reflection;
using System.Xml;

using Runtime.Shared;

namespace Descriptors
{
	internal class ScriptVariable:Descriptors.Descriptor
	{
		public ScriptVariable()
		{}
	
		#region static methods
		/// <summary>
		/// The attributes name, type, struct, comment and value must all be present: a missing
		/// attribute gives null, and reading its Value then throws. The fullname attribute is
		/// optional, and size is read only for arrays. The type and struct names go through
		/// Enum.Parse, so an unknown name throws ArgumentException.
		/// </summary>
		internal static ScriptVariable FromXml(XmlNode xmlNode,string module)
		{
			ScriptVariable vd = new ScriptVariable();

			vd.Module = module;

			vd.Name = xmlNode.Attributes["name"].Value;

			// Setting DataType also resets Step and Precision to the defaults for that type: 1 and
			// 0 for Int, 0.0001 and 4 otherwise.
			vd.DataType=(ScriptDataTypes)Enum.Parse(typeof(ScriptDataTypes),xmlNode.Attributes["type"].Value);

			vd.LinkType = ScriptVarTypes.Internal;

			// Alias is copied from Key before any dimension exists, so it is "module.name" with no
			// brackets even for arrays. Key itself later gains "[]" per dimension, because
			// AddDimension rebuilds it.
			vd.Alias=vd.Key;

			// struct
			vd.StorageStruct=(ScriptVarStruct)Enum.Parse(typeof(ScriptVarStruct),xmlNode.Attributes["struct"].Value);
			
			// comment
			vd.Comment=xmlNode.Attributes["comment"].Value;
			
			// Full name
			if(xmlNode.Attributes["fullname"]!=null)
				vd.fullName=xmlNode.Attributes["fullname"].Value;

			// The value attribute is read for every struct but parsed only for scalars. The
			// literal "null" makes the value parse as Void instead of the declared type.
			string val=xmlNode.Attributes["value"].Value;

			ScriptDataTypes type= val=="null"? ScriptDataTypes.Void : vd.DataType;
			
			switch(vd.StorageStruct)
			{
				case ScriptVarStruct.Scalar:
				{
					vd.Value = Bytecode.DataItem.ParseValue(val,type);
					break;
				};
				
				// Static array sizes are joined by '$'. For example, "3$4" adds dimensions 3 and
				// 4, giving Key "m.a[][]" for module m and name a. int.Parse throws on a
				// non-numeric part, and the false result AddDimension returns at a fifth dimension
				// is ignored here.
				case ScriptVarStruct.StaticArray:
				{

					// parse size
					string[] parts = xmlNode.Attributes["size"].Value.Split('$');
										
					for(int i=0;i<parts.Length;i++)
						    vd.AddDimension(int.Parse(parts[i]));
					break;
				};
				
				case ScriptVarStruct.DynamicArray:
				{
					// For dynamic arrays, size holds the number of dimensions rather than their
					// extents. For example, "2" adds two -1 entries, which IndexText shows as
					// "[][]".
					int dims=int.Parse(xmlNode.Attributes["size"].Value);

					for(int i=0;i<dims;i++)
						vd.AddDimension(-1);
					break;
				};
			}
			
			return vd;
		}
       
		/// <summary>
		/// Address must have the form "module.name". Parts after the second are ignored, and an
		/// address without a dot throws IndexOutOfRangeException at parts[1]. Unlike FromXml, Alias
		/// is the bare name without the module.
		/// </summary>
		internal static ScriptVariable FromDescriptor(Bytecode.InputItem descr)
		{
			ScriptVariable vd = new ScriptVariable();
            
			string[] parts=descr.Address.Split('.');

			vd.fullName = descr.Address;
			vd.Module = parts[0];
			vd.Name = parts[1];

			vd.DataType=descr.DataType;
			vd.LinkType = ScriptVarTypes.Input;

			vd.Alias=vd.Name;
			// struct
            vd.StorageStruct=ScriptVarStruct.Scalar;
			
			vd.Comment = descr.Comment;
			
			// DataType was set above, so these assignments override the step and precision
			// defaults its setter chose. Swapping the order would lose the descriptor's values.
			vd.Precision = descr.DecimalPlaces;
			vd.Step = descr.Increment;
			vd.MaxValue = descr.Max;
			vd.MinValue = descr.Min;

			// The lists returned by ChoiceKeys and ChoiceValues replace the empty lists created by
			// the field initializers.
			vd.keyList = descr.ChoiceKeys;
			vd.valueList = descr.ChoiceValues;
			vd.Rank = descr.OrderNumber;
			
			return vd;
		}
		#endregion


		private System.Collections.ArrayList keyList = new System.Collections.ArrayList();
		private System.Collections.ArrayList valueList = new System.Collections.ArrayList();
		private System.Collections.ArrayList dimensions = new System.Collections.ArrayList();
		private int rank=0;
		private string keyCache;
		/// <summary>
		/// These defaults equal the Int32 range and stay in effect for variables built by FromXml,
		/// which never sets the limits.
		/// </summary>
		private double minValue = -2147483648;
		private double maxValue = 2147483647;
		private int precision;
		private double step = 1;
		private ScriptDataTypes dataType;
		private object storedValue;
		private string alias;
		private ScriptVarStruct storageStruct;
		// Must be PRIVATE !!!
		private string fullName= "";
		
		#region Public IScriptCompilerDescriptor Members

		public override DescriptorSelector DescriptorType
		{
			get
			{
				return  DescriptorSelector.VARIABLE;
			}
		}

		/// <summary>
		/// Shows Name followed by "[ ]" per dimension and no module; for example, a two-dimensional
		/// array a gives "a[ ][ ]". This differs from the "[]" used in Key.
		/// </summary>
		public override string DragDropText
		{
			get

			{
				string dragstr;

				dragstr=Name;

				int dims=dimensions.Count;

				for(int i=0;i<dims;i++)
				{
					dragstr+="[ ]";
				}
				

				return dragstr;
			}
		}

		#endregion

		#region Public properties
		
		public override string Name
		{
			get { return base.Name; }
			// Clearing keyCache makes the next Key read rebuild the key with the new name.
			// Address, which returns Key, is then written into the DataItemKey of every
			// ImportedConstRef dimension, so those references follow the rename.
			set
			{
				base.Name = value;
				keyCache = null;
                
				// change base value
				for(int i=0;i<dimensions.Count;i++)
				{
					if(dimensions[i] is ModuleExports.ImportedConstRef)
						((ModuleExports.ImportedConstRef)dimensions[i]).DataItemKey=Address;
				}
			}
		}
		

		internal System.Collections.ArrayList KeyList
		{
			get { return keyList; }
		}
		
		/// <summary>
		/// The result means "duplicate": true when the key is already listed, in which case the
		/// list is unchanged, and false after a new key has been added.
		/// </summary>
		internal Boolean RegisterKey(string key)
		{
			if(!keyList.Contains(key))
			{
				keyList.Add(key);
				return false;
			}
			else
				return true;
		}

		internal System.Collections.ArrayList ValueList
		{
			get { return valueList; }
		}
		
		/// <summary>
		/// Follows the same duplicate-returns-true contract as RegisterKey. An ImportedConstRef
		/// counts as a duplicate when any ImportedConstRef already in the list has the same
		/// KeyAddress, even if it is a different object. Other values are checked with
		/// ArrayList.Contains, which uses Equals.
		/// </summary>
		internal Boolean RegisterValue(Object value)
		{
            if(value is ModuleExports.ImportedConstRef)
			{
				for(int i=0;i<valueList.Count;i++)
				{
					ModuleExports.ImportedConstRef lt = valueList[i] as ModuleExports.ImportedConstRef;
					if(lt!=null)
						if(((ModuleExports.ImportedConstRef)value).KeyAddress==lt.KeyAddress)
							return true;
				}
				
				valueList.Add(value);
				return false;
			}
			else
			{
				if(!valueList.Contains(value))
				{
					valueList.Add(value);
					return false;
				}
				else
					return true;
			}
		}
		
		internal int Rank
		{
			get { return rank; }
			set { rank = value; }
		}
		#endregion
		
		#region Public overriden properties

		public override string Key
		{
			get
			{
				// keyCache is null after construction and after a rename, so the key is built only
				// on the first read after either.
				if(keyCache==null)
				UpdateKey();

				return  keyCache;
			}
		}

		/// <summary>
		/// For example, module "m", name "a" and two dimensions give "m.a[][]".
		/// </summary>
		private void UpdateKey()
		{
			keyCache = Module + "." + Name;
			for(int i=0;i<dimensions.Count;i++)
				keyCache += "[]";
		}

		#endregion
	
		#region Public properies

		internal double MinValue
		{
			get { return minValue; }
			set { minValue = value; }
		}
       
		internal double MaxValue
		{
			get { return maxValue; }
			set {maxValue = value; }
		}
		
		internal int Precision
		{
			get { return precision; }
			set {precision = value; }
		}
		
		internal double Step
		{
			get { return step; }
			set { step = value; }
		}
		
		internal ScriptDataTypes DataType
		{
			get { return dataType; }
			// Step and Precision are reset every time DataType is set, so code that needs other
			// values must set them afterwards, as FromDescriptor does.
			set
			{ 
			  dataType = value;
			  if(value==ScriptDataTypes.Int)
			  {
				step = 1;
				precision = 0;
			  }
			  else
			  {
			    step = 0.0001;
				precision = 4;
			  }

			}
		}

		internal object Value
		{
			get { return storedValue; }
			set { storedValue = value; }
		}

		internal string Alias
		{
			get { return alias; }
			set { alias  = value; }
		}
		
		/// <summary>
		/// Keeps at most two segments. With divider '.', "a" plus "b" becomes "a.b", and "a.b" plus
		/// "c" drops the first segment to become "b.c". An alias that already has three or more
		/// segments throws.
		/// </summary>
		internal void ShiftAlias(string part,char divider)
		{
			string[] parts = alias.Split(divider);
			
			switch(parts.Length)
			{
				case 1:
					alias+=divider.ToString()+part;
					break;
				case 2:
                    alias = parts[1]+divider.ToString()+part;
					break;
				default:
					throw new Exception(" Var Descriptor ! ShiftInitFrom! ");

			}
		}
		
		internal bool HasValue
		{
			get { return storedValue!=null; }
		}
		
		internal Runtime.Shared.ScriptVarStruct StorageStruct
		{
			get { return storageStruct;}
			set { storageStruct = value; }
		}

		/// <summary>
		/// Returns null for scalars. For arrays it returns a new array: int sizes are copied as
		/// they are, and each ImportedConstRef is replaced by the result of its Clone(). Replacing
		/// elements of the result therefore leaves the stored dimensions untouched.
		/// </summary>
		internal object[] Indices
		{
			get
			{
				if(StorageStruct!=Runtime.Shared.ScriptVarStruct.Scalar)
				{
					object[] aSizes = new object[dimensions.Count];
					for(int i=0;i<dimensions.Count;i++)
					{
						aSizes[i] = dimensions[i] is int ? dimensions[i] : ((ModuleExports.ImportedConstRef)dimensions[i]).Clone();
					}
					
					return aSizes;
				}
				else
				 return null;
			}
		}
		
		/// <summary>
		/// For example, dimensions 3 and -1 give "[3][]", and an ImportedConstRef shows its
		/// KeyAddress inside the brackets. Scalars give "".
		/// </summary>
		internal string IndexText
		{
			get
			{
				object[] aSizes = Indices;
				
				if(aSizes!=null)
				{
					string arrStr = "";
					for(int i=0;i<aSizes.Length;i++)
					{
						if(aSizes[i] is int)
						{
							int size = (int)aSizes[i];
							arrStr += size==-1 ? "[]" : "[" + size + "]";

						}
						else
							arrStr += "[" + ((ModuleExports.ImportedConstRef)aSizes[i]).KeyAddress + "]";
					}

					return arrStr;
				}
				else
					return "";
			}
		}
		
		internal int DimensionCount
		{
			get { return dimensions.Count; }
		}
		
		internal Object GetDimension(int index)
		{
			return dimensions[index];
		}
		
		internal void SetDimension(int index, object size)
		{
			dimensions[index] = size;
		}
		
		/// <summary>
		/// The dimension is always added and the key rebuilt. The result is true while the count
		/// stays below 5, so adding the fifth dimension returns false.
		/// </summary>
		internal bool AddDimension(object size)
		{
			dimensions.Add(size);
			UpdateKey();
			return dimensions.Count < 5;
		}
		#endregion

  		#region Public overriden properties
		internal override string Address
		{
			get { return Key; }
		}

		/// <summary>
		/// Color is shown as "long" and other types as their lowercase names. The modules "system"
		/// and "platform" are checked before LinkType, and a non-empty Comment is appended after
		/// "\n\r". For example, an internal int array a with size 3 gives "Internal variable int[3]
		/// a". A LinkType that matches no case gives "".
		/// </summary>
		public override string ToString()
		{
			string dtype = DataType==ScriptDataTypes.Color ?  "long" : DataType.ToString().ToLower(CultureInfo.InvariantCulture);
            
			int len = Comment!=null? Comment.Length : 0;

			if(Module=="system")
				return "System variable "+ dtype + IndexText + " " + Name + (len>0 ? "\n\r"+Comment : "");
			if(Module=="platform")
				return "Platform variable "+ dtype + IndexText + " " + Name + (len>0 ? "\n\r"+Comment : "");
			
			switch(LinkType)
			{
				case ScriptVarTypes.Local:
					return "(local variable) "+ dtype + IndexText + " " + Name + (len>0 ? "\n\r"+Comment : "");

				case ScriptVarTypes.Imported:
					return "Imported from "+Module+ " variable "+ dtype + IndexText + " " + Name + (len>0 ? "\n\r"+Comment : "");

				case ScriptVarTypes.Exported:
					return "Exported variable "+ dtype + IndexText + " " + Name + (len>0 ? "\n\r"+Comment : "");
				
				case ScriptVarTypes.Input:
					return "Input parameter "+ dtype + IndexText + " " + Name + (len>0 ? "\n\r"+Comment : "");
				
				case ScriptVarTypes.Internal:
					return "Internal variable "+ dtype + IndexText + " " + Name + (len>0 ? "\n\r"+Comment : "");
			}

			return "";
		}
		#endregion
        
		/// <summary>
		/// Read-only; it is set by FromXml from the optional fullname attribute and by
		/// FromDescriptor from the address, and otherwise stays "".
		/// </summary>
		internal string FullName
		{
			get { return fullName; }
		}


	}//class
}
