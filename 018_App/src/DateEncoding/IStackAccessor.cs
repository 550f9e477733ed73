/*
 * Contract of element operations on an IIndexedStack: load a value or its address, store a value
 * or a reference, remove or clear. Every call takes the stack, an index count, an index base and a
 * flag saying whether failures throw.
 */
namespace DateEncoding
{
    internal interface IStackAccessor
    {
        object LoadElement(IIndexedStack stack, int indexCount, int indexBase, bool throwExceptions);
        object LoadElementAddress(IIndexedStack stack, int indexCount, int indexBase, bool throwExceptions);
        void StoreElement(object value, IIndexedStack stack, int indexCount, int indexBase, bool throwExceptions);
        void StoreElementReference(object value, IIndexedStack stack, int indexCount, int indexBase, bool throwExceptions);
        void RemoveElement(IIndexedStack stack, int indexCount, int indexBase, bool throwExceptions);
        void ClearElement(IIndexedStack stack, int indexCount, int indexBase, bool throwExceptions);
    }
}
