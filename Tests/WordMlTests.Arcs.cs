using Xunit;

namespace Dalronia.Tests
{
    public partial class WordMlTests
    {
        [Fact]
        public void VmlArcsAndPathArcsRunAsVmlMeasuresTheirAngles()
        {
            // v:arc angles run clockwise from the top: 0-90, 90-180 and 180-270 give the top right, bottom right and bottom
            // left quarters of each 100 x 50 pt box (y up). A path's ae (angles in 1/65536 degree: 0 to 90) lines from the
            // centre to the right and runs clockwise to the bottom; wr runs clockwise from its start's direction (up) to its end's.
            string arc = "<v:arc style=\"width:100pt;height:50pt\" filled=\"f\" ";
            string shape = "<v:shape style=\"width:100pt;height:50pt\" filled=\"f\" coordsize=\"21600,21600\" path=\"";
            string pdf = SavePdf(Pict + arc + "startangle=\"0\" endangle=\"90\"/>" + arc + "startangle=\"90\" endangle=\"180\"/>" + arc
                + "startangle=\"180\" endangle=\"270\"/>" + shape + "m10800,10800ae10800,10800,21600,21600,0,5898240e\"/>"
                + shape + "wr-21600,,21600,43200,,,21600,21600e\"/></w:pict></w:r></w:p>");
            Assert.Contains("50 50 m\n77.61424 50 100 38.80712 100 25 c", pdf);
            Assert.Contains("100 25 m\n100 11.19288 77.61424 0 50 0 c", pdf);
            Assert.Contains("50 0 m\n22.38576 0 0 11.19288 0 25 c", pdf);
            Assert.Contains("50 25 m\n100 25 l\n100 11.19288 77.61424 0 50 0 c", pdf);
            Assert.Contains("0 50 m\n55.22847 50 100 27.61424 100 0 c", pdf);
        }
    }
}
