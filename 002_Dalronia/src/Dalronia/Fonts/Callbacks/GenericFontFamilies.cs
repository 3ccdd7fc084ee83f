/*
 * Maps generic font family kinds to their names and back through two dictionaries that the static
 * constructor fills once, and it also defines string name constants. A lookup in either direction
 * returns a sentinel, not an exception, when the key was never registered.
 */
using System.Collections.Generic;
namespace Dalronia.Fonts.Callbacks
{
    internal static class GenericFontFamilies
    {
        public const string FontsCache = "fonts-cache";
        public const string FontsFolder = "fonts-folder";
        public const string LastUpdate = "last-update";
        public const string Path = "path";

        public const string Font = "font";
        public const string Style = "style";
        public const string Name = "name";
        public const string Stretch = "stretch";
        public const string Weight = "weight";
        public const string Embed = "embed";
        public const string Subset = "subset";
        private static readonly Dictionary<GenericFamilyKind, string> familyNames;
        private static readonly Dictionary<string, GenericFamilyKind> families;
        static GenericFontFamilies()
        {
            familyNames = new Dictionary<GenericFamilyKind, string>();
            families = new Dictionary<string, GenericFamilyKind>();
            Register(GenericFamilyKind.Roman, "cursive");
            Register(GenericFamilyKind.Fantasy, "fantasy");
            Register(GenericFamilyKind.Monospace, "monospace");
            Register(GenericFamilyKind.SansSerif, "sansserif");
            Register(GenericFamilyKind.Serif, "serif");
        }
        /// <summary>
        /// Adds the pair to both dictionaries so they stay mirror images. Dictionary.Add throws on
        /// a repeated kind or name, so each can be registered only once.
        /// </summary>
        private static void Register(GenericFamilyKind family, string name)
        {
            familyNames.Add(family, name);
            families.Add(name, family);
        }

        /// <summary>
        /// Returns null for a kind that was never registered, such as None.
        /// </summary>
        public static string GetFamilyName(GenericFamilyKind family)
        {
            string name;
            if (familyNames.TryGetValue(family, out name))
                return name;
            return null;
        }

        /// <summary>
        /// Uses the default case-sensitive string comparer, so "SansSerif" or "sans-serif" yields
        /// None. Only the exact registered spellings match.
        /// </summary>
        public static GenericFamilyKind GetGenericFamily(string name)
        {
            GenericFamilyKind family;
            if (families.TryGetValue(name, out family))
                return family;
            return GenericFamilyKind.None;
        }
    }
}
