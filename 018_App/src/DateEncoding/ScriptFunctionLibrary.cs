/*
 * Provides the built-in functions and read-only variables that a script runtime can call. Each
 * private handler takes the raw argument array and returns a boxed result, and its
 * PlatformFunction attributes carry the XML signature it is published under. The constructor gets
 * this instance's binding table from PlatformFunctionAttribute, keyed by the hash of each
 * script-visible name. GetProperty, SetProperty and Invoke all pass through Dispatch, which looks
 * up that table and, in debug mode, wraps the call in profiling. The two XML documents and the
 * key/value storage list are static and shared by every instance in the AppDomain, while the
 * random generator and the bindings belong to one instance; many handlers report failures by
 * setting an error code on the root project instead of throwing.
 */
using System;
using System.Linq;
using System.Text;
using Bytecode;
using ArrayVariable = cr.ArrayVariable;
using ScriptFunction = cr.ScriptFunction;
using Runtime.ScriptSystem;
using System.Text.RegularExpressions;
using System.IO;
using System.Diagnostics;
using System.Collections.Generic;

namespace DateEncoding {
    /// <summary>
    /// The script host object. It derives from MarshalByRefObject so it can be used by reference
    /// across AppDomain boundaries, and it implements the host, property-access and IDisposable
    /// contracts through GetProperty, SetProperty, Invoke and Dispose. Handlers are private and are
    /// reached through the ScriptFunction entries that Dispatch looks up. Scripts therefore call
    /// the name in each attribute, not the C# method name; for example the script name SumList
    /// reaches MathSum.
    /// </summary>
    public class ScriptFunctionLibrary : MarshalByRefObject, Scripting2.IScriptHost, Scripting2.IScriptPropertyAccess, IDisposable {
        
        /// <summary>
        /// The owning script context. It is used for debug-mode profiling in Dispatch, for project
        /// metadata such as Title, Author and Version, and for child-project and profile lookups.
        /// Through GetRootProject it also gives access to SetError and run limits. It is null after
        /// Dispose and when the parameterless constructor is used; Dispatch checks for null before
        /// profiling.
        /// </summary>
        private ProjectModel.ErrorReporter parent;
        
        /// <summary>
        /// Maps the hash code of a script-visible name to its callable entry.
        /// PlatformFunctionAttribute builds it in the constructor and Dispose empties it. Dispatch
        /// returns null for any name whose hash is not present.
        /// </summary>
        private System.Collections.Generic.Dictionary<int, ScriptFunction> functions;
        
        /// <summary>
        /// Shared by all instances. While it is null, the constructor runs CreateBindings, which
        /// receives it by reference; once set, later instances go through RefreshBindings instead.
        /// FunctionsXML exposes it read-only.
        /// </summary>
        private static System.Xml.XmlDocument functionsXml = null;
        
        /// <summary>
        /// A second shared document, passed by reference to CreateBindings along with functionsXml
        /// and exposed through DataareaXML. The constructor tests only functionsXml when choosing
        /// its binding path, never this one.
        /// </summary>
        private static System.Xml.XmlDocument dataareaXml = null;
        
        /// <summary>
        /// The key/value storage behind ContainsStoredValue, GetStoredValue, SetStoredValue,
        /// DeleteStoredValue, ClearStorage, StoredValueName and StorageCount. Because it is static,
        /// a value stored through one instance is visible through every other instance in the same
        /// AppDomain, and Dispose leaves it untouched. Entries keep insertion order, and lookups
        /// are linear scans that compare Name with ordinal string equality.
        /// </summary>
        private static List<Runtime.ScriptSystem.GlobalValue> storedValues = new List<Runtime.ScriptSystem.GlobalValue>();
        
        /// <summary>
        /// The generator used by the MathRand family. Each instance has its own: the constructor
        /// creates it and either form of MathSrand replaces it, so two instances do not share a
        /// sequence.
        /// </summary>
        private System.Random random;
        
        /// <summary>
        /// Tolerance with a default of 1E-13, read and written through the internal Epsilon
        /// property.
        /// </summary>
        private double epsilon = 1E-13;
        
        /// <summary>
        /// Bound with a default of 1E+12, read and written through the internal UpperLimit
        /// property.
        /// </summary>
        private double upperLimit = 1E+12;
        
        /// <summary>
        /// Default text for numeric codes, filled by the static constructor and read by
        /// GetErrorDescription. It is a public, mutable static dictionary, so entries added or
        /// replaced elsewhere change what that function returns for every instance.
        /// </summary>
        public static Dictionary<int, string> ErrorMessages = new Dictionary<int, string>();
        
        /// <summary>
        /// Runs once, before the type is first used, and fills codes 0 to 36 with no gaps.
        /// GetErrorDescription answers code 0 with its own fixed text before it looks in this
        /// table, so the entry stored under 0 is reached only by code that reads ErrorMessages
        /// directly.
        /// </summary>
        static ScriptFunctionLibrary() {
            ErrorMessages[0] = "This dialog is already processed by another broker.";
            ErrorMessages[1] = "Cannot send the order request notification to the broker.";
            ErrorMessages[2] = "Cant confirm order for execution.";
            ErrorMessages[3] = "The quote could not be delivered to user because the user has disconnected from the system.";
            ErrorMessages[4] = "The response from thFErrorCodes[0]=e system is not the XML response.";
            ErrorMessages[5] = "Cant resume the instrument stream.";
            ErrorMessages[6] = "Session does not exist in the context";
            ErrorMessages[7] = "Cant find open session for one of the requested users.";
            ErrorMessages[8] = "Cant found the user to set alert.";
            ErrorMessages[9] = "Could not submit the alert to the alert executor.";
            ErrorMessages[10] = "Cant find processor for the request.";
            ErrorMessages[11] = "Cant resolve the request from the XML source.";
            ErrorMessages[12] = "Cant get input stream from the request to create request.";
            ErrorMessages[13] = "Cant confirm creation of the Market Order";
            ErrorMessages[14] = "Type (open; close) of order is undefined in the request.";
            ErrorMessages[15] = "Type (market; stop; limit) of order is undefined in the request.";
            ErrorMessages[16] = "Operation type (buy; sell) of order is undefined.";
            ErrorMessages[17] = "Cant parse positionId from the request";
            ErrorMessages[18] = "Cant find position to close";
            ErrorMessages[19] = "Cant send order execution confirmation/refuse/postponse to the order executor";
            ErrorMessages[20] = "User role is not defined";
            ErrorMessages[21] = "Cant set alert for order execution";
            ErrorMessages[22] = "Cant remove alert of another user";
            ErrorMessages[23] = "Cant find alert to remove";
            ErrorMessages[24] = "Only confirm execute or refuse execute are allowed for market order.";
            ErrorMessages[25] = "Cant refuse the execution of stop or limit order";
            ErrorMessages[26] = "Cant find order to propose price.";
            ErrorMessages[27] = "Cant save order to the database";
            ErrorMessages[28] = "Can\'t change password because of user name or old password is not valid";
            ErrorMessages[29] = "User name or password is not valid";
            ErrorMessages[30] = "Authorization error.";
            ErrorMessages[31] = "New password must differ from several previous passwords";
            ErrorMessages[32] = "The connection with database was losted. Contact with support team; please";
            ErrorMessages[33] = "Can\'t save userin DB";
            ErrorMessages[34] = "Already authorized";
            ErrorMessages[35] = "Not allowed: TargetUserId=SenderUserId";
            ErrorMessages[36] = "Can\'t find message by ID";
        }
        
        /// <summary>
        /// Chooses the binding path by whether the shared functionsXml has been set. The first
        /// construction calls CreateBindings with both static documents passed by reference, so
        /// that call can assign them; later constructions call RefreshBindings with only this
        /// instance. Either way the returned table is stored per instance, and instance handlers
        /// such as MathRand or GetName run against this object's own fields.
        /// </summary>
        public ScriptFunctionLibrary(ProjectModel.ErrorReporter parent) {
            this.parent = parent;
            // Uses the runtime's default seed. MathSrand with a seed argument replaces this
            // generator when a reproducible sequence is needed.
            this.random = new System.Random();
            if ((ScriptFunctionLibrary.functionsXml == null)) {
                this.functions = PlatformFunctionAttribute.CreateBindings(this, ref ScriptFunctionLibrary.functionsXml, ref ScriptFunctionLibrary.dataareaXml);
            }
            else {
                // Receives only this instance, not the shared documents. The documents stay as the
                // first construction left them.
                this.functions = PlatformFunctionAttribute.RefreshBindings(this);
            }
        }
        
        /// <summary>
        /// Delegates to the main constructor with a null parent, so bindings are built the same
        /// way. Dispatch tests parent before profiling. Handlers that report errors or read project
        /// metadata, however, dereference parent directly.
        /// </summary>
        public ScriptFunctionLibrary() : 
                this(null) {
        }
        
        /// <summary>
        /// Drops the parent reference and empties this instance's binding table, after which
        /// Dispatch finds no entry and returns null for every name. The static XML documents and
        /// the shared storage list are left as they are, so later instances still reuse them.
        /// </summary>
        public void Dispose() {
            this.parent = null;
            // The null check lets Dispose run even if no table was assigned. A second Dispose only
            // clears an empty table.
            if ((this.functions != null)) {
                this.functions.Clear();
            }
        }
        
        /// <summary>
        /// Returning null gives the remoting lease an infinite lifetime. A proxy held in another
        /// AppDomain therefore stays connected for as long as the object is referenced, instead of
        /// expiring after the default lease time.
        /// </summary>
        public override object InitializeLifetimeService() {
            return null;
        }
        
        /// <summary>
        /// Returns the shared document itself, so every instance gives back the same object. It is
        /// null unless the binding step assigned it.
        /// </summary>
        public System.Xml.XmlDocument FunctionsXML {
            get {
                return ScriptFunctionLibrary.functionsXml;
            }
        }
        
        /// <summary>
        /// Returns the second shared document, the same object for every instance, or null if the
        /// binding step did not assign it.
        /// </summary>
        public System.Xml.XmlDocument DataareaXML {
            get {
                return ScriptFunctionLibrary.dataareaXml;
            }
        }
        
        /// <summary>
        /// Maps a property read to the handler registered as get_ followed by the key, with null as
        /// the argument list; for example, key Pi is looked up as get_Pi. The sender is not used,
        /// and an unknown key yields null from Dispatch.
        /// </summary>
        public object GetProperty(ProjectModel.ErrorReporter sender, string key) {
            return this.Dispatch(("get_" + key), null);
        }
        
        /// <summary>
        /// Wraps the value in a one-element array and dispatches to set_ followed by the key. The
        /// handler's return value is discarded, and a missing handler causes no error because
        /// Dispatch only returns null.
        /// </summary>
        public void SetProperty(ProjectModel.ErrorReporter sender, string key, object value) {
            this.Dispatch(("set_" + key), new object[] {
                        value});
        }
        
        /// <summary>
        /// Passes the script function name and argument array straight to Dispatch. The sender is
        /// ignored, so all context comes from the parent given at construction.
        /// </summary>
        public object Invoke(ProjectModel.ErrorReporter sender, string orderName, object[] args) {
            return this.Dispatch(orderName, args);
        }
        
        /// <summary>
        /// The single entry point for every call. It finds the binding by the name's string hash,
        /// so the exact characters and case of the name matter, but the string itself is not
        /// compared again. When a parent is present and in Debug mode, the call is wrapped in
        /// BeginFunctionProfile and EndFunctionProfile under the same name. A name with no binding
        /// returns null instead of throwing, and exceptions thrown by a handler pass on to the
        /// caller.
        /// </summary>
        internal object Dispatch(string methodName, object[] args) {
            ScriptFunction invokeFuncInfo;
            // The hash is computed again on every call. Within one process the same string always
            // produces the same hash, which is what lets it match the value used when the table
            // was built.
            if (this.functions.TryGetValue(methodName.GetHashCode(), out invokeFuncInfo)) {
                if (((this.parent != null) 
                            && (this.parent.CurrentMode == ProjectModel.WatchKind.Debug))) {
                    this.parent.BeginFunctionProfile(methodName);
                    object obj = invokeFuncInfo.Invoke(args);
                    this.parent.EndFunctionProfile(methodName);
                    return obj;
                }
                return invokeFuncInfo.Invoke(args);
            }
            return null;
        }
        
        private static double[] SortTrailingArguments(ref object[] args) {
            // The array has one element fewer than the argument count. An empty args array would
            // give a length of -1, and new double[-1] throws OverflowException.
            double[] sorted = new double[(args.Length - 1)];
            for (int i = 1; (i < args.Length); i++) {
                sorted[(i - 1)] = System.Convert.ToDouble(args[i]);
            }
            System.Array.Sort(sorted);
            return sorted;
        }
        
        internal double Epsilon {
            get {
                return this.epsilon;
            }
            set {
                this.epsilon = value;
            }
        }
        
        internal double UpperLimit {
            get {
                return this.upperLimit;
            }
            set {
                this.upperLimit = value;
            }
        }
        
        private static double SumArguments(object[] args) {
            double sum = 0;
            for (int i = 0; (i < args.Length); i++) {
                sum = (sum + System.Convert.ToDouble(args[i]));
            }
            return sum;
        }
        
        /// <summary>
        /// Scans the shared storage for an entry whose Name equals the key and returns true at the
        /// first match. The key is cast with (string), so a null key matches only an entry whose
        /// Name is null.
        /// </summary>
        [PlatformFunction(@"  <function name=""ContainsStoredValue"" type=""Boolean"" comment=""Group: General; Type: All; Returns true if storage contains a mapping for the specified key;"">    <arg name=""key"" type=""String"" size=""0"" mode=""ParamByVal"" comment=""system.ContainsStoredValue.String.A1"" />  </function>")]
        private object ContainsStoredValue(object[] args) {
            string key = ((string)(args[0]));
            for (int i = 0; (i < storedValues.Count); i++) {
                if ((storedValues[i].Name == key)) {
                    return true;
                }
            }
            return false;
        }
        
        /// <summary>
        /// Returns the Value of the first entry whose Name matches. A missing key gives
        /// string.Empty, so this function alone cannot tell a missing key from a stored empty
        /// string; ContainsStoredValue makes that distinction.
        /// </summary>
        [PlatformFunction(@"  <function name=""GetStoredValue"" type=""String"" comment=""Group: General; Type: All; Returns the value to which the specified key is mapped in storage, or null if the storage contains no mapping for this key;"">    <arg name=""key"" type=""String"" size=""0"" mode=""ParamByVal"" comment=""system.GetStoredValue.String.A1"" />  </function>")]
        private object GetStoredValue(object[] args) {
            string key = ((string)(args[0]));
            for (int i = 0; (i < storedValues.Count); i++) {
                if ((storedValues[i].Name == key)) {
                    return storedValues[i].Value;
                }
            }
            return string.Empty;
        }
        
        /// <summary>
        /// Updates the value when the name already exists and appends a new GlobalValue otherwise,
        /// so names stay unique as long as entries are added only here. Both paths return the
        /// entry's LastAccessTime as ticks. That matches the DateTime result type in the attribute,
        /// because this class passes script DateTime values around as long tick counts.
        /// </summary>
        [PlatformFunction(@"  <function name=""SetStoredValue"" type=""DateTime"" comment=""Group: General; Type: All; Associates the specified value with the specified key in storage;"">    <arg name=""key"" type=""String"" size=""0"" mode=""ParamByVal"" comment=""system.SetStoredValue.String.String.A1"" />    <arg name=""value"" type=""String"" size=""0"" mode=""ParamByVal"" comment=""system.SetStoredValue.String.String.A2"" />  </function>")]
        private object SetStoredValue(object[] args) {
            string name = ((string)(args[0]));
            string value = ((string)(args[1]));
            for (int i = 0; (i < storedValues.Count); i++) {
                if ((storedValues[i].Name == name)) {
                    Runtime.ScriptSystem.GlobalValue existing = storedValues[i];
                    existing.Value = value;
                    return existing.LastAccessTime.Ticks;
                }
            }
            Runtime.ScriptSystem.GlobalValue val = new Runtime.ScriptSystem.GlobalValue(name, value);
            storedValues.Add(val);
            return val.LastAccessTime.Ticks;
        }
        
        /// <summary>
        /// Removes the first entry whose Name matches and stops. Later entries move down one index,
        /// which changes what StoredValueName returns for them. Returns false when no entry
        /// matched.
        /// </summary>
        [PlatformFunction(@"  <function name=""DeleteStoredValue"" type=""Boolean"" comment=""Group: General; Type: All; Removes the mapping for this key from this map if present;"">    <arg name=""key"" type=""String"" size=""0"" mode=""ParamByVal"" comment=""system.DeleteStoredValue.String.A1"" />  </function>")]
        private object DeleteStoredValue(object[] args) {
            string key = ((string)(args[0]));
            for (int i = 0; (i < storedValues.Count); i++) {
                if ((storedValues[i].Name == key)) {
                    storedValues.RemoveAt(i);
                    return true;
                }
            }
            return false;
        }
        
        /// <summary>
        /// Empties the shared list for every instance in the AppDomain, not only the caller's.
        /// Returns null for the Void result.
        /// </summary>
        [PlatformFunction(@"<function name=""ClearStorage"" type=""Void"" comment=""Group: General; Type: All; Removes all mappings from storage;"" />")]
        private object ClearStorage(object[] args) {
            storedValues.Clear();
            return null;
        }
        
        /// <summary>
        /// Indexes the shared list by position: insertion order, shifted by any deletions. An index
        /// outside 0 to StorageCount minus 1 makes List throw ArgumentOutOfRangeException, which
        /// passes out through Dispatch. Together with StorageCount, this lets a script enumerate
        /// every stored name.
        /// </summary>
        [PlatformFunction(@"  <function name=""StoredValueName"" type=""String"" comment=""Group: General; Type: All; The function returns the name of a global variable by its index in the list of global variables;"">    <arg name=""index"" type=""Int"" size=""0"" mode=""ParamByVal"" comment=""system.DeleteStoredValue.String.A1"" />  </function>")]
        private object StoredValueName(object[] args) {
            return storedValues[((int)(args[0]))].Name;
        }
        
        /// <summary>
        /// The current number of entries in the shared list; valid StoredValueName indexes run from
        /// 0 to one less than this.
        /// </summary>
        [PlatformFunction(@"<function name=""StorageCount"" type=""Int"" comment=""Group: General; Type: All; The function returns the total count of global variables;"" />")]
        private object StorageCount(object[] args) {
            return storedValues.Count;
        }
        
        /// <summary>
        /// The attribute declares a scalar variable with value 0.0, while this handler returns
        /// Math.PI and ignores args.
        /// </summary>
        [PlatformFunction(@"<variable name=""Pi"" type=""Double"" value=""0.0"" struct=""Scalar"" size=""0"" comment=""Group: Math; Type: All; Represents the ratio of the circumference of a circle to its diameter, specified by the constant pi"" />")]
        private static object GetPi(object[] args) {
            return System.Math.PI;
        }
        
        /// <summary>
        /// Same pattern as Pi: the declared value is 0.0, but the handler returns Math.E regardless
        /// of args.
        /// </summary>
        [PlatformFunction(@"<variable name=""E"" type=""Double"" value=""0.0"" struct=""Scalar"" size=""0"" comment=""Group: Math; Type: All; Represents the natural logarithmic base, specified by the constant, e"" />")]
        private static object GetE(object[] args) {
            return System.Math.E;
        }
        
        /// <summary>
        /// The unboxing cast requires args[0] to arrive as a boxed double; a boxed int would raise
        /// InvalidCastException. The same precondition applies to every handler here that casts an
        /// argument with (double), (int), (long), (bool) or (char).
        /// </summary>
        [PlatformFunction(@"  <function name=""MathIsNaN"" type=""Boolean"" openParams=""False"" comment=""Group: Math; Type: All; Returns a value indicating whether the specified number evaluates to a value that is not a number;"" >    <arg name=""value"" type=""Double"" size=""0"" mode=""ParamByVal"" />  </function>")]
        private static object MathIsNaN(object[] args) {
            return double.IsNaN(((double)(args[0])));
        }
        
        /// <summary>
        /// True for both positive and negative infinity, such as the result of 1.0 / 0.0. False for
        /// NaN and for every finite value.
        /// </summary>
        [PlatformFunction(@"  <function name=""MathIsInfinity"" type=""Boolean"" openParams=""False"" comment=""Group: Math; Type: All; Returns a value indicating whether the specified number evaluates to negative or positive infinity;"" >    <arg name=""value"" type=""Double"" size=""0"" mode=""ParamByVal"" />  </function>")]
        private static object MathIsInfinity(object[] args) {
            return double.IsInfinity(((double)(args[0])));
        }
        
        /// <summary>
        /// Takes the angle in radians: an argument of Pi / 2 gives 1, and Pi gives a value very
        /// close to 0 because of rounding.
        /// </summary>
        [PlatformFunction(@"  <function name=""MathSin"" type=""Double"" openParams=""False"" comment=""Group: Math; Type: All; Returns the sine of the specified angle;"" >    <arg name=""angle"" type=""Double"" size=""0"" mode=""ParamByVal"" />  </function>")]
        private static object MathSin(object[] args) {
            return System.Math.Sin(((double)(args[0])));
        }
        
        /// <summary>
        /// Returns the cosine of an angle given in radians, for example 1 for 0 and -1 for Pi.
        /// </summary>
        [PlatformFunction(@"  <function name=""MathCos"" type=""Double"" openParams=""False"" comment=""Group: Math; Type: All; Returns the angle whose cosine is the specified number;"" >    <arg name=""number"" type=""Double"" size=""0"" mode=""ParamByVal"" />  </function>")]
        private static object MathCos(object[] args) {
            return System.Math.Cos(((double)(args[0])));
        }
        
        /// <summary>
        /// Math.Pow rules apply: Pow(2, 10) is 1024, Pow(x, 0) is 1 even when x is NaN, and a
        /// negative base raised to a fractional power gives NaN.
        /// </summary>
        [PlatformFunction(@"  <function name=""MathPow"" type=""Double"" openParams=""False"" comment=""Group: Math; Type: All; Returns a specified number raised to the specified power;"" >    <arg name=""number"" type=""Double"" size=""0"" mode=""ParamByVal"" />    <arg name=""power"" type=""Double"" size=""0"" mode=""ParamByVal"" />  </function>")]
        private static object MathPow(object[] args) {
            return System.Math.Pow(((double)(args[0])), ((double)(args[1])));
        }
        
        /// <summary>
        /// Returns an angle in radians between -Pi / 2 and Pi / 2. Inputs outside -1 to 1 give NaN.
        /// </summary>
        [PlatformFunction(@"  <function name=""MathArcsin"" type=""Double"" openParams=""False"" comment=""Group: Math; Type: All; Returns the angle whose sine is the specified number;"" >    <arg name=""number"" type=""Double"" size=""0"" mode=""ParamByVal"" />  </function>")]
        private static object MathArcsin(object[] args) {
            return System.Math.Asin(((double)(args[0])));
        }
        
        /// <summary>
        /// Midpoints round away from zero, so 2.5 at precision 0 gives 3 and -2.5 gives -3, where
        /// the default banker's rounding would give 2 and -2. Math.Round throws
        /// ArgumentOutOfRangeException when the digit count is outside 0 to 15.
        /// </summary>
        [PlatformFunction(@"  <function name=""MathRound"" type=""Double"" openParams=""False"" comment=""Group: Math; Type: All; Returns the specified number rounded to the specified number of digits;"" >    <arg name=""value"" type=""Double"" size=""0"" mode=""ParamByVal"" />    <arg name=""precision"" type=""Int"" size=""0"" mode=""ParamByVal"" />  </function>")]
        private static object MathRound(object[] args) {
            return System.Math.Round(((double)(args[0])), ((int)(args[1])), MidpointRounding.AwayFromZero);
        }
        
        /// <summary>
        /// Uses the C# floating-point remainder, whose sign follows the first operand: -7 % 3 is -1
        /// and 7 % -3 is 1. A zero divisor gives NaN, not an exception.
        /// </summary>
        [PlatformFunction(@"  <function name=""MathMod"" type=""Double"" openParams=""False"" comment=""Group: Math; Type: All; Returns the remainder of division;"" >    <arg name=""value1"" type=""Double"" size=""0"" mode=""ParamByVal"" />    <arg name=""value2"" type=""Double"" size=""0"" mode=""ParamByVal"" />  </function>")]
        private static object MathMod(object[] args) {
            return ((((double)(args[0])) % ((double)(args[1]))));
        }
        
        /// <summary>
        /// Returns the logarithm of number in base newBase: (8, 2) gives 3. Math.Log returns NaN
        /// for a negative number and for a base of 1.
        /// </summary>
        [PlatformFunction(@"  <function name=""MathLog"" type=""Double"" openParams=""False"" comment=""Group: Math; Type: All; Returns the logarithm of a specified number in a specified base;"" >    <arg name=""number"" type=""Double"" size=""0"" mode=""ParamByVal"" />    <arg name=""newBase"" type=""Double"" size=""0"" mode=""ParamByVal"" />  </function>")]
        private static object MathLog(object[] args) {
            return System.Math.Log(((double)(args[0])), ((double)(args[1])));
        }
        
        /// <summary>
        /// Floors toward negative infinity by truncating and then correcting negative values, and
        /// casts the result to int. For -2.5, Truncate gives -2, which differs from the input, so 1
        /// is subtracted to give -3; -2.0 stays -2 because truncation changes nothing. Positive
        /// inputs need only truncation, so 2.7 gives 2.
        /// </summary>
        [PlatformFunction(@"  <function name=""MathFloor"" type=""Int"" openParams=""False"" comment=""Group: Math; Type: All; Calculates the integral part of a specified number;"" >    <arg name=""value"" type=""Double"" size=""0"" mode=""ParamByVal"" />  </function>")]
        private static object MathFloor(object[] args) {
            double val = ((double)(args[0]));
            if ((val < 0)) {
                double res = Math.Truncate(val);
                if ((res != val)) {
                    res = (res - 1);
                }
                return ((int)(res));
            }
            return ((int)(System.Math.Truncate(val)));
        }
        
        /// <summary>
        /// Replaces the generator with one using the runtime's default seed, so later MathRand
        /// calls start a fresh sequence. It shares the script name MathSrand with MathSrandSeed;
        /// the two attributes differ only in their argument lists.
        /// </summary>
        [PlatformFunction(@"<function name=""MathSrand"" type=""Void"" comment=""Group: Math; Type: All; Initializes randomizer using a time-dependent default seed value"" />")]
        private object MathSrand(object[] args) {
            this.random = new Random();
            return null;
        }
        
        /// <summary>
        /// Seeding with the same int gives the same sequence of MathRand results on the same
        /// runtime, which makes runs reproducible.
        /// </summary>
        [PlatformFunction(@"  <function name=""MathSrand"" type=""Void"" comment=""Group: Math; Type: All; Initializes randomizer using the specified seed value"" >    <arg name=""seed"" type=""Int"" size=""0"" mode=""ParamByVal"" />  </function>")]
        private object MathSrandSeed(object[] args) {
            this.random = new Random(((int)(args[0])));
            return null;
        }
        
        /// <summary>
        /// NextDouble returns a value from 0.0 up to but not including 1.0. The null check returns
        /// 0 when there is no generator; the constructor and both forms of MathSrand assign one.
        /// </summary>
        [PlatformFunction(@"<function name=""MathRand"" type=""Double"" comment=""Group: Math; Type: All; Returns a random number between 0.0 and 1.0"" />")]
        private object MathRand(object[] args) {
            return (this.random != null) ? this.random.NextDouble() : 0;
        }
        
        /// <summary>
        /// Next(max) returns an int from 0 to max minus 1, or 0 when max is 0. A negative max makes
        /// Random throw ArgumentOutOfRangeException.
        /// </summary>
        [PlatformFunction(@"  <function name=""MathRand"" type=""Int"" comment=""Group: Math; Type: All; Returns a nonnegative random number less than the specified maximum"" >    <arg name=""maxValue"" type=""Int"" size=""0"" mode=""ParamByVal"" />  </function>")]
        private object MathRandMax(object[] args) {
            return (this.random != null) ? this.random.Next(((int)(args[0]))) : 0;
        }
        
        /// <summary>
        /// Scales a NextDouble sample onto the range: with min 10, max 20 and a sample of 0.25, the
        /// result is 10 + 0.25 * 10 = 12.5. The result can equal min but never max. If min is
        /// greater than max, the same formula still runs and gives a value between max and min.
        /// </summary>
        [PlatformFunction(@"  <function name=""MathRand"" type=""Double"" comment=""Group: Math; Type: All; Returns a random number within a specified range"" >    <arg name=""minValue"" type=""Double"" size=""0"" mode=""ParamByVal"" />    <arg name=""maxValue"" type=""Double"" size=""0"" mode=""ParamByVal"" />  </function>")]
        private object MathRandRange(object[] args) {
            return ((this.random.NextDouble() 
                        * (((double)(args[1])) - ((double)(args[0])))) 
                        + ((double)(args[0])));
        }
        
        /// <summary>
        /// Both attributes bind the script names MathSum and SumList to this one handler, which
        /// accepts any number of arguments. For example, (1, 2.5, 3) sums to 6.5.
        /// </summary>
        [PlatformFunction(@"<function name=""MathSum"" openParams=""True"" type=""Double"" comment=""Group: Math; Type: All; Returns the sum of all given numeric arguments"" />")]
        [PlatformFunction(@"<function name=""SumList"" openParams=""True"" type=""Double"" comment=""Group: Math; Type: All; Returns the sum of all given numeric arguments"" />")]
        private static object MathSum(object[] args) {
            return ScriptFunctionLibrary.SumArguments(args);
        }
        
        /// <summary>
        /// Bound as both AvgList and MathAvgList. Divides the sum by the argument count, so (2, 4,
        /// 9) gives 15 / 3 = 5. With no arguments it returns 0 instead of dividing by zero.
        /// </summary>
        [PlatformFunction(@"<function name=""AvgList"" openParams=""True"" type=""Double"" comment=""Group: Math; Type: All; Returns the average value for all given numeric arguments"" />")]
        [PlatformFunction(@"<function name=""MathAvgList"" openParams=""True"" type=""Double"" comment=""Group: Math; Type: All; Returns the average value for all given numeric arguments"" />")]
        private static object AvgList(object[] args) {
            return (args.Length != 0) ? ((ScriptFunctionLibrary.SumArguments(args) / args.Length)) : 0;
        }
        
        /// <summary>
        /// The first argument is a rank counted from the largest value; the remaining arguments are
        /// the data. After the ascending sort, the element at index length minus rank is returned.
        /// Data (2, 9, 4) sorts to {2, 4, 9}, so rank 1 reads index 2 (value 9) and rank 2 reads
        /// index 1 (value 4). Rank 0, or a rank larger than the data count, indexes outside the
        /// array and throws IndexOutOfRangeException. The rank must be a boxed int because of the
        /// (int) cast.
        /// </summary>
        [PlatformFunction(@"  <function name=""NthMaxList"" openParams=""True"" type=""Double"" comment=""Group: Math; Type: All; Returns element by index from arguments that were sorted in ascending order"" >    <arg name=""index"" type=""Int"" size=""0"" mode=""ParamByVal"" />  </function>")]
        [PlatformFunction(@"  <function name=""MathMaxFromList"" openParams=""True"" type=""Double"" comment=""Group: Math; Type: All; Returns element by index from arguments that were sorted in ascending order"" >    <arg name=""index"" type=""Int"" size=""0"" mode=""ParamByVal"" />  </function>")]
        private static object NthMaxList(object[] args) {
            double[] sorted = ScriptFunctionLibrary.SortTrailingArguments(ref args);
            return sorted[((sorted.Length - ((int)(args[0]))))];
        }
        
        /// <summary>
        /// Counts the rank from the smallest value and reads index rank minus 1 of the ascending
        /// sort. For rank 2 and data (7, 3, 5), sorted {3, 5, 7}, index 1 gives 5. Rank 0 reads
        /// index -1 and throws. Bound as both MathMinFromList and NthMinList.
        /// </summary>
        [PlatformFunction(@"  <function name=""MathMinFromList"" openParams=""True"" type=""Double"" comment=""Group: Math; Type: All; Returns element by index from arguments that were sorted in descending order"" >    <arg name=""index"" type=""Int"" size=""0"" mode=""ParamByVal"" />  </function>")]
        [PlatformFunction(@"  <function name=""NthMinList"" openParams=""True"" type=""Double"" comment=""Group: Math; Type: All; Returns element by index from arguments that were sorted in descending order"" >    <arg name=""index"" type=""Int"" size=""0"" mode=""ParamByVal"" />  </function>")]
        private static object NthMinList(object[] args) {
            double[] sorted = ScriptFunctionLibrary.SortTrailingArguments(ref args);
            return sorted[((((int)(args[0])) - 1))];
        }
        
        /// <summary>
        /// Copies the arguments into an ArrayList, which leaves the caller's array unchanged, puts
        /// a boxed int rank of 1 in front and delegates to NthMaxList. The result is the largest
        /// argument: (3, 8, 5) becomes (1, 3, 8, 5) and returns 8. With no data the sorted array is
        /// empty, and reading index -1 throws.
        /// </summary>
        [PlatformFunction(@"  <function name=""MaxList"" openParams=""True"" type=""Double"" comment=""Group: Math; Type: All; Returns element by index from arguments that were sorted in ascending order"" />")]
        private static object MaxList(object[] args) {
            System.Collections.ArrayList list = new System.Collections.ArrayList(args);
            list.Insert(0, 1);
            return ScriptFunctionLibrary.NthMaxList(list.ToArray());
        }
        
        /// <summary>
        /// Same construction with rank 2, which gives the second largest value: (3, 8, 5) returns
        /// 5. At least two data values are needed; with only one, index -1 is read and throws.
        /// </summary>
        [PlatformFunction(@"  <function name=""MaxList2"" openParams=""True"" type=""Double"" comment=""Group: Math; Type: All; Returns the highest value of the specified inputs"" />")]
        private static object MaxList2(object[] args) {
            System.Collections.ArrayList list = new System.Collections.ArrayList(args);
            list.Insert(0, 2);
            return ScriptFunctionLibrary.NthMaxList(list.ToArray());
        }
        
        /// <summary>
        /// Puts rank 1 in front and delegates to NthMinList, which returns the smallest argument:
        /// (3, 8, 5) gives 3.
        /// </summary>
        [PlatformFunction(@"  <function name=""MinList"" openParams=""True"" type=""Double"" comment=""Group: Math; Type: All; Returns the lowest value of the specified inputs"" />")]
        private static object MinList(object[] args) {
            System.Collections.ArrayList list = new System.Collections.ArrayList(args);
            list.Insert(0, 1);
            return ScriptFunctionLibrary.NthMinList(list.ToArray());
        }
        
        /// <summary>
        /// Rank 2 through NthMinList gives the second smallest value: (3, 8, 5) gives 5, and (3, 3,
        /// 5) gives 3 because equal values keep their own positions. With a single value, index 1
        /// is out of range and throws.
        /// </summary>
        [PlatformFunction(@"  <function name=""MinList2"" openParams=""True"" type=""Double"" comment=""Group: Math; Type: All; Returns the second lowest value of the specified inputs"" />")]
        private static object MinList2(object[] args) {
            System.Collections.ArrayList list = new System.Collections.ArrayList(args);
            list.Insert(0, 2);
            return ScriptFunctionLibrary.NthMinList(list.ToArray());
        }
        
        /// <summary>
        /// Performs an arithmetic shift on a signed int, so the sign bit is copied in: -8 &gt;&gt;
        /// 1 is -4. C# uses only the low five bits of the count, so a count of 33 shifts by 1.
        /// </summary>
        [PlatformFunction(@"  <function name=""MathRightShift"" type=""Int"" comment=""Group: Math; Type: All; Executes right shift operation "" >    <arg name=""value"" type=""Int"" size=""0"" mode=""ParamByVal"" />    <arg name=""count"" type=""Int"" size=""0"" mode=""ParamByVal"" />  </function>")]
        private object MathRightShift(object[] args) {
            return (((int)(args[0])) >> ((int)(args[1])));
        }
        
        /// <summary>
        /// Bits shifted past bit 31 are lost, and the result can become negative: 1 &lt;&lt; 31 is
        /// int.MinValue. As with the right shift, the count is taken modulo 32, so 1 &lt;&lt; 33 is
        /// 2.
        /// </summary>
        [PlatformFunction(@"  <function name=""MathLeftShift"" type=""Int"" comment=""Group: Math; Type: All; Executes left shift operation "" >    <arg name=""value"" type=""Int"" size=""0"" mode=""ParamByVal"" />    <arg name=""count"" type=""Int"" size=""0"" mode=""ParamByVal"" />  </function>")]
        private object MathLeftShift(object[] args) {
            return (((int)(args[0])) << ((int)(args[1])));
        }
        
        /// <summary>
        /// Four attributes publish this one handler for Double, Boolean, Int and String inputs, and
        /// GetHashCode runs on whatever boxed value arrives. An int hashes to its own value and a
        /// bool to 1 or 0. String hash codes are guaranteed stable only within one process and can
        /// differ between runs on newer runtimes.
        /// </summary>
        [PlatformFunction(@"  <function name=""GetHashCode"" type=""Int"" comment=""Group: Math; Type: All; Returns the hash code of the specified value "" >    <arg name=""value"" type=""Double"" size=""0"" mode=""ParamByVal"" />  </function>")]
        [PlatformFunction(@"  <function name=""GetHashCode"" type=""Int"" comment=""Group: Math; Type: All; Returns the hash code of the specified value "" >    <arg name=""value"" type=""Boolean"" size=""0"" mode=""ParamByVal"" />  </function>")]
        [PlatformFunction(@"  <function name=""GetHashCode"" type=""Int"" comment=""Group: Math; Type: All; Returns the hash code of the specified value "" >    <arg name=""value"" type=""Int"" size=""0"" mode=""ParamByVal"" />  </function>")]
        [PlatformFunction(@"  <function name=""GetHashCode"" type=""Int"" comment=""Group: Math; Type: All; Returns the hash code of the specified value "" >    <arg name=""value"" type=""String"" size=""0"" mode=""ParamByVal"" />  </function>")]
        private object GetValueHashCode(object[] args) {
            return args[0].GetHashCode();
        }
        
        /// <summary>
        /// Returns a boxed int: 1 for true, 0 for false.
        /// </summary>
        [PlatformFunction(@"	<function name=""BooleanToInt"" type=""Int"" comment=""Group: Convert; Type: All; Returns 1 for true arguments. Otherwise returns 0;"" >		<arg name=""value"" type=""Boolean"" size=""0"" mode=""ParamByVal"" />	</function>	")]
        private static object BooleanToInt(object[] args) {
            return ((bool)(args[0])) ? 1 : 0;
        }
        
        /// <summary>
        /// bool.ToString gives True or False in every culture. StringConcatenate writes booleans as
        /// 1 and 0 instead.
        /// </summary>
        [PlatformFunction(@"	<function name=""BooleanToString"" type=""String"" comment=""Group: Convert; Type: All; Returns string representation of the specified boolean value;"" >		<arg name=""value"" type=""Boolean"" size=""0"" mode=""ParamByVal"" />	</function>	")]
        private static object BooleanToString(object[] args) {
            return ((bool)(args[0])).ToString();
        }
        
        /// <summary>
        /// Unboxes the int first and then widens it; every int converts to double exactly.
        /// </summary>
        [PlatformFunction(@"	<function name=""IntToDouble"" type=""Double"" comment=""Group: Convert; Type: All; Convert int values to double values;"" >		<arg name=""value"" type=""Int"" size=""0"" mode=""ParamByVal"" />	</function>	")]
        private static object IntToDouble(object[] args) {
            return ((double)(((int)(args[0]))));
        }
        
        /// <summary>
        /// Tries three readings of the string in turn. A whole-number string parses directly, so
        /// "42" gives 42. Otherwise ScriptUtilities.ParseDouble is tried, and any non-NaN result is
        /// truncated toward zero by the cast, so a reading of 12.9 becomes 12. If that also gives
        /// NaN, the code of the first character is returned, so "A" gives 65; an empty string gives
        /// 0.
        /// </summary>
        [PlatformFunction(@"	<function name=""StringToInt"" type=""Int"" comment=""Group: Convert; Type: All; Converts string integer to int datatype;"" >		<arg name=""value"" type=""String"" size=""0"" mode=""ParamByVal"" />	</function>	")]
        private static object StringToInt(object[] args) {
            string val = ((string)(args[0]));
            int ret = 0;
            // int.TryParse uses the current culture with integer style, which allows surrounding
            // white space and a leading sign: " -42 " succeeds, while "4.2" falls through to the
            // next step.
            if (int.TryParse(val, out ret)) {
                return ret;
            }
            double val_d = ScriptUtilities.ParseDouble(val);
            if ((!double.IsNaN(val_d))) {
                return ((int)(val_d));
            }
            if ((val.Length > 0)) {
                // Assigning the char to an int stores its UTF-16 code.
                ret = val[0];
                return ret;
            }
            return 0;
        }
        
        /// <summary>
        /// A NaN from ScriptUtilities.ParseDouble, which StringToInt also treats as a failed parse,
        /// is replaced by 0, so this function never returns NaN.
        /// </summary>
        [PlatformFunction(@"	<function name=""StringToDouble"" type=""Double"" comment=""Group: Convert; Type: All; Converts string floating-point numeric to double datatype;"" >		<arg name=""value"" type=""String"" size=""0"" mode=""ParamByVal"" />	</function>	")]
        private static object StringToDouble(object[] args) {
            double val = ScriptUtilities.ParseDouble(((string)(args[0])));
            if (double.IsNaN(val)) {
                val = 0;
            }
            return val;
        }
        
        /// <summary>
        /// bool.Parse accepts true or false in any letter case, with surrounding white space
        /// allowed. Any other text, such as 1 or yes, throws FormatException, and null throws
        /// ArgumentNullException.
        /// </summary>
        [PlatformFunction(@"	<function name=""StringToBoolean"" type=""Boolean"" comment=""Group: Convert; Type: All; Converts string boolean value to boolean datatype;"" >		<arg name=""value"" type=""String"" size=""0"" mode=""ParamByVal"" />	</function>	")]
        private static object StringToBoolean(object[] args) {
            return bool.Parse(((string)(args[0])));
        }
        
        /// <summary>
        /// Parses with the current culture and returns the tick count, the long form in which these
        /// handlers pass DateTime values. Text that cannot be parsed throws FormatException.
        /// </summary>
        [PlatformFunction(@"	<function name=""StringToDateTime"" type=""DateTime"" comment=""Group: Convert; Type: All; Converts string datetime value to datetime datatype;"" >		<arg name=""value"" type=""String"" size=""0"" mode=""ParamByVal"" />	</function>	")]
        private static object StringToDateTime(object[] args) {
            return System.DateTime.Parse(((string)(args[0]))).Ticks;
        }
        
        /// <summary>
        /// Takes .Date before reading the ticks, which keeps the calendar date at midnight: a
        /// string containing 15:30 gives the ticks of the start of that day.
        /// </summary>
        [PlatformFunction(@"	<function name=""StringToDate"" type=""DateTime"" comment=""Group: Convert; Type: All; Converts string datetime value to datetime datatype and reperesnts date only;"" >		<arg name=""value"" type=""String"" size=""0"" mode=""ParamByVal"" />	</function>	")]
        private static object StringToDate(object[] args) {
            return System.DateTime.Parse(((string)(args[0]))).Date.Ticks;
        }
        
        /// <summary>
        /// Returns only the TimeOfDay ticks, the time since midnight. Read back as a DateTime, the
        /// value falls on the first day of year 1. For 15:30 the result is 15.5 hours of ticks,
        /// 558,000,000,000.
        /// </summary>
        [PlatformFunction(@"	<function name=""StringToTime"" type=""DateTime"" comment=""Group: Convert; Type: All; Converts string datetime value to datetime datatype and reperesnts time only;"" >		<arg name=""value"" type=""String"" size=""0"" mode=""ParamByVal"" />	</function>	")]
        private static object StringToTime(object[] args) {
            return System.DateTime.Parse(((string)(args[0]))).TimeOfDay.Ticks;
        }
        
        /// <summary>
        /// Uses the current culture's default integer format, so negative numbers get that
        /// culture's negative sign.
        /// </summary>
        [PlatformFunction(@"	<function name=""IntToString"" type=""String"" comment=""Group: Convert; Type: All; Converts int value to string;"" >		<arg name=""value"" type=""Int"" size=""0"" mode=""ParamByVal"" />	</function>	")]
        private static object IntToString(object[] args) {
            return ((int)(args[0])).ToString();
        }
        
        /// <summary>
        /// The custom pattern always prints at least one integer digit and up to 15 fractional
        /// digits, dropping trailing zeros: 3.0 gives 3 and 0.5 gives 0.5, and longer fractions are
        /// rounded at the fifteenth place. The decimal separator comes from the current culture.
        /// </summary>
        [PlatformFunction(@"	<function name=""DoubleToString"" type=""String"" comment=""Group: Convert; Type: All; Converts double value to string;"" >		<arg name=""value"" type=""Double"" size=""0"" mode=""ParamByVal"" />	</function>	")]
        private static object DoubleToString(object[] args) {
            return ((double)(args[0])).ToString("0.###############", System.Globalization.CultureInfo.CurrentCulture);
        }
        
        /// <summary>
        /// Clamps the requested digits to 0 through 18 and builds a pattern with that many optional
        /// # places after "0.". With precision 2, 3.14159 gives 3.14 and 3.1 gives 3.1, because #
        /// drops trailing zeros. With precision 0 the pattern is "0." and 2.6 gives 3. A precision
        /// of 25 is treated as 18, and -4 as 0.
        /// </summary>
        [PlatformFunction(@"	<function name=""DoubleToString"" type=""String"" comment=""Group: Convert; Type: All; Converts double value to string with specified precision;"" >		<arg name=""value"" type=""Double"" size=""0"" mode=""ParamByVal"" />       <arg name=""precision"" type=""Int"" size=""0"" mode=""ParamByVal"" />	</function>	")]
        private static object DoubleToStringPrecision(object[] args) {
            int digits = ((int)(args[1]));
            if ((digits < 0)) {
                digits = 0;
            }
            if ((digits > 18)) {
                digits = 18;
            }
            string pattern = new string('#', digits);
            return ((double)(args[0])).ToString(("0." + pattern), System.Globalization.CultureInfo.CurrentCulture);
        }
        
        /// <summary>
        /// Formats with the named culture and falls back to the current culture when the name
        /// cannot be resolved. GetCultureInfo throws for unknown names and for null, and the empty
        /// catch absorbs that exception. For example, de-DE formats 1.5 as 1,5, while an unknown
        /// name gives the current culture's text.
        /// </summary>
        [PlatformFunction(@"	<function name=""DoubleToString"" type=""String"" comment=""Group: Convert; Type: All; Converts double value to string;"" >		<arg name=""value"" type=""Double"" size=""0"" mode=""ParamByVal"" />		<arg name=""culture"" type=""String"" size=""0"" mode=""ParamByVal"" />	</function>	")]
        private object DoubleToStringCulture(object[] args) {
            try {
                return ((double)(args[0])).ToString(System.Globalization.CultureInfo.GetCultureInfo(((string)(args[1]))));
            }
            catch {
            }
            return ((double)(args[0])).ToString(System.Globalization.CultureInfo.CurrentCulture);
        }
        
        /// <summary>
        /// Combines the 0 to 18 digit clamp of DoubleToStringPrecision with the culture lookup and
        /// fallback of DoubleToStringCulture. Both branches use the same pattern, so when the
        /// culture name is unknown only the separators change.
        /// </summary>
        [PlatformFunction(@"	<function name=""DoubleToString"" type=""String"" comment=""Group: Convert; Type: All; Converts double value to string with specified precision;"" >		<arg name=""value"" type=""Double"" size=""0"" mode=""ParamByVal"" />       <arg name=""precision"" type=""Int"" size=""0"" mode=""ParamByVal"" />		<arg name=""culture"" type=""String"" size=""0"" mode=""ParamByVal"" />	</function>	")]
        private object DoubleToStringPrecisionCulture(object[] args) {
            int digits = ((int)(args[1]));
            if ((digits < 0)) {
                digits = 0;
            }
            if ((digits > 18)) {
                digits = 18;
            }
            string pattern = new string('#', digits);
            try {
                return ((double)(args[0])).ToString(("0." + pattern), System.Globalization.CultureInfo.GetCultureInfo(((string)(args[2]))));
            }
            catch {
            }
            return ((double)(args[0])).ToString(("0." + pattern), System.Globalization.CultureInfo.CurrentCulture);
        }
        
        /// <summary>
        /// Values inside the int range are truncated toward zero by the cast: 2.9 gives 2 and -2.9
        /// gives -2. Values outside the range are first reduced by whole multiples of int.MaxValue,
        /// keeping their sign. For 3,000,000,000, the quotient by 2,147,483,647 truncates to 1,
        /// leaving 852,516,353; -3,000,000,000 leaves -852,516,353.
        /// </summary>
        [PlatformFunction(@"  <function name=""DoubleToInt"" type=""Int"" openParams=""False"" comment=""Group: Convert; Type: All; Converts the value of the specified double-precision floating point number to an equivalent signed integer;"" >    <arg name=""value"" type=""Double"" size=""0"" mode=""ParamByVal"" />  </function>")]
        private static object DoubleToInt(object[] args) {
            double dbl = ((double)(args[0]));
            if (((dbl > 2147483647) 
                        || (dbl < -2147483648))) {
                dbl = (dbl - (Math.Truncate((dbl / 2147483647)) * 2147483647));
            }
            return ((int)(dbl));
        }
        
        /// <summary>
        /// Reduces the character code modulo 256 to a single byte and decodes it with
        /// Encoding.Default, which is the system ANSI code page on .NET Framework and UTF-8 on .NET
        /// Core. 'A' (65) gives A, and a code of 321 also gives A because 321 % 256 is 65. Bytes
        /// that the encoding cannot decode on their own may come back as its replacement character.
        /// </summary>
        [PlatformFunction(@"	<function name=""CharToString"" type=""String"" comment=""Group: Convert; Type: All; Converts the character to a string;"" >		<arg name=""value"" type=""Char"" size=""0"" mode=""ParamByVal"" />	</function>")]
        private static object CharToString(object[] args) {
            return System.Text.Encoding.Default.GetChars(new byte[] {
                        System.Convert.ToByte((((char)(args[0])) % 256))})[0].ToString();
        }
        
        /// <summary>
        /// Builds a DateTime from the tick count and formats it with the current culture's general
        /// pattern. A tick count outside DateTime's range throws ArgumentOutOfRangeException.
        /// </summary>
        [PlatformFunction(@"	<function name=""DateTimeToString"" type=""String"" comment=""Group: Convert; Type: All; Converts the datetime to the string representation;"" >		<arg name=""value"" type=""DateTime"" size=""0"" mode=""ParamByVal"" comment=""system.DateTimeToString.DateTime.A1"" />	</function>	")]
        private static object DateTimeToString(object[] args) {
            return new System.DateTime(((long)(args[0]))).ToString();
        }
        
        /// <summary>
        /// Unlike the nearby handlers, it takes a double instead of a tick count and passes it to
        /// FormatDateTime on Runtime.ScriptSystem.Convert.
        /// </summary>
        [PlatformFunction(@"	<function name=""TimeToStr"" type=""String"" comment=""Group: Convert; Type: All; Converts the time to the string representation;"" >		<arg name=""value"" type=""Double"" size=""0"" mode=""ParamByVal"" comment=""system.DateTimeToString.DateTime.A1"" />	</function>	")]
        private static object TimeToStr(object[] args) {
            return Runtime.ScriptSystem.Convert.FormatDateTime(((double)(args[0])));
        }
        
        /// <summary>
        /// Rebuilds the DateTime from its ticks and passes it to
        /// Runtime.ScriptSystem.Convert.DateToDouble.
        /// </summary>
        [PlatformFunction(@"	<function name=""TimeToDouble"" type=""Double"" comment=""Group: Convert; Type: All; Converts the datetime to the double;"" >		<arg name=""value"" type=""DateTime"" size=""0"" mode=""ParamByVal"" comment=""system.DateTimeToString.DateTime.A1"" />	</function>	")]
        private static object TimeToDouble(object[] args) {
            return Runtime.ScriptSystem.Convert.DateToDouble(new System.DateTime(((long)(args[0]))));
        }
        
        /// <summary>
        /// Ticks of zero or below return 0 without calling Convert.DateTimeToInt, so an unset
        /// DateTime of 0 maps to 0.
        /// </summary>
        [PlatformFunction(@"	<function name=""TimeToInt"" type=""Int"" comment=""Group: Convert; Type: All; Converts the datetime to the int;"" >		<arg name=""value"" type=""DateTime"" size=""0"" mode=""ParamByVal"" comment=""system.DateTimeToString.DateTime.A1"" />	</function>	")]
        private static object TimeToInt(object[] args) {
            long ticks = ((long)(args[0]));
            return (ticks > 0) ? Runtime.ScriptSystem.Convert.DateTimeToInt(ticks) : 0;
        }
        
        /// <summary>
        /// Passes the int to UnixSecondsToTicks on Runtime.ScriptSystem.Convert. IntToDateTime
        /// below converts through JulianDateConverter instead.
        /// </summary>
        [PlatformFunction(@"	<function name=""IntToTime"" type=""DateTime"" comment=""Group: Convert; Type: All; Converts the int to the datetime;"" >		<arg name=""value"" type=""Int"" size=""0"" mode=""ParamByVal"" comment=""system.DateTimeToString.DateTime.A1"" />	</function>	")]
        private static object IntToTime(object[] args) {
            return Runtime.ScriptSystem.Convert.UnixSecondsToTicks(((int)(args[0])));
        }
        
        /// <summary>
        /// Uses the current culture's long date pattern, so the text, month names included, depends
        /// on the machine's settings.
        /// </summary>
        [PlatformFunction(@"	<function name=""DateToLongString"" type=""String"" comment=""Group: Convert; Type: All; Converts the datetime to the string representation;"" >		<arg name=""value"" type=""DateTime"" size=""0"" mode=""ParamByVal"" comment=""system.DateTimeToString.DateTime.A1"" />	</function>	")]
        private static object DateToLongString(object[] args) {
            return new System.DateTime(((long)(args[0]))).ToLongDateString();
        }
        
        /// <summary>
        /// Uses the current culture's short date pattern; the time of day is dropped.
        /// </summary>
        [PlatformFunction(@"	<function name=""DateToShortString"" type=""String"" comment=""Group: Convert; Type: All; Converts the datetime to the string representation;"" >		<arg name=""value"" type=""DateTime"" size=""0"" mode=""ParamByVal"" comment=""system.DateTimeToString.DateTime.A1"" />	</function>	")]
        private static object DateToShortString(object[] args) {
            return new System.DateTime(((long)(args[0]))).ToShortDateString();
        }
        
        /// <summary>
        /// Uses the current culture's long time pattern; the date part is dropped.
        /// </summary>
        [PlatformFunction(@"	<function name=""TimeToLongString"" type=""String"" comment=""Group: Convert; Type: All; Converts the datetime to the string representation;"" >		<arg name=""value"" type=""DateTime"" size=""0"" mode=""ParamByVal"" comment=""system.DateTimeToString.DateTime.A1"" />	</function>	")]
        private static object TimeToLongString(object[] args) {
            return new System.DateTime(((long)(args[0]))).ToLongTimeString();
        }
        
        /// <summary>
        /// Uses the current culture's short time pattern; the date part is dropped.
        /// </summary>
        [PlatformFunction(@"	<function name=""TimeToShortString"" type=""String"" comment=""Group: Convert; Type: All; Converts the time to the string representation;"" >		<arg name=""value"" type=""DateTime"" size=""0"" mode=""ParamByVal"" comment=""system.DateTimeToString.DateTime.A1"" />	</function>	")]
        private static object TimeToShortString(object[] args) {
            return new System.DateTime(((long)(args[0]))).ToShortTimeString();
        }
        
        /// <summary>
        /// Colors are passed around as plain ints, so this handler and ColorToInt only unbox and
        /// rebox the value; only the declared script type changes.
        /// </summary>
        [PlatformFunction(@"	<function name=""IntToColor"" type=""Color"" comment=""Group: Convert; Type: All; Converts the integer to the color datatype;"" >		<arg name=""value"" type=""Int"" size=""0"" mode=""ParamByVal"" comment=""system.IntToColor.Int.A1"" />	</function>	")]
        private static object IntToColor(object[] args) {
            return ((int)(args[0]));
        }
        
        /// <summary>
        /// Returns the int unchanged, mirroring IntToColor.
        /// </summary>
        [PlatformFunction(@"	<function name=""ColorToInt"" type=""Int"" comment=""Group: Convert; Type: All; Converts the color datatype to the integer;"" >		<arg name=""value"" type=""Color"" size=""0"" mode=""ParamByVal"" comment=""system.ColorToInt.Color.A1"" />	</function>	")]
        private static object ColorToInt(object[] args) {
            return ((int)(args[0]));
        }
        
        /// <summary>
        /// Passes the tick count to JulianDateConverter.TicksToUnixSeconds. TimeToInt uses a
        /// different helper and returns 0 for non-positive ticks, while this function passes every
        /// value through.
        /// </summary>
        [PlatformFunction(@"  <function name=""DateTimeToInt"" type=""Int"" comment=""Group: Convert; Type: All; Converts the datetime value to the integer;"">    <arg name=""time"" type=""DateTime"" size=""0"" mode=""ParamByVal"" comment=""system.TimeToInt.DateTime.A1"" />  </function>")]
        private static object DateTimeToInt(object[] args) {
            return JulianDateConverter.TicksToUnixSeconds(((long)(args[0])));
        }
        
        /// <summary>
        /// Passes the int to JulianDateConverter.UnixSecondsToTicks and returns its result
        /// unchanged.
        /// </summary>
        [PlatformFunction(@"  <function name=""IntToDateTime"" type=""DateTime"" comment=""Group: Convert; Type: All; Converts the integer value to the datatime type;"">    <arg name=""time"" type=""Int"" size=""0"" mode=""ParamByVal"" comment=""system.IntToTime.Int.A1"" />  </function>")]
        private static object IntToDateTime(object[] args) {
            return JulianDateConverter.UnixSecondsToTicks(((int)(args[0])));
        }
        
        /// <summary>
        /// Returns the UTF-16 code unit, so 'A' gives 65. StringGetChar, by contrast, works on
        /// encoded bytes.
        /// </summary>
        [PlatformFunction(@"  <function name=""CharToInt"" type=""Int"" comment=""Group: Convert; Type: All; Converts the character value to the integer;"">    <arg name=""symbol"" type=""Char"" size=""0"" mode=""ParamByVal"" comment=""system.CharToInt.Char.A1"" />  </function>")]
        private static object CharToInt(object[] args) {
            return ((int)(((char)(args[0]))));
        }
        
        /// <summary>
        /// In an unchecked context the cast keeps the low 16 bits, so 65 gives 'A' and 65,601 also
        /// gives 'A', because 65,601 minus 65,536 is 65.
        /// </summary>
        [PlatformFunction(@"  <function name=""IntToChar"" type=""Char"" comment=""Group: Convert; Type: All; Converts the integer to the character;"">    <arg name=""code"" type=""Int"" size=""0"" mode=""ParamByVal"" comment=""system.IntToChar.Int.A1"" />  </function>")]
        private static object IntToChar(object[] args) {
            return ((char)(((int)(args[0]))));
        }
        
        /// <summary>
        /// Rebuilds the DateTime from its ticks and passes it to Convert.DateToLegacyDate.
        /// </summary>
        [PlatformFunction(@"  <function name=""DateToFormatedInt"" type=""Int"" comment=""Group: Convert; Type: All; Converts the Script-date to the EasyLanguage-date;"">    <arg name=""code"" type=""DateTime"" size=""0"" mode=""ParamByVal"" comment=""system.IntToChar.Int.A1"" />  </function>")]
        private static object DateToFormatedInt(object[] args) {
            return Runtime.ScriptSystem.Convert.DateToLegacyDate(new System.DateTime(((long)(args[0]))));
        }
        
        /// <summary>
        /// Converts the int with Convert.LegacyDateToDate and returns the resulting DateTime as
        /// ticks.
        /// </summary>
        [PlatformFunction(@"  <function name=""DateFromFormatedInt"" type=""DateTime"" comment=""Group: Convert; Type: All; Converts the EasyLanguage-date to the Script-date;"">    <arg name=""code"" type=""Int"" size=""0"" mode=""ParamByVal"" comment=""system.IntToChar.Int.A1"" />  </function>")]
        private static object DateFromFormatedInt(object[] args) {
            return Runtime.ScriptSystem.Convert.LegacyDateToDate(((int)(args[0]))).Ticks;
        }
        
        /// <summary>
        /// Rebuilds the DateTime from its ticks and passes it to Convert.DateToLegacyTime.
        /// </summary>
        [PlatformFunction(@"  <function name=""TimeToFormatedInt"" type=""Int"" comment=""Group: Convert; Type: All; Converts the Script-time to the EasyLanguage-time;"">    <arg name=""code"" type=""DateTime"" size=""0"" mode=""ParamByVal"" comment=""system.IntToChar.Int.A1"" />  </function>")]
        private static object TimeToFormatedInt(object[] args) {
            return Runtime.ScriptSystem.Convert.DateToLegacyTime(new System.DateTime(((long)(args[0]))));
        }
        
        /// <summary>
        /// Converts the int with Convert.LegacyTimeToDate and returns the resulting DateTime as
        /// ticks.
        /// </summary>
        [PlatformFunction(@"  <function name=""TimeFromFormatedInt"" type=""DateTime"" comment=""Group: Convert; Type: All; Converts the EasyLanguage-time to the Script-time;"">    <arg name=""code"" type=""Int"" size=""0"" mode=""ParamByVal"" comment=""system.IntToChar.Int.A1"" />  </function>")]
        private static object TimeFromFormatedInt(object[] args) {
            return Runtime.ScriptSystem.Convert.LegacyTimeToDate(((int)(args[0]))).Ticks;
        }
        
        /// <summary>
        /// Passes the raw ticks to JulianDateConverter.TicksToDayCount without building a DateTime,
        /// so no range check happens here.
        /// </summary>
        [PlatformFunction(@"  <function name=""DateToJulianDate"" type=""Int"" comment=""Group: Convert; Type: All; Returns the number of days for specified .Net datetime in Julian calendar;"">    <arg name=""time"" type=""DateTime"" size=""0"" mode=""ParamByVal"" comment=""system.DateToJulianDate.DateTime.A1"" />  </function>")]
        private static object DateToJulianDate(object[] args) {
            return JulianDateConverter.TicksToDayCount(((long)(args[0])));
        }
        
        /// <summary>
        /// Passes the day count to JulianDateConverter.DayCountToTicks and returns its result
        /// unchanged.
        /// </summary>
        [PlatformFunction(@"  <function name=""DateFromJulianDate"" type=""DateTime"" comment=""Group: Convert; Type: All; Return the .Net time for specified number of days in Jilian calendar;"">    <arg name=""time"" type=""Int"" size=""0"" mode=""ParamByVal"" comment=""system.DateToJulianDate.DateTime.A1"" />  </function>")]
        private static object DateFromJulianDate(object[] args) {
            return JulianDateConverter.DayCountToTicks(((int)(args[0])));
        }
        
        /// <summary>
        /// Truncates the double toward zero into a long tick count, without range checks. A value
        /// outside DateTime's range fails only later, when a handler builds a DateTime from it.
        /// Doubles hold integers exactly only up to 2^53, so a very large tick count may already
        /// have lost its low digits.
        /// </summary>
        [PlatformFunction(@"  <function name=""DateTimeFromTicks"" type=""DateTime"" comment=""Group: Convert; Type: All; Return the .Net time for specified number of ticks;"">    <arg name=""ticks"" type=""Double"" size=""0"" mode=""ParamByVal"" comment="""" />  </function>")]
        private static object DateTimeFromTicks(object[] args) {
            return ((long)(((double)(args[0]))));
        }
        
        /// <summary>
        /// Encodes the whole string with Encoding.Default and returns the byte at the index as a
        /// char, so the index counts bytes, not characters. Under UTF-8, a character outside ASCII
        /// takes two or more bytes, which shifts the positions of the characters after it. An index
        /// past the byte count throws IndexOutOfRangeException.
        /// </summary>
        [PlatformFunction(@"	<function name=""StringGetChar"" type=""Char"" comment=""Group: Strings; Type: All; Returns the character in the specified position from the string;"" >		<arg name=""baseString"" type=""String"" size=""0"" mode=""ParamByVal"" />		<arg name=""index"" type=""Int"" size=""0"" mode=""ParamByVal"" />	</function>	")]
        private static object StringGetChar(object[] args) {
            return ((char)(System.Text.Encoding.Default.GetBytes(((string)(args[0])))[((int)(args[1]))]));
        }
        
        /// <summary>
        /// Counts UTF-16 code units, so a character outside the Basic Multilingual Plane counts as
        /// 2. The result can differ from the byte count that StringGetChar indexes into.
        /// </summary>
        [PlatformFunction(@"	<function name=""StringLength"" type=""Int"" comment=""Group: Strings; Type: All; Returns the number of characters in the string;"" >		<arg name=""baseString"" type=""String"" size=""0"" mode=""ParamByVal"" />	</function>	")]
        private static object StringLength(object[] args) {
            return ((string)(args[0])).Length;
        }
        
        /// <summary>
        /// Maps the new character through the same modulo-256 Encoding.Default step as
        /// CharToString, then rebuilds the string around the position. Replacing index 1 of "cat"
        /// with 'u' joins "c", "u" and "t" into "cut", and a one-character string takes the first
        /// branch and becomes just the new character. A position outside the string sets error 4051
        /// on the root project and returns the input unchanged.
        /// </summary>
        [PlatformFunction(@"	<function name=""StringSetChar"" type=""String"" comment=""Group: Strings; Type: All; Replaces the character in the specified position of the string with the new character,and returns the new string;"" >		<arg name=""baseString"" type=""String"" size=""0"" mode=""ParamByVal"" />		<arg name=""index"" type=""Int"" size=""0"" mode=""ParamByVal"" />		<arg name=""newChar"" type=""Char"" size=""0"" mode=""ParamByVal"" />	</function>	")]
        private object StringSetChar(object[] args) {
            string res = ((string)(args[0]));
            int pos = ((int)(args[1]));
            char newChar = System.Text.Encoding.Default.GetChars(new byte[] {
                        System.Convert.ToByte((((char)(args[2])) % 256))})[0];
            if (((pos >= 0) 
                        && (pos < res.Length))) {
                // The first and last positions have their own branches. The general case below
                // would give the same result for them, because Substring(0, 0) and
                // Substring(Length) both return empty strings.
                if ((pos == 0)) {
                    return (newChar.ToString() + res.Substring(1));
                }
                if ((pos == (res.Length - 1))) {
                    return (res.Substring(0, (res.Length - 1)) + newChar.ToString());
                }
                return ((res.Substring(0, pos) 
                            + (newChar.ToString() + res.Substring((pos + 1)))));
            }
            this.parent.GetRootProject().SetError(4051);
            return res;
        }
        
        /// <summary>
        /// Follows the current culture's casing rules; under Turkish culture, for instance, i
        /// becomes the dotted capital.
        /// </summary>
        [PlatformFunction(@"	<function name=""StringToUpper"" type=""String"" comment=""Group: Strings; Type: All; Converts the string to uppercase, and returns the resulting string;"" >		<arg name=""baseString"" type=""String"" size=""0"" mode=""ParamByVal"" />	</function>	")]
        private static object StringToUpper(object[] args) {
            return ((string)(args[0])).ToUpper();
        }
        
        /// <summary>
        /// Also follows the current culture's casing rules.
        /// </summary>
        [PlatformFunction(@"	<function name=""StringToLower"" type=""String"" comment=""Group: Strings; Type: All; Converts the string to lowercase, and returns the resulting string;"" >		<arg name=""baseString"" type=""String"" size=""0"" mode=""ParamByVal"" />	</function>	")]
        private static object StringToLower(object[] args) {
            return ((string)(args[0])).ToLower();
        }
        
        /// <summary>
        /// String.CompareTo is culture-sensitive and case-aware under the current culture, and only
        /// the sign of its result matters: negative when the first string sorts earlier, 0 when
        /// equal, positive when later. A null second string counts as smaller, which gives a
        /// positive result.
        /// </summary>
        [PlatformFunction(@"	<function name=""StringCompare"" type=""Int"" comment=""Group: Strings; Type: All; Compares two strings lexicographically;"" >		<arg name=""value"" type=""String"" size=""0"" mode=""ParamByVal"" />		<arg name=""value1"" type=""String"" size=""0"" mode=""ParamByVal"" />	</function>	")]
        private static object StringCompare(object[] args) {
            return ((string)(args[0])).CompareTo(((string)(args[1])));
        }
        
        /// <summary>
        /// Appends each argument's ToString in order, except that booleans are written as 1 or 0
        /// instead of True or False: (true, 5, "x") gives 15x. Doubles use the current culture's
        /// default formatting, not DoubleToString's pattern. With no arguments the result is an
        /// empty string.
        /// </summary>
        [PlatformFunction(@"<function name=""StringConcatenate"" type=""String"" openParams=""True"" comment=""Group: Strings; Type: All; Forms a string of the data passed and returns it.;"" />")]
        private static object StringConcatenate(object[] args) {
            string ret = "";
            for (int i = 0; (i < args.Length); i++) {
                object a = args[i];
                if ((a is System.Boolean)) {
                    ret = (ret + (((bool)(a)) ? "1" : "0"));
                    continue;
                }
                ret = (ret + a.ToString());
            }
            return ret;
        }
        
        /// <summary>
        /// Splits the string on a single character and writes the pieces into the script array
        /// passed as the first argument, calling SetArray with false as its second argument. For
        /// "a,,b" split on ',', the array receives a, an empty string and b, or just a and b when
        /// removeEmptyEntries is true. Nothing is returned; the results are seen only through the
        /// array.
        /// </summary>
        [PlatformFunction(@"  <function name=""StringSplit"" type=""Void"" openParams=""False"" comment=""Group: File; Type: All; ;"" >    <arg name=""array"" type=""String"" size=""1"" mode=""ParamByVal"" />    <arg name=""baseString"" type=""String"" size=""0"" mode=""ParamByVal"" />    <arg name=""delimiter"" type=""Char"" size=""0"" mode=""ParamByVal"" />    <arg name=""removeEmptyEntries"" type=""Boolean"" size=""0"" mode=""ParamByVal"" />  </function>")]
        private object StringSplit(object[] args) {
            ArrayVariable array = ((ArrayVariable)(args[0]));
            string data = ((string)(args[1]));
            char delim = ((char)(args[2]));
            System.StringSplitOptions option = (((bool)(args[3]))) ? System.StringSplitOptions.RemoveEmptyEntries : System.StringSplitOptions.None;
            System.Collections.ArrayList lst = new System.Collections.ArrayList(data.Split(new char[] {
                                delim}, option));
            array.SetArray(lst, false);
            return null;
        }
        
        /// <summary>
        /// Returns local time as a tick count: 100-nanosecond units since the start of year 1, the
        /// same form the other DateTime handlers accept.
        /// </summary>
        [PlatformFunction(@"<variable name=""Now"" type=""DateTime"" value=""0"" struct=""Scalar"" size=""0"" comment=""Group: DateTime; Type: All; Represents the current date and time on this computer in milliseconds, expressed as the local time"" />")]
        private static object GetNow(object[] args) {
            return System.DateTime.Now.Ticks;
        }
        
        /// <summary>
        /// Same unit as Now, but in UTC, so the two differ by the machine's UTC offset.
        /// </summary>
        [PlatformFunction(@"<variable name=""UTCNow"" type=""DateTime"" value=""0"" struct=""Scalar"" size=""0"" comment=""Group: DateTime; Type: All; Represents the current date and time on this computer in milliseconds, expressed as the UTC"" />")]
        private static object GetUtcNow(object[] args) {
            return System.DateTime.UtcNow.Ticks;
        }
        
        /// <summary>
        /// Compares the full tick values, fractions of a second included, and returns the sign from
        /// DateTime.CompareTo. CompareDT below does the same comparison under a second script name.
        /// </summary>
        [PlatformFunction(@"	<function name=""CompareDateTime"" type=""Int"" comment=""Group: DateTime; Type: All; Compares two dates and times and returns 0 if they are the same, -1 if the first one is earlier than the first one, and 1 if the first one is later"" >		<arg name=""value1"" type=""DateTime"" size=""0"" mode=""ParamByVal"" comment=""system.CompareDT.DateTime.DateTime.A1"" />		<arg name=""value2"" type=""DateTime"" size=""0"" mode=""ParamByVal"" comment=""system.CompareDT.DateTime.DateTime.A2"" />	</function>	")]
        private static object CompareDateTime(object[] args) {
            System.DateTime time1 = new System.DateTime(((long)(args[0])));
            System.DateTime time2 = new System.DateTime(((long)(args[1])));
            return time1.CompareTo(time2);
        }
        
        /// <summary>
        /// Rebuilds both values at midnight, so only year, month and day count: two times on the
        /// same day compare as 0 whatever their hours.
        /// </summary>
        [PlatformFunction(@"	<function name=""CompareDates"" type=""Int"" comment=""Group: DateTime; Type: All; Compares two dates and returns 0 if they are the same, -1 if the first one is earlier than the first one, and 1 if the first one is later"" >		<arg name=""value1"" type=""DateTime"" size=""0"" mode=""ParamByVal"" comment=""system.CompareDT.DateTime.DateTime.A1"" />		<arg name=""value2"" type=""DateTime"" size=""0"" mode=""ParamByVal"" comment=""system.CompareDT.DateTime.DateTime.A2"" />	</function>	")]
        private static object CompareDates(object[] args) {
            System.DateTime time1 = new System.DateTime(((long)(args[0])));
            System.DateTime time2 = new System.DateTime(((long)(args[1])));
            // The rebuilt values drop the time of day, and the original DateTimeKind is not
            // carried over.
            System.DateTime time1_date = new System.DateTime(time1.Year, time1.Month, time1.Day, 0, 0, 0, 0);
            System.DateTime time2_date = new System.DateTime(time2.Year, time2.Month, time2.Day, 0, 0, 0, 0);
            return time1_date.CompareTo(time2_date);
        }
        
        /// <summary>
        /// Moves both times onto one fixed calendar day with milliseconds set to zero, so only
        /// hour, minute and second count. 10:00:00.9 and 10:00:00.1 compare as 0, and 23:00 on any
        /// day compares after 01:00 on any other day.
        /// </summary>
        [PlatformFunction(@"	<function name=""CompareTime"" type=""Int"" comment=""Group: DateTime; Type: All; Compares two time and returns 0 if they are the same, -1 if the first one is earlier than the first one, and 1 if the first one is later"" >		<arg name=""value1"" type=""DateTime"" size=""0"" mode=""ParamByVal"" comment=""system.CompareDT.DateTime.DateTime.A1"" />		<arg name=""value2"" type=""DateTime"" size=""0"" mode=""ParamByVal"" comment=""system.CompareDT.DateTime.DateTime.A2"" />	</function>	")]
        private static object CompareTime(object[] args) {
            System.DateTime time1 = new System.DateTime(((long)(args[0])));
            System.DateTime time2 = new System.DateTime(((long)(args[1])));
            System.DateTime time1_time = new System.DateTime(2000, 1, 1, time1.Hour, time1.Minute, time1.Second, 0);
            System.DateTime time2_time = new System.DateTime(2000, 1, 1, time2.Hour, time2.Minute, time2.Second, 0);
            return time1_time.CompareTo(time2_time);
        }
        
        /// <summary>
        /// Same as CompareDateTime: a full tick comparison that returns the sign from
        /// DateTime.CompareTo.
        /// </summary>
        [PlatformFunction(@"	<function name=""CompareDT"" type=""Int"" comment=""Group: DateTime; Type: All; Compares two date and time and returns 0 if they are the same, -1 if the first one is earlier than the first one, and 1 if the first one is later"" >		<arg name=""value1"" type=""DateTime"" size=""0"" mode=""ParamByVal"" comment=""system.CompareDT.DateTime.DateTime.A1"" />		<arg name=""value2"" type=""DateTime"" size=""0"" mode=""ParamByVal"" comment=""system.CompareDT.DateTime.DateTime.A2"" />	</function>	")]
        private static object CompareDT(object[] args) {
            System.DateTime time1 = new System.DateTime(((long)(args[0])));
            System.DateTime time2 = new System.DateTime(((long)(args[1])));
            return time1.CompareTo(time2);
        }
        
        /// <summary>
        /// This accessor and those below rebuild a DateTime from the tick count and read one
        /// component. A tick count outside DateTime's range throws ArgumentOutOfRangeException.
        /// </summary>
        [PlatformFunction(@"	<function name=""GetDay"" type=""Int"" comment=""Group: DateTime; Type: All; Returns the day of month from the datetime value"" >		<arg name=""value"" type=""DateTime"" size=""0"" mode=""ParamByVal"" comment=""system.GetDay.DateTime.A1"" />	</function>	")]
        private static object GetDay(object[] args) {
            return new System.DateTime(((long)(args[0]))).Day;
        }
        
        /// <summary>
        /// Returns the month number, 1 to 12.
        /// </summary>
        [PlatformFunction(@"	<function name=""GetMonth"" type=""Int"" comment=""Group: DateTime; Type: All; Returns the month# from the datetime value"" >		<arg name=""value"" type=""DateTime"" size=""0"" mode=""ParamByVal"" comment=""system.GetMonth.DateTime.A1"" />	</function>	")]
        private static object GetMonth(object[] args) {
            return new System.DateTime(((long)(args[0]))).Month;
        }
        
        /// <summary>
        /// Returns the year, 1 to 9999, the range DateTime supports.
        /// </summary>
        [PlatformFunction(@"	<function name=""GetYear"" type=""Int"" comment=""Group: DateTime; Type: All; Returns the year from the datetime value"" >		<arg name=""value"" type=""DateTime"" size=""0"" mode=""ParamByVal"" comment=""system.GetYear.DateTime.A1"" />	</function>")]
        private static object GetYear(object[] args) {
            return new System.DateTime(((long)(args[0]))).Year;
        }
        
        /// <summary>
        /// Returns the hour on a 24-hour clock, 0 to 23.
        /// </summary>
        [PlatformFunction(@"	<function name=""GetHour"" type=""Int"" comment=""Group: DateTime; Type: All; Returns the hour from the datetime value"" >		<arg name=""value"" type=""DateTime"" size=""0"" mode=""ParamByVal"" comment=""system.GetHour.DateTime.A1"" />	</function>	")]
        private static object GetHour(object[] args) {
            return new System.DateTime(((long)(args[0]))).Hour;
        }
        
        /// <summary>
        /// Returns the minute, 0 to 59.
        /// </summary>
        [PlatformFunction(@"	<function name=""GetMinute"" type=""Int"" comment=""Group: DateTime; Type: All; Returns the minute from the datetime value"" >		<arg name=""value"" type=""DateTime"" size=""0"" mode=""ParamByVal"" comment=""system.GetMinute.DateTime.A1"" />	</function>	")]
        private static object GetMinute(object[] args) {
            return new System.DateTime(((long)(args[0]))).Minute;
        }
        
        /// <summary>
        /// Returns the whole second, 0 to 59; fractions of a second are dropped.
        /// </summary>
        [PlatformFunction(@"	<function name=""GetSecond"" type=""Int"" comment=""Group: DateTime; Type: All; Returns the second from the datetime value"" >		<arg name=""value"" type=""DateTime"" size=""0"" mode=""ParamByVal"" comment=""system.GetSecond.DateTime.A1"" />	</function>	")]
        private static object GetSecond(object[] args) {
            return new System.DateTime(((long)(args[0]))).Second;
        }
        
        /// <summary>
        /// Casts the DayOfWeek enum, so Sunday is 0 and Saturday is 6.
        /// </summary>
        [PlatformFunction(@"	<function name=""GetDayOfWeek"" type=""Int"" comment=""Group: DateTime; Type: All; Returns one of predefined values specifying the day of week from the datetime value"" >		<arg name=""value"" type=""DateTime"" size=""0"" mode=""ParamByVal"" comment=""system.GetDayOfWeek.DateTime.A1"" />	</function>	")]
        private static object GetDayOfWeek(object[] args) {
            return ((int)(new System.DateTime(((long)(args[0]))).DayOfWeek));
        }
        
        /// <summary>
        /// Returns the day of the year, 1 to 365, or up to 366 in a leap year.
        /// </summary>
        [PlatformFunction(@"	<function name=""GetDayOfYear"" type=""Int"" comment=""Group: DateTime; Type: All; Returns the day of year from the datetime value"" >		<arg name=""value"" type=""DateTime"" size=""0"" mode=""ParamByVal"" comment=""system.GetDayOfYear.DateTime.A1"" />	</function>	")]
        private static object GetDayOfYear(object[] args) {
            return new System.DateTime(((long)(args[0]))).DayOfYear;
        }
        
        /// <summary>
        /// Converts the raw tick count to double. Doubles hold integers exactly only up to 2^53,
        /// and larger tick counts are rounded: between 2^59 and 2^60, neighbouring doubles are 128
        /// ticks apart, about 12.8 microseconds.
        /// </summary>
        [PlatformFunction(@"	<function name=""GetTicks"" type=""Double"" comment=""Group: DateTime; Type: All; Returns the ticks from Jan 1, 1970 as double"" >		<arg name=""value"" type=""DateTime"" size=""0"" mode=""ParamByVal"" />	</function>	")]
        private static object GetTicks(object[] args) {
            return ((double)(((long)(args[0]))));
        }
        
        /// <summary>
        /// Adds whole years with DateTime.AddYears, which moves February 29 to February 28 when the
        /// target year is not a leap year. A result outside DateTime's range throws.
        /// </summary>
        [PlatformFunction(@"	<function name=""AddYears"" type=""DateTime"" comment=""Group: DateTime; Type: All; Adds the specified number of years to the datetime value"" >		<arg name=""baseDT"" type=""DateTime"" size=""0"" mode=""ParamByVal"" comment=""system.AddYears.DateTime.Int.A1"" />		<arg name=""addedYears"" type=""Int"" size=""0"" mode=""ParamByVal"" comment=""system.AddYears.DateTime.Int.A2"" />	</function>	")]
        private static object AddYears(object[] args) {
            System.DateTime dt = new System.DateTime(((long)(args[0])));
            dt = dt.AddYears(((int)(args[1])));
            return dt.Ticks;
        }
        
        /// <summary>
        /// AddMonths clamps the day to the length of the target month, so January 31 plus one month
        /// lands on the last day of February.
        /// </summary>
        [PlatformFunction(@"	<function name=""AddMonths"" type=""DateTime"" comment=""Group: DateTime; Type: All; Adds the specified number of months to the datetime value"" >		<arg name=""baseDT"" type=""DateTime"" size=""0"" mode=""ParamByVal"" comment=""system.AddMonths.DateTime.Int.A1"" />		<arg name=""addedMonths"" type=""Int"" size=""0"" mode=""ParamByVal"" comment=""system.AddMonths.DateTime.Int.A2"" />	</function>	")]
        private static object AddMonths(object[] args) {
            System.DateTime dt = new System.DateTime(((long)(args[0])));
            dt = dt.AddMonths(((int)(args[1])));
            return dt.Ticks;
        }
        
        /// <summary>
        /// The int count goes to AddDays, so only whole days can be added; negative counts move
        /// backwards.
        /// </summary>
        [PlatformFunction(@"	<function name=""AddDays"" type=""DateTime"" comment=""Group: DateTime; Type: All; Adds the specified number of days to the datetime value"" >		<arg name=""baseDT"" type=""DateTime"" size=""0"" mode=""ParamByVal"" comment=""system.AddDays.DateTime.Int.A1"" />		<arg name=""addedDays"" type=""Int"" size=""0"" mode=""ParamByVal"" comment=""system.AddDays.DateTime.Int.A2"" />	</function>	")]
        private static object AddDays(object[] args) {
            System.DateTime dt = new System.DateTime(((long)(args[0])));
            dt = dt.AddDays((int)(args[1]));
            return dt.Ticks;
        }
        
        /// <summary>
        /// Adds whole hours only; -25 moves back one day and one hour.
        /// </summary>
        [PlatformFunction(@"	<function name=""AddHours"" type=""DateTime"" comment=""Group: DateTime; Type: All; Adds the specified number of hours to the datetime value"" >		<arg name=""value"" type=""DateTime"" size=""0"" mode=""ParamByVal"" comment=""system.AddHours.DateTime.Double.A1"" />		<arg name=""addedHours"" type=""Int"" size=""0"" mode=""ParamByVal"" comment=""system.AddHours.DateTime.Double.A2"" />	</function>	")]
        private static object AddHours(object[] args) {
            System.DateTime dt = new System.DateTime(((long)(args[0])));
            dt = dt.AddHours((int)(args[1]));
            return dt.Ticks;
        }
        
        /// <summary>
        /// Adds whole minutes only; 90 adds one hour and thirty minutes.
        /// </summary>
        [PlatformFunction(@"	<function name=""AddMinutes"" type=""DateTime"" comment=""Group: DateTime; Type: All; Adds the specified number of minutes to the datetime value"" >		<arg name=""value"" type=""DateTime"" size=""0"" mode=""ParamByVal"" comment=""system.AddMinutes.DateTime.Double.A1"" />		<arg name=""addedMinutes"" type=""Int"" size=""0"" mode=""ParamByVal"" comment=""system.AddMinutes.DateTime.Double.A2"" />	</function>	")]
        private static object AddMinutes(object[] args) {
            System.DateTime dt = new System.DateTime(((long)(args[0])));
            dt = dt.AddMinutes((int)(args[1]));
            return dt.Ticks;
        }
        
        /// <summary>
        /// Adds whole seconds only; 3,600 adds one hour.
        /// </summary>
        [PlatformFunction(@"	<function name=""AddSeconds"" type=""DateTime"" comment=""Group: DateTime; Type: All; Adds the specified number of seconds to the datetime value"" >		<arg name=""value"" type=""DateTime"" size=""0"" mode=""ParamByVal"" comment=""system.AddSeconds.DateTime.Double.A1"" />		<arg name=""addedSeconds"" type=""Int"" size=""0"" mode=""ParamByVal"" comment=""system.AddSeconds.DateTime.Double.A2"" />	</function>	")]
        private static object AddSeconds(object[] args) {
            System.DateTime dt = new System.DateTime(((long)(args[0])));
            dt = dt.AddSeconds((int)(args[1]));
            return dt.Ticks;
        }
        
        /// <summary>
        /// Builds the DateTime from six ints and returns its ticks. The DateTime constructor
        /// validates every part, so a month of 13 or a 31st day in April throws
        /// ArgumentOutOfRangeException. The Kind is Unspecified, so the value is marked neither
        /// local nor UTC.
        /// </summary>
        [PlatformFunction(@"  <function name=""DateTimeValue"" type=""DateTime"" comment=""Group: DateTime; Type: All; Function creates and returns datetime value as a milliseconds value represents the number of milliseconds that have passed since January 1, 0001 year 00:00:00.000 GMT"" >    <arg name=""Year"" type=""Int"" size=""0"" mode=""ParamByVal"" comment=""system.TimeValue.Int.Int.Int.Int.Int.Int.A1"" />    <arg name=""Month"" type=""Int"" size=""0"" mode=""ParamByVal"" comment=""system.TimeValue.Int.Int.Int.Int.Int.Int.A2"" />    <arg name=""Day"" type=""Int"" size=""0"" mode=""ParamByVal"" comment=""system.TimeValue.Int.Int.Int.Int.Int.Int.A3"" />    <arg name=""Hour"" type=""Int"" size=""0"" mode=""ParamByVal"" comment=""system.TimeValue.Int.Int.Int.Int.Int.Int.A4"" />    <arg name=""Minute"" type=""Int"" size=""0"" mode=""ParamByVal"" comment=""system.TimeValue.Int.Int.Int.Int.Int.Int.A5"" />    <arg name=""Second"" type=""Int"" size=""0"" mode=""ParamByVal"" comment=""system.TimeValue.Int.Int.Int.Int.Int.Int.A6"" />  </function>")]
        private static object DateTimeValue(object[] args) {
            return new System.DateTime(((int)(args[0])), ((int)(args[1])), ((int)(args[2])), ((int)(args[3])), ((int)(args[4])), ((int)(args[5]))).Ticks;
        }
        
        [PlatformFunction(@"<function name=""FileDelete"" type=""Void"" comment=""Group: File; Type: All; Removes specified file name;"" >	<arg name=""filename"" type=""String"" size=""0"" mode=""ParamByVal"" /></function>")]
        private object FileDelete(object[] args) {
            return null;
        }
        
        [PlatformFunction(@"<function name=""FileClose"" type=""Void"" comment=""Group: File; Type: All; Closes file stream by specified handler;"" >	<arg name=""handle"" type=""Int"" size=""0"" mode=""ParamByVal"" /></function>")]
        private object FileClose(object[] args) {
            return null;
        }
        
        [PlatformFunction(@"<function name=""FileFlush"" type=""Void"" comment=""Group: File; Type: All; Flushes file stream by specified handler;""  >	<arg name=""handle"" type=""Int"" size=""0"" mode=""ParamByVal"" /></function>")]
        private object FileFlush(object[] args) {
            return null;
        }
        
        [PlatformFunction(@"<function name=""FileOpen"" type=""Int"" comment=""Group: File; Type: All; Opens specified file;"" >	<arg name=""name"" type=""String"" size=""0"" mode=""ParamByVal"" />	<arg name=""mode"" type=""Int"" size=""0"" mode=""ParamByVal"" />	<arg name=""delimiter"" type=""Char"" size=""0"" mode=""ParamByVal"" /></function>")]
        private object FileOpen(object[] args) {
            return null;
        }
        
        [PlatformFunction(@"<function name=""FileReadNumber"" type=""Double"" comment=""Group: File; Type: All; Read the double number from the current file position before the delimiter. Only for CSV files.;"" >	<arg name=""name"" type=""Int"" size=""0"" mode=""ParamByVal"" /></function>")]
        private object FileReadNumber(object[] args) {
            return null;
        }
        
        [PlatformFunction(@"<function name=""FileReadString"" type=""String"" comment=""Group: File; Type: All; The function reads the string from the current file position. See more info at docs;"" >	<arg name=""handle"" type=""Int"" size=""0"" mode=""ParamByVal"" />	<arg name=""size"" type=""Int"" size=""0"" mode=""ParamByVal"" /></function>")]
        private object FileReadString(object[] args) {
            return null;
        }
        
        [PlatformFunction(@"<function name=""FileSeek"" type=""Boolean"" comment=""Group: File; Type: All; The function moves the file pointer to a new position that is an offset, in bytes, from the beginning, the end or the current file position.;"" >	<arg name=""handler"" type=""Int"" size=""0"" mode=""ParamByVal"" />	<arg name=""offset"" type=""Int"" size=""0"" mode=""ParamByVal"" />	<arg name=""origin"" type=""Int"" size=""0"" mode=""ParamByVal"" /></function>")]
        private object FileSeek(object[] args) {
            return null;
        }
        
        [PlatformFunction(@"<function name=""FileSize"" type=""Int"" comment=""Group: File; Type: All; The function returns file size in bytes.;"" >	<arg name=""handler"" type=""Int"" size=""0"" mode=""ParamByVal"" /></function>")]
        private object FileSize(object[] args) {
            return null;
        }
        
        [PlatformFunction(@"<function name=""FileTell"" type=""Int"" comment=""Group: File; Type: All; Returns the current position of the file pointer.;"" >	<arg name=""handler"" type=""Int"" size=""0"" mode=""ParamByVal"" /></function>")]
        private object FileTell(object[] args) {
            return null;
        }
        
        [PlatformFunction(@"<function name=""FileReadDouble"" type=""Double"" comment=""Group: File; Type: All; Reads the double-precision number with floating point from the current binary file position;"" >	<arg name=""handler"" type=""Int"" size=""0"" mode=""ParamByVal"" />	<arg name=""size"" type=""Int"" size=""0"" mode=""ParamByVal"" /></function>")]
        private object FileReadDouble(object[] args) {
            return null;
        }
        
        [PlatformFunction(@"<function name=""FileReadInteger"" type=""Int"" comment=""Group: File; Type: All; The function reads the integer from the current binary file position;"" >	<arg name=""handler"" type=""Int"" size=""0"" mode=""ParamByVal"" />	<arg name=""size"" type=""Int"" size=""0"" mode=""ParamByVal"" /></function>")]
        private object FileReadInteger(object[] args) {
            return null;
        }
        
        [PlatformFunction(@"<function name=""IsFileEnded"" type=""Boolean"" comment=""Group: File; Type: All; Returns logical true if file pointer is at the end of the file, otherwise returns false;"" >	<arg name=""handler"" type=""Int"" size=""0"" mode=""ParamByVal"" /></function>")]
        private object IsFileEnded(object[] args) {
            return null;
        }
        
        [PlatformFunction(@"<function name=""IsFileLineEnded"" type=""Boolean"" comment=""Group: File; Type: All; For CSV file returns logical true if file pointer is at the end of the line, otherwise returns false;"" >	<arg name=""handler"" type=""Int"" size=""0"" mode=""ParamByVal"" /></function>")]
        private object IsFileLineEnded(object[] args) {
            return null;
        }
        
        [PlatformFunction(@"<function name=""FileWrite"" type=""Int"" openParams=""True"" comment=""Group: File; Type: All; The function is intended for writing of data into a CSV file, delimiter being inserted automatically;"" >	<arg name=""handler"" type=""Int"" size=""0"" mode=""ParamByVal"" /></function>")]
        private object FileWrite(object[] args) {
            return null;
        }
        
        [PlatformFunction(@"<function name=""FileWriteDouble"" type=""Int"" comment=""Group: File; Type: All; The function writes a double value with floating point to a binary file;"" >	<arg name=""handler"" type=""Int"" size=""0"" mode=""ParamByVal"" />	<arg name=""value"" type=""Double"" size=""0"" mode=""ParamByVal"" />	<arg name=""size"" type=""Int"" size=""0"" mode=""ParamByVal"" /></function>")]
        private object FileWriteDouble(object[] args) {
            return null;
        }
        
        [PlatformFunction(@"<function name=""FileWriteInteger"" type=""Int"" comment=""Group: File; Type: All; The function writes the integer value to a binary file.;"" >	<arg name=""handler"" type=""Int"" size=""0"" mode=""ParamByVal"" />	<arg name=""value"" type=""Int"" size=""0"" mode=""ParamByVal"" />	<arg name=""size"" type=""Int"" size=""0"" mode=""ParamByVal"" /></function>")]
        private object FileWriteInteger(object[] args) {
            return null;
        }
        
        [PlatformFunction(@"<function name=""FileWriteString"" type=""Int"" comment=""Group: File; Type: All; The function writes the string to a binary file from the current file position.;"" >	<arg name=""handler"" type=""Int"" size=""0"" mode=""ParamByVal"" />	<arg name=""value"" type=""String"" size=""0"" mode=""ParamByVal"" />	<arg name=""size"" type=""Int"" size=""0"" mode=""ParamByVal"" /></function>")]
        private object FileWriteString(object[] args) {
            return null;
        }
        
        /// <summary>
        /// Collects the root names of drives reported as CDRom, in the order DriveInfo.GetDrives
        /// lists them, then writes the list into the script array and returns its count. If the
        /// enumeration throws, error 4051 is set and whatever was collected before the failure is
        /// still written, so the count can be 0 with an error pending.
        /// </summary>
        [PlatformFunction(@"  <function name=""GetCDromDrives"" type=""Int"" openParams=""False"" comment=""Group: File; Type: All; Set the avaliable CDRom drive letters into an array and returns its count;"" >    <arg name=""array"" type=""String"" size=""1"" mode=""ParamByVal"" />  </function>")]
        private object GetCDromDrives(object[] args) {
            ArrayVariable array = ((ArrayVariable)(args[0]));
            System.Collections.ArrayList lst = new System.Collections.ArrayList();
            try {
                System.IO.DriveInfo[] arrDrivers = System.IO.DriveInfo.GetDrives();
                for (int i = 0; (i < arrDrivers.Length); i++) {
                    if ((arrDrivers[i].DriveType == System.IO.DriveType.CDRom)) {
                        lst.Add(arrDrivers[i].Name);
                    }
                }
            }
            catch (System.Exception) {
                this.parent.GetRootProject().SetError(4051);
            }
            array.SetArray(lst, false);
            return lst.Count;
        }
        
        /// <summary>
        /// Checks File.Exists first; if that fails, it sets error 1459 and returns false. Otherwise
        /// Process.Start launches the path and the function returns true; an exception during the
        /// launch sets error 1458 and returns false. The result reports only whether the launch
        /// call succeeded, and the started process is not waited for.
        /// </summary>
        [PlatformFunction(@"<function name=""Execute"" type=""Boolean"" comment=""Group: File; Type: All; Executes the specified file;"" >	<arg name=""fileName"" type=""String"" size=""0"" mode=""ParamByVal"" /></function>")]
        private object ExecuteFile(object[] args) {
            string fileName = ((string)(args[0]));
            if (System.IO.File.Exists(fileName)) {
                try {
                    System.Diagnostics.Process.Start(fileName);
                    return true;
                }
                catch (System.Exception) {
                    this.parent.GetRootProject().SetError(1458);
                    return false;
                }
            }
            else {
                this.parent.GetRootProject().SetError(1459);
                return false;
            }
        }
        
        /// <summary>
        /// Reads Title from the root project, while ProjectName below reads the Title of this
        /// library's own parent; the two differ when the parent is not the root.
        /// </summary>
        [PlatformFunction(@"<variable name=""Name"" type=""String"" value="""" struct=""Scalar"" size=""0"" comment=""Group: Parameters; Type: All; Gets the name of the top-level owner of this script;"" />")]
        private object GetName(object[] args) {
            return this.parent.GetRootProject().Title;
        }
        
        [PlatformFunction(@"<variable name=""ProjectName"" type=""String"" value="""" struct=""Scalar"" size=""0"" comment=""Group: Parameters; Type: All; Gets the name of this script;"" />")]
        private object GetProjectName(object[] args) {
            return this.parent.Title;
        }
        
        /// <summary>
        /// This and the neighbouring metadata variables return the parent's values directly, with
        /// no substitute when a value is unset.
        /// </summary>
        [PlatformFunction(@"<variable name=""Author"" type=""String"" value="""" struct=""Scalar"" size=""0"" comment=""Group: Parameters; Type: All; Gets the author of this script;"" />")]
        private object GetAuthor(object[] args) {
            return this.parent.Author;
        }
        
        [PlatformFunction(@"<variable name=""Comments"" type=""String"" value="""" struct=""Scalar"" size=""0"" comment=""Group: Parameters; Type: All; Gets the comments of this script;"" />")]
        private object GetComments(object[] args) {
            return this.parent.DisplayComments;
        }
        
        [PlatformFunction(@"<variable name=""Company"" type=""String"" value="""" struct=""Scalar"" size=""0"" comment=""Group: Parameters; Type: All; Gets the company of this script;"" />")]
        private object GetCompany(object[] args) {
            return this.parent.Company;
        }
        
        [PlatformFunction(@"<variable name=""Copyrights"" type=""String"" value="""" struct=""Scalar"" size=""0"" comment=""Group: Parameters; Type: All; Gets the copyrights of this script;"" />")]
        private object GetCopyrights(object[] args) {
            return this.parent.Copyrights;
        }
        
        [PlatformFunction(@"<variable name=""DateOfCreation"" type=""String"" value="""" struct=""Scalar"" size=""0"" comment=""Group: Parameters; Type: All; Gets the date of creation of this script;"" />")]
        private object GetDateOfCreation(object[] args) {
            return this.parent.CreationDateText;
        }
        
        /// <summary>
        /// Returns the same ExpirationTicks as ExpirationDate below, as a tick count.
        /// </summary>
        [PlatformFunction(@"<variable name=""ExpDate"" type=""DateTime"" value=""0"" struct=""Scalar"" size=""0"" comment=""Group: Parameters; Type: All; [Obsolete] Use system.ExpirationDate;"" />")]
        private object GetExpDate(object[] args) {
            return this.parent.ExpirationTicks;
        }
        
        [PlatformFunction(@"<variable name=""ExpirationDate"" type=""DateTime"" value=""0"" struct=""Scalar"" size=""0"" comment=""Group: Parameters; Type: All; Gets the expiration date of this script;"" />")]
        private object GetExpirationDate(object[] args) {
            return this.parent.ExpirationTicks;
        }
        
        [PlatformFunction(@"<variable name=""Password"" type=""String"" value="""" struct=""Scalar"" size=""0"" comment=""Group: Parameters; Type: All; Gets the password of this script;"" />")]
        private object GetPassword(object[] args) {
            return this.parent.Password;
        }
        
        [PlatformFunction(@"<variable name=""Version"" type=""String"" value="""" struct=""Scalar"" size=""0"" comment=""Group: Parameters; Type: All; Gets the password of this script;"" />")]
        private object GetVersion(object[] args) {
            return this.parent.Version;
        }
        
        /// <summary>
        /// Sixteen attributes publish this one handler for all four element types in one to four
        /// dimensions. GetCount supplies one size per dimension, and a valid index returns its
        /// entry; for counts {3, 5}, index 1 returns 5. An index below 0, or equal to or above the
        /// dimension count, sets error 4051 and returns 0.
        /// </summary>
        [PlatformFunction(@"<function name=""ArrayRange"" type=""Int"" comment=""Group: Arrays; Type: All; Returns the count of elements in the given dimension of the array;"" >	<arg name=""array"" type=""String"" size=""3"" mode=""ParamByVal"" />	<arg name=""range_index"" type=""Int"" size=""0"" mode=""ParamByVal"" /></function>")]
        [PlatformFunction(@"<function name=""ArrayRange"" type=""Int"" comment=""Group: Arrays; Type: All; Returns the count of elements in the given dimension of the array;"" >	<arg name=""array"" type=""Double"" size=""1"" mode=""ParamByVal"" />	<arg name=""range_index"" type=""Int"" size=""0"" mode=""ParamByVal"" /></function>")]
        [PlatformFunction(@"<function name=""ArrayRange"" type=""Int"" comment=""Group: Arrays; Type: All; Returns the count of elements in the given dimension of the array;"" >	<arg name=""array"" type=""Boolean"" size=""1"" mode=""ParamByVal"" />	<arg name=""range_index"" type=""Int"" size=""0"" mode=""ParamByVal"" /></function>")]
        [PlatformFunction(@"<function name=""ArrayRange"" type=""Int"" comment=""Group: Arrays; Type: All; Returns the count of elements in the given dimension of the array;"" >	<arg name=""array"" type=""Double"" size=""2"" mode=""ParamByVal"" />	<arg name=""range_index"" type=""Int"" size=""0"" mode=""ParamByVal"" /></function>")]
        [PlatformFunction(@"<function name=""ArrayRange"" type=""Int"" comment=""Group: Arrays; Type: All; Returns the count of elements in the given dimension of the array;"" >	<arg name=""array"" type=""Int"" size=""4"" mode=""ParamByVal"" />	<arg name=""range_index"" type=""Int"" size=""0"" mode=""ParamByVal"" /></function>")]
        [PlatformFunction(@"<function name=""ArrayRange"" type=""Int"" comment=""Group: Arrays; Type: All; Returns the count of elements in the given dimension of the array;"" >	<arg name=""array"" type=""Double"" size=""4"" mode=""ParamByVal"" />	<arg name=""range_index"" type=""Int"" size=""0"" mode=""ParamByVal"" /></function>")]
        [PlatformFunction(@"<function name=""ArrayRange"" type=""Int"" comment=""Group: Arrays; Type: All; Returns the count of elements in the given dimension of the array;"" >	<arg name=""array"" type=""Int"" size=""3"" mode=""ParamByVal"" />	<arg name=""range_index"" type=""Int"" size=""0"" mode=""ParamByVal"" /></function>")]
        [PlatformFunction(@"<function name=""ArrayRange"" type=""Int"" comment=""Group: Arrays; Type: All; Returns the count of elements in the given dimension of the array;"" >	<arg name=""array"" type=""Boolean"" size=""3"" mode=""ParamByVal"" />	<arg name=""range_index"" type=""Int"" size=""0"" mode=""ParamByVal"" /></function>")]
        [PlatformFunction(@"<function name=""ArrayRange"" type=""Int"" comment=""Group: Arrays; Type: All; Returns the count of elements in the given dimension of the array;"" >	<arg name=""array"" type=""String"" size=""2"" mode=""ParamByVal"" />	<arg name=""range_index"" type=""Int"" size=""0"" mode=""ParamByVal"" /></function>")]
        [PlatformFunction(@"<function name=""ArrayRange"" type=""Int"" comment=""Group: Arrays; Type: All; Returns the count of elements in the given dimension of the array;"" >	<arg name=""array"" type=""Double"" size=""3"" mode=""ParamByVal"" />	<arg name=""range_index"" type=""Int"" size=""0"" mode=""ParamByVal"" /></function>")]
        [PlatformFunction(@"<function name=""ArrayRange"" type=""Int"" comment=""Group: Arrays; Type: All; Returns the count of elements in the given dimension of the array;"" >	<arg name=""array"" type=""String"" size=""1"" mode=""ParamByVal"" />	<arg name=""range_index"" type=""Int"" size=""0"" mode=""ParamByVal"" /></function>")]
        [PlatformFunction(@"<function name=""ArrayRange"" type=""Int"" comment=""Group: Arrays; Type: All; Returns the count of elements in the given dimension of the array;"" >	<arg name=""array"" type=""Int"" size=""1"" mode=""ParamByVal"" />	<arg name=""range_index"" type=""Int"" size=""0"" mode=""ParamByVal"" /></function>")]
        [PlatformFunction(@"<function name=""ArrayRange"" type=""Int"" comment=""Group: Arrays; Type: All; Returns the count of elements in the given dimension of the array;"" >	<arg name=""array"" type=""Int"" size=""2"" mode=""ParamByVal"" />	<arg name=""range_index"" type=""Int"" size=""0"" mode=""ParamByVal"" /></function>")]
        [PlatformFunction(@"<function name=""ArrayRange"" type=""Int"" comment=""Group: Arrays; Type: All; Returns the count of elements in the given dimension of the array;"" >	<arg name=""array"" type=""Boolean"" size=""2"" mode=""ParamByVal"" />	<arg name=""range_index"" type=""Int"" size=""0"" mode=""ParamByVal"" /></function>")]
        [PlatformFunction(@"<function name=""ArrayRange"" type=""Int"" comment=""Group: Arrays; Type: All; Returns the count of elements in the given dimension of the array;"" >	<arg name=""array"" type=""Boolean"" size=""4"" mode=""ParamByVal"" />	<arg name=""range_index"" type=""Int"" size=""0"" mode=""ParamByVal"" /></function>")]
        [PlatformFunction(@"<function name=""ArrayRange"" type=""Int"" comment=""Group: Arrays; Type: All; Returns the count of elements in the given dimension of the array;"" >	<arg name=""array"" type=""String"" size=""4"" mode=""ParamByVal"" />	<arg name=""range_index"" type=""Int"" size=""0"" mode=""ParamByVal"" /></function>")]
        private object ArrayRange(object[] args) {
            // GetValue must return a ScriptArray; anything else makes the cast throw, and this
            // handler has no catch.
            int[] range = (((ScriptArray)(((ArrayVariable)(args[0])).GetValue()))).GetCount();
            int dimension = ((int)(args[1]));
            if (((dimension < range.Length) 
                        && (dimension >= 0))) {
                return range[dimension];
            }
            this.parent.GetRootProject().SetError(4051);
            return 0;
        }
        
        /// <summary>
        /// Published for all four element types in one to four dimensions. Passes the dimension and
        /// new size to ScriptArray.Resize.
        /// </summary>
        [PlatformFunction(@"<function name=""ArrayResize"" type=""Boolean"" comment=""Group: Arrays; Type: All; Sets a new size for the specified dimension;"" >	<arg name=""array"" type=""String"" size=""1"" mode=""ParamByVal"" />	<arg name=""dimension"" type=""Int"" size=""0"" mode=""ParamByVal"" />	<arg name=""new_size"" type=""Int"" size=""0"" mode=""ParamByVal"" /></function>")]
        [PlatformFunction(@"<function name=""ArrayResize"" type=""Boolean"" comment=""Group: Arrays; Type: All; Sets a new size for the specified dimension;"" >	<arg name=""array"" type=""Int"" size=""2"" mode=""ParamByVal"" />	<arg name=""dimension"" type=""Int"" size=""0"" mode=""ParamByVal"" />	<arg name=""new_size"" type=""Int"" size=""0"" mode=""ParamByVal"" /></function>")]
        [PlatformFunction(@"<function name=""ArrayResize"" type=""Boolean"" comment=""Group: Arrays; Type: All; Sets a new size for the specified dimension;"" >	<arg name=""array"" type=""Double"" size=""2"" mode=""ParamByVal"" />	<arg name=""dimension"" type=""Int"" size=""0"" mode=""ParamByVal"" />	<arg name=""new_size"" type=""Int"" size=""0"" mode=""ParamByVal"" /></function>")]
        [PlatformFunction(@"<function name=""ArrayResize"" type=""Boolean"" comment=""Group: Arrays; Type: All; Sets a new size for the specified dimension;"" >	<arg name=""array"" type=""String"" size=""2"" mode=""ParamByVal"" />	<arg name=""dimension"" type=""Int"" size=""0"" mode=""ParamByVal"" />	<arg name=""new_size"" type=""Int"" size=""0"" mode=""ParamByVal"" /></function>")]
        [PlatformFunction(@"<function name=""ArrayResize"" type=""Boolean"" comment=""Group: Arrays; Type: All; Sets a new size for the specified dimension;"" >	<arg name=""array"" type=""Boolean"" size=""2"" mode=""ParamByVal"" />	<arg name=""dimension"" type=""Int"" size=""0"" mode=""ParamByVal"" />	<arg name=""new_size"" type=""Int"" size=""0"" mode=""ParamByVal"" /></function>")]
        [PlatformFunction(@"<function name=""ArrayResize"" type=""Boolean"" comment=""Group: Arrays; Type: All; Sets a new size for the specified dimension;"" >	<arg name=""array"" type=""Int"" size=""3"" mode=""ParamByVal"" />	<arg name=""dimension"" type=""Int"" size=""0"" mode=""ParamByVal"" />	<arg name=""new_size"" type=""Int"" size=""0"" mode=""ParamByVal"" /></function>")]
        [PlatformFunction(@"<function name=""ArrayResize"" type=""Boolean"" comment=""Group: Arrays; Type: All; Sets a new size for the specified dimension;"" >	<arg name=""array"" type=""Double"" size=""3"" mode=""ParamByVal"" />	<arg name=""dimension"" type=""Int"" size=""0"" mode=""ParamByVal"" />	<arg name=""new_size"" type=""Int"" size=""0"" mode=""ParamByVal"" /></function>")]
        [PlatformFunction(@"<function name=""ArrayResize"" type=""Boolean"" comment=""Group: Arrays; Type: All; Sets a new size for the specified dimension;"" >	<arg name=""array"" type=""String"" size=""3"" mode=""ParamByVal"" />	<arg name=""dimension"" type=""Int"" size=""0"" mode=""ParamByVal"" />	<arg name=""new_size"" type=""Int"" size=""0"" mode=""ParamByVal"" /></function>")]
        [PlatformFunction(@"<function name=""ArrayResize"" type=""Boolean"" comment=""Group: Arrays; Type: All; Sets a new size for the specified dimension;"" >	<arg name=""array"" type=""Boolean"" size=""3"" mode=""ParamByVal"" />	<arg name=""dimension"" type=""Int"" size=""0"" mode=""ParamByVal"" />	<arg name=""new_size"" type=""Int"" size=""0"" mode=""ParamByVal"" /></function>")]
        [PlatformFunction(@"<function name=""ArrayResize"" type=""Boolean"" comment=""Group: Arrays; Type: All; Sets a new size for the specified dimension;"" >	<arg name=""array"" type=""Boolean"" size=""1"" mode=""ParamByVal"" />	<arg name=""dimension"" type=""Int"" size=""0"" mode=""ParamByVal"" />	<arg name=""new_size"" type=""Int"" size=""0"" mode=""ParamByVal"" /></function>")]
        [PlatformFunction(@"<function name=""ArrayResize"" type=""Boolean"" comment=""Group: Arrays; Type: All; Sets a new size for the specified dimension;"" >	<arg name=""array"" type=""Int"" size=""4"" mode=""ParamByVal"" />	<arg name=""dimension"" type=""Int"" size=""0"" mode=""ParamByVal"" />	<arg name=""new_size"" type=""Int"" size=""0"" mode=""ParamByVal"" /></function>")]
        [PlatformFunction(@"<function name=""ArrayResize"" type=""Boolean"" comment=""Group: Arrays; Type: All; Sets a new size for the specified dimension;"" >	<arg name=""array"" type=""Double"" size=""4"" mode=""ParamByVal"" />	<arg name=""dimension"" type=""Int"" size=""0"" mode=""ParamByVal"" />	<arg name=""new_size"" type=""Int"" size=""0"" mode=""ParamByVal"" /></function>")]
        [PlatformFunction(@"<function name=""ArrayResize"" type=""Boolean"" comment=""Group: Arrays; Type: All; Sets a new size for the specified dimension;"" >	<arg name=""array"" type=""Double"" size=""1"" mode=""ParamByVal"" />	<arg name=""dimension"" type=""Int"" size=""0"" mode=""ParamByVal"" />	<arg name=""new_size"" type=""Int"" size=""0"" mode=""ParamByVal"" /></function>")]
        [PlatformFunction(@"<function name=""ArrayResize"" type=""Boolean"" comment=""Group: Arrays; Type: All; Sets a new size for the specified dimension;"" >	<arg name=""array"" type=""Int"" size=""1"" mode=""ParamByVal"" />	<arg name=""dimension"" type=""Int"" size=""0"" mode=""ParamByVal"" />	<arg name=""new_size"" type=""Int"" size=""0"" mode=""ParamByVal"" /></function>")]
        [PlatformFunction(@"<function name=""ArrayResize"" type=""Boolean"" comment=""Group: Arrays; Type: All; Sets a new size for the specified dimension;"" >	<arg name=""array"" type=""Boolean"" size=""4"" mode=""ParamByVal"" />	<arg name=""dimension"" type=""Int"" size=""0"" mode=""ParamByVal"" />	<arg name=""new_size"" type=""Int"" size=""0"" mode=""ParamByVal"" /></function>")]
        [PlatformFunction(@"<function name=""ArrayResize"" type=""Boolean"" comment=""Group: Arrays; Type: All; Sets a new size for the specified dimension;"" >	<arg name=""array"" type=""String"" size=""4"" mode=""ParamByVal"" />	<arg name=""dimension"" type=""Int"" size=""0"" mode=""ParamByVal"" />	<arg name=""new_size"" type=""Int"" size=""0"" mode=""ParamByVal"" /></function>")]
        private object ArrayResize(object[] args) {
            // Resize decides whether it succeeded. A false result also sets error 4051, so scripts
            // can check either the return value or GetLastError.
            bool ret = (((ScriptArray)(((ArrayVariable)(args[0])).GetValue()))).Resize(((int)(args[1])), ((int)(args[2])));
            if ((!ret)) {
                this.parent.GetRootProject().SetError(4051);
            }
            return ret;
        }
        
        /// <summary>
        /// Reports the array's Reversing flag, the flag that ArraySetAsSeries changes.
        /// </summary>
        [PlatformFunction(@"<function name=""ArrayGetAsSeries"" type=""Boolean"" comment=""Group: Arrays; Type: All; Returns TRUE if array elements are indexed from the last to the first one, otherwise returns FALSE;"" >	<arg name=""array"" type=""Int"" size=""3"" mode=""ParamByVal"" /></function>")]
        [PlatformFunction(@"<function name=""ArrayGetAsSeries"" type=""Boolean"" comment=""Group: Arrays; Type: All; Returns TRUE if array elements are indexed from the last to the first one, otherwise returns FALSE;"" >	<arg name=""array"" type=""Double"" size=""3"" mode=""ParamByVal"" /></function>")]
        [PlatformFunction(@"<function name=""ArrayGetAsSeries"" type=""Boolean"" comment=""Group: Arrays; Type: All; Returns TRUE if array elements are indexed from the last to the first one, otherwise returns FALSE;"" >	<arg name=""array"" type=""String"" size=""3"" mode=""ParamByVal"" /></function>")]
        [PlatformFunction(@"<function name=""ArrayGetAsSeries"" type=""Boolean"" comment=""Group: Arrays; Type: All; Returns TRUE if array elements are indexed from the last to the first one, otherwise returns FALSE;"" >	<arg name=""array"" type=""Boolean"" size=""3"" mode=""ParamByVal"" /></function>")]
        [PlatformFunction(@"<function name=""ArrayGetAsSeries"" type=""Boolean"" comment=""Group: Arrays; Type: All; Returns TRUE if array elements are indexed from the last to the first one, otherwise returns FALSE;"" >	<arg name=""array"" type=""String"" size=""4"" mode=""ParamByVal"" /></function>")]
        [PlatformFunction(@"<function name=""ArrayGetAsSeries"" type=""Boolean"" comment=""Group: Arrays; Type: All; Returns TRUE if array elements are indexed from the last to the first one, otherwise returns FALSE;"" >	<arg name=""array"" type=""Int"" size=""2"" mode=""ParamByVal"" /></function>")]
        [PlatformFunction(@"<function name=""ArrayGetAsSeries"" type=""Boolean"" comment=""Group: Arrays; Type: All; Returns TRUE if array elements are indexed from the last to the first one, otherwise returns FALSE;"" >	<arg name=""array"" type=""Int"" size=""4"" mode=""ParamByVal"" /></function>")]
        [PlatformFunction(@"<function name=""ArrayGetAsSeries"" type=""Boolean"" comment=""Group: Arrays; Type: All; Returns TRUE if array elements are indexed from the last to the first one, otherwise returns FALSE;"" >	<arg name=""array"" type=""Boolean"" size=""4"" mode=""ParamByVal"" /></function>")]
        [PlatformFunction(@"<function name=""ArrayGetAsSeries"" type=""Boolean"" comment=""Group: Arrays; Type: All; Returns TRUE if array elements are indexed from the last to the first one, otherwise returns FALSE;"" >	<arg name=""array"" type=""Double"" size=""4"" mode=""ParamByVal"" /></function>")]
        [PlatformFunction(@"<function name=""ArrayGetAsSeries"" type=""Boolean"" comment=""Group: Arrays; Type: All; Returns TRUE if array elements are indexed from the last to the first one, otherwise returns FALSE;"" >	<arg name=""array"" type=""Double"" size=""2"" mode=""ParamByVal"" /></function>")]
        [PlatformFunction(@"<function name=""ArrayGetAsSeries"" type=""Boolean"" comment=""Group: Arrays; Type: All; Returns TRUE if array elements are indexed from the last to the first one, otherwise returns FALSE;"" >	<arg name=""array"" type=""String"" size=""1"" mode=""ParamByVal"" /></function>")]
        [PlatformFunction(@"<function name=""ArrayGetAsSeries"" type=""Boolean"" comment=""Group: Arrays; Type: All; Returns TRUE if array elements are indexed from the last to the first one, otherwise returns FALSE;"" >	<arg name=""array"" type=""Boolean"" size=""1"" mode=""ParamByVal"" /></function>")]
        [PlatformFunction(@"<function name=""ArrayGetAsSeries"" type=""Boolean"" comment=""Group: Arrays; Type: All; Returns TRUE if array elements are indexed from the last to the first one, otherwise returns FALSE;"" >	<arg name=""array"" type=""Boolean"" size=""2"" mode=""ParamByVal"" /></function>")]
        [PlatformFunction(@"<function name=""ArrayGetAsSeries"" type=""Boolean"" comment=""Group: Arrays; Type: All; Returns TRUE if array elements are indexed from the last to the first one, otherwise returns FALSE;"" >	<arg name=""array"" type=""Double"" size=""1"" mode=""ParamByVal"" /></function>")]
        [PlatformFunction(@"<function name=""ArrayGetAsSeries"" type=""Boolean"" comment=""Group: Arrays; Type: All; Returns TRUE if array elements are indexed from the last to the first one, otherwise returns FALSE;"" >	<arg name=""array"" type=""Int"" size=""1"" mode=""ParamByVal"" /></function>")]
        [PlatformFunction(@"<function name=""ArrayGetAsSeries"" type=""Boolean"" comment=""Group: Arrays; Type: All; Returns TRUE if array elements are indexed from the last to the first one, otherwise returns FALSE;"" >	<arg name=""array"" type=""String"" size=""2"" mode=""ParamByVal"" /></function>")]
        private object ArrayGetAsSeries(object[] args) {
            return (((ScriptArray)(((ArrayVariable)(args[0])).GetValue()))).Reversing;
        }
        
        /// <summary>
        /// Returns the flag's previous value, read before the new one is stored, so a script can
        /// restore it later: setting true on an array whose flag was false returns false.
        /// </summary>
        [PlatformFunction(@"<function name=""ArraySetAsSeries"" type=""Boolean"" comment=""Group: Arrays; Type: All;  If the set parameter has the TRUE value, the array will be indexed in a reversed order;"" >	<arg name=""array"" type=""Double"" size=""1"" mode=""ParamByVal"" />	<arg name=""set"" type=""Boolean"" size=""0"" mode=""ParamByVal"" /></function>")]
        [PlatformFunction(@"<function name=""ArraySetAsSeries"" type=""Boolean"" comment=""Group: Arrays; Type: All;  If the set parameter has the TRUE value, the array will be indexed in a reversed order;"" >	<arg name=""array"" type=""Boolean"" size=""1"" mode=""ParamByVal"" />	<arg name=""set"" type=""Boolean"" size=""0"" mode=""ParamByVal"" /></function>")]
        [PlatformFunction(@"<function name=""ArraySetAsSeries"" type=""Boolean"" comment=""Group: Arrays; Type: All;  If the set parameter has the TRUE value, the array will be indexed in a reversed order;"" >	<arg name=""array"" type=""String"" size=""1"" mode=""ParamByVal"" />	<arg name=""set"" type=""Boolean"" size=""0"" mode=""ParamByVal"" /></function>")]
        [PlatformFunction(@"<function name=""ArraySetAsSeries"" type=""Boolean"" comment=""Group: Arrays; Type: All;  If the set parameter has the TRUE value, the array will be indexed in a reversed order;"" >	<arg name=""array"" type=""String"" size=""4"" mode=""ParamByVal"" />	<arg name=""set"" type=""Boolean"" size=""0"" mode=""ParamByVal"" /></function>")]
        [PlatformFunction(@"<function name=""ArraySetAsSeries"" type=""Boolean"" comment=""Group: Arrays; Type: All;  If the set parameter has the TRUE value, the array will be indexed in a reversed order;"" >	<arg name=""array"" type=""Double"" size=""2"" mode=""ParamByVal"" />	<arg name=""set"" type=""Boolean"" size=""0"" mode=""ParamByVal"" /></function>")]
        [PlatformFunction(@"<function name=""ArraySetAsSeries"" type=""Boolean"" comment=""Group: Arrays; Type: All;  If the set parameter has the TRUE value, the array will be indexed in a reversed order;"" >	<arg name=""array"" type=""Int"" size=""4"" mode=""ParamByVal"" />	<arg name=""set"" type=""Boolean"" size=""0"" mode=""ParamByVal"" /></function>")]
        [PlatformFunction(@"<function name=""ArraySetAsSeries"" type=""Boolean"" comment=""Group: Arrays; Type: All;  If the set parameter has the TRUE value, the array will be indexed in a reversed order;"" >	<arg name=""array"" type=""Boolean"" size=""4"" mode=""ParamByVal"" />	<arg name=""set"" type=""Boolean"" size=""0"" mode=""ParamByVal"" /></function>")]
        [PlatformFunction(@"<function name=""ArraySetAsSeries"" type=""Boolean"" comment=""Group: Arrays; Type: All;  If the set parameter has the TRUE value, the array will be indexed in a reversed order;"" >	<arg name=""array"" type=""String"" size=""3"" mode=""ParamByVal"" />	<arg name=""set"" type=""Boolean"" size=""0"" mode=""ParamByVal"" /></function>")]
        [PlatformFunction(@"<function name=""ArraySetAsSeries"" type=""Boolean"" comment=""Group: Arrays; Type: All;  If the set parameter has the TRUE value, the array will be indexed in a reversed order;"" >	<arg name=""array"" type=""Double"" size=""4"" mode=""ParamByVal"" />	<arg name=""set"" type=""Boolean"" size=""0"" mode=""ParamByVal"" /></function>")]
        [PlatformFunction(@"<function name=""ArraySetAsSeries"" type=""Boolean"" comment=""Group: Arrays; Type: All;  If the set parameter has the TRUE value, the array will be indexed in a reversed order;"" >	<arg name=""array"" type=""Int"" size=""3"" mode=""ParamByVal"" />	<arg name=""set"" type=""Boolean"" size=""0"" mode=""ParamByVal"" /></function>")]
        [PlatformFunction(@"<function name=""ArraySetAsSeries"" type=""Boolean"" comment=""Group: Arrays; Type: All;  If the set parameter has the TRUE value, the array will be indexed in a reversed order;"" >	<arg name=""array"" type=""Boolean"" size=""3"" mode=""ParamByVal"" />	<arg name=""set"" type=""Boolean"" size=""0"" mode=""ParamByVal"" /></function>")]
        [PlatformFunction(@"<function name=""ArraySetAsSeries"" type=""Boolean"" comment=""Group: Arrays; Type: All;  If the set parameter has the TRUE value, the array will be indexed in a reversed order;"" >	<arg name=""array"" type=""String"" size=""2"" mode=""ParamByVal"" />	<arg name=""set"" type=""Boolean"" size=""0"" mode=""ParamByVal"" /></function>")]
        [PlatformFunction(@"<function name=""ArraySetAsSeries"" type=""Boolean"" comment=""Group: Arrays; Type: All;  If the set parameter has the TRUE value, the array will be indexed in a reversed order;"" >	<arg name=""array"" type=""Int"" size=""1"" mode=""ParamByVal"" />	<arg name=""set"" type=""Boolean"" size=""0"" mode=""ParamByVal"" /></function>")]
        [PlatformFunction(@"<function name=""ArraySetAsSeries"" type=""Boolean"" comment=""Group: Arrays; Type: All;  If the set parameter has the TRUE value, the array will be indexed in a reversed order;"" >	<arg name=""array"" type=""Double"" size=""3"" mode=""ParamByVal"" />	<arg name=""set"" type=""Boolean"" size=""0"" mode=""ParamByVal"" /></function>")]
        [PlatformFunction(@"<function name=""ArraySetAsSeries"" type=""Boolean"" comment=""Group: Arrays; Type: All;  If the set parameter has the TRUE value, the array will be indexed in a reversed order;"" >	<arg name=""array"" type=""Int"" size=""2"" mode=""ParamByVal"" />	<arg name=""set"" type=""Boolean"" size=""0"" mode=""ParamByVal"" /></function>")]
        [PlatformFunction(@"<function name=""ArraySetAsSeries"" type=""Boolean"" comment=""Group: Arrays; Type: All;  If the set parameter has the TRUE value, the array will be indexed in a reversed order;"" >	<arg name=""array"" type=""Boolean"" size=""2"" mode=""ParamByVal"" />	<arg name=""set"" type=""Boolean"" size=""0"" mode=""ParamByVal"" /></function>")]
        private object ArraySetAsSeries(object[] args) {
            ScriptArray array = ((ScriptArray)(((ArrayVariable)(args[0])).GetValue()));
            bool init = array.Reversing;
            array.Reversing = ((bool)(args[1]));
            return init;
        }
        
        /// <summary>
        /// Reads IsTimeSerie, not Reversing; ArraySetAsSeries assigns Reversing, not this property.
        /// </summary>
        [PlatformFunction(@"<function name=""ArrayIsSeries"" type=""Boolean"" comment=""Group: Arrays; Type: All; Returns TRUE if the array under check is a series array, otherwise returns FALSE;"" >	<arg name=""array"" type=""String"" size=""3"" mode=""ParamByVal"" /></function>")]
        [PlatformFunction(@"<function name=""ArrayIsSeries"" type=""Boolean"" comment=""Group: Arrays; Type: All; Returns TRUE if the array under check is a series array, otherwise returns FALSE;"" >	<arg name=""array"" type=""Double"" size=""4"" mode=""ParamByVal"" /></function>")]
        [PlatformFunction(@"<function name=""ArrayIsSeries"" type=""Boolean"" comment=""Group: Arrays; Type: All; Returns TRUE if the array under check is a series array, otherwise returns FALSE;"" >	<arg name=""array"" type=""String"" size=""1"" mode=""ParamByVal"" /></function>")]
        [PlatformFunction(@"<function name=""ArrayIsSeries"" type=""Boolean"" comment=""Group: Arrays; Type: All; Returns TRUE if the array under check is a series array, otherwise returns FALSE;"" >	<arg name=""array"" type=""Boolean"" size=""1"" mode=""ParamByVal"" /></function>")]
        [PlatformFunction(@"<function name=""ArrayIsSeries"" type=""Boolean"" comment=""Group: Arrays; Type: All; Returns TRUE if the array under check is a series array, otherwise returns FALSE;"" >	<arg name=""array"" type=""Boolean"" size=""3"" mode=""ParamByVal"" /></function>")]
        [PlatformFunction(@"<function name=""ArrayIsSeries"" type=""Boolean"" comment=""Group: Arrays; Type: All; Returns TRUE if the array under check is a series array, otherwise returns FALSE;"" >	<arg name=""array"" type=""Double"" size=""2"" mode=""ParamByVal"" /></function>")]
        [PlatformFunction(@"<function name=""ArrayIsSeries"" type=""Boolean"" comment=""Group: Arrays; Type: All; Returns TRUE if the array under check is a series array, otherwise returns FALSE;"" >	<arg name=""array"" type=""Boolean"" size=""2"" mode=""ParamByVal"" /></function>")]
        [PlatformFunction(@"<function name=""ArrayIsSeries"" type=""Boolean"" comment=""Group: Arrays; Type: All; Returns TRUE if the array under check is a series array, otherwise returns FALSE;"" >	<arg name=""array"" type=""Int"" size=""2"" mode=""ParamByVal"" /></function>")]
        [PlatformFunction(@"<function name=""ArrayIsSeries"" type=""Boolean"" comment=""Group: Arrays; Type: All; Returns TRUE if the array under check is a series array, otherwise returns FALSE;"" >	<arg name=""array"" type=""Double"" size=""3"" mode=""ParamByVal"" /></function>")]
        [PlatformFunction(@"<function name=""ArrayIsSeries"" type=""Boolean"" comment=""Group: Arrays; Type: All; Returns TRUE if the array under check is a series array, otherwise returns FALSE;"" >	<arg name=""array"" type=""String"" size=""2"" mode=""ParamByVal"" /></function>")]
        [PlatformFunction(@"<function name=""ArrayIsSeries"" type=""Boolean"" comment=""Group: Arrays; Type: All; Returns TRUE if the array under check is a series array, otherwise returns FALSE;"" >	<arg name=""array"" type=""Int"" size=""3"" mode=""ParamByVal"" /></function>")]
        [PlatformFunction(@"<function name=""ArrayIsSeries"" type=""Boolean"" comment=""Group: Arrays; Type: All; Returns TRUE if the array under check is a series array, otherwise returns FALSE;"" >	<arg name=""array"" type=""Double"" size=""1"" mode=""ParamByVal"" /></function>")]
        [PlatformFunction(@"<function name=""ArrayIsSeries"" type=""Boolean"" comment=""Group: Arrays; Type: All; Returns TRUE if the array under check is a series array, otherwise returns FALSE;"" >	<arg name=""array"" type=""Boolean"" size=""4"" mode=""ParamByVal"" /></function>")]
        [PlatformFunction(@"<function name=""ArrayIsSeries"" type=""Boolean"" comment=""Group: Arrays; Type: All; Returns TRUE if the array under check is a series array, otherwise returns FALSE;"" >	<arg name=""array"" type=""Int"" size=""4"" mode=""ParamByVal"" /></function>")]
        [PlatformFunction(@"<function name=""ArrayIsSeries"" type=""Boolean"" comment=""Group: Arrays; Type: All; Returns TRUE if the array under check is a series array, otherwise returns FALSE;"" >	<arg name=""array"" type=""String"" size=""4"" mode=""ParamByVal"" /></function>")]
        [PlatformFunction(@"<function name=""ArrayIsSeries"" type=""Boolean"" comment=""Group: Arrays; Type: All; Returns TRUE if the array under check is a series array, otherwise returns FALSE;"" >	<arg name=""array"" type=""Int"" size=""1"" mode=""ParamByVal"" /></function>")]
        private object ArrayIsSeries(object[] args) {
            return (((ScriptArray)(((ArrayVariable)(args[0])).GetValue()))).IsTimeSerie;
        }
        
        /// <summary>
        /// Published only for two-dimensional Double arrays. Stores the flag in IsRateArray and
        /// returns nothing.
        /// </summary>
        [PlatformFunction(@"<function name=""ArraySetAsRate"" type=""Void"" comment=""Group: Arrays; Type: All; Allow to marshal given array as Rate;"" >	<arg name=""array"" type=""Double"" size=""2"" mode=""ParamByVal"" />	<arg name=""value"" type=""Boolean"" size=""0"" mode=""ParamByVal"" /></function>")]
        private object ArraySetAsRate(object[] args) {
            ScriptArray array = ((ScriptArray)(((ArrayVariable)(args[0])).GetValue()));
            bool isRate = ((bool)(args[1]));
            array.IsRateArray = isRate;
            return null;
        }
        
        /// <summary>
        /// Passes the underlying ScriptArray to the parent's AddArray. Published for
        /// one-dimensional arrays of each of the four element types.
        /// </summary>
        [PlatformFunction(@"<function name=""RegisterDynamicArray"" type=""Void"" comment=""Group: Arrays; Type: All; Registeres array as dynamic array;"" >	<arg name=""array"" type=""Int"" size=""1"" mode=""ParamByVal"" /></function>")]
        [PlatformFunction(@"<function name=""RegisterDynamicArray"" type=""Void"" comment=""Group: Arrays; Type: All; Registeres array as dynamic array;"" >	<arg name=""array"" type=""String"" size=""1"" mode=""ParamByVal"" /></function>")]
        [PlatformFunction(@"<function name=""RegisterDynamicArray"" type=""Void"" comment=""Group: Arrays; Type: All; Registeres array as dynamic array;"" >	<arg name=""array"" type=""Boolean"" size=""1"" mode=""ParamByVal"" /></function>")]
        [PlatformFunction(@"<function name=""RegisterDynamicArray"" type=""Void"" comment=""Group: Arrays; Type: All; Registeres array as dynamic array;"" >	<arg name=""array"" type=""Double"" size=""1"" mode=""ParamByVal"" /></function>")]
        private object RegisterDynamicArray(object[] args) {
            ScriptArray array = ((ScriptArray)(((ArrayVariable)(args[0])).GetValue()));
            this.parent.AddArray(array);
            return null;
        }
        
        /// <summary>
        /// Sorts a slice of the first dimension and returns how many elements it covered. A count
        /// of 0 or less means the whole dimension, and a negative start becomes 0. The end index,
        /// start + count - 1, is clamped to the last index: for a size of 10, count 5 and start 8,
        /// the end of 12 is clamped to 9 and the result is 10 - 8 = 2. Exceptions, for example from
        /// the array helpers, set error 4051 and return 0.
        /// </summary>
        [PlatformFunction(@"<function name=""ArraySort"" type=""Int"" comment=""Group: Arrays; Type: All; Sorts numeric arrays by first dimension;"" >	<arg name=""array"" type=""Double"" size=""2"" mode=""ParamByVal"" />	<arg name=""count"" type=""Int"" size=""0"" mode=""ParamByVal"" />	<arg name=""start"" type=""Int"" size=""0"" mode=""ParamByVal"" />	<arg name=""sort_dir"" type=""Int"" size=""0"" mode=""ParamByVal"" /></function>")]
        [PlatformFunction(@"<function name=""ArraySort"" type=""Int"" comment=""Group: Arrays; Type: All; Sorts numeric arrays by first dimension;"" >	<arg name=""array"" type=""Double"" size=""3"" mode=""ParamByVal"" />	<arg name=""count"" type=""Int"" size=""0"" mode=""ParamByVal"" />	<arg name=""start"" type=""Int"" size=""0"" mode=""ParamByVal"" />	<arg name=""sort_dir"" type=""Int"" size=""0"" mode=""ParamByVal"" /></function>")]
        [PlatformFunction(@"<function name=""ArraySort"" type=""Int"" comment=""Group: Arrays; Type: All; Sorts numeric arrays by first dimension;"" >	<arg name=""array"" type=""Double"" size=""4"" mode=""ParamByVal"" />	<arg name=""count"" type=""Int"" size=""0"" mode=""ParamByVal"" />	<arg name=""start"" type=""Int"" size=""0"" mode=""ParamByVal"" />	<arg name=""sort_dir"" type=""Int"" size=""0"" mode=""ParamByVal"" /></function>")]
        [PlatformFunction(@"<function name=""ArraySort"" type=""Int"" comment=""Group: Arrays; Type: All; Sorts numeric arrays by first dimension;"" >	<arg name=""array"" type=""Int"" size=""1"" mode=""ParamByVal"" />	<arg name=""count"" type=""Int"" size=""0"" mode=""ParamByVal"" />	<arg name=""start"" type=""Int"" size=""0"" mode=""ParamByVal"" />	<arg name=""sort_dir"" type=""Int"" size=""0"" mode=""ParamByVal"" /></function>")]
        [PlatformFunction(@"<function name=""ArraySort"" type=""Int"" comment=""Group: Arrays; Type: All; Sorts numeric arrays by first dimension;"" >	<arg name=""array"" type=""Int"" size=""2"" mode=""ParamByVal"" />	<arg name=""count"" type=""Int"" size=""0"" mode=""ParamByVal"" />	<arg name=""start"" type=""Int"" size=""0"" mode=""ParamByVal"" />	<arg name=""sort_dir"" type=""Int"" size=""0"" mode=""ParamByVal"" /></function>")]
        [PlatformFunction(@"<function name=""ArraySort"" type=""Int"" comment=""Group: Arrays; Type: All; Sorts numeric arrays by first dimension;"" >	<arg name=""array"" type=""Int"" size=""3"" mode=""ParamByVal"" />	<arg name=""count"" type=""Int"" size=""0"" mode=""ParamByVal"" />	<arg name=""start"" type=""Int"" size=""0"" mode=""ParamByVal"" />	<arg name=""sort_dir"" type=""Int"" size=""0"" mode=""ParamByVal"" /></function>")]
        [PlatformFunction(@"<function name=""ArraySort"" type=""Int"" comment=""Group: Arrays; Type: All; Sorts numeric arrays by first dimension;"" >	<arg name=""array"" type=""Int"" size=""4"" mode=""ParamByVal"" />	<arg name=""count"" type=""Int"" size=""0"" mode=""ParamByVal"" />	<arg name=""start"" type=""Int"" size=""0"" mode=""ParamByVal"" />	<arg name=""sort_dir"" type=""Int"" size=""0"" mode=""ParamByVal"" /></function>")]
        [PlatformFunction(@"<function name=""ArraySort"" type=""Int"" comment=""Group: Arrays; Type: All; Sorts numeric arrays by first dimension;"" >	<arg name=""array"" type=""Boolean"" size=""1"" mode=""ParamByVal"" />	<arg name=""count"" type=""Int"" size=""0"" mode=""ParamByVal"" />	<arg name=""start"" type=""Int"" size=""0"" mode=""ParamByVal"" />	<arg name=""sort_dir"" type=""Int"" size=""0"" mode=""ParamByVal"" /></function>")]
        [PlatformFunction(@"<function name=""ArraySort"" type=""Int"" comment=""Group: Arrays; Type: All; Sorts numeric arrays by first dimension;"" >	<arg name=""array"" type=""Boolean"" size=""2"" mode=""ParamByVal"" />	<arg name=""count"" type=""Int"" size=""0"" mode=""ParamByVal"" />	<arg name=""start"" type=""Int"" size=""0"" mode=""ParamByVal"" />	<arg name=""sort_dir"" type=""Int"" size=""0"" mode=""ParamByVal"" /></function>")]
        [PlatformFunction(@"<function name=""ArraySort"" type=""Int"" comment=""Group: Arrays; Type: All; Sorts numeric arrays by first dimension;"" >	<arg name=""array"" type=""Boolean"" size=""3"" mode=""ParamByVal"" />	<arg name=""count"" type=""Int"" size=""0"" mode=""ParamByVal"" />	<arg name=""start"" type=""Int"" size=""0"" mode=""ParamByVal"" />	<arg name=""sort_dir"" type=""Int"" size=""0"" mode=""ParamByVal"" /></function>")]
        [PlatformFunction(@"<function name=""ArraySort"" type=""Int"" comment=""Group: Arrays; Type: All; Sorts numeric arrays by first dimension;"" >	<arg name=""array"" type=""Boolean"" size=""4"" mode=""ParamByVal"" />	<arg name=""count"" type=""Int"" size=""0"" mode=""ParamByVal"" />	<arg name=""start"" type=""Int"" size=""0"" mode=""ParamByVal"" />	<arg name=""sort_dir"" type=""Int"" size=""0"" mode=""ParamByVal"" /></function>")]
        [PlatformFunction(@"<function name=""ArraySort"" type=""Int"" comment=""Group: Arrays; Type: All; Sorts numeric arrays by first dimension;"" >	<arg name=""array"" type=""String"" size=""1"" mode=""ParamByVal"" />	<arg name=""count"" type=""Int"" size=""0"" mode=""ParamByVal"" />	<arg name=""start"" type=""Int"" size=""0"" mode=""ParamByVal"" />	<arg name=""sort_dir"" type=""Int"" size=""0"" mode=""ParamByVal"" /></function>")]
        [PlatformFunction(@"<function name=""ArraySort"" type=""Int"" comment=""Group: Arrays; Type: All; Sorts numeric arrays by first dimension;"" >	<arg name=""array"" type=""String"" size=""2"" mode=""ParamByVal"" />	<arg name=""count"" type=""Int"" size=""0"" mode=""ParamByVal"" />	<arg name=""start"" type=""Int"" size=""0"" mode=""ParamByVal"" />	<arg name=""sort_dir"" type=""Int"" size=""0"" mode=""ParamByVal"" /></function>")]
        [PlatformFunction(@"<function name=""ArraySort"" type=""Int"" comment=""Group: Arrays; Type: All; Sorts numeric arrays by first dimension;"" >	<arg name=""array"" type=""String"" size=""3"" mode=""ParamByVal"" />	<arg name=""count"" type=""Int"" size=""0"" mode=""ParamByVal"" />	<arg name=""start"" type=""Int"" size=""0"" mode=""ParamByVal"" />	<arg name=""sort_dir"" type=""Int"" size=""0"" mode=""ParamByVal"" /></function>")]
        [PlatformFunction(@"<function name=""ArraySort"" type=""Int"" comment=""Group: Arrays; Type: All; Sorts numeric arrays by first dimension;"" >	<arg name=""array"" type=""String"" size=""4"" mode=""ParamByVal"" />	<arg name=""count"" type=""Int"" size=""0"" mode=""ParamByVal"" />	<arg name=""start"" type=""Int"" size=""0"" mode=""ParamByVal"" />	<arg name=""sort_dir"" type=""Int"" size=""0"" mode=""ParamByVal"" /></function>")]
        private object ArraySort(object[] args) {
            try {
                ScriptArray array = ((ScriptArray)(((ArrayVariable)(args[0])).GetValue()));
                int count = ((int)(args[1]));
                int start = ((int)(args[2]));
                int direction = ((int)(args[3]));
                // The bounds come from the first dimension only, even for arrays with more
                // dimensions.
                int arraySize = array.GetCount()[0];
                int lastIndex = (arraySize - 1);
                if ((count <= 0)) {
                    count = arraySize;
                }
                if ((start < 0)) {
                    start = 0;
                }
                int ret = count;
                // The end index is inclusive: start 2 with count 3 covers indexes 2, 3 and 4.
                int end = (count + (start - 1));
                if ((end > lastIndex)) {
                    end = lastIndex;
                    ret = ((lastIndex + 1) - start);
                }
                if ((direction == 1)) {
                    // SortAsc and SortDesc take the end index before the start index.
                    array.SortAsc(end, start);
                }
                else {
                    if ((direction == 2)) {
                        array.SortDesc(end, start);
                    }
                    else {
                        // A direction other than 1 (ascending) or 2 (descending) returns 1 instead
                        // of the covered count and leaves the array unsorted.
                        return 1;
                    }
                }
                return ret;
            }
            catch {
                this.parent.GetRootProject().SetError(4051);
                return 0;
            }
        }
        
        [PlatformFunction(@"<function name=""ArrayBsearch"" type=""Int"" comment=""Group: Arrays; Type: All; Finds a value in sorted array and returns its index;"" >	<arg name=""array"" type=""Double"" size=""3"" mode=""ParamByVal"" />	<arg name=""value"" type=""Double"" size=""0"" mode=""ParamByVal"" />	<arg name=""count"" type=""Int"" size=""0"" mode=""ParamByVal"" />	<arg name=""start"" type=""Int"" size=""0"" mode=""ParamByVal"" />	<arg name=""direction"" type=""Int"" size=""0"" mode=""ParamByVal"" /></function>")]
        [PlatformFunction(@"<function name=""ArrayBsearch"" type=""Int"" comment=""Group: Arrays; Type: All; Finds a value in sorted array and returns its index;"" >	<arg name=""array"" type=""Double"" size=""2"" mode=""ParamByVal"" />	<arg name=""value"" type=""Double"" size=""0"" mode=""ParamByVal"" />	<arg name=""count"" type=""Int"" size=""0"" mode=""ParamByVal"" />	<arg name=""start"" type=""Int"" size=""0"" mode=""ParamByVal"" />	<arg name=""direction"" type=""Int"" size=""0"" mode=""ParamByVal"" /></function>")]
        [PlatformFunction(@"<function name=""ArrayBsearch"" type=""Int"" comment=""Group: Arrays; Type: All; Finds a value in sorted array and returns its index;"" >	<arg name=""array"" type=""Int"" size=""4"" mode=""ParamByVal"" />	<arg name=""value"" type=""Double"" size=""0"" mode=""ParamByVal"" />	<arg name=""count"" type=""Int"" size=""0"" mode=""ParamByVal"" />	<arg name=""start"" type=""Int"" size=""0"" mode=""ParamByVal"" />	<arg name=""direction"" type=""Int"" size=""0"" mode=""ParamByVal"" /></function>")]
        [PlatformFunction(@"<function name=""ArrayBsearch"" type=""Int"" comment=""Group: Arrays; Type: All; Finds a value in sorted array and returns its index;"" >	<arg name=""array"" type=""Double"" size=""4"" mode=""ParamByVal"" />	<arg name=""value"" type=""Double"" size=""0"" mode=""ParamByVal"" />	<arg name=""count"" type=""Int"" size=""0"" mode=""ParamByVal"" />	<arg name=""start"" type=""Int"" size=""0"" mode=""ParamByVal"" />	<arg name=""direction"" type=""Int"" size=""0"" mode=""ParamByVal"" /></function>")]
        [PlatformFunction(@"<function name=""ArrayBsearch"" type=""Int"" comment=""Group: Arrays; Type: All; Finds a value in sorted array and returns its index;"" >	<arg name=""array"" type=""Int"" size=""3"" mode=""ParamByVal"" />	<arg name=""value"" type=""Double"" size=""0"" mode=""ParamByVal"" />	<arg name=""count"" type=""Int"" size=""0"" mode=""ParamByVal"" />	<arg name=""start"" type=""Int"" size=""0"" mode=""ParamByVal"" />	<arg name=""direction"" type=""Int"" size=""0"" mode=""ParamByVal"" /></function>")]
        [PlatformFunction(@"<function name=""ArrayBsearch"" type=""Int"" comment=""Group: Arrays; Type: All; Finds a value in sorted array and returns its index;"" >	<arg name=""array"" type=""Int"" size=""2"" mode=""ParamByVal"" />	<arg name=""value"" type=""Double"" size=""0"" mode=""ParamByVal"" />	<arg name=""count"" type=""Int"" size=""0"" mode=""ParamByVal"" />	<arg name=""start"" type=""Int"" size=""0"" mode=""ParamByVal"" />	<arg name=""direction"" type=""Int"" size=""0"" mode=""ParamByVal"" /></function>")]
        [PlatformFunction(@"<function name=""ArrayBsearch"" type=""Int"" comment=""Group: Arrays; Type: All; Finds a value in sorted array and returns its index;"" >	<arg name=""array"" type=""Int"" size=""1"" mode=""ParamByVal"" />	<arg name=""value"" type=""Double"" size=""0"" mode=""ParamByVal"" />	<arg name=""count"" type=""Int"" size=""0"" mode=""ParamByVal"" />	<arg name=""start"" type=""Int"" size=""0"" mode=""ParamByVal"" />	<arg name=""direction"" type=""Int"" size=""0"" mode=""ParamByVal"" /></function>")]
        [PlatformFunction(@"<function name=""ArrayBsearch"" type=""Int"" comment=""Group: Arrays; Type: All; Finds a value in sorted array and returns its index;"" >	<arg name=""array"" type=""Double"" size=""1"" mode=""ParamByVal"" />	<arg name=""value"" type=""Double"" size=""0"" mode=""ParamByVal"" />	<arg name=""count"" type=""Int"" size=""0"" mode=""ParamByVal"" />	<arg name=""start"" type=""Int"" size=""0"" mode=""ParamByVal"" />	<arg name=""direction"" type=""Int"" size=""0"" mode=""ParamByVal"" /></function>")]
        private object ArrayBsearch(object[] args) {
            try {
                ScriptArray array = ((ScriptArray)(((ArrayVariable)(args[0])).GetValue()));
                double value = System.Convert.ToDouble(args[1]);
                int count = ((int)(args[2]));
                int start = ((int)(args[3]));
                int direction = ((int)(args[4]));
                int arraySize = array.GetCount()[0];
                int lastIndex = (arraySize - 1);
                if ((count <= 0)) {
                    count = arraySize;
                }
                // This test compares count with start before a negative start is clamped: count 3
                // with start 5 returns -1 at once, while start -3 with count 5 passes.
                if ((count < start)) {
                    return -1;
                }
                if ((start < 0)) {
                    start = 0;
                }
                int ret = start;
                // An overlong range shrinks count instead of an end index: with size 10, start 7
                // and count 6, count becomes 3, covering indexes 7 to 9.
                if (((start + count) > arraySize)) {
                    count = ((lastIndex + 1) - start);
                }
                if ((direction == 1)) {
                    ret = array.BSearchAsc(value, start, count);
                }
                else {
                    if ((direction == 2)) {
                        ret = array.BSearchDesc(value, start, count);
                    }
                }
                // For a direction other than 1 or 2, ret still holds the normalised start, and no
                // search runs.
                return ret;
            }
            catch {
                this.parent.GetRootProject().SetError(4051);
                return 0;
            }
        }
        
        /// <summary>
        /// Hidden helper. The second argument is declared ParamByRef, is cast to ArrayVariable, and
        /// is stored as the Owner of the array held by the first argument.
        /// </summary>
        [PlatformFunction(@"<function name=""SetSyncVariable"" type=""Void"" comment=""Group: Hidden;;;"" >	<arg name=""array"" type=""Int"" size=""1"" mode=""ParamByVal"" />	<arg name=""name"" type=""Int"" size=""0"" mode=""ParamByRef"" /></function>")]
        [PlatformFunction(@"<function name=""SetSyncVariable"" type=""Void"" comment=""Group: Hidden;;;"" >	<arg name=""array"" type=""Double"" size=""1"" mode=""ParamByVal"" />	<arg name=""name"" type=""Double"" size=""0"" mode=""ParamByRef"" /></function>")]
        [PlatformFunction(@"<function name=""SetSyncVariable"" type=""Void"" comment=""Group: Hidden;;;"" >	<arg name=""array"" type=""Boolean"" size=""1"" mode=""ParamByVal"" />	<arg name=""name"" type=""Boolean"" size=""0"" mode=""ParamByRef"" /></function>")]
        [PlatformFunction(@"<function name=""SetSyncVariable"" type=""Void"" comment=""Group: Hidden;;;"" >	<arg name=""array"" type=""String"" size=""1"" mode=""ParamByVal"" />	<arg name=""name"" type=""String"" size=""0"" mode=""ParamByRef"" /></function>")]
        private object SetSyncVariable(object[] args) {
            ScriptArray array = ((ScriptArray)(((ArrayVariable)(args[0])).GetValue()));
            array.Owner = ((ArrayVariable)(args[1]));
            return null;
        }
        
        /// <summary>
        /// Returns the index, not the value, of the largest element from start onward. A count of 0
        /// scans up to array.Length; otherwise up to start + count. The scan begins with the
        /// element at start and replaces it only on a strictly greater value, so the first of
        /// several equal maxima wins: for {3, 7, 7, 2} with start 0 and count 0 the result is 1. A
        /// negative count leaves the loop empty and returns start, while out-of-range indexes or
        /// non-double elements reach the catch, which sets error 4051 and returns 0.
        /// </summary>
        [PlatformFunction(@"<function name=""ArrayMaximum"" type=""Int"" comment=""Group: Arrays; Type: All; Searches for the element with maximum value. The function returns position of this maximum element in the array;"" >	<arg name=""array"" type=""Double"" size=""1"" mode=""ParamByVal"" />	<arg name=""count"" type=""Int"" size=""0"" mode=""ParamByVal"" />	<arg name=""start"" type=""Int"" size=""0"" mode=""ParamByVal"" /></function>")]
        private object ArrayMaximum(object[] args) {
            try {
                ScriptArray array = ((ScriptArray)(((ArrayVariable)(args[0])).GetValue()));
                int count = ((int)(args[1]));
                int start = ((int)(args[2]));
                int lastCount;
                if ((count == 0)) {
                    lastCount = array.Length;
                }
                else {
                    lastCount = (start + count);
                }
                int ret = start;
                double max = ((double)(array.GetValueAt(new int[] { start })));
                for (int i = start; (i < lastCount); i++) {
                    double elem = ((double)(array.GetValueAt(new int[] { i })));
                    if ((elem > max)) {
                        max = elem;
                        ret = i;
                    }
                }
                return ret;
            }
            catch {
                this.parent.GetRootProject().SetError(4051);
                return 0;
            }
        }
        
        /// <summary>
        /// Mirrors ArrayMaximum with a strict less-than test; the local named max holds the running
        /// minimum. For {4, 1, 1, 6} the result is 1, the first of the two equal minima.
        /// </summary>
        [PlatformFunction(@"<function name=""ArrayMinimum"" type=""Int"" comment=""Group: Arrays; Type: All; Searches for the element with maximum value. The function returns position of this maximum element in the array;"" >	<arg name=""array"" type=""Double"" size=""1"" mode=""ParamByVal"" />	<arg name=""count"" type=""Int"" size=""0"" mode=""ParamByVal"" />	<arg name=""start"" type=""Int"" size=""0"" mode=""ParamByVal"" /></function>")]
        private object ArrayMinimum(object[] args) {
            try {
                ScriptArray array = ((ScriptArray)(((ArrayVariable)(args[0])).GetValue()));
                int count = ((int)(args[1]));
                int start = ((int)(args[2]));
                int lastCount;
                if ((count == 0)) {
                    lastCount = array.Length;
                }
                else {
                    lastCount = (start + count);
                }
                int ret = start;
                double max = ((double)(array.GetValueAt(new int[] { start })));
                for (int i = start; (i < lastCount); i++) {
                    double elem = ((double)(array.GetValueAt(new int[] { i })));
                    if ((elem < max)) {
                        max = elem;
                        ret = i;
                    }
                }
                return ret;
            }
            catch {
                this.parent.GetRootProject().SetError(4051);
                return 0;
            }
        }
        
        /// <summary>
        /// Environment.TickCount is an int of milliseconds since the system started. It becomes
        /// negative after about 24.9 days of uptime and wraps around every 49.7 days, so the
        /// difference between two readings stays correct across a wrap only when computed with
        /// wrapping int subtraction.
        /// </summary>
        [PlatformFunction(@"	<function name=""GetTickCount"" type=""Int"" openParams=""False"" comment=""Group: General; Type: All; Retrieves the number of milliseconds that have elapsed since the system was started;"" />")]
        private object GetTickCount(object[] args) {
            return System.Environment.TickCount;
        }
        
        /// <summary>
        /// Blocks the calling thread for the given number of milliseconds, but only when the parent
        /// is not in Debug mode and the root project is not an Indicator. Otherwise it sets error
        /// 4051 and returns at once. Thread.Sleep treats 0 as giving up the rest of the time slice
        /// and throws for negative values other than -1, which would wait indefinitely.
        /// </summary>
        [PlatformFunction(@"  <function name=""Sleep"" type=""Void"" comment=""Group: General; Type: All; Suspends execution of the current expert within the specified interval;"" >    <arg name=""milliseconds"" type=""Int"" size=""0"" mode=""ParamByVal"" />  </function>")]
        private object Sleep(object[] args) {
            if (((this.parent.CurrentMode != ProjectModel.WatchKind.Debug) 
                        && (this.parent.GetRootProject().Type
                        != Runtime.Shared.ProjectType.Indicator))) {
                System.Threading.Thread.Sleep(((int)(args[0])));
            }
            else {
                this.parent.GetRootProject().SetError(4051);
            }
            return null;
        }
        
        /// <summary>
        /// Writes the limit to the root project's InstructionLimit, not to the parent's. A value of
        /// 0 becomes int.MaxValue; every other value, negative ones included, is stored as given.
        /// </summary>
        [PlatformFunction(@"  <function name=""SetLoopCount"" type=""Void"" comment=""Group: General; Type: All; Sets number of loops before terminating the program;"" >    <arg name=""milliseconds"" type=""Int"" size=""0"" mode=""ParamByVal"" />  </function>")]
        private object SetLoopCount(object[] args) {
            int maxBars = ((int)(args[0]));
            if ((maxBars == 0)) {
                maxBars = int.MaxValue;
            }
            this.parent.GetRootProject().InstructionLimit = maxBars;
            return null;
        }
        
        /// <summary>
        /// Reshapes (name, arg1, ...) into the layout UserfunctionWithOffset expects. An empty id,
        /// offset 0 and data stream 0 are inserted in front, and the lower-cased name is inserted
        /// right after the original name. For ("Avg", 14) the list becomes ("", 0, 0, "Avg", "avg",
        /// 14), so the module is Avg and the function is avg. The inserted zeros are boxed ints,
        /// matching the (int) casts there.
        /// </summary>
        [PlatformFunction(@"  <function name=""Userfunction"" type=""Double"" openParams=""True"" comment=""Group: General; Type: Indicator,Strategy; Calls user function from the same name module;"" >    <arg name=""name"" type=""String"" size=""0"" mode=""ParamByVal"" />  </function>")]
        private object Userfunction(object[] args) {
            System.Collections.ArrayList argList = new System.Collections.ArrayList(args);
            argList.Insert(0, string.Empty);
            argList.Insert(1, 0);
            argList.Insert(2, 0);
            // Index 4 is counted after the first three inserts, which moved the name from index 0
            // to index 3, so the lower-cased copy lands right after it.
            argList.Insert(4, (((string)(args[0])).ToLower()));
            return this.UserfunctionWithOffset(argList.ToArray());
        }
        
        /// <summary>
        /// Keeps the caller's id, offset and data stream and inserts the lower-cased name at index
        /// 4: (id, 2, 0, "Avg", 14) becomes (id, 2, 0, "Avg", "avg", 14).
        /// </summary>
        [PlatformFunction(@"  <function name=""UserfunctionWithId"" type=""Double"" openParams=""True"" comment=""Group: General; Type: Indicator,Strategy; Calls user function from the same name module;"" >    <arg name=""id"" type=""String"" size=""0"" mode=""ParamByVal"" />    <arg name=""offset"" type=""Int"" size=""0"" mode=""ParamByVal"" />    <arg name=""datastream"" type=""Int"" size=""0"" mode=""ParamByVal"" />    <arg name=""name"" type=""String"" size=""0"" mode=""ParamByVal"" />  </function>")]
        private object UserfunctionWithId(object[] args) {
            System.Collections.ArrayList argList = new System.Collections.ArrayList(args);
            argList.Insert(4, (((string)(args[3])).ToLower()));
            return this.UserfunctionWithOffset(argList.ToArray());
        }
        
        /// <summary>
        /// Inserts an empty id, offset 0 and data stream 0 in front of (module, funcName, ...),
        /// leaving the function name's case as given.
        /// </summary>
        [PlatformFunction(@"  <function name=""UserfunctionWithName"" type=""Double"" openParams=""True"" comment=""Group: General; Type: Indicator,Strategy; Calls specified user function from specified module;"" >    <arg name=""module"" type=""String"" size=""0"" mode=""ParamByVal"" />    <arg name=""funcName"" type=""String"" size=""0"" mode=""ParamByVal"" />  </function>")]
        private object UserfunctionWithName(object[] args) {
            System.Collections.ArrayList argList = new System.Collections.ArrayList(args);
            argList.Insert(0, string.Empty);
            argList.Insert(1, 0);
            argList.Insert(2, 0);
            return this.UserfunctionWithOffset(argList.ToArray());
        }
        
        /// <summary>
        /// The common target of the three wrappers above. The first five entries are id, offset,
        /// data stream, module and function name; the rest are passed on to the user function. It
        /// builds a lookup name from the module, a dot and the function name, appends one suffix
        /// per passed argument that encodes that argument's type, and calls Loader.Call with that
        /// name. Any exception, including one from too few or wrongly typed entries, sets error
        /// 4051 and returns null.
        /// </summary>
        [PlatformFunction(@"  <function name=""UserfunctionWithOffset"" type=""Double"" openParams=""True"" comment=""Group: General; Type: Indicator,Strategy; Calls specified user function from specified module;"" >    <arg name=""id"" type=""String"" size=""0"" mode=""ParamByVal"" />    <arg name=""offset"" type=""Int"" size=""0"" mode=""ParamByVal"" />    <arg name=""datastream"" type=""Int"" size=""0"" mode=""ParamByVal"" />    <arg name=""module"" type=""String"" size=""0"" mode=""ParamByVal"" />    <arg name=""funcName"" type=""String"" size=""0"" mode=""ParamByVal"" />  </function>")]
        private object UserfunctionWithOffset(object[] args) {
            try {
                string id = ((string)(args[0]));
                int offset = ((int)(args[1]));
                int dataStream = ((int)(args[2]));
                string module = ((string)(args[3]));
                string funcName = ((string)(args[4]));
                // For example, module Avg and function avg give Avg.avg before the type suffixes
                // are added.
                funcName = ((module + ("." + funcName)));
                // The array holds the entries after the fifth. With fewer than five entries the
                // length is negative, and the resulting OverflowException is caught below.
                object[] funcArgs = new object[(args.Length - 5)];
                for (int i = 0; (i < funcArgs.Length); i++) {
                    funcArgs[i] = args[(i + 5)];
                    Type dt = null;
                    // An array argument adds .ref, its dimension count, then a dot and its element
                    // DataType. An ArrayVariable holding a value that is not an array adds .ref0
                    // and then that value's script type. A plain value adds only its script type.
                    // A single one-dimensional array argument therefore turns Avg.avg into
                    // Avg.avg.ref1 followed by a dot and the array's DataType text.
                    ArrayVariable wr = (funcArgs[i] as ArrayVariable);
                    if ((wr != null)) {
                        object o = wr.GetValue();
                        ScriptArray ar = (o as ScriptArray);
                        if ((ar != null)) {
                            funcName = ((funcName + (".ref" 
                                            + ar.Dimensions.ToString())));
                            funcName = ((funcName + ("." 
                                            + ar.DataType.ToString())));
                        }
                        else {
                            funcName = (funcName + ".ref0");
                            dt = o.GetType();
                        }
                    }
                    else {
                        dt = funcArgs[i].GetType();
                    }
                    if ((dt != null)) {
                        funcName = ((funcName + ("." 
                                        + ScriptUtilities.GetScriptDataType(dt).ToString())));
                    }
                }
                return System.Convert.ToDouble(ProjectModel.ErrorReporter.Loader.Call(this.parent, id, offset, dataStream, module, funcName, funcArgs));
            }
            catch {
                this.parent.GetRootProject().SetError(4051);
                return null;
            }
        }
        
        /// <summary>
        /// Hidden: looks up a child project by script name and reads the call count for funcName
        /// from that child's ProfileMap. When the exact key is missing, it falls back to the first
        /// key, in the map's enumeration order, that starts with funcName followed by a dot, so
        /// funcName f matches a key such as f.1. A missing child or function sets error 4051 and
        /// returns 0.
        /// </summary>
        [PlatformFunction(@"  <function name=""InvokesCount"" type=""Int"" openParams=""False"" comment=""Group: Hidden;;;"" >    <arg name=""module"" type=""String"" size=""0"" mode=""ParamByVal"" />    <arg name=""funcName"" type=""String"" size=""0"" mode=""ParamByVal"" />  </function>")]
        private object InvokesCountInModule(object[] args) {
            string scriptName = ((string)(args[0]));
            string funcName = ((string)(args[1]));
            if (this.parent.ChildProjects.ContainsKey(scriptName)) {
                ProjectModel.ErrorReporter inst = this.parent.ChildProjects[scriptName];
                if (inst.ProfileMap.ContainsKey(funcName)) {
                    return inst.ProfileMap[funcName].CallCount;
                }
                foreach (string name in inst.ProfileMap.Keys) {
                    if (name.StartsWith((funcName + "."))) {
                        return inst.ProfileMap[name].CallCount;
                    }
                }
            }
            this.parent.GetRootProject().SetError(4051);
            return 0;
        }
        
        /// <summary>
        /// Does the same lookup on the parent's own ProfileMap, but with the exact key only and no
        /// prefix fallback.
        /// </summary>
        [PlatformFunction(@"  <function name=""InvokesCount"" type=""Int"" openParams=""False"" comment=""Group: Hidden;;;"" >    <arg name=""funcName"" type=""String"" size=""0"" mode=""ParamByVal"" />  </function>")]
        private object InvokesCount(object[] args) {
            string funcName = ((string)(args[0]));
            if (this.parent.ProfileMap.ContainsKey(funcName)) {
                return this.parent.ProfileMap[funcName].CallCount;
            }
            this.parent.GetRootProject().SetError(4051);
            return 0;
        }
        
        /// <summary>
        /// Throws a plain Exception carrying the script's message. Dispatch does not catch it, so
        /// it reaches whatever called the script function.
        /// </summary>
        [PlatformFunction(@"  <function name=""RaiseRunTimeError"" type=""Void"" openParams=""False"" comment=""Group: General; Type: All;Causes a user specified run-time error message to be generated;"" >    <arg name=""message"" type=""String"" size=""0"" mode=""ParamByVal"" />  </function>")]
        private object RaiseRunTimeError(object[] args) {
            throw new System.Exception(((string)(args[0])));
        }
        
        /// <summary>
        /// Reads and clears the code: the parent's ErrorCode is returned and reset to 0, so a
        /// second call returns 0 unless another error was set in between.
        /// </summary>
        [PlatformFunction(@"  <function name=""GetLastError"" type=""Int"" openParams=""False"" comment=""Group: General; Type: All; Returns the last error code; then this value will be zeroized;"" />")]
        private object GetLastError(object[] args) {
            int err = this.parent.ErrorCode;
            this.parent.ErrorCode = 0;
            return err;
        }
        
        /// <summary>
        /// Reads and clears the description text, resetting it to an empty string.
        /// </summary>
        [PlatformFunction(@"  <function name=""GetLastErrorDescription"" type=""String"" openParams=""False"" comment=""Group: General; Type: All; Returns the last error code; then this value will be zeroized;"" />")]
        private object GetLastErrorDescription(object[] args) {
            string err = this.parent.ErrorDescription;
            this.parent.ErrorDescription = "";
            return err;
        }
        
        /// <summary>
        /// Published under the script name GetLastErrorDescription with one int argument, next to
        /// the no-argument form above. Code 0 returns No error before the table is consulted, codes
        /// with an entry return their ErrorMessages text, and any code without an entry, such as 37
        /// or a negative number, returns General error.
        /// </summary>
        [PlatformFunction(@"  <function name=""GetLastErrorDescription"" type=""String"" openParams=""False"" comment=""Group: General; Type: All; Returns the default description for the given code;"" >    <arg name=""code"" type=""Int"" size=""0"" mode=""ParamByVal"" />  </function>")]
        private object GetErrorDescription(object[] args) {
            int code = ((int)(args[0]));
            if ((code == 0)) {
                return "No error";
            }
            if (ScriptFunctionLibrary.ErrorMessages.ContainsKey(code)) {
                return ScriptFunctionLibrary.ErrorMessages[code];
            }
            return "General error";
        }
    }
}
