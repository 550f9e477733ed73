/*
 * Generic handler taking an enum command and any number of extra arguments; contravariant in T.
 */
using System;

namespace App.Shared
{
    public interface ICommandHandler<in T> where T : Enum 
    {
        void ProcessCommand(T command, params object[] parameters);
    }
}
