/*
 * Evaluates one expression by wrapping it in a generated script function, compiling that through
 * the attached module and calling it on a runtime process. Evaluate builds generatedText from a
 * template and adds one global declaration in front of it for each usable variable. It collects
 * the variable values under module-qualified names. When new text is given, or no process exists
 * yet, it recompiles and loads a new process. It then hands the values to the process as its data
 * area and invokes Evaluate. Compile errors, runtime exceptions and non-double results come back
 * through result with a false return, and the whole call runs under one lock.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Drawing;

using Bytecode;
using ProjectModel;
using Runtime.Shared;

namespace App.Scripting
{
    using Runtime = global::Runtime;
    using ArrayVariable = cr.ArrayVariable;
    /// <summary>
    /// Inherits the shared fields, the module event handlers and the public
    /// EvaluateText/EvaluateWithVariables/EvaluateVariables entry points, and supplies the
    /// compile-and-run logic behind them.
    /// </summary>
    public class ExpressionEvaluator : ExpressionEvaluatorBase
    {
        #region Implementation
        /// <summary>
        /// The placeholder is filled with string.Replace, not string.Format, because the template's
        /// own literal braces would make string.Format throw a FormatException.
        /// </summary>
        private const string sourceTemplateForEvalText = "exported function double Evaluate() {return {0};};";
        #endregion

        /// <summary>
        /// Guards generatedText, evaluatorProcess and the last-error fields, which every call reads
        /// and rewrites.
        /// </summary>
        readonly object lock_object = new object();

        public ExpressionEvaluator( Solution solution )
        {
            // Passing this as the module's text source means the module compiles whatever GetText
            // returns, which is generatedText.
            AttachModule( solution, new ScriptModule2(this, solution, false) );
        }

        #region IApplicationModuleStructure Members

        public override bool Evaluate(string text, Hashtable variables, ErrorReporter proc, out object result)
        {
            // Concurrent callers are serialized here, so one call's declarations, process and
            // error state cannot mix with another's.
            lock (lock_object)
            {
                try
                {
                    // initial evaluation attempt
                    if (text != null)
                        generatedText = sourceTemplateForEvalText.Replace("{0}", text);
                    #region  process variable's value

                    Hashtable replacements = new Hashtable();

                    #region Replace variables with values and write them to generatedText

                    // Each key is expected to look like "owner.name". For example, "Chart1.Price"
                    // splits into owner "Chart1" and short name "Price", and its functional name
                    // becomes "Evaluator.Price".
                    foreach (string variableName in variables.Keys)
                    {
                        int delimeter = variableName.LastIndexOf('.');

                        // A key with no dot is dropped completely: it is neither declared nor
                        // given a value.
                        if (delimeter < 0)
                            continue;

                        var ownerProgramName = new string[] { variableName.Substring(0, delimeter), variableName.Substring(delimeter + 1) };

                        var variable = variables[variableName] as ArrayVariable;
                        // An ArrayVariable contributes the result of its GetValue; any other entry
                        // contributes the stored object itself.
                        var value = variable != null ? variable.GetValue() : variables[variableName];

                        // Null values are skipped, so such a variable is never declared and
                        // referring to it makes the compile fail.
                        if (value == null)
                            continue;

                        string functionalName = ((IModuleInfo)this).Name + "." + ownerProgramName[1];

                        // check for duplicates
                        if ((ownerProgramName[0] != "local") && replacements.ContainsKey(functionalName))
                            continue;

                        // write variable into generatedText
                        if (text != null && !replacements.ContainsKey(functionalName))
                        {
                            ScriptDataTypes dataType = ScriptUtilities.GetScriptDataType(value);
                            // Boolean maps to "bool", and every other data type uses its lowercase
                            // enum name. If the type is Double, the declaration type is "double".
                            var type = dataType == ScriptDataTypes.Boolean ? "bool" : dataType.ToString().ToLower(CultureInfo.InvariantCulture);

                            if (functionalName.Contains("[]"))
                            {
                                // For a name such as "Evaluator.Values[]", everything from the
                                // first "[" is appended to the type, giving for example
                                // "double[]". The brackets are then removed from the declared
                                // variable name.
                                type += functionalName.Substring(functionalName.IndexOf("["));
                            }

                            if (functionalName.Contains("[]"))
                                generatedText = string.Format("global {0} {1};\n", type, ownerProgramName[1].Replace("[]", "")) + generatedText;
                            else
                                generatedText = string.Format("global {0} {1};\n", type, ownerProgramName[1]) + generatedText;

                        }

                        // Stored under the module-qualified name so that SetDataArea can bind it
                        // to the matching global.
                        replacements[functionalName] = value;
                    }

                    #endregion

                    #endregion
                    // create new evaluation process if objects changed
                    if (text != null || evaluatorProcess == null)
                    {
                        // process compilation errors
                        if (!module.Compile().Result)
                        {
                            // lastErrorMessage and lastCodeError are filled by the base class's
                            // module status handler while Compile runs.
                            if (!string.IsNullOrEmpty(lastErrorMessage))
                                result = lastErrorMessage;
                            else
                                result = CannotEvaluateMessage;

                            if (lastCodeError != null)
                            {
                                // set error position to (token position + position of error in source)
                                int line = lastCodeError.startChar;
                                int col = lastCodeError.charsCount;

                                // Converts the position from the whole generated source to the
                                // user's expression. For example, a 21-character declaration plus
                                // the template's 44-character prefix gives offset 65, so a
                                // reported start of 70 becomes 5.
                                int offset = generatedText.IndexOf(text);
                                if (offset > -1)
                                    line -= offset;

                                errorPosition = new Point(line, col);
                            }
                            else
                            {
                                errorPosition = new Point(0, 0);
                            }
                            return false;
                        }

                        // unset existing process 
                        ReleaseProcess();
                        // create new process
                        var res = ErrorReporter.LoadProject(null, module.XmlDocument, ref evaluatorProcess);

                        // A non-zero code from LoadProject means no usable process, so the fixed
                        // message is reported instead.
                        if (res != 0)
                        {
                            result = CannotEvaluateMessage;
                            return false;
                        }

                        evaluatorProcess.RuntimeMode = WatchKind.NormalRunning;
                        // subscribe to exceptions
                        evaluatorProcess.ExceptionRaised += OnProcessException;

                        // A caller-supplied reporter lends its thread id. The base class's public
                        // entry points always pass null here.
                        if (proc != null)
                            evaluatorProcess.ThreadId = proc.GetThreadId();
                    }

                    // evaluate expression
                    evaluatorProcess.SetDataArea(replacements);

                    // Matches the exported function name from the template, qualified with the
                    // module name, that is "Evaluator.Evaluate".
                    string runMethodName = ((IModuleInfo)this).Name + ".Evaluate";

                    result = evaluatorProcess.Invoke(runMethodName);

                    #region FINALLY: remove dll-file from the disk

                    if (module != null && module.ExeFileName != null)
                    {
                        try
                        {
                            // The compiled file is deleted after each invocation, and any failure
                            // to delete it is ignored.
                            File.Delete(module.ExeFileName);
                        }
                        catch
                        {
                        }

                    }

                    #endregion

                    // A null result together with a recorded exception is reported as the
                    // formatted exception message and a false return.
                    if (result == null && !string.IsNullOrEmpty(lastException))
                    {
                        result = string.Format(ExceptionMessageFormat, lastException);
                        return false;
                    }

                    // Only a Double counts as a value. Anything else, such as a bool, is discarded
                    // and the call returns false.
                    if (!(result is Double))
                        result = null;

                    return result != null;
                }
                catch (Exception)
                {
                    // Any exception thrown during preparation, compilation or invocation ends the
                    // call with a null result.
                    result = null;
                    return false;
                }
            }
        }
        #endregion

        public override ProgramLanguage ModuleLanguage
        {
            get { return ProgramLanguage.OLDLanguage; }
        }

        public override ProjectType ModuleType
        {
            get { return ProjectType.Package; }
        }
    }
}
