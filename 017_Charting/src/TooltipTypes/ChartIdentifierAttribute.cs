using System;

namespace TooltipTypes
{
    /// <summary>
    /// The name a chart component is known under (see AdvancedControls.ComponentNameAttribute).
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class ChartIdentifierAttribute : AdvancedControls.ComponentNameAttribute
    {
        public ChartIdentifierAttribute(string name) : base(name)
        {
        }
    }
}
