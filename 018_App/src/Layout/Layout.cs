/*
 * Holds layout and drawing enums, two flag sets and two node interfaces. Enums without explicit
 * values number their members from 0 in declaration order, so inserting a member mid-list shifts
 * every later value. ILayoutNode builds a tree through Parent and Children and accepts visitors,
 * and INullable reports a null state through a flag.
 */
namespace Layout
{
    using System;
    using System.Collections.Generic;

    public enum Justification
    {
        Justify0,
        Justify1,
        Justify2,
        Justify3
    }

    public enum Direction
    {
        Direction0,
        Direction1,
        Direction2,
        Direction3
    }

    /// <summary>
    /// Each named value is a distinct bit, so members combine with | and are tested with &amp;;
    /// None is 0, and HasFlag(None) is true for any value.
    /// </summary>
    [Flags]
    public enum CaptureFlags
    {
        None = 0,
        Capture1 = 1,
        Capture2 = 2,
        Capture4 = 4,
        Capture8 = 8,
        Capture16 = 16
    }

    public enum ColorRole
    {
        Role0,
        Role1,
        Role2,
        Role3,
        Role4,
        Role5,
        Role6,
        Role7,
        Role8,
        Role9,
        Role10,
        Role11,
        Role12,
        Role13,
        Role14
    }

    public enum CommandKind
    {
        Command0,
        Command1,
        Command2,
        Command3,
        Command4,
        Command5,
        Command6,
        Command7,
        Command8,
        Command9,
        Command10,
        Command11,
        Command12,
        Command13,
        Command14,
        Command15,
        Command16,
        Command17,
        Command18,
        Command19,
        Command20,
        Command21,
        Command22,
        Command23,
        Command24,
        Command25
    }

    public enum ScaleMode
    {
        Mode0,
        Mode1,
        Mode2,
        Mode3
    }

    public enum PaletteKind
    {
        Tone0,
        Tone1,
        Tone2,
        Tone3,
        Tone4,
        Tone5,
        Tone6,
        Tone7,
        Tone8,
        Tone9,
        Tone10
    }

    public enum Anchor
    {
        TopLeft,
        TopRight,
        BottomLeft,
        BottomRight
    }

    /// <summary>
    /// The values run clockwise from Up (0) to Left (3), so (value + 1) % 4 gives the next
    /// direction clockwise.
    /// </summary>
    public enum Orientation
    {
        Up,
        Right,
        Down,
        Left
    }

    public enum AlignMode
    {
        Start,
        Center,
        End
    }

    public enum LineKind
    {
        Line0,
        Line1,
        Line2,
        Line3,
        Line4,
        Line5,
        Line6,
        Line7,
        Line8
    }

    public enum FillKind
    {
        Fill0,
        Fill1,
        Fill2
    }

    public enum TextKind
    {
        Text0,
        Text1,
        Text2
    }

    public enum ShapeKind
    {
        Shape0,
        Shape1,
        Shape2,
        Shape3,
        Shape4,
        Shape5,
        Shape6,
        Shape7,
        Shape8,
        Shape9,
        Shape10,
        Shape11,
        Shape12,
        Shape13,
        Shape14,
        Shape15,
        Shape16,
        Shape17,
        Shape18,
        Shape19,
        Shape20,
        Shape21,
        Shape22,
        Shape23,
        Shape24,
        Shape25,
        Shape26,
        Shape27
    }

    public enum MarkerKind
    {
        Marker0,
        Marker1,
        Marker2,
        Marker3
    }

    public enum GridKind
    {
        Grid0,
        Grid1,
        Grid2,
        Grid3,
        Grid4
    }

    /// <summary>
    /// Several names share one value, and the Mask names are unions of single bits: MaskSmall = 15
    /// = Flag1|Flag2|Flag4|Flag8, and MaskB = 2063 = Flag2048|MaskSmall. Enum.ToString on a value
    /// with several names may return any of them, so compare values, not strings.
    /// </summary>
    [Flags]
    public enum LayoutFlags
    {
        None = 0,
        Flag1 = 1,
        Flag2 = 2,
        Flag4 = 4,
        Flag8 = 8,
        Flag16 = 16,
        Flag16Alias = 16,
        Flag32 = 32,
        Flag64 = 64,
        Flag128 = 128,
        Flag256 = 256,
        Flag512 = 512,
        Flag1024 = 1024,
        Flag2048 = 2048,
        Flag4096 = 4096,
        Flag8192 = 8192,
        Flag16384 = 16384,
        Flag32768 = 32768,
        Flag65536 = 65536,
        Flag131072 = 131072,
        Flag262144 = 262144,
        Flag524288 = 524288,
        Flag2097152 = 2097152,
        Flag4194304 = 4194304,
        MaskSmall = 15,
        MaskA = 6367,
        MaskSmallAlias = 15,
        MaskB = 2063,
        MaskBAlias = 2063,
        MaskBAlias2 = 2063,
        MaskBAlias3 = 2063,
        MaskC = 68095,
        /// <summary>
        /// MaskD = 67599 = Flag65536|MaskB, and MaskG = 67584 = Flag65536|Flag2048, which is MaskD
        /// without MaskSmall.
        /// </summary>
        MaskD = 67599,
        MaskDAlias = 67599,
        MaskE = 4525055,
        MaskDAlias2 = 67599,
        MaskF = 67720,
        Flag2048Alias = 2048,
        MaskG = 67584,
        MaskH = 4524544,
        Flag2048Alias2 = 2048,
        MaskI = 543375,
        MaskJ = 10751,
        MaskK = 10623,
        MaskL = 8328,
        MaskBAlias4 = 2063,
        MaskM = 6159,
        MaskN = 41088,
        MaskO = 40960,
        MaskP = 8207
    }

    /// <summary>
    /// Both accept methods take a visitor and a data object and return an object, so a visitor can
    /// pass a value along as it walks the tree.
    /// </summary>
    public interface ILayoutNode
    {
        object AcceptChildren(Syntax.IVisitor visitor, object data);
        object AcceptVisitor(Syntax.IVisitor visitor, object data);

        ILayoutNode Parent { get; set; }

        /// <summary>
        /// This property is get-only, so callers change the list itself; nothing in the interface
        /// sets a child's Parent when the child is added.
        /// </summary>
        List<ILayoutNode> Children { get; }

        Syntax.Location StartLocation { get; set; }

        Syntax.Location EndLocation { get; set; }
    }

    public enum Alignment
    {
        Align0,
        Align1,
        Align2,
        Align3,
        Align4
    }

    /// <summary>
    /// This is a separate type from System.Data.SqlTypes.INullable; importing both namespaces makes
    /// the bare name ambiguous.
    /// </summary>
    public interface INullable
    {
        bool IsNull { get; }
    }
}
