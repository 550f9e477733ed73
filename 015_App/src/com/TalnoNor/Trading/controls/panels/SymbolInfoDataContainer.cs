using System.Reflection;
using Serialization;

namespace com.TalnoNor.Trading.controls.panels
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    internal class SymbolInfoDataContainer<T>
    {
        public string Key { get; }
        public T Value { get; }

        public SymbolInfoDataContainer(string key, T value)
        {
            Key = key;
            Value = value;
        }

        public string Serialize() => ObjectSerializer.serializeObject(this);

        /// <summary>
        /// Builds a container from text made by Serialize; what happens on malformed input depends
        /// on ObjectSerializer.
        /// </summary>
        public static SymbolInfoDataContainer<T> Deserialize(string inputString) =>
            ObjectSerializer.deserializeObject<SymbolInfoDataContainer<T>>(inputString);
    }
}
