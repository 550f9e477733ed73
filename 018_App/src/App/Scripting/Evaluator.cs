/*
 * Evaluates a user's expression as C# by filling a fixed class template with the expression and
 * with declarations for the supplied variable values. The filled template is compiled through the
 * attached script module, the built program is loaded into a debug process, and its Evaluate
 * method is invoked. Variables arrive as "scope.name" keys: local ones become statements inside
 * Evaluate and the rest become class members. A compile failure is reported with a position
 * measured from the start of the expression. Each call holds a lock, because the generated text,
 * module and evaluator process are reused across calls.
 */
using System;
using System.Collections;
using System.Drawing;
using Runtime.Script;
using Runtime.Shared;
using Runtime.Shared.Interfaces;
using Bytecode;
using ProjectModel;
using ScriptHosting;


namespace App.Scripting
{
    using Runtime = global::Runtime;
    using ArrayVariable = cr.ArrayVariable;
    #region Evaluator
    /// <summary>
    /// The Evaluator class creates a dynamically compiled expression within the
    /// current compilation environment having access to all documents, modules
    /// and variables.
    /// </summary>
    public class CSharpExpressionEvaluator : ExpressionEvaluatorBase
    {
        /// <summary>
        /// {0} is the expression, {1} the member declarations and {2} the local declarations. Each
        /// is filled by a plain string Replace, not by string.Format, so the class's own braces
        /// need no escaping.
        /// </summary>
        private const string ModuleTemplate = @"using System;using ScriptRuntime.Script;namespace Evaluator{ public class Evaluator : NETStrategy { public Evaluator():base() {} {1} public object Evaluate() {{2}return {0};}}}";
        private readonly object syncStub = new object();
        public CSharpExpressionEvaluator(Solution solution)
        {
            AttachModule(solution, new ScriptModule(this, solution));
        }

        
        /// <summary>
        /// On success, result holds the value returned by the compiled Evaluate. On failure it
        /// holds a message, or null for an empty expression or an unexpected exception.
        /// </summary>
        public override bool Evaluate(string text, Hashtable variables, ErrorReporter proc, out object result)
        {
            lock (syncStub)
            {
                // An empty expression fails at once with a null result.
                if (string.IsNullOrEmpty(text))
                {
                    result = null;
                    return false;
                }

                try
                {
                    // The expression is placed first, and the declarations are filled in after the
                    // loop.
                    generatedText = ModuleTemplate.Replace("{0}", text);

                    string localVariables = "";
                    string globalVariables = "";

                    foreach (string identifierName in variables.Keys)
                    {
                        // The key splits at its last dot, so "module.x" gives scope "module" and
                        // name "x". Keys without a dot are ignored.
                        int lastDotIndex = identifierName.LastIndexOf('.');
                        if (lastDotIndex < 0) continue;

                        string[] identifierNameParts = new string[] { identifierName.Substring(0, lastDotIndex), identifierName.Substring(lastDotIndex + 1) };
                        ArrayVariable iv = variables[identifierName] as ArrayVariable;
                        object identifierValue = iv == null ? variables[identifierName] : iv.GetValue();
                        // A null value has no runtime type to declare, so it is left out.
                        if (identifierValue == null) continue;
                        
                        //Определяем тип переменной
                        Type tp = identifierValue.GetType();
                        //и что в конце увидит алгоритм
                        string toAdd = identifierNameParts[1];
                        //переменная передается как массив
                        string varValue = null;
                        //определение типа переменной-массива
                        IArray idArray = identifierValue as IArray;
                        if (idArray != null)
                        {
                            // An array of rank n needs n-1 commas, so a two-dimensional array
                            // yields "new object[,]". The array's text follows as the initializer.
                            string commas = new string(',', idArray.GetCount().Length-1);
                            //в скобках передается количество запятых на единицу
                            //меньше количества размерностей массива
                            varValue = " GetArray(new System.Collections.ArrayList( new object[" + commas + "] " + idArray.ToString() + "))";
                            tp = typeof(IArray);
                        }
                        else if (tp == typeof(float))
                        {
                            // The invariant culture keeps '.' as the decimal separator and the f
                            // suffix keeps it a float literal, so 1.5f is written as "1.5f".
                            varValue = ((float)identifierValue).ToString(System.Globalization.CultureInfo.InvariantCulture) + "f";
                        }
                        else
                        {
                            // Reference types other than collections and IArrayReferenced are
                            // skipped, so a string variable is not declared.
                            if (!identifierValue.GetType().IsSubclassOf(typeof(ValueType)) && !(identifierValue is ArrayList) && !(identifierValue is ICollection) && !(identifierValue is IArrayReferenced))
                            {
                                continue;
                            }
                            else
                            {
                                varValue = ScriptUtilities.FormatValue(identifierValue);
                            }
                        }

                        // A Type formats as its full name, so this writes declarations such as
                        // "System.Int32 x = 5;".
                        string str = string.Format("{0} {1} = {2};\n", tp, toAdd, varValue);
                        // Local variables become statements in Evaluate's body, and any other
                        // scope becomes a class-level member.
                        if (identifierNameParts[0] == "local")
                            localVariables += str;
                        else globalVariables += str;
                    }

                    generatedText = generatedText.Replace("{1}", globalVariables).Replace("{2}", localVariables);

                    //Компилируем функцию
                    // The compile runs off the caller's context: the watch asks from the UI thread,
                    // where waiting on the compile's continuations would block them.
                    if (!System.Threading.Tasks.Task.Run(() => module.Compile()).Result)
                    {
                        // The last compiler message is preferred, and a generic text is used when
                        // it is empty.
                        if (!string.IsNullOrEmpty(lastErrorMessage))
                        {
                            result = lastErrorMessage;
                        }
                        else {result = "Cannot evaluate this expression";}
                        if (lastCodeError != null)
                        {
                            int x = lastCodeError.startChar;
                            int y = lastCodeError.charsCount;
                            // The index of the expression in the generated text is subtracted, so
                            // the reported start counts from the user's text. If the expression is
                            // at 200 and the error at 204, x is 4.
                            int psevdo_length = generatedText.IndexOf(text);
                            if (psevdo_length > -1)
                                x -= psevdo_length;
                            errorPosition = new Point(x, y);
                        }
                        else {errorPosition = new Point(0, 0);}
                        return false;
                    }

                    //Все дальнейшие действия будут полностью идентичны LoadModule...  скопируем этот код
                    ReleaseProcess();
                    // The built program is loaded into evaluatorProcess, replacing the released
                    // one.
                    if (ErrorReporter.LoadProject(module.ExeFileName, module.TestModule, ref evaluatorProcess) != ConnectionMode.Success)
                    {
                        result = "Cannot evaluate this expression";
                        return false;
                    }

                    evaluatorProcess.RuntimeMode = WatchKind.Debug;
                    // The exception handler is attached before Invoke so that a throw during
                    // evaluation is recorded.
                    evaluatorProcess.ExceptionRaised += new ExceptionBreakHandler(OnProcessException);

                    //If the Solution is launched then we should add SolutionPlatformExecutor to be able to use modules
                    if (proc != null)
                    {
                        // A running solution's platform executor is handed to the evaluator
                        // process so the expression can call into its modules.
                        object exe = ((IPlatformHost)((ScriptHost)proc).IScript).PlatformExecutior;
                        if (exe != null)
                        {
                            ((IPlatformHost)((ScriptHost)evaluatorProcess).IScript).PlatformExecutior = exe;
                        }
                    }

                    result = evaluatorProcess.Invoke("Evaluate");

                    //Delete the previous DLL
                    if (module != null && module.ExeFileName != null)
                    {
                        try
                        {
                            // The built file is removed once the call returns, and a failed delete
                            // is ignored.
                            System.IO.File.Delete(module.ExeFileName);
                        }
                        catch {}
                    }

                    // A null result with a recorded exception text becomes an explanatory message,
                    // and the method returns false.
                    if (result == null && !string.IsNullOrEmpty(lastException))
                    {
                        result = string.Format("The expression threw an exception \"{0}\"", lastException);
                        return false;
                    }
                    else
                    {
                        // Success means Invoke returned a value other than null.
                        return (result != null);
                    }
                }
                catch (Exception e)
                {
                    // Any exception in the steps above gives a null result and false.
                    result = null;
                    return false;
                }
            }
        }

        /// <summary>
        /// Selects the C# compiler for the attached module.
        /// </summary>
        public override ProgramLanguage ModuleLanguage { get { return ProgramLanguage.CSharp; } }

    }
    #endregion Evaluator

}
