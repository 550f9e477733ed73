/*
 * A Panel that turns on double buffering in its constructor.
 */
namespace App.Trading.Ui
{
	using System.Windows.Forms;

	public class BufferedPanel : Panel
	{
		public BufferedPanel()
		{
			DoubleBuffered = true;
		}
	}
}
