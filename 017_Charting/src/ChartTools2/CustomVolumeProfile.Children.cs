using System.Collections.Generic;

namespace ChartTools2
{
    public partial class CustomVolumeProfile
    {
        /// <summary>The profiles whose settings follow this drawing's.</summary>
        public List<ChartStyles.ChildTool> ChildTools => childTools;

        /// <summary>The profiles drawn for this drawing (they follow its theme).</summary>
        public List<ChartStyles.ChildRenderer> ChildViews => childRenderers;
    }
}
