using System;
using Newtonsoft.Json;

namespace ClientApi.Parameters
{
    /// <summary>
    /// Helpers of the commands: the parameters of a request, work on the thread of a control, the
    /// log.
    /// </summary>
    internal static class JsonHelper
    {
        /// <summary>
        /// The parameters of a request as T. A command gets its arguments as they follow its name,
        /// "({...})": the brackets are dropped and the rest read as JSON. No arguments, or arguments
        /// that are not JSON of T, give null.
        /// </summary>
        internal static T Deserialize<T>(string request) where T : class
        {
            if (string.IsNullOrEmpty(request))
                return null;
            string json = request.Trim();
            if (json.StartsWith("(") && json.EndsWith(")"))
                json = json.Substring(1, json.Length - 2);
            if (json.Length == 0)
                return null;
            try
            {
                return JsonConvert.DeserializeObject<T>(json);
            }
            catch (Exception ex)
            {
                tp("Error::Deserialize::" + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Runs the action on the thread that owns the control and returns when it has run.
        /// </summary>
        internal static void tm(System.Windows.Forms.Control control, Action action)
        {
            if (control.InvokeRequired)
                control.Invoke(action);
            else
                action();
        }

        /// <summary>
        /// Writes the text to the program's log.
        /// </summary>
        internal static void tp(string text)
        {
            com.TalnoNor.Trading.util.Utils.Log(text);
        }
    }
}
