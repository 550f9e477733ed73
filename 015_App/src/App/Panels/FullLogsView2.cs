using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using App.Content2;

namespace App.Panels
{
	/// <summary>
	/// The full logs panel's viewer of the selected messages: a window listing each record as its JSON line
	/// (the form the panel's JSON import reads back), one record a line.
	/// </summary>
	internal class FullLogsView2 : Form
	{
		private readonly TextBox textBox;

		private FullLogsView2(List<MessageRecord> messages)
		{
			Text = "Messages";
			Size = new Size(800, 500);
			StartPosition = FormStartPosition.CenterParent;

			textBox = new TextBox
			{
				Multiline = true,
				ReadOnly = true,
				ScrollBars = ScrollBars.Both,
				WordWrap = false,
				Dock = DockStyle.Fill
			};
			Controls.Add(textBox);

			StringBuilder sb = new StringBuilder();
			foreach (MessageRecord message in messages)
			{
				if (message != null)
					sb.AppendLine(message.ExportToJson());
			}
			textBox.Text = sb.ToString();
		}

		public static void Show(List<MessageRecord> messages)
		{
			if (messages == null || messages.Count == 0)
				return;
			new FullLogsView2(messages).Show();
		}
	}
}
