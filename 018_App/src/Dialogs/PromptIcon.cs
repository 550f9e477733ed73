/*
 * Icon codes in which synonyms share the values 16, 48 and 64.
 */
namespace Dialogs
{
	public enum PromptIcon
	{
		None = 0,
		Error = 16,
		Hand = 16,
		Stop = 16,
		Question = 32,
		Exclamation = 48,
		Warning = 48,
		Asterisk = 64,
		Information = 64
	}
}
