/*
 * Holds one position value as text, tagged with its PositionInfoTypeEnum type, with separate label
 * and value strings for the default, long and short forms; every property is a plain settable
 * field.
 */
using System;

namespace com.TalnoNor.Trading.controls.element.PositionInfoControl
{
    [System.Reflection.Obfuscation(ApplyToMembers = true, Exclude = true)]
    public class FormattedPositionText
    {
        public PositionInfoTypeEnum Type { get; set; }
        public string LabelText { get; set; }
        public string ValueText { get; set; }
        public string LongLabelText { get; set; }
        public string LongValueText { get; set; }
        public string ShortLabelText { get; set; }
        public string ShortValueText { get; set; }

        public FormattedPositionText()
        {

        }
    }
}
