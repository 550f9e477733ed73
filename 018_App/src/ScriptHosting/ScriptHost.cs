/*
 * Hosts one compiled C# script object. It finds and creates script classes in an assembly file,
 * turns the script's attributed public fields and properties into input items, and calls the
 * script's entry methods by name. CollectInputParameters checks each member against its
 * InputParameterAttribute, builds an InputItem through GetInputVarDescriptor, and stores a
 * MemberBinding keyed by the item's Address. SetInputValue later finds the binding by that
 * address, writes into the script, and reads the value back into the item. Without a script, input
 * access and invocation fall through to the inherited ErrorReporter members.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Xml;
using Runtime.Script;
using ProjectModel;
using OrderTypes;
using Charting;
using com.TalnoNor.Trading.util;

namespace ScriptHosting
{
    public class ScriptHost : ErrorReporter
    {
        public delegate void TickHandler(TickStatus args);

        /// <summary>
        /// The hosted script. Null means the host has none, and most members then defer to the base
        /// class.
        /// </summary>
        protected ICSharpScript Script;

        /// <summary>
        /// Maps an input's Address (project name, a dot, then the member name) to the field or
        /// property it reads and writes. BindInput fills it and SetInputValue reads it.
        /// </summary>
        private Dictionary<string, MemberBinding> inputBindings;

        /// <summary>
        /// Cleared by Dispose, so no handler stays attached to a disposed host.
        /// </summary>
        public TickHandler Tick;

        /// <summary>
        /// Setting this only swaps the reference. It neither disposes the previous script nor
        /// collects the new script's inputs.
        /// </summary>
        public virtual ICSharpScript IScript
        {
            get
            {
                return Script;
            }
            set
            {
                Script = value;
            }
        }

        public bool HasScript()
        {
            return Script != null;
        }

        /// <summary>
        /// Always false for this host.
        /// </summary>
        public bool IsDetached()
        {
            return false;
        }

        /// <summary>
        /// Chains to the parameterless constructor first, so inputBindings exists before the script
        /// is assigned through the virtual IScript setter.
        /// </summary>
        public ScriptHost(ICSharpScript script) : this()
        {
            IScript = script;
        }

        /// <summary>
        /// inputBindings is created here and is not reassigned anywhere else in this class.
        /// </summary>
        public ScriptHost()
        {
            inputBindings = new Dictionary<string, MemberBinding>();
        }

        /// <summary>
        /// Tick is cleared first so no callback runs on a host being torn down. When CurrentMode is
        /// anything but zero, the script is only flagged Disposed instead of having Dispose called.
        /// In either case the host drops its reference before the base class disposes.
        /// </summary>
        public override void Dispose()
        {
            Tick = null;
            if (Script != null)
            {
                if (CurrentMode != (WatchKind)0)
                {
                    Script.Disposed = true;
                }
                else
                {
                    Script.Dispose();
                }
                Script = null;
            }
            base.Dispose();
        }

        /// <summary>
        /// Input values are copied by Address before Script.InitModules(true) and written back
        /// through SetInputValue afterward, so values chosen before the call are reapplied to the
        /// script. SetInputValue skips values that already match the member, so only differing ones
        /// are written. The base InitModules runs only when there is no script.
        /// </summary>
        public override void InitModules()
        {
            if (Script != null)
            {
                Dictionary<string, object> dictionary = new Dictionary<string, object>();
                foreach (Bytecode.InputItem item in inputParams)
                {
                    dictionary[item.Address] = item.Value;
                }
                Script.InitModules(true);
                {
                    foreach (KeyValuePair<string, object> item2 in dictionary)
                    {
                        SetInputValue(item2.Key, item2.Value);
                    }
                    return;
                }
            }
            base.InitModules();
        }

        /// <summary>
        /// Sorts inputParams by the items' own comparison, then renumbers them 1, 2, 3 and so on in
        /// sorted order. Gaps or duplicates in the attribute order numbers collapse into a plain
        /// sequence; for example 5, 5, 9 become 1, 2, 3.
        /// </summary>
        internal void SortInputs()
        {
            inputParams.Sort();
            for (int i = 0; i < inputParams.Count; i++)
            {
                ((Bytecode.InputItem)inputParams[i]).OrderNumber = i + 1;
            }
        }

        /// <summary>
        /// Records the field binding under the item's Address, seeds the item's Value with the
        /// member's current value on binder, and appends the item. A second item with the same
        /// Address replaces the earlier binding, but both items remain in inputParams.
        /// </summary>
        internal void BindInput(Bytecode.InputItem inputVarDescr, FieldInfo fi, object binder)
        {
            MemberBinding binding = new MemberBinding(fi);
            inputBindings[inputVarDescr.Address] = binding;
            inputVarDescr.Value = binding.ReadValue(binder);
            inputParams.Add(inputVarDescr);
        }

        /// <summary>
        /// Property counterpart of the field overload, with the same effect on inputBindings and
        /// inputParams.
        /// </summary>
        internal void BindInput(Bytecode.InputItem inputVarDescr, PropertyInfo pi, object binder)
        {
            MemberBinding binding = new MemberBinding(pi);
            inputBindings[inputVarDescr.Address] = binding;
            inputVarDescr.Value = binding.ReadValue(binder);
            inputParams.Add(inputVarDescr);
        }

        /// <summary>
        /// With a script, index is a zero-based position in inputParams, which SortInputs can
        /// reorder. It is not the item's OrderNumber.
        /// </summary>
        public sealed override Bytecode.InputItem GetInputParameter(int index)
        {
            if (Script == null)
            {
                return base.GetInputParameter(index);
            }
            return (Bytecode.InputItem)inputParams[index];
        }

        /// <summary>
        /// name is the input's Address. Returns true only when the new value differed from the
        /// member's current one and was written. Equal values, an unknown name or a failed
        /// conversion return false.
        /// </summary>
        public sealed override bool SetInputValue(string name, object value)
        {
            if (Script == null)
            {
                return base.SetInputValue(name, value);
            }
            try
            {
                MemberBinding binding = inputBindings[name];
                object obj = binding.ReadValue(Script);
                // A null current value always counts as different, so assigning null over null
                // still performs a write.
                if (obj == null || !obj.Equals(value))
                {
                    binding.WriteValue(Script, value);
                    // The item's Value is read back from the member after the write, so it holds
                    // the converted value rather than the raw argument; writing 3.7 into an int
                    // field leaves 4 here.
                    FindInputParameter(name).Value = binding.ReadValue(Script);
                    return true;
                }
                return false;
            }
            catch (Exception)
            {
                // A name missing from inputBindings, a bad cast or a failed conversion all end
                // here and report no change.
                return false;
            }
        }

        /// <summary>
        /// Calls a script entry method by name through reflection. In mode 2 nothing is called and
        /// null is returned. In mode 1 the call is bracketed by the root project's
        /// BeginFunctionProfile and EndFunctionProfile. A name that is not in entryPoints, or that
        /// maps to something other than a MethodInfo, gives null.
        /// </summary>
        public override object Invoke(string funcName, params object[] args)
        {
            if (CurrentMode == (WatchKind)2)
            {
                return null;
            }
            if (Script == null)
            {
                return base.Invoke(funcName, args);
            }
            MethodInfo methodInfo = entryPoints[funcName] as MethodInfo;
            if (methodInfo == null)
            {
                return null;
            }
            try
            {
                // isBusy is raised for the duration of the call and lowered in the finally block,
                // whether the method returns or throws.
                isBusy = true;
                if (CurrentMode == (WatchKind)1)
                {
                    GetRootProject().BeginFunctionProfile(funcName);
                    object result = methodInfo.Invoke(Script, args);
                    GetRootProject().EndFunctionProfile(funcName);
                    return result;
                }
                return methodInfo.Invoke(Script, args);
            }
            catch (Exception ex)
            {
                // Exceptions thrown by the script arrive wrapped by MethodInfo.Invoke. They are
                // passed to OnInvokeException, and the call then returns null.
                OnInvokeException(ex);
            }
            finally
            {
                isBusy = false;
            }
            return null;
        }

        /// <summary>
        /// Reports only the inner exception, which for a reflection call is the one the script
        /// threw. An exception that has no inner exception is not reported at all.
        /// </summary>
        protected virtual void OnInvokeException(Exception ex)
        {
            Exception innerException = ex.InnerException;
            if (innerException != null)
            {
                OnException(this, null, innerException);
            }
        }

        /// <summary>
        /// Returns the public parameterless constructors of all public, non-abstract types in the
        /// assembly at fileName that implement ICSharpScript. Any failure while loading or scanning
        /// ends the search and returns the constructors found so far, which may be an empty list.
        /// </summary>
        public static List<ConstructorInfo> FindScriptConstructors(string fileName, bool loadFile, bool isTestingModule = false)
        {
            List<ConstructorInfo> list = new List<ConstructorInfo>();
            try
            {
                Assembly assembly = null;
                // With loadFile, Assembly.LoadFile is used on the path. Otherwise the bytes are
                // loaded from memory, together with the matching .pdb beside the file
                // (Strategy.dll with Strategy.pdb) as symbols when that file exists.
                if (loadFile)
                {
                    assembly = Assembly.LoadFile(fileName);
                }
                else
                {
                    byte[] rawAssembly = File.ReadAllBytes(fileName);
                    string path = Path.ChangeExtension(fileName, ".pdb");
                    if (File.Exists(path))
                    {
                        byte[] rawSymbolStore = File.ReadAllBytes(path);
                        assembly = Assembly.Load(rawAssembly, rawSymbolStore);
                    }
                    else
                    {
                        assembly = Assembly.Load(rawAssembly);
                    }
                }
                // The program's folder: the entry assembly's, or this assembly's where the program is
                // hosted without one (an application domain of a test runner).
                string directoryName = Path.GetDirectoryName((Assembly.GetEntryAssembly() ?? typeof(ScriptHost).Assembly).Location);
                string directoryName2 = Path.GetDirectoryName(fileName);
                // When the file lies outside the program folder (compared without case) and one of
                // its referenced assemblies exists only next to the file, the assembly is loaded
                // again with LoadFrom, whose load context can resolve dependencies from the file's
                // folder. The first such reference ends the check.
                if (!string.Equals(directoryName, directoryName2, StringComparison.OrdinalIgnoreCase))
                {
                    AssemblyName[] referencedAssemblies = assembly.GetReferencedAssemblies();
                    foreach (AssemblyName assemblyName in referencedAssemblies)
                    {
                        string path2 = Path.Combine(directoryName, assemblyName.Name + ".dll");
                        if (File.Exists(Path.Combine(directoryName2, assemblyName.Name + ".dll")) && !File.Exists(path2))
                        {
                            assembly = Assembly.LoadFrom(fileName);
                            break;
                        }
                    }
                }
                Type[] types = assembly.GetTypes();
                // GetInterface is given the interface's full name as a string, so the match is
                // made by name.
                string type = typeof(ICSharpScript).ToString();
                Type[] array = types;
                foreach (Type type2 in array)
                {
                    if (type2.IsPublic && !type2.IsAbstract && type2.GetInterface(type) != null)
                    {
                        // An empty type array selects the parameterless constructor. Types without
                        // a public one are left out.
                        ConstructorInfo constructor = type2.GetConstructor(new Type[0]);
                        if (constructor != null && constructor.IsPublic)
                        {
                            list.Add(constructor);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return list;
        }

        public static List<ConstructorInfo> FindScriptConstructors(string fileName)
        {
            return FindScriptConstructors(fileName, false);
        }

        public static ICSharpScript CreateScript(ConstructorInfo ci)
        {
            Exception exception = null;
            return CreateScript(ci, out exception);
        }

        /// <summary>
        /// Invokes the parameterless constructor. A null ci gives null and leaves exception null. A
        /// throwing constructor gives null, with the thrown exception, wrapped by reflection, in
        /// exception. An object that does not implement ICSharpScript also gives null, without any
        /// exception.
        /// </summary>
        public static ICSharpScript CreateScript(ConstructorInfo ci, out Exception exception)
        {
            exception = null;
            try
            {
                if (ci != null)
                {
                    return ci.Invoke(new object[0]) as ICSharpScript;
                }
            }
            catch (Exception ex)
            {
                exception = ex;
            }
            return null;
        }

        /// <summary>
        /// className is reduced to its file name without extension, so "MyScript.cs" matches a type
        /// named MyScript. The first constructor whose declaring type has that simple name wins.
        /// Without a match the first constructor found is used, and with no constructors the result
        /// is null.
        /// </summary>
        public static ICSharpScript LoadScript(string fileName, bool loadFile, string className)
        {
            List<ConstructorInfo> list = FindScriptConstructors(fileName, loadFile);
            if (list.Count == 0)
            {
                return null;
            }
            className = Path.GetFileNameWithoutExtension(className);
            for (int i = 0; i < list.Count; i++)
            {
                ConstructorInfo constructorInfo = list[i];
                if (constructorInfo.DeclaringType.Name == className)
                {
                    return CreateScript(constructorInfo);
                }
            }
            return CreateScript(list[0]);
        }

        /// <summary>
        /// Loads the string from GetGenInfoNodeString as XML. If getting or parsing it fails,
        /// including when ns is null, an empty XmlDocument is returned instead of an exception.
        /// </summary>
        public static XmlDocument ParseGenInfo(ICSharpScript ns)
        {
            XmlDocument xmlDocument = new XmlDocument();
            try
            {
                string genInfoNodeString = ns.GetGenInfoNodeString();
                xmlDocument.LoadXml(genInfoNodeString);
                return xmlDocument;
            }
            catch (Exception)
            {
                return xmlDocument;
            }
        }

        /// <summary>
        /// Reads a public instance field or property named name from binder. The first matching
        /// member decides the result, and a missing member or a null binder gives null.
        /// </summary>
        private object ReadMemberValue(object binder, string name)
        {
            if (binder == null)
            {
                return null;
            }
            MemberInfo[] member = binder.GetType().GetMember(name, MemberTypes.Field | MemberTypes.Property, BindingFlags.Instance | BindingFlags.Public);
            foreach (MemberInfo memberInfo in member)
            {
                PropertyInfo propertyInfo = memberInfo as PropertyInfo;
                if (propertyInfo != null)
                {
                    // Property getters are called with no index arguments.
                    return propertyInfo.GetValue(binder, new object[0]);
                }
                FieldInfo fieldInfo = memberInfo as FieldInfo;
                if (fieldInfo != null)
                {
                    return fieldInfo.GetValue(binder);
                }
            }
            return null;
        }

        /// <summary>
        /// Exceptions from the lookup or the getter are swallowed. A null result can therefore mean
        /// a null value, a missing member, no script or a failure.
        /// </summary>
        public object ReadMemberValue(string name)
        {
            try
            {
                return (Script != null) ? ReadMemberValue(Script, name) : null;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Returns this same host, so a clone shares the script, its inputs and its bindings with
        /// the original.
        /// </summary>
        public override object Clone()
        {
            return this;
        }

        /// <summary>
        /// Rebuilds the input list from the script's public instance fields and properties that
        /// carry exactly one InputParameterAttribute. Each member is checked against its InputType,
        /// given choices or numeric limits from its companion attributes, turned into an InputItem
        /// and bound. A member that fails is logged and skipped, and the rest are still processed.
        /// Only bound fields are returned; bound properties appear in inputParams but not in the
        /// list.
        /// </summary>
        public List<FieldInfo> CollectInputParameters()
        {
            List<FieldInfo> list = new List<FieldInfo>();
            if (Script == null)
            {
                return list;
            }
            ICSharpScript script = Script;
            Type type = script.GetType();
            // inputParams is emptied here, while entries in inputBindings are only overwritten
            // when the same Address is bound again.
            inputParams.Clear();
            MemberInfo[] array = type.FindMembers(MemberTypes.Field | MemberTypes.Property, BindingFlags.Instance | BindingFlags.Public, null, null);
            foreach (MemberInfo memberInfo in array)
            {
                object[] customAttributes = memberInfo.GetCustomAttributes(typeof(InputParameterAttribute), true);
                // Members without the attribute are skipped. Attributes inherited from a base
                // member count as well, because inherit is true.
                if (customAttributes.Length != 1)
                {
                    continue;
                }
                try
                {
                    InputParameterAttribute inputParameterAttribute = (InputParameterAttribute)customAttributes[0];
                    // Combobox members need at least one ComboboxItemAttribute. The items are
                    // flattened into Variants as name, value, name, value, which
                    // GetInputVarDescriptor splits back into keys and values; items ("Fast", 1)
                    // and ("Slow", 2) give ["Fast", 1, "Slow", 2].
                    if (inputParameterAttribute.InputType == InputType.Combobox)
                    {
                        object[] customAttributes2 = memberInfo.GetCustomAttributes(typeof(ComboboxItemAttribute), true);
                        if (customAttributes2.Length != 0)
                        {
                            // Twice the attribute count: one slot for each name and one for each
                            // value.
                            object[] array2 = new object[customAttributes2.Length * 2];
                            int num = 0;
                            for (int j = 0; j < customAttributes2.Length; j++)
                            {
                                ComboboxItemAttribute comboboxItemAttribute = (ComboboxItemAttribute)customAttributes2[j];
                                array2[num++] = comboboxItemAttribute.Name;
                                array2[num++] = comboboxItemAttribute.Value;
                            }
                            inputParameterAttribute.Variants = array2;
                        }
                        else
                        {
                            // The message of this exception is logged by the catch below, and the
                            // member is skipped.
                            throw new ArgumentException("Combobox parameter with input type Combobox must have ComboboxItemAttribute");
                        }
                    }
                    else if (inputParameterAttribute.InputType == InputType.Numeric)
                    {
                        // Numeric members need a SimpleNumericAttribute. Only the values it
                        // actually sets replace the defaults, so SimpleNumeric(2) changes Dec to 2
                        // and Inc to 0.01 while Min and Max keep the int range.
                        object[] customAttributes3 = memberInfo.GetCustomAttributes(typeof(SimpleNumericAttribute), true);
                        if (customAttributes3.Length != 0)
                        {
                            SimpleNumericAttribute simpleNumericAttribute = (SimpleNumericAttribute)customAttributes3[0];
                            if (simpleNumericAttribute.Minimum.HasValue)
                            {
                                inputParameterAttribute.Min = simpleNumericAttribute.Minimum.Value;
                            }
                            if (simpleNumericAttribute.Maximum.HasValue)
                            {
                                inputParameterAttribute.Max = simpleNumericAttribute.Maximum.Value;
                            }
                            if (simpleNumericAttribute.DecimalPlaces.HasValue)
                            {
                                inputParameterAttribute.Dec = simpleNumericAttribute.DecimalPlaces.Value;
                            }
                            if (simpleNumericAttribute.Increment.HasValue)
                            {
                                inputParameterAttribute.Inc = simpleNumericAttribute.Increment.Value;
                            }
                        }
                        else
                        {
                            throw new ArgumentException("Combobox parameter with input type Numeric must have SimpleNumericAttribute");
                        }
                    }
                    else if (inputParameterAttribute.InputType == InputType.Color)
                    {
                        // This check and the type checks for the other kinds below apply only to
                        // fields. A property declared with a different type passes them unchecked.
                        FieldInfo fieldInfo;
                        if ((fieldInfo = memberInfo as FieldInfo) != null && fieldInfo.FieldType != typeof(Color))
                        {
                            throw new Exception($"Declare {fieldInfo.Name} as System.Drawing.Color for {InputType.Color}");
                        }
                    }
                    else if (inputParameterAttribute.InputType == InputType.Checkbox)
                    {
                        FieldInfo fieldInfo;
                        if ((fieldInfo = memberInfo as FieldInfo) != null && fieldInfo.FieldType != typeof(bool))
                        {
                            throw new Exception($"Declare {fieldInfo.Name} as System.Boolean for {InputType.Checkbox}");
                        }
                    }
                    else if (inputParameterAttribute.InputType == InputType.Instrument)
                    {
                        FieldInfo fieldInfo;
                        // Instrument and Account are compared by their full type name string, so
                        // this check needs only the name and not the type itself.
                        if ((fieldInfo = memberInfo as FieldInfo) != null && fieldInfo.FieldType.FullName != "TradeApi.Instruments.Instrument")
                        {
                            throw new Exception(string.Format("Declare {0} as {1} for {2}", fieldInfo.Name, "TradeApi.Instruments.Instrument", InputType.Instrument));
                        }
                    }
                    else if (inputParameterAttribute.InputType == InputType.Account)
                    {
                        FieldInfo fieldInfo;
                        if ((fieldInfo = memberInfo as FieldInfo) != null && fieldInfo.FieldType.FullName != "TradeApi.Trading.Account")
                        {
                            throw new Exception($"Declare {fieldInfo.Name} as TradeApi.Trading.Account for {InputType.Account}");
                        }
                    }
                    else if (inputParameterAttribute.InputType == InputType.String)
                    {
                        FieldInfo fieldInfo;
                        if ((fieldInfo = memberInfo as FieldInfo) != null && fieldInfo.FieldType != typeof(string))
                        {
                            throw new Exception($"Declare {fieldInfo.Name} as {typeof(string).ToString()} for {InputType.String}");
                        }
                    }
                    else if (inputParameterAttribute.InputType == InputType.DateTime)
                    {
                        FieldInfo fieldInfo;
                        if ((fieldInfo = memberInfo as FieldInfo) != null && fieldInfo.FieldType != typeof(DateTime))
                        {
                            throw new Exception($"Declare {fieldInfo.Name} as {typeof(DateTime).ToString()} for {InputType.DateTime}");
                        }
                    }
                    else if (inputParameterAttribute.InputType == InputType.TimeSpan)
                    {
                        FieldInfo fieldInfo;
                        if ((fieldInfo = memberInfo as FieldInfo) != null && fieldInfo.FieldType != typeof(TimeSpan))
                        {
                            throw new Exception($"Declare {fieldInfo.Name} as {typeof(TimeSpan).ToString()} for {InputType.TimeSpan}");
                        }
                    }
                    else if (inputParameterAttribute.InputType == InputType.TimeInterval)
                    {
                        FieldInfo fieldInfo;
                        if ((fieldInfo = memberInfo as FieldInfo) != null && fieldInfo.FieldType != typeof(TimeInterval))
                        {
                            throw new Exception($"Declare {fieldInfo.Name} as {typeof(TimeInterval).ToString()} for {InputType.TimeInterval}");
                        }
                    }
                    else if (inputParameterAttribute.InputType == InputType.TimeZoneInfo)
                    {
                        FieldInfo fieldInfo;
                        if ((fieldInfo = memberInfo as FieldInfo) != null && fieldInfo.FieldType != typeof(TimeZoneInfo))
                        {
                            throw new Exception($"Declare {fieldInfo.Name} as {typeof(TimeZoneInfo).ToString()} for {InputType.TimeZoneInfo}");
                        }
                    }
                    Bytecode.InputItem inputItem;
                    // Fields and properties each get a descriptor whose Address is ProjectName, a
                    // dot and the member name, for example "MyProject.Period". A null descriptor,
                    // which GetInputVarDescriptor returns for unsupported types or on failure,
                    // skips the member without logging.
                    if (memberInfo.MemberType == MemberTypes.Field)
                    {
                        FieldInfo fieldInfo2 = memberInfo as FieldInfo;
                        inputItem = inputParameterAttribute.GetInputVarDescriptor(ProjectName, fieldInfo2.Name, fieldInfo2.FieldType);
                        if (inputItem == null)
                        {
                            continue;
                        }
                        BindInput(inputItem, fieldInfo2, script);
                        // Only fields are added to the returned list.
                        list.Add(fieldInfo2);
                    }
                    else
                    {
                        if (memberInfo.MemberType != MemberTypes.Property)
                        {
                            continue;
                        }
                        PropertyInfo propertyInfo = memberInfo as PropertyInfo;
                        inputItem = inputParameterAttribute.GetInputVarDescriptor(ProjectName, propertyInfo.Name, propertyInfo.PropertyType);
                        if (inputItem == null)
                        {
                            continue;
                        }
                        BindInput(inputItem, propertyInfo, script);
                    }
                    // Without an explicit order, the input is numbered after the inputs bound so far.
                    if (!inputParameterAttribute.CustomOrder)
                    {
                        // BindInput has already appended this item, so Count includes it and the
                        // third input bound gets 3. With a custom order, the item keeps the
                        // attribute's OrderNumber plus one from GetInputVarDescriptor.
                        inputItem.OrderNumber = inputParams.Count;
                    }
                }
                catch (Exception ex3)
                {
                    // Any exception from a check, from building the descriptor or from binding is
                    // logged with its message, and the loop continues with the next member.
                    Utils.Log("TradeAPI", "Can't parse parameter " + ex3.Message, (QuoteField2)2);
                }
            }
            return list;
        }

        /// <summary>
        /// Wraps either a field or a property and reads or writes it on a given object. Color
        /// members are converted to and from int, and other values are converted to the member's
        /// type. Each constructor sets exactly one of field and property.
        /// </summary>
        private class MemberBinding
        {
            private FieldInfo field = null;

            private PropertyInfo property = null;

            internal MemberBinding(FieldInfo f)
            {
                field = f;
            }

            internal MemberBinding(PropertyInfo p)
            {
                property = p;
            }

            /// <summary>
            /// Color members are returned as the int that Convert.FromCompactColor gives for the
            /// color's ARGB value, so input items hold an int rather than a Color. Other members
            /// are returned as stored.
            /// </summary>
            internal object ReadValue(object ob)
            {
                if (field != null)
                {
                    if (field.FieldType == typeof(Color))
                    {
                        return Runtime.ScriptSystem.Convert.FromCompactColor(((Color)field.GetValue(ob)).ToArgb());
                    }
                    return field.GetValue(ob);
                }
                if (property != null)
                {
                    if (property.PropertyType == typeof(Color))
                    {
                        return Runtime.ScriptSystem.Convert.FromCompactColor(((Color)property.GetValue(ob, null)).ToArgb());
                    }
                    return property.GetValue(ob, null);
                }
                return null;
            }

            /// <summary>
            /// Null is written as given. Otherwise a Color member first turns the int into a Color
            /// through Convert.ToCompactColor and Color.FromArgb, and a value already of the
            /// member's exact type is set directly. Anything else is converted according to the
            /// target type.
            /// </summary>
            internal void WriteValue(object ob, object val)
            {
                if (field != null)
                {
                    if (val == null)
                    {
                        field.SetValue(ob, val);
                        return;
                    }
                    if (field.FieldType == typeof(Color))
                    {
                        // val has to be a boxed int here. Any other type makes the cast throw, and
                        // SetInputValue turns that into false.
                        val = Color.FromArgb(Runtime.ScriptSystem.Convert.ToCompactColor((int)val));
                    }
                    if (val.GetType() == field.FieldType)
                    {
                        field.SetValue(ob, val);
                        return;
                    }
                    // Enum members take int as the target type, so the value is converted to int
                    // before it is set.
                    Type type = field.FieldType.IsEnum ? typeof(int) : field.FieldType;
                    if (type.Name == "DateTime" && val != null)
                    {
                        // DateTime and TimeSpan values are taken as tick counts; 864000000000
                        // written to a TimeSpan field gives one day.
                        field.SetValue(ob, new DateTime(Convert.ToInt64(val)));
                    }
                    else if (type.Name == "TimeSpan" && val != null)
                    {
                        field.SetValue(ob, new TimeSpan(Convert.ToInt64(val)));
                    }
                    else if (type.Name == "TimeInterval" && val != null && val is Interval<TimeSpan>)
                    {
                        // A TimeInterval field accepts an Interval<TimeSpan> and copies its From
                        // and To. Any other value for it falls through to Convert.ChangeType.
                        Interval<TimeSpan> interval = (Interval<TimeSpan>)val;
                        field.SetValue(ob, new TimeInterval(interval.From, interval.To));
                    }
                    else
                    {
                        // Convert.ChangeType covers the remaining cases; 3.7 written to an int
                        // field becomes 4, since Convert rounds to the nearest integer.
                        field.SetValue(ob, Convert.ChangeType(val, type));
                    }
                }
                else if (property != null)
                {
                    if (val == null)
                    {
                        property.SetValue(ob, val, null);
                        return;
                    }
                    if (property.PropertyType == typeof(Color))
                    {
                        val = Color.FromArgb(Runtime.ScriptSystem.Convert.ToCompactColor((int)val));
                    }
                    if (val.GetType() == property.PropertyType)
                    {
                        property.SetValue(ob, val, null);
                        return;
                    }
                    // As for fields, enum properties are converted to int first.
                    Type type2 = property.PropertyType.IsEnum ? typeof(int) : property.PropertyType;
                    // The interval conversion applied to fields is not applied to properties.
                    if (type2.Name == "DateTime")
                    {
                        // DateTime and TimeSpan property values are tick counts, as for fields.
                        property.SetValue(ob, new DateTime(Convert.ToInt64(val)), null);
                    }
                    else if (type2.Name == "TimeSpan")
                    {
                        property.SetValue(ob, new TimeSpan(Convert.ToInt64(val)), null);
                    }
                    else
                    {
                        property.SetValue(ob, Convert.ChangeType(val, type2), null);
                    }
                }
            }
        }
    }
}
