/*
 * Pairs a color with a date-to-value history, two ids and a checked flag. Only Color, ExternalId
 * and Id are written by JSON and binary serialization, so after loading, history is null and
 * isChecked is false.
 */
using System;
using System.Drawing;
using System.Collections.Concurrent;
using System.Xml.Serialization;
using System.Windows.Forms;
using Newtonsoft.Json;

namespace com.TalnoNor.Trading.Charts
{
    [Serializable]
    public class ColorAndHistoryPair
    {
        [NonSerialized]
        [JsonIgnore]
        public ConcurrentDictionary<DateTime, double> history;

        [JsonProperty("Color")]
        public Color color;

        [JsonProperty("ExternalId")]
        public string ExternalId;

        [JsonProperty("Id")]
        public int id;

        [NonSerialized]
        [JsonIgnore]
        public bool isChecked;
    }
}
