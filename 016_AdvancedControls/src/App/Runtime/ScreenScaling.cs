/*
 * Maps positions and sizes laid out for the primary monitor onto another monitor whose scale
 * factor differs. GetScaleFactor reads the monitor's current mode through the native
 * display-settings call and divides its physical pixel width by the width WinForms reports.
 * ScaleBounds and ScaleLocation compare that factor with the primary monitor's and stretch each
 * coordinate by the difference. Nothing is cached, so every scaling call queries both monitors
 * again.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace App.Runtime
{
    /// <summary>Методы для работ с оболочкой Windows</summary>
    public static class ScreenScaling
    {
        /// <summary>
        /// Declared with the default ANSI character set, so the ANSI form of the call is bound and
        /// DevMode's fixed strings are marshalled as 32 single-byte characters.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern bool EnumDisplaySettings(string lpszDeviceName, int iModeNum, ref DevMode lpDevMode);

        /// <summary>Получает коэффициент масштабирования изображения для монитора</summary>
        /// <param name="screen">Монитор</param>
        /// <returns>Коэффициент</returns>
        public static decimal GetScaleFactor(this Screen screen)
        {
            DevMode mode = new DevMode();
            // The native call reads Size to learn how much of the structure it may fill, so Size
            // must be set first; Marshal.SizeOf measures the marshalled layout.
            mode.Size = (short)Marshal.SizeOf(typeof(DevMode));
            // Mode number -1 asks for the settings currently in use rather than an entry of the
            // mode list.
            EnumDisplaySettings(screen.DeviceName, -1, ref mode);
            // Example: a mode 2880 pixels wide on a monitor WinForms reports as 1920 wide gives
            // 1.5; rounding to two places lets nearly equal factors compare equal in the callers'
            // delta test.
            return Math.Round(Decimal.Divide(mode.PelsWidth, screen.Bounds.Width), 2);
        }

        /// <summary>Преобразует значения позиционирования для монитора в соотвествие с коэффициентом масштабирования</summary>
        /// <param name="screen">Монитор для позиционирования</param>
        /// <param name="bounds">Позиционирование для основного монитора</param>
        /// <returns>Позиционирование для конкретного монитора</returns>
        public static Rectangle ScaleBounds(Screen screen, Rectangle bounds)
        {
            if (screen == Screen.PrimaryScreen)
            {
                return bounds;
            }

            var scale = GetScaleFactor(screen);
            var primaryScale = GetScaleFactor(Screen.PrimaryScreen);

            var delta = scale - primaryScale;

            if (delta == 0)
            {
                return bounds;
            }

            var x = (decimal)bounds.X;
            var y = (decimal)bounds.Y;
            var width = (decimal)bounds.Width;
            var height = (decimal)bounds.Height;

            // Each value becomes value × (1 + delta). Example: primary 1.0 and target 1.5 give
            // delta 0.5, so X 100 and width 200 become 150 and 300; the int cast drops fractions
            // toward zero.
            var lx = (int)(x + x * delta);
            var ly = (int)(y + y * delta);
            var lw = (int)(width + width * delta);
            var lh = (int)(height + height * delta);

            return new Rectangle(lx, ly, lw, lh);
        }

        /// <summary>Преобразует координаты позиционирования для монитора в соотвествие с коэффициентом масштабирования</summary>
        /// <param name="screen">Монитор для позиционирования</param>
        /// <param name="location">Позиция для основного монитора</param>
        /// <returns>Позиция для конкретного монитора</returns>
        public static Point ScaleLocation(Screen screen, Point location)
        {
            if (screen == Screen.PrimaryScreen)
            {
                return location;
            }

            var scale = GetScaleFactor(screen);
            var primaryScale = GetScaleFactor(Screen.PrimaryScreen);

            var delta = scale - primaryScale;

            if (delta == 0)
            {
                return location;
            }

            var x = (decimal)location.X;
            var y = (decimal)location.Y;

            // Same arithmetic as ScaleBounds: primary 1.25 and target 1.0 give delta -0.25, so
            // (400, 200) becomes (300, 150).
            var lx = (int)(x + x * delta);
            var ly = (int)(y + y * delta);

            return new Point(lx, ly);
        }

        /// <summary>
        /// Structure containing information about the Screen device.
        /// </summary>
        public struct DevMode
        {

#pragma warning disable 1591

            #region Constants

            private const int CCHDEVICENAME = 32;
            private const int CCHFORMNAME = 32;

            #endregion

            /// <summary>
            /// Fields follow the native structure member by member in sequential layout; reordering
            /// or resizing any of them shifts every later field and changes the computed Size.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = CCHDEVICENAME)]
            public string DeviceName;
            public Int16 SpecVersion;
            public Int16 DriverVersion;
            public Int16 Size;
            public Int16 DriverExtra;
            public Int32 Fields;
            public Int32 PositionX;
            public Int32 PositionY;
            public ScreenOrientation DisplayOrientation;
            public Int32 DisplayFixedOutput;
            public Int16 Color;
            public Int16 Duplex;
            public Int16 YResolution;
            public Int16 TtOption;
            public Int16 Collate;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = CCHFORMNAME)]
            public string FormName;
            public Int16 LogPixels;
            public Int32 BitsPerPixel;
            public Int32 PelsWidth;
            public Int32 PelsHeight;
            public Int32 DisplayFlags;
            public Int32 DisplayFrequency;
            public Int32 IcmMethod;
            public Int32 IcmIntent;
            public Int32 MediaType;
            public Int32 DitherType;
            public Int32 Reserved1;
            public Int32 Reserved2;
            public Int32 PanningWidth;
            public Int32 PanningHeight;

#pragma warning restore 1591            
        }
    }
}
