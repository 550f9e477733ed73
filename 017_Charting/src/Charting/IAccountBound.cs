/*
 * Declares the internal interface IAccountBound, with a readable and writable Account property.
 */
using com.TalnoNor.Trading.cache;

    namespace Charting
    {
        internal interface IAccountBound
        {
            Account Account { get; set; }
        }
    }
