namespace ScriptSupport;

using System.Collections.Generic;
using System.Diagnostics;
using Runtime.Script;

/// <summary>
/// Данные профилирования оператора скрипта
/// </summary>
public class StatementProfile
{
    public int    Id;
    public int    StartX;
    public int    StartY;
    public int    EndX;
    public int    EndY;
    public string Signature;
    public long   StartTicks;
    public long   EndTicks;
    /// <summary>
    /// How often the statement ran, and the ticks all its runs took (ICSharpScript.OnBeginStatement/OnEndStatement).
    /// </summary>
    public int    timesCalled;
    public long   ticks;

    // The profiler panel's names: the statement's start line and column, end column, calls,
    // working time (ticks) and the function it belongs to.
    public int    StartLine => StartX;
    public int    StartColumn => StartY;
    public int    EndColumn => EndY;
    public int    CallNbr => timesCalled;
    public long   WorkingTime => ticks;
    public long   TotalTime => ticks;
    public int    HitCount => timesCalled;
    public int    Line => StartX;

    public Dictionary<long, Stopwatch> Stopwatches = new Dictionary<long, Stopwatch>();

    /// <summary>
    /// this. is required because the parameter has the same name as the field.
    /// </summary>
    public StatementProfile(int id, int startX, int startY, int endX, int endY, string Signature)
    {
        Id             = id;
        StartX         = startX;
        StartY         = startY;
        EndX           = endX;
        EndY           = endY;
        this.Signature = Signature;
    }

    /// <summary>
    /// Операторы профилирования скрипта
    /// </summary>
    /// <param name="script">Скрипт</param>
    public static Dictionary<int, StatementProfile> GetProfilingStatements(CSharpScript script)
    {
        // A null script gives null rather than an empty map.
        if(script == null)
            return null;

        // This is the script's own dictionary, so changes made through it affect the script's
        // profiling data.
        return script.profilingStatements;
    }
}
