using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using APNGLib;
using Interop;
using com.TalnoNor.Trading;

namespace App.Runtime
{
    public partial class ThemeManager
    {
        /// <summary>
        /// Holds the shared ThemeManager instance; assigned outside this file.
        /// </summary>
        private static ThemeManager instance = null;

        /// <summary>
        /// GetDeviceCaps index passed by ScaleForDpi for the horizontal DPI of the screen device
        /// context.
        /// </summary>
        private static int logPixelsXIndex = 88;
        /// <summary>
        /// Cleared on the first ScaleForDpi call, so the DPI is read once per process and later DPI
        /// changes are not seen.
        /// </summary>
        private static bool needsDpiProbe = true;
        /// <summary>
        /// Factor applied to sizes in ScaleForDpi; 1.0 until the first probe.
        /// </summary>
        private static double dpiScale = 1.0;

        /// <summary>Возвращает тему</summary>
        /// <param name="themeCode">Код темы</param>
        /// <param name="cachePensAndBrushes">Признак необходимости генерации кисти и перьев для темы</param>
        public static Theme CreateTheme(int themeCode, bool cachePensAndBrushes = true)
        {
            Theme theme;
            switch (themeCode)
            {
                case 0:
                    theme = new Theme("dark");
                    theme.Colors = CreateDefaultTheme();
                    break;
                case 1:
                    theme = new Theme("light");
                    theme.Colors = CreateDefaultTheme2();
                    break;
                default:

                    // Any other code takes its name from ThemeNameProvider; when no entry matches,
                    // FirstOrDefault yields a null key and so a null theme name.
                    theme = new Theme(ThemeNameProvider.Invoke().FirstOrDefault(t => t.Value == themeCode).Key);
                    // Custom themes start from the light palette and then take overrides from the
                    // theme's XML, so colours missing from the XML keep their light values.
                    theme.Colors = CreateDefaultTheme2();
                    theme.Colors.FromXml(Images.Invoke(themeCode).DocumentElement);
                    break;
            }

            // The colour file is applied last, so it overrides both the built-in palette and the
            // theme XML.
            ApplyColorFile(theme);

            // Pass false to skip creating pens and brushes, for example when only the colour
            // values are needed.
            if (cachePensAndBrushes)
                theme.CachePensAndBrushes();

            return theme;
        }

        /// <summary>Если есть внешние цвета для конфигурации, то применяет их</summary>
        private static void ApplyColorFile(Theme theme)
        {
            // Every failure, including a missing directory or a bad file, is swallowed, so a
            // broken colour file leaves the theme unchanged.
            try
            {
                Hashtable colorsForApplication = new Hashtable();

                string rootPath;
                // With no managed entry assembly, such as under some hosts, the directory of this
                // assembly is used instead.
                if (Assembly.GetEntryAssembly() == null)
                {
                    rootPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                }
                else
                {
                    rootPath = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
                }

                string colorsPath = rootPath + "\\resources\\theme\\" + theme.Name + "\\colors.txt";

                if (File.Exists(colorsPath))
                {
                    string[] strings = File.ReadAllLines(colorsPath);
                    for (int i = 0; i < strings.Length; i++)
                    {
                        try
                        {
                            string pairValue = strings[i];

                            string[] pair = pairValue.Split('=');
                            // Lines without exactly one '=' are ignored.
                            if (pair.Length == 2)
                            {
                                string key = pair[0].Trim(' ');
                                string[] pairColorValues = pair[1].Trim(' ').Split(',');

                                if (pairColorValues.Length == 3 || pairColorValues.Length == 4)
                                {
                                    int ind = 0;
                                    // Three parts mean R,G,B with alpha 255; four parts mean
                                    // A,R,G,B. "255, 0, 0" and "255,255,0,0" both give opaque red.
                                    string a = pairColorValues.Length == 4 ? pairColorValues[ind++].Trim(' ') : "255";
                                    string r = pairColorValues[ind++].Trim(' ');
                                    string g = pairColorValues[ind++].Trim(' ');
                                    string b = pairColorValues[ind++].Trim(' ');

                                    int iA = 0;
                                    // A component that does not parse becomes 0; a value outside
                                    // 0..255 makes FromArgb throw, and the catch below drops only
                                    // that line.
                                    int.TryParse(a, out iA);

                                    int iR = 0;
                                    int.TryParse(r, out iR);

                                    int iG = 0;
                                    int.TryParse(g, out iG);

                                    int iB = 0;
                                    int.TryParse(b, out iB);

                                    var t = Color.FromArgb(iA, iR, iG, iB);
                                    // If a key appears twice, the later line wins.
                                    colorsForApplication[key] = t;
                                }
                            }
                        }
                        catch
                        {
                        }
                    }
                }

                foreach (string key in colorsForApplication.Keys)
                {
                    if (colorsForApplication[key] is Color)
                    {
                        try
                        {
                            // Keys must match colour property names of ThemeColors exactly, case
                            // included; unknown keys are skipped.
                            PropertyInfo info = typeof(ThemeColors).GetProperty(key);
                            if (info != null && info.PropertyType == typeof(Color))
                            {
                                info.SetValue(theme.Colors, (Color)colorsForApplication[key]);
                            }
                        }
                        catch
                        {
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Возвращает relativeValue равномерно приведенный ко всем плотностям Monitor
        /// </summary>
        /// <param name="value">Значения, которое микшируется</param>
        public static int ScaleForDpi(int value)
        {
            if (needsDpiProbe)
            {
                // Cleared before the probe so a failing native call is not retried on every call.
                needsDpiProbe = false;
                Point dpi = new Point();
                IntPtr desktop = GetDC(IntPtr.Zero);
                dpi.X = GetDeviceCaps(desktop, logPixelsXIndex);
                ReleaseDC(IntPtr.Zero, desktop);
                dpiScale = 96.0 / dpi.X;
            }

            return (int)(value * dpiScale);
        }

        /// <summary>Возвращает значение по его имени</summary>
        public string LookupText(string name)
        {
            // Any exception from Lookup becomes null, so callers cannot tell a missing name from a
            // failure.
            try { return Lookup(name); }
            catch { return null; }
        }

        // The names the rest of the program reaches the theme by. Each accessor is the one manager,
        // each theme name its active theme (ThemePalette: the active theme's colours).
        public static ThemeManager Current2() { return Instance; }

        public static ThemeManager Current() { return Instance; }

        public static ThemeManager GetInstance() { return Instance; }

        public static ThemeManager getInstance() { return Instance; }

        public static ThemeManager GetCurrent() { return Instance; }

        public static ThemeManager GetCurrentTheme() { return Instance; }

        public static ThemeManager GetCurrentSkin() { return Instance; }

        public ThemeColors ThemePalette => ActiveTheme.Colors;

        public ThemeColors Palette => ActiveTheme.Colors;

        public global::Drawing.AppFonts GetFonts() { return ThemeState; }

        public global::Drawing.AppFonts GetRegularFonts() { return ThemeState; }

        /// <summary>
        /// A window of the given size centred over the owner's bounds (the trading tools window).
        /// </summary>
        public static Point GetLocation(Rectangle ownerBounds, Size size) { return CenterImageOrigin(ownerBounds, size); }

        public ThemeCode GetThemeCode() { return ThemeCode; }

        public static Theme GetTheme(int themeCode, bool cachePensAndBrushes = true) { return CreateTheme(themeCode, cachePensAndBrushes); }

        /// <summary>
        /// Takes a handler of any parameterless delegate type (the callers name it
        /// ThemeChangedHandler, RefreshCallback or pass a method); it runs after every theme switch.
        /// baseType handlers run before the others.
        /// </summary>
        public void AddThemeChangedHandler(Delegate handler, bool baseType = false)
        {
            AddBaseThemeHandler(ToRefreshCallback(handler), baseType);
        }

        public void RemoveThemeChangedHandler(Delegate handler)
        {
            RemoveThemeHandler(ToRefreshCallback(handler));
        }

        /// <summary>
        /// The same target and method give an equal RefreshCallback, so a handler added through
        /// one delegate type is removed through another.
        /// </summary>
        private static RefreshCallback ToRefreshCallback(Delegate handler)
        {
            return handler as RefreshCallback ?? (RefreshCallback)Delegate.CreateDelegate(typeof(RefreshCallback), handler.Target, handler.Method);
        }
    }
}
