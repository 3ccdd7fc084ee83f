/*
 * Reads HTML text character by character through HtmlSourceReader and turns named character
 * references into single characters. ReadToken pulls the next character. Unless the inherited
 * IsRawText flag is on, an ampersand makes ReadEntity collect the name up to ';' and look it up in
 * the entities table built by the constructor. Either way, the outcome is left in currentChar.
 * Read performs one ReadToken per call and returns false. Several XmlReaderBase members throw
 * NotSupportedException, and IsEmptyElement and ReadInnerXml return fixed values.
 */
using System;
using System.IO;
using System.Text;
using System.Collections;

namespace Dalronia.Xml.Html.Parsing
{
    /// <summary>
    /// It parses source data by showing similar behavior with XMLViewer.
    /// </summary>
 #region -- HtmlTextReader --
    internal class HtmlTextReader : Dalronia.XML.XmlReaderBase
    {

        #region -- Types -- 

        private struct TagPosition
        {
            public int Start;
            public int End;
            public int NameStart;
            public int NameEnd;

            public TagPosition(int Start, int End, int NameStart, int NameEnd)
            {
                this.Start = Start;
                this.End = End;
                this.NameStart = NameStart;
                this.NameEnd = NameEnd;
            }
        }

        private struct FullTagPosition
        {
            public int Start;
            public int End;
            public int NameStart;
            public int NameEnd;
            public int ValueStart;
            public int ValueEnd;

            public FullTagPosition(int Start, int End, int NameStart, int NameEnd, int ValueStart, int ValueEnd)
            {
                this.Start = Start;
                this.End = End;
                this.NameStart = NameStart;
                this.NameEnd = NameEnd;
                this.ValueStart = ValueStart;
                this.ValueEnd = ValueEnd;
            }
        }

        /// <summary>
        /// Result of ReadToken: Char for a plain character, Entity for a resolved reference, Error
        /// when the reference could not be resolved.
        /// </summary>
        private enum TokenKind
        {
            Char,
            Entity,
            Error,
        }
        #endregion

        /// <summary>
        /// ReadToken and ReadEntity both read from this reader, so parsing an entity advances the
        /// same position as plain reads.
        /// </summary>
        private HtmlSourceReader source;

        /// <summary>
        /// Reused for every entity: ReadEntity clears it before collecting a name, so it holds only
        /// the most recent name.
        /// </summary>
        private System.Text.StringBuilder entityName;
        private System.Text.StringBuilder textBuffer;
        private System.Text.StringBuilder tagBuffer;
        private bool inTag;

        private System.Collections.ArrayList attributes;

        private string namespaceUri;
        /// <summary>
        /// Maps an entity name to its replacement character. It is filled once in the constructor
        /// and afterwards only read, by ReadEntity.
        /// </summary>
        Hashtable entities;

        /// <summary>
        /// Holds the character produced by the last ReadToken; it is '\0' after an Error token or
        /// at end of input.
        /// </summary>
        private char currentChar = '\0';
        #region -- ctors --

         internal HtmlTextReader(Stream stream, Dalronia.Collections.NameTable names, Hashtable tagPool)
            : base(names, tagPool)
        {
            // HtmlSourceReader reads four bytes here to detect the encoding, so a stream shorter
            // than that makes this constructor throw ArgumentException.
            source = new HtmlSourceReader(stream);

            entityName = new StringBuilder(4);
            textBuffer = new StringBuilder();
            tagBuffer = new StringBuilder();

            attributes = new ArrayList();

            namespaceUri = System.String.Empty;

            inTag = false;
            currentChar = '\0';

            // Keys are entity names without the '&' and ';'. They are matched with the Hashtable's
            // default case-sensitive string comparison, so "Alpha" and "alpha" are separate
            // entries. Only the names added below resolve: numeric references such as "#65", and
            // names that are not listed such as "nbsp", make ReadEntity fail.
            entities = new Hashtable(157);
            entities["fnof"] = 'ƒ';
            entities["Alpha"] = 'Α';
            entities["Beta"] = 'Β';
            entities["Gamma"] = 'Γ';
            entities["Delta"] = 'Δ';
            entities["Epsilon"] = 'Ε';
            entities["Zeta"] = 'Ζ';
            entities["Eta"] = 'Η';
            entities["Theta"] = 'Θ';
            entities["Iota"] = 'Ι';
            entities["Kappa"] = 'Κ';
            entities["Lambda"] = 'Λ';
            entities["Mu"] = 'Μ';
            entities["Nu"] = 'Ν';
            entities["Xi"] = 'Ξ';
            entities["Omicron"] = 'Ο';
            entities["Pi"] = 'Π';
            entities["Rho"] = 'Ρ';
            entities["Sigma"] = 'Σ';
            entities["Tau"] = 'Τ';
            entities["Upsilon"] = 'Υ';
            entities["Phi"] = 'Φ';
            entities["Chi"] = 'Χ';
            entities["Psi"] = 'Ψ';
            entities["Omega"] = 'Ω';
            entities["alpha"] = 'α';
            entities["beta"] = 'β';
            entities["gamma"] = 'γ';
            entities["delta"] = 'δ';
            entities["epsilon"] = 'ε';
            entities["zeta"] = 'ζ';
            entities["eta"] = 'η';
            entities["theta"] = 'θ';
            entities["iota"] = 'ι';
            entities["kappa"] = 'κ';
            entities["lambda"] = 'λ';
            entities["mu"] = 'μ';
            entities["nu"] = 'ν';
            entities["xi"] = 'ξ';
            entities["omicron"] = 'ο';
            entities["pi"] = 'π';
            entities["rho"] = 'ρ';
            entities["sigmaf"] = 'ς';
            entities["sigma"] = 'σ';
            entities["tau"] = 'τ';
            entities["upsilon"] = 'υ';
            entities["phi"] = 'φ';
            entities["chi"] = 'χ';
            entities["psi"] = 'ψ';
            entities["omega"] = 'ω';
            entities["thetasym"] = 'ϑ';
            entities["upsih"] = 'ϒ';
            entities["piv"] = 'ϖ';
            entities["bull"] = '•';
            entities["hellip"] = '…';
            entities["prime"] = '′';
            entities["Prime"] = '″';
            entities["oline"] = '‾';
            entities["frasl"] = '⁄';
            entities["weierp"] = '℘';
            entities["image"] = 'ℑ';
            entities["real"] = 'ℜ';
            entities["trade"] = '™';
            entities["alefsym"] = 'ℵ';
            entities["larr"] = '←';
            entities["uarr"] = '↑';
            entities["rarr"] = '→';
            entities["darr"] = '↓';
            entities["harr"] = '↔';
            entities["crarr"] = '↵';
            entities["lArr"] = '⇐';
            entities["uArr"] = '⇑';
            entities["rArr"] = '⇒';
            entities["dArr"] = '⇓';
            entities["hArr"] = '⇔';
            entities["forall"] = '∀';
            entities["part"] = '∂';
            entities["exist"] = '∃';
            entities["empty"] = '∅';
            entities["nabla"] = '∇';
            entities["isin"] = '∈';
            entities["notin"] = '∉';
            entities["ni"] = '∋';
            entities["prod"] = '∏';
            entities["sum"] = '∑';
            entities["minus"] = '−';
            entities["lowast"] = '∗';
            entities["radic"] = '√';
            entities["prop"] = '∝';
            entities["infin"] = '∞';
            entities["ang"] = '∠';
            entities["and"] = '∧';
            entities["or"] = '∨';
            entities["cap"] = '∩';
            entities["cup"] = '∪';
            entities["int"] = '∫';
            entities["there4"] = '∴';
            entities["sim"] = '∼';
            entities["cong"] = '≅';
            entities["asymp"] = '≈';
            entities["ne"] = '≠';
            entities["equiv"] = '≡';
            entities["le"] = '≤';
            entities["ge"] = '≥';
            entities["sub"] = '⊂';
            entities["sup"] = '⊃';
            entities["nsub"] = '⊄';
            entities["sube"] = '⊆';
            entities["supe"] = '⊇';
            entities["oplus"] = '⊕';
            entities["otimes"] = '⊗';
            entities["perp"] = '⊥';
            entities["sdot"] = '⋅';
            entities["lceil"] = '⌈';
            entities["rceil"] = '⌉';
            entities["lfloor"] = '⌊';
            entities["rfloor"] = '⌋';
            entities["lang"] = '〈';
            entities["rang"] = '〉';
            entities["loz"] = '◊';
            entities["spades"] = '♠';
            entities["clubs"] = '♣';
            entities["hearts"] = '♥';
            entities["diams"] = '♦';
            // The four markup characters are included, so "&lt;" in the text becomes '<'.
            entities["quot"] = '\"';
            entities["amp"] = '&';
            entities["lt"] = '<';
            entities["gt"] = '>';
            entities["OElig"] = 'Œ';
            entities["oelig"] = 'œ';
            entities["Scaron"] = 'Š';
            entities["scaron"] = 'š';
            entities["Yuml"] = 'Ÿ';
            entities["circ"] = 'ˆ';
            entities["tilde"] = '˜';
            // These entries are invisible spacing and direction characters, written as \x escapes
            // so that they are visible in the source.
            entities["ensp"] = '\x2002';
            entities["emsp"] = '\x2003';
            entities["thinsp"] = '\x2009';
            entities["zwnj"] = '\x200C';
            entities["zwj"] = '\x200D';
            entities["lrm"] = '\x200E';
            entities["rlm"] = '\x200F';
            entities["ndash"] = '–';
            entities["mdash"] = '—';
            entities["lsquo"] = '‘';
            entities["rsquo"] = '’';
            entities["sbquo"] = '‚';
            entities["ldquo"] = '“';
            entities["rdquo"] = '”';
            entities["bdquo"] = '„';
            entities["dagger"] = '†';
            entities["Dagger"] = '‡';
            entities["permil"] = '‰';
            entities["lsaquo"] = '‹';
            entities["rsaquo"] = '›';
            entities["euro"] = '€';
        }
        #endregion

        /// <summary>
        /// One token is read per call, and false is returned regardless of what was read.
        /// </summary>
        public override bool Read()
        {
            ReadToken();
            return false;
        }

        private bool ReadTag(ref TagPosition position)
        {
            return false;
        }

        private void ReadText()
        {
        }

        private void ReadAttributes(bool isEnd)
        {
        }

        public override void Skip()
        {
            throw new NotSupportedException();
        }

        public override System.Xml.XmlNodeType NodeType
        {
            get
            {
                throw new NotSupportedException();
            }
        }

        public override bool IsEmptyElement
        {
            get { return false; }
        }

        public override bool MoveToFirstAttribute()
        {
            throw new NotSupportedException();
        }

        public override bool MoveToNextAttribute()
        {
            throw new NotSupportedException();
        }

        public override string ReadInnerXml()
        {
            return "";
        }

        private TokenKind ReadToken()
        {
            char ch = source.ReadChar();

            // In raw-text mode an '&' is returned as an ordinary character, and no entity is
            // parsed.
            if (IsRawText)
            {
                currentChar = ch;
                return TokenKind.Char;
            }

            // For "&amp;", the '&' read here leads ReadEntity to consume "amp;", which sets
            // currentChar to '&' with kind Entity.
            if (ch == '&')
            {
                if (!ReadEntity(out ch))
                {
                    // An unknown or unterminated reference yields Error and '\0'. The characters
                    // of its name have already been consumed and are not returned.
                    currentChar = '\0';
                    return TokenKind.Error;
                }
                currentChar = ch;
                return TokenKind.Entity;
            }
            currentChar = ch;
            return TokenKind.Char;
        }

        internal void SetEncoding(string charset)
        {
            throw new NotSupportedException();
        }

        private bool ReadEntity(out char value)
        {
            char ch = source.ReadChar();

            entityName.Remove(0, entityName.Length);

            // The name runs up to the next ';' with no length limit. So "&a b;" looks up "a b",
            // and an '&' with no later ';' consumes the rest of the input.
            while (ch != ';' && ch != '\0')
            {
                entityName.Append(ch);
                ch = source.ReadChar();
            }

            // Reaching end of input (ch is '\0') skips the lookup, so an unterminated name never
            // resolves, even if it matches a key.
            if (ch == ';')
            {
                object entry = entities[entityName.ToString()];
                if (entry != null)
                {
                    // The table's values are boxed chars, so this unboxing cast matches what the
                    // constructor stored.
                    value = (char)entry;
                    return true;
                }
            }
            value = '\0';
            return false;
        }

   }
#endregion
}
