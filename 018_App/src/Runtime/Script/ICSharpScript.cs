/*
 * Hosts a compiled script: it keeps its credentials, project type and a key/value settings table,
 * and writes them out as a generalInfo XML fragment. The constructor fills in defaults and calls
 * the virtual InitModules hook. A host then calls SetInstance to bind an ErrorReporter into
 * ScriptCache, and InitModules(bool) to reset state and attach the indicator. The public static
 * debug and profiling hooks forward to the one static debugScript instance and are no-ops while it
 * is null. Events pushed through PushEvent run on an EventQueue via InvokeEvent, and Dispose tears
 * the queue, the modules and ScriptCache down in that order.
 */
using com.TalnoNor.Trading.util;
using Runtime.Script.Charts;
using Runtime.Shared;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using App.Security;
using ScriptSupport;
using Bytecode;
using Charting;
using Indicators;
using ProjectModel;
using ScriptEngine;
using ScriptHosting;
using Utilities;

namespace Runtime.Script
{
   [Obfuscation(ApplyToMembers = true, Exclude = true)]
    public class CSharpScript : ScriptBase, ICSharpScript, IDisposable, IPlatformHost
    {

        #region STARTUP ***************************************************
        //just empty script credentials
        Credentials credentials;
        /// <summary>
        /// Exposes the object the constructor fills; GetGenInfoNodeString reads its fields when
        /// building the XML.
        /// </summary>
        public ICredentials Credentials { get { return credentials; } }

        /// <summary>
        /// Written only by conn_OnConnectionLoss; this class only exposes it.
        /// </summary>
        internal bool StopStrategiesAfterConnectionLoss { get; private set; }
        /// <summary>
        /// Returns CryptoHelper.EncryptToHex of the input, so Password holds the encoded form,
        /// never the plain text.
        /// </summary>
        internal static string GetHashedPassword(string password)
        {
            return CryptoHelper.EncryptToHex(password);
        }
        /// <summary>
        /// Starts as Package and changes only through SetProjectType. CustomColumn turns on the
        /// per-thread-pool call limits in PushMethodDump and OnDebug.
        /// </summary>
        ProjectType FProjectType;
        public ProjectType ProjectType { get { return FProjectType; } }

        internal void SetProjectType(ProjectType type)
        {
            FProjectType = type;
        }

        /// <summary>
        /// Public and mutable: it can be replaced through IPlatformHost.PlatformExecutior and is
        /// set to null by Dispose, so members that use it check for null first.
        /// </summary>
        public ScriptContext ScriptCache;

        public CSharpScript()
        {
            // When _inited is set the defaults are skipped; this matters because InitModules(true)
            // can run this constructor again on a live instance.
            if (this._inited)
                return;
            credentials = new Credentials(this);
            credentials.ProjectName = GetType().Name;
            credentials.Author = "Unknown";
            credentials.Company = "Unknown";
            credentials.Copyrights = "(c) " + credentials.Company;
            credentials.Version = "1.0";
            credentials.DateOfCreation = DateTime.Now;
            credentials.ExpirationDate = DateTime.MinValue;
            // The default password goes through the same encoder as any other password, so
            // Password always holds encoded text.
            credentials.Password = GetHashedPassword("");
            FValuesTable = new Dictionary<string, string>();
            FProjectType = ProjectType.Package;
            ScriptCache = new ScriptContext();
            // Created once and handed to RaiseBreakPoint on every breakpoint, so the host can ask
            // for a snapshot of the method it is stopped in.
            getDataSnapShot = new MethodLookupHandler(this.GetDataSnapShot);
            // Init calls the virtual InitModules, so an override runs here, before the derived
            // constructor's body; it sees derived field initializers but no assignments made in
            // that body.
            Init();
        }
        #endregion

        #region PROJECT SETTINGS ******************************************
        /// <summary>
        /// The GUID is generated on the first read of Id and then stays the same for the instance's
        /// lifetime.
        /// </summary>
        Lazy<Guid> id = new Lazy<Guid>(Guid.NewGuid);

        //values table contains all settings related for this script
        Dictionary<string, string> FValuesTable;
        public Guid Id
        {
            get
            {
                return id.Value;
            }
        }

        /// <summary>
        /// Overwrites any existing entry with the same key.
        /// </summary>
        internal void SetValue(string key, string value)
        {
            FValuesTable[key] = value;
        }

        /// <summary>
        /// Stores the integer as its ToString text, since the table holds only strings.
        /// </summary>
        internal void SetValue(string key, int value)
        {
            FValuesTable[key] = value.ToString();
        }

        /// <summary>
        /// Composes a per-line key; for example, name "color" with lineIndex 2 gives key
        /// "line2.color".
        /// </summary>
        internal void setValue(string name, int lineIndex, string value)
        {
            string key = "line" + lineIndex.ToString() + "." + name;
            FValuesTable[key] = value;
        }

        /// <summary>
        /// Uses the same key format as setValue and returns null when no entry exists for that line
        /// and name.
        /// </summary>
        internal string getValue(String name, int lineIndex)
        {
            string key = "line" + lineIndex.ToString() + "." + name;
            string result = null;
            FValuesTable.TryGetValue(key, out result);
            return result;
        }
        /// <summary>
        /// Concatenates every entry as a leading-space XML attribute; {a: "1", b: "x"} gives `
        /// a="1" b="x"`, and an empty table gives an empty string.
        /// </summary>
        string GetValues()
        {
            string values = "";
            foreach (KeyValuePair<string, string> pair in FValuesTable)
                values += string.Format(" {0}=\"{1}\"", pair.Key, pair.Value);
            return values;
        }
        /// <summary>
        /// Text fields are wrapped in CDATA, dates are written as DateTime.Ticks, and the settings
        /// table becomes attributes of the projectType element, e.g. &lt;projectType
        /// a="1"&gt;Package&lt;/projectType&gt;. The panel, column and sort values come from
        /// ICustomColumn when this script implements it, and otherwise fall back to NotSpecified,
        /// None and Double.
        /// </summary>
        string ICSharpScript.GetGenInfoNodeString()
        {
            ICustomColumn customColumn = this as ICustomColumn;

            return string.Format(@"<generalInfo><projectName><![CDATA[{0}]]></projectName><projectType{1}>{2}</projectType><version>{3}</version><author><![CDATA[{4}]]></author><company><![CDATA[{5}]]></company><copyrights><![CDATA[{6}]]></copyrights><dateOfCreation>{7}</dateOfCreation><expDate>{8}</expDate><password><![CDATA[{9}]]></password><usePlatformExecution>True</usePlatformExecution><PanelType>{10}</PanelType><CustomColumnType>{11}</CustomColumnType><CustomSortType>{12}</CustomSortType></generalInfo>", Credentials.ProjectName,
                GetValues(),
                FProjectType.ToString(),
                credentials.Version,
                credentials.Author,
                credentials.Company,
                credentials.Company,
                credentials.DateOfCreation.Ticks,
                credentials.ExpirationDate.Ticks,
                credentials.Password,
                customColumn != null ? customColumn.CurrentPanelType.ToString() : PanelType.NotSpecified.ToString(),
                customColumn != null ? customColumn.CustomColumnType.ToString() : CustomColumnType.None.ToString(), customColumn != null ? customColumn.CustomSortType.ToString() : CustomSortType.Double.ToString());
        }
        #endregion
        #region MANAGEMENT ***********************************************
        internal bool _inited;
        ErrorReporter proc;
        internal void conn_OnConnectionLoss(bool StopStrategiesAfterConnectionLoss)
        {
            this.StopStrategiesAfterConnectionLoss = StopStrategiesAfterConnectionLoss;
        }
        /// <summary>
        /// The `as` casts leave ScriptCache.Indicator or DataFeed null when proc is not of that
        /// type; InitializeResolver runs only after both have been assigned.
        /// </summary>
        void ICSharpScript.SetInstance(ErrorReporter proc)
        {
            this.proc = proc;
            ScriptCache.Indicator = proc as ScriptIndicator;
            ScriptCache.DataFeed = proc as CustomColumnFactory;
            ScriptCache.InitializeResolver();
        }
        void ICSharpScript.InitModules(bool resetVariables)
        {
            if (resetVariables)
            {
                try
                {
                    // DeclaredOnly limits the reset to fields declared on the runtime type, so
                    // CSharpScript's own fields, such as credentials and ScriptCache, are reset
                    // only when the instance is exactly CSharpScript.
                    foreach (FieldInfo field in GetType().GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public))
                    {
                        // Fields whose type derives directly from ValueType get a fresh default
                        // instance; all other fields are set to null.
                        if (field.FieldType.BaseType == typeof(ValueType))
                        {
                            object value = Activator.CreateInstance(field.FieldType);
                            field.SetValue(this, value);
                        }
                        else
                        {
                            field.SetValue(this, null);
                        }
                    }
                }
                catch (Exception err)
                {
                    // An exception ends the loop, so later fields keep their values; it is logged
                    // and step 2 still runs.
                    Utils.LogException(err);
                }

                // 2. Init class fields:
                try
                {
                    // Only a public parameterless constructor is found. Invoking it on this runs
                    // the whole constructor chain again, which re-applies field initializers and
                    // calls Init from the base constructor.
                    ConstructorInfo c = GetType().GetConstructor(new Type[] { });
                    if (c != null)
                        c.Invoke(this, new object[] { });
                }
                catch (Exception err)
                {
                    Utils.LogException(err);
                }
            }

            // Runs whether or not variables were reset; after a reset, InitModules() has therefore
            // run twice.
            Init();

            if (ScriptCache != null)
            {
                // The bound reporter's indicator is preferred. When SetInstance was never called,
                // as in NETSDK, the indicator already stored in ScriptCache is attached instead.
                ScriptIndicator q = proc as ScriptIndicator;
                if (q != null)
                    ScriptCache.Attach(q);
                else
                    ScriptCache.Attach(ScriptCache.Indicator);
            }
        }

        #endregion

        #region LIFE CYCLE ************************************************
        public bool Disposed { get; set; }
        /// <summary>
        /// The queue is unsubscribed before it is disposed so no InvokeEvent runs during teardown.
        /// Modules are deinitialized while ScriptCache still exists, and a second call only repeats
        /// Deinit because of the null checks.
        /// </summary>
        public virtual void Dispose()
        {
            if (eventProcessor != null)
            {
                eventProcessor.Process -= InvokeEvent;

                eventProcessor.Dispose();
                eventProcessor = null;
            }
            Deinit();

            if (ScriptCache != null)
            {
                ScriptCache.Dispose();
                ScriptCache = null;
            }

            this.Disposed = true;
        }
        #endregion

        #region DEBUGGING *************************************************

        /// <summary>
        /// Keyed by method signature; each entry holds the local-variable accessors registered for
        /// the latest call of that method.
        /// </summary>
        Dictionary<string, MethodDump> methodsDump = new Dictionary<string, MethodDump>();
        /// <summary>
        /// The two limits count calls since the last reset, not stack depth, so this must be called
        /// between runs to stop them tripping on long work.
        /// </summary>
        internal void ClearCallCounter()
        {
            PushMethodDumpCount = OnDebugCount = 0;
        }
        int PushMethodDumpCount = 0;
        const int CallStackMethodsCount = 100;
        int OnDebugCount = 0;
        const int CallStackOperationsCount = 1000;
        protected void PushMethodDump(string name)
        {
            // Only CustomColumn scripts running on thread-pool threads are limited; the 101st call
            // since ClearCallCounter throws.
            if (FProjectType == ProjectType.CustomColumn && Thread.CurrentThread.IsThreadPoolThread)
            {
                if (++PushMethodDumpCount > CallStackMethodsCount)
                {
                    throw new ScriptStackOverflowException(Localization2.Translate("Script.StackOverflow.Method"));
                }
            }
            // Clearing the last position makes sure the first OnDebug in the new method is not
            // skipped as a repeat.
            prevCol = prevLine = -1;
            // A repeated call drops the locals registered by the previous call instead of creating
            // a new entry.
            if (methodsDump.ContainsKey(name))
            {
                methodsDump[name].Accessors.Clear();
            }
            else
            {
                methodsDump[name] = new MethodDump();
            }
        }
        /// <summary>
        /// Does nothing unless PushMethodDump has already created the entry for methodSignature.
        /// With no setter, the snapshot copies the value, so the variable is read-only in the
        /// snapshot.
        /// </summary>
        protected void RegisterLocalVariable(string name, Func<object> handl, string methodSignature)
        {
            if (methodsDump.ContainsKey(methodSignature))
            {
                methodsDump[methodSignature].Accessors[name] = new LocalVariableEntry(handl, null);
            }
        }
        /// <summary>
        /// With a setter, the snapshot wraps the variable in a LocalValueProxy instead of copying
        /// its value.
        /// </summary>
        protected void RegisterLocalVariable(string name, Func<object> handl, Action<object> seter, string methodSignature)
        {
            if (methodsDump.ContainsKey(methodSignature))
            {
                methodsDump[methodSignature].Accessors[name] = new LocalVariableEntry(handl, seter);
            }
        }
        /// <summary>
        /// One instance is reused and mutated on every breakpoint, so a consumer holding it sees
        /// the latest position.
        /// </summary>
        CodeLocation breakPointInfo = new CodeLocation(-1, -1, "");
        internal CodeLocation BreakPointInfo { get { return breakPointInfo; } }
        int prevCol = -1;
        int prevLine = -1;
        /// <summary>
        /// Called before every statement of the script to handle the debugging with breakpoints.
        /// The last Line/Col combination is stored in member variables; if the current line and col
        /// equal the last ones, any processing is skipped.
        /// </summary>
        protected void OnDebug(int column, int line, string signature)
        {
            // Same thread-pool limit as PushMethodDump, but counting statements: the 1001st since
            // ClearCallCounter throws.
            if (FProjectType == ProjectType.CustomColumn && Thread.CurrentThread.IsThreadPoolThread)
            {
                if (++OnDebugCount > CallStackOperationsCount)
                {
                    throw new ScriptStackOverflowException(Localization2.Translate("Script.StackOverflow.Operation"));
                }
            }
            if (column == prevCol && line == prevLine)
                return;
            prevCol = column;
            prevLine = line;

            if (proc != null && proc.CurrentMode == WatchKind.Debug)
            {
                // The stored line is one less than the line passed in; column is stored as Lexeme.
                breakPointInfo.Line = line - 1;
                breakPointInfo.Lexeme = column;
                breakPointInfo.FunctionName = signature;
                proc.RaiseBreakPoint(breakPointInfo, getDataSnapShot);
                // proc is checked again because the mode can change while RaiseBreakPoint runs.
                if (proc != null && proc.CurrentMode == WatchKind.Abort)
                {
                    var stackTrace = Environment.StackTrace;
                    // The abort throws only when the current stack passes through one of two named
                    // host entry methods; on any other path OnDebug returns and the script keeps
                    // running.
                    if (stackTrace.Contains("com.TalnoNor.Trading.cash.indicators.ScriptIndicator.CallOnQuoteMethod()") || stackTrace.Contains("ScriptRuntime.Script.NETProcessor.Invoke(String funcName, Object[] args)"))
                        throw new ScriptAbortException();
                }
            }
        }
        /// <summary>
        /// These static hooks all forward to the single shared debugScript, so only one script
        /// instance receives debug calls at a time.
        /// </summary>
        public static void OnDebugStatic(int column, int line, string signature)
        {
            if (debugScript != null)
            {
                debugScript.OnDebug(column, line, signature);
            }
        }
        public static void PushMethodDumpStatic(string name)
        {
            if (debugScript != null)
            {
                debugScript.PushMethodDump(name);
            }
        }
        public static void RegisterLocalVariableStatic(string name, Func<object> handl, string methodSignature)
        {
            if (debugScript != null)
            {
                debugScript.RegisterLocalVariable(name, handl, methodSignature);
            }
        }
        public static void RegisterLocalVariableStatic(string name, Func<object> handl, Action<object> seter, string methodSignature)
        {
            if (debugScript != null)
            {
                debugScript.RegisterLocalVariable(name, handl, seter, methodSignature);
            }
        }
        internal static CSharpScript debugScript = null;
        MethodLookupHandler getDataSnapShot = null;

        /// <summary>
        /// Performs a data snapshot of the script internal varibles by using property/variable name as a key and 
        /// property/variable value as a hashtable value.
        /// </summary>
        private Hashtable GetDataSnapShot(string methoName)
        {
            // Keys are prefixed "this." for fields and "local." for locals, so a field and a local
            // with the same name do not collide; a field count becomes "this.count".
            Hashtable dataTable = new Hashtable();

            // Includes static fields but, through DeclaredOnly, excludes fields inherited from
            // base classes.
            var fields = this.GetType().GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Static);
            foreach (var field in fields)
            {
                // Skips fields whose type derives directly from MulticastDelegate, which covers
                // delegate-typed fields.
                if (field.FieldType.BaseType == typeof(MulticastDelegate))
                    continue;

                string key = string.Join(string.Empty, "this.", field.Name);
                // Constants and readonly fields are copied as values; every other field is wrapped
                // in a FieldValueProxy bound to this instance.
                if (field.IsLiteral || field.IsInitOnly)
                {
                    dataTable[key] = field.GetValue(this);
                }
                else
                {
                    dataTable[key] = new FieldValueProxy(field, this);
                }
            }
            // Locals are added only if PushMethodDump has recorded the method.
            if (methodsDump.ContainsKey(methoName))
                foreach (var localVarData in methodsDump[methoName].Accessors)
                {
                    var lvData = localVarData.Value;
                    string key = string.Join(string.Empty, "local.", localVarData.Key);
                    if (lvData.Setter == null)
                    {
                        dataTable[key] = lvData.Getter();
                    }
                    else
                    {
                        dataTable[key] = new LocalValueProxy(key, lvData.Getter, lvData.Setter);
                    }
                }
            return dataTable;
        }

        #endregion

        #region AUXILIARY ARRAY *******************************************
        /// <summary>
        /// Static and shared by all instances, so execution IDs are unique across scripts.
        /// </summary>
        private static long StatementExecutionID = 0;
        /// <summary>
        /// Returns -1 when no debug script is set. Otherwise it returns a fresh execution ID that
        /// the caller must pass to OnEndStatement, so nested or recursive runs of the same
        /// statement each time separately.
        /// </summary>
        public static long OnStartStatement(int id, int startX, int startY, int endX, int endY, string signature)
        {
            if (debugScript == null)
            {
                return -1;
            }
            else
            {
                StatementProfile statement = null;
                // The first call for an id creates its profile; later calls keep the coordinates
                // and signature recorded then.
                if (!debugScript.profilingStatements.TryGetValue(id, out statement))
                {
                    statement = new StatementProfile(id, startX, startY, endX, endY, signature);
                    debugScript.profilingStatements[id] = statement;
                }
                statement.timesCalled++;
                long executionID = StatementExecutionID++;
                statement.Stopwatches[executionID] = new Stopwatch();
                statement.Stopwatches[executionID].Start();
                return executionID;
            }
        }
        /// <summary>
        /// Adds the elapsed ticks of one execution to the statement total and drops its stopwatch.
        /// An unknown id or executionId, including -1, is ignored.
        /// </summary>
        public static void OnEndStatement(int id, long executionId)
        {
            if (debugScript == null)
            {
                return;
            }
            StatementProfile statement = null;
            Stopwatch watch;
            if (debugScript.profilingStatements.TryGetValue(id, out statement) && statement.Stopwatches.TryGetValue(executionId, out watch))
            {
                watch.Stop();
                statement.ticks += watch.ElapsedTicks;
                statement.Stopwatches.Remove(executionId);
            }
        }
        internal Dictionary<int, StatementProfile> profilingStatements = new Dictionary<int, StatementProfile>();
        /// <summary>
        /// Assigning anything that is not a ScriptContext sets ScriptCache to null, because of the
        /// `as` cast.
        /// </summary>
        object IPlatformHost.PlatformExecutior { get => ScriptCache; set => ScriptCache = value as ScriptContext; }
        #endregion
        #region SCRIPT VIRTUAL MACHINE INTERACTION ************************
        /// <summary>
        /// Returns null when SetInstance has not bound a reporter; otherwise the call goes to
        /// proc.CallFunction.
        /// </summary>
        protected object LoadAndInvoke(string module, bool isDllFunction, string functionName, params object[] arguments)
        {
            if (proc != null)
                return proc.CallFunction(module, isDllFunction, functionName, arguments);
            return null;
        }

        /// <summary>
        /// Empty by default; derived scripts override it to draw on charts.
        /// </summary>
        public virtual void OnPaintChart(object sender, PaintChartEventArgs args)
        {
        }

        /// <summary>
        /// Check if allowed to handle events: there is no data feed, strategies are active
        /// or transaction handling is active.
        /// </summary>
        internal bool AllowEventsHandling => ScriptCache == null || ScriptCache.DataFeed == null || ScriptCache.DataFeed.ActiveStrategyCount > 0 || ScriptCache.DataFeed.isTransactionHandlingActive;

        /// <summary>
        /// Push event into FIFO events processing thread.
        /// Should prevent lock of the current thread and report script message without any delay.
        /// </summary>
        /// <param name="handler">Handler to invoke.</param>
        /// <param name="arguments">Arguments of the handler.</param>
        internal void PushEvent(MulticastDelegate handler, params object[] arguments)
        {
            // The queue is created on the first push and named after the project.
            if (eventProcessor == null)
            {
                eventProcessor = new EventQueue<object[]>(credentials.ProjectName + " EVENT PROCESSOR", true);
                eventProcessor.Process += InvokeEvent;
            }
            // Handler and arguments are packed as a two-element array; InvokeEvent unpacks them in
            // the same order.
            eventProcessor.Push(new object[] { handler, arguments });
        }
        void InvokeEvent(object method)
        {
            try
            {
                // The check runs when the event is dequeued, not when it is pushed, so events
                // queued while handling was allowed can still be dropped.
                if (!AllowEventsHandling) return;
                object[] handlerArguments = (object[])method;
                ((MulticastDelegate)handlerArguments[0]).DynamicInvoke((object[])handlerArguments[1]);
            }
            catch (Exception ex)
            {
                // Errors are reported only when an indicator exists and are otherwise swallowed.
                // Because DynamicInvoke is used, handler exceptions arrive wrapped in
                // TargetInvocationException.
                if (ScriptCache != null && ScriptCache.Indicator != null)
                    ScriptCache.Indicator.ReportMessage(ex, false);
            }
        }
        EventQueue<object[]> eventProcessor;
        #endregion

        #region OTHER *****************************************************

        private void Init()
        {
            this.InitModules();
        }
        /// <summary>
        /// Empty hooks for derived scripts; InitModules runs from the constructor and from
        /// InitModules(bool), DeInitModules from Dispose.
        /// </summary>
        internal virtual void InitModules()
        { }
        internal virtual void DeInitModules()
        { }
        private void Deinit()
        {
            this.DeInitModules();
        }

        /// <summary>
        /// True only while the attached indicator is in Debug mode.
        /// </summary>
        internal bool SingleThreadEvents => ScriptCache != null && ScriptCache.Indicator != null && ScriptCache.Indicator.CurrentMode == WatchKind.Debug ? true : false;
        #endregion
    }
    [Obfuscation(ApplyToMembers = true, Exclude = true)]
    public class NETSDK: CSharpScript
    {
        /// <summary>
        /// Sets the project type and gives the SDK script its own indicator before
        /// InitModules(false), so attaching falls back to that indicator because proc is null.
        /// </summary>
        public NETSDK()
        {
            SetProjectType(ProjectType.SDK);
            var temp = new ScriptIndicator();
            ScriptCache.Indicator = temp;
            ScriptCache.PlacedFrom = ActiveTradeManager.PlacedFrom.SDK;
            ((ICSharpScript)this).InitModules(false);
        }
        public override void Dispose()
        {
            try
            {
                // The indicator is disposed first; any failure is logged so base.Dispose still
                // runs.
                if (ScriptCache != null && ScriptCache.Indicator != null)
                {
                    ScriptCache.Indicator.Dispose();
                }
            }
            catch (Exception err) { Utils.LogException(err); }
            base.Dispose();
        }
    }
}
