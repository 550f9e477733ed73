/*
 * Resolves calls that a script makes to other script modules or to native DLLs. Modules are found
 * in search folders, loaded from .dll or .pcm project files and cached per calling module; .pcm
 * modules are also kept in a shared template cache. DLL functions are described by the caller's
 * import signatures and compiled into a dynamic proxy. They are invoked with strings, arrays and
 * marshalled values turned into native pointers and read back afterwards. The Call overloads load
 * on first use and then dispatch to InvokeModule or InvokeDll; the stack-based overload also
 * parses and caches the encoded function name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Xml;
using Bytecode;
using Runtime.Shared;
using ScriptModule = ProjectModel.ErrorReporter;

namespace ProjectModel
{
    #region Executor

    internal class ModuleLoader
    {
        /// <summary>
        /// Candidate folders are checked in a fixed order: root, algorithms, vendors, vendor
        /// broker, default, then the OS system folder with a trailing backslash. Only folders that
        /// exist at construction time are kept, in that order.
        /// </summary>
        private static List<string> CollectSystemFolders()
        {
            List<string> dirList = new List<string>();

            string[] dirArray = new string[] {
                ScriptUtilities.GetLoadFolderPath(StepMode.Root),
                ScriptUtilities.GetLoadFolderPath(StepMode.Algorithms),
                ScriptUtilities.GetLoadFolderPath(StepMode.Vendors),
                ScriptUtilities.GetLoadFolderPath(StepMode.VendorBroker),
                ScriptUtilities.GetLoadFolderPath(StepMode.Default),
                Environment.GetFolderPath(Environment.SpecialFolder.System) + "\\"
            };

            for (int i = 0; i < dirArray.Length; ++i)
            {
                if (Directory.Exists(dirArray[i]))
                {
                    dirList.Add(dirArray[i]);
                }
            }

            return dirList;
        }

        /// <summary>
        /// ToArray returns a copy, so changing the returned array does not change the loader's
        /// folder list.
        /// </summary>
        internal string[] GetSystemFolders()
        {
            return headerDirs.ToArray();
        }

        internal ModuleLoader()
        {
            functionsCache = new Dictionary<string, ExternalFunctionInfo>();
            headerDirs = CollectSystemFolders();
            // Starts with only the module load folder; AddModuleFolder places further folders
            // ahead of it.
            moduleDirs = new List<string>(2);
            moduleDirs.Add(ScriptUtilities.GetLoadFolderPath(StepMode.Module));
        }

        internal void AddSystemFolder(string newFolder)
        {
            // A duplicate is ignored. A new folder goes to the front, so it is searched before
            // every earlier folder.
            if (!headerDirs.Contains(newFolder))
            {
                headerDirs.Insert(0, newFolder);
            }
        }

        internal void AddModuleFolder(string newFolder)
        {
            // Same rule as AddSystemFolder; these folders are the extra search path LoadModule
            // uses for .dll modules.
            if (!moduleDirs.Contains(newFolder))
            {
                moduleDirs.Insert(0, newFolder);
            }
        }

        /// <summary>
        /// Shared by all callers and keyed by module name as passed in; it holds clone templates of
        /// loaded .pcm modules only.
        /// </summary>
        private Dictionary<string, ScriptModule> threadsCache = new Dictionary<string, ScriptModule>();

        /// <summary>
        /// Per caller, a module loads once and is reused from caller.ChildProjects. The shared cache
        /// holds only .pcm modules and hands out clones, so callers do not share mutable state;
        /// .dll modules are built anew for each caller.
        /// </summary>
        internal ScriptModule LoadModule(ScriptModule caller, string name)
        {
            // The key is the name exactly as given, not a resolved path, so "Foo" and "Foo.pcm"
            // are cached as separate modules.
            string fullThreadFileName = name;
            ScriptModule result;
            if (!caller.ChildProjects.TryGetValue(fullThreadFileName, out result))
            {
                ScriptModule cachedValue;
                if (threadsCache.TryGetValue(fullThreadFileName, out cachedValue))
                {
                    result = (ScriptModule)cachedValue.Clone();
                }
                else
                {
                    // A .dll project is looked for first, by the default search and then in
                    // moduleDirs. Only when neither finds it does the .pcm branch run, and that
                    // branch uses the default search alone.
                    string fileName = Path.ChangeExtension(name, ".dll");
                    if (ProjectRegistry.FindFile(ref fileName) || ProjectRegistry.FindFile(moduleDirs.ToArray(), ref fileName))
                    {
                        ProjectRegistry fl = new ProjectRegistry();
                        fl.LoadFile(fileName, false);

                        // Only a Strategy entry in the loaded file counts; a missing entry or a
                        // failed LoadProject ends in the same IOException as a missing file.
                        ProjectEntry res = fl.GetItem(fileName, ProjectType.Strategy) as ProjectEntry;
                        if (res == null || ScriptModule.LoadProject(fileName, res.Document, ref result) != ConnectionMode.Success)
                        {
                            throw new IOException("Module \"" + name + "\" not found!");
                        }
                    }
                    else
                    {
                        XmlDocument stm = null;
                        fileName = Path.ChangeExtension(name, ".pcm");
                        if (ProjectRegistry.FindFile(ref fileName))
                        {
                            // If no .pcm file is found, stm stays null and the IOException below
                            // is thrown.
                            ScriptUtilities.LoadXmlDocument(fileName, ref stm);
                        }
                        result = new ScriptModule();
                        if (stm == null || ScriptModule.LoadProject(fileName, stm, ref result) != ConnectionMode.Success)
                        {
                            throw new IOException("Module \"" + name + "\" not found!");
                        }
                        // A clone stays in the cache as the template; the original instance is
                        // returned to this first caller.
                        threadsCache[fullThreadFileName] = (ScriptModule)result.Clone();
                    }
                }

                // Each newly obtained module, whether cloned from the cache or read from disk,
                // takes its parent link and its execution settings from the caller, including the
                // current bar and tick.
                result.ParentProject = caller;
                result.UsePlatformExecution = caller.UsePlatformExecution;
                result.ProjectType = caller.ProjectType;
                result.RuntimeMode = caller.RuntimeMode;
                result.CurrentBar = caller.CurrentBar;
                result.CurrentTick = caller.CurrentTick;

                // The module is registered with the caller before Init runs, so it stays
                // registered even if Init fails. Any exception from Init is discarded, and
                // NextBar(false, true) runs afterwards in either case.
                caller.ChildProjects[fullThreadFileName] = result;
                if (result.IsInvokatible("Init"))
                {
                    try
                    {
                        result.Invoke("Init", new object[0]);
                    }
                    catch (Exception) { }
                }
                result.NextBar(false, true);
            }
            // When the caller already has the module, it is returned as it is, without copying
            // settings or running Init again.
            return result;
        }

        internal object InvokeModule(ScriptModule target, string function, object[] args)
        {
            // Any exception from the module call is wrapped in TargetInvocationException, so
            // callers see one exception type.
            object result = null;
            try
            {
                result = target.Invoke(function, args);
            }
            catch (Exception e)
            {
                throw new TargetInvocationException(e);
            }
            return result;
        }

        internal DynamicDllProxy LoadDll(ScriptModule sender, string dllName)
        {
            // "_point_" is replaced by a dot and the extension is forced to .dll, so
            // "user32_point_dll" becomes "user32.dll".
            string dllPath = Path.ChangeExtension(dllName.Replace("_point_", "."), ".dll");
            if (!ProjectRegistry.FindFile(ref dllPath))
            {
                throw new FileNotFoundException(string.Format("\"{0}\" is not found!", dllPath));
            }
            try
            {
                DynamicDllProxy dll = new DynamicDllProxy(dllPath);

                // Each import entry is "ReturnType.Lib.Method..." with an optional "|" followed by
                // ";"-separated type descriptions. Only entries whose text after the return type
                // starts with dllName are added. This is a prefix test, so an entry for "Lib2.X"
                // also matches dllName "Lib".
                foreach (string signature in sender.DllImports)
                {
                    string[] sig = signature.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
                    string fullSignature = sig[0];
                    string[] sigDescription = sig.Length > 1 ? sig[1].Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries) : new string[0]; ;
                    // The text before the first dot is parsed as the return type and removed, so
                    // "int.Lib.Func" leaves "Lib.Func".
                    string index = fullSignature.Substring(0, fullSignature.IndexOf("."));
                    fullSignature = fullSignature.Remove(0, index.Length + 1);
                    Type ret = ScriptUtilities.ParseTypeName(index); //get Return_type
                    if (fullSignature.StartsWith(dllName))
                    {
                        int x = fullSignature.IndexOf(".");
                        int y = fullSignature.IndexOf(".", x+1);
                        if(y == -1){
                            y = fullSignature.Length;
                        }
                        // The method name lies between the first and second dots of the remainder,
                        // or runs to the end when there is no second dot. For "Lib.Func", x is 3,
                        // y becomes 8 and the name is "Func".
                        string methodName = fullSignature.Substring(x + 1, y - x - 1);
                        string[] methodParams = ScriptUtilities.SplitFunctionName(fullSignature);
                        Type[] methodParamsTypes = new Type[methodParams.Length];
                        for (int i = 0; i < methodParamsTypes.Length; i++)
                        {
                            // The i-th description, or "" when there are fewer descriptions than
                            // parameters, is passed along to refine the i-th parameter type.
                            string returnType = i < sigDescription.Length ? sigDescription[i] : "";
                            Type type = ScriptUtilities.ParseTypeName(methodParams[i], returnType);
                            // Arrays and strings are declared as IntPtr because InvokeDll passes
                            // them as pointers to native buffers.
                            methodParamsTypes[i] = type.IsArray || type == typeof(string) ? typeof(IntPtr) : type;
                        }
                        ParameterAttributes[] paramsInfo = new ParameterAttributes[methodParams.Length];
                        for(int i = 0; i < methodParams.Length; i++)
                        {
                            // A parameter whose text starts with a digit is marked In and Out;
                            // every other parameter gets no attributes.
                            if (char.IsDigit(methodParams[i][0]))
                                paramsInfo[i] = ParameterAttributes.In | ParameterAttributes.Out;
                            else paramsInfo[i] = ParameterAttributes.None;
                        }
                        dll.AddMethod2(methodName, ret, methodParamsTypes, paramsInfo);
                    }
                }
                dll.CreateProxy();
                // The proxy is stored under the unconverted dllName, which is the key that
                // InvokeDll and Call look up.
                sender.ModuleInfos[dllName] = dll;
                return dll;
            }
            catch (Exception e)
            {
                // Any failure while building, including a malformed signature, surfaces as
                // FileNotFoundException with the original exception as the inner one.
                throw new FileNotFoundException("\"" + Path.ChangeExtension(dllName, ".dll") + "\" unloadable", e);
            }
        }

        /// <summary>
        /// The library must already be in sender.ModuleInfos; otherwise a FileNotFoundException naming the
        /// file is thrown.
        /// </summary>
        internal object InvokeDll(ScriptModule sender, string libraryName, string funcName, object[] args)
        {
            DynamicDllProxy dll;
            if (sender == null || !sender.ModuleInfos.TryGetValue(libraryName, out dll))
            {
                throw new FileNotFoundException(Path.ChangeExtension(libraryName.Replace("_point_", "."), ".dll"));
            }

            try
            {
                // A MarshalledValue passes its own pointer, and a string is copied into a new
                // single-byte native buffer. A ScriptArray allocates its native form, and any
                // other value is passed unchanged.
                object[] mangledParams = new object[args.Length];
                for (int i = 0; i < args.Length; i++)
                {
                    MarshalledValue reference = args[i] as MarshalledValue;
                    if (reference != null)
                    {
                        mangledParams[i] = reference.GetPointer();
                    }
                    else if (args[i] is string)
                    {
                        mangledParams[i] = StringMarshaler.ToNativePtr((string)(args[i]));
                    }
                    else if (args[i] is ScriptArray)
                    {
                        ScriptArray ip = (ScriptArray)args[i];
                        mangledParams[i] = ip.AllocateNative();
                    }
                    else
                    {
                        mangledParams[i] = args[i];
                    }
                }
                object result = null;
                Exception callError = null;
                try
                {
                    // The error is held rather than thrown here so the write-back loop still runs,
                    // and string buffers are still freed, when the native call fails; it is
                    // rethrown afterwards.
                    result = dll.Invoke(funcName, mangledParams);
                }
                catch (Exception ex)
                {
                    callError = ex;
                }

                // Reflection writes by-ref results back into the mangledParams array, and each
                // MarshalledValue takes its value from there. A ScriptArray is refilled from its
                // native buffer. A string is read back into the caller's args element, replacing
                // the original, and then its buffer is freed.
                for (int i = 0; i < args.Length; i++)
                {
                    MarshalledValue reference = args[i] as MarshalledValue;
                    if (reference != null)
                    {
                        reference.SetPointer(mangledParams[i]);
                    }
                    else if (args[i] is ScriptArray)
                    {
                        ScriptArray ip = (ScriptArray)args[i];
                        ip.ReadFromNative((IntPtr)mangledParams[i], true);
                    }
                    else if (args[i] is string)
                    {
                        IntPtr lparam = (IntPtr)mangledParams[i];
                        args[i] = StringMarshaler.ReadNativeString(lparam, -1, false);
                        Marshal.FreeHGlobal(lparam);
                        lparam = IntPtr.Zero;
                    }
                }
                if (callError != null)
                {
                    throw callError;
                }
                return result;
            }
            catch (Exception e)
            {
                // A TargetInvocationException, which reflection already uses for errors raised
                // inside the called method, passes through unchanged; anything else is wrapped in
                // one.
                if (e is System.Reflection.TargetInvocationException) 
                    throw;
                else
                    throw new System.Reflection.TargetInvocationException(e);
            }
        }

        internal object Call(ScriptModule sender, bool isDllFunction, string libraryName, string funcName, object[] args)
        {
            // The DLL is loaded on its first call. funcName must contain a dot, and its second
            // dot-separated part is the name sent to the proxy, so "Lib.Func" calls "Func".
            if (isDllFunction)
            {
                if (!sender.ModuleInfos.ContainsKey(libraryName))
                {
                    LoadDll(sender, libraryName);
                }

                return InvokeDll(sender, libraryName, funcName.Split(new char[] { '.' })[1], args);
            }
            // For script modules the full funcName is passed on unchanged.
            ScriptModule target = LoadModule(sender, libraryName);
            return InvokeModule(target, funcName, args);
        }

        internal object Call(ScriptModule sender, string id, int offset, int datastream, string libraryName, string funcName, object[] args)
        {
            ScriptModule target = LoadModule(sender, libraryName);
            // target and mask are the same object, so the bar shift and tick change apply to the
            // loaded module itself while the call runs. With CurrentBar at 100 and offset 2 it
            // reads 102 during the call, and the finally block restores 100 and the old tick even
            // if the call throws.
            ScriptModule mask = target;
            mask.CurrentBar += offset;
            int originalStreamIndex = mask.CurrentTick;
            mask.CurrentTick = datastream;

            object result = null;
            try
            {
                result = InvokeModule(target, funcName, args);
            }
            finally
            {
                mask.CurrentBar -= offset;
                mask.CurrentTick = originalStreamIndex;
            }
            return result;
        }

        internal object Call(ScriptModule sender, string fullName, ValueStack stack)
        {
            ExternalFunctionInfo cachedFunction;
            // The cache key is the original full name, before the dll prefix and id are removed
            // below, so later calls with the same string skip parsing.
            if (!functionsCache.TryGetValue(fullName, out cachedFunction))
            {
                cachedFunction = new ExternalFunctionInfo();
                functionsCache[fullName] = cachedFunction;
                // "dll.<id>.Lib.Method" marks a native call; the id segment, with its dot, is
                // stripped here.
                cachedFunction.IsDll = fullName.StartsWith("dll.");

                string idstr = "";
                if (cachedFunction.IsDll)
                {
                    // Traced: "dll.7.Lib.Func" loses "dll." to give "7.Lib.Func", idstr is "7.",
                    // and "Lib.Func" remains, so LibName is "Lib" and Name is "Lib.Func".
                    fullName = fullName.Remove(0, 4);
                    idstr = fullName.Substring(0, fullName.IndexOf(".") + 1);
                    fullName = fullName.Remove(0, idstr.Length);
                }

                cachedFunction.LibName = fullName.Substring(0, fullName.IndexOf("."));
                cachedFunction.ParamsCount = ScriptUtilities.SplitFunctionName(fullName).Length;
                cachedFunction.Name = fullName;
            }

            // Arguments were pushed first to last, so popping fills the array from the end; with
            // three parameters the pops land at indices 2, 1 and 0.
            object[] parameters = new object[cachedFunction.ParamsCount];
            for (int j = 0; j < cachedFunction.ParamsCount; j++)
            {
                parameters[cachedFunction.ParamsCount - j - 1] = stack.Pop();
            }

            return Call(sender, cachedFunction.IsDll, cachedFunction.LibName, cachedFunction.Name, parameters);
        }

        internal object GetData(ScriptModule sender, string libraryName, string dataKey)
        {
            ScriptModule target;
            // A module already attached to the caller is used directly; otherwise it is loaded,
            // which also attaches it, and then the requested data value is read from it.
            sender.ChildProjects.TryGetValue(libraryName, out target);
            if (target == null)
            {
                target = LoadModule(sender, libraryName);
            }

            return target.GetDataValue(dataKey);
        }
        /// <summary>
        /// Parsed function descriptions, keyed by the full encoded name given to the stack-based
        /// Call.
        /// </summary>
        private Dictionary<string, ExternalFunctionInfo> functionsCache;
        /// <summary>
        /// Header search folders in search order; GetSystemFolders returns a copy.
        /// </summary>
        private List<string> headerDirs;
        /// <summary>
        /// Extra folders searched for .dll modules, with the most recently added folder first.
        /// </summary>
        private List<string> moduleDirs;
    }
    #endregion
}
