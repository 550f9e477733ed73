/*
 * VarianceMask 3 selects NonVariant, Covariant or Contravariant; SpecialConstraintMask 28 covers
 * the three constraint bits 4, 8 and 16.
 */
using System;

namespace Common.Model
{
	[Flags]
	public enum PaymentFlags : ushort
	{
		VarianceMask = 3,
		NonVariant = 0,
		Covariant = 1,
		Contravariant = 2,
		SpecialConstraintMask = 28,
		ReferenceTypeConstraint = 4,
		NotNullableValueTypeConstraint = 8,
		DefaultConstructorConstraint = 16
	}

}
