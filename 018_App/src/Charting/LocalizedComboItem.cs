/*
 * A combo box item whose shown text is the translation of a stored key. The text is set when the
 * item is built and is set again on each call to Localize.
 */
using com.TalnoNor.Trading.util;

namespace Charting {
	public class LocalizedComboItem : Utils.ComboItem, ILocalizable {
		public readonly string LocalizationKey;

		public LocalizedComboItem(string localizationKey, object value) : base(string.Empty, value) {
			this.LocalizationKey = localizationKey;
			this.Localize();
		}

		public void Localize() => this.Text = Localization2.Translate(this.LocalizationKey);
	}
}
