/*
 * Combo-box lookup over instrument items that keeps one primary selection in SelectedIndex plus
 * extra selections as item indexes in multySelectedItemIndex, and turns both into comma-joined
 * text and back. Typed text is matched case-insensitively against item text by FindItemIndex;
 * Enter, focus loss and Escape end editing through EditingFinished. Selection changes reach
 * listeners through SelectedItemsChanged and StandardSelectedItemsChanged. AddItemsWithClear
 * rebuilds the list, may put DefaultAllItem first, and then restores a preferred selection. While
 * items are rebuilt, itemsUpdating holds back the validation hint that marks text matching no
 * item.
 */
using com.TalnoNor.Trading.controls.AdvancedStyle;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Controls2;
namespace AccountLookup;

[ScreenName("AdvancedLookup")]
public partial class AdvancedLookup<T> : AdvancedComboBox, ILocalizable, IContainsFocusSource where T : class, Instruments2.IInstrumentItem
{
  public bool UseAllItem
  {
    get
    {
      return this.useAllItem;
    }
    set
    {
      this.useAllItem = value;
    }
  }

  public virtual bool AllowMultySelect
  {
    get
    {
      return allowMultySelect;
    }
    set
    {
      allowMultySelect = value;
    }
  }

  public bool IsMultiSelected
  {
    get
    {
      return isMultiSelected;
    }
    set
    {
      isMultiSelected = value;
    }
  }

  public bool AllowEmptySelection
  {
    get
    {
      return allowEmptySelection;
    }
    set
    {
      allowEmptySelection = value;
    }
  }

  /// <summary>
  /// Primary item first, then each extra whose index is still inside Items and whose item is not
  /// null; out-of-range indexes are skipped, not removed.
  /// </summary>
  public ArrayList SelectedObjects
  {
    get
    {
      ArrayList arrayList = new ArrayList();
      object selectedItem = SelectedItem;
      if (selectedItem != null)
      {
        arrayList.Add(selectedItem);
      }
      for (int i = 0; i < multySelectedItemIndex.Count; i++)
      {
        int num = multySelectedItemIndex[i];
        if (num >= 0 && num < this.Items.Count && this.Items[num] != null)
        {
          arrayList.Add(this.Items[num]);
        }
      }
      return arrayList;
    }
  }

  public override string Text
  {
    get
    {
      // With extras present, the text is built from the selection and lists at most five extras,
      // not what the edit box holds.
      if (multySelectedItemIndex.Count > 0)
      {
        return BuildSelectedText(5);
      }
      return base.Text;
    }
    set
    {
      base.Text = value;
    }
  }

  /// <summary>
  /// Joins the primary item's text and the extras' texts with commas; for example primary "A" with
  /// extras "B" and "C" gives "A,B,C". A limit of -1 lists every extra; otherwise only the first
  /// limit indexes are looked at, so an invalid index among them still counts toward the limit.
  /// </summary>
  private string BuildSelectedText(int limit = -1)
  {
    string selectedItemText = base.SelectedItemText;
    string text;
    System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder(text = ((selectedItemText != null) ? selectedItemText : string.Empty));

    if (multySelectedItemIndex.Count > 0)
    {
      stringBuilder.Append(',');
      int count = multySelectedItemIndex.Count;
      if (limit != -1 && limit < count)
      {
        count = limit;
      }
      for (int i = 0; i < count; i++)
      {
        int num = multySelectedItemIndex[i];
        if (num >= 0 && num < Items.Count && Items[num] != null)
        {
          stringBuilder.Append(GetItemText(Items[num], false) + ",");
        }
      }
      // Removes the comma left after the last extra.
      stringBuilder = new System.Text.StringBuilder(stringBuilder.ToString().TrimEnd(','));
    }
    return stringBuilder.ToString();
  }

  public virtual System.Collections.Generic.List<T> SelectedItems
  {
    get
    {
      System.Collections.Generic.List<T> list = new System.Collections.Generic.List<T>();
      T val = base.SelectedItem as T;
      if(val!= null)
      {
        list.Add(val);
      }
      for (int i = 0; i < multySelectedItemIndex.Count; i++)
      {
        int num = multySelectedItemIndex[i];
        if (num >= 0 && num < Items.Count)
        {
          T val2 = Items[num] as T;
          list.Add(val2);
        }
      }
      return list;
    }
    set
    {
      // Copy of the extras before the change, compared below to decide whether to raise
      // SelectedItemsChanged.
      System.Collections.Generic.List<int> list = new System.Collections.Generic.List<int>(multySelectedItemIndex);
      // The first element becomes the primary selection; the remaining elements become extras, and
      // any element not found in Items is dropped.
      T val = ((value != null) && (value.Count > 0)) ? value[0] : default(T);
      if ((value != null) && (value.Count > 1))
      {
        var newItems = value.ToList(); 
        multySelectedItemIndex.Clear();
        for (int i = 1; i < newItems.Count; i++)
        {
          int num = Items.IndexOf(newItems[i]);
          if (num >= 0)
          {
            multySelectedItemIndex.Add(num);
          }
        }
      }
      else if (multySelectedItemIndex.Count > 0)
      {
        multySelectedItemIndex.Clear();
      }
      
      // "All" compares against the primary item's ToString, so choosing that item alone also
      // counts as multi-selected.
      IsMultiSelected = multySelectedItemIndex.Count > 0 || val?.ToString() == "All";
      int num2 = Items.IndexOf(val);
      // True when the primary is not found or is already selected, so SelectedIndex is not changed
      // below. The event at the end is raised only in this case and only when the set of extras
      // changed, compared in sorted order.
      bool flag = num2 == -1 || num2 == base.selectedIndex;
      if (num2 != -1)
      {
        SelectedIndex = num2;
      }
      System.Collections.Generic.List<int> list2 = new System.Collections.Generic.List<int>(this.multySelectedItemIndex);
      bool flag2 = false;
      if (list.Count != list2.Count)
      {
        flag2 = true;
      }
      else
      {
        list.Sort();
        list2.Sort();
        for (int i = 0; i < list.Count; i++)
        {
          if (list[i] != list2[i])
          {
            flag2 = true;
            break;
          }
        }
      }
      if (flag && flag2 && SelectedItemsChanged != null)
      {
        SelectedItemsChanged(SelectedItems);
      }
    }
  }

  protected virtual string SelectedItemsString
  {
    get
    {
      return BuildSelectedText(-1);
    }
    // Parses "first,second,..." text: the first token becomes the primary selection and later
    // tokens become extras. Text without a comma clears the extras. An index cache serves the
    // lookups of the later tokens and is always dropped in the finally block.
    set
    {
      if (!string.IsNullOrEmpty(value) && value.Contains(','))
      {
        string[] array = value.Split(new char[]
        {
          ','
        }, StringSplitOptions.RemoveEmptyEntries);
        if (array.Length != 0)
        {
          value = array[0];
        }
        multySelectedItemIndex.Clear();
        try
        {
          BuildIndexCache();
          for (int i = 1; i < array.Length; i++)
          {
            int num = FindItemIndex(array[i]);
            if (num != -1)
            {
              multySelectedItemIndex.Add(num);
            }
          }
        }
        finally
        {
          ClearIndexCache();
        }
      }
      else if (multySelectedItemIndex.Count > 0)
      {
        multySelectedItemIndex.Clear();
      }
      IsMultiSelected = multySelectedItemIndex.Count > 0 || value == "All";
      // Runs after the cache is cleared, so the primary uses the linear search, including its
      // "All" handling.
      int num2 = FindItemIndex(value);
      if (num2 != -1)
      {
        SelectedIndex = num2;
      }
    }
  }

  public override object SelectedItem
  {
    get
    {
      return base.SelectedItem;
    }
    // Setting a single item drops every extra selection first.
    set
    {
      if (multySelectedItemIndex.Count > 0)
      {
        multySelectedItemIndex.Clear();
      }
      base.SelectedItem = value;
    }
  }

  public virtual T DefaultAllItem
  {
    get { return null; }
  }
  public override void CallEnterPress()
  {
    RaiseEditingFinish(true);
  }
  /// <summary>
  /// In design mode only allowEmptySelection is set, and no styling, tooltip or localization is
  /// applied.
  /// </summary>
  protected AdvancedLookup()
  {
    allowEmptySelection = true;
    if (AdvancedForm.myDesignMode)
    {
      return;
    }
    base.Name = "AdvancedLookup";
    this.MaximumSize = new Size(100, this.MaximumSize.Height);
    base.DropDownStyle = ComboBoxStyle.DropDown;
    base.TabStop = false;
    AutoComplete = true;
    OneItemMode = true;
    SelectAlways = false;
    TooltipTypes.ToolTipR.Instance().SetToolTip(this.comboTextBox, string.Empty, false, false);
    ThemeChanged();
    Localize();
  }

  /// <summary>
  /// Swaps the edit text for the pressed character and puts the caret after it.
  /// IgnoreSelectionOnFocus is raised while focusing; exceptions are swallowed, so the flag is
  /// always reset.
  /// </summary>
  public void SetFocus(KeyPressEventArgs e)
  {
    IgnoreSelectionOnFocus = true;
    try
    {
      if (DropDownStyle == ComboBoxStyle.DropDown)
      {
        comboTextBox.Focus();
        comboTextBox.Text = "";
        comboTextBox.Text += e.KeyChar.ToString();
        comboTextBox.SelectionStart = 1;
      }
    }

    catch
    {
    }
    IgnoreSelectionOnFocus = false; 
  }

  public void SelectFirstItem()
  {
    if (this.Items.Count > 0)
    {
      base.SelectedIndex = 0;
    }
  }

  protected override void OnCorrectLostFocus()
  {
    try
    {
      base.OnCorrectLostFocus();
      if (comboTextBox.Text == String.Empty || FindItemIndex(this.comboTextBox.Text) == -1)
      {
        base.SyncTextBoxWithSelectedIndex();
      }

      // ApplyCurrentText finishes editing itself when the text matches, so editing is finished
      // once.
      if (!ApplyCurrentText())
      {
        RaiseEditingFinish(true);
      }
    }
    catch
    {
    }
  }

  protected override void OnSelectedIndexChanged()
  {
    base.OnSelectedIndexChanged();
    // Listeners get the full SelectedItems list, or an empty list when the index is -1, out of
    // range or points at a null item.
    if (SelectedItemsChanged != null)
    {
      if (selectedIndex != -1 && selectedIndex < Items.Count && Items[selectedIndex] != null)
      {
        SelectedItemsChanged(this.SelectedItems);
      }
      else
      {
        SelectedItemsChanged(new System.Collections.Generic.List<T>());
      }
    }
    if (StandardSelectedItemsChanged != null)
    {
      StandardSelectedItemsChanged(this, new EventArgs());
    }
    UpdateTextTooltip();
  }

  protected override void OnSizeChanged(EventArgs e)
  {
    base.OnSizeChanged(e);
    UpdateTextTooltip();
  }

  private void UpdateTextTooltip()
  {
    // The full text is shown as a tooltip only when its measured width exceeds the control width
    // less 22 pixels; otherwise any tooltip is removed.
    if (TextRenderer.MeasureText(this.comboTextBox.Text, this.comboTextBox.Font).Width > base.Width - 22)
    {
      TooltipTypes.ToolTipR.Instance().SetTooltip(this.comboTextBox, this.comboTextBox.Text, base.TooltipDirection, default(Rectangle), false, false);
      return;
    }
    TooltipTypes.ToolTipR.Instance().RemoveTooltip(this.comboTextBox);
  }

  public event EventHandler StandardSelectedItemsChanged;

  public event Action<System.Collections.Generic.List<T>> SelectedItemsChanged;

  public event EditingFinishedHandler EditingFinished;

  /// <summary>
  /// itemsUpdating stays true during the rebuild, so OnTextContainInItemsCanChange does nothing
  /// until the finally block calls it once, on the UI thread through Invoke when needed. The
  /// current item is kept only if saveChoice is set. DefaultAllItem is added ahead of the items
  /// only when there is more than one new item. Exceptions during the rebuild are swallowed.
  /// </summary>
  protected virtual void AddItemsWithClear(System.Collections.Generic.List<object> newItems, bool saveChoice, object defValue, bool setFirstItemByDefault = true)
  {
    try
    {
      this.itemsUpdating = true;
      object value = null;
      if (selectedIndex != -1 && selectedIndex < Items.Count & saveChoice)
      {
        value = this.Items[this.selectedIndex];
      }
      this.Items.Clear();
      if (newItems.Count > 1 && UseAllItem)
      {
        this.Items.Add(DefaultAllItem);
      }
      this.Items.AddRange(newItems);
      SelectPreferredItem(value, defValue, setFirstItemByDefault);
    }
    catch (Exception)
    {
    }
    finally
    {
      this.itemsUpdating = false;
      if (base.InvokeRequired && base.IsHandleCreated)
      {
        base.Invoke((Action)delegate ()
        {
          this.OnTextContainInItemsCanChange();
        });
      }
      else
      {
        this.OnTextContainInItemsCanChange();
      }
    }
  }

  /// <summary>
  /// Tries three choices in order and stops at the first that works: the choice's text, then
  /// defValue's text, then, if allowed, the first item. For example, if the old choice "X" is gone
  /// but defValue "Y" is at index 3, index 3 is selected.
  /// </summary>
  protected void SelectPreferredItem(object choice, object defValue, bool setFirstItemByDefault)
  {
    if (choice != null)
    {
      int num = FindItemIndex(choice.ToString());
      if (num != -1)
      {
        base.SelectedIndex = num;
        return;
      }
    }
    if (defValue != null)
    {
      int num = FindItemIndex(defValue.ToString());
      if (num != -1)
      {
        base.SelectedIndex = num;
        return;
      }
    }
    if (setFirstItemByDefault)
    {
      SelectFirstItem();
    }
  }

  protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
  {
    // Enter and Escape act only while the list is closed. Right arrow with the caret at the end of
    // the text opens the drop-down by simulating a left click near the right edge. Every key still
    // goes on to the base handler.
    if (keyData == Keys.Return && !this.droppedDown)
    {
      ApplyCurrentText();
    }
    else if (keyData == Keys.Escape && !this.droppedDown)
    {
      RaiseEditingFinish(false);
    }
    else if (keyData == Keys.Right && this.comboTextBox.SelectionStart == this.comboTextBox.Text.Length)
    {
      OnDropDownButtonClicked(new MouseEventArgs(MouseButtons.Left, 0, base.Width - 20, 0, 0));
    }
    return base.ProcessCmdKey(ref msg, keyData);
  }

  /// <summary>
  /// Returns true only after it has applied the matched text and finished editing through
  /// CallEnterPress. With extras selected it never applies the typed text.
  /// </summary>
  protected virtual bool ApplyCurrentText()
  {
    if (multySelectedItemIndex.Count > 0)
    {
      return false;
    }
    if (FindItemIndex(this.comboTextBox.Text) != -1)
    {
      SelectedItemsString = this.comboTextBox.Text;
      comboTextBox.SelectAll();
      CallEnterPress();
      return true;
    }
    return false;
  }

  protected override void GetCurSplitButtonStyle(out Image image, out Brush background)
  {
    image = null;
    background = null;
  }

  /// <summary>
  /// Lower-cases the value and compares it with GetItemText(item, true). While the cache exists,
  /// only the cache is consulted, and the "All" shortcut is skipped. Without the cache, the first
  /// matching index wins; a null value gives -1.
  /// </summary>
  protected int FindItemIndex(string value)
  {
    int result = -1;
    if (value == null)
    {
      return result;
    }
    string value2 = value.ToLower();
    if (this.itemIndexCache != null)
    {
      if (!this.itemIndexCache.TryGetValue(value2, out result))
      {
        result = -1;
      }
      return result;
    }
    if (value2 == "All".ToLower() && this.Items.Contains(DefaultAllItem))
    {
      return this.Items.IndexOf(DefaultAllItem);
    }
    for (int i = 0; i < this.Items.Count; i++)
    {
      if (GetItemText(this.Items[i], true) == value2)
      {
        return i;
      }
    }
    return result;
  }

  /// <summary>
  /// Later items overwrite earlier ones that have the same text, so with duplicates the cache
  /// yields the last index, while the linear search yields the first.
  /// </summary>
  private void BuildIndexCache()
  {
    this.itemIndexCache = new Dictionary<string, int>();
    for (int i = 0; i < this.Items.Count; i++)
    {
      string itemText = GetItemText(this.Items[i], true);
      this.itemIndexCache[itemText] = i;
    }
  }

  private void ClearIndexCache()
  {
    this.itemIndexCache = null;
  }



  public override void ThemeChanged()
  {
    base.ThemeChanged();
    this.Font = AppContext2.Instance.GetFonts().GetDefaultFont();
    UpdateColor();
    this.Refresh();
  }

  protected virtual string MainTextKey
  {
    get { return null; }
  }

  protected virtual string HeaderTextKey
  {
    get { return null; }
  }

  /// <summary>
  /// Skipped until the handle exists, and rerun through Invoke on the shared UI-thread control when
  /// called from another thread. A match hides the hint; otherwise an error hint shows the
  /// translated header and main text keys.
  /// </summary>
  private void UpdateItemsHint(bool containsCurrentTextInItems)
  {
    if (!base.IsHandleCreated)
    {
      return;
    }
    if (Bindings2.ComboBoxHelper.UiThreadControl.InvokeRequired)
    {
      Bindings2.ComboBoxHelper.UiThreadControl.Invoke(new Action<bool>(UpdateItemsHint), new object[]
      {
        containsCurrentTextInItems
      });
      return;
    }
    if (containsCurrentTextInItems)
    {
      Controls2.ValidationHint.HideHint(this);
    }
    else
    {
      string key_mainText = Charting.Localization2.Translate(HeaderTextKey);
      string key_errorText = Charting.Localization2.Translate(MainTextKey);
      Controls2.ValidationHint.ShowHint(this, key_mainText, key_errorText, Controls2.HintKind.Error, true);
    }
    this.Refresh();
  }

  protected override void OnTextContainInItemsCanChange()
  {
    if (itemsUpdating)
    {
      return;
    }
    // Text counts as valid when auto-complete has candidates, when it exactly matches an item, or
    // when it is empty.
    UpdateItemsHint(this.autoCompleteItems.Count > 0 || FindItemIndex(comboTextBox.Text) != -1 || comboTextBox.Text == String.Empty);
  }
  public void RaiseEditingFinish(bool apply)
  {
    if (EditingFinished != null)
    {
      this.EditingFinished(this, apply);
    }
  }
  public override Rectangle TooltipArea
  {
    get
    {
      // Bounds is in the parent's coordinates, so the drop-down button strip is converted to
      // screen coordinates through the parent, and through the control itself when it has no
      // parent.
      var res = new Rectangle(this.Bounds.Right - DROPDOWNBUTTON_WIDTH, base.Bounds.Top, DROPDOWNBUTTON_WIDTH, base.Bounds.Height);

      return this.Parent?.RectangleToScreen(res) ?? this.RectangleToScreen(res);
    }
  }

  bool IContainsFocusSource.ContainsFocus => ContainsFocus;
}
