/*
 * Runs the two command-line programs in process by reflection, checking their usage output and
 * their licence failure. It also converts XHTML and Word 2003 XML to XSL-FO and checks the markup.
 * Run finds each program's built assembly from this test's own output folder, calls its private
 * static Main with console output captured, and restores the console. Source writes a one-page FO
 * file that both command lines take, and the ToFo here passes a tracker so warnings can be read
 * after conversion.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;
using Dalronia.Core;
using Dalronia.HtmlToFo;
using Xunit;

namespace Dalronia.Tests
{
    // The start path: the two command lines up to the licence check, and the sources that become
    // XSL-FO before the FO formatter lays them out.
    public partial class StartPathTests
    {
        // Runs a command line's Main in this process and returns what it printed; an exception it
        // lets out is rethrown as it is. The solution builds each command line into its own
        // folder's bin/<configuration>/<framework>, beside Tests' own.
        private static string Run(string project, string assembly, string program, params string[] args)
        {
            // BaseDirectory is the test's bin/<configuration>/<framework> folder, and three
            // parents above the configuration folder (bin, Tests, then the root) give the solution
            // root. From root/Tests/bin/Debug/<framework>, the path becomes
            // root/<project>/bin/Debug/<framework>/<assembly>.
            DirectoryInfo framework = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            DirectoryInfo configuration = framework.Parent;
            string root = configuration.Parent.Parent.Parent.FullName;
            string path = Path.Combine(root, project, "bin", configuration.Name, framework.Name, assembly);
            // Main is looked up only among static non-public methods; a public Main would not be
            // found, and the invoke below would fail on null.
            MethodInfo main = Assembly.LoadFrom(path).GetType(program).GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic);
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            // Output is swapped before invoking so everything Main prints is captured; the finally
            // puts the original writer back even when Main throws.
            Console.SetOut(output);
            try
            {
                // args travels as the single element of the parameter array, matching Main's one
                // string[] parameter.
                main.Invoke(null, new object[] { args });
            }
            catch (TargetInvocationException e)
            {
                // Reflection wraps whatever Main throws; unwrapping lets tests assert on the
                // program's own exception and message.
                throw e.InnerException;
            }
            finally
            {
                Console.SetOut(console);
            }
            return output.ToString();
        }

        /// <summary>
        /// Uses a fixed temp path that is rewritten on every call. The FO has one page master and
        /// one block, which is enough for a conversion to reach the licence check.
        /// </summary>
        private static string Source()
        {
            string path = Path.Combine(Path.GetTempPath(), "StartPathTests.fo");
            File.WriteAllText(path, "<fo:root xmlns:fo='http://www.w3.org/1999/XSL/Format'><fo:layout-master-set>"
                + "<fo:simple-page-master master-name='p'><fo:region-body/></fo:simple-page-master></fo:layout-master-set>"
                + "<fo:page-sequence master-reference='p'><fo:flow flow-name='xsl-region-body'><fo:block>x</fo:block></fo:flow>"
                + "</fo:page-sequence></fo:root>");
            return path;
        }

        [Fact]
        public void Xml2PdfWithoutArgumentsPrintsItsErrorAndUsage()
        {
            string output = Run("003_DalroniaCliConvert", "xml2pdf.exe", "Dalronia.Cli.Convert.ConverterProgram");
            // With no arguments, the program prints the missing-source error first and then its
            // usage text.
            Assert.StartsWith("<source> parameter is not specified", output);
            Assert.Contains("Usage: xml2pdf", output);
        }

        [Fact]
        public void Xml2PdfStopsAtTheLicenceCheck()
        {
            string output = Path.Combine(Path.GetTempPath(), "StartPathTests.pdf");
            // Assert.Throws matches only the exact type Exception, not a subclass.
            Exception error = Assert.Throws<Exception>(() => Run("003_DalroniaCliConvert", "xml2pdf.exe", "Dalronia.Cli.Convert.ConverterProgram", "-fo", Source(), "-output", output));
            Assert.Equal("Invalid or expired licence.", error.Message);
        }

        [Fact]
        public void MergeCommandWithoutArgumentsPrintsItsErrorAndUsage()
        {
            string output = Run("004_DalroniaCommandLine", "DalroniaCommandLine.exe", "Dalronia.CommandLine.MergeCommand");
            Assert.StartsWith("<source> parameter is not specified", output);
            Assert.Contains("Usage: DalroniaCommandLine", output);
        }

        [Fact]
        public void MergeCommandStopsAtTheLicenceCheck()
        {
            string output = Path.Combine(Path.GetTempPath(), "StartPathTests.pdf");
            // The merge command is given the same FO file twice as its sources.
            Exception error = Assert.Throws<Exception>(() => Run("004_DalroniaCommandLine", "DalroniaCommandLine.exe", "Dalronia.CommandLine.MergeCommand", Source(), Source(), "-output", output));
            Assert.Equal("Invalid or expired licence.", error.Message);
        }

        // The XHTML source: XhtmlDocumentHandler turns the page into XSL-FO with XhtmlToFoConverter.
        private static string ToFo(string body, ProgressTracker tracker)
        {
            XhtmlBootstrap.Init();
            string xhtml = "<html xmlns='http://www.w3.org/1999/xhtml'><body>" + body + "</body></html>";
            Stream fo = new XhtmlToFoConverter().Convert(new MemoryStream(Encoding.UTF8.GetBytes(xhtml)), null,
                new XhtmlConfig(new Dalronia.Drawing.Document.PageSetup()), tracker);
            return new StreamReader(fo).ReadToEnd();
        }

        [Fact]
        public void XhtmlBecomesFo()
        {
            string fo = ToFo("<p style='color: red; text-align: center'>H<sub>2</sub>O, <cite>Ibid.</cite></p>"
                + "<ol style='list-style-type: lower-roman'><li>a</li><li>b</li></ol>", new ProgressTracker());
            Assert.Contains("<fo:flow flow-name=\"xsl-region-body\">", fo);
            Assert.Contains("<fo:block color=\"red\" text-align=\"center\"", fo);
            Assert.Contains("H<fo:inline baseline-shift=\"sub\">2</fo:inline>O", fo);
            Assert.Contains("<fo:inline font-style=\"italic\">Ibid.</fo:inline>", fo);
            // lower-roman numbering labels the second item ii. with a 10 pt margin, and the item
            // body starts at body-start().
            Assert.Contains("<fo:block margin-left=\"10pt\">ii.</fo:block></fo:list-item-label><fo:list-item-body start-indent=\"body-start()\"><fo:block>b</fo:block>", fo);
        }

        [Fact]
        public void AStylePropertyFoDoesNotKnowIsLeftOutWithAWarning()
        {
            ProgressTracker tracker = new ProgressTracker();
            string fo = ToFo("<p style='zoom: 2'>x</p>", tracker);
            // The unknown property is dropped from the output, and the tracker collects a warning
            // instead.
            Assert.DoesNotContain("zoom", fo);
            StringWriter warnings = new StringWriter();
            tracker.Warnings.WriteTo(warnings);
            Assert.Contains("unsupported attribute is used in style", warnings.ToString());
        }

        // The Word 2003 XML source: Word2003XmlHandler turns the document into XSL-FO with
        // WordMLConverter (its region heights measured by formatting the FO once) before the FO
        // formatter lays it out.
        [Fact]
        public void WordMlBecomesFo()
        {
            Dalronia.WordML.WordBootstrap.Init();
            string xml = "<?xml version='1.0'?><w:wordDocument xmlns:w='http://schemas.microsoft.com/office/word/2003/wordml'"
                + " xmlns:v='urn:schemas-microsoft-com:vml' xmlns:wx='http://schemas.microsoft.com/office/word/2003/auxHint'><w:body>"
                + "<w:p><w:pPr><w:jc w:val='center'/></w:pPr><w:r><w:rPr><w:b/></w:rPr><w:t>Hello</w:t></w:r></w:p>"
                + "<w:sectPr><w:pgSz w:w='11906' w:h='16838'/></w:sectPr></w:body></w:wordDocument>";
            // The Word options come from the word section of the full Xml2PdfOptions tree; the as
            // cast gives null if that child is of another type.
            Dalronia.WordML.WordOptions options = new Dalronia.Xml2PDF.Xml2PdfOptions().GetChild("word") as Dalronia.WordML.WordOptions;
            Stream fo = new Dalronia.WordML.WordMLConverter().ConvertToStream(new MemoryStream(Encoding.UTF8.GetBytes(xml)), options, new ProgressTracker());
            string text = new StreamReader(fo).ReadToEnd();
            // Twips are twentieths of a point, so the 11906-twip page width is written as an
            // entity of 11906*0.05pt.
            Assert.Contains("<!ENTITY width-page_0 \"11906*0.05pt\">", text);
            // w:jc center becomes text-align, and w:b becomes bold on the run's inline.
            Assert.Contains("<fo:block text-align=\"center\"", text);
            Assert.Contains("<fo:inline font-weight=\"bold\">Hello</fo:inline>", text);
        }
    }
}
