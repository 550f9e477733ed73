/*
 * Keeps a catalogue of script projects grouped by their projectType text, loaded from .pcm
 * description files and from script classes found in .dll assemblies. It answers lookups by path,
 * visible name or original file name. LoadDirectories scans folders and calls LoadFile on each
 * match; LoadFile builds ProjectEntry objects through AddItem into a two-level table guarded by
 * one lock. Static helpers find files along the search folders and read values from description
 * XML. The Convert class below supplies script-facing conversions between colour integers, Unix
 * seconds, legacy date and time numbers, and formatted text.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Xml;
using Bytecode;
using ScriptHosting;
using Runtime.Script;
using Runtime.Shared;

namespace ProjectModel
{
    public class ProjectRegistry
    {
        /// <summary>
        /// Maps projectType text to an inner table, which maps each entry's lower-cased path to its
        /// ProjectEntry. The outer table is also the lock object for every read and write. The
        /// locks nest without deadlock because Monitor locks are re-entrant on one thread.
        /// </summary>
        protected Hashtable itemsByType = null;

        /// <summary>
        /// Folders and patterns of the last LoadDirectories call, kept together with fileExtensions
        /// so that Reload can repeat that call.
        /// </summary>
        private string[] directoryNames;

        private string[] fileExtensions;

        /// <summary>
        /// Returns the lower-cased path keys of one type, or an empty array when that type has no
        /// group. The lookup key is the enum name, so entries whose projectType text differs from
        /// that name in any way are not listed here.
        /// </summary>
        public string[] GetItemNames(ProjectType projectType)
        {
            Hashtable syncRoot = this.itemsByType;
            lock (syncRoot)
            {
                Hashtable hashtable = (Hashtable)this.itemsByType[projectType.ToString()];
                if (hashtable == null)
                {
                    return new string[0];
                }
                return (string[])new ArrayList(hashtable.Keys).ToArray(typeof(string));
            }
        }

        /// <summary>
        /// Tries three matches in turn: the exact key, then a key equal to it ignoring case, then
        /// an entry whose VisibleName equals key exactly or whose OriginalFileName matches it
        /// ignoring case. Stored keys are lower-cased paths, so a mixed-case path misses the first
        /// step and is found by the first scan. A null table or key gives null.
        /// </summary>
        protected object FindItem(Hashtable list, string key)
        {
            if (list == null || key == null)
            {
                return null;
            }
            object obj = list[key];
            if (obj != null)
            {
                return obj;
            }
            foreach (string text in list.Keys)
            {
                if (string.Compare(text, key, true) == 0)
                {
                    return list[text];
                }
            }
            foreach (ProjectEntry entry in list.Values)
            {
                if (entry.VisibleName == key || string.Compare(entry.OriginalFileName, key, true) == 0)
                {
                    return entry;
                }
            }
            return null;
        }

        /// <summary>
        /// Searches every type group and returns the first hit. Hashtable order is unspecified, so
        /// a key that matches entries under two types may return either.
        /// </summary>
        public virtual object GetItem(string key)
        {
            lock (this.itemsByType)
            {
                foreach (Hashtable list in this.itemsByType.Values)
                {
                    object obj = this.FindItem(list, key);
                    if (obj != null)
                    {
                        return obj;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Returns null when the type has no group yet, because FindItem accepts a null table.
        /// </summary>
        public virtual object GetItem(string key, ProjectType projectType)
        {
            object result;
            lock (this.itemsByType)
            {
                string key2 = projectType.ToString();
                Hashtable list = (Hashtable)this.itemsByType[key2];
                result = this.FindItem(list, key);
            }
            return result;
        }

        /// <summary>
        /// Gathers the path keys of all groups into one array; a path stored under two types
        /// appears twice.
        /// </summary>
        public virtual string[] AllNames
        {
            get
            {
                Hashtable syncRoot = this.itemsByType;
                lock (syncRoot)
                {
                    ArrayList arrayList = new ArrayList();
                    foreach (Hashtable hashtable in this.itemsByType.Values)
                    {
                        arrayList.AddRange(hashtable.Keys);
                    }
                    return (string[])arrayList.ToArray(typeof(string));
                }
            }
        }

        /// <summary>
        /// Unlike GetItemNames, returns null rather than an empty array when the type has no group.
        /// </summary>
        public virtual string[] GetNamesOfType(ProjectType projectType)
        {
            string[] result;
            lock (this.itemsByType)
            {
                result = this.itemsByType.ContainsKey(projectType.ToString()) ? ((string[])new ArrayList(((Hashtable)this.itemsByType[projectType.ToString()]).Keys).ToArray(typeof(string))) : null;
            }
            return result;
        }

        /// <summary>
        /// With isSpecial set, reads the attribute called name on the first projectType element;
        /// otherwise it returns the inner text of the first element called name anywhere in the
        /// document. It returns null when nothing matches, while an empty element yields an empty
        /// string.
        /// </summary>
        public static object GetXmlValue(XmlDocument indProg, string name, bool isSpecial)
        {
            if (isSpecial)
            {
                XmlNodeList elementsByTagName = indProg.GetElementsByTagName("projectType");
                // An absent projectType element leaves the list empty, and null is returned.
                if (elementsByTagName != null && elementsByTagName.Count > 0)
                {
                    XmlAttribute xmlAttribute = (XmlAttribute)elementsByTagName[0].Attributes.GetNamedItem(name);
                    if (xmlAttribute != null)
                    {
                        return xmlAttribute.Value;
                    }
                }
            }
            else
            {
                XmlNodeList elementsByTagName = indProg.GetElementsByTagName(name);
                if (elementsByTagName != null && elementsByTagName.Count > 0)
                {
                    return elementsByTagName[0].InnerText;
                }
            }
            return null;
        }

        public bool LoadFile(string fileName, bool update)
        {
            string text = null;
            return this.LoadFile(fileName, update, out text);
        }

        /// <summary>
        /// Returns true when a .pcm file was added or a .dll held at least one script constructor;
        /// module receives the projectName of the last entry handled. The extension test is
        /// case-sensitive, so any other spelling of these extensions returns false.
        /// </summary>
        public bool LoadFile(string fileName, bool update, out string module)
        {
            module = null;
            if (!File.Exists(fileName))
            {
                return false;
            }

            string extension = Path.GetExtension(fileName);
            if (extension == ".pcm")
            {
                XmlDocument xmlDocument = null;
                // A return value of 0 is the only result treated as a successful load.
                if (ScriptUtilities.LoadXmlDocument(fileName, ref xmlDocument) == 0)
                {
                    // Only the presence of the usePlatformExecution element is checked; its text,
                    // even when empty, is not examined.
                    string obj = (string)ProjectRegistry.GetXmlValue(xmlDocument, "usePlatformExecution", false);
                    if (obj == null)
                    {
                        return false;
                    }
                    string text = (string)ProjectRegistry.GetXmlValue(xmlDocument, "projectName", false);
                    // The parsed document serves both as the entry's object and as its
                    // description.
                    this.AddItem(xmlDocument, xmlDocument, text, fileName, update);
                    module = text;
                    return true;
                }
                return false;
            }

            if (!(extension == ".dll"))
            {
                return false;
            }

            // Each constructor becomes its own entry, and an exception in one is swallowed before
            // the loop moves on. The result can therefore be true even when no entry was added.
            List<ConstructorInfo> list = ScriptHost.FindScriptConstructors(fileName, false, false);
            foreach (ConstructorInfo constructorInfo in list)
            {
                try
                {
                    ICSharpScript icsharpScript = ScriptHost.CreateScript(constructorInfo);
                    if (icsharpScript == null)
                    {
                        continue;
                    }

                    XmlDocument xmlDocument = ScriptHost.ParseGenInfo(icsharpScript);
                    string text = (string)ProjectRegistry.GetXmlValue(xmlDocument, "projectName", false);
                    object[] customAttributes = new object[0];
                    try
                    {
                        customAttributes = icsharpScript.GetType().GetCustomAttributes(typeof(System.ComponentModel.DisplayNameAttribute), false);
                    }
                    catch
                    {
                    }
                    // The visible name comes from the DisplayName attribute when one is present,
                    // and otherwise from the declaring type's name.
                    string text2 = constructorInfo.DeclaringType.Name;
                    if (customAttributes.Length != 0)
                    {
                        text2 = ((System.ComponentModel.DisplayNameAttribute)customAttributes[0]).DisplayName;
                    }
                    try
                    {
                        customAttributes = icsharpScript.GetType().GetCustomAttributes(typeof(DisplayGroupAttribute), false);
                    }
                    catch {
                    }

                    string text3 = null;
                    if (customAttributes.Length != 0)
                    {
                        text3 = ((DisplayGroupAttribute)customAttributes[0]).GroupName;
                    }
                    
                    string text4;
                    // A single class gets a sibling path named after it, next to the assembly,
                    // ending in .class.
                    if (list.Count == 1)
                    {
                        text4 = Path.Combine(Path.GetDirectoryName(fileName), text2 + ".class");
                    }
                    else
                    {
                        // With several classes, ChangeExtension with an empty extension turns
                        // X\lib.dll into X\lib., and dropping the last character gives X\lib. Each
                        // class is then placed at X\lib\Name.class.
                        string text9 = Path.ChangeExtension(fileName, "");
                        text4 = text9.Remove(text9.Length - 1) + "\\" + text2 + ".class";
                    }

                    // The generated path becomes the key, while the assembly path is kept as
                    // OriginalFileName, so lookups by the assembly path still match.
                    this.AddItem(constructorInfo, xmlDocument, text, text4, update, fileName, text3);
                    module = text;
                }
                catch (Exception)
                {
                }
            }
            return list.Count > 0;
        }

        /// <summary>
        /// Entries without a projectType are dropped silently. An entry whose lower-cased path is
        /// already in its group replaces the old one, so loading a file again updates it in place.
        /// </summary>
        private void AddItem(object xmlDoc, XmlDocument descr, string projName, string fileName, bool update, string originalFileName, string groupName = null)
        {
            lock (itemsByType)
            {
                string value = (string)ProjectRegistry.GetXmlValue(descr, "projectType", false);
                if (value == null)
                {
                    return;
                }
                // The raw projectType text is the group key, even when ProjectEntry falls back to
                // Indicator because that text is not an enum name.
                Hashtable hashtable = (Hashtable)this.itemsByType[value];
                if (hashtable == null)
                {
                    hashtable = new Hashtable();
                    this.itemsByType[value] = hashtable;
                }
                ProjectEntry entry = new ProjectEntry(projName, fileName, xmlDoc, descr, originalFileName, groupName);
                hashtable[entry.LowerPath] = entry;
            }
        }

        /// <summary>
        /// A .pcm file is its own original file name and gets no group.
        /// </summary>
        private void AddItem(object xmlDoc, XmlDocument descr, string projName, string fileName, bool update)
        {
            this.AddItem(xmlDoc, descr, projName, fileName, update, fileName, null);
        }

        /// <summary>
        /// Where a script's files (modules, includes, referenced assemblies) are looked for, in
        /// order: the user's scripts, the program's scripts, the program's folder, the system folder.
        /// </summary>
        public static string[] SearchFolders
        {
            get
            {
                return new string[]
                {
                    Charting.AppConfig.MyScriptsFolder,
                    Charting.AppConfig.ScriptsFolder,
                    Charting.AppConfig.ApplicationFolder,
                    Environment.GetFolderPath(Environment.SpecialFolder.System)
                };
            }
        }

        public static bool FindFile(ref string fileName)
        {
            return ProjectRegistry.FindFile(ProjectRegistry.SearchFolders, ref fileName);
        }

        /// <summary>
        /// Looks in each folder in order and returns on the first match, replacing fileName with
        /// the found path. A name without a backslash is also searched for in subfolders, except
        /// under the system folder, where only the top level is searched. A name with a backslash
        /// is joined to the folder and must exist there as given. When no folder holds the file,
        /// the method returns false and leaves fileName unchanged.
        /// </summary>
        public static bool FindFile(string[] folders, ref string fileName)
        {
            for (int i = 0; i < folders.Length; i++)
            {
                string[] files = new string[0];
                try
                {
                    if (Directory.Exists(folders[i]))
                    {
                        if (!fileName.Contains("\\"))
                        {
                            // A bare name acts as a Directory.GetFiles pattern, so wildcards work,
                            // and the first file listed is taken.
                            SearchOption searchOption = (!folders[i].StartsWith(Environment.GetFolderPath(Environment.SpecialFolder.System)))
                                ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly;
                            files = Directory.GetFiles(folders[i], fileName, searchOption);
                        }
                        else
                        {
                            // A rooted fileName makes Path.Combine return it unchanged, so that
                            // same path is tested once per existing folder.
                            string path = Path.Combine(folders[i], fileName);
                            if (File.Exists(path))
                            {
                                files = new string[] { path };
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    // If the search throws, for instance on an unreadable subfolder, the folder is
                    // retried at its top level only. A second failure leaves that folder with no
                    // match.
                    try
                    {
                        files = Directory.GetFiles(folders[i], fileName);
                    }
                    catch (Exception)
                    {
                    }
                }
                if (files.Length != 0)
                {
                    fileName = files[0];
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Clears the registry before loading the one folder.
        /// </summary>
        public int LoadDirectories(string dirName, string[] fileExts)
        {
            return this.LoadDirectories(new string[] { dirName }, fileExts, true, null);
        }

        /// <summary>
        /// Loads every file matching each pattern in each folder and its subfolders, then each path
        /// in references. It returns the number of type groups, not the number of entries. Missing
        /// folders are created, and any that cannot be created are skipped.
        /// </summary>
        public int LoadDirectories(string[] dirNames, string[] fileExts, bool clearOld, string[] references = null, string fileToExclude = null)
        {
            lock (itemsByType)
            {
                try
                {
                    if (clearOld)
                    {
                        // The lock is held until the count is returned, so readers wait for the
                        // whole load instead of seeing a partly filled table.
                        this.itemsByType.Clear();
                    }
                    // These are stored before scanning, so Reload repeats this call even when the
                    // scan later fails.
                    this.directoryNames = dirNames;
                    this.fileExtensions = fileExts;
                    foreach (string text in dirNames)
                    {
                        if (!Directory.Exists(text))
                        {
                            try
                            {
                                Directory.CreateDirectory(text);
                            }
                            catch (Exception)
                            {
                                continue;
                            }
                        }
                        foreach (string searchPattern in fileExts)
                        {
                            string[] files = Directory.GetFiles(text, searchPattern, SearchOption.AllDirectories);
                            foreach (string text2 in files)
                            {
                                // fileToExclude is compared with the bare file name,
                                // case-sensitively, so that name is skipped in every folder.
                                if (string.IsNullOrEmpty(fileToExclude) || fileToExclude != Path.GetFileName(text2))
                                {
                                    this.LoadFile(text2, false);
                                }
                            }
                        }
                    }
                    if (references != null && references.Length != 0)
                    {
                        foreach (string text3 in references)
                        {
                            this.LoadFile(text3, false);
                        }
                    }
                }
                catch (Exception)
                {
                }
                // An exception anywhere above ends the scan without reporting it; whatever was
                // added before it stays and is counted.
                return this.itemsByType.Count;
            }
        }

        /// <summary>
        /// Repeats the last LoadDirectories call with clearing. Before any load the stored arrays
        /// are null, so the table is cleared, the resulting exception is swallowed and 0 is
        /// returned.
        /// </summary>
        public virtual void Reload()
        {
            this.LoadDirectories(this.directoryNames, this.fileExtensions, true, null, null);
        }

        public ProjectRegistry()
        {
            this.itemsByType = new Hashtable();
        }
    } 
}


namespace Runtime.ScriptSystem
{
    /// <summary>
    /// Static conversions for scripts between colour integers, Unix-second time values, legacy
    /// packed date and time numbers, day counts and display text. The private constructor keeps the
    /// class from being instantiated.
    /// </summary>
    [System.Reflection.Obfuscation(ApplyToMembers = false, Exclude = true)]
    public abstract class Convert
    {
        private Convert()
        {
        }

        [System.Reflection.Obfuscation(Exclude = true)]
        public static int FromRGB(int rgb)
        {
            // If any bit of the mask is set, rgb is passed through unchanged; only values with
            // none of those bits set go on to be converted.
            if ((rgb & 4278190080L) != 0L)
            {
                return rgb;
            }
            if (rgb == 0)
            {
                return -16777216;
            }
            int[] array = new int[] { 0x100, 0x100, 0x100 };
            int[] array2 = Bytecode.ScriptUtilities.ComputeIndices(rgb, array);
            // The three parts returned by ComputeIndices go to FromArgb in reverse order, as red,
            // green and blue, which gives an opaque colour value.
            return System.Drawing.Color.FromArgb(array2[2], array2[1], array2[0]).ToArgb();
        }

        [System.Reflection.Obfuscation(Exclude = true)]
        public static int ToRGB(int color)
        {
            System.Drawing.Color color2 = System.Drawing.Color.FromArgb(color);
            // Packs red into the low byte, green into the next byte and blue above them, dropping
            // alpha. For example, R 1, G 2, B 3 gives 1 + 512 + 196608 = 197121.
            return color2.R + (color2.G * 256) + (color2.B * 65536);
        }

        [System.Reflection.Obfuscation(Exclude = true)]
        public static int ToRGB(System.Drawing.Color color)
        {
            return color.R + (color.G * 256) + (color.B * 65536);
        }

        /// <summary>
        /// Both compact-colour conversions return their input unchanged.
        /// </summary>
        public static int ToCompactColor(int color)
        {
            return color;
        }

        public static int FromCompactColor(int color)
        {
            return color;
        }

        /// <summary>
        /// Checks shape only: four digits, a dot, two digits, a dot, two digits. Text such as
        /// 1234.56.78 passes; range checks are left to the DateTime constructor in ParseToSeconds.
        /// </summary>
        protected static bool IsDottedDate(string datetime)
        {
            if (datetime.Length != 10)
            {
                return false;
            }

            for (int i = 0; i < 4; i++)
            {
                if (!char.IsDigit(datetime, i))
                {
                    return false;
                }
            }

            if (datetime[4] != '.')
            {
                return false;
            }

            for (int i = 5; i < 7; i++)
            {
                if (!char.IsDigit(datetime, i))
                {
                    return false;
                }
            }

            if (datetime[7] != '.')
            {
                return false;
            }

            for (int i = 8; i < 10; i++)
            {
                if (!char.IsDigit(datetime, i))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Checks shape only: two digits, a colon, two digits, so 99:99 passes.
        /// </summary>
        protected static bool IsClockTime(string datetime)
        {
            if (datetime.Length != 5)
            {
                return false;
            }

            for (int i = 0; i < 2; i++)
            {
                if (!char.IsDigit(datetime, i))
                {
                    return false;
                }
            }

            if (datetime[2] != ':')
            {
                return false;
            }

            for (int i = 3; i < 5; i++)
            {
                if (!char.IsDigit(datetime, i))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Requires 16 characters that split on a space into exactly a dotted date and a clock
        /// time.
        /// </summary>
        protected static bool IsDottedDateTime(string datetime)
        {
            if (datetime.Length != 16)
            {
                return false;
            }
            string[] array = datetime.Split(new char[] { ' ' });
            return array.Length == 2 && Convert.IsDottedDate(array[0]) && Convert.IsClockTime(array[1]);
        }

        /// <summary>
        /// Adds timevalue seconds to EpochTicks. The int is widened to long before the
        /// multiplication, and negative values give times before 1970.
        /// </summary>
        public static System.DateTime UnixSecondsToDateTime(int timevalue)
        {
            return new System.DateTime(Convert.EpochTicks + timevalue * Convert.TicksPerSecond);
        }

        public static long UnixSecondsToTicks(int timevalue)
        {
            return Convert.EpochTicks + timevalue * Convert.TicksPerSecond;
        }

        /// <summary>
        /// System.Convert.ToInt32 rounds to the nearest integer with ties to even, so 10.5 becomes
        /// 10 and 11.5 becomes 12. Values outside the int range throw OverflowException.
        /// </summary>
        public static System.DateTime DoubleToDateTime(double timevalue)
        {
            return Convert.UnixSecondsToDateTime(System.Convert.ToInt32(timevalue));
        }

        [System.Reflection.Obfuscation(Exclude = true)]
        public static int DateTimeToInt(System.DateTime dt)
        {
            // Gives whole seconds since EpochTicks, truncated toward zero, so a time 1.9 seconds
            // before the epoch gives -1. Unlike the tick overload, this one does not clamp.
            return (int)((dt.Ticks - Convert.EpochTicks) / Convert.TicksPerSecond);
        }

        [System.Reflection.Obfuscation(Exclude = true)]
        public static int DateTimeToInt(long ticks)
        {
            // Times at or before the epoch clamp to 0.
            long num = (ticks - Convert.EpochTicks) / Convert.TicksPerSecond;
            if (num <= 0L)
            {
                return 0;
            }
            return (int)num;
        }

        /// <summary>
        /// Yields the same whole number as DateTimeToInt, returned as a double.
        /// </summary>
        public static double DateToDouble(System.DateTime dt)
        {
            return System.Convert.ToInt32((double)Convert.DateTimeToInt(dt));
        }

        /// <summary>
        /// Packs a date as the year minus 1900 followed by MMdd. Year 1999, month 7, day 4 gives 99
        /// and 0704, so 990704; a year from 2000 onward puts three digits in front, such as 124 for
        /// 2024.
        /// </summary>
        internal static int DateToLegacyDate(System.DateTime dt)
        {
            string text = dt.ToString("MMdd");
            text = (dt.Year - 1900).ToString() + text;
            return int.Parse(text);
        }

        /// <summary>
        /// Reverses DateToLegacyDate: the last two digits are the day, the next two the month, and
        /// the rest the years after 1900. For example, 990704 gives day 4, month 7, year 1999. Zero
        /// maps to DateTime.MinValue.
        /// </summary>
        internal static System.DateTime LegacyDateToDate(int date)
        {
            if (date == 0)
            {
                return System.DateTime.MinValue;
            }
            string text = date.ToString();
            int day = int.Parse(text.Substring(text.Length - 2));
            text = text.Remove(text.Length - 2);
            int month = int.Parse(text.Substring(text.Length - 2));
            text = text.Remove(text.Length - 2);
            return new System.DateTime(1900 + int.Parse(text), month, day);
        }

        /// <summary>
        /// Packs the 24-hour clock time as HHmm read as a number, so 09:30 becomes 930, losing the
        /// leading zero.
        /// </summary>
        internal static int DateToLegacyTime(System.DateTime dt)
        {
            return int.Parse(dt.ToString("HH:mm").Replace(":", ""));
        }

        /// <summary>
        /// Left-pads to four digits and parses the text as HH:mm:00, so 930 becomes 09:30:00 on the
        /// current date. Zero maps to DateTime.MinValue rather than to midnight.
        /// </summary>
        internal static System.DateTime LegacyTimeToDate(int date)
        {
            if (date == 0)
            {
                return System.DateTime.MinValue;
            }
            string text = date.ToString();
            if (text.Length < 4)
            {
                text = new string('0', 4 - text.Length) + text;
            }
            text = text.Insert(2, ":") + ":00";
            return System.DateTime.Parse(text);
        }

        internal static int DateToDayCount(System.DateTime dt)
        {
            // Counts days from the start of 1900 as (year - 1900) * 365, plus one day per four
            // whole years, plus the day of the year minus 1. The first day of 1904 gives 1460 + 1
            // + 0 = 1461.
            return dt.DayOfYear - 1 + (dt.Year - 1900) / 4 + (dt.Year - 1900) * 365;
        }

        /// <summary>
        /// Adds date whole days of ticks to midnight at the start of 1900, widening the int to long
        /// before the multiplication.
        /// </summary>
        internal static System.DateTime DayCountToDate(int date)
        {
            long ticks = new System.DateTime(1900, 1, 1, 0, 0, 0, 0).Ticks;
            long num = new System.DateTime(1, 1, 2, 0, 0, 0, 0).Ticks;
            return new System.DateTime(ticks + date * num);
        }

        /// <summary>
        /// Parses HH:mm, yyyy.MM.dd or yyyy.MM.dd HH:mm into Unix seconds, filling the missing
        /// parts from the current local time. A clock time takes today's date and the current
        /// second, and a date takes the current time of day. Out-of-range parts, such as 25:00 or
        /// month 13, return 0, as does any other text.
        /// </summary>
        internal static double ParseToSeconds(string datetime)
        {
            System.DateTime dateTime;
            if (Convert.IsClockTime(datetime))
            {
                string[] array = datetime.Split(new char[] { ':' });
                try
                {
                    System.DateTime now = System.DateTime.Now;
                    // Second and millisecond come from the clock at this moment, so two calls with
                    // the same text can give different results.
                    dateTime = new System.DateTime(now.Year, now.Month, now.Day, int.Parse(array[0]), int.Parse(array[1]), System.DateTime.Now.Second, System.DateTime.Now.Millisecond);
                }
                catch (System.ArgumentOutOfRangeException)
                {
                    return 0.0;
                }
            }
            else if (Convert.IsDottedDate(datetime))
            {
                string[] array = datetime.Split(new char[] { '.' });
                try
                {
                    dateTime = new System.DateTime(int.Parse(array[0]), int.Parse(array[1]), int.Parse(array[2]), System.DateTime.Now.Hour, System.DateTime.Now.Minute, System.DateTime.Now.Second, System.DateTime.Now.Millisecond);
                }
                catch (System.ArgumentOutOfRangeException)
                {
                    return 0.0;
                }
            }
            else if (Convert.IsDottedDateTime(datetime))
            {
                string[] array3 = datetime.Split(new char[] { ' ' });
                string[] array4 = array3[0].Split(new char[] { '.' });
                string[] array5 = array3[1].Split(new char[] { ':' });
                try
                {
                    dateTime = new System.DateTime(int.Parse(array4[0]), int.Parse(array4[1]), int.Parse(array4[2]), int.Parse(array5[0]), int.Parse(array5[1]), System.DateTime.Now.Second, System.DateTime.Now.Millisecond);
                }
                catch (System.ArgumentOutOfRangeException)
                {
                    return 0.0;
                }
            }
            else
            {
                return 0.0;
            }
            return Convert.DateToDouble(dateTime);
        }

        /// <summary>
        /// format is truncated to an int and selects one layout: 1 is yyyy.MM.dd, 2 is HH:mm, 3 is
        /// yyyy.MM.dd HH:mm, 4 is HH:mm:ss and 5 is yyyy.MM.dd HH:mm:ss. Any other value returns an
        /// empty string. Month, day and time fields are zero-padded to two digits by hand.
        /// </summary>
        internal static string FormatDateTime(double timevalue, double format)
        {
            string text = "";
            System.DateTime dateTime = Convert.DoubleToDateTime(timevalue);
            switch ((int)format)
            {
                case 1:
                    text = dateTime.Year.ToString();
                    if (dateTime.Month < 10)
                    {
                        text = text + ".0" + dateTime.Month.ToString();
                    }
                    else
                    {
                        text = text + "." + dateTime.Month.ToString();
                    }
                    if (dateTime.Day < 10)
                    {
                        text = text + ".0" + dateTime.Day.ToString();
                    }
                    else
                    {
                        text = text + "." + dateTime.Day.ToString();
                    }
                    break;
                case 2:
                    if (dateTime.Hour < 10)
                    {
                        text = "0" + dateTime.Hour.ToString();
                    }
                    else
                    {
                        text = dateTime.Hour.ToString();
                    }
                    if (dateTime.Minute < 10)
                    {
                        text = text + ":0" + dateTime.Minute.ToString();
                    }
                    else
                    {
                        text = text + ":" + dateTime.Minute.ToString();
                    }
                    break;
                case 3:
                    text = dateTime.Year.ToString();
                    if (dateTime.Month < 10)
                    {
                        text = text + ".0" + dateTime.Month.ToString();
                    }
                    else
                    {
                        text = text + "." + dateTime.Month.ToString();
                    }
                    if (dateTime.Day < 10)
                    {
                        text = text + ".0" + dateTime.Day.ToString();
                    }
                    else
                    {
                        text = text + "." + dateTime.Day.ToString();
                    }
                    if (dateTime.Hour < 10)
                    {
                        text = text + " 0" + dateTime.Hour.ToString();
                    }
                    else
                    {
                        text = text + " " + dateTime.Hour.ToString();
                    }
                    if (dateTime.Minute < 10)
                    {
                        text = text + ":0" + dateTime.Minute.ToString();
                    }
                    else
                    {
                        text = text + ":" + dateTime.Minute.ToString();
                    }
                    break;
                case 4:
                    if (dateTime.Hour < 10)
                    {
                        text = "0" + dateTime.Hour.ToString();
                    }
                    else
                    {
                        text = dateTime.Hour.ToString();
                    }
                    if (dateTime.Minute < 10)
                    {
                        text = text + ":0" + dateTime.Minute.ToString();
                    }
                    else
                    {
                        text = text + ":" + dateTime.Minute.ToString();
                    }
                    if (dateTime.Second < 10)
                    {
                        text = text + ":0" + dateTime.Second.ToString();
                    }
                    else
                    {
                        text = text + ":" + dateTime.Second.ToString();
                    }
                    break;
                case 5:
                    text = dateTime.Year.ToString();
                    if (dateTime.Month < 10)
                    {
                        text = text + ".0" + dateTime.Month.ToString();
                    }
                    else
                    {
                        text = text + "." + dateTime.Month.ToString();
                    }
                    if (dateTime.Day < 10)
                    {
                        text = text + ".0" + dateTime.Day.ToString();
                    }
                    else
                    {
                        text = text + "." + dateTime.Day.ToString();
                    }
                    if (dateTime.Hour < 10)
                    {
                        text = text + " 0" + dateTime.Hour.ToString();
                    }
                    else
                    {
                        text = text + " " + dateTime.Hour.ToString();
                    }
                    if (dateTime.Minute < 10)
                    {
                        text = text + ":0" + dateTime.Minute.ToString();
                    }
                    else
                    {
                        text = text + ":" + dateTime.Minute.ToString();
                    }
                    if (dateTime.Second < 10)
                    {
                        text = text + ":0" + dateTime.Second.ToString();
                    }
                    else
                    {
                        text = text + ":" + dateTime.Second.ToString();
                    }
                    break;
            }
            return text;
        }

        /// <summary>
        /// Uses layout 3, the date with hours and minutes.
        /// </summary>
        internal static string FormatDateTime(double timevalue)
        {
            return Convert.FormatDateTime(timevalue, 3.0);
        }

        /// <summary>
        /// System.Drawing.Color equality also compares the known-colour identity. A colour built
        /// from ARGB components that match Red is therefore not equal to Color.Red and maps to 0,
        /// as does any colour not listed here.
        /// </summary>
        internal static int ColorToIndex(System.Drawing.Color color)
        {
            if (color == System.Drawing.Color.Black)
            {
                return 1;
            }
            if (color == System.Drawing.Color.Blue)
            {
                return 2;
            }
            if (color == System.Drawing.Color.Cyan)
            {
                return 3;
            }
            if (color == System.Drawing.Color.Green)
            {
                return 4;
            }
            if (color == System.Drawing.Color.Magenta)
            {
                return 5;
            }
            if (color == System.Drawing.Color.Red)
            {
                return 6;
            }
            if (color == System.Drawing.Color.Yellow)
            {
                return 7;
            }
            if (color == System.Drawing.Color.White)
            {
                return 8;
            }
            if (color == System.Drawing.Color.DarkBlue)
            {
                return 9;
            }
            if (color == System.Drawing.Color.DarkCyan)
            {
                return 10;
            }
            if (color == System.Drawing.Color.DarkGreen)
            {
                return 11;
            }
            if (color == System.Drawing.Color.DarkMagenta)
            {
                return 12;
            }
            if (color == System.Drawing.Color.DarkRed)
            {
                return 13;
            }
            if (color == System.Drawing.Color.Brown)
            {
                return 14;
            }
            if (color == System.Drawing.Color.DarkGray)
            {
                return 15;
            }
            if (color == System.Drawing.Color.LightGray)
            {
                return 16;
            }
            return 0;
        }

        /// <summary>
        /// Reverses ColorToIndex for 1 to 16. Every other index, 0 included, gives White, whose own
        /// index is 8.
        /// </summary>
        internal static System.Drawing.Color IndexToColor(int color)
        {
            switch (color)
            {
                case 1:
                    return System.Drawing.Color.Black;
                case 2:
                    return System.Drawing.Color.Blue;
                case 3:
                    return System.Drawing.Color.Cyan;
                case 4:
                    return System.Drawing.Color.Green;
                case 5:
                    return System.Drawing.Color.Magenta;
                case 6:
                    return System.Drawing.Color.Red;
                case 7:
                    return System.Drawing.Color.Yellow;
                case 8:
                    return System.Drawing.Color.White;
                case 9:
                    return System.Drawing.Color.DarkBlue;
                case 10:
                    return System.Drawing.Color.DarkCyan;
                case 11:
                    return System.Drawing.Color.DarkGreen;
                case 12:
                    return System.Drawing.Color.DarkMagenta;
                case 13:
                    return System.Drawing.Color.DarkRed;
                case 14:
                    return System.Drawing.Color.Brown;
                case 15:
                    return System.Drawing.Color.DarkGray;
                case 16:
                    return System.Drawing.Color.LightGray;
                default:
                    return System.Drawing.Color.White;
            }
        }

        /// <summary>
        /// Doubles are written with the invariant culture and without trailing zeros. For example,
        /// 1.234567 gives 1.23457 with five digits, 1.2346 with four, and up to ten decimals
        /// otherwise. ArrayLists go through ScriptUtilities.AppendArrayView, null becomes
        /// &lt;null&gt;, and anything else uses ToString.
        /// </summary>
        public static string FormatValue(object obj, Convert.DoubleDigits truncDouble)
        {
            if (obj is double)
            {
                if (truncDouble == Convert.DoubleDigits.FiveDigits)
                {
                    return ((double)obj).ToString("0.#####", System.Globalization.CultureInfo.InvariantCulture);
                }
                if (truncDouble == Convert.DoubleDigits.FourDigits)
                {
                    return ((double)obj).ToString("0.####", System.Globalization.CultureInfo.InvariantCulture);
                }
                return ((double)obj).ToString("0.##########", System.Globalization.CultureInfo.InvariantCulture);
            }
            else if (obj is ArrayList)
            {
                System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
                ScriptUtilities.AppendArrayView((ArrayList)obj, ref stringBuilder);
                return stringBuilder.ToString();
            }
            else
            {
                if (obj == null)
                {
                    return "<null>";
                }
                return obj.ToString();
            }
        }

        /// <summary>
        /// Ticks at the start of 1970, the zero point for every Unix-second conversion in this
        /// class. The field is public and not readonly, so assigning it shifts all of those
        /// conversions.
        /// </summary>
        public static long EpochTicks = new System.DateTime(1970, 1, 1, 0, 0, 0, 0).Ticks;

        /// <summary>
        /// One second in ticks, which is 10,000,000.
        /// </summary>
        internal static long TicksPerSecond = new System.DateTime(1, 1, 1, 0, 0, 1, 0).Ticks;

        // Nested Types

        public enum DoubleDigits
        {
            FullPrecision,
            FourDigits,
            FiveDigits
        }
    }
}
