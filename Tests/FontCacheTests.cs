/*
 * Builds a font cache over a private folder holding three DejaVu faces and resolves requests
 * through a FontResolver. The tests check that a family name finds its face, and that the
 * requested weight chooses between the regular and bold faces of one family. xUnit creates a new
 * instance for each test, so every test gets its own folder, made and filled in the constructor
 * and deleted in Dispose.
 */
using System;
using System.IO;
using Dalronia.Fonts;
using Dalronia.Fonts.Cache;
using Dalronia.IO;
using Dalronia.Publisher.Configuration;
using Xunit;

namespace Dalronia.Tests
{
    using FontResolver = Dalronia.Fonts.Cache.FontResolver;

    // The older text layout's font cache: a folder of font files is scanned into faces, indexed by
    // the words of their names, and a request (families, weight, style) is scored against them.
    public class FontCacheTests : IDisposable
    {
        private const string DejaVu = "/usr/share/fonts/truetype/dejavu/";
        /// <summary>
        /// A fresh GUID per instance keeps tests that run at the same time from sharing or deleting
        /// each other's folder.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "fontcache-" + Guid.NewGuid().ToString("N"));
        private readonly FontResolver resolver;

        public FontCacheTests()
        {
            Directory.CreateDirectory(folder);
            foreach (string name in new[] { "DejaVuSerif.ttf", "DejaVuSerif-Bold.ttf", "DejaVuSansMono.ttf" })
            {
                File.Copy(DejaVu + name, Path.Combine(folder, name));
            }
            FontCache cache = new FontCache();
            cache.AddFolder(FontFolder.Create(folder, new ResourceResolver(false), cache));
            resolver = new FontResolver(new PublisherFontSettings(), cache);
            resolver.filter = FontResolver.AcceptAllFonts;
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        private Font Find(string family, int weight)
        {
            // Every lookup asks for the normal style, with only the weight varying; the rank that
            // FindFont reports is ignored.
            FontDescriptor request = new FontDescriptor(new FontStack(family), weight, FontStyle.Normal, 100,
                FontSmoothing.Normal, FontFamilyKind.Normal, false);
            double rank;
            return resolver.FindFont(request, 'A', out rank);
        }

        [Fact]
        public void FolderFaceIsFoundByItsFamilyName()
        {
            Font font = Find("DejaVu Sans Mono", 400);
            Assert.NotNull(font);
            Assert.Equal("DejaVu Sans Mono", font.FontFamily);
        }

        [Fact]
        public void WeightPicksTheFaceOfTheFamily()
        {
            Assert.Equal(700, Find("DejaVu Serif", 700).Weight);
            Assert.Equal(400, Find("DejaVu Serif", 400).Weight);
        }
    }
}
