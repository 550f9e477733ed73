/*
 * Pairs an interface type with a member name as a key with value equality, for dictionary and set
 * lookups.
 */
namespace CodeModel
{
	using System;

	public sealed class InterfaceMemberKey : IEquatable<InterfaceMemberKey>
	{
		private readonly ITypeInfo interfaceInfo;
		private readonly string memberName;

		public InterfaceMemberKey(ITypeInfo interfaceReference, string memberName)
		{
			this.interfaceInfo = interfaceReference;
			this.memberName = memberName;
		}

		public ITypeInfo Interface
		{
			get
			{
				return this.interfaceInfo;
			}
		}

		public string MemberName
		{
			get
			{
				return this.memberName;
			}
		}

		public InterfaceMemberKey AsKey()
		{
			return this;
		}

		public override int GetHashCode()
		{
			// Both parts must be non-null, otherwise this throws NullReferenceException.
			return this.interfaceInfo.GetHashCode() ^ this.memberName.GetHashCode();
		}

		public override bool Equals(object obj)
		{
			return this.Equals(obj as InterfaceMemberKey);
		}

		public bool Equals(InterfaceMemberKey other)
		{
			if (other == null)
			{
				return false;
			}

			// The interface is compared by reference, so two distinct objects describing the same
			// interface give different keys, while names compare ordinally.
			return (object)this.interfaceInfo == (object)other.interfaceInfo && this.memberName == other.memberName;
		}
	}
}
