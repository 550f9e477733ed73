/*
 * Builds the help text by walking every handler registered with RequestDispatcher and its
 * sub-command tree, then joining one line per leaf path in the form "path (description)".
 */
using System;
using System.Collections.Generic;
using ClientApi.api.ResponseModel;

namespace App.Commands
{
    internal class HelpCommand : global::Model.Command
    {
        public override System.Collections.Generic.List<string> Aliases => new List<string>() { "help", "?" };

        public override global::ClientApi.api.ResponseModel.ApiResponse Execute(string request)
        {
            List<HelpEntry> keys = new List<HelpEntry>();
            foreach (global::Model.Command executor in global::Dispatch.RequestDispatcher.Instance.Handlers)
            {
                GetCommandsKeys(keys, executor, "");
            }
            string result = "";
            foreach (var key in keys)
            {
                result += key.Path + " (" + key.Description + ")" + Environment.NewLine;
            }
            return ApiResponse.CreateSuccessResponce(result);
        }

        /// <summary>
        /// Recursively collects leaf paths. A command with null SubCommands adds one entry per
        /// alias, while a parent adds each of its non-empty aliases as a path segment for each
        /// child. For parent alias chart with child aliases open and o, the entries are /chart/open
        /// and /chart/o. Parents never get entries of their own, and an empty SubCommands list adds
        /// nothing.
        /// </summary>
        private void GetCommandsKeys(List<HelpEntry> list, global::Model.Command executor, string fullKey)
        {
            if (executor.SubCommands == null)
            {
                foreach (var key in executor.Aliases)
                {
                    list.Add(new HelpEntry() { Path = fullKey + "/" + key, Description = executor.Description });
                }
                return;
            }
            foreach (var childExecutor in executor.SubCommands)
            {
                foreach (var key in executor.Aliases)
                {
                    GetCommandsKeys(list, childExecutor, fullKey + (key == string.Empty ? key : "/" + key));
                }
            }
        }

        public override string Description => "Show all Commands";
    }

    internal class HelpEntry
    {
        public string Path;

        public string Description;
    }
}
