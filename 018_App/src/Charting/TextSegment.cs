/*
 * One piece of display text, together with the rule for turning it into shown text and an optional
 * separator that follows it. ToDisplayString uses the raw text for Nothing, otherwise picks a
 * Localization2 call by SourceKind, and then appends the separator. Tooltip joins segments by
 * plain concatenation, so the separators are the only thing that spaces them apart.
 */
using com.TalnoNor.Trading.util;

namespace Charting {
	public class TextSegment {
        private string text;
		private TextSourceKind sourceKind;
		private TextSeparator separator;
		private string[] additionalParams;

		// Properties
		public string Text { get => this.text; }

		/// <summary>
		/// Как трактуется "Text".
		/// </summary>
		public TextSourceKind SourceKind { get => this.sourceKind; }

		private TextSeparator Separator { get => this.separator; }

		public string[] AdditionalParams { get => this.additionalParams; }

		// Constructors
		public TextSegment(string text) {
			this.text = text;
			this.sourceKind = TextSourceKind.GetTextToShow;
		}

		/// <summary>
		/// AdditionalParams stays null here, because only the third constructor sets it.
		/// </summary>
		public TextSegment(string text, TextSourceKind choice, TextSeparator separator = TextSeparator.NoSeparator) {
			this.text = text;
			this.sourceKind = choice;
			this.separator = separator;
		}

		public TextSegment(string text, TextSourceKind choice, string[] additionalParams, TextSeparator separator = TextSeparator.NoSeparator) {
			this.text = text;
			this.sourceKind = choice;
			this.additionalParams = additionalParams;
			this.separator = separator;
		}

		/// <summary>
		/// Text "A" with kind Nothing and a Comma separator gives "A,". An enum value outside the
		/// listed ones gives an empty text or no separator, and does not throw.
		/// </summary>
		public string ToDisplayString() {
            string txt;
            if (this.sourceKind == TextSourceKind.Nothing)
                txt = this.text;
            else if (this.sourceKind == TextSourceKind.GetTextToShow)
                txt = Localization2.Translate(this.text);
            else if (this.sourceKind == TextSourceKind.GetTextFromJSONWithParameters)
                txt = Localization2.TranslateWithParams(this.text, this.additionalParams, null);
            else if (this.sourceKind == TextSourceKind.GetTextFromGlobalJson)
                txt = Localization2.ExpandDollarKeys(this.text);
            else if (this.sourceKind == TextSourceKind.GetTextFromGlobalCommonStr)
                txt = Localization2.TranslateKey(this.text);
            else
                txt = "";

            // NewLine appends "\n" alone, whatever the platform's line ending is.
            string separator;
			if (this.separator == TextSeparator.NoSeparator)
                separator = "";
            else if (this.separator == TextSeparator.Comma)
                separator = ",";
            else if (this.separator == TextSeparator.NewLine)
                separator = "\n";
            else if (this.separator == TextSeparator.Space)
                separator = " ";
            else
                separator = "";
			return txt + separator;
		}
	}

	/// <summary>
	/// How a TextSegment's text is turned into what is shown.
	/// </summary>
	public enum TextSourceKind {
		/// <summary>Shown as it is.</summary>
		Nothing = 0,
		/// <summary>A localisation key (Localization2.Translate).</summary>
		GetTextToShow,
		/// <summary>A key whose translation takes the segment's parameters.</summary>
		GetTextFromJSONWithParameters,
		/// <summary>A text whose "$key" words are translated.</summary>
		GetTextFromGlobalJson,
		/// <summary>A common (property) key (Localization2.TranslateKey).</summary>
		GetTextFromGlobalCommonStr
	}

	/// <summary>
	/// What follows a TextSegment's text.
	/// </summary>
	public enum TextSeparator {
		NoSeparator = 0,
		Comma,
		NewLine,
		Space
	}
}
