/*
 * Builds the rows of a properties panel from a list of property fields and handles the buttons of
 * the properties dialog: Apply, OK, Cancel, closing, scheme defaults and resets.
 * BuildPropertyControls clears a scrollable panel and lays out, top to bottom, an optional group
 * header, a label and an editor control for each shown field, carrying one running y position
 * through AddControlToPanel. RefreshIfChanged later scans those controls through their
 * BindingRelation tags and calls a repopulate handler when a field's visibility or refresh flag
 * has changed. The button handlers hand the edited field list to the configured appliers, pages
 * and SettingsSource, and track HasChanges and applied so that closing can warn about unsaved
 * edits.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using com.TalnoNor.Trading.controls.element;
using com.TalnoNor.Trading.util;
using com.TalnoNor.Trading.controls;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using SchemePropertiesOwner = Charting.ISchemeStore;
using NamedScheme = Charting.INamed;

namespace App.Binding {
    public partial class PropertiesForm : com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedForm {
        /// <summary>
        /// Static so it can fill any AdvancedScrollablePanel, not just this form's. It works in two
        /// passes over properties: the first only prepares fields, the second creates controls.
        /// Entries that are not ConnectionField are skipped in both passes. A field is shown only
        /// if its Group is not "property.hidden", its Name is non-empty and its English translation
        /// is not "#hidden#". fixedWidth of -1 means use the panel's current width.
        /// </summary>
        public static void BuildPropertyControls(AdvancedControls.AdvancedScrollablePanel
            scrollablePanel, ArrayList properties,
            RefreshHandler UpdatePropertyRelation, Action<AppPaths.ConnectionField> valueChangedFunc,
            bool advancedMode,
            bool transparentBackColor,
            bool useGroupsSeparator,
            int fixedWidth = -1,
            ControlLayout.LabelLayoutSettings settings = null,
            int highDistanceBetweenControls = 8,
            int leftOffset = 15) {
            if (settings == null) {
                settings = ControlLayout.LabelLayoutSettings.Default;
            }
            // num is the usable row width that every branch below sizes its controls from.
            int num = fixedWidth == -1 ? scrollablePanel.Width : fixedWidth;
            // y is the running vertical position, started from settings.MaxWidth when that is set
            // and from 16 otherwise; each AddControlToPanel call takes it by reference so it
            // carries from one row to the next.
            int y = settings.MaxWidth == null ? 16 : settings.MaxWidth.Value;
            int subW = 25;
            int marginLeft = leftOffset;
            // The panel is hidden and its layout suspended while it is rebuilt, and both are
            // undone at the end.
            scrollablePanel.Visible = false;
            scrollablePanel.SuspendLayout();
            // Existing controls are removed first, so calling this again on the same panel
            // rebuilds it rather than adding a second set.
            KillContent(scrollablePanel.GetControls());

            AppPaths.ConnectionField tDefinit;
            string separatorText = null;
            var groupNames = new ArrayList();
            var isFirst = true;
            for (int i = 0; i < properties.Count; i++) {
                tDefinit = properties[i] as AppPaths.ConnectionField;
                if (tDefinit == null) continue;

                if ((tDefinit.Group != "property.hidden")
                    && !string.IsNullOrEmpty(tDefinit.Name)
                    && (global::Charting.Localization2.TranslateIn(tDefinit.Name, "en") != "#hidden#")
                    && tDefinit.IsVisible)
                {
                    // Done in the first pass, before any control exists, so the HeaderText field
                    // already has RestoreNewLines as its formatter when CreateControl is called
                    // for it in the second pass.
                    if (tDefinit.Name == "HeaderText") {
                        tDefinit.ValueFormatter = RestoreNewLines;
                    }

                    if (!groupNames.Contains(tDefinit.GroupName)) {
                        groupNames.Add(tDefinit.GroupName);
                    }
                }
            }

            for (int j = 0; j < properties.Count; j++) {
                tDefinit = properties[j] as AppPaths.ConnectionField;
                if (tDefinit == null) continue;

                // Same filter as the first pass except IsVisible. Invisible fields still get
                // controls here, with the visibility passed on to AddControlToPanel, so
                // RefreshIfChanged can find their controls.
                if ((tDefinit.Group != "property.hidden")
                    && !string.IsNullOrEmpty(tDefinit.Name)
                    && (global::Charting.Localization2.TranslateIn(tDefinit.Name, "en") != "#hidden#"))
                {
                    AdvancedLabel label = null;
                    Control c = null;

                    // A header is emitted when a visible field's GroupName differs from that of
                    // the last header. Only the last group is remembered, so a group that comes
                    // back after another group gets a second header.
                    if (tDefinit.GroupName != separatorText
                        && isFirst && useGroupsSeparator
                        && tDefinit.IsVisible) {
                        string origSeparatorText = tDefinit.GroupName;
                        string localizedSeparatorText = origSeparatorText;
                        // A leading "#...#" prefix is cut from the header text. For example
                        // "#2#Colors" becomes "Colors". Text that starts with "#" but has no
                        // second "#" is left unchanged.
                        if (localizedSeparatorText.StartsWith("#")) {
                            int endHashPos = localizedSeparatorText.IndexOf('#', 1);
                            if (endHashPos != -1) {
                                localizedSeparatorText = localizedSeparatorText.Substring(endHashPos + 1);
                            }
                        }

                        // Translated only when the localizer knows the key; otherwise the stripped
                        // group text is shown as it is.
                        if (global::Localization.Localizer.HasKey(localizedSeparatorText)) {
                            localizedSeparatorText = global::Charting.Localization2.Translate(localizedSeparatorText);
                        }

                        Forms2.GroupHeaderLabel t4;
                        {
                            t4 = new Forms2.GroupHeaderLabel();
                            t4.Text = localizedSeparatorText;
                            // The header's Name is built from Group while its text comes from
                            // GroupName.
                            t4.Name = tDefinit.Group + ".label";
                        }
                        t4.Anchor = AnchorStyles.Top | AnchorStyles.Left;
                        AddControlToPanel(t4, ref y, true, settings, highDistanceBetweenControls, 15);
                        t4.Left = 1;
                        // The header spans the row width less one pixel on each side, starting at
                        // x = 1.
                        t4.Width = num - 2 - 0;
                        scrollablePanel.GetControls().Add(t4);
                        separatorText = tDefinit.GroupName;
                    }

                    // When TryAddCustomControl has placed the field itself, nothing below runs for
                    // it, and label and c stay null, so the flag handling after this block is
                    // skipped too.
                    if (!TryAddCustomControl(scrollablePanel, tDefinit, properties,
                        UpdatePropertyRelation, valueChangedFunc, transparentBackColor, ref y, settings)) {
                        // Each type code below gets its own size and position and no separate
                        // label. Only the final else branch builds a label and an editor pair.
                        if (tDefinit.TypeCode == 182)
                        {
                            c = CreateControl(tDefinit, properties, UpdatePropertyRelation, valueChangedFunc);
                            c.BackColor = Color.Transparent;
                            c.Anchor = AnchorStyles.Top | AnchorStyles.Left;
                            // subW (25) is kept free on the right of these full-row controls.
                            c.Width = num - subW;
                            AddControlToPanel(c, ref y, tDefinit.IsVisible, settings, highDistanceBetweenControls, 15);
                            scrollablePanel.GetControls().Add(c);
                        }
                        else if (tDefinit.TypeCode == 191)
                        {
                            c = CreateControl(tDefinit, properties, UpdatePropertyRelation, valueChangedFunc);
                            c.BackColor = Color.Transparent;
                            c.Width = num;
                            // Unlike the other branches, this one passes -1 as the last layout
                            // argument and uses the full row width.
                            AddControlToPanel(c, ref y, tDefinit.IsVisible, settings, highDistanceBetweenControls, -1);
                            scrollablePanel.GetControls().Add(c);
                        }
                        else if (tDefinit.TypeCode == 186 || tDefinit.TypeCode == 216) {
                            c = CreateControl(tDefinit, properties, UpdatePropertyRelation, valueChangedFunc);
                            c.BackColor = Color.Transparent;
                            c.Anchor = AnchorStyles.Top | AnchorStyles.Left;
                            c.Width = num - subW;
                            AddControlToPanel(c, ref y, tDefinit.IsVisible, settings, highDistanceBetweenControls, 15);
                            // After layout, the control is moved to leftOffset horizontally while
                            // keeping the top chosen by AddControlToPanel.
                            c.Location = new Point(marginLeft, c.Location.Y);
                            if (!string.IsNullOrEmpty(tDefinit.Tooltip))
                            {
                                // The hint area covers the left half of the control plus 2 pixels
                                // and starts 7 pixels below its top.
                                var r4 = new Rectangle(c.Left, c.Top + 7, c.Width / 2 + 2, c.Height);
                                scrollablePanel.GetControls().Add(CreateHintControl(r4, tDefinit.Tooltip));
                            }

                            scrollablePanel.GetControls().Add(c);
                        }
                        else if (tDefinit.TypeCode == 56)
                        {
                            c = CreateControl(tDefinit, properties, UpdatePropertyRelation, valueChangedFunc);
                            c.Anchor = AnchorStyles.Top | AnchorStyles.Left;
                            c.Width = num - subW;
                            AddControlToPanel(c, ref y, tDefinit.IsVisible, settings, highDistanceBetweenControls, 15);
                            scrollablePanel.GetControls().Add(c);
                        }
                        else if (tDefinit.TypeCode == 187) {
                            c = CreateControl(tDefinit, properties, UpdatePropertyRelation, valueChangedFunc);
                            c.BackColor = Color.Transparent;
                            c.Anchor = AnchorStyles.Top | AnchorStyles.Left;
                            c.Width = num - 2;
                            AddControlToPanel(c, ref y, tDefinit.IsVisible, settings, highDistanceBetweenControls, 15);
                            c.Location = new Point(2, c.Location.Y);
                            // The scrollbar offset uses the same column that editors use in the
                            // default branch: OffsetY when it is set and the layout is not
                            // Aligned, otherwise settings.GetValueX. It is shifted by 2 to match
                            // the control's left of 2.
                            int val2 = settings.OffsetY == null || settings.LabelPosition == ControlLayout.LayoutMode.Aligned
                                ? settings.GetValueX(num, 0)
                                : settings.OffsetY.Value;
                            ((ChartControls.AdvancedVerticalScrollbar)c).Offset = val2 - 2;
                            scrollablePanel.GetControls().Add(c);
                        }
                        else if (tDefinit.TypeCode == 188) {
                            c = CreateControl(tDefinit, properties, UpdatePropertyRelation, valueChangedFunc);
                            c.BackColor = Color.Transparent;
                            c.Anchor = AnchorStyles.Top | AnchorStyles.Left;
                            c.Width = num - subW;
                            AddControlToPanel(c, ref y, tDefinit.IsVisible, settings, highDistanceBetweenControls, 15);
                            c.Location = new Point(marginLeft, c.Location.Y);
                            scrollablePanel.GetControls().Add(c);
                        }
                        else if (tDefinit.TypeCode == 214)
                        {
                            c = CreateControl(tDefinit, properties, UpdatePropertyRelation, valueChangedFunc);
                            c.Anchor = AnchorStyles.Top | AnchorStyles.Left;
                            // The height is tied to the panel: 100 pixels less than the panel's
                            // current height.
                            c.Height = scrollablePanel.Height - 100;
                            AddControlToPanel(c, ref y, tDefinit.IsVisible, settings, highDistanceBetweenControls, 15);
                            c.Location = new Point(3, c.Location.Y);
                            scrollablePanel.GetControls().Add(c);
                        }
                        else if (tDefinit.TypeCode == 224) {
                            c = CreateControl(tDefinit, properties, UpdatePropertyRelation, valueChangedFunc);
                            c.Anchor = AnchorStyles.Top | AnchorStyles.Left;
                            c.Height = 25;
                            c.Width = scrollablePanel.Width;
                            AddControlToPanel(c, ref y, tDefinit.IsVisible, settings, highDistanceBetweenControls, 15);
                            // The control is panel-wide and starts 3 pixels left of the panel's
                            // edge.
                            c.Location = new Point(-3, c.Location.Y);
                            scrollablePanel.GetControls().Add(c);
                        }
                        else {
                            c = CreateControl(tDefinit, properties, UpdatePropertyRelation, valueChangedFunc);
                            // Default row: a label, then the editor to its right or below it,
                            // depending on settings.LabelPosition.
                            label = new AdvancedLabel();
                            label.Text = !String.IsNullOrEmpty(tDefinit.LocalizedName)
                                ? tDefinit.LocalizedName
                                : global::Charting.Localization2.Translate(tDefinit.Name);
                            label.Name = tDefinit.Name + ".label";
                            label.Font = ThemeManager.GetCurrent().GetFonts()
                                .GetTextFont();
                            label.Anchor = AnchorStyles.Top | AnchorStyles.Left;
                            label.TextAlign = ContentAlignment.MiddleLeft;
                            // Without OffsetX the label takes about half the row: num / 2 - 11.
                            // For example, num = 300 gives a width of 139.
                            label.Width = settings.OffsetX == null ? (num / 2) - (20 + 0 - 9) : settings.OffsetX.Value;
                            // With LabelAbove off, the label has zero height and is hidden.
                            label.Height = settings.LabelAbove ? settings.RowHeight : 0;
                            label.Visible = settings.LabelAbove;
                            // Except in Stacked mode, the label and the editor are given the
                            // taller of their two heights, so both share one row height.
                            if (settings.LabelPosition != ControlLayout.LayoutMode.Stacked) {
                                if (label.Height < c.Height) {
                                    label.Height = c.Height;
                                }
                                else {
                                    c.Height = label.Height;
                                }
                            }

                            // An empty or whitespace label is not added to the panel. It still
                            // gets Top = y and a zero height, so GetValueY below places the editor
                            // at the current y.
                            if (string.IsNullOrWhiteSpace(label.Text)) {
                                label.Top = y;
                                label.Height = 0;
                            }
                            else {
                                AddControlToPanel(label, ref y, tDefinit.IsVisible, settings, highDistanceBetweenControls, leftOffset);
                                if (!string.IsNullOrEmpty(tDefinit.Tooltip)) {
                                    scrollablePanel.GetControls().Add(CreateHintControl(label.Bounds, tDefinit.Tooltip));
                                }

                                scrollablePanel.GetControls().Add(label);
                            }

                            // WinForms throws ArgumentException when a control that does not
                            // support transparent back colors is given Color.Transparent. The
                            // empty catch keeps such controls at their own color. Text, combo and
                            // numeric editors are excluded from transparency on purpose.
                            try {
                                if (transparentBackColor) {
                                    if (!(c is com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedTextBox
                                        || c is com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedComboBox
                                        || c is com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedNumeric)) {
                                        c.BackColor = Color.Transparent;
                                    }
                                }
                            }
                            catch {
                            }


                            // With search options, the editor is wrapped in a NumericContainer,
                            // and the wrapper is what gets positioned and added to the panel.
                            if (tDefinit.SearchOptions != null) {
                                //with search

                                object t = c.Tag;
                                c = new App.Trading.Ui.NumericContainer(c) {
                                    EasySearch = tDefinit.SearchOptions.EasySearch,
                                    SearchServer = tDefinit.SearchOptions.SearchServer,
                                    AllowWrongValues = tDefinit.SearchOptions.AllowWrongValues
                                };
                                c.Tag = t;
                            }

                            c.Anchor = settings.Anchor;
                            // The editor column is OffsetY when it is set and the layout is not
                            // Aligned; otherwise settings.GetValueX computes it from num and the
                            // label's left.
                            c.Left = settings.OffsetY == null || settings.LabelPosition == ControlLayout.LayoutMode.Aligned
                                ? settings.GetValueX(num, label.Left)
                                : settings.OffsetY.Value;
                            c.Top = settings.GetValueY(label.Location.Y, label.Height);
                            // Every default-branch editor starts at settings.DefaultWidth, or 200
                            // when that is -1, before the two type codes below override the width.
                            c.Width = settings.DefaultWidth != -1 ? settings.DefaultWidth : 200;

                            if (tDefinit.TypeCode == 211) {
                                c.Left = leftOffset;
                                c.Width = num - subW;
                            }
                            else if (tDefinit.TypeCode == 21) {
                                c.Left = 0;
                                c.Width = num;
                            }

                            // In Stacked mode the editor is not placed through AddControlToPanel,
                            // so y is advanced here by its height, plus 5 when there is no label
                            // text.
                            if (settings.LabelPosition == ControlLayout.LayoutMode.Stacked) {
                                y += c.Height + (string.IsNullOrWhiteSpace(label.Text) ? 5 : 0);
                            }

                            scrollablePanel.GetControls().Add(c);

                            // The name is set after the control is added, which replaces any name
                            // CreateControl gave it, including the wrapper's.
                            if (!string.IsNullOrEmpty(tDefinit.ControlName))
                                c.Name = tDefinit.ControlName;
                        }
                    }

                    if (label != null) {
                        // In read-only layouts the label carries the field name in its Tag.
                        if (settings.IsReadOnly) {
                            label.Tag = tDefinit.Name;
                        }
                    }

                    // Both flags move the label to y = -1000, out of view, instead of removing it.
                    if (label != null && (tDefinit.Flags.HasFlag(AppPaths.PropertyFlags.HideLabel)
                        || tDefinit.Flags.HasFlag(AppPaths.PropertyFlags.StretchToLabel))) {
                        label.Top = -1000;
                        if (tDefinit.Flags.HasFlag(AppPaths.PropertyFlags.StretchToLabel)) {
                            // Stretching keeps the editor's right edge and moves its left edge to
                            // the label's left. For example, with label.Left = 15 and c.Right =
                            // 315, the editor gets x = 15 and width 300.
                            int subSize = c.Right - label.Left;
                            c.Bounds = new Rectangle(label.Left, c.Bounds.Y, subSize, c.Height);
                        }
                    }
                }
            }

            // A final empty label is laid out after all rows, which reserves space at the bottom.
            // It is visible only when the layout is not Aligned and settings.IsRequired is false.
            AdvancedLabel advancedLabel = new AdvancedLabel();
            advancedLabel.Visible = settings.LabelPosition != ControlLayout.LayoutMode.Aligned && !settings.IsRequired;
            AddControlToPanel(advancedLabel, ref y, true, settings, highDistanceBetweenControls, 15);
            scrollablePanel.GetControls().Add(advancedLabel);

            scrollablePanel.ResumeLayout();
            // Called once after all rows exist, so the relation update sees the complete control
            // set before the panel is shown again.
            UpdatePropertyRelation?.Invoke();
            scrollablePanel.Visible = true;
        }

        private void ReloadProperties() {
            // UpdateContent is the repopulate handler here, so a detected change makes the form
            // rebuild its content.
            RefreshIfChanged(contentPanel, UpdateContent);
        }

        /// <summary>
        /// Only controls whose Tag is a BindingRelation are inspected. Each one gets its Enabled
        /// state from its field. The scan stops at the first field whose IsVisible differs from
        /// WasVisible or whose NeedsRefresh is set, so controls after that one are not synced in
        /// this pass. The handler is not called if it is null or if nothing changed.
        /// </summary>
        public static void RefreshIfChanged(AdvancedControls.AdvancedScrollablePanel settingsTable, RefreshHandler repopulatePropertiesHandler) {
            bool propListChanged = false;
            for (int i = 0; i < settingsTable.GetControls().Count; i++)
            {
                if (settingsTable.GetControls()[i].Tag is BindingRelation) {
                    var data = (BindingRelation) settingsTable.GetControls()[i].Tag;
                    settingsTable.GetControls()[i].Enabled = data.Field.Enabled;

                    if (data.WasVisible != data.Field.IsVisible || data.Field.NeedsRefresh) {
                        propListChanged = true;
                        break;
                    }
                }
            }

            if (propListChanged && repopulatePropertiesHandler != null) {
                repopulatePropertiesHandler.Invoke();
            }
        }

        /// <summary>
        /// The form edits copies of the fields (ConnectionField.CopyOf), in list order, without entries
        /// that are not fields or whose names are ignored, so indexes can differ from the input list.
        /// </summary>
        public static ArrayList GetPropertyValues(ArrayList array, HashSet<string> propsToIgnore = null) {
            // Only PropertyItem entries are copied. A null propsToIgnore means nothing is skipped.
            ArrayList result = new ArrayList(array.Count);

            for (int i = 0; i < array.Count; i++) {
                if (array[i] is ChartStyles.PropertyItem) {
                    if (propsToIgnore == null || !propsToIgnore.Contains(((ChartStyles.PropertyItem) array[i])
                        .Name)) {
                        result.Add(AppPaths.ConnectionField.CopyOf((ChartStyles.PropertyItem) array[i]));
                    }
                }
            }

            return result;
        }

        public string SelectedSchemeName {
            get {
                // Null when no scheme is selected; otherwise the selected scheme's Category.
                if (currentScheme != null)
                    return currentScheme.Category;
                return null;
            }
        }

        public object GetPropertiesCopy() {
            // A new ArrayList holding the same field objects, so each receiver gets its own list
            // but shares the field instances.
            return new ArrayList(properties);
        }

        public bool HasChanges {
            get { return hasChanges; }
            set {
                hasChanges = value;
                // The Apply button is enabled exactly while there are unsaved changes.
                applyButton.Enabled = hasChanges;
            }
        }

        protected override void Dispose(bool disposing) {
            // The form detaches from one of two SettingsChanged events, chosen by the same
            // Utils.IsKpcEnabled flag.
            if (Utils.IsKpcEnabled) {
                TalnoNor.Workspaces.WorkspaceManager.Instance.SettingsChanged -= OnWorkspaceSettingsChanged;
            }
            else {
                MainForm.Instance.SettingsChanged -= OnMainFormSettingsChanged;
            }

            SettingsSource = null;
            // The foreach casts every element to ConnectionField, so properties must hold only
            // that type here. The callbacks are cleared before the list is emptied, because after
            // Clear the fields can no longer be reached through it.
            foreach (AppPaths.ConnectionField prop in properties) {
                prop.ChangedCallback = null;
            }

            properties.Clear();
            SettingsSource = null;
            currentScheme = null;

            if (disposing && components != null) components.Dispose();

            // Only pages that implement ISettingsNotifier are detached from OnSettingsPageChanged.
            foreach (var item in pages) {
                if (item is ISettingsNotifier) {
                    ((ISettingsNotifier)item).SettingsChanged -= OnSettingsPageChanged;
                }
            }

            base.Dispose(disposing);
        }

        private void OnPropertyChanged(AppPaths.ConnectionField prop) {
            // Any field change, including a call with a null field, enables Apply. Fields whose
            // Source is a DynamicProductSource are also passed to ProductNotificationSync.
            HasChanges = true;
            if (prop?.Source is Products.DynamicProductSource) {
                ControlLayout.ProductNotificationSync.ResolveDynamicProperty(prop);
            }
        }

        private void OnApplyClicked(object sender, EventArgs e) {
            // applied is set first so that a later close does not raise the unsaved-changes prompt
            // in OnClosing.
            applied = true;
            if (changeApplier != null) {
                // Each receiver gets its own list copy: changeApplier, callbackApplier,
                // extraChangeApplier, the SettingsSource callback and finally appliedCallback, in
                // that order. Null receivers are skipped.
                changeApplier.ApplyProperties(GetPropertiesCopy() as System.Collections.ArrayList);
            }

            if (callbackApplier != null) {
                callbackApplier.ApplyProperties(GetPropertiesCopy() as System.Collections.ArrayList);
            }

            if (extraChangeApplier != null) {
                extraChangeApplier.ApplyChanges();
            }

            if (SettingsSource != null) {
                SettingsSource.callBack(GetPropertiesCopy() as System.Collections.ArrayList);
            }

            if (appliedCallback != null) {
                appliedCallback();
            }

            // The form stays open after Apply. Clearing HasChanges disables the Apply button until
            // the next edit.
            HasChanges = false;
        }

        public bool DefaultButtonsVisible {
            // Shows or hides both scheme-default buttons together.
            set { loadDefaultButton.Visible = setDefaultButton.Visible = value; }
        }

        private void OnSetDefaultClicked(object sender, EventArgs e) {
            // Works only when SettingsSource is a scheme store; otherwise the click does nothing.
            if (SettingsSource is SchemePropertiesOwner) {
                for (int j = 0; j < pages.Count; j++) {
                    // Each page gets the form's own properties list, not a copy, when it
                    // implements one of the applier interfaces. Other pages commit through
                    // ApplyChanges.
                    if (pages[j] is IPropertiesApplier) {
                        (pages[j] as IPropertiesApplier).ApplyProperties(properties);
                    }
                    else if (pages[j] is IPropertiesCallbackApplier) {
                        (pages[j] as IPropertiesCallbackApplier).ApplyProperties(properties);
                    }
                    else {
                        pages[j].ApplyChanges();
                    }
                }

                ArrayList resultArr = GetPropertiesCopy() as System.Collections.ArrayList;

                ((SchemePropertiesOwner) SettingsSource).TemplateMode = true;
                SettingsSource.callBack(resultArr);
                ((SchemePropertiesOwner) SettingsSource).TemplateMode = false;
                ((SchemePropertiesOwner) SettingsSource).SaveSchemeDefault();
            }
        }

        private void OnResetToMyClicked(object sender, EventArgs e) {
            try {
                // Works only with a scheme store. Any exception is logged instead of escaping the
                // click handler.
                if (SettingsSource is SchemePropertiesOwner) {
                    ((SchemePropertiesOwner) SettingsSource).LoadSchemeMyProperties();
                    // The store's Properties list is read after LoadSchemeMyProperties, so the
                    // controls and appliers show the reloaded values.
                    ArrayList props = SettingsSource.Properties;

                    // Unlike the factory reset, this does not set HasChanges.
                    UpdateControls(props);

                    if (changeApplier != null) {
                        changeApplier.LoadProperties(props);
                    }

                    if (callbackApplier != null) {
                        callbackApplier.LoadProperties(props);
                    }
                }
            }
            catch (Exception xe) {
                Utils.LogException(xe);
            }
        }

        private void OnResetToFactoryClicked(object sender, EventArgs e) {
            try {
                if (SettingsSource is SchemePropertiesOwner) {
                    // The factory defaults come back as a separate list, and
                    // ConnectionField.CopyValues combines it with the store's current Properties
                    // list. The current list is then shown in the controls and passed to both
                    // appliers.
                    ArrayList props = ((SchemePropertiesOwner) SettingsSource).LoadSchemeDefaultProperties();
                    ArrayList mpro = SettingsSource.Properties;

                    AppPaths.ConnectionField.CopyValues(mpro, props);
                    UpdateControls(mpro);

                    if (changeApplier != null) {
                        changeApplier.LoadProperties(mpro);
                    }

                    if (callbackApplier != null) {
                        callbackApplier.LoadProperties(mpro);
                    }

                    // The reset counts as an unsaved edit, so Apply is enabled and closing without
                    // applying warns.
                    HasChanges = true;
                }
            }
            catch (Exception xe) {
                Utils.LogException(xe);
            }
        }

        public void ApplyLocalizedText() {
            // A custom title is kept. Otherwise a NamedScheme source gives the translated scheme
            // name followed by the translated common suffix, and any other source gives the
            // generic title.
            if (!hasCustomTitle) {
                if (SettingsSource is NamedScheme) {
                    Text = global::Charting.Localization2.Translate(((NamedScheme) SettingsSource).Name) + " " +
                           global::Charting.Localization2.Translate("screen.properties.common");
                }
                else {
                    Text = global::Charting.Localization2.Translate("screen.properties.title");
                }
            }

            menuItem1.Text = global::Charting.Localization2.Translate("screen.properties.applyToAll");
            menuItem2.Text = global::Charting.Localization2.Translate("screen.properties.apply");
            okButton.Text = global::Charting.Localization2.Translate("screen.properties.ok");
            cancelButton.Text = global::Charting.Localization2.Translate("screen.properties.cancel");
            applyButton.Text = global::Charting.Localization2.Translate("screen.properties.apply");
            setDefaultButton.Text = global::Charting.Localization2.Translate("screen.properties.butLayoutSetDef");
            loadDefaultButton.Text = global::Charting.Localization2.Translate("screen.properties.butLayoutLoadDef");
            resetToMyItem.Text = global::Charting.Localization2.Translate("screen.properties.butResetToMy");
            resetToFactoryItem.Text = global::Charting.Localization2.Translate("screen.properties.butResetToFactory");
        }

        private void OnOkClicked(object sender, EventArgs e) {
            // Sets DialogResult only. Nothing is applied here, and setting DialogResult on a modal
            // form closes it.
            applied = true;
            DialogResult = DialogResult.OK;
        }

        private void OnOkApplyClicked(object sender, EventArgs e) {
            // Does nothing unless the form is in Normal mode.
            if (formMode == ControlLayout.FormMode.Normal) {
                applied = true;
                // Order of steps: the applyChangesTarget, then the grid colors, then each page (by
                // applier interface, or by ApplyChanges), then the SettingsSource callback with a
                // list copy, and finally the form closes.
                if (applyChangesTarget != null) {
                    applyChangesTarget.ApplyChanges();
                }

                App.Grid.GridColorUpdater.GetInstance().ApplyColors();

                for (int j = 0; j < pages.Count; j++) {
                    if (pages[j] is IPropertiesApplier) {
                        (pages[j] as IPropertiesApplier).ApplyProperties(properties);
                    }
                    else if (pages[j] is IPropertiesCallbackApplier) {
                        (pages[j] as IPropertiesCallbackApplier).ApplyProperties(properties);
                    }
                    else {
                        pages[j].ApplyChanges();
                    }
                }

                if (SettingsSource != null) {
                    SettingsSource.callBack(GetPropertiesCopy() as System.Collections.ArrayList);
                }

                DialogResult = DialogResult.OK;
                Close();
            }
        }

        protected override void OnClosing(CancelEventArgs e) {
            // The prompt appears only when there are unsaved changes, nothing was applied and
            // showWarningOnClose is set. Answering No, or closing the box, cancels the close; Yes
            // lets the form close without applying.
            if (hasChanges) {
                if (!applied) {
                    if (showWarningOnClose) {
                        DialogResult dr = OrderEntry2.AdvancedMessageBox.ShowWithFocus(global::Charting.Localization2.Translate("screen.properties.unsavedChanges"),
                            Text,
                            MessageBoxButtons.YesNo,
                            com.TalnoNor.Trading.controls.element.AdvancedMessageBoxIcon.Question, true, this,
                            null, true, "", OrderEntry2.MessageBoxOptions.None);
                        if (dr == DialogResult.No || dr == DialogResult.Cancel) {
                            e.Cancel = true;
                        }
                    }
                }
            }

            base.OnClosing(e);
        }

        private void OnCancelClicked(object sender, EventArgs e) {
            // Does nothing unless the form is in Normal or Preview mode.
            if (formMode == ControlLayout.FormMode.Normal || formMode == ControlLayout.FormMode.Preview) {
                // Without showWarningOnClose, pending changes are discarded without asking.
                // Answering No keeps the form open with its edits.
                if (hasChanges && showWarningOnClose) {
                    DialogResult dr = OrderEntry2.AdvancedMessageBox.ShowWithFocus(global::Charting.Localization2.Translate("screen.properties.unsavedChanges"),
                        Text,
                        MessageBoxButtons.YesNo,
                        com.TalnoNor.Trading.controls.element.AdvancedMessageBoxIcon.Question, true, this,
                        null, true, "", OrderEntry2.MessageBoxOptions.None);
                    if (dr == DialogResult.No || dr == DialogResult.Cancel) {
                        return;
                    }
                }

                // applied is set so that OnClosing does not ask a second time. The changeCanceller
                // and every page then undo their changes before the form closes.
                applied = true;
                if (changeCanceller != null) {
                    changeCanceller.CancelChanges();
                }

                for (int i = 0; i < pages.Count; i++) {
                    pages[i].CancelChanges();
                }

                Close();
            }
        }
    }
}
