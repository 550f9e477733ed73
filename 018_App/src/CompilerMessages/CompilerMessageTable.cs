/*
 * Maps each compiler generator return code to an English message and serves lookups through one
 * shared instance that is created when the type is first used. The constructor fills a private
 * Hashtable keyed by the enum values. The enum-typed indexer reads and writes that table, and the
 * static GetMessage looks codes up in it through the shared instance. A code with no entry falls
 * back to the enum member's own name, so a lookup by code yields a string unless a null text was
 * stored on purpose.
 */
using System;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.Collections;
using ScriptCompilerServices;

namespace CompilerMessages
{
	/// <summary>
	/// The class derives from Hashtable, but the shown members keep their data in the separate
	/// messages field. Entries stored through the inherited object-keyed indexer or Add go into the
	/// base table and are not seen by GetMessage or by the enum-typed indexer.
	/// </summary>
	internal class CompilerMessageTable:System.Collections.Hashtable
	{

		/// <summary>
		/// The static initializer builds this before GetMessage first reads it, so the
		/// constructor's entries are all in place for every lookup. The internal constructor still
		/// allows other instances, each with its own independent table.
		/// </summary>
		private static readonly CompilerMessageTable instance=new CompilerMessageTable();

		/// <summary>
		/// Keys are boxed GeneratorReturnCodes values. Hashtable matches them through the enum's
		/// Equals and GetHashCode, so any boxed value equal to a stored one finds its entry.
		/// </summary>
		private Hashtable messages;

		/// <summary>
		/// Each assignment adds or replaces one entry, so if two lines used the same code the later
		/// text would win. The table is complete before the instance can be used, and nothing here
		/// removes entries.
		/// </summary>
		internal CompilerMessageTable()
		{
			messages = new Hashtable();

			// Entries map enum values to texts one by one. The order of these assignments does not
			// affect lookups, and a code left out simply takes the ToString fallback in
			// GetMessage.
			messages[ScriptCompilerServices.CodeGenerator.GeneratorReturnCodes.InvalidProjOption] = "Invalid project option.";

			messages[ScriptCompilerServices.CodeGenerator.GeneratorReturnCodes.FatalNoParseTable] = "Fatal error. Parse table is missing or corrupted. Compiling is impossible.";

			messages[ScriptCompilerServices.CodeGenerator.GeneratorReturnCodes.FatalNoLexAnalyser] = "Fatal error. Token analyzer is missing or currupted. Compiling is impossible. ";

			messages[ScriptCompilerServices.CodeGenerator.GeneratorReturnCodes.LexicalError] = "Invalid token.";

			messages[ScriptCompilerServices.CodeGenerator.GeneratorReturnCodes.SyntaxError] = "Syntaz error.";

			messages[ScriptCompilerServices.CodeGenerator.GeneratorReturnCodes.TerminalExpected] = "Symbol expected.";

			// Unlike the other texts, this one ends with a colon rather than a full stop.
			messages[ScriptCompilerServices.CodeGenerator.GeneratorReturnCodes.SymbolExpected] = "One of the following expected:";
			
			messages[ScriptCompilerServices.CodeGenerator.GeneratorReturnCodes.UnexpectedEndOfFile] = "Unexpected end of file.";

			// Not every code is an error. OK and Warning also get texts, so the same lookup serves
			// success and warning reports.
			messages[ScriptCompilerServices.CodeGenerator.GeneratorReturnCodes.OK] = "Compiled successfully.";

			messages[ScriptCompilerServices.CodeGenerator.GeneratorReturnCodes.Warning] = "Compilation warning.";

			messages[ScriptCompilerServices.CodeGenerator.GeneratorReturnCodes.InternalError] = "Internal translate error.";

			messages[ScriptCompilerServices.CodeGenerator.GeneratorReturnCodes.UnknownAction] = "Unknown action of code generator! Reinstall the program.";
			
			messages[ScriptCompilerServices.CodeGenerator.GeneratorReturnCodes.UsingReservedName] = "Reserved names can not be used as module names.";
			
			messages[ScriptCompilerServices.CodeGenerator.GeneratorReturnCodes.CannotImportFromSelf] = "Can not import own variables/constants/functions .";
			
			messages[ScriptCompilerServices.CodeGenerator.GeneratorReturnCodes.InvalidMaxAttribute] = "MAX attribute of input parameter is invalid.";
			
			messages[ScriptCompilerServices.CodeGenerator.GeneratorReturnCodes.InvalidMinAttribute] = "MIN attribute of input parameter is invalid.";
			
			messages[ScriptCompilerServices.CodeGenerator.GeneratorReturnCodes.MustBeNumeric] = "Numeric value must be present.";

			messages[ScriptCompilerServices.CodeGenerator.GeneratorReturnCodes.ParamtererMustBeDecimal] = "Parameter must be double.";
			
			messages[ScriptCompilerServices.CodeGenerator.GeneratorReturnCodes.MaxMustBeGreaterThatMin] = "MIN attribute can not be greater than MAX";
			
			messages[ScriptCompilerServices.CodeGenerator.GeneratorReturnCodes.IntParamMustHaveZeroDecimal] = "Integer parameter must have integer definition of initial value.";
			
			messages[ScriptCompilerServices.CodeGenerator.GeneratorReturnCodes.IntParamMustHaveIntIncrem] = "Integer parameter can not have real increment.";
			
			messages[ScriptCompilerServices.CodeGenerator.GeneratorReturnCodes.ParameterMustBeVar] = "Constants are not allowed as input parameters.";
			
			messages[ScriptCompilerServices.CodeGenerator.GeneratorReturnCodes.ParameterMustBeInput] = "Only input parametes can have attributes.";
			
			messages[ScriptCompilerServices.CodeGenerator.GeneratorReturnCodes.IncMustBeGreaterZero] = "Increment should be greater than zero.";
			
			messages[ScriptCompilerServices.CodeGenerator.GeneratorReturnCodes.CharNotAlowedAsInput] = "CHAR type is not allowed as input parameter.";

			messages[ScriptCompilerServices.CodeGenerator.GeneratorReturnCodes.IllegalArrayDim] = "Invalid array dimension.";
			
			messages[ScriptCompilerServices.CodeGenerator.GeneratorReturnCodes.IllegalArraySize] = "Invalud array size.";

			messages[ScriptCompilerServices.CodeGenerator.GeneratorReturnCodes.IndistinctArray] = "Indistinct array.";
			
			messages[ScriptCompilerServices.CodeGenerator.GeneratorReturnCodes.DuplicatedName] = "Duplicated names.";
			
			messages[ScriptCompilerServices.CodeGenerator.GeneratorReturnCodes.TypeMismatch] = "Types mismatch.";
			
			messages[ScriptCompilerServices.CodeGenerator.GeneratorReturnCodes.UnknownConstant] = "Unknown constant.";
			
			messages[ScriptCompilerServices.CodeGenerator.GeneratorReturnCodes.IllegalConstantDefinition] = "Illegal definition of constant.";
			
			messages[ScriptCompilerServices.CodeGenerator.GeneratorReturnCodes.IllegalVarDefinition] = "Illegal definition of variable.";
			
			messages[ScriptCompilerServices.CodeGenerator.GeneratorReturnCodes.NumberExpected] = "Number expected.";
			
			messages[ScriptCompilerServices.CodeGenerator.GeneratorReturnCodes.ConstantExpected] = "Constant expected.";
			
			messages[ScriptCompilerServices.CodeGenerator.GeneratorReturnCodes.InputParameterMustBeScalar] = "Arrays can not be used as input parameters.";
			
			messages[ScriptCompilerServices.CodeGenerator.GeneratorReturnCodes.TooManyFormalParameters] = "Too many formal parameters.";
			
			messages[ScriptCompilerServices.CodeGenerator.GeneratorReturnCodes.IllegalFormalParameter] = "Illegal formal parameter.";
			
			messages[ScriptCompilerServices.CodeGenerator.GeneratorReturnCodes.DuplicatedParameter] = "Parametes duplicated.";
			
			messages[ScriptCompilerServices.CodeGenerator.GeneratorReturnCodes.IllegalFunction] = "Illegal fucntion definition.";
			
			messages[ScriptCompilerServices.CodeGenerator.GeneratorReturnCodes.DoubleInEqualExp] = "Doubles can not be compared to equality.";
			
			messages[ScriptCompilerServices.CodeGenerator.GeneratorReturnCodes.BooleanInBitwise] = "Bitwise operations can not be applied to boolean.";

			messages[ScriptCompilerServices.CodeGenerator.GeneratorReturnCodes.DoubleInBitwise] = "Bitwise operations can not be applied to double.";

			messages[ScriptCompilerServices.CodeGenerator.GeneratorReturnCodes.ToIntegerConvertError] = "Can not convert to integer.";
			
			messages[ScriptCompilerServices.CodeGenerator.GeneratorReturnCodes.ToBooleanConvertError] = "Can not convert to boolean.";
			
			messages[ScriptCompilerServices.CodeGenerator.GeneratorReturnCodes.ToDoubleConvertError] = "Can not convert to double.";
			
			messages[ScriptCompilerServices.CodeGenerator.GeneratorReturnCodes.BooleanExpected] = "Boolean expected.";
			
			messages[ScriptCompilerServices.CodeGenerator.GeneratorReturnCodes.IntegerExpected] = "Integer expected.";

			messages[ScriptCompilerServices.CodeGenerator.GeneratorReturnCodes.DoubleExpected] = "Double expected.";
			
			messages[ScriptCompilerServices.CodeGenerator.GeneratorReturnCodes.StringExpected] = "String expected.";

			messages[ScriptCompilerServices.CodeGenerator.GeneratorReturnCodes.CharExpected] = "Char expected.";

			messages[ScriptCompilerServices.CodeGenerator.GeneratorReturnCodes.ColorExpected] = "Color type expected.";

			messages[ScriptCompilerServices.CodeGenerator.GeneratorReturnCodes.DateTimeExpected] = "Datetime type expected.";
			
			messages[ScriptCompilerServices.CodeGenerator.GeneratorReturnCodes.VoidExpected] = "Expression must be void.";

			messages[ScriptCompilerServices.CodeGenerator.GeneratorReturnCodes.NumericTypeExpected] = "Numeric (double or integer) expected.";
			
			messages[ScriptCompilerServices.CodeGenerator.GeneratorReturnCodes.IllegalTypeCombination] = "Types are not compatible.";

			messages[ScriptCompilerServices.CodeGenerator.GeneratorReturnCodes.TypesCanNotBeUsedHere] = "This type can not be used here.";
			
			messages[ScriptCompilerServices.CodeGenerator.GeneratorReturnCodes.UnknownIdentifier] = "Unknown identifier.";
			
			messages[ScriptCompilerServices.CodeGenerator.GeneratorReturnCodes.VariableOrConstantNotDefined] = "Variable or constant is not defined.";
			
			messages[ScriptCompilerServices.CodeGenerator.GeneratorReturnCodes.ArrayNotDefined] = "Array is not defined.";
			
			messages[ScriptCompilerServices.CodeGenerator.GeneratorReturnCodes.UnknownFunction] = "Unknown function.";
			
			messages[ScriptCompilerServices.CodeGenerator.GeneratorReturnCodes.WrongAmountOfIndices] = "Index amount is mismatch.";
			
			messages[ScriptCompilerServices.CodeGenerator.GeneratorReturnCodes.IllegalFunctionCall] = "Illegal function call.";
			
			messages[ScriptCompilerServices.CodeGenerator.GeneratorReturnCodes.DuplicatedLabel] = "Label is duplicated.";
			
			messages[ScriptCompilerServices.CodeGenerator.GeneratorReturnCodes.UnknownLabel] = "Unknown label.";
			
			messages[ScriptCompilerServices.CodeGenerator.GeneratorReturnCodes.BreakIsNotAllowed] = "Break can not be used here.";

			messages[ScriptCompilerServices.CodeGenerator.GeneratorReturnCodes.ContinueNotAllowed] = "Continue can not be used here.";

			messages[ScriptCompilerServices.CodeGenerator.GeneratorReturnCodes.InvalidCaseExpressionType] = "Expression of the switch operator is illegal.";

			messages[ScriptCompilerServices.CodeGenerator.GeneratorReturnCodes.InvalidCaseVariantType] = "Illegal case label.";

			messages[ScriptCompilerServices.CodeGenerator.GeneratorReturnCodes.DuplicatedCases] = "Duplicated cases";

			messages[ScriptCompilerServices.CodeGenerator.GeneratorReturnCodes.ScalarExpected] = "Array can not be used here.";

			messages[ScriptCompilerServices.CodeGenerator.GeneratorReturnCodes.ZeroDivide] = "Division by constant zero.";		
		}

        /// <summary>
        /// The parameter is the enum type, so a call with a GeneratorReturnCodes argument binds
        /// here rather than to the inherited object-keyed Hashtable indexer. The getter casts the
        /// stored object to string; for a code with no entry Hashtable returns null, and the cast
        /// yields null. The setter adds a new entry or overwrites the existing text.
        /// </summary>
        internal string this[ScriptCompilerServices.CodeGenerator.GeneratorReturnCodes retCode]
		{
			get { return (string)messages[retCode]; }
			set { messages[retCode] = value; }
		}
		
		/// <summary>
		/// Checking ContainsKey first keeps the indexer's null for unknown codes from reaching
		/// callers. A code whose text was set to null through the indexer still counts as present
		/// and therefore returns null.
		/// </summary>
		internal static string GetMessage(ScriptCompilerServices.CodeGenerator.GeneratorReturnCodes genCode)
		{
			
			if(!instance.messages.ContainsKey(genCode))
			{
				// Enum ToString gives the member name, for example "ZeroDivide" if that entry were
				// absent. A value that is not a defined member comes out as its number in digits.
				return genCode.ToString();
			}
			else
				return instance[genCode];
            
		}

	}
}
