namespace Optimization
{
    /// <summary>
    /// The watch's value that rests on a part of the script engine not in this build: the fields
    /// of the referenced modules read by name (ErrorReporter.GetModuleField).
    /// </summary>
    internal partial class RuntimeValueEvaluator
    {
        partial void FindModuleField(string leftName, object[] args, ref object rv)
        {
            // Fallback when the snapshot has nothing: ask each module for a field of
            // that name with the same indexes.
            foreach (App.Scripting.ProjectModule fData in ((App.Scripting.ScriptModule2)this.currentModule).ReferencedModules)
            {
                rv = this.currentProcess.GetModuleField(fData.Name, leftName, args);
                if (rv != null)
                {
                    return;
                }
            }
        }
    }
}
