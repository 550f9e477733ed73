using System;

namespace TooltipTypes
{
    /// <summary>
    /// The name a chart component is known under (see AdvancedControls.ComponentNameAttribute).
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class ModuleAttribute : AdvancedControls.ComponentNameAttribute
    {
        public ModuleAttribute(string name) : base(name)
        {
        }
    }
}
