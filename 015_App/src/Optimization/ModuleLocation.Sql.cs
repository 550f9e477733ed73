using ProjectModel;
using ModuleBase = Optimization.SourceLocation;
using IScriptPosition = App.Scripting.ProjectModule;

namespace Optimization
{
    internal class ModuleLocation : ModuleBase
    {
        /// <summary>
        /// Module that the location belongs to, kept together with the module name and line held in
        /// the base class.
        /// </summary>
        private readonly IScriptPosition scriptModule;

        internal IScriptPosition Module
        {
            get
            {
                return scriptModule;
            }
        }

        internal ModuleLocation(string moduleName, int line, IScriptPosition module)
            : base(moduleName, line)
        {
            scriptModule = module;
        }
    }
}
