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

        public string Serialize() => SettingsSerializer.Serialize(this);

        /// <summary>
        /// Builds a container from text made by Serialize; what happens on malformed input depends
        /// on SettingsSerializer.
        /// </summary>
        public static SymbolInfoDataContainer<T> Deserialize(string inputString) =>
            SettingsSerializer.Deserialize<SymbolInfoDataContainer<T>>(inputString);
    }
}
