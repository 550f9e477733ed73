using System;

namespace DrawingEnums
{
    /// <summary>
    /// The name a chart component is known under (see AdvancedControls.ComponentNameAttribute).
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class ChartNameAttribute : AdvancedControls.ComponentNameAttribute
    {
        public ChartNameAttribute(string name) : base(name)
        {
        }
    }
}
