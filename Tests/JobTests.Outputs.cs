/*
 * Exercises three output paths on documents placed from XSL-FO strings: a PostScript file split
 * into its prolog and its pages, a page drawn onto a GDI+ bitmap, and a background document laid
 * under a page of a saved PDF. Private members are reached through reflection. Each test checks
 * what the output contains rather than comparing whole files.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using Dalronia.Core;
using Dalronia.Drawing;
using Dalronia.Drawing.Document;
using Dalronia.Drawing.Document.Faces;
using Dalronia.Drawing.Document.PostScript;
using Dalronia.Drawing.Document.Rendering;
using Dalronia.Pdf;
using Dalronia.Publisher;
using Xunit;

namespace Dalronia.Tests
{
    // The outputs of the public API past the licence check: PostScript, GDI+ pages, backgrounds.
    public partial class JobTests
    {
        /// <summary>
        /// Wraps a flow in a single 300 by 400 point page master whose body has 36 point margins on
        /// every side, so content starts at 36,36.
        /// </summary>
        private static string Fo(string flow)
        {
            return "<fo:root xmlns:fo='http://www.w3.org/1999/XSL/Format'><fo:layout-master-set><fo:simple-page-master master-name='A'"
                + " page-width='300pt' page-height='400pt'><fo:region-body margin='36pt'/></fo:simple-page-master></fo:layout-master-set>"
                + "<fo:page-sequence master-reference='A'><fo:flow flow-name='xsl-region-body'>" + flow + "</fo:flow></fo:page-sequence></fo:root>";
        }

        private static string Box(string color, string height)
        {
            return "<fo:block-container width='144pt' height='" + height + "' background-color='" + color + "'><fo:block/></fo:block-container>";
        }

        /// <summary>
        /// A heading, a green box of 144 by 36 points, then a block forced onto a new page, which
        /// gives two pages.
        /// </summary>
        private static readonly string Report = Fo("<fo:block font-size='14pt'>Quarterly report</fo:block>" + Box("green", "36pt")
            + "<fo:block break-before='page'>Second page</fo:block>");

        // PostScriptDocument.Save past its licence check: the resource writer writes the header and
        // the embedded prolog, then each page; every procedure the pages call is defined in the
        // prolog's dictionary.
        [Fact]
        public void PostScriptPrologDefinesEveryProcedureThePagesCall()
        {
            DocumentContext document = Place("b", "PS", Report, "report.fo");
            document.FlushDeferred(true);
            MemoryStream file = new MemoryStream();
            ((PostScriptResourceWriter)typeof(PostScriptDocument).GetField("resources", BindingFlags.NonPublic | BindingFlags.Instance)
                .GetValue(document)).Save(file, document.Pages.Count);
            string prolog = Encoding.ASCII.GetString(file.ToArray());
            foreach (PostScriptDocument2 page in document.Pages)
                page.WriteDocument(file, false);
            // The stream still holds the prolog at its start, so cutting off the prolog's length
            // leaves only what the pages wrote.
            string pages = Encoding.ASCII.GetString(file.ToArray()).Substring(prolog.Length);

            Assert.StartsWith("%!PS-Adobe-3.0\n%%Pages: 2\n", prolog);
            Assert.Contains(" dict begin\n", prolog);
            Assert.EndsWith("%%EndProlog\n", prolog);
            // The green box as a closed path: x runs from the 36 point margin to 180 (36 plus the
            // 144 width), and the box is 36 points tall, from -50 to -86, below the heading.
            Assert.Contains("0 0.501 0 rg\n36 -86 m\n36 -50 l\n180 -50 l\n180 -86 l\nh\nf\n", pages);
            // Collects every distinct word of letters that stands between whitespace, allowing a
            // trailing star. It leaves out matrix, currentmatrix and def, which are PostScript
            // built-ins rather than prolog procedures.
            string[] calls = Regex.Matches(pages, @"(?<=\s)[A-Za-z]+\*?(?=\s)").Cast<Match>().Select(m => m.Value).Distinct()
                .Except(new[] { "matrix", "currentmatrix", "def" }).ToArray();
            // Guards against an empty list, which would let the following Assert.All pass without
            // checking anything.
            Assert.Contains("Tj", calls);
            Assert.All(calls, call => Assert.Contains("\n/" + call + " {", prolog));
        }

        // APDestination.SaveGDIPage onto the caller's Graphics maps the page onto the rectangle
        // and stops in the page's Render at the licence check; what Render draws past it (each
        // level's recording, through that mapping) stands upright: the green block at the top.
        [Fact]
        public void GdiPageIsDrawnUprightOntoTheCallersGraphics()
        {
            DocumentContext document = Place("b", "TIFF", Fo(Box("green", "36pt")), "box.fo");
            // Created without running a constructor, so only the output format and document set
            // below are in place.
            APDestination destination = (APDestination)System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(APDestination));
            destination.outputFormat = APDestinationFormat.GDIPlus;
            destination.document = document;
            Security.Load(null);
            using (Bitmap bitmap = new Bitmap(300, 400))
            using (Graphics graphics = Graphics.FromImage(bitmap))
            {
                graphics.Clear(Color.White);
                Exception error = Assert.Throws<Exception>(() => destination.SaveGDIPage(0, graphics, new RectangleF(0, 0, 300, 400)));
                Assert.Equal("Invalid or expired licence.", error.Message);
                // Each level is rendered with a copy of the transform currently on the Graphics.
                foreach (ContentRecorder level in document.Pages[0].LevelValues)
                    level.Render(graphics, (AffineMatrix)graphics.Transform.Clone(), new VisibilityOptions());
                graphics.Flush();

                // At one pixel per point the box covers y 36 to 72 and x 36 to 180, so 100,54 must
                // be green. An upside-down page would put the box at y 328 to 364, and 100,346
                // must be white instead.
                Assert.Equal(Color.Green.ToArgb(), bitmap.GetPixel(100, 54).ToArgb());
                Assert.Equal(Color.White.ToArgb(), bitmap.GetPixel(100, 346).ToArgb());
            }
        }

        // APEngine.AddBackground past its licence query: the background document is placed into
        // its PhysicalDocument and rendered onto the chosen destination pages only, at a level
        // below the pages' own content.
        [Fact]
        public void BackgroundIsLaidUnderTheChosenPagesOnly()
        {
            DocumentContext document = Place("b", "PDF", Report, "report.fo");
            Type type = typeof(APEngine).GetNestedType("PhysicalDocument", BindingFlags.NonPublic);
            // Created through reflection because the nested type is not public.
            PageOutput background = (PageOutput)Activator.CreateInstance(type, document, 1, 1, false, -1.0);
            string path = Path.Combine(Path.GetTempPath(), "p6j-" + Guid.NewGuid().ToString("N") + "-background.fo");
            File.WriteAllText(path, Fo(Box("yellow", "300pt")));
            document.Place(Dalronia.Core.Source.Create(path), background);
            File.Delete(path);
            background.MarkPhysicalPageCount();
            type.GetMethod("RenderPages").Invoke(background, null);
            MemoryStream file = new MemoryStream();
            document.Save(file, "", null, false);

            Dalronia.Pdf.Document read = PdfFactory.Load(new MemoryStream(file.ToArray()));
            // The first page keeps its single content stream. The second page gets the
            // background's stream ahead of its own, so the form is drawn first and lies
            // underneath.
            Assert.Equal(1, read.Writer[0].Contents.Count);
            Dalronia.Pdf.Page page = read.Writer[1];
            Assert.Equal(2, page.Contents.Count);
            Assert.Contains("/form0 Do", Text(page.Contents.GetStream(0).GetDecodedStream()));
            Assert.Contains("(Second page)Tj", Text(page.Contents.GetStream(1).GetDecodedStream()));
            PdfDictionary forms = (PdfDictionary)page.Resources.Dictionary["XObject", true];
            // The form XObject that the background stream calls fills in yellow, given as 1 1 0 to
            // the rg operator.
            Assert.Contains("1 1 0 rg", Text(((PdfStream)((PdfObject)forms["form0", true]).Direct).GetDecodedStream()));
        }
    }
}
