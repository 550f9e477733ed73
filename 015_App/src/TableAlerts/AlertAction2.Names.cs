namespace TableAlerts
{
    public abstract partial class AlertAction2
    {
        /// <summary>The action's name (what ToString shows), as the close and cancel actions set it.</summary>
        protected string ActionName
        {
            get { return cya; }
            set { cya = value; }
        }

        /// <summary>Whether the action is on (the base's Enabled), as the close and cancel actions copy it into a clone.</summary>
        public bool ActionState
        {
            get { return Enabled; }
            set { Enabled = value; }
        }
    }
}
