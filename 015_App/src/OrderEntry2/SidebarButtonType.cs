namespace OrderEntry2
{
  /// <summary>
  /// What a button of the main window's sidebar opens (SidebarControl keeps it in the button's Tag).
  /// </summary>
  public enum SidebarButtonType {
    TRADING_IDEAS,
    ALERTS,
    LIVE_STREAMS,
    NOTIFICATIONS,
    HELP,
    SETTINGS,
    LOGOUT
  }
}
