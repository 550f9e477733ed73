/*
 * State-image provider that also takes label clicks and reports a top text offset.
 */
namespace AdvancedControls
{
    public interface ILabeledButton : IStateImageProvider
    {
        void OnLabelClick();

        int TopTextOffset { get; }
	}
}
