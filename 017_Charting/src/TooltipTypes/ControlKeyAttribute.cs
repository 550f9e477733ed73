using System;

namespace TooltipTypes
{
    /// <summary>
    /// The name a chart component is known under (see AdvancedControls.ComponentNameAttribute).
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class ControlKeyAttribute : AdvancedControls.ComponentNameAttribute
    {
        public ControlKeyAttribute(string name) : base(name)
        {
        }
    }
}
