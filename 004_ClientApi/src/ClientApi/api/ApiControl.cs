/*
 * Describes one control as a plain property bag; controls nest into a tree through the Controls
 * list.
 */
using System.Collections.Generic;
using System.Reflection;

namespace ClientApi.api
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    internal class ApiControl
    {
        public string GUID { get; set; }
        public string ControlType { get; set; }
        /// <summary>
        /// Starts as an empty list, and callers cannot replace it, so children are added to this
        /// same list.
        /// </summary>
        public List<ApiControl> Controls { get; private set; } = new List<ApiControl>();
        public string Name { get; set; }
        public string Text { get; set; }
        public string ToolTip { get; set; }
        public bool Visible { get; set; }
        public bool Enabled { get; set; }
    }
}
