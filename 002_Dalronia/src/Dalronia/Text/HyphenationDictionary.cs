/*
 * Loads hyphenation settings from XML into a table of CharacterGroup objects keyed by language
 * code, and resolves a language, script and country to the most specific group. Create reads each
 * child element of the container as one language with ReadLanguage. ReadLanguage gathers lower and
 * upper alphabets, a hyph text, exception words, nested country elements through ReadCountry, and
 * script elements through ReadScript. Country and script groups take over alphabets and hyph text
 * read earlier in their parent. ParseExceptions stores each exception word as its letters mapped
 * to hyphen positions. Both Find overloads start at the language group and then step to a script
 * child and a country child, keeping the last group that matched.
 */
namespace Dalronia.Text
{
    using Dalronia.Collections;

    public class HyphenationDictionary
    {
        /// <summary>
        /// Keys are the 2–3 letter names accepted by LanguageCodePattern; several names can share
        /// one CharacterGroup.
        /// </summary>
        private readonly Dalronia.Collections.StringKeyDictionary<CharacterGroup> patterns;

        private HyphenationDictionary()
        {
            patterns = new StringKeyDictionary<CharacterGroup>(0x0007, false);
        }

        /// <summary>
        /// Expects the reader on the container element: each child element is read as one language,
        /// and the first end tag the loop meets, the container's, ends reading.
        /// </summary>
        public static HyphenationDictionary Create(System.Xml.XmlReader reader)
        {
            HyphenationDictionary dictionary = new HyphenationDictionary();
            // Reused for every language; ReadLanguage clears it first.
            System.Collections.Generic.List<string> languageNames =
                new System.Collections.Generic.List<string>(0x0003);
            while (reader.Read())
            {
                switch (reader.NodeType)
                {
                    case System.Xml.XmlNodeType.Element:
                        CharacterGroup group = ReadLanguage(reader, languageNames);
                        foreach (string name in languageNames)
                        {
                            // A name seen in a later language replaces the earlier mapping for
                            // that name.
                            dictionary.patterns[name] = group;
                        }

                        break;

                    case System.Xml.XmlNodeType.EndElement:
                        return dictionary;
                }
            }

            return dictionary;
        }

        private static CharacterGroup ReadLanguage(System.Xml.XmlReader reader,
                                         System.Collections.Generic.ICollection<string> names)
        {
            string lowerAlphabet = string.Empty;
            string upperAlphabet = string.Empty;
            string hyphenation = string.Empty;
            Dalronia.Collections.StringKeyDictionary<int[]> exceptions = null;
            Dalronia.Collections.StringKeyDictionary<CharacterGroup> countries = null;
            Dalronia.Collections.ChainedDictionary<GlyphCode, CharacterGroup> scripts = null;

            names.Clear();
            // The name2 attribute adds a single code, and the name3 attribute adds a
            // semicolon-separated list. Only lowercase codes of 2–3 letters are kept, so "de"
            // passes while "DE" and "deu-x" are dropped.
            string attribute = reader.GetAttribute("name2");
            if (!string.IsNullOrEmpty(attribute) && LanguageCodePattern.IsMatch(attribute))
            {
                names.Add(attribute);
            }

            attribute = reader.GetAttribute("name3");
            if (!string.IsNullOrEmpty(attribute))
            {
                // RemoveEmptyEntries drops empty items, so "deu;;ger;" yields two candidates.
                string [] parts = attribute.Split(new[]{
                    ';'}, System.StringSplitOptions.
                                                  RemoveEmptyEntries);
                foreach (string name in parts)
                {
                    if (LanguageCodePattern.IsMatch(name))
                    {
                        names.Add(name);
                    }
                }
            }

            GlyphCode script;
            // A missing or unparsable script attribute gives the language GlyphCode.Default2.
            if (!Utils.TryParseScriptCode(reader.GetAttribute("script"), out script))
            {
                script = GlyphCode.Default2;
            }

            bool reading = true;
            while (reading && reader.Read())
            {
                switch (reader.NodeType)
                {
                    case System.Xml.XmlNodeType.Element:
                        switch (reader.Name)
                        {
                            case "alphabet-low":
                                if (reader.IsEmptyElement)
                                {
                                    continue;
                                }

                                // ReadElementText stops on the child's end tag, so the next Read
                                // moves past it and that end tag never reaches the EndElement case
                                // below.
                                lowerAlphabet = ReadElementText(reader);
                                continue;

                            case "alphabet-high":
                                if (reader.IsEmptyElement)
                                {
                                    continue;
                                }

                                upperAlphabet = ReadElementText(reader);
                                continue;

                            case "hyph":
                                if (reader.IsEmptyElement)
                                {
                                    continue;
                                }

                                hyphenation = ReadElementText(reader);
                                continue;

                            case "hyph-exceptions":
                                string exceptionText = string.Empty;
                                string hyphenAttribute = reader.GetAttribute("hyphen");
                                char hyphen;
                                // Only a one-character hyphen attribute is honoured; a missing or
                                // longer one means '-'. With hyphen="=", the text "hy=phen" marks
                                // a break after "hy".
                                if (string.IsNullOrEmpty(hyphenAttribute) || (hyphenAttribute.Length > 1))
                                {
                                    hyphen = '-';
                                }
                                else
                                {
                                    hyphen = hyphenAttribute[0];
                                }

                                if (!reader.IsEmptyElement)
                                {
                                    exceptionText = ReadElementText(reader);
                                }

                                // One dictionary per language, so every hyph-exceptions element of
                                // the language adds to the same set.
                                if (exceptions == null)
                                {
                                    exceptions = new StringKeyDictionary<int[]>(7, true);
                                }

                                ParseExceptions(exceptionText, hyphen, exceptions);
                                break;

                            case "country":
                                System.Collections.Generic.List<string> countryNames =
                                    new System.Collections.Generic.List<string>();
                                // The country sees only alphabets, hyph text and exceptions read
                                // before it in document order; elements placed after the country
                                // do not reach it.
                                CharacterGroup country = ReadCountry(reader,
                                                          lowerAlphabet,
                                                          upperAlphabet,
                                                          script,
                                                          hyphenation,
                                                          exceptions,
                                                          countryNames);
                                if (countries == null)
                                {
                                    countries = new StringKeyDictionary<CharacterGroup>(3, false);
                                }

                                foreach (string name in countryNames)
                                {
                                    // Each name listed on the country maps to the same country
                                    // group.
                                    countries[name] = country;
                                }

                                break;

                            case "script":
                                if (scripts == null)
                                {
                                    scripts = new ChainedDictionary<GlyphCode, CharacterGroup>();
                                }

                                // Script elements get the language's exceptions as their base but
                                // start with their own alphabets; ReadScript stores its group into
                                // scripts directly.
                                ReadScript(scripts,
                                            reader,
                                            lowerAlphabet,
                                            upperAlphabet,
                                            hyphenation,
                                            exceptions);
                                break;

                            default:
                                continue;
                        }

                        break;

                    // Child end tags are consumed by ReadElementText, ReadCountry and ReadScript,
                    // so the end tag reached here is the language element's own.
                    case System.Xml.XmlNodeType.EndElement:
                        reading = false;
                        break;
                }
            }

            // countries, scripts and exceptions stay null when the language had no such children.
            return new CharacterGroup(lowerAlphabet,
                                   upperAlphabet,
                                   script,
                                   hyphenation,
                                   countries,
                                   scripts,
                                   exceptions);
        }

        private static CharacterGroup ReadCountry(System.Xml.XmlReader reader,
                                         string lowerDefault,
                                         string upperDefault,
                                         GlyphCode parentScript,
                                         string hyphenationDefault,
                                         StringKeyDictionary<int[]> parentExceptions,
                                         System.Collections.Generic.ICollection<string> names)
        {
            // Null rather than empty, so the ?? fallbacks below can tell an element that was never
            // given from one given as text.
            string lowerAlphabet = null;
            string upperAlphabet = null;
            string hyphenation = null;
            // Until the country has its own hyph-exceptions, it uses the parent's dictionary
            // object itself.
            Dalronia.Collections.StringKeyDictionary<int[]> exceptions = parentExceptions;

            names.Clear();
            string attribute = reader.GetAttribute("name2");
            if (!string.IsNullOrEmpty(attribute) && LanguageCodePattern.IsMatch(attribute))
            {
                names.Add(attribute);
            }

            attribute = reader.GetAttribute("name3");
            if (!string.IsNullOrEmpty(attribute))
            {
                string [] parts = attribute.Split(new[]{
                    ';'}, System.StringSplitOptions.
                                                  RemoveEmptyEntries);
                foreach (string name in parts)
                {
                    if (LanguageCodePattern.IsMatch(name))
                    {
                        names.Add(name);
                    }
                }
            }

            GlyphCode script;
            if (!Utils.TryParseScriptCode(reader.GetAttribute("script"), out script))
            {
                script = parentScript;
            }

            // A self-closing country has no content to read, and it keeps its position on the
            // start tag.
            bool reading = !reader.IsEmptyElement;
            while ((reading != false) && reader.Read())
            {
                switch (reader.NodeType)
                {
                    case System.Xml.XmlNodeType.Element:
                        switch (reader.Name)
                        {
                            case "alphabet-low":
                                if (reader.IsEmptyElement)
                                {
                                    continue;
                                }

                                lowerAlphabet = ReadElementText(reader);
                                continue;

                            case "alphabet-high":
                                if (reader.IsEmptyElement)
                                {
                                    continue;
                                }

                                upperAlphabet = ReadElementText(reader);
                                continue;

                            case "hyph":
                                if (reader.IsEmptyElement)
                                {
                                    continue;
                                }

                                hyphenation = ReadElementText(reader);
                                continue;

                            case "hyph-exceptions":
                                string exceptionText = string.Empty;
                                string hyphenAttribute = reader.GetAttribute("hyphen");
                                char hyphen;
                                if (string.IsNullOrEmpty(hyphenAttribute) || (hyphenAttribute.Length > 1))
                                {
                                    hyphen = '-';
                                }
                                else
                                {
                                    hyphen = hyphenAttribute[0];
                                }

                                if (!reader.IsEmptyElement)
                                {
                                    exceptionText = ReadElementText(reader);
                                }

                                if (parentExceptions != null)
                                {
                                    // Builds a new dictionary from parentExceptions and adds this
                                    // country's words to it, not to the parent's object.
                                    exceptions = new StringKeyDictionary<int[]>(parentExceptions);
                                }
                                else
                                {
                                    exceptions = new StringKeyDictionary<int[]>(7, true);
                                }

                                ParseExceptions(exceptionText, hyphen, exceptions);
                                break;

                            default:
                                // Country elements are strict: any child other than the four names
                                // above raises XmlSchemaValidationException naming that element.
                                throw new System.Xml.Schema.
                                    XmlSchemaValidationException(string.
                                                                     Format("{0} - unexpected element",
                                                                            reader.
                                                                                Name));
                        }

                        break;

                    // Reached on the country's own end tag, since ReadElementText consumes the end
                    // tags of its children.
                    case System.Xml.XmlNodeType.EndElement:
                        reading = false;
                        break;
                }
            }

            // Values not set inside the country fall back to the parent's values as passed in,
            // which may still be null when called from ReadScript.
            lowerAlphabet = lowerAlphabet ??
                    lowerDefault;
            upperAlphabet = upperAlphabet ??
                    upperDefault;
            hyphenation = hyphenation ??
                    hyphenationDefault;
            // A country group has no country or script children of its own.
            return new CharacterGroup(lowerAlphabet, upperAlphabet, script, hyphenation, null, null, exceptions);
        }

        private static void ReadScript(
            System.Collections.Generic.IDictionary<GlyphCode, CharacterGroup> scripts,
            System.Xml.XmlReader reader,
            string lowerDefault,
            string upperDefault,
            string hyphenationDefault,
            Dalronia.Collections.StringKeyDictionary<int[]> parentExceptions)
        {
            string lowerAlphabet = null;
            string upperAlphabet = null;
            string hyphenation = null;
            Dalronia.Collections.StringKeyDictionary<int[]> exceptions = null;
            Dalronia.Collections.StringKeyDictionary<CharacterGroup> countries = null;
            GlyphCode scriptCode;
            // A script element without a parsable name is skipped with all its content, and
            // nothing is added to scripts.
            if (!Utils.TryParseScriptCode(reader.GetAttribute("name"), out scriptCode))
            {
                SkipElement(reader);
                return;
            }

            bool reading = true;
            while ((reading != false) && reader.Read())
            {
                switch (reader.NodeType)
                {
                    case System.Xml.XmlNodeType.Element:
                        switch (reader.Name)
                        {
                            case "alphabet-low":
                                if (reader.IsEmptyElement)
                                {
                                    continue;
                                }

                                // As in ReadLanguage, each text element leaves the reader on its
                                // end tag, which the next Read steps past.
                                lowerAlphabet = ReadElementText(reader);
                                continue;

                            case "alphabet-high":
                                if (reader.IsEmptyElement)
                                {
                                    continue;
                                }

                                upperAlphabet = ReadElementText(reader);
                                continue;

                            case "hyph":
                                if (reader.IsEmptyElement)
                                {
                                    continue;
                                }

                                hyphenation = ReadElementText(reader);
                                continue;

                            case "hyph-exceptions":
                                string exceptionText = string.Empty;
                                string hyphenAttribute = reader.GetAttribute("hyphen");
                                char hyphen;
                                if (string.IsNullOrEmpty(hyphenAttribute) || (hyphenAttribute.Length > 1))
                                {
                                    hyphen = '-';
                                }
                                else
                                {
                                    hyphen = hyphenAttribute[0];
                                }

                                if (!reader.IsEmptyElement)
                                {
                                    exceptionText = ReadElementText(reader);
                                }

                                // Like ReadCountry, script-level exceptions start from a
                                // dictionary built from the language's set rather than adding into
                                // the language's object.
                                if (parentExceptions != null)
                                {
                                    exceptions = new StringKeyDictionary<int[]>(parentExceptions);
                                }
                                else
                                {
                                    exceptions = new StringKeyDictionary<int[]>(7, true);
                                }

                                ParseExceptions(exceptionText, hyphen, exceptions);
                                break;

                            case "country":
                                System.Collections.Generic.List<string> countryNames =
                                    new System.Collections.Generic.List<string>();
                                // The country receives this script's values read so far, which are
                                // still null if not yet given here, and null exceptions. So it
                                // does not take over language-level alphabets, hyph text or
                                // exceptions; the ?? defaults below apply only to the script group
                                // itself.
                                CharacterGroup country = ReadCountry(reader,
                                                          lowerAlphabet,
                                                          upperAlphabet,
                                                          scriptCode,
                                                          hyphenation,
                                                          null,
                                                          countryNames);
                                // Countries found inside a script are kept in the script group,
                                // not in the language's countries.
                                if (countries == null)
                                {
                                    countries = new StringKeyDictionary<CharacterGroup>(3, false);
                                }

                                foreach (string name in countryNames)
                                {
                                    countries[name] = country;
                                }

                                break;

                            default:
                                throw new System.Xml.Schema.
                                    XmlSchemaValidationException(string.
                                                                     Format("{0} - unexpected element",
                                                                            reader.
                                                                                Name));
                        }

                        break;

                    case System.Xml.XmlNodeType.EndElement:
                        reading = false;
                        break;
                }
            }

            // Values the script element did not set are taken from the language.
            lowerAlphabet = lowerAlphabet ??
                    lowerDefault;
            upperAlphabet = upperAlphabet ??
                    upperDefault;
            hyphenation = hyphenation ??
                    hyphenationDefault;
            {
                CharacterGroup group = new CharacterGroup(lowerAlphabet,
                                                upperAlphabet,
                                                scriptCode,
                                                hyphenation,
                                                countries,
                                                null,
                                                exceptions);

                // A later script element with the same code replaces the earlier group.
                scripts[scriptCode] = group;
            }
        }

        /// <summary>This function converts a string pattern to an integer array</summary>
        /// <param name="text">string pattern</param>
        private static void ParseExceptions(System.Collections.Generic.IEnumerable<char> text,
                                        char hyphen,
                                        StringKeyDictionary<int[]> target)
        {
            // convert a character string to an integer string
            // add character positions of the hyph-symbol

            char[] letters = new char[100]; // for chars w/o hyph-symbol
            // Each exception word must have at most 100 letters and at most 100 hyphen marks;
            // beyond that the array writes throw IndexOutOfRangeException.
            int letterCount = 0; // letter counter

            int[] positions = new int[100]; // array for character positions
            int positionCount = 0; // hyph symbol counter

            // Only space, tab, CR and LF separate words. For example, "hy-phen-ation" stores
            // "hyphenation" with positions [2, 6], each the number of letters before a hyphen.
            foreach (char c in text)
            {
                switch (c)
                {
                    case '\t':
                    case '\n':
                    case '\r':
                    case ' ':
                        // Consecutive separators produce no entry, because letterCount is 0
                        // between them.
                        if (letterCount > 0)
                        {
                            int[] hyphenPositions = new int[positionCount];
                            // BlockCopy counts bytes, so 4 × positionCount copies positionCount
                            // ints.
                            System.Buffer.BlockCopy(positions, 0, hyphenPositions, 0, 4 * positionCount);
                            // A word without hyphen marks is still stored, with an empty array; a
                            // word listed twice keeps its last positions.
                            target[new string(letters, 0, letterCount)] = hyphenPositions;
                        }

                        letterCount = positionCount = 0;
                        break;

                    default:
                        if (c == hyphen)
                        {
                            positions[positionCount++] = letterCount; // saves position of hyph-char
                        }
                        else
                        {
                            letters[letterCount++] = c;
                        }

                        break;
                }
            }

            // Stores the last word when the text does not end with a separator.
            if (letterCount > 0)
            {
                int[] hyphenPositions = new int[positionCount];
                System.Buffer.BlockCopy(positions, 0, hyphenPositions, 0, 4 * positionCount);
                target[new string(letters, 0, letterCount)] = hyphenPositions;
            }
        }

        ///<summary>Returns text value of xml element</summary>
        private static string ReadElementText(System.Xml.XmlReader reader)
        {
            // A self-closing element has no text and no end tag to move to, so the reader is left
            // where it is.
            if (reader.IsEmptyElement)
            {
                return string.Empty;
            }

            string text = string.Empty;
            string elementName = reader.Name;
            while (reader.Read())
            {
                switch (reader.NodeType)
                {
                    case System.Xml.XmlNodeType.Attribute:
                        break;

                    case System.Xml.XmlNodeType.Text:
                    case System.Xml.XmlNodeType.CDATA:
                        // Keeps only the last text or CDATA node, trimmed; comments and processing
                        // instructions between them are ignored.
                        text = reader.Value.Trim();
                        break;

                    case System.Xml.XmlNodeType.EndElement:
                        // Returns with the reader on the element's own end tag, which the caller's
                        // loop then reads past.
                        return text;

                    case System.Xml.XmlNodeType.Element:
                        // Text elements must not contain elements, so any child element raises
                        // XmlSchemaValidationException.
                        throw new System.Xml.Schema.
                            XmlSchemaValidationException(string.
                                                             Format("{0} couldn't have child elements.",
                                                                    elementName));
                }
            }

            return text;
        }

        /// <summary>skip unreadable patterns</summary>
        private static void SkipElement(System.Xml.XmlReader reader)
        {
            if (reader.IsEmptyElement)
            {
                return;
            }

            // Recursing into each non-empty child consumes that child's end tag, so the first end
            // tag seen at this level belongs to the skipped element itself.
            while (reader.Read())
            {
                switch (reader.NodeType)
                {
                    case System.Xml.XmlNodeType.Element:
                        if (!reader.IsEmptyElement)
                        {
                            SkipElement(reader);
                        }

                        break;

                    case System.Xml.XmlNodeType.EndElement:
                        return;
                }
            }
        }

        public Dalronia.Collections.StringKeyDictionary<CharacterGroup> Patterns
        {
            get { return patterns; }
        }

        public CharacterGroup Find(string language, GlyphCode script, string country)
        {
            CharacterGroup group = null;
            // A null or empty language finds nothing and returns null.
            if (!string.IsNullOrEmpty(language))
            {
                patterns.TryGetValue(language, out group);
            }

            if (group == null)
            {
                return null;
            }

            CharacterGroup child;
            // Default2 means no script was requested; otherwise a matching script child replaces
            // the language group.
            if ((script != GlyphCode.Default2) && (group.ChildrenByKind != null) &&
                group.ChildrenByKind.TryGetValue(script, out child))
            {
                group = child;
            }

            // The country is looked up in whichever group was chosen above. Find("de", s, "ch")
            // therefore looks for "ch" among the countries of the script group when s matched, and
            // among the language's countries otherwise.
            if (!string.IsNullOrEmpty(country) && (group.Children != null) &&
                group.Children.TryGetValue(country, out child))
            {
                group = child;
            }

            return group;
        }

        public CharacterGroup Find(string language)
        {
            // Splits a hyphenated tag: the first part is the language, and later parts are tried
            // as a script code or else as a country.
            string[] parts = language.Split(new[]{
                '-'},
                                                  System.StringSplitOptions.
                                                      RemoveEmptyEntries);
            if (parts.Length == 0)
            {
                return null;
            }

            CharacterGroup group;
            // An unknown first part returns null, even when later parts would match something.
            if (!patterns.TryGetValue(parts[0], out group))
            {
                return null;
            }

            // Parts are applied in order, each one starting from the group chosen so far, and
            // parts that match nothing are ignored. If "de-AT" has no "AT" child, the "de" group
            // itself is returned.
            for (int i = 1; i < parts.Length; i++)
            {
                GlyphCode script;
                CharacterGroup child;
                if (Utils.TryParseScriptCode(parts[i], out script))
                {
                    if ((group.ChildrenByKind != null) && group.ChildrenByKind.TryGetValue(script, out child))
                    {
                        group = child;
                    }
                }
                else if (!string.IsNullOrEmpty(parts[i]) && (group.Children != null) &&
                         (parts[i].Length < 4) && group.Children.TryGetValue(parts[i], out child))
                {
                    group = child;
                }
            }

            return group;
        }

        /// <summary>
        /// Accepts exactly 2 or 3 lowercase ASCII letters: "en" and "deu" match, "EN" and "engl" do
        /// not.
        /// </summary>
        private static readonly System.Text.RegularExpressions.Regex LanguageCodePattern =
            new System.Text.RegularExpressions.Regex("^[a-z]{2,3}$",
                                                     System.Text.RegularExpressions.
                                                         RegexOptions.Compiled);
    }
}
