/*
 * Declares the stop-out kinds, with description keys equal to the member names; the values run 0
 * to 8 and then jump to 11.
 */
using Charting;
using System.Reflection;

namespace com.TalnoNor.Trading.message
{
    [Obfuscation(ApplyToMembers = true, Exclude = true)]
    public enum StopOutType
    {
        /// <summary>
        /// FIFO is 0, so default(StopOutType) is enum_StopOutType_FIFO rather than an unset marker.
        /// </summary>
        [LocalizedDescription("enum_StopOutType_FIFO")] enum_StopOutType_FIFO = 0,
        [LocalizedDescription("enum_StopOutType_CloseAllPositions")] enum_StopOutType_CloseAllPositions = 1,
        [LocalizedDescription("enum_StopOutType_LIFO")] enum_StopOutType_LIFO = 2,
        [LocalizedDescription("enum_StopOutType_LargestFirst")] enum_StopOutType_LargestFirst = 3,
        [LocalizedDescription("enum_StopOutType_DoNotClosePositions")] enum_StopOutType_DoNotClosePositions = 4,
        [LocalizedDescription("enum_StopOutType_ClosePositionsByMarginExcess")] enum_StopOutType_ClosePositionsByMarginExcess = 5,
        [LocalizedDescription("enum_StopOutType_AutoClose")] enum_StopOutType_AutoClose = 6,
        [LocalizedDescription("enum_StopOutType_CloseAllByInstruments")] enum_StopOutType_CloseAllByInstruments = 7,
        [LocalizedDescription("enum_StopOutType_CloseLagestLoss")] enum_StopOutType_CloseLagestLoss = 8,
        /// <summary>
        /// ExternalLossLimit is 11; 9 and 10 have no member, so a cast from either yields an
        /// unnamed value that ToString prints as a number.
        /// </summary>
        [LocalizedDescription("enum_StopOutType_ExternalLossLimit")] enum_StopOutType_ExternalLossLimit = 11,
    }
}
