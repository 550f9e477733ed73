/*
 * Turns flag fields from an additional-fields map into one localized message. LoadFlags rebuilds
 * Flags from scratch. It keeps a flag only when its value passes a filter and the language key
 * "FlagSM.<flag name>.<value>" exists. BuildMessage then translates each kept key and puts the
 * comma-joined texts into the translated "FlagSM.Message" template.
 */
using com.TalnoNor.Trading.util;
using System.Collections.Generic;
using System.Linq;
using bq;

namespace Trading.Orders
{
    public class FlagMessageBuilder
    {
        private const string FlagKeyPrefix = "FlagSM.";

        private const string GsmFlagKey = "GSM Flag";
        private const string EsmFlagKey = "ESM Flag";
        private const string LongTermAsmFlagKey = "Long term ASM Flag";
        private const string ShortTermAsmFlagKey = "Short term ASM Flag";

        private const string IgnoredFlagValue = "1100";
        private const string IgnoredGsmFlagValue = "20";

        public readonly Dictionary<string, string> Flags = new Dictionary<string, string>();

        public string BuildMessage()
        {
            // With no flags loaded, the template is never translated and an empty string is
            // returned.
            if (Flags.Count <= 0)
            {
                return string.Empty;
            }
            return string.Format(Charting.Localization2.Translate("FlagSM.Message"), string.Join(", ", Flags.Values.Select(Charting.Localization2.Translate)));
        }

        internal void LoadFlags(Dictionary<string, string> additionalFields)
        {
            Flags.Clear();

            if (additionalFields == null)
            {
                return;
            }

            // The GSM flag drops one more value than the other three flags, and every flag drops
            // empty values and IgnoredFlagValue.
            AddFlag(GsmFlagKey, additionalFields, (string flag) => !string.IsNullOrEmpty(flag) && flag != IgnoredFlagValue && flag != IgnoredGsmFlagValue);
            AddFlag(EsmFlagKey, additionalFields, (string flag) => !string.IsNullOrEmpty(flag) && flag != IgnoredFlagValue);
            AddFlag(LongTermAsmFlagKey, additionalFields, (string flag) => !string.IsNullOrEmpty(flag) && flag != IgnoredFlagValue);
            AddFlag(ShortTermAsmFlagKey, additionalFields, (string flag) => !string.IsNullOrEmpty(flag) && flag != IgnoredFlagValue);
        }

        private void AddFlag(string flagKey, Dictionary<string, string> additionalFields, System.Func<string, bool> isValid)
        {
            if (additionalFields.TryGetValue(flagKey, out var flagValue) && isValid(flagValue))
            {
                // For example, flag "ESM Flag" with value "2" gives the key "FlagSM.ESM Flag.2",
                // which is stored only if the localizer knows it.
                string keyInLangFile = FlagKeyPrefix + flagKey + "." + flagValue;

                if (!Localizer.HasKey(keyInLangFile))
                {
                    return;
                }

                // Add cannot meet a duplicate key, because LoadFlags clears Flags first and calls
                // AddFlag once for each key.
                Flags.Add(flagKey, keyInLangFile);
            }
        }

    }
}
