using Xunit;

namespace Dalronia.Tests
{
    // text-transform: capitalize in HTML (the helpers of WorkstationPageTests).
    public partial class WorkstationPageTests
    {
        [Fact]
        public void CapitalizeUppercasesOnlyTheFirstLetterOfEachWord()
        {
            string html = HtmlAndXhtml("<p style=\"text-transform: capitalize\">hello world</p>");
            Assert.Contains("unicodes=\"HelloWorld\"", html);
        }
    }
}
