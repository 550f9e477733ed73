/*
 * Loads the language definitions from an XML resource embedded in the executing assembly into one
 * lazily created registry. The registry looks languages up by enum value or file extension.
 * Through BuildDescriptors it adds to the C# and VB definitions the public constants, properties
 * and methods that reflection finds on given .NET types. It then copies comments onto those
 * members from the descriptors of two reference languages. The other namespaces hold plain data
 * carriers: a label table for code generation, the exported and imported constants, functions and
 * variables of a module with their XML forms and descriptor conversions, and the constant
 * descriptor with its display text.
 */
namespace LanguageConfig
{
	using System;
    using System.IO;
	using System.Xml;
	using System.Reflection;
    using System.Collections;
    using System.Collections.Generic;
																						
    using Bytecode;
	using App.Scripting;	// Тип Solution
    using Descriptors;
    using Runtime;
    using Runtime.Shared;
                 
    /// <summary>
    /// Holds one list of language definitions, read once in the private constructor; Instance is
    /// the only way to get a registry, so every caller shares that list and everything
    /// BuildDescriptors appends to it.
    /// </summary>
    public class LanguageRegistry 
    {
        /// <summary>
        /// Filled in the order of the languages element's child nodes; each lookup returns the
        /// first entry that matches, so that order decides ties.
        /// </summary>
        private List<LanguageDefinition> languages = null;
       
        
		/// <summary>
		/// Every enum value whose integer is 100 or more counts as custom; all values below 100 do
		/// not.
		/// </summary>
		public static bool IsCustomLanguage(	ProgramLanguage  lang)
		{
			return ((int)(lang) >= 100); // checking if the lang is a e-language
		}
		// A language the program compiles from source (the custom languages, C# among them): the builder makes a
		// ScriptModule for it, as Solution.AddModule does.
		public static bool IsScriptLanguage(ProgramLanguage lang) => IsCustomLanguage(lang);
		public static bool IsMikaelNov(ProgramLanguage lang)
		{
			return lang == ProgramLanguage.MIKAEL_NOV; // checking if the processed lang is MikaelNov
		}
     
		// Получить доступ к экземпляру класса языка и всем его данным
		public LanguageDefinition FindByLanguage(ProgramLanguage lang)
        {
			// Linear scan; a value that no definition carries makes this throw a plain Exception
			// instead of returning null, so callers need not test the result for null.
			foreach(LanguageDefinition item in languages)
			{
				if(item.Language == lang)
					return item;
			}
           
			throw new Exception("CIE (Critical Internal Error): Unknown Language \"" + lang.ToString() + "\"");
		}
	
		public LanguageDefinition FindByExtension(string extension)
		{
			// Only the argument is lower-cased, so a match requires the FileExtensions entries to
			// be stored in lower case; "Py" becomes "py" and matches only an entry written exactly
			// "py". No match throws rather than returning null.
			string ext = extension.ToLower();

			foreach(LanguageDefinition item in languages)
			{
				if(item.FileExtensions.Contains(ext))
					return item;
			}
            
			throw new Exception("CIE (Critical Internal Error): Unknown extension \"" + extension + "\"");
		}

        public List<LanguageDefinition> AllLanguages
		{
			get
			{
				// Returns the registry's own list, not a new one, so adding or removing items
				// through it changes what every lookup sees.
				return languages;
			}
		}
        // returns the languages that are not hidden
        public List<LanguageDefinition> ActiveLanguages
        {
            get
            {
                // Builds a new list on each read; an entry is kept whenever its Hidden is anything
                // other than true.
                return languages.FindAll(x => x.Hidden != true);
            }
        }
        public List<string> AllExtensions
        {
			get
			{
                // Extensions are concatenated in language order and duplicates are kept; if
                // languages were null the result would be an empty list instead of an exception.
                List<string> msc = new List<string>();
			
				if(languages != null)
				{
					foreach(LanguageDefinition item in languages)
					{
						msc.AddRange(item.FileExtensions);
					}
				}
				
                return msc;
			}
        }
    
		// Private constructor
		private LanguageRegistry()
		{
			// Load information about all languages...
			XmlNode languagesNode = LoadLanguageXml("", "LanguagesDesciptor").GetElementsByTagName("languages")[0];
            // The resource is requested with an empty language name, so the file sits directly
            // under the languages namespace; if it is missing, LoadXmlResource returns null, the
            // call above throws, and no registry is created.
            languages = new List<LanguageDefinition>(languagesNode.ChildNodes.Count);

			// One LanguageDefinition per child node, in document order, which is the order the
			// lookups scan.
			for(int i = 0; i < languagesNode.ChildNodes.Count; i++)
				languages.Add(new LanguageDefinition(languagesNode.ChildNodes[i]));
        }
		
		// Дополняет описания языков функциями и константами переданных типов
		// и переносит в них комментарии из эталонных языков
        bool  descriptorsEnabled = true;
		/// <summary>
		/// Order matters here: the reference collections are filled first, then C# and VB each
		/// receive the reflected members of types, and only after that are comments copied onto
		/// them. Each call appends the members again, because nothing here removes entries an
		/// earlier call added. The method returns at once when descriptorsEnabled is false.
		/// </summary>
		public void BuildDescriptors(Solution solution, params System.Type[] types)
		{
			if(descriptorsEnabled == false)
				return;
		
			LanguageDefinition langBnf = null;
			LanguageDefinition langCSharp = null;
			LanguageDefinition langVB = null;
			LanguageDefinition langMNov = null;
			
			int langCount = 0; // langCount нужен для оптимизации... выходим из цикла как только нашли эталонный язык
			for(int i = 0; i < languages.Count; i++)
			{
				// The scan stops once all four languages have been seen; a language absent from
				// the list leaves its variable null, and its block below is skipped.
				if(langCount == 4)
					break;
			
				switch(languages[i].Language)
				{
				case ProgramLanguage.CSharp:
					langCSharp = languages[i];
					langCount ++;
					break;
				case ProgramLanguage.VB:
					langVB = languages[i];
					langCount ++;
					break;
				case ProgramLanguage.MIKAEL_NOV:
					langMNov = languages[i];
					langCount ++;
					break;
				case ProgramLanguage.OLDLanguage:
					langBnf = languages[i];
					langCount ++;
					break;
				default:
					break;
				};
			}
			
			// The reference collections hold the built-in functions and variables of the langBnf
			// and langMNov definitions, plus the exportable descriptors of the project each
			// returns for this solution.
			DescriptorCollection etalonFuncCollection = new DescriptorCollection();
			DescriptorCollection etalonVarCollection = new DescriptorCollection();

			if(langBnf != null)
			{
				etalonFuncCollection.AddRange(langBnf.Functions);
				// GetProject may return null, and then only the definition's own Functions and
				// Variables go in; otherwise the same exportable descriptors are added to both the
				// function and the variable collection.
				ProjectModule bnfSolution = langBnf.GetProject(solution);
				if(bnfSolution != null)
				{
					etalonFuncCollection.AddRange(bnfSolution.GetExportableDescriptors());
				}

				etalonVarCollection.AddRange(langBnf.Variables);
				if(bnfSolution != null)
				{ 
					etalonVarCollection.AddRange(bnfSolution.GetExportableDescriptors());
				}
			}
			
			if(langMNov != null)
			{
				etalonFuncCollection.AddRange(langMNov.Functions);
				ProjectModule mNovSolution = langMNov.GetProject(solution);
				if(mNovSolution != null)
				{
					etalonFuncCollection.AddRange(langMNov.GetProject(solution).GetExportableDescriptors());
				}
				
				etalonVarCollection.AddRange(langMNov.Variables);
				if(mNovSolution != null)
				{
					etalonVarCollection.AddRange(langMNov.GetProject(solution).GetExportableDescriptors());
				}
			}
			
			if(langCSharp != null)
			{
				// Готовим языковое окружение...
				PrepareLanguage(langCSharp, types);
				
				// Reflection has already run, so the new members are present in Functions and
				// Variables when they are gathered here; the boolean tells CopyComments whether to
				// rebuild function keys.
				DescriptorCollection langFuncCollection = new DescriptorCollection();
				DescriptorCollection langVarCollection = new DescriptorCollection();
				
				langFuncCollection.AddRange(langCSharp.Functions);
				CopyComments(etalonFuncCollection, langFuncCollection, true);
				
				langVarCollection.AddRange(langCSharp.Variables);
				CopyComments(etalonVarCollection, langVarCollection, false);
			}
			
			if(langVB != null)
			{
				// Готовим языковое окружение...
				PrepareLanguage(langVB, types);

				// Same steps as for C#, against the same reference collections, so both languages
				// take their comments from one source.
				DescriptorCollection langFuncCollection = new DescriptorCollection();
				DescriptorCollection langVarCollection = new DescriptorCollection();					
				
				langFuncCollection.AddRange(langVB.Functions);
				CopyComments(etalonFuncCollection, langFuncCollection, true);
					
				langVarCollection.AddRange(langVB.Variables);
				CopyComments(etalonVarCollection, langVarCollection, false);
			}
		}
	
		/// <summary>
		/// Each type is reflected on its own, in the order given; with no types passed, nothing is
		/// added.
		/// </summary>
		private void PrepareLanguage(LanguageDefinition langDef, System.Type[] types)
		{
			foreach(System.Type item in types)
			{
				CollectTypeMembers(langDef, item);
			}
		}
	
		/// <summary>
		/// Gathers into local collections and appends to langDef only at the end, so an exception
		/// thrown while reading methods leaves the definition unchanged; a null type appends two
		/// empty collections.
		/// </summary>
		private void CollectTypeMembers(LanguageDefinition langDef, Type targetType)
		{
			DescriptorCollection cachedFunctions = new DescriptorCollection();
			DescriptorCollection cachedVariables = new DescriptorCollection();
			
			System.Type type = targetType;
			if(type != null)
			{
				// The module is the last dot-separated piece of Type.Name, which carries no
				// namespace, so it is normally the type's simple name; a type named Geometry gives
				// module "Geometry".
				string[] namespaces = type.Name.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
	            string module = namespaces[namespaces.Length - 1]; // last should be the class name
				// Собираем информацию о константах...
	            System.Reflection.FieldInfo[] fields = type.GetFields();
	
	            // GetFields with no flags returns the public instance and static fields; the test
	            // below keeps only const fields, which are literal and not readonly.
	            foreach (System.Reflection.FieldInfo fieldInfo in fields)
	            {
					// Определяем константу...
	                if (fieldInfo.IsLiteral && !fieldInfo.IsInitOnly)
	                {
	                    // Any exception while reading one field is caught and that field is
	                    // skipped; descriptors already added for it from earlier attributes stay.
	                    try
	                    {
							object[] customAttributes = fieldInfo.GetCustomAttributes(typeof(PlatformFunctionAttribute), false);
							// A field carrying the attribute is described only by the attribute's
							// XML, under module "platform"; an attribute whose XmlDefinition has
							// no '<' adds nothing, so such a field can end up with no descriptor
							// at all.
							if(customAttributes.Length > 0)
							{
								for(int i = 0; i < customAttributes.Length; i++)
								{
									PlatformFunctionAttribute referenceAttribute = customAttributes[i] as PlatformFunctionAttribute;
									if(referenceAttribute != null && referenceAttribute.XmlDefinition.Contains("<"))
									{
										System.Xml.XmlDocument tmpDoc = new System.Xml.XmlDocument();
										XmlNode xmlVarItemNode = tmpDoc.ReadNode(new XmlTextReader(new StringReader(referenceAttribute.XmlDefinition)));
										cachedVariables.Add(ConstantDescriptor.ReadFromXml(xmlVarItemNode, "platform"));
									}
								}
							}
							else
							{
		                        // Without the attribute, the constant is built from reflection:
		                        // the raw const value, an empty comment, the class name as module
		                        // and the Internal link type.
		                        ConstantDescriptor suspectedVarItem = new ConstantDescriptor();
		                        suspectedVarItem.Name = fieldInfo.Name;
		                        suspectedVarItem.DataType = ScriptUtilities.GetScriptDataType(fieldInfo.FieldType);
		                        suspectedVarItem.Comment = "";
		                        suspectedVarItem.Module = module;
		                        suspectedVarItem.Value = fieldInfo.GetRawConstantValue();
		                        suspectedVarItem.LinkType = ScriptVarTypes.Internal;
		
		                        cachedVariables.Add(suspectedVarItem);
		                    }
	                    }
	                    catch(Exception)
	                    {
	                    }
	                }
	            } // out of for (fields)
	
	            // Собираем информацию о методах и свойствах...
	            System.Reflection.MethodInfo[] methods = type.GetMethods(BindingFlags.DeclaredOnly      |
	                                                                     BindingFlags.Instance          |
	                                                                     BindingFlags.InvokeMethod      |
	                                                                     BindingFlags.Public            |
	                                                                     BindingFlags.Static);
				// A property's getter and setter map to one name, so this list turns the second
				// accessor of each property into a no-op.
				List<string> processedPropertyNames = new List<string>();
	            foreach (MethodInfo methodInfo in methods)
	            {
					// Names containing Dispose anywhere, and the add_ and remove_ event accessors,
					// are left out; methods inherited from base types are already excluded by
					// DeclaredOnly.
					if(!methodInfo.Name.Contains("Dispose") &&
					   !methodInfo.Name.StartsWith("add_") &&
					   !methodInfo.Name.StartsWith("remove_"))
					{
					    ParameterInfo[] paramInfos = methodInfo.GetParameters();
		
		                // Определяем свойство...
		                if ((methodInfo.Name.StartsWith("get_") ||
		                    methodInfo.Name.StartsWith("set_")))
		                {
							// Every occurrence of each prefix is removed, not only a leading one;
							// get_Width in class Shape gives "Shape.Width".
							string propertyFullName = module + "." + methodInfo.Name.Replace("set_", "")
															.Replace("get_", "")
															.Replace("add_", "")
															.Replace("remove_", "");
					    
							if(processedPropertyNames.Contains(propertyFullName))
								continue;
							else
								processedPropertyNames.Add(propertyFullName);
							
							
		                    // A property becomes a ScriptVariable whose data type comes from the
		                    // return type of whichever accessor is met first.
		                    ScriptVariable svgFunctionCode = ScriptVariable.FromDescriptor(new InputItem(propertyFullName, "", ScriptUtilities.GetScriptDataType(methodInfo.ReturnType), 0, null));
							cachedVariables.Add(svgFunctionCode);
		                }
		                else // Обычная функция
		                {
							// Ordinary methods follow the same attribute rule as constants, read
							// through FunctionDescriptor.LoadFromXml with module "platform".
							object[] customAttributes = methodInfo.GetCustomAttributes(typeof(PlatformFunctionAttribute), false);
							if(customAttributes.Length > 0)
							{
								for(int i = 0; i < customAttributes.Length; i++)
								{
									PlatformFunctionAttribute referenceAttribute = customAttributes[i] as PlatformFunctionAttribute;
									if(referenceAttribute != null && referenceAttribute.XmlDefinition.Contains("<"))
									{
										System.Xml.XmlDocument tmpDoc = new System.Xml.XmlDocument();
										XmlNode xmlFuncItemNode = tmpDoc.ReadNode(new XmlTextReader(new StringReader(referenceAttribute.XmlDefinition)));
										cachedFunctions.Add(FunctionDescriptor.LoadFromXml(xmlFuncItemNode, "platform"));
									}
								}
							}
							else
							{
			                    // The function name encodes the parameter types, so overloads get
			                    // distinct names. Sum(a, params rest) gives parameters "a;rest"
			                    // and name "Sum.<type of a>.OPEN_PARAMS". A method with no
			                    // parameters gives "Sum." trimmed to "Sum", with empty parameters.
			                    string parameters = string.Empty;
			                    string funcName = methodInfo.Name + ".";
			
			                    foreach (ParameterInfo pi in paramInfos)
			                    {
									parameters += pi.Name + ";";
									if(Attribute.IsDefined(pi, typeof(ParamArrayAttribute)))
									{
										funcName += "OPEN_PARAMS.";
									}
									else
										funcName += ScriptUtilities.GetScriptDataType(pi.ParameterType).ToString() + ".";
			                    }
			
								// TrimEnd strips only trailing separators, which drops the last
								// ';' and '.' that the loop appended.
								parameters = parameters.TrimEnd(new char[] { ';' });
			                    funcName = funcName.TrimEnd(new char[] { '.' });
								
			                    ScriptDataTypes returnType = ScriptUtilities.GetScriptDataType(methodInfo.ReturnType);
			                    // Reflected methods are recorded as System functions with the
			                    // class name as module and the script type of the return value.
			                    FunctionDescriptor func = new FunctionDescriptor(module,
			                                            returnType.ToString(),
			                                            funcName,
			                                            ScriptFuncType.System,
			                                            parameters);
								cachedFunctions.Add(func);
							}
		                }
					}
	            } // out of for (methods)
	        } // out of if (type)
			
			// The appends happen only here, after both loops have finished, so langDef sees either
			// all members of the type or none.
			langDef.Functions.AddRange(cachedFunctions);
			langDef.Variables.AddRange(cachedVariables);
		}
	
		// Вспомогательный метод, переносит комментарии из эталонной коллекции в добавленные объекты
		private void CopyComments(DescriptorCollection etalonFuncCollection, DescriptorCollection otherFuncCollection, bool isFuncCollection)
		{
			// Each target descriptor's comment is looked up in three steps. First the key with
			// every "Color" replaced by "DateTime", then the same with "long", then a scan for the
			// first reference entry with the same Name, compared case-sensitively. Without any
			// match the comment is left as it was.
			foreach(Descriptor item in otherFuncCollection)
			{
				// For a key without Color, both variants equal the key itself, so the first lookup
				// is an exact match; a key with Color twice gets both occurrences replaced.
				string newKey = item.Key.Replace("Color", "DateTime");
				string newKey2 = item.Key.Replace("Color", "long");
				if(etalonFuncCollection.Contains(newKey))
				{
					item.Comment = etalonFuncCollection[newKey].Comment;
					if(isFuncCollection)
					{
						FunctionDescriptor func = item as FunctionDescriptor;
						if(func != null)
						{
							// A function's key is rebuilt after its comment is set, and only for
							// function collections; variables keep their key.
							func.BuildKey();
						}
					}
				}
				else if(etalonFuncCollection.Contains(newKey2))
				{
					item.Comment = etalonFuncCollection[newKey2].Comment;
					if(isFuncCollection)
					{
						FunctionDescriptor func = item as FunctionDescriptor;
						if(func != null)
						{
							func.BuildKey();
						}
					}
				}
				else
				{
					for(int i = 0; i < etalonFuncCollection.Count; i++)
					{
						if(etalonFuncCollection[i].Name == item.Name)
						{
							item.Comment = etalonFuncCollection[i].Comment;
							if(isFuncCollection)
							{
								FunctionDescriptor func = item as FunctionDescriptor;
								if(func != null)
								{
									func.BuildKey();
								}
							}
							// The first reference entry with a matching name wins.
							break;
						}
					}
				}
			}
		}

        /// <summary>
        /// Null until the first read of Instance.
        /// </summary>
        static LanguageRegistry instance = null;
        public static LanguageRegistry Instance
		{
			get
			{
				// Later reads return the same object, so the language XML is loaded only once per
				// process.
				if (instance != null)
					return instance;

				instance = new LanguageRegistry();
				return instance;
			}
		}
	
			

		// Поиск и загрузка ресурса в сборке
        public static StreamReader OpenManifestResource(Assembly assembly, string fullName)
        {
            try
            {
                // Returns null both for a resource name the assembly lacks and for any exception;
                // the caller owns the returned reader and must dispose it.
                Stream stre = assembly.GetManifestResourceStream(fullName);

                if (stre == null)
                    return null;
                
                return new StreamReader(stre);
            }
            catch (Exception)
            {
                return null;
            }
        }
        // Аналогично выше, только поиск по умолчанию в текущей сборке
        internal static StreamReader OpenResource(string fullName)
        {
            // GetExecutingAssembly is the assembly holding this code, so resources of other
            // assemblies need OpenManifestResource.
            return OpenManifestResource(Assembly.GetExecutingAssembly(), fullName);
        }

        internal static XmlDocument LoadXmlResource(String fullName)
        {
            // The using block disposes the reader after loading; a missing resource gives null,
            // while malformed XML throws from Load.
            using (StreamReader stre = OpenResource(fullName))
            {
                if (stre != null)
                {
                    XmlDocument doc = new XmlDocument();
                    doc.Load(stre);
                    return doc;
                }
            }
            return null;
        }

        internal static string ReadResourceText(String fullName)
        {
            // Same null rule as LoadXmlResource; the whole resource text is returned as one
            // string.
            using (StreamReader stre = OpenResource(fullName))
            {
                if (stre != null)
                {
                    return stre.ReadToEnd();
                }
            }
            return null;
        }

        // Чтение документа
        internal static XmlDocument LoadLanguageXml(String languageName, String fileName)
        {
            // A non-empty language name becomes its own path segment: ("X", "F") gives namespace +
            // ".X.F.xml", while an empty one gives namespace + ".F.xml".
            if (languageName != String.Empty)
                languageName += ".";

            return LanguageRegistry.LoadXmlResource(Charting.AppConfig.LanguagesNamespace + "." + languageName + fileName + ".xml");
        }
    } // out of class LanguageRegistry
} // out of LanguageConfig

namespace CodeLabels
{
    using System;
    using System.Collections;

    using Bytecode;

	/// <summary>
	/// Immutable pair of a label name and its CodeItem, set once in the constructor.
	/// </summary>
	internal class  LabelEntry  // LabelEntry is a LabelTable's stack item
	{
		private string  name; // label name
		private Bytecode.CodeItem  codeItem; // ссылка на объект CodeItem

		internal string  Name 
		{
			get
			{
				return name;
			}
		}
		
		internal Bytecode.CodeItem  CodeItem 
		{
			get
			{
				return codeItem;
			}
		}

		internal LabelEntry(string name, Bytecode.CodeItem codeItem)
		{
			this.name = name;
			this.codeItem = codeItem;
		}
	}

	/// <summary>
	/// Keeps two separate stores. One is a hashtable from label name to CodeItem, filled by
	/// AddLabel with duplicate detection. The other is an ordered list of entries, filled by
	/// AppendEntry, which accepts duplicates. Count and GetEntry see only the list and
	/// GetLabelCodeItem only the hashtable, so adding to one never updates the other.
	/// </summary>
	internal class  LabelTable
	{
		private Hashtable  labels = new Hashtable();
		private ArrayList  entries = new ArrayList();

		// takes the label and the CodeItem
		internal ScriptCompilerServices.CodeGenerator.GeneratorReturnCodes  AddLabel(string name, Bytecode.CodeItem codeItem)
		{
			// The first registration of a name wins; a second AddLabel with that name changes
			// nothing and reports DuplicatedLabel, and a null name makes Hashtable throw
			// ArgumentNullException.
			if (!labels.ContainsKey(name))
			{
				labels.Add(name, codeItem);
				return ScriptCompilerServices.CodeGenerator.GeneratorReturnCodes.OK;
			}
			else
				return ScriptCompilerServices.CodeGenerator.GeneratorReturnCodes.DuplicatedLabel;
		}

		// takes the label name and returns the CodeItem
		internal Bytecode.CodeItem  GetLabelCodeItem(string name)
		{
			// Hashtable returns null for a name never added, so an unknown label yields null
			// rather than an exception.
			return (Bytecode.CodeItem)(labels[name]);
		}

		// получение доступа к stack-item (имя, CodeItem)
		internal LabelEntry  GetEntry(int index)
		{
			// The index runs from 0 to Count - 1 in append order; outside that range ArrayList
			// throws ArgumentOutOfRangeException.
			return (LabelEntry)(entries[index]);
		}

		internal int  Count 
		{
			get
			{
				return entries.Count;
			}
		}

		// push
		internal void  AppendEntry(string name, Bytecode.CodeItem codeItem)
		{
			// Entries keep insertion order, and the same name may appear several times.
			entries.Add(new LabelEntry(name, codeItem));
		}
	}    
} // out of CodeLabels

namespace ModuleExports
{
    using System;
    using System.Xml;
    using ConnectionState = ModuleExports.ImportedConstRefKind;
                         
    using Descriptors;
	using Bytecode;
	using Runtime.Shared;

	// Структура данных для хранения экспортируемых констант (expConstItem)
	internal class ExportedConstant
	{
		/// <summary>
		/// Expected in the form Module.Name, because ToDescriptor splits it on the dot.
		/// </summary>
		private string fullName;
		private Runtime.Shared.ScriptDataTypes dataType;
		private object constValue;
		private string comment;

		internal string FullName
		{
			get { return fullName; }
			set { fullName = value; }
		}

		internal Runtime.Shared.ScriptDataTypes DataType
		{
			get { return dataType; }
			set { dataType = value; }
		}

		internal object Value
		{
			get { return constValue; }
			set { constValue = value; }
		}

		internal string Comment
		{
			get { return comment; }
			set { comment = value; }
		}

		internal ExportedConstant(string fullName, Runtime.Shared.ScriptDataTypes dataType, object value, string comment)
		{
			this.fullName = fullName;
			this.dataType = dataType;
			constValue = value;
			this.comment = comment;
		}

		// <expConstItem fullName="string" dataType="int" value="object" comment="string" />
		internal XmlNode ToXmlNode()
		{
			// A null comment is written as an empty string, so the attribute always exists for
			// FromXmlNode to read.
			XmlElement newNode = ScriptUtilities.CreateElement("expConstItem");
			newNode.Attributes.Append(ScriptUtilities.CreateAttribute("fullName", fullName));
			newNode.Attributes.Append(ScriptUtilities.CreateAttribute("dataType", dataType));
			newNode.Attributes.Append(ScriptUtilities.CreateAttribute("value", constValue));
			newNode.Attributes.Append(ScriptUtilities.CreateAttribute("comment", comment == null ? "" : comment));
			return newNode;
		}

		internal static ExportedConstant FromXmlNode(XmlNode xmlNode)
		{
			// All four attributes are required, and a missing one makes .Value throw
			// NullReferenceException; the dataType name is matched ignoring case.
			string fullName = xmlNode.Attributes["fullName"].Value;
			Runtime.Shared.ScriptDataTypes dataType = (Runtime.Shared.ScriptDataTypes)
								Enum.Parse(typeof(Runtime.Shared.ScriptDataTypes), xmlNode.Attributes["dataType"].Value, true);
			string valueText = xmlNode.Attributes["value"].Value;
			object value = null;
			// The value text is turned back into a typed object by data type. Color is stored as
			// an int, and types not listed stay strings; dataType "int" with value "7" gives a
			// boxed int 7.
			switch (dataType)
			{
			case Runtime.Shared.ScriptDataTypes.Boolean:
				value = bool.Parse(valueText);
				break;
			case Runtime.Shared.ScriptDataTypes.Char:
				value = char.Parse(valueText);
				break;
			case Runtime.Shared.ScriptDataTypes.Int:
			case Runtime.Shared.ScriptDataTypes.Color:
				value = int.Parse(valueText);
				break;
			case Runtime.Shared.ScriptDataTypes.Double:
				value = double.Parse(valueText);
				break;
			default:
				value = valueText;
				break;
			}
			string comment = xmlNode.Attributes["comment"].Value;
			return new ExportedConstant(fullName, dataType, value, comment);
		}

		// создание константы-ссылки
		internal ConstantDescriptor ToDescriptor()
		{
			ConstantDescriptor c = new ConstantDescriptor();
			// Only the first two dot-separated parts are used: "Geo.Pi" gives module Geo and name
			// Pi. Parts after the second are dropped, and a name without a dot throws
			// IndexOutOfRangeException.
			string[] fullConstKey = fullName.Split(new char[] { '.' });
			c.Module = fullConstKey[0];
			c.Name = fullConstKey[1];
			c.Value = constValue;
			c.DataType = dataType;
			c.Comment = comment;
			c.LinkType = Runtime.Shared.ScriptVarTypes.Imported;
			return c;
		}
	} // out of class ExportedConstant

	// Структура данных для хранения экспортируемых функций (expFunkItem)
	internal class ExportedFunction
	{
		private string fullName; 
		private Runtime.Shared.ScriptDataTypes dataType;
		/// <summary>
		/// When built from a descriptor, this is the offset of the function's first code item.
		/// </summary>
		private int offset;
		private string comment;
		/// <summary>
		/// Parameter names, each followed by or separated by ';', depending on how the object was
		/// made.
		/// </summary>
		private string paramNames;


		internal string FullName
		{
			get { return fullName; }
			set { fullName = value; }
		}

		internal Runtime.Shared.ScriptDataTypes DataType
		{
			get { return dataType; }
			set { dataType = value; }
		}

		internal int Offset
		{
			get { return offset; }
			set { offset = value; }
		}

		internal string Comment
		{
			get { return comment; }
			set { comment = value; }
		}

		internal string ParamNames
		{
			get { return paramNames; }
		}

		internal ExportedFunction(string fullName, Runtime.Shared.ScriptDataTypes dataType, int offset,
                     string comment, string paramNames)
		{
			this.fullName = fullName;
			this.dataType = dataType;
			this.offset = offset;
			this.comment = comment;
			this.paramNames = paramNames;
		}

        internal ExportedFunction(FunctionDescriptor funcDescr)
            : this(funcDescr.Key, funcDescr.ReturnParameter.DataType, funcDescr.FirstCode.Offset, funcDescr.Comment, "")
        {
			// Starting from the empty string passed above, each parameter name is appended with a
			// trailing ';', so parameters a and b give "a;b;" and none gives "".
			for(int i = 0; i < funcDescr.ParamsCount; i++)
			{
				paramNames += funcDescr.GetParameter(i).Name + ";";
			}
        }

        // etalon xml string
        // <expFunkItem fullName="string" dataType="int" offset="int" paramNames="string" comment="string" />
        internal XmlNode ToXmlNode()
        {
            XmlElement newNode = ScriptUtilities.CreateElement("expFunkItem");
            newNode.Attributes.Append(ScriptUtilities.CreateAttribute("fullName", fullName));
            newNode.Attributes.Append(ScriptUtilities.CreateAttribute("dataType", dataType));
            newNode.Attributes.Append(ScriptUtilities.CreateAttribute("offset", offset));
            // Null paramNames and comment are written as empty strings, so both attributes are
            // always present in the output.
            newNode.Attributes.Append(ScriptUtilities.CreateAttribute("paramNames", paramNames == null ? "" : paramNames));
            newNode.Attributes.Append(ScriptUtilities.CreateAttribute("comment", comment == null ? "" : comment));
            return newNode;
        }

		// создает экземпляр класса по xml-описанию (expFunkItem)
        internal static ExportedFunction FromXmlNode(XmlNode xmlNode)
        {
            ExportedFunction item = null;
            // A null node yields null; paramNames is optional and defaults to empty, while
            // fullName, dataType, offset and comment must be present.
            if (xmlNode != null)
            {
				string fullName = xmlNode.Attributes["fullName"].Value;
                // searching for dataType in the incoming xmlNode
				Runtime.Shared.ScriptDataTypes dataType = (Runtime.Shared.ScriptDataTypes)
									Enum.Parse(typeof(Runtime.Shared.ScriptDataTypes), xmlNode.Attributes["dataType"].Value, true);
				int offset = int.Parse(xmlNode.Attributes["offset"].Value);
                string comment = xmlNode.Attributes["comment"].Value;
				// searching for attribute "paramNames"...
                string paramNames = (xmlNode.Attributes["paramNames"] != null ? xmlNode.Attributes["paramNames"].Value : "");
                item = new ExportedFunction(fullName, dataType, offset, comment, paramNames);
            }
            return item;
        }

		// создание функции-ссылки в семантическом дереве
		internal FunctionDescriptor  ToDescriptor(string moduleName)
		{
			// Every "this." is removed first. With no module name given, the text before the first
			// dot becomes the module, so "this.Geo.Area" becomes "Geo.Area", then module Geo and
			// key Area. A key without a dot, or starting with one, keeps the module as passed.
			string methodKey = FullName.Replace("this.", ""); // Для вызова в другом модуле...
			if(String.IsNullOrEmpty(moduleName))
			{
				int divider = methodKey.IndexOf(".");
				if(divider > 0)
				{
					moduleName = methodKey.Substring(0, divider);
					methodKey = methodKey.Remove(0, divider + 1);
				}
			}
			
            FunctionDescriptor methodDescr = new FunctionDescriptor(moduleName, DataType.ToString(),
                                       methodKey, ScriptFuncType.Imported, ParamNames);
            methodDescr.Comment = Comment;
            methodDescr.BuildKey(); // Attach to the function...
            return methodDescr;
		}
	} // out of class ExportedFunction


	// Структура данных для хранения экспортируемых переменных (expVarItem)
	internal class ExportedVariable
	{
		private string fullName;
		private Runtime.Shared.ScriptDataTypes dataType;
		private Runtime.Shared.ScriptVarStruct varStruct;
		/// <summary>
		/// The dimensions as bracketed text such as "[3][4]": null for scalars from the short
		/// constructor, and empty when the array constructor gets no dimensions.
		/// </summary>
		private string arrayDim;
		private string comment;

		internal string FullName
		{
			get { return fullName; }
			set { fullName = value; }
		}

		internal Runtime.Shared.ScriptDataTypes DataType
		{
			get { return dataType; }
			set { dataType = value; }
		}

		internal Runtime.Shared.ScriptVarStruct VarStruct
		{
			get { return varStruct; }
			set { varStruct = value; }
		}

		internal string ArrayDim
		{
			get { return arrayDim; }
			set
			{
				arrayDim = value;
			}
		}

		internal string Comment 
		{
			get { return comment; }
			set { comment = value; }
		}


		internal ExportedVariable(string fullName, 
			Runtime.Shared.ScriptDataTypes dataType, string comment)
		{
			this.fullName = fullName;
			this.dataType = dataType;
			varStruct = Runtime.Shared.ScriptVarStruct.Scalar;
			arrayDim = null;
			this.comment = comment;
		}

		internal ExportedVariable(string fullName, Runtime.Shared.ScriptDataTypes dataType,
                       Runtime.Shared.ScriptVarStruct varStruct, object[] arrayDim, string comment)
		{
			this.fullName = fullName;
			this.dataType = dataType;
			this.varStruct = varStruct;
			this.arrayDim = "";
			this.comment = comment;
			// строим размеры массива...
			for (int i = 0; i < arrayDim.Length; i++)
			{
				// A dimension given by a constant reference is written as its key address and any
				// other value by ToString, so {3, 4} gives "[3][4]" and a null element gives "[]".
				if(arrayDim[i] is ImportedConstRef)
				{
					this.arrayDim += "[" + ((ImportedConstRef)arrayDim[i]).KeyAddress + "]";
				}
				else
					this.arrayDim += "[" + (arrayDim[i]?.ToString()) + "]";
			}
		}

		// шаблон xml <expVarItem fullName="string" dataType="byte" varStruct="byte" comment="string" />
		internal XmlNode ToXmlNode()
		{
			XmlNode xmlNode = ScriptUtilities.CreateElement("expVarItem");
			xmlNode.Attributes.Append(ScriptUtilities.CreateAttribute("fullName", fullName));
			xmlNode.Attributes.Append(ScriptUtilities.CreateAttribute("dataType", dataType));
			xmlNode.Attributes.Append(ScriptUtilities.CreateAttribute("varStruct", varStruct));
			// A null comment is written as empty; after it, arrayDim is added only for non-scalar
			// structures, which is the only case where the XML constructor requires it.
			xmlNode.Attributes.Append(ScriptUtilities.CreateAttribute("comment", comment == null ? "" : comment));
			// только для массивов...
			if (varStruct != Runtime.Shared.ScriptVarStruct.Scalar)
				xmlNode.Attributes.Append(ScriptUtilities.CreateAttribute("arrayDim", arrayDim));
			return xmlNode;
		}

		/// <summary>
		/// Both enum names are matched ignoring case. For a non-scalar variable the arrayDim
		/// attribute must exist, and "[]" is stripped from the name, so "Geo.Grid[]" becomes
		/// "Geo.Grid". For a scalar, arrayDim stays null.
		/// </summary>
		internal ExportedVariable(XmlNode xmlNode)
		{
			fullName = xmlNode.Attributes["fullName"].Value;
			dataType = (Runtime.Shared.ScriptDataTypes)
				Enum.Parse(typeof(Runtime.Shared.ScriptDataTypes), xmlNode.Attributes["dataType"].Value, true);
			varStruct = (Runtime.Shared.ScriptVarStruct)
				Enum.Parse(typeof(Runtime.Shared.ScriptVarStruct), xmlNode.Attributes["varStruct"].Value, true);
			comment = xmlNode.Attributes["comment"].Value;
			if (varStruct != Runtime.Shared.ScriptVarStruct.Scalar)
			{
				arrayDim = xmlNode.Attributes["arrayDim"].Value;
				fullName = fullName.Replace("[]", ""); // не должно быть []
			}
		}

	// создание переменной-ссылки
	internal ScriptVariable  ToDescriptor()
	{
		ScriptVariable v = new ScriptVariable();

		// Same Module.Name split as for constants; a name with fewer than two parts throws
		// IndexOutOfRangeException.
		string[] fullVarKey = fullName.Split(new char[]{'.'});
		v.Module = fullVarKey[0];
		v.Name = fullVarKey[1];
		v.DataType = DataType;
		v.Comment = Comment;
		v.StorageStruct = VarStruct;
		v.LinkType = Runtime.Shared.ScriptVarTypes.Imported;

		if (arrayDim != null && arrayDim != "")
		{
			// Splitting on both ']' and '[' and dropping empty entries turns "[3][4]" into "3" and
			// "4", added as dimensions in that order. A piece that is not an integer, such as a
			// key address, makes int.Parse throw FormatException.
			string[] tmp = arrayDim.Split("][".ToCharArray(), StringSplitOptions.RemoveEmptyEntries); 
			for (int i = 0; i < tmp.Length; i++)
				v.AddDimension(int.Parse(tmp[i]));
		}

		return v;
	}
	} // out of class ExportedVariable


	// структура данных для хранения используемых констант (impConstRef)
	internal class ImportedConstRef
	{
		/// <summary>
		/// When set through the KeyAddress property, this also derives module.
		/// </summary>
		private string keyAddress;
		private string module; // module name
		private ConnectionState refType;		// <-- imp subscription type code
		private int codeItemNumber;		// codeItem
		private string dataItemKey;	// имя или индекс держателя данных
		/// <summary>
		/// Stays -1 unless the indexed or array factory sets it.
		/// </summary>
		private int arrayDim = -1;	// = -1:не массив

		
		internal string KeyAddress 
		{
			get { return keyAddress; }
			set
			{
				keyAddress = value;
				// Module is the text before the first dot, or the whole value when it has none:
				// "Geo.N" gives "Geo". A null value throws.
				module = value.Split(new char[] {'.'})[0]; // module name from the full address line
			}
		}

		// returns module name
		internal string  Module
		{
			get { return module; }
		}

		internal ConnectionState  RefType
		{
			get { return refType; }
			set { refType = value; }
		}

		internal int  CodeItemNumber
		{
			get { return codeItemNumber; }
			set { codeItemNumber = value; }
		}

		internal string  DataItemKey 
		{
			get { return dataItemKey; }
			set { dataItemKey = value; }
		}

		// replaces the module name (the first part) of the data item key
		internal string  RebuildDataItemKey(string moduleName, char divider)
		{
			// The first part is replaced and the rest is rejoined with the divider. "Old.X.Y" with
			// ("New", '.') builds "New.X.Y." and then drops the last character, giving "New.X.Y".
			// A key with no divider becomes just the module name. The result is stored as well as
			// returned.
			string[] parts = dataItemKey.Split(new char[]{divider});
			dataItemKey = moduleName + divider;
            for (int i = 1; i < parts.Length; i++)
            {
                dataItemKey += parts[i] + divider;
            }
            dataItemKey = dataItemKey.Remove(dataItemKey.Length - 1, 1);

            return dataItemKey;
		}

		
		internal int  ArrayDim 
		{
			get { return arrayDim; }
			set { arrayDim = value; }
		}

		// shallow copy
		internal ImportedConstRef  Clone()
		{
			ImportedConstRef tmp = new ImportedConstRef();
			// Because this goes through the setter, the copy's module is derived again from the
			// address rather than taken from the source.
			tmp.KeyAddress = KeyAddress; // это свойство само рассчитывает имя модуля
			tmp.refType = RefType;
			tmp.codeItemNumber = CodeItemNumber;
			tmp.dataItemKey = DataItemKey;
			tmp.arrayDim = ArrayDim;
			return tmp;
		}
		
		// constructors
		private ImportedConstRef() {}
		/// <summary>
		/// Private constructors force creation through the factory methods below, each of which
		/// fixes refType and fills only the fields its kind uses.
		/// </summary>
		private ImportedConstRef(string keyAddress, ConnectionState impConstRetType)
		{
			KeyAddress = keyAddress;
			refType = impConstRetType;
		}

		// constructing methods: one per reference type
		internal static ImportedConstRef  CreateDataItemRef(string keyAddress, string dataItemKey)
		{
			ImportedConstRef imp = new ImportedConstRef(keyAddress, ConnectionState.enCV_CDR_Reference);
			imp.dataItemKey = dataItemKey;
			return imp;
		}

		internal static ImportedConstRef  CreateIndexedDataItemRef(string keyAddress, string dataItemKey, int arrayDim)
		{
			ImportedConstRef imp = new ImportedConstRef(keyAddress, ConnectionState.enAV_CDR_Reference);
			imp.dataItemKey = dataItemKey;
			imp.arrayDim = arrayDim;
			return imp;
		}

		internal static ImportedConstRef  CreateDirectRef(string keyAddress)
		{
			return new ImportedConstRef(keyAddress, ConnectionState.enCVIT_Reference);
		}

		internal static ImportedConstRef  CreateArrayRef(string keyAddress, int arrayDim)
		{
			ImportedConstRef imp = new ImportedConstRef(keyAddress, ConnectionState.enAVIT_Reference);
			imp.arrayDim = arrayDim;
			return imp;
		}

		internal static ImportedConstRef  CreateCodeItemRef(string keyAddress, int codeItemNumber)
		{
			ImportedConstRef imp = new ImportedConstRef(keyAddress, ConnectionState.enOR_ConstValue);
			imp.codeItemNumber = codeItemNumber;
			return imp;
		}
		internal static ImportedConstRef  CreateLinkedCodeItemRef(string keyAddress, int codeItemNumber)
		{
			// Sets the fields directly instead of through the setter, with the same module rule,
			// so module ends up as the setter would make it.
			ImportedConstRef imp = new ImportedConstRef();

			imp.keyAddress = keyAddress;
			imp.module = keyAddress.Split(new char[] {'.'})[0]; // получаем имя модуля из KeyAddress
			imp.refType = ConnectionState.enAND_ConstValue;
			imp.codeItemNumber = codeItemNumber;

			return imp;
		}


		internal XmlNode ToXmlNode()
		{
			XmlNode xmlNode = ScriptUtilities.CreateElement("impConstRef");
			// The reference kind, the key address and the derived module are written for every
			// kind.
			xmlNode.Attributes.Append(ScriptUtilities.CreateAttribute("impConstRefType", refType));
			xmlNode.Attributes.Append(ScriptUtilities.CreateAttribute("keyAddress", keyAddress));
			xmlNode.Attributes.Append(ScriptUtilities.CreateAttribute("module", module));
			// additional attributes depend on the reference type
			switch (refType)
			{
			case ConnectionState.enOR_ConstValue:
				xmlNode.Attributes.Append(ScriptUtilities.CreateAttribute("codeItem", codeItemNumber));
				break;
			// CreateArrayRef does not set codeItemNumber, so this writes 0 unless CodeItemNumber
			// was assigned afterwards.
			case ConnectionState.enAVIT_Reference:
				xmlNode.Attributes.Append(ScriptUtilities.CreateAttribute("codeItem", codeItemNumber));
				xmlNode.Attributes.Append(ScriptUtilities.CreateAttribute("arrayDim", arrayDim));
				break;
			case ConnectionState.enCVIT_Reference:
				xmlNode.Attributes.Append(ScriptUtilities.CreateAttribute("codeItem", codeItemNumber));
				break;
			case ConnectionState.enAV_CDR_Reference:
				xmlNode.Attributes.Append(ScriptUtilities.CreateAttribute("dataItemKey", dataItemKey));
				xmlNode.Attributes.Append(ScriptUtilities.CreateAttribute("arrayDim", arrayDim));
				break;
			case ConnectionState.enCV_CDR_Reference:
				xmlNode.Attributes.Append(ScriptUtilities.CreateAttribute("dataItemKey", dataItemKey));
				break;
			case ConnectionState.enAND_ConstValue:
				xmlNode.Attributes.Append(ScriptUtilities.CreateAttribute("codeItem", codeItemNumber));
				break;
			}
			// A refType outside the listed cases gets only the three common attributes.
			return xmlNode;
		}

		internal static XmlNode FromXmlNode(XmlNode xmlNode)
		{
			return null;
		}
	}

	/// <summary>
	/// Names a function taken from another module. The module is the part of the name before the
	/// first dot and is fixed in the constructor, so setting Name later leaves Module unchanged.
	/// </summary>
	internal class ImportedFunctionRef
	{
		private string module;		// поле "module"
		private string name;		// поле "name"
		private int number;		// поле "number"
		private string sizes;		// array sizes (limits) in the form of "[3][3]" for example

		internal string Module 
		{
			get { return module; }
		}

		internal string Name 
		{
			get { return name; }
			set { name = value; }
		}

		// number - number of the function in the address table
		internal int Number 
		{
			get { return number; }
			set { number = value; }
		}
		// for arrays, the sizes in the form [3][3]
		internal string Sizes 
		{
			get { return sizes; }
			set { sizes = value; }
		}

		internal ImportedFunctionRef(string name, int number)
		{
			this.name = name;
			module = name.Split(new char[] {'.'})[0];
			this.number = number;
		}

		internal XmlNode ToXmlNode()
		{
			XmlNode functionRefNode = ScriptUtilities.CreateElement("impFunctRef");
			functionRefNode.Attributes.Append(ScriptUtilities.CreateAttribute("name", name));
			functionRefNode.Attributes.Append(ScriptUtilities.CreateAttribute("module", module));
			functionRefNode.Attributes.Append(ScriptUtilities.CreateAttribute("number", number));
			if(!String.IsNullOrEmpty(sizes)) // if have arrays and their limits
				functionRefNode.Attributes.Append(ScriptUtilities.CreateAttribute("sizes", sizes));
			return functionRefNode;
		}
	}
	
	
	// структура данных для хранения импортированных переменных (impVar)
	internal class ImportedVariable
	{
		private string keyAddress;
		private string module; // module
		internal string KeyAddress 
		{
			get { return keyAddress; }
		}
		internal string Module 
		{
			get { return module; }
		}

		
		/// <summary>
		/// The key address and module are stored as given; unlike the other reference types, the
		/// module is not derived from the address.
		/// </summary>
		internal ImportedVariable(string keyAddress, string module)
		{
			this.keyAddress = keyAddress;
			this.module = module;
		}

		internal static ImportedVariable FromXmlNode(XmlNode xmlNode)
		{
			return null;
		}

		internal XmlNode ToXmlNode()
		{
			XmlNode xmlNode = ScriptUtilities.CreateElement("impVar");
			xmlNode.Attributes.Append(ScriptUtilities.CreateAttribute("keyAddress", keyAddress));
			xmlNode.Attributes.Append(ScriptUtilities.CreateAttribute("module", module));
			return xmlNode;
		}
	} // out of class ImportedVariable
} // out of ModuleExports

namespace Descriptors
{
	using System;
	using System.Xml;
	using System.Collections;
	using DescriptorKind = Descriptors.DescriptorSelector;
	
	using Bytecode;
	using Runtime.Shared;

	// класс-структура для хранения семантической информации по константам
	internal class ConstantDescriptor : Descriptor
	{
		private ScriptDataTypes dataType; // тип данных
		private object constValue; // значение
		/// <summary>
		/// Filled on the first read of Key and then reused, so changing Name, Module or DataType
		/// afterwards does not change Key.
		/// </summary>
		private string key; // кэшированный ключ

		internal ScriptDataTypes DataType
		{
			get { return dataType; }
			set
			{
				dataType = value;
				}
		}

		internal object Value
		{
			get { return constValue; }
			set { constValue = value; }
		}
        
        // text of the value as it is written in generated code
        internal string ValueText 
        {
            get
            {
                // Null gives empty text. Strings get surrounding double quotes, and booleans are
                // lower-cased to true or false.
                if (constValue == null)
                    return "";
                else
                    if (dataType == ScriptDataTypes.String)
                        return "\"" + constValue.ToString() + "\"";
                    else
						if (dataType == ScriptDataTypes.Double)
						{
							// The cast needs a boxed double; any other boxed type throws
							// InvalidCastException. Values below 1 in magnitude use invariant
							// formatting with optional decimals, so 0.25 gives "0.25" rather than
							// exponent form. Larger values use the current culture and then turn
							// commas into dots, so "1234,5" becomes "1234.5".
							double d = (double)constValue;
							if(System.Math.Abs(d) < 1)
								return d.ToString("0.##########################", 
								                  System.Globalization.CultureInfo.InvariantCulture);
							else
								return d.ToString().Replace(",", ".");
						}
						else
							if (dataType == ScriptDataTypes.Boolean)
								return constValue.ToString().ToLower(System.Globalization.CultureInfo.InvariantCulture);
							else
								return constValue.ToString();
            }
        }

        public override DescriptorKind DescriptorType
        {
            get
            {
                // Constants report the variable descriptor kind.
                return DescriptorKind.enVariableDR;
            }
        } 

		internal override string Address
		{
			// Appends the data type name to the base address, so an address A of a Double constant
			// becomes "A.Double".
			get { return base.Address + "." + dataType.ToString(); }
		}

		// визуализация дескриптора
		public override string ToString()
		{
			// Color is shown as long, and other types use their lower-cased enum name. The modules
			// system and platform are checked before LinkType, and a LinkType not listed gives an
			// empty string. A non-empty comment follows after "\n\r".
			string type = DataType == ScriptDataTypes.Color ? "long" : DataType.ToString().ToLower(System.Globalization.CultureInfo.InvariantCulture);
			int summaryLength = Comment!=null?Comment.Length:0;
			if (Module == "system")
			{
				return "System constant " + type + " " + Name + " = " + Value?.ToString() + (summaryLength > 0 ? "\n\r" + Comment : "");
			}
			else if (Module == "platform")
			{
				return "Platform constant " + type + " " + Name + " = " + Value?.ToString() + (summaryLength > 0 ? "\n\r" + Comment : "");
			}
			else
			{
				switch (LinkType)
				{
					case ScriptVarTypes.Local:
						return "(local constant) " + type + " " + Name + " = " + Value?.ToString() + (summaryLength > 0 ? "\n\r" + Comment : "");
					case ScriptVarTypes.Imported:
						return "Imported from " + Module + " constant " + type + " " + Name + " = " + Value?.ToString() + (summaryLength > 0 ? "\n\r" + Comment : "");
					case ScriptVarTypes.Exported:
						return "Exported constant " + type + " " + Name + " = " + Value?.ToString() + (summaryLength > 0 ? "\n\r" + Comment : "");
					case ScriptVarTypes.Internal:
						return "Internal constant " + type + " " + Name + " = " + Value?.ToString() + (summaryLength > 0 ? "\n\r" + Comment : "");
				}
			}
			
			return "";
		}
		
		public override string Key
		{
			get
			{
				if(key == null)
					key = base.Key;
				return key;
			}
		}

		// чтение константы из xml-описания (атрибуты name, type, comment, value)
		internal static ConstantDescriptor ReadFromXml(XmlNode xmlNode, string module)
		{
			// Unlike the exported XML, the type name here is matched case-sensitively; the name,
			// type, comment and value attributes are all required. The value is parsed by
			// DataItem.ParseValue for the already parsed type, so dataType must be set before it,
			// and the link type is always Internal.
			ConstantDescriptor c = new ConstantDescriptor();

			c.Name = xmlNode.Attributes["name"].Value;
			c.dataType = (ScriptDataTypes)Enum.Parse(typeof(ScriptDataTypes), xmlNode.Attributes["type"].Value);

			c.Comment = xmlNode.Attributes["comment"].Value;

			c.Module = module;
			
			c.Value = DataItem.ParseValue(xmlNode.Attributes["value"].Value, c.DataType);
			c.LinkType = ScriptVarTypes.Internal;
			
			
			return c;
		}
	} // out of class ConstantDescriptor
} // out of Descriptors
