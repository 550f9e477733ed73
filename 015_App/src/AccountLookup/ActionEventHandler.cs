namespace AccountLookup
{
    /// <summary>
    /// A command of the catalogue chosen in a menu or on a toolbar (GroupedMenuStrip.ButtonClicked,
    /// AdvancedToolStrip.ButtonClicked/ButtonDragged); the main window hands it to its ActionRegistry.
    /// </summary>
    public delegate void ActionEventHandler(RibbonCommand command);
}
