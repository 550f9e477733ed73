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
using ScriptParameters;
using LorbeVik.Cache.Instruments;

namespace Builder
{
    using TimeFrame = Parties.TimeFrame;
    using OptimizedParameter = Bytecode.InputItem;
    partial class BackTestSettings
    {
        private bool useWalkForward;
        private int maxRiskLevel;
        private int currentScriptIndex;
        private int elementCount;
        private int selectedResultIndex;
        /// <summary>The IDE's mode when the settings were last saved ("LastJalvarexMode").</summary>
        private BuildMode lastMode;
        private Trading.Orders.IInstrument instrument;
        private List<OptimizedParameter> parameters;
        private TimeFrame timeFrame;
        private List<ScripItemBackTestingData> additionalInstruments;
        private List<OptimizedParameter> optimizedParameters;
        private List<ITableItem> resultList;
        private List<ITableItem> tradeList;
        private Hashtable balances;
        private DateTime rangeEnd;
        private Interval<TimeSpan> sessionTimeInterval;
        private TimeSpan isPeriod;
        private TimeSpan osPeriod;
        private List<InputVarDescriptorOptimizatorSettings> inputVarSettings;
        private List<ValueConstration> constrations;
        private List<OptimizerItem> optimizerItems;
        private List<OptTarget> optimizeFields;
        private BuilderPanels.EditorsPanel editorsPanel;
        // The back-tester and optimizer the settings last ran with; ResetCachedState only drops them, and nothing
        // in the built code reads them, so their type is left open.
        private object tester;
        private object optimizer;
        private static string noneLabel;
        private DateTime rangeStart;
        private Optimization.RangeType rangeType;
        private Optimization.ModellingScheme modellingScheme;
        private double balance;
        private bool multiAsset;
        private int maxLossLevel;
        private TimeSpan latency;
        private bool onlyMainSession;
        private OrderTriggerMode orderTriggerMode;
        private TimeSpan cancelDayOrdersTime;
        private Optimization.OptimizationAlgorithm optimizationAlgorithm;
        private Optimization.OptimizeDirection optimizeDirection;
        private int cycleLimit;
        private bool useGradient;
        private bool useSharing;
        private bool useElitism;
        private double crossoverProbability;
        private double mutationProbability;
        private int chromosomesCount;
        private int particlesCount;
        private double localGravityFactor;
        private double globalGravityFactor;
        private double partToMove;
        private double inertia;
        private double maxVelocity;
        private bool isOptimize;
    }
}
