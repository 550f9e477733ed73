using ScriptInstance = Indicators.ScriptIndicator;
using System;
using System.Collections;
using System.ComponentModel;

namespace Optimization
{
	/// <summary>Cancelable event arguments that carry the current script</summary>
	internal partial class ScriptCancelEventArgs : CancelEventArgs
	{
		/// <summary>
		/// Defaults to true, so handlers that leave it untouched let execution continue.
		/// </summary>
		private  bool continueExecution = true;
		/// <summary>true to continue execution of the algorithm, false to break</summary>
		internal bool Continue
		{
			get { return this.continueExecution; }
			set { this.continueExecution = value; }
		}
		private ArrayList resultList;
		internal ArrayList ResultList
		{
			get{ return this.resultList; }
			set { this.resultList = value; }
		}
		private int index;
		internal int Index
		{
			get { return this.index; }
			set { this.index = value; }
		}
		private bool skip;
		internal bool Skip
		{
			get { return this.skip; }
			set { this.skip = value; }
		}
		/// <summary>Current parsed script</summary>
		internal ScriptInstance Script
		{
			get { return this.script; }
		}
		/// <summary>Leading constructor</summary>
		internal ScriptCancelEventArgs(ScriptInstance script) : base(false)
		{
			this.script = script;
		}//ScriptCancelEventArgs(..)
	}//ScriptCancelEventArgs
	/// <summary>Event arguments that point to a line of a module</summary>
	internal class SourceLocationEventArgs : System.EventArgs
	{
		/// <summary>Module name</summary>
		protected string SourceModule;
		internal string ModuleName
		{
			get { return this.SourceModule; }
		}
		#region Line
		/// <summary>Line index</summary>
		protected int LineNumber = -1;
		internal int Line
		{
			get { return this.LineNumber; }
		}
		/// <summary>True if <see cref="Line"/> is not negative</summary>
		internal bool HasLine
		{
			// A negative line, -1 by default, means no line is attached.
			get { return this.LineNumber < 0 ? false : true; }
		}
		#endregion Line
		/// <summary>Main constructor</summary>
		/// <param name="moduleName"><see cref="ModuleName"/></param>
		/// <param name="line"><see cref="Line"/></param>
		protected SourceLocationEventArgs(string moduleName, int line)
		{
			this.SourceModule = moduleName;
			this.LineNumber = line;
		}//SourceLocationEventArgs(..)
	}//SourceLocationEventArgs
	/// <summary>Arguments of a message from a module</summary>
	internal class ModuleMessageEventArgs : SourceLocationEventArgs
	{
		private string message;
		/// <summary>Message instance</summary>
		internal string Message
		{
			get { return this.message; }
		}
		/// <summary>Constructor without index of line</summary>
		/// <param name="message"><see cref="Message"/></param>
		/// <param name="moduleName"><see cref="SourceLocationEventArgs.ModuleName"/></param>
		internal ModuleMessageEventArgs(string message, string moduleName): base(moduleName, -1)
		{
			this.message = message;
		}//ModuleMessageEventArgs(,)
		/// <summary>Leading constructor</summary>
		/// <param name="message"><see cref="Message"/></param>
		/// <param name="moduleName"><see cref="SourceLocationEventArgs.ModuleName"/></param>
		/// <param name="line"><see cref="SourceLocationEventArgs.Line"/></param>
		internal ModuleMessageEventArgs(string message, string moduleName, int line): this(message, moduleName)
		{
			this.LineNumber = line;
		}//ModuleMessageEventArgs(,,)
	}//ModuleMessageEventArgs
}//namespace
