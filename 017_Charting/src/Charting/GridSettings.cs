/*
 * Holds the grid and price-scale drawing settings for a chart. Each colour, width or style field
 * has a public pen or brush that its property setter keeps in step, so renderers can draw with
 * those objects directly. ThemeChanged reloads the axis, background, text and grid colours from
 * the active theme through the setters, leaving width, style and font unchanged. Properties and
 * callBack are empty virtual members.
 */
using System.Collections;
using System.Drawing;
using com.TalnoNor.Trading.util;

namespace Charting
{

	#region class GridSettings

	public class GridSettings : ChartStyles.ChildTool
	{
		#region declaration

		private int _gridWidth;
		private Color _gridColor;
		public Pen gridPen;
		private int _gridLineStyle;
		public bool showGrid;
		private Color _axisColor;
		public Pen axisPen;
		private Color _backColor;
		public SolidBrush backBrush;
		private Color _textColor;
		public SolidBrush textBrush;
		public Font font;

		#endregion

		#region ctor
		public GridSettings()
		{
			_gridWidth = 1;
			_gridColor = ThemeManager.Instance.ActiveTheme.Colors.Chart_GridPriceColor;
			// The pen starts with style 1, but GridLineStyle = 3 at the end of the constructor
			// restyles it.
			gridPen = Utils.ApplyLineStyle(new Pen(ThemeManager.Instance.ActiveTheme.Colors.Chart_GridPriceColor), 1);
			showGrid = true;
			_axisColor = Color.DimGray;
			axisPen = new Pen(Color.DimGray);
			_backColor = Color.White;
			backBrush = new SolidBrush(Color.White);
			_textColor = Color.Black;
			textBrush = new SolidBrush(Color.Black);
			font = new Font(AppHost.AppContext2.GetInstance().FontList.GetDefaultFont(), FontStyle.Regular);
			GridLineStyle = 3;
		}
		#endregion

		#region public properties

		public Color GridColor
		{
			get
			{  return _gridColor ;
			}
			set
			{
				_gridColor = value;
				// Updates the existing gridPen in place, so holders of the pen see the new colour.
				gridPen.Color = value;
			}
		}

		public int GridWidth
		{
			get
			{ return _gridWidth ;}
			set
			{
				_gridWidth = value;
				gridPen.Width = (float)_gridWidth;
			}
		}

		/// <summary>
		/// Restyles gridPen through Utils.ApplyLineStyle and keeps the pen that call returns.
		/// </summary>
		public int GridLineStyle
		{
			get
			{ return _gridLineStyle ;}
			set
			{
				_gridLineStyle = value;
				gridPen = Utils.ApplyLineStyle(gridPen, _gridLineStyle);
			}
		}

		public Color PriceScaleAxisColor
		{
			get
			{  return _axisColor ;
			}
			set
			{
				_axisColor = value;
				axisPen.Color = value;
			}
		}

		public Color PriceScaleBackColor
		{
			get
			{  return _backColor ;
			}
			set
			{
				_backColor = value;
				backBrush.Color = value;
			}
		}

		public Color PriceScaleTextColor
		{
			get
			{  return _textColor ;
			}
			set
			{
				_textColor = value;
				textBrush.Color = value;
			}
		}

		#endregion

		#region public functions

		public virtual void ThemeChanged()
		{
			PriceScaleAxisColor = ThemeManager.Instance.ActiveTheme.Colors.Chart_PriceScaleAxisColor;
			PriceScaleBackColor = ThemeManager.Instance.ActiveTheme.Colors.Chart_PriceScaleBackColor;
			PriceScaleTextColor = ThemeManager.Instance.ActiveTheme.Colors.Chart_PriceScaleTextColor;
			GridColor = ThemeManager.Instance.ActiveTheme.Colors.Chart_GridPriceColor;
		}

		public virtual ArrayList Properties
		{
			get
			{
				// Returns a new empty list on every call.
				return new ArrayList();
			}
		}

		public virtual void callBack(ArrayList properties)
		{
		}

		#endregion
	}

	#endregion

}
