// Stand-in for the syntax tree library's declarations (see TextLocation.cs): the compilation unit, namespaces,
// types, methods and constructors (both MethodLikeMember: a name, modifiers, parameters and a body), parameters
// and type references. The modifier and parameter-modifier kinds are the program's VisualFlags and VisualOptions.
using System.Collections.Generic;
using Trading.Parser;

namespace Visuals
{
    /// <summary>The kind of a type declaration.</summary>
    public enum ClassType
    {
        Class,
        Module,
        Interface,
        Struct,
        Enum
    }

    /// <summary>The root of a parsed script: its usings, namespaces and types are its Children.</summary>
    public class CompilationUnit : AbstractNode
    {
        public override object AcceptVisitor(IAstVisitor visitor, object data)
        {
            return visitor.VisitCompilationUnit(this, data);
        }
    }

    /// <summary>namespace Name { ... }: its types are its Children.</summary>
    public class NamespaceBlock : AbstractNode
    {
        public NamespaceBlock(string name)
        {
            Name = name;
        }

        public string Name { get; set; }

        public override object AcceptVisitor(IAstVisitor visitor, object data)
        {
            return visitor.VisitNamespaceBlock(this, data);
        }
    }

    /// <summary>A class, struct, interface or enum: its members are its Children.</summary>
    public class TypeDeclaration : AbstractNode
    {
        private readonly List<TypeReference> baseTypes = new List<TypeReference>();

        public TypeDeclaration(string name, ClassType type)
        {
            Name = name;
            Type = type;
        }

        public string Name { get; set; }

        public ClassType Type { get; set; }

        public VisualFlags Modifier { get; set; }

        /// <summary>The base class and interfaces, as written.</summary>
        public List<TypeReference> BaseTypes
        {
            get { return baseTypes; }
        }

        public override object AcceptVisitor(IAstVisitor visitor, object data)
        {
            return visitor.VisitTypeDeclaration(this, data);
        }
    }

    /// <summary>A method or a constructor: its name, modifiers, parameters and body.</summary>
    public abstract class MethodLikeMember : AbstractNode
    {
        private readonly List<ParameterDeclaration> parameters = new List<ParameterDeclaration>();
        private BlockStatement body;

        protected MethodLikeMember(string name)
        {
            Name = name;
        }

        public string Name { get; set; }

        public VisualFlags Modifier { get; set; }

        public List<ParameterDeclaration> Parameters
        {
            get { return parameters; }
        }

        public BlockStatement Body
        {
            get { return body; }
            set { body = Adopt(value); }
        }

        protected override IEnumerable<IVisualNode> GetPropertyNodes()
        {
            foreach (ParameterDeclaration parameter in parameters)
                yield return parameter;
            yield return body;
        }
    }

    public class MethodDeclaration : MethodLikeMember
    {
        public MethodDeclaration(string name)
            : base(name)
        {
        }

        /// <summary>The return type.</summary>
        public TypeReference TypeReference { get; set; }

        public override object AcceptVisitor(IAstVisitor visitor, object data)
        {
            return visitor.VisitMethodDeclaration(this, data);
        }
    }

    public class ConstructorDeclaration : MethodLikeMember
    {
        public ConstructorDeclaration(string name)
            : base(name)
        {
        }

        public override object AcceptVisitor(IAstVisitor visitor, object data)
        {
            return visitor.VisitConstructorDeclaration(this, data);
        }
    }

    /// <summary>
    /// A parameter: its type, name and modifier (ref, out ...). The two renderings that read it call the type
    /// TypeReference and Type, the modifier ParamModifier and Modifier.
    /// </summary>
    public class ParameterDeclaration : AbstractNode
    {
        public ParameterDeclaration(TypeReference typeReference, string parameterName)
        {
            TypeReference = typeReference;
            ParameterName = parameterName;
        }

        public TypeReference TypeReference { get; set; }

        public string ParameterName { get; set; }

        public VisualOptions ParamModifier { get; set; }

        public override object AcceptVisitor(IAstVisitor visitor, object data)
        {
            return visitor.VisitParameterDeclaration(this, data);
        }
    }

    /// <summary>
    /// A type as written in the source. Type is the full name for the C# keywords (int -> System.Int32, as
    /// BuiltInTypes maps them) and the name as written otherwise (var stays var); Keyword keeps the keyword.
    /// </summary>
    public class TypeReference : AbstractNode
    {
        /// <summary>The C# type keywords and the types they stand for.</summary>
        public static readonly Dictionary<string, string> BuiltInTypes = new Dictionary<string, string>
        {
            { "bool", "System.Boolean" },
            { "byte", "System.Byte" },
            { "sbyte", "System.SByte" },
            { "char", "System.Char" },
            { "decimal", "System.Decimal" },
            { "double", "System.Double" },
            { "float", "System.Single" },
            { "int", "System.Int32" },
            { "uint", "System.UInt32" },
            { "long", "System.Int64" },
            { "ulong", "System.UInt64" },
            { "short", "System.Int16" },
            { "ushort", "System.UInt16" },
            { "object", "System.Object" },
            { "string", "System.String" },
            { "void", "System.Void" }
        };

        public TypeReference(string type)
        {
            string fullName;
            if (type != null && BuiltInTypes.TryGetValue(type, out fullName))
            {
                Keyword = type;
                Type = fullName;
            }
            else
            {
                Type = type;
            }
        }

        /// <summary>A keyword type with its full name given (new TypeReference("object", "System.Object")).</summary>
        public TypeReference(string keyword, string systemType)
        {
            Keyword = keyword;
            Type = systemType;
        }

        public string Type { get; set; }

        /// <summary>The C# keyword the type was written with, or null.</summary>
        public string Keyword { get; set; }

        public override object AcceptVisitor(IAstVisitor visitor, object data)
        {
            return visitor.VisitTypeReference(this, data);
        }

        public override string ToString()
        {
            return Keyword ?? Type;
        }
    }
}
