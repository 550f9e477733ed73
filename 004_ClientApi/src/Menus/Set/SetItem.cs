using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using ClientApi.api.ResponseModel;
using ClientApi.Parameters;
using Model;

namespace Menus.Set
{
    /// <summary>
    /// calendar/set/date: puts a date and time into a date control found by its GUID (controlGUID, else GUID): a
    /// DateTimePicker's Value, or the date property (Value, SelectedDate, Date) of the program's own date controls,
    /// on the control's thread.
    /// </summary>
    internal class SetItem : Command
    {
        private static readonly string[] DateProperties = { "Value", "SelectedDate", "Date", "DateTime" };

        public override string Description => "Allow set the date of a calendar control (Parameters: {\"controlGUID\":\"value\", \"dateTime\":\"yyyy-MM-ddTHH:mm:ss\"})";

        public override List<string> Aliases => new List<string>() { "date" };

        public override ApiResponse Execute(string request)
        {
            Core.CalendarRequest parameters = JsonHelper.Deserialize<Core.CalendarRequest>(request);
            string guid = parameters == null ? null : (parameters.ControlGuid ?? parameters.Guid);
            if (string.IsNullOrEmpty(guid) || !parameters.DateTime.HasValue)
                return ApiResponse.UseCorrectParameters;
            Control control = App.PanelGroups.WindowFinder.FindPanel(guid, true) as Control;
            if (control == null)
                return ApiResponse.CreateErrorResponse("Control not found");
            DateTime value = parameters.DateTime.Value;
            string result = null;
            JsonHelper.tm(control, delegate
            {
                if (control is DateTimePicker picker)
                {
                    picker.Value = value;
                    return;
                }
                foreach (string name in DateProperties)
                {
                    PropertyInfo property = control.GetType().GetProperty(name, BindingFlags.Public | BindingFlags.Instance);
                    if (property != null && property.CanWrite && (property.PropertyType == typeof(DateTime) || property.PropertyType == typeof(DateTime?)))
                    {
                        property.SetValue(control, value);
                        return;
                    }
                }
                result = "The control takes no date";
            });
            return result == null ? ApiResponse.CreateSuccessResponce(new SingleValue<bool>(true)) : ApiResponse.CreateErrorResponse(result);
        }
    }
}
