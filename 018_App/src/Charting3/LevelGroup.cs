/*
 * Holds one price level of a ladder: its price, aggregated price, total, the protective orders on
 * the bid and ask sides, two activity flags and a level index. AllEntries builds a new list on
 * each call, with bids before asks, and skips a side that is null.
 */
using System.Collections.Generic; 
using OrderTypes;

namespace Charting3
{
    public class LevelGroup
    {
        public double Price;
        public double AggregatedPrice;
        public double Total;
        public List<ProtectiveOrder> Bids;
        public List<ProtectiveOrder> Asks;
        public bool IsBackToBackActive;
        public bool IsMatriksActive;
        public int Level;
        public bool Valid = true;

        /// <summary>
        /// The bid and ask entries in one list.
        /// </summary>
        public List<ProtectiveOrder> AllEntries
        { 
            get 
            { 
                var returnList = new List<ProtectiveOrder>(); 
                if (Bids != null) 
                    returnList.AddRange(Bids); 
                if (Asks != null) 
                    returnList.AddRange(Asks); 

                return returnList; 
            } 
        }
    }
}
