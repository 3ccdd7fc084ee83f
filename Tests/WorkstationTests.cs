using System.Windows.Forms;
using Dalronia.Core;
using Dalronia.Workstation;
using Xunit;

namespace Dalronia.Tests
{
    // The Workstation's start: its main window comes up with the licence refusing (the project holds no
    // licence module), reading its images and settings panels from the library and listing the input formats.
    public class WorkstationTests
    {
        [Fact]
        public void MainWindowStartsWithTheInputFormats()
        {
            Security.Load(null);
            using (MainForm form = new MainForm())
            {
                form.Show();
                Application.DoEvents();
                ComboBox types = (ComboBox)form.Controls.Find("comboBoxDocumentType", true)[0];
                Assert.True(form.Visible);
                Assert.Equal(11, types.Items.Count);
                Assert.Equal("XML", types.SelectedItem);
            }
        }
    }
}
