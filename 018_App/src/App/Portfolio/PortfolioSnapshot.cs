/*
 * Holds a portfolio model: header fields, a cash balance and a private list of allocations.
 * ApplyMessage rebuilds all of this from a model message, sending the item with no symbol and no
 * quantity to the cash balance and every other item to an Allocation. The add, remove and find
 * helpers, Clone and Equals all rely on Allocation's value equality. GetAllocations hands out a
 * copy of the list, so callers must use AddAllocation and RemoveAllocation to change its contents.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using App.Alerts;
using OrderTypes;

namespace App.Portfolio
{
    public sealed partial class PortfolioSnapshot : IEquatable<PortfolioSnapshot>
    {
        public const int DEFAULT_NEVER_AUTO_REFRESH_SECONDS = -1;

        public int PortfolioId { get; set; }

        public int Revision { get; set; }

        public string Name { get; set; }

        public string Currency { get; set; } = string.Empty;

        public double CashBalance { get; set; }

        /// <summary>
        /// Starts at 20 until a message overwrites it.
        /// </summary>
        public double RebalanceThreshold { get; set; } = 20d;

        public DateTime Timestamp { get; set; }

        System.Collections.Generic.List<Allocation> allocations = new System.Collections.Generic.List<Allocation>();

        public void ApplyMessage(PortfolioModelMessage message)
        {
            PortfolioId = message.PortfolioId;
            Revision = message.ModelVersion;
            Name = message.ModelName;
            Timestamp = message.ValidFrom;
            // Currency is taken from the message Description, and RebalanceThreshold from its
            // Weight.
            Currency = message.Description;
            RebalanceThreshold = message.Weight;

            // The allocation list is cleared, but CashBalance is not reset. A message with no cash
            // item therefore keeps the previous cash value, and with several cash items the last
            // one wins.
            this.allocations.Clear();
            foreach (var instrumentGroup in message.Items)
            {
                // Only an item with both an empty symbol and no quantity counts as cash. An item
                // that has a symbol but no quantity goes to LoadFrom, which throws. Items are
                // added directly here, so value-equal duplicates are kept.
                if (string.IsNullOrEmpty(instrumentGroup.Symbol) && !instrumentGroup.Quantity.HasValue)
                {
                    this.CashBalance = instrumentGroup.Ratio;
                    continue;
                }
                else
                {
                    Allocation allocation = new Allocation();
                    allocation.LoadFrom(instrumentGroup);
                    this.allocations.Add(allocation);
                }
            }
        }

        public List<Allocation> GetAllocations()
        {
            // A new list holding the same Allocation objects, so changing an element still changes
            // the snapshot.
            return new List<Allocation>(this.allocations);
        }

        public List<IInstrument> GetInstruments()
        {
            // ApplyMessage never sets Instrument, so this list holds nulls for allocations whose
            // instrument was not assigned.
            return this.allocations.Select(x => x.Instrument).ToList();
        }

        public bool RemoveAllocation(Allocation allocation)
        {
            // Contains and Remove compare by Allocation.Equals, so an equal but distinct instance
            // removes the first matching entry.
            if (this.allocations.Contains(allocation))
            {
                return this.allocations.Remove(allocation);
            }
            return false;
        }

        public void AddAllocation(Allocation allocation)
        {
            // Value-equal allocations are skipped. Because Clone adds through this method,
            // duplicates from a message collapse in the copy, and the copy then fails Equals
            // against its source.
            if (!this.allocations.Contains(allocation))
            {
                this.allocations.Add(allocation);
            }
        }

        public Allocation FindAllocation(String tradableId, int routeId)
        {
            foreach (Allocation allocation in GetAllocations())
            {
                // RouteId is nullable, so an allocation without a route never matches any routeId
                // passed in.
                if (allocation.TradableId == tradableId && allocation.RouteId == routeId)
                {
                    return allocation;
                }
            }

            return null;
        }

        public PortfolioSnapshot Clone()
        {
            PortfolioSnapshot returnValue = new PortfolioSnapshot();
            returnValue.PortfolioId = this.PortfolioId;
            returnValue.Revision = this.Revision;
            returnValue.Name = this.Name;
            returnValue.Timestamp = this.Timestamp;
            returnValue.Currency = this.Currency;
            returnValue.CashBalance = this.CashBalance;
            returnValue.RebalanceThreshold = this.RebalanceThreshold;

            foreach (Allocation allocation in this.allocations)
            {
                // Each allocation is cloned, but its instrument reference is still shared with the
                // source.
                returnValue.AddAllocation(allocation.Clone());
            }

            return returnValue;
        }

        #region IEquatable

        /// <summary>
        /// Timestamp is not compared. Allocations must match pairwise in the same order, so the
        /// same set in a different order is unequal.
        /// </summary>
        public bool Equals(PortfolioSnapshot other)
        {
            //Check whether the compared object is null. 
            if (Object.ReferenceEquals(other, null)) return false;

            if (this.PortfolioId != other.PortfolioId) return false;
            if (this.Revision != other.Revision) return false;
            if (this.Name != other.Name) return false;
            if (this.Currency != other.Currency) return false;
            if (this.CashBalance != other.CashBalance) return false;
            if (this.RebalanceThreshold != other.RebalanceThreshold) return false;

            if (this.allocations.Count != other.allocations.Count) return false;
            for (int index = 0; index < this.allocations.Count; index++)
            {
                if (!this.allocations[index].Equals(other.allocations[index])) return false;
            }

            //Return true if the fields match. 
            return true;
        }

        #endregion
    }
}
