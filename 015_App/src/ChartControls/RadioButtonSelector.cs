/*
 * Shows one radio button for each ComboItem variant, in one row of equal-width buttons that fills
 * the control. Each button keeps its item's value in Tag as an int and starts checked when that
 * value equals the starting value. A click unchecks every button, stores the clicked button's Tag
 * as SelectedValue, checks it and raises SelectionChanged. SelectByValue only checks a matching
 * button; it neither changes SelectedValue nor raises the event. The row is laid out again on
 * every resize.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using Controls2;
using Infrastructure;
using Utils = com.TalnoNor.Trading.util.Utils;
using AdvancedStyle = com.TalnoNor.Trading.controls.AdvancedStyle;

namespace ChartControls
{
    [ScreenName("RadioButtonSelector")]
    public partial class RadioButtonSelector : UserControl, CellBase
    {
        public event EventHandler SelectionChanged;
        public int SelectedValue
        {
            get { return selectedValue; }
            private set { selectedValue = value; }
        }
        public string Guid
        {
            get { return guid; }
            private set { guid = value; }
        }
        public RadioButtonSelector(object[] ObjectVariants, int propValue)
        {
            Guid = GuidFactory.NewGuid();
            InitializeComponent();
            this.Font = AppContext2.Instance.GetFonts().GetDefaultFont();
            // The control fills its parent and keeps a fixed layout; the buttons are sized by
            // LayoutRadioButtons, not by AutoSize.
            this.Dock = DockStyle.Fill;
            this.AutoSize = false;
            variants = ObjectVariants;
            SelectedValue = propValue;
            CreateRadioButtons();
            LayoutRadioButtons();
        }
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            LayoutRadioButtons();
        }
        void CreateRadioButtons()
        {
            for (int i = 0; i < variants.Length; i++)
            {
                var exp = new AdvancedStyle.AdvancedRadioButton();
                exp.Name = string.Format("radioButton{0}", i + 1);
                exp.TextAlign = ContentAlignment.MiddleLeft;
                exp.CheckAlign = ContentAlignment.MiddleLeft;
                exp.AutoSize = false;
                // Each variant must be a ComboItem whose value is an int, or the casts here throw
                // InvalidCastException.
                exp.Text = ((Utils.ComboItem)variants[i]).Text;
                exp.Tag = ((Utils.ComboItem)variants[i]).value;
                exp.Checked = ((int)((Utils.ComboItem)variants[i]).value == SelectedValue);
                exp.Click += new EventHandler(exp_Click);
                // Hover events from the child buttons are passed on, so the control's own hover
                // handling also runs over its buttons.
                exp.MouseEnter += (s, e) => { OnMouseEnter(e); };
                exp.MouseLeave += (s, e) => { OnMouseLeave(e); };
                this.Controls.Add(exp);
            }
        }

        void LayoutRadioButtons()
        {
            // InitializeComponent sets Height, which can start OnResize before variants is
            // assigned, so this guard skips layout until the buttons exist.
            if (variants == null || this.Controls.Count == 0)
            {
                return;
            }

            // Integer division: 302 pixels over 4 buttons gives 75 each, at x 0, 75, 150 and 225,
            // and the 2 spare pixels stay empty.
            int width = this.Width / this.Controls.Count;
            int x = 0;

            for (int i = 0; i < this.Controls.Count; i++)
            {
                Control exp = this.Controls[i];
                exp.Location = new Point(x, 0);
                exp.Size = new Size(width, this.Height);
                x += width;
            }
        }

        public void SelectByValue(int value)
        {
            // Every child is taken as a radio button and its Tag unboxed to int. A value with no
            // match does nothing.
            foreach (AdvancedStyle.AdvancedRadioButton item in this.Controls)
            {
                if ((int)item.Tag == value)
                {
                    item.Checked = true;
                    return;
                }
            }
        }

        void exp_Click(object sender, EventArgs e)
        {
            // All buttons are unchecked first, so exactly one is left checked after the click.
            foreach (AdvancedStyle.AdvancedRadioButton item in this.Controls)
            {
                item.Checked = false;
            }
            // SelectedValue is set before the event is raised, so SelectionChanged handlers read
            // the new value.
            this.SelectedValue = (int)((AdvancedStyle.AdvancedRadioButton)sender).Tag;
            ((RadioButton)sender).Checked = true;
            SelectionChanged?.Invoke(this, EventArgs.Empty);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        
        void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            this.Height = 25;
        }
    }
}
