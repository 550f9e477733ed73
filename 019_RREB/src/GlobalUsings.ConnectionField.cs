// the settings form and the panels' settings name their setting field ConnectionField without its namespace.
global using ConnectionField = AppPaths.ConnectionField;
