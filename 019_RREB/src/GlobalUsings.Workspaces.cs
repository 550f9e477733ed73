// The workspace manager under the name the panels and the main window give it.
global using Application2 = TalnoNor.Workspaces.WorkspaceManager;
