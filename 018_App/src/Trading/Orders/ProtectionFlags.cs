/*
 * Carries three boolean flags that are fixed once the object is made, because the private setters
 * leave the three-argument constructor as the only place that sets them.
 */
namespace Trading.Orders
{
    public class ProtectionFlags
    {
        private bool isQuickSlTp;
        public bool IsQuickSlTp
        {
            get { return isQuickSlTp; }
            private set { isQuickSlTp = value; }
        }
        private bool isSlSelected;
        public bool IsSlSelected
        {
            get { return isSlSelected; }
            private set { isSlSelected = value; }
        }
        private bool isTpSelected;
        public bool IsTpSelected
        {
            get { return isTpSelected; }
            private set { isTpSelected = value; }
        }
        public ProtectionFlags(bool isQuickSlTp, bool isSlSelected, bool isTpSelected)
        {
            IsQuickSlTp = isQuickSlTp;
            IsSlSelected = isSlSelected;
            IsTpSelected = isTpSelected;
        }
        /// <summary>
        /// Leaves all three flags false, the default for bool.
        /// </summary>
        public ProtectionFlags() { }
    }
}
