/*
 * A WinForms info control keeps labels grouped by date, shows one date's labels at a time in a
 * scrollable panel chosen through a combo box, and raises DataItemsChanged with the chosen date.
 * Labels are created in AddLabels, stored in labelsByDate, moved onto the panel by the combo box's
 * selection handler, and disposed by ClearLabels or Dispose. A second class hosts a
 * TradingCentralPanel inside an application panel and passes theme, language, symbol linking, the
 * saved instrument property and XML settings on to it.
 */
#pragma warning disable CS1591, IDE1006

using Common;
using Controls2;
using Core2;
using Resources;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml;
using AdvancedComboBox = com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedComboBox;
namespace App.Panels
{
    [ScreenName("TradingCentralInfoControl")]
    public class TradingCentralInfoControl : UserControl, IThemeable, ILocalizable, CellBase
    {
        /// <summary>
        /// Backing delegate for DataItemsChanged, invoked by the combo box handler each time a date
        /// with stored labels is selected.
        /// </summary>
        private Action<DateTime> OnDataItemsChanged;

        /// <summary>
        /// Every label created for a date, including dates not selected, so theme changes and
        /// disposal reach labels that are off screen.
        /// </summary>
        private Dictionary<DateTime, List<InfoLabel2>> labelsByDate;
        private string guid;
        private bool showEmptyState;
        private IContainer components = null;
        private ToolbarPanel toolbarPanel;
        private AdvancedComboBox comboBox;
        private AdvancedControls.AdvancedScrollablePanel contentPanel;
        private PlaceholderPanel placeholderPanel;

        /// <summary>
        /// Each accessor rebuilds the delegate and stores it only if the field still holds the
        /// value it read, so concurrent subscribers are not lost.
        /// </summary>
        public event Action<DateTime> DataItemsChanged
        {
            add
            {
                Action<DateTime> a;
                Action<DateTime> b = OnDataItemsChanged;

                do
                {
                    a = b;
                    Action<DateTime> c = (Action<DateTime>)Delegate.Combine(a, value);
                    // CompareExchange returns the value it found; if another thread changed the
                    // field meanwhile, that value differs from a and the loop retries with it.
                    b = System.Threading.Interlocked.CompareExchange(ref OnDataItemsChanged, c, a);
                } while ((object)b != (object)a);
            }
            remove
            {
                Action<DateTime> a;
                Action<DateTime> b = OnDataItemsChanged;

                do
                {
                    a = b;
                    Action<DateTime> c = (Action<DateTime>)Delegate.Remove(a, value);
                    b = System.Threading.Interlocked.CompareExchange(ref OnDataItemsChanged, c, a);
                } while ((object)b != (object)a);
            }
        }

        public string Guid => guid;

        /// <summary>
        /// Setting the flag swaps between the content panel and the placeholder at once, on the UI
        /// thread.
        /// </summary>
        public bool ShowEmptyState
        {
            get => showEmptyState;
            set
            {
                showEmptyState = value;
                UpdateEmptyStateVisibility();
            }
        }

        public TradingCentralInfoControl()
        {
            labelsByDate = new Dictionary<DateTime, List<InfoLabel2>>();
            guid = GuidFactory.NewGuid();
            InitializeComponent();
        }

        /// <summary>
        /// Off the UI thread this queues itself with BeginInvoke and returns before any label
        /// exists; a repeated date appends to its existing list and is not added to the combo box
        /// twice.
        /// </summary>
        public void AddLabels(DateTime dateTime, List<LabelParams> labelsParams)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new Action<DateTime, List<LabelParams>>(AddLabels), dateTime, labelsParams);
                return;
            }

            if (!labelsByDate.TryGetValue(dateTime, out var labels))
            {
                labels = new List<InfoLabel2>();
                labelsByDate.Add(dateTime, labels);
            }

            if (!comboBox.Items.Contains(dateTime))
            {
                comboBox.Items.Add(dateTime);
            }

            // The caller's list is reversed in place: docked controls stack in reverse of
            // collection order, so reversing keeps the given order on screen.
            labelsParams.Reverse();
            foreach (var labelParam in labelsParams)
            {
                InfoLabel2 label = new InfoLabel2();
                label.SuspendLayout();
                label.Dock = DockStyle.Top;
                label.Padding = new Padding(6);

                label.Update(global::Charting.Localization2.Translate(labelParam.Title));
                label.SetValue(labelParam.Value);
                // The asset class colour rides in Tag so ApplyLabelTheme can read it again on
                // every theme change.
                label.Tag = labelParam.AssetClassColor;

                ApplyLabelTheme(label);

                label.ResumeLayout(false);

                labels.Add(label);
            }

            // Only the first date gets selected automatically; setting SelectedItem raises
            // SelectedIndexChanged, which fills the panel. Adding D1 then D2 leaves D1 shown.
            if (comboBox.SelectedItem == null)
            {
                comboBox.SelectedItem = dateTime;
            }

            // The date picker is shown only when there is a choice: one date gives Count 1 and a
            // hidden toolbar, a second date shows it.
            toolbarPanel.Visible = comboBox.Items.Count > 1;
        }

        /// <summary>
        /// Runs synchronously on the UI thread, so the caller can rely on everything being gone
        /// when it returns.
        /// </summary>
        public void ClearLabels()
        {
            if (InvokeRequired)
            {
                Invoke(new Action(ClearLabels));
                return;
            }

            // Labels leave the panel before they are disposed; the dictionary is cleared
            // afterwards so no disposed label can be shown again.
            contentPanel.GetContentControls().Clear();

            foreach (var labels in labelsByDate)
            {
                labels.Value.ForEach((label) => label.Dispose());
            }

            labelsByDate.Clear();

            comboBox.Items.Clear();
            toolbarPanel.Visible = false;
        }

        /// <summary>
        /// Re-themes every stored label, not only those on screen, so switching dates later shows
        /// current colours.
        /// </summary>
        public void ThemeChanged()
        {
            contentPanel.SetBackColor(AppContext2.Instance.ThemeColors.Colors.TableAlternativeBackgroundColor);
            comboBox?.ThemeChanged();

            foreach (var labels in labelsByDate)
            {
                labels.Value.ForEach(ApplyLabelTheme);
            }

            placeholderPanel?.ThemeChanged();
        }

        public void Localize()
        {
            placeholderPanel?.Localize();
        }

        private void ApplyLabelTheme(InfoLabel2 label)
        {
            label.HollowForeColor = AppContext2.Instance.GetTheme().GetAccentColor();
            label.SetAccentColor(AppContext2.Instance.GetTheme().GetAccentColor());
            label.ValueForeColor = AppContext2.Instance.ThemeColors.Colors.TableTotalForeColor;
            // A colour the label got from its parameters is kept on every theme change;
            // Color.Empty gives the white default.
            label.AssetClassColor = label.Tag is System.Drawing.Color color && color != System.Drawing.Color.Empty ? color : System.Drawing.Color.White;
            label.SetSeparatorBrush(AppContext2.Instance.ThemeColors.Brushes.GetSeparatorBrush());
        }

        /// <summary>
        /// Replaces the panel content with the selected date's labels; a null selection or a date
        /// without an entry leaves the panel and the event untouched.
        /// </summary>
        private void comboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (comboBox.SelectedItem != null && labelsByDate.TryGetValue((DateTime)comboBox.SelectedItem, out var labels))
            {
                contentPanel.GetContentControls().Clear();
                // Layout is suspended for the AddRange so the labels are arranged in one pass when
                // it resumes.
                contentPanel.SuspendLayout();
                contentPanel.GetContentControls().AddRange(labels.ToArray());
                contentPanel.ResumeLayout(true);
                OnDataItemsChanged?.Invoke((DateTime)comboBox.SelectedItem);
            }
        }

        private void UpdateEmptyStateVisibility()
        {
            if (InvokeRequired)
            {
                Invoke(new Action(UpdateEmptyStateVisibility));
                return;
            }

            // The content panel and the placeholder are always opposite, so exactly one of them is
            // visible.
            contentPanel.Visible = !showEmptyState;
            placeholderPanel.Visible = showEmptyState;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            if (disposing)
            {
                // Labels of dates not on screen are held only by the dictionary, so they are
                // disposed here as well.
                foreach (var labels in labelsByDate)
                {
                    labels.Value.ForEach((label) => label.Dispose());
                }
                labelsByDate.Clear();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The toolbar starts hidden until a second date arrives; the selection handler is the only
        /// path that moves labels onto contentPanel.
        /// </summary>
        private void InitializeComponent()
        {
			toolbarPanel = new ToolbarPanel();
			comboBox = new AdvancedComboBox();
			contentPanel = new AdvancedControls.AdvancedScrollablePanel();
			placeholderPanel = new PlaceholderPanel();
			toolbarPanel.SuspendLayout();
			SuspendLayout();
			toolbarPanel.Controls.Add(comboBox);
			toolbarPanel.Dock = DockStyle.Top;
			toolbarPanel.Location = new System.Drawing.Point(0, 0);
			toolbarPanel.Name = "toolbarPanel";
			toolbarPanel.Size = new System.Drawing.Size(224, 30);
			toolbarPanel.TabIndex = 0;
			toolbarPanel.Visible = false;
			comboBox.DropDownStyle = ComboBoxStyle.DropDownList;
			comboBox.DroppedDown = false;
			comboBox.Location = new System.Drawing.Point(0, 2);
            comboBox.MaxDisplayedItems = 10;
            comboBox.MaxDropDownWidth = 400;
            comboBox.MinDropDownWidth = 20;
			comboBox.Name = "combobox";
			comboBox.SelectedIndex = -1;
			comboBox.SelectedItem = null;
			comboBox.Size = new System.Drawing.Size(162, 25);
			comboBox.TabIndex = 0;
			comboBox.ToolStripItemGroupIndex = -1;
            comboBox.ToolStripItemText = "";
            comboBox.TooltipDirection = AdvancedControls.TooltipPlacement.UseTheOppositeSideToSpawn;
			comboBox.UseVisualStyleBackColor = true;
			comboBox.SelectedIndexChanged += comboBox_SelectedIndexChanged;
			contentPanel.AutoScroll = true;
			contentPanel.Dock = DockStyle.Fill;
			contentPanel.EnableScrollDoubleBuffered(true);
			contentPanel.Location = new System.Drawing.Point(0, 30);
			contentPanel.Name = "contentPanel";
			contentPanel.Size = new System.Drawing.Size(224, 120);
			contentPanel.TabIndex = 1;
			Controls.Add(placeholderPanel);
			Controls.Add(contentPanel);
			Controls.Add(toolbarPanel);
			Name = "TradingCentralInfoControl";
            Size = new System.Drawing.Size(224, 150);
			toolbarPanel.ResumeLayout(false);
			ResumeLayout(false);
		}
	}

    /// <summary>
    /// Host panel with no toolbar or settings button that joins symbol linking and templates and
    /// forwards its lifecycle calls to the inner TradingCentralPanel.
    /// </summary>
    [ScreenName("TradingCentralPanel")]
    public class TradingCentralPanelHost : ApplicationPanelBase
    {
        private TradingCentralPanel tradingCentralPanel;
        private string reportLanguage;

        public TradingCentralPanelHost(AppContext application, bool isSatelite)
            : base(application, isSatelite)
        {
            ShowToolBar = false;
            ShowSettingsButton = false;
            SymbolLinkEnabled = true;
            SupportsTemplates = true;
            // The language at creation is remembered so UpdateSettings reloads reports only when
            // it really changes.
            reportLanguage = AppContext.Instance.GetSettings()?.Language;

            tradingCentralPanel = new TradingCentralPanel(application) { Dock = DockStyle.Fill };
            Controls.Add(tradingCentralPanel);

            // Theme and localisation are applied before IsInitialized is set, so the inner panel
            // is fully prepared when it is marked ready.
            ThemeChanged();
            Localize();

            tradingCentralPanel.IsInitialized = true;
        }

        public override string ToString()
        {
            return "NAME_TRADING_CENTRAL_PANEL";
        }

        public override string PanelHeader
        {
            get
            {
                return global::Charting.Localization2.Translate("panel.tradingCentral");
            }
        }

        public override System.Collections.ArrayList Properties
        {
            get
            {
                System.Collections.ArrayList properties = base.Properties;
                // The instrument is saved as a hidden property; callBack reads it back under the
                // same key.
                properties.Add(new PropertyItem("tradingCentralPanel.Instrument", tradingCentralPanel.Instrument, 55, "property.hidden"));
                return properties;
            }
            set => base.Properties = value;
        }

        public override void callBack(System.Collections.ArrayList properties)
        {
            base.callBack(properties);
            PropertyItem prop = PropertyItem.Find(properties, "tradingCentralPanel.Instrument");
            if (prop != null)
            {
                // A value that is not an InstrumentDescription becomes null through the "as" cast
                // and clears the instrument.
                tradingCentralPanel.Instrument = prop.Value as LorbeVik.Cache.Instruments.InstrumentDescription;
            }
        }

        public override void ThemeChanged()
        {
            base.ThemeChanged();
            tradingCentralPanel?.ThemeChanged();
        }

        public override void Localize()
        {
            base.Localize();
            tradingCentralPanel?.Localize();
        }

        public override void populate()
        {
            base.populate();
            tradingCentralPanel.RefreshData();
        }

        public override void UpdateSettings(bool showLots)
        {
            base.UpdateSettings(showLots);

            // Comparing with the remembered language skips reloading on every settings change;
            // only a different language triggers LoadAllReports.
            if (reportLanguage != AppContext.Instance.GetSettings().Language)
            {
                reportLanguage = AppContext.Instance.GetSettings().Language;
                tradingCentralPanel.LoadAllReports();
            }
        }

        internal override void UpdatePadding()
        {
            base.UpdatePadding();

            // Bordered panels get one pixel of left and right padding and borderless ones none,
            // while top and bottom padding stay as the base set them.
            int horizontalPadding = !IsBorderless ? 1 : 0;
            SetPanelPadding(new Padding(
                horizontalPadding,
                PanelPadding.Top,
                horizontalPadding,
                PanelPadding.Bottom));
        }


        /// <summary>
        /// A linked symbol replaces the inner panel's instrument directly; the sending panel is not
        /// used.
        /// </summary>
        public override void SymbolLinking_In(LorbeVik.Cache.Instruments.InstrumentDescription symbol, ApplicationPanelBase app = null)
        {
            tradingCentralPanel.Instrument = symbol;
        }


        public override XmlElement GetXmlSettings(bool isCommon, bool allowHidden, bool isTemplate)
        {
            XmlElement element = base.GetXmlSettings(isCommon, allowHidden, isTemplate);

            // The inner panel's settings are wrapped in a TradingCentralPanelSettings element, the
            // tag SetXmlSettings searches for.
            XmlElement settings = element.OwnerDocument.CreateElement("TradingCentralPanelSettings");
            settings.AppendChild(tradingCentralPanel.CreateXmlSettings(isCommon, allowHidden, isTemplate));

            element.AppendChild(settings);

            return element;
        }

        public override void SetXmlSettings(XmlElement element)
        {
            // A null element returns before the base settings are touched.
            if (element == null)
            {
                return;
            }

            base.SetXmlSettings(element);

            // GetElementsByTagName searches all descendants; only the first match is read, and
            // only its children named TradingCentralControlSettings reach the inner panel.
            var nodeList = element.GetElementsByTagName("TradingCentralPanelSettings");

            if (nodeList == null || nodeList.Count == 0)
            {
                return;
            }

            foreach (XmlElement setting in nodeList[0])
            {
                if (setting.Name == "TradingCentralControlSettings")
                {
                    tradingCentralPanel.LoadXmlSettings(setting);
                }
            }
        }

    }
}
