/*
 * Builds a drop-down of saved chart templates and lets the user apply, create, overwrite, rename
 * or delete them through TemplateStore.Instance. Its state is static and shared by every instance:
 * the menu, the create item, the separator, the target chart and the close callback. The
 * constructor and ShowMenu only repoint that shared chart. Each showing fills the menu from the
 * store in SetDropDownText, and each close posts ClearMenu, which empties it again. ProcessCommand
 * reaches the same create, delete and load paths by command, without opening the menu.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml;
using Accounts;
using App.Panels;
using com.TalnoNor.Trading.controls;
using com.TalnoNor.Trading.controls.element;
using Core2;
using OrderEntry2;
using Resources;
using Screens;
using App.Shared;
using NameInputDialog = App.ConnectionSetup.RenameDialog;

namespace ChartTemplates
{
    class ChartTemplateMenu : ICommandHandler<ChartsTemplatesExecutorCommand>, IChartQuantityHost
    {
        private static string createTemplateCaptionText;
        // The chart panel adds its template list button only while this is off; nothing in this
        // program turns it on.
        internal static bool createTemplateCaption;
        /// <summary>
        /// One drop-down for the whole process, built in the static constructor and refilled on
        /// each showing.
        /// </summary>
        private static ChartActionToolStrip templateMenu;
        private static ChartActionMenuItem createTemplateItem;
        private static ToolStripSeparator separator;
        /// <summary>
        /// The target of every load and save; the last constructor or ShowMenu call decides which
        /// chart that is.
        /// </summary>
        private static AdvancedChartPanel2 chart;
        /// <summary>
        /// Set by each ShowMenu call, then taken and cleared in OnDropDownClosed so it fires at
        /// most once.
        /// </summary>
        private static Action closeCallback;

        /// <summary>
        /// It has no body, but calling it still forces the static constructor to run first, which
        /// builds the menu.
        /// </summary>
        public static void Placeholder()
        {
        }

        /// <summary>
        /// Only repoints the shared chart, so the menu then acts on this panel whatever panel used
        /// it before.
        /// </summary>
        public ChartTemplateMenu(AdvancedChartPanel2 chartPanel)
        {
            chart = chartPanel;
        }

        /// <summary>
        /// Runs once per process, so the handlers on the shared menu and create item are attached
        /// once and never removed.
        /// </summary>
        static ChartTemplateMenu()
        {
            createTemplateCaptionText = Charting.Localization2.Translate("chart.TemplateList.CreateTemplate");
            templateMenu = null;
            createTemplateItem = new ChartActionMenuItem(Charting.Localization2.Translate("chart.TemplateList.CreateTemplate"));
            separator = new ToolStripSeparator();
            templateMenu = new ChartActionToolStrip { ShowItemToolTips = false, Renderer = App.Runtime.ThemedMenuRenderer.Instance };
            templateMenu.Opening += OnDropDownOpening;
            templateMenu.Closed += OnDropDownClosed;
            createTemplateItem.Click += OnNewTemplateItemClick;
        }
        /// <summary>
        /// The menu appears under the parent's bottom-left corner. SetDropDownText only adds items
        /// and relies on ClearMenu from the previous close having emptied the menu.
        /// </summary>
        public static void ShowMenu(AdvancedChartPanel2 chartPanel, Control parent, Action onClose)
        {
            chart = chartPanel;
            closeCallback = onClose;
            if (templateMenu != null)
            {
                SetDropDownText();
                templateMenu.Show(parent, 0, parent.Height);
            }
        }
        /// <summary>
        /// Delete and Load cast parameters[0] to TemplateDescription, so an argument of another
        /// type throws. Other enum values do nothing, and NewTemplate ignores the parameters.
        /// </summary>
        public void ProcessCommand(ChartsTemplatesExecutorCommand command, params object[] parameters)
        {
            switch (command)
            {
                case ChartsTemplatesExecutorCommand.NewTemplate:
                    OnNewTemplateItemClick(this, EventArgs.Empty);
                    break;
                case ChartsTemplatesExecutorCommand.DeleteTemplate:
                    DeleteChartTemplate((TemplateDescription)parameters[0]);
                    break;
                case ChartsTemplatesExecutorCommand.LoadTemplate:
                    LoadXml((TemplateDescription)parameters[0]);
                    break;
            }
        }
        /// <summary>
        /// Enum.TryParse is case-sensitive here and also accepts numeric strings. A name that fails
        /// to parse is ignored.
        /// </summary>
        public void ProcessCommand(string command, params object[] parameters)
        {
            if (Enum.TryParse(command, out ChartsTemplatesExecutorCommand parsedCommand))
            {
                this.ProcessCommand(parsedCommand, parameters);
            }
        }
        /// <summary>
        /// The menu is measured once with AutoSize on, then fixed 10 px wider: an autosized width
        /// of 180 becomes 190. Each item is widened by the same 10 px so it fills the menu.
        /// ClearMenu turns AutoSize back on for the two shared items.
        /// </summary>
        private static void OnDropDownOpening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            templateMenu.AutoSize = true;
            Size size = templateMenu.Size;
            size.Width += 10;
            templateMenu.AutoSize = false;
            templateMenu.Size = size;

            templateMenu.Items.Cast<ToolStripItem>().ToList().ForEach(item =>
            {
                item.AutoSize = false;
                item.Width += 10;
            });
        }
        private static void OnDropDownClosed(object sender, ToolStripDropDownClosedEventArgs e)
        {
            // Cleared once the message that closed it is done: under Mono the drop-down closes before the
            // picked entry's Click is raised.
            templateMenu.BeginInvoke((Action)ClearMenu);

            // Cleared before invoking so a later close cannot fire a callback that belongs to an
            // earlier showing, while a showing started by the callback keeps its own.
            Action callback = closeCallback;
            closeCallback = null;
            callback?.Invoke();
        }
        /// <summary>
        /// Applies the template stored in the clicked item's Tag. Senders without a description, or
        /// a missing chart, are ignored.
        /// </summary>
        private static void OnChartTemplateChanged(object sender, EventArgs e)
        {
            if (chart != null)
            {
                if (sender is ToolStripMenuItem item)
                {
                    if (item.Tag is TemplateDescription templateDescription)
                        LoadXml(templateDescription);
                }
            }
        }
        /// <summary>
        /// Both stored parts are read by path. If either is missing, an error naming the template
        /// is shown and the chart is left unchanged. Otherwise the first child of each part goes to
        /// ApplyTemplate.
        /// </summary>
        private static void LoadXml(TemplateDescription templateDescription)
        {
            XmlElement mainSettings = TemplateStore.Instance.LoadMainSettings(templateDescription.path);
            XmlElement instrumentsSettings = TemplateStore.Instance.LoadInstrumentsSettings(templateDescription.path);
            if (mainSettings == null || instrumentsSettings == null)
            {
                AdvancedMessageBox.ShowWithFocus(
                    string.Format(Charting.Localization2.Translate("chart.TemplateList.TemplateNotValid"), templateDescription.name),
                    Charting.Localization2.Translate("general.MessageBox.error"),
                    MessageBoxButtons.OK, AdvancedMessageBoxIcon.Error, true, null, null, true, "", OrderEntry2.MessageBoxOptions.None);
                return;
            }

            chart.ApplyTemplate(templateDescription.name,
                (XmlElement)mainSettings.FirstChild,
                (XmlElement)instrumentsSettings.FirstChild);
        }
        /// <summary>
        /// Picks the lowest free default name, starting at 1. With "P 1" and "P 2" taken the loop
        /// stops at 3; with only "P 2" taken it gives "P 1".
        /// </summary>
        private static void OnNewTemplateItemClick(object sender, EventArgs e)
        {
            if (chart == null)
                return;

            string newTemplatePrefix = Charting.Localization2.Translate("Chart.NewTemplate");
            int templateIndex = 1;
            while (TemplateStore.Instance.Templates.Any(template => template.name == $"{newTemplatePrefix} {templateIndex}"))
                ++templateIndex;

            var newName = $"{newTemplatePrefix} {templateIndex}";
            // The dialog filters NameRules.InvalidChars and checks names with IsNameValid. A null
            // or empty result means the user cancelled, so nothing is saved.
            var templateName = NameInputDialog.ShowRenameDialog(newName, false, Charting.Localization2.Translate("chart.TemplateList.TemplateName"), null, NameRules.InvalidChars, IsNameValid, null);

            if (!string.IsNullOrEmpty(templateName))
            {
                SaveTemplate(templateName);
            }
        }

        /// <summary>
        /// Rejects an exact, case-sensitive match with an existing template name. It also rejects a
        /// name that any reserved pattern matches, ignoring case and anywhere in the name unless
        /// the pattern is anchored. In either case it tells the user and returns false.
        /// </summary>
        private static bool IsNameValid(string newName, string oldName)
        {
            if (TemplateStore.Instance.Templates.Any(template => template.name == newName)
                || NameRules.ReservedPatterns.Any(pattern => Regex.IsMatch(newName, pattern, RegexOptions.IgnoreCase)))
            {
                AdvancedMessageBox.ShowWithFocus(
                    string.Format(Charting.Localization2.Translate("panels.BasketOrder.BasketOrderListCtrl.alredy exists.."), newName),
                    Charting.Localization2.Translate("panels.BasketOrder.BasketOrderListCtrl.Create Failed"),
                    MessageBoxButtons.OK, AdvancedMessageBoxIcon.None, true, null, null, true, "", OrderEntry2.MessageBoxOptions.None);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Wired to RenameItemClick in SetDropDownText. It overwrites the template of that name
        /// with the chart's current settings.
        /// </summary>
        private static void OnResaveTemplateItemClick(object sender, EventArgs e)
        {
            if (sender is ChartActionMenuItem item)
            {
                if (item.Tag is TemplateDescription templateDescription)
                    SaveTemplate(templateDescription.name);
            }
        }

        /// <summary>
        /// Receives a template name, not a file path. The two snapshots differ only in the first
        /// GetXmlSettings flag.
        /// </summary>
        private static void SaveTemplate(string path)
        {
            TemplateStore.Instance.SaveTemplate(path,
                chart.GetXmlSettings(true, true, true),
                chart.GetXmlSettings(false, true, true));
        }
        /// <summary>
        /// Wired to EditItemClick. The dialog opens with the current name filled in; RenameTemplate
        /// then gets the new name first and the old one second.
        /// </summary>
        private static void OnRenameTemplate(object sender, EventArgs e)
        {
            if (sender is ChartActionMenuItem item)
            {
                if (item.Tag is TemplateDescription templateDescription)
                {
                    var templateName = NameInputDialog.ShowRenameDialog(templateDescription.name, false,
                        Charting.Localization2.Translate("panels.BasketOrder.BasketOrderListCtrl.Rename"), null, NameRules.InvalidChars,
                        IsNameValid, null);

                    if (!string.IsNullOrEmpty(templateName))
                    {
                        TemplateStore.Instance.RenameTemplate(templateName, templateDescription.name);
                    }
                }
            }
        }

        private static void OnDeleteTemplateItemClick(object sender, EventArgs e)
        {
            if (sender is ChartActionMenuItem item)
            {
                if (item.Tag is TemplateDescription templateDescription)
                    DeleteChartTemplate(templateDescription);
            }
        }
        /// <summary>
        /// Removes the template by name, and only after the user answers Yes.
        /// </summary>
        private static void DeleteChartTemplate(TemplateDescription templateDescription)
        {
            string messageText = string.Format(Charting.Localization2.Translate("chart.TemplateList.RemoveTemplate"), templateDescription.name);
            string caption = Charting.Localization2.Translate("panels.BasketOrder.BasketOrderListCtrl.Remove");
            if (AdvancedMessageBox.ShowWithFocus(messageText, caption, MessageBoxButtons.YesNo, AdvancedMessageBoxIcon.Question, true, null, null, true, "", OrderEntry2.MessageBoxOptions.None) == DialogResult.Yes)
                TemplateStore.Instance.RemoveTemplate(templateDescription.name);
        }

        /// <summary>
        /// Texts and the create icon are looked up again on each showing, so language or theme
        /// changes appear the next time the menu opens. Each item's Tag holds its description for
        /// the handlers. An item is checked when chart.LinkedSymbol equals the template name.
        /// </summary>
        private static void SetDropDownText()
        {
            var renameTemplateTooltip = Charting.Localization2.Translate("chart.TemplateList.RenameTemplate.Tooltip");
            var resaveTemplateTooltip = Charting.Localization2.Translate("chart.TemplateList.ResaveTemplate.Tooltip");
            var removeTemplateTooltip = Charting.Localization2.Translate("chart.TemplateList.RemoveTemplate.Tooltip");

            createTemplateItem.Text = Charting.Localization2.Translate("chart.TemplateList.CreateTemplate");
            createTemplateItem.Image = AppContext2.Instance.ThemeColors.GetBitmap("common_icons.icon_create_template.png", false);
            createTemplateItem.ToolTipText = Charting.Localization2.Translate("chart.TemplateList.CreateTemplate.Tooltip");
            foreach (TemplateDescription templateDescription in TemplateStore.Instance.Templates)
            {
                var menuItem = new ChartActionMenuItem(templateDescription.name, "common_icons.16x16_icon_remove_default.png", "common_icons.16x16_icon_remove_hover.png", "common_icons.16x16_icon_rename_default.png",
                        "common_icons.16x16_icon_rename_hover.png", "common_icons.16x16_icon_save_default.png", "common_icons.16x16_icon_save_hover.png")
                {
                    AutoSize = false, Tag = templateDescription, KeepCloseButtonVisibility = true, ResaveToolTip = resaveTemplateTooltip, ChangeNameToolTip = renameTemplateTooltip, DeleteNameToolTip = removeTemplateTooltip,
                    Checked = chart.LinkedSymbol == templateDescription.name
                };
                menuItem.Click += OnChartTemplateChanged;
                menuItem.RenameItemClick += OnResaveTemplateItemClick;
                menuItem.EditItemClick += OnRenameTemplate;
                menuItem.DeleteItemClick += OnDeleteTemplateItemClick;
                templateMenu.Items.Add(menuItem);
            }
            // The menu starts empty, so a count above zero means at least one template was added.
            // With no templates only the create item shows, with no separator.
            if (templateMenu.Items.Count > 0)
            {
                templateMenu.Items.Add(separator);
            }
            templateMenu.Items.Add(createTemplateItem);
        }

        /// <summary>
        /// Closes the menu if it is open and empties it. It restores AutoSize on the shared items
        /// that OnDropDownOpening turned off. It also detaches the handlers and Tag from each
        /// discarded template item, so none of them keeps a link to the store's descriptions.
        /// </summary>
        public static void ClearMenu()
        {
            if (templateMenu == null)
                return;

            if (templateMenu.Visible)
            {
                templateMenu.Close();
            }

            List<ToolStripItem> items = templateMenu.Items.Cast<ToolStripItem>().ToList();
            templateMenu.Items.Clear();
            createTemplateItem.AutoSize = true;
            separator.AutoSize = true;
            foreach (object item in items)
            {
                // The create item and separator are kept across showings; their static-constructor
                // handlers must stay attached.
                if (item != createTemplateItem
                    && item != separator
                    && item is ChartActionMenuItem tMenuItem)
                {
                    tMenuItem.Click -= OnChartTemplateChanged;
                    tMenuItem.RenameItemClick -= OnResaveTemplateItemClick;
                    tMenuItem.EditItemClick -= OnRenameTemplate;
                    tMenuItem.DeleteItemClick -= OnDeleteTemplateItemClick;
                    tMenuItem.Tag = null;
                }
            }
        }
    }
}
