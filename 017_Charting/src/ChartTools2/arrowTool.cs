/*
 * Defines an arrow tool built on the text tool, where an integer arrow code picks both the font
 * and the single character drawn. InitBlock starts from a 14-point Wingdings font and code 252,
 * and callBack reads the code back. The base Text entry is moved to a hidden group, so the code is
 * the editor's only way to change the glyph.
 */
using com.TalnoNor.Trading.cache.Tools;
using System.Drawing;
using ChartStyles;
using System.Collections;

namespace ChartTools2 {
	public partial class ArrowTool : TextTool {
		public int ArrowCode {
			get {
				return arrowCode;
			}
			set {
				arrowCode = value;
				string nameFont;
				// Codes 1 to 3 use Wingdings 3, 4 to 6 an empty font name, and all others
				// Wingdings. The font is rebuilt only when the name changes, so the 10-point size
				// for codes 5 and 6 applies only then.
				if (arrowCode >= 1 && arrowCode <= 3) {
					nameFont = "Wingdings 3";
				}
				else if (arrowCode >= 4 && arrowCode <= 6) {
					nameFont = string.Empty;
				}
				else {
					nameFont = "Wingdings";
				}

				var sizeF = font.Size;
				if (arrowCode == 5 || arrowCode == 6) {
					sizeF = 10f;
				}
				if (nameFont != font.Name) {
					font = new System.Drawing.Font(nameFont, sizeF, font.Style);
				}
				// Codes up to 0 and 7 to 20 share one fixed character, 1 to 4 each get their own,
				// 5 and 6 keep the current text, and 256 and above share another. Codes 21 to 255
				// use the code itself as the character; for example, 252 gives (char)252 in
				// Wingdings.
				if (arrowCode <= 0 || (arrowCode >= 7 && arrowCode <= 20)) {
					text = 'ç'.ToString();
				}
				else if (arrowCode == 1) {
					text = ';'.ToString();
				}
				else if (arrowCode == 2) {
					text = '9'.ToString();
				}
				else if (arrowCode == 3) {
					text = 't'.ToString();
				}
				else if (arrowCode == 4) {
					text = "_";
				}
				else if (arrowCode == 5 || arrowCode == 6) {
				}
				else if (arrowCode >= 256) {
					text = 'è'.ToString();
				}
				else {
					this.text = ((char)value).ToString();
				}
			}
		}
		public override void InitBlock() {
			base.InitBlock();
			font = new System.Drawing.Font("Wingdings", 14f, FontStyle.Regular);
			ArrowCode = 252;
		}

		public ArrowTool()
			: base() {
			toolType = DataCacheToolToolType.Arrow;
		}
		public double FontSize {get{return font.Size;}
			set {
				if (font.Size != value) {
					font = new System.Drawing.Font(font.Name, (float)value, font.Style);
				}
			}
		}
		public override ArrayList Properties {
			get {
				ArrayList result = base.Properties;
				
				var textP = PropertyItem.Find(result, "Text");
				if (textP != null) {
					textP.Group = "property.hidden";
				}

				result.Add(new PropertyItem("ArrowCode", ArrowCode, 0, "property.appearance"));


				return result;
			}
		}
		public override void callBack(ArrayList prop) {
			base.callBack(prop);
			// The current code is passed as the fallback value, and the result goes through the
			// setter, which rebuilds the font and text.
			ArrowCode = (int)(PropertyItem.GetValue(prop, "ArrowCode", ArrowCode));
		}
		/// <summary>
		/// The base is not called, so a theme change leaves this tool untouched.
		/// </summary>
		public override void ThemeChanged() {
		}

        #region Fields

        protected internal int arrowCode;
        protected internal string text;

        #endregion
    }
}
