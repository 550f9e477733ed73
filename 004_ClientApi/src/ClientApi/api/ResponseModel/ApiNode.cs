/*
 * Snapshots a tree node's name, selection, visibility, collapse state and two rectangles into
 * properties that only its constructors can set.
 */
using System.Collections.Generic;
using System.Reflection;

namespace ClientApi.api.ResponseModel
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    internal class ApiNode
    {
        public ApiNode(__nd2561c6543a334ef43e96c1e.__ne59f11fb0f43a517106d98cf node, bool addChildNodes = false)
        {
            Name = node.__ne87e609552d703bec882e285;
            Selected = node.__n99a8eafdc74a48790d2b192f;
            Visible = node.__n08068ad98770b287471f0e69;
            Collapsed = node.__n5b099a4f4ebf3868afaaef12;
            DisplayRectangle = node.__n20934fe0751a33e5de791b81;
            CollapseRectangle = node.__n4b7a84c5e4d2d798c1ec68db;
            // When addChildNodes is true, each direct child is wrapped with the default of false,
            // so only one level of children is copied and grandchildren are left out.
            if (addChildNodes)
            {
                foreach (var node1 in node.__n369685a80b46104bc6bf21ba)
                {
                    ChildNodes.Add(new ApiNode(node1));
                }
            }
        }

        public ApiNode(__nd2561c6543a334ef43e96c1e.__n10ef6684f4187f8e21b4dc0c node, bool addChildNodes = false)
        {
            // This overload takes the name from a method call rather than a property; the other
            // fields and the child handling match the first constructor.
            Name = node.__n05cdc857a4c3a5b2802359c3();
            Selected = node.__n99a8eafdc74a48790d2b192f;
            Visible = node.__n08068ad98770b287471f0e69;
            Collapsed = node.__n5b099a4f4ebf3868afaaef12;
            DisplayRectangle = node.__n20934fe0751a33e5de791b81;
            CollapseRectangle = node.__n4b7a84c5e4d2d798c1ec68db;
            if (addChildNodes)
            {
                foreach (var node1 in node.__n369685a80b46104bc6bf21ba)
                {
                    ChildNodes.Add(new ApiNode(node1));    
                }
            }
        }

        public string Name { get; private set; }

        public bool Selected { get; private set; }

        public bool Visible { get; private set; }

        public bool Collapsed { get; private set; }

        public System.Drawing.Rectangle DisplayRectangle { get; private set; }

        public System.Drawing.Rectangle CollapseRectangle { get; private set; }

        /// <summary>
        /// This list is set up before either constructor body runs, so Add works there; it stays
        /// empty unless addChildNodes is true.
        /// </summary>
        public List<ApiNode> ChildNodes { get; private set; } = new List<ApiNode>();
    }
}
