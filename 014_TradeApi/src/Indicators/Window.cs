using System.Drawing;
using ChartWindow = App.Panels.IChartWindow;

namespace TradeApi.Indicators
{
	/// <summary>
	/// Обертка вокруг объекта класса com.TalnoNor.Charts.Window, 
	/// представляющего часть графика (невидима)
	/// </summary>
	public sealed partial class Window
	{
		/// <summary>
		/// Истина если это основное окно графика, ложь, если индикатор
		/// </summary>
		public bool IsMainWindow =>
			window.IsMainWindow;

		/// <summary>
		/// Номер окна
		/// </summary>
		public int WindowNumber =>
			window.WindowNumber;

		/// <summary>
		/// Возвращает координаты окна
		/// </summary>
		public Rectangle WindowRectangle =>
			window.WindowRectangle;

		/// <summary>
		/// Window only wraps the terminal window and reads its properties live.
		/// </summary>
		internal Window(ChartWindow window)
		{
			this.window = window;	
		}
	}
}
