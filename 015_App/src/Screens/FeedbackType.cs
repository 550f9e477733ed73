namespace Screens
{
    /// <summary>
    /// What the user sends with the feedback screen (BugReportForm): a bug report, a feature request
    /// or a question, in the order its type box lists them.
    /// </summary>
    public enum FeedbackType
    {
        Bug,
        Request,
        Question
    }
}
