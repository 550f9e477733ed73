// the number box of the forms (an AdvancedNumeric inside a bordered control, reached as InnerNumeric) is
// AdvancedControls.NumericControl; the forms name it NumericInput.
global using NumericInput = AdvancedControls.NumericControl;
