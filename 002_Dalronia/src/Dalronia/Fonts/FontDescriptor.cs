/*
 * Describes a requested font by its family list, weight, style, size, smoothing, kind and the
 * `italic` flag (exposed as IsSymbolic). Equality and hashing use exactly these seven fields, so
 * descriptors work as dictionary and set keys. The font caches hang off each instance and play no
 * part in equality. The nested builder is a mutable descriptor: callers set fields and then call
 * Create, which interns the result in a shared set, so equal requests return the same instance
 * with a raised count.
 */
using System;
using System.Collections.Generic;
using Dalronia.Collections;

namespace Dalronia.Fonts {
    using FontFamilyList = Dalronia.Fonts.FontStack;

    internal class FontDescriptor: IFontDescriptor, ICloneable<FontDescriptor>, ICloneable, IEquatable<FontDescriptor> {

        #region Counstructors

        private FontFamilyList families;
        private FontStyle style;
        private FontSmoothing synthesis;
        private FontFamilyKind type;
        private bool italic;
        /// <summary>
        /// Defaults of weight 400 and size 100 apply only to the single-family constructor. The
        /// other constructors set every field.
        /// </summary>
        private int weight = 400;
        private double size = 100;

        internal Dalronia.Collections.BoundsMap<Font> cachedFonts = new BoundsMap<Font>();
        /// <summary>
        /// For each `start` key, fonts are kept sorted by character spacing from largest to
        /// smallest.
        /// </summary>
        internal Dictionary<int, SortedList<double, Font>> sizedFonts = new Dictionary<int, SortedList<double,Font>>();

        /// <summary>
        /// Copies the seven descriptor fields but shares the same family list object and starts
        /// with empty caches.
        /// </summary>
        private FontDescriptor(FontDescriptor source) {
            Set(source);
        }

        public FontDescriptor(string family) {
            families = new FontFamilyList(family);
        }

        public FontDescriptor(FontFamilyList families, int weight, FontStyle style, double size, FontSmoothing synthesis, FontFamilyKind type, bool italic) {
            this.families = families;
            this.weight = weight;
            this.style = style;
            this.size = size;
            this.synthesis = synthesis;
            this.type = type;
            this.italic = italic;
        }

        private void Set(FontDescriptor source) {
            families = source.families;
            weight = source.weight;
            style = source.style;
            size = source.size;
            synthesis = source.synthesis;
            type = source.type;
            italic = source.italic;
        }

        #endregion

        /// <summary>
        /// Creates the per-start list on first use. If a font is already cached for the same
        /// spacing, the first one is kept and the new one is ignored.
        /// </summary>
        internal void CacheFont(int start, Font font, double charSpacing) {
            if (!sizedFonts.ContainsKey(start)) sizedFonts[start] = new SortedList<double, Font>(new DescendingDoubleComparer());
            if (!sizedFonts[start].ContainsKey(charSpacing)) sizedFonts[start].Add(charSpacing, font);
        }

        /// <summary> Имя шрифта </summary>
        public string FontName {
            // Returns an empty string for an empty family list. Otherwise it uses the first
            // family, giving the generic kind's name for a generic family.
            get { return families.Count > 0 ? (families[0].IsGeneric ? families[0].Generic.ToString() : families[0].FamilyName) : ""; }
        }

        /// <summary> Список имён шрифтов </summary>
        public FontFamilyList Families {
            get { return families; }
        }

        public bool IsSymbolic { get { return italic; } }

        /// <summary> Насыщенность шрифта </summary>
        public int Weight { get { return weight; } }

        /// <summary> Стиль шрифта </summary>
        public FontStyle Style { get { return style; } }

        /// <summary> Размер шрифта </summary>
        public double Size { get { return size; } }

        public FontSmoothing Smoothing { get { return synthesis; } }

        public FontFamilyKind Hinting { get { return type; } }

        public bool Equals(FontDescriptor other) {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            return Equals(other.families, families) && 
                other.weight == weight && 
                other.style == style && 
                other.size == size && 
                other.synthesis == synthesis && 
                other.type == type && 
                other.italic == italic;
        }

        public override bool Equals(object other) {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            return Equals(other as FontDescriptor);
        }

        public override int GetHashCode() {
            unchecked {
                // Multiplying by 397 and XOR-ing folds in each field that Equals compares, so
                // equal descriptors get equal hashes.
                int result = Utils.GetHashCode(families);
                result = (result * 397) ^ weight;
                result = (result * 397) ^ (int)style;
                result = (result * 397) ^ size.GetHashCode();
                result = (result * 397) ^ (int)synthesis;
                result = (result * 397) ^ (int)type;
                result = (result * 397) ^ (italic ? 1 : 0);
                return result;
            }
        }

        public FontDescriptor Clone() {
            return new FontDescriptor(this);
        }

        object ICloneable.Clone() {
            return Clone();
        }

        #region Nested

        /// <summary>
        /// The inherited fields are changed in place. Because equality and hashing read the same
        /// fields, the builder can be looked up in the set directly against stored descriptors.
        /// </summary>
        public class FontDescriptorBuilder: FontDescriptor {
            private Set<FontDescriptor> set;

            public FontDescriptorBuilder(Set<FontDescriptor> set, FontFamilyList.Builder families)
                : base(families, 400, FontStyle.Normal, 100, FontSmoothing.Normal, FontFamilyKind.Normal, false) {
                this.set = set;
            }

            /// <summary>
            /// Restores the defaults passed to the constructor and resets the family builder in
            /// place.
            /// </summary>
            public void Reset() {
                Families.Reset();
                weight = 400;
                style = FontStyle.Normal;
                size = 100;
                synthesis = FontSmoothing.Normal;
                type = FontFamilyKind.Normal;
                italic = false;
            }

            /// <summary>
            /// Casting assumes the family list is a FontStack builder, as the constructor gives it.
            /// Assigning a plain list through the setter would make the getter throw.
            /// </summary>
            public FontFamilyList.Builder Families { get { return (FontFamilyList.Builder)families; } set { families = value; } }
            public int Weight { get { return weight; } set { weight = value; } }
            public bool IsSymbolic { get { return italic; } set { italic = value; } }
            public FontStyle Style { get { return style; } set { style = value; } }
            public double Size { get { return size; } set { size = value; } }
            public FontSmoothing Smoothing { get { return synthesis; } set { synthesis = value; } }
            public FontFamilyKind Type { get { return type; } set { type = value; } }

            /// <summary>
            /// The lookup hashes the builder's current values. On a hit, it returns the stored
            /// instance and increments its count; on a miss, it freezes the families and adds a new
            /// descriptor with count 1. Without a set, each call builds a fresh descriptor.
            /// </summary>
            public FontDescriptor Create() {
                FontDescriptor result;
                if (set != null) {
                    int hash = set.GetHashCode(this);
                    int index = set.FindEntry(this, hash);
                    if (index == -1) {
                        result = new FontDescriptor(Families.Create(), weight, style, size, synthesis, type, italic);
                        set.AddEntry(hash, result, 1);
                    } else {
                        result = set.Entries[index].Key;
                        set.Entries[index].value++;
                    }
                } else {
                    result = new FontDescriptor(Families.Create(), weight, style, size, synthesis, type, italic);
                }
                return result;
            }

            /// <summary>
            /// Families are copied into the existing family builder instead of sharing the source's
            /// list.
            /// </summary>
            public void Set(FontDescriptor source) {
                Families.Set(source.families);
                weight = source.weight;
                style = source.style;
                size = source.size;
                synthesis = source.synthesis;
                type = source.type;
                italic = source.italic;
            }
        }
        #endregion
    }


}
