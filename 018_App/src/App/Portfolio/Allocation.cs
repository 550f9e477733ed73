/*
 * Holds one weighted position of a portfolio model: a tradable identifier, a route number, a
 * weight and an optional instrument reference. LoadFrom fills the first three from a model item.
 * Clone and Equals both work on those same three values, and Clone also carries the instrument.
 * Equals gives value equality, which List lookups such as Contains and Remove use when they hold
 * allocations.
 */
using System;
using App.Alerts;
using OrderTypes;

namespace App.Portfolio
{
    public sealed partial class Allocation : IEquatable<Allocation>
    {
        string tradableId;
        int? routeId;
        double weight;
        IInstrument instrument;

        public string TradableId
        {
            get { return tradableId; }
            set { tradableId = value; }
        }

        public int? RouteId
        {
            get { return routeId; }
            set { routeId = value; }
        }

        public double Weight
        {
            get { return weight; }
            set { weight = value; }
        }

        public IInstrument Instrument
        {
            get { return instrument; }
            set { instrument = value; }
        }

        public void LoadFrom(PortfolioModelItem modelInstrumentGroup)
        {
            this.TradableId = modelInstrumentGroup.Symbol;
            // Quantity is a nullable value, so an item without a quantity makes .Value throw
            // InvalidOperationException. The instrument is left untouched here.
            this.RouteId = modelInstrumentGroup.Quantity.Value;
            this.Weight = modelInstrumentGroup.Ratio;
        }

        public Allocation Clone()
        {
            Allocation returnValue = new Allocation();
            returnValue.TradableId = this.TradableId;
            returnValue.RouteId = this.RouteId;
            returnValue.Weight = this.Weight;
            // The instrument is assigned by reference, so the clone and the source share one
            // instrument object.
            returnValue.Instrument = this.Instrument;
            return returnValue;
        }

        #region IEquatable

        /// <summary>
        /// Instrument is not compared, so two allocations pointing at different instruments are
        /// still equal. Weight is compared exactly, so a NaN weight never equals anything, not even
        /// itself.
        /// </summary>
        public bool Equals(Allocation other)
        {
            //Check whether the compared object is null. 
            if (Object.ReferenceEquals(other, null)) return false;

            if (this.TradableId != other.TradableId) return false;
            if (this.RouteId != other.RouteId) return false;
            if (this.Weight != other.Weight) return false;

            //Return true if the fields match. 
            return true;
        }

        #endregion
    }
}
