using System;
using System.Reflection;
using Google.ProtocolBuffers.Messages;

namespace Runtime.Script
{
	#region типы сессий
    /// <summary>
    /// Тип сессии.
    /// </summary>
    [Serializable, Obfuscation(ApplyToMembers = true, Exclude = true)]
    public enum SessionType : int
    {
        /// <summary>
        /// 0
        /// </summary>
        PreOpenAuction = 0,
        /// <summary>
        /// 3
        /// </summary>
        PreContinious = 3,
        /// <summary>
        /// 4
        /// </summary>
        PreCloseAuction = 4,
        /// <summary>
        /// 5
        /// </summary>
        PreMainOpenAuction = 5,
        /// <summary>
        /// 6
        /// </summary>
        OpenAuction = 6,
        /// <summary>
        /// 1
        /// </summary>
        Continious1 = 1,
        /// <summary>
        /// 7
        /// </summary>
        InBetweenClearing = 7,
        /// <summary>
        /// 2
        /// </summary>
        MainContinious2 = 2,
        /// <summary>
        /// 8
        /// </summary>
        MainCloseAuction = 8,
        /// <summary>
        /// 9
        /// </summary>
        Clearing = 9,
        /// <summary>
        /// 10
        /// </summary>
        SettlementClearing = 10,
        /// <summary>
        /// 12
        /// </summary>
        PostOpenAuction = 12,
        /// <summary>
        /// 14
        /// </summary>
        PostContinious = 14,
        /// <summary>
        /// 13
        /// </summary>
        PostCloseAuction = 13,
        /// <summary>
        /// 11
        /// </summary>
        FinalSettlementClearing = 11
    }
    /// <summary>
    /// Тип периода.
    /// </summary>
    [Serializable, Obfuscation(ApplyToMembers = true, Exclude = true)]
    public enum DayPeriod : int
    {
        /// <summary>
        /// Numeric values are fixed for serialization; keep them stable.
        /// </summary>
        PreOpen = 0,
        Main = 1,
        PostClose = 2,
    }
    /// <summary>
    /// Статус поставки.
    /// </summary>
    [Serializable, Obfuscation(ApplyToMembers = true, Exclude = true)]
    public enum DeliveryStatuses : int
    {
        WaitForPrice = 0,
        Delivered = 1,
        Ready = 2,
    }
    /// <summary>
    /// Подтип сессии.
    /// </summary>
    [Serializable, Obfuscation(ApplyToMembers = true, Exclude = true)]
    public enum SessionSubType : int
    {
        /// <summary>
        /// Values 0 to 4 are fixed for serialization; keep them stable.
        /// </summary>
        AuctionPreCross = 0,
        AuctionFreeze = 1,
        Continious = 2,
        InBetweenClearing = 3,
        SettlementClearing = 4

    }

    #endregion типы сессий
}
