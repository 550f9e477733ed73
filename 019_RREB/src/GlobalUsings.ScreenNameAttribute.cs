// Names that mean ScreenNameAttribute everywhere in the terminal and are declared nowhere under that name.
global using ScreenNameAttribute = Controls2.ScreenNameAttribute;
global using ControlNameAttribute = Controls2.ScreenNameAttribute;
global using PanelName = Controls2.ScreenNameAttribute;
global using PanelRegistrationAttribute = Controls2.ScreenNameAttribute;
global using ControlAliasAttribute = Controls2.ScreenNameAttribute;
global using UiTagAttribute = Controls2.ScreenNameAttribute;
global using TradeControlDescriptionAttribute = Controls2.ScreenNameAttribute;
global using DockingAbilityAttribute = Controls2.ScreenNameAttribute;
global using AppDockPanelAttribute = Controls2.ScreenNameAttribute;
