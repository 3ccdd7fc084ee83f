/*
 * Marks a property, possibly several times, with a FontEncodingKind and an index, both exposed
 * read-only. The one-argument constructor leaves the index at 0.
 */
using System;

namespace Dalronia.Fonts
{
   [AttributeUsage(AttributeTargets.Property, Inherited = true, AllowMultiple = true)]
    sealed class FontMetadataAttribute : Attribute
    {
        
       public FontMetadataAttribute(FontEncodingKind tab)
        {
            this.tab = tab;
        }

       public FontMetadataAttribute(FontEncodingKind tab, int index)
            : this(tab)
        {
            this.index = index;
        }
        FontEncodingKind tab;
        int index;

        public FontEncodingKind Tab
        {
            get { return tab; }
        }

        public int Index
        {
            get { return index; }
        }
    }
}
