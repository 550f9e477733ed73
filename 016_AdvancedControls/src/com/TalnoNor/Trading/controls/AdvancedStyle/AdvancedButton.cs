using System;
using System.Reflection;
using System.Windows.Forms;

namespace com.TalnoNor.Trading.controls.AdvancedStyle {
    public partial class AdvancedButton {
        /// <summary>
        /// Width in pixels of the split drop-down part at the right edge.
        /// </summary>
        const int DROPDOWN_WIDTH = 25;

        /// <summary>
        /// The width of the drop-down arrow part a form asks for (its designer's value); the button keeps it,
        /// and draws its split part DROPDOWN_WIDTH wide.
        /// </summary>
        public int SubItemsExpandWidth { get; set; } = DROPDOWN_WIDTH;

        // The names the forms set for Style and MainButtonGroupLocation.
        public AdvancedButtonStyle AdvancedButtonStyle {
            get => Style;
            set => Style = value;
        }

        public AdvancedButtonGroupLocation GroupLocation {
            get => MainButtonGroupLocation;
            set => MainButtonGroupLocation = value;
        }

        /// <summary>Where the text sits across the button (the text format's alignment; centred by default).</summary>
        public System.Drawing.StringAlignment TextAlignment {
            get => sf.Alignment;
            set { sf.Alignment = value; Invalidate(); }
        }

        /// <summary>Pixels the text keeps from the button's left edge (e.g. 8 for left-aligned drop-down text).</summary>
        private int textLeftOffset;
        public int TextLeftOffset {
            get => textLeftOffset;
            set { textLeftOffset = value; Invalidate(); }
        }

        // Mono's LinkLabel keeps its links in order in sorted_links, drops that order whenever the links are
        // cleared (the LinkArea the constructor sets) and makes it again only while it lays out a non-empty
        // text; the mouse and focus handlers then read it. .NET's LinkLabel has neither member. Its focus handler
        // passes over a missing order, but with Shift held it takes the end of an empty one (a captioned button's)
        // for the focused link and fails there, and again when the focus leaves: OnGotFocus hands it none.
        private static readonly FieldInfo linkOrderField = typeof(LinkLabel).GetField("sorted_links", BindingFlags.Instance | BindingFlags.NonPublic);
        private static readonly MethodInfo orderLinksMethod = typeof(LinkLabel).GetMethod("SortLinks", BindingFlags.Instance | BindingFlags.NonPublic, null, Type.EmptyTypes, null);

        /// <summary>
        /// An image-only button (no text) gets its link order made before the base mouse handlers read it, and
        /// every button gets it back after the base focus handler.
        /// </summary>
        private void EnsureLinkOrder() {
            if (linkOrderField != null && orderLinksMethod != null && linkOrderField.GetValue(this) == null) {
                orderLinksMethod.Invoke(this, null);
            }
        }
    }
}
