/*
 * Resolves script variables by key. Keys in the static data table come first, and all others go to
 * the processor's platform or platform data source. The processor must be set before a lookup
 * falls through to those sources, and Dispose clears it.
 */
using System;
using System.Collections;
namespace Bytecode
{
	internal class ScriptScope : IDisposable
	{
		private ProjectModel.ErrorReporter processor;
		private Hashtable staticData;
        internal ProjectModel.ErrorReporter Processor
		{
			get
			{
				return this.processor;
			}
			set
			{
				this.processor = value;
			}
        }
        internal Hashtable StaticData
        {
			get
			{
				return this.staticData;
			}
			set
			{
				this.staticData = value;
			}
		}
		internal object this[object key]
		{
			get
			{
				// A key stored with a null value counts as missing here and falls through to the
				// platform lookup.
				object obj = this.staticData[key];
				if (obj != null)
				{
					return obj;
				}
				string text = (string)key;
				Scripting2.IScriptPropertyAccess propertyAccess;
				// Keys starting with 's' go to the platform executor, all others to the platform data
				// source. The key must be a non-empty
				// string.
				if (text[0] == 's')
				{
					propertyAccess = this.processor.Platform;
				}
				else
				{
					propertyAccess = this.processor.PlatformDataSource;
				}
				if (propertyAccess != null)
				{
					return propertyAccess.GetProperty(this.processor, text);
				}
				// Returns null when the chosen source is absent.
				return null;
			}
			set
			{
				// Any key already in the table, even one holding null, is updated locally; other
				// keys are written to the platform side.
				if (this.staticData.ContainsKey(key))
				{
					this.staticData[key] = value;
					return;
				}
				string text = (string)key;
				Scripting2.IScriptPropertyAccess propertyAccess;
				if (text[0] == 's')
				{
					propertyAccess = this.processor.Platform;
				}
				else
				{
					propertyAccess = this.processor.PlatformDataSource;
				}
				propertyAccess.SetProperty(this.processor, text, value);
			}
		}
		internal ScriptScope(Hashtable staticData, int stackSize)
		{
			this.staticData = staticData;
		}
		public void Dispose()
		{
			this.processor = null;
		}
	}
}
