/*
 * Two-value alignment choice, start or end; Start is zero.
 */
namespace AdvancedControls
{
    public enum Alignment
    {
        Start,
        
        End
	}
}
