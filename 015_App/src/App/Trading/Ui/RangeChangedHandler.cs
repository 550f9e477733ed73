namespace App.Trading.Ui
{
    /// <summary>
    /// The selection of a spreadsheet changed: sender is the worksheet (its Parent the workbook,
    /// with Path and Name), range the selected cells (Worksheet, Row, Column, Text).
    /// </summary>
    public delegate void RangeChangedHandler(object sender, object range);
}
