using System.Collections.Generic;
using System.Windows.Forms;
using ClientApi.api.ResponseModel;
using ClientApi.executors.panels;
using ClientApi.Parameters;
using Model;

namespace App.Accessors
{
    /// <summary>
    /// mainwindow/get/state: the main window's state (Maximize, Minimize or Restore: a MainWindowState name).
    /// </summary>
    internal class GetHandler : Command
    {
        public override string Description => "Allow get the main window's state (Maximize, Minimize, Restore)";

        public override List<string> Aliases => new List<string>() { "state" };

        public override ApiResponse Execute(string request)
        {
            Form window = Windows.MainWindowFinder.GetMainWindow();
            if (window == null)
                return ApiResponse.CreateErrorResponse("Main window not found");
            MainWindowState state = MainWindowState.Restore;
            JsonHelper.tm(window, delegate
            {
                if (window.WindowState == FormWindowState.Maximized)
                    state = MainWindowState.Maximize;
                else if (window.WindowState == FormWindowState.Minimized)
                    state = MainWindowState.Minimize;
            });
            return ApiResponse.CreateSuccessResponce(new SingleValue<string>(state.ToString()));
        }
    }
}
