/*
 * Holds the open project modules in a table keyed by file name and coordinates work on them:
 * opening or creating modules, saving changed ones, building script modules and evaluating
 * expressions. Every AddModule overload ends in the table insert, which rejects duplicate names
 * and raises ModuleAdded. RemoveModule raises ModuleRemoved before it takes the entry out. Builds
 * walk a snapshot of the table and compile each ScriptModule2 in turn; modules report changes,
 * compiler messages and progress through the internal Raise and Report methods, which forward to
 * the public events. Evaluators are created on first use and shared by both Evaluate overloads.
 */
using bc;
using LanguageConfig;
using ProjectModel;
using Runtime.Shared;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using Trading.Platform;

namespace App.Scripting
{
	public class Solution
	{
		/// <summary>
		/// Uses the calling assembly, so the result is the folder of whichever assembly invoked
		/// this method, not necessarily the one that contains Solution.
		/// </summary>
		internal string GetAssemblyDirectory()
		{
			return Path.GetDirectoryName(Assembly.GetCallingAssembly().Location);
		}

		private BuildSettings settings;
		internal BuildSettings Settings => settings;

		private IModuleLoader baseInformation;
		internal IModuleLoader BaseInformation => baseInformation;

		/// <summary>
		/// Only the settings and the module loader are kept; the table starts empty and is filled
		/// through AddModule.
		/// </summary>
		public Solution(BuildSettings settings, IModuleLoader baseInformation, bool subscribeForIntellisence)
		{
			this.settings = settings;
			this.baseInformation = baseInformation;
			moduleTable = new Dictionary<string, ProjectModule>();
		}

		/// <summary>
		/// Saves every changed module and returns false if any save failed; the &amp;= does not
		/// short-circuit, so modules after a failure are still saved. Copying the values to an
		/// array first keeps the loop off the live dictionary, whose enumerator would throw if a
		/// save changed the table.
		/// </summary>
		public bool SaveChangedModules()
		{
			var result = true;
			var modules = new ProjectModule[moduleTable.Count];
			moduleTable.Values.CopyTo(modules, 0);
			foreach (ProjectModule mod in modules)
			{
				if (mod.IsChanged)
				{
					result &= mod.Save();
				}
			}
			return result;
		}

		/// <summary>
		/// Stops at the first changed module; an empty table gives false.
		/// </summary>
		public bool HasChanges
		{
			get
			{
				foreach (ProjectModule mod in moduleTable.Values)
				{
					if (mod.IsChanged)
						return true;
				}
				return false;
			}
		}

		/// <summary>
		/// Each evaluator is built on first use and then cached, so both Evaluate overloads reuse
		/// the same instance.
		/// </summary>
		private ExpressionEvaluator oldEvaluator;
		private DoubleExpressionEvaluator doubleEvaluator;
		private CSharpExpressionEvaluator csharpEvaluator;
		/// <summary>
		/// The double evaluator is chosen only when a sender is given and both its axaw and axax
		/// flags are set; a null sender or either flag being false falls back to the C# evaluator.
		/// </summary>
		public bool Evaluate(string text, Hashtable variables, ErrorReporter sender, out object result)
		{
			ExpressionEvaluatorBase script;
			if (sender != null && sender.axaw && sender.axax)
			{
				script = doubleEvaluator ?? (doubleEvaluator = new DoubleExpressionEvaluator(this));
			}
			else
			{
				script = csharpEvaluator ?? (csharpEvaluator = new CSharpExpressionEvaluator(this));
			}
			return script.Evaluate(text, variables, sender, out result);
		}

		/// <summary>
		/// An unlisted language returns false with a null result and creates no evaluator.
		/// </summary>
		public bool Evaluate(ProgramLanguage lang, string text, out object result)
		{
			ExpressionEvaluatorBase script;
			switch (lang)
			{
				case ProgramLanguage.OLDLanguage:
					script = oldEvaluator ?? (oldEvaluator = new ExpressionEvaluator(this));
					break;
				case ProgramLanguage.MIKAEL_NOV:
					script = doubleEvaluator ?? (doubleEvaluator = new DoubleExpressionEvaluator(this));
					break;
				case ProgramLanguage.CSharp:
					script = csharpEvaluator ?? (csharpEvaluator = new CSharpExpressionEvaluator(this));
					break;
				default:
					result = null;
					return false;
			}
			return script.EvaluateText(text, out result);
		}

		/// <summary>
		/// Keyed by each module's FileName with the default ordinal comparer, so names that differ
		/// only in case are separate entries.
		/// </summary>
		private Dictionary<string, ProjectModule> moduleTable;
		public IEnumerable<ProjectModule> Modules => moduleTable.Values;

		public ProjectModule GetModule(string filename)
		{
			if (moduleTable.ContainsKey(filename))
				return moduleTable[filename];
			return null;
		}

		/// <summary>
		/// Builds a new list on every read, so changing the list does not touch the table;
		/// subclasses of ScriptModule2 are included.
		/// </summary>
		public List<ScriptModule2> SourceModules
		{
			get
			{
				List<ScriptModule2> list = new List<ScriptModule2>();
				foreach (ProjectModule mod in moduleTable.Values)
				{
					if (mod is ScriptModule2)
					{
						list.Add((ScriptModule2)mod);
					}
				}
				return list;
			}
		}

		/// <summary>
		/// The add and remove accessors use a compare-exchange loop: it retries whenever another
		/// thread replaced the delegate between the read and the swap, so no subscription is lost
		/// even without a lock. The other events use the same pattern.
		/// </summary>
		private NotifyEventHandler moduleAdded;
		public event NotifyEventHandler ModuleAdded
		{
			add
			{
				NotifyEventHandler i;
				NotifyEventHandler value2 = moduleAdded;
				do
				{
					i = value2;
					NotifyEventHandler value3 = (NotifyEventHandler)Delegate.Combine(i, value);
					value2 = System.Threading.Interlocked.CompareExchange(ref moduleAdded, value3, i);
				}
				while (value2 != i);
			}
			remove
			{
				NotifyEventHandler i;
				NotifyEventHandler value2 = moduleAdded;
				do
				{
					i = value2;
					NotifyEventHandler value3 = (NotifyEventHandler)Delegate.Remove(i, value);
					value2 = System.Threading.Interlocked.CompareExchange(ref moduleAdded, value3, i);
				}
				while (value2 != i);
			}
		}

		public bool AddModule(ProjectModule newMod)
		{
			// A module whose file name is already present is rejected and no event is raised.
			// Editors restored at once add their modules from threads of their own, so under the table's lock.
			lock (moduleTable)
			{
				if (moduleTable.ContainsKey(newMod.FileName))
					return false;
				moduleTable[newMod.FileName] = newMod;
			}
			if (moduleAdded != null)
				moduleAdded(this, new ModuleEventArgs(newMod));

			return true;
		}

		public ProjectModule AddModule(string fileName, bool isTestingMode = false)
		{
			// The extension test is case-sensitive, so a name ending in .PCM or .DLL goes to the
			// last branch. A null module from loading is returned as null.
			var extension = Path.GetExtension(fileName);
			ProjectModule mod = null;
			if (extension == ".pcm")
				mod = ProjectModule.Open(fileName, this);
			else if (extension == ".dll")
			{
				var script = new CSharpModule(this);
				mod = script.Load(fileName, isTestingMode) ? script : null;
			}
			else
			{
				mod = ScriptModule.Open3(fileName, this);
			}
			// A file already in the table gives the module registered under its name.
			if (mod != null && !AddModule(mod))
				lock (moduleTable)
					return GetModule(mod.FileName);
			return mod;
		}

		/// <summary>
		/// Returns null when a module with the same file name is already registered; the new object
		/// is then dropped without an event.
		/// </summary>
		public ProjectModule AddModule(IModuleInfo information)
		{
			ScriptModule2 item = null;
			// The language picks the module type; any language that is neither Selnovik Nov nor
			// custom gets a plain ScriptModule2.
			if (LanguageRegistry.IsMikaelNov(information.ModuleLanguage))
				item = new SourceDocument(information, this);
			else if (LanguageRegistry.IsCustomLanguage(information.ModuleLanguage))
				item = new ScriptModule(information, this);
			else item = new ScriptModule2(information, this, true);

			if (!AddModule(item))
				return null;
			
			return item;
		}

		private NotifyEventHandler moduleRemoved;
		public event NotifyEventHandler ModuleRemoved
		{
			add
			{
				NotifyEventHandler i;
				NotifyEventHandler value2 = moduleRemoved;
				do
				{
					i = value2;
					NotifyEventHandler value3 = (NotifyEventHandler)Delegate.Combine(i, value);
					value2 = System.Threading.Interlocked.CompareExchange(ref moduleRemoved, value3, i);
				}
				while (value2 != i);
			}
			remove
			{
				NotifyEventHandler i;
				NotifyEventHandler value2 = moduleRemoved;
				do
				{
					i = value2;
					NotifyEventHandler value3 = (NotifyEventHandler)Delegate.Remove(i, value);
					value2 = System.Threading.Interlocked.CompareExchange(ref moduleRemoved, value3, i);
				}
				while (value2 != i);
			}
		}

		/// <summary>
		/// Handlers run while the module is still in the table. An unknown name returns false and
		/// raises nothing. Matching is by file name only, so a different object with the same name
		/// removes the registered one.
		/// </summary>
		public bool RemoveModule(ProjectModule removeMod)
		{
			if (moduleTable.ContainsKey(removeMod.FileName))
			{
				if (moduleRemoved != null)
					moduleRemoved(this, new ModuleEventArgs(removeMod));

				return moduleTable.Remove(removeMod.FileName);
			}
			return false;
		}

		/// <summary>
		/// Compiles one module at a time, awaiting each before starting the next. A rebuild
		/// compiles every ScriptModule2; otherwise only those that need compilation. Three modules
		/// with one failed compile give (false, 1). An exception logs, stops the build and returns
		/// false with the failures counted so far.
		/// </summary>
		public async Task<Tuple<bool, int>> BuildAsync(bool isRebuild)
		{
			var modules = new ProjectModule[moduleTable.Count];
			moduleTable.Values.CopyTo(modules, 0);
			var errors = 0;
			foreach (ProjectModule mod in modules)
			{
				if ((mod is ScriptModule2 alModule) && (isRebuild || alModule.NeedCompilation))
				{
					try
					{
						if (await alModule.Compile())
						{
							try
							{ File.WriteAllText(alModule.OutputDirectory + "\\" + alModule.Name + ".asl", alModule.FileName); }
							catch { }
						}
						else
							errors++;
					}
					catch (Exception e)
					{
						settings.Log("Error in Solution:Build(bool): " + e.Message + "\n" + e.StackTrace);
						return new Tuple<bool, int>(false, errors);
					}
				}
			}
			return new Tuple<bool, int>(errors == 0, errors);
		}

		/// <summary>
		/// Returns false for a null module and for one that needs no compilation, so false alone
		/// does not mean a compile error. Pending edits are saved before the compile.
		/// </summary>
		public async Task<bool> BuildAsync(ScriptModule2 module)
		{
			if (module != null)
			{
				if (module.NeedCompilation)
				{
					if (module.IsChanged)
						module.Save();
					try
					{
						var result = await module.Compile();
						if (result)
						{
							try
							{ File.WriteAllText(module.OutputDirectory + "\\" + module.Name + ".asl", module.FileName); }
							catch { }
						}
						return result;
					}
					catch (Exception ex)
					{
						settings.Log("Error in Solution:Build(pm): " + ex.Message + "\n" + ex.StackTrace);
						return false;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Looks at all modules, while BuildAsync compiles only ScriptModule2 ones.
		/// </summary>
		public bool NeedsCompilation
		{
			get
			{
				foreach (ProjectModule mod in moduleTable.Values)
				{
					if (mod.NeedCompilation)
						return true;
				}
				return false;
			}
		}

		private EventHandler moduleChanged;
		public event EventHandler ModuleChanged
		{
			add
			{
				EventHandler eventHandler;
				EventHandler value2 = moduleChanged;
				do
				{
					eventHandler = value2;
					EventHandler value3 = (EventHandler)Delegate.Combine(eventHandler, value);
					value2 = System.Threading.Interlocked.CompareExchange(ref moduleChanged, value3, eventHandler);
				}
				while (value2 != eventHandler);
			}
			remove
			{
				EventHandler eventHandler;
				EventHandler value2 = moduleChanged;
				do
				{
					eventHandler = value2;
					EventHandler value3 = (EventHandler)Delegate.Remove(eventHandler, value);
					value2 = System.Threading.Interlocked.CompareExchange(ref moduleChanged, value3, eventHandler);
				}
				while (value2 != eventHandler);
			}
		}

		/// <summary>
		/// The module is the sender here, while ModuleAdded and ModuleRemoved pass the solution.
		/// </summary>
		internal void RaiseModuleChanged(ScriptModule2 module)
		{
			if (moduleChanged != null)
				moduleChanged(module, EventArgs.Empty);
		}

		private ItemEventHandler moduleMessage;
		public event ItemEventHandler ModuleMessage
		{
			add
			{
				ItemEventHandler handler;
				ItemEventHandler value2 = moduleMessage;
				do
				{
					handler = value2;
					ItemEventHandler value3 = (ItemEventHandler)Delegate.Combine(handler, value);
					value2 = System.Threading.Interlocked.CompareExchange(ref moduleMessage, value3, handler);
				}
				while (value2 != handler);
			}
			remove
			{
				ItemEventHandler handler;
				ItemEventHandler value2 = moduleMessage;
				do
				{
					handler = value2;
					ItemEventHandler value3 = (ItemEventHandler)Delegate.Remove(handler, value);
					value2 = System.Threading.Interlocked.CompareExchange(ref moduleMessage, value3, handler);
				}
				while (value2 != handler);
			}
		}

		internal void RaiseModuleMessage(ScriptModule2 module, CompilerResult cea)
		{
			if (moduleMessage != null)
				moduleMessage(module, cea);
		}

		private CommandEventHandler compileProgress;
		public event CommandEventHandler CompileProgress
		{
			add
			{
				CommandEventHandler handler;
				CommandEventHandler value2 = compileProgress;
				do
				{
					handler = value2;
					CommandEventHandler value3 = (CommandEventHandler)Delegate.Combine(handler, value);
					value2 = System.Threading.Interlocked.CompareExchange(ref compileProgress, value3, handler);
				}
				while (value2 != handler);
			}
			remove
			{
				CommandEventHandler handler;
				CommandEventHandler value2 = compileProgress;
				do
				{
					handler = value2;
					CommandEventHandler value3 = (CommandEventHandler)Delegate.Remove(handler, value);
					value2 = System.Threading.Interlocked.CompareExchange(ref compileProgress, value3, handler);
				}
				while (value2 != handler);
			}
		}

		internal void ReportProgress(ScriptModule2 module, int percent, string comment)
		{
			if (compileProgress != null)
				compileProgress(module, new ProgressEventArgs(comment, percent));
		}

		internal void ReportProgress(ScriptModule2 module, int percent)
		{
			ReportProgress(module, percent, string.Empty);
		}

		private SolutionEventHandler messageLogged;
		public event SolutionEventHandler MessageLogged
		{
			add
			{
				SolutionEventHandler handler;
				SolutionEventHandler value2 = messageLogged;
				do
				{
					handler = value2;
					SolutionEventHandler value3 = (SolutionEventHandler)Delegate.Combine(handler, value);
					value2 = System.Threading.Interlocked.CompareExchange(ref messageLogged, value3, handler);
				}
				while (value2 != handler);
			}
			remove
			{
				SolutionEventHandler handler;
				SolutionEventHandler value2 = messageLogged;
				do
				{
					handler = value2;
					SolutionEventHandler value3 = (SolutionEventHandler)Delegate.Remove(handler, value);
					value2 = System.Threading.Interlocked.CompareExchange(ref messageLogged, value3, handler);
				}
				while (value2 != handler);
			}
		}

		internal void RaiseMessageLogged(string message)
		{
			if (messageLogged != null)
			{
				messageLogged(this, new MessageEventArgs(message));
			}
		}
	}
}
