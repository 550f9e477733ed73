/*
 * Holds one column of a QuickTable2: its colors, alignments, header, visibility, totals settings
 * and an optional custom column script. It exposes these to a dynamic property editor through
 * Properties and callBack, and to XML through AddCustomXmlSettings and ApplyCustomXmlSettings. All
 * columns share one static filter menu: ShowFilterMenu rebuilds it for one column, stores that
 * column in its Tag, and fills it either with checkable unique values or with two text boxes whose
 * texts become less-than and greater-than conditions. Checking a value sends the filter to the
 * owner table at once, while text box edits are sent when the menu closes, guarded by shared
 * static flags. The column owns its brushes, font and script runner, and Dispose releases them.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Xml;
using System.Collections;
using System.Collections.Generic;

using com.TalnoNor.Trading.gui.element;
using com.TalnoNor.Trading.util;
using com.TalnoNor.Trading.controls.element;

using Runtime.Shared;
using Runtime.Script;
using Localization;
using Grid;
using Calendar;
using Alerts;
using HotKeys;
using OrderEntry;
using AppSettings;
using Orders2;
using ScriptEngine;
using CustomMenus;

namespace QuickTables
{
	/// <summary>
	/// Colomn in standard QuickTable
	/// </summary>
	public partial class TableColumn : IThemeable, IDisposable
	{
		public Color upBackColor
		{
			get
			{
				return _upBackColor;
			}
			set
			{
				// An empty color or one whose ARGB value is 0 is stored as Color.Empty, so later
				// code only has to compare against Color.Empty.
				if (value.IsEmpty || value.ToArgb() == 0)
				{
					_upBackColor = Color.Empty;
					return;
				}
				_upBackColor = value;
			} 
		}
		
		public Color upForeColor
		{
			get
			{
				return _upForeColor;
			}
			set
			{
				// Stored exactly as given; unlike the back colors, the fore colors are not
				// normalized.
				_upForeColor = value;
			} 
		}

		public Color downBackColor
		{
			get
			{
				return _downBackColor;
			}
			set
			{
				if (value.IsEmpty || value.ToArgb() == 0)
				{
					_downBackColor = Color.Empty;
					return;
				}
				_downBackColor = value;
			}
		}

		public Color downForeColor
		{
			get
			{
				return _downForeColor;
			}
			set
			{
				_downForeColor = value;
			}
		}

		public Color backColor
		{
			get
			{
				return _backColor;
			}
			set
			{
				_backColor = value;
				// The old brush is disposed before it is replaced, so assigning a color many times
				// does not pile up GDI brushes.
				_backBrush?.Dispose();
				// After any assignment _backBrush is null exactly when the color is Color.Empty; a
				// transparent color that is not Empty still gets a brush, because this is a plain
				// equality test.
				if (value == Color.Empty)
				{
					_backBrush = null;
					return;
				}

				_backBrush = new SolidBrush(value);
			}
		}

		public Color foreColor
		{
			get
			{
				return _foreColor;
			}
			set
			{
				_foreColor = value;
				// Same brush handling as backColor: dispose the old brush, then keep no brush for
				// Color.Empty and a new SolidBrush for any other color.
				_foreBrush?.Dispose();
				if (value == Color.Empty)
				{
					_foreBrush = null;
					return;
				}

				_foreBrush = new SolidBrush(value);
			}
		}
		
		public DataGridViewContentAlignment headerAlignment
		{
			get
			{
				return _headerAlignment;
			}
			set
			{
				_headerAlignment = value;
				// Keeps the cached StringAlignment in step with the content alignment each time
				// this setter runs.
				_headerStringAlignment = AlignmentUtils.ContentAlignmentToStringAlignment(value);
			}
		}

		public DataGridViewContentAlignment cellAlignment
		{
			get
			{
				return _cellAlignment;
			}
			set
			{
				_cellAlignment = value;
				// Same caching as headerAlignment, for the alignment of cell text.
				_cellStringAlignment = AlignmentUtils.ContentAlignmentToStringAlignment(value);
			}
		}

		public int DisplayIndex
		{
			get
			{
				return _displayIndex;
			}
			set
			{
				_displayIndex = value;
			}
		}

		public string HeaderText
		{
			get
			{
				return _headerText;
			}
			set
			{
				_headerText = value;
			}
		}

		public bool VisibilityCanBeChanged
		{
			get
			{
				return _visibilityCanBeChanged;
			}
			set
			{
				_visibilityCanBeChanged = value;
			}
		}

		public bool Visible
		{
			get
			{
				return this._visible;
			}
			set
			{
				
				// The owner is notified only on a real change, so assigning the current value
				// again costs nothing.
				if (_visible != value)
				{
					_visible = value;
					// The owner is told only when the column is attached and its index resolves; a
					// column that is not in the owner's tableColumns gives -1 and is skipped.
					if (_ownerTable != null && columnIndex >= 0)
					{
						QuickTable2 parentQuickTable = _ownerTable;

						parentQuickTable.CallColumnVisibleChanged(columnIndex);
						// When the column becomes visible, the owner's MonitoringNewColumns is
						// also asked to lock the width at this column's index.
						if (value)
						{
							parentQuickTable.MonitoringNewColumns.LockColumnsWidth(columnIndex);
						}
					}
				}
			}
		}

		public QuickTable2 ownerTable
		{
			get
			{
				return _ownerTable;
			}
		}

		public TableColumn(QuickTable2 table)
		{
			_upBackColor = _downBackColor = Color.Empty;

			_enableAfterFiltrationRows = true;

			_backColor = Color.Empty;
			_foreColor = Color.Empty;

			// The constructor writes the field directly, so _cellStringAlignment is not derived
			// here the way the cellAlignment setter derives it.
			_cellAlignment = DataGridViewContentAlignment.MiddleCenter;

			// A display index of -1 and a width of 100 are the starting defaults.
			_displayIndex = -1;
			_columnWidth = 100;

			_headerText = "";

			_columnKey = "";
			
			_visibilityCanBeChanged = true;

			_cellVisibleRectangle = Rectangle.Empty;

			_visible = true;
			// -1 means the index has not been looked up yet; the columnIndex getter resolves it
			// lazily.
			_columnIndex = -1;
			_scrollButtonAdded = true;

			_quotesKeyList = new Dictionary<string, int>();
			
			// Both per-key value dictionaries start empty and are not shared with other columns.
			_cellPrimaryValues = new Dictionary<string, double>();
			_cellSecondValues = new Dictionary<string, double>();
			_totalShowingAllowed = true;
			_prefix = "";
			_formulaPrecision = 2;
			
			_ownerTable = table;

		}
		
		#region Фильтрация колонки

		/// <summary>
		/// These fields are static because one menu instance serves every column.
		/// inMousechangeFilterValues records that the user edited something since the menu opened,
		/// and changedFilterExpression is cleared while an invalid entry is being reset, so that
		/// the close this causes does not apply a filter.
		/// </summary>
		private static bool inMousechangeFilterValues = false;
		private static bool changedFilterExpression = true;
		private static ContextMenuStripEx filterMenu;
		private static TextBox_Filter filterMenuLessBox = null;
		private static TextBox_Filter filterMenuMoreBox = null;

		static TableColumn()
		{
			// Runs once per process, so the Opened and Closed handlers are attached once and stay
			// for every later ShowFilterMenu call.
			filterMenu = new ContextMenuStripEx();
			filterMenu.AutoCloseEnabled = false;
			filterMenu.Closed += filterMenu_Closed;
			filterMenu.Opened += filterMenu_Opened;
		}

		static void filterMenu_Opened(object sender, EventArgs e)
		{
			// Items are passed through the right-to-left adjustment every time the menu opens,
			// because ShowFilterMenu recreates them on each show.
			AccountToolStrip.RTLRectifySubItems(((ToolStrip)filterMenu).Items);

			var column = filterMenu.Tag as TableColumn;
			// In a numeric filter, focus goes to the greater-than box if it already holds a value
			// and to the less-than box otherwise.
			if (column != null && column._currentFilterType == ColumnAlignment.Numeric)
			{
				if (filterMenuMoreBox != null && !string.IsNullOrEmpty(filterMenuMoreBox.Text))
				{
					filterMenuMoreBox.Focus();
				}
				else if (filterMenuLessBox != null)
				{
					filterMenuLessBox.Focus();
				}
			}
			// The flag is reset on open, so only edits made after the menu appears count as
			// changes when it closes.
			inMousechangeFilterValues = false;
		}

		static void filterMenu_Closed(object sender, ToolStripDropDownClosedEventArgs e)
		{
			Close_filterMenu();
		}

		static void Close_filterMenu()
		{
			var filterColumn = filterMenu.Tag as TableColumn;

			// A filter is applied on close only when the menu belongs to a column, no
			// invalid-entry reset is running, the column still has an owner, and the user changed
			// something.
			if (filterColumn != null && changedFilterExpression && filterColumn._ownerTable != null && inMousechangeFilterValues)
			{
				// Value-list filters are skipped because each check is already sent when it
				// happens; with this guard the last argument passed is always false.
				if (filterColumn._currentFilterType != ColumnAlignment.Undefined)
					filterColumn._ownerTable.textBoxColumn_FilterUpdated(filterColumn.columnIndex, filterColumn.CurrentFilterExpression(), filterColumn._currentFilterType == ColumnAlignment.Undefined);
			}

			// The Tag is cleared so later handler calls cannot act on a column whose menu has
			// already closed.
			filterMenu.Tag = null;
		}

		private List<IFilterAtom> CurrentFilterExpression()
		{
			List<IFilterAtom> list_svj = new List<IFilterAtom>();

			// The result depends on the static text boxes and items that ShowFilterMenu built for
			// this same filter type, so it must run after that method has filled the menu.
			ColumnAlignment cft = _currentFilterType;

			switch (cft)
			{
				case ColumnAlignment.Undefined:
					bool Checked;
					// коллекция выбранных квиком уникальных значений
					for (int i = 0; i < filterMenu.Items.Count; i++)
					{
						// ShowFilterMenu puts the separator right after the value items, so
						// stopping here skips the separator and the Clear item.
						if (filterMenu.Items[i] is ToolStripSeparator)
							break;

						Checked = ((ToolStripMenuItem)filterMenu.Items[i]).Checked;

						if (Checked)
							list_svj.Add(new ColumnCondition(_ownerTable.tableColumns.IndexOf(this), FilterOperationType.EQ, filterMenu.Items[i].Tag.ToString()));
					}
					break;


				case ColumnAlignment.Numeric:
					// если ввод в поле до, не пустой
					if (!string.IsNullOrEmpty(filterMenuLessBox.Text))
					{
						// The "less" box becomes an LT condition and the "more" box a GT
						// condition; for example, "10" and "2" give LT 10 and GT 2, and an empty
						// box adds nothing.
						list_svj.Add(new ColumnCondition(columnIndex, FilterOperationType.LT, filterMenuLessBox.Text));
					}
					// если ввод в поле после, не пустой
					if (!string.IsNullOrEmpty(filterMenuMoreBox.Text))
					{
						list_svj.Add(new ColumnCondition(columnIndex, FilterOperationType.GT, filterMenuMoreBox.Text));
					}
					break;

				// для текстовых колонок
				case ColumnAlignment.Text:
					// если ввод в поле до, не пустой
					if (!string.IsNullOrEmpty(filterMenuLessBox.Text))
					{
						list_svj.Add(new ColumnCondition(columnIndex, FilterOperationType.LT, filterMenuLessBox.Text));
					}
					// если ввод в поле после, не пустой
					if (!string.IsNullOrEmpty(filterMenuMoreBox.Text))
					{
						list_svj.Add(new ColumnCondition(columnIndex, FilterOperationType.GT, filterMenuMoreBox.Text));
					}
					break;
				default:
					// A filter type with no case here yields no expression at all.
					return null;
			}

			// null, rather than an empty list, is returned when nothing is selected;
			// filterMenuItem_CheckedChanged_ByDirect also passes null to clear a filter.
			if (list_svj.Count > 0)
				return list_svj;

			return null;
		}

		/// <summary>
		/// Вызов окна фильтрации
		/// </summary>
		public void ShowFilterMenu()
		{
			// The menu opens at the current mouse position.
			ShowFilterMenu(Cursor.Position, this);
		}
		/// <summary>
		/// Показать меню фильтрации
		/// </summary>
		/// <param name="position"></param>
		/// <param name="column"></param>
		public static void ShowFilterMenu(Point position, TableColumn column)
		{
			// Any exception while the menu is being built ends the call quietly, and the menu is
			// not shown.
			try
			{
				if (column == null)
					return;

				// The Tag is set first because every static menu handler finds the active column
				// through it.
				filterMenu.Tag = column;
				// The items are copied out, removed, and then disposed, so the controls of the
				// previous column's menu are released before new ones are created.
				ToolStripItem[] oldItems = new ToolStripItem[filterMenu.Items.Count];
				filterMenu.Items.CopyTo(oldItems, 0);
				filterMenu.Items.Clear();
				foreach (ToolStripItem oldItem in oldItems)
					oldItem.Dispose();

				ToolStripMenuItem menuItem;

				Hashtable hashtable;

				List<string> strings_svj;

				ArrayList arrayList;

				string menuText;

				Hashtable valueS;

				switch (column._currentFilterType)
				{
					case ColumnAlignment.Undefined:
						// The owner supplies a hashtable whose keys are the column's values and
						// whose entries mark what is currently checked. The keys are turned into
						// strings and sorted with the default string comparer.
						hashtable = column._ownerTable.textBoxColumn_ValuesNeeded(column._ownerTable.tableColumns.IndexOf(column), false);

						strings_svj = new List<string>();

						arrayList = new ArrayList(hashtable.Keys);

						for (int i = 0; i < arrayList.Count; i++)
						{
							strings_svj.Add(arrayList[i].ToString());
						}

						strings_svj.Sort();

						for (int i = 0; i < strings_svj.Count; i++)
						{
							// The number of value items is limited by
							// _filterByKeysMenuItemsMaxCount, so a column with many distinct
							// values does not produce a huge menu.
							if (i > column._filterByKeysMenuItemsMaxCount)
								break;

							menuText = strings_svj[i];

							// Only the displayed text is shortened: a 60-character value shows its
							// first 50 characters followed by "...", while the Tag keeps all 60.
							if (menuText.Length > 50)
							{
								menuText = menuText.Substring(0, 50) + @"...";
							}

							// An empty value or a single space would give an invisible item, so a
							// localized placeholder is shown instead.
							if (string.IsNullOrEmpty(menuText) || menuText == @" ")
							{
								menuText = Localizer.GetValue("QuickTable.filterMenu.EmptyItem");
							}

							menuItem = new ToolStripMenuItem(menuText);
							menuItem.Tag = strings_svj[i];
							menuItem.CheckOnClick = true;

							// An item starts checked only when its hashtable entry is the boolean
							// true; any other entry leaves it unchecked.
							if (hashtable[strings_svj[i]] is bool && (bool)hashtable[strings_svj[i]] == true)
							{
								menuItem.Checked = true;
							}

							filterMenu.Items.Add(menuItem);
							// The handler is attached after Checked has been set, so restoring the
							// initial state does not send a filter update.
							menuItem.CheckedChanged += filterMenuItem_CheckedChanged;
						}

						// This separator marks the end of the value items for
						// CurrentFilterExpression and filterMenuItemClear_Click.
						filterMenu.Items.Add(new ToolStripSeparator());

						menuItem = new ToolStripMenuItem(Localizer.GetValue("panel.filterMenu.Clear"), null, filterMenuItemClear_Click);
						filterMenu.Items.Add(menuItem);
						break;
					case ColumnAlignment.Numeric:
						// The layout is fixed: item 0 is the disabled "less" label, item 1 its
						// box, item 2 the "more" label and item 3 its box.
						// TextBoxColumn_TextChanged recolors items 0 and 2 by index, so this order
						// must be kept.
						menuItem = new ToolStripMenuItem();
						menuItem.Text = Localizer.GetValue("panel.filterMenu.less");
						menuItem.Enabled = false;
						filterMenu.Items.Add(menuItem);
						filterMenuLessBox = new TextBox_Filter("less");
						filterMenuLessBox.GetTextBox().MinimumSize = new Size(100, 21);
						filterMenuLessBox.GetTextBox().MaximumSize = new Size(100, 21);
						filterMenuLessBox.AddKeyUpHandler(new KeyEventHandler(textBoxColumn_KeyUp));
						filterMenu.Items.Add(filterMenuLessBox);


						menuItem = new ToolStripMenuItem();
						menuItem.Text = Localizer.GetValue("panel.filterMenu.more");
						menuItem.Enabled = false;
						filterMenu.Items.Add(menuItem);
						filterMenuMoreBox = new TextBox_Filter("more");
						filterMenuMoreBox.GetTextBox().MinimumSize = new Size(100, 21);
						filterMenuMoreBox.GetTextBox().MaximumSize = new Size(100, 21);
						filterMenuMoreBox.AddKeyUpHandler(new KeyEventHandler(textBoxColumn_KeyUp));
						filterMenu.Items.Add(filterMenuMoreBox);

						// The owner's current LT and GT values are loaded into the boxes so that
						// an existing filter can be edited.
						valueS = column._ownerTable.textBoxColumn_ValuesNeeded(column.columnIndex, true);

						// из приватных полей коллеции фильтра, выгружаем значения "Менее <" и "Более >" в поля
						if (valueS.ContainsKey(FilterOperationType.LT))
							filterMenuLessBox.Text = valueS[FilterOperationType.LT].ToString();
						if (valueS.ContainsKey(FilterOperationType.GT))
							filterMenuMoreBox.Text = valueS[FilterOperationType.GT].ToString();


						// TextChanged is attached only after the stored values have been restored,
						// so restoring them neither triggers numeric validation nor counts as a
						// user change.
						filterMenuMoreBox.TextChanged += new EventHandler(TextBoxColumn_TextChanged);
						filterMenuLessBox.TextChanged += new EventHandler(TextBoxColumn_TextChanged);
						break;

					// для текстовых колонок фильтрация выполняется следующим образом.
					case ColumnAlignment.Text:
						// Text columns use the same four-item layout, but no TextChanged handler
						// is attached. Any text is accepted, the labels stay gray, and edits are
						// counted only through textBoxColumn_KeyUp.
						menuItem = new ToolStripMenuItem(Localizer.GetValue("panel.filterMenu.before"));
						menuItem.ForeColor = Color.Gray;
						menuItem.Enabled = false;
						filterMenu.Items.Add(menuItem);
						filterMenuLessBox = new TextBox_Filter("less");
						filterMenuLessBox.AddKeyUpHandler(new KeyEventHandler(textBoxColumn_KeyUp));
						filterMenuLessBox.GetTextBox().MinimumSize = new Size(100, 21);
						filterMenuLessBox.GetTextBox().MaximumSize = new Size(100, 21);
						filterMenu.Items.Add(filterMenuLessBox);


						menuItem = new ToolStripMenuItem(Localizer.GetValue("panel.filterMenu.after"));
						menuItem.ForeColor = Color.Gray;
						menuItem.Enabled = false;
						filterMenu.Items.Add(menuItem);
						filterMenuMoreBox = new TextBox_Filter("more");
						filterMenuMoreBox.GetTextBox().MinimumSize = new Size(100, 21);
						filterMenuMoreBox.GetTextBox().MaximumSize = new Size(100, 21);
						filterMenuMoreBox.AddKeyUpHandler(new KeyEventHandler(textBoxColumn_KeyUp));
						filterMenu.Items.Add(filterMenuMoreBox);

						valueS = column._ownerTable.textBoxColumn_ValuesNeeded(column.columnIndex, true);

						// из приватных полей коллеции фильтра, выгружаем значения "Менее <" и "Более >" в поля
						if (valueS.ContainsKey(FilterOperationType.LT))
							filterMenuLessBox.Text = valueS[FilterOperationType.LT].ToString();
						if (valueS.ContainsKey(FilterOperationType.GT))
							filterMenuMoreBox.Text = valueS[FilterOperationType.GT].ToString();
						break;
				}

				((ToolStrip)filterMenu).Renderer = ButtonImages.GetMenuRenderer();
				((ToolStripDropDown)filterMenu).Show(position);
			}
			catch (Exception)
			{
				return;
			}
		}
		/// <summary>
		/// This handler is attached only in numeric menus.
		/// </summary>
		static void TextBoxColumn_TextChanged(object sender, EventArgs e)
		{
			TextBox_Filter txt = sender as TextBox_Filter;

			if (txt != null)
			{
				double result;
				// если текст не числа
				if (!string.IsNullOrEmpty(txt.Text) && !double.TryParse(txt.Text, out result) && txt.Text != "-")
				{
					// The menu's current corner is remembered so that the rebuilt menu reappears
					// in the same place; if the menu is hidden, the cursor position is used.
					Point pointMenu = filterMenu != null && filterMenu.Visible ? new Point(((Control)filterMenu).Left, ((Control)filterMenu).Top) : Cursor.Position;
					// Clearing this flag keeps the close caused by the message box from applying a
					// half-typed filter. It is set again after the rebuild.
					changedFilterExpression = false;
					AdvancedMessageBox.ShowWithOptions(Localizer.GetValue("table.QuickTableColumn.filter.NumericNeeded"), Localizer.GetValue("table.QuickTableColumn.filter.ErrorMessageBoxHeader"), MessageBoxButtons.OK, AdvancedMessageBoxIcon.Asterisk, true, null, null, true);
					txt.Text = string.Empty;
					// потороно вызваём метод создания меню. для сброса параметров меню
					ShowFilterMenu(pointMenu, ((Control)filterMenu).Tag as TableColumn);
					changedFilterExpression = true;
					return;
				}
				// Any accepted edit marks the filter as changed, so closing the menu will apply
				// it.
				inMousechangeFilterValues = true;

			if (txt.Name == "less")
			{
				// если оно пустое
				if (string.IsNullOrEmpty(txt.Text))
				{
					// The label turns blue while its box holds a value and gray when the box is
					// empty, which relies on the item layout built in ShowFilterMenu.
					filterMenu.Items[0].ForeColor = Color.Gray;
				}
				else
				{
					filterMenu.Items[0].ForeColor = Color.MediumBlue;
				}
			}

			if (txt.Name == "more")
			{
				if (string.IsNullOrEmpty(txt.Text))
				{
					filterMenu.Items[2].ForeColor = Color.Gray;
				}
				else
				{
					filterMenu.Items[2].ForeColor = Color.MediumBlue;
				}
			}
			}
		}
		static void textBoxColumn_KeyUp(object sender, KeyEventArgs e)
		{
			// Enter closes the menu, and the Closed handler then applies the box values through
			// Close_filterMenu.
			if (e.KeyCode == Keys.Return)
			{
				// при нажатии ентер в окне фильтра 
				// нужно закрывать меню
				filterMenu.Close();
			}
			else if (e.KeyCode == Keys.Down || e.KeyCode == Keys.Up)
			{
				// Up and Down both switch focus to the other box and select its text, so a new
				// value replaces the old one.
				if (filterMenuMoreBox.Focused)
				{
					filterMenuLessBox.Focus();
					filterMenuLessBox.SelectAll();
				}
				else
				{
					filterMenuMoreBox.Focus();
					filterMenuMoreBox.SelectAll();
				}
			}
			else
			{
				// Any other key marks the values as changed; for text columns this is the only
				// place where an edit gets marked.
				inMousechangeFilterValues = true;
			}
		}
		static void filterMenuItemClear_Click(object sender, System.EventArgs e)
		{
			// Each uncheck raises CheckedChanged, so an update is sent for every item that was
			// checked; after the loop a final call sends the cleared filter.
			for (int i = 0; i < filterMenu.Items.Count; i++)
			{
				if (filterMenu.Items[i] is ToolStripSeparator)
					break;

				((ToolStripMenuItem)filterMenu.Items[i]).Checked = false;
			}

			// The isClear argument makes the owner receive null, which removes the filter
			// completely whatever items remain.
			filterMenuItem_CheckedChanged_ByDirect(filterMenu.Tag as TableColumn, true);
		}

		static void filterMenuItem_CheckedChanged(object sender, System.EventArgs e)
		{
			filterMenuItem_CheckedChanged_ByDirect(filterMenu.Tag as TableColumn, false);
		}

		private static void filterMenuItem_CheckedChanged_ByDirect(TableColumn column, bool isClear)
		{
			// The index comes from IndexOf rather than from the cached columnIndex; without an
			// owner, nothing is sent.
			if (column != null && column._ownerTable != null)
				column._ownerTable.textBoxColumn_FilterUpdated(column._ownerTable.tableColumns.IndexOf(column), isClear ? null : column.CurrentFilterExpression(), false);

			// Marks the filter as changed whether or not an update could be sent.
			inMousechangeFilterValues = true;
		}

		#endregion

		public int columnIndex
		{
			get
			{
				// Once resolved, the cached index is returned until ResetColumnIndex is called, so
				// it has to be reset whenever the owner's tableColumns list is reordered or
				// changed.
				if (_columnIndex != -1)
					return _columnIndex;

				// Without an owner the result is -1 and nothing is cached.
				if (_ownerTable == null)
					return -1;

				// If the column is not in the list, IndexOf stores -1 here, which leaves the value
				// unresolved and makes the next call look it up again.
				_columnIndex = _ownerTable.tableColumns.IndexOf(this);

				return _columnIndex;
			}
		}
		public void ResetColumnIndex()
		{
			_columnIndex = -1;

		}

		/// <summary>
		/// Устанавливать, если колонка скрыта принудительно пользователем
		/// </summary>
		public bool Hidden
		{
			get
			{
				return _hidden;
			}
			set
			{
				_hidden = value;
			}
		}

		public bool AutoGenerated
		{
			get
			{
				return _autoGenerated;
			}
			set
			{
				_autoGenerated = value;
			}

		}

		/// <summary>
		/// Тип раскраски колонки
		/// </summary>
		public ColouringModes colouringMode
		{
			get
			{
				return _colouringMode;
			}
			set
			{
				_colouringMode = value;
			}

		}

		public ColumnDisplayMode totalType
		{
			get
			{
				return _totalType;
			}
			set
			{
				_totalType = value;
			}
		}

		public string totalText
		{
			get
			{
				return _totalText;
			}
			set
			{
				_totalText = value;
			}
		}

		/// <summary>
		///  текст префикса для полей qtb_Value1, qtb_Value2
		/// </summary>
		public string prefix
		{
			get
			{
				return _prefix;
			}
			set
			{
				_prefix = value;
			}

		}

		public int formulaPrecision
		{
			get
			{
				return _formulaPrecision;
			}
			set
			{
				_formulaPrecision = value;
			}
		}

		public bool hasCustomProperties
		{
			// Any column mode other than Default counts as having custom properties, which adds
			// the script picker in Properties and lets callBack accept a script.
			get { return _columnMode != ColumnMode.Default; }
		}

		/// <summary>
		/// Вычисление чего-либо
		/// </summary>
		public IColumnScript columnScript
		{
			get { return _columnScript; }
			set
			{
				// The previous runner is disposed before the script is replaced, so two runners
				// never exist for one column.
				if (_scriptRunner != null)
				{
			 		_scriptRunner.Dispose();
					_scriptRunner = null;
				}
					
				_columnScript = value;
				
				if (value != null)
				{
					// When the factory returns no runner, the script is still stored but no
					// settings are prepared and Init is not called.
					_scriptRunner = ScriptFactory.CreateByPath(value);
					 
					if(_scriptRunner!=null)
					{
						List<string> keyHeaders = new List<string>();

						// Builds one transliterated key per owner column, in the order of
						// tableColumns, so the script can refer to other columns by position. This
						// needs _ownerTable to be set.
						for (int i = 0; i < _ownerTable.tableColumns.Count; i++)
						{
							keyHeaders.Add(Localizer.Translit(_ownerTable.tableColumns[i]._columnKey, "en"));
						}
 
						// The script's own settings are reused when they are
						// ColumnSettingsArguments; otherwise new ones are created, and in both
						// cases the column keys are written in before Init.
						var settingsArguments = _columnScript.GetScriptSettings() as ColumnSettingsArguments;

						if(settingsArguments==null)
						{
							settingsArguments = new ColumnSettingsArguments();
						}

						settingsArguments.QtbColumnIndecates = keyHeaders.ToArray();

						
						_columnScript.SetScriptSettings(settingsArguments);

						_scriptRunner.Init(_columnScript);
					}
					 
				}
				else
				{
					// Clearing the script, including through Dispose, sets
					// _formulaPrecisionRecieved.
					_formulaPrecisionRecieved = true;
				}
			}

		}

		public void LoadColumnScript(string fileName)
		{
			// Acts only when the loaded script came from the given file; calls for any other file
			// name are ignored.
			if(_columnScript!=null && _columnScript.FileName()==fileName)
			{
				// The project name is read before the assignment, because the setter replaces
				// _columnScript.
				var projectName = _columnScript.ProjectName();

				// Looks the script up by file name without extension, so "Spread.cs" is looked up
				// as "Spread". Each assignment goes through the setter, which rebuilds the runner.
				columnScript = AppContext2.AppContext.CurrentUser().Services.GetCustomScriptProject().GetScriptFromProject(System.IO.Path.GetFileNameWithoutExtension(fileName), ProjectType.CUSTOM_COLUMN);

				if (columnScript == null)
				{
					// Falls back to the remembered project name when no script with the file name
					// is found.
					columnScript = AppContext2.AppContext.CurrentUser().Services.GetCustomScriptProject().GetScriptFromProject(projectName, ProjectType.CUSTOM_COLUMN);
				}
			}
		}

		public object Clone(QuickTable2 quickTable = null)
		{
			TableColumn column;
			// Only Spread mode produces an IndicatorColumn, bound to the given table or, when none
			// is given, to this column's owner. Every other mode produces a TableColumn bound to
			// this column's owner, whatever table is passed.
			if (_columnMode != ColumnMode.Spread)
			{
				column = new TableColumn(_ownerTable);
			}
			else
				column = new IndicatorColumn(quickTable ?? _ownerTable);

			column.HeaderText = HeaderText;
			// The colors are set through their setters, so the clone gets brushes of its own, and
			// later disposing either column leaves the other's brushes intact.
			column.backColor = backColor;
			column.foreColor = foreColor;
			column.Visible = _visible;
			column.Hidden = Hidden;
			column._columnKey = _columnKey;
			column.headerAlignment = headerAlignment;
			column.cellAlignment = cellAlignment;
			column._contentType = _contentType;
			column._datacaster = _datacaster;
			column._currentFilterType = _currentFilterType;
			column._filterOptions = _filterOptions;
			column.colouringMode = _colouringMode;
			column._showTotal = _showTotal;
			column._totalShowingAllowed = _totalShowingAllowed;
			column.totalText = _totalText;
			column.totalType = totalType;
			column._columnMode = _columnMode;
			column.formulaPrecision = formulaPrecision;
			column._priceSensitiveness = _priceSensitiveness;
			column.prefix = prefix;
			column.DisplayIndex = DisplayIndex;
			// The script is copied into the field without going through the setter, so the clone
			// shares the same script object and no runner is created for it.
			column._columnScript = _columnScript;
			column.upBackColor = upBackColor;
			column.upForeColor = _upForeColor;
			column.downBackColor = downBackColor;
			column.downForeColor = downForeColor;
			column._tableDependedColumnSetting = _tableDependedColumnSetting;
			// The font is cloned, so each column can dispose its own font independently.
			column._font = (Font)_font?.Clone();
			column._columnFormat = _columnFormat;
			column.VisibilityCanBeChanged = VisibilityCanBeChanged;

			// Fields not listed above, such as _columnWidth and the per-key value dictionaries,
			// keep their constructor defaults in the clone.
			return column;
		}

		public virtual ArrayList Properties
		{
			get
			{
				ArrayList arrayList = new ArrayList();

				// Custom properties come first in the list when the column mode is not Default.
				if (hasCustomProperties)
					arrayList.AddRange(ProperiesCustom);

				// A column whose script is an Indicator gets no color or totals entries, only the
				// custom ones.
				if (columnScript == null || columnScript.ColumnType() != CustomColumnType.Indicator)
				{
					if (!_tableDependedColumnSetting)
					{
						string groupCell = "#2#" + Localizer.GetValue("table.QuickTableColumn.generalSeparatorGroup");

						// The names used here ("columnColors", "ColouringMode", the up and down
						// color names, "ShowTotal", "TotalType") are the keys callBack reads back,
						// so the two must be changed together.
						DynProperty propColumnsColors = new DynProperty("columnColors", new PairColor(this.foreColor, this.backColor), 183, "property.colors_param")
						{
							SeparatorGroup = groupCell
						};

						arrayList.Add(propColumnsColors);

						// Colouring-mode entries appear only for numeric columns and only when the
						// owner does not disable them.
						if (_currentFilterType == ColumnAlignment.Numeric && ownerTable.disableColoringMode_columnProperty == false)
						{
							DynProperty propColouringMode = new DynProperty("ColouringMode", (int)colouringMode, 185, "property.appearance")
							{
								ObjectVariants = new object[] { new Utils.ComboItem(Localizer.GetValue("property.None"), (int)ColouringModes.EMPTY),
							new Utils.ComboItem(Localizer.GetValue("property.byDifference"), (int)ColouringModes.DIFERENCE), new Utils.ComboItem(Localizer.GetValue("property.bySign"), (int)ColouringModes.SIGN) },
								SeparatorGroup = groupCell
							};

							propColouringMode.AssignedProperty.AddRange(new string[] { "property.valueUpColors", "property.valueDownColors" });
							propColouringMode.Inverse = true;
							arrayList.Add(propColouringMode);

							DynProperty propUpDownColors = new DynProperty("property.valueUpColors", new PairColor(this.upForeColor, this.upBackColor), 183, "property.colors_param");
							propUpDownColors.SeparatorGroup = groupCell;
							propUpDownColors.EnabilityValue = 0;
							// The up and down color pairs start enabled only when a colouring mode
							// other than EMPTY is selected.
							propUpDownColors.Enabled = colouringMode != ColouringModes.EMPTY;


							arrayList.Add(propUpDownColors);

							DynProperty propDownColors = new DynProperty("property.valueDownColors", new PairColor(this.downForeColor, this.downBackColor), 183, "property.colors_param");
							propDownColors.SeparatorGroup = groupCell;
							propDownColors.EnabilityValue = 0;
							propDownColors.Enabled = colouringMode != ColouringModes.EMPTY;
							arrayList.Add(propDownColors);
						}
					}

					if (_currentFilterType == ColumnAlignment.Numeric)
					{
						string groupCell = "#3#" + Localizer.GetValue("table.QuickTableColumn.totalSeparatorGroup");

						// When the owner does not allow totals, or this column does not allow
						// showing them, the totals entries are placed in the "property.hidden"
						// category instead of "property.appearance".
						DynProperty row = new DynProperty("ShowTotal", _showTotal, 4, _ownerTable.AllowTotal && (_totalShowingAllowed) ? "property.appearance" : "property.hidden");
						row.DynPropertyRelationType = enDynamicPropertyRelationType.EnabilityNormallity;
						row.SeparatorGroup = groupCell;
						row.AssignedProperty.Add("TotalType");
						arrayList.Add(row);

						// получаем имя группы Сумма
						string sum = _columnFormat == ColumnFormat.qty ? "property.NetQty" : "property.Sum";
                        
						row = new DynProperty("TotalType", (int)totalType, 185, _ownerTable.AllowTotal && (_totalShowingAllowed) ? "property.appearance" : "property.hidden");

						// The total type entry is visible only while ShowTotal is on.
						row.Visible = _showTotal;
                        
						row.SeparatorGroup = groupCell;
                        
						row.ObjectVariants = new object[] {
						new Utils.ComboItem(Localizer.GetValue(sum), (int)ColumnDisplayMode.SUM),
							new Utils.ComboItem(Localizer.GetValue("property.Average"), (int)ColumnDisplayMode.AVERAGE),
							new Utils.ComboItem(Localizer.GetValue("property.Number"), (int)ColumnDisplayMode.NUMBER),
							new Utils.ComboItem(Localizer.GetValue("property.AbsoluteSum"), (int)ColumnDisplayMode.SUMABS)
						};
						arrayList.Add(row);

					}

				}
				return arrayList;
			}
		}

		/// <summary>
		/// Метод возвращает ArrayList с кастомныеми свойствами, перегружая его в конкретных классах таблиц, где кастомные свойства присутствуют. 
		/// </summary>
		/// <returns></returns>
		protected virtual ArrayList ProperiesCustom
		{
			get
			{
				ArrayList list = new ArrayList();

				string propMode = "property.hidden";

				// The script picker is shown when the global flag is set or the current user has
				// the script-builder function; otherwise it goes to the hidden category.
				if (Utils.ALLOW_QUICK_TABLE_CUSTOM_COLUMNS_IN_ALL_MODES ||
					   (AppContext2.AppContext.CurrentUser().Services.HasFunction("FUNCTION_SCRIPT_BUILDER"))
						)
					propMode = "property.appearance";

				DynProperty modeProperty = new DynProperty("property.columnScript", _columnScript, 189, propMode);

				var tmp = _ownerTable.ParentApplicationPanelNew;
				// When the owner has a parent panel, the panel's string form is used as the
				// property key.
				if (tmp != null)
					modeProperty.key = tmp.ToString();

				modeProperty.SeparatorGroup = "#0#" + Localizer.GetValue("property.columnScriptSeparatorGroup");
				modeProperty.DynPropertyRelationType = enDynamicPropertyRelationType.EnabilityNormallity;
				// These names link the script picker to the font, alignment, color, colouring-mode
				// and total entries through the EnabilityNormallity relation.
				modeProperty.AssignedProperty.AddRange(new string[]{
					"Font","property.ContentAlignment","columnColors","ColouringMode","property.valueUpColors",
					"property.valueDownColors","ShowTotal" 
				});

				list.Add(modeProperty);

				return list;
			}
		}

		public void callBack(ArrayList v)
		{
			// метод обнолвения свойств
			DynProperty prop = DynProperty.FindProperty(v, "columnColors");

			if (prop != null)
				if (prop.Value is PairColor)
				{
					PairColor pair = (PairColor)prop.Value;
					// Colors go through the setters, so brushes are rebuilt and empty up and down
					// back colors are normalized to Color.Empty.
					this.foreColor = pair.Color1;
					this.backColor = pair.Color2;
				}
			prop = DynProperty.FindProperty(v, "property.valueUpColors");
			if (prop != null)
				if (prop.Value is PairColor)
				{
					PairColor pair = (PairColor)prop.Value;
					this.upForeColor = pair.Color1;
					this.upBackColor = pair.Color2;
				}
			prop = DynProperty.FindProperty(v, "property.valueDownColors");
			if (prop != null)
				if (prop.Value is PairColor)
				{
					PairColor pair = (PairColor)prop.Value;
					this.downForeColor = pair.Color1;
					this.downBackColor = pair.Color2;
				}

			prop = DynProperty.FindProperty(v, "ColouringMode");
			if (prop != null)
				this.colouringMode = (ColouringModes)(int)prop.Value;


			prop = DynProperty.FindProperty(v, "ShowTotal");
			if (prop != null)
				_showTotal = (bool)prop.Value;

			prop = DynProperty.FindProperty(v, "TotalType");
			if (prop != null)
				totalType = (ColumnDisplayMode)(int)prop.Value;

			prop = DynProperty.FindProperty(v, "TotalText");
			if (prop != null)
				totalText = (string)prop.Value;

			if (hasCustomProperties)
			{
				prop = DynProperty.FindProperty(v, "property.columnScript");
				// The script is written straight to the field, so the runner is neither disposed
				// nor rebuilt here.
				if (prop != null)
					_columnScript = (IColumnScript)prop.Value;
			}
		}

		public void Dispose()
		{

			// Each owned resource is disposed and then set to null, so calling Dispose twice does
			// not dispose the same object again.
			_backBrush?.Dispose();
			_backBrush = null;
			_foreBrush?.Dispose();
			_foreBrush = null;
			_font?.Dispose();
			_font = null;
			// Going through the setter disposes the script runner as well.
			columnScript = null;
			// Once the owner is detached, Visible changes no longer notify any table.
			_ownerTable = null;
			_dataTable = null;
		}

		/// <summary>
		/// Уникальное свойство
		/// </summary>
		public override string ToString()
		{
			// Returns the header text, so lists and editors show the column by its header.
			return HeaderText;
		}

		/// <summary>
		/// Добавить в xml запись о дополнительных полях: режим вывода колонки, имя файла скрипта, префикс и точность
		/// </summary>
		/// <param name="columnElement">корневой  элемент xml</param>
		public virtual void AddCustomXmlSettings(XmlElement columnElement)
		{
			columnElement.SetAttribute("ColumnMode", ((int)_columnMode).ToString());

			// Only the script's file name without extension is stored, which
			// ApplyCustomXmlSettings passes back to GetScriptFromProject; when there is no script,
			// an empty value is written.
			columnElement.SetAttribute("ColumnScript", columnScript != null ? System.IO.Path.GetFileNameWithoutExtension(columnScript.ScriptPath()) : "");
			columnElement.SetAttribute("Prefix", prefix);
			columnElement.SetAttribute("FormulaPrecision", formulaPrecision.ToString());
		}
		
		public virtual void ApplyCustomXmlSettings(XmlNode columnNode)
		{
			XmlNode colNode = columnNode.Attributes.GetNamedItem("ColumnScript");

			if (colNode!=null)
			{
				// When no script matches the stored name, the current script is kept.
				var project = AppContext2.AppContext.CurrentUser().Services.GetCustomScriptProject().GetScriptFromProject(((XmlAttribute)colNode).Value, ProjectType.CUSTOM_COLUMN);
				if (project != null)
					columnScript = project;
			}

			XmlAttribute attribute = (XmlAttribute)columnNode.Attributes.GetNamedItem("Prefix");

			if (attribute != null)
				prefix = attribute.Value;

			attribute = (XmlAttribute)columnNode.Attributes.GetNamedItem("FormulaPrecision");
			// int.Parse throws FormatException if the stored precision is not an integer.
			if (attribute != null)
				formulaPrecision = int.Parse(attribute.Value);
		}

	} 
}
