using System.Drawing;
using System.Windows.Forms;
using App.Runtime;

namespace com.TalnoNor.Trading.controls.AdvancedStyle
{
    /// <summary>
    /// The grey hint at the right end of the edit box (the unit of the number: the offset mode's suffix,
    /// the balance asset's name), as AdvancedTextBox shows its watermark. An empty text hides it.
    /// </summary>
    public partial class AdvancedNumeric
    {
        private Label watermarkLabel;
        private Color watermarkForegroundColor = Color.Empty;

        public string Watermark
        {
            get => watermarkLabel?.Text ?? string.Empty;
            set
            {
                if (watermarkLabel == null)
                {
                    if (string.IsNullOrEmpty(value))
                        return;
                    watermarkLabel = new Label
                    {
                        AutoSize = true,
                        Dock = DockStyle.Right,
                        Font = upDownEdit.Font,
                        BackColor = upDownEdit.BackColor,
                        ForeColor = WatermarkForegroundColor,
                        Cursor = Cursors.IBeam
                    };
                    // A click on the hint puts the caret in the box, as a click on the box would.
                    watermarkLabel.Click += (s, e) => upDownEdit.Focus();
                    upDownEdit.BackColorChanged += (s, e) => watermarkLabel.BackColor = upDownEdit.BackColor;
                    upDownEdit.FontChanged += (s, e) => watermarkLabel.Font = upDownEdit.Font;
                    upDownEdit.Controls.Add(watermarkLabel);
                }
                watermarkLabel.Text = value ?? string.Empty;
                watermarkLabel.Visible = !string.IsNullOrEmpty(value);
            }
        }

        private string onFocusedInfoText;
        private bool focusedInfoHooked;

        /// <summary>
        /// A note shown in the info popup beside the box while it has the focus (e.g. how the SL/TP offset is
        /// measured); the popup of an invalid value keeps precedence.
        /// </summary>
        public string OnFocusedInfoText
        {
            get => onFocusedInfoText;
            set
            {
                onFocusedInfoText = value;
                if (!focusedInfoHooked)
                {
                    focusedInfoHooked = true;
                    GotFocus += (s, e) =>
                    {
                        if (!string.IsNullOrEmpty(onFocusedInfoText) && CorrectValue)
                            AdvancedControls.InfoPopupForm.ShowInfo(this, string.Empty, onFocusedInfoText, AdvancedControls.ArrowStyle.None);
                    };
                    LostFocus += (s, e) =>
                    {
                        if (!string.IsNullOrEmpty(onFocusedInfoText) && CorrectValue)
                            AdvancedControls.InfoPopupForm.HideInfo(this);
                    };
                }
            }
        }

        /// <summary>The hint's colour; until one is set, the theme's watermark colour of text boxes.</summary>
        public Color WatermarkForegroundColor
        {
            get => watermarkForegroundColor.IsEmpty ? ThemeManager.Instance.ActiveTheme.Colors.TextBox_Foreground_WaterMark_Color : watermarkForegroundColor;
            set
            {
                watermarkForegroundColor = value;
                if (watermarkLabel != null)
                    watermarkLabel.ForeColor = WatermarkForegroundColor;
            }
        }
    }
}
