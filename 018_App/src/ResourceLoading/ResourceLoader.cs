/*
 * Loads icons, bitmaps and raw streams embedded in the executing assembly under a fixed default
 * prefix, and falls back to ThemeLoader when the assembly has no such resource. Bitmaps are cached
 * in a static dictionary keyed by the prefixed name, misses included, until ClearBitmapCache runs,
 * while icons and streams are built fresh on every call. ListResourceNames lists the embedded
 * names that match a prefix and an extension.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using Charting;
using com.TalnoNor.Trading.util;

namespace ResourceLoading
{
    public static class ResourceLoader
    {
        /// <summary>
        /// Shared cache; a null value marks a name already found missing, so later calls return
        /// null without searching again.
        /// </summary>
        static Dictionary<string, Bitmap> bitmaps = new Dictionary<string, Bitmap>();

        public static string GetResourcePrefix()
        {
            return "com.TalnoNor.Trading.properties.default.";
        }

        public static Icon GetIcon(string name)
        {
            // Callers pass the short name, and the default prefix is added here.
            return ResourceLoader.GetIcon(Assembly.GetExecutingAssembly(), "com.TalnoNor.Trading.properties.default." + name);
        }

        /// <summary>
        /// Never throws: failures are logged and null is returned.
        /// </summary>
        public static Icon GetIcon(Assembly assembly, string name)
        {
            try
            {
                Stream stream = null;

                stream = assembly.GetManifestResourceStream(name);

                if (stream == null)
                {
                    // The theme fallback receives the name without the default resource prefix.
                    stream = ThemeLoader.LoadResourceStream(name.StartsWith(GetResourcePrefix()) ? name.Substring(GetResourcePrefix().Length) : name);
                }

                if (stream == null)
                {
                    return null;
                }

                // The icon is built from the stream; the stream is disposed afterwards.
                using (stream)
                {
                    return new Icon(stream);
                }
            }
            catch (Exception e)
            {
                Utils.LogInternalCriticalError("Exception in Resources.getIcon({1}) ex.Message: {0}", e.Message, name);
            }

            return null;
        }

        public static Bitmap GetBitmap(string name)
        {
            try
            {
                Bitmap bitmap = null;

                // A hit returns the same Bitmap object to every caller, and a cached null counts
                // as a hit, so callers must not dispose the bitmap.
                if (bitmaps.TryGetValue("com.TalnoNor.Trading.properties.default." + name, out bitmap))
                {
                    return bitmap;
                }

                Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("com.TalnoNor.Trading.properties.default." + name);

                if (stream == null)
                {
                    // The theme fallback receives the name without the prefix, as in GetIcon.
                    stream = ThemeLoader.LoadResourceStream(name);
                }

                if (stream == null)
                {
                    bitmaps["com.TalnoNor.Trading.properties.default." + name] = null;

                    return null;
                }

                // The stream stays open, because a GDI+ Bitmap built from a stream reads from it
                // for its whole lifetime.
                bitmap = new Bitmap(stream);

                bitmaps["com.TalnoNor.Trading.properties.default." + name] = bitmap;

                return bitmap;
            }
            catch (Exception e)
            {
                Utils.LogInternalCriticalError("Exception in Resources.getBmp({1}) ex.Message: {0}", e.Message, name);
            }

            return null;
        }

        public static Stream GetStream(string name)
        {
            // Not cached; the caller owns the returned stream and must dispose it, and the result
            // is null when neither source has the name.
            return Assembly.GetExecutingAssembly().GetManifestResourceStream("com.TalnoNor.Trading.properties.default." + name) ?? ThemeLoader.LoadResourceStream(name);
        }

        public static void ClearBitmapCache()
        {
            // Drops the cache entries without disposing the bitmaps, so bitmaps already handed out
            // stay usable.
            bitmaps.Clear();
        }

        /// <summary>
        /// Returns full embedded names with the prefix included, and a null argument means no
        /// filter. For example, prefix "icons." and extension "png" match names that start with the
        /// default prefix plus "icons." and end in ".png", while an empty extension matches every
        /// ending.
        /// </summary>
        public static string[] ListResourceNames(string prefix, string extension)
        {
            if (prefix == null)
            {
                prefix = "";
            }

            if (extension == null)
            {
                extension = "";
            }

            prefix = "com.TalnoNor.Trading.properties.default." + prefix;

            if (extension != "")
            {
                extension = "." + extension;
            }

            string[] names = Assembly.GetExecutingAssembly().GetManifestResourceNames();

            ArrayList uiNames = new ArrayList();

            for (int i = 0; i < names.Length; i++)
            {
                if (names[i].StartsWith(prefix) && names[i].EndsWith(extension))
                {
                    uiNames.Add(names[i]);
                }
            }

            return (string[])uiNames.ToArray(typeof(string));
        }
    }
}
