using ClientApi.api.ResponseModel;
using System.Collections.Generic;

namespace Model
{
    /// <summary>
    /// Base class for all API commands
    /// </summary>
    internal abstract class Command
    {
        /// <summary>
        /// Что должен написать клиент в запросе для вызова данного action
        /// </summary>
        public abstract List<string> Aliases { get; }
    
        /// <summary>
        /// Описание функционала данного executora
        /// </summary>
        public virtual string Description { get { return "NO DESCRIPTION"; } }

        /// <summary>
        /// Вложенные команды
        /// </summary>
        public virtual List<Command> SubCommands { get { return null; } }

        /// <summary>
        /// Выполнение команды
        /// </summary>
        /// <param name="request">Строка запроса</param>
        public virtual ApiResponse Execute(string request)
        {
            // Если нет вложенных команд - значит надо переопределить метод
            if (SubCommands != null)
            {
                // Strips this command's alias off by delegating the remaining arguments to the
                // child list.
                return Execute(SubCommands, request);
            }

            return ApiResponse.CreateErrorResponse("Command no defined! Need override EXECUTE method");
        }

        /// <summary>
        /// Splits one path segment off the request and hands the rest to the first command whose
        /// alias matches it.
        /// </summary>
        public static ApiResponse Execute(List<Command> executorsList, string request)
        {
            if (string.IsNullOrEmpty(request))
            {
                return ApiResponse.CreateErrorResponse("Error: request can't be EMPTY");
            }

            string currRequest = request;
            string args = "";
            // A single leading slash is dropped so "/get/x" and "get/x" resolve the same way.
            if (request.StartsWith("/"))
            {
                currRequest = request.Remove(0, 1);
            }

            if (currRequest.IndexOf('/') != -1)
            {
                int posParse = currRequest.IndexOf('/');
                int posArg = currRequest.IndexOf('(');
                // A slash counts as a segment break only when it comes before any '('; for
                // "set(a/b)" the slash stays inside the arguments.
                if (posArg == -1 || posParse < posArg)
                {
                    // For "get/item(x)", currRequest becomes "get" and args becomes "/item(x)".
                    args = currRequest.Substring(currRequest.IndexOf('/'));
                    currRequest = currRequest.Remove(currRequest.IndexOf('/'));
                }
            }

            if (string.IsNullOrEmpty(args))
            {
                // With no later segment, a parenthesised tail is taken as arguments: "item(x)"
                // gives "item" and "(x)".
                if (currRequest.IndexOf('(') != -1)
                {
                    args = currRequest.Substring(currRequest.IndexOf('('));
                    currRequest = currRequest.Remove(currRequest.IndexOf('('));
                }
            }

            foreach (Command er in executorsList)
            {
                // Only the segment is lowered, so aliases must be stored in lower case to match.
                if (er.Aliases.Contains(currRequest.ToLower()))
                {
                    // Help is only answered by leaf commands; a group forwards "/help" down its
                    // children instead.
                    if (er.SubCommands == null && args == "/help")
                    {
                        // нет вложенных команд - выводим подсказку
                        return er.ShowHelp();
                    }
                    else
                    {
                        // Передаём аргументы найденному обработчику. Так делал, чтобы избавиться от повтора начала запроса
                        return er.Execute(args);
                    }
                }
                else if (er.Aliases.Contains(string.Empty))
                {
                    // команда с пустым кодом получает весь запрос
                    return er.Execute(request);
                }
            }
            // Reached also when the list is empty or no alias matches.
            return ApiResponse.CreateErrorResponse("Invalid request");
        }

        /// <summary>
        /// Возвращает справку по команде
        /// </summary>
        public virtual ApiResponse ShowHelp()
        {
            return ApiResponse.CreateSuccessResponce("NO HELP INFO", null);
        }
    }
}
