/*
 * Predicate delegate answering whether something with the given name exists.
 */
namespace App.Runtime
{
    public delegate bool ResourceExistsCheck(string name);
}
