using System;

namespace Controls2
{
    /// <summary>
    /// The name under which a panel, screen or control is known in the user interface
    /// (e.g. "NewNetTrader", "AdvancedOE", "SavedOrdersPanel"). The code names it also as
    /// ControlName, PanelName, PanelRegistration, ControlAlias, UiTag, TradeControlDescription,
    /// DockingAbility and AppDockPanel.
    /// </summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true, Inherited = false)]
    public class ScreenNameAttribute : Attribute
    {
        public ScreenNameAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }
}
