/*
 * Public callback type with no arguments and no result.
 */
namespace cp
{
	public delegate void VoidHandler();
}
