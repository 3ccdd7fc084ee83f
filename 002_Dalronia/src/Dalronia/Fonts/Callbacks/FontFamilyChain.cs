/*
 * Splits a font family string into words at separators and at lowercase-to-capital boundaries, and
 * turns each word into an integer token from a shared, lock-guarded static table. In that table
 * style words have preset negative values and any other word gets the next free positive number.
 * Instances keep the token list plus an order-independent XOR hash, and compare by exact token
 * sequence. ApplyTokens walks a chain's tokens to adjust a weight, style and stretch passed by
 * reference. The mask constructor and ExtractPositive derive a chain holding only selected tokens,
 * such as just the family words.
 */
namespace Dalronia.Fonts.Callbacks {
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using Dalronia.Text;

    /// <summary>
    /// Represents a font family name split into word tokens. Known style words map to
    /// negative tokens, other words are interned into a shared table.
    /// </summary>
    internal class FontFamilyChain : IEnumerable<int>, IEquatable<FontFamilyChain> {

        /// <summary>
        /// Shared word-to-token table. Style words hold fixed negative tokens, and every other new
        /// word gets the table size at insertion. With the 28 preset entries, the first new word
        /// gets 28, so a new token never clashes with 1, 2 or a negative.
        /// </summary>
        private static Dictionary<StringSlice, int> _names2i = new Dictionary<StringSlice, int>();
        /// <summary>
        /// Maps each token to the length of its word; when several words share a token, such as
        /// condensed and cond, the length of the last one registered is kept.
        /// </summary>
        private static Dictionary<int, int> _lengths = new Dictionary<int, int>();

        /// <summary>
        /// XOR of all tokens, set once during construction; it is not updated if the internal
        /// tokens list is changed afterwards.
        /// </summary>
        private int _hashCode;

        /// <summary>
        /// Runs before any other static member is used, so these preset entries are always in the
        /// table before the first new word is interned.
        /// </summary>
        static FontFamilyChain() {
            AddValueSecure("arial", 0x0001);
            AddValueSecure("helvetica", 0x0002);
            AddValueSecure("bold", -1);
            AddValueSecure("italic", -2);
            AddValueSecure("black", -3);
            AddValueSecure("regular", -4);
            AddValueSecure("light", -5);
            AddValueSecure("demibold", -6);
            AddValueSecure("demi", -7);
            AddValueSecure("heavy", -8);
            AddValueSecure("medium", -9);
            AddValueSecure("condensed", -10);
            AddValueSecure("cond", -10);
            AddValueSecure("extra", -11);
            AddValueSecure("ext", -11);
            AddValueSecure("oblique", -2);
            AddValueSecure("ultra", -13);
            AddValueSecure("expanded", -14);
            AddValueSecure("normal", -15);
            AddValueSecure("ultracondensed", -16);
            AddValueSecure("extracondensed", -17);
            AddValueSecure("semicondensed", -18);
            AddValueSecure("semiexpanded", -19);
            AddValueSecure("extraexpanded", -20);
            AddValueSecure("ultraexpanded", -21);
            AddValueSecure("semi", -22);
            AddValueSecure("narrow", -23);
            // "Roman" sets no style (ApplyTokens has no case for it), so "Times-Roman" is indexed under "times" alone.
            AddValueSecure("roman", -24);
        }


        /// <summary>
        /// Registers a fixed token under the lock, writing only when the word is missing or mapped
        /// to a different token; it also overwrites the stored length for that token.
        /// </summary>
        private static void AddValueSecure(string name, int i) {
            StringSlice csName = new StringSlice(name);
            int _i;
            lock (_names2i) {
                if(!_names2i.TryGetValue(csName, out _i) || i != _i) {
                    _names2i[csName] = i;
                    _lengths[i] = name.Length;
                }
            }
        }

        /// <summary>
        /// Returns the existing token for a known word; otherwise assigns the current table size as
        /// its token, inside the same lock, so two threads cannot hand out the same number.
        /// </summary>
        private static int InternWord(StringSlice word) {
            int index;
            lock (_names2i) {
                if(_names2i.TryGetValue(word, out index)) {
                    return index;
                }
                _names2i[word] = _names2i.Count;
                // The slice's end is inclusive, hence the plus one; a word spanning positions 3 to
                // 7 stores length 5.
                _lengths[_names2i.Count - 1] = (word.End - word.Start + 1);
                return _names2i.Count - 1;
            }
        }

        /// <summary>
        /// Gets the token of the part of a string between the start and end positions (inclusive)
        /// </summary>
        public static int InternWord(string text, int start, int end) {
            // Start and end are inclusive positions, so (text, 0, 4) on "Arial Bold" covers the
            // first five characters.
            return InternWord(new StringSlice(text, start, end));
        }

        /// <summary>
        /// Gets the token of a whole string
        /// </summary>
        public static int InternWord(string text) {
            return InternWord(new StringSlice(text));
        }

        /// <summary>
        /// Gets the length of the word registered for a token
        /// </summary>
        public static int GetLength(int i) {
            // Uses the dictionary indexer, so a token that was never registered throws
            // KeyNotFoundException.
            return _lengths[i];
        }

        #region Constructors
        /// <summary>
        /// Creates an instance from a String parameter where each name is separated with -,.;: characters and whitespaces
        /// </summary>
        /// <param name="names"></param>
        public FontFamilyChain(string names) : this(names, false) {
        }

        /// <summary>
        /// Token sequence in the order the words appear; Equals and the hash both derive from it.
        /// </summary>
        internal List<int> tokens = new List<int>();

        /// <summary>
        /// Creates an instance from int values. Direct access to the internal data of the class.
        /// </summary>
        /// <param name="i"></param>
        public FontFamilyChain(int i) {
            // Stores the value as the only token and as the hash without consulting the word
            // table, so the value need not be a registered token.
            tokens = new List<int>();
            tokens.Add(_hashCode = i);
        }

        /// <summary>
        /// Creates an instance from a String parameter where each name is separated with -,.;: characters and whitespaces
        /// </summary>
        /// <param name="names"></param>
        public FontFamilyChain(string names, bool ignoreUnknown) {
            // Holds the category of the previous character; PrivateUse stands for "no letter yet",
            // which sends the first capital into the branch that starts a new word.
            UnicodeCategory start = UnicodeCategory.PrivateUse;
            UnicodeCategory catChar = UnicodeCategory.PrivateUse;
            int stringStart = 0;
            int catInt = 0;
            for(int pos = 0; pos < names.Length; pos++) {
				UnicodeCategory cat = catChar = Char.GetUnicodeCategory(names[pos]);
                switch(cat) {
                    // Lowercase letters and letter numbers always extend the current word.
                    case UnicodeCategory.LowercaseLetter:
                    case UnicodeCategory.LetterNumber: {
                            start = catChar;
                            continue;
                        }
                    case UnicodeCategory.UppercaseLetter:
                    case UnicodeCategory.TitlecaseLetter:
                    case UnicodeCategory.OtherLetter:
                    case UnicodeCategory.DecimalDigitNumber: {
                            // A capital, other letter or digit after another one continues the
                            // word, so an all-caps run like "ABC" stays a single word.
                            switch(start) {
                                case UnicodeCategory.UppercaseLetter:
                                case UnicodeCategory.TitlecaseLetter:
                                case UnicodeCategory.OtherLetter:
                                case UnicodeCategory.DecimalDigitNumber: {
                                        start = catChar;
                                        continue;
                                    }
                                // A capital after a lowercase letter ends the previous word at pos
                                // - 1 and starts a new one here; "ArialBold" splits into "Arial"
                                // and "Bold".
                                case UnicodeCategory.LowercaseLetter:
                                case UnicodeCategory.LetterNumber: {
                                        if(stringStart < pos) {
                                            // When ignoreUnknown is true only tokens greater than
                                            // zero are kept, so the negative style-word tokens are
                                            // dropped and only family words remain.
                                            if((catInt = InternWord(names, stringStart, pos - 1)) > 0
                                                || !ignoreUnknown) {
                                                tokens.Add(catInt);
                                            }
                                        }
                                        stringStart = pos;
                                        start = catChar;
                                        continue;
                                    }
                                // After a separator or at the string start, the new word begins at
                                // this character.
                                default: {
                                        start = catChar;
                                        stringStart = pos;
                                        continue;
                                    }
                            } // switch(start)
                        }
                    // Any other character is a separator: a pending word is flushed, and the next
                    // word starts after this character, so consecutive separators produce no empty
                    // words.
                    default: {
                            switch(start) {
                                case UnicodeCategory.UppercaseLetter:
                                case UnicodeCategory.LowercaseLetter:
                                case UnicodeCategory.TitlecaseLetter:
                                case UnicodeCategory.OtherLetter:
                                case UnicodeCategory.DecimalDigitNumber:
                                case UnicodeCategory.LetterNumber: {
                                        if(stringStart < pos) {
                                            if((catInt = InternWord(names, stringStart, pos - 1)) > 0
                                                || !ignoreUnknown) {
                                                tokens.Add(catInt);
                                            }
                                        }

                                        break;
                                    }
                            } // switch(start)
                            start = catChar;
                            stringStart = pos + 1;
                            break;
                        }
                } // switch(cat)
            } // for
            // Flushes the word that runs to the end of the string; an empty string yields no
            // tokens and a hash of 0.
            if(stringStart < names.Length) {
                if((catInt = InternWord(names, stringStart, names.Length - 1)) > 0 || !ignoreUnknown) {
                    tokens.Add(catInt);
                }
            }

            // XOR makes the hash independent of order; tokens 1 and -1 give -2, and a repeated
            // token cancels itself out.
            foreach(int integer in tokens) {
                _hashCode ^= integer;
            }
        }

        /// <summary>
        /// Creates a copy holding only the tokens whose position bit is set in the mask.
        /// ZERO (0) value in the second parameter keeps no tokens
        /// </summary>
        /// <param name="oneLevelList"></param>
        public FontFamilyChain(FontFamilyChain oneLevelList, int mask) {
            // Bit i of the mask selects token i; mask 5 (binary 101) on three tokens keeps the
            // first and third.
            tokens = new List<int>();
            int maskValue = 1;
            for(int i = 0; i < oneLevelList.tokens.Count; i++) {
                if((mask & maskValue) != 0) {
                    tokens.Add(oneLevelList.tokens[i]);
                    _hashCode ^= oneLevelList.tokens[i];
                }
                // After 32 shifts the value becomes 0, so tokens past the 32nd are never kept.
                maskValue <<= 1;
            }               
        }
        #endregion

        #region Static methods

        /// <summary>
        /// Later tokens override earlier ones, and the ref arguments stay unchanged when no token
        /// matches, including unknown words and tokens without a case, such as roman.
        /// </summary>
        public static void ApplyTokens(FontFamilyChain naming, ref int weight, ref FontStyle fontStyle, ref double stretch) {
            bool boldCondensed = false;
            bool extra = false;
            bool ultra = false;
            bool semi = false;
            // Each counter grows by one per token and is reset to 0 by its modifier word, so a
            // value of 1 means the current token directly follows that modifier.
            int ci = 0, ex = 0, ul = 0, se = 0;
            foreach(int i in naming.tokens) {
                ci++;
                se++;
                ex++;
                ul++;
                switch(i) {
                    case -1: {
                            // "Demi Bold" gives 600 because bold comes right after demi; "Demi
                            // Regular Bold" gives 700 because ci has reached 2.
                            if(boldCondensed && ci == 1)
                                weight = 600;
                            else weight = 700;
                            continue;
                        }
                    case -2: {
                            fontStyle = FontStyle.Italic;
                            continue;
                        }
                    case -3: {
                            weight = 900;
                            continue;
                        }
                    case -4: {
                            weight = 400;
                            continue;
                        }
                    case -5: {
                            weight = 200;
                            continue;
                        }
                    case -6: {
                            weight = 600;
                            continue;
                        }
                    case -7: {
                            boldCondensed = true;
                            ci = 0;
                            continue;
                        }
                    case -8: {
                            weight = 800;
                            continue;
                        }
                    case -9: {
                            weight = 500;
                            continue;
                        }
                    case -23:
                    case -10: {
                            // "Semi Condensed" gives 87.5 since se is 1 at condensed; the flags
                            // are never cleared, only their counters, so a modifier affects just
                            // the very next token.
                            if (semi && se == 1)
                            {
                                stretch = 87.5;
                            }
                            else if (extra && ex == 1)
                            {
                                stretch = 62.5;
                            }
                            else if (ultra && ul == 1)
                            {
                                stretch = 50;
                            }
                            else stretch = 75;
                            continue;
                        }
                    case -11: {
                            extra = true;
                            ex = 0;
                            continue;
                        }
                    case -12: {
                            fontStyle = FontStyle.Oblique;
                            continue;
                        }
                    case -13: {
                            ultra = true;
                            ul = 0;
                            continue;
                        }
                    case -14: {
                            // Mirrors the condensed case: semi, extra or ultra right before
                            // expanded select 112.5, 150 or 200, else 125.
                            if (semi && se == 1)
                            {
                                stretch = 112.5;
                            }
                            else if (extra && ex == 1)
                            {
                                stretch = 150;
                            }
                            else if (ultra && ul == 1)
                            {
                                stretch = 200;
                            }
                            else stretch = 125;
                            continue;
                        }
                    // Single-word compounds set the stretch directly, without looking at any
                    // preceding modifier.
                    case -16: {
                            stretch = 50;
                            continue;
                        }
                    case -17: {
                            stretch = 62.5;
                            continue;
                        }
                    case -18: {
                            stretch = 87.5;
                            continue;
                        }
                    case -19: {
                            stretch = 112.5;
                            continue;
                        }
                    case -20: {
                            stretch = 150;
                            continue;
                        }
                    case -21: {
                            stretch = 200;
                            continue;
                        }
                    case -22: {
                            semi = true;
                            se = 0;
                            continue;
                        }
                }
            }
        }
        #endregion Static methods

        /// <summary>
        /// Gets the internal hashcode that can be generated from indexes
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode() {
            return _hashCode;
        }

        /// <summary>
        /// Compares object with another FontFamilyChain object
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        public bool Equals(FontFamilyChain list) {
            // Compares token by token, so chains with the same words in a different order are
            // unequal even though their XOR hashes match; null returns false.
            if(list != null && list.tokens.Count == tokens.Count) {
                for(int index = 0; index < tokens.Count; index++) {
                    if(!tokens[index].Equals(list.tokens[index])) {
                        return false;
                    }
                }
                return true;
            }
            return false;
        }

        #region IEnumerable<int>
        /// <summary>
        /// Gets and enumerator enumerating over the internal list of indexes
        /// </summary>
        /// <returns></returns>
        public IEnumerator<int> GetEnumerator() {
            // Enumerates the live internal list, so changing the tokens during enumeration makes
            // the enumerator throw.
            return tokens.GetEnumerator();
        }
        #endregion IEnumerable<int>

        #region IEnumerable
        /// <summary>
        /// Gets IEnumerable
        /// </summary>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
            return GetEnumerator();
        }
        #endregion IEnumerable

        /// <summary>
        /// Returns the count of indexes
        /// </summary>
        public int Count {
            get {
                // Number of tokens kept, which can be fewer than the words found when
                // ignoreUnknown dropped some.
                return tokens.Count;
            }
        }

        /// <summary>
        /// Builds a position mask of the tokens above zero and passes it to the mask constructor,
        /// yielding only the family words; for tokens 1 and -1 the mask is 1 and the result holds
        /// just 1.
        /// </summary>
        public FontFamilyChain ExtractPositive() {
            int mask = 0;
            int m = 0;
            foreach (int ci in tokens)
            {
                if (ci > 0)
                {
                    mask += (1 << m);
                }
                m++;
            }
            return new FontFamilyChain(this, mask);
        }
    }
}
