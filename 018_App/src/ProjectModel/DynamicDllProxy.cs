/*
 * Builds an in-memory assembly holding one dynamic type, adds methods to that type, then finalizes
 * it and creates an instance so its methods can be called by name through reflection. BeginBuild
 * runs in the constructor. CreateProxy must follow all method additions and come before any
 * Invoke.
 */
using System;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.InteropServices;
using Bytecode;
using Dialogs;

namespace ProjectModel
{
    #region Dll

    internal class DynamicDllProxy
    {
        private string dllPath;
        private ModuleBuilder importedMethodsModule;
        private TypeBuilder importedMethodsType;
        private Type resultType;
        private object result;

        public DynamicDllProxy(string dllFile)
        {
            this.dllPath = dllFile;
            BeginBuild();
        }

        private void BeginBuild()
        {
            // A GUID in the assembly and type names keeps each proxy's names distinct. Run access
            // means the assembly is only executed in memory and is never saved.
            AssemblyBuilder asmBuilder = AssemblyBuilder.DefineDynamicAssembly(
                new AssemblyName("DllRegServerAssembly" + Guid.NewGuid().ToString("N")), AssemblyBuilderAccess.Run);
            importedMethodsModule = asmBuilder.DefineDynamicModule("DllRegServerModule");
            importedMethodsType = importedMethodsModule.DefineType("DllRegServerClass" + Guid.NewGuid().ToString("N"));
        }

        public MethodBuilder AddMethod3(string name, Type returnType, Type[] argTypes)
        {
            MessageBoxes.ShowMessageThreadSafe("MethodBuilder AddMethod(string name, Type returnType, Type[] argTypes)", null);
            return null;
        }

        public MethodBuilder AddMethod2(string name, Type returnType, Type[] argTypes, ParameterAttributes[] paramsInfo)
        {

            MethodBuilder mtBuilder = AddMethod3(name, returnType, argTypes);
            for (int i = 0; i < paramsInfo.Length; i++)
            {
                // Parameter positions start at 1 because DefineParameter reserves position 0 for
                // the return value, and the names come out as arg0, arg1 and so on.
                mtBuilder.DefineParameter(i + 1, paramsInfo[i], "arg" + i.ToString());
            }
            return mtBuilder;
        }

        public void CreateProxy()
        {
            // The module's global functions are finalized first, then the type; an instance can
            // only be created after CreateTypeInfo.
            importedMethodsModule.CreateGlobalFunctions();
            resultType = importedMethodsType.CreateTypeInfo();
            result = Activator.CreateInstance(resultType);
        }

        /// <summary>
        /// Looks up the method by name on the created instance. resultType stays null until
        /// CreateProxy has run. Exceptions raised inside the called method arrive wrapped in
        /// TargetInvocationException.
        /// </summary>
        public object Invoke(string name, object[] args)
        {
            return resultType.InvokeMember(name, BindingFlags.InvokeMethod, null, result, args);
        }
    }
    #endregion
}
