/*
 * Extension methods that let a client API inspect and drive the application's WinForms and WPF
 * controls. They describe controls as an ApiControl tree, select items, set text, focus, click and
 * scroll, and convert quick tables into TableData. Tree building recurses through WinForms
 * Controls collections or the WPF visual tree and calls CreateApiControl for each node, which
 * moves itself onto the control's UI thread before reading the control. The selection, text and
 * focus methods pass their writes as delegates to JsonHelper.tm or Dispatcher.Invoke, catch
 * exceptions around them and return a bool. Table conversion goes from table to columns, rows and
 * cells, keeping only visible parts with non-zero bounds.
 */
#pragma warning disable
using App.PanelGroups;
using ClientApi.api;
using ClientApi.api.ResponseModel;
using ClientApi.executors.mainForm;
using ClientApi.executors.quicktables.model.TableDataModel;
using ClientApi.helper.CommonContainers;
using ClientApi.Parameters;
using ControlModel;
using FloatingWindows;
using Interop;
using LabeledItems;
using Localization;
using NamedItems;
using Panels;
using QuickTables2;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Media;
using UiAttributes;

using Account = com.TalnoNor.Trading.cache.Account;
using AdvancedButton = com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButton;
using AdvancedComboBox = com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedComboBox;
using AdvancedForm = com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedForm;
using AdvancedTabItem = com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedTabItem;
using AdvancedTabStrip = com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedTabStrip;
using ArrayListCustom = com.TalnoNor.Trading.controls.AdvancedStyle.ArrayListCustom;
using ComboItem = com.TalnoNor.Trading.util.Utils.ComboItem;
using IGuidElement = App.Shared.IIdentifiedItem;
using ControlTypeAttribute = Controls2.ScreenNameAttribute;
using ApplicationPanel = App.Panels.ApplicationPanelBase;
using ApplicationNewPanel = App.Panels.ApplicationPanelBase;
using FloatingWindow = Screens.MainForm.FloatingWindow;
using AdvancedSymbolLookupNew = AccountLookup.AdvancedSymbolLookup;
using TableData = ClientApi.executors.quicktables.model.TableDataModel.TableData;

namespace App.Commands
{
    internal static class ControlHelpers
    {
        /// <summary>
        /// Searches the list from GetChildrenOfType, with T set to IGuidElement itself, and returns
        /// the first element whose Guid equals guid by ordinal string comparison. It returns null
        /// when nothing matches or when the element is not a WinForms control.
        /// </summary>
        internal static IGuidElement FindByGuid(this IGuidElement info, string guid, bool onlyVisible = false)
        {
            return info.GetChildrenOfType<IGuidElement>(onlyVisible).FirstOrDefault((IGuidElement c) => c.Guid == guid);
        }

        /// <summary>
        /// Only a WinForms Control has children here: its Controls collection is copied into a list
        /// and passed with onlyVisible to InputSimulator.aan&lt;T&gt;. Any other element, including
        /// a WPF one, yields a new empty list rather than null, so callers can enumerate the result
        /// without a check.
        /// </summary>
        internal static List<IGuidElement> GetChildrenOfType<T>(this IGuidElement info, bool onlyVisible = false) where T : IGuidElement
        {
            System.Windows.Forms.Control control;
            if ((control = info as System.Windows.Forms.Control) != null)
            {
                return InputSimulator.aan<T>(control.Controls.OfType<System.Windows.Forms.Control>().ToList(), onlyVisible);
            }
            return new List<IGuidElement>();
        }

        /// <summary>
        /// Looks only at the attribute declared on the runtime type itself, because inherit is
        /// false, so a subclass without its own attribute gets no name. This overload returns an
        /// empty string in that case, while the Control and FrameworkElement overloads fall back to
        /// the full type name. Which overload runs depends on the static type at the call site.
        /// </summary>
        internal static string GetControlType(this IGuidElement i)
        {
            ControlTypeAttribute attribute = i.GetType().GetCustomAttributes(typeof(ControlTypeAttribute), false).FirstOrDefault<object>() as ControlTypeAttribute;
            if (attribute == null)
            {
                return string.Empty;
            }

            return attribute.Name;
        }
        /// <summary>
        /// The WinForms CreateApiControl calls this overload, so a plain Label without the
        /// attribute reports System.Windows.Forms.Label as its ControlType.
        /// </summary>
        internal static string GetControlType(this System.Windows.Forms.Control i)
        {
            ControlTypeAttribute attribute = i.GetType().GetCustomAttributes(typeof(ControlTypeAttribute), false).FirstOrDefault<object>() as ControlTypeAttribute;
            if (attribute != null)
            {
                return attribute.Name;
            }
            return i.GetType().FullName;
        }

        /// <summary>
        /// Same lookup for WPF elements; the WPF CreateApiControl calls this overload.
        /// </summary>
        internal static string GetControlType(this System.Windows.FrameworkElement i)
        {
            ControlTypeAttribute attribute = i.GetType().GetCustomAttributes(typeof(ControlTypeAttribute), false).FirstOrDefault<object>() as ControlTypeAttribute;
            if (attribute != null)
            {
                return attribute.Name;
            }
            return i.GetType().FullName;
        }

        /// <summary>
        /// Builds the tree depth-first: the node is created before its children, and children keep
        /// the order of the Controls collection. When the node itself cannot be described, null is
        /// returned and none of its descendants are visited.
        /// </summary>
        internal static ApiControl BuildApiTree(this System.Windows.Forms.Control i, bool onlyVisible = false)
        {
            // A child whose description fails comes back as null from CreateApiControl and is left
            // out of the tree; the Visible read in the loop also happens on the calling thread.
            ApiControl apiControl = i.CreateApiControl();
            if (apiControl == null)
            {
                return null;
            }
            foreach (System.Windows.Forms.Control control in i.Controls)
            {
                // With onlyVisible set, a hidden control is skipped together with its whole
                // subtree, because recursion happens only for controls that pass this test.
                if (!onlyVisible || control.Visible)
                {
                    ApiControl childControl = control.BuildApiTree(onlyVisible);
                    if (childControl != null)
                    {
                        apiControl.Controls.Add(childControl);
                    }
                }
            }
            return apiControl;
        }

        /// <summary>
        /// WPF counterpart that walks the visual tree rather than the logical tree. Every read of
        /// the tree and of Visibility goes through element.Dispatcher.Invoke, so the method can run
        /// on a worker thread. Invoke is synchronous, so the lambda that captures the loop variable
        /// i sees its current value.
        /// </summary>
        internal static ApiControl BuildApiTree(this System.Windows.FrameworkElement element, bool onlyVisible = false)
        {
            ApiControl apiControl = element.CreateApiControl();
            if (apiControl == null)
            {
                return null;
            }
            // The child count is fetched again on every loop test, each time through a separate
            // dispatcher call.
            for (int i = 0; i < element.Dispatcher.Invoke(() => VisualTreeHelper.GetChildrenCount(element)); i++)
            {
                System.Windows.FrameworkElement frameworkElement = element.Dispatcher.Invoke(() => VisualTreeHelper.GetChild(element, i)) as System.Windows.FrameworkElement;
                // A child that is not a FrameworkElement is skipped along with everything below
                // it, because recursion only continues through FrameworkElements.
                if (frameworkElement != null)
                {
                    // With onlyVisible, only Visibility.Visible counts: Hidden and Collapsed
                    // children are dropped together with their subtrees. Each child's Visibility
                    // is read through the parent element's Dispatcher.
                    if (!onlyVisible || element.Dispatcher.Invoke(() => frameworkElement.Visibility) == Visibility.Visible)
                    {
                        ApiControl childControl = frameworkElement.BuildApiTree(onlyVisible);
                        if (childControl != null)
                        {
                            apiControl.Controls.Add(childControl);
                        }
                    }
                }
            }

            return apiControl;
        }

        /// <summary>
        /// Describes one WinForms control without its children. When it is called off the control's
        /// UI thread, it re-invokes itself through Control.Invoke. Everything below therefore runs
        /// on the owning thread, and the inner call takes the direct path.
        /// </summary>
        internal static ApiControl CreateApiControl(this System.Windows.Forms.Control i)
        {
            try
            {
                if (i.InvokeRequired)
                {
                    return (ApiControl)i.Invoke(new Func<System.Windows.Forms.Control, ApiControl>(CreateApiControl), new[] { i });
                }

                // The tooltip and the not-allowed message come from the DescriptorRegistry
                // descriptor for the control. A missing descriptor or a null value becomes an
                // empty string.
                ControlDescriptor descriptor = DescriptorRegistry.GetInstance().GetDescriptor(i);
                string text = ((descriptor != null) ? descriptor.ToolTip : null) ?? string.Empty;
                string text2 = ((descriptor != null) ? descriptor.NotAllowedMessage : null) ?? string.Empty;
                ApiControl apiControl = null;

                AdvancedButton button;
                System.Windows.Forms.CheckBox checkBox;
                ApplicationNewPanel applicationNewPanel;
                AdvancedForm advancedForm;
                AdvancedComboBox comboBox;
                // The type tests run in this order, and the first match decides the ApiControl
                // subtype. Anything unmatched becomes a plain ApiControl that carries only Text.
                // Only the button receives NotAllowedMessage.
                if ((button = i as AdvancedButton) != null)
                {
                    apiControl = new ApiButton
                    {
                        Text = button.Text,
                        NotAllowedMessage = text2
                    };
                }
                else if (i is ApplicationPanel)
                {
                    apiControl = new ApiPanel();
                }
                else if ((advancedForm = i as AdvancedForm) != null)
                {
                    apiControl = new ApiPanel
                    {
                        Header = advancedForm.Text
                    };
                }
                else if ((applicationNewPanel = i as ApplicationNewPanel) != null)
                {
                    apiControl = new ApiPanel
                    {
                        Header = applicationNewPanel.Text
                    };
                }
                else if ((comboBox = i as AdvancedComboBox) != null)
                {
                    ApiCombobox apiCombobox = new ApiCombobox();
                    ArrayListCustom items = comboBox.Items;
                    // Items are exported with ToString in list order, and the list stays null when
                    // Items is null. A null SelectedItem gives a null Text.
                    apiCombobox.Items = items?.ToArray().Select(item => item.ToString()).ToList();
                    apiCombobox.Text = comboBox.SelectedItem?.ToString();
                    apiControl = apiCombobox;
                }
                else if ((checkBox = i as System.Windows.Forms.CheckBox) != null)
                {
                    apiControl = new ApiCheckBox
                    {
                        Text = checkBox.Text,
                        Checked = checkBox.Checked
                    };
                }
                else if (i is AdvancedTabStrip advancedTabStrip)
                {
                    // Items holds the text of every tab in tab order, and Text holds the text of
                    // the selected tab.
                    apiControl = new ApiTabStrip
                    {
                        Items = (from item in advancedTabStrip.TabItems
                                 select item.Text).ToList(),
                        Text = advancedTabStrip.SelectedTabItem.Text
                    };
                }
                else
                {
                    apiControl = new ApiControl
                    {
                        Text = i.Text
                    };
                }
                // These shared fields are filled after the type-specific part for every branch.
                // GUID stays null for a control that does not implement IGuidElement.
                apiControl.ToolTip = text;
                apiControl.Name = i.Name;
                apiControl.Visible = i.Visible;
                apiControl.Enabled = i.Enabled;
                apiControl.GUID = (i as IGuidElement)?.Guid;
                apiControl.ControlType = i.GetControlType();
                return apiControl;
            }
            catch (Exception ex)
            {
                // Any exception while describing the control is passed as a prefixed message to
                // JsonHelper.tp and turned into null. BuildApiTree treats that null by leaving the
                // control out of the tree.
                JsonHelper.tp("Error::CreateApiControl::" + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// WPF counterpart: off the element's dispatcher thread it calls itself through
        /// Dispatcher.Invoke, so the property reads below run on the owning thread.
        /// </summary>
        internal static ApiControl CreateApiControl(this System.Windows.FrameworkElement i)
        {
            try
            {
                if (!i.CheckAccess())
                {
                    return (ApiControl)i.Dispatcher.Invoke(new Func<System.Windows.FrameworkElement, ApiControl>(CreateApiControl), new object[] { i });
                }
                ApiControl apiControl = null;
                WPFControls.AdvancedComboBox advancedComboBox = i as WPFControls.AdvancedComboBox;
                if (advancedComboBox != null)
                {
                    // WPF combo items are turned into strings with ToString; no selected text is
                    // set for this type.
                    List<string> list = new List<string>();
                    foreach (object obj in advancedComboBox.Items)
                    {
                        list.Add(obj.ToString());
                    }
                    apiControl = new ApiCombobox
                    {
                        Items = list
                    };
                }
                else
                {
                    WPFControls.AdvancedCheckBox advancedCheckBox = i as WPFControls.AdvancedCheckBox;
                    if (advancedCheckBox != null)
                    {
                        // An indeterminate checkbox, whose IsChecked is null, is reported as
                        // unchecked.
                        apiControl = new ApiCheckBox
                        {
                            Checked = (advancedCheckBox.IsChecked ?? false)
                        };
                    }
                    else
                    {
                        apiControl = new ApiControl();
                    }
                }
                // ToolTip can hold any object, so its ToString is used, with an empty string when
                // no tooltip is set.
                apiControl.ToolTip = i.ToolTip?.ToString() ?? string.Empty;
                apiControl.Name = i.Name;
                apiControl.Visible = (i.Visibility == Visibility.Visible);
                apiControl.Enabled = i.IsEnabled;
                apiControl.ControlType = i.GetControlType();
                // Text and GUID come only from the IGuidElement interface; a WPF element that does
                // not implement it leaves both unset.
                IGuidElement guidElement = i as IGuidElement;
                if (guidElement != null)
                {
                    apiControl.Text = guidElement.Text;
                    apiControl.GUID = guidElement.Guid;
                }
                return apiControl;
            }
            catch (Exception ex)
            {
                JsonHelper.tp("Error::CreateApiControl::" + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Menu commands are handled only for ApplicationNewPanel, an alias of
        /// ApplicationPanelBase, and the string from WindowFinder.xc is returned as is. Any other
        /// element gets a fixed message string instead of an exception.
        /// </summary>
        internal static string ExecuteMenuCommand(this IGuidElement i, Menu menu, string menuPoint)
        {
            ApplicationNewPanel applicationNewPanel = i as ApplicationNewPanel;
            if (applicationNewPanel != null)
            {
                return WindowFinder.xc(applicationNewPanel, menu, menuPoint);
            }
            return "Panel isn't ApplicationNewPanel";
        }

        /// <summary>
        /// Tries the panel, floating window and WinForms form types in that order and passes the
        /// first match to the matching WindowFinder.xf overload. An element that is none of these
        /// gets the same fixed message as ExecuteMenuCommand.
        /// </summary>
        internal static string SetWindowState(this IGuidElement i, string windowState)
        {
            ApplicationNewPanel applicationNewPanel = i as ApplicationNewPanel;
            if (applicationNewPanel != null)
            {
                return WindowFinder.xf(applicationNewPanel, windowState);
            }
            FloatingWindow floatingWindow = i as FloatingWindow;
            if (floatingWindow != null)
            {
                return WindowFinder.xf(floatingWindow, windowState);
            }
            System.Windows.Forms.Form form = i as System.Windows.Forms.Form;
            if (form != null)
            {
                return WindowFinder.xf(form, windowState);
            }
            return "Panel isn't ApplicationNewPanel";
        }

        /// <summary>
        /// Selects an entry by its display text in a tab strip or combo box and returns whether a
        /// selection was made. Other element types return false.
        /// </summary>
        internal static bool SelectItemByName(this IGuidElement info, string itemName)
        {
            AdvancedTabStrip tabStrip = info as AdvancedTabStrip;
            if (tabStrip != null)
            {
                try
                {
                    // tabItem is null when no tab has that text, which gives false.
                    AdvancedTabItem tabItem = tabStrip.TabItems.FirstOrDefault((AdvancedTabItem i) => i.Text == itemName);
                    if (tabItem == null)
                    {
                        return false;
                    }
                    // The assignment is passed as a delegate to JsonHelper.tm; an exception from
                    // the lookup or from that call is caught and turned into false.
                    JsonHelper.tm(tabStrip, delegate
                    {
                        tabStrip.SelectedTabItem = tabItem;
                    });
                    return true;
                }
                catch
                {
                    return false;
                }
            }
            AdvancedComboBox combobox = info as AdvancedComboBox;
            if (combobox != null)
            {
                object comboItem = null;
                // Account combo boxes compare only Account items, by their ToString, so a
                // non-Account entry with matching text is ignored.
                if (combobox is AccountComboMode)
                {
                    comboItem = (from i in (combobox.Items as ArrayListCustom).ToArray()
                                 where i as Account != null && i.ToString() == itemName
                                 select i).FirstOrDefault<object>();
                }
                else
                {
                    // A name that starts with the localized text Language.iGet(11003) takes a
                    // separate path. The first ComboItem with the same prefix is chosen, and a
                    // date is taken from the rest of the name instead of matching the whole text.
                    if (itemName.StartsWith(Language.iGet(11003)))
                    {
                        comboItem = (from i in (combobox.Items as ArrayListCustom).ToArray()
                                     where (i as ComboItem) != null && (i as ComboItem).Text.StartsWith(Language.iGet(11003))
                                     select i).FirstOrDefault<object>();
                        // The pattern takes the first run of two digits, two digits and four
                        // digits joined by a slash, dot or dash. DateTime.TryParse uses the
                        // current culture, so which part counts as the day depends on that
                        // culture. When the pattern finds nothing, Value is an empty string, which
                        // fails to parse and returns false.
                        string value = "\\d{2}[\\/.-]\\d{2}[\\/.-]\\d{4}";
                        DateTime date;
                        if (DateTime.TryParse(Regex.Match(itemName, value).Value, out date))
                        {
                            // The current time of day is added so that today's date compares equal
                            // to now. With today's date, date becomes exactly now, which is not
                            // earlier, so it is accepted. Yesterday's date is earlier and returns
                            // false.
                            DateTime now = DateTime.Now;
                            date = date.Add(now.TimeOfDay);
                            if (date < now)
                            {
                                return false;
                            }
                            InputSimulator.aap(combobox, comboItem, date);
                        }
                        else
                        {
                            return false;
                        }
                        return true;
                    }
                    // Otherwise the first item in list order matches if it is a ComboItem with
                    // that Text, a DynamicItem with that Value, an ILabeledItem whose GetName
                    // returns it, or the string itself. Because && binds tighter than ||, each
                    // type test guards its own cast.
                    comboItem = (from i in (combobox.Items as ArrayListCustom).ToArray()
                                 where (i as ComboItem) != null && ((ComboItem)i).Text.ToString() == itemName || (i as DynamicItem) != null && ((DynamicItem)i).Value == itemName || (i as ILabeledItem) != null && ((ILabeledItem)i).GetName() == itemName || (i as string) != null && (string)i == itemName
                                 select i).FirstOrDefault<object>();
                }
                // No match returns false without touching the current selection.
                if (comboItem == null)
                {
                    return false;
                }
                try
                {
                    JsonHelper.tm(combobox, delegate
                    {
                        combobox.SelectedItem = comboItem;
                    });
                    return true;
                }
                catch
                {
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// Index-based counterpart of SelectItemByName for tab strips and combo boxes.
        /// </summary>
        internal static bool SelectItemByIndex(this IGuidElement info, int index)
        {
            AdvancedTabStrip tabStrip = info as AdvancedTabStrip;
            if (tabStrip != null)
            {
                try
                {
                    // ElementAtOrDefault gives null for a negative or too-large index, for example
                    // 5 in a three-tab strip, so such an index returns false instead of throwing.
                    AdvancedTabItem tabItem = tabStrip.TabItems.ElementAtOrDefault(index);
                    if (tabItem == null)
                    {
                        return false;
                    }
                    JsonHelper.tm(tabStrip, delegate
                    {
                        tabStrip.SelectedTabItem = tabItem;
                    });
                    return true;
                }
                catch
                {
                    return false;
                }
            }
            AdvancedComboBox combobox = info as AdvancedComboBox;
            if (combobox != null)
            {
                // The items are copied to an array first. A null item at a valid index is treated
                // like an out-of-range index and returns false.
                object comboItem = (combobox.Items as ArrayListCustom).ToArray().ElementAtOrDefault(index);
                if (comboItem == null)
                {
                    return false;
                }
                try
                {
                    JsonHelper.tm(combobox, delegate
                    {
                        combobox.SelectedItem = comboItem;
                    });
                    return true;
                }
                catch
                {
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// Sets text by runtime type, testing the symbol lookup first, then any WinForms control,
        /// then the WPF text box and password box. The first match handles the call and returns its
        /// result, and other elements get false.
        /// </summary>
        internal static bool SetText(this IGuidElement info, string text)
        {
            AdvancedSymbolLookupNew advancedSymbolLookupNew = info as AdvancedSymbolLookupNew;
            if (advancedSymbolLookupNew != null)
            {
                try
                {
                    // The symbol lookup gets its text, then focus through TryFocus, then a
                    // loadInstrument call, in that order inside one delegate. It is tested first,
                    // so it takes this path even if it is also a WinForms control.
                    JsonHelper.tm(advancedSymbolLookupNew, delegate
                    {
                        advancedSymbolLookupNew.Text = text;
                        info.TryFocus();
                        advancedSymbolLookupNew.loadInstrument();
                    });
                    return true;
                }
                catch
                {
                    return false;
                }
            }
            System.Windows.Forms.Control control = info as System.Windows.Forms.Control;
            if (control != null)
            {
                try
                {
                    JsonHelper.tm(control, delegate
                    {
                        control.Text = text;
                    });
                    return true;
                }
                catch
                {
                    return false;
                }
            }
            WPFControls.AdvancedTextBox textBox = info as WPFControls.AdvancedTextBox;
            if (textBox != null)
            {
                try
                {
                    // WPF text and password boxes are written through their own Dispatcher.Invoke.
                    // The password box is set with SetPassword rather than through a Text
                    // property.
                    textBox.Dispatcher.Invoke(() => textBox.Text = text);
                    return true;
                }
                catch
                {
                    return false;
                }
            }
            WPFControls.AdvancedPasswordBox passwordBox = info as WPFControls.AdvancedPasswordBox;
            if (passwordBox == null)
            {
                return false;
            }
            try
            {
                passwordBox.Dispatcher.Invoke(delegate
                {
                    passwordBox.SetPassword(text);
                });
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Focus is attempted only when CanFocus is true. res records the outcome inside the
        /// delegate passed to JsonHelper.tm and is returned afterwards. Non-WinForms elements
        /// return false.
        /// </summary>
        internal static bool TryFocus(this IGuidElement i)
        {
            System.Windows.Forms.Control c;
            if ((c = (i as System.Windows.Forms.Control)) != null)
            {
                bool res = false;
                JsonHelper.tm(c, delegate
                {
                    if (c.CanFocus)
                    {
                        c.Focus();
                        res = true;
                        return;
                    }
                    res = false;
                });
                return res;
            }
            return false;
        }

        /// <summary>
        /// Collects quick tables as TableData through JsonHelper.tq and passes funk along
        /// unchanged. An element that is itself a QuickTable is the only table, and its children
        /// are not searched. Otherwise the tables among its children are gathered, and null rather
        /// than an empty container is returned when there are none.
        /// </summary>
        internal static TablesContainer ToTablesContainer(this IGuidElement i, Func<object, Dictionary<string, string>> funk = null)
        {
            TablesContainer tablesContainer = new TablesContainer();
            QuickTableControls.QuickTable quickTable = i as QuickTableControls.QuickTable;
            if (quickTable != null)
            {
                tablesContainer.Tables.Add(JsonHelper.tq(quickTable, funk));
                return tablesContainer;
            }
            foreach (IGuidElement element in i.GetChildrenOfType<QuickTableControls.QuickTable>(false))
            {
                tablesContainer.Tables.Add(JsonHelper.tq(element as QuickTableControls.QuickTable, funk));
            }
            if (tablesContainer.Tables.Count <= 0)
            {
                return null;
            }
            return tablesContainer;
        }

        /// <summary>
        /// WinForms controls receive the point, button and click count through InputSimulator.aai.
        /// A WPF element is passed to InputSimulator.aaj alone, so point, button and count are not
        /// used for it. Other elements are ignored.
        /// </summary>
        internal static void SimulateMouseClick(this IGuidElement i, System.Drawing.Point? point, InputSimulator.MouseButton mouseButton, int numberOfClick)
        {
            System.Windows.Forms.Control c = i as System.Windows.Forms.Control;
            if (c != null)
            {
                InputSimulator.aai(c, point, mouseButton, numberOfClick);
                return;
            }
            System.Windows.FrameworkElement f = i as System.Windows.FrameworkElement;
            if (f == null)
            {
                return;
            }
            InputSimulator.aaj(f);
        }

        /// <summary>
        /// Maps the column's display index, key, header text, description (as the tooltip) and
        /// header bounds; a null column gives null.
        /// </summary>
        internal static ColumnData ToColumnData(this QuickTableControls.QuickTableColumn column)
        {
            if (column == null)
            {
                return null;
            }
            return new ColumnData
            {
                DisplayIndex = column.DisplayIndex,
                HeaderKey = column.Key,
                HeaderText = column.HeaderText,
                ToolTip = column.Description,
                DisplayRectangle = column.HeaderBounds
            };
        }

        /// <summary>
        /// Columns are kept only when visible and when their header bounds have positive width and
        /// height. Rows come from GetVisibleRows and are filtered again on row.Visible. Both lists
        /// keep the table's own order.
        /// </summary>
        internal static TableData ToTableData(this QuickTableControls.QuickTable table)
        {
            TableData tableData = new TableData();
            tableData.GUID = table.Guid;
            // Name is read through a cast to the WinForms Control, so a table that is not a
            // Control makes this cast throw InvalidCastException.
            tableData.Name = ((System.Windows.Forms.Control)table).Name;
            foreach (QuickTableControls.QuickTableColumn column in table.columns)
            {
                if (column.Visible && column.HeaderBounds.Width > 0 && column.HeaderBounds.Height > 0)
                {
                    tableData.ColumnsData.Add(column.ToColumnData());
                }
            }
            foreach (QuickTableControls.TableRow row in table.GetVisibleRows())
            {
                if (row.Visible)
                {
                    tableData.RowsData.Add(row.ToRowData());
                }
            }
            return tableData;
        }

        internal static RowData ToRowData(this QuickTableControls.TableRow row)
        {
            RowData rowData = new RowData();
            rowData.GUID = row.Guid;
            rowData.Selectable = row.Selectable;
            // Group rows carry only GUID, Selectable and their GroupKey, with no cells.
            QuickTableControls.GroupRow groupRow = row as QuickTableControls.GroupRow;
            if (groupRow != null)
            {
                rowData.GroupValue = groupRow.GroupKey;
                return rowData;
            }
            // Cell i is checked against column i of the owning table, so cells and columns are
            // matched by position. A cell is kept only when that column is visible and the cell's
            // own bounds are non-empty. With three cells and column 1 hidden, CellsData holds
            // cells 0 and 2. Positions in CellsData therefore need not equal column indices, and
            // the count can differ from ColumnsData, which is filtered by header bounds instead.
            for (int i = 0; i < row.Cells.Count; i++)
            {
                if (row.Table.columns[i].Visible && row.Cells.GetCell(i, true).Bounds.Width > 0 && row.Cells.GetCell(i, true).Bounds.Height > 0)
                {
                    rowData.CellsData.Add(row.Cells.GetCell(i, true).ToCellData());
                }
            }
            return rowData;
        }

        internal static CellData ToCellData(this QuickTableControls.QuickTableCell cell)
        {
            if (cell == null)
            {
                return null;
            }
            // ReadOnly uses the result of ReadOnlyCondition when one is set; otherwise it takes
            // the cell's IsEnabled value.
            return new CellData
            {
                GUID = cell.Guid,
                Value = GetCellValue(cell),
                ReadOnly = ((cell.ReadOnlyCondition != null) ? cell.ReadOnlyCondition() : cell.IsEnabled),
                ToolTip = cell.TooltipText,
                DisplayRectangle = cell.Bounds
            };
        }

        /// <summary>
        /// A cell with a button and an empty value exports its formatted text instead.
        /// Convert.ToString turns a null Value into an empty string, so null counts as empty. For
        /// example, a button cell with Value null and FormattedText Close yields Close, and a null
        /// FormattedText yields an empty string.
        /// </summary>
        private static object GetCellValue(QuickTableControls.QuickTableCell cell)
        {
            if (cell.ExistingButton != null && string.IsNullOrEmpty(Convert.ToString(cell.Value)))
            {
                return cell.FormattedText ?? string.Empty;
            }
            return cell.Value;
        }

        /// <summary>
        /// Only WinForms controls work here: for any other element the as cast gives null, and
        /// reading Handle throws NullReferenceException. Reading Handle on a control that has no
        /// window handle yet makes WinForms create one.
        /// </summary>
        internal static void ScrollWheel(this IGuidElement i, int delta)
        {
            InputSimulator.aal((i as System.Windows.Forms.Control).Handle, delta);
        }
    }
}
