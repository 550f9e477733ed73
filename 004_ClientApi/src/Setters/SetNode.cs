/*
 * Defines a command node matched by "set" whose only child is a value node, one branch of a
 * command tree.
 */
using Model;

namespace Setters
{
    class SetNode : Command // Set
    {
        override public System.Collections.Generic.List<Command> SubCommands
        {
            get
            {
                return _subHandlers;
            }
        }

        // JSON path to match
        override public System.Collections.Generic.List<string> Aliases
        {
            get
            {
                // Built fresh on every read, so an edit by a caller is lost and never reaches this
                // node.
                return new System.Collections.Generic.List<string>() { "set" };
            }
        }

        //Node tree for this path in the json
        private readonly System.Collections.Generic.List<Command> _subHandlers
            = new System.Collections.Generic.List<Command>()
            {
                new ValueNode()
            };
    }
}
