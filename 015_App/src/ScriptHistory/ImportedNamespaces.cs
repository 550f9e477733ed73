// The strategy history loader's namespace on its own: TalnoNor/Workspaces/Workspace.cs and
// AccountPerformance/PanelManager*.cs import it and use nothing of it, so it stands even while
// ScriptItemHistoryLoader.cs does not compile.
namespace ScriptHistory { }
