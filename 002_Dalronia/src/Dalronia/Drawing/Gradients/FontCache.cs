/*
 * Hands text rendering a GDI+ font for the current run's font and first size, building each sized
 * font at most once per cache. GetFont keys sized fonts by font and size, works out the Regular,
 * Italic and Bold flags, and asks the private indexer for the family. The indexer loads font data
 * into one shared PrivateFontCollection from a file path, from a copied stream, or after
 * conversion by FontConverter. It then picks the loaded family whose name matches the font's
 * family name. Unmanaged blocks handed to the collection are kept in a list so they stay alive as
 * long as the families that read them.
 */
using FontConverter = Dalronia.Fonts.FontConverter;
using FontFamily = System.Drawing.FontFamily;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Text;
using System.IO;
using System.Runtime.InteropServices;
using Dalronia.Drawing.Text;
using Dalronia.Fonts;
namespace Dalronia.Drawing.Gradients
{
    /// <summary>
    /// Turns embedded font data into GDI+ families and sized fonts, and caches both. Dispose
    /// releases the fonts, then the families, then the collection, then the font memory.
    /// </summary>
    internal class FontCache
       : IDisposable
    {
        /// <summary>
        /// One collection receives every loaded font, so the family scan in the indexer also sees
        /// families added by earlier lookups.
        /// </summary>
        private readonly PrivateFontCollection fontCache = new PrivateFontCollection();
        /// <summary>
        /// Blocks passed to AddMemoryFont, which GDI+ reads for as long as the collection lives;
        /// they are freed only at the end of Dispose, after the collection itself.
        /// </summary>
        private readonly List<IntPtr> fontMemory = new List<IntPtr>();
        /// <summary>
        /// Families keyed by the non-derived font they were loaded from; derived fonts share their
        /// parent's entry.
        /// </summary>
        private readonly Dictionary<Dalronia.Fonts.Font,
            FontFamily> families = new Dictionary<Dalronia.Fonts.Font,
                FontFamily>();

        /// <summary>
        /// Key for sized fonts; with no Equals override, dictionary lookups use the struct's
        /// field-by-field equality, so two keys match when they hold the same font and the same
        /// size.
        /// </summary>
        private struct FontCacheKey
        {
            private readonly Dalronia.Fonts.Font font;
            private readonly double size;

            public FontCacheKey(
                Dalronia.Fonts.Font font,
                double size)
            {
                this.font = font;
                this.size = size;
            }

            public override int GetHashCode()
            {
                // Keys with equal fields give equal hashes, as the dictionary needs for lookups to
                // hit.
                return base.GetHashCode() ^ font.GetHashCode() ^ size.GetHashCode();
            }
        }

        private readonly Dictionary<FontCache.FontCacheKey,
            System.Drawing.Font> fonts = new Dictionary<FontCache.FontCacheKey,
                System.Drawing.Font>();

        /// <summary>
        /// Returns the GDI+ family for a font, loading the font's data into the collection on first
        /// request.
        /// </summary>
        private FontFamily this[Dalronia.Fonts.Font font]
        {
            get {
               // A derived font is swapped for its parent, so variants of one font load its data
               // only once.
               if (font.Kind2 == FontTableTag.Derived)
               {
                   font = (font as DerivedFont).Parent;
               }
                if (!families.ContainsKey(font))
                {
                    switch (font.Kind2)
                    {
                        case FontTableTag.TrueType:
                            {
                                // A font with a file path is loaded straight from disk; otherwise
                                // its stream is read in 2048-byte chunks into a growing buffer.
                                if (!string.IsNullOrEmpty(font.Source2.Path))
                                {
                                    fontCache.AddFontFile(font.Source2.Path);
                                }
                                else
                                {
                                    Stream source = font.Source2.OpenRead();
                                    MemoryStream buffer = new MemoryStream();
                                    byte[] chunk = new byte[2048];
                                    int read;
                                    while ((read = source.Read(chunk, 0, chunk.Length)) != 0)
                                    { buffer.Write(chunk, 0, read); }
                                    // GetBuffer can return an array longer than the data, so only
                                    // Length bytes are copied into the unmanaged block.
                                    read = (int)buffer.Length;
                                    System.IntPtr memory = System.Runtime.InteropServices.Marshal.AllocHGlobal(read);
                                    System.Runtime.InteropServices.Marshal.Copy(buffer.GetBuffer(), 0, memory, read);
                                    fontCache.AddMemoryFont(memory, read);
                                    // The block is kept until Dispose because the collection goes
                                    // on reading it.
                                    this.fontMemory.Add(memory);
                                    // The stream is closed only when the source owns it; otherwise
                                    // it is left open for its owner.
                                    if (font.Source2.OwnsStream)
                                    {
                                        source.Close();
                                    }
                                }
                                break;
                            }
                        default:
                            {
                                // Any other font kind is first converted by FontConverter and
                                // saved into memory, then loaded the same way as a streamed
                                // TrueType font.
                                System.IO.MemoryStream converted = new System.IO.MemoryStream();
                                FontConverter.Convert(font).Save(converted, null);
                                int length = (int)converted.Length;
                                System.IntPtr convertedMemory = System.Runtime.InteropServices.Marshal.AllocHGlobal(length);
                                System.Runtime.InteropServices.Marshal.Copy(converted.GetBuffer(), 0, convertedMemory, length);
                                fontCache.AddMemoryFont(convertedMemory, length);
                                this.fontMemory.Add(convertedMemory);
                                break;
                            }
                    }
                    // Names are compared in upper case, so "abc" matches "ABC"; the first match is
                    // stored and returned, and if none matches, the dictionary lookup below throws
                    // KeyNotFoundException.
                    foreach (var family in fontCache.Families)
                    {
                        if (family.Name.ToUpper().Equals(font.FontFamily.ToUpper()))
                        {
                            return this.families[font] = family;
                        }
                    }
                }
                return this.families[font];
            }
        }

        /// <summary>
        /// Returns the cached font for the run's current font at Sizes[0], creating it in points on
        /// a miss; weight 700 with the italic flag gives Italic | Bold, weight 400 without it gives
        /// Regular.
        /// </summary>
        public System.Drawing.Font GetFont(TextRunRenderer.RunState runState)
        {
            System.Drawing.Font font;
            if (!this.fonts.TryGetValue(new FontCacheKey(runState.CurrentFont, runState.Sizes[0]), out font))
            {
                System.Drawing.FontStyle style = System.Drawing.FontStyle.Regular;
                if ((runState.CurrentFont.Style & Dalronia.Fonts.FontStyle.Italic) != 0)
                {
                    style = System.Drawing.FontStyle.Italic;
                }
                if (runState.CurrentFont.Weight >= 700)
                {
                    style |= System.Drawing.FontStyle.Bold;
                }
                // The indexer may load font data here on the first use of this font.
                FontFamily family = this[runState.CurrentFont];
                font = new System.Drawing.Font(family, (float)runState.Sizes[0], style, GraphicsUnit.Point);
                this.fonts.Add(new FontCacheKey(runState.CurrentFont, runState.Sizes[0]), font);
            }
            return font;
        }

        /// <summary>
        /// Counts sized fonts, not loaded families.
        /// </summary>
        public int Count
        {
            get {
                return this.fonts.Count;
            }
        }

        /// <summary>
        /// Sized fonts go first because they are built on the families, and the collection goes
        /// before the memory because it reads those blocks.
        /// </summary>
        public void Dispose()
        {
            foreach (var font in this.fonts.Values)
            { font.Dispose(); }
            foreach (var family in this.families.Values)
            { family.Dispose(); }
            this.fontCache.Dispose();
            foreach (var memory in this.fontMemory)
            { System.Runtime.InteropServices.Marshal.FreeHGlobal(memory); }
            // Clearing the list keeps a repeated Dispose from freeing the same blocks again.
            this.fontMemory.Clear();
        }
    }
}
