using System;

namespace TooltipTypes
{
    /// <summary>
    /// The name a chart component is known under (see AdvancedControls.ComponentNameAttribute).
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class SourceInfoAttribute : AdvancedControls.ComponentNameAttribute
    {
        public SourceInfoAttribute(string name) : base(name)
        {
        }
    }
}
