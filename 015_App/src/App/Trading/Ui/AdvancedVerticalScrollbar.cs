/*
 * Builds a one-row editor for a ControlStyle: a checkbox or bold label with the property caption,
 * a color combo, a width combo and a ScrollSelector, all writing into currentStyle. Assigning
 * Style runs UpdateLayoutMode, which hides editors whose style part is flagged null, loads current
 * values into the others and picks a layout code. ArrangeControls then turns that code into fixed
 * pixel positions, so the constructor must set Style before calling it. User edits go through the
 * change handlers into currentStyle and out through ValueChanged.
 */
using OrderEntry;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.util;
using Ui3;
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Collections.Generic;
using AppSettings;
using Localization;
using Theming;

namespace App.Trading.Ui
{
  /// <summary>Изменить стиль</summary>
  [ControlName("AdvancedVerticalScrollbar")]
  public class AdvancedVerticalScrollbar : UserControl, IAdvancedOption, IContentControl
  {
    private readonly string instanceGuid;
    private readonly ScrollSelector scrollSelector;
    private readonly AdvancedComboBox primaryComboBox;
    private readonly AdvancedComboBox countComboBox;
    private readonly AdvancedCheckBox enableCheckBox;
    private readonly AdvancedLabel titleLabel;
    /// <summary>
    /// Layout code set by UpdateLayoutMode and read by ArrangeControls: 4 to 7 when the enable
    /// checkbox is shown, 0 to 3 or 8 otherwise. A combination that matches no branch keeps the
    /// previous code.
    /// </summary>
    private int layout;
    /// <summary>
    /// The style being edited; every change handler writes into it before raising ValueChanged.
    /// </summary>
    private ControlStyle currentStyle;
    private System.ComponentModel.IContainer components;

    /// <summary>
    /// Уникальный ID
    /// </summary>
    public string Guid { get { return instanceGuid; } }

    public ControlStyle Style
    {
      get { return currentStyle; }
      // Setting reloads every part of the style into the child controls and recomputes the layout
      // code, but does not move any control; only ArrangeControls does that.
      set
      {
        currentStyle = value;
        UpdateLayoutMode();
      }
    }

    public AdvancedVerticalScrollbar(ControlStyle colorStyleWidth, DynProperty prop)
    {
      scrollSelector = new ScrollSelector();
      primaryComboBox = new AdvancedComboBox();
      countComboBox = new AdvancedComboBox();
      enableCheckBox = new AdvancedCheckBox();
      titleLabel = new AdvancedLabel();
      instanceGuid = StringHelper.GetUniqueKey();
      InitializeComponent();

      // The property comment wins as caption; the localized property name is used only when the
      // comment is null or empty.
      if (!string.IsNullOrEmpty(prop.PropertyComment))
        enableCheckBox.Text = prop.PropertyComment;
      else
        enableCheckBox.Text = Localizer.GetPropertyName(prop.Name);
      // The label repeats the checkbox caption; the end of the constructor decides which of the
      // two is shown.
      titleLabel.Text = enableCheckBox.Text;
      titleLabel.Font = ThemeManager.Current2().ThemePalette.Font_12px_bold;
      titleLabel.TextAlign = ContentAlignment.MiddleLeft;
      titleLabel.AutoSize = false;
      enableCheckBox.AutoSize = false;
      Margin = Padding.Empty;

      enableCheckBox.CheckedChanged += EnableCheckBox_CheckedChanged;
      if (primaryComboBox.Visible)
      {
        // Reinitialises the shared Utils.ColorSet from this style's color set. One combo item is
        // taken from Colors per entry of JoinStrings, so Colors is indexed up to that length.
        Utils.ColorSet = Utils.Init(colorStyleWidth.color_set);
        var itemsToAdd = new object[Utils.ColorSet.JoinStrings.Length];
        primaryComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
        primaryComboBox.MinDropDownWidth = 148;

        for (var i = 0; i < Utils.ColorSet.JoinStrings.Length; i++)
          itemsToAdd[i] = Utils.ColorSet.Colors[i];

        primaryComboBox.DrawItem += new DrawItemEventHandler(ACS.AdvancedComboBox_ColorDrawItem);
        // Attached before any selection is made, so the Style assignment below, which selects the
        // current color, can also run ComboBox_SelectedIndexChanged and raise ValueChanged.
        primaryComboBox.SelectedIndexChanged += ComboBox_SelectedIndexChanged;
        primaryComboBox.Items.AddRange(itemsToAdd);
      }

      if (countComboBox.Visible)
      {
        // Widths are 1 to 10 when the property has no variants or only a BorderVariant marker;
        // otherwise its variants, cast to int, sorted and deduplicated, e.g. {3, 1, 3} gives 1, 3.
        var widths = prop.ObjectVariants == null || (prop.ObjectVariants.Length == 1 && prop.ObjectVariants[0] is BorderVariant)
        ? Enumerable.Range(1, 10).ToList() : prop.ObjectVariants.Cast<int>().OrderBy(n => n).Distinct().ToList();

        countComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
        countComboBox.MinDropDownWidth = 120;
        countComboBox.DrawItem += ActionDispatcher.DrawWidthItem;
        countComboBox.Items.AddRange(widths.Cast<object>().ToArray());
        // Runs UpdateLayoutMode, which hides editors for null style parts and picks the layout
        // code that ArrangeControls uses below.
        Style = colorStyleWidth;

        // A border width not in the list falls back to the first item: border_width 4 with widths
        // 1..10 gives index 3, with widths 1, 3 gives index 0.
        int n = widths.IndexOf(colorStyleWidth.border_width);
        countComboBox.SelectedIndex = n < 0 ? 0 : n;
        // Attached after the initial selection, so loading the current width raises no
        // ValueChanged.
        countComboBox.SelectedIndexChanged += ComboBox_SelectedIndexChanged;
      }

      if (scrollSelector.Visible)
      {
        // UpdateLayoutMode has already hidden the selector if its style part is null, so a hidden
        // selector gets no handler.
        scrollSelector.SelectionChanged += ScrollSelector_SelectionChanged;
      }

      Dock = DockStyle.Fill;


      ArrangeControls();
      Height = 30;
      Controls.Add(scrollSelector);
      Controls.Add(countComboBox);
      Controls.Add(primaryComboBox);
      Controls.Add(titleLabel);

      // With a visible flag the checkbox replaces the title label. Calling the handler directly
      // syncs the editors' enabled state even when setting Checked in UpdateLayoutMode changed
      // nothing and fired no event.
      if (colorStyleWidth.visible)
      {
        Controls.Add(enableCheckBox);
        EnableCheckBox_CheckedChanged(this, EventArgs.Empty);
        titleLabel.Visible = false;
      }
    }

    /// <summary>
    /// Disables rather than hides the three editors; the checkbox itself stays enabled so it can
    /// turn them back on.
    /// </summary>
    private void SetControlsEnabled(bool visible)
    {
      scrollSelector.Enabled = visible;
      primaryComboBox.Enabled = visible;
      countComboBox.Enabled = visible;
    }

    /// <summary>
    /// Places children at fixed pixel offsets on row y = 0. The ScrollSelector is never sized here
    /// and keeps its own size; controls a case does not place keep their earlier location.
    /// </summary>
    private void ArrangeControls()
    {
      int pointStartX = 13;

      switch (this.layout)
      {
        case 8:
          titleLabel.Location = new Point(pointStartX, 0);
          titleLabel.Size = new Size(200, 21);

          // 145 + 74 = 219 is the x where the first editor starts in every layout.
          primaryComboBox.Location = new Point(145 + 74, 0);
          primaryComboBox.Size = new Size(98, 20);
          break;

        case 0:
          enableCheckBox.Location = new Point(-2, 0);
          enableCheckBox.Size = new Size(200, 21);

          titleLabel.Location = new Point(pointStartX, 0);
          titleLabel.Size = new Size(200, 21);

          primaryComboBox.Location = new Point(145 + 74, 0);
          primaryComboBox.Size = new Size(100 - 8, 20);

          countComboBox.Location = new Point(145 + 170, 0);
          countComboBox.Size = new Size(100 - 53, 20);

          scrollSelector.Location = new Point(366, 0);
          break;

        case 1:
          titleLabel.Location = new Point(pointStartX, 0);
          titleLabel.Size = new Size(200, 21);

          scrollSelector.Location = new Point(145 + 74, 0);

          // 350 - 75 = 275 puts the combo to the right of the scroll selector at 219.
          primaryComboBox.Location = new Point(350 - 75, 0);
          primaryComboBox.Size = new Size(144, 20);
          break;

        case 2:
          titleLabel.Location = new Point(pointStartX, 0);
          titleLabel.Size = new Size(200, 21);

          scrollSelector.Location = new Point(145 + 74, 0);

          countComboBox.Location = new Point(350 - 75, 0);
          countComboBox.Size = new Size(144, 20);
          break;

        case 3:
          titleLabel.Location = new Point(pointStartX, 0);
          titleLabel.Size = new Size(200, 21);

          primaryComboBox.Location = new Point(145 + 74, 0);
          primaryComboBox.Size = new Size(100 - 2, 20);

          countComboBox.Location = new Point(145 + 176, 0);
          countComboBox.Size = new Size(100 - 2, 20);
          break;

        case 4:
          enableCheckBox.Location = new Point(13, 0);
          enableCheckBox.Size = new Size(200, 21);

          primaryComboBox.Location = new Point(219, 0);
          primaryComboBox.Size = new Size(92, 20);

          countComboBox.Location = new Point(219 + 96, 0);
          countComboBox.Size = new Size(47, 20);

          scrollSelector.Location = new Point(366, 0);
          break;

        case 5:
          enableCheckBox.Location = new Point(13, 0);
          enableCheckBox.Size = new Size(200, 21);

          scrollSelector.Location = new Point(145 + 74, 0);

          primaryComboBox.Location = new Point(340 - 72, 0);
          primaryComboBox.Size = new Size(151, 20);
          break;

        case 6:
          enableCheckBox.Location = new Point(pointStartX, 0);
          enableCheckBox.Size = new Size(200, 21);

          scrollSelector.Location = new Point(145 + 74, 0);

          countComboBox.Location = new Point(350 - 75, 0);
          countComboBox.Size = new Size(144, 20);
          break;

        case 7:
          enableCheckBox.Location = new Point(13, 0);
          enableCheckBox.Size = new Size(200, 21);

          primaryComboBox.Location = new Point(145 + 74, 0);
          primaryComboBox.Size = new Size(100 - 2, 20);

          countComboBox.Location = new Point(145 + 176, 0);
          countComboBox.Size = new Size(100 - 2, 20);
          break;
        default: break;
      }
    }

    /// <summary>
    /// Each editor whose style part is null is hidden, and that visibility then picks the layout
    /// code.
    /// </summary>
    private void UpdateLayoutMode()
    {
      if (currentStyle.TriggerWidthStyleNull)
        scrollSelector.Visible = false;
      else
        scrollSelector.Values = currentStyle.AllowLongPosition;

      if (currentStyle.backColorNull)
        primaryComboBox.Visible = false;
      else if (currentStyle.width == 1)
        primaryComboBox.SelectedIndex = primaryComboBox.Items.IndexOf(3);
      else primaryComboBox.SelectedIndex = primaryComboBox.Items.IndexOf(currentStyle.width);

      if (currentStyle.borderWidthNull)
        countComboBox.Visible = false;
      else
      {
        int widthIndex = countComboBox.Items.IndexOf(currentStyle.border_width);
        countComboBox.SelectedIndex = widthIndex < 0 ? 0 : widthIndex;
      }

      if (currentStyle.visible)
        enableCheckBox.Checked = currentStyle.IsVisible;

      if (currentStyle.visible)
      {
        // E.g. with the visible flag set, color and width combos shown and the selector hidden,
        // the code is 7; without the flag the same case gives 3.
        if (primaryComboBox.Visible && countComboBox.Visible && scrollSelector.Visible)
          layout = 4;
        else
         if (primaryComboBox.Visible && countComboBox.Visible)
          layout = 7;
        else
         if (primaryComboBox.Visible && scrollSelector.Visible)
          layout = 5;
        else
           if (countComboBox.Visible && scrollSelector.Visible)
          layout = 6;
      }
      else
      {

        if (primaryComboBox.Visible && countComboBox.Visible && scrollSelector.Visible)
          layout = 0;
        else
           if (primaryComboBox.Visible && countComboBox.Visible)
          layout = 3;
        else
           if (primaryComboBox.Visible && scrollSelector.Visible)
          layout =
            1;
        else
           if (countComboBox.Visible && scrollSelector.Visible)
          layout = 2;
        else
          if (primaryComboBox.Visible && !scrollSelector.Visible && !countComboBox.Visible)
          layout = 8;
      }
    }

    /// <summary>
    /// Raises ValueChanged with empty args; with no subscribers nothing happens.
    /// </summary>
    private void OnValueChanged()
    {
      if (ValueChanged != null) ValueChanged(this, EventArgs.Empty);
    }

    private void EnableCheckBox_CheckedChanged(object sender, EventArgs e)
    {
      currentStyle.IsVisible = enableCheckBox.Checked;
      SetControlsEnabled(enableCheckBox.Checked);
      // The change is reported only while the checkbox is visible, but the style and enabled state
      // are updated either way.
      if (enableCheckBox.Visible) OnValueChanged();
    }

    private void ScrollSelector_SelectionChanged(object sender, EventArgs e)
    {
      currentStyle.AllowLongPosition = scrollSelector.Values;
      OnValueChanged();
    }

    private void ComboBox_SelectedIndexChanged(object sender, EventArgs e)
    {
      // The selected item's text is matched against the dash captions; on a match the caption's
      // string key is parsed to int, otherwise the item itself must unbox as int.
      object obj2 = ((AdvancedComboBox)sender).SelectedItem;

      foreach (System.Collections.DictionaryEntry entry in DashCaptions.Dash)
      {
        if (((string)entry.Value) == obj2.ToString())
        {
          obj2 = int.Parse((string)entry.Key);
          break;
        }
      }

      // One handler serves both combos; the sender decides whether border_width or width is
      // written.
      if (((AdvancedComboBox)sender) == countComboBox)
        currentStyle.border_width = (int)obj2;
      else
        currentStyle.width = (int)obj2;

      OnValueChanged();
    }

    public event EventHandler ValueChanged;

    /// <summary>
    /// Only the scroll selector is told about the theme; the rest is just repainted.
    /// </summary>
    public void ThemeChanged()
    {
      scrollSelector.ThemeChanged();
      Refresh();
    }

    protected override void Dispose(bool disposing)
    {
      // Disposes the designer container only for an explicit dispose, then lets the base release
      // the child controls.
      if (disposing && components != null) components.Dispose();
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      components = new System.ComponentModel.Container();
      AutoScaleMode = AutoScaleMode.None;
    }
  }
}
