/*
 * A serializable checkable item that pairs a flag with a value, an optional tag and an optional
 * localization key.
 */
using System;
using Localization;

namespace com.TalnoNor.Trading.controls.AdvancedStyle
{
    [Serializable]
    public class BoolValue
    {
        public bool Checked;
        public object Value;
        public object Tag;
        public string LocalizationKey;

        public BoolValue() { }
        public BoolValue(object Value, bool Checked = true, object Tag = null, string localizationKey = null)
        {
            this.Checked = Checked;
            this.Value = Value;
            this.Tag = Tag;
            this.LocalizationKey = localizationKey;
            // When a key is given, Localize replaces the value that was passed in with the
            // localized text.
            this.Localize();
        }

        public BoolValue Clone()
        {
            // Copies Value as it is without localizing again, so the clone keeps the text from the
            // last time the original was localized.
            return new BoolValue()
            {
                Checked = this.Checked,
                Value = this.Value,
                Tag = this.Tag,
                LocalizationKey = this.LocalizationKey,
            };
        }

        public void Localize()
        {
            if (LocalizationKey != null)
            {
                Value = Localizer.Localize(LocalizationKey);
            }
        }
    }
}
