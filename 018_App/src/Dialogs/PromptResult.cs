/*
 * Prompt outcomes: None is 0, then OK through No take 1 to 7.
 */
namespace Dialogs
{
	public enum PromptResult
	{
		None = 0,
		OK,
		Cancel,
		Abort,
		Retry,
		Ignore,
		Yes,
		No
	}
}
