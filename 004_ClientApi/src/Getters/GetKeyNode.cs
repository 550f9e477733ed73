/*
 * Defines a command node matched by "get", with field, length and slice nodes as its children,
 * forming one branch of a command tree.
 */
using Model;

namespace Getters
{
    class GetKeyNode : Command // Get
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
                // A new list is built on every read, so a caller that edits it never changes this
                // node's aliases.
                return new System.Collections.Generic.List<string>() { "get" };
            }
        }

        //Node tree for this path in the json
        private readonly System.Collections.Generic.List<Command> _subHandlers
            = new System.Collections.Generic.List<Command>()
            {
                new FieldNode(), new LengthNode(), new SliceNode()
            };
    }
}
