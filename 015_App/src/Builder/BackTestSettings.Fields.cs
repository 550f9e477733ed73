using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using AccountLookup;
using AccountSelection;
using BuilderPanels;
using Charting;
using com.TalnoNor.Trading.controls;
using com.TalnoNor.Trading.controls.builder.cache;
using com.TalnoNor.Trading.util;
using Data2;
using Instruments2;
using Optimization;
using OptimizationGoals;
using Parties;
using ProjectModel;
using ProjectWizard;
using PropertyTools;
using Resources;
using RssManagement;
using Runtime.Shared;
using ScriptInfo;
using ScriptParameters;
using LorbeVik.Cache.Instruments;

namespace Builder
{
    partial class BackTestSettings
    {
        private bool useWalkForward;
        private int maxRiskLevel;
        private int currentScriptIndex;
        private int elementCount;
        private int selectedResultIndex;
        private GAIB instrument;
        private List<OptimizedParameter> parameters;
        private TimeFrame timeFrame;
        private List<ScripItemBackTestingData> additionalInstruments;
        private List<OptimizedParameter> optimizedParameters;
        private List<GridItem> resultList;
        private List<GridItem> tradeList;
        private Hashtable balances;
        private DateTime rangeEnd;
        private Interval<TimeSpan> sessionTimeInterval;
        private TimeSpan isPeriod;
        private TimeSpan osPeriod;
        private List<InputVarDescriptorOptimizatorSettings> inputVarSettings;
        private List<ValueConstration> constrations;
        private List<OptimizerItem> optimizerItems;
        private List<OptTarget> optimizeFields;
    }
}
