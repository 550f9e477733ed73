using System;
using System.Drawing;
using System.Windows.Forms;
using com.TalnoNor.Trading.controls.AdvancedStyle;

namespace App.Binding
{
    /// <summary>
    /// The settings form's editor of an order a field holds (field type 172: the order an alert places): a button that
    /// opens the order's entry (ActionClicked) and the description of the order beside it.
    /// </summary>
    public class ActionButtonEditor : UserControl
    {
        private readonly AdvancedButton button;
        private readonly Label description;

        public event EventHandler ActionClicked;

        public ActionButtonEditor()
        {
            Height = 27;
            button = new AdvancedButton();
            button.Size = new Size(110, 25);
            button.Location = new Point(0, 1);
            button.Click += OnButtonClick;
            description = new Label();
            description.AutoSize = false;
            description.AutoEllipsis = true;
            description.TextAlign = ContentAlignment.MiddleLeft;
            description.Location = new Point(button.Right + 6, 1);
            description.Size = new Size(Math.Max(0, Width - button.Right - 6), 25);
            description.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            Controls.Add(button);
            Controls.Add(description);
        }

        public AdvancedButton Button
        {
            get { return button; }
        }

        public void SetDescription(string text)
        {
            description.Text = text ?? string.Empty;
        }

        private void OnButtonClick(object sender, EventArgs e)
        {
            if (ActionClicked != null)
            {
                ActionClicked(this, e);
            }
        }
    }
}
