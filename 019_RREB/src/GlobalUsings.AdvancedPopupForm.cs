// the base of the terminal's pop-up forms (no caption, closes when the mouse acts outside it) is
// AdvancedControls.AdvancedPopupForm; the pop-ups of 015 name it PopupFormBase.
global using PopupFormBase = AdvancedControls.AdvancedPopupForm;
