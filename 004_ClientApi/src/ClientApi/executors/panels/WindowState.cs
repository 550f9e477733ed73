using System.Reflection;

namespace ClientApi.executors.panels
{
    /// <summary>
    /// Enumeration additional states of the forms
    /// </summary>
    [Obfuscation(ApplyToMembers = true, Exclude = true)]
    public enum WindowState
    {
        /// <summary>
        /// State undefined
        /// </summary>
        Empty,

        /// <summary>
        /// Windows normal state
        /// </summary>
        Normal,

        /// <summary>
        /// Maximization state
        /// </summary>
        Maximize,

        /// <summary>
        /// Minimization state
        /// </summary>
        Minimize,

        /// <summary>
        /// Full screen state
        /// </summary>
        FullScreen,

        /// <summary>
        /// Close state
        /// </summary>
        Close
    }
}
