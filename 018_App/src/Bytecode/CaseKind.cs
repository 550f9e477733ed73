namespace Bytecode
{
	/// <summary>
	/// The kind of a switch case (CaseDescriptor): a constant case compares with its value.
	/// </summary>
	public enum CaseKind
	{
		Constant = 0
	}
}
