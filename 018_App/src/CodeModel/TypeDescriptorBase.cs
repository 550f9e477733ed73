using System.Collections.Generic;

namespace CodeModel
{
    /// <summary>
    /// The base of the code model's type descriptors: whether the type is generic, its declaring type and its
    /// methods, properties, fields and events (EmptyTypeDefinition: the descriptor of no type, with none of them).
    /// </summary>
    public abstract class TypeDescriptorBase
    {
        public abstract bool IsGenericType { get; }

        public abstract TypeReference GetDeclaringType();

        public abstract List<IMethodInfo> GetMethods();

        public abstract List<IPropertyInfo> GetProperties();

        public abstract List<IVariableInfo> GetFields();

        public abstract List<IEventInfo> GetEvents();
    }
}
