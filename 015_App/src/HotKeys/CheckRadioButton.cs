namespace HotKeys
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// Two-option selector. Value is true exactly when trueCheckBox is checked.
    /// </summary>
    [ScreenNameAttribute("CheckRadioButton")]
    public class CheckRadioButton : UserControl, App.Shared.IIdentifiedItem
    {
        private string guid;
        private AdvancedCheckBox trueCheckBox;
        private AdvancedCheckBox falseCheckBox;
        private TableLayoutPanel layoutPanel;
        private IContainer components;

        /// <summary>
        /// EN{Control constructor}RU{Конструктор контрола}
        /// </summary>
        public CheckRadioButton()
        {
            // Created once per instance and exposed read-only through Guid.
            guid = Infrastructure.GuidFactory.NewGuid();
            InitializeComponent();
        }


        /// <summary>
        /// EN{Identifier}RU{Идентификатор}
        /// </summary>
        public string Guid
        {
            get { return guid; }
        }

        /// <summary>
        /// EN{Sets the new True value parameter}RU{Задает имя положительного значения}
        /// </summary>
        public string TrueText
        {
            set { trueCheckBox.Text = value; }
        }

        /// <summary>
        /// EN{Sets the new False value parameter}RU{Задает имя отрицательного значения}
        /// </summary>
        public string FalseText
        {
            set { falseCheckBox.Text = value; }
        }

        /// <summary>
        /// EN{Sets the new state parameter}RU{Задает новое значение параметра}
        /// </summary>
        public bool Value
        {
            // Only trueCheckBox is read; falseCheckBox's own state is never consulted.
            get { return trueCheckBox.Checked; }
            set
            {
                // Setting trueCheckBox first means handlers see the new Value. On a false set,
                // unchecking it runs OnCheckedChanged, which checks falseCheckBox.
                if (value)
                    trueCheckBox.Checked = true;
                else
                    trueCheckBox.Checked = false;


                // Raised on every set, even when the value does not change.
                if (ValueModified != null)
                    ValueModified(this, new EventArgs());

                trueCheckBox.Checked = value;
                falseCheckBox.Checked = !value;
            }
        }

        /// <summary>
        /// EN{Raised when the value is set}RU{Возникает при задании значения}
        /// </summary>
        public event EventHandler ValueModified;

        /// <summary>
        /// EN{Handling the RadioButton switch event}RU{Обработка события переключения RadioButton}
        /// </summary>
        /// <param name="sender">Кто отправил событие</param>
        /// <param name="e">Подробная информация о нажатии</param>
        private void OnCheckedChanged(object sender, EventArgs e)
        {
            // Both boxes report here. The state is derived from the box that changed and pushed through
            // Value, which raises ValueModified.
            Value = sender == falseCheckBox ? !falseCheckBox.Checked : trueCheckBox.Checked;
        }

        /// <summary>
        /// EN{Frees up any resources}RU{Освобождает ресурсы когда компонент более не требуется}
        /// </summary>
        /// <param name="disposing">true если управляемые ресурсы должны быть освобождены; иначе false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            trueCheckBox = new AdvancedCheckBox();
            falseCheckBox = new AdvancedCheckBox();
            layoutPanel = new TableLayoutPanel();
            layoutPanel.SuspendLayout();
            SuspendLayout();
            // 
            // TrueCheckBox
            // 
            trueCheckBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom
            | AnchorStyles.Left
            | AnchorStyles.Right;
            trueCheckBox.AutoSize = true;
            trueCheckBox.Checked = true;
            trueCheckBox.Cursor = Cursors.Hand;
            trueCheckBox.Location = new Point(3, 3);
            trueCheckBox.Name = "TrueCheckBox";
            trueCheckBox.Size = new Size(79, 15);
            trueCheckBox.TabIndex = 0;
            trueCheckBox.TabStop = true;
            trueCheckBox.Text = "radioButton1";
            trueCheckBox.CheckedChanged += OnCheckedChanged;
            // 
            // FalseCheckBox
            // 
            falseCheckBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom
            | AnchorStyles.Left
            | AnchorStyles.Right;
            falseCheckBox.AutoSize = true;
            falseCheckBox.Cursor = Cursors.Hand;
            falseCheckBox.Location = new Point(88, 3);
            falseCheckBox.Name = "FalseCheckBox";
            falseCheckBox.Padding = new Padding(10, 0, 0, 0);
            falseCheckBox.Size = new Size(80, 15);
            falseCheckBox.TabIndex = 1;
            falseCheckBox.Text = "radioButton2";
            falseCheckBox.CheckedChanged += OnCheckedChanged;
            // 
            // tableLayoutPanel1
            // 
            layoutPanel.ColumnCount = 2;
            layoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            layoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            layoutPanel.Controls.Add(falseCheckBox, 1, 0);
            layoutPanel.Controls.Add(trueCheckBox, 0, 0);
            layoutPanel.Dock = DockStyle.Fill;
            layoutPanel.Location = new Point(0, 0);
            layoutPanel.Name = "tableLayoutPanel1";
            layoutPanel.RowCount = 1;
            layoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            layoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
            layoutPanel.Size = new Size(171, 21);
            layoutPanel.TabIndex = 2;
            // 
            // CheckRadioButton
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.None;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            Controls.Add(layoutPanel);
            Margin = new Padding(0);
            Name = "CheckRadioButton";
            Size = new Size(171, 21);
            layoutPanel.ResumeLayout(false);
            layoutPanel.PerformLayout();
            ResumeLayout(false);
        }
    }
}
