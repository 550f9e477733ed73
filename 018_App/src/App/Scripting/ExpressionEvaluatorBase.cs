/*
 * Holds the state and plumbing shared by expression evaluators: the script module that compiles
 * the generated text, the runtime process that runs it, and the last compile and runtime errors.
 * The public entry points all forward to the abstract Evaluate, differing only in the text and
 * variables they pass. The class acts as the module's editor document, with GetText returning
 * generatedText, and as its module info, reporting fixed metadata under the name "Evaluator".
 * Module status events store the latest compile result and message, and process exception events
 * store the latest exception text. Dispose releases the module before the process.
 */
using System;
using System.Collections;
using System.Drawing;

using ProjectModel;
using ScriptHosting;

namespace App.Scripting
{
    using Runtime = global::Runtime;
    public abstract class ExpressionEvaluatorBase : IEditorDocument, IModuleInfo, IDisposable
    {
        /// <summary>
        /// A null text asks the implementation to reuse the previously generated text and only
        /// apply new variable values. A false return means result holds an error message or null
        /// rather than a value.
        /// </summary>
        public abstract bool Evaluate( string text, Hashtable variables, ErrorReporter proc, out Object result );

        #region Support members
        /// <summary>
        /// Set once by AttachModule and cleared by Dispose.
        /// </summary>
        protected ScriptModule2 module;
        /// <summary>
        /// Created on demand by the derived Evaluate and released through ReleaseProcess.
        /// </summary>
        protected ErrorReporter evaluatorProcess;

        protected const string CannotEvaluateMessage = "Cannot evaluate this expression";
        protected const string ExceptionMessageFormat = "The expression threw an exception \"{0}\"";

        /// <summary>
        /// Свойство выражения, указывающее, резкльтат вычисления выражения.
        /// </summary>
        protected string lastException;
        /// <summary>
        /// Свойство выражения, указывающее, результат компиляции выражения.
        /// </summary>
        protected string lastErrorMessage;
        /// <summary>
        /// Результат последней компиляции выражения.
        /// </summary>
        protected CompilerResult lastCodeError;
        /// <summary>
        /// Точка, указывающая на местоположение ошибки в выражении.
        /// </summary>
        protected Point errorPosition;
        /// <summary>
        /// Тестируемое выражение.
        /// </summary>
        protected string generatedText;

        /// <summary>
        /// Detaches the platform executor from a ScriptHost-backed process, removes the exception
        /// subscription and disposes the process. Setting the field to null makes the next Evaluate
        /// load a fresh one.
        /// </summary>
        protected void ReleaseProcess()
        {
            if (evaluatorProcess != null)
            {
                // Casting through object lets the as-conversion compile even when no static
                // conversion between the two types exists; a non-ScriptHost gives null.
                ScriptHost scriptHost = (object)evaluatorProcess as ScriptHost;
                if (scriptHost != null)
                    ((IPlatformHost)scriptHost.IScript).PlatformExecutior = null;

                evaluatorProcess.ExceptionRaised -= OnProcessException;

                evaluatorProcess.Dispose();
                evaluatorProcess = null;
            }
        }
        /// <summary>
        /// Disables the module's notifications, makes this object its text source, and subscribes
        /// the file check and status handlers that feed lastCodeError and lastErrorMessage.
        /// </summary>
        protected void AttachModule( Solution solution, ScriptModule2 module )
        {
            this.module                       = module;
            this.module.TextSource            = this;
            this.module.NotificationsEnabled  = false;

            module.FileCheckRequested   +=new FileNameValidator(OnFileCheckRequested);
            module.ModuleStatusChanged  += new ItemEventHandler(OnModuleStatusChanged);
        }

        private bool OnFileCheckRequested( string fileName )
        {
            // Every file name passes the module's check.
            return true;
        }

        #endregion
        #region IApplicationModuleStructure Members
        public bool EvaluateText( string text, out Object result )
        {
            // Evaluates text with no variables, so the generated source contains only the
            // function.
            return EvaluateWithVariables( text, new Hashtable(), out result );
        }

        /// <summary>
        /// Use this method to evaluate expression
        /// </summary>
        /// <param name="text"></param>
        /// <param name="variables"></param>
        /// <returns></returns>
        public bool EvaluateWithVariables( string text, Hashtable variables, out Object result )
        {
            return Evaluate( text, variables, null, out result );
        }

        public bool EvaluateVariables(Hashtable variables, out Object result)
        {
            // Reuses the last generated expression and supplies new values. Without an earlier
            // text or process, compilation runs on the stored generatedText.
            return Evaluate(null, variables, null, out result);
        }
        #endregion

        #region Interceptors
        protected void OnProcessException(ErrorReporter sender, CodeLocation breakPoint, string excMessage, out bool stop)
        {
            // Stopping the process on its first exception makes Invoke return, so the derived
            // class can report lastException.
            stop = true;
            lastException = excMessage;
        }

        /// <summary>
        /// Meaningful after a failed compile: X holds the start position relative to the
        /// expression, and (0,0) is used when no compile result was received.
        /// </summary>
        public Point ErrorPosition
        {
            get { return errorPosition; }
        }

        /// <summary>
        /// Делегат, перехватывающий входящие сообщения об ошибках, возникающих при компиляции или работе модуля.
        /// Сохраняет сообщения об ошибках и их положения в переменные.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="cea"></param>
        private void OnModuleStatusChanged( ScriptModule2 sender, CompilerResult cea )
        {
            // Every status event replaces lastCodeError, but the message changes only for
            // unacceptable results, so a successful compile leaves the previous message in place.
            lastCodeError  = cea;
            
            if (!cea.IsAcceptable)
                lastErrorMessage = cea.message;
        }
        #endregion

        public Runtime.Script.PanelType PanelType
        {
            get { return Runtime.Script.PanelType.NotSpecified; }
        }

        public string AllItemsDescription
        {
            get { return null; }
        }

        #region IEditorDocument Members

        bool IEditorDocument.IsChanged
        {
            get { return true; }
        }

        string IEditorDocument.GetText()
        {
            // The module compiles this text: the template-wrapped expression with its global
            // declarations.
            return generatedText;
        }

        void IEditorDocument.SetChanged(bool changed)
        {

        }

        bool IEditorDocument.IsBreakPointed(int line)
        {
            return false;
        }

        bool IEditorDocument.ContainsLine(int line)
        {
            return true;
        }

        #endregion

        #region IModuleInfo Members

        string IModuleInfo.Name
        {
            // Also used by the derived evaluator to qualify variable names and the method it
            // invokes.
            get { return "Evaluator"; }
        }

        string IModuleInfo.FileName
        {
            get { return ""; }
        }

        /// <summary>
        /// Virtual defaults; the derived evaluator overrides the language and type.
        /// </summary>
        public virtual Runtime.Shared.ProgramLanguage ModuleLanguage
        {
            get { return Runtime.Shared.ProgramLanguage.CSharp; }
        }

        public virtual Runtime.Shared.ProjectType ModuleType
        {
            get { return Runtime.Shared.ProjectType.Strategy; }
        }

        string IModuleInfo.ModuleTypeName
        {
            get { return "Strategy"; }
        }

        string IModuleInfo.Comments
        {
            get { return ""; }
        }

        string IModuleInfo.Version
        {
            get { return "1.0"; }
        }

        string IModuleInfo.Author
        {
            get { return ""; }
        }

        string IModuleInfo.Company
        {
            get { return ""; }
        }

        string IModuleInfo.Copyright
        {
            get { return ""; }
        }

        DateTime IModuleInfo.DateOfCreation
        {
            // Returns the current UTC time on every read, not a fixed value.
            get { return DateTime.UtcNow; }
        }

        DateTime IModuleInfo.ExpirationDate
        {
            get { return DateTime.MaxValue; }
        }

        string IModuleInfo.Password
        {
            get { return ""; }
        }

        Runtime.Shared.ProgramLanguage IModuleInfo.ExanLanguage
        {
            get { return ModuleLanguage; }
            // Assignments are ignored; the getter always follows ModuleLanguage.
            set { }
        }

        public Runtime.Script.CustomColumnType CustomColumnType
        {
            get { return Runtime.Script.CustomColumnType.None; }
        }

        public Runtime.Script.CustomSortType CustomSortType
        {
            get { return Runtime.Script.CustomSortType.Double; }
        }

        #endregion

        /// <summary>
        /// The module is disposed first, then the process. A new delegate for the same handler
        /// removes the earlier FileCheckRequested subscription because delegates compare by target
        /// and method.
        /// </summary>
        public void Dispose()
        {
            if (module != null)
            {
                module.FileCheckRequested -= new FileNameValidator(OnFileCheckRequested);
                module.Dispose();
                module = null;
            }

            ReleaseProcess();
        }

        protected ExpressionEvaluatorBase()
        {
        }
    }
}
