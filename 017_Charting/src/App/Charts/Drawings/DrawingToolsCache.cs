/*
 * Keeps a process-wide list of chart drawing tools behind the static Instance created by the
 * static constructor. AddTool and RemoveTool change the list under m_lock and raise ToolAdded or
 * ToolRemoved after releasing it. Removal by id, ClearTools and RemoveToolsNotInCharts all go
 * through RemoveTool, so each of them raises ToolRemoved. ToolsXml writes every tool as its
 * property list, and its setter rebuilds tools by calling ChartDrawingTool.Create with the stored
 * ToolType and then callBack. Other members look tools up by key, instrument or chart id, or
 * forward move, change and selection notifications to subscribers.
 */
using com.TalnoNor.Trading.util;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using com.TalnoNor.Trading.cache.Tools;
using ChartModel;
using Localization;
using Runtime.Script.Charts.Drawings;

namespace App.Charts.Drawings
{
    public class DrawingToolsCache : IThemeAware
    {
        private static DrawingToolsCache _instance;
        public static DrawingToolsCache Instance { get { return _instance; } private set { _instance = value; } }

        /// <summary>
        /// Taken by AddTool, RemoveTool and both ToolsXml accessors.
        /// </summary>
        private object m_lock;
        private List<ChartDrawingTool> m_tools;

        static DrawingToolsCache()
        {
            Instance = new DrawingToolsCache();
        }

        public DrawingToolsCache()
        {
            m_lock = new object();
            m_tools = new List<ChartDrawingTool>();
        }

        public event ToolEventHandler ToolAdded;

        public event ToolEventHandler ToolRemoved;

        public event ToolEventHandler ToolChanged;

        public void AddTool(ChartDrawingTool tool)
        {
            lock (m_lock)
            {
                m_tools.Add(tool);
            }
            // Raised after the lock is released, so handlers run without holding m_lock.
            if (ToolAdded != null)
                ToolAdded(tool);
        }

        public void RemoveTool(ChartDrawingTool tool)
        {
            lock (m_lock)
            {
                m_tools.Remove(tool);
            }
            if (ToolRemoved != null)
                ToolRemoved(tool);
        }

        public void RemoveToolById(string id)
        {
            ChartDrawingTool tool = FindToolById(id);
            if (tool == null)
                return;

            // Delegating to RemoveTool makes removal by id raise ToolRemoved too.
            RemoveTool(tool);
        }

        public void ClearTools()
        {
            // Removes the head one at a time through RemoveTool, so ToolRemoved fires once per
            // tool until the list is empty.
            while (m_tools.Count > 0)
                RemoveTool(m_tools[0]);
        }

        public event Action<ChartDrawingTool, long/*chart id*/> ToolMoved;
        public void RaiseToolMoved(ChartDrawingTool tool, long chartID)
        {
            if (ToolMoved != null)
                ToolMoved(tool, chartID);
        }

        internal event Action<ChartDrawingTool, long/*chart id*/, DrawingSelectionState> SelectionStateChanged;
        internal void RaiseSelectionStateChanged(ChartDrawingTool tool, long chartID, DrawingSelectionState state)
        {
            if (SelectionStateChanged != null)
                SelectionStateChanged(tool, chartID, state);
        }

        /// <summary>
        /// A null or empty id returns null; otherwise it returns the first tool whose DrawingKey
        /// equals the id.
        /// </summary>
        public ChartDrawingTool FindToolById(string id)
        {
            if (string.IsNullOrEmpty(id))
                return null;

            foreach (ChartDrawingTool tool in m_tools)
            {
                if (tool.DrawingKey == id)
                    return tool;
            }
            return null;
        }

        public void RaiseToolChanged(ChartDrawingTool tool)
        {
            if (ToolChanged != null)
                ToolChanged(tool);
        }

        /// <summary>
        /// Returns a new list on each call, which is empty when the options are null.
        /// </summary>
        public List<ChartDrawingTool> FindToolsByInstrument(AggregationOptions ins, ChartDrawingBehavior chartDrawingBehavior)
        {
            List<ChartDrawingTool> result = new List<ChartDrawingTool>();
            if (ins == null)
                return result;
            for (int i = 0; i < m_tools.Count; i++)
            {
                ChartDrawingTool tool = m_tools[i];
                if (MatchesInstrument(tool, ins, chartDrawingBehavior))
                {
                    result.Add(tool);
                }
            }
            return result;
        }

        /// <summary>
        /// A tool matches only when its Symbol equals the instrument description and the behavior
        /// is not LIMIT_TO_CUR_INSTRUMENT_FAMILY. Under LIMIT_TO_CURRENT_INSTRUMENT, it must also
        /// have no series type.
        /// </summary>
        public bool MatchesInstrument(ChartDrawingTool tool, AggregationOptions ins, ChartDrawingBehavior chartDrawingBehavior)
        {
            return tool.Symbol.Equals(ins?.InstrumentDescription) && chartDrawingBehavior != ChartDrawingBehavior.LIMIT_TO_CUR_INSTRUMENT_FAMILY && (chartDrawingBehavior != ChartDrawingBehavior.LIMIT_TO_CURRENT_INSTRUMENT || !tool.HasSeriesType);
        }

        /// <summary>
        /// Returns the smallest non-negative integer not used as a DrawingId: ids {0, 1, 3} give 2,
        /// ids {1, 2} give 0, and an empty list gives 0.
        /// </summary>
        public int NextFreeToolIndex()
        {
            if (m_tools.Count == 0)
                return 0;
            var presentedIndexes = new int[m_tools.Count];
            for (int i = 0; i < m_tools.Count; i++)
                presentedIndexes[i] = m_tools[i].DrawingId;

            for (int i = 0; i < int.MaxValue; i++)
                if (!presentedIndexes.Contains(i))
                    return i;

            return -1;
        }

        public XmlElement ToolsXml
        {
            get
            {
                // One "tool" child per tool, each holding the XML of every one of that tool's
                // properties.
                XmlElement toolsElement = XmlHelper.ConfigDocument.CreateElement("ToolsCache");
                lock (m_lock)
                {
                    foreach (ChartDrawingTool tool in m_tools)
                    {
                        XmlElement toolElement = null;
                        try
                        {
                            toolElement = XmlHelper.ConfigDocument.CreateElement("tool");
                            foreach (DynProperty prop in tool.Properties)
                            {
                                toolElement.AppendChild(prop.ToXml());
                            }
                        }
                        catch (Exception e)
                        {
                            // A tool whose serialization throws is logged and left out, and the
                            // remaining tools are still written.
                            toolElement = null;
                            Utils.Log(e);
                        }
                        if (toolElement != null)
                            toolsElement.AppendChild(toolElement);
                    }
                }
                return toolsElement;
            }
            set
            {
                // Null is ignored. Loaded tools are appended to the existing ones without clearing
                // the list and without raising ToolAdded.
                if (value == null)
                    return;
                lock (m_lock)
                {
                    foreach (XmlNode toolNode in value)
                    {
                        ArrayList properties = new ArrayList();
                        foreach (XmlNode prop in toolNode)
                        {
                            properties.Add(new DynProperty(prop));
                        }

                        // The stored ToolType chooses the concrete class, and the full property
                        // list is then replayed into it through callBack.
                        var toolType = (DataCacheToolToolType)DynProperty.GetValue(properties, "ToolType");
                        var tool = ChartDrawingTool.Create(toolType);
                        tool.callBack(properties);

                        m_tools.Add(tool);
                    }
                }
            }
        }

        public void ThemeChanged()
        {
            for (int i = 0; i < m_tools.Count; i++)
                m_tools[i].ThemeChanged();
        }

        public void RemoveToolsNotInCharts(List<long> chartsID)
        {
            for (int i = 0; i < m_tools.Count; ++i)
            {
                var tool = m_tools[i];
                if (!tool.ChartId.HasValue)
                    continue;
                if (!chartsID.Contains(tool.ChartId.Value))
                {
                    RemoveTool(tool);
                    // Stepping back compensates for the shift after removal, so the tool that
                    // moves into slot i is not skipped. Tools with no chart id are always kept.
                    --i;
                }
            }
        }
    }
}
