using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using Dalronia.Core;
using Dalronia.Drawing;
using Dalronia.Drawing.Document;
using Dalronia.Drawing.Document.Faces;
using Dalronia.Drawing.Document.Rendering;
using Dalronia.Publisher;
using Xunit;

namespace Dalronia.Tests
{
    // Engine v1's outputs with the settings a user gives in a settings file (APConfig.Create(path)).
    public partial class JobTests
    {
        // The fonts of a folder: the standard PDF fonts have no outlines to embed or draw.
        private const string DejaVuFolder = "<section name='font'><section name='fonts'><font-folder name='/usr/share/fonts/truetype/dejavu'/></section></section>";

        private static Xml2PDF.Xml2PdfOptions SettingsFile(string sections)
        {
            string path = Path.Combine(Path.GetTempPath(), "p6j-" + Guid.NewGuid().ToString("N") + "-settings.xml");
            File.WriteAllText(path, "<config>" + sections + "</config>");
            Xml2PDF.Xml2PdfOptions settings = APConfig.Create(path).GetSettings();
            File.Delete(path);
            return settings;
        }

        // APEngine.Append of an FO file into the destination's writer.
        private static DocumentContext Place(DocumentContext document, string fo)
        {
            ActionDispatcher.Invoke("b");
            string path = Path.Combine(Path.GetTempPath(), "p6j-" + Guid.NewGuid().ToString("N") + "-page.fo");
            File.WriteAllText(path, fo);
            document.Place(Source.Create(path), new PageWriter(document, new Rectangle2(0, 0, 600, 800)));
            File.Delete(path);
            return document;
        }

        // PDF/A-1b with an RGB output profile: the XMP packet's dates are ISO 8601.
        [Fact]
        public void PdfAMetadataDatesAreIso8601()
        {
            // An RGB profile's header, its one tag (desc) and the description.
            byte[] icc = new byte[164];
            icc[3] = 164;
            icc[8] = 2;
            Encoding.ASCII.GetBytes("mntrRGB XYZ ").CopyTo(icc, 12);
            new byte[] { 7, 234, 0, 1, 0, 1 }.CopyTo(icc, 24);
            Encoding.ASCII.GetBytes("acsp").CopyTo(icc, 36);
            icc[131] = 1;
            Encoding.ASCII.GetBytes("desc").CopyTo(icc, 132);
            icc[139] = 148;
            icc[143] = 16;
            Encoding.ASCII.GetBytes("desc").CopyTo(icc, 148);
            icc[159] = 4;
            Encoding.ASCII.GetBytes("RGB").CopyTo(icc, 160);
            string profile = Path.Combine(Path.GetTempPath(), "p6j-" + Guid.NewGuid().ToString("N") + ".icc");
            File.WriteAllBytes(profile, icc);
            DocumentContext document = Place(new Dalronia.Drawing.Document.PDF.PdfDocumentWriter(new ProgressTracker(), SettingsFile(DejaVuFolder
                + "<section name='pdf-output'><property-group name='conformance'><property name='level' value='PDF/A-1b'/><property name='output-profile' value='"
                + profile + "'/></property-group></section>"), new DocumentMerger()), Fo("<fo:block>Title</fo:block>"));
            MemoryStream file = new MemoryStream();
            document.Save(file, "", null, false);
            File.Delete(profile);

            Assert.Matches(@"(<xmp:(Create|Modify|Metadata)Date>\d{4}-\d\d-\d\dT\d\d:\d\d:\d\d[+-]\d\d:\d\d</xmp:\2Date>\s*){3}", Encoding.ASCII.GetString(file.ToArray()));
        }

        // SaveGDIPage draws each run fitted to its width along the line only, from the baseline the
        // layout gives it: "TIL" and "T" (L and T kern) are runs of their own, and all four letters
        // stand at one height on one baseline, inside their line, above the block that follows it.
        [Fact]
        public void GdiTextRunsKeepTheFontSizeAndBaseline()
        {
            DocumentContext document = Place(new TiffDocument(new FontProvider(null, new ProgressTracker(), SettingsFile(DejaVuFolder)), new DocumentMerger()),
                Fo("<fo:block font-size='14pt'>TILT</fo:block>" + Box("red", "20pt")));
            APDestination destination = (APDestination)System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(APDestination));
            destination.outputFormat = APDestinationFormat.GDIPlus;
            destination.document = document;
            Security.Load(null);
            List<Tuple<int, int>> letters = new List<Tuple<int, int>>();
            int top = int.MaxValue, bottom = -1, block = 0;
            using (Bitmap bitmap = new Bitmap(600, 800))
            using (Graphics graphics = Graphics.FromImage(bitmap))
            {
                graphics.Clear(Color.White);
                Assert.Throws<Exception>(() => destination.SaveGDIPage(0, graphics, new RectangleF(0, 0, 600, 800)));
                foreach (ContentRecorder level in document.Pages[0].LevelValues)
                    level.Render(graphics, (AffineMatrix)graphics.Transform.Clone(), new VisibilityOptions());
                graphics.Flush();

                while (bitmap.GetPixel(250, block).G != 0)
                    block++;
                // The top and bottom black rows of each group of inked columns.
                for (int x = 0; x < 300; x++)
                {
                    bool ink = false;
                    for (int y = 0; y < 200; y++)
                        if (bitmap.GetPixel(x, y).R < 128)
                        {
                            top = Math.Min(top, y);
                            bottom = Math.Max(bottom, y);
                            ink = true;
                        }
                    if (!ink && bottom >= 0)
                    {
                        letters.Add(Tuple.Create(top, bottom));
                        top = int.MaxValue;
                        bottom = -1;
                    }
                }
            }
            Assert.Equal(4, letters.Count);
            Assert.Single(letters.Distinct());
            Assert.True(letters[0].Item2 < block);
        }

        // A bold run in a font with no bold face (Times New Roman falls to Times-Roman) is stroked
        // with the bold thickness, 0.02 of the font size, times the weight ratio (700 / 400) and 8/7.
        [Fact]
        public void SyntheticBoldIsStrokedAtTheBoldThickness()
        {
            string page = SaveAsPdf(Place("d", "PDF", "<?xml version='1.0'?><w:wordDocument xmlns:w='http://schemas.microsoft.com/office/word/2003/wordml'><w:body><w:p>"
                + "<w:r><w:rPr><w:rFonts w:ascii='Times New Roman'/><w:b/><w:sz w:val='24'/></w:rPr><w:t>Bold</w:t></w:r></w:p></w:body></w:wordDocument>", "bold.xml"));
            Assert.Matches(@"\n0\.4[78]\d* w\n2 Tr\n(.*\n)*\(Bold\)Tj", page);
        }
    }
}
