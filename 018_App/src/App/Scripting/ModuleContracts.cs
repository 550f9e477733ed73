/*
 * Declares the shared contracts of the scripting modules: delegates for progress, message,
 * notification, compile-result, command and solution events and for module renames and edits, plus
 * interfaces describing a project, an editor document, a module and a function's settings.
 * IProjectInfo only accepts values, while IModuleInfo mostly only exposes them. IModuleLoader adds
 * Init to IModuleInfo, so a loader is initialised from a file name before its details are read.
 * ViewFlags holds combinable bits for view state and for the sources of a module's descriptors.
 */
using System;

namespace App.Scripting
{
	using Runtime = global::Runtime;
	public delegate void ProgressEventHandler(object sender, SolutionEventArgs pea);
	public delegate void MessageEventHandler(object sender, SolutionResultEventArgs pea);
	public delegate void NotifyEventHandler(object sender, ModuleEventArgs pea);
	public delegate void ItemEventHandler(ScriptModule2 sender, CompilerResult cea);

	public enum EditAction
	{
		Add = 0,
		Remove = 1,
		Rename = 2,
		Modify = 3,
	}

	/// <summary>
	/// The module and the NameEventArgs travel together, so a handler can tell which module a name
	/// event belongs to.
	/// </summary>
	public delegate void ModuleEventHandler(ProjectModule module, NameEventArgs rea);
	/// <summary>
	/// The EditAction argument distinguishes add, remove, rename and modify, so one handler can
	/// serve all four kinds of edit.
	/// </summary>
	public delegate void ModuleEditHandler(ProjectModule module, EditAction editAction);
	public delegate void CommandEventHandler(ScriptModule2 sender, ProgressEventArgs csea);
	public delegate void SolutionEventHandler(Solution sol, MessageEventArgs mea);
	public delegate bool FileNameValidator(string fileName);

	public interface IProjectInfo
	{
		string Name { set; }
		string Comments { set; }
		string Version { set; }
		string Author { set; }
		string Company { set; }
		string Copyright { set; }
		DateTime DateOfCreation { set; }
		DateTime ExpirationDate { set; }
		string Password { set; }
	}

	public interface IEditorDocument
	{
		bool IsChanged { get; }
		string GetText();
		void SetChanged(bool changed);
		bool ContainsLine(int line);
		bool IsBreakPointed(int line);
	}

	public interface IModuleInfo
	{
		string Name { get; }
		string FileName { get; }
		Runtime.Shared.ProgramLanguage ModuleLanguage { get; }
		Runtime.Shared.ProjectType ModuleType { get; }
		string ModuleTypeName { get; }
		string Comments { get; }
		string Version { get; }
		string Author { get; }
		string Company { get; }
		string Copyright { get; }
		DateTime DateOfCreation { get; }
		DateTime ExpirationDate { get; }
		string Password { get; }
		Runtime.Script.PanelType PanelType { get; }
		string AllItemsDescription { get; }
		Runtime.Script.CustomColumnType CustomColumnType { get; }
		Runtime.Script.CustomSortType CustomSortType { get; }
		/// <summary>
		/// ExanLanguage is the only member of IModuleInfo with a setter, so it is the one value a
		/// consumer can change through this interface.
		/// </summary>
		Runtime.Shared.ProgramLanguage ExanLanguage { get; set; }
	}

	public interface IFunctionSettings
	{
		Runtime.Shared.ScriptDataTypes FunctionType { get; set; }
		bool IsSeries { get; set; }
		int MaxBarsBack { get; set; }
		bool EnableAlert { get; set; }
		bool EnableComments { get; set; }
		bool UpdateValueIntrabar { get; set; }
	}

	public interface IModuleLoader : IModuleInfo
	{
		bool Init(string fileName);
	}

	[Flags]
	public enum ViewFlags
	{
		None = 0,
		Visible = 1,
		Enabled = 2,
		Selected = 4,
		Focused = 8,
		Locked = 16,
		/// <summary>
		/// The combined members are bitwise ORs: VisibleEnabled 3 = 1|2, SelectedFocused 12 = 4|8,
		/// and AllFlags 31 = 1+2+4+8+16 covers all five bits.
		/// </summary>
		VisibleEnabled = 3,
		SelectedFocused = 12,
		AllFlags = 31,
		/// <summary>
		/// The same bits as ProjectModule.GetDescriptors reads them, as the sources of a module's descriptors:
		/// its own (Native), the exportable ones, the built-in runtime ones and those of referenced modules.
		/// </summary>
		Native = Visible,
		/// <summary>
		/// These names reuse the view bits, so a value of 2 reads as both Enabled and Exportable;
		/// All equals AllFlags (31).
		/// </summary>
		Exportable = Enabled,
		Builtin = Selected,
		Referenced = Focused,
		All = AllFlags,
	}
}
