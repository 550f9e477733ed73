/*
 * Message channels, each with a Description text. Unspecified is -1 with an empty description, so
 * the rest count up from Voice at 0. Inserting a member shifts every later value; Other, for
 * example, is 12 and Realtick is 13.
 */
using System.ComponentModel;

namespace Trading.Orders
{
    public enum MessengerType
    {
        [Description("")]
        Unspecified = -1,

        [Description("Voice")]
        Voice,

        [Description("Symphony")]
        Symphony,

        [Description("Email")]
        Email,

        [Description("Bloomberg")]
        Bloomberg,

        [Description("Result of option expiry")]
        ResultOfOptionExpiry,

        [Description("Option Exercise")]
        OptionExercise,

        [Description("Reuters messenger")]
        ReutersMessenger,

        [Description("Online")]
        Online,

        [Description("OE")]
        OE,

        /// <summary>
        /// Results of processing the corporate action.
        /// </summary>
        [Description("Corporate Action")]
        CorporateAction,

        [Description("TT")]
        TT,

        [Description("CQG")]
        CQG,

        [Description("Other")]
        Other,

        [Description("Realtick")]
        Realtick
    }
}
