/*
 * Extends a source location, made of a module name and a line, with the ModuleOperation it belongs
 * to, which is exposed read-only.
 */
namespace ScriptBuilder
{
	internal class ModuleLocation : SourceLocation
	{
		private ModuleOperation module;

		internal ModuleOperation Module
		{
			get
			{
				return this.module;
			}
		}

		internal ModuleLocation(string moduleName, int line, ModuleOperation module) : base(moduleName, line)
		{
			this.module = module;
		}
	}
}
