using System.Reflection;

namespace ClientApi.executors.panels
{
    /// <summary>
    /// Enumeration additional states of the forms
    /// </summary>
    [Obfuscation(ApplyToMembers = true, Exclude = true)]
    public enum MainWindowState
    {
        /// <summary>
        /// Maximization state
        /// </summary>
        Maximize,
        /// <summary>
        /// Minimization state
        /// </summary>
        Minimize,
        /// <summary>
        /// Restore state
        /// </summary>
        Restore,
        /// <summary>
        /// Close state
        /// </summary>
        Close
    }
}
