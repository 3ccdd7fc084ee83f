/*
 * Maps the library's font objects to GDI+ fonts. Each font is loaded once into a private font
 * collection, its family is found by name, and Font objects are cached per font and size. Font
 * data without a file path is copied into unmanaged memory that the collection reads from, and
 * that memory is freed in Dispose after the collection is released.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Text;
using System.IO;
using System.Runtime.InteropServices;
using Dalronia.Fonts;
using Font = System.Drawing.Font;
using FontFamily = System.Drawing.FontFamily;
using FontStyle = Dalronia.Fonts.FontStyle;

namespace Dalronia.Drawing.Fonts
{
    internal class FontCache : IDisposable
    {
        readonly PrivateFontCollection fontCollection = new PrivateFontCollection();
        private readonly List<IntPtr> fontMemory = new List<IntPtr>();
        private readonly Dictionary<Dalronia.Fonts.Font, FontFamily> families = new Dictionary<Dalronia.Fonts.Font, FontFamily>();

        private FontFamily this[Dalronia.Fonts.Font font]
        {
            get {
                // A slanted font shares its parent's family, so the family is resolved and cached
                // under the parent.
                if (font.Kind == FontKind.Slanted)
                    font = ((SlantedFont)font).Parent;
                if (!families.ContainsKey(font)) {
                    switch (font.Kind) {
                        case FontKind.Outline:
                        // Outline fonts load from their file when a path exists. Otherwise the
                        // stream is read in 2048-byte chunks into a buffer.
                        if (!string.IsNullOrEmpty(font.Source.Path))
                            fontCollection.AddFontFile(font.Source.Path);
                        else {
                            Stream stream = font.Source.OpenRead();
                            var buffer = new MemoryStream();
                            var chunk = new byte[2048];
                            int read;
                            while ((read = stream.Read(chunk, 0, chunk.Length)) != 0)
                                buffer.Write(chunk, 0, read);
                            int length = (int)buffer.Length;
                            IntPtr memory = Marshal.AllocHGlobal(length);
                            // GetBuffer may be longer than the data, so only the first length
                            // bytes are copied.
                            Marshal.Copy(buffer.GetBuffer(), 0, memory, length);
                            fontCollection.AddMemoryFont(memory, length);
                            // The memory is kept until Dispose, since the collection still uses it.
                            fontMemory.Add(memory);
                            if (font.Source.CloseAfterRead)
                                stream.Close();
                        }
                        break;
                        // Any other kind of font is first converted and saved into memory, then
                        // added in the same way.
                        default:
                        var converted = new MemoryStream();
                        Dalronia.Fonts.FontConverter.Convert(font).Save(converted, null);
                        int convertedLength = (int)converted.Length;
                        IntPtr convertedMemory = Marshal.AllocHGlobal(convertedLength);
                        Marshal.Copy(converted.GetBuffer(), 0, convertedMemory, convertedLength);
                        fontCollection.AddMemoryFont(convertedMemory, convertedLength);
                        fontMemory.Add(convertedMemory);
                        break;
                    }

                    // Caches the first family in the whole collection whose name matches the
                    // font's family name, ignoring case. With no match, the lookup below throws
                    // KeyNotFoundException.
                    foreach (FontFamily family in fontCollection.Families)
                        if (family.Name.ToUpper().Equals(font.FontFamily.ToUpper())) {
                            return (families[font] = family);
                        }
                }
                return families[font];
            }
        }

        private readonly Dictionary<FontKey, Font> fonts = new Dictionary<FontKey, Font>();

        /// <summary>
        /// Cache key made of a font and one size; equality comes from the default struct comparison
        /// of both fields.
        /// </summary>
        private struct FontKey
        {
            private readonly Dalronia.Fonts.Font font;
            private readonly double size;

            public FontKey(Dalronia.Fonts.Font font, double size)
            {
                this.font = font;
                this.size = size;
            }

            public override int GetHashCode()
            {
                return base.GetHashCode() ^ font.GetHashCode() ^ size.GetHashCode();
            }
        }

        public Font GetFont(Text.TextRenderer2.TextDrawStyle style)
        {
            Font font;
            // Only the first entry of Size is used, both for the key and for the point size.
            if (!fonts.TryGetValue(new FontKey(style.Font, style.Size[0]), out font)) {
                // Italic in the style selects Italic, and a weight of 600 or more adds Bold. For
                // example, weight 700 italic gives Italic | Bold.
                System.Drawing.FontStyle fontStyle = System.Drawing.FontStyle.Regular;
                if ((style.Font.Style & FontStyle.Italic) != 0)
                    fontStyle = System.Drawing.FontStyle.Italic;
                // Bold is combined with italic, so a bold italic font keeps both styles.
                if (style.Font.Weight >= 600)
                    fontStyle |= System.Drawing.FontStyle.Bold;
                // The family lookup sits outside the try, so its exceptions reach the caller.
                FontFamily family = this[style.Font];

                {
                    // If building the font throws, a regular Arial font of the same size is used
                    // instead and cached under the same key.
                    try {
                        font = new Font(family, (float)style.Size[0], fontStyle, GraphicsUnit.Point);
                    } catch (Exception) {
                        font = new Font(new FontFamily("Arial"), (float)style.Size[0], GraphicsUnit.Point);
                    }

                    fonts.Add(new FontKey(style.Font, style.Size[0]), font);
                }
            }

            return font;
        }

        public int Count
        {
            get { return fonts.Count; }
        }

        /// <summary>
        /// Cached fonts are disposed before the families they were built from. The buffer list is
        /// cleared, so a repeated call frees no buffer twice.
        /// </summary>
        public void Dispose()
        {
            foreach (Font font in fonts.Values)
                font.Dispose();
            foreach (FontFamily value in families.Values)
                value.Dispose();
            fontCollection.Dispose();
            foreach (IntPtr memory in fontMemory)
                Marshal.FreeHGlobal(memory);
            fontMemory.Clear();
        }
    }
}
