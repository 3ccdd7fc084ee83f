/*
 * Turns a bare HTML entity name into the one-character string it stands for. If no table holds the
 * name, the name comes back unchanged. On each call the single static method builds its name
 * tables and code tables, then compares the name against them in a fixed sequence of loops.
 * Latin-1 names and Greek letter names map to characters by adding an offset to their position.
 * Other symbols and special characters map through parallel code arrays. Comparison is exact and
 * case-sensitive, so "Eacute" and "eacute" give different characters, and no state is kept between
 * calls.
 */
namespace Dalronia.HtmlToFo
{
    /// <summary>
    /// Holds only the static decoder; the instance constructor does nothing.
    /// </summary>
    internal class HtmlEntityDecoder
    {
		public HtmlEntityDecoder()
		{}

		/// <summary>
		/// Expects the name without the ampersand and semicolon, e.g. "amp" rather than
		/// "&amp;amp;". Numeric forms such as "#233" match no table, since no listed name starts
		/// with '#', and are returned as given. A null name throws a NullReferenceException at the
		/// Clone call.
		/// </summary>
		public static string DecodeEntities(string name)
		{
			// Starting from the input means an unmatched name falls through every loop and is
			// returned as is, because each loop replaces result only on an exact match.
			string result = name.Clone() as string;
			// Position is the offset from 160: entry i decodes to character 160 + i, so these 96
			// names cover codes 160 to 255 in order. Inserting or removing an entry would shift
			// every later character.
			string[]  latinNames=new string[ 96 ];
			latinNames[0] = "nbsp"; latinNames[1] = "iexcl"; latinNames[2] = "cent"; latinNames[3] = "pound"; 
			latinNames[4] = "curren"; latinNames[5] = "yen"; latinNames[6] = "brvbar"; latinNames[7] = "sect"; 
			latinNames[8] = "uml"; latinNames[9] = "copy"; latinNames[10] = "ordf"; latinNames[11] = "laquo"; 
			latinNames[12] = "not"; latinNames[13] = "shy"; latinNames[14] = "reg"; latinNames[15] = "macr"; 
			latinNames[16] = "deg"; latinNames[17] = "plusmn"; latinNames[18] = "sup2"; latinNames[19] = "sup3"; 
			latinNames[20] = "acute"; latinNames[21] = "micro"; latinNames[22] = "para"; latinNames[23] = "middot"; 
			latinNames[24] = "cedil"; latinNames[25] = "sup1"; latinNames[26] = "ordm"; latinNames[27] = "raquo"; 
			latinNames[28] = "frac14"; latinNames[29] = "frac12"; latinNames[30] = "frac34"; latinNames[31] = "iquest"; 
			latinNames[32] = "Agrave"; latinNames[33] = "Aacute"; latinNames[34] = "Acirc"; latinNames[35] = "Atilde"; 
			latinNames[36] = "Auml"; latinNames[37] = "Aring"; latinNames[38] = "AElig"; latinNames[39] = "Ccedil"; 
			latinNames[40] = "Egrave"; latinNames[41] = "Eacute"; latinNames[42] = "Ecirc"; latinNames[43] = "Euml"; 
			latinNames[44] = "Igrave"; latinNames[45] = "Iacute"; latinNames[46] = "Icirc"; latinNames[47] = "Iuml"; 
			latinNames[48] = "ETH"; latinNames[49] = "Ntilde"; latinNames[50] = "Ograve"; latinNames[51] = "Oacute"; 
			latinNames[52] = "Ocirc"; latinNames[53] = "Otilde"; latinNames[54] = "Ouml"; latinNames[55] = "times"; 
			latinNames[56] = "Oslash"; latinNames[57] = "Ugrave"; latinNames[58] = "Uacute"; latinNames[59] = "Ucirc"; 
			latinNames[60] = "Uuml"; latinNames[61] = "Yacute"; latinNames[62] = "THORN"; latinNames[63] = "szlig"; 
			latinNames[64] = "agrave"; latinNames[65] = "aacute"; latinNames[66] = "acirc"; latinNames[67] = "atilde"; 
			latinNames[68] = "auml"; latinNames[69] = "aring"; latinNames[70] = "aelig"; latinNames[71] = "ccedil"; 
			latinNames[72] = "egrave"; latinNames[73] = "eacute"; latinNames[74] = "ecirc"; latinNames[75] = "euml"; 
			latinNames[76] = "igrave"; latinNames[77] = "iacute"; latinNames[78] = "icirc"; latinNames[79] = "iuml"; 
			latinNames[80] = "eth"; latinNames[81] = "ntilde"; latinNames[82] = "ograve"; latinNames[83] = "oacute"; 
			latinNames[84] = "ocirc"; latinNames[85] = "otilde"; latinNames[86] = "ouml"; latinNames[87] = "divide"; 
			latinNames[88] = "oslash"; latinNames[89] = "ugrave"; latinNames[90] = "uacute"; latinNames[91] = "ucirc"; 
			latinNames[92] = "uuml"; latinNames[93] = "yacute"; latinNames[94] = "thorn"; latinNames[95] = "yuml";

			// Slot 0 is left null and is never read by the loops below. Slots 1 to 24 hold capital
			// letter names, 25 to 49 lowercase ones, and 50 to 123 line up with symbolCodes at
			// index minus 50.
			string[]  symbolNames=new string[ 124 ];
			symbolNames[1] = "Alpha"; symbolNames[2] = "Beta"; symbolNames[3] = "Gamma"; symbolNames[4] = "Delta"; 
			symbolNames[5] = "Epsilon"; symbolNames[6] = "Zeta"; symbolNames[7] = "Eta"; symbolNames[8] = "Theta"; 
			symbolNames[9] = "Iota"; symbolNames[10] = "Kappa"; symbolNames[11] = "Lambda"; symbolNames[12] = "Mu"; 
			symbolNames[13] = "Nu"; symbolNames[14] = "Xi"; symbolNames[15] = "Omicron"; symbolNames[16] = "Pi"; 
			symbolNames[17] = "Rho"; symbolNames[18] = "Sigma"; symbolNames[19] = "Tau"; symbolNames[20] = "Upsilon"; 
			symbolNames[21] = "Phi"; symbolNames[22] = "Chi"; symbolNames[23] = "Psi"; symbolNames[24] = "Omega"; 
			symbolNames[25] = "alpha"; symbolNames[26] = "beta"; symbolNames[27] = "gamma"; symbolNames[28] = "delta"; 
			symbolNames[29] = "epsilon"; symbolNames[30] = "zeta"; symbolNames[31] = "eta"; symbolNames[32] = "theta"; 
			symbolNames[33] = "iota"; symbolNames[34] = "kappa"; symbolNames[35] = "lambda"; symbolNames[36] = "mu"; 
			symbolNames[37] = "nu"; symbolNames[38] = "xi"; symbolNames[39] = "omicron"; symbolNames[40] = "pi"; 
			symbolNames[41] = "rho"; symbolNames[42] = "sigmaf"; symbolNames[43] = "sigma"; symbolNames[44] = "tau"; 
			symbolNames[45] = "upsilon"; symbolNames[46] = "phi"; symbolNames[47] = "chi"; symbolNames[48] = "psi"; 
			symbolNames[49] = "omega"; symbolNames[50] = "thetasym"; symbolNames[51] = "upsih"; symbolNames[52] = "piv"; 
			symbolNames[53] = "bull"; symbolNames[54] = "hellip"; symbolNames[55] = "prime"; symbolNames[56] = "Prime"; 
			symbolNames[57] = "oline"; symbolNames[58] = "frasl"; symbolNames[59] = "weierp"; symbolNames[60] = "image"; 
			symbolNames[61] = "real"; symbolNames[62] = "trade"; symbolNames[63] = "alefsym"; symbolNames[64] = "larr"; 
			symbolNames[65] = "uarr"; symbolNames[66] = "rarr"; symbolNames[67] = "darr"; symbolNames[68] = "harr"; 
			symbolNames[69] = "crarr"; symbolNames[70] = "lArr"; symbolNames[71] = "uArr"; symbolNames[72] = "rArr"; 
			symbolNames[73] = "dArr"; symbolNames[74] = "hArr"; symbolNames[75] = "forall"; symbolNames[76] = "part"; 
			symbolNames[77] = "exist"; symbolNames[78] = "empty"; symbolNames[79] = "nabla"; symbolNames[80] = "isin"; 
			symbolNames[81] = "notin"; symbolNames[82] = "ni"; symbolNames[83] = "prod"; symbolNames[84] = "sum"; 
			symbolNames[85] = "minus"; symbolNames[86] = "lowast"; symbolNames[87] = "radic"; symbolNames[88] = "prop"; 
			symbolNames[89] = "infin"; symbolNames[90] = "ang"; symbolNames[91] = "and"; symbolNames[92] = "or"; 
			symbolNames[93] = "cap"; symbolNames[94] = "cup"; symbolNames[95] = "int"; symbolNames[96] = "there4"; 
			symbolNames[97] = "sim"; symbolNames[98] = "cong"; symbolNames[99] = "asymp"; symbolNames[100] = "ne"; 
			symbolNames[101] = "equiv"; symbolNames[102] = "le"; symbolNames[103] = "ge"; symbolNames[104] = "sub"; 
			symbolNames[105] = "sup"; symbolNames[106] = "nsub"; symbolNames[107] = "sube"; symbolNames[108] = "supe"; 
			symbolNames[109] = "oplus"; symbolNames[110] = "otimes"; symbolNames[111] = "perp"; symbolNames[112] = "sdot"; 
			symbolNames[113] = "lceil"; symbolNames[114] = "rceil"; symbolNames[115] = "lfloor"; symbolNames[116] = "rfloor"; 
			symbolNames[117] = "lang"; symbolNames[118] = "rang"; symbolNames[119] = "loz"; symbolNames[120] = "spades"; 
			symbolNames[121] = "clubs"; symbolNames[122] = "hearts"; symbolNames[123] = "diams";

			// specialNames and specialCodes are parallel arrays: entry i of one decodes to entry i
			// of the other. Both must keep 32 entries in the same order.
			string[]  specialNames=new string[ 32 ];
			specialNames[0] = "quot"; specialNames[1] = "amp"; specialNames[2] = "lt"; specialNames[3] = "gt"; 
			specialNames[4] = "OElig"; specialNames[5] = "oelig"; specialNames[6] = "Scaron"; specialNames[7] = "scaron"; 
			specialNames[8] = "Yuml"; specialNames[9] = "circ"; specialNames[10] = "tilde"; specialNames[11] = "ensp"; 
			specialNames[12] = "emsp"; specialNames[13] = "thinsp"; specialNames[14] = "zwnj"; specialNames[15] = "zwj"; 
			specialNames[16] = "lrm"; specialNames[17] = "rlm"; specialNames[18] = "ndash"; specialNames[19] = "mdash"; 
			specialNames[20] = "lsquo"; specialNames[21] = "rsquo"; specialNames[22] = "sbquo"; specialNames[23] = "ldquo"; 
			specialNames[24] = "rdquo"; specialNames[25] = "bdquo"; specialNames[26] = "dagger"; specialNames[27] = "Dagger"; 
			specialNames[28] = "permil"; specialNames[29] = "lsaquo"; specialNames[30] = "rsaquo"; specialNames[31] = "euro";

			// symbolCodes[i] is the character for symbolNames[i + 50], so its 74 entries cover
			// slots 50 to 123. These names follow no single offset, which is why they need an
			// explicit code table.
			int[]  symbolCodes=new int[ 74 ];
			symbolCodes[0]=977; symbolCodes[1]=978; symbolCodes[2]=982; symbolCodes[3]=8226; 
			symbolCodes[4]=8230; symbolCodes[5]=8242; symbolCodes[6]=8243; symbolCodes[7]=8254; 
			symbolCodes[8]=8260; symbolCodes[9]=8472; symbolCodes[10]=8465; symbolCodes[11]=8476; 
			symbolCodes[12]=8482; symbolCodes[13]=8501; symbolCodes[14]=8592; symbolCodes[15]=8593; 
			symbolCodes[16]=8594; symbolCodes[17]=8595; symbolCodes[18]=8596; symbolCodes[19]=8629; 
			symbolCodes[20]=8656; symbolCodes[21]=8657; symbolCodes[22]=8658; symbolCodes[23]=8659; 
			symbolCodes[24]=8660; symbolCodes[25]=8704; symbolCodes[26]=8706; symbolCodes[27]=8707; 
			symbolCodes[28]=8709; symbolCodes[29]=8711; symbolCodes[30]=8712; symbolCodes[31]=8713; 
			symbolCodes[32]=8715; symbolCodes[33]=8719; symbolCodes[34]=8721; symbolCodes[35]=8722; 
			symbolCodes[36]=8727; symbolCodes[37]=8730; symbolCodes[38]=8733; symbolCodes[39]=8734; 
			symbolCodes[40]=8736; symbolCodes[41]=8743; symbolCodes[42]=8744; symbolCodes[43]=8745; 
			symbolCodes[44]=8746; symbolCodes[45]=8747; symbolCodes[46]=8756; symbolCodes[47]=8764; 
			symbolCodes[48]=8773; symbolCodes[49]=8776; symbolCodes[50]=8800; symbolCodes[51]=8801; 
			symbolCodes[52]=8804; symbolCodes[53]=8805; symbolCodes[54]=8834; symbolCodes[55]=8835; 
			symbolCodes[56]=8836; symbolCodes[57]=8838; symbolCodes[58]=8839; symbolCodes[59]=8853; 
			symbolCodes[60]=8855; symbolCodes[61]=8869; symbolCodes[62]=8901; symbolCodes[63]=8968; 
			symbolCodes[64]=8969; symbolCodes[65]=8970; symbolCodes[66]=8971; symbolCodes[67]=9001; 
			symbolCodes[68]=9002; symbolCodes[69]=9674; symbolCodes[70]=9824; symbolCodes[71]=9827; 
			symbolCodes[72]=9829; symbolCodes[73]=9830;

			int[]  specialCodes=new int[ 32 ];
			specialCodes[0]=34; specialCodes[1]=38; specialCodes[2]=60; specialCodes[3]=62; 
			specialCodes[4]=338; specialCodes[5]=339; specialCodes[6]=352; specialCodes[7]=353; 
			specialCodes[8]=376; specialCodes[9]=710; specialCodes[10]=732; specialCodes[11]=8194; 
			specialCodes[12]=8195; specialCodes[13]=8201; specialCodes[14]=8204; specialCodes[15]=8205; 
			specialCodes[16]=8206; specialCodes[17]=8207; specialCodes[18]=8211; specialCodes[19]=8212; 
			specialCodes[20]=8216; specialCodes[21]=8217; specialCodes[22]=8218; specialCodes[23]=8220; 
			specialCodes[24]=8221; specialCodes[25]=8222; specialCodes[26]=8224; specialCodes[27]=8225; 
			specialCodes[28]=8240; specialCodes[29]=8249; specialCodes[30]=8250; specialCodes[31]=8364;

			int latinIndex;
			// No loop breaks on a match; every entry is still compared. After a match, result is a
			// single character and no name in any table is one character long, so later
			// comparisons cannot match again. Example: "eacute" sits at index 73 and becomes
			// character 73 + 160 = 233.
			for (latinIndex = 0;latinIndex < 96;latinIndex++)
			{
			  if(result.Equals(latinNames[latinIndex]))
			  {
				char latinChar = (char)(latinIndex + 160);
				result = latinChar.ToString();
			  }
			}
			
			int upperIndex;
			// Reads slots 1 to 17 (Alpha to Rho) and adds 913, so "Gamma" at upperIndex 2 becomes
			// 915 and "Rho" at 16 becomes 929.
			for (upperIndex = 0;upperIndex < 17;upperIndex++)
			{
			  if(result.Equals(symbolNames[upperIndex+1]))
			  {
				char upperChar = (char)(upperIndex + 913);
				result = upperChar.ToString();
			  }
			}
			
			int upperTailIndex;
			// The offset here is 914, one more than in the previous loop, so this run starts at
			// 931 and code 930 is never produced. "Sigma" at upperTailIndex 17 gives 931, and
			// "Omega" at 23 gives 937.
			for (upperTailIndex = 17;upperTailIndex < 24;upperTailIndex++)
			{
			  if(result.Equals(symbolNames[upperTailIndex+1]))
			  {
				char upperTailChar = (char)(upperTailIndex + 914);
				result = upperTailChar.ToString();
			  }
			}
			
			int lowerIndex;
			// Reads slots 25 to 49 and adds 921, so "alpha" at lowerIndex 24 becomes 945 and
			// "omega" at 48 becomes 969. "sigmaf" at 41 gives 962, just before "sigma" at 42,
			// which gives 963.
			for (lowerIndex = 24;lowerIndex < 49;lowerIndex++)
			{
			  if(result.Equals(symbolNames[lowerIndex+1]))
			  {
				char lowerChar = (char)(lowerIndex + 921);
				result = lowerChar.ToString();
			  }
			}
			
			int symbolIndex;
			// symbolIndex counts from 0 in symbolCodes while the name is read 50 slots further on.
			// "bull" sits in slot 53, so symbolIndex 3 matches it and picks symbolCodes[3], which
			// is 8226.
			for (symbolIndex = 0;symbolIndex < 74;symbolIndex++)
			{
			  if(result.Equals(symbolNames[symbolIndex+50]))
			  {

				// The cast cannot lose bits, because every code in symbolCodes is below 65536, the
				// largest being 9830.
				char symbolChar = (char)(symbolCodes[symbolIndex]);
				result = symbolChar.ToString();
			  }
			}

			int specialIndex;
			// A straight parallel lookup: "amp" at index 1 gives 38, and "euro" at index 31 gives
			// 8364.
			for (specialIndex = 0;specialIndex < 32;specialIndex++)
			{
			  if(result.Equals(specialNames[specialIndex]))
			  {
				result = ((char)(specialCodes[specialIndex])).ToString();
			  }
			}
			// The result is either one decoded character or the untouched input name. Callers
			// cannot tell an unknown name from a decoded one except by its length.
			return result;
		}
	}
}
