using System;

namespace TooltipTypes
{
    /// <summary>
    /// The name a chart component is known under (see AdvancedControls.ComponentNameAttribute).
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class AssociatedComponentRendererAttribute : AdvancedControls.ComponentNameAttribute
    {
        public AssociatedComponentRendererAttribute(string name) : base(name)
        {
        }
    }
}
