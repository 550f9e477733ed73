using System.Collections.Generic;
using System.Collections;
using System.Drawing.Drawing2D;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using System;
using com.TalnoNor.Trading.gui.element;
using com.TalnoNor.Trading.util;

namespace OrderEntry2
{
	/// <summary>
	/// The fields of DetailQuoteDesign that its designer part declared: its controls (those that no code creates
	/// are created here, as the designer did) and its state.
	/// </summary>
	partial class DetailQuoteDesign
	{
		private string guid;
		private Font itemFont;
		private int columnSpacing;
		private List<com.TalnoNor.Trading.cache.Account> accounts;
		private Trading.Orders.IInstrument instrument;
		private Core2.ChartPanelHost renderer;
		private List<DetailQuoteCell> items;
		private static StringFormat leftAlignFormat;
		private static StringFormat rightAlignFormat;
		private int leftPadding;
		private int topPadding;
		private int columnGap;
		private int textPadding;
		private int maxColumns;
		private int maxRows;
		private int cellPadding;
		private int checkBoxOffset;
		private int maxWidth;
		private Brush nameBrush;
		private Brush valueBrush;
		private object syncLock;
		private Hashtable labelWidths;
		private Hashtable valueWidths;
		private Hashtable columnWidths;
		private Dictionary<int, bool> columnVisibility;
		private Dictionary<int, bool> rowVisibility;
		private StringFormat noWrapFormat;
		private ToolStripMenuItem customizeMenuItem;
		private bool instrumentChanged;
		private bool previousValueChanged;
		private bool editModeEnabled;
		private System.ComponentModel.IContainer components;
		private bool optionsMode;
		private Color upColor;
		private Color downColor;
		private int clientLeft;
		private int clientTop;
		private int clientWidth;
		private int clientHeight;
		private int controlWidth;
		private int controlHeight;
		private int previousClientWidth;
		private int previousColumnCount;
		private Graphics graphics;
		private DetailQuote selectedItem;

		/// <summary>
		/// Which set of entries the control starts with: optionsDetailQuoteDesign the panels' default
		/// entries (the market depth's, or their options variant in options mode),
		/// optionsDetailQuoteDesignIC the compact two-column set.
		/// </summary>
		public enum DetailLayout
		{
			optionsDetailQuoteDesign,
			optionsDetailQuoteDesignIC
		}

		/// <summary>
		/// The height the control needs for its visible rows.
		/// </summary>
		public delegate void HeightChangedHandler(int height);
	}
}
