using System.Globalization;
using System.Text.RegularExpressions;
using Dalronia.Core;
using Dalronia.Drawing.Document;
using Xunit;

namespace Dalronia.Tests
{
    public partial class JobTests
    {
        // A formula drawn as in MathMlGraphicIsDrawnIntoAnFoPage: the content of its form XObject.
        private static string Formula(string math)
        {
            ActionDispatcher.Invoke("b");
            DocumentContext document = Place("f", "PDF", "<fo:root xmlns:fo='http://www.w3.org/1999/XSL/Format'><fo:layout-master-set>"
                + "<fo:simple-page-master master-name='A' page-width='400pt' page-height='300pt'><fo:region-body/></fo:simple-page-master>"
                + "</fo:layout-master-set><fo:page-sequence master-reference='A'><fo:flow flow-name='xsl-region-body'><fo:block>"
                + "<fo:instream-foreign-object><math xmlns='http://www.w3.org/1998/Math/MathML'>" + math + "</math>"
                + "</fo:instream-foreign-object></fo:block></fo:flow></fo:page-sequence></fo:root>", "formula.fo");
            string formula;
            SaveAsPdf(document, out formula);
            Assert.NotNull(formula);
            return formula;
        }

        // The scripts of an msubsup are one level smaller; the token after it is not, even when
        // the msubsup has only a base and a subscript.
        [Fact]
        public void TokenAfterAnMsubsupOfTwoChildrenKeepsItsSize()
        {
            string formula = Formula("<msubsup><mi>x</mi><mn>1</mn></msubsup><mi>y</mi>");
            Assert.Matches(@" 7\.099 Tf\n\(1\)Tj", formula);
            Assert.Matches(@" 10 Tf\n\(y\)Tj", formula);
        }

        // A mathsize in percent is that share of the font size: 200% of 10pt is 20pt.
        [Fact]
        public void MathsizeInPercentIsAShareOfTheFontSize()
        {
            Assert.Matches(@" 20 Tf\n0 Tr\n\(x\)Tj", Formula("<mi mathsize='200%'>x</mi>"));
        }

        // An mstyle's open fence applies to the fences inside it only.
        [Fact]
        public void MstyleOpenFenceEndsWithTheMstyle()
        {
            string formula = Formula("<mstyle open='['><mfenced><mi>a</mi></mfenced></mstyle><mfenced><mi>b</mi></mfenced>");
            Assert.Contains("([)Tj", formula);
            Assert.Contains("(\\()Tj", formula);
        }

        // A comment between the rows of a table is passed over.
        [Fact]
        public void CommentInATableIsPassedOver()
        {
            Assert.Contains("(1)Tj", Formula("<mtable><!-- row --><mtr><mtd><mn>1</mn></mtd></mtr></mtable>"));
        }

        // An operator over a base that is an accent (the operator dictionary's accent=true) keeps
        // the base's size; one that is not is a script, one level smaller.
        [Fact]
        public void AccentOverABaseKeepsTheBaseSize()
        {
            string formula = Formula("<mover><mi>x</mi><mo>`</mo></mover><mover><mi>y</mi><mo>+</mo></mover>");
            Assert.Matches(@" 10 Tf\n\(`\)Tj", formula);
            Assert.Matches(@" 7\.099 Tf\n\(\+\)Tj", formula);
        }

        // A table with a labeled row leaves the column alignment of a later table as it was
        // (centred).
        [Fact]
        public void TableAfterALabeledTableKeepsItsColumnsCentred()
        {
            string formula = Formula("<mtable><mlabeledtr><mtd><mi>L</mi></mtd><mtd><mi>a</mi></mtd></mlabeledtr></mtable>"
                + "<mtable><mtr><mtd><mn>1</mn></mtd></mtr><mtr><mtd><mn>22222</mn></mtd></mtr></mtable>");
            double narrow = double.Parse(Regex.Match(formula, @"([-\d.]+) [-\d.]+ Td\n(/\w+ [\d.]+ Tf\n)?\(1\)Tj").Groups[1].Value, CultureInfo.InvariantCulture);
            double wide = double.Parse(Regex.Match(formula, @"([-\d.]+) [-\d.]+ Td\n(/\w+ [\d.]+ Tf\n)?\(22222\)Tj").Groups[1].Value, CultureInfo.InvariantCulture);
            Assert.True(narrow > wide + 5, narrow + " " + wide);
        }
    }
}
