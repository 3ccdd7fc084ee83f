/*
 * Supplies the element and attribute names used when the font cache is saved and loaded. It also
 * holds a two-way mapping between GenericFamily values and their lowercase names, filled once by
 * the static constructor.
 */
using System.Collections.Generic;

namespace Dalronia.Fonts.Cache
{
	/// <summary>
	/// Names used in the fonts cache and names of the generic font families.
	/// </summary>
	internal static class FontNameMap
    {
        #region Constants
        public const string FontsCacheTag = "fonts-cache";
        public const string FontsFolderTag = "fonts-folder";
        public const string LastUpdateAttribute = "last-update";

        public const string Path = "path";
        public const string Font = "font";
        public const string Style = "style";
        public const string Name = "name";
        public const string StretchAttribute = "stretch";
        public const string WeightAttribute = "weight";
        public const string EmbedAttribute = "embed";
        public const string SubsetAttribute = "subset";
        #endregion

        #region Generic font family name

        /// <summary>
        /// Register fills both dictionaries together, so they hold the same five pairs in opposite
        /// directions.
        /// </summary>
        private static readonly Dictionary<GenericFamily, string> genericToName =
            new Dictionary<GenericFamily, string>();
        private static readonly Dictionary<string, GenericFamily> nameToGeneric =
            new Dictionary<string, GenericFamily>();

        static FontNameMap()
        {
            Register(GenericFamily.Cursive, "cursive");
            Register(GenericFamily.Fantasy, "fantasy");
            Register(GenericFamily.Monospace, "monospace");
            Register(GenericFamily.SansSerif, "sansserif");
            Register(GenericFamily.Serif, "serif");
        }

        /// <summary>
        /// Dictionary.Add throws on a repeated family or name, so each one can be registered only
        /// once.
        /// </summary>
        private static void Register(GenericFamily generic, string name)
        {
            genericToName.Add(generic, name);
            nameToGeneric.Add(name, generic);
        }

        /// <summary>
        /// Returns null for a family that was not registered, such as GenericFamily.None.
        /// </summary>
        public static string GetGenericName(GenericFamily generic)
        {
            string attribute;

            if (genericToName.TryGetValue(generic, out attribute))
            {
                return attribute;
            }
            return null;
        }

        /// <summary>
        /// The lookup is case-sensitive: "Serif" gives GenericFamily.None while "serif" gives
        /// Serif. A null name makes TryGetValue throw.
        /// </summary>
        public static GenericFamily GetGenericFamily(string name)
        {
            GenericFamily generic;

            if (nameToGeneric.TryGetValue(name, out generic))
            {
                return generic;
            }
            return GenericFamily.None;
        }
        #endregion
    }
}
