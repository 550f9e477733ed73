/*
 * Implements a single-line lookup combo box whose selection is a primary item plus optional extra
 * items, kept as indices into Items and exchanged as comma-separated text. Text reaches the
 * control through SelectedItems, which makes the first token the primary selection and maps the
 * rest to indices, or through typing, Enter, Escape and losing focus, which check the typed text
 * against the items. Item lists are replaced wholesale by AddItemsWithClear, which restores a
 * remembered or default choice and then re-checks whether the typed text is valid. Validity drives
 * a warning tooltip, and selection changes are reported through several events.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using AppSettings;
using Localization;
using Ui2;

namespace AccountLookup
{
	[ControlName("AdvancedLookup")]
	public partial class AdvancedLookup : AdvancedComboBox, IChartLookup, LookupArgs, IFocusable
	{
		public event AccountChangedHandler SameItemReselected;

		public event AccountChangedHandler SelectedItemsChanged;

		public event LookupEventHandler SelectedItemsChangedStandard;

		/// <summary>
		/// Builds the list with the primary item first, then each extra item in stored order,
		/// skipping indices that are out of range or point to null items.
		/// </summary>
		public ArrayList SelectedItemList
		{
			get
			{
				ArrayList arrayList = new ArrayList();
				object selectedItem = this.SelectedItem;
				bool flag = selectedItem != null;
				if (flag)
				{
					arrayList.Add(selectedItem);
				}
				for (int i = 0; i < this.multySelectedItemIndex.Count; i++)
				{
					int num = this.multySelectedItemIndex[i];
					bool flag2 = num >= 0 && num < this.Items.Count && this.Items[num] != null;
					if (flag2)
					{
						arrayList.Add(this.Items[num]);
					}
				}
				return arrayList;
			}
		}

		/// <summary>
		/// While extra items are selected, the displayed text lists the primary item and at most
		/// five extras; otherwise it falls back to the base text.
		/// </summary>
		public override string Text
		{
			get
			{
				bool flag = this.multySelectedItemIndex.Count > 0;
				if (flag)
				{
					return this.GetSelectedItems(5);
				}
				return base.Text;
			}
			set
			{
				base.Text = value;
			}
		}

		/// <summary>
		/// Joins the primary text and up to limit extras with commas, where -1 means all. For
		/// example, primary "X" with extras "Y" and "Z" gives "X,Y,Z", and the trailing comma is
		/// trimmed. With no primary text the result starts with a comma, such as ",Y,Z".
		/// </summary>
		private string GetSelectedItems(int limit = -1)
		{
			string text = this.SelectedItemText;
			StringBuilder stringBuilder = new StringBuilder();
			bool flag = text != null;
			if (flag)
			{
				stringBuilder.Append(text);
			}
			else
			{
				stringBuilder.Append("");
			}
			bool flag2 = this.multySelectedItemIndex.Count > 0;
			if (flag2)
			{
				stringBuilder.Append(',');
				int num = this.multySelectedItemIndex.Count;
				bool flag3 = limit != -1 && limit < num;
				if (flag3)
				{
					num = limit;
				}
				for (int i = 0; i < num; i++)
				{
					int num2 = this.multySelectedItemIndex[i];
					bool flag4 = num2 >= 0 && num2 < this.Items.Count && this.Items[num2] != null;
					if (flag4)
					{
						stringBuilder.Append(this.GetItemText(this.Items[num2], false) + ",");
					}
				}
				stringBuilder = new StringBuilder(stringBuilder.ToString().TrimEnd(new char[] { ',' }));
			}
			return stringBuilder.ToString();
		}

		/// <summary>
		/// The setter splits on commas and drops empty entries, so "A,,C" makes "A" the primary and
		/// "C" the only extra. A value without a comma clears every extra. Tokens that match no
		/// item are ignored.
		/// </summary>
		public virtual string SelectedItems
		{
			get
			{
				return this.GetSelectedItems(-1);
			}
			set
			{
				// Snapshot of the extra indices, compared afterwards to detect whether the set of
				// extras changed.
				List<int> lst = new List<int>(this.multySelectedItemIndex);
				bool flag = !string.IsNullOrEmpty(value) && value.Contains(',');
				if (flag)
				{
					string[] array = value.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
					bool flag2 = array.Length != 0;
					if (flag2)
					{
						value = array[0];
					}
					this.multySelectedItemIndex.Clear();
					try
					{
						// The text-to-index cache makes each FindItemIndex call in the loop a
						// dictionary lookup; the finally block drops it even if a lookup throws.
						this.BeginOptimization();
						for (int i = 1; i < array.Length; i++)
						{
							int num = this.FindItemIndex(array[i]);
							bool flag3 = num > -1;
							if (flag3)
							{
								this.multySelectedItemIndex.Add(num);
							}
						}
					}
					finally
					{
						this.EndOptimization();
					}
				}
				else
				{
					bool flag4 = this.multySelectedItemIndex.Count > 0;
					if (flag4)
					{
						this.multySelectedItemIndex.Clear();
					}
				}
				// The mouse wheel is ignored while several items or "All" are selected.
				this.isIgnoreWheel = (this.multySelectedItemIndex.Count > 0 || value == "All");
				int itemIndexByText = this.FindItemIndex(value);
				// Compared against the index before it is assigned, so this is true when the
				// primary item stays the same, including when the text matches nothing and nothing
				// was selected.
				bool flag5 = itemIndexByText == this.selectedIndex;
				if (itemIndexByText != -1)
				{
					base.SelectedIndex = itemIndexByText;
				}
				List<int> lst2 = new List<int>(this.multySelectedItemIndex);
				bool flag6 = false;
				bool flag7 = lst.Count != lst2.Count;
				if (flag7)
				{
					flag6 = true;
				}
				else
				{
					// Sorting both lists makes the comparison ignore order, so "A,C,B" after
					// "A,B,C" counts as unchanged.
					lst.Sort();
					lst2.Sort();
					for (int i = 0; i < lst.Count; i++)
					{
						bool flag8 = lst[i] != lst2[i];
						if (flag8)
						{
							flag6 = true;
							break;
						}
					}
				}
				// SelectedItemsChanged is raised here only when the primary item is unchanged but
				// the set of extras differs.
				bool flag9 = flag5 && flag6;
				if (flag9)
				{
					bool flag10 = this.SelectedItemsChanged != null;
					if (flag10)
					{
						this.SelectedItemsChanged(this.SelectedItems);
					}
				}
				// Raised whenever the primary item is unchanged, whether or not the extras
				// changed.
				bool flag11 = flag5;
				if (flag11)
				{
					bool flag12 = this.SameItemReselected != null;
					if (flag12)
					{
						this.SameItemReselected(this.SelectedItems);
					}
				}
			}
		}

		public override object SelectedItem
		{
			get
			{
				return base.SelectedItem;
			}
			// Assigning a single item always discards the extra selections first.
			set
			{
				bool flag = this.multySelectedItemIndex.Count > 0;
				if (flag)
				{
					this.multySelectedItemIndex.Clear();
				}
				base.SelectedItem = value;
			}
		}

		public event LookupEventHandler EscapePressed;

		public event LookupEventHandler EnterPressed;

		/// <summary>
		/// Passes the full comma-separated selection to EnterPressed, then finishes editing with
		/// apply set to true.
		/// </summary>
		public override void CallEnterPress()
		{
			bool flag = this.EnterPressed != null;
			if (flag)
			{
				this.EnterPressed(this, this.SelectedItems);
			}
			this.CallEditingFinish(true);
		}

		/// <summary>
		/// Replaces the editor text with the typed character and puts the caret after it. Selection
		/// on focus is suppressed for the duration, and any exception is swallowed.
		/// </summary>
		public void SetFocus(KeyPressEventArgs e)
		{
			this.IgnoreSelectionOnFocus = true;
			try
			{
				bool flag = this.DropDownStyle == ComboBoxStyle.DropDown;
				if (flag)
				{
					this.comboTextBox.Focus();
					this.comboTextBox.Text = "";
					this.comboTextBox.Text += e.KeyChar.ToString();
					this.comboTextBox.SelectionStart = 1;
				}
			}
			catch
			{
			}
			finally
			{
				this.IgnoreSelectionOnFocus = false;
			}
		}

		/// <summary>
		/// In design mode only isInitialized is set. At run time the width is capped at 100 pixels
		/// and the control is forced into the DropDown style.
		/// </summary>
		public AdvancedLookup()
		{
			this.isInitialized = true;
			if (AdvancedForm.myDesignMode)
			{
				return;
			}
			base.Name = "AdvancedLookup";
			this.MaximumSize = new Size(100, this.MaximumSize.Height);
			base.DropDownStyle = ComboBoxStyle.DropDown;
			base.TabStop = false;
			this.AutoComplete = true;
			this.OneItemMode = true;
			this.SelectAlways = false;
			ToolTipHelper.ToolTipService().SetToolTip(this.comboTextBox, "", false, false);
			this.ThemeChanged();
		}

		/// <summary>
		/// The setter discards assignments, so the style stays as the constructor set it through
		/// base.
		/// </summary>
		public override ComboBoxStyle DropDownStyle
		{
			get
			{
				return base.DropDownStyle;
			}
			set
			{
			}
		}

		/// <summary>
		/// Does nothing on an empty list.
		/// </summary>
		public void SelectFirstItem()
		{
			bool flag = this.Items.Count > 0;
			if (flag)
			{
				base.SelectedIndex = 0;
			}
		}

		/// <summary>
		/// Text that is empty or matches no item is reverted to the selected item. Matching text
		/// without extras becomes the selection. Exceptions are swallowed.
		/// </summary>
		protected override void OnCorrectLostFocus()
		{
			try
			{
				base.OnCorrectLostFocus();
				bool flag = this.comboTextBox.Text == string.Empty || this.FindItemIndex(this.comboTextBox.Text) == -1;
				if (flag)
				{
					base.SyncTextBoxWithSelectedIndex();
				}
				// Matching text is applied without raising the enter event; editing is finished once.
				bool flag2 = this.multySelectedItemIndex.Count == 0 && this.FindItemIndex(this.comboTextBox.Text) != -1;
				if (flag2)
				{
					this.SelectedItems = this.comboTextBox.Text;
				}
				this.CallEditingFinish(true);
			}
			catch
			{
			}
		}

		/// <summary>
		/// SelectedItemsChanged receives only the primary item's text, or "" when the index is
		/// invalid. OnSelectionChanged and SelectedItemsChangedStandard receive the full
		/// comma-separated selection.
		/// </summary>
		protected override void OnSelectedIndexChanged()
		{
			base.OnSelectedIndexChanged();
			bool flag = this.SelectedItemsChanged != null;
			if (flag)
			{
				bool flag2 = this.selectedIndex != -1 && this.selectedIndex < this.Items.Count && this.Items[this.selectedIndex] != null;
				if (flag2)
				{
					this.SelectedItemsChanged(this.GetItemText(this.Items[this.selectedIndex], false));
				}
				else
				{
					this.SelectedItemsChanged("");
				}
			}
			bool flag3 = this.OnSelectionChanged != null;
			if (flag3)
			{
				this.OnSelectionChanged(this, this.SelectedItems);
			}
			bool flag4 = this.SelectedItemsChangedStandard != null;
			if (flag4)
			{
				this.SelectedItemsChangedStandard(this, this.SelectedItems);
			}
			this.CheckWidthComboBoxAndTooltip();
		}

		protected override void OnSizeChanged(EventArgs e)
		{
			base.OnSizeChanged(e);
			this.CheckWidthComboBoxAndTooltip();
		}

		/// <summary>
		/// Shows the full text as a tooltip only when its measured width exceeds the control width
		/// minus 22 pixels; otherwise removes the tooltip.
		/// </summary>
		private void CheckWidthComboBoxAndTooltip()
		{
			bool flag = TextRenderer.MeasureText(this.comboTextBox.Text, this.comboTextBox.Font).Width > base.Width - 22;
			if (flag)
			{
				ToolTipHelper.ToolTipService().SetToolTip(this.comboTextBox, this.comboTextBox.Text, this.TooltipDirection, default(Rectangle), false, false);
			}
			else
			{
				ToolTipHelper.ToolTipService().RemoveToolTip(this.comboTextBox);
			}
		}

		/// <summary>
		/// The previously selected object is remembered only when saveChoice is true. "All" is
		/// inserted at index 0 when more than one new item arrives and AllItemEnabled is set. For
		/// example, three items become four, and with no saved or default choice "All" gets
		/// selected. Exceptions are swallowed, but the finally block still runs.
		/// </summary>
		public virtual void AddItemsWithClear(List<object> newItems, bool saveChoice, object defValue)
		{
			try
			{
				this.ActivlyPopulateItemsFromOutside = true;
				object obj = null;
				bool flag = this.selectedIndex != -1 && this.selectedIndex < this.Items.Count && saveChoice;
				if (flag)
				{
					obj = this.Items[this.selectedIndex];
				}
				this.Items.Clear();
				bool flag2 = newItems.Count > 1 && this.AllItemEnabled;
				if (flag2)
				{
					this.Items.Add("All");
				}
				this.Items.AddRange(newItems);
				this.SelectAfterPopulateLogic(obj, defValue);
			}
			catch (Exception)
			{
			}
			finally
			{
				// The flag stays set until here so that validity checks triggered during
				// population return early; the single re-check then runs on the main form's
				// thread.
				this.ActivlyPopulateItemsFromOutside = false;
				bool invokeRequired = ComboHelper.MainForm.InvokeRequired;
				if (invokeRequired)
				{
					ComboHelper.MainForm.Invoke(new Action(delegate()
					{
						this.OnTextContainInItemsCanChange();
					}));
				}
				else
				{
					this.OnTextContainInItemsCanChange();
				}
			}
		}

		/// <summary>
		/// Falls back from the remembered choice, to the default value, to the first item; an empty
		/// list leaves nothing selected.
		/// </summary>
		protected virtual void SelectAfterPopulateLogic(object choice, object defValue)
		{
			bool flag = choice != null && this.Items.Contains(choice);
			if (flag)
			{
				this.SelectedItem = choice;
			}
			else
			{
				bool flag2 = defValue != null && this.Items.Contains(defValue);
				if (flag2)
				{
					this.SelectedItem = defValue;
				}
				else
				{
					this.SelectFirstItem();
				}
			}
		}

		/// <summary>
		/// Enter and Escape act only while the list is closed. Right with the caret at the end of
		/// the text opens the list by simulating a left click 20 pixels from the right edge. Every
		/// key is still passed to the base handler.
		/// </summary>
		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			bool flag = keyData == Keys.Return && !this.droppedDown;
			if (flag)
			{
				this.ApplyCurrentText();
			}
			else
			{
				bool flag2 = keyData == Keys.Escape && !this.droppedDown;
				if (flag2)
				{
					bool flag3 = this.EscapePressed != null;
					if (flag3)
					{
						this.EscapePressed(this, this.SelectedItems);
					}
					this.CallEditingFinish(false);
				}
				else
				{
					bool flag4 = keyData == Keys.Right && this.comboTextBox.SelectionStart == this.comboTextBox.Text.Length;
					if (flag4)
					{
						this.OnDropDownButtonClicked(new MouseEventArgs(MouseButtons.Left, 0, base.Width - 20, 0, 0));
					}
				}
			}
			return base.ProcessCmdKey(ref msg, keyData);
		}

		/// <summary>
		/// Returns false without changing anything while extras are selected or when the text
		/// matches no item.
		/// </summary>
		protected virtual bool ApplyCurrentText()
		{
			bool flag = this.multySelectedItemIndex.Count > 0;
			bool result;
			if (flag)
			{
				result = false;
			}
			else
			{
				bool flag2 = this.FindItemIndex(this.comboTextBox.Text) != -1;
				if (flag2)
				{
					this.SelectedItems = this.comboTextBox.Text;
					this.comboTextBox.SelectAll();
					this.CallEnterPress();
					result = true;
				}
				else
				{
					result = false;
				}
			}
			return result;
		}

		protected override void GetCurSplitButtonStyle(out Image image, out Brush background)
		{
			image = null;
			background = null;
		}

		/// <summary>
		/// Matching is case-insensitive. A null value returns -1. While the cache exists, lookups
		/// use only the cache.
		/// </summary>
		protected int FindItemIndex(string value)
		{
			int num = -1;
			bool flag = value == null;
			int result;
			if (flag)
			{
				result = num;
			}
			else
			{
				string text = value.ToLower();
				bool flag2 = this.itemTextToIndexCache != null;
				if (flag2)
				{
					if (!this.itemTextToIndexCache.TryGetValue(text, out num))
					{
						num = -1;
					}
					result = num;
				}
				else
				{
					// Without the cache, "All" is found directly by its string; other text is
					// found by a linear scan that returns the first match.
					bool flag3 = text == "All".ToLower() && this.Items.Contains("All");
					if (flag3)
					{
						result = this.Items.IndexOf("All");
					}
					else
					{
						for (int i = 0; i < this.Items.Count; i++)
						{
							bool flag4 = this.GetItemText(this.Items[i], true) == text;
							if (flag4)
							{
								return i;
							}
						}
						result = num;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// When two items have the same text, the later index overwrites the earlier one. Cached
		/// lookups therefore return the last match, while the linear scan returns the first.
		/// </summary>
		private void BeginOptimization()
		{
			this.itemTextToIndexCache = new Dictionary<string, int>();
			for (int i = 0; i < this.Items.Count; i++)
			{
				string key = this.GetItemText(this.Items[i], true);
				this.itemTextToIndexCache[key] = i;
			}
		}

		private void EndOptimization()
		{
			this.itemTextToIndexCache = null;
		}

		public override void ThemeChanged()
		{
			base.ThemeChanged();
			this.Font = AppContext2.ThemeManager.Current2().ThemePalette.Font_11_25px_regular;
			this.UpdateColor();
			this.Refresh();
		}

		protected virtual string MainTextKey
		{
			get
			{
				return null;
			}
		}

		protected virtual string HeaderTextKey
		{
			get
			{
				return null;
			}
		}

		/// <summary>
		/// The setter stores the flag and updates the tooltip on the main form's thread.
		/// </summary>
		public bool HasCorrectValue
		{
			get
			{
				return this.correct;
			}
			set
			{
				this.correct = value;
				bool invokeRequired = ComboHelper.MainForm.InvokeRequired;
				if (invokeRequired)
				{
					ComboHelper.MainForm.Invoke(new Action(delegate()
					{
						this.SetColor();
					}));
				}
				else
				{
					this.SetColor();
				}
			}
		}

		/// <summary>
		/// An incorrect value shows a tooltip localized from HeaderTextKey and MainTextKey, which
		/// are null unless a subclass overrides them. Refresh is skipped until the window handle
		/// exists.
		/// </summary>
		private void SetColor()
		{
			bool flag = this.correct;
			if (flag)
			{
				CommonTooltips.RemoveCommonTooltip(this);
			}
			else
			{
				CommonTooltips.SetStandartTooltip(this, Localizer.GetText(this.HeaderTextKey), Localizer.GetText(this.MainTextKey), TooltipKind.Default, true, null, null, null, null, null, false);
			}
			bool isHandleCreated = base.IsHandleCreated;
			if (isHandleCreated)
			{
				this.Refresh();
			}
		}

		bool IChartLookup.IsCorrectValue
		{
			get
			{
				return this.HasCorrectValue;
			}
		}

		/// <summary>
		/// Text counts as valid when there are autocomplete suggestions, when it matches an item,
		/// or when it is empty.
		/// </summary>
		protected override void OnTextContainInItemsCanChange()
		{
			bool activlyPopulateItemsFromOutside = this.ActivlyPopulateItemsFromOutside;
			if (activlyPopulateItemsFromOutside)
			{
				return;
			}
			this.HasCorrectValue = (this.autoCompleteItems.Count > 0 || this.FindItemIndex(this.comboTextBox.Text) != -1 || this.comboTextBox.Text == string.Empty);
		}

		public void Destroy()
		{
			this.linkedSource = null;
		}

		public event EditingFinishedHandler EditingFinished;

		/// <summary>
		/// apply is true for Enter and lost focus and false for Escape.
		/// </summary>
		public virtual void CallEditingFinish(bool apply)
		{
			bool flag = this.EditingFinished != null;
			if (flag)
			{
				this.EditingFinished(this, apply);
			}
		}

		/// <summary>
		/// Always reports false and ignores assignments.
		/// </summary>
		bool LookupArgs.IsOptionParamButtonShow
		{
			get
			{
				return false;
			}
			set
			{
			}
		}

		public void MinimizeMode()
		{
		}

		public void LoadingMode(bool state)
		{
		}

		public void SetFocus()
		{
			this.Focus();
		}

		public event SelectionChangedHandler OnSelectionChanged;

		public event EventHandler OptionParamsDefineEvent;

		public void Error()
		{
		}

		/// <summary>
		/// Returns null when the selected item is not an Instrument2; the setter discards values.
		/// </summary>
		public Calendar.Instrument2 SelectedInstrument
		{
			get
			{
				return this.SelectedItem as Calendar.Instrument2;
			}
			set
			{
			}
		}

		/// <summary>
		/// The right-most 25-pixel strip of the control. Bounds are in parent coordinates, so they
		/// are converted through the parent when one exists and through the control itself
		/// otherwise.
		/// </summary>
		public override Rectangle TooltipArea
		{
			get
			{
				Rectangle bounds = new Rectangle(base.Bounds.Right - 25, base.Bounds.Top, 25, base.Bounds.Height);
				return base.Parent?.RectangleToScreen(bounds) ?? base.RectangleToScreen(bounds);
			}
		}

		bool IFocusable.ContainsFocus
		{
			get
			{
				return base.ContainsFocus;
			}
		}
	}
}
