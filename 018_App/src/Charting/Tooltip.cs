/*
 * A tooltip whose header and body are each built by joining a list of text segments in order. Both
 * strings are built once in the constructor and rebuilt by Localize, so after a language change
 * Localize must run before GetHeader and GetText return translated text.
 */
using System.Collections.Generic;

namespace Charting {
	public class Tooltip : TooltipBase, ILocalizable {
		private TooltipStyle tooltipStyle;
		private string header, text;
		public object Tag;
		private List<TextSegment> headers;
		private List<TextSegment> texts;

		// Constructors
		private Tooltip(TooltipStyle type) => this.tooltipStyle = type;

		public Tooltip(List<TextSegment> headers, List<TextSegment> texts, TooltipStyle type) : this(type) {
			this.headers = headers;
			this.texts = texts;
			this.BuildTexts();
		}

		/// <summary>
		/// Each string becomes one GetTextToShow segment, so the header and text passed in are
		/// treated as localisation keys.
		/// </summary>
		public Tooltip(string header, string text, TooltipStyle type) : this(type) {
			this.headers = new List<TextSegment>() { new TextSegment(header) };
			this.texts = new List<TextSegment>() { new TextSegment(text) };
			this.BuildTexts();
		}

		// Methods
		private void BuildTexts() {
			this.header = "";
            foreach (TextSegment instance in this.headers)
                this.header += instance.ToDisplayString();
			this.text = "";
            foreach (TextSegment instance in this.texts)
                this.text += instance.ToDisplayString();
		}

		/// <summary>
		/// Both style properties return the same stored value.
		/// </summary>
		public TooltipStyle TooltipDrawType => this.tooltipStyle;

		public TooltipStyle TooltipType => this.tooltipStyle;

		public string GetHeader() => this.header;

		public string GetText() => this.text;

		public void Localize() => this.BuildTexts();
	}
}
