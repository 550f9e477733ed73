/*
 * Declares four int enums of numbered members only: VisualModeG runs 0 to 8, VisualModeM and
 * VisualModeE run 0 to 3, and VisualModeF runs 0 to 29.
 */
namespace Visuals
{
    public enum VisualModeG:int
    {
        Mode0=0,
        Mode1=1,
        Mode2=2,
        Mode3=3,
        Mode4=4,
        Mode5=5,
        Mode6=6,
        Mode7=7,
        Mode8=8
    }

    public enum VisualModeM:int
    {
        Mode0 = 0,
        Mode1 = 1,
        Mode2 = 2,
        Mode3 = 3
    }

    public enum VisualModeE:int
    {
        Mode0 = 0,
        Mode1 = 1,
        Mode2 = 2,
        Mode3 = 3
    }

    /// <summary>
    /// The thirty members run without gaps, so (VisualModeF)n is a named member for every n from 0
    /// to 29, and Enum.IsDefined is false outside that range.
    /// </summary>
    public enum VisualModeF:int
    {
        Mode0 = 0,
        Mode1 = 1,
        Mode2 = 2,
        Mode3 = 3,
        Mode4 = 4,
        Mode5 = 5,
        Mode6 = 6,
        Mode7 = 7,
        Mode8 = 8,
        Mode9 = 9,
        Mode10 = 10,
        Mode11 = 11,
        Mode12 = 12,
        Mode13 = 13,
        Mode14 = 14,
        Mode15 = 15,
        Mode16 = 16,
        Mode17 = 17,
        Mode18 = 18,
        Mode19 = 19,
        Mode20 = 20,
        Mode21 = 21,
        Mode22 = 22,
        Mode23 = 23,
        Mode24 = 24,
        Mode25 = 25,
        Mode26 = 26,
        Mode27 = 27,
        Mode28 = 28,
        Mode29 = 29
    }
}
