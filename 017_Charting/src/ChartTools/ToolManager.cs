/*
 * Shared registry of drawing tools that adds, finds, removes and saves them and raises events
 * about them. toolsLock guards the list in the add, remove, find, remove-all and XML paths, and
 * the change events fire after the lock is released. ToolsXml turns each tool's Properties into
 * XML and rebuilds tools from that XML through DrawingTool.CreateTool and callBack.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using com.TalnoNor.Trading.cache.Tools;
using com.TalnoNor.Trading.util;
using ChartStyles;
using Runtime.Script.Charts.Drawings;
using DrawingBehavior = Charting.DrawingBehavior;

namespace ChartTools
{
	public partial class ToolManager : __nedcd7f000dc37cd1a53d757a
	{
		/// <summary>
		/// Created once by the static constructor; the public constructor can still make separate
		/// instances, each with its own list.
		/// </summary>
		public static ToolManager Instance { get; private set; }

		public event ToolEventHandler ToolAdded;

		public event ToolEventHandler ToolRemoved;

		public event ToolEventHandler ToolChanged;

		public event Action<DrawingTool, long> ToolMoved;

		internal event Action<DrawingTool, long, DrawingSelectionState> SelectionStateChanged;

		static ToolManager()
		{
			ToolManager.Instance = new ToolManager();
		}

		public ToolManager()
		{
			this.tools = new List<DrawingTool>();
		}

		/// <summary>
		/// The tool is in the list before its precision load starts and before ToolAdded fires, so
		/// FindTool can already return it to handlers.
		/// </summary>
		public void AddTool(DrawingTool tool)
		{
			object obj = this.toolsLock;
			lock (obj)
			{
				this.tools.Add(tool);
			}
			tool.LoadInstrumentPrecisionAsync();
			ToolEventHandler onAddTool = this.ToolAdded;
			if (onAddTool != null)
			{
				onAddTool(tool);
			}
		}

		public void RemoveTool(DrawingTool tool)
		{
			object obj = this.toolsLock;
			lock (obj)
			{
				this.tools.Remove(tool);
			}
			// ToolRemoved fires even when the tool was not in the list.
			ToolEventHandler onRemoveTool = this.ToolRemoved;
			if (onRemoveTool != null)
			{
				onRemoveTool(tool);
			}
		}

		public void RemoveToolById(string id)
		{
			DrawingTool tool = this.FindTool(id);
			if (tool == null)
			{
				return;
			}
			this.RemoveTool(tool);
		}

		/// <summary>
		/// Each pass takes the first tool under the lock and then removes it through RemoveTool
		/// with the lock released. Each tool therefore raises its own ToolRemoved, and no handler
		/// runs inside the lock.
		/// </summary>
		public void RemoveAllTools()
		{
			while (true)
			{
				DrawingTool tool;
				lock (this.toolsLock)
				{
					if (this.tools.Count == 0)
					{
						return;
					}
					tool = this.tools[0];
				}
				this.RemoveTool(tool);
			}
		}

		public void NotifyToolMoved(DrawingTool tool, long chartID)
		{
			Action<DrawingTool, long> onMoveTool = this.ToolMoved;
			if (onMoveTool != null)
			{
				onMoveTool(tool, chartID);
			}
		}

		internal void NotifySelectionStateChanged(DrawingTool tool, long chartID, DrawingSelectionState state)
		{
			Action<DrawingTool, long, DrawingSelectionState> onSelectionStateChanged = this.SelectionStateChanged;
			if (onSelectionStateChanged != null)
			{
				onSelectionStateChanged(tool, chartID, state);
			}
		}

		/// <summary>
		/// Matches on DisplayName and returns the first hit; a null or empty id, or no match, gives
		/// null.
		/// </summary>
		public DrawingTool FindTool(string id)
		{
			if (string.IsNullOrEmpty(id))
			{
				return null;
			}
			lock (this.toolsLock)
			{
				foreach (DrawingTool tool in this.tools)
				{
					if (tool.DisplayName == id)
					{
						return tool;
					}
				}
			}
			return null;
		}

		public void NotifyToolChanged(DrawingTool tool)
		{
			ToolEventHandler onChangeTool = this.ToolChanged;
			if (onChangeTool != null)
			{
				onChangeTool(tool);
			}
		}

		public List<DrawingTool> GetToolsForInstrument(Trading.Orders.IInstrument ins, DrawingBehavior chartDrawingBehavior)
		{
			List<DrawingTool> list = new List<DrawingTool>();
			if (ins == null)
			{
				return list;
			}
			for (int i = 0; i < this.tools.Count; i++)
			{
				DrawingTool tool = this.tools[i];
				if (this.IsToolForInstrument(tool, ins, chartDrawingBehavior))
				{
					list.Add(tool);
				}
			}
			return list;
		}

		/// <summary>
		/// A tool qualifies only when its Instrument equals ins.InstrumentDescription and the
		/// behavior is not iac; under iad, tools whose gdv is true are also excluded.
		/// </summary>
		public bool IsToolForInstrument(DrawingTool tool, Trading.Orders.IInstrument ins, DrawingBehavior chartDrawingBehavior)
		{
			return tool.Instrument.Equals((ins != null) ? ins.InstrumentDescription : null) && chartDrawingBehavior != DrawingBehavior.iac && (chartDrawingBehavior != DrawingBehavior.iad || !tool.gdv);
		}

		/// <summary>
		/// Returns the smallest non-negative number not used as any IdNumber: ids 0, 1 and 3 give
		/// 2, and an empty list gives 0.
		/// </summary>
		public int GetFreeToolIndex()
		{
			if (this.tools.Count == 0)
			{
				return 0;
			}
			int[] array = new int[this.tools.Count];
			for (int i = 0; i < this.tools.Count; i++)
			{
				array[i] = this.tools[i].IdNumber;
			}
			for (int j = 0; j < 2147483647; j++)
			{
				if (!array.Contains(j))
				{
					return j;
				}
			}
			return -1;
		}

		public XmlElement ToolsXml
		{
			get
			{
				XmlElement toolsElement = global::Charting.SettingsXmlStore.XmlDocumentProvider.CreateElement("ToolsCache");
				object obj = this.toolsLock;
				lock (obj)
				{
					foreach (DrawingTool tool in this.tools)
					{
						XmlElement toolElement = null;
						// If building one tool's element throws, the exception is logged and only
						// that tool is left out of the result.
						try
						{
							toolElement = global::Charting.SettingsXmlStore.XmlDocumentProvider.CreateElement("tool");
							foreach (PropertyItem property in tool.Properties)
							{
								toolElement.AppendChild(property.ToXmlNode());
							}
						}
						catch (Exception exception)
						{
							toolElement = null;
							Utils.LogException(exception);
						}
						if (toolElement != null)
						{
							toolsElement.AppendChild(toolElement);
						}
					}
				}
				return toolsElement;
			}
			set
			{
				// A null value is ignored. Rebuilt tools are appended to the existing list without
				// ToolAdded or LoadInstrumentPrecisionAsync, unlike in AddTool.
				if (value == null)
				{
					return;
				}
				object obj = this.toolsLock;
				lock (obj)
				{
					foreach (XmlNode toolNode in value)
					{
						ArrayList list = new ArrayList();
						foreach (XmlNode propertyNode in toolNode)
						{
							list.Add(new ToolProperty(propertyNode));
						}
						// The saved ToolType picks the concrete tool, and callBack then restores
						// its settings from the same list.
						DrawingTool tool = DrawingTool.CreateTool((DataCacheToolToolType)PropertyItem.GetValue(list, "ToolType"), false);
						tool.callBack(list);
						this.tools.Add(tool);
					}
				}
			}
		}

		public void ThemeChanged()
		{
			for (int i = 0; i < this.tools.Count; i++)
			{
				this.tools[i].ThemeChanged();
			}
		}

		public void RemoveToolsNotOnCharts(List<long> chartsID)
		{
			// Walks backwards so that removing an entry does not shift entries still to be
			// visited; tools with no ChartId are kept.
			for (int i = this.tools.Count - 1; i >= 0; i--)
			{
				DrawingTool tool = this.tools[i];
				long? chartId = tool.ChartId;
				if (chartId != null && !chartsID.Contains((long)chartId))
				{
					this.RemoveTool(tool);
				}
			}
		}

		private object toolsLock = new object();

		private List<DrawingTool> tools;
	}
}
