/*
 * A WinForms control with a due date picker and two numeric inputs, kept in step with a
 * BovespaDataCache. The constructor registers a weakly held cache listener, builds the child
 * controls and then sets their localized label texts. Each cache update is queued onto the UI
 * thread, and RefreshFromCache copies cache values into the inputs when they differ. ResetDefaults
 * applies fixed starting values, while ToXmlElements and LoadFromXml save and restore the two
 * numeric values as invariant-culture attributes of an "inputParams" element.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;
using AppSettings;
using Localization;
using Ui2;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.util;

namespace App.ResultPanels
{
    public class SynolioInputControl : UserControl, ILocalizable
    {
        #region Private Fields

        private readonly BovespaDataCache _bovespaDataCache;

        private IContainer components = null;

        private AdvancedPanel _containerPanel;

        private AdvancedLabel _dueDateLabel;

        private AdvancedDateTimePicker _duePicker;

        private AdvancedLabel _selicLabel;

        private NumericInput _selicNumeric;

        private AdvancedLabel _rollingPointsLabel;

        private NumericInput _rollingPointsNumeric;        

        #endregion

        #region Public Events

        public event EventHandler DueDateChange;

        /// <summary>
        /// No handler list is kept here; subscriptions live on _selicNumeric, so it must already
        /// exist, which holds once the constructor has finished.
        /// </summary>
        public event EventHandler SelicChanged
        {
            add { _selicNumeric.ValueChanged += value; }
            remove { _selicNumeric.ValueChanged -= value; }
        }

        public event EventHandler RollingPointsChanged
        {
            add { _rollingPointsNumeric.ValueChanged += value; }
            remove { _rollingPointsNumeric.ValueChanged -= value; }
        }

        #endregion

        #region Constructor

        public SynolioInputControl(BovespaDataCache bovespaDataCache)
        {
            _bovespaDataCache = bovespaDataCache;
            // Registers before the child controls exist. OnCacheUpdated only posts to the UI
            // thread, so the refresh runs later, after InitializeComponent.
            // The listener holds the control weakly, so the cache does not keep it alive.
            var weakSelf = new WeakReference(this);
            _bovespaDataCache.AddUpdateListener(new Action(() =>
            {
                var self = weakSelf.Target as SynolioInputControl;
                if (self != null && !self.IsDisposed)
                {
                    self.OnCacheUpdated();
                }
            }));
            InitializeComponent();
            // Localize writes to the labels created by InitializeComponent, so it must run after
            // it.
            Localize();
        }

        #endregion

        #region Public Methods

        public void Localize()
        {
            _dueDateLabel.Text = Localizer.GetString("synolioInputControl.dueDateLabel.text");
            _selicLabel.Text = Localizer.GetString("synolioInputControl.selicLabel.text");
            _rollingPointsLabel.Text = Localizer.GetString("synolioInputControl.rollingPointsLabel.text");
        }

        public void ResetDefaults()
        {
            var dueDate = _bovespaDataCache.GetDueDate();

            // The date is replaced only while the picker still shows today's date, so a date the
            // user already chose survives a reset.
            if (_duePicker.Value == Utils.GetCurrentTime().Date)
            {
                // A MinValue due date is treated as no data; for example, if today is the 10th,
                // the picker becomes the 11th at midnight.
                _duePicker.Value = (dueDate == DateTime.MinValue) ? Utils.GetCurrentTime().Date.AddDays(1) : dueDate;
            }

            _selicNumeric.SetValue(0.01m);

            _rollingPointsNumeric.SetValue(1m);
        }

        public void RefreshFromCache()
        {
            // With no cache data, all three inputs keep their current values.
            if (!_bovespaDataCache.HasData())
            {
                return;
            }

            if (_duePicker.Value != _bovespaDataCache.GetDueDate())
            {
                _duePicker.Value = _bovespaDataCache.GetDueDate();
            }

            // The cache's double is cast to decimal to compare with the input, but the double
            // itself is handed to SetNumericValue when writing.
            if (_selicNumeric.NumericControl.GetValueWithoutEdit() != (decimal)_bovespaDataCache.GetSelic())
            {
                AdvancedNumeric.SetNumericValue(_selicNumeric.NumericControl, _bovespaDataCache.GetSelic());
            }

            if (_rollingPointsNumeric.NumericControl.GetValueWithoutEdit() != (decimal)_bovespaDataCache.GetRollingPoints())
            {
                AdvancedNumeric.SetNumericValue(_rollingPointsNumeric.NumericControl, _bovespaDataCache.GetRollingPoints());
            }
        }

        #endregion

        #region Event Handlers

        private void OnDatePickerValueChanged(object sender, EventArgs e)
        {
            // ToValue is synced before DueDateChange is raised, so subscribers see Value and
            // ToValue equal.
            if (_duePicker.Value != _duePicker.ToValue)
            {
                _duePicker.ToValue = _duePicker.Value;
            }

            DueDateChange?.Invoke(sender, e);
        }

        private void OnCacheUpdated()
        {
            // BeginInvoke queues the refresh on the thread owning ComboHelper.MainControl without
            // blocking the caller, and IsDisposed is checked again when it runs because disposal
            // can happen in between.
            ComboHelper.MainControl.BeginInvoke(new Action(() =>
            {
                if (!IsDisposed)
                {
                    RefreshFromCache();
                }
            }));
        }

        #endregion

        #region Internal Methods

        /// <summary>
        /// Returns exactly one element and leaves the due date out; the element belongs to
        /// XmlDocumentFactory.Document, so the caller must append it into that same document or
        /// import it first.
        /// </summary>
        internal List<XmlElement> ToXmlElements()
        {
            var xmlElementList = new List<XmlElement>();

            XmlElement inputParams = XmlDocumentFactory.Document.CreateElement("inputParams");

            inputParams.Attributes.Append(XmlDocumentFactory.Document.CreateAttribute("Selic"));
            inputParams.Attributes.Append(XmlDocumentFactory.Document.CreateAttribute("RollingPoints"));

            // Invariant culture writes a dot as the decimal separator whatever the user's locale,
            // which matches the invariant parse in LoadFromXml.
            inputParams.Attributes["Selic"].Value = _selicNumeric.GetValue().ToString(CultureInfo.InvariantCulture);
            inputParams.Attributes["RollingPoints"].Value = _rollingPointsNumeric.GetValue().ToString(CultureInfo.InvariantCulture);

            xmlElementList.Add(inputParams);

            return xmlElementList;
        }

        internal void LoadFromXml(XmlElement xmlElement)
        {
            // A missing attribute leaves the current value unchanged, while a present but
            // non-numeric value makes double.Parse throw FormatException.
            if (xmlElement.Attributes["Selic"] != null)
            {
                AdvancedNumeric.SetNumericValue(_selicNumeric.NumericControl, double.Parse(xmlElement.Attributes["Selic"].Value, CultureInfo.InvariantCulture));
            }

            if (xmlElement.Attributes["RollingPoints"] != null)
            {
                AdvancedNumeric.SetNumericValue(_rollingPointsNumeric.NumericControl, double.Parse(xmlElement.Attributes["RollingPoints"].Value, CultureInfo.InvariantCulture));
            }
        }

        #endregion

        #region IDisposable Support

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">Flag indicating if the Dispose method should dispose all resources</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion IDisposable Support

        #region Private Methods

        /// <summary>
        /// Initializes component's subcomponents.
        /// </summary>
        private void InitializeComponent()
        {
            _containerPanel = new AdvancedPanel();
            _dueDateLabel = new AdvancedLabel();
            _duePicker = new AdvancedDateTimePicker(false);
            _selicLabel = new AdvancedLabel();
            _selicNumeric = new NumericInput();
            _rollingPointsLabel = new AdvancedLabel();
            _rollingPointsNumeric = new NumericInput();
            SuspendLayout();

            // dueDateLabel
            _dueDateLabel.Name = "_dueDateLabel";
            _dueDateLabel.Dock = DockStyle.Left;
            _dueDateLabel.AutoSize = true;
            _dueDateLabel.MinimumSize = new Size(0, 25);
            _dueDateLabel.TextAlign = ContentAlignment.MiddleCenter;

            // duePicker
            _duePicker.Name = "_duePicker";
            _duePicker.Dock = DockStyle.Left;
            _duePicker.Size = new Size(120, 25);
            _duePicker.ButtonDropDown.Visible = true;
            _duePicker.CustomFormat = Utils.GetDateFormat(DateFormat.DuePickerCustomFormat);
            _duePicker.Format = DateTimePickerFormat.Custom;
            _duePicker.MinDate = Utils.GetCurrentTime().Date;
            _duePicker.MaxDate = DateTime.MaxValue;
            _duePicker.DateTimePickerType = DateTimePickerType.DateTime;
            _duePicker.ValueChanged += OnDatePickerValueChanged;

            // selicLabel
            _selicLabel.Name = "_selicLabel";
            _selicLabel.Dock = DockStyle.Left;
            _selicLabel.AutoSize = true;
            _selicLabel.MinimumSize = new Size(0, 25);
            _selicLabel.TextAlign = ContentAlignment.MiddleCenter;

            // selicNumeric
            _selicNumeric.Name = "_selicNumeric";
            _selicNumeric.Dock = DockStyle.Left;
            _selicNumeric.Size = new Size(111, 25);
            _selicNumeric.SetMinimum(0.01m);
            _selicNumeric.SetMaximum(100);
            _selicNumeric.SetThousandsSeparator(true);
            _selicNumeric.SetDecimalPlaces(2);
            _selicNumeric.SetIncrement(0.01m);

            // rollingPointsLabel
            _rollingPointsLabel.Name = "_rollingPointsLabel";
            _rollingPointsLabel.Dock = DockStyle.Left;
            _rollingPointsLabel.AutoSize = true;
            _rollingPointsLabel.MinimumSize = new Size(0, 25);
            _rollingPointsLabel.TextAlign = ContentAlignment.MiddleCenter;

            // rollingPointsNumeric
            _rollingPointsNumeric.Name = "_rollingPointsNumeric";
            _rollingPointsNumeric.Dock = DockStyle.Left;
            _rollingPointsNumeric.Size = new Size(111, 25);
            _rollingPointsNumeric.SetMinimum(0m);
            _rollingPointsNumeric.SetMaximum(decimal.MaxValue);
            _rollingPointsNumeric.SetThousandsSeparator(true);
            _rollingPointsNumeric.SetDecimalPlaces(0);
            _rollingPointsNumeric.SetIncrement(1);

            // containerPanel
            _containerPanel.Dock = DockStyle.Fill;
            _containerPanel.Location = new Point(0, 0);
            _containerPanel.Name = "_containerPanel";
            _containerPanel.Padding = new Padding(0, 4, 0, 4);
            _containerPanel.Size = new Size(733, 33);
            _containerPanel.TabIndex = 0;
            _containerPanel.Controls.Add(_rollingPointsNumeric);
            _containerPanel.Controls.Add(_rollingPointsLabel);
            _containerPanel.Controls.Add(_selicNumeric);
            _containerPanel.Controls.Add(_selicLabel);
            _containerPanel.Controls.Add(_duePicker);
            _containerPanel.Controls.Add(_dueDateLabel);

            // control

            Controls.Add(_containerPanel);
            Name = "SynolioInputControl";
            Size = new Size(733, 33);
            ResumeLayout(false);
        }

        #endregion


    }
}
