namespace App.ConnectionSetup
{
    partial class TooltipPlacement
    {
        /// <summary>The tooltip window the placement is for.</summary>
        public Screens.Tooltiper Tooltiper;
    }
}
