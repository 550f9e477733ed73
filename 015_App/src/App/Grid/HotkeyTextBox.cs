/*
 * Captures a key combination typed into the text box and shows it as text such as "CTRL+SHIFT+S",
 * or as a translated none text when nothing is set. OnKeyDown suppresses every typed character,
 * filters keys through IsHotkeyKey and IsModifierKey, builds the text with GetKeyName, and records
 * lastKeyCode so OnKeyUp can fall back to the none text after a modifier-only press. Enter raises
 * EditCompleted, as does losing focus when Enter did not already do so, and Escape raises
 * EditCanceled; enterPressed links OnKeyDown to OnLostFocus.
 */
using System;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design.Behavior;
using System.Windows.Forms.Layout;
using System.Windows.Forms.ComponentModel;
using System.Windows.Forms.ComponentModel.Com2Interop;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using ICSharpCode.AvalonEdit.Highlighting;
using com.TalnoNor.Trading.util;

namespace App.Grid
{
    class HotkeyTextBox : com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedTextBox
    {
        private Keys lastKeyCode = Keys.None;
        private bool enterPressed = false;
        /// <summary>
        /// When false, arrow, paging, Home, End, Insert, Delete and Space keys are not accepted as
        /// hotkeys.
        /// </summary>
        public bool AllowNavigationKeys = false;
        public HotkeyTextBox()
        {
            // Field initializers run before the constructor body, so the translated text replaces
            // "<None>" before anything is shown.
            noneText = global::Charting.Localization2.Translate("property.hotkeyManager.noneHotkey");
            this.Text = noneText;
        }
        private string noneText = "<None>";
        /// <summary>
        /// True only while Text equals the none text, as left by a clearing key, a modifier-only
        /// release or a null SetHotkeyText.
        /// </summary>
        public bool IsNone
        {
            get
            {
                if(this.Text == noneText)
                {
                    return true;
                }
                return false;
            }
        }
        /// <summary>
        /// The checks run in order and the first match wins, so Escape, F5 while locked, and the
        /// listed Ctrl and Alt combinations are rejected before the broader letter test.
        /// </summary>
        private bool IsHotkeyKey(KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
            {
                return false;
            }
            if(e.KeyCode == Keys.F5)
            {
                return !Utils.IsLocked;
            }
            if (e.Control)
            {
                if(e.KeyCode == Keys.C || e.KeyCode == Keys.V || e.KeyCode == Keys.X || e.KeyCode == Keys.A)
                {
                    return false;
                }
            }
            if (e.Alt)
            {
                if (e.KeyCode == Keys.F4 || e.KeyCode == Keys.Tab)
                {
                    return false;
                }
            }
            if (e.KeyCode == Keys.F12)
            {
                return true;
            }
            // Casting KeyData to char keeps only the low 16 bits, dropping the modifier flags, so
            // Ctrl+S gives 'S' and passes. F1 to F11 (codes 0x70 to 0x7A, 'p' to 'z'), NumPad1 to
            // NumPad9 ('a' to 'i') and keys such as Add and Multiply also pass here; F12 ('{') and
            // NumPad0 ('`') do not, which is why they are tested on their own.
            if (Char.IsLetterOrDigit((char) e.KeyData))
            {
                return true;
            }
            if (e.KeyCode == Keys.NumPad0)
            {
                return true;
            }
            if (e.KeyCode == Keys.Back)
            {
                return false;
            }
            if (e.KeyCode == Keys.Oemplus || e.KeyCode == Keys.OemMinus)
            {
                return true;
            }
            // Navigation keys count only when AllowNavigationKeys is set; any other key not
            // matched above returns false.
            return ((( ( e.KeyCode == Keys.Up || e.KeyCode == Keys.Down || e.KeyCode == Keys.Left ) || ( e.KeyCode == Keys.Right || e.KeyCode == Keys.Next || e.KeyCode == Keys.Prior ) ) || e.KeyCode == Keys.Space ) || ( e.KeyCode == Keys.Home || e.KeyCode == Keys.End || e.KeyCode == Keys.Insert ) || e.KeyCode == Keys.Delete) && AllowNavigationKeys;
        }
        /// <summary>
        /// Matches the Shift, Control and Alt keys themselves (Menu is the Alt key code), not
        /// combinations with other keys.
        /// </summary>
        private bool IsModifierKey(KeyEventArgs e)
        {
            if (e.KeyCode == Keys.ShiftKey)
            {
                return true;
            }
            if (e.KeyCode == Keys.ControlKey)
            {
                return true;
            }
            if (e.KeyCode == Keys.Menu)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// If Enter was the last key, EditCompleted has already been raised, so it is not raised
        /// again here; focus moving to the inner textBox is not treated as leaving.
        /// </summary>
        protected override void OnLostFocus(EventArgs e)
        {
            base.OnLostFocus(e);
            if(EditCompleted != null)
            {
                if(enterPressed == false)
                {
                    if (!this.textBox.Focused)
                    {
                        EditCompleted(this, e);
                    }
                }
            }
        }
        /// <summary>
        /// Keys whose name reads better than their character are returned by name, with Oemplus and
        /// OemMinus as "=" and "-"; anything else becomes the character of its KeyValue, so Keys.S
        /// gives "S" and Keys.D1 gives "1".
        /// </summary>
        private string GetKeyName(KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Up || e.KeyCode == Keys.Down || e.KeyCode == Keys.Left || e.KeyCode == Keys.Right || e.KeyCode == Keys.Space)
            {
                return e.KeyCode.ToString();
            }
            if (e.KeyCode == Keys.Next)
            {
                return "PageDown";
            }
            if (e.KeyCode == Keys.Prior)
            {
                return "PageUp";
            }
            if (e.KeyCode == Keys.Oemplus)
            {
                return "=";
            }
            if (e.KeyCode == Keys.OemMinus)
            {
                return "-";
            }
            if (e.KeyCode == Keys.Add)
            {
                return "NumPlus";
            }
            if (e.KeyCode == Keys.Subtract)
            {
                return "NumMinus";
            }
            if(e.KeyCode == Keys.NumPad0 || e.KeyCode == Keys.NumPad1 || e.KeyCode == Keys.NumPad2 || e.KeyCode == Keys.NumPad3 || e.KeyCode == Keys.NumPad4 || e.KeyCode == Keys.NumPad5 || e.KeyCode == Keys.NumPad6 || e.KeyCode == Keys.NumPad7 || e.KeyCode == Keys.NumPad8 || e.KeyCode == Keys.NumPad9)
            {
                return e.KeyCode.ToString();
            }
            if(e.KeyCode == Keys.F1 || e.KeyCode == Keys.F2 || e.KeyCode == Keys.F3 || e.KeyCode == Keys.F4 || e.KeyCode == Keys.F5 || e.KeyCode == Keys.F6 || e.KeyCode == Keys.F7 || e.KeyCode == Keys.F8 || e.KeyCode == Keys.F9 || e.KeyCode == Keys.F10 || e.KeyCode == Keys.F11 || e.KeyCode == Keys.F12)
            {
                return e.KeyCode.ToString();
            }
            if(e.KeyCode == Keys.Multiply || e.KeyCode == Keys.Decimal || e.KeyCode == Keys.Divide || e.KeyCode == Keys.OemOpenBrackets || e.KeyCode == Keys.OemCloseBrackets || e.KeyCode == Keys.Oemtilde || e.KeyCode == Keys.OemQuotes || e.KeyCode == Keys.OemSemicolon || e.KeyCode == Keys.OemPipe || e.KeyCode == Keys.Home || e.KeyCode == Keys.End || e.KeyCode == Keys.Insert || e.KeyCode == Keys.Delete)
            {
                return e.KeyCode.ToString();
            }
            return Char.ConvertFromUtf32((int)e.KeyValue);
        }
        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Cleared on every key, so only an Enter that was the latest key blocks the focus-loss
            // event.
            enterPressed = false;
            // Escape and Enter raise their events and then go through the handling below; neither
            // is a hotkey or modifier, so Text stays as it was for them.
            if(EditCanceled != null)
            {
                if(e.KeyCode == Keys.Escape)
                {
                    EditCanceled(this, e);
                }
            }
            if (EditCompleted != null)
            {
                if (e.KeyCode == Keys.Return) // Enter
                {
                    enterPressed = true;
                    EditCompleted(this, e);
                }
            }
            // Suppressing the key press keeps the typed character out of the box, so only the code
            // below sets Text.
            e.SuppressKeyPress = true;
            if (IsHotkeyKey(e) || IsModifierKey(e))
            {
                string text = "";
                // Modifier names are always added in the order CTRL, SHIFT, ALT, whatever order
                // they were pressed, so Shift+Ctrl+F12 shows as "CTRL+SHIFT+F12".
                if (e.Control || e.Shift || e.Alt)
                {
                    if (IsHotkeyKey(e))
                    {
                        text = "";
                        if (e.Control)
                        {
                            text += "CTRL+";
                        }
                        if (e.Shift)
                        {
                            text += "SHIFT+";
                        }
                        if (e.Alt)
                        {
                            text += "ALT+";
                        }
                        text += GetKeyName(e);
                        lastKeyCode = e.KeyCode;
                    }
                    else
                    {
                        // Reached while only modifiers are down: Ctrl alone gives "CTRL+", trimmed
                        // to "CTRL", and lastKeyCode becomes None so releasing the key restores
                        // the none text.
                        if (e.Control || e.Shift || e.Alt)
                        {
                            text = "";
                            if (e.Control)
                            {
                                text += "CTRL+";
                            }
                            if (e.Shift)
                            {
                                text += "SHIFT+";
                            }
                            if (e.Alt)
                            {
                                text += "ALT+";
                            }
                            lastKeyCode = Keys.None;
                        }
                    }
                }
                else if (IsHotkeyKey(e))
                {
                    lastKeyCode = e.KeyCode;
                    text = GetKeyName(e);
                }
                else
                {
                    lastKeyCode = Keys.None;
                    text = noneText;
                }
                // Removes the trailing plus left by a modifier-only combination.
                text = text.TrimEnd(new char[]
                {
                    '+'
                });
                this.Text = text;
                return;
            }
            // Reached for keys that are neither hotkeys nor modifiers: Backspace, and Space when
            // navigation keys are off, clear the hotkey, while other keys leave the text
            // unchanged.
            if (e.KeyCode == Keys.Space || e.KeyCode == Keys.Back)
            {
                this.Text = noneText;
                lastKeyCode = Keys.None;
            }
        }
        /// <summary>
        /// After a modifier-only press or a clearing key, releasing any key shows the none text; a
        /// completed combination stays shown.
        /// </summary>
        protected override void OnKeyUp(KeyEventArgs e)
        {
            if(lastKeyCode == Keys.None)
            {
                this.Text = noneText;
            }
        }
        public void SetHotkeyText(string hotkeyCode)
        {
            if(hotkeyCode == null)
            {
                this.Text = noneText;
                return;
            }
            this.Text = hotkeyCode;
        }
        public void Reset()
        {
        }
        public void Commit()
        {
        }
        public event EventHandler EditCompleted;
        /// <summary>
        /// The getter returns the none text when nothing is set; the setter ignores null, unlike
        /// SetHotkeyText, which maps null to the none text.
        /// </summary>
        public object HotkeyValue
        {
            get
            {
                return this.Text;
            }
            set
            {
                if (value != null)
                {
                    this.Text = value.ToString();
                }
            }
        }
        public event EventHandler EditCanceled;
        public bool IsReadOnly
        {
            get
            {
                return false;
            }
            set
            {
            }
        }
    }
}
