/*
 * SelectDate builds a private popup and runs it modally, using one of two modes. When time display
 * is allowed or requested, the picker and the OK and Cancel buttons are shown. Otherwise the form
 * is made fully transparent, and on being shown it opens the shared MonthCalendarPopup panels for
 * its picker. It then closes itself with OK when that popup raises its panel-displayed event.
 * OnClosing captures the picker value and detaches every handler that the constructor attached.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.util;
using Controls2;
using DatePickerHelper = Trading.Orders2.GtdDateSelectorForm;

namespace DateSelector;

/// <summary>
/// Popup that picks a good-till-date expiry. SelectDate returns the picker's value when the
/// dialog is confirmed, and the date it was given when it is cancelled.
/// </summary>
public class GtdDateSelectorPopup : AdvancedControls.AdvancedPopupForm
{
    /// <summary>
    /// Written only in OnClosing. SelectDate reads it after ShowDialog returns.
    /// </summary>
    private System.DateTime selectedDate = System.DateTime.MinValue;

    private AdvancedDateTimePicker datePicker = new AdvancedDateTimePicker(false);

    private AdvancedButton okButton = new AdvancedButton();

    private AdvancedButton cancelButton = new AdvancedButton();

    /// <summary>
    /// True in the visible time mode. It stops OnShown from opening the calendar panels and stops
    /// OnPanelDisplayed from closing the form.
    /// </summary>
    private bool suppressUi;

    private IContainer components;

    /// <summary>
    /// The constructor subscribes to the shared MonthCalendarPopup instance. OnClosing must remove
    /// that handler, or the singleton would keep calling into this form after it has closed.
    /// </summary>
    private GtdDateSelectorPopup(bool useMinDate, bool showTime = false)
    {
        InitializeComponent();
        datePicker.CorrectMinMax = false;
        DatePickerHelper.SetUpDateTimePicker(datePicker, useMinDate, showTime, null);
        Controls.Add(datePicker);
        datePicker.Bounds = new Rectangle(5, 5, 200, 25);
        datePicker.MaxDate = Utils.NormalizeMaxDate(datePicker.MaxDate);
        datePicker.BringToFront();
        okButton.Bounds = new Rectangle(5, 31, 98, 25);
        okButton.Text = "OK";
        okButton.Click += OkButtonClick;
        Controls.Add(okButton);
        cancelButton.Bounds = new Rectangle(106, 31, 98, 25);
        cancelButton.Text = "Cancel";
        cancelButton.Click += CancelButtonClick;
        Controls.Add(cancelButton);
        AdvancedControls.MonthCalendarPopup.Instance.AddPanelDisplayedHandler(OnPanelDisplayed);
    }

    private void OnPanelDisplayed(object sender, EventArgs e)
    {
        // This only acts in the transparent mode, where the calendar panel is the only thing the
        // user sees.
        if (!suppressUi)
        {
            base.DialogResult = DialogResult.OK;
            Close();
        }
    }

    protected override void OnShown(EventArgs e)
    {
        base.OnShown(e);
        if (!suppressUi)
        {
            AdvancedControls.MonthCalendarPopup.Instance.ShowPanels(base.Location, datePicker, null, this, false);
        }
    }

    private void OkButtonClick(object sender, EventArgs e)
    {
        base.DialogResult = DialogResult.OK;
        Close();
    }

    private void CancelButtonClick(object sender, EventArgs e)
    {
        base.DialogResult = DialogResult.Cancel;
        Close();
    }

    protected override void OnClosing(CancelEventArgs e)
    {
        base.OnClosing(e);
        // The value is captured before the handlers are detached, so it is read on every close
        // path; SelectDate keeps it only for OK.
        selectedDate = datePicker.Value;
        AdvancedControls.MonthCalendarPopup.Instance.RemovePanelDisplayedHandler(OnPanelDisplayed);
        okButton.Click -= OkButtonClick;
        cancelButton.Click -= CancelButtonClick;
    }

    public static System.DateTime SelectDate(System.DateTime selectedDate, bool setMinDate, IWin32Window parentForm, Point location, bool showTimeForGTT)
    {
        bool showTime = global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_SHOW_TIME_FOR_GTD", null) || showTimeForGTT;
        using GtdDateSelectorPopup popup = new GtdDateSelectorPopup(setMinDate, showTime);
        // This is set after construction but before ShowDialog, so OnShown and OnPanelDisplayed
        // already see the final value.
        popup.suppressUi = showTime;
        if (!showTime)
        {
            popup.Opacity = 0.0;
            popup.Size = new Size(200, 25);
        }
        else
        {
            // Only the visible popup has its location adjusted through CorrectPopupLocation, using
            // its full size at the requested point. The transparent 200 by 25 form keeps the raw
            // location.
            location = AdvancedComboBox.CorrectPopupLocation(popup, new Rectangle(location, popup.Size), false);
        }

        // A MinValue argument leaves the value that SetUpDateTimePicker gave the picker.
        popup.SetDate(selectedDate);
        popup.Location = location;
        popup.ShowDialog(parentForm);
        // Closing a modal form without setting DialogResult yields Cancel. So closing it any other
        // way also returns the argument unchanged.
        return popup.DialogResult == DialogResult.OK ? popup.selectedDate : selectedDate;
    }

    private void SetDate(System.DateTime value)
    {
        if (value != System.DateTime.MinValue)
        {
            datePicker.Value = value;
        }
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }

        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        components = new Container();
        base.AutoScaleMode = AutoScaleMode.None;
        base.StartPosition = FormStartPosition.Manual;
        base.ShowInTaskbar = false;
        base.Size = new Size(210, 57);
        base.FormBorderStyle = FormBorderStyle.None;
        base.Text = "GTDDateSelectorScreenPopup";
    }
}
