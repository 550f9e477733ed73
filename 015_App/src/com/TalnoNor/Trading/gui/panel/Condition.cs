/*
 * Holds one grid condition: a value of type T, a comparison symbol, and a text colour and back
 * colour, each paired with a cached SolidBrush that is built in its setter. JSON reads and writes
 * Value, ComparingSymbol, TextColor and BackColor, so loading goes through the setters and
 * rebuilds the brushes. The brushes themselves are never serialized.
 */
namespace com.TalnoNor.Trading.gui.panel {

    using com.TalnoNor.Trading.util;
    using Newtonsoft.Json;
    using System;
    using System.Drawing;

    [Serializable]
    public class Condition<T>
    {
        [JsonProperty("Value")]
        public T Value;

        [JsonProperty("ComparingSymbol")]
        public ComparingSymbols ComparingSymbol;

        [NonSerialized]
        [JsonIgnore]
        public SolidBrush BackColorBrush;

        [NonSerialized]
        [JsonIgnore]
        public SolidBrush ForeColorBrush;

        [JsonIgnore]
        public Color textColor;

        [JsonIgnore]
        public Color backColor;

        [JsonProperty("TextColor")]
        public Color TextColor
        {
            get
            {
                return this.textColor;
            }
            set
            {
                this.textColor = value;
                // In both colour setters the old brush is disposed before it is replaced, so
                // callers must not keep it. Color.Empty leaves no brush at all, so drawing code
                // has to handle null.
                this.ForeColorBrush?.Dispose();
                if (value == Color.Empty)
                {
                    this.ForeColorBrush = null;
                    return;
                }
                this.ForeColorBrush = new SolidBrush(value);
            }
        }

        [JsonProperty("BackColor")]
        public Color BackColor
        {
            get
            {
                return this.backColor;
            }
            set
            {
                this.backColor = value;
                this.BackColorBrush?.Dispose();
                if (value == Color.Empty)
                {
                    this.BackColorBrush = null;
                    return;
                }
                this.BackColorBrush = new SolidBrush(value);
            }
        }

        /// <summary>
        /// Leaves both colours Empty and both brushes null.
        /// </summary>
        public Condition()
        {
        }

        public Condition(T value, ComparingSymbols comparingSymbol)
        {
            this.ComparingSymbol = comparingSymbol;
            this.Value = value;
            this.TextColor = Color.Black;
            this.BackColor = Color.Red;
        }

        public Condition<T> GetClone()
        {
            // The constructor first builds black and red brushes, then the initializer replaces
            // them with this condition's colours, so the clone gets its own brushes. A
            // reference-type Value is shared, not copied.
            return new Condition<T>(this.Value, this.ComparingSymbol)
            {
                TextColor = this.TextColor,
                BackColor = this.BackColor
            };
        }
    }
}
