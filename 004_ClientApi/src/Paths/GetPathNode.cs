/*
 * Defines a command node matched by "get" whose children are a key node and an index node, one
 * branch of a command tree.
 */
using Model;

namespace Paths
{
    class GetPathNode : Command
    {
        override public System.Collections.Generic.List<Command> SubCommands
        {
            get
            {
                // The children are created once per instance by the field initializer below and
                // returned unchanged.
                return _subHandlers;
            }
        }

        // JSON path to match
        override public System.Collections.Generic.List<string> Aliases
        {
            get
            {
                return new System.Collections.Generic.List<string>() { "get" };
            }
        }

        //Node tree for this path in the json
        private readonly System.Collections.Generic.List<Command> _subHandlers
            = new System.Collections.Generic.List<Command>()
            {
                new KeyNode(), new IndexNode()
            };
    }
}
