/*
 * Describes how a spread is applied: a kind, plus a measure and a value that are exposed only when
 * the kind is SpreadMeasure. The constructor stores all three as given. The Measure and Value
 * getters return null for NoSpread and UserSpread, so callers must check Kind or the nullable
 * result.
 */
using System.Reflection;

namespace OrderTypes
{
    public class SpreadSettings
    {
        [Obfuscation(ApplyToMembers = true, Exclude = true)]
        public enum SpreadType
        {
            NoSpread = 0,
            UserSpread = 1,
            SpreadMeasure = 2
        }

        [Obfuscation(ApplyToMembers = true, Exclude = true)]
        public enum SpreadMeasure
        {
            Ticks = 0,    // Точки цены
            Price = 1,    // 1 = 100% цены за лот.
            BasisPoints = 2 // 100 BasisPoints = 1% цены за лот.
        }

        private SpreadType kind;
        public SpreadType Kind
        {
            get
            {
                return this.kind;
            }
        }

        private SpreadMeasure measure;
        public SpreadMeasure? Measure
        {
            get
            {
                // Example: kind UserSpread with measure Ticks reads back as null rather than
                // Ticks, even though the field holds Ticks.
                return (this.kind != SpreadType.SpreadMeasure)
                ? default(SpreadMeasure?)
                : this.measure;
            }
        }

        private double value;
        public double? Value
        {
            get
            {
                return (this.kind != SpreadType.SpreadMeasure)
                ? default(double?)
                : this.value;
            }
        }

        public SpreadSettings(SpreadType spreadType, SpreadMeasure spreadMeasure, double spreadValue)
        {
            this.kind = spreadType;
            this.measure = spreadMeasure;
            this.value = spreadValue;
        }
    }
}
