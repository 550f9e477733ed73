using System.Reflection;

namespace ClientApi.api.ResponseModel
{
    /// <summary>
    /// The answer to one request: whether it succeeded, a message, and the data it asked for. The
    /// transport sends it to the client as JSON.
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    internal class ApiResponse
    {
        public bool Success { get; set; }

        public string Message { get; set; }

        public object Data { get; set; }

        public static ApiResponse UseCorrectParameters => CreateErrorResponse("Use correct parameters");

        public static ApiResponse PanelNotFound => CreateErrorResponse("Panel not found");

        public static ApiResponse AnalyseToolNotFound => CreateErrorResponse("Analyse tool not found");

        public static ApiResponse IndicatorNotFound => CreateErrorResponse("Indicator not found");

        public static ApiResponse CreateSuccessResponce(object data, string message = null)
        {
            return new ApiResponse { Success = true, Data = data, Message = message };
        }

        public static ApiResponse CreateErrorResponse(string message)
        {
            return new ApiResponse { Success = false, Message = message };
        }
    }
}
