/*
 * Keeps one PaintStyle per button state, four unchecked (Normal, Hover, Pressed, Disabled) and
 * four checked, in a dictionary that the indexer reads and replaces. A map is filled first by one
 * of two factories. CreateFromStyle builds all eight styles from the active theme's palette for a
 * given button style. CreateFromColorSets takes three styles from the caller and copies the
 * default into the other five. The Set methods then write one property (a background image, an
 * overlay image, a brush or a pen) onto four states at once, unchecked or checked, and the many
 * one-line members forward unchanged to these factories and setters.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using App.Runtime;
using Drawing;

namespace AdvancedControls
{
    /// <summary>
    /// An instance made with a bare new holds null in all eight slots, so every Set method throws
    /// NullReferenceException on it until the indexer or a factory supplies objects. Each map owns
    /// its dictionary, but the PaintStyle objects inside can belong to the caller, as
    /// CreateFromColorSets shows.
    /// </summary>
    public class ButtonStyleMap
    {
        /// <summary>
        /// Seeded with all eight keys so the getter finds every state from the start; a key absent
        /// from the dictionary would throw KeyNotFoundException rather than yield null.
        /// CreateFromStyle swaps in a dictionary that also holds all eight keys, so the eight-key
        /// rule survives that swap.
        /// </summary>
        Dictionary<AdvancedButtonState, PaintStyle> stateStyles = new Dictionary<AdvancedButtonState, PaintStyle>()
        {
            { AdvancedButtonState.Normal, null },
            { AdvancedButtonState.Hover, null },
            { AdvancedButtonState.Pressed, null },
            { AdvancedButtonState.Disabled, null },
            { AdvancedButtonState.Checked, null },
            { AdvancedButtonState.CheckedHover, null },
            { AdvancedButtonState.CheckedPressed, null },
            { AdvancedButtonState.CheckedDisabled, null }
        };
        /// <summary>
        /// Replacing a state's object discards whatever earlier Set calls wrote to the old one, so
        /// assign styles first and call the setters after. Assigning null here makes every later
        /// Set call touching that state throw NullReferenceException.
        /// </summary>
        public PaintStyle this[AdvancedButtonState state]
        {
            // A state among the eight seeded keys but not yet filled returns null; an
            // AdvancedButtonState value outside them throws KeyNotFoundException.
            get { return stateStyles[state]; }
            // The dictionary indexer adds a missing key instead of throwing, so a value outside
            // the eight would be stored, though every Set method reads only the eight named
            // states.
            set { stateStyles[state] = value; }
        }

        /// <summary>
        /// Touches only the unchecked group. In a CreateFromColorSets map the checked copies were
        /// made at factory time, so an image set here afterwards never appears on them. For
        /// example, after SetBaseImages(a, b, c, e), Normal shows a while Checked keeps whatever
        /// image the default style had when the map was built.
        /// </summary>
        public void SetBaseImages(Image @default, Image hover, Image pressed, Image disabled)
        {
            // Both factories give Disabled a PaintStyle of its own, so the Disabled image written
            // a few lines below stays off the Normal state.
            this[AdvancedButtonState.Normal].BackgroundImage = @default;
            // In a CreateFromColorSets map this is the caller's hover object itself, not a copy.
            // If the same object was passed as both default and hover, this line overwrites the
            // image just written to Normal, and both states show hover.
            this[AdvancedButtonState.Hover].BackgroundImage = hover;
            // The same holds for Pressed. If one PaintStyle was passed for all three looks,
            // Normal, Hover and Pressed all end up showing pressed, the last image written.
            this[AdvancedButtonState.Pressed].BackgroundImage = pressed;
            // No null check is made on any image here; a null disabled image is handed to the
            // property unchanged.
            this[AdvancedButtonState.Disabled].BackgroundImage = disabled;
        }
        /// <summary>
        /// Mirrors SetBaseImages for the checked group and touches no unchecked state, so the two
        /// calls may come in either order without affecting each other.
        /// </summary>
        public void SetCheckedImages(Image @checked, Image checkedHover, Image checkedPressed,
                                Image checkedDisabled)
        {
            // In a map from CreateFromColorSets, each checked state holds its own copy of the
            // Normal style, so these four images leave the unchecked Normal image alone.
            this[AdvancedButtonState.Checked].BackgroundImage = @checked;
            // In a CreateFromColorSets map these three states are separate copies. Unlike the
            // unchecked trio, their writes cannot overwrite one another even when the caller
            // passed one object for every look.
            this[AdvancedButtonState.CheckedHover].BackgroundImage = checkedHover;
            this[AdvancedButtonState.CheckedPressed].BackgroundImage = checkedPressed;
            this[AdvancedButtonState.CheckedDisabled].BackgroundImage = checkedDisabled;
        }
        /// <summary>
        /// Same four unchecked states as SetBaseImages, but it writes ForegroundImage, so
        /// background images already set stay in place. The checked states get no overlay from this
        /// method.
        /// </summary>
        public void SetBaseImageOverlays(Image @default, Image hover, Image pressed, Image disabled)
        {
            // If default and hover are one object in a CreateFromColorSets map, the Hover overlay
            // written next replaces this one, just as with the background images.
            this[AdvancedButtonState.Normal].ForegroundImage = @default;
            this[AdvancedButtonState.Hover].ForegroundImage = hover;
            this[AdvancedButtonState.Pressed].ForegroundImage = pressed;
            this[AdvancedButtonState.Disabled].ForegroundImage = disabled;
        }
        /// <summary>
        /// Turns each colour into a brush through the ToSolidBrush extension and stores it as the
        /// BackgroundBrush of the four unchecked states. This replaces the background the factory
        /// gave and leaves foreground, border and images as they were.
        /// </summary>
        public void SetBaseBrushes(Color @default, Color hover, Color pressed,
                                Color disabled)
        {
            // When the map came from CreateFromColorSets, Normal holds the caller's default object
            // uncopied, so this brush also lands on the caller's PaintStyle.
            this[AdvancedButtonState.Normal].BackgroundBrush = @default.ToSolidBrush();
            this[AdvancedButtonState.Hover].BackgroundBrush = hover.ToSolidBrush();
            this[AdvancedButtonState.Pressed].BackgroundBrush = pressed.ToSolidBrush();
            this[AdvancedButtonState.Disabled].BackgroundBrush = disabled.ToSolidBrush();
        }
        /// <summary>
        /// The parameters are named like the base ones, but they map in order onto Checked,
        /// CheckedHover, CheckedPressed and CheckedDisabled.
        /// </summary>
        public void SetCheckedBrushes(Color @default, Color hover, Color pressed,
                                Color disabled)
        {
            // With a map from CreateFromColorSets, these four assignments land on the checked
            // states' own copies of the default style, not on the Normal or Disabled one.
            this[AdvancedButtonState.Checked].BackgroundBrush = @default.ToSolidBrush();
            this[AdvancedButtonState.CheckedHover].BackgroundBrush = hover.ToSolidBrush();
            this[AdvancedButtonState.CheckedPressed].BackgroundBrush = pressed.ToSolidBrush();
            // A CreateFromStyle map already has a theme background on each checked state. This
            // call replaces all four, so to keep the theme's CheckedDisabled look, its colour must
            // be passed back in.
            this[AdvancedButtonState.CheckedDisabled].BackgroundBrush = disabled.ToSolidBrush();
        }
        /// <summary>
        /// Builds a map from three looks without consulting the theme. Disabled and all four
        /// checked states get their own copies of the default look, so a checked button looks
        /// identical to an unchecked one until a Set call changes them. A null argument is stored
        /// as is, and later Set calls then fail on that state.
        /// </summary>
        public static ButtonStyleMap CreateFromColorSets(PaintStyle @default, PaintStyle hover, PaintStyle pressed)
        {
            // Starts from the seeded all-null map and fills every slot, so no state stays null
            // unless the argument behind it was null.
            ButtonStyleMap colors = new ButtonStyleMap();
            // Normal, Hover and Pressed keep the caller's objects by reference. Set calls on this
            // map therefore change those styles, and one object passed twice becomes one object
            // shared by two states.
            colors[AdvancedButtonState.Normal] = @default;
            colors[AdvancedButtonState.Hover] = hover;
            colors[AdvancedButtonState.Pressed] = pressed;
            // Disabled is given the default look, not a dimmed one. A disabled button is only
            // distinguishable if the caller later sets separate values; each state's copy keeps
            // those values off Normal.
            colors[AdvancedButtonState.Disabled] = @default?.Copy();
            // One Copy call per state, rather than one copy shared by all, is what lets the
            // checked states differ from each other later. With a null default, the ?. operator
            // leaves these slots and Disabled null.
            colors[AdvancedButtonState.Checked] = @default?.Copy();
            colors[AdvancedButtonState.CheckedHover] = @default?.Copy();
            colors[AdvancedButtonState.CheckedPressed] = @default?.Copy();
            colors[AdvancedButtonState.CheckedDisabled] = @default?.Copy();
            return colors;
        }
        /// <summary>
        /// Chooses one palette of the active theme by button style and builds eight new PaintStyle
        /// objects from it, one per state. Each call builds fresh objects, so two maps made from
        /// the same style share nothing, and Set calls on one leave the other unchanged.
        /// </summary>
        public static ButtonStyleMap CreateFromStyle(AdvancedButtonStyle buttonStyle)
        {
            // The theme's colour set is fetched once per call. A map already built keeps its
            // PaintStyle objects, and only another call reads the theme again.
            var hmm = ThemeManager.Instance.ActiveTheme.Colors;
            // Each case below assigns it and the default branch throws, which satisfies C#'s
            // definite-assignment rule before the return.
            Dictionary<AdvancedButtonState, PaintStyle> hmmm;
            // Maps twenty styles onto eleven palettes. Every branch fills all eight states in the
            // same order (Normal, Disabled, Hover, Pressed, then the four checked ones), so Set
            // calls on the result never meet a null slot.
            switch (buttonStyle)
            {
                // Four styles, Custom among them, share the Standard palette, so a Custom button
                // gets no colours of its own from this method.
                case AdvancedButtonStyle.Standard:
                case AdvancedButtonStyle.Custom:
                case AdvancedButtonStyle.Default:
                case AdvancedButtonStyle.Normal:
                    // Each PaintStyle takes background, foreground and border in that order. For
                    // example, Normal is built from Button_Standard_BackgroundDefaultColor,
                    // Button_Standard_ForegroundDefaultColor and
                    // Button_Standard_BorderDefaultColor.
                    hmmm = new Dictionary<AdvancedButtonState, PaintStyle>()
                    {
                        { AdvancedButtonState.Normal, new PaintStyle(hmm.Button_Standard_BackgroundDefaultColor, hmm.Button_Standard_ForegroundDefaultColor, hmm.Button_Standard_BorderDefaultColor) },
                        { AdvancedButtonState.Disabled, new PaintStyle(hmm.Button_Standard_BackgroundDisabledColor, hmm.Button_Standard_ForegroundDisabledColor, hmm.Button_Standard_BorderDisabledColor) },
                        { AdvancedButtonState.Hover, new PaintStyle(hmm.Button_Standard_BackgroundHoverColor, hmm.Button_Standard_ForegroundHoverColor, hmm.Button_Standard_BorderHoverColor) },
                        { AdvancedButtonState.Pressed, new PaintStyle(hmm.Button_Standard_BackgroundPressedColor, hmm.Button_Standard_ForegroundPressedColor, hmm.Button_Standard_BorderPressedColor) },

                        { AdvancedButtonState.Checked, new PaintStyle(hmm.Button_Standard_BackgroundCheckedDefaultColor, hmm.Button_Standard_ForegroundCheckedDefaultColor, hmm.Button_Standard_BorderCheckedDefaultColor) },
                        { AdvancedButtonState.CheckedDisabled, new PaintStyle(hmm.Button_Standard_BackgroundCheckedDisabledColor, hmm.Button_Standard_ForegroundCheckedDisabledColor, hmm.Button_Standard_BorderCheckedDisabledColor) },
                        { AdvancedButtonState.CheckedHover, new PaintStyle(hmm.Button_Standard_BackgroundCheckedHoverColor, hmm.Button_Standard_ForegroundCheckedHoverColor, hmm.Button_Standard_BorderCheckedHoverColor) },
                        { AdvancedButtonState.CheckedPressed, new PaintStyle(hmm.Button_Standard_BackgroundCheckedPressedColor, hmm.Button_Standard_ForegroundCheckedPressedColor, hmm.Button_Standard_BorderCheckedPressedColor) }
                    };
                    break;
                // None and Link share the Toolbar palette with ToolBar, RssManager and
                // PanelButtonStyle, so even None yields a full set of toolbar colours rather than
                // empty styles.
                case AdvancedButtonStyle.ToolBar:
                case AdvancedButtonStyle.RssManager:
                case AdvancedButtonStyle.Link:
                case AdvancedButtonStyle.None:
                case AdvancedButtonStyle.PanelButtonStyle:
                    hmmm = new Dictionary<AdvancedButtonState, PaintStyle>()
                    {
                        { AdvancedButtonState.Normal, new PaintStyle(hmm.Button_Toolbar_BackgroundDefaultColor, hmm.Button_Toolbar_ForegroundDefaultColor, hmm.Button_Toolbar_BorderDefaultColor) },
                        { AdvancedButtonState.Disabled, new PaintStyle(hmm.Button_Toolbar_BackgroundDisabledColor, hmm.Button_Toolbar_ForegroundDisabledColor, hmm.Button_Toolbar_BorderDisabledColor) },
                        { AdvancedButtonState.Hover, new PaintStyle(hmm.Button_Toolbar_BackgroundHoverColor, hmm.Button_Toolbar_ForegroundHoverColor, hmm.Button_Toolbar_BorderHoverColor) },
                        { AdvancedButtonState.Pressed, new PaintStyle(hmm.Button_Toolbar_BackgroundPressedColor, hmm.Button_Toolbar_ForegroundPressedColor, hmm.Button_Toolbar_BorderPressedColor) },

                        { AdvancedButtonState.Checked, new PaintStyle(hmm.Button_Toolbar_BackgroundCheckedDefaultColor, hmm.Button_Toolbar_ForegroundCheckedDefaultColor, hmm.Button_Toolbar_BorderCheckedDefaultColor) },
                        { AdvancedButtonState.CheckedDisabled, new PaintStyle(hmm.Button_Toolbar_BackgroundCheckedDisabledColor, hmm.Button_Toolbar_ForegroundCheckedDisabledColor, hmm.Button_Toolbar_BorderCheckedDisabledColor) },
                        { AdvancedButtonState.CheckedHover, new PaintStyle(hmm.Button_Toolbar_BackgroundCheckedHoverColor, hmm.Button_Toolbar_ForegroundCheckedHoverColor, hmm.Button_Toolbar_BorderCheckedHoverColor) },
                        { AdvancedButtonState.CheckedPressed, new PaintStyle(hmm.Button_Toolbar_BackgroundCheckedPressedColor, hmm.Button_Toolbar_ForegroundCheckedPressedColor, hmm.Button_Toolbar_BorderCheckedPressedColor) }
                    };
                    break;
                // StrongRounded and PrimaryFlat reuse the Blue palette, so their colours are
                // identical to Blue's.
                case AdvancedButtonStyle.Blue:
                case AdvancedButtonStyle.StrongRounded:
                case AdvancedButtonStyle.PrimaryFlat:
                    hmmm = new Dictionary<AdvancedButtonState, PaintStyle>()
                    {
                        { AdvancedButtonState.Normal, new PaintStyle(hmm.Button_Blue_BackgroundDefaultColor, hmm.Button_Blue_ForegroundDefaultColor, hmm.Button_Blue_BorderDefaultColor) },
                        { AdvancedButtonState.Disabled, new PaintStyle(hmm.Button_Blue_BackgroundDisabledColor, hmm.Button_Blue_ForegroundDisabledColor, hmm.Button_Blue_BorderDisabledColor) },
                        { AdvancedButtonState.Hover, new PaintStyle(hmm.Button_Blue_BackgroundHoverColor, hmm.Button_Blue_ForegroundHoverColor, hmm.Button_Blue_BorderHoverColor) },
                        { AdvancedButtonState.Pressed, new PaintStyle(hmm.Button_Blue_BackgroundPressedColor, hmm.Button_Blue_ForegroundPressedColor, hmm.Button_Blue_BorderPressedColor) },

                        { AdvancedButtonState.Checked, new PaintStyle(hmm.Button_Blue_BackgroundCheckedDefaultColor, hmm.Button_Blue_ForegroundCheckedDefaultColor, hmm.Button_Blue_BorderCheckedDefaultColor) },
                        { AdvancedButtonState.CheckedDisabled, new PaintStyle(hmm.Button_Blue_BackgroundCheckedDisabledColor, hmm.Button_Blue_ForegroundCheckedDisabledColor, hmm.Button_Blue_BorderCheckedDisabledColor) },
                        { AdvancedButtonState.CheckedHover, new PaintStyle(hmm.Button_Blue_BackgroundCheckedHoverColor, hmm.Button_Blue_ForegroundCheckedHoverColor, hmm.Button_Blue_BorderCheckedHoverColor) },
                        { AdvancedButtonState.CheckedPressed, new PaintStyle(hmm.Button_Blue_BackgroundCheckedPressedColor, hmm.Button_Blue_ForegroundCheckedPressedColor, hmm.Button_Blue_BorderCheckedPressedColor) }
                    };
                    break;
                // From Buy on, each case handles one style with a palette of its own.
                case AdvancedButtonStyle.Buy:
                    hmmm = new Dictionary<AdvancedButtonState, PaintStyle>()
                    {
                        { AdvancedButtonState.Normal, new PaintStyle(hmm.Button_Buy_BackgroundDefaultColor, hmm.Button_Buy_ForegroundDefaultColor, hmm.Button_Buy_BorderDefaultColor) },
                        { AdvancedButtonState.Disabled, new PaintStyle(hmm.Button_Buy_BackgroundDisabledColor, hmm.Button_Buy_ForegroundDisabledColor, hmm.Button_Buy_BorderDisabledColor) },
                        { AdvancedButtonState.Hover, new PaintStyle(hmm.Button_Buy_BackgroundHoverColor, hmm.Button_Buy_ForegroundHoverColor, hmm.Button_Buy_BorderHoverColor) },
                        { AdvancedButtonState.Pressed, new PaintStyle(hmm.Button_Buy_BackgroundPressedColor, hmm.Button_Buy_ForegroundPressedColor, hmm.Button_Buy_BorderPressedColor) },

                        { AdvancedButtonState.Checked, new PaintStyle(hmm.Button_Buy_BackgroundCheckedDefaultColor, hmm.Button_Buy_ForegroundCheckedDefaultColor, hmm.Button_Buy_BorderCheckedDefaultColor) },
                        { AdvancedButtonState.CheckedDisabled, new PaintStyle(hmm.Button_Buy_BackgroundCheckedDisabledColor, hmm.Button_Buy_ForegroundCheckedDisabledColor, hmm.Button_Buy_BorderCheckedDisabledColor) },
                        { AdvancedButtonState.CheckedHover, new PaintStyle(hmm.Button_Buy_BackgroundCheckedHoverColor, hmm.Button_Buy_ForegroundCheckedHoverColor, hmm.Button_Buy_BorderCheckedHoverColor) },
                        { AdvancedButtonState.CheckedPressed, new PaintStyle(hmm.Button_Buy_BackgroundCheckedPressedColor, hmm.Button_Buy_ForegroundCheckedPressedColor, hmm.Button_Buy_BorderCheckedPressedColor) }
                    };
                    break;
                case AdvancedButtonStyle.Sell:
                    hmmm = new Dictionary<AdvancedButtonState, PaintStyle>()
                    {
                        { AdvancedButtonState.Normal, new PaintStyle(hmm.Button_Sell_BackgroundDefaultColor, hmm.Button_Sell_ForegroundDefaultColor, hmm.Button_Sell_BorderDefaultColor) },
                        { AdvancedButtonState.Disabled, new PaintStyle(hmm.Button_Sell_BackgroundDisabledColor, hmm.Button_Sell_ForegroundDisabledColor, hmm.Button_Sell_BorderDisabledColor) },
                        { AdvancedButtonState.Hover, new PaintStyle(hmm.Button_Sell_BackgroundHoverColor, hmm.Button_Sell_ForegroundHoverColor, hmm.Button_Sell_BorderHoverColor) },
                        { AdvancedButtonState.Pressed, new PaintStyle(hmm.Button_Sell_BackgroundPressedColor, hmm.Button_Sell_ForegroundPressedColor, hmm.Button_Sell_BorderPressedColor) },

                        { AdvancedButtonState.Checked, new PaintStyle(hmm.Button_Sell_BackgroundCheckedDefaultColor, hmm.Button_Sell_ForegroundCheckedDefaultColor, hmm.Button_Sell_BorderCheckedDefaultColor) },
                        { AdvancedButtonState.CheckedDisabled, new PaintStyle(hmm.Button_Sell_BackgroundCheckedDisabledColor, hmm.Button_Sell_ForegroundCheckedDisabledColor, hmm.Button_Sell_BorderCheckedDisabledColor) },
                        { AdvancedButtonState.CheckedHover, new PaintStyle(hmm.Button_Sell_BackgroundCheckedHoverColor, hmm.Button_Sell_ForegroundCheckedHoverColor, hmm.Button_Sell_BorderCheckedHoverColor) },
                        { AdvancedButtonState.CheckedPressed, new PaintStyle(hmm.Button_Sell_BackgroundCheckedPressedColor, hmm.Button_Sell_ForegroundCheckedPressedColor, hmm.Button_Sell_BorderCheckedPressedColor) }
                    };
                    break;
                case AdvancedButtonStyle.NumericButton:
                    hmmm = new Dictionary<AdvancedButtonState, PaintStyle>()
                    {
                        { AdvancedButtonState.Normal, new PaintStyle(hmm.Button_NumericButton_BackgroundDefaultColor, hmm.Button_NumericButton_ForegroundDefaultColor, hmm.Button_NumericButton_BorderDefaultColor) },
                        { AdvancedButtonState.Disabled, new PaintStyle(hmm.Button_NumericButton_BackgroundDisabledColor, hmm.Button_NumericButton_ForegroundDisabledColor, hmm.Button_NumericButton_BorderDisabledColor) },
                        { AdvancedButtonState.Hover, new PaintStyle(hmm.Button_NumericButton_BackgroundHoverColor, hmm.Button_NumericButton_ForegroundHoverColor, hmm.Button_NumericButton_BorderHoverColor) },
                        { AdvancedButtonState.Pressed, new PaintStyle(hmm.Button_NumericButton_BackgroundPressedColor, hmm.Button_NumericButton_ForegroundPressedColor, hmm.Button_NumericButton_BorderPressedColor) },

                        { AdvancedButtonState.Checked, new PaintStyle(hmm.Button_NumericButton_BackgroundCheckedDefaultColor, hmm.Button_NumericButton_ForegroundCheckedDefaultColor, hmm.Button_NumericButton_BorderCheckedDefaultColor) },
                        { AdvancedButtonState.CheckedDisabled, new PaintStyle(hmm.Button_NumericButton_BackgroundCheckedDisabledColor, hmm.Button_NumericButton_ForegroundCheckedDisabledColor, hmm.Button_NumericButton_BorderCheckedDisabledColor) },
                        { AdvancedButtonState.CheckedHover, new PaintStyle(hmm.Button_NumericButton_BackgroundCheckedHoverColor, hmm.Button_NumericButton_ForegroundCheckedHoverColor, hmm.Button_NumericButton_BorderCheckedHoverColor) },
                        { AdvancedButtonState.CheckedPressed, new PaintStyle(hmm.Button_NumericButton_BackgroundCheckedPressedColor, hmm.Button_NumericButton_ForegroundCheckedPressedColor, hmm.Button_NumericButton_BorderCheckedPressedColor) }
                    };
                    break;
                case AdvancedButtonStyle.CancelButton:
                    hmmm = new Dictionary<AdvancedButtonState, PaintStyle>()
                    {
                        { AdvancedButtonState.Normal, new PaintStyle(hmm.Button_CancelButton_BackgroundDefaultColor, hmm.Button_CancelButton_ForegroundDefaultColor, hmm.Button_CancelButton_BorderDefaultColor) },
                        { AdvancedButtonState.Disabled, new PaintStyle(hmm.Button_CancelButton_BackgroundDisabledColor, hmm.Button_CancelButton_ForegroundDisabledColor, hmm.Button_CancelButton_BorderDisabledColor) },
                        { AdvancedButtonState.Hover, new PaintStyle(hmm.Button_CancelButton_BackgroundHoverColor, hmm.Button_CancelButton_ForegroundHoverColor, hmm.Button_CancelButton_BorderHoverColor) },
                        { AdvancedButtonState.Pressed, new PaintStyle(hmm.Button_CancelButton_BackgroundPressedColor, hmm.Button_CancelButton_ForegroundPressedColor, hmm.Button_CancelButton_BorderPressedColor) },

                        { AdvancedButtonState.Checked, new PaintStyle(hmm.Button_CancelButton_BackgroundCheckedDefaultColor, hmm.Button_CancelButton_ForegroundCheckedDefaultColor, hmm.Button_CancelButton_BorderCheckedDefaultColor) },
                        { AdvancedButtonState.CheckedDisabled, new PaintStyle(hmm.Button_CancelButton_BackgroundCheckedDisabledColor, hmm.Button_CancelButton_ForegroundCheckedDisabledColor, hmm.Button_CancelButton_BorderCheckedDisabledColor) },
                        { AdvancedButtonState.CheckedHover, new PaintStyle(hmm.Button_CancelButton_BackgroundCheckedHoverColor, hmm.Button_CancelButton_ForegroundCheckedHoverColor, hmm.Button_CancelButton_BorderCheckedHoverColor) },
                        { AdvancedButtonState.CheckedPressed, new PaintStyle(hmm.Button_CancelButton_BackgroundCheckedPressedColor, hmm.Button_CancelButton_ForegroundCheckedPressedColor, hmm.Button_CancelButton_BorderCheckedPressedColor) }
                    };
                    break;
                // The style is ToolbarHotButtons but the palette fields are the Button_Hot ones;
                // this case is the only place that ties the two names together.
                case AdvancedButtonStyle.ToolbarHotButtons:
                    hmmm = new Dictionary<AdvancedButtonState, PaintStyle>()
                    {
                        { AdvancedButtonState.Normal, new PaintStyle(hmm.Button_Hot_BackgroundDefaultColor, hmm.Button_Hot_ForegroundDefaultColor, hmm.Button_Hot_BorderDefaultColor) },
                        { AdvancedButtonState.Disabled, new PaintStyle(hmm.Button_Hot_BackgroundDisabledColor, hmm.Button_Hot_ForegroundDisabledColor, hmm.Button_Hot_BorderDisabledColor) },
                        { AdvancedButtonState.Hover, new PaintStyle(hmm.Button_Hot_BackgroundHoverColor, hmm.Button_Hot_ForegroundHoverColor, hmm.Button_Hot_BorderHoverColor) },
                        { AdvancedButtonState.Pressed, new PaintStyle(hmm.Button_Hot_BackgroundPressedColor, hmm.Button_Hot_ForegroundPressedColor, hmm.Button_Hot_BorderPressedColor) },

                        { AdvancedButtonState.Checked, new PaintStyle(hmm.Button_Hot_BackgroundCheckedDefaultColor, hmm.Button_Hot_ForegroundCheckedDefaultColor, hmm.Button_Hot_BorderCheckedDefaultColor) },
                        { AdvancedButtonState.CheckedDisabled, new PaintStyle(hmm.Button_Hot_BackgroundCheckedDisabledColor, hmm.Button_Hot_ForegroundCheckedDisabledColor, hmm.Button_Hot_BorderCheckedDisabledColor) },
                        { AdvancedButtonState.CheckedHover, new PaintStyle(hmm.Button_Hot_BackgroundCheckedHoverColor, hmm.Button_Hot_ForegroundCheckedHoverColor, hmm.Button_Hot_BorderCheckedHoverColor) },
                        { AdvancedButtonState.CheckedPressed, new PaintStyle(hmm.Button_Hot_BackgroundCheckedPressedColor, hmm.Button_Hot_ForegroundCheckedPressedColor, hmm.Button_Hot_BorderCheckedPressedColor) }
                    };
                    break;
                case AdvancedButtonStyle.GroupButton:
                    hmmm = new Dictionary<AdvancedButtonState, PaintStyle>()
                    {
                        { AdvancedButtonState.Normal, new PaintStyle(hmm.Button_GroupButton_BackgroundDefaultColor, hmm.Button_GroupButton_ForegroundDefaultColor, hmm.Button_GroupButton_BorderDefaultColor) },
                        { AdvancedButtonState.Disabled, new PaintStyle(hmm.Button_GroupButton_BackgroundDisabledColor, hmm.Button_GroupButton_ForegroundDisabledColor, hmm.Button_GroupButton_BorderDisabledColor) },
                        { AdvancedButtonState.Hover, new PaintStyle(hmm.Button_GroupButton_BackgroundHoverColor, hmm.Button_GroupButton_ForegroundHoverColor, hmm.Button_GroupButton_BorderHoverColor) },
                        { AdvancedButtonState.Pressed, new PaintStyle(hmm.Button_GroupButton_BackgroundPressedColor, hmm.Button_GroupButton_ForegroundPressedColor, hmm.Button_GroupButton_BorderPressedColor) },

                        { AdvancedButtonState.Checked, new PaintStyle(hmm.Button_GroupButton_BackgroundCheckedDefaultColor, hmm.Button_GroupButton_ForegroundCheckedDefaultColor, hmm.Button_GroupButton_BorderCheckedDefaultColor) },
                        { AdvancedButtonState.CheckedDisabled, new PaintStyle(hmm.Button_GroupButton_BackgroundCheckedDisabledColor, hmm.Button_GroupButton_ForegroundCheckedDisabledColor, hmm.Button_GroupButton_BorderCheckedDisabledColor) },
                        { AdvancedButtonState.CheckedHover, new PaintStyle(hmm.Button_GroupButton_BackgroundCheckedHoverColor, hmm.Button_GroupButton_ForegroundCheckedHoverColor, hmm.Button_GroupButton_BorderCheckedHoverColor) },
                        { AdvancedButtonState.CheckedPressed, new PaintStyle(hmm.Button_GroupButton_BackgroundCheckedPressedColor, hmm.Button_GroupButton_ForegroundCheckedPressedColor, hmm.Button_GroupButton_BorderCheckedPressedColor) }
                    };
                    break;
                case AdvancedButtonStyle.ToolbarTerminalActions:
                    hmmm = new Dictionary<AdvancedButtonState, PaintStyle>()
                    {
                        { AdvancedButtonState.Normal, new PaintStyle(hmm.Button_ToolbarTerminalAction_BackgroundDefaultColor, hmm.Button_ToolbarTerminalAction_ForegroundDefaultColor, hmm.Button_ToolbarTerminalAction_BorderDefaultColor) },
                        { AdvancedButtonState.Disabled, new PaintStyle(hmm.Button_ToolbarTerminalAction_BackgroundDisabledColor, hmm.Button_ToolbarTerminalAction_ForegroundDisabledColor, hmm.Button_ToolbarTerminalAction_BorderDisabledColor) },
                        { AdvancedButtonState.Hover, new PaintStyle(hmm.Button_ToolbarTerminalAction_BackgroundHoverColor, hmm.Button_ToolbarTerminalAction_ForegroundHoverColor, hmm.Button_ToolbarTerminalAction_BorderHoverColor) },
                        { AdvancedButtonState.Pressed, new PaintStyle(hmm.Button_ToolbarTerminalAction_BackgroundPressedColor, hmm.Button_ToolbarTerminalAction_ForegroundPressedColor, hmm.Button_ToolbarTerminalAction_BorderPressedColor) },

                        { AdvancedButtonState.Checked, new PaintStyle(hmm.Button_ToolbarTerminalAction_BackgroundCheckedDefaultColor, hmm.Button_ToolbarTerminalAction_ForegroundCheckedDefaultColor, hmm.Button_ToolbarTerminalAction_BorderCheckedDefaultColor) },
                        { AdvancedButtonState.CheckedDisabled, new PaintStyle(hmm.Button_ToolbarTerminalAction_BackgroundCheckedDisabledColor, hmm.Button_ToolbarTerminalAction_ForegroundCheckedDisabledColor, hmm.Button_ToolbarTerminalAction_BorderCheckedDisabledColor) },
                        { AdvancedButtonState.CheckedHover, new PaintStyle(hmm.Button_ToolbarTerminalAction_BackgroundCheckedHoverColor, hmm.Button_ToolbarTerminalAction_ForegroundCheckedHoverColor, hmm.Button_ToolbarTerminalAction_BorderCheckedHoverColor) },
                        { AdvancedButtonState.CheckedPressed, new PaintStyle(hmm.Button_ToolbarTerminalAction_BackgroundCheckedPressedColor, hmm.Button_ToolbarTerminalAction_ForegroundCheckedPressedColor, hmm.Button_ToolbarTerminalAction_BorderCheckedPressedColor) }
                    };
                    break;
                // HeatmapToolbar reads the Button_HeatmapToolbarButton fields and is, like
                // ToolbarTerminalActions above, the only style on its palette.
                case AdvancedButtonStyle.HeatmapToolbar:
                    hmmm = new Dictionary<AdvancedButtonState, PaintStyle>()
                    {
                        { AdvancedButtonState.Normal, new PaintStyle(hmm.Button_HeatmapToolbarButton_BackgroundDefaultColor, hmm.Button_HeatmapToolbarButton_ForegroundDefaultColor, hmm.Button_HeatmapToolbarButton_BorderDefaultColor) },
                        { AdvancedButtonState.Disabled, new PaintStyle(hmm.Button_HeatmapToolbarButton_BackgroundDisabledColor, hmm.Button_HeatmapToolbarButton_ForegroundDisabledColor, hmm.Button_HeatmapToolbarButton_BorderDisabledColor) },
                        { AdvancedButtonState.Hover, new PaintStyle(hmm.Button_HeatmapToolbarButton_BackgroundHoverColor, hmm.Button_HeatmapToolbarButton_ForegroundHoverColor, hmm.Button_HeatmapToolbarButton_BorderHoverColor) },
                        { AdvancedButtonState.Pressed, new PaintStyle(hmm.Button_HeatmapToolbarButton_BackgroundPressedColor, hmm.Button_HeatmapToolbarButton_ForegroundPressedColor, hmm.Button_HeatmapToolbarButton_BorderPressedColor) },

                        { AdvancedButtonState.Checked, new PaintStyle(hmm.Button_HeatmapToolbarButton_BackgroundCheckedDefaultColor, hmm.Button_HeatmapToolbarButton_ForegroundCheckedDefaultColor, hmm.Button_HeatmapToolbarButton_BorderCheckedDefaultColor) },
                        { AdvancedButtonState.CheckedDisabled, new PaintStyle(hmm.Button_HeatmapToolbarButton_BackgroundCheckedDisabledColor, hmm.Button_HeatmapToolbarButton_ForegroundCheckedDisabledColor, hmm.Button_HeatmapToolbarButton_BorderCheckedDisabledColor) },
                        { AdvancedButtonState.CheckedHover, new PaintStyle(hmm.Button_HeatmapToolbarButton_BackgroundCheckedHoverColor, hmm.Button_HeatmapToolbarButton_ForegroundCheckedHoverColor, hmm.Button_HeatmapToolbarButton_BorderCheckedHoverColor) },
                        { AdvancedButtonState.CheckedPressed, new PaintStyle(hmm.Button_HeatmapToolbarButton_BackgroundCheckedPressedColor, hmm.Button_HeatmapToolbarButton_ForegroundCheckedPressedColor, hmm.Button_HeatmapToolbarButton_BorderCheckedPressedColor) }
                    };
                    break;
                // Any style not listed ends here, including an integer cast to
                // AdvancedButtonStyle. A new enum member needs its own case, or this method and
                // every static alias forwarding to it throws for that member.
                default:
                    throw new NotImplementedException("Not implemented button style");
            }
            // The object initializer runs after the field initializer, so the seeded all-null
            // dictionary is built and then replaced by hmmm. The private field can be set from
            // this static method because the code is inside the class.
            return new ButtonStyleMap()
            {
                stateStyles = hmmm
            };
        }

        // The names the forms call for the factories and setters above.
        public static ButtonStyleMap Create(AdvancedButtonStyle buttonStyle) => CreateFromStyle(buttonStyle);
        /// <summary>
        /// Like Create, each static alias forwards straight to CreateFromStyle and none caches.
        /// Every call reads the theme again and returns a new map, and an unhandled style throws
        /// NotImplementedException through any of them.
        /// </summary>
        public static ButtonStyleMap FromStyle(AdvancedButtonStyle buttonStyle) => CreateFromStyle(buttonStyle);
        public static ButtonStyleMap Get(AdvancedButtonStyle buttonStyle) => CreateFromStyle(buttonStyle);
        public static ButtonStyleMap CreateNew(AdvancedButtonStyle buttonStyle) => CreateFromStyle(buttonStyle);
        public static ButtonStyleMap CreateFromBase(AdvancedButtonStyle buttonStyle) => CreateFromStyle(buttonStyle);
        public static ButtonStyleMap CreateStyleSettingsForStyle(AdvancedButtonStyle buttonStyle) => CreateFromStyle(buttonStyle);
        public static ButtonStyleMap GenerateDefaultColors(AdvancedButtonStyle buttonStyle) => CreateFromStyle(buttonStyle);
        /// <summary>
        /// The only alias of CreateFromColorSets. It keeps that factory's rules: Normal, Hover and
        /// Pressed remain the caller's objects, and the other five are copies of the default.
        /// </summary>
        public static ButtonStyleMap CreateStateStyles(PaintStyle @default, PaintStyle hover, PaintStyle pressed) => CreateFromColorSets(@default, hover, pressed);
        /// <summary>
        /// Each instance alias passes its arguments through in the same order. The target method,
        /// not the alias name, decides whether the unchecked or the checked group is written.
        /// </summary>
        public void SetImages(Image @default, Image hover, Image pressed, Image disabled) => SetBaseImages(@default, hover, pressed, disabled);
        /// <summary>
        /// Two-image form in which pressed and disabled reuse the default image. SetImages(a, b)
        /// gives Normal a, Hover b, Pressed a and Disabled a, and leaves the checked states alone.
        /// </summary>
        public void SetImages(Image @default, Image hover) => SetBaseImages(@default, hover, @default, @default);
        public void SetRegularImages(Image @default, Image hover, Image pressed, Image disabled) => SetBaseImages(@default, hover, pressed, disabled);
        public void SetMainButtonStyle(Image @default, Image hover, Image pressed, Image disabled) => SetBaseImages(@default, hover, pressed, disabled);
        public void SetUncheckedImages(Image @default, Image hover, Image pressed, Image disabled) => SetBaseImages(@default, hover, pressed, disabled);
        public void SetUncheckedStatusImages(Image @default, Image hover, Image pressed, Image disabled) => SetBaseImages(@default, hover, pressed, disabled);
        /// <summary>
        /// Writes Checked, CheckedHover, CheckedPressed and CheckedDisabled through
        /// SetCheckedImages, the same as SetCheckedStateImages, SetCheckImages and
        /// SetPopupButtonIcon.
        /// </summary>
        public void SetCheckStatusImages(Image @checked, Image checkedHover, Image checkedPressed, Image checkedDisabled) => SetCheckedImages(@checked, checkedHover, checkedPressed, checkedDisabled);
        public void SetCheckedStateImages(Image @checked, Image checkedHover, Image checkedPressed, Image checkedDisabled) => SetCheckedImages(@checked, checkedHover, checkedPressed, checkedDisabled);
        /// <summary>
        /// Colour aliases for the unchecked backgrounds; only the background brush changes, while
        /// foreground, border and images stay.
        /// </summary>
        public void SetBackgroundColors(Color @default, Color hover, Color pressed, Color disabled) => SetBaseBrushes(@default, hover, pressed, disabled);
        public void SetBackgroundColor(Color @default, Color hover, Color pressed, Color disabled) => SetBaseBrushes(@default, hover, pressed, disabled);
        public void SetDefaultImages(Image @default, Image hover, Image pressed, Image disabled) => SetBaseImages(@default, hover, pressed, disabled);
        /// <summary>
        /// Writes the four checked states' background brushes through SetCheckedBrushes; the
        /// unchecked group is untouched.
        /// </summary>
        public void SetCheckedBackgroundColors(Color @default, Color hover, Color pressed, Color disabled) => SetCheckedBrushes(@default, hover, pressed, disabled);
        public void SetBackColor(Color @default, Color hover, Color pressed, Color disabled) => SetBaseBrushes(@default, hover, pressed, disabled);
        /// <summary>
        /// Despite its short name this is the checked-group brush setter, the same as
        /// SetCheckedBackgroundColors, while SetBackColor above writes the unchecked group.
        /// </summary>
        public void SetCheckBackColor(Color @default, Color hover, Color pressed, Color disabled) => SetCheckedBrushes(@default, hover, pressed, disabled);
        public void SetCheckImages(Image @checked, Image checkedHover, Image checkedPressed, Image checkedDisabled) => SetCheckedImages(@checked, checkedHover, checkedPressed, checkedDisabled);
        public void SetStateImages(Image @default, Image hover, Image pressed, Image disabled) => SetBaseImages(@default, hover, pressed, disabled);
        /// <summary>
        /// Identical to Create. The result depends only on the style passed and the active theme;
        /// this alias adds nothing.
        /// </summary>
        public static ButtonStyleMap GetChartTradingButtonStyle(AdvancedButtonStyle buttonStyle) => CreateFromStyle(buttonStyle);
        // The copy-trading rows' names: the four unchecked states' background and border colours.
        // The four unchecked states' text colours (the foreground brush of each state).
        public void SetForeground(Color @default, Color hover, Color pressed, Color disabled)
        {
            // Writes only the ForegroundBrush, so background brush, border pen and images stay. No
            // method in this class sets the checked states' foreground, so they keep the one their
            // factory gave.
            this[AdvancedButtonState.Normal].ForegroundBrush = @default.ToSolidBrush();
            // The same caller-object rule applies here. In a CreateFromColorSets map built with
            // one object for default and hover, the hover colour also becomes Normal's text
            // colour.
            this[AdvancedButtonState.Hover].ForegroundBrush = hover.ToSolidBrush();
            this[AdvancedButtonState.Pressed].ForegroundBrush = pressed.ToSolidBrush();
            this[AdvancedButtonState.Disabled].ForegroundBrush = disabled.ToSolidBrush();
        }
        /// <summary>
        /// Both icon aliases write BackgroundImage, not the overlay that SetBaseImageOverlays
        /// writes. SetButtonIcon writes the unchecked group and SetPopupButtonIcon writes the
        /// checked group.
        /// </summary>
        public void SetButtonIcon(Image @default, Image hover, Image pressed, Image disabled) => SetBaseImages(@default, hover, pressed, disabled);
        public void SetPopupButtonIcon(Image @checked, Image checkedHover, Image checkedPressed, Image checkedDisabled) => SetCheckedImages(@checked, checkedHover, checkedPressed, checkedDisabled);

        /// <summary>
        /// Sets the border pen of the four unchecked states, as SetBaseBrushes does the background.
        /// </summary>
        public void SetBorderColors(Color @default, Color hover, Color pressed, Color disabled)
        {
            // Each colour becomes a pen through the ToPen extension and replaces that state's
            // BorderPen. In a CreateFromColorSets map, the Normal, Hover and Pressed pens land on
            // the caller's own objects.
            this[AdvancedButtonState.Normal].BorderPen = @default.ToPen();
            this[AdvancedButtonState.Hover].BorderPen = hover.ToPen();
            this[AdvancedButtonState.Pressed].BorderPen = pressed.ToPen();
            // Both factories give Disabled an object of its own, so a distinct disabled border
            // stays off Normal and off the caller's default style.
            this[AdvancedButtonState.Disabled].BorderPen = disabled.ToPen();
        }
    }
}
