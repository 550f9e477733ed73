/*
 * Keeps a catalogue of named script items (functions, parameters, constants, variables) that the
 * script compiler and editor look up by key. DescriptorCollection stores them twice, in a
 * Hashtable keyed by Key for lookup and in a List that keeps insertion order for indexing and
 * enumeration, and it can fill itself from a "platform" XML document. FunctionDescriptor owns two
 * such collections, one for parameters and one for locals, and builds its own key and display text
 * from the parameters. It also holds the function's label table, the pending return jumps and a
 * chain of generated bytecode items. NamedDescriptorCollection adds a second index from Name to
 * every descriptor with that name.
 */
using System;
using System.Collections;
using System.Xml;
using System.Reflection;
using System.Collections.Generic;
using Runtime.Shared;
using DescriptorKind = Descriptors.DescriptorSelector;
using ScriptCompilerServices;
using GeneratorReturnCodes = ScriptCompilerServices.CodeGenerator.GeneratorReturnCodes;

namespace Descriptors
{
	
	/// <summary>
	/// Base for every catalogue entry. Key and Address both join Module and Name with a dot, so
	/// "system" and "Abs" give "system.Abs". Subclasses override Key when that is not unique
	/// enough.
	/// </summary>
	public abstract class Descriptor : IDescriptor
	{
		private ScriptVarTypes linkType;
		public ScriptVarTypes LinkType
		{
			get { return this.linkType; }
			set { this.linkType = value; }
		}
 
        public abstract DescriptorKind DescriptorType { get; }
 
        string comment;
        internal string Comment
		{
			get { return this.comment; }
			set { this.comment = value; }
		}

        public virtual string DragDropText
		{
            get { return Name; }
		}

		protected string name;
		public virtual string Name
		{
			get { return this.name; }
			set { this.name = value; }
		}
		
		protected string module;
		public virtual string Module
		{
			get { return this.module; }
			set { this.module = value; }
		}

        public virtual string Key
        {
            get { return (module + "." + name); }
        }

        internal virtual string Address
        {
            get { return (module + "." + name); }
        }

        public string IntelliSenseText
		{
            get { return this.ToString(); }
		}

        public System.Xml.XmlNodeList XmlNodes;

		/// <summary>The item's group and definition text (the language definition fills it).</summary>
		public string Description;

		/// <summary>The item's documentation nodes (XmlNodes).</summary>
		public System.Xml.XmlNodeList Documentation
		{
			get { return this.XmlNodes; }
			set { this.XmlNodes = value; }
		}
		protected int positionInText;
		public int PositionInText
		{
            get { return this.positionInText; }
		}

		/// <summary>
		/// PositionInText starts at -1 and has no public setter, so it stays -1 unless a subclass
		/// writes positionInText.
		/// </summary>
		protected Descriptor()
		{
			this.positionInText = -1;
		}
	}
	
	
	/// <summary>
	/// Every add and remove must touch both descriptorsByKey and descriptorList so that Count, the
	/// int indexer and enumeration agree with key lookup. The list order is insertion order, and
	/// FunctionDescriptor relies on that order for parameter positions.
	/// </summary>
	public class DescriptorCollection : IEnumerable
	{
		private Hashtable descriptorsByKey = new Hashtable();
        private List<IDescriptor> descriptorList = new List<IDescriptor>();

		internal DescriptorCollection()
		{
		}

		/// <summary>
		/// Duplicate keys are refused with false and the existing entry is kept. A descriptor whose
		/// Key is null makes Hashtable throw.
		/// </summary>
		internal virtual bool Add(Descriptor descriptor)
		{
			if (!descriptorsByKey.ContainsKey(descriptor.Key))
			{
				descriptorsByKey.Add(descriptor.Key, descriptor);
				descriptorList.Add(descriptor);
				return true;
			}
            else
                return false;
		}
        /// <summary>
        /// Goes on adding after a refused item, so the result is false if any key was a duplicate,
        /// yet every non-duplicate is still added. An element that is not a Descriptor throws
        /// InvalidCastException from the foreach cast.
        /// </summary>
        internal bool AddRange(IEnumerable descriptors)
        {
            bool ok = true;

            foreach(Descriptor d in descriptors)
                ok &= Add(d);

            return ok;
        }

		/// <summary>
		/// Overwrites the key slot and removes an older entry with the same key from the list, so a
		/// repeated key leaves only the newer descriptor.
		/// </summary>
		private void SetDescriptor(Descriptor descriptor)
		{
			Descriptor old = (Descriptor)descriptorsByKey[descriptor.Key];
			if (old != null)
				descriptorList.Remove(old);
			descriptorsByKey[descriptor.Key] = descriptor;
			descriptorList.Add(descriptor);
		}

		/// <summary>
		/// Looks up by the descriptor's key but removes the passed instance from the list. Returns
		/// null and changes nothing when the key is absent.
		/// </summary>
		internal Descriptor RemoveDescriptor(Descriptor descriptor)
		{
			if (descriptorsByKey.ContainsKey(descriptor.Key))
			{
				descriptorsByKey.Remove(descriptor.Key);
				descriptorList.Remove(descriptor);
				return descriptor;
			}
			else
				return null;
		}

		/// <summary>
		/// Returns the stored descriptor for the key, or null when the key is absent, after taking
		/// it out of both the table and the list.
		/// </summary>
		internal virtual Descriptor Remove(string key)
		{
			if (descriptorsByKey.ContainsKey(key))
			{
				Descriptor d = (Descriptor)descriptorsByKey[key];
				descriptorsByKey.Remove(key);
				descriptorList.Remove(d);
				return d;
			}
			else
				return null;
		}         
     
		internal virtual void Clear()
		{
			descriptorsByKey.Clear();
			descriptorList.Clear();
		}

        internal int Count
        {
			get { return descriptorList.Count;}
        }

		internal bool Contains(string key)
		{
			return descriptorsByKey.ContainsKey(key);
		}

		/// <summary>
		/// Hashtable returns null for a missing key, so this indexer yields null rather than
		/// throwing. The int indexer below throws on an index outside the list.
		/// </summary>
		internal Descriptor this[string key]
		{
			get	{ return (Descriptor)descriptorsByKey[key];	}
		}

		internal Descriptor this[int index]
		{
            get { return (Descriptor)descriptorList[index]; }
		}

		internal int IndexOf(Descriptor descriptor)
		{
            return descriptorList.IndexOf(descriptor);
		}

        /// <summary>
        /// Creates a new collection that copies values from an existing collection.
        /// </summary>
        /// <returns>The new collection with copied descriptors. The array order of descriptors is guaranteed to be the same.</returns>
        internal DescriptorCollection Copy()
        {
            // The new collection holds the same descriptor objects as this one, not copies, so
            // changes to a descriptor show through both collections. Adding straight to the inner
            // fields skips the duplicate check, which cannot fail here because the source keys are
            // already unique.
            DescriptorCollection newDescriptors = new DescriptorCollection();            
            for (int i = 0; i < descriptorList.Count; i++)
			{
                Descriptor descriptor = (Descriptor)descriptorList[i];
                newDescriptors.descriptorList.Add(descriptor);
                newDescriptors.descriptorsByKey.Add(descriptor.Key, descriptor);
			}
            return newDescriptors;
        }


        /// <summary>
        /// Reads a data area element whose "module" attribute names the module for every child.
        /// Non-element children such as comments and whitespace are skipped, and any element other
        /// than constant or variable throws. Descriptors read before a failing child stay in the
        /// collection.
        /// </summary>
        private void LoadDataArea(XmlNode xmlNode)
        {
            string module = xmlNode.Attributes["module"].Value;
            for (int i = 0; i < xmlNode.ChildNodes.Count; i++)
            {
                XmlNode subNode = xmlNode.ChildNodes[i];
                if (subNode.NodeType == System.Xml.XmlNodeType.Element)
                {
                    if (subNode.Name == "constant")
                    {
                        try
                        {
                            // Constants go through SetDescriptor, so a constant whose key repeats
                            // replaces the earlier one.
                            SetDescriptor(ConstantDescriptor.ReadFromXml(subNode, module));
                        }
                        catch (Exception)
                        {
                            throw new Exception("Error loading " + module + " data area! SubNode: " + subNode.OuterXml);
                        }

                    }
                    else if (subNode.Name == "variable")
                    {
                        try
                        {
                            // Variables go through Add, whose result is ignored here, so a
                            // variable with a repeated key is silently dropped and the first one
                            // is kept.
                            this.Add(ScriptVariable.FromXml(subNode, module));
                        }
                        catch (Exception)
                        {
                            throw new Exception("Error loading " + module + " data area! SubNode: " + subNode.OuterXml);
                        }
                    }
                    else
                        throw new Exception("Error loading " + module + " data area! SubNode: " + subNode.OuterXml);
                }
            }
        }
        /// <summary>
        /// Only "function" elements are allowed. Each is read by FunctionDescriptor.LoadFromXml and
        /// stored with SetDescriptor, so overloads with equal keys keep the last one read.
        /// </summary>
        private void LoadFunctions(XmlNode xmlNode)
        {
            string module = xmlNode.Attributes["module"].Value;
            for (int i = 0; i < xmlNode.ChildNodes.Count; i++)
            {
                XmlNode subNode = xmlNode.ChildNodes[i];
                if (subNode.NodeType == System.Xml.XmlNodeType.Element)
                {
                    if (subNode.Name == "function")
                    {
                        try
                        {
                            this.SetDescriptor(FunctionDescriptor.LoadFromXml(subNode, module));
                        }
                        catch (Exception)
                        {
                            throw new Exception("Error loading " + module + " data area! SubNode: " + subNode.OuterXml);
                        }
                    }
                    else
                        throw new Exception("Error loading " + module + " data area! Subnode: " + subNode.OuterXml);
                }
            }
        }
        internal bool Load(string xmlFileName)
		{
            XmlDocument descDoc = new XmlDocument();
            // With a null XmlResolver the document's external DTDs and entities are not fetched.
            // Errors from opening or parsing the file are not caught here and reach the caller.
            descDoc.XmlResolver = null;
            descDoc.Load(xmlFileName);
            return this.Load(descDoc);
		}
        /// <summary>
        /// Every exception during loading, including a missing "platform" element or attribute, is
        /// turned into false. Descriptors added before the failure are not rolled back.
        /// </summary>
        internal bool Load(XmlDocument xmlDoc)
        {
            try
            {
                // Only the first "platform" element in the document is read. If there is none, the
                // indexer yields null and the attribute access below throws, which the catch turns
                // into false.
                XmlNode root = xmlDoc.GetElementsByTagName("platform")[0];
                if (root.Attributes["object"].Value == "functions")
                    this.LoadFunctions(root);
                else if (root.Attributes["object"].Value == "dataarea")
                    this.LoadDataArea(root);
                else
                    return false;

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

		#region IEnumerable Members

		public IEnumerator GetEnumerator()
		{			
            return descriptorList.GetEnumerator();
		}

		#endregion

		public override string ToString()
		{
			if (descriptorsByKey != null)
			{

				List<string> keys = new List<string>(descriptorsByKey.Count);
				foreach (string key in descriptorsByKey.Keys)
					keys.Add(key);
				keys.Sort();
				string outStr = "";
				for (int i = 0; i < keys.Count; i++)
					outStr += keys[i] + "\n";
			}
			return base.ToString();
		}

        /// <summary>
        /// Disposes every stored value that implements IDisposable and then empties both stores.
        /// For ParameterDescriptor, Dispose only drops the Owner link.
        /// </summary>
        public void DisposeAll()
        {
            foreach (object o in descriptorsByKey.Values)
            {
                IDisposable disposable = o as IDisposable;
                if (disposable != null)
                    disposable.Dispose();
            }
            Clear();
        }
        
    }
	
	/// <summary>
	/// One formal parameter or return value of a function. Its Key is "local." plus Name, so two
	/// parameters of one function with the same name collide in the parameters collection.
	/// </summary>
	internal class ParameterDescriptor : Descriptor, IDisposable, IValueDescriptor, IDescriptor
	{
		private ScriptVarTypes varType;
        internal ScriptVarTypes VarType
		{
			get { return this.varType; }
			set { this.varType = value; }
		}

        private ScriptDataTypes dataType;
        internal ScriptDataTypes DataType
		{
			get { return this.dataType; }
			set { this.dataType = value; }
		}

        public override DescriptorKind DescriptorType
        {
            get { return DescriptorKind.Parameter; }
        }

        /// <summary>
        /// Builds an enum member name from the data type plus the rank, e.g. Int with rank 2 gives
        /// "Int2". Enum.Parse throws ArgumentException if ScriptDataTypes has no such member.
        /// </summary>
        internal ScriptDataTypes ArrayDataType
        {
            get
            {
                if (arrayRank == 0)
                    return dataType;
                else
                {
                    string typeName = dataType.ToString() + arrayRank.ToString();
                    return (ScriptDataTypes)Enum.Parse(typeof(ScriptDataTypes), typeName);
                }
            }
        }

        private FunctionDescriptor owner;
        internal FunctionDescriptor Owner
        {
            get { return this.owner; }
            set { this.owner = value; }
        }

        /// <summary>
        /// 1-based position from FunctionDescriptor.ParameterPosition, or -1 when there is no owner
        /// or the owner does not list this parameter.
        /// </summary>
        internal int Position
        {
            get
            {
                if (this.owner != null)
                    return this.owner.ParameterPosition(this);
                else
                    return -1;
            }
        }

        public override string Key
        {
            get { return ("local." + Name); }
        }

        private int arrayRank;
		internal int ArrayRank
		{
			get { return this.arrayRank; }
		}

		/// <summary>
		/// Ranks from 0 to 4 are accepted and any other value is refused with false, leaving the
		/// rank unchanged.
		/// </summary>
		internal bool SetArrayRank(int value)
		{
			if (value >= 0 && value <= 4)
			{
				arrayRank = value;
				return true;
			}
			else
				return false;
		}
		internal bool IncrementArrayRank()
		{
			if (arrayRank + 1 <= 4)
			{
				arrayRank++;
				return false;
			}
			return true;
		}

		internal ParameterDescriptor()
        {
            varType = ScriptVarTypes.ParamByVal;
			dataType = ScriptDataTypes.Void;
			arrayRank = 0;
        }

		/// <summary>
		/// By-value is tested first, so a by-value array parameter prints as "( parameter by value
		/// )" with no brackets. Brackets appear only for a by-reference array.
		/// </summary>
		public override string ToString()
		{
            if (varType == ScriptVarTypes.ParamByVal)
                return "( parameter by value ) " + this.DataType.ToString().ToLower(System.Globalization.CultureInfo.InvariantCulture) + " " + this.Name;
            else if (this.ArrayRank > 0)
            {
                string s = " ( array parameter ) " + this.DataType.ToString().ToLower(System.Globalization.CultureInfo.InvariantCulture);
                for (int i = 0; i < this.ArrayRank; i++)
                    s += "[]";
                return s + " " + this.Name;
            }
            else
                return " ( parameter by reference ) " + this.DataType.ToString().ToLower(System.Globalization.CultureInfo.InvariantCulture) + " " + this.Name;
		}

        /// <summary>
        /// Maps the data type to a C#-like type name. Color becomes "long", and unmapped types fall
        /// back to the lowercase enum name. One "[]" is appended per array rank, so Double with
        /// rank 2 gives "double[][]".
        /// </summary>
        public virtual string GetFormParType()
        {
            string parType;
            switch (dataType)
            {
                case ScriptDataTypes.Int: parType = "int"; break;
                case ScriptDataTypes.Double: parType = "double"; break;
                case ScriptDataTypes.String: parType = "string"; break;
                case ScriptDataTypes.Boolean: parType = "bool"; break;
                case ScriptDataTypes.Color: parType = "long"; break;
                case ScriptDataTypes.DateTime: parType = "DateTime"; break;
                case ScriptDataTypes.Char: parType = "char"; break;
                case ScriptDataTypes.Void: parType = "void"; break;
                case ScriptDataTypes.Object: parType = "object"; break;
                case ScriptDataTypes.TimeSpan: parType = "TimeSpan"; break;
                case ScriptDataTypes.TimeInterval: parType = "TimeInterval"; break;
                case ScriptDataTypes.TimeZoneInfo: parType = "TimeZoneInfo"; break;
                default: parType = dataType.ToString().ToLower(System.Globalization.CultureInfo.InvariantCulture); break;
            }
            for (int i = 0; i < arrayRank; i++)
                parType += "[]";

            return parType;
        }

        /// <summary>
        /// Strips "[]" from the name so the brackets appear only on the type. A by-ref Int named
        /// "x" gives "ref int x".
        /// </summary>
        internal virtual string GetFormParStr()
        {
            string parStr = GetFormParType() + " " + this.Name.Replace("[]", "");
            if (varType == ScriptVarTypes.ParamByRef)
                parStr = "ref " + parStr;
            return parStr;
        }

        #region IDisposable Members

        public void Dispose()
        {
            owner = null;
        }

        #endregion
    }
   
	/// <summary>
	/// A placeholder parameter that renders as empty text in every display method.
	/// </summary>
	internal class EmptyParameterDescriptor : ParameterDescriptor
	{
        public EmptyParameterDescriptor()
        {
        }
		public override string ToString()
		{
			return "";
		}
        public override string GetFormParType()
        {
            return "";
        }
        internal override string GetFormParStr()
        {
            return "";
        }
    }

	
	/// <summary>
	/// A function entry. Its Key is built from the module, the name and the parameter signature
	/// rather than module.name alone, so overloads can coexist. BuildKey must run after the
	/// parameters and openParams are set and before the descriptor is put into a collection,
	/// because Key is null until then.
	/// </summary>
	public class FunctionDescriptor : Descriptor, IFunctionDescriptor, IDescriptor, IDisposable, ICloneable
	{ 
		DescriptorCollection locals = new DescriptorCollection();
		/// <summary>
		/// Parameters whose names start with this prefix have the text between the prefix and the
		/// last three characters recorded in sendAsIndices.
		/// </summary>
		internal const string SendAsPrefix = "__send_as_";

		private bool openParams;
		internal bool OpenParams
		{
			get { return this.openParams; }
			set { this.openParams = value; }
		}


        private string sendAsIndices;
        public string SendAsIndices
        {
            get { return this.sendAsIndices; }
        }

        public override DescriptorKind DescriptorType
        {
            get { return DescriptorKind.Function; }
        }


		/// <summary>
		/// Gives the name, then " ," per parameter, with the last comma dropped. Two parameters
		/// give "f( , )", and none gives "f()" because the last character is then '(' and nothing
		/// is removed.
		/// </summary>
		public override string DragDropText
		{
			get
			{
				string dragDropText = Name + "(";
				for (int i = 0; i < this.parameters.Count; i++)
					dragDropText += " ,";
				if (dragDropText[dragDropText.Length - 1] == ',')
					dragDropText = dragDropText.Remove(dragDropText.Length - 1, 1);
				return dragDropText + ")";
			}
		}
		private ScriptFuncType funcType;
		public ScriptFuncType FunctType
		{
			get { return this.funcType; }
			set { this.funcType = value; }
		}

        private bool isEntry;
        public bool IsEntry
        {
            get { return this.isEntry; }
        }

        /// <summary>
        /// Setting the entry flag requires every parameter to be a by-value non-array and the
        /// function to be Internal. If either check fails, the error code is returned and isEntry
        /// keeps its old value. Passing false always clears the flag and returns OK. The display
        /// text shows ENTRY only after the next BuildKey.
        /// </summary>
        internal GeneratorReturnCodes CheckEntry( bool isEntry )
        {
            if (isEntry)
            {
                for (int i = 0; i < this.ParamsCount; i++)
                {
                    ParameterDescriptor descr = this.GetParameter(i);
                    if (descr.ArrayRank != 0 || descr.VarType != ScriptVarTypes.ParamByVal)
                        return GeneratorReturnCodes.EntryFunctionParametersError;

                }

                if (this.FunctType != ScriptFuncType.Internal)
                    return GeneratorReturnCodes.EntryFunctionMustBeInternal;
            }

            this.isEntry = isEntry;
            return GeneratorReturnCodes.OK;
        }


		
        bool isMarked;
        internal bool IsMarked
		{
            get { return this.isMarked; }
            set { this.isMarked = value; }
		}

		string functionKey;
		public override string Key
        {
            get { return this.functionKey; }
        }

		/// <summary>
		/// Parameters are walked from the last stored to the first, which undoes the reversed
		/// storage order used by the loaders, so the key lists them in source order. Scalar
		/// by-value parameters add their type, by-ref scalars add "ref0." and the type, and any
		/// array adds "ref" plus its rank. E.g. module "system", name "Max", stored [Double, Int]
		/// by value gives "system.Max.Int.Double". The return type is not part of the key.
		/// </summary>
		internal void BuildKey()
		{
			functionKey = module + "." + name + ".";
			for (int i = parameters.Count - 1; i >= 0; i--)
			{
				ParameterDescriptor descr = (ParameterDescriptor)parameters[i];
                if (descr.VarType == ScriptVarTypes.ParamByVal)
                {
                    if (descr.ArrayRank == 0)
                        functionKey += descr.DataType.ToString() + ".";
                    else
                        functionKey += "ref" + descr.ArrayRank.ToString() + "." + descr.DataType.ToString() + ".";
                }
                else if (descr.VarType == ScriptVarTypes.ParamByRef)
                {
                    if (descr.ArrayRank == 0)
                        functionKey += "ref0." + descr.DataType.ToString() + ".";
                    else
                        functionKey += "ref" + descr.ArrayRank.ToString() + "." + descr.DataType.ToString() + ".";
                }
                else
                    throw new Exception(" function Descriptor overrided Key. Неправильное определение ключа! Разбирайся, почему!");
			}
			// Drops the trailing dot. With no parameters this leaves "module.name". Open-parameter
			// functions get ".OPEN_PARAMS" so they do not clash with the fixed form, and the
			// display text is rebuilt each time.
			functionKey = functionKey.Remove(functionKey.Length - 1, 1);// Delete dot. 
            functionKey += openParams ? ".OPEN_PARAMS" : ""; 
			BuildDisplayText();
		}

        /// <summary>
        /// For external functions the key is prefixed with "dll." and the return type, so "m.f.Int"
        /// returning Double becomes "dll.Double.m.f.Int".
        /// </summary>
        internal string ExternalKey
        {
            get
            {
                if (isExternal)
                {
                    return "dll." + this.ReturnParameter.DataType.ToString() + "." + Key;
                }
                else
                    return Key;
            }
        }

        bool isExternal;
        internal bool IsExternal
		{
            get { return this.isExternal; }
            set { this.isExternal = value; }
		}



        /// <summary>
        /// A local is refused if its key matches a parameter key or an existing local key.
        /// Parameter keys are "local." plus the name, so the clash test only matches locals whose
        /// keys take the same form.
        /// </summary>
        internal GeneratorReturnCodes AddLocal( Descriptor descriptor )
        {
            if (this.parameters.Contains(descriptor.Key))
                return GeneratorReturnCodes.DuplicatedName;
            else if (!locals.Add(descriptor))
                return GeneratorReturnCodes.DuplicatedName;
                        
			return GeneratorReturnCodes.OK;
        }

        internal bool HasLocal( string key )
        {
            return this.locals.Contains(key);
        }

        internal Descriptor GetLocal( string key )
        {
            return this.locals[key];
        }

        /// <summary>
        /// Counts only ScriptVariable locals, giving the 0-based index among them. If descr is not
        /// among them, the loop runs to the end and the result is the number of ScriptVariable
        /// locals minus one, which is -1 only when there are none.
        /// </summary>
        internal int IndexOfVariable(ScriptVariable descr )
        {
            int relIndex = -1;
            for (int i = 0; i < locals.Count; i++)
            {
                ScriptVariable ldescr = locals[i] as ScriptVariable;
                if (ldescr != null)
                {
                    relIndex++;
                    if (ldescr == descr)
                        break;
                }
            }
            return relIndex;
        }

        internal int LocalsCount
        {
            get { return this.locals.Count; }
        }

		private ParameterDescriptor returnParameter;
        internal ParameterDescriptor ReturnParameter
		{
            get { return this.returnParameter; }
            set { this.returnParameter = value; }
		}

        public IValueDescriptor ReturnValueDescriptor
        {
            get { return returnParameter; }
        }


        DescriptorCollection parameters = new DescriptorCollection();
        public int ParamsCount
        {
            get { return parameters.Count; }
        }

        internal ParameterDescriptor GetParameter( int index )
        {
            return (ParameterDescriptor)parameters[index];
        }

        internal int IndexOfParameter( ParameterDescriptor descriptor )
        {
            return parameters.IndexOf(descriptor);
        }

        /// <summary>
        /// Searches from the end and returns a 1-based index, so stored parameter 0 is position 1.
        /// Returns -1 when the parameter is not present.
        /// </summary>
        internal int ParameterPosition( ParameterDescriptor descriptor )
        {
            for (int i = parameters.Count - 1; i >= 0; i-- )
            {
                if (parameters[i] == descriptor)
                    return i + 1;
            }
            return -1;
        }

        internal ParameterDescriptor GetParameter( string name )
        {
            return (ParameterDescriptor)parameters[name];
        }

        public IValueDescriptor GetFormalParameter(int index)
        {
            return this.GetParameter(index);
        }

        /// <summary>
        /// At most 50 parameters are allowed. The send-as index is recorded before the duplicate
        /// check, so it is kept even when the add is refused. Owner is set only when the add
        /// succeeds.
        /// </summary>
        internal GeneratorReturnCodes AddParameter(ParameterDescriptor descriptor)
		{
			if (parameters.Count < 50)
			{
                if (descriptor.Name.StartsWith(SendAsPrefix))
                {
                    string str = descriptor.Name.Remove(0, SendAsPrefix.Length);
                    // Cuts the prefix and then the last three characters, so "__send_as_3abc"
                    // records "3". A name shorter than the prefix plus three characters makes
                    // Remove throw.
                    str = str.Remove(str.Length - 3, 3);

                    sendAsIndices += sendAsIndices.Length > 0 ? ";" + str : str;
                }

                GeneratorReturnCodes res = parameters.Add(descriptor) ? GeneratorReturnCodes.OK : GeneratorReturnCodes.DuplicatedName;
                if (res == GeneratorReturnCodes.OK)
                    descriptor.Owner = this;

				return res;
			}
			else
				return GeneratorReturnCodes.TooManyFormalParameters;
		}

        /// <summary>
        /// Splits the ";"-joined indices and drops empty pieces, so an empty string gives an empty
        /// array. A non-numeric piece makes int.Parse throw FormatException.
        /// </summary>
        public int[] GetSendAsIndices()
        {
            string[] str = this.sendAsIndices.Split(new char[] {';'}, StringSplitOptions.RemoveEmptyEntries);
            int[] ind = new int[str.Length];
            for (int i = 0; i < ind.Length; i++)
                ind[i] = int.Parse(str[i]);
            return ind;
        }

        private CodeLabels.LabelTable labels = new CodeLabels.LabelTable();
        internal CodeLabels.LabelTable Labels
        {
            get { return this.labels; }
        }

        /// <summary>
        /// Each label entry's code item gets, as Operand1, the code item that the table maps to
        /// that label's name. The loop stops at the first unknown label and returns UnknownLabel,
        /// leaving the entries before it already patched.
        /// </summary>
        internal GeneratorReturnCodes ResolveLabels()
        {
            for (int i = 0; i < this.labels.Count; i++)
            {
                CodeLabels.LabelEntry lableAdr = this.labels.GetEntry(i);
                Bytecode.CodeItem code = this.labels.GetLabelCodeItem(lableAdr.Name);
                if (code != null)
                    lableAdr.CodeItem.Operand1 = code;
                else
                    return GeneratorReturnCodes.UnknownLabel;
            }

            return GeneratorReturnCodes.OK;
        }

        /// <summary>
        /// Code items that must jump to the function's return. SetReturnTarget later points each
        /// one's Operand1 at the return operation, so it must run after every reference has been
        /// added.
        /// </summary>
        private ArrayList returnReferences = new ArrayList();
        internal void AddReturnReference(Bytecode.CodeItem codeItem)
        {
            this.returnReferences.Add(codeItem);
        }

        internal void SetReturnTarget(Bytecode.CodeItem retOperation)
        {
            foreach (Bytecode.CodeItem codeItem in returnReferences)
                codeItem.Operand1 = retOperation;
        }

        Bytecode.CodeItem firstCode;
        internal Bytecode.CodeItem FirstCode
        {
            get { return this.firstCode; }
            set { this.firstCode = value; }
        }

        Bytecode.CodeItem lastCode;
        internal Bytecode.CodeItem LastCode
        {
            get { return this.lastCode; }
        }

        /// <summary>
        /// Builds a chain whose newest item is lastCode and whose first-appended item is firstCode.
        /// The new item's Next points back to the previous newest, and that item's Previous points
        /// forward to the new one, so Next runs toward older code.
        /// </summary>
        internal void AppendCode(Bytecode.CodeItem codeItem)
        {
            if (this.firstCode == null)
                this.firstCode = this.lastCode = codeItem;
            else
            {
                this.lastCode.Previous = codeItem;
                codeItem.Next = this.lastCode;
                this.lastCode = codeItem;
            }
        }
        
        /// <summary>
        /// Detaches and returns the newest item, clearing its links and making its Next the new
        /// lastCode. Removing the only item clears both ends. An empty chain returns null.
        /// </summary>
        internal Bytecode.CodeItem RemoveLastCode()
        {
            Bytecode.CodeItem retVal = this.lastCode;
            if (this.lastCode != null)
            {
                if (this.lastCode.Next != null)
                {
                    this.lastCode = this.lastCode.Next;
                    this.lastCode.Previous.Next = null;
                    this.lastCode.Previous.Previous = null;
                    this.lastCode.Previous = null;
                }
                else
                {
                    this.lastCode = null;
                    this.firstCode = null;
                }
            }
            return retVal;
        }

        internal Bytecode.CodeItem CurrentCode
        {
            get { return this.lastCode; }
        }


        /// <summary>
        /// Reads a function definition from XML. The "name", "comment" and "type" attributes are
        /// required, because a missing one makes the Value access throw. "openParams" is optional
        /// and defaults to false. The function type is always System, and the return value gets
        /// module "local", link type Internal and rank 0.
        /// </summary>
        internal static FunctionDescriptor LoadFromXml(XmlNode xmlNode, string module)
        {
            FunctionDescriptor os = new FunctionDescriptor();
            os.Module = module;
            os.Name = xmlNode.Attributes["name"].Value;
            os.Comment = xmlNode.Attributes["comment"].Value;
            System.Xml.XmlAttribute aOpenParams = (System.Xml.XmlAttribute)xmlNode.Attributes.GetNamedItem("openParams");
            os.openParams = aOpenParams != null ? bool.Parse(aOpenParams.Value) : false;
            os.FunctType = ScriptFuncType.System;
            ParameterDescriptor retVal = new ParameterDescriptor();
            retVal.DataType = (ScriptDataTypes)Enum.Parse(typeof(ScriptDataTypes), xmlNode.Attributes["type"].Value);
            System.Xml.XmlAttribute aSize = xmlNode.Attributes["size"];
            if (aSize != null)
                retVal.SetArrayRank(int.Parse(aSize.Value));
            retVal.Owner = os;
            retVal.Module = "local";
            retVal.LinkType = ScriptVarTypes.Internal;
            retVal.SetArrayRank(0);
            os.ReturnParameter = retVal;

            // Child nodes are read last to first so the stored order is reversed, matching what
            // BuildKey and BuildDisplayText expect. Every element child must carry type, name,
            // mode and size attributes.
            for (int k = xmlNode.ChildNodes.Count - 1; k >= 0; k--)
            {
                System.Xml.XmlNode subNode = xmlNode.ChildNodes[k];
                if (subNode.NodeType != System.Xml.XmlNodeType.Element)
                    continue;
                ParameterDescriptor descr = new ParameterDescriptor();

                descr.DataType = (ScriptDataTypes)Enum.Parse(typeof(ScriptDataTypes), subNode.Attributes["type"].Value);
                descr.Owner = os;
                descr.Module = "local";
                descr.Name = subNode.Attributes["name"].Value;
                descr.LinkType = descr.VarType = (ScriptVarTypes)Enum.Parse(typeof(ScriptVarTypes), subNode.Attributes["mode"].Value);
                descr.SetArrayRank(int.Parse(subNode.Attributes["size"].Value));

                os.AddParameter(descr);
            }

            os.BuildKey();
            return os;
        }

        
		internal FunctionDescriptor() 
		{ 
			sendAsIndices = "";
		}

        /// <summary>
        /// Parses a signature id of the form "module.returnType.name.par1.par2...", where each
        /// parameter part can carry ref, refN or cstN markers and "OPEN_PARAMS" marks variadic
        /// functions. The original id is kept as Comment.
        /// </summary>
        internal FunctionDescriptor(string commentID, ScriptFuncType funcType)
            : this()
        {
            // Normalises "bool" to the enum name "Boolean". A trailing ".bool" loses its last four
            // characters and gets "Boolean", so "m.bool.f.bool" becomes "m.Boolean.f.Boolean".
            commentID = commentID.Replace(".bool.", ".Boolean.");
            if (commentID.EndsWith(".bool"))
            {
                commentID = commentID.Remove(commentID.Length - 4);
                commentID += "Boolean";
            }

            string rid = commentID;
            // Turns rank markers into a leading digit and by-ref markers into a "ref" prefix, so
            // ".ref2.Int" becomes ".2Int" and ".ref0.Int" becomes ".refInt". Ranks 1 to 4 are
            // covered, matching SetArrayRank's limit.
            for (int i = 1; i < 5; i++)
            {
                rid = rid.Replace(".ref" + i.ToString() + ".", "." + i.ToString());
                rid = rid.Replace(".cst" + i.ToString() + ".", "." + i.ToString());
            }
            rid = rid.Replace(".ref.", ".ref");
            rid = rid.Replace(".ref0.", ".ref");
            // After these rewrites, paths[0] is the module, paths[1] the return type and paths[2]
            // the name. Every later part is a parameter, so the name itself must not contain a
            // dot.
            string[] paths = rid.Split('.');
            this.Module = paths[0];
            this.Name = paths[2];
            this.Comment = commentID;
            this.funcType = funcType;
            this.openParams = false;

            ParameterDescriptor retVal = new ParameterDescriptor();
            retVal.DataType = (ScriptDataTypes)Enum.Parse(typeof(ScriptDataTypes), paths[1], true);
            retVal.Owner = this;
            retVal.Module = this.Module;
            retVal.LinkType = ScriptVarTypes.Internal;
            retVal.SetArrayRank(0);
            this.ReturnParameter = retVal;

            // Parameters are read from the last part back to the fourth, so they are stored in
            // reverse and named by source position. E.g. "system.int.Max.int.double" stores Double
            // as param1 first, then Int as param0. A leading digit sets the rank, a "ref" prefix
            // makes the parameter by-ref, and case is ignored when parsing the type.
            for (int i = paths.Length - 1; i > 2; i--)
            {
                ParameterDescriptor descr = new ParameterDescriptor();
                descr.VarType = ScriptVarTypes.ParamByVal;

                string sRealParType = paths[i];
                if (sRealParType == "OPEN_PARAMS")
                    openParams = true;
                else
                {
                    int nDim = 0;
                    if (Char.IsDigit(sRealParType[0]))
                    {
                        nDim = int.Parse(sRealParType[0].ToString());
                        sRealParType = sRealParType.Remove(0, 1);
                    }
                    if (sRealParType.StartsWith("ref"))
                    {
                        sRealParType = sRealParType.Remove(0, 3);
                        descr.VarType = ScriptVarTypes.ParamByRef;
                    }
                    descr.DataType = (ScriptDataTypes)Enum.Parse(typeof(ScriptDataTypes), sRealParType, true);
                    descr.Owner = this;
                    descr.Module = this.Module;
                    descr.Name = "param" + (i - 3).ToString();
                    descr.LinkType = ScriptVarTypes.Internal;
                    descr.SetArrayRank(nDim);
                    this.AddParameter(descr);
                }
            }

            this.BuildKey();
        }

        /// <summary>
        /// Builds the id from the separate parts and then renames the parameters from the
        /// ";"-separated list. The names are applied in stored order, which is reverse source
        /// order, and a list shorter than ParamsCount makes the indexer throw.
        /// </summary>
        internal FunctionDescriptor( string moduleName, string returnType, string fullname, ScriptFuncType funcType, string paramNames )
            : this( moduleName + "." + returnType + "." + fullname, funcType )
		{
			string[] parNames = paramNames.Split(";".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
			List<ParameterDescriptor> pars = new List<ParameterDescriptor>();
			for (int i = 0; i < ParamsCount; i++)
			{
				ParameterDescriptor p = this.GetParameter(i);
				p.Name = parNames[i];
				pars.Add(p);
			}
			// Renaming changes each parameter's "local." key, so the collection is emptied and
			// refilled to re-key the hashtable in the same order. Refilling calls parameters.Add
			// directly, so sendAsIndices is not recomputed.
			this.parameters.Clear();
			foreach (ParameterDescriptor p in pars)
				this.parameters.Add(p);
			this.BuildKey();
		}


        /// <summary>
        /// The header is picked in this priority: entry function, module "system", module
        /// "platform", Imported type, otherwise the FunctType name. E.g. system Max returning Int
        /// with source parameters int param0, double param1 gives "System function int Max(int
        /// param0, double param1)" followed by a line break and the Comment.
        /// </summary>
        private void BuildDisplayText()
        {
            displayText = "";
            if (this.IsEntry)
                displayText = (this.IsEntry ? "ENTRY " : "") + this.ReturnParameter.GetFormParType() + " " + this.Name + "(";
            else if( Module == "system" )
				displayText =  "System function " + this.ReturnParameter.GetFormParType() + " " + this.Name + "(";
			else if( Module == "platform" )
				displayText =  "Platform function " + this.ReturnParameter.GetFormParType() + " " + this.Name + "(";
			else if( this.FunctType == ScriptFuncType.Imported )
				displayText = "Imported from " + this.Module + " function " +this.ReturnParameter.GetFormParType() + " " + this.Name + "(";
			else
				displayText =  this.FunctType + " function " + this.ReturnParameter.GetFormParType() + " " + this.Name + "(";

			// Walks parameters from last stored to first, which gives source order, matching
			// BuildKey.
			for (int i = parameters.Count - 1; i >= 0; i-- )
			{
				ParameterDescriptor descr = (ParameterDescriptor)parameters[i];
                displayText += descr.GetFormParStr() + ", ";
			}

			// Removes the trailing ", " left by the loop. With no parameters the text ends in "("
			// and nothing is removed.
			if (displayText[displayText.Length - 1] == ' ' && displayText[displayText.Length - 2] == ',')
				displayText = displayText.Remove(displayText.Length - 2, 2);

			if (openParams)
                displayText += parameters.Count > 0 ? ", ..." : "...";

			displayText += ")\r\n" + this.Comment;

			// A compact signature with types and ref markers but no names, e.g. "Max(int, double)"
			// or "Print(string, ...)" for open parameters.
			dictionaryView = this.Name + "(";

			for( int i = parameters.Count - 1; i >= 0; i-- )
			{
				ParameterDescriptor descr = (ParameterDescriptor)parameters[i];
				dictionaryView += string.Format( "{0}{1}, ", descr.VarType == ScriptVarTypes.ParamByRef ? "ref " : "", descr.GetFormParType() );
			}
			if (parameters.Count > 0)
				dictionaryView = dictionaryView.Remove(dictionaryView.Length - 2, 2);

			if (openParams)
				dictionaryView += parameters.Count > 0 ? ", ..." : "...";

            dictionaryView += ")";
        }

		string displayText;
		string dictionaryView;


        object tag;
        public object Tag
        {
            get { return this.tag; }
            set { this.tag = value; }
        }
        
		public override string ToString()
		{
			return displayText;
		}

        public string DictionaryView
        {
            get { return dictionaryView; }
        }


        #region IDisposable Members

        /// <summary>
        /// Disposes and drops the locals, the parameters and the return value, and clears the code
        /// chain and label links. Afterwards most members throw NullReferenceException, so the
        /// descriptor must not be used again.
        /// </summary>
        public void Dispose()
        {
            if (locals != null)
            {
                locals.DisposeAll();
                locals = null;
            }
            if (returnParameter != null)
            {
                returnParameter.Dispose();
                returnParameter = null;
            }
            if (parameters != null)
            {
                parameters.DisposeAll();
                parameters = null;
            }
            labels = null;
            if (returnReferences != null)
            {
                this.returnReferences.Clear();
                this.returnReferences = null;
            }
            firstCode = null;
            lastCode = null;
        }

        #endregion

        #region ICloneable Members

        /// <summary>
        /// Creates fresh parameter objects owned by the clone, keeping the stored order and
        /// rebuilding the key and send-as indices through AddParameter. Locals, labels, code, Tag,
        /// IsEntry and IsExternal are not carried over, and the return value's rank is set to 0.
        /// </summary>
        public object Clone()
        {
            FunctionDescriptor clone = new FunctionDescriptor();
            clone.Module = this.Module;
            clone.Name = this.Name;
            clone.Comment = this.Comment;
            clone.openParams = this.openParams;
            clone.funcType = this.funcType;

            ParameterDescriptor retVal = new ParameterDescriptor();
            retVal.DataType = this.returnParameter.DataType;
            retVal.Owner = clone;
            retVal.Module = this.returnParameter.Module;
            retVal.LinkType = this.returnParameter.LinkType;
            retVal.SetArrayRank(0);
            clone.ReturnParameter = retVal;

            for (int i = 0; i < this.ParamsCount; i++)
            {
                ParameterDescriptor descr = this.GetParameter(i);
                ParameterDescriptor parDescr = new ParameterDescriptor();

                parDescr.DataType = descr.DataType;
                parDescr.Owner = clone;
                parDescr.Module = descr.Module;
                parDescr.Name = descr.Name;
                // The clone takes LinkType and VarType each from the matching source property.
                parDescr.LinkType = descr.LinkType;
                parDescr.VarType = descr.VarType;
                parDescr.SetArrayRank(descr.ArrayRank);

                clone.AddParameter(parDescr);
            }

            clone.BuildKey();
            return clone;
        }

        #endregion
    }
	

    /// <summary>
    /// Adds an index from Name to every descriptor with that name, such as overloads that differ
    /// only in key. Only Add, Remove(string) and Clear maintain this index. SetDescriptor and
    /// RemoveDescriptor in the base class bypass it.
    /// </summary>
    internal class NamedDescriptorCollection : DescriptorCollection
	{
		Dictionary<string, List<Descriptor>> descriptorsByName;
		/// <summary>
		/// This one shared list is returned for every unknown name, so callers must not add to it.
		/// </summary>
		static List<Descriptor> emptyList = new List<Descriptor>();

		internal NamedDescriptorCollection()
		{
			this.descriptorsByName = new Dictionary<string, List<Descriptor>>();
		}

		internal List<Descriptor> GetAllByName(string name)
		{
			List<Descriptor> res = null;
			if (descriptorsByName.TryGetValue(name, out res))
				return res;
			else
				return emptyList;
		}

		/// <summary>
		/// Indexes by name only after the base collection accepts the key, so a refused duplicate
		/// never reaches the name lists.
		/// </summary>
		internal override bool Add(Descriptor descriptor)
		{
			if (base.Add(descriptor))
			{
				string name = descriptor.Name;
				List<Descriptor> list = null;
				if( ! descriptorsByName.TryGetValue(name, out list ) )
				{
					list = new List<Descriptor>(1);
					descriptorsByName[name] = list;
				}
				list.Add(descriptor);
				return true;
			}
			else
				return false;
		}
          
		/// <summary>
		/// Takes the removed descriptor out of its name list. The list stays in the dictionary even
		/// when it becomes empty.
		/// </summary>
		internal override Descriptor Remove(string key)
		{
			Descriptor res = base.Remove(key);
			if (res != null)
			{
				List<Descriptor> list = null;
				if (descriptorsByName.TryGetValue(res.Name, out list))
				{
					list.Remove(res);
				}
			}
			return res;
		}

		internal override void Clear()
		{
			descriptorsByName.Clear();
			base.Clear();
		}
	}


	/// <summary>
	/// A script variable subclass whose only difference is reporting itself as a Constant
	/// descriptor.
	/// </summary>
	internal class ConstantDescriptor2 : ScriptVariable
	{
        public override DescriptorKind DescriptorType
        {
            get { return DescriptorKind.Constant; }
        }
	}



}
