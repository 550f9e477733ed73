/*
 * Shows a true/false choice as two side-by-side check boxes that act like radio buttons, and Value
 * reads only the true box. Both boxes report to one CheckedChanged handler, which feeds the Value
 * setter. The setter raises ValueChanged and then forces the boxes into opposite states.
 * Subscribers attach through ValueModified, which swaps the ValueChanged delegate atomically.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace AccountSelection
{
	/// <summary>
	/// Visual input that allows user to make a binary selection - true or false
	/// </summary>
	[Controls2.ScreenName("CheckRadioButton")]
	public partial class CheckRadioButton : UserControl, CellBase
	{
		public string Guid
		{
			get { return guid; }
		}

		public CheckRadioButton()
		{
			guid = GuidFactory.NewGuid();
			InitializeComponent();
		}

		public string TrueText
		{
			set { trueRadioButton.Text = value; }
		}

		public string FalseText
		{
			set { falseRadioButton.Text = value; }
		}

		public bool Value
		{
			get { return trueRadioButton.Checked; }
			set
			{
				if (value)
					trueRadioButton.Checked = true; //this will call changed calback
				else
					trueRadioButton.Checked = false; //the false button is checked by the changed calback

				//still call this callback even if value is unchanged
				//because of this, we need to call callback stuff here and bypass callback method to not create a loop
				if (ValueChanged != null)
					ValueChanged(this, new EventArgs());

				// The buttons are set again after handlers run.
				trueRadioButton.Checked = value;
				// With the line above, the boxes end as exact complements whatever the handlers
				// did, e.g. Value = false leaves true unchecked and false checked.
				falseRadioButton.Checked = !value;
			}
		}


		public event EventHandler ValueModified
		{
			add
			{
				// Lock-free add: read the delegate, combine, and store only if the field still
				// holds what was read; otherwise reread and retry.
				var comparand = this.ValueChanged;
				for (var oldComparand = comparand; ; oldComparand = comparand)
				{
					var target = (EventHandler)Delegate.Combine(oldComparand, value);
					if (System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.ValueChanged, target, oldComparand) == (object)oldComparand)
						break;
					comparand = this.ValueChanged;
				}
			}
			remove
			{
				var comparand = this.ValueChanged;
				for (var oldComparand = comparand; ; oldComparand = comparand)
				{
					var source = (EventHandler)Delegate.Remove(oldComparand, value);
					if (System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.ValueChanged, source, oldComparand) == (object)oldComparand)
						break;
					comparand = this.ValueChanged;
				}
			}
		}

		/// <summary>
		/// Both buttons route here, and the result is read from the button that changed.
		/// </summary>
		void RadioButton_CheckedChanged(object sender, EventArgs e)
		{
			// Checking the false box yields false, and unchecking it yields true. The true box
			// gives its own state. Assigning Value can change the true box again, which re-enters
			// this handler.
			Value = sender == falseRadioButton ? !falseRadioButton.Checked : trueRadioButton.Checked;
		}
		protected override void Dispose(bool disposing)
		{
			if (disposing && (this.components != null))
				this.components.Dispose();
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.trueRadioButton = new AdvancedCheckBox();
			this.falseRadioButton = new AdvancedCheckBox();
			this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
			this.tableLayoutPanel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// TrueRadioButton
			// 
			this.trueRadioButton.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom)
						| AnchorStyles.Left)
						| AnchorStyles.Right));
			this.trueRadioButton.AutoSize = true;
			this.trueRadioButton.Checked = true;
			this.trueRadioButton.Cursor = Cursors.Hand;
			this.trueRadioButton.Location = new System.Drawing.Point(3, 3);
			this.trueRadioButton.Name = "TrueCheckBox";
			this.trueRadioButton.Size = new System.Drawing.Size(79, 15);
			this.trueRadioButton.TabIndex = 0;
			this.trueRadioButton.TabStop = true;
			this.trueRadioButton.Text = "radioButton1";
			this.trueRadioButton.CheckedChanged += new System.EventHandler(this.RadioButton_CheckedChanged);
			// 
			// FalseRadioButton
			// 
			this.falseRadioButton.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom)
						| AnchorStyles.Left)
						| AnchorStyles.Right));
			this.falseRadioButton.AutoSize = true;
			this.falseRadioButton.Cursor = Cursors.Hand;
			this.falseRadioButton.Location = new System.Drawing.Point(88, 3);
			this.falseRadioButton.Name = "FalseCheckBox";
			this.falseRadioButton.Padding = new Padding(10, 0, 0, 0);
			this.falseRadioButton.Size = new System.Drawing.Size(80, 15);
			this.falseRadioButton.TabIndex = 1;
			this.falseRadioButton.Text = "radioButton2";
			this.falseRadioButton.CheckedChanged += new System.EventHandler(this.RadioButton_CheckedChanged);
			// 
			// tableLayoutPanel1
			// 
			this.tableLayoutPanel1.ColumnCount = 2;
			this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
			this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
			this.tableLayoutPanel1.Controls.Add(this.falseRadioButton, 1, 0);
			this.tableLayoutPanel1.Controls.Add(this.trueRadioButton, 0, 0);
			this.tableLayoutPanel1.Dock = DockStyle.Fill;
			this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			this.tableLayoutPanel1.RowCount = 1;
			this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
			this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
			this.tableLayoutPanel1.Size = new System.Drawing.Size(171, 21);
			this.tableLayoutPanel1.TabIndex = 2;
			// 
			// CheckRadioButton
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.Controls.Add(this.tableLayoutPanel1);
			this.Margin = new Padding(0);
			this.Name = "CheckRadioButton";
			this.Size = new System.Drawing.Size(171, 21);
			this.tableLayoutPanel1.ResumeLayout(false);
			this.tableLayoutPanel1.PerformLayout();
			this.ResumeLayout(false);

		}

	}
}
