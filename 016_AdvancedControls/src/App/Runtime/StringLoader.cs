/*
 * Delegate type that maps a name string to a string result.
 */
namespace App.Runtime
{
    public delegate string StringLoader(string name);
}
