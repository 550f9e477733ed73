/*
 * Exception that carries a CodeItem, a cs string exposed through a Source property that hides
 * Exception.Source, and an ip value stored alongside them.
 */
using Bytecode;
using System;

namespace ProjectModel
{
    internal class CodeItemException : Exception
    {
        private CodeItem codeItem;

        private string source;

        private int instructionPointer;

        internal CodeItem CodeItem
        {
            get
            {
                return this.codeItem;
            }
        }

        internal new string Source
        {
            get 
            {
                return this.source; 
            }
        }

        internal CodeItemException(string cs, int ip, CodeItem codeItem, string message):
            base (message)
        {
            this.codeItem = codeItem;
            this.source = cs;
            this.instructionPointer = ip;
        }
    }
}
