/*
 * Holds one Fibonacci level: its value and, when UseCustom is set, its own line, caption font and
 * caption colour. Properties turns these into DynProperty entries for a property editor, and
 * callBack reads an edited list back by the same keys, so a key or value type changed in one place
 * must be changed in the other. The default pen, font and caption colour come from the Utils
 * provider delegates when those are set.
 */
using System;
using System.Collections;
using System.Drawing;

using Charting;

using com.TalnoNor.Trading.util;

namespace Charting {
	public class FibonacciLevel : ActionBase, ICloneable {
		private double level;
		private bool useCustom;
		private Color captionFontColor;
		private Font captionFont;
		private PenStyle line;
		private int[] extraValues;

		public double Level { get => this.level; set => this.level = value; }

		public bool UseCustom { get => this.useCustom; set => this.useCustom = value; }

		public Color CaptionFontColor { get => this.captionFontColor; set => this.captionFontColor = value; }

		public Font CaptionFont { get => this.captionFont; set => this.captionFont = value; }

		public PenStyle Line { get => this.line; set => this.line = value; }

		public int[] ExtraValues { get => this.extraValues; set => this.extraValues = value; }

		public FibonacciLevel() {
			this.UseCustom = false;
			// Each provider delegate may be null, and the null-conditional call then falls back to
			// Color.Empty or to the system default font.
			this.Line = new PenStyle(Utils.ColorProvider?.Invoke() ?? Color.Empty, 0, 2);
			this.CaptionFont = new System.Drawing.Font(Utils.FontProvider?.Invoke() ?? SystemFonts.DefaultFont, FontStyle.Regular);
			this.CaptionFontColor = Utils.BackColorProvider?.Invoke() ?? Color.Empty;
			this.ExtraValues = new int[4];
		}

		public FibonacciLevel(double level) : this() => this.Level = level;

		/// <summary>
		/// Copies the level and the four appearance values into an instance built by the default
		/// constructor, so ExtraValues in the copy is that constructor's new four-element array.
		/// </summary>
		public FibonacciLevel Clone() => new FibonacciLevel() {
			UseCustom = this.UseCustom,
			Line = this.Line,
			CaptionFontColor = this.CaptionFontColor,
			CaptionFont = this.CaptionFont,
			Level = this.Level
		};

		// Properties
		public ArrayList Properties {
			get {
				ArrayList arrayList = new ArrayList();
				// When UseCustom is false, Hide_If_False hides the line, caption font and caption
				// colour entries named as its dependents.
				DynProperty blo1 = new DynProperty("property.fibLevel.useCustom", this.UseCustom, 4, "property.appearance");
                blo1.DependentNames.AddRange(new string[] { "property.fibLevel.line", "property.fibLevel.captionFont", "property.fibLevel.captionFontColor" });
                blo1.DependencyModeValue = DependencyMode.Hide_If_False;
				arrayList.Add(blo1);
				// The colour travels as an ARGB int, and callBack turns it back into a Color with
				// Color.FromArgb.
				DynProperty blo2 = new DynProperty("property.fibLevel.captionFontColor", this.CaptionFontColor.ToArgb(), 2, "property.appearance");
				blo2.EnabledWhenFalse = this.UseCustom;
				arrayList.Add(blo2);
				DynProperty blo3 = new DynProperty("property.fibLevel.captionFont", this.CaptionFont, 26, "property.appearance");
				blo3.EnabledWhenFalse = this.UseCustom;
				arrayList.Add(blo3);
				// The editor gets a clone of the pen, and callBack clones the one it gets back, so
				// the editor works on a different PenStyle instance from the one this object
				// holds.
				DynProperty blo4 = new DynProperty("property.fibLevel.line", this.Line.Clone(), 187, "property.appearance");
				blo4.EnabledWhenFalse = this.UseCustom;
				arrayList.Add(blo4);
				// The level sits in the hidden group under a key without the "property." prefix,
				// and callBack looks it up by that same key.
				DynProperty blo5 = new DynProperty("fibLevel.level", this.Level, 1, "property.hidden");
				arrayList.Add(blo5);
				return arrayList;
			}
		}

		// Methods
		public void callBack(ArrayList v) {
			// Each key is optional, and an absent key leaves the current value as it is. The casts
			// expect the types that Properties put in: bool, PenStyle, double, Font and an ARGB
			// int.
			DynProperty val1 = DynProperty.FindProperty(v, "property.fibLevel.useCustom");
			if (val1 != null)
				this.UseCustom = (bool)val1.Value;
			val1 = DynProperty.FindProperty(v, "property.fibLevel.line");
			if (val1 != null)
				this.Line = ((PenStyle)val1.Value).Clone();
			val1 = DynProperty.FindProperty(v, "fibLevel.level");
			if (val1 != null)
                this.Level = (double)val1.Value;
			val1 = DynProperty.FindProperty(v, "property.fibLevel.captionFont");
			if (val1 != null)
                this.CaptionFont = (Font)val1.Value;
			val1 = DynProperty.FindProperty(v, "property.fibLevel.captionFontColor");
			if (val1 != null)
                this.CaptionFontColor = Color.FromArgb((int)val1.Value);
		}

		object ICloneable.Clone() => this.Clone();
	}
}
