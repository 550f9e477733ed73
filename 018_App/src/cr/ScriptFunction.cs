/*
 * Callback type taking an object array and returning an object.
 */
namespace cr
{
	public delegate object ScriptFunction(object[] args);
}
