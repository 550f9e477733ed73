/*
 * Evaluates a user's expression as a double, or else as a string. It wraps the expression and
 * declarations for the supplied variable values into a generated function, compiles it through the
 * attached module, loads the built program into a debug process and invokes its Evaluate function.
 * Variables arrive as "scope.name" keys: local ones become statements inside the function and the
 * rest become declarations ahead of it. The function is first compiled as returning double and, on
 * a type mismatch, again as returning string. On a compile failure, ErrorConvert turns the
 * compiler's position into one relative to the expression.
 */
using System;
using System.Collections;
using System.Drawing;
using ScriptCompilerServices.CodeGenerator;
using Runtime.Script;
using Runtime.Shared;
using Bytecode;
using ProjectModel;
using ScriptHosting;

namespace App.Scripting
{
    using Runtime = global::Runtime;
    using ArrayVariable = cr.ArrayVariable;
    public class DoubleExpressionEvaluator : ExpressionEvaluatorBase
    {
        /// <summary>
        /// Lock object for Evaluate, because generatedText, module, evaluatorProcess and the
        /// last-error fields are reused by every call.
        /// </summary>
        private readonly object syncStub = new object();
        public DoubleExpressionEvaluator(Solution solution)
        {
            // The evaluator owns one source document in the solution, and every Evaluate call
            // recompiles it with new generated text.
            AttachModule(solution, new SourceDocument(this, solution));
        }


        /// <param name="variables">
        /// keys = LocalVariableFunctionName.IdentifierName, value = IdentifierValue
        /// LocalVariableFunctionName can be "local" or "module" and identifies the
        /// scope of the variable.
        /// </param>
        public override bool Evaluate(string text, Hashtable variables, ErrorReporter proc, out object result)
        {
            // Only one evaluation at a time may rewrite generatedText and swap evaluatorProcess.
            lock (syncStub)
            {
                // An empty expression fails with a null result before anything is compiled.
                if (string.IsNullOrEmpty(text))
                {
                    result = null;
                    return false;
                }

                try
                {
                    string localVariables = "";
                    string globalVariables = "";
                    //Collect declaration for local variables and global variables
                    foreach (string identifierName in variables.Keys)
                    {
                        // The key splits at its last dot, so "local.x" gives scope "local" and
                        // name "x", while keys without a dot are ignored.
                        int lastDotIndex = identifierName.LastIndexOf('.');
                        if (lastDotIndex < 0) continue;
                        string[] identifierNameParts = new string[] { identifierName.Substring(0, lastDotIndex), identifierName.Substring(lastDotIndex + 1) };
                        if (identifierNameParts[0].Contains(".")) continue; //imported variables are skipped
                        ArrayVariable iv = variables[identifierName] as ArrayVariable;
                        // Array variables are unwrapped to their current value so the declaration
                        // can be typed from it.
                        object identifierValue = iv == null ? variables[identifierName] : iv.GetValue();
                        //We can't compile without knowing type and usualy don't need to edit ехр variable
                        if (identifierValue == null) continue;

                        ScriptDataTypes dataType = ScriptUtilities.GetScriptDataType(identifierValue);
                        // Boolean maps to "bool" and any other type to its lower-cased enum name,
                        // for example Double gives "double". The invariant culture keeps the
                        // lower-casing independent of the user's locale.
                        string variableType = dataType == ScriptDataTypes.Boolean ? "bool" : dataType.ToString().ToLower(System.Globalization.CultureInfo.InvariantCulture);

                        //what string details to add
                        string toAdd = identifierNameParts[1];
                        string varValue = null;
                        //try to detect type of Array
                        IArray idArray = identifierValue as IArray;
                        if (idArray != null) 
                        {
                            // One bracket per dimension is appended to the name, so counts {3, 4}
                            // declare "x[3][4]".
                            int[] a = idArray.GetCount();
                            for (int i = 0; i < a.Length; i++)
                                toAdd += "[" + a[i].ToString() + "]";
                            // All inner braces are removed and one pair is put around the result,
                            // so "{{1,2},{3,4}}" becomes "{1,2,3,4}", a single flat initializer.
                            varValue = "{" + idArray.ToString().Replace("{", "").Replace("}", "") + "}";
                        }
                        else
                            varValue = ScriptUtilities.FormatValue(identifierValue);
                        // Produces one declaration such as "double x = 1.5;" followed by a
                        // newline.
                        string str = string.Format("{0} {1} = {2};\n", variableType, toAdd, varValue); 
                        
                        if (identifierNameParts[0] == "local")
                            localVariables += str;
                        else globalVariables += str;
                    }

                    // The generated source is the global declarations, then "double Evaluate() {",
                    // the local declarations, "return (text);" and "};".
                    generatedText = "" + globalVariables +
            						" double Evaluate()" +
            						" {" +
            						localVariables +
            						" return ("+text+");" +
            						"};";

                    //Compile function
                    bool status = module.Compile().Result;
                    if (!status)
                    {
                        // Only a type mismatch earns a second attempt, with the same text but a
                        // string return type. Other errors are reported at once.
                        if (lastCodeError.errorCode == GeneratorReturnCodes.TypeMismatch)
                        {
                            generatedText = "" + globalVariables +
            						" string Evaluate()" +
            						" {" +
            						localVariables +
            						" return (" + text + ");" +
            						"};";
                            status = module.Compile().Result;
                            if (!status)
                            {
                                return ErrorConvert(text, out result);
                            }
                        }
                        else
                        {
                            return ErrorConvert(text, out result);
                        }
                    }
                    // The process from the previous evaluation is released before a new one is
                    // loaded.
                    ReleaseProcess();

                    //The scenario will be identical to LoadModule:
                    //1. Load MyScript.exe
                    if (ErrorReporter.LoadProject(module.ExeFileName, module.TestModule, ref evaluatorProcess) != ConnectionMode.Success)
                    {
                        result = "Cannot evaluate this expression";
                        return false;
                    }

                    evaluatorProcess.RuntimeMode = WatchKind.Debug;
                    // The exception handler is attached to the fresh process before Invoke runs,
                    // so a throw during evaluation is seen.
                    evaluatorProcess.ExceptionRaised += new ExceptionBreakHandler(OnProcessException);

                    //If the Solution is launched then we should add SolutionPlatformExecutor to be able to use modules
                    if (proc != null)
                    {
                        // When a launched solution's host is given, its platform executor is
                        // passed to the evaluator process so the expression can reach the running
                        // modules.
                        object exe = ((IPlatformHost)((ScriptHost)proc).IScript).PlatformExecutior;
                        if (exe != null)
                        {
                            ((IPlatformHost)((ScriptHost)evaluatorProcess).IScript).PlatformExecutior = exe;
                        }
                    }

                    //2. Invoke("Evaluate", null);
                    result = evaluatorProcess.Invoke("Evaluate");
                    //Delete the previous DLL
                    if (module != null && module.ExeFileName != null)
                    {
                        try
                        {
                            // The built file is removed after the call, and a failed delete is
                            // ignored.
                            System.IO.File.Delete(module.ExeFileName);
                        }
                        catch { }
                    }

                    // A null result together with a recorded exception text is turned into a
                    // message, and the method returns false.
                    if (result == null && !string.IsNullOrEmpty(lastException))
                    {
                        result = string.Format("The expression threw an exception \"{0}\"", lastException);
                        return false;
                    }
                    else
                    {
                        return (result != null);
                    }
                }
                catch (Exception e)
                {
                    // Any exception thrown during the steps above yields a null result and false.
                    result = null;
                    return false;
                }
            }
        }

        /// <summary>
        /// Puts the last compiler message, or a generic text, in result and stores the error as a
        /// Point of (start, length). It always returns false.
        /// </summary>
        private bool ErrorConvert(string text, out object result)
        {
            if (!string.IsNullOrEmpty(lastErrorMessage))
            {
                result = lastErrorMessage;
            }
            else { result = "Cannot evaluate this expression"; }
            
            if (lastCodeError != null)
            {
                int x = lastCodeError.startChar;
                int y = lastCodeError.charsCount;
                // The generated text ends with the expression followed by ");};", so this index is
                // where the expression starts. Subtracting it makes the start relative to the
                // user's text: with the expression at 120 and an error at 123, x becomes 3.
                int psevdo_length = generatedText.LastIndexOf(text + ");};");
                if (psevdo_length > -1)
                    x -= psevdo_length;
                errorPosition = new Point(x, y);
            }
            else {errorPosition = new Point(0, 0);}
            return false;
        }

        public override ProgramLanguage ModuleLanguage { get { return ProgramLanguage.MIKAEL_NOV; } }
    }
}
