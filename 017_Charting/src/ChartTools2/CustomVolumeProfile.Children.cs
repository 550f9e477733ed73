using System.Collections.Generic;

namespace ChartTools2
{
    public partial class CustomVolumeProfile
    {
    }
}
