using System.Reflection;
using Runtime.Script;

namespace ScriptRuntime.Script
{
    /// <summary>
    /// Base class of strategy scripts (the debugger's expression evaluator derives from it too): a
    /// script that runs as a trading strategy of the program.
    /// </summary>
    [Obfuscation(ApplyToMembers = true, Exclude = true)]
    public class NETStrategy : CSharpScript
    {
        /// <summary>
        /// A derived constructor must call this base constructor: it marks the project type.
        /// </summary>
        public NETStrategy()
        {
            // The guard makes the constructor body run once even if a derived constructor calls it
            // again; it marks the project as a strategy.
            if (!_inited)
                _inited = true;
            else
                return;

            SetProjectType(Runtime.Shared.ProjectType.Strategy);
        }
    }
}
