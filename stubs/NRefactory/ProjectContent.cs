// Stand-in for the code-completion library that comes with the syntax tree library (see TextLocation.cs): the
// contents of the assemblies a script references, which the script module (018 App/Scripting/ScriptModule.cs)
// gathers for the editor's completion. Only what the module calls: a project content with its list of referenced
// assembly contents, a registry that reads each assembly once (mscorlib first), and the reader that loads one.
// An assembly's content here is its file and its assembly name; a file that is no .NET assembly throws on reading,
// as the module expects (it skips such files).
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace CodeCompletion
{
    /// <summary>The content of one referenced assembly.</summary>
    public class AssemblyContent
    {
        public AssemblyContent(string fileName)
        {
            FileName = fileName;
            Name = AssemblyName.GetAssemblyName(fileName);
        }

        public string FileName { get; private set; }

        public AssemblyName Name { get; private set; }

        public override string ToString()
        {
            return Name.FullName;
        }
    }

    /// <summary>The completion content of a script: the assemblies it references.</summary>
    public class ProjectContent
    {
        private readonly List<AssemblyContent> referencedContents = new List<AssemblyContent>();

        public List<AssemblyContent> ReferencedContents
        {
            get { return referencedContents; }
        }

        public void AddReferencedContent(AssemblyContent content)
        {
            if (content != null && !referencedContents.Contains(content))
                referencedContents.Add(content);
        }
    }

    /// <summary>The assembly contents read so far, one per file, shared by the script modules.</summary>
    public class ProjectContentRegistry
    {
        private readonly Dictionary<string, AssemblyContent> contents = new Dictionary<string, AssemblyContent>(StringComparer.OrdinalIgnoreCase);
        private AssemblyContent mscorlib;

        public AssemblyContent Mscorlib
        {
            get
            {
                if (mscorlib == null)
                    mscorlib = Get(typeof(object).Assembly.Location);
                return mscorlib;
            }
        }

        internal AssemblyContent Get(string fileName)
        {
            string key = Path.GetFullPath(fileName);
            lock (contents)
            {
                AssemblyContent content;
                if (!contents.TryGetValue(key, out content))
                {
                    content = new AssemblyContent(key);
                    contents[key] = content;
                }
                return content;
            }
        }
    }

    /// <summary>Reads the content of an assembly file through the registry, which keeps it.</summary>
    public static class AssemblyReader
    {
        public static AssemblyContent LoadAssembly(string fileName, ProjectContentRegistry registry)
        {
            return registry.Get(fileName);
        }
    }
}
