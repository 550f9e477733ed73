/*
 * Represents a type with no members: it is not generic, has no declaring type, and each member
 * query returns a new empty list.
 */
namespace CodeModel
{
	public sealed class EmptyTypeDefinition : TypeDescriptorBase
	{
		/// <summary>
		/// Any two instances are equal, so the constant hash of zero stays consistent with
		/// equality.
		/// </summary>
		public override bool Equals(object o)
		{
			return o is EmptyTypeDefinition;
		}

		public override int GetHashCode()
		{
			return 0;
		}

		public override bool IsGenericType
		{
			get
			{
				return false;
			}
		}

		public override TypeReference GetDeclaringType()
		{
			return null;
		}

		/// <summary>
		/// A fresh list per call means a caller adding to it changes no other result.
		/// </summary>
		public override System.Collections.Generic.List<IMethodInfo> GetMethods()
		{
			return new System.Collections.Generic.List<IMethodInfo>();
		}

		public override System.Collections.Generic.List<IPropertyInfo> GetProperties()
		{
			return new System.Collections.Generic.List<IPropertyInfo>();
		}

		public override System.Collections.Generic.List<IVariableInfo> GetFields()
		{
			return new System.Collections.Generic.List<IVariableInfo>();
		}

		public override System.Collections.Generic.List<IEventInfo> GetEvents()
		{
			return new System.Collections.Generic.List<IEventInfo>();
		}

		public EmptyTypeDefinition()
		{
		}

		public static readonly EmptyTypeDefinition Instance = new EmptyTypeDefinition();
	}
}
