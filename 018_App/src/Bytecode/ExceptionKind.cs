namespace Bytecode
{
	/// <summary>
	/// What went wrong in the interpreter (ScriptException.ExceptionType): a pop from an empty
	/// value stack, or a reference to a data area that is not there.
	/// </summary>
	internal enum ExceptionKind
	{
		StackUnderflow = 0,
		DataAccess = 1
	}
}
