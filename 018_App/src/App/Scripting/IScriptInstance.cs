using System;

namespace App.Scripting
{
    /// <summary>
    /// A running instance of a user's script (an indicator on a chart): the name of the script module it was made
    /// from (the project's file name without extension, as the script manager finds modules), and its disposal when
    /// a chart replaces it after the module was rebuilt.
    /// </summary>
    public interface IScriptInstance : IDisposable
    {
        string GetModuleName();
    }
}
