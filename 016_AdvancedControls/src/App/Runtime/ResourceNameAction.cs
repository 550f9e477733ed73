/*
 * Void delegate type that acts on a single name string.
 */
namespace App.Runtime
{
    public delegate void ResourceNameAction(string name);
}
