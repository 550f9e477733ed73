/*
 * Passes a text request to a fixed list of command handlers through one lazily created instance,
 * and turns any exception into an error response. ProcessRequest hands the request and the handler
 * list to Command.Execute.
 */
using System.Collections.Generic;
using ClientApi.api.ResponseModel;
using App.Commands;
using Model;

namespace Dispatch
{
    internal class RequestDispatcher
    {
        private RequestDispatcher() { }
        private static RequestDispatcher instance;

        public static RequestDispatcher Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new RequestDispatcher();
                }
                return instance;
            }
        }

        /// <summary>
        /// Returns the same list object, so a caller that adds to it changes what ProcessRequest
        /// dispatches to.
        /// </summary>
        public List<Command> Handlers => handlers;

        private List<Command> handlers = new List<Command>()
        { 
            new HelpCommand(),
            new RootCommand()
        };

        public ApiResponse ProcessRequest(string request)
        {
            try
            {
                return Command.Execute(handlers, request);
            }
            catch (System.Exception e)
            {
                // Adds the exception message and stack trace to the error text, and uses "No
                // Trace" when the stack trace is null.
                return ApiResponse.CreateErrorResponse("An error occurred during execution. Contact your developers team. Error:" + e.Message + " Stack Trace:" + (e.StackTrace != null ? e.StackTrace : "No Trace"));
            }
        }      
    }
}
