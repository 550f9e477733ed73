namespace TableAlerts
{
    /// <summary>The name an action shows in the alert editor, and its code (see GetActionLabel).</summary>
    public abstract partial class AlertAction2
    {
        protected string cya;

        public abstract int GetActionCode();
    }
}
