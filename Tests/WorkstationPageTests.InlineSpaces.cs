using System;
using System.IO;
using Dalronia.Publisher;
using Xunit;

namespace Dalronia.Tests
{
    // White space beside inline elements in HTML and XHTML (the helpers of WorkstationPageTests).
    public partial class WorkstationPageTests
    {
        [Fact]
        public void SpacesBesideInlineElementsAreKept()
        {
            string png = Path.GetRandomFileName() + ".png";
            File.WriteAllBytes(Path.Combine(Path.GetTempPath(), png), Convert.FromBase64String(
                "iVBORw0KGgoAAAANSUhEUgAAABAAAAAMCAIAAADkharWAAAAHElEQVR4nGP4/78BK2LAiUakBoYGrIgBFxqJGgBglx9QfVR6NQAAAABJRU5ErkJggg=="));
            string body = "<body style=\"font-family: 'DejaVu Sans'\">a <q>b</q> c <kbd>k</kbd> <var>v</var> x<p>y<img src=\"" + png + "\"/> z</p>"
                + "<span>S<p>I</p></span></body></html>";
            string html = Alt(".html", "<html>" + body, TransformSourceKind.Html, 1);
            // Text straight in the body is kept, with its spaces: a run that follows a space starts at the space.
            Assert.Contains("<text transform=\"1 0 0 1 6 826.60754\" unicodes=\"a\"", html);
            Assert.Contains("<text transform=\"1 0 0 1 15.30664 826.60754\" unicodes=\"b\"", html);
            Assert.Contains("<text transform=\"1 0 0 1 21.6543 826.60754\" unicodes=\"c\"", html);
            Assert.Contains("<text transform=\"1 0 0 1 42.68848 826.60754\" unicodes=\"v\"", html);
            // The space after the 12 pt image stays: " z" starts at the image's end.
            Assert.Contains("<form form-link=\"{Form1}\" bbox=\"11.918 804.967 12 9\" />", html);
            Assert.Contains("<text transform=\"1 0 0 1 23.91797 804.96691\" unicodes=\"z\"", html);
            // A <p> has no place in a <span>: its tags are dropped whole (no '>' left as text) and I follows S.
            Assert.Contains("<text transform=\"1 0 0 1 12.34766 783.32629\" unicodes=\"I\"", html);
            Assert.DoesNotContain("&gt;", html);
            Assert.Equal(html, Alt(".xhtml", "<html xmlns=\"http://www.w3.org/1999/xhtml\">" + body, TransformSourceKind.Xhtml, 1));
        }
    }
}
