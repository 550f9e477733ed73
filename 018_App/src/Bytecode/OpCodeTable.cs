/*
 * Assigns each opcode name an integer value twice: once as a public constant and once as an entry
 * in two static Hashtables, so callers can either use the constant directly or translate between
 * name text and number at run time. The static constructor fills both tables in paired Add calls,
 * and GetOpCodeName and GetOpCode only read them afterwards. Nothing derives the constants from
 * the table entries or the reverse, so adding, renaming or renumbering an opcode means editing the
 * constant and both Add calls together. A lookup that misses returns "UnknownCode" or -1 instead
 * of throwing.
 */
using System.Collections;

namespace Bytecode
{
    /// <summary>
    /// Holds no instance state; every member is static or const, so an instance offers nothing that
    /// the type name does not already reach. The members are public const int, so C# copies their
    /// values into calling assemblies at compile time. Renumbering a constant here does not change
    /// an already built caller until that caller is rebuilt, while the tables change at once, and
    /// the two can then disagree.
    /// </summary>
    public class OpCodeTable
    {
        /// <summary>
        /// Maps a name string to its boxed int code. Keys use Hashtable's default comparer, which
        /// for strings is ordinal and case-sensitive: "Jump" is found, but "jump" or "JUMP" is not
        /// and yields -1 from GetOpCode.
        /// </summary>
        private static Hashtable nameToCode = new Hashtable();
        /// <summary>
        /// Reverse map keyed by boxed int. Passing an int to ContainsKey or the indexer boxes it,
        /// and Hashtable compares keys with Equals, so a freshly boxed 1025 matches the stored
        /// boxed 1025. Each code may appear only once, because Add throws on a repeated key.
        /// </summary>
        private static Hashtable codeToName = new Hashtable();
        /// <summary>
        /// The lowest run of values is 0 through 18, and the declarations are not in numeric order:
        /// 18 follows 1 and 17 follows 16. Only the numbers matter to callers and to the tables, so
        /// moving a declaration changes nothing. The table name registered for this value is "NOP",
        /// which differs in case from this identifier.
        /// </summary>
        public const int Nop = 0;

        public const int PushConst = 1;

        /// <summary>
        /// Value 18 is the highest in the first run; 19 through 128 have neither a constant nor a
        /// table entry, so GetOpCodeName maps any of them to "UnknownCode".
        /// </summary>
        public const int PushExternalConst = 18;

        public const int PushData = 2;

        public const int PushParamByVal = 3;

        public const int PushParamByRef = 4;

        public const int PushDataAsArray = 5;

        public const int PushParamAsArray = 6;

        public const int PushDataAsArraySave = 7;

        public const int PushParamAsArraySave = 8;

        /// <summary>
        /// Declared after 16 although its value is 17; reordering declarations is harmless, but a
        /// new value in this run must not reuse any number from 0 to 18.
        /// </summary>
        public const int PushDataByRef = 17;

        public const int SinglePop = 9;

        public const int PopData = 10;

        public const int PopParamByVal = 11;

        public const int PopParamByRef = 12;

        public const int PopDataAsArray = 13;

        public const int PopParamAsArray = 14;

        public const int PopDataAsArraySave = 15;

        public const int PopParamAsArraySave = 16;

        /// <summary>
        /// The next run starts at 129 and rises by one without a gap up to 181, then continues at
        /// 192. Values 182 to 191 are unassigned, so GetOpCodeName(185), for example, returns
        /// "UnknownCode".
        /// </summary>
        public const int MinusDouble = 129;

        public const int MinusInt = 130;

        public const int AddDoubleDouble = 131;

        public const int AddDoubleInt = 132;

        public const int AddIntDouble = 133;

        public const int AddIntInt = 134;

        public const int SubDoubleDouble = 135;

        public const int SubDoubleInt = 136;

        public const int SubIntDouble = 137;

        public const int SubIntInt = 138;

        public const int MulDoubleDouble = 139;

        public const int MulDoubleInt = 140;

        public const int MulIntDouble = 141;

        public const int MulIntInt = 142;

        public const int DivDoubleDouble = 143;

        public const int DivDoubleInt = 144;

        public const int DivIntDouble = 145;

        public const int DivIntInt = 146;

        public const int AddStringString = 147;

        public const int AddStringDouble = 148;

        public const int AddDoubleString = 149;

        public const int AddStringInt = 150;

        public const int AddIntString = 151;

        public const int AddStringBoolean = 152;

        public const int AddBooleanString = 153;

        public const int AddStringColor = 154;

        public const int AddColorString = 155;

        public const int AddStringDateTime = 156;

        public const int AddDateTimeString = 157;

        public const int AddStringChar = 158;

        public const int AddCharString = 159;

        public const int AddDifferentType = 160;

        public const int AddBooleanBoolean = 161;

        public const int AddBooleanInt = 162;

        public const int AddBooleanDouble = 163;

        public const int AddIntBoolean = 164;

        public const int AddDoubleBoolean = 165;

        public const int SubBooleanBoolean = 166;

        public const int SubBooleanInt = 167;

        public const int SubBooleanDouble = 168;

        public const int SubIntBoolean = 169;

        public const int SubDoubleBoolean = 170;

        public const int MulBooleanBoolean = 171;

        public const int MulBooleanInt = 172;

        public const int MulBooleanDouble = 173;

        public const int MulIntBoolean = 174;

        public const int MulDoubleBoolean = 175;

        public const int DivBooleanBoolean = 176;

        public const int DivBooleanInt = 177;

        public const int DivBooleanDouble = 178;

        public const int DivIntBoolean = 179;

        public const int DivDoubleBoolean = 180;

        public const int MinusBoolean = 181;

        /// <summary>
        /// Stands alone at 192, eleven above the previous value 181; the numbers in between are
        /// free, so a new code placed there must also get its own Add pair in the constructor.
        /// </summary>
        public const int AddCharChar = 192;

        /// <summary>
        /// A contiguous run from 256 through 264; 193 through 255 are unassigned.
        /// </summary>
        public const int RaiseDoubleDouble = 256;

        public const int RaiseDoubleInt = 257;

        public const int RaiseIntDouble = 258;

        public const int RaiseIntInt = 259;

        public const int IntDivDoubleDouble = 260;

        public const int IntDivDoubleInt = 261;

        public const int IntDivIntDouble = 262;

        public const int IntDivIntInt = 263;

        public const int ResidueIntInt = 264;

        /// <summary>
        /// The run from 513 to 551 has two holes: 522 to 527 (after 521) and 538 to 543 (after
        /// 537). Lookups of those values report "UnknownCode" like any other unregistered number.
        /// </summary>
        public const int AndBooleanBoolean = 513;

        public const int AndIntInt = 514;

        public const int OrBooleanBoolean = 515;

        public const int OrIntInt = 516;

        public const int XorBooleanBoolean = 517;

        public const int XorIntInt = 518;

        public const int NotInt = 519;

        public const int NotBoolean = 520;

        public const int NotIntGetBool = 521;

        /// <summary>
        /// Value 528 follows 521 directly in declaration order; the six numbers between them belong
        /// to no constant.
        /// </summary>
        public const int NotDouble = 528;

        public const int NotString = 529;

        public const int AndBooleanInt = 530;

        public const int AndBooleanDouble = 531;

        public const int AndIntBoolean = 532;

        public const int AndIntDouble = 533;

        public const int AndDoubleInt = 534;

        public const int AndDoubleBoolean = 535;

        public const int AndDoubleDouble = 536;

        public const int OrBooleanInt = 537;

        /// <summary>
        /// Value 544 follows 537; 538 through 543 are unused, and a new opcode placed there needs
        /// its constant and both table entries.
        /// </summary>
        public const int OrBooleanDouble = 544;

        public const int OrIntBoolean = 545;

        public const int OrIntDouble = 546;

        public const int OrDoubleInt = 547;

        public const int OrDoubleBoolean = 548;

        public const int OrDoubleDouble = 549;

        public const int AndIntIntGetBool = 550;

        public const int OrIntIntGetBool = 551;

        /// <summary>
        /// The run from 769 covers 769 to 786 without a gap, skips 787 to 800, and resumes at 801
        /// to end at 844.
        /// </summary>
        public const int CmpEquIntInt = 769;

        public const int CmpEquBooleanBoolean = 770;

        public const int CmpEquLessIntInt = 771;

        public const int CmpEquMoreIntInt = 772;

        public const int CmpLessDoubleDouble = 773;

        public const int CmpLessDoubleInt = 774;

        public const int CmpLessIntDouble = 775;

        public const int CmpLessIntInt = 776;

        public const int CmpMoreDoubleDouble = 777;

        public const int CmpMoreDoubleInt = 778;

        public const int CmpMoreIntDouble = 779;

        public const int CmpMoreIntInt = 780;

        public const int CmpNotEquIntInt = 781;

        public const int CmpNotEquBooleanBoolean = 782;

        public const int CmpEquStringString = 783;

        public const int CmpNotEquStringString = 784;

        public const int CmpEquCharChar = 785;

        public const int CmpNotEquCharChar = 786;

        /// <summary>
        /// Jumps from 786 to 801; 787 through 800 are not registered in either table.
        /// </summary>
        public const int CmpLessBooleanBoolean = 801;

        public const int CmpEquLessBooleanBoolean = 802;

        public const int CmpMoreBooleanBoolean = 803;

        public const int CmpEquMoreBooleanBoolean = 804;

        public const int CmpEquDoubleDouble = 805;

        public const int CmpNotEquDoubleDouble = 806;

        public const int CmpEquLessDoubleDouble = 807;

        public const int CmpEquMoreDoubleDouble = 808;

        public const int CmpLessStringString = 809;

        public const int CmpEquLessStringString = 810;

        public const int CmpMoreStringString = 811;

        public const int CmpEquMoreStringString = 812;

        /// <summary>
        /// From here to 844 the values rise by one in declaration order, so the next free number
        /// after this run is 845.
        /// </summary>
        public const int CmpEquDoubleInt = 813;

        public const int CmpNotEquDoubleInt = 814;

        public const int CmpEquLessDoubleInt = 815;

        public const int CmpEquMoreDoubleInt = 816;

        public const int CmpEquIntDouble = 817;

        public const int CmpNotEquIntDouble = 818;

        public const int CmpEquLessIntDouble = 819;

        public const int CmpEquMoreIntDouble = 820;

        public const int CmpEquBooleanInt = 821;

        public const int CmpNotEquBooleanInt = 822;

        public const int CmpLessBooleanInt = 823;

        public const int CmpEquLessBooleanInt = 824;

        public const int CmpMoreBooleanInt = 825;

        public const int CmpEquMoreBooleanInt = 826;

        public const int CmpEquBooleanDouble = 827;

        public const int CmpNotEquBooleanDouble = 828;

        public const int CmpLessBooleanDouble = 829;

        public const int CmpEquLessBooleanDouble = 830;

        public const int CmpMoreBooleanDouble = 831;

        public const int CmpEquMoreBooleanDouble = 832;

        public const int CmpEquIntBoolean = 833;

        public const int CmpNotEquIntBoolean = 834;

        public const int CmpLessIntBoolean = 835;

        public const int CmpEquLessIntBoolean = 836;

        public const int CmpMoreIntBoolean = 837;

        public const int CmpEquMoreIntBoolean = 838;

        public const int CmpEquDoubleBoolean = 839;

        public const int CmpNotEquDoubleBoolean = 840;

        public const int CmpLessDoubleBoolean = 841;

        public const int CmpEquLessDoubleBoolean = 842;

        public const int CmpMoreDoubleBoolean = 843;

        public const int CmpEquMoreDoubleBoolean = 844;

        /// <summary>
        /// A short run of four values, 1025 through 1028; 845 through 1024 are unassigned.
        /// </summary>
        public const int Jump = 1025;

        public const int JFalse = 1026;

        public const int JTrue = 1027;

        public const int JCase = 1028;

        /// <summary>
        /// The only value between 1029 and 1536, so both neighbouring stretches are free.
        /// </summary>
        public const int BreakPoint = 1281;

        /// <summary>
        /// The run from 1537 to 1545 is not declared in numeric order and leaves 1544 unused.
        /// GetOpCodeName(1544) therefore returns "UnknownCode", even though both its neighbours
        /// resolve to names.
        /// </summary>
        public const int CreateLocalVariable = 1537;

        public const int Call = 1538;

        public const int Ret = 1539;

        public const int RetVoid = 1540;

        public const int Finish = 1541;

        public const int FinishVoid = 1543;

        /// <summary>
        /// Declared after the 1543 constant although its value is 1542; the constructor registers
        /// it in yet another position, and order plays no part in either case.
        /// </summary>
        public const int CreateLocalDataArea = 1542;

        /// <summary>
        /// Value 1545 is the top of this run; 1546 through 2304 have no entry.
        /// </summary>
        public const int CallSystemFunction = 1545;
        /// <summary>
        /// A contiguous run of fifteen values from 2305 through 2319, the highest codes in the
        /// class.
        /// </summary>
        public const int ChTypeIntDouble = 2305;

        public const int ChTypeDoubleString = 2306;

        public const int ChTypeIntString = 2307;

        public const int ChTypeBoolString = 2308;

        public const int ChTypeColorString = 2309;

        public const int ChTypeTimeString = 2310;

        public const int ChTypeCharString = 2311;

        public const int ChTypeDoubleBool = 2312;

        public const int ChTypeStringDouble = 2313;

        public const int ChTypeStringBool = 2314;

        public const int ChTypeBoolDouble = 2315;

        public const int ChTypeBoolInt = 2316;

        public const int ChTypeStringInt = 2317;

        public const int ChTypeIntBool = 2318;
        /// <summary>
        /// The largest value defined; GetOpCodeName(2320) or anything higher returns "UnknownCode"
        /// unless a new constant and its two Add calls are added.
        /// </summary>
        public const int ChTypeDoubleInt = 2319;

        /// <summary>
        /// Translates a numeric code to its registered name by a single Hashtable lookup. Any int
        /// not added in the static constructor, including negatives and holes such as 1544, returns
        /// the literal "UnknownCode". That text is not a key of nameToCode, so
        /// GetOpCode("UnknownCode") yields -1 and a round trip stops there. Calling this method,
        /// unlike reading a constant, runs the static constructor first if it has not already run.
        /// </summary>
        internal static string GetOpCodeName(int opCode)
        {
            // Checked first because the indexer returns null for a missing key. Without the check,
            // the cast on the return line would hand null to the caller instead of the fallback
            // text.
            if (!codeToName.ContainsKey(opCode))
            {
                return "UnknownCode";
            }

            // Every value stored in codeToName is a string literal, so this cast cannot fail for a
            // key that passed the check above; for example, 1026 returns "JFalse".
            return (string)codeToName[opCode];
        }

        /// <summary>
        /// Translates a name to its code, with an exact, case-sensitive match. An unregistered name
        /// returns -1, which no entry uses, so callers can test for it. A null argument is not
        /// turned into -1: Hashtable.ContainsKey throws ArgumentNullException for a null key.
        /// </summary>
        internal static int GetOpCode(string opCode)
        {
            // Needed because the indexer gives null for a missing key, and unboxing null to int on
            // the return line would throw NullReferenceException instead of returning -1.
            if (!nameToCode.ContainsKey(opCode))
            {
                return -1;
            }

            // Unboxes the stored value; every value added is an int literal, so the unbox type
            // matches. For example, "CallSystemFunction" gives 1545 and "ChTypeDoubleInt" gives
            // 2319.
            return (int)nameToCode[opCode];
        }

        /// <summary>
        /// Runs once per application domain, before the first call to either lookup method or the
        /// first access to a static field. Reading only the const members does not trigger it,
        /// because those values are inlined. Hashtable.Add throws ArgumentException when the key is
        /// already present. A repeated name or code anywhere below therefore fails the type
        /// initializer, and every later call to the lookup methods throws
        /// TypeInitializationException. After this method finishes, the tables are only read.
        /// </summary>
        static OpCodeTable()
        {
            // Registered as "NOP" while the constant is named Nop, so GetOpCode("NOP") returns 0
            // but GetOpCode("Nop") returns -1; GetOpCodeName(0) returns "NOP".
            nameToCode.Add("NOP", 0);
            // Each pair must use identical text and number in both calls. A typo in one half
            // leaves the lookups asymmetric, for example a name that resolves to a code whose
            // reverse lookup shows different text.
            codeToName.Add(0, "NOP");
            nameToCode.Add("PushConst",1);
            codeToName.Add(1, "PushConst");
            // Registered right after value 1 although it is 18; Hashtable lookups do not depend on
            // insertion order.
            nameToCode.Add("PushExternalConst",18);
            codeToName.Add(18, "PushExternalConst");
            nameToCode.Add("PushData",2);
            codeToName.Add(2, "PushData");
            // Value 17 is added between 2 and 3 here, a different position from its declaration
            // above; only the key and value of each Add matter.
            nameToCode.Add("PushDataByRef",17);
            codeToName.Add(17, "PushDataByRef");
            nameToCode.Add("PushParamByVal",3);
            codeToName.Add(3, "PushParamByVal");
            nameToCode.Add("PushParamByRef",4);
            codeToName.Add(4, "PushParamByRef");
            nameToCode.Add("PushDataAsArray",5);
            codeToName.Add(5, "PushDataAsArray");
            nameToCode.Add("PushParamAsArray",6);
            codeToName.Add(6, "PushParamAsArray");
            nameToCode.Add("PushDataAsArraySave",7);
            codeToName.Add(7, "PushDataAsArraySave");
            nameToCode.Add("PushParamAsArraySave",8);
            codeToName.Add(8, "PushParamAsArraySave");
            nameToCode.Add("SinglePop",9);
            codeToName.Add(9, "SinglePop");
            nameToCode.Add("PopData",10);
            codeToName.Add(10, "PopData");
            nameToCode.Add("PopParamByVal",11);
            codeToName.Add(11, "PopParamByVal");
            nameToCode.Add("PopParamByRef",12);
            codeToName.Add(12, "PopParamByRef");
            nameToCode.Add("PopDataAsArray",13);
            codeToName.Add(13, "PopDataAsArray");
            nameToCode.Add("PopParamAsArray",14);
            codeToName.Add(14, "PopParamAsArray");
            nameToCode.Add("PopDataAsArraySave",15);
            codeToName.Add(15, "PopDataAsArraySave");
            nameToCode.Add("PopParamAsArraySave",16);
            codeToName.Add(16, "PopParamAsArraySave");

            // The entries for 129 through 181 follow in ascending order, one pair per value,
            // matching the unbroken run of constants.
            nameToCode.Add("MinusDouble",129);
            codeToName.Add(129, "MinusDouble");
            nameToCode.Add("MinusInt",130);
            codeToName.Add(130, "MinusInt");
            nameToCode.Add("AddDoubleDouble",131);
            codeToName.Add(131, "AddDoubleDouble");
            nameToCode.Add("AddDoubleInt",132);
            codeToName.Add(132, "AddDoubleInt");
            nameToCode.Add("AddIntDouble",133);
            codeToName.Add(133, "AddIntDouble");
            nameToCode.Add("AddIntInt",134);
            codeToName.Add(134, "AddIntInt");
            nameToCode.Add("SubDoubleDouble",135);
            codeToName.Add(135, "SubDoubleDouble");
            nameToCode.Add("SubDoubleInt",136);
            codeToName.Add(136, "SubDoubleInt");
            nameToCode.Add("SubIntDouble",137);
            codeToName.Add(137, "SubIntDouble");
            nameToCode.Add("SubIntInt",138);
            codeToName.Add(138, "SubIntInt");
            nameToCode.Add("MulDoubleDouble",139);
            codeToName.Add(139, "MulDoubleDouble");
            nameToCode.Add("MulDoubleInt",140);
            codeToName.Add(140, "MulDoubleInt");
            nameToCode.Add("MulIntDouble",141);
            codeToName.Add(141, "MulIntDouble");
            nameToCode.Add("MulIntInt",142);
            codeToName.Add(142, "MulIntInt");
            nameToCode.Add("DivDoubleDouble",143);
            codeToName.Add(143, "DivDoubleDouble");
            nameToCode.Add("DivDoubleInt",144);
            codeToName.Add(144, "DivDoubleInt");
            nameToCode.Add("DivIntDouble",145);
            codeToName.Add(145, "DivIntDouble");
            nameToCode.Add("DivIntInt",146);
            codeToName.Add(146, "DivIntInt");
            nameToCode.Add("AddStringString",147);
            codeToName.Add(147, "AddStringString");
            nameToCode.Add("AddStringDouble",148);
            codeToName.Add(148, "AddStringDouble");
            nameToCode.Add("AddDoubleString",149);
            codeToName.Add(149, "AddDoubleString");
            nameToCode.Add("AddStringInt",150);
            codeToName.Add(150, "AddStringInt");
            nameToCode.Add("AddIntString",151);
            codeToName.Add(151, "AddIntString");
            nameToCode.Add("AddStringBoolean",152);
            codeToName.Add(152, "AddStringBoolean");
            nameToCode.Add("AddBooleanString",153);
            codeToName.Add(153, "AddBooleanString");
            nameToCode.Add("AddStringColor",154);
            codeToName.Add(154, "AddStringColor");
            nameToCode.Add("AddColorString",155);
            codeToName.Add(155, "AddColorString");
            nameToCode.Add("AddStringDateTime",156);
            codeToName.Add(156, "AddStringDateTime");
            nameToCode.Add("AddDateTimeString",157);
            codeToName.Add(157, "AddDateTimeString");
            nameToCode.Add("AddStringChar",158);
            codeToName.Add(158, "AddStringChar");
            nameToCode.Add("AddCharString",159);
            codeToName.Add(159, "AddCharString");
            nameToCode.Add("AddDifferentType",160);
            codeToName.Add(160, "AddDifferentType");
            nameToCode.Add("AddBooleanBoolean",161);
            codeToName.Add(161, "AddBooleanBoolean");
            nameToCode.Add("AddBooleanInt",162);
            codeToName.Add(162, "AddBooleanInt");
            nameToCode.Add("AddBooleanDouble",163);
            codeToName.Add(163, "AddBooleanDouble");
            nameToCode.Add("AddIntBoolean",164);
            codeToName.Add(164, "AddIntBoolean");
            nameToCode.Add("AddDoubleBoolean",165);
            codeToName.Add(165, "AddDoubleBoolean");
            nameToCode.Add("SubBooleanBoolean",166);
            codeToName.Add(166, "SubBooleanBoolean");
            nameToCode.Add("SubBooleanInt",167);
            codeToName.Add(167, "SubBooleanInt");
            nameToCode.Add("SubBooleanDouble",168);
            codeToName.Add(168, "SubBooleanDouble");
            nameToCode.Add("SubIntBoolean",169);
            codeToName.Add(169, "SubIntBoolean");
            nameToCode.Add("SubDoubleBoolean",170);
            codeToName.Add(170, "SubDoubleBoolean");
            nameToCode.Add("MulBooleanBoolean",171);
            codeToName.Add(171, "MulBooleanBoolean");
            nameToCode.Add("MulBooleanInt",172);
            codeToName.Add(172, "MulBooleanInt");
            nameToCode.Add("MulBooleanDouble",173);
            codeToName.Add(173, "MulBooleanDouble");
            nameToCode.Add("MulIntBoolean",174);
            codeToName.Add(174, "MulIntBoolean");
            nameToCode.Add("MulDoubleBoolean",175);
            codeToName.Add(175, "MulDoubleBoolean");
            nameToCode.Add("DivBooleanBoolean",176);
            codeToName.Add(176, "DivBooleanBoolean");
            nameToCode.Add("DivBooleanInt",177);
            codeToName.Add(177, "DivBooleanInt");
            nameToCode.Add("DivBooleanDouble",178);
            codeToName.Add(178, "DivBooleanDouble");
            nameToCode.Add("DivIntBoolean",179);
            codeToName.Add(179, "DivIntBoolean");
            nameToCode.Add("DivDoubleBoolean",180);
            codeToName.Add(180, "DivDoubleBoolean");
            nameToCode.Add("MinusBoolean",181);
            codeToName.Add(181, "MinusBoolean");
            // Value 192 is registered directly after 181, with nothing added for the numbers
            // between them.
            nameToCode.Add("AddCharChar",192);
            codeToName.Add(192, "AddCharChar");
            // Values 256 through 264 follow, again one pair per value with no gaps.
            nameToCode.Add("RaiseDoubleDouble",256);
            codeToName.Add(256, "RaiseDoubleDouble");
            nameToCode.Add("RaiseDoubleInt",257);
            codeToName.Add(257, "RaiseDoubleInt");
            nameToCode.Add("RaiseIntDouble",258);
            codeToName.Add(258, "RaiseIntDouble");
            nameToCode.Add("RaiseIntInt",259);
            codeToName.Add(259, "RaiseIntInt");
            nameToCode.Add("IntDivDoubleDouble",260);
            codeToName.Add(260, "IntDivDoubleDouble");
            nameToCode.Add("IntDivDoubleInt",261);
            codeToName.Add(261, "IntDivDoubleInt");
            nameToCode.Add("IntDivIntDouble",262);
            codeToName.Add(262, "IntDivIntDouble");
            nameToCode.Add("IntDivIntInt",263);
            codeToName.Add(263, "IntDivIntInt");
            nameToCode.Add("ResidueIntInt",264);
            codeToName.Add(264, "ResidueIntInt");
            // The 513 to 551 entries skip the same two holes as the constants; nothing is added
            // for 522 to 527 or 538 to 543.
            nameToCode.Add("AndBooleanBoolean",513);
            codeToName.Add(513, "AndBooleanBoolean");
            nameToCode.Add("AndIntInt",514);
            codeToName.Add(514, "AndIntInt");
            nameToCode.Add("OrBooleanBoolean",515);
            codeToName.Add(515, "OrBooleanBoolean");
            nameToCode.Add("OrIntInt",516);
            codeToName.Add(516, "OrIntInt");
            nameToCode.Add("XorBooleanBoolean",517);
            codeToName.Add(517, "XorBooleanBoolean");
            nameToCode.Add("XorIntInt",518);
            codeToName.Add(518, "XorIntInt");
            nameToCode.Add("NotInt",519);
            codeToName.Add(519, "NotInt");
            nameToCode.Add("NotBoolean",520);
            codeToName.Add(520, "NotBoolean");
            nameToCode.Add("NotIntGetBool",521);
            codeToName.Add(521, "NotIntGetBool");
            // Registration resumes at 528 after 521, mirroring the gap in the declarations.
            nameToCode.Add("NotDouble",528);
            codeToName.Add(528, "NotDouble");
            nameToCode.Add("NotString",529);
            codeToName.Add(529, "NotString");
            nameToCode.Add("AndBooleanInt",530);
            codeToName.Add(530, "AndBooleanInt");
            nameToCode.Add("AndBooleanDouble",531);
            codeToName.Add(531, "AndBooleanDouble");
            nameToCode.Add("AndIntBoolean",532);
            codeToName.Add(532, "AndIntBoolean");
            nameToCode.Add("AndIntDouble",533);
            codeToName.Add(533, "AndIntDouble");
            nameToCode.Add("AndDoubleInt",534);
            codeToName.Add(534, "AndDoubleInt");
            nameToCode.Add("AndDoubleBoolean",535);
            codeToName.Add(535, "AndDoubleBoolean");
            nameToCode.Add("AndDoubleDouble",536);
            codeToName.Add(536, "AndDoubleDouble");
            nameToCode.Add("OrBooleanInt",537);
            codeToName.Add(537, "OrBooleanInt");
            // Resumes at 544 after 537, so 538 through 543 stay unregistered in both tables.
            nameToCode.Add("OrBooleanDouble",544);
            codeToName.Add(544, "OrBooleanDouble");
            nameToCode.Add("OrIntBoolean",545);
            codeToName.Add(545, "OrIntBoolean");
            nameToCode.Add("OrIntDouble",546);
            codeToName.Add(546, "OrIntDouble");
            nameToCode.Add("OrDoubleInt",547);
            codeToName.Add(547, "OrDoubleInt");
            nameToCode.Add("OrDoubleBoolean",548);
            codeToName.Add(548, "OrDoubleBoolean");
            nameToCode.Add("OrDoubleDouble",549);
            codeToName.Add(549, "OrDoubleDouble");
            nameToCode.Add("AndIntIntGetBool",550);
            codeToName.Add(550, "AndIntIntGetBool");
            nameToCode.Add("OrIntIntGetBool",551);
            codeToName.Add(551, "OrIntIntGetBool");
            // The entries for 769 through 786 and 801 through 844 follow; 787 through 800 never
            // reach either table.
            nameToCode.Add("CmpEquIntInt",769);
            codeToName.Add(769, "CmpEquIntInt");
            nameToCode.Add("CmpEquBooleanBoolean",770);
            codeToName.Add(770, "CmpEquBooleanBoolean");
            nameToCode.Add("CmpEquLessIntInt",771);
            codeToName.Add(771, "CmpEquLessIntInt");
            nameToCode.Add("CmpEquMoreIntInt",772);
            codeToName.Add(772, "CmpEquMoreIntInt");
            nameToCode.Add("CmpLessDoubleDouble",773);
            codeToName.Add(773, "CmpLessDoubleDouble");
            nameToCode.Add("CmpLessDoubleInt",774);
            codeToName.Add(774, "CmpLessDoubleInt");
            nameToCode.Add("CmpLessIntDouble",775);
            codeToName.Add(775, "CmpLessIntDouble");
            nameToCode.Add("CmpLessIntInt",776);
            codeToName.Add(776, "CmpLessIntInt");
            nameToCode.Add("CmpMoreDoubleDouble",777);
            codeToName.Add(777, "CmpMoreDoubleDouble");
            nameToCode.Add("CmpMoreDoubleInt",778);
            codeToName.Add(778, "CmpMoreDoubleInt");
            nameToCode.Add("CmpMoreIntDouble",779);
            codeToName.Add(779, "CmpMoreIntDouble");
            nameToCode.Add("CmpMoreIntInt",780);
            codeToName.Add(780, "CmpMoreIntInt");
            nameToCode.Add("CmpNotEquIntInt",781);
            codeToName.Add(781, "CmpNotEquIntInt");
            nameToCode.Add("CmpNotEquBooleanBoolean",782);
            codeToName.Add(782, "CmpNotEquBooleanBoolean");
            nameToCode.Add("CmpEquStringString",783);
            codeToName.Add(783, "CmpEquStringString");
            nameToCode.Add("CmpNotEquStringString",784);
            codeToName.Add(784, "CmpNotEquStringString");
            nameToCode.Add("CmpEquCharChar",785);
            codeToName.Add(785, "CmpEquCharChar");
            nameToCode.Add("CmpNotEquCharChar",786);
            codeToName.Add(786, "CmpNotEquCharChar");
            // Jumps from 786 to 801, the same gap as in the constants.
            nameToCode.Add("CmpLessBooleanBoolean",801);
            codeToName.Add(801, "CmpLessBooleanBoolean");
            nameToCode.Add("CmpEquLessBooleanBoolean",802);
            codeToName.Add(802, "CmpEquLessBooleanBoolean");
            nameToCode.Add("CmpMoreBooleanBoolean",803);
            codeToName.Add(803, "CmpMoreBooleanBoolean");
            nameToCode.Add("CmpEquMoreBooleanBoolean",804);
            codeToName.Add(804, "CmpEquMoreBooleanBoolean");
            nameToCode.Add("CmpEquDoubleDouble",805);
            codeToName.Add(805, "CmpEquDoubleDouble");
            nameToCode.Add("CmpNotEquDoubleDouble",806);
            codeToName.Add(806, "CmpNotEquDoubleDouble");
            nameToCode.Add("CmpEquLessDoubleDouble",807);
            codeToName.Add(807, "CmpEquLessDoubleDouble");
            nameToCode.Add("CmpEquMoreDoubleDouble",808);
            codeToName.Add(808, "CmpEquMoreDoubleDouble");
            nameToCode.Add("CmpLessStringString",809);
            codeToName.Add(809, "CmpLessStringString");
            nameToCode.Add("CmpEquLessStringString",810);
            codeToName.Add(810, "CmpEquLessStringString");
            nameToCode.Add("CmpMoreStringString",811);
            codeToName.Add(811, "CmpMoreStringString");
            nameToCode.Add("CmpEquMoreStringString",812);
            codeToName.Add(812, "CmpEquMoreStringString");
            nameToCode.Add("CmpEquDoubleInt",813);
            codeToName.Add(813, "CmpEquDoubleInt");
            nameToCode.Add("CmpNotEquDoubleInt",814);
            codeToName.Add(814, "CmpNotEquDoubleInt");
            nameToCode.Add("CmpEquLessDoubleInt",815);
            codeToName.Add(815, "CmpEquLessDoubleInt");
            nameToCode.Add("CmpEquMoreDoubleInt",816);
            codeToName.Add(816, "CmpEquMoreDoubleInt");
            nameToCode.Add("CmpEquIntDouble",817);
            codeToName.Add(817, "CmpEquIntDouble");
            nameToCode.Add("CmpNotEquIntDouble",818);
            codeToName.Add(818, "CmpNotEquIntDouble");
            nameToCode.Add("CmpEquLessIntDouble",819);
            codeToName.Add(819, "CmpEquLessIntDouble");
            nameToCode.Add("CmpEquMoreIntDouble",820);
            codeToName.Add(820, "CmpEquMoreIntDouble");
            nameToCode.Add("CmpEquBooleanInt",821);
            codeToName.Add(821, "CmpEquBooleanInt");
            nameToCode.Add("CmpNotEquBooleanInt",822);
            codeToName.Add(822, "CmpNotEquBooleanInt");
            nameToCode.Add("CmpLessBooleanInt",823);
            codeToName.Add(823, "CmpLessBooleanInt");
            nameToCode.Add("CmpEquLessBooleanInt",824);
            codeToName.Add(824, "CmpEquLessBooleanInt");
            nameToCode.Add("CmpMoreBooleanInt",825);
            codeToName.Add(825, "CmpMoreBooleanInt");
            nameToCode.Add("CmpEquMoreBooleanInt",826);
            codeToName.Add(826, "CmpEquMoreBooleanInt");
            nameToCode.Add("CmpEquBooleanDouble",827);
            codeToName.Add(827, "CmpEquBooleanDouble");
            nameToCode.Add("CmpNotEquBooleanDouble",828);
            codeToName.Add(828, "CmpNotEquBooleanDouble");
            nameToCode.Add("CmpLessBooleanDouble",829);
            codeToName.Add(829, "CmpLessBooleanDouble");
            nameToCode.Add("CmpEquLessBooleanDouble",830);
            codeToName.Add(830, "CmpEquLessBooleanDouble");
            nameToCode.Add("CmpMoreBooleanDouble",831);
            codeToName.Add(831, "CmpMoreBooleanDouble");
            nameToCode.Add("CmpEquMoreBooleanDouble",832);
            codeToName.Add(832, "CmpEquMoreBooleanDouble");
            nameToCode.Add("CmpEquIntBoolean",833);
            codeToName.Add(833, "CmpEquIntBoolean");
            nameToCode.Add("CmpNotEquIntBoolean",834);
            codeToName.Add(834, "CmpNotEquIntBoolean");
            nameToCode.Add("CmpLessIntBoolean",835);
            codeToName.Add(835, "CmpLessIntBoolean");
            nameToCode.Add("CmpEquLessIntBoolean",836);
            codeToName.Add(836, "CmpEquLessIntBoolean");
            nameToCode.Add("CmpMoreIntBoolean",837);
            codeToName.Add(837, "CmpMoreIntBoolean");
            nameToCode.Add("CmpEquMoreIntBoolean",838);
            codeToName.Add(838, "CmpEquMoreIntBoolean");
            nameToCode.Add("CmpEquDoubleBoolean",839);
            codeToName.Add(839, "CmpEquDoubleBoolean");
            nameToCode.Add("CmpNotEquDoubleBoolean",840);
            codeToName.Add(840, "CmpNotEquDoubleBoolean");
            nameToCode.Add("CmpLessDoubleBoolean",841);
            codeToName.Add(841, "CmpLessDoubleBoolean");
            nameToCode.Add("CmpEquLessDoubleBoolean",842);
            codeToName.Add(842, "CmpEquLessDoubleBoolean");
            nameToCode.Add("CmpMoreDoubleBoolean",843);
            codeToName.Add(843, "CmpMoreDoubleBoolean");
            nameToCode.Add("CmpEquMoreDoubleBoolean",844);
            codeToName.Add(844, "CmpEquMoreDoubleBoolean");
            // Four pairs for 1025 through 1028.
            nameToCode.Add("Jump",1025);
            codeToName.Add(1025, "Jump");
            nameToCode.Add("JFalse",1026);
            codeToName.Add(1026, "JFalse");
            nameToCode.Add("JTrue",1027);
            codeToName.Add(1027, "JTrue");
            nameToCode.Add("JCase",1028);
            codeToName.Add(1028, "JCase");
            // The single pair for 1281.
            nameToCode.Add("BreakPoint",1281);
            codeToName.Add(1281, "BreakPoint");
            // In this block, 1542 is added between 1537 and 1538, a third ordering for this run;
            // the tables behave the same whatever the order.
            nameToCode.Add("CreateLocalVariable",1537);
            codeToName.Add(1537, "CreateLocalVariable");
            nameToCode.Add("CreateLocalDataArea",1542);
            codeToName.Add(1542, "CreateLocalDataArea");
            nameToCode.Add("Call",1538);
            codeToName.Add(1538, "Call");
            nameToCode.Add("Ret",1539);
            codeToName.Add(1539, "Ret");
            nameToCode.Add("RetVoid",1540);
            codeToName.Add(1540, "RetVoid");
            // Values 1541 and 1543 are both added, but 1544 is not, so GetOpCodeName(1544) returns
            // "UnknownCode".
            nameToCode.Add("Finish",1541);
            codeToName.Add(1541, "Finish");
            nameToCode.Add("FinishVoid",1543);
            codeToName.Add(1543, "FinishVoid");
            // Value 1545 is the last entry of this run; the next registered value is 2305.
            nameToCode.Add("CallSystemFunction",1545);
            codeToName.Add(1545, "CallSystemFunction");
            // The fifteen pairs for 2305 through 2319 follow in ascending order.
            nameToCode.Add("ChTypeIntDouble",2305);
            codeToName.Add(2305, "ChTypeIntDouble");
            nameToCode.Add("ChTypeDoubleString",2306);
            codeToName.Add(2306, "ChTypeDoubleString");
            nameToCode.Add("ChTypeIntString",2307);
            codeToName.Add(2307, "ChTypeIntString");
            nameToCode.Add("ChTypeBoolString",2308);
            codeToName.Add(2308, "ChTypeBoolString");
            nameToCode.Add("ChTypeColorString",2309);
            codeToName.Add(2309, "ChTypeColorString");
            nameToCode.Add("ChTypeTimeString",2310);
            codeToName.Add(2310, "ChTypeTimeString");
            nameToCode.Add("ChTypeCharString",2311);
            codeToName.Add(2311, "ChTypeCharString");
            nameToCode.Add("ChTypeDoubleBool",2312);
            codeToName.Add(2312, "ChTypeDoubleBool");
            nameToCode.Add("ChTypeStringDouble",2313);
            codeToName.Add(2313, "ChTypeStringDouble");
            nameToCode.Add("ChTypeStringBool",2314);
            codeToName.Add(2314, "ChTypeStringBool");
            nameToCode.Add("ChTypeBoolDouble",2315);
            codeToName.Add(2315, "ChTypeBoolDouble");
            nameToCode.Add("ChTypeBoolInt",2316);
            codeToName.Add(2316, "ChTypeBoolInt");
            nameToCode.Add("ChTypeStringInt",2317);
            codeToName.Add(2317, "ChTypeStringInt");
            nameToCode.Add("ChTypeIntBool",2318);
            codeToName.Add(2318, "ChTypeIntBool");
            // The final pair, for the highest code. Any new opcode needs its own pair added here
            // as well as a constant, or its lookups will return "UnknownCode" and -1 while code
            // using the constant still compiles.
            nameToCode.Add("ChTypeDoubleInt",2319);
            codeToName.Add(2319, "ChTypeDoubleInt");
        }
    }
}
