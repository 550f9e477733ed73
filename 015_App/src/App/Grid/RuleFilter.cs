/*
 * Holds configuration key strings and a marker, and decides whether a rule is visible by comparing
 * the rule's English translation against that marker.
 */
namespace App.Grid {
    public class RuleFilter
    {
        public const string HiddenMarker = "#hidden#";

        public const string CellWvapAllowedKey = "cell.wvap.allowed";

        public const string FeedbackAllowedKey = "feedback.allowed";

        public const string BugReportMenuKey = "mainMenu.help.bugReport";

        public const string FeatureRequestMenuKey = "mainMenu.help.featureRequest";

        public const string AskQuestionMenuKey = "mainMenu.help.AskQuestion";

        public static bool IsRuleVisible(string rule)
        {
            // A null or empty rule counts as visible without any lookup, and the literal here
            // matches HiddenMarker.
            return string.IsNullOrEmpty(rule) || global::Charting.Localization2.TranslateIn(rule, "en") != "#hidden#";
        }
    }
}
