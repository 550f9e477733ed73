namespace AlertActions
{
    /// <summary>
    /// Asks the owner of an alerts table for a new alert when the user adds one (null: none was
    /// made, the table stays as it is).
    /// </summary>
    public delegate OrderTypes.Alert AlertCreationHandler();
}
