/*
 * Turns a font or family name into an ordered list of integer word IDs that can serve as a
 * dictionary key. Words are split out of the text by character category, and each distinct word
 * gets an ID from a shared static table. Known words are registered up front: two family names
 * with positive IDs and style words with negative IDs, while any new word gets a fresh positive
 * ID. The hash is folded from the parts in every constructor and in Set, so keys with equal parts
 * compare and hash equal. StyleResolver strips trailing style words and reports the weight, style
 * and stretch they imply. FontCache indexes and finds fonts by these keys and their ordered
 * subsets.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Dalronia.Text;
using Dalronia.Binary;
using StringSlice = Dalronia.Text.StringSlice;

namespace Dalronia.Fonts
{
    internal class StyleKey:IEnumerable<int>,IEquatable<StyleKey>
    {
        /// <summary>
        /// Positive IDs are name words and negative IDs are style words; NamesOnly and the
        /// namesOnly constructor flag depend on this sign.
        /// </summary>
        private const int Arial=1;
        private const int Helvetica=2;
        private const int Bold=-1;
        private const int Italic=-2;
        private const int Black=-3;
        private const int Regular=-4;
        private const int Light=-5;
        private const int DemiBold=-6;
        private const int Demi=-7;
        private const int Heavy=-8;
        private const int Medium=-9;
        private const int Condensed = -10;
        private const int Extra = -11;
        private const int Ultra = -12;
        private const int Expanded = -13;
        private const int Normal = -14;
        private const int UltraCondensed = -15;
        private const int ExtraCondensed = -16;
        private const int SemiCondensed = -17;
        private const int SemiExpanded = -18;
        private const int ExtraExpanded = -19;
        private const int UltraExpanded = -20;
        private const int Semi = -21;
        private const int Narrow = -22;
        private const int Thin = -23;
        private const int Book = -24;
        private const int Roman = -25;
        private const int Oblique = -26;
        /// <summary>
        /// Word text to ID, shared by all keys and guarded by locking on this dictionary; once
        /// assigned, an ID stays fixed for the process.
        /// </summary>
        private static Dictionary<StringSlice,int> ids=new Dictionary<StringSlice,int>();
        /// <summary>
        /// Length of the text behind each ID, which FontCache uses to weight partial matches. Where
        /// several words share an ID, the last one registered sets the length, so Italic has 6 from
        /// kursiv and Condensed has 4 from cond.
        /// </summary>
        private static Dictionary<int, int> lengths = new Dictionary<int, int>();
        static StyleKey()
        {
            RegisterKnownWords();
        }
        /// <summary>
        /// The fold 359*h + part over Parts, kept in step with Parts by every constructor and by
        /// Set.
        /// </summary>
        private int hash;
        public StyleKey(string name)
            :this(name,false)
        {
        }
        internal List<int> Parts=new List<int>();
        /// <summary>
        /// A one-word key; its hash equals the ID, which is the 359 fold over a single part.
        /// </summary>
        public StyleKey(int id)
        {
            Parts = new List<int>();
            Parts.Add(hash = id);
        }
        /// <summary>
        /// Adopts the given list itself, so later changes to that list alter the key without
        /// updating hash. A key must not be Set while it is stored in a dictionary.
        /// </summary>
        public void Set(List<int> parts)
        {
            Parts = parts;
            hash = 0;
            foreach (int part in Parts)
            {
                hash = hash * 359 + part;
            }
        }
        /// <summary>
        /// A new word starts after any character that is not a letter or digit, at a
        /// lowercase-to-uppercase or lowercase-to-digit change, and at a digit-to-lowercase change.
        /// Uppercase runs, uppercase followed by lowercase, and letter numbers continue the current
        /// word. TimesNewRoman-Bold gives Times, New, Roman, Bold, while HTMLText stays one word.
        /// With namesOnly, words whose ID is not positive are left out.
        /// </summary>
        public StyleKey(string name, bool namesOnly)
        {
            // PrivateUse stands in for no previous character, so the first letter takes the
            // default branch and starts a word there.
            UnicodeCategory previous=UnicodeCategory.PrivateUse;
            UnicodeCategory current=UnicodeCategory.PrivateUse;
            int start = 0;
            int id = 0;
            for (int i = 0; i < name.Length; i++)
            {
                UnicodeCategory c = current = char.GetUnicodeCategory(name[i]);
                switch (c)
                {
                    case UnicodeCategory.LowercaseLetter:
                        // A lowercase letter right after a digit ends the digit run, so 2b gives 2
                        // and b.
                        if (previous == UnicodeCategory.DecimalDigitNumber)
                        {
                            if (start < i)
                            {
                                if ((id = GetId(name, start, i - 1)) > 0 || !namesOnly)
                                {
                                    Parts.Add(id);
                                }
                            }
                            start = i;
                            previous = current;
                        }  
                        else
                        {
                            previous = current;
                        }
                        continue;
                    case UnicodeCategory.LetterNumber:
                        previous = current;
                        continue;
                    case UnicodeCategory.UppercaseLetter:
                    case UnicodeCategory.TitlecaseLetter:
                    case UnicodeCategory.OtherLetter:
                    case UnicodeCategory.DecimalDigitNumber:
                        switch (previous)
                        {
                            case UnicodeCategory.UppercaseLetter:
                            case UnicodeCategory.TitlecaseLetter:
                            case UnicodeCategory.OtherLetter:
                            case UnicodeCategory.DecimalDigitNumber:
                                previous = current;
                                continue;
                            case UnicodeCategory.LowercaseLetter:
                            case UnicodeCategory.LetterNumber:
                                if (start < i)
                                {
                                    if ((id = GetId(name, start, i - 1)) > 0 || !namesOnly)
                                    {
                                        Parts.Add(id);
                                    }
                                }
                                start = i;
                                previous = current;
                                continue;
                            default:
                                previous = current;
                                start = i;
                                continue;
                        }
                }
                // Any other character ends the open word, if there is one, and the next word
                // starts after it.
                switch (previous)
                {
                    case UnicodeCategory.UppercaseLetter:
                    case UnicodeCategory.LowercaseLetter:
                    case UnicodeCategory.TitlecaseLetter:
                    case UnicodeCategory.OtherLetter:
                    case UnicodeCategory.DecimalDigitNumber:
                    case UnicodeCategory.LetterNumber:
                        if (start < i)
                        {
                            if ((id = GetId(name, start, i - 1)) > 0 || !namesOnly)
                            {
                                Parts.Add(id);
                            }
                        }
                        break;
                }
                previous = current;
                start = i + 1;
            }
            // Adds the word that runs to the end of the text. A trailing separator leaves start
            // equal to the length, so nothing is added.
            if (start < name.Length)
            {
                if ((id = GetId(name, start, name.Length - 1)) > 0 || !namesOnly)
                {
                    Parts.Add(id);
                }
            }
            foreach (int part in Parts)
            {
                hash = 359 * hash + part;
            }
        }

        /// <summary>
        /// Keeps the parts whose bit is set in mask, bit 0 for the first part, in their original
        /// order: mask 5 over times, new, roman gives times, roman.
        /// </summary>
        public StyleKey(StyleKey source, int mask)
        {
            Parts = new List<int>();
            int bit=1;
            for (int i = 0; i < source.Parts.Count; i++)
            {
                if ((mask & bit) != 0)
                {
                    Parts.Add(source.Parts[i]);
                    hash = 359 * hash + source.Parts[i];
                }
                bit <<= 1;
            }
        }
        /// <summary>
        /// Returns the existing ID, or assigns the table's current size. The registered words are
        /// already in the table, so new IDs exceed 1 and 2 and never repeat. The recorded length
        /// End - Start + 1 matches the inclusive end index the constructor passes.
        /// </summary>
        private static int GetId(StringSlice span)
        {
            int id;
            lock(ids)
            {
                if(ids.TryGetValue(span,out id))
                {
                    return id;
                }
                ids[span] = ids.Count;
                lengths[ids.Count-1] = span.End - span.Start+ 1;
                return ids.Count - 1;
            }
        }
        /// <summary>
        /// Registering the same text with the same ID changes nothing; a different ID replaces the
        /// mapping and sets that ID's length.
        /// </summary>
        private static void Register(string text, int id)
        {
            lock(ids)
            {
                StringSlice key=new StringSlice(text);
                int existing;
                if(!ids.TryGetValue(key,out existing)||id!=existing)
                {
                    ids[key] = id;
                    lengths[id] = text.Length;
                }
            }
        }
        /// <summary>
        /// Several spellings share one ID, such as italic, cursive and kursiv, so any of them
        /// resolves to the same style.
        /// </summary>
        private static void RegisterKnownWords()
        {
            Register("arial",1);
            Register("helvetica",2);
            Register("bold",-1);
            Register("italic",-2);
            Register("cursive",-2);
            Register("kursiv",-2);
            Register("black", -3);
            Register("regular", -4);
            Register("light", -5);
            Register("demibold", -6);
            Register("demi", -7);
            Register("heavy", -8);
            Register("medium", -9);
            Register("condensed",Condensed);
            Register("cond",Condensed);
            Register("extra",Extra);
            Register("ext",Extra);
            Register("oblique",Oblique);
            Register("slanted",Oblique);
            Register("incline",Oblique);
            Register("ultra",Ultra);
            Register("expanded",Expanded);
            Register("normal",Normal);
            Register("ultracondensed",UltraCondensed);
            Register("extracondensed",ExtraCondensed);
            Register("semicondensed",SemiCondensed);
            Register("semiexpanded",SemiExpanded);
            Register("extraexpanded",ExtraExpanded);
            Register("ultraexpanded",UltraExpanded);
            Register("semi",Semi);
            Register("narrow",Narrow);
            Register("thin",Thin);
            Register("book",Book);
            Register("roman",Roman);
        }
        public static int GetId(string text,int start,int end)
        {
            return GetId(new StringSlice(text,start,end));
        }
        public static int GetId(string text)
        {
            return GetId(new StringSlice(text));
        }
        /// <summary>
        /// The dictionary indexer throws KeyNotFoundException for an ID that neither GetId nor
        /// Register produced.
        /// </summary>
        public static int GetLength(int id)
        {
            return lengths[id];
        }
        /// <summary>
        /// Acts only when the resolver stripped trailing style words. Each value found replaces the
        /// caller's, the others keep the values passed in, and key is cut down to its remaining
        /// words. Arial Bold Italic yields weight 700, style Italic, stretch unchanged and key
        /// arial. Set changes the hash, so key must not already be in a dictionary.
        /// </summary>
        public static void ExtractStyle(StyleKey key,ref int weight, ref FontStyle style, ref double stretch)
        {
            StyleResolver resolver=new StyleResolver(key);
            if(!object.ReferenceEquals(resolver.Parts,key.Parts))
            {
                weight=resolver.Weight.GetValueOrDefault(weight);
                style=resolver.Style.GetValueOrDefault(style);
                stretch=resolver.Stretch.GetValueOrDefault(stretch);
                key.Set(resolver.Parts);
            }
        }
        public override int GetHashCode()
		{
            return hash;
		}
        /// <summary>
        /// Compares parts position by position, so times new and new times are different keys.
        /// </summary>
        public bool Equals(StyleKey other)
        {
            if(other!=null&&other.Parts.Count==Parts.Count)
            {
                for (int i = 0; i < Parts.Count; i++)
                {
                    if(!Parts[i].Equals(other.Parts[i]))
                    {
                        return false;
                    }
                }
                return true;
            }
            return false;
        }

        public IEnumerator<int> GetEnumerator()
        {
            return Parts.GetEnumerator();
        }
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public int Count
        {
            get
            {
                return Parts.Count;
            }
        }
        /// <summary>
        /// Keeps only positive IDs, the name words, and drops style words: Arial Bold gives arial.
        /// </summary>
        public StyleKey NamesOnly()
        {
            int mask=0;
            int position=0;
            foreach (int part in Parts)
            {
                if(part>0)
                {
                    mask += 1 << position;
                }
                position++;
            }
            return new StyleKey(this,mask);
        }

        /// <summary>
        /// Reads style words backward from the end and stops at the first word that is not a style
        /// word or repeats an aspect already set. Index 0 is never examined, so the first part
        /// always stays as the name. Parts remains the original list when nothing was stripped, or
        /// becomes a shorter list from GetRange, which callers detect by reference.
        /// </summary>
        public class StyleResolver
        {
            /// <summary>
            /// Null when no word in the stripped tail set this aspect.
            /// </summary>
            public int? Weight;
            public FontStyle? Style;
            public double? Stretch;
            public List<int> Parts;

            public StyleResolver(StyleKey key)
            {
                Parts = key.Parts;
                bool matched = true;
                int i = Parts.Count - 1;
                for (; i >= 1 && matched; i--)
                {
                    // The prefix counts only when the word before is not the first part, so a
                    // leading modifier stays in the name: Extra Bold gives weight 700 and leaves
                    // extra.
                    int prefix = i > 1 ? Parts[i - 1] : 0;
                    bool ultraPrefix = prefix == Ultra;
                    bool extraPrefix = prefix == Extra;
                    bool semiPrefix = prefix == Semi || prefix == Demi;
                    switch (Parts[i])
                    {
                        case Thin:
                        case Light:
                            // A second weight word stops the scan and stays in the name.
                            if (Weight.HasValue)
                            {
                                matched = false;
                            }
                            else if (ultraPrefix || extraPrefix)
                            {
                                Weight = 100;
                                i--;
                            }
                            else
                            {
                                Weight = 200;
                            }
                            break;
                        case Demi:
                        case DemiBold:
                            if (Weight.HasValue)
                                matched = false;
                            else
                                Weight = 600;
                            break;
                        case Book:
                        case Normal:
                        case Regular:
                            if (Weight.HasValue)
                                matched = false;
                            else
                                Weight = 400;
                            break;
                        case Medium:
                            if (Weight.HasValue)
                                matched = false;
                            else
                                Weight = 500;
                            break;
                        // Semi or demi before bold gives 600, ultra or extra gives 900, and a bare
                        // bold gives 700.
                        case Bold:
                            if (Weight.HasValue)
                            {
                                matched = false;
                            }
                            else if (semiPrefix)
                            {
                                Weight = 600;
                                i--;
                            }
                            else if (ultraPrefix || extraPrefix)
                            {
                                Weight = 900;
                                i--;
                            }
                            else
                            {
                                Weight = 700;
                            }
                            break;
                        case Heavy:
                            if (Weight.HasValue)
                                matched = false;
                            else
                                Weight = 800;
                            break;
                        case Black:
                            if (Weight.HasValue)
                            {
                                matched = false;
                            }
                            else
                            {
                                Weight = 900;
                                // Black is 900 either way; an ultra or extra prefix is consumed
                                // along with it.
                                if (ultraPrefix || extraPrefix)
                                    i--;
                            }
                            break;
                        case Italic:
                            if (Style.HasValue)
                                matched = false;
                            else
                                Style = FontStyle.Italic;
                            break;
                        case Oblique:
                            if (Style.HasValue)
                                matched = false;
                            else
                                Style = FontStyle.Oblique;
                            break;
                        case UltraCondensed:
                            if (Stretch.HasValue)
                                matched = false;
                            else
                                Stretch = 50d;
                            break;
                        case ExtraCondensed:
                            if (Stretch.HasValue)
                                matched = false;
                            else
                                Stretch = 62.5;
                            break;
                        case SemiCondensed:
                            if (Stretch.HasValue)
                                matched = false;
                            else
                                Stretch = 87.5;
                            break;
                        case UltraExpanded:
                            if (Stretch.HasValue)
                                matched = false;
                            else
                                Stretch = 200d;
                            break;
                        case ExtraExpanded:
                            if (Stretch.HasValue)
                                matched = false;
                            else
                                Stretch = 150d;
                            break;
                        case SemiExpanded:
                            if (Stretch.HasValue)
                                matched = false;
                            else
                                Stretch = 112.5;
                            break;
                        case Narrow:
                        // Narrow is treated as condensed: 75 alone, and 87.5, 62.5 or 50 after a
                        // semi or demi, extra or ultra prefix.
                        case Condensed:
                            if (Stretch.HasValue)
                            {
                                matched = false;
                            }
                            else if (semiPrefix)
                            {
                                Stretch = 87.5;
                                i--;
                            }
                            else if (extraPrefix)
                            {
                                Stretch = 62.5;
                                i--;
                            }
                            else if (ultraPrefix)
                            {
                                Stretch = 50d;
                                i--;
                            }
                            else
                            {
                                Stretch = 75d;
                            }
                            break;
                        // 125 alone, and 112.5, 150 or 200 after a semi or demi, extra or ultra
                        // prefix.
                        case Expanded:
                            if (Stretch.HasValue)
                            {
                                matched = false;
                            }
                            else if (semiPrefix)
                            {
                                Stretch = 112.5;
                                i--;
                            }
                            else if (extraPrefix)
                            {
                                Stretch = 150d;
                                i--;
                            }
                            else if (ultraPrefix)
                            {
                                Stretch = 200d;
                                i--;
                            }
                            else
                            {
                                Stretch = 125d;
                            }
                            break;
                        // Roman is consumed without setting any aspect.
                        case Roman:
                            break;
                        // Any other word, including a bare modifier such as semi or extra in last
                        // place, ends the scan.
                        default:
                            matched = false;
                            break;
                    }
                }
                if (!matched)
                {
                    // The for-loop decrement has already moved past the unmatched word, and
                    // stepping back keeps it. For Foo Bar Bold, bold matches at 2 and bar fails at
                    // 1, so i goes to 0 and back to 1, leaving foo and bar.
                    i++;
                }
                // When the loop ends with every examined word matched, i is 0 and only the first
                // part survives.
                if (i != Parts.Count - 1)
                {
                    Parts = Parts.GetRange(0, i + 1);
                }
            }
        }
    }

}
