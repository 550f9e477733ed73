using System.Collections.Generic;
using System.Linq;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.util;
using static com.TalnoNor.Trading.util.Utils;
using OrderEntry2;

namespace AccountLookup
{
    partial class MultiCheckBoxSelector
    {
        private List<BoolValue> valueList;
        private RefreshHandler refreshCallback;
        private string popupButtonText;
    }
}
