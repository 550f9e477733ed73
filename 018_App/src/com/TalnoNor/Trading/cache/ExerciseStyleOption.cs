/*
 * Serializable option exercise styles, each with a Description that is a dotted key, not display
 * text; European is 0 and the default.
 */
using System;
using System.ComponentModel;

namespace com.TalnoNor.Trading.cache
{
    [Serializable]
    public enum ExerciseStyleOption
    {
        [Description("InstrumentDetailsPanel.OptionExerciseStyle.European")]
        European,
        [Description("InstrumentDetailsPanel.OptionExerciseStyle.American")]
        American,
        [Description("InstrumentDetailsPanel.OptionExerciseStyle.Brazilian")]
        Brazilian
    }
}
