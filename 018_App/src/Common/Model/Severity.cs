/*
 * Action codes numbered 1 to 15 in order; no member is zero, the default value.
 */
namespace Common.Model
{
	public enum Severity : ushort
	{
		Request = 1,
		Demand,
		Assert,
		Deny,
		PermitOnly,
		LinkDemand,
		InheritDemand,
		RequestMinimum,
		RequestOptional,
		RequestRefuse,
		PreJitGrant,
		PreJitDeny,
		NonCasDemand,
		NonCasLinkDemand,
		NonCasInheritance
	}
}
