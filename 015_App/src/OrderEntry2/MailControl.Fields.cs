using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using com.TalnoNor.Trading.controls.AdvancedStyle;

namespace OrderEntry2
{
	/// <summary>
	/// The fields of MailControl that its designer part declared: the controls its InitializeComponent creates.
	/// </summary>
	partial class MailControl
	{
		private IContainer components;
		private Panel contentPanel;
		private Panel inputPanel;
		private Panel buttonsPanel;
		private AdvancedLabel addressLabel;
		private AdvancedLabel copyToLabel;
		private AdvancedLabel subjectLabel;
		private AdvancedTextBox addressTextBox;
		private AdvancedTextBox copyToTextBox;
		private AdvancedTextBox subjectTextBox;
		private AdvancedTextBox richTextBox;
		private AdvancedButton sendButton;
		private AdvancedButton cancelButton;
	}

	/// <summary>
	/// The state of ValueBar: the range and value it was built with, the texts it shows and the brushes
	/// ThemeChanged builds.
	/// </summary>
	partial class ValueBar
	{
		private double minValue;
		private double maxValue;
		private double currentValue;
		private double? ratioValue;
		private string customText;
		private string zeroText;
		private string caption;
		private int mode;
		private Font textFont;
		private SolidBrush backBrush;
		private SolidBrush barBrush;
		private SolidBrush textBrush;
		private Pen borderPen;
	}
}
