using System;
using com.TalnoNor.Trading.message;

namespace App.Messages2
{
    /// <summary>
    /// An account's margin figures at a time (protocol code 86).
    /// </summary>
    public class AccountInfoData : Message
    {
        public int AccountId;
        public double MaintenanceMargin;
        public double AvailableMargin;
        public DateTime Date;

        public AccountInfoData()
        {
            Code = 86;
        }
    }
}
