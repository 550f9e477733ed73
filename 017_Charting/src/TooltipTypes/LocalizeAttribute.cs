using System;

namespace TooltipTypes
{
    /// <summary>
    /// The name a chart component is known under (see AdvancedControls.ComponentNameAttribute).
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class LocalizeAttribute : AdvancedControls.ComponentNameAttribute
    {
        public LocalizeAttribute(string name) : base(name)
        {
        }
    }
}
