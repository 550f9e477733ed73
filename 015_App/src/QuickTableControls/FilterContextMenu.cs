using System.Drawing;
using System.Windows.Forms;

namespace QuickTableControls
{
    /// <summary>
    /// The drop-down a column header opens to filter the column: value items with check marks,
    /// or two bound boxes (LabeledTextBoxItem). With CloseOnClick off, ticking an item leaves it
    /// open.
    /// </summary>
    public class FilterContextMenu : ContextMenuStrip
    {
        public FilterContextMenu()
        {
            CloseOnClick = true;
            ShowCheckMargin = true;
            ShowImageMargin = false;
        }

        /// <summary>A click on an item closes the menu.</summary>
        public bool CloseOnClick { get; set; }

        protected override void OnClosing(ToolStripDropDownClosingEventArgs e)
        {
            if (!CloseOnClick && e.CloseReason == ToolStripDropDownCloseReason.ItemClicked)
                e.Cancel = true;
            base.OnClosing(e);
        }
    }

    /// <summary>
    /// A label and a text box side by side (a bound of the comparison filter). Text is the text
    /// box's text; TextChanged follows it.
    /// </summary>
    public class LabeledTextBox : UserControl
    {
        private readonly Label label;
        private readonly TextBox textBox;

        public LabeledTextBox(string labelText)
        {
            label = new Label();
            label.AutoSize = false;
            label.Text = labelText;
            label.TextAlign = ContentAlignment.MiddleLeft;
            label.Dock = DockStyle.Left;
            label.Width = 40;

            textBox = new TextBox();
            textBox.Dock = DockStyle.Fill;
            textBox.TextChanged += (s, e) => OnTextChanged(e);

            Controls.Add(textBox);
            Controls.Add(label);
            Size = new Size(160, 25);
        }

        public string LabelText
        {
            get { return label.Text; }
            set { label.Text = value; }
        }

        public TextBox TextBox
        {
            get { return textBox; }
        }

        public override string Text
        {
            get { return textBox.Text; }
            set { textBox.Text = value; }
        }

        public void SetLabelSize(Size size)
        {
            label.Size = size;
        }

        public void SetTextBoxSize(Size size)
        {
            textBox.Size = size;
        }
    }

    /// <summary>
    /// A LabeledTextBox as a menu item: the value typed is GetValue()/Text, the label is Label.
    /// </summary>
    public class LabeledTextBoxItem : ToolStripControlHost
    {
        public LabeledTextBoxItem(string labelText)
            : base(new LabeledTextBox(labelText))
        {
            Label = labelText;
        }

        /// <summary>The text in front of the box (less, more, before, after).</summary>
        public string Label { get; private set; }

        public LabeledTextBox GetLabeledTextBox()
        {
            return (LabeledTextBox)Control;
        }

        public string GetValue()
        {
            return GetLabeledTextBox().Text;
        }

        public void SetValue(string value)
        {
            GetLabeledTextBox().Text = value ?? string.Empty;
        }

        public void SelectAll()
        {
            GetLabeledTextBox().TextBox.SelectAll();
        }

        public new void Focus()
        {
            GetLabeledTextBox().TextBox.Focus();
        }

        public new bool Focused
        {
            get { return GetLabeledTextBox().TextBox.Focused; }
        }

        public void AddKeyDownHandler(KeyEventHandler handler)
        {
            GetLabeledTextBox().TextBox.KeyDown += handler;
        }
    }
}
