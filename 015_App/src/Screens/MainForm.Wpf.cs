using System.Collections;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using com.TalnoNor.Trading.controls.element.OnBoarding;

namespace Screens
{
    public partial class MainForm
    {
        // The main window's statements that name its WPF screens (the on-boarding window, the internal browser), each in a
        // method of its own: a runtime without WPF fails a whole method at its start when the method names a WPF type, so
        // only these calls are affected there, not the window's OnShown, settings callBack or URL opener around them.

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void ShowOnBoardingIfNeeded()
        {
            if (!OnBoardingWindow.IsShown && !FeatureToggles.IsOnBoardingDisabled())
                OnBoardingWindow.ShowWindow();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void SetOnBoardingProperties(ArrayList properties)
        {
            OnBoardingWindow.Properties = properties;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static Task ShowBrowserWindowAsync(string url, string caption)
        {
            return BrowserScreenWPF.ShowBrowserAsync(url, caption);
        }
    }
}
