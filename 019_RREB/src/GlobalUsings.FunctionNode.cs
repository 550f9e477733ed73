// the node of the program's node trees (App.Trees.NodeTree: the account lookup, the connection and
// settings trees, the function and script lookups) is App.Trees.FunctionNode; these files name it ConnectionNode.
global using ConnectionNode = App.Trees.FunctionNode;
