using System.Collections;
using Resources;

namespace Optimization
{
    partial class PropertyBag
    {
        private ArrayList properties;
    }
}
