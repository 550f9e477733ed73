/*
 * Holds a button's translation keys, a default flag and a width. Text and ToolTip call
 * Charting.Localization2.Translate on every read, so they return whatever that call gives at the
 * time rather than a value fixed at construction.
 */
namespace OrderTypes
{
    public class ActionButton
    {
        #region

        private readonly string textKey;
        private readonly string toolTipKey;
        private double width;
        private bool isDefault;

        #endregion

        #region

        public bool IsDefault
        {
            get { return isDefault; }
            set { isDefault = value; }
        }

        public string Text
        {
            get { return Charting.Localization2.Translate(textKey); }
        }

        public string ToolTip
        {
            get { return Charting.Localization2.Translate(toolTipKey); }
        }

        public double Width
        {
            get { return width; }
            set { width = value; }
        }

        #endregion

        #region

        /// <summary>
        /// Keys are stored as given and no lookup happens here.
        /// </summary>
        public ActionButton(string buttonTextKey, string buttonToolTipKey)
        {
            textKey = buttonTextKey;
            toolTipKey = buttonToolTipKey;
        }

        #endregion
    }
}
