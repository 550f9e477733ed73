/*
 * Runtime script error that stores an ExceptionKind, fixed at construction, and puts that kind's
 * name in front of the base message whenever Message is read.
 */
using Bytecode;

namespace Bytecode
{
	internal class ScriptException : System.Exception
	{
		private ExceptionKind exceptionKind;

		internal ExceptionKind ExceptionType
		{
			get
			{
				return exceptionKind;
			}
		}

		public override string Message
		{
			get
			{
				return "Exception type" + exceptionKind.ToString() + " " + base.Message;
			}
		}

		internal ScriptException(ExceptionKind exceptType, string message)
			: base(message)
		{
			exceptionKind = exceptType;
		}
	}
}
