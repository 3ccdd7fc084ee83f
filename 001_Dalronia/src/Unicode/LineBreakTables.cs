/*
 * Builds the lookup tables for text segmentation: grapheme tables written as literals, and a 40 by
 * 40 line-break pair table filled once by the static constructor. The constructor applies its
 * rules one after another, so a later loop overwrites cells an earlier one set. For example, the
 * CM column loop first sets [CR,CM] to CR, then the CR row is overwritten with MandatoryBreak, and
 * only [CR,LF] is reset to ProhibitedBreak. The last loop copies the current AL row and column
 * into AI, SA and XX, so those classes take on every earlier rule, and then [XX,XX] is set back to
 * None.
 */
using System;
namespace Dalronia.Unicode{internal class LineBreakTables{public LineBreakTables(){}public const Byte GraphemeOther=(Byte)0;public const Byte GraphemeCR=(Byte)1;public const Byte GraphemeLF=(Byte)2;public const Byte GraphemeControl=(Byte)3;public const Byte GraphemeExtend=(Byte)4;public const Byte GraphemeL=(Byte)5;public const Byte GraphemeV=(Byte)6;public const Byte GraphemeT=(Byte)7;public const Byte GraphemeLV=(Byte)8;public const Byte GraphemeLVT=(Byte)9;public const Byte GraphemeEnd=10;public const Byte None=(Byte)0;public const Byte BK=(Byte)1;public const Byte CR=(Byte)2;public const Byte LF=(Byte)3;public const Byte NL=(Byte)4;public const Byte CM=(Byte)5;public const Byte SG=(Byte)6;public const Byte WJ=(Byte)7;public const Byte ZW=(Byte)8;public const Byte GL=(Byte)9;public const Byte CB=10;public const Byte SP=11;public const Byte B2=12;public const Byte BA=13;public const Byte BB=14;public const Byte HY=15;public const Byte CL=16;public const Byte EX=17;public const Byte IN=18;public const Byte NS=19;public const Byte OP=20;public const Byte QU=21;public const Byte IS=22;public const Byte NU=23;public const Byte PO=24;public const Byte PR=25;public const Byte SY=26;public const Byte AI=27;public const Byte AL=28;public const Byte H2=29;public const Byte H3=30;public const Byte ID=31;public const Byte JL=32;public const Byte JV=33;public const Byte JT=34;public const Byte SA=35;public const Byte XX=36;public const Byte B2AfterSpace=37;public const Byte NSAfterSpace=38;public const Byte OPAfterSpace=39;public const Byte IndirectBreak=40;public const Byte ProhibitedBreak=41;public const Byte MandatoryBreak=42;public static readonly bool[][] GraphemeBreaks=new bool[][]{
new bool[]{true,true,true,true,false,true,true,true,true,true},
new bool[]{true,true,false,true,true,true,true,true,true,true},
new bool[]{true,true,true,true,true,true,true,true,true,true},
new bool[]{true,true,true,true,true,true,true,true,true,true},
new bool[]{true,true,true,true,false,true,true,true,true,true},
new bool[]{true,true,true,true,false,false,false,true,true,true},
new bool[]{true,true,true,true,false,true,false,false,true,true},
new bool[]{true,true,true,true,false,true,true,false,true,true},
new bool[]{true,true,true,true,false,true,false,false,true,true},
new bool[]{true,true,true,true,false,true,true,false,true,true}};public static readonly Byte[][] GraphemeStates=new Byte[][]{
new Byte[8],
new Byte[8],
new Byte[]{(Byte)0,(Byte)2,(Byte)10,(Byte)0,(Byte)0,(Byte)0,(Byte)0,(Byte)0},
new Byte[]{(Byte)0,(Byte)3,(Byte)0,(Byte)10,(Byte)8,(Byte)0,(Byte)0,(Byte)10},
new Byte[8],
new Byte[8],
new Byte[8],
new Byte[]{(Byte)0,(Byte)7,(Byte)0,(Byte)10,(Byte)0,(Byte)9,(Byte)9,(Byte)10},
new Byte[]{(Byte)0,(Byte)8,(Byte)0,(Byte)10,(Byte)0,(Byte)0,(Byte)0,(Byte)0},
new Byte[]{(Byte)0,(Byte)9,(Byte)0,(Byte)0,(Byte)0,(Byte)0,(Byte)0,(Byte)10}};private static Byte[,] pairTable;static LineBreakTables(){pairTable=new Byte[40,40];pairTable[22,28]=(Byte)41;pairTable[28,28]=(Byte)41;pairTable[25,32]=(Byte)41;pairTable[25,33]=(Byte)41;pairTable[25,34]=(Byte)41;pairTable[25,29]=(Byte)41;pairTable[25,30]=(Byte)41;pairTable[32,24]=(Byte)41;pairTable[33,24]=(Byte)41;pairTable[34,24]=(Byte)41;pairTable[29,24]=(Byte)41;pairTable[30,24]=(Byte)41;pairTable[32,18]=(Byte)41;pairTable[33,18]=(Byte)41;pairTable[34,18]=(Byte)41;pairTable[29,18]=(Byte)41;pairTable[30,18]=(Byte)41;pairTable[34,34]=(Byte)41;pairTable[30,34]=(Byte)41;pairTable[33,33]=(Byte)41;pairTable[33,34]=(Byte)41;pairTable[29,33]=(Byte)41;pairTable[29,34]=(Byte)41;pairTable[32,32]=(Byte)41;pairTable[32,33]=(Byte)41;pairTable[32,29]=(Byte)41;pairTable[32,30]=(Byte)41;pairTable[26,23]=(Byte)41;pairTable[25,20]=(Byte)41;pairTable[25,23]=(Byte)41;pairTable[25,31]=(Byte)41;pairTable[25,20]=(Byte)41;pairTable[25,15]=(Byte)41;pairTable[25,28]=(Byte)41;pairTable[23,24]=(Byte)41;pairTable[23,23]=(Byte)41;pairTable[22,23]=(Byte)41;pairTable[15,23]=(Byte)41;pairTable[16,24]=(Byte)41;pairTable[23,28]=(Byte)41;pairTable[28,23]=(Byte)41;pairTable[31,24]=(Byte)41;pairTable[23,18]=(Byte)41;pairTable[18,18]=(Byte)41;pairTable[31,18]=(Byte)41;pairTable[28,18]=(Byte)41;for(Int32 i=0;i<40;i++){pairTable[14,i]=(Byte)41;}for(Int32 i=0;i<40;i++){pairTable[i,19]=(Byte)41;}for(Int32 i=0;i<40;i++){pairTable[i,15]=(Byte)41;}for(Int32 i=0;i<40;i++){pairTable[i,13]=(Byte)41;}for(Int32 i=0;i<40;i++){pairTable[i,10]=(Byte)0;}for(Int32 i=0;i<40;i++){pairTable[10,i]=(Byte)0;}for(Int32 i=0;i<40;i++){pairTable[i,21]=(Byte)41;}for(Int32 i=0;i<40;i++){pairTable[21,i]=(Byte)41;}for(Int32 i=0;i<40;i++){pairTable[i,9]=(Byte)41;}for(Int32 i=0;i<40;i++){pairTable[9,i]=(Byte)41;}for(Int32 i=0;i<40;i++){pairTable[11,i]=(Byte)0;}for(Int32 i=0;i<40;i++){pairTable[i,7]=(Byte)41;}for(Int32 i=0;i<40;i++){pairTable[7,i]=(Byte)41;}for(Int32 i=0;i<40;i++){pairTable[11,i]=(Byte)40;}for(Int32 i=0;i<40;i++){pairTable[i,37]=pairTable[i,11];}pairTable[11,12]=(Byte)37;pairTable[12,37]=(Byte)41;pairTable[12,12]=(Byte)41;for(Int32 i=0;i<40;i++){pairTable[i,38]=pairTable[i,11];}pairTable[11,19]=(Byte)38;pairTable[11,38]=(Byte)38;pairTable[16,38]=(Byte)41;pairTable[16,19]=(Byte)41;for(Int32 i=0;i<40;i++){pairTable[i,39]=pairTable[i,11];}pairTable[11,20]=(Byte)39;pairTable[21,39]=(Byte)41;pairTable[21,20]=(Byte)41;pairTable[20,11]=(Byte)41;for(Int32 i=0;i<40;i++){pairTable[20,i]=(Byte)41;}for(Int32 i=0;i<40;i++){pairTable[i,16]=(Byte)41;}for(Int32 i=0;i<40;i++){pairTable[i,17]=(Byte)41;}for(Int32 i=0;i<40;i++){pairTable[i,22]=(Byte)41;}for(Int32 i=0;i<40;i++){pairTable[i,26]=(Byte)41;}for(Int32 i=0;i<40;i++){pairTable[i,5]=(Byte)i;}for(Int32 i=0;i<40;i++){pairTable[5,i]=(Byte)i;}for(Int32 i=0;i<40;i++){pairTable[8,i]=(Byte)0;}for(Int32 i=0;i<40;i++){pairTable[i,8]=(Byte)41;}for(Int32 i=0;i<40;i++){pairTable[i,1]=(Byte)41;}for(Int32 i=0;i<40;i++){pairTable[i,2]=(Byte)41;}for(Int32 i=0;i<40;i++){pairTable[i,3]=(Byte)41;}for(Int32 i=0;i<40;i++){pairTable[i,4]=(Byte)41;}for(Int32 i=0;i<40;i++){pairTable[2,i]=(Byte)42;}for(Int32 i=0;i<40;i++){pairTable[3,i]=(Byte)42;}for(Int32 i=0;i<40;i++){pairTable[4,i]=(Byte)42;}pairTable[2,3]=(Byte)41;for(Int32 i=0;i<40;i++){pairTable[1,i]=(Byte)42;}for(Int32 i=0;i<40;i++){pairTable[27,i]=pairTable[28,i];pairTable[i,27]=pairTable[i,28];pairTable[36,i]=pairTable[28,i];pairTable[i,36]=pairTable[i,28];pairTable[35,i]=pairTable[28,i];pairTable[i,35]=pairTable[i,28];}pairTable[36,36]=(Byte)0;}
/// <summary>
/// B2AfterSpace, NSAfterSpace and OPAfterSpace (37 to 39) are stored in cells and are also valid
/// indexes, and columns 37 to 39 start as copies of column SP. IndirectBreak, ProhibitedBreak and
/// MandatoryBreak (40 to 42) fall outside 0 to 39, so using one as an index throws
/// IndexOutOfRangeException. The SP row starts as all IndirectBreak, and then [SP,B2], [SP,NS] and
/// [SP,OP] are set to the matching after-space values. The property returns the array itself, so a
/// caller's write changes the table for every reader.
/// </summary>
public static Byte[,] PairTable{get{return pairTable;}}
// The shaper's names for the tables: grapheme breaks between two classes, the grapheme state
// machine (0 and GraphemeEnd settle a break) and the line-break pair table.
public static bool[][] PairBreaks{get{return GraphemeBreaks;}}public static Byte[][] BidiPairs{get{return GraphemeStates;}}public static Byte[,] JoiningPairs{get{return pairTable;}}
}
}
