/*
 * Describes a MAM group and, for each account, how its management fee is charged; the constructor
 * sets the MAM group code and Allocations starts empty.
 */
using com.TalnoNor.Trading.message;
using System.Collections.Generic;

namespace App.Alerts {
    public class MamGroupMessage : com.TalnoNor.Trading.message.Message {
        public string GroupName;
        public string GroupCode;
        public int ModelType;
        public string Owner;
        public bool IsEnabled;
        public List<MamFeeAllocation> Allocations = new List<MamFeeAllocation>();

        public MamGroupMessage() {
            Code = CODE_SELVIFEN_MAM_GROUP_MESSAGE;
        }
    }

    public class MamFeeAllocation {
        public string AccountName;
        public EMamManagementFeeType FeeType;
        public double FeeRate;
        public double FeeMinimum;
        /// <summary>
        /// Priority is stored as given; nothing here sorts the list by it.
        /// </summary>
        public int Priority;
    }
}
