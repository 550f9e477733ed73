using System;

namespace TooltipTypes
{
    /// <summary>
    /// The name a chart component is known under (see AdvancedControls.ComponentNameAttribute).
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class InfoAboutUsedPluginsAttribute : AdvancedControls.ComponentNameAttribute
    {
        public InfoAboutUsedPluginsAttribute(string name) : base(name)
        {
        }
    }
}
