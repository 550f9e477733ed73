/*
 * Defines the command node matched by "heatmap", which has a get node and a set node beneath it in
 * the command tree.
 */
using Model;

namespace Heatmaps
{
    class HeatmapNode : Command
    {
        override public System.Collections.Generic.List<Command> SubCommands
        {
            get
            {
                // Returns the same list every call, so a caller that edits it changes this node's
                // children.
                return _subHandlers;
            }
        }

        // JSON path to match
        override public System.Collections.Generic.List<string> Aliases
        {
            get
            {
                return new System.Collections.Generic.List<string>() { "heatmap" };
            }
        }

        //Node tree for this path in the json
        private readonly System.Collections.Generic.List<Command> _subHandlers
            = new System.Collections.Generic.List<Command>()
            {
                new Getters.GetKeyNode(), new Setters.SetNode(),
            };
    }
}
