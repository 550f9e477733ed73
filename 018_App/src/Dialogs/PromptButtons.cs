/*
 * Button sets numbered from OK 0 to RetryCancel 5.
 */
namespace Dialogs
{
	public enum PromptButtons
	{
		OK,
		OKCancel,
		AbortRetryIgnore,
		YesNoCancel,
		YesNo,
		RetryCancel
	}
}
