using com.TalnoNor.Trading.controls.AdvancedStyle;

namespace GradationScale
{
    /// <summary>
    /// The navigation labels ask for the measured auto size under the name CorrectAutoSizeInfo
    /// (CorrectWidth, CorrectHeight): the label has one switch for it, UseCorrectAutoSize, which
    /// measures the text for both the width and the height.
    /// </summary>
    internal static class LabelAutoSizeNames
    {
        extension(AdvancedLabel label)
        {
            internal LabelAutoSize CorrectAutoSizeInfo => new LabelAutoSize(label);
        }

        internal sealed class LabelAutoSize
        {
            private readonly AdvancedLabel label;

            internal LabelAutoSize(AdvancedLabel label)
            {
                this.label = label;
            }

            /// <summary>The width follows the measured text.</summary>
            public bool CorrectWidth
            {
                get { return label.UseCorrectAutoSize; }
                set { label.UseCorrectAutoSize = value; }
            }

            /// <summary>The height follows the measured text.</summary>
            public bool CorrectHeight
            {
                get { return label.UseCorrectAutoSize; }
                set { label.UseCorrectAutoSize = value; }
            }
        }
    }
}
