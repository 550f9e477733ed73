/*
 * Shows a short-lived WPF notice window with a message and an image centered over a WinForms
 * control. The window is built at run time from a XAML string whose storyboard fades it in and
 * back out. Only the latest window is kept in a static field, and each Show closes the previous
 * one before building the next. The window closes when its fade-out animation ends or on any mouse
 * press, and any failure while building it is caught without showing anything.
 */
using System.Windows.Media.Imaging;
using System.Windows;
using App.Runtime;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Markup;
using System.Xml;
using System.IO;
using System.Drawing;
using System;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace AdvancedControls
{
    public class WpfNotifier
        {
            /// <summary>
            /// The window currently or most recently shown; both close handlers act on whatever
            /// this refers to when they run.
            /// </summary>
            private static Window window;

            public static void Show(string text, Image im, System.Windows.Forms.Control parent)
            {
                try
                {
                    // Logical width and height of the notice, used for centering and scaled for
                    // DPI inside the XAML.
                    int num = (198);
                    int num2 = (115);
                    System.Drawing.Point point = default(System.Drawing.Point);
                    if (parent != null)
                    {
                        // parent.Location is relative to its container, so it is converted to
                        // screen coordinates through that container; a control with no container
                        // keeps its Location, and with no parent at all the notice goes to (0,0).
                        System.Drawing.Point location = parent.Location;
                        if (parent.Parent != null)
                        {
                            location = parent.Parent.PointToScreen(location);
                        }
                        // Centers the notice on the control; for example, a 400 by 300 control at
                        // screen (100,200) gives (100 + 200 - 99, 200 + 150 - 57) = (201,293).
                        point = new System.Drawing.Point((location.X + parent.Width / 2 - num / 2), (location.Y + parent.Height / 2 - num2 / 2));
                    }
                    // Unhooks and closes the previous window so only one notice is on screen.
                    if (window != null)
                    {
                        window.MouseDown -= OnWindowMouseDown;
                        window.Close();
                    }
                    // Converts the GDI+ image to a WPF bitmap through an in-memory PNG; the stream
                    // is rewound first so decoding starts at the PNG header. A null image throws
                    // here, and the catch means no new window appears.
                    BitmapImage bitmapImage = new BitmapImage();
                    bitmapImage.BeginInit();
                    MemoryStream memoryStream = new MemoryStream();
                    im.Save(memoryStream, ImageFormat.Png);
                    memoryStream.Seek(0L, SeekOrigin.Begin);
                    bitmapImage.StreamSource = memoryStream;
                    bitmapImage.EndInit();
                    System.Drawing.Color notifyWindow_BackgroundColor = ThemeManager.Instance.ActiveTheme.Colors.NotifyWindow_BackgroundColor;
                    System.Drawing.Color notifyWindow_ForegroundColor = ThemeManager.Instance.ActiveTheme.Colors.NotifyWindow_ForegroundColor;
                    // Escapes XML special characters so the message can sit in the Content
                    // attribute without breaking the markup.
                    string safeText = System.Security.SecurityElement.Escape(text);
                    // The markup sets position and size in DPI-scaled units, a rounded border in
                    // the theme background color, a label in the theme foreground color and an
                    // empty Image named im. On load its storyboard fades opacity from 0 to 0.9
                    // over 0.5 s, then from 1.2 s fades back to 0 over 0.5 s.
                    window = (XamlReader.Load(XmlReader.Create(new StringReader("<Window         xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\"        xmlns:x=\"http://schemas.microsoft.com/winfx/2006/xaml\"        Title=\"Window1\" WindowStyle=\"None\"  AllowsTransparency=\"True\"  ResizeMode=\"NoResize\"  ShowInTaskbar=\"False\"  Background=\"Transparent\" Left=\"" + ThemeManager.ScaleForDpi(point.X).ToString() + "\" Top=\"" + ThemeManager.ScaleForDpi(point.Y).ToString() + "\" Width=\"" + ThemeManager.ScaleForDpi(num).ToString() + "\" Height=\"" + ThemeManager.ScaleForDpi(num2).ToString() + "\" > <Border CornerRadius=\"10,10,10,10\" HorizontalAlignment=\"Center\" VerticalAlignment=\"Center\" > <Border.Background> <SolidColorBrush> <SolidColorBrush.Color> <Color A=\"" + 255 + "\" R=\"" + notifyWindow_BackgroundColor.R.ToString() + "\" G=\"" + notifyWindow_BackgroundColor.G.ToString() + "\" B=\"" + notifyWindow_BackgroundColor.B.ToString() + "\" /> </SolidColorBrush.Color> </SolidColorBrush> </Border.Background> <Grid HorizontalAlignment=\"Left\"> <Label Name=\"labContent\" Content=\"" + safeText + "\" HorizontalContentAlignment=\"Center\" HorizontalAlignment=\"Center\"  VerticalAlignment=\"Top\" Margin=\"0," + ThemeManager.ScaleForDpi(60).ToString() + ",0," + ThemeManager.ScaleForDpi(10).ToString() + "\" Width=\"" + ThemeManager.ScaleForDpi(226).ToString() + "\" FontSize=\"" + ThemeManager.ScaleForDpi(14).ToString() + "\"> <Label.Foreground> <SolidColorBrush> <SolidColorBrush.Color> <Color A=\"" + 255 + "\" R=\"" + notifyWindow_ForegroundColor.R.ToString() + "\" G=\"" + notifyWindow_ForegroundColor.G.ToString() + "\" B=\"" + notifyWindow_ForegroundColor.B.ToString() + "\" /> </SolidColorBrush.Color> </SolidColorBrush> </Label.Foreground> </Label> <Image Name=\"im\" Stretch=\"None\"  Source=\"\" RenderTransformOrigin=\"0.547,0.49\" Opacity=\"1\" Margin=\"0,0,0,25\" /> </Grid> </Border> <Window.Triggers> <EventTrigger RoutedEvent=\"Window.Loaded\"> <BeginStoryboard Name=\"Ali\"> <Storyboard> <DoubleAnimation Name=\"anim\" Duration=\"00:00:00.5\" Storyboard.TargetProperty=\"Opacity\" From=\"0\" To=\"0.9\"  /> <DoubleAnimation Name=\"anim1\" BeginTime=\"00:00:01.2\" Duration=\"00:00:0.5\" Storyboard.TargetProperty=\"Opacity\" From=\"0.9\" To=\"0\"  /> </Storyboard> </BeginStoryboard> </EventTrigger> <EventTrigger RoutedEvent=\"Window.Unloaded\">             <StopStoryboard  BeginStoryboardName=\"Ali\"/>        </EventTrigger> </Window.Triggers> </Window>"))) as Window);
                    // Keeps focus where it was when the notice appears.
                    window.ShowActivated = false;
                    window.MouseDown += OnWindowMouseDown;
                    ((window.FindName("im") as System.Windows.Controls.Image)).Source = bitmapImage;
                    ((window.FindName("anim1") as DoubleAnimation)).Completed += OnFadeOutCompleted;
                    window.Show();
                }
                catch
                {
                }
            }

            /// <summary>
            /// Closes the current notice on any mouse button press.
            /// </summary>
            public static void OnWindowMouseDown(object sender, MouseButtonEventArgs e)
            {
                if (window != null)
                {
                    window.Close();
                }
            }

            /// <summary>
            /// Runs when the fade-out named anim1 finishes, about 1.7 s after loading, and closes
            /// the window, which is no longer visible by then.
            /// </summary>
            private static void OnFadeOutCompleted(object sender, EventArgs e)
            {
                if (window != null)
                {
                    window.Close();
                }
            }
        }
}
