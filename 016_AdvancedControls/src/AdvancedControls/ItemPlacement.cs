/*
 * Position of an item in a sequence: first, middle or last.
 */
namespace AdvancedControls
{
    public enum ItemPlacement
    {
        First,
        
        Middle,
        
        Last
	}
}
