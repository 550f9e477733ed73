using Bytecode;
using Runtime.Shared.Interfaces;

namespace ProjectModel
{
    /// <summary>
    /// A slot of the interpreter's value stack as the debugger shows it ("FP 0", "FP 1" ... of
    /// ErrorReporter.BuildLocalVariables): reads and writes the slot in place.
    /// </summary>
    internal class StackItemRef : ValueProxy
    {
        private readonly ValueStack stack;
        private readonly int index;

        internal StackItemRef(ValueStack stack, int index)
        {
            this.stack = stack;
            this.index = index;
        }

        public override object GetValue()
        {
            return stack[index];
        }

        public override bool SetValue(object value)
        {
            stack[index] = value;
            return true;
        }
    }
}
