/*
 * Marks methods, fields or properties with a definition string and turns the marked methods of a
 * binder object into a table of script-callable delegates. BuildFunctionName reads the definition
 * as a variable or function element and derives a dotted signature name from it. CreateBindings
 * hashes those names into a dictionary of delegates, emits the definitions as functions and
 * dataarea XML documents, and records each method's hashes in the static bindingCache.
 * RefreshBindings later rebinds a new binder from that cache without parsing XML, so it only finds
 * methods whose type went through CreateBindings first. ConvertSourceFile is a separate text
 * converter that turns a script source file into C#-like declarations.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using ScriptFunction = cr.ScriptFunction;

namespace Bytecode
{
    /// <summary>
    /// Используется для отметки методов как функций библиотек
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Method | AttributeTargets.Property,
    AllowMultiple = true)]
    public class PlatformFunctionAttribute : Attribute
    {
        /// <summary>
        /// Must be well-formed XML with a variable or function element that carries a name
        /// attribute; otherwise BuildFunctionName throws, either an XmlException from LoadXml or a
        /// NullReferenceException for the missing name.
        /// </summary>
        readonly string xmlDefinition;

        /// <summary>
        /// Описание функции/переменной
        /// </summary>
        public string XmlDefinition { get { return xmlDefinition; } }

        /// <summary>
        /// Генерирует представление функции для отображения в браузере
        /// </summary>
        /// <returns>Представление функции для браузера</returns>
        public string BuildFunctionName(string moduleName)
        {
            System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
            doc.LoadXml("<?xml version=\"1.0\" encoding=\"utf-8\" ?><platform module=\"module\" version=\"1.0\" object=\"functions\">" + xmlDefinition + "</platform>");
            // ChildNodes[1] skips the XML declaration to reach the wrapping root, and its first
            // child is the marked element, so only the first element of a definition is used.
            System.Xml.XmlNode node = doc.ChildNodes[1].ChildNodes[0];
            string name = node.Attributes["name"].Value;

            // Variable example: name Bars, size 2, set true and type Double under module platform
            // give set_platform.Bars.Int.Int.Double; without set the result is
            // get_platform.Bars.Int.Int, because the type is appended only for setters of sized
            // variables.
            if (node.Name == "variable")
            {
                // A missing set attribute means a getter; a present value must read true or false
                // in any letter case, or bool.Parse throws.
                bool isSet = (node.Attributes["set"] != null) ? bool.Parse(node.Attributes["set"].Value) : false;
                // A variable without "size" is treated as scalar and gets no ".Int" suffixes.
                int varSize = (node.Attributes["size"] != null) ? int.Parse(node.Attributes["size"].Value) : 0;
                System.Text.StringBuilder str = new System.Text.StringBuilder(isSet ? "set_" : "get_");
                str.Append(moduleName);
                str.Append(".");
                str.Append(name);

                // Each unit of size adds one .Int; a size of zero or less adds nothing.
                if (node.Attributes["size"] != null)
                {
                    for (int count = varSize; count > 0; count--)
                        str.Append(".Int");
                }

                if (isSet && varSize > 0)
                {
                    str.Append(".");
                    str.Append(node.Attributes["type"].Value);
                }

                return str.ToString();
            }
            else
            {
                // Function example: name SetLevelValue with parameters of type Int and Double
                // under module platform gives platform.SetLevelValue.Int.Double, the same form
                // PopulateLevels passes to PlatformExecutor.
                System.Text.StringBuilder str = new System.Text.StringBuilder(moduleName);
                str.Append(".");
                str.Append(name);

                // Every child node is read as a parameter in document order, so the parameter
                // order in the definition is part of the name.
                for (int count = 0; count < node.ChildNodes.Count; count++)
                {
                    System.Xml.XmlNode param = node.ChildNodes[count];

                    // A by-reference parameter adds .ref0 and a positive size adds .refN before
                    // the type, so a by-reference parameter of size 1 and type Int contributes
                    // .ref0.ref1.Int.
                    if (param.Attributes["mode"] != null && param.Attributes["mode"].Value == "ParamByRef")
                        str.Append(".ref0");

                    if (param.Attributes["size"] != null)
                    {
                        int size = int.Parse(param.Attributes["size"].Value);

                        if (size > 0)
                        {
                            str.Append(".ref");
                            str.Append(size);
                        }
                    }

                    str.Append(".");
                    str.Append(param.Attributes["type"].Value);
                }

                // Only an openParams value that parses as true adds the suffix; false leaves the
                // name unchanged, and a non-boolean value throws.
                System.Xml.XmlAttribute openParams = node.Attributes["openParams"];

                if (openParams != null && bool.Parse(openParams.Value))
                    str.Append(".OPEN_PARAMS");

                return str.ToString();
            }
        }

        /// <summary>
        /// Shared by every binder: maps declaring type name plus method name to the hashes that
        /// method was bound under. CreateBindings writes it and RefreshBindings reads it, each
        /// access inside a lock on the dictionary.
        /// </summary>
        static Dictionary<string, List<int>> bindingCache = new Dictionary<string, List<int>>();

        public PlatformFunctionAttribute(string xmlNode)
        {
            xmlDefinition = xmlNode;
        }

        private static string GetMethodKey(System.Reflection.MethodInfo mi)
        {
            // Uses the type's simple Name rather than its namespace-qualified name, joined to the
            // method name with no separator, so type Foo with method Bar yields the key FooBar.
            return string.Join(string.Empty, new string[] { mi.DeclaringType.Name, mi.Name });
        }

        /// <summary>
        /// Анализирует статические функций в классе платформы на исходные из существующих библиотек
        /// </summary>
        /// <param name="binder">Указатель на класс интерактива с платформой</param>
        /// <param name="functions">XML со списком поддерживаемых функций и переменных с описаниями для браузера</param>
        /// <returns>Коллекция сравнений хэш-кода опознавательной строки с указателем на функцию</returns>
        public static Dictionary<int, ScriptFunction> CreateBindings(object binder, ref System.Xml.XmlDocument functions, ref System.Xml.XmlDocument dataarea)
        {
            Dictionary<int, ScriptFunction> bindings = new Dictionary<int, ScriptFunction>();
            System.Text.StringBuilder st = new System.Text.StringBuilder();
            System.Text.StringBuilder sc = new System.Text.StringBuilder();
            // The test is an exact type match: only an instance of ScriptFunctionLibrary itself
            // gets module system, while subclasses and all other binders get platform, which
            // prefixes every built name.
            string mod = (binder.GetType() == typeof(DateEncoding.ScriptFunctionLibrary)) ? "system" : "platform";

            Type binderType = binder.GetType();

            if (binderType != null)
            {
                // Declared public and non-public, static and instance methods are all scanned;
                // inherited ones are not, because of DeclaredOnly.
                System.Reflection.MethodInfo[] mis = binderType.GetMethods(
                System.Reflection.BindingFlags.DeclaredOnly | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.InvokeMethod | System.Reflection.BindingFlags.NonPublic |
                                System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static);
                System.Type adt = typeof(PlatformFunctionAttribute);
                System.Type dat = typeof(ScriptFunction);

                for (int count = 0; count < mis.Length; count++)
                {
                    System.Reflection.MethodInfo mi = mis[count];
                    object[] atts = mi.GetCustomAttributes(adt, false);

                    if (atts.Length > 0)
                    {
                        // Static methods become delegates with no target and instance methods are
                        // bound to binder; Delegate.CreateDelegate throws ArgumentException when a
                        // marked method's signature does not match ScriptFunction, which aborts
                        // the whole call.
                        ScriptFunction dg = (ScriptFunction)((mi.IsStatic) ?
                        Delegate.CreateDelegate(dat, mi) :
                        Delegate.CreateDelegate(dat, binder, mi));
                        List<int> hashes = new List<int>();

                        for (int count2 = 0; count2 < atts.Length; count2++)
                        {
                            PlatformFunctionAttribute atr = atts[count2] as PlatformFunctionAttribute;

                            if (atr != null)
                            {
                                string name = atr.BuildFunctionName(mod);
                                // The key is string.GetHashCode of the built name, which is not
                                // guaranteed stable across processes or runtime versions, so these
                                // keys only mean something inside the running process. A later
                                // name with the same hash replaces the earlier delegate.
                                int nameNum = name.GetHashCode();
                                hashes.Add(nameNum);
                                bindings[nameNum] = dg;

                                // Getter definitions go to the dataarea document and function
                                // definitions to the functions document; setters are bound but
                                // listed in neither, so each variable appears once.
                                if (name.StartsWith("get_"))
                                {
                                    sc.Append(atr.xmlDefinition);
                                    sc.Append("\n");
                                }
                                else if (!name.StartsWith("set_"))
                                {
                                    st.Append(atr.xmlDefinition);
                                    st.Append("\n");
                                }
                                //else if variable set skip it
                            }
                        }

                        // A method with several attributes stores all its hashes under one key,
                        // which lets RefreshBindings restore every alias.
                        lock (bindingCache)
                            bindingCache[GetMethodKey(mi)] = hashes;
                    }
                }
            }

            // Both ref arguments are replaced by new documents whose root module attribute is the
            // binder's module; a definition that is not well-formed makes LoadXml throw here,
            // after bindingCache has already been updated.
            functions = new System.Xml.XmlDocument();
            functions.LoadXml("<?xml version=\"1.0\" encoding=\"utf-8\" ?><platform module=\"" + mod + "\" version=\"1.0\" object=\"functions\">" + st.ToString() + "</platform>");

            dataarea = new System.Xml.XmlDocument();
            dataarea.LoadXml("<?xml version=\"1.0\" encoding=\"utf-8\" ?><platform module=\"" + mod + "\" version=\"1.0\" object=\"dataarea\">" + sc.ToString() + "</platform>");

            return bindings;
        }

        /// <summary>
        /// Анализирует статические функций в классе платформы на исходные из существующих библиотек
        /// </summary>
        /// <param name="binder">Указатель на класс интерактива с платформой</param>
        /// <returns>Коллекция сравнений хэш-кода опознавательной строки с указателем на функцию</returns>
        public static Dictionary<int, ScriptFunction> RefreshBindings(object binder)
        {
            // Rebuilds delegates for a new binder object from the hashes cached for methods of a
            // type with the same simple name, so no definitions are parsed and the result has the
            // keys CreateBindings produced.
            Dictionary<int, ScriptFunction> bindings = new Dictionary<int, ScriptFunction>();
            Type binderType = binder.GetType();
            System.Reflection.MethodInfo[] mis = binderType.GetMethods(
            System.Reflection.BindingFlags.DeclaredOnly | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.InvokeMethod | System.Reflection.BindingFlags.NonPublic |
                            System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static);
            System.Type dat = typeof(ScriptFunction);

            for (int count = 0; count < mis.Length; count++)
            {
                System.Reflection.MethodInfo mi = mis[count];
                System.Reflection.ParameterInfo[] pis = mi.GetParameters();

                // Only methods whose sole parameter is object[] are considered; others are skipped
                // before the cache lookup.
                if (pis.Length != 1 || pis[0].ParameterType != typeof(object[]))
                    continue;

                List<int> lst = null;
                lock (bindingCache)
                    bindingCache.TryGetValue(GetMethodKey(mi), out lst);

                // Methods never seen by CreateBindings have no cache entry and are left out, so
                // calling this before CreateBindings returns an empty dictionary.
                if (lst == null)
                    continue;

                ScriptFunction dg = (ScriptFunction)((mi.IsStatic) ?
                Delegate.CreateDelegate(dat, mi) :
                Delegate.CreateDelegate(dat, binder, mi));

                for (int count2 = 0; count2 < lst.Count; count2++)
                {
                    int nameNum = lst[count2];
                    bindings[nameNum] = dg;
                }
            }

            return bindings;
        }

        public static void ConvertSourceFile(string file)
        {
            // A missing file is ignored and nothing is written.
            if (!System.IO.File.Exists(file))
                return;

            // The text is read as UTF-8, and runs of spaces are then collapsed so that the keyword
            // searches below can rely on single spaces between words.
            string cs = System.IO.File.ReadAllText(file, System.Text.Encoding.UTF8);

            for (; cs.IndexOf("  ") > 0; cs = cs.Replace("  ", " ")) ;

            string result = "";
            List<string> names = new List<string>();
            string gd = "";
            int start = 0;

            // Each pass converts whichever comes first after start, the next exported function or
            // the next global const; when neither remains, both positions are int.MaxValue, the
            // final else breaks and the loop ends.
            for (; start > -1; )
            {
                string fdef = "exported function ";
                string cdef = "global const ";
                int nf = cs.IndexOf(fdef, start);
                int nc = cs.IndexOf(cdef, start);

                if (nf == -1)
                    nf = int.MaxValue;

                if (nc == -1)
                    nc = int.MaxValue;

                // Summary comment template, filled with the quoted text found in a declaration.
                const string format = "/// <summary>\n/// {0}\n/// </summary>\n";

                // Constant example: global const int N = 5 ("note"); becomes a summary holding
                // note, then public const int N = 5 ; the definition is cut at the parenthesis and
                // the comment is the text between the first two quotes after it.
                if (nf > nc)
                {
                    // конст
                    int end = cs.IndexOf(";", nc);

                    //find comment
                    {
                        int cm = cs.IndexOf("(", nc);

                        if (cm > -1 && cm < end)
                        {
                            int ccs = cs.IndexOf("\"", cm) + 1;
                            int cce = cs.IndexOf("\"", ccs);
                            string comment = cs.Substring(ccs, cce - ccs);
                            result += string.Format(format, comment);
                            end = cm;
                        }
                    }

                    int num = nc + cdef.Length;

                    string gdef = "public const " + cs.Substring(num, end - num);

                    result += gdef + ";\n\n";

                    // Searching resumes just after the keyword, so the rest of the constant is
                    // only skipped because it holds no further keyword.
                    start = num;
                }
                else if (nf < nc)
                {
                    // The header runs to the first closing parenthesis and the body starts at the
                    // next brace; a quoted string between them becomes the summary comment.
                    int nfstart = cs.IndexOf(")", nf);
                    int nfstart1 = cs.IndexOf("{", nfstart);
                    int ps = cs.IndexOf("\"", nfstart);

                    if (ps > -1 && ps < nfstart1)
                    {
                        ps++;

                        int pe = cs.IndexOf("\"", ps);
                        string comment = cs.Substring(ps, pe - ps);
                        result += string.Format(format, comment);
                    }

                    int fstart = nf + fdef.Length;
                    // ndef keeps the header through the parenthesis, for example double
                    // get_Level(int i); splitting on spaces and parentheses gives the return type
                    // in part[0] and the name in part[1].
                    string ndef = cs.Substring(fstart, nfstart - fstart + 1) + "\n";
                    string[] part = ndef.Split(new char[] { ' ', '(' }, StringSplitOptions.RemoveEmptyEntries);

                    // Names starting with get_ or set_ are accessors: the first accessor of a name
                    // puts a Wrapper field at the very front of result, each accessor adds an
                    // initialiser line to gd, and the accessor itself becomes private.
                    if (part.Length > 0 && (part[1].StartsWith("get_") || part[1].StartsWith("set_")))
                    {
                        string cf = part[1].Substring(0, 4);
                        string varname = part[1].Remove(0, 4);
                        string vartype = part[0];

                        if (!names.Contains(varname))
                        {
                            result = string.Format("public Wrapper<{0}> {1} = new Wrapper<{0}>();\n", vartype, varname) + result;

                            names.Add(varname);
                        }

                        int spos = ndef.IndexOf("(");
                        int epos = ndef.IndexOf(")", spos);
                        int cnt = 0;

                        // cnt counts comma-separated parameters, so double get_Level(int i) gives
                        // cnt 1 and the line Level._invoke1 = new
                        // WrapperDelegate1<double>(get_Level); a setter uses cnt minus one,
                        // leaving out its value parameter.
                        if (epos - spos > 1)
                            cnt = ndef.Substring(spos + 1, epos - spos - 1).Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Length;

                        if (cf == "get_")
                            gd += string.Format("{0}._invoke{1} = new WrapperDelegate{1}<{2}>(get_{0});\n", varname, cnt, vartype);
                        else
                            gd += string.Format("{0}._set{1} = new WrapperDelegateSet{1}<{2}>(set_{0});\n", varname, cnt - 1, vartype);

                        result += "private " + ndef;
                    }
                    else
                    {
                        result += "public " + ndef;
                    }


                    // The body ends at the nearest following endregion, global or exported text,
                    // or at the end of the file, so a function's body takes in everything up to
                    // the next declaration.
                    int nfend1 = cs.IndexOf("endregion", nfstart1);
                    if (nfend1 == -1)
                        nfend1 = int.MaxValue;

                    int nfend2 = cs.IndexOf("global ", nfstart1);
                    if (nfend2 == -1)
                        nfend2 = int.MaxValue;

                    int nfend3 = cs.IndexOf("exported", nfstart1);
                    if (nfend3 == -1)
                        nfend3 = int.MaxValue;

                    int nfend = Math.Min(nfend1, Math.Min(nfend2, nfend3));

                    if (nfend == int.MaxValue)
                        nfend = cs.Length;

                    string body = cs.Substring(nfstart1, nfend - nfstart1);

                    // These are plain text substitutions over the whole body, string literals
                    // included: <> becomes !=, [] is dropped, ][ becomes a comma so a[i][j] reads
                    // a[i,j], and every occurrence of function becomes private.
                    body = body.Replace("};", "}");
                    body = body.Replace("<>", "!=");
                    body = body.Replace("[]", "");
                    body = body.Replace("][", ",");
                    body = body.Replace("function", "private");

                    //add missing semicolons
                    int nfe = body.IndexOf("else");

                    // Inserts a semicolon before each else whose preceding non-whitespace
                    // character is not a closing brace; the next search starts two characters on,
                    // to step past the inserted semicolon and the else just handled.
                    while (nfe > -1)
                    {
                        int prev = nfe - 1;

                        while (prev >= 0 && (body[prev] == ' ' || body[prev] == '\n' || body[prev] == '\t' || body[prev] == '\r'))
                            prev--;

                        if (body[prev] != '}')
                            body = body.Insert(nfe, ";");

                        nfe = body.IndexOf("else", nfe + 2);
                    }

                    // convert dates
                    int ido = body.IndexOf("D'");

                    // Each date literal D'x' is replaced by DateTime.Parse("x").Ticks, with the
                    // text between the quotes kept as it is.
                    while (ido > -1)
                    {
                        int ide = body.IndexOf("'", ido + 2);
                        string dates = body.Substring(ido + 2, ide - ido - 2);
                        body = body.Remove(ido, ide - ido + 1);
                        body = body.Insert(ido, string.Format("DateTime.Parse(\"{0}\").Ticks", dates));
                        ido = body.IndexOf("D'", ido + 1);
                    }

                    result += body;

                    // Searching resumes one character before the terminator, so the keyword that
                    // ended this body is found on the next pass.
                    start = nfend - 1;
                }
                else
                    break;
            }

            if (gd.Length > 0)
            {
                // All collected initialiser lines go into one Init method, appended after
                // everything else.
                result += "private void Init()\n{\n" + gd + "}\n";
            }

            // Type renames run over the whole output as text: color becomes int and datetime
            // becomes long, including inside Wrapper type arguments.
            result = result.Replace("color ", "int ");
            result = result.Replace("datetime ", "long ");
            result = result.Replace("<datetime>", "<long>");

            string fileName = System.IO.Path.GetFileName(file);
            // The output keeps the input's file name but is always written to the root of drive C
            // as UTF-8, replacing any file of that name there.
            System.IO.File.WriteAllText(@"C:\" + fileName, result, System.Text.Encoding.UTF8);
        }
    }//class
}
