/*
 * Describes one chart action as a type, an untyped Details payload and a CloseWhenDone flag. The
 * private constructor means instances come from the static factories only. Every factory method
 * passes its three arguments unchanged to Create, so the factories differ only in name.
 */
namespace Charting
{
    /// <summary>
    /// Advanced chart action descriptor
    /// </summary>
    public class ChartAction
    {
        /// <summary>
        /// Action type
        /// </summary>
        public Charting.ChartActionType ActionType;

        /// <summary>
        /// Details object
        /// </summary>
        public object Details = null;

        /// <summary>
        /// Shows whether the action must be closed after action processing.
        /// </summary>
        public bool CloseWhenDone = true;

        /// <summary>
        /// Private, so every instance is built by Create or by a method that forwards to it.
        /// </summary>
        private ChartAction()
        {
        }

        /// <summary>
        /// Gets new advanced chart action
        /// </summary>
        /// <param name="type">Action type</param>
        /// <param name="details">Details</param>
        /// <param name="usualClosing">Close after processing</param>
        /// <returns></returns>
        public static ChartAction Create(Charting.ChartActionType type, object details = null, bool usualClosing = true)
        {
            // With the defaults, Create(type) gives Details null and CloseWhenDone true.
            return new ChartAction { ActionType = type, Details = details, CloseWhenDone = usualClosing };
        }

        /// <summary>
        /// This and the following factories return Create(type, details, usualClosing) and add
        /// nothing.
        /// </summary>
        public static ChartAction CreateAction(Charting.ChartActionType type, object details = null, bool usualClosing = true) { return Create(type, details, usualClosing); }
        public static ChartAction CreateActionInfo(Charting.ChartActionType type, object details = null, bool usualClosing = true) { return Create(type, details, usualClosing); }
        public static ChartAction CreateActionKey(Charting.ChartActionType type, object details = null, bool usualClosing = true) { return Create(type, details, usualClosing); }
        public static ChartAction CreateActionMessage(Charting.ChartActionType type, object details = null, bool usualClosing = true) { return Create(type, details, usualClosing); }
        public static ChartAction CreateEvent(Charting.ChartActionType type, object details = null, bool usualClosing = true) { return Create(type, details, usualClosing); }
        public static ChartAction CreateMenuItem(Charting.ChartActionType type, object details = null, bool usualClosing = true) { return Create(type, details, usualClosing); }
        public static ChartAction ezc(Charting.ChartActionType type, object details = null, bool usualClosing = true) { return Create(type, details, usualClosing); }
        public static ChartAction CreateInstance(Charting.ChartActionType type, object details = null, bool usualClosing = true) { return Create(type, details, usualClosing); }
        public static ChartAction GetNumericCode(Charting.ChartActionType type, object details = null, bool usualClosing = true) { return Create(type, details, usualClosing); }

        #region Fields

        /// <summary>
        /// Static and settable, so these two shared instances are visible to all code and stay null
        /// until assigned.
        /// </summary>
        public static ChartAction Default { get; set; }
        public static ChartAction RightMouseUp { get; set; }

        #endregion

        #region Fields

        /// <summary>
        /// Action is separate from the ActionType field; Create sets only ActionType, so Action
        /// keeps its default value.
        /// </summary>
        public Charting.ChartActionType Action { get; set; }

        #endregion
    }
}
