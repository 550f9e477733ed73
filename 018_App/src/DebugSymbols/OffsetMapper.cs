/*
 * Maps an offset to its address; IDebugReader.Read takes one with each method body.
 */
namespace DebugSymbols
{
    public delegate MappedAddress OffsetMapper(int offset);
}
