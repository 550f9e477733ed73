namespace Debugging
{
    /// <summary>
    /// The step a script debugger is asked to take, or the stage a run has reached: Nil is no pending step;
    /// BeforeStart and PassedValidation are the stages before the script's first bar, after which a stepped run
    /// keeps its rows; Continue runs to the next breakpoint, Break pauses at once, the Step* kinds move one
    /// statement; Pause and Stop are a paused and a stopped run.
    /// </summary>
    public enum DebuggingStep
    {
        Nil = 0,
        BeforeStart = 1,
        PassedValidation = 2,
        Continue = 3,
        Break = 4,
        StepInto = 5,
        StepOver = 6,
        StepOut = 7,
        Pause = 8,
        Stop = 9
    }
}
