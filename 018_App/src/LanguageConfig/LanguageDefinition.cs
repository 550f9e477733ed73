/*
 * Builds one language's settings from an XML language node, then fills its function and variable
 * descriptor collections through several routes. Platform and system hosts are merged in from
 * their XML, and a binder object's members are read by reflection. A script binder is handled
 * instead through a documentation file paired with its assembly. The XML constructor parses the
 * settings and project types and creates both collections. MergePlatforms and LoadBinderMembers
 * then add to those collections. Each array parameter in a reflected method is fanned out into
 * typed, sized copies of its descriptor, and the core project is opened lazily and cached.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Xml;

namespace LanguageConfig
{
    public class LanguageDefinition
    {
        public readonly Runtime.Shared.ProgramLanguage Language;
        public readonly List<string> FileExtensions;
        public readonly bool CaseSensitive;
        public readonly bool AllowFolding;
        public readonly string ColorScheme;
        /// <summary>
        /// Filled only by the XML constructor, one entry per child of the "projectTypes" element,
        /// in document order.
        /// </summary>
        public readonly List<ProjectTypeDefinition> ProjectTypes;
        /// <summary>
        /// Created at the end of the XML constructor, so the parameterless constructor leaves this
        /// and Variables null.
        /// </summary>
        public Descriptors.DescriptorCollection Functions;
        public Descriptors.DescriptorCollection Variables;
        public readonly bool Hidden;
        internal readonly string CoreFilePath;
        /// <summary>
        /// Cached result of GetProject; stays null until a call finds a core path.
        /// </summary>
        private App.Scripting.ProjectModule project;
        private bool usePlatformExecution;
        /// <summary>
        /// Feature switches read from the children of the "LA" element, keyed by element name.
        /// </summary>
        private Dictionary<string, bool> flags;
        /// <summary>
        /// Builds a new filtered list on every read, so changes to the result do not reach
        /// ProjectTypes.
        /// </summary>
        public List<ProjectTypeDefinition> VisibleProjectTypes { get => ProjectTypes.FindAll(x => !x.Hidden); }
        /// <summary>
        /// Linear search returning the first entry with a matching type; an unknown type throws
        /// rather than returning a default.
        /// </summary>
        internal ProjectTypeDefinition FindProjectType(Runtime.Shared.ProjectType type)
        {
            foreach (ProjectTypeDefinition u in ProjectTypes)
                if (u.Type == type)
                return u;
            throw new Exception("CIE (Critical Internal Error): Unknown Type \"" + type.ToString() + "\"");
        }
        /// <summary>
        /// Tries every entry's Title first and only then the enum name, so a title match wins even
        /// when another entry's type name also equals the text.
        /// </summary>
        internal ProjectTypeDefinition FindProjectTypeByTitle(string title)
        {
            foreach (ProjectTypeDefinition u in ProjectTypes)
                if (u.Title == title)
                return u;
            foreach (ProjectTypeDefinition u in ProjectTypes)
                if (u.Type.ToString() == title)
                return u;
            throw new Exception("CIE (Critical Internal Error): Unknown Title \"" + title + "\"");
        }
        internal string FileName { get => System.IO.Path.GetFileNameWithoutExtension(CoreFilePath); }
        public App.Scripting.ProjectModule GetProject(App.Scripting.Solution solution)
        {
            // Opens the core project only once per definition; with no core path this returns
            // null, and a null result from Open is retried on the next call.
            if (project == null && CoreFilePath != null)
            {
                // A relative core path is joined to the solution's assembly directory with a
                // backslash, e.g. "core\\x.prj" becomes "<assemblyDir>\\core\\x.prj".
                string path = System.IO.Path.IsPathRooted(this.CoreFilePath) ? this.CoreFilePath : solution.GetAssemblyDirectory() + "\\" + this.CoreFilePath;
                project = App.Scripting.ProjectModule.Open(path, solution);
            }
            return project;
        }
        internal bool UsesPlatformExecution { get => usePlatformExecution; }
        // The name a module of the language references its core package by, and whether it does.
        internal string Name { get => FileName; }
        internal bool UseProjectName { get => usePlatformExecution; }
        // The language file's "IsTestingMode" switch (off unless the file turns it on).
        internal bool IsTestingMode => GetFlag("IsTestingMode");

        /// <summary>
        /// A name absent from the file reads as false, and so does one whose element held "false".
        /// </summary>
        internal bool GetFlag(string name)
        {
            if (!flags.ContainsKey(name))
                return false;
            return flags[name] == true;
        }

        /// <summary>
        /// Defaults used when no XML node is given, and the starting values the XML constructor
        /// overwrites: case sensitive, no extensions, no project types, no flags.
        /// </summary>
        public LanguageDefinition()
        {
            Language = Runtime.Shared.ProgramLanguage.OLDLanguage;
            FileExtensions = new List<string>();
            CaseSensitive = true;
            ProjectTypes = new List<ProjectTypeDefinition>();
            flags = new Dictionary<string, bool>();
        }
        internal LanguageDefinition(XmlNode languageNode) : this()
        {
            // The "name" attribute must exist and match a ProgramLanguage member, ignoring case;
            // otherwise this throws.
            Language = (Runtime.Shared.ProgramLanguage)Enum.Parse(typeof(Runtime.Shared.ProgramLanguage), languageNode.Attributes["name"].Value, true);
            var hiddenA = languageNode.Attributes["hidden"];
            bool hidden = false;
            // An unparseable "hidden" value leaves hidden false, because TryParse sets its out
            // value to false on failure.
            if (hiddenA != null)
                bool.TryParse(hiddenA.Value, out hidden);
            Hidden = hidden;
            // Element names are matched exactly and unknown elements are ignored; the boolean
            // elements use bool.Parse, so text other than true or false throws.
            foreach (XmlNode node in languageNode.ChildNodes)
            {
                switch (node.Name)
                {
                    case "extensions":
                        foreach (XmlNode extension in node.ChildNodes)
                            FileExtensions.Add("." + extension.InnerText);
                        break;
                    case "caseSensitive":
                        CaseSensitive = bool.Parse(node.InnerText);
                        break;
                    case "allowFolding":
                        AllowFolding = bool.Parse(node.InnerText);
                        break;
                    case "ColorShema":
                        ColorScheme = node.InnerText;
                        break;
                    case "Core":
                        CoreFilePath = node.InnerText;
                        break;
                    case "UsePlatformExecution":
                        usePlatformExecution = bool.Parse(node.InnerText);
                        break;
                    case "LA":
                        foreach (XmlNode feat in node.ChildNodes)
                            flags[feat.Name] = bool.Parse(feat.InnerText);
                        break;
                    case "projectTypes":
                        foreach (XmlNode type in node.ChildNodes)
                            ProjectTypes.Add(new ProjectTypeDefinition(type));
                        break;
                }
            }
            Functions = new Descriptors.DescriptorCollection();
            Variables = new Descriptors.DescriptorCollection();
        }

        /// <summary>
        /// Platform descriptors load before system ones, and either host may be null to skip it.
        /// </summary>
        public void MergePlatforms(Scripting2.IScriptHost platform, Scripting2.IScriptHost system)
        {
            if (platform != null)
            {
                Functions.Load(platform.FunctionsXML);
                Variables.Load(platform.DataareaXML);
            }
            if (system != null)
            {
                Functions.Load(system.FunctionsXML);
                Variables.Load(system.DataareaXML);
            }
        }

        public override string ToString()
        {
            return Language.ToString();
        }
        public bool IsSupported { get => LanguageRegistry.IsCustomLanguage(Language); }

        /// <summary>
        /// Only public instance methods declared on the type itself that carry the platform
        /// attribute are taken; inherited methods are ignored.
        /// </summary>
        private List<Descriptors.FunctionDescriptor> CollectFunctions(string module, object binder, System.Type curClass)
        {
            List<Descriptors.FunctionDescriptor> result = new List<Descriptors.FunctionDescriptor>();
            MethodInfo[] methods = curClass.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly | BindingFlags.InvokeMethod);
            foreach (MethodInfo mi in methods)
            {
                object[] attr = mi.GetCustomAttributes(typeof(Bytecode.PlatformFunctionAttribute), false);
                if (attr.Length > 0)
                    result.AddRange(CreateFunctions(module, binder, mi.Name, ((Bytecode.PlatformFunctionAttribute)attr[0]).XmlDefinition, mi));
            }
            return result;
        }
        /// <summary>
        /// Returns a base descriptor followed by extra copies in which each array parameter is
        /// given a concrete element type and rank from GetArraySizeVariants. With one array
        /// parameter that gives 1 + 16 = 17 descriptors. With two (i = 0 and j = 1), i = 0 yields
        /// 16 × 16 = 256 paired copies, i = 1 yields 16 more, and the total is 273. Without a
        /// MethodInfo only the base descriptor is returned, with an empty return parameter.
        /// </summary>
        private List<Descriptors.FunctionDescriptor> CreateFunctions(string module, object binder, string name, string descr, MethodInfo mi = null)
        {
            List<Descriptors.FunctionDescriptor> result = new List<Descriptors.FunctionDescriptor>();
            Descriptors.FunctionDescriptor adata = new Descriptors.FunctionDescriptor();
            adata.Module = module;
            adata.Name = name;
            adata.Description = descr;
            adata.LinkType = Runtime.Shared.ScriptVarTypes.Internal;
            adata.FunctType = Runtime.Shared.ScriptFuncType.System;
            adata.ReturnParameter = mi == null ? new Descriptors.EmptyParameterDescriptor() : CreateParameter(mi.ReturnParameter, adata);
            if (mi != null)
            {
                ParameterInfo[] info = mi.GetParameters();
                // Parameters are visited from last to first before AddParameter; a params object[]
                // parameter yields null and is left out.
                for (int i = info.Length - 1; i >= 0; i--)
                {
                    Descriptors.ParameterDescriptor param = CreateParameter(info[i], adata);
                    if (param != null)
                        adata.AddParameter(param);
                }
            }
            // The key is built after all parameters are added and rebuilt on each clone, so each
            // copy's key reflects its own array types.
            adata.BuildKey();
            result.Add(adata);
            if (mi != null)
            {
                for (int i = 0; i < adata.ParamsCount; i++)
                    if (adata.GetParameter(i).ArrayRank != 0)
                    {
                        foreach (var ifrom in GetArraySizeVariants())
                        {
                            bool allowAdd = true;
                            // When any later parameter is also an array, only paired copies are
                            // emitted for this i, covering every variant of i crossed with every
                            // variant of each such j, and the single-variant copy is suppressed.
                            for (int j = i + 1; j < adata.ParamsCount; j++)
                                if (adata.GetParameter(j).ArrayRank > 0)
                                {
                                    allowAdd = false;
                                    foreach (var jfrom in GetArraySizeVariants())
                                    {
                                        var tdata = (Descriptors.FunctionDescriptor)adata.Clone();
                                        var a = tdata.GetParameter(i);
                                        a.SetArrayRank(ifrom.Size);
                                        a.DataType = ifrom.DataType;
                                        var b = tdata.GetParameter(j);
                                        b.SetArrayRank(jfrom.Size);
                                        b.DataType = jfrom.DataType;
                                        tdata.BuildKey();
                                        result.Add(tdata);
                                    }
                                }
                            if (allowAdd)
                            {
                                var tdata = (Descriptors.FunctionDescriptor)adata.Clone();
                                var a = tdata.GetParameter(i);
                                a.SetArrayRank(ifrom.Size);
                                a.DataType = ifrom.DataType;
                                tdata.BuildKey();
                                result.Add(tdata);
                            }
                        }
                    }
            }
            return result;
        }
        /// <summary>
        /// Turns public instance fields and properties declared on the type that carry the platform
        /// attribute into variable descriptors; fields are recognised only when their type name
        /// begins with "Vector" or "Buffer", and other attributed fields add nothing.
        /// </summary>
        private List<Descriptors.ScriptVariable> CollectVariables(string module, object binder, System.Type curClass)
        {
            List<Descriptors.ScriptVariable> result = new List<Descriptors.ScriptVariable>();
            FieldInfo[] methods = curClass.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly | BindingFlags.InvokeMethod);
            var props = curClass.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly | BindingFlags.InvokeMethod);
            foreach (FieldInfo fi in methods)
            {
                object[] attr = fi.GetCustomAttributes(typeof(Bytecode.PlatformFunctionAttribute), false);
                if (attr.Length > 0)
                {
                    // Element type defaults to Double and becomes Int only when the field's first
                    // generic argument is int.
                    Runtime.Shared.ScriptDataTypes dataType = Runtime.Shared.ScriptDataTypes.Double;
                    if (fi.FieldType.IsGenericType)
                    {
                        Type[] types = fi.FieldType.GetGenericArguments();
                        if (types.Length > 0)
                        {
                            if (types[0] == typeof(int))
                                dataType = Runtime.Shared.ScriptDataTypes.Int;
                        }
                    }
                    if (fi.FieldType.Name.StartsWith("Vector"))
                    {
                        // A Vector field yields two entries with the same module and name: a
                        // hidden scalar, then a documented one-dimension static array whose size
                        // is left open (-1).
                        Descriptors.ScriptVariable item = new Descriptors.ScriptVariable();
                        item.Module = module;
                        item.Name = fi.Name;
                        item.Description = "Group: Hidden;;";
                        item.LinkType = Runtime.Shared.ScriptVarTypes.Internal;
                        // Alias takes whatever Key gives once Module and Name are set.
                        item.Alias = item.Key;
                        item.Value = 0.0;
                        item.DataType = dataType;
                        item.StorageStruct = Runtime.Shared.ScriptVarStruct.Scalar;

                        result.Add(item);
                        item = new Descriptors.ScriptVariable();
                        item.Module = module;
                        item.Name = fi.Name;
                        item.Description = ((Bytecode.PlatformFunctionAttribute)attr[0]).XmlDefinition;
                        item.LinkType = Runtime.Shared.ScriptVarTypes.Internal;
                        item.Alias = item.Key;
                        item.Value = 0.0;
                        item.DataType = dataType;
                        item.StorageStruct = Runtime.Shared.ScriptVarStruct.StaticArray;
                        item.AddDimension(-1);
                        result.Add(item);
                    }
                    else if (fi.FieldType.Name.StartsWith("Buffer"))
                    {
                        // A Buffer field yields a hidden one-dimension static array and a
                        // documented two-dimension static array, both with open sizes.
                        Descriptors.ScriptVariable item = new Descriptors.ScriptVariable();
                        item.Module = module;
                        item.Name = fi.Name;
                        item.Description = "Group: Hidden;;";
                        item.LinkType = Runtime.Shared.ScriptVarTypes.Internal;
                        item.Alias = item.Key;
                        item.Value = 0.0;
                        item.DataType = dataType;
                        item.StorageStruct = Runtime.Shared.ScriptVarStruct.StaticArray;
                        item.AddDimension(-1);
                        result.Add(item);
                        item = new Descriptors.ScriptVariable();
                        item.Module = module;
                        item.Name = fi.Name;
                        item.Description = ((Bytecode.PlatformFunctionAttribute)attr[0]).XmlDefinition;
                        item.LinkType = Runtime.Shared.ScriptVarTypes.Internal;
                        item.Alias = item.Key;
                        item.Value = 0.0;
                        item.DataType = dataType;
                        item.StorageStruct = Runtime.Shared.ScriptVarStruct.StaticArray;
                        item.AddDimension(-1);
                        item.AddDimension(-1);
                        result.Add(item);
                    }
                }
            }
            foreach (PropertyInfo mi in props)
            {
                object[] attr = mi.GetCustomAttributes(typeof(Bytecode.PlatformFunctionAttribute), false);
                if (attr.Length > 0)
                {
                    Descriptors.ScriptVariable adata = new Descriptors.ScriptVariable();
                    adata.Module = module;
                    adata.Name = mi.Name;
                    adata.Description = ((Bytecode.PlatformFunctionAttribute)attr[0]).XmlDefinition;
                    adata.LinkType = Runtime.Shared.ScriptVarTypes.Internal;
                    adata.Alias = adata.Key;
                    adata.DataType = Bytecode.ScriptUtilities.GetScriptDataType(mi.PropertyType);
                    // A property whose type derives directly from System.Array, such as double[],
                    // becomes a one-dimension dynamic array; every other type is a scalar.
                    Type tp = mi.PropertyType.BaseType;
                    if (tp != null && tp == typeof(Array))
                    {
                        adata.StorageStruct = Runtime.Shared.ScriptVarStruct.DynamicArray;
                        adata.AddDimension(-1);
                    }
                    else
                        adata.StorageStruct = Runtime.Shared.ScriptVarStruct.Scalar;

                    result.Add(adata);
                }
            }
            return result;
        }
        /// <summary>
        /// Adds a binder's members to Functions and Variables; a null binder adds nothing. Any
        /// exception inside is caught and dropped, so descriptors added before a failure stay and
        /// later ones are lost.
        /// </summary>
        internal void LoadBinderMembers(string module, object binder)
        {
            if (binder == null)
                return;
            try
            {
                Type bind = binder.GetType();
                if (binder is Runtime.Script.ICSharpScript)
                {
                    // The documentation file and the assembly are looked up by bare file name, so
                    // they resolve against the process's current directory.
                    var xmlFile = System.IO.Path.GetFullPath("Commons.xml");
                    try
                    {
                        XmlDocument myDoc = new XmlDocument();
                        // With no resolver the loader fetches no external DTDs or entities
                        // referenced by the file.
                        myDoc.XmlResolver = null;
                        myDoc.Load(xmlFile);

                        // Uses only the first "members" element; if there is none, the access
                        // throws and the inner catch ends this branch.
                        var memberNodes = myDoc.GetElementsByTagName("members")[0];

                        string assemblyName = System.Reflection.AssemblyName.GetAssemblyName("Commons.dll").FullName;
                        foreach (XmlNode node in memberNodes.ChildNodes)
                        {
                            if (node.Attributes == null)
                                continue;
                            // Members in one excluded namespace, type entries ("T:") and anything
                            // outside the "ScriptRuntime.Script." namespace are skipped.
                            bool isTrading = node.Attributes["name"].Value.Contains("com.TalnoNor.Trading.");
                            bool isWeird = node.Attributes["name"].Value.Contains("F:ScriptRuntime.Script.");
                            if (node.Attributes != null && !isTrading && !node.Attributes["name"].Value.Contains("T:") && node.Attributes["name"].Value.Contains("ScriptRuntime.Script."))
                            {

                                // Member names follow the documentation ID form
                                // "X:Namespace.Type.Member(args)". Dropping the two-character
                                // prefix and splitting at "(" separates the path from the argument
                                // list. For example,
                                // "M:ScriptRuntime.Script.Chart.Draw(System.Int32,System.Double)"
                                // gives type "ScriptRuntime.Script.Chart", method "Draw", two
                                // arguments and group "Group: Chart; Type: All; ...".
                                string[] splitted = node.Attributes["name"].Value.Substring(2).Split('(');
                                string typeAndMethod = splitted[0];
                                int lastDotIp = typeAndMethod.LastIndexOf('.');
                                string typeName = typeAndMethod.Substring(0, lastDotIp);
                                // Resolves the type inside the named assembly; an unresolved type
                                // leaves type null, which skips every branch below.
                                Type type = Type.GetType(System.Reflection.Assembly.CreateQualifiedName(assemblyName, typeName));
                                typeName = typeName.Substring("ScriptRuntime.Script.".Length);
                                string methodName = typeAndMethod.Substring(lastDotIp + 1);
                                string comment = node.InnerXml;
                                string group = "Group: " + typeName + "; Type: All; " + comment;

                                if (node.Attributes["name"].Value.StartsWith("M:"))
                                {
                                    MethodInfo[] mis = type != null ? type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly | BindingFlags.InvokeMethod) : null;
                                    if (type != null && mis != null)
                                        foreach (MethodInfo mi in mis)
                                        {
                                            if (mi.Name != methodName)
                                                continue;
                                            // Overloads are matched by counting comma-separated
                                            // argument names; an ID with no argument list matches
                                            // every overload of that name.
                                            if (splitted.Length != 1 && splitted[1].Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Length != mi.GetParameters().Length)
                                                continue;
                                                foreach (Descriptors.FunctionDescriptor ainfo in CreateFunctions(module, binder, methodName, group, mi))
                                                {
                                                    // Every generated variant shares the same
                                                    // documentation nodes.
                                                    ainfo.Documentation = node.ChildNodes;
                                                    Functions.Add(ainfo);
                                                }
                                        }
                                }
                                else
                                {
                                    // Fields ("F:" IDs in the script namespace) and properties
                                    // become module-less variable descriptors; a member not found
                                    // on the type still becomes one, typed All.
                                    if (node.Attributes != null && !isTrading && type != null && (isWeird || node.Attributes["name"].Value.StartsWith("P:")))
                                    {
                                        Type tp = null;
                                        Type parent = null;
                                        if (isWeird)
                                        {
                                            FieldInfo fi = type.GetField(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly | BindingFlags.InvokeMethod);
                                            if (fi != null)
                                                tp = fi.FieldType;
                                        }
                                        else
                                        {
                                            PropertyInfo fi = type.GetProperty(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly | BindingFlags.InvokeMethod);
                                            if (fi != null)
                                                tp = fi.PropertyType;
                                        }
                                        Descriptors.ScriptVariable adata = new Descriptors.ScriptVariable();
                                        adata.Module = "";
                                        adata.Name = methodName;
                                        adata.Description = group;
                                        adata.LinkType = Runtime.Shared.ScriptVarTypes.Internal;
                                        adata.Alias = adata.Key;
                                        adata.Value = 0.0;
                                        adata.DataType = tp != null ? Bytecode.ScriptUtilities.GetScriptDataType(tp) : Runtime.Shared.ScriptDataTypes.All;
                                        parent = tp != null ? tp.BaseType : null;
                                        if (parent != null && parent == typeof(Array))
                                        {
                                            adata.StorageStruct = Runtime.Shared.ScriptVarStruct.DynamicArray;
                                            adata.AddDimension(-1);
                                        }
                                        else
                                            adata.StorageStruct = Runtime.Shared.ScriptVarStruct.Scalar;
                                        adata.Documentation = node.ChildNodes;
                                        Variables.Add(adata);
                                    }
                                    else if (node.Attributes != null && !isTrading && type != null && node.Attributes["name"].Value.StartsWith("E:"))
                                    {
                                        EventInfo fi = type.GetEvent(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly | BindingFlags.InvokeMethod);
                                        Type tp = fi != null ? fi.EventHandlerType : null;
                                        Descriptors.ConstantDescriptor2 adata = new Descriptors.ConstantDescriptor2();
                                        adata.Module = "";
                                        adata.Name = methodName + " (event)";
                                        adata.Description = group;
                                        adata.LinkType = Runtime.Shared.ScriptVarTypes.Internal;
                                        adata.Alias = adata.Key;
                                        adata.Value = 0.0;
                                        adata.DataType = tp != null ? Bytecode.ScriptUtilities.GetScriptDataType(tp) : Runtime.Shared.ScriptDataTypes.All;
                                        adata.StorageStruct = Runtime.Shared.ScriptVarStruct.Scalar;
                                        adata.Documentation = node.ChildNodes;
                                        Variables.Add(adata);
                                    }
                                }
                            }
                        }
                    }
                    catch { };
                }
                else
                {
                    // Non-script binders are read by reflection instead: attributed methods, then
                    // instance fields and properties, then attributed public static fields.
                    foreach (Descriptors.FunctionDescriptor ainfo in CollectFunctions(module, binder, bind))
                        Functions.Add(ainfo);
                    foreach (Descriptors.ScriptVariable ainfo in CollectVariables(module, binder, bind))
                        Variables.Add(ainfo);
                    var fields = bind.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.DeclaredOnly | BindingFlags.InvokeMethod); ;
                    foreach (FieldInfo fi in fields)
                    {
                        object[] attr = fi.GetCustomAttributes(typeof(Bytecode.PlatformFunctionAttribute), false);
                        if (attr.Length > 0)
                        {
                            Descriptors.ConstantDescriptor adata = new Descriptors.ConstantDescriptor();
                            adata.Module = module;
                            adata.Name = fi.Name;
                            // The value is read once here and stored in the constant; for a static
                            // field the binder instance is ignored.
                            adata.Value = fi.GetValue(binder);
                            adata.Description = ((Bytecode.PlatformFunctionAttribute)attr[0]).XmlDefinition;
                            adata.LinkType = Runtime.Shared.ScriptVarTypes.Internal;
                            adata.DataType = Bytecode.ScriptUtilities.GetScriptDataType(fi.FieldType);
                            Variables.Add(adata);
                        }
                    }
                }
            }
            catch (Exception) { }
        }
        
        /// <summary>
        /// Builds a parameter descriptor in the "local" module owned by the given function
        /// descriptor; a by-reference type marks it ParamByRef.
        /// </summary>
        private Descriptors.ParameterDescriptor CreateParameter(ParameterInfo info, Descriptors.FunctionDescriptor parent)
        {
            Descriptors.ParameterDescriptor adata = new Descriptors.ParameterDescriptor();
            adata.Owner = parent;
            adata.Module = "local";
            adata.Name = info.Name;
            Type t = info.ParameterType;
            
            if (t.IsByRef)
                adata.LinkType = Runtime.Shared.ScriptVarTypes.ParamByRef;
            else
                adata.LinkType = Runtime.Shared.ScriptVarTypes.ParamByVal;
            if (t == typeof(object[]))
            {
                // A params object[] parameter is recorded as the parent's OpenParams flag and
                // returns null so the caller adds no parameter for it.
                var attr = info.GetCustomAttributes(typeof(ParamArrayAttribute), true);
                if (attr != null && attr.Length > 0)
                {
                    parent.OpenParams = true;
                    return null;
                }
            }
            // Any type whose full name starts with IArray's full name, including generic forms,
            // becomes a rank-one Double array; CreateFunctions then fans it out into typed
            // variants.
            if (t.FullName.StartsWith(typeof(Runtime.Script.IArray).FullName))
            {
                adata.DataType = Runtime.Shared.ScriptDataTypes.Double;
                adata.SetArrayRank(1);
            }
            else
                adata.DataType = Bytecode.ScriptUtilities.GetScriptDataType(t);
            return adata;
        }
        /// <summary>
        /// Gives the 16 element type and rank pairs used to expand array parameters: Double, Int,
        /// Boolean and String, each with ranks 1 to 4. A new array is built on each call.
        /// </summary>
        private TypedSize[] GetArraySizeVariants()
        {
            return new TypedSize[] {
                new TypedSize(Runtime.Shared.ScriptDataTypes.Double, 1),
                new TypedSize(Runtime.Shared.ScriptDataTypes.Double, 2),
                new TypedSize(Runtime.Shared.ScriptDataTypes.Double, 3),
                new TypedSize(Runtime.Shared.ScriptDataTypes.Double, 4),
                new TypedSize(Runtime.Shared.ScriptDataTypes.Int, 1),
                new TypedSize(Runtime.Shared.ScriptDataTypes.Int, 2),
                new TypedSize(Runtime.Shared.ScriptDataTypes.Int, 3),
                new TypedSize(Runtime.Shared.ScriptDataTypes.Int, 4),
                new TypedSize(Runtime.Shared.ScriptDataTypes.Boolean, 1),
                new TypedSize(Runtime.Shared.ScriptDataTypes.Boolean, 2),
                new TypedSize(Runtime.Shared.ScriptDataTypes.Boolean, 3),
                new TypedSize(Runtime.Shared.ScriptDataTypes.Boolean, 4),
                new TypedSize(Runtime.Shared.ScriptDataTypes.String, 1),
                new TypedSize(Runtime.Shared.ScriptDataTypes.String, 2),
                new TypedSize(Runtime.Shared.ScriptDataTypes.String, 3),
                new TypedSize(Runtime.Shared.ScriptDataTypes.String, 4),
            };
        }

        /// <summary>
        /// Pairs a script element type with the array rank used for one expanded variant.
        /// </summary>
        private struct TypedSize
        {
            internal readonly Runtime.Shared.ScriptDataTypes DataType;
            internal readonly int Size;
            internal TypedSize(Runtime.Shared.ScriptDataTypes data, int size)
            {
                DataType = data;
                Size = size;
            }
        }
    }
}
