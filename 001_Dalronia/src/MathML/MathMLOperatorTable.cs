/*
 * Builds a fixed lookup table of default operator properties for MathML rendering, keyed by
 * operator text together with its form. Each key is the operator's literal text, one space, then
 * "form=prefix", "form=infix" or "form=postfix". Each value is a semicolon-terminated list of
 * name=value pairs such as fence, stretchy, largeop, movablelimits, accent, separator, lspace and
 * rspace. The same text can map to different properties in different forms, so a caller must know
 * or guess the form before the lookup can match. All entries are loaded once by the constructor,
 * and nothing else here changes them.
 */
namespace Dalronia.MathML
{
	/// <summary>
	/// Keys and values are plain strings stored in a non-generic Hashtable, so a reader gets an
	/// object back and must cast it to string. The indexer returns null for an operator/form pair
	/// that is not listed. Enumeration order is not insertion order, so the grouping of the Add
	/// calls below only helps readers.
	/// </summary>
	internal class MathMLOperatorTable : System.Collections.Hashtable
	{
		/// <summary>
		/// Fills the table with 317 Add calls. Hashtable.Add throws ArgumentException when a key is
		/// already present. Adding a second entry for an existing operator/form pair would
		/// therefore make construction fail, while the same text with a different form is a
		/// distinct key. Each value lists its flags first and ends with lspace then rspace. Spaces
		/// are either 0em or one of the MathML named math spaces.
		/// </summary>
		public MathMLOperatorTable()
		{
			// Bracket pairs use form=prefix for the opening side and form=postfix for the closing
			// side. They are marked as stretchy fences with no space on either side, so "(
			// form=infix" has no entry and a lookup for it returns null.
			Add ("( form=prefix", "fence=true;stretchy=true;lspace=0em;rspace=0em;");
			Add (") form=postfix", "fence=true;stretchy=true;lspace=0em;rspace=0em;");
			Add ("[ form=prefix", "fence=true;stretchy=true;lspace=0em;rspace=0em;");
			Add ("] form=postfix", "fence=true;stretchy=true;lspace=0em;rspace=0em;");
			Add ("{ form=prefix", "fence=true;stretchy=true;lspace=0em;rspace=0em;");
			Add ("} form=postfix", "fence=true;stretchy=true;lspace=0em;rspace=0em;");
			// These fence entries leave out stretchy=true, unlike the bracket entries around them.
			// They get only the fence flag and zero spacing.
			Add ("\u201D form=postfix", "fence=true;lspace=0em;rspace=0em;");
			Add ("\u2019 form=postfix", "fence=true;lspace=0em;rspace=0em;");
			// This key and the one for the matching closer hold the literal character rather than
			// an escape. A lookup must supply exactly the same code unit, and a look-alike
			// character with another code point will not match.
			Add ("〈 form=prefix", "fence=true;stretchy=true;lspace=0em;rspace=0em;");
			Add ("\u2308 form=prefix", "fence=true;stretchy=true;lspace=0em;rspace=0em;");
			Add ("\u301A form=prefix", "fence=true;stretchy=true;lspace=0em;rspace=0em;");
			Add ("\u230A form=prefix", "fence=true;stretchy=true;lspace=0em;rspace=0em;");
			Add ("\u201C form=prefix", "fence=true;lspace=0em;rspace=0em;");
			Add ("\u2018 form=prefix", "fence=true;lspace=0em;rspace=0em;");
			Add ("〉 form=postfix", "fence=true;stretchy=true;lspace=0em;rspace=0em;");
			Add ("\u2309 form=postfix", "fence=true;stretchy=true;lspace=0em;rspace=0em;");
			Add ("\u301B form=postfix", "fence=true;stretchy=true;lspace=0em;rspace=0em;");
			Add ("\u230B form=postfix", "fence=true;stretchy=true;lspace=0em;rspace=0em;");
			// Separator entries have no lspace. They differ only in their right space: zero here,
			// verythickmathspace after a comma, and thickmathspace after an infix semicolon.
			Add ("\u2063 form=infix", "separator=true;lspace=0em;rspace=0em;");
			// This is the only entry in the table that uses verythickmathspace.
			Add (", form=infix", "separator=true;lspace=0em;rspace=verythickmathspace;");
			// This is the only entry that sets minsize. It gives minsize=0 on a stretchy entry
			// with zero spacing.
			Add ("\u2500 form=infix", "stretchy=true;minsize=0;lspace=0em;rspace=0em;");
			Add ("; form=infix", "separator=true;lspace=0em;rspace=thickmathspace;");
			// The semicolon has two keys. "; form=infix" yields rspace=thickmathspace, and ";
			// form=postfix" yields rspace=0em, so the form picks the trailing gap.
			Add ("; form=postfix", "separator=true;lspace=0em;rspace=0em;");
			// Multi-character operators such as ":=", "//", "->" and "*=" are keyed by their whole
			// text. A caller has to pass the full sequence, because a lookup on ":" alone finds
			// the separate ": form=infix" entry.
			Add (":= form=infix", "lspace=thickmathspace;rspace=thickmathspace;");
			Add ("\u2254 form=infix", "lspace=thickmathspace;rspace=thickmathspace;");
			Add ("\u2235 form=infix", "lspace=thickmathspace;rspace=thickmathspace;");
			Add ("\u2234 form=infix", "lspace=thickmathspace;rspace=thickmathspace;");
			Add ("\u2758 form=infix", "stretchy=true;lspace=thickmathspace;rspace=thickmathspace;");
			Add ("// form=infix", "lspace=thickmathspace;rspace=thickmathspace;");
			Add ("\u2237 form=infix", "lspace=thickmathspace;rspace=thickmathspace;");
			// The ampersand has three keys: prefix spaces only on the right, postfix only on the
			// left, and infix (added further down) on both sides with thickmathspace. Example: "&
			// form=postfix" yields "lspace=thickmathspace;rspace=0em;".
			Add ("& form=prefix", "lspace=0em;rspace=thickmathspace;");
			Add ("& form=postfix", "lspace=thickmathspace;rspace=0em;");
			Add ("*= form=infix", "lspace=thickmathspace;rspace=thickmathspace;");
			Add ("-= form=infix", "lspace=thickmathspace;rspace=thickmathspace;");
			Add ("+= form=infix", "lspace=thickmathspace;rspace=thickmathspace;");
			Add ("/= form=infix", "lspace=thickmathspace;rspace=thickmathspace;");
			Add ("-> form=infix", "lspace=thickmathspace;rspace=thickmathspace;");
			Add (": form=infix", "lspace=thickmathspace;rspace=thickmathspace;");
			// Both ".." and "..." are postfix only. They take mediummathspace before them and
			// nothing after.
			Add (".. form=postfix", "lspace=mediummathspace;rspace=0em;");
			Add ("... form=postfix", "lspace=mediummathspace;rspace=0em;");
			Add ("\u220B form=infix", "lspace=thickmathspace;rspace=thickmathspace;");
			Add ("\u2AE4 form=infix", "lspace=thickmathspace;rspace=thickmathspace;");
			Add ("\u22A8 form=infix", "lspace=thickmathspace;rspace=thickmathspace;");
			Add ("\u22A4 form=infix", "lspace=thickmathspace;rspace=thickmathspace;");
			Add ("\u22A3 form=infix", "lspace=thickmathspace;rspace=thickmathspace;");
			Add ("\u22A2 form=infix", "lspace=thickmathspace;rspace=thickmathspace;");
			Add ("\u21D2 form=infix", "stretchy=true;lspace=thickmathspace;rspace=thickmathspace;");
			Add ("\u2970 form=infix", "lspace=thickmathspace;rspace=thickmathspace;");
			// A single "|" is stretchy with thickmathspace on each side. "||" is not stretchy and
			// uses the narrower mediummathspace.
			Add ("| form=infix", "stretchy=true;lspace=thickmathspace;rspace=thickmathspace;");
			Add ("|| form=infix", "lspace=mediummathspace;rspace=mediummathspace;");
			Add ("\u2A54 form=infix", "stretchy=true;lspace=mediummathspace;rspace=mediummathspace;");
			Add ("&& form=infix", "lspace=thickmathspace;rspace=thickmathspace;");
			Add ("\u2A53 form=infix", "stretchy=true;lspace=mediummathspace;rspace=mediummathspace;");
			Add ("& form=infix", "lspace=thickmathspace;rspace=thickmathspace;");
			// Prefix entries in this block start with zero lspace and thickmathspace on the right.
			// This keeps a prefix operator tight against what precedes it and spaced from its
			// operand.
			Add ("! form=prefix", "lspace=0em;rspace=thickmathspace;");
			Add ("\u2AEC form=prefix", "lspace=0em;rspace=thickmathspace;");
			Add ("\u2203 form=prefix", "lspace=0em;rspace=thickmathspace;");
			Add ("\u2200 form=prefix", "lspace=0em;rspace=thickmathspace;");
			Add ("\u2204 form=prefix", "lspace=0em;rspace=thickmathspace;");
			Add ("\u2208 form=infix", "lspace=thickmathspace;rspace=thickmathspace;");
			Add ("\u2209 form=infix", "lspace=thickmathspace;rspace=thickmathspace;");
			Add ("\u220C form=infix", "lspace=thickmathspace;rspace=thickmathspace;");
			Add ("\u228F form=infix", "lspace=thickmathspace;rspace=thickmathspace;");
			Add ("\u22E2 form=infix", "lspace=thickmathspace;rspace=thickmathspace;");
			Add ("\u2290 form=infix", "lspace=thickmathspace;rspace=thickmathspace;");
			Add ("\u22E3 form=infix", "lspace=thickmathspace;rspace=thickmathspace;");
			Add ("\u2282 form=infix", "lspace=thickmathspace;rspace=thickmathspace;");
			Add ("\u2288 form=infix", "lspace=thickmathspace;rspace=thickmathspace;");
			Add ("\u2283 form=infix", "lspace=thickmathspace;rspace=thickmathspace;");
			Add ("\u2289 form=infix", "lspace=thickmathspace;rspace=thickmathspace;");
			Add ("\u2291 form=infix", "lspace=thickmathspace;rspace=thickmathspace;");
			Add ("\u2292 form=infix", "lspace=thickmathspace;rspace=thickmathspace;");
			Add ("\u22D0 form=infix", "lspace=thickmathspace;rspace=thickmathspace;");
			Add ("\u2286 form=infix", "lspace=thickmathspace;rspace=thickmathspace;");
			Add ("\u2287 form=infix", "lspace=thickmathspace;rspace=thickmathspace;");
			Add ("\u21D0 form=infix", "stretchy=true;lspace=thickmathspace;rspace=thickmathspace;");
			Add ("\u21D4 form=infix", "stretchy=true;lspace=thickmathspace;rspace=thickmathspace;");
			Add ("\u2950 form=infix", "stretchy=true;lspace=thickmathspace;rspace=thickmathspace;");
			Add ("\u295E form=infix", "stretchy=true;lspace=thickmathspace;rspace=thickmathspace;");
			Add ("\u21BD form=infix", "stretchy=true;lspace=thickmathspace;rspace=thickmathspace;");
			Add ("\u2956 form=infix", "stretchy=true;lspace=thickmathspace;rspace=thickmathspace;");
			Add ("\u295F form=infix", "stretchy=true;lspace=thickmathspace;rspace=thickmathspace;");
			Add ("\u21C1 form=infix", "stretchy=true;lspace=thickmathspace;rspace=thickmathspace;");
			Add ("\u2957 form=infix", "stretchy=true;lspace=thickmathspace;rspace=thickmathspace;");
			Add ("\u2190 form=infix", "stretchy=true;lspace=thickmathspace;rspace=thickmathspace;");
			Add ("\u21E4 form=infix", "stretchy=true;lspace=thickmathspace;rspace=thickmathspace;");
			Add ("\u21C6 form=infix", "stretchy=true;lspace=thickmathspace;rspace=thickmathspace;");
			Add ("\u2194 form=infix", "stretchy=true;lspace=thickmathspace;rspace=thickmathspace;");
			Add ("\u294E form=infix", "stretchy=true;lspace=thickmathspace;rspace=thickmathspace;");
			Add ("\u21A4 form=infix", "stretchy=true;lspace=thickmathspace;rspace=thickmathspace;");
			Add ("\u295A form=infix", "stretchy=true;lspace=thickmathspace;rspace=thickmathspace;");
			Add ("\u21BC form=infix", "stretchy=true;lspace=thickmathspace;rspace=thickmathspace;");
			Add ("\u2952 form=infix", "stretchy=true;lspace=thickmathspace;rspace=thickmathspace;");
			Add ("\u2199 form=infix", "stretchy=true;lspace=thickmathspace;rspace=thickmathspace;");
			Add ("\u2198 form=infix", "stretchy=true;lspace=thickmathspace;rspace=thickmathspace;");
			Add ("\u2192 form=infix", "stretchy=true;lspace=thickmathspace;rspace=thickmathspace;");
			Add ("\u21E5 form=infix", "stretchy=true;lspace=thickmathspace;rspace=thickmathspace;");
			Add ("\u21C4 form=infix", "stretchy=true;lspace=thickmathspace;rspace=thickmathspace;");
			Add ("\u21A6 form=infix", "stretchy=true;lspace=thickmathspace;rspace=thickmathspace;");
			Add ("\u295B form=infix", "stretchy=true;lspace=thickmathspace;rspace=thickmathspace;");
			Add ("\u21C0 form=infix", "stretchy=true;lspace=thickmathspace;rspace=thickmathspace;");
			Add ("\u2953 form=infix", "stretchy=true;lspace=thickmathspace;rspace=thickmathspace;");
			Add ("\u2196 form=infix", "stretchy=true;lspace=thickmathspace;rspace=thickmathspace;");
			Add ("\u2197 form=infix", "stretchy=true;lspace=thickmathspace;rspace=thickmathspace;");
			Add ("= form=infix", "lspace=thickmathspace;rspace=thickmathspace;");
			Add ("< form=infix", "lspace=thickmathspace;rspace=thickmathspace;");
			Add ("> form=infix", "lspace=thickmathspace;rspace=thickmathspace;");
			Add ("!= form=infix", "lspace=thickmathspace;rspace=thickmathspace;");
			Add ("== form=infix", "lspace=thickmathspace;rspace=thickmathspace;");
			Add ("<= form=infix", "lspace=thickmathspace;rspace=thickmathspace;");
			Add (">= form=infix", "lspace=thickmathspace;rspace=thickmathspace;");
			Add ("\u2261 form=infix", "lspace=thickmathspace;rspace=thickmathspace;");
			Add ("\u224D form=infix", "lspace=thickmathspace;rspace=thickmathspace;");
			Add ("\u2250 form=infix", "lspace=thickmathspace;rspace=thickmathspace;");
			Add ("\u2225 form=infix", "lspace=thickmathspace;rspace=thickmathspace;");
			Add ("\u2A75 form=infix", "lspace=thickmathspace;rspace=thickmathspace;");
			Add ("\u2242 form=infix", "lspace=thickmathspace;rspace=thickmathspace;");
			Add ("\u21CC form=infix", "stretchy=true;lspace=thickmathspace;rspace=thickmathspace;");
			Add ("\u2265 form=infix", "lspace=thickmathspace;rspace=thickmathspace;");
			Add ("\u22DB form=infix", "lspace=thickmathspace;rspace=thickmathspace;");
			Add ("\u2267 form=infix", "lspace=thickmathspace;rspace=thickmathspace;");
			Add ("\u2AA2 form=infix", "lspace=thickmathspace;rspace=thickmathspace;");
			Add ("\u2277 form=infix", "lspace=thickmathspace;rspace=thickmathspace;");
			Add ("\u2A7E form=infix", "lspace=thickmathspace;rspace=thickmathspace;");
			Add ("\u2273 form=infix", "lspace=thickmathspace;rspace=thickmathspace;");
			Add ("\u224E form=infix", "lspace=thickmathspace;rspace=thickmathspace;");
			Add ("\u224F form=infix", "lspace=thickmathspace;rspace=thickmathspace;");
			Add ("\u22B2 form=infix", "lspace=thickmathspace;rspace=thickmathspace;");
			Add ("\u29CF form=infix", "lspace=thickmathspace;rspace=thickmathspace;");
			Add ("\u22B4 form=infix", "lspace=thickmathspace;rspace=thickmathspace;");
			Add ("\u2264 form=infix", "lspace=thickmathspace;rspace=thickmathspace;");
			Add ("\u22DA form=infix", "lspace=thickmathspace;rspace=thickmathspace;");
			Add ("\u2266 form=infix", "lspace=thickmathspace;rspace=thickmathspace;");
			Add ("\u2276 form=infix", "lspace=thickmathspace;rspace=thickmathspace;");
			Add ("\u2AA1 form=infix", "lspace=thickmathspace;rspace=thickmathspace;");
			Add ("\u2A7D form=infix", "lspace=thickmathspace;rspace=thickmathspace;");
			Add ("\u2272 form=infix", "lspace=thickmathspace;rspace=thickmathspace;");
			Add ("\u226B form=infix", "lspace=thickmathspace;rspace=thickmathspace;");
			Add ("\u226A form=infix", "lspace=thickmathspace;rspace=thickmathspace;");
			Add ("\u2262 form=infix", "lspace=thickmathspace;rspace=thickmathspace;");
			Add ("\u226D form=infix", "lspace=thickmathspace;rspace=thickmathspace;");
			Add ("\u2226 form=infix", "lspace=thickmathspace;rspace=thickmathspace;");
			Add ("\u2260 form=infix", "lspace=thickmathspace;rspace=thickmathspace;");
			Add ("\u226F form=infix", "lspace=thickmathspace;rspace=thickmathspace;");
			Add ("\u2271 form=infix", "lspace=thickmathspace;rspace=thickmathspace;");
			Add ("\u2279 form=infix", "lspace=thickmathspace;rspace=thickmathspace;");
			Add ("\u2275 form=infix", "lspace=thickmathspace;rspace=thickmathspace;");
			Add ("\u22EA form=infix", "lspace=thickmathspace;rspace=thickmathspace;");
			Add ("\u22EC form=infix", "lspace=thickmathspace;rspace=thickmathspace;");
			Add ("\u226E form=infix", "lspace=thickmathspace;rspace=thickmathspace;");
			Add ("\u2270 form=infix", "lspace=thickmathspace;rspace=thickmathspace;");
			Add ("\u2278 form=infix", "lspace=thickmathspace;rspace=thickmathspace;");
			Add ("\u2274 form=infix", "lspace=thickmathspace;rspace=thickmathspace;");
			Add ("\u2280 form=infix", "lspace=thickmathspace;rspace=thickmathspace;");
			Add ("\u2AAF form=infix", "lspace=thickmathspace;rspace=thickmathspace;");
			Add ("\u22E0 form=infix", "lspace=thickmathspace;rspace=thickmathspace;");
			Add ("\u22EB form=infix", "lspace=thickmathspace;rspace=thickmathspace;");
			Add ("\u29D0 form=infix", "lspace=thickmathspace;rspace=thickmathspace;");
			Add ("\u22ED form=infix", "lspace=thickmathspace;rspace=thickmathspace;");
			Add ("\u2281 form=infix", "lspace=thickmathspace;rspace=thickmathspace;");
			Add ("\u2AB0 form=infix", "lspace=thickmathspace;rspace=thickmathspace;");
			Add ("\u22E1 form=infix", "lspace=thickmathspace;rspace=thickmathspace;");
			Add ("\u227F form=infix", "lspace=thickmathspace;rspace=thickmathspace;");
			Add ("\u2241 form=infix", "lspace=thickmathspace;rspace=thickmathspace;");
			Add ("\u2244 form=infix", "lspace=thickmathspace;rspace=thickmathspace;");
			Add ("\u2247 form=infix", "lspace=thickmathspace;rspace=thickmathspace;");
			Add ("\u2249 form=infix", "lspace=thickmathspace;rspace=thickmathspace;");
			Add ("\u2224 form=infix", "lspace=thickmathspace;rspace=thickmathspace;");
			Add ("\u227A form=infix", "lspace=thickmathspace;rspace=thickmathspace;");
			Add ("\u227C form=infix", "lspace=thickmathspace;rspace=thickmathspace;");
			Add ("\u227E form=infix", "lspace=thickmathspace;rspace=thickmathspace;");
			Add ("\u221D form=infix", "lspace=thickmathspace;rspace=thickmathspace;");
			Add ("\u21CB form=infix", "stretchy=true;lspace=thickmathspace;rspace=thickmathspace;");
			Add ("\u22B3 form=infix", "lspace=thickmathspace;rspace=thickmathspace;");
			Add ("\u22B5 form=infix", "lspace=thickmathspace;rspace=thickmathspace;");
			Add ("\u227B form=infix", "lspace=thickmathspace;rspace=thickmathspace;");
			Add ("\u227D form=infix", "lspace=thickmathspace;rspace=thickmathspace;");
			Add ("\u223C form=infix", "lspace=thickmathspace;rspace=thickmathspace;");
			Add ("\u2243 form=infix", "lspace=thickmathspace;rspace=thickmathspace;");
			Add ("\u2245 form=infix", "lspace=thickmathspace;rspace=thickmathspace;");
			Add ("\u2248 form=infix", "lspace=thickmathspace;rspace=thickmathspace;");
			Add ("\u22A5 form=infix", "lspace=thickmathspace;rspace=thickmathspace;");
			Add ("\u2223 form=infix", "lspace=thickmathspace;rspace=thickmathspace;");
			Add ("\u2294 form=infix", "stretchy=true;lspace=mediummathspace;rspace=mediummathspace;");
			Add ("\u22C3 form=infix", "stretchy=true;lspace=mediummathspace;rspace=mediummathspace;");
			Add ("\u228E form=infix", "stretchy=true;lspace=mediummathspace;rspace=mediummathspace;");
			// Infix "-" and "+" get mediummathspace on each side, while their prefix keys further
			// down get almost no space. Example: "- form=infix" yields
			// "lspace=mediummathspace;rspace=mediummathspace;", and "- form=prefix" yields
			// "lspace=0em;rspace=veryverythinmathspace;".
			Add ("- form=infix", "lspace=mediummathspace;rspace=mediummathspace;");
			Add ("+ form=infix", "lspace=mediummathspace;rspace=mediummathspace;");
			Add ("\u22C2 form=infix", "stretchy=true;lspace=mediummathspace;rspace=mediummathspace;");
			Add ("\u2213 form=infix", "lspace=mediummathspace;rspace=mediummathspace;");
			Add ("\u00B1 form=infix", "lspace=mediummathspace;rspace=mediummathspace;");
			Add ("\u2293 form=infix", "stretchy=true;lspace=mediummathspace;rspace=mediummathspace;");
			Add ("\u22C1 form=prefix", "largeop=true;movablelimits=true;stretchy=true;lspace=0em;rspace=thinmathspace;");
			Add ("\u2296 form=prefix", "largeop=true;movablelimits=true;lspace=0em;rspace=thinmathspace;");
			Add ("\u2295 form=prefix", "largeop=true;movablelimits=true;lspace=0em;rspace=thinmathspace;");
			Add ("\u2211 form=prefix", "largeop=true;movablelimits=true;stretchy=true;lspace=0em;rspace=thinmathspace;");
			Add ("\u22C3 form=prefix", "largeop=true;movablelimits=true;stretchy=true;lspace=0em;rspace=thinmathspace;");
			Add ("\u228E form=prefix", "largeop=true;movablelimits=true;stretchy=true;lspace=0em;rspace=thinmathspace;");
			// The words lim, max and min are keyed as whole three-letter operators. They get
			// movablelimits without largeop, so they keep their normal size but share the same
			// zero/thin spacing as the large prefix entries.
			Add ("lim form=prefix", "movablelimits=true;lspace=0em;rspace=thinmathspace;");
			Add ("max form=prefix", "movablelimits=true;lspace=0em;rspace=thinmathspace;");
			Add ("min form=prefix", "movablelimits=true;lspace=0em;rspace=thinmathspace;");
			// These infix counterparts of prefix entries drop largeop and movablelimits. They use
			// thinmathspace on both sides.
			Add ("\u2296 form=infix", "lspace=thinmathspace;rspace=thinmathspace;");
			Add ("\u2295 form=infix", "lspace=thinmathspace;rspace=thinmathspace;");
			// This prefix group sets largeop and stretchy but not movablelimits. Unlike the other
			// large prefix entries, it has zero space on both sides.
			Add ("\u2232 form=prefix", "largeop=true;stretchy=true;lspace=0em;rspace=0em;");
			Add ("\u222E form=prefix", "largeop=true;stretchy=true;lspace=0em;rspace=0em;");
			Add ("\u2233 form=prefix", "largeop=true;stretchy=true;lspace=0em;rspace=0em;");
			Add ("\u222F form=prefix", "largeop=true;stretchy=true;lspace=0em;rspace=0em;");
			Add ("\u222B form=prefix", "largeop=true;stretchy=true;lspace=0em;rspace=0em;");
			Add ("\u22D3 form=infix", "lspace=thinmathspace;rspace=thinmathspace;");
			Add ("\u22D2 form=infix", "lspace=thinmathspace;rspace=thinmathspace;");
			Add ("\u2240 form=infix", "lspace=thinmathspace;rspace=thinmathspace;");
			Add ("\u22C0 form=prefix", "largeop=true;movablelimits=true;stretchy=true;lspace=0em;rspace=thinmathspace;");
			Add ("\u2297 form=prefix", "largeop=true;movablelimits=true;lspace=0em;rspace=thinmathspace;");
			Add ("\u2210 form=prefix", "largeop=true;movablelimits=true;stretchy=true;lspace=0em;rspace=thinmathspace;");
			Add ("\u220F form=prefix", "largeop=true;movablelimits=true;stretchy=true;lspace=0em;rspace=thinmathspace;");
			Add ("\u22C2 form=prefix", "largeop=true;movablelimits=true;stretchy=true;lspace=0em;rspace=thinmathspace;");
			// This text is also keyed as a large prefix operator above. Its infix form only gets
			// thinmathspace on each side.
			Add ("\u2210 form=infix", "lspace=thinmathspace;rspace=thinmathspace;");
			Add ("\u22C6 form=infix", "lspace=thinmathspace;rspace=thinmathspace;");
			Add ("\u2299 form=prefix", "largeop=true;movablelimits=true;lspace=0em;rspace=thinmathspace;");
			Add ("* form=infix", "lspace=thinmathspace;rspace=thinmathspace;");
			Add ("\u2062 form=infix", "lspace=0em;rspace=0em;");
			Add ("\u00B7 form=infix", "lspace=thinmathspace;rspace=thinmathspace;");
			Add ("\u2297 form=infix", "lspace=thinmathspace;rspace=thinmathspace;");
			Add ("\u22C1 form=infix", "lspace=thinmathspace;rspace=thinmathspace;");
			Add ("\u22C0 form=infix", "lspace=thinmathspace;rspace=thinmathspace;");
			Add ("\u22C4 form=infix", "lspace=thinmathspace;rspace=thinmathspace;");
			Add ("\u2216 form=infix", "stretchy=true;lspace=thinmathspace;rspace=thinmathspace;");
			Add ("/ form=infix", "stretchy=true;lspace=thinmathspace;rspace=thinmathspace;");
			// These four prefix sign entries are the only ones using veryverythinmathspace. This
			// places the sign nearly against its operand.
			Add ("- form=prefix", "lspace=0em;rspace=veryverythinmathspace;");
			Add ("+ form=prefix", "lspace=0em;rspace=veryverythinmathspace;");
			Add ("\u2213 form=prefix", "lspace=0em;rspace=veryverythinmathspace;");
			Add ("\u00B1 form=prefix", "lspace=0em;rspace=veryverythinmathspace;");
			// An infix "." gets no space at all, unlike the ".." and "..." postfix entries.
			Add (". form=infix", "lspace=0em;rspace=0em;");
			// Infix entries from here use verythinmathspace, the narrowest symmetric spacing in
			// the table apart from 0em.
			Add ("\u2A2F form=infix", "lspace=verythinmathspace;rspace=verythinmathspace;");
			Add ("** form=infix", "lspace=verythinmathspace;rspace=verythinmathspace;");
			Add ("\u2299 form=infix", "lspace=verythinmathspace;rspace=verythinmathspace;");
			Add ("\u2218 form=infix", "lspace=verythinmathspace;rspace=verythinmathspace;");
			Add ("\u25A1 form=prefix", "lspace=0em;rspace=verythinmathspace;");
			Add ("\u2207 form=prefix", "lspace=0em;rspace=verythinmathspace;");
			Add ("\u2202 form=prefix", "lspace=0em;rspace=verythinmathspace;");
			Add ("\u2145 form=prefix", "lspace=0em;rspace=verythinmathspace;");
			Add ("\u2146 form=prefix", "lspace=0em;rspace=verythinmathspace;");
			Add ("\u221A form=prefix", "stretchy=true;lspace=0em;rspace=verythinmathspace;");
			// This arrow group is stretchy with verythinmathspace on both sides. It is tighter
			// than the stretchy arrow group above, which uses thickmathspace.
			Add ("\u21D3 form=infix", "stretchy=true;lspace=verythinmathspace;rspace=verythinmathspace;");
			Add ("\u27F8 form=infix", "stretchy=true;lspace=verythinmathspace;rspace=verythinmathspace;");
			Add ("\u27FA form=infix", "stretchy=true;lspace=verythinmathspace;rspace=verythinmathspace;");
			Add ("\u27F9 form=infix", "stretchy=true;lspace=verythinmathspace;rspace=verythinmathspace;");
			Add ("\u21D1 form=infix", "stretchy=true;lspace=verythinmathspace;rspace=verythinmathspace;");
			Add ("\u21D5 form=infix", "stretchy=true;lspace=verythinmathspace;rspace=verythinmathspace;");
			Add ("\u2193 form=infix", "stretchy=true;lspace=verythinmathspace;rspace=verythinmathspace;");
			Add ("\u2913 form=infix", "stretchy=true;lspace=verythinmathspace;rspace=verythinmathspace;");
			Add ("\u21F5 form=infix", "stretchy=true;lspace=verythinmathspace;rspace=verythinmathspace;");
			Add ("\u21A7 form=infix", "stretchy=true;lspace=verythinmathspace;rspace=verythinmathspace;");
			Add ("\u2961 form=infix", "stretchy=true;lspace=verythinmathspace;rspace=verythinmathspace;");
			Add ("\u21C3 form=infix", "stretchy=true;lspace=verythinmathspace;rspace=verythinmathspace;");
			Add ("\u2959 form=infix", "stretchy=true;lspace=verythinmathspace;rspace=verythinmathspace;");
			Add ("\u2951 form=infix", "stretchy=true;lspace=verythinmathspace;rspace=verythinmathspace;");
			Add ("\u2960 form=infix", "stretchy=true;lspace=verythinmathspace;rspace=verythinmathspace;");
			Add ("\u21BF form=infix", "stretchy=true;lspace=verythinmathspace;rspace=verythinmathspace;");
			Add ("\u2958 form=infix", "stretchy=true;lspace=verythinmathspace;rspace=verythinmathspace;");
			Add ("\u27F5 form=infix", "stretchy=true;lspace=verythinmathspace;rspace=verythinmathspace;");
			Add ("\u27F7 form=infix", "stretchy=true;lspace=verythinmathspace;rspace=verythinmathspace;");
			Add ("\u27F6 form=infix", "stretchy=true;lspace=verythinmathspace;rspace=verythinmathspace;");
			Add ("\u296F form=infix", "stretchy=true;lspace=verythinmathspace;rspace=verythinmathspace;");
			Add ("\u295D form=infix", "stretchy=true;lspace=verythinmathspace;rspace=verythinmathspace;");
			Add ("\u21C2 form=infix", "stretchy=true;lspace=verythinmathspace;rspace=verythinmathspace;");
			Add ("\u2955 form=infix", "stretchy=true;lspace=verythinmathspace;rspace=verythinmathspace;");
			Add ("\u294F form=infix", "stretchy=true;lspace=verythinmathspace;rspace=verythinmathspace;");
			Add ("\u295C form=infix", "stretchy=true;lspace=verythinmathspace;rspace=verythinmathspace;");
			Add ("\u21BE form=infix", "stretchy=true;lspace=verythinmathspace;rspace=verythinmathspace;");
			Add ("\u2954 form=infix", "stretchy=true;lspace=verythinmathspace;rspace=verythinmathspace;");
			// This entry has the same verythin spacing as its neighbours but no stretchy flag.
			Add ("\u2191 form=infix", "lspace=verythinmathspace;rspace=verythinmathspace;");
			Add ("\u2912 form=infix", "stretchy=true;lspace=verythinmathspace;rspace=verythinmathspace;");
			Add ("\u21C5 form=infix", "stretchy=true;lspace=verythinmathspace;rspace=verythinmathspace;");
			Add ("\u2195 form=infix", "stretchy=true;lspace=verythinmathspace;rspace=verythinmathspace;");
			Add ("\u296E form=infix", "stretchy=true;lspace=verythinmathspace;rspace=verythinmathspace;");
			Add ("\u21A5 form=infix", "stretchy=true;lspace=verythinmathspace;rspace=verythinmathspace;");
			// Infix "^" is spaced as a verythin operator. The postfix "^" key near the end is a
			// stretchy accent with zero spacing, so the form decides which of the two applies.
			Add ("^ form=infix", "lspace=verythinmathspace;rspace=verythinmathspace;");
			Add ("<> form=infix", "lspace=verythinmathspace;rspace=verythinmathspace;");
			// Postfix entries put verythinmathspace on the left and nothing on the right. Where a
			// prefix key exists for the same text, as with "--" and "++", its spacing is the
			// mirror image.
			Add ("' form=postfix", "lspace=verythinmathspace;rspace=0em;");
			Add ("! form=postfix", "lspace=verythinmathspace;rspace=0em;");
			Add ("!! form=postfix", "lspace=verythinmathspace;rspace=0em;");
			Add ("~ form=infix", "lspace=verythinmathspace;rspace=verythinmathspace;");
			Add ("@ form=infix", "lspace=verythinmathspace;rspace=verythinmathspace;");
			Add ("-- form=postfix", "lspace=verythinmathspace;rspace=0em;");
			Add ("-- form=prefix", "lspace=0em;rspace=verythinmathspace;");
			Add ("++ form=postfix", "lspace=verythinmathspace;rspace=0em;");
			Add ("++ form=prefix", "lspace=0em;rspace=verythinmathspace;");
			Add ("\u2061 form=infix", "lspace=0em;rspace=0em;");
			Add ("? form=infix", "lspace=verythinmathspace;rspace=verythinmathspace;");
			Add ("_ form=infix", "lspace=verythinmathspace;rspace=verythinmathspace;");
			// Accent entries are all postfix with zero spacing and accent=true. Whether stretchy
			// is added varies entry by entry.
			Add ("\u02D8 form=postfix", "accent=true;lspace=0em;rspace=0em;");
			Add ("\u00B8 form=postfix", "accent=true;lspace=0em;rspace=0em;");
			Add ("` form=postfix", "accent=true;lspace=0em;rspace=0em;");
			Add ("\u02D9 form=postfix", "accent=true;lspace=0em;rspace=0em;");
			Add ("\u02DD form=postfix", "accent=true;lspace=0em;rspace=0em;");
			Add ("\u2190 form=postfix", "accent=true;stretchy=true;lspace=0em;rspace=0em;");
			Add ("\u2194 form=postfix", "accent=true;stretchy=true;lspace=0em;rspace=0em;");
			Add ("\u294E form=postfix", "accent=true;stretchy=true;lspace=0em;rspace=0em;");
			Add ("\u21BC form=postfix", "accent=true;stretchy=true;lspace=0em;rspace=0em;");
			Add ("\u00B4 form=postfix", "accent=true;lspace=0em;rspace=0em;");
			Add ("\u2192 form=postfix", "accent=true;stretchy=true;lspace=0em;rspace=0em;");
			Add ("\u21C0 form=postfix", "accent=true;stretchy=true;lspace=0em;rspace=0em;");
			Add ("\u02DC form=postfix", "accent=true;stretchy=true;lspace=0em;rspace=0em;");
			Add ("\u00A8 form=postfix", "accent=true;lspace=0em;rspace=0em;");
			Add ("\u0311 form=postfix", "accent=true;lspace=0em;rspace=0em;");
			Add ("\u02C7 form=postfix", "accent=true;stretchy=true;lspace=0em;rspace=0em;");
			Add ("^ form=postfix", "accent=true;stretchy=true;lspace=0em;rspace=0em;");
			Add ("\u00AF form=postfix", "accent=true;stretchy=true;lspace=0em;rspace=0em;");
			Add ("\uFE37 form=postfix", "accent=true;stretchy=true;lspace=0em;rspace=0em;");
			Add ("\u23B4 form=postfix", "accent=true;stretchy=true;lspace=0em;rspace=0em;");
			Add ("\uFE35 form=postfix", "accent=true;stretchy=true;lspace=0em;rspace=0em;");
			// This accent entry sets accent=true without stretchy, unlike the stretchy accents
			// around it.
			Add ("\u20DB form=postfix", "accent=true;lspace=0em;rspace=0em;");
			Add ("\u0332 form=postfix", "accent=true;stretchy=true;lspace=0em;rspace=0em;");
			Add ("\uFE38 form=postfix", "accent=true;stretchy=true;lspace=0em;rspace=0em;");
			Add ("\u23B5 form=postfix", "accent=true;stretchy=true;lspace=0em;rspace=0em;");
			// Last entry of the table. Any entry added after it must use an operator/form key not
			// already present, or the Add call will throw during construction.
			Add ("\uFE36 form=postfix", "accent=true;stretchy=true;lspace=0em;rspace=0em;");
		}
	}
}
