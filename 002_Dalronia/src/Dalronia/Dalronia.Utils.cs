/*
 * Gathers stateless helpers used across the library. They cover value interning and null-tolerant
 * collection calls, reference-count and disposal bookkeeping, and UTF-16 code point reading and
 * writing. They also cover script-tag and color-space name lookups, hex, number and boolean
 * parsing, regex and XML name checks, cubic Bézier construction of arcs, ellipses and rectangles,
 * stream copying, and enum-to-text conversions. The only shared state is the lookup tables and
 * regexes, which the static constructor builds once and later calls only read. The path helpers
 * all write cubic segments into an IPathBuilder. The closed shapes leave its origin and last point
 * at NaN, while AddQuadBezier reads LastX and LastY as its start, so it must follow a call that
 * set a real point.
 */
namespace Dalronia
{
    using Dalronia.Collections;
    using Dalronia.Core.Codes;
    using Untracked = Dalronia.CodeMarkers.UntrackedAttribute;
    using Dalronia.Drawing;
    using Dalronia.Drawing.Colors;
    using Dalronia.Fonts;
    using Dalronia.Geometry;
    using Dalronia.Text;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Xml;
    using ParseContext = Dalronia.Xml.ParseContext;
    using FontStyle = Dalronia.Fonts.FontStyle;

    internal static partial class Utils
    {
        /// <summary>
        /// High surrogates run from HighSurrogateStart to HighSurrogateEnd; ReadCodePoint rejects
        /// those from PrivateHighSurrogateStart up.
        /// </summary>
        private const char HighSurrogateStart = '\ud800';
        private const char PrivateHighSurrogateStart = '\udb80';
        private const char HighSurrogateEnd = '\udbff';
        /// <summary>
        /// With LeadOffset these are the usual UTF-16 constants: (high &lt;&lt; 10) + low -
        /// SurrogateOffset gives the code point, and LeadOffset + (codePoint &gt;&gt; 10) gives the
        /// high unit.
        /// </summary>
        private const int SurrogateOffset = 0x35fdc00;
        private const int LeadOffset = 0xd7c0;
        /// <summary>
        /// Fraction of a radius at which a quarter-ellipse's cubic control points sit. AddEllipse
        /// uses it directly. AddRoundedRectangle uses 0.448, which is 1 minus this, measured from
        /// the corner instead of from the arc's ends.
        /// </summary>
        public const double BezierCircleFactor = 0.552;
        /// <summary>
        /// Kept in step with ColorSpacesByName by RegisterColorSpace, so each registered name maps
        /// both ways. Keys use the default comparers, so name lookups are case-sensitive: "sRGB"
        /// matches but "SRGB" does not.
        /// </summary>
        private static readonly Dictionary<NamedColor, string> ColorSpaceNames;
        private static readonly Dictionary<string, NamedColor> ColorSpacesByName;
        /// <summary>
        /// Maps four-letter script tags to GlyphCode; filled once in the static constructor and
        /// only read by TryParseScriptCode.
        /// </summary>
        private static readonly StringKeyDictionary<GlyphCode> ScriptCodes;
        /// <summary>
        /// UriRegex and FilePathRegex are built once and reused by IsValidUri and IsValidFilePath.
        /// </summary>
        private static readonly Regex UriRegex;
        private static readonly Regex FilePathRegex;

        /// <summary>
        /// The two dictionaries are created before any RegisterColorSpace call, since that method
        /// writes into both. Moving the registrations above them would throw inside the type
        /// initializer and leave every member of Utils unusable.
        /// </summary>
        static Utils()
        {
            ColorSpaceNames = new Dictionary<NamedColor, string>();
            ColorSpacesByName = new Dictionary<string, NamedColor>();
            // The tag "zzzz" maps to Default2, the same value TryParseScriptCode reports when a
            // lookup fails.
            CacheSegment<GlyphCode>[] initialValues = new CacheSegment<GlyphCode>[]
            {
                new CacheSegment<GlyphCode>("arab", GlyphCode.Arab),
                new CacheSegment<GlyphCode>("armi", GlyphCode.Armi),
                new CacheSegment<GlyphCode>("armn", GlyphCode.Armn),
                new CacheSegment<GlyphCode>("avst", GlyphCode.Avst),
                new CacheSegment<GlyphCode>("bali", GlyphCode.Bali),
                new CacheSegment<GlyphCode>("batk", GlyphCode.Batk),
                new CacheSegment<GlyphCode>("beng", GlyphCode.Beng),
                new CacheSegment<GlyphCode>("blis", GlyphCode.Blis),
                new CacheSegment<GlyphCode>("bopo", GlyphCode.Bopo),
                new CacheSegment<GlyphCode>("brah", GlyphCode.Brah),
                new CacheSegment<GlyphCode>("brai", GlyphCode.Brai),
                new CacheSegment<GlyphCode>("bugi", GlyphCode.Bugi),
                new CacheSegment<GlyphCode>("buhd", GlyphCode.Buhd),
                new CacheSegment<GlyphCode>("cakm", GlyphCode.Cakm),
                new CacheSegment<GlyphCode>("cans", GlyphCode.Cans),
                new CacheSegment<GlyphCode>("cari", GlyphCode.Cari),
                new CacheSegment<GlyphCode>("cham", GlyphCode.Cham),
                new CacheSegment<GlyphCode>("cher", GlyphCode.Cher),
                new CacheSegment<GlyphCode>("cirt", GlyphCode.Cirt),
                new CacheSegment<GlyphCode>("copt", GlyphCode.Copt),
                new CacheSegment<GlyphCode>("cprt", GlyphCode.Cprt),
                new CacheSegment<GlyphCode>("cyrl", GlyphCode.Cyrl),
                new CacheSegment<GlyphCode>("cyrs", GlyphCode.Cyrs),
                new CacheSegment<GlyphCode>("deva", GlyphCode.Deva),
                new CacheSegment<GlyphCode>("dsrt", GlyphCode.Dsrt),
                new CacheSegment<GlyphCode>("egyd", GlyphCode.Egyd),
                new CacheSegment<GlyphCode>("egyh", GlyphCode.Egyh),
                new CacheSegment<GlyphCode>("egyp", GlyphCode.Egyp),
                new CacheSegment<GlyphCode>("ethi", GlyphCode.Ethi),
                new CacheSegment<GlyphCode>("geok", GlyphCode.Geok),
                new CacheSegment<GlyphCode>("geor", GlyphCode.Geor),
                new CacheSegment<GlyphCode>("glag", GlyphCode.Glag),
                new CacheSegment<GlyphCode>("goth", GlyphCode.Goth),
                new CacheSegment<GlyphCode>("grek", GlyphCode.Grek),
                new CacheSegment<GlyphCode>("gujr", GlyphCode.Gujr),
                new CacheSegment<GlyphCode>("guru", GlyphCode.Guru),
                new CacheSegment<GlyphCode>("hang", GlyphCode.Hang),
                new CacheSegment<GlyphCode>("hani", GlyphCode.Hani),
                new CacheSegment<GlyphCode>("hano", GlyphCode.Hano),
                new CacheSegment<GlyphCode>("hans", GlyphCode.Hans),
                new CacheSegment<GlyphCode>("hant", GlyphCode.Hant),
                new CacheSegment<GlyphCode>("hebr", GlyphCode.Hebr),
                new CacheSegment<GlyphCode>("hira", GlyphCode.Hira),
                new CacheSegment<GlyphCode>("hmng", GlyphCode.Hmng),
                new CacheSegment<GlyphCode>("hrkt", GlyphCode.Hrkt),
                new CacheSegment<GlyphCode>("hung", GlyphCode.Hung),
                new CacheSegment<GlyphCode>("inds", GlyphCode.Inds),
                new CacheSegment<GlyphCode>("ital", GlyphCode.Ital),
                new CacheSegment<GlyphCode>("java", GlyphCode.Java),
                new CacheSegment<GlyphCode>("jpan", GlyphCode.Jpan),
                new CacheSegment<GlyphCode>("kali", GlyphCode.Kali),
                new CacheSegment<GlyphCode>("kana", GlyphCode.Kana),
                new CacheSegment<GlyphCode>("khar", GlyphCode.Khar),
                new CacheSegment<GlyphCode>("khmr", GlyphCode.Khmr),
                new CacheSegment<GlyphCode>("knda", GlyphCode.Knda),
                new CacheSegment<GlyphCode>("kore", GlyphCode.Kore),
                new CacheSegment<GlyphCode>("kthi", GlyphCode.Kthi),
                new CacheSegment<GlyphCode>("lana", GlyphCode.Lana),
                new CacheSegment<GlyphCode>("laoo", GlyphCode.Laoo),
                new CacheSegment<GlyphCode>("latf", GlyphCode.Latf),
                new CacheSegment<GlyphCode>("latg", GlyphCode.Latg),
                new CacheSegment<GlyphCode>("latn", GlyphCode.Latn),
                new CacheSegment<GlyphCode>("lepc", GlyphCode.Lepc),
                new CacheSegment<GlyphCode>("limb", GlyphCode.Limb),
                new CacheSegment<GlyphCode>("lina", GlyphCode.Lina),
                new CacheSegment<GlyphCode>("linb", GlyphCode.Linb),
                new CacheSegment<GlyphCode>("lyci", GlyphCode.Lyci),
                new CacheSegment<GlyphCode>("lydi", GlyphCode.Lydi),
                new CacheSegment<GlyphCode>("mand", GlyphCode.Mand),
                new CacheSegment<GlyphCode>("mani", GlyphCode.Mani),
                new CacheSegment<GlyphCode>("maya", GlyphCode.Maya),
                new CacheSegment<GlyphCode>("mero", GlyphCode.Mero),
                new CacheSegment<GlyphCode>("mlym", GlyphCode.Mlym),
                new CacheSegment<GlyphCode>("mong", GlyphCode.Mong),
                new CacheSegment<GlyphCode>("moon", GlyphCode.Moon),
                new CacheSegment<GlyphCode>("mtei", GlyphCode.Mtei),
                new CacheSegment<GlyphCode>("mymr", GlyphCode.Mymr),
                new CacheSegment<GlyphCode>("nkoo", GlyphCode.Nkoo),
                new CacheSegment<GlyphCode>("ogam", GlyphCode.Ogam),
                new CacheSegment<GlyphCode>("olck", GlyphCode.Olck),
                new CacheSegment<GlyphCode>("orkh", GlyphCode.Orkh),
                new CacheSegment<GlyphCode>("orya", GlyphCode.Orya),
                new CacheSegment<GlyphCode>("osma", GlyphCode.Osma),
                new CacheSegment<GlyphCode>("perm", GlyphCode.Perm),
                new CacheSegment<GlyphCode>("phag", GlyphCode.Phag),
                new CacheSegment<GlyphCode>("phli", GlyphCode.Phli),
                new CacheSegment<GlyphCode>("phlp", GlyphCode.Phlp),
                new CacheSegment<GlyphCode>("phlv", GlyphCode.Phlv),
                new CacheSegment<GlyphCode>("phnx", GlyphCode.Phnx),
                new CacheSegment<GlyphCode>("plrd", GlyphCode.Plrd),
                new CacheSegment<GlyphCode>("prti", GlyphCode.Prti),
                new CacheSegment<GlyphCode>("qaai", GlyphCode.Qaai),
                new CacheSegment<GlyphCode>("rjng", GlyphCode.Rjng),
                new CacheSegment<GlyphCode>("roro", GlyphCode.Roro),
                new CacheSegment<GlyphCode>("runr", GlyphCode.Runr),
                new CacheSegment<GlyphCode>("samr", GlyphCode.Samr),
                new CacheSegment<GlyphCode>("sara", GlyphCode.Sara),
                new CacheSegment<GlyphCode>("saur", GlyphCode.Saur),
                new CacheSegment<GlyphCode>("sgnw", GlyphCode.Sgnw),
                new CacheSegment<GlyphCode>("shaw", GlyphCode.Shaw),
                new CacheSegment<GlyphCode>("sinh", GlyphCode.Sinh),
                new CacheSegment<GlyphCode>("sund", GlyphCode.Sund),
                new CacheSegment<GlyphCode>("sylo", GlyphCode.Sylo),
                new CacheSegment<GlyphCode>("syrc", GlyphCode.Syrc),
                new CacheSegment<GlyphCode>("syre", GlyphCode.Syre),
                new CacheSegment<GlyphCode>("syrj", GlyphCode.Syrj),
                new CacheSegment<GlyphCode>("syrn", GlyphCode.Syrn),
                new CacheSegment<GlyphCode>("tagb", GlyphCode.Tagb),
                new CacheSegment<GlyphCode>("tale", GlyphCode.Tale),
                new CacheSegment<GlyphCode>("talu", GlyphCode.Talu),
                new CacheSegment<GlyphCode>("taml", GlyphCode.Taml),
                new CacheSegment<GlyphCode>("tavt", GlyphCode.Tavt),
                new CacheSegment<GlyphCode>("telu", GlyphCode.Telu),
                new CacheSegment<GlyphCode>("teng", GlyphCode.Teng),
                new CacheSegment<GlyphCode>("tfng", GlyphCode.Tfng),
                new CacheSegment<GlyphCode>("tglg", GlyphCode.Tglg),
                new CacheSegment<GlyphCode>("thaa", GlyphCode.Thaa),
                new CacheSegment<GlyphCode>("thai", GlyphCode.Thai),
                new CacheSegment<GlyphCode>("tibt", GlyphCode.Tibt),
                new CacheSegment<GlyphCode>("ugar", GlyphCode.Ugar),
                new CacheSegment<GlyphCode>("vaii", GlyphCode.Vaii),
                new CacheSegment<GlyphCode>("visp", GlyphCode.Visp),
                new CacheSegment<GlyphCode>("xpeo", GlyphCode.Xpeo),
                new CacheSegment<GlyphCode>("xsux", GlyphCode.Xsux),
                new CacheSegment<GlyphCode>("yiii", GlyphCode.Yiii),
                new CacheSegment<GlyphCode>("zmth", GlyphCode.Zmth),
                new CacheSegment<GlyphCode>("zsym", GlyphCode.Zsym),
                new CacheSegment<GlyphCode>("zxxx", GlyphCode.Zxxx),
                new CacheSegment<GlyphCode>("zyyy", GlyphCode.Zyyy),
                new CacheSegment<GlyphCode>("zzzz", GlyphCode.Default2)
            };
            ScriptCodes = new StringKeyDictionary<GlyphCode>(false, initialValues);
            // Accepts an optional scheme, then up to two slashes, then a run of allowed characters
            // that may include spaces, then an optional #fragment. The scheme is a letter, then
            // letters, digits or +\-. characters, and a colon. Both main groups are optional, so
            // the empty string matches.
            UriRegex = new Regex(@"^(([a-zA-Z][0-9a-zA-Z+\\\-\.]*:)?/{0,2}[0-9a-zA-Z;/?:@&=+$#\.\\\-_!~*'()% ]+)?(#[0-9a-zA-Z;/?:@&=+$\\\.\-_!~*'()%]+)?$");
            // Matches an optional drive letter with colon or a leading separator, then a
            // separator, then segments each ending in / or \, then a final segment. No segment may
            // contain / : * ? < > " or |. Example: C:\dir\file.txt matches as C:\ + dir\ +
            // file.txt.
            FilePathRegex = new Regex(@"^((([a-zA-Z]\:)|([\\/]))?[\\/])?([^/:*?<>""|]+[\\/])*[^/:*?<>""|]+$");
            // Each name is registered with exact casing; GetColorSpaceName returns these strings
            // and TryGetColorSpace matches them exactly.
            RegisterColorSpace(NamedColor.CalGray, "CalGray");
            RegisterColorSpace(NamedColor.CalRGB, "CalRGB");
            RegisterColorSpace(NamedColor.CMYK, "CMYK");
            RegisterColorSpace(NamedColor.DeviceCMYK, "DeviceCMYK");
            RegisterColorSpace(NamedColor.DeviceGray, "DeviceGray");
            RegisterColorSpace(NamedColor.DeviceN, "DeviceN");
            RegisterColorSpace(NamedColor.DeviceRGB, "DeviceRGB");
            RegisterColorSpace(NamedColor.HSL, "HSL");
            RegisterColorSpace(NamedColor.ICCBased, "ICCBased");
            RegisterColorSpace(NamedColor.Indexed, "Indexed");
            RegisterColorSpace(NamedColor.Lab, "Lab");
            RegisterColorSpace(NamedColor.Pattern, "Pattern");
            RegisterColorSpace(NamedColor.ScRGB, "scRGB");
            RegisterColorSpace(NamedColor.Separation, "Separation");
            RegisterColorSpace(NamedColor.SRGB, "sRGB");
        }

        /// <summary>
        /// A repeated space or name overwrites its earlier entry in the matching table.
        /// </summary>
        private static void RegisterColorSpace(NamedColor space, string name)
        {
            ColorSpaceNames[space] = name;
            ColorSpacesByName[name] = space;
        }

        /// <summary>
        /// Returns the instance already stored for an equal value, so equal values share one
        /// object, and counts sightings in the entry's int value. A first sighting adds the value
        /// with count 1 and returns it unchanged. A null dictionary turns interning off and returns
        /// value as given.
        /// </summary>
        public static T InternValue<T>(ChainedDictionary<T, int> dictionary, T value)
        {
            if (dictionary == null)
            {
                return value;
            }
            // The hash is computed once and reused for both the lookup and the insert.
            int hash = dictionary.GetHashCode(value);
            int index = dictionary.FindEntry(value, hash);
            if (index != -1)
            {
                // FindEntry returns -1 on a miss; a hit bumps the use count in place through the
                // Entries array and hands back the stored key, not the argument.
                dictionary.Entries[index].value++;
                return dictionary.Entries[index].Key;
            }
            dictionary.AddEntry(hash, value, 1);
            return value;
        }

        /// <summary>
        /// A null collection counts as empty, letting callers skip their own null check.
        /// </summary>
        public static int Count<T>(ICollection<T> collection)
        {
            if (ReferenceEquals(collection, null))
            {
                return 0;
            }
            return collection.Count;
        }

        /// <summary>
        /// Only an index equal to Count yields defaultValue, which for a null list is index 0. Any
        /// other index goes straight to list[index], which throws for a null list or an
        /// out-of-range index. Example: for a list of 3, index 3 gives defaultValue and index 2
        /// gives the last item.
        /// </summary>
        public static T Get<T>(int index, IList<T> list, T defaultValue)
        {
            if (index == Count<T>(list))
            {
                return defaultValue;
            }
            return list[index];
        }

        /// <summary>
        /// A null items sequence is ignored; target itself must not be null.
        /// </summary>
        public static void AddRange<T>(List<T> target, IEnumerable<T> items)
        {
            if (!ReferenceEquals(items, null))
            {
                target.AddRange(items);
            }
        }

        /// <summary>
        /// Null in, null out; otherwise the type's own Clone decides how deep the copy goes.
        /// </summary>
        public static T Clone<T>(T source) where T : class, ICloneable<T>
        {
            if (ReferenceEquals(source, null))
            {
                return default(T);
            }
            return source.Clone();
        }

        /// <summary>
        /// Copies a ChainedDictionary with the same keys but each value cloned through ICloneable,
        /// so edits to the copy's values do not reach the source. Keys are shared, and each is
        /// rehashed with the new dictionary's GetHashCode.
        /// </summary>
        [Untracked]
        public static ChainedDictionary<TKey, V> Clone<TKey, V>([Untracked] ChainedDictionary<TKey, V> source) where V : ICloneable
        {
            if (source == null)
            {
                return null;
            }
            ChainedDictionary<TKey, V> result = new ChainedDictionary<TKey, V>(source.Count);
            foreach (KeyValuePair<TKey, V> pair in source)
            {
                // Clone is called on each value directly, so a null value would throw here.
                result.AddEntry(result.GetHashCode(pair.Key), pair.Key, (V) pair.Value.Clone());
            }
            return result;
        }

        /// <summary>
        /// Shallow copy: the new set holds the same items, not clones of them; null gives null.
        /// </summary>
        [Untracked]
        public static Set<T> Clone<T>(Set<T> source)
        {
            if (source == null)
            {
                return null;
            }
            Set<T> result = new Set<T>(source.Count);
            foreach (T item in source)
            {
                result.Add(item);
            }
            return result;
        }

        /// <summary>
        /// Disposes value if it implements IDisposable, then clears the caller's variable in every
        /// non-null case, so a non-disposable object is still dropped. A null variable is left
        /// alone. Passing by ref lets a field be cleared in the same call, so this helper cannot
        /// dispose it twice.
        /// </summary>
        public static void Dispose<T>(ref T value) where T : class
        {
            if (!ReferenceEquals(value, null))
            {
                IDisposable disposable = value as IDisposable;
                if (!ReferenceEquals(disposable, null))
                {
                    disposable.Dispose();
                }
                value = default(T);
            }
        }

        /// <summary>
        /// Calls AddReference on a value that is IResettable and leaves any other value, including
        /// null, untouched; AssignCopyOnWrite calls it for the value it stores.
        /// </summary>
        public static void ReleaseReference<T>(T value)
        {
            IResettable resettable = value as IResettable;
            if (!ReferenceEquals(resettable, null))
            {
                resettable.AddReference();
            }
        }

        /// <summary>
        /// Calls Release on an IResettable value, then clears the variable whether or not it was
        /// IResettable; a null variable is left as is. AssignCopyOnWrite uses it to drop the value
        /// it replaces.
        /// </summary>
        public static void ReleaseAndClear<T>(ref T value) where T : class
        {
            if (!ReferenceEquals(value, null))
            {
                IResettable resettable = value as IResettable;
                if (!ReferenceEquals(resettable, null))
                {
                    resettable.Release();
                }
                value = default(T);
            }
        }

        /// <summary>
        /// Calls AddRef when the value is IReferenceCounted.
        /// </summary>
        public static void AddRef<T>(T value)
        {
            // Null and values that are not IReferenceCounted are skipped without error.
            IReferenceCounted counted = value as IReferenceCounted;
            if (!ReferenceEquals(counted, null))
            {
                counted.AddRef();
            }
        }

        /// <summary>
        /// Calls Release when the value is IReferenceCounted and then sets the reference to its default.
        /// </summary>
        public static void Release<T>(ref T value)
        {
            IReferenceCounted counted = value as IReferenceCounted;
            if (!ReferenceEquals(counted, null))
            {
                counted.Release();
            }
            // Unlike ReleaseAndClear, the variable is reset even when the value is not
            // IReferenceCounted or is already null.
            value = default(T);
        }

        /// <summary>
        /// Replaces target with source, after first switching res to a clone. When Equals reports
        /// the two differ, res is checked and swapped for res.Clone(), the old target is released,
        /// and source gains a reference before it is stored. When they are equal nothing changes,
        /// so setting the same value twice neither clones nor touches reference counts. A null res
        /// throws ArgumentNullException before the comparison.
        /// </summary>
        public static void AssignCopyOnWrite<R, T>(ref R res, ref T target, T source) where R: class, IResettable, ICloneable<R> where T: class, IEquatable<T>
        {
            if (ReferenceEquals(res, null))
            {
                throw new ArgumentNullException("res");
            }
            if (!Equals<T>(source, target))
            {
                // A count of -1 marks res as disposed; the check runs before cloning, so a
                // disposed object is never copied and no state has changed when the exception is
                // thrown.
                switch (res.ReferenceCount)
                {
                    case -1:
                        throw new ObjectDisposedException("res");
                }
                res = res.Clone();
                // By this point res already points to its clone. The old target is released before
                // source gains its reference, and target is assigned last.
                ReleaseAndClear<T>(ref target);
                ReleaseReference<T>(source);
                target = source;
            }
        }

        /// <summary>
        /// Disposes res only when its reference count is exactly 0 (ReferenceCount of an
        /// IResettable, RefCount of an IReferenceCounted drawing object).
        /// </summary>
        public static void ReleaseIfUnshared<T>(T res) where T: class
        {
            IResettable resettable = res as IResettable;
            if (!ReferenceEquals(resettable, null) && (resettable.ReferenceCount == 0))
            {
                resettable.Dispose();
            }
            IReferenceCounted counted = res as IReferenceCounted;
            // This branch runs only when res is not IResettable, so an object implementing both is
            // judged by ReferenceCount alone and is never disposed twice here. A counted object
            // that is not IDisposable is left as is.
            if (ReferenceEquals(resettable, null) && !ReferenceEquals(counted, null) && (counted.RefCount == 0))
            {
                IDisposable disposable = res as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }
        }

        /// <summary>
        /// Reads one code point at index and advances index past it: one unit for an ordinary
        /// character, two for a surrogate pair. A high unit from PrivateHighSurrogateStart up, or
        /// one at the end of text, throws ArgumentException. A following unit below
        /// PrivateHighSurrogateStart throws Exception. A lone low surrogate as the first unit is
        /// returned as it is. index must lie inside text, or the indexer throws.
        /// </summary>
        public static int ReadCodePoint(string text, ref int index)
        {
            char high = text[index++];
            if (high >= HighSurrogateStart && high <= HighSurrogateEnd)
            {
                if (high >= PrivateHighSurrogateStart || index == text.Length)
                {
                    throw new ArgumentException("Invalid surrogate", text);
                }
                // index is advanced before the check, so after a throw the caller's index already
                // points past both units.
                char low = text[index++];
                if (low >= PrivateHighSurrogateStart && high <= HighSurrogateEnd)
                {
                    // Example: 0xD83D and 0xDE00 give 0x360F400 + 0xDE00 - 0x35FDC00 = 0x1F600.
                    return (high << 10) + low - SurrogateOffset;
                }
                throw new Exception("Invalid surrogate");
            }
            return high;
        }

        /// <summary>
        /// Writes codePoint as UTF-16: one char up to 0xFFFF, otherwise a high/low pair. The value
        /// is not range-checked, so it must already be a valid code point.
        /// </summary>
        public static void AppendCodePoint(StringBuilder builder, int codePoint)
        {
            if (codePoint > 0xffff)
            {
                // Example: 0x1F600 gives a high unit of 0xD7C0 + (0x1F600 >> 10) = 0xD7C0 + 0x7D =
                // 0xD83D and a low unit of 0xDC00 + (0x1F600 & 0x3FF) = 0xDE00.
                builder.Append((char) (LeadOffset + (codePoint >> 10)));
                builder.Append((char) (0xdc00 + (codePoint & 0x3ff)));
                return;
            }
            builder.Append((char) codePoint);
        }

        /// <summary>
        /// Looks up a four-letter script tag such as "latn" in ScriptCodes. A null or empty name
        /// returns false with code set to Default2. Otherwise the result and code come from
        /// ScriptCodes.TryGetValue.
        /// </summary>
        public static bool TryParseScriptCode(string name, out GlyphCode code)
        {
            code = GlyphCode.Default2;
            if (string.IsNullOrEmpty(name))
            {
                return false;
            }
            if (ScriptCodes.TryGetValue(name, out code))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Each row is its own array of length columns, filled with value; for a reference type
        /// every cell holds the same instance. With rows 0 the outer array is empty.
        /// </summary>
        public static T[][] CreateJaggedArray<T>(int rows, int columns, T value)
        {
            T[][] result = new T[rows][];
            for (int i = 0; i < rows; i++)
            {
                result[i] = new T[columns];
                for (int j = 0; j < columns; j++)
                {
                    result[i][j] = value;
                }
            }
            return result;
        }

        /// <summary>
        /// Null equals only null. Otherwise the counts must match and elements are compared
        /// pairwise in order through Equals&lt;T&gt;, stopping at the first difference. Example:
        /// [1,2] and [1,3] fail at index 1.
        /// </summary>
        public static bool Equals<T>(List<T> first, List<T> second) where T: IEquatable<T>
        {
            if (ReferenceEquals(first, null))
            {
                return ReferenceEquals(second, null);
            }
            if ((second == null) || (first.Count != second.Count))
            {
                return false;
            }
            for (int i = 0; i < first.Count; i++)
            {
                if (!Equals<T>(first[i], second[i]))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Accepts either a URI-like string or a file path.
        /// </summary>
        /// <summary>Whether the text is an XML name (XslFoFormatter keeps a named value from fo:declarations only then).</summary>
        internal static bool IsValidName(string text)
        {
            // VerifyName throws XmlException for a string that breaks XML name rules and
            // ArgumentNullException for null; both become false.
            try { System.Xml.XmlConvert.VerifyName(text); return true; }
            catch (System.Xml.XmlException) { return false; }
            catch (System.ArgumentNullException) { return false; }
        }

        /// <summary>
        /// Returns true when either regex matches, so a plain file path such as C:\dir\file.txt
        /// counts as a URI, and UriRegex accepts the empty string. A null argument makes
        /// Regex.IsMatch throw ArgumentNullException.
        /// </summary>
        public static bool IsValidUri(string uri)
        {
            return (UriRegex.IsMatch(uri) || FilePathRegex.IsMatch(uri));
        }

        /// <summary>
        /// Uses only FilePathRegex, so unlike IsValidUri the empty string fails, since the final
        /// segment needs at least one character.
        /// </summary>
        public static bool IsValidFilePath(string path)
        {
            return FilePathRegex.IsMatch(path);
        }

        /// <summary>
        /// Requires six groups of seven upper-case letters or digits joined by hyphens, 47
        /// characters in all; lower case fails.
        /// </summary>
        public static bool IsValidLicenseKey(string key)
        {
            return Regex.IsMatch(key, "^([A-Z0-9]{7}-){5}[A-Z0-9]{7}$");
        }

        /// <summary>
        /// Readers that do not implement IXmlLineInfo get a fresh NullXmlLineInfo, so callers never
        /// receive null and need no type check.
        /// </summary>
        public static IXmlLineInfo GetLineInfo(XmlReader reader)
        {
            IXmlLineInfo lineInfo = reader as IXmlLineInfo;
            if (lineInfo != null)
            {
                return lineInfo;
            }
            return new NullXmlLineInfo();
        }

        /// <summary>
        /// True for the ASCII codes of 0-9, A-F and a-f. The ranges are tested in ascending order,
        /// so each branch needs only its upper bound. Below 0x41 only digits qualify, below 0x61
        /// only codes up to 0x46, and otherwise only codes up to 0x66.
        /// </summary>
        public static bool IsHexDigit(int c)
        {
            if (c < 0x41)
            {
                return (c >= 0x30) && (c <= 0x39);
            }
            if (c < 0x61)
            {
                return c <= 0x46;
            }
            return c <= 0x66;
        }

        /// <summary>
        /// Returns 0 to 15 for the same characters IsHexDigit accepts, and -1 for anything else.
        /// Example: 'B' (0x42) gives 0x42 - 0x41 + 10 = 11, and 'f' (0x66) gives 15.
        /// </summary>
        public static int HexDigitValue(int c)
        {
            if (c < 0x41)
            {
                if ((c >= 0x30) && (c <= 0x39))
                {
                    return c - 0x30;
                }
            }
            else if (c < 0x61)
            {
                if (c <= 0x46)
                {
                    return (c - 0x41) + 10;
                }
            }
            else if (c <= 0x66)
            {
                return (c - 0x61) + 10;
            }
            return -1;
        }

        /// <summary>
        /// Combines two hex digits, high digit first, into a value from 0 to 255; returns -1 if
        /// either is not a hex digit. Example: '7' and 'F' give 7 * 16 + 15 = 127.
        /// </summary>
        public static int HexPairValue(int high, int low)
        {
            int highValue = HexDigitValue(high);
            int lowValue = HexDigitValue(low);
            if ((highValue == -1) || (lowValue == -1))
            {
                return -1;
            }
            return (byte) ((highValue * 0x10) + lowValue);
        }

        /// <summary>
        /// Widens each byte to the char of the same value, with no text decoding, so byte 0xE9
        /// becomes U+00E9; the result has exactly one char per byte.
        /// </summary>
        public static string BytesToString(byte[] bytes)
        {
            StringBuilder builder = new StringBuilder(bytes.Length);
            for (int i = 0; i < bytes.Length; i++)
            {
                builder.Append((char) bytes[i]);
            }
            return builder.ToString();
        }

        /// <summary>
        /// Returns a new builder holding the chars in reverse order; source is not changed.
        /// </summary>
        public static StringBuilder Invert(StringBuilder source)
        {
            StringBuilder result = new StringBuilder();
            for (int i = source.Length - 1; i >= 0; i--)
            {
                result.Append(source[i]);
            }
            return result;
        }

        /// <summary>
        /// Applies the same widening as BytesToString, but only to count bytes starting at offset.
        /// A range running past the end of the array throws IndexOutOfRangeException.
        /// </summary>
        public static string BytesRangeToString(byte[] bytes, int offset, int count)
        {
            char[] chars = new char[count];
            for (int i = 0; i < count; i++)
            {
                chars[i] = (char) bytes[i + offset];
            }
            return new string(chars, 0, count);
        }

        /// <summary>
        /// Returns defaultValue for null, empty, or text that does not start with a digit, so "-5"
        /// and " 5" also give the default. Anything int.Parse rejects, such as "12a" or
        /// "99999999999", is caught and gives the default too.
        /// </summary>
        public static int ParseIntOrDefault(string data, int defaultValue)
        {
            if (string.IsNullOrEmpty(data) || !char.IsDigit(data[0]))
            {
                return defaultValue;
            }
            try
            {
                return int.Parse(data);
            }
            catch
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// Delegates to AppendDouble with a fresh builder and returns its text.
        /// </summary>
        public static string FormatDouble(double value, int decimals)
        {
            StringBuilder builder = new StringBuilder();
            AppendDouble(value, builder, decimals);
            return builder.ToString();
        }

        /// <summary>
        /// Reads one number from the start through ParseContext.TryReadDouble and throws a plain
        /// Exception if none is found. position is not compared with the text length afterwards, so
        /// this method does not reject text after the number.
        /// </summary>
        public static double ReadDouble(string text)
        {
            ParseContext parser = (ParseContext) text;
            double result;
            int position = 0;
            if (!parser.TryReadDouble(ref position, out result))
            {
                throw new Exception("Incorrect number format");
            }
            return result;
        }

        /// <summary>
        /// Follows the same pattern as ReadDouble, using TryReadInteger.
        /// </summary>
        public static int ParseInt(string text)
        {
            ParseContext parser = (ParseContext) text;
            int result;
            int position = 0;
            if (!parser.TryReadInteger(ref position, out result))
            {
                throw new Exception("incorrect number format");
            }
            return result;
        }

        /// <summary>
        /// Reads numbers separated by commas, allowing white space before each comma through
        /// TrySkipChar. Each comma must be followed by another number, so "1,2," throws
        /// ArgumentException. The loop ends at the first point where no comma follows. Example:
        /// "1,2 ,3" gives [1, 2, 3].
        /// </summary>
        public static double[] ParseDoubleArray(string text)
        {
            List<double> values = new List<double>();
            int position = 0;
            ParseContext parser = (ParseContext) text;
            do
            {
                double value;
                if (!parser.TryReadDouble(ref position, out value))
                {
                    throw new ArgumentException("Incorrect number format.");
                }
                values.Add(value);
            }
            while (parser.TrySkipChar(',', ref position));
            return values.ToArray();
        }

        /// <summary>
        /// Skips white space, then the character if it is there; true only when it was, so a list
        /// that ends in a separator still asks for another item.
        /// </summary>
        public static bool TrySkipChar(this ParseContext text, char separator, ref int position)
        {
            // When this returns false, position keeps whatever advance SkipWhitespace made, since
            // it is passed by ref.
            if (!text.SkipWhitespace(ref position) || text.CharAt(position) != separator)
            {
                return false;
            }
            position++;
            return true;
        }

        /// <summary>
        /// Delegates to AppendDoubleArray with a fresh builder and returns its text.
        /// </summary>
        public static string FormatDoubleArray(double[] array, string separator, int decimals)
        {
            StringBuilder builder = new StringBuilder();
            AppendDoubleArray(array, builder, separator, decimals);
            return builder.ToString();
        }

        /// <summary>
        /// Returns the registered name, or null for a space the static constructor did not
        /// register.
        /// </summary>
        public static string GetColorSpaceName(NamedColor space)
        {
            string name;
            if (ColorSpaceNames.TryGetValue(space, out name))
            {
                return name;
            }
            return null;
        }

        /// <summary>
        /// Matches the registered names exactly and case-sensitively; a null name makes the
        /// dictionary throw ArgumentNullException.
        /// </summary>
        public static bool TryGetColorSpace(string name, out NamedColor space)
        {
            return ColorSpacesByName.TryGetValue(name, out space);
        }

        /// <summary>
        /// Accepts only "true" and "false" in lower case. "True" or "1" throws ArgumentException,
        /// and null throws ArgumentNullException.
        /// </summary>
        public static bool ParseBool(string data)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }
            switch (data)
            {
                case "true":
                    return true;
                case "false":
                    return false;
            }
            throw new ArgumentException("Invalid string");
        }

        /// <summary>
        /// Null or empty gives defaultValue without an exception; any other text ParseBool rejects
        /// is caught and also gives defaultValue.
        /// </summary>
        public static bool ParseBoolOrDefault(string data, bool defaultValue)
        {
            if (string.IsNullOrEmpty(data))
            {
                return defaultValue;
            }
            try
            {
                return ParseBool(data);
            }
            catch
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// Produces lower-case output, so ParseBool reads it back.
        /// </summary>
        public static string ToString(bool value)
        {
            if (!value)
            {
                return "false";
            }
            return "true";
        }

        /// <summary>
        /// Returns the Euclidean distance between two integer points. Example: (0,0) and (3,4) give
        /// sqrt(9 + 16) = 5.
        /// </summary>
        public static double Distance(System.Drawing.Point first, System.Drawing.Point second)
        {
            return Math.Sqrt(Math.Pow(Math.Abs(first.X - second.X), 2.0) + Math.Pow(Math.Abs(first.Y - second.Y), 2.0));
        }

        /// <summary>
        /// Converts an elliptical arc in SVG endpoint form (start, end, radii, rotation in radians,
        /// flags) to centre form, then hands it to AddArcSegments. The flags are inverted before
        /// use and paired with the centre-offset sign and the direction correction below, so those
        /// steps must change together. Radii too small to span the chord are scaled up. Coincident
        /// endpoints or a zero radius give a straight segment instead.
        /// </summary>
        public static void AddSvgArc(IPathBuilder<double> builder, double x1, double y1, double x2, double y2, double rx, double ry, double rotation, bool largeArc, bool sweep)
        {
            // Endpoints closer than about 0.003 (squared distance under 1e-05) count as the same
            // point and force the straight-segment path.
            if ((x1 - x2) * (x1 - x2) + (y1 - y2) * (y1 - y2) < 1e-05)
            {
                rx = 0.0;
            }
            rx = Math.Abs(rx);
            ry = Math.Abs(ry);
            if (rx == 0.0 || ry == 0.0)
            {
                // For a degenerate arc, calls SetOrigin at the start and MoveTo at the end rather
                // than drawing a curve.
                builder.SetOrigin(x1, y1);
                builder.MoveTo(x2, y2);
                return;
            }
            sweep = !sweep;
            largeArc = !largeArc;
            // (px, py) is half the start-minus-end vector rotated by -rotation: the start point
            // relative to the chord midpoint, in the ellipse's own axes.
            double px = Math.Cos(rotation) * (x1 - x2) / 2.0 + Math.Sin(rotation) * (y1 - y2) / 2.0;
            double py = -Math.Sin(rotation) * (x1 - x2) / 2.0 + Math.Cos(rotation) * (y1 - y2) / 2.0;
            // A scale above 1 means the radii cannot span the chord, so both grow by sqrt(scale).
            // Example: from (0,0) to (10,0) with rx = ry = 1 and no rotation, px = -5, py = 0 and
            // scale = 25. The radii become 5 and the centre lands on the midpoint (5, 0).
            double scale = px * px / (rx * rx) + py * py / (ry * ry);
            if (scale > 1.0)
            {
                rx *= Math.Sqrt(scale);
                ry *= Math.Sqrt(scale);
            }
            // Gives the centre offset in the rotated frame. Math.Abs keeps the square root real
            // when rounding pushes the numerator slightly below zero after the radii were scaled,
            // where its exact value is 0.
            double cxp = Math.Sqrt(Math.Abs((rx * rx * ry * ry - rx * rx * py * py - ry * ry * px * px) / (rx * rx * py * py + ry * ry * px * px))) * rx * py / ry;
            double cyp = -Math.Sqrt(Math.Abs((rx * rx * ry * ry - rx * rx * py * py - ry * ry * px * px) / (rx * rx * py * py + ry * ry * px * px))) * ry * px / rx;
            // The flags pick which of the two possible centres is used: the offset is mirrored
            // when exactly one of the inverted flags is set.
            if (largeArc ^ sweep)
            {
                cxp = -cxp;
                cyp = -cyp;
            }
            // Rotates the offset back by rotation and adds the chord midpoint to get the centre in
            // user space.
            double cx = Math.Cos(rotation) * cxp - Math.Sin(rotation) * cyp + (x1 + x2) / 2.0;
            double cy = Math.Sin(rotation) * cxp + Math.Cos(rotation) * cyp + (y1 + y2) / 2.0;
            // Both angles come from GetAngle on unit-ellipse vectors. The start angle goes from
            // the x axis to the start point, and the sweep goes from the start point to the end
            // point, which is (-px, -py) about the midpoint.
            double startAngle = GetAngle(1.0, 0.0, (px - cxp) / rx, (py - cyp) / ry);
            double sweepAngle = GetAngle((px - cxp) / rx, (py - cyp) / ry, (-px - cxp) / rx, (-py - cyp) / ry);
            // Adds or subtracts one full turn, 2π, so the sweep runs in the direction the flag
            // asks for.
            if (sweep && sweepAngle < 0.0)
            {
                sweepAngle += 6.283185307179586;
            }
            if (!sweep && sweepAngle > 0.0)
            {
                sweepAngle -= 6.283185307179586;
            }
            // Passes -rotation and the exact end point, so the final segment ends on (x2, y2)
            // without rounding drift.
            AddArcSegments(builder, cx, cy, rx, ry, startAngle, sweepAngle, x2, y2, -rotation);
        }

        /// <summary>
        /// Outlines the rectangle from (x1,y1) through (x2,y1), (x2,y2) and (x1,y2), then closes it
        /// with ResetToOrigin. Afterwards the builder's origin and last point are NaN, so an
        /// AddQuadBezier called next would get NaN control points.
        /// </summary>
        public static void AddRectangle(IPathBuilder<double> builder, double x1, double y1, double x2, double y2)
        {
            builder.SetOrigin(x1, y1);
            builder.MoveTo(x2, y1);
            builder.MoveTo(x2, y2);
            builder.MoveTo(x1, y2);
            builder.ResetToOrigin();
            builder.OriginX = builder.LastX = builder.OriginY = builder.LastY = double.NaN;
        }

        public static void AddCircle(IPathBuilder<double> builder, double cx, double cy, double radius)
        {
            AddEllipse(builder, cx, cy, radius, radius);
        }

        /// <summary>
        /// Normalizes the corners so either diagonal works, clamps each radius to half its side,
        /// and draws four straight edges joined by quarter-ellipse cubics. When either radius is
        /// 1e-05 or less, it calls LineTo with the raw corners instead. Example: a 10 by 4 box with
        /// rx = 8 and ry = 1 uses rx = 5 and ry = 1.
        /// </summary>
        public static void AddRoundedRectangle(IPathBuilder<double> builder, double x1, double y1, double x2, double y2, double rx, double ry)
        {
            double left = Math.Min(x1, x2);
            double top = Math.Min(y1, y2);
            double width = Math.Abs(x2 - x1);
            double height = Math.Abs(y2 - y1);
            // A radius mapped into a flipped space (y up) comes negative, as the height does.
            rx = Math.Abs(rx);
            ry = Math.Abs(ry);
            if (rx >= width / 2.0)
            {
                rx = width / 2.0;
            }
            if (ry >= height / 2.0)
            {
                ry = height / 2.0;
            }
            if (rx > 1e-05 && ry > 1e-05)
            {
                // The path starts just after the top-left corner's curve and runs clockwise when y
                // grows downward: top edge, top-right corner, right edge, and so on back to the
                // start.
                builder.SetOrigin(left + rx, top);
                builder.MoveTo(left + width - rx, top);
                builder.SetLastPoint(left + width - rx * 0.44799999999999995, top, left + width, top + ry * 0.44799999999999995, left + width, top + ry);
                builder.MoveTo(left + width, top + height - ry);
                builder.SetLastPoint(left + width, top + height - ry * 0.44799999999999995, left + width - rx * 0.44799999999999995, top + height, left + width - rx, top + height);
                builder.MoveTo(left + rx, top + height);
                builder.SetLastPoint(left + rx * 0.44799999999999995, top + height, left, top + height - ry * 0.44799999999999995, left, top + height - ry);
                builder.MoveTo(left, top + ry);
                builder.SetLastPoint(left, top + ry * 0.44799999999999995, left + rx * 0.44799999999999995, top, left + rx, top);
                builder.ResetToOrigin();
                // Like the other closed shapes, this leaves the origin and last point at NaN after
                // closing.
                builder.OriginX = builder.LastX = builder.OriginY = builder.LastY = double.NaN;
                return;
            }
            builder.LineTo(x1, y1, x2, y2);
        }

        /// <summary>
        /// Splits an arc on the unit circle into pieces of at most a quarter turn, builds each as a
        /// cubic, and maps its points through a matrix made from rx, ry, rotation and the centre.
        /// The last piece ends exactly on (endX, endY) unless either is NaN, in which case the
        /// computed point is used.
        /// </summary>
        private static void AddArcSegments(IPathBuilder<double> builder, double cx, double cy, double rx, double ry, double startAngle, double sweepAngle, double endX, double endY, double rotation)
        {
            double x, y;
            Matrix2 matrix = new Matrix2(rx * Math.Cos(rotation), -rx * Math.Sin(rotation), ry * Math.Sin(rotation), ry * Math.Cos(rotation), cx, cy);
            // One segment per started quarter turn; the 0.01 slack keeps an exact quarter from
            // becoming two. Example: a sweepAngle of π gives ceil(2 * 3.1316 / 3.1416) = 2. Any
            // sweep of 0.01 radians or less gives 0 segments, so the loop does not run and nothing
            // is added.
            int segmentCount = (int) Math.Ceiling(2.0 * (Math.Abs(sweepAngle) - 0.01) / 3.141592653589793);
            sweepAngle /= segmentCount;
            for (int segment = 1; segment <= segmentCount; segment++)
            {
                // Each control point for the piece from startAngle to startAngle + sweepAngle is
                // -1/3 of an end point plus 4/3 of the point a quarter (or three quarters) of the
                // way along, divided by cos(sweepAngle / 4).
                double c1x = -0.3333333333333333 * Math.Cos(startAngle) + 1.3333333333333333 * Math.Cos(startAngle + sweepAngle / 4.0) / Math.Cos(sweepAngle / 4.0);
                double c1y = -0.3333333333333333 * Math.Sin(startAngle) + 1.3333333333333333 * Math.Sin(startAngle + sweepAngle / 4.0) / Math.Cos(sweepAngle / 4.0);
                double c2x = -0.3333333333333333 * Math.Cos(startAngle + sweepAngle) + 1.3333333333333333 * Math.Cos(startAngle + 3.0 * sweepAngle / 4.0) / Math.Cos(sweepAngle / 4.0);
                double c2y = -0.3333333333333333 * Math.Sin(startAngle + sweepAngle) + 1.3333333333333333 * Math.Sin(startAngle + 3.0 * sweepAngle / 4.0) / Math.Cos(sweepAngle / 4.0);
                x = Math.Cos(startAngle + sweepAngle);
                y = Math.Sin(startAngle + sweepAngle);
                startAngle += sweepAngle;
                matrix.Transform(ref c1x, ref c1y);
                matrix.Transform(ref c2x, ref c2y);
                matrix.Transform(ref x, ref y);
                if (segment < segmentCount || double.IsNaN(endX) || double.IsNaN(endY))
                {
                    builder.SetLastPoint(c1x, c1y, c2x, c2y, x, y);
                }
                else
                {
                    builder.SetLastPoint(c1x, c1y, c2x, c2y, endX, endY);
                }
            }
        }

        /// <summary>
        /// Draws four cubic quarters starting at (cx, cy + ry) and passing (cx - rx, cy), (cx, cy -
        /// ry) and (cx + rx, cy) before closing. Each control point sits BezierCircleFactor of a
        /// radius from its on-curve end. rx and ry are used as given, with no sign or zero check.
        /// </summary>
        public static void AddEllipse(IPathBuilder<double> builder, double cx, double cy, double rx, double ry)
        {
            double kx = rx * BezierCircleFactor;
            double ky = ry * BezierCircleFactor;
            builder.SetOrigin(cx, cy + ry);
            builder.SetLastPoint(cx - kx, cy + ry, cx - rx, cy + ky, cx - rx, cy);
            builder.SetLastPoint(cx - rx, cy - ky, cx - kx, cy - ry, cx, cy - ry);
            builder.SetLastPoint(cx + kx, cy - ry, cx + rx, cy - ky, cx + rx, cy);
            builder.SetLastPoint(cx + rx, cy + ky, cx + kx, cy + ry, cx, cy + ry);
            builder.ResetToOrigin();
            builder.OriginX = builder.LastX = builder.OriginY = builder.LastY = double.NaN;
        }

        /// <summary>
        /// Raises a quadratic curve to the equivalent cubic. The first control point lies two
        /// thirds of the way from the current point (LastX, LastY) to the quadratic control, and
        /// the second lies two thirds of the way from the end point to it. Example: from (0,0) with
        /// control (3,3) to (6,0), the cubic controls are (2,2) and (4,2).
        /// </summary>
        public static void AddQuadBezier(IPathBuilder<double> builder, double controlX, double controlY, double x, double y)
        {
            double startX = builder.LastX;
            double startY = builder.LastY;
            builder.SetLastPoint(startX + 2.0 * (controlX - startX) / 3.0, startY + 2.0 * (controlY - startY) / 3.0, controlX + (x - controlX) / 3.0, controlY + (y - controlY) / 3.0, x, y);
        }

        /// <summary>
        /// Passes NaN as the end point, so the arc ends where its last computed segment lands. The
        /// sweep is end minus start folded into one turn with C#'s %, which keeps the sign of its
        /// left operand. For angles less than a turn apart, that gives [0, 2π) normally and (-2π,
        /// 0] with counterClockwise. Example: start 0, end π/2 gives π/2, or -3π/2
        /// counter-clockwise. Equal angles give 0 and draw nothing.
        /// </summary>
        public static void AddCircleArc(IPathBuilder<double> builder, double cx, double cy, double radius, double startAngle, double endAngle, bool counterClockwise)
        {
            AddArcSegments(builder, cx, cy, radius, radius, startAngle, counterClockwise ? (endAngle - startAngle - 6.283185307179586) % 6.283185307179586 : (endAngle - startAngle + 6.283185307179586) % 6.283185307179586, double.NaN, double.NaN, 0.0);
        }

        /// <summary>
        /// Uses the same sweep folding as AddCircleArc, with separate radii and no rotation.
        /// </summary>
        public static void AddEllipseArc(IPathBuilder<double> builder, double cx, double cy, double rx, double ry, double startAngle, double endAngle, bool counterClockwise)
        {
            AddArcSegments(builder, cx, cy, rx, ry, startAngle, counterClockwise ? (endAngle - startAngle - 6.283185307179586) % 6.283185307179586 : (endAngle - startAngle + 6.283185307179586) % 6.283185307179586, double.NaN, double.NaN, 0.0);
        }

        /// <summary>
        /// A MemoryStream source writes its whole buffer through MemoryStream.WriteTo, whatever its
        /// Position. Any other source is rewound to the start when seekable and copied in 1024-byte
        /// chunks until Read returns 0; a non-seekable source is copied from where it stands.
        /// target is neither flushed nor closed here.
        /// </summary>
        public static void WriteTo(Stream source, Stream target)
        {
            MemoryStream memory = source as MemoryStream;
            if (memory != null)
            {
                memory.WriteTo(target);
                return;
            }
            byte[] buffer = new byte[1024];
            if (source.CanSeek)
            {
                source.Position = 0L;
            }
            int read;
            while ((read = source.Read(buffer, 0, buffer.Length)) != 0)
            {
                target.Write(buffer, 0, read);
            }
        }

        /// <summary>
        /// File.Create replaces any existing file; the using block closes the file stream even if
        /// copying throws, while source stays open.
        /// </summary>
        public static void WriteTo(Stream source, string fileName)
        {
            using (Stream stream = File.Create(fileName))
            {
                WriteTo(source, stream);
            }
        }

        /// <summary>
        /// Matching is case-insensitive through ToLower; any other text, including "butt", gives
        /// Butt, and a null text throws NullReferenceException.
        /// </summary>
        public static LineCap2 ParseLineCap(string text)
        {
            switch (text.ToLower())
            {
                case "round":
                    return LineCap2.Round;
                case "square":
                    return LineCap2.Square;
            }
            return LineCap2.Butt;
        }

        /// <summary>
        /// Butt, and any other value without a case, gives null.
        /// </summary>
        public static string LineCapToString(LineCap2 cap)
        {
            switch (cap)
            {
                case LineCap2.Round:
                    return "Round";
                case LineCap2.Square:
                    return "Square";
                default:
                    return null;
            }
        }

        /// <summary>
        /// Lower-cases the name when asked and keeps null as null, so a non-null result is text
        /// ParseLineCap accepts.
        /// </summary>
        public static string LineCapToStringOptionalLower(LineCap2 cap, bool lowerCase)
        {
            string name = LineCapToString(cap);
            if (!lowerCase)
            {
                return name;
            }
            if (name != null)
            {
                return name.ToLower();
            }
            return null;
        }

        /// <summary>
        /// Matching is case-insensitive like ParseLineCap; anything else, including "miter", gives
        /// Miter, and null throws.
        /// </summary>
        public static LineJoin2 ParseLineJoin(string text)
        {
            switch (text.ToLower())
            {
                case "bevel":
                    return LineJoin2.Bevel;
                case "round":
                    return LineJoin2.Round;
            }
            return LineJoin2.Miter;
        }

        /// <summary>
        /// Miter, and any other value without a case, gives null.
        /// </summary>
        public static string LineJoinToString(LineJoin2 join)
        {
            switch (join)
            {
                case LineJoin2.Bevel:
                    return "Bevel";
                case LineJoin2.Round:
                    return "Round";
                default:
                    return null;
            }
        }

        /// <summary>
        /// Follows the same pattern as LineCapToStringOptionalLower.
        /// </summary>
        public static string LineJoinToStringOptionalLower(LineJoin2 join, bool lowerCase)
        {
            string name = LineJoinToString(join);
            if (!lowerCase)
            {
                return name;
            }
            if (name != null)
            {
                return name.ToLower();
            }
            return null;
        }

        /// <summary>
        /// Any value other than Normal, Italic or Oblique, including undefined enum values, gives
        /// "Backslant".
        /// </summary>
        public static string FontStyleToString(FontStyle style)
        {
            switch (style)
            {
                case FontStyle.Normal:
                    return "Normal";
                case FontStyle.Italic:
                    return "Italic";
                case FontStyle.Oblique:
                    return "Oblique";
                default:
                    return "Backslant";
            }
        }
    }
}
