using System.Collections.Generic;

namespace ChartTools
{
    public partial class ToolManager
    {
        /// <summary>The drawings the manager holds (synchronised between charts).</summary>
        public List<DrawingTool> DrawingList => tools;
    }
}
