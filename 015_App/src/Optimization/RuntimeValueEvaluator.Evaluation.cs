using ScriptModule = App.Scripting.ScriptModule;

namespace Optimization
{
    /// <summary>
    /// The watch's values that rest on parts of the script engine not in this build: the fields of
    /// the project's modules read by name (ProjectModule.GetModules, ErrorReporter.GetModuleField)
    /// and the expression evaluator (BackTester.ScriptEngine.TryEvaluate).
    /// </summary>
    internal partial class RuntimeValueEvaluator
    {
        partial void FindModuleField(string leftName, object[] args, ref object rv)
        {
            // Fallback when the snapshot has nothing: ask each module for a field of
            // that name with the same indexes.
            foreach (ScriptModule fData in this.currentModule.GetModules())
            {
                rv = this.currentProcess.GetModuleField(fData.Name, leftName, args);
                if (rv != null)
                {
                    return;
                }
            }
        }

        partial void TryEvaluate(string originName, ref object rv, ref bool evaluated)
        {
            evaluated = this.Tester.ScriptEngine.TryEvaluate(originName, this.snapshot, this.currentProcess, ref rv);
        }
    }
}
