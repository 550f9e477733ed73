using System;
using System.Collections.Generic;

namespace TableItems
{
    /// <summary>
    /// The procedures put off until the session's data is loaded: the main window runs them once it is (StartSession),
    /// in the order they came, each once. Nothing in this build puts one off yet.
    /// </summary>
    public static class ProcedureRunner
    {
        private static readonly Queue<Action> pending = new Queue<Action>();

        public static void Run()
        {
            while (true)
            {
                Action procedure;
                lock (pending)
                {
                    if (pending.Count == 0)
                    {
                        return;
                    }
                    procedure = pending.Dequeue();
                }
                procedure();
            }
        }
    }
}
