/*
 * Declares a [Flags] int enum of single bits Bit0 to Bit22, two aliases, and GroupN masks that
 * each combine several bits.
 */
using System;

namespace Visuals
{
    [Flags]
    public enum VisualFlags:int
    {
        None=0,
        Bit0=1,
        Bit1=2,
        Bit2=4,
        Bit3=8,
        Bit4=16,
        /// <summary>
        /// Bit4Alias repeats 16, so it is Bit4 under another name and ToString may print either
        /// name.
        /// </summary>
        Bit4Alias=16,
        Bit5=32,
        Bit6=64,
        Bit7=128,
        Bit8=256,
        Bit9=512,
        Bit10=1024,
        // Modifiers in the order private, internal, protected, public, abstract, virtual, sealed,
        // static (Bit7), override, readonly, const (Bit10).
        Static=Bit7,
        Const=Bit10,
        Bit11=2048,
        Bit12=4096,
        Bit13=8192,
        Bit14=16384,
        Bit15=32768,
        Bit16=65536,
        Bit17=131072,
        Bit18=262144,
        Bit19=524288,
        /// <summary>
        /// No member is 1048576 (bit 20), so ToString falls back to the plain number for any value
        /// that holds that bit.
        /// </summary>
        Bit21=2097152,
        Bit22=4194304,
        /// <summary>
        /// The groups are masks: Group1 = 15 = Bit0|Bit1|Bit2|Bit3, and Group4 = 2063 = 2048 + 15
        /// adds Bit11. Group1 and Group3 are equal, as are Group4 to Group7 and Group22.
        /// </summary>
        Group1=15,
        Group2=6367,
        Group3=15,
        Group4=2063,
        Group5=2063,
        Group6=2063,
        Group7=2063,
        Group8=68095,
        Group9=67599,
        Group10=67599,
        Group11=4525055,
        Group12=67599,
        Group13=67720,
        Group14=2048,
        Group15=67584,
        Group16=4524544,
        Group17=2048,
        Group18=543375,
        Group19=10751,
        Group20=10623,
        Group21=8328,
        Group22=2063,
        Group23=6159,
        Group24=41088,
        Group25=40960,
        Group26=8207
    }
}
