using System;
using System.Drawing;
using System.Windows.Forms;
using com.TalnoNor.Trading.controls.AdvancedStyle;

namespace bj
{
    /// <summary>
    /// The settings form's editor of a line (field type 187: a chart line's colour, dash style and width, a
    /// Charting.PenStyle): the field's name on the left, and from LabelOffset on the colour button, the list of dash
    /// styles and the list of widths. Each change is written into the edited style (ActionValue) and raises ValueChanged.
    /// </summary>
    public class ActionHost : UserControl
    {
        private readonly Label label;
        private readonly OrderEntry2.ColorButton colorButton;
        private readonly AdvancedComboBox styleBox;
        private readonly AdvancedComboBox widthBox;
        private readonly Charting.PenStyle style;
        private int labelOffset = 150;

        public event EventHandler ValueChanged;

        public ActionHost(Charting.PenStyle value, AppPaths.ConnectionField field)
        {
            style = value ?? new Charting.PenStyle(Color.Black, 0, 1);
            Height = 25;
            BackColor = Color.Transparent;

            label = new Label();
            label.AutoSize = false;
            label.TextAlign = ContentAlignment.MiddleLeft;
            label.Location = new Point(13, 0);
            label.Size = new Size(labelOffset - 13, 25);
            label.Text = field == null ? string.Empty : (string.IsNullOrEmpty(field.LocalizedName) ? Charting.Localization2.Translate(field.Name) : field.LocalizedName);
            label.ForeColor = ThemeManager.GetCurrent().ThemeBrushes.Colors.ContentColor;
            label.Font = ThemeManager.GetCurrent().GetFonts().GetTextFont();

            colorButton = new OrderEntry2.ColorButton();
            colorButton.Size = new Size(40, 23);
            colorButton.SelectedColor = style.lineColor;
            colorButton.ColorChanged += OnColorChanged;

            ControlLayout.LineStyleSet styles = ControlLayout.UiHelper.CreateChartStyleSettings(false);
            styleBox = new AdvancedComboBox();
            styleBox.DropDownStyle = ComboBoxStyle.DropDownList;
            styleBox.Size = new Size(80, 23);
            for (int i = 0; i < styles.Indices.Length; i++)
            {
                styleBox.Items.Add(styles.Indices[i]);
            }
            if (ControlLayout.UiHelper.ChartStyleSettings == null)
            {
                ControlLayout.UiHelper.ChartStyleSettings = styles;
            }
            styleBox.DrawItem += App.Binding.NativeGdi.DrawStyleItem;
            styleBox.SelectedItem = style.dashStyle;
            styleBox.SelectedValueChanged += OnStyleChanged;

            widthBox = new AdvancedComboBox();
            widthBox.DropDownStyle = ComboBoxStyle.DropDownList;
            widthBox.Size = new Size(80, 23);
            for (int width = 1; width <= 10; width++)
            {
                widthBox.Items.Add(width);
            }
            widthBox.DrawItem += App.Binding.PropertiesForm.DrawComboItem;
            widthBox.SelectedItem = style.width;
            widthBox.SelectedValueChanged += OnWidthChanged;

            Controls.Add(label);
            Controls.Add(colorButton);
            Controls.Add(styleBox);
            Controls.Add(widthBox);
            LayoutEditors();
        }

        /// <summary>The edited line style.</summary>
        public Charting.PenStyle ActionValue
        {
            get { return style; }
        }

        /// <summary>Where the editors start (the x the other editors of the form start at).</summary>
        public int LabelOffset
        {
            get { return labelOffset; }
            set
            {
                labelOffset = Math.Max(0, value);
                LayoutEditors();
            }
        }

        private void LayoutEditors()
        {
            label.Width = Math.Max(0, labelOffset - label.Left);
            colorButton.Location = new Point(labelOffset, 1);
            styleBox.Location = new Point(colorButton.Right + 4, 1);
            widthBox.Location = new Point(styleBox.Right + 4, 1);
        }

        private void OnColorChanged(object sender, EventArgs e)
        {
            style.lineColor = colorButton.SelectedColor;
            RaiseValueChanged();
        }

        private void OnStyleChanged(object sender, EventArgs e)
        {
            if (styleBox.SelectedItem is int)
            {
                style.dashStyle = (int)styleBox.SelectedItem;
                RaiseValueChanged();
            }
        }

        private void OnWidthChanged(object sender, EventArgs e)
        {
            if (widthBox.SelectedItem is int)
            {
                style.width = (int)widthBox.SelectedItem;
                RaiseValueChanged();
            }
        }

        private void RaiseValueChanged()
        {
            if (ValueChanged != null)
            {
                ValueChanged(this, EventArgs.Empty);
            }
        }
    }
}
