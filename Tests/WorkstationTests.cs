/*
 * Drives the Workstation's forms and controls in the test process. Field and Call reach private
 * instance members by reflection. Application.DoEvents and Application.Idle let the message loop
 * run, so a form finishes showing and an open dialog can be closed from a handler. Most tests call
 * Security.Load(null) before creating MainForm, so that call comes first.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Dalronia.AboutBox;
using Dalronia.Config.Formatting;
using Dalronia.Configuration2;
using Dalronia.Core;
using Dalronia.Core.Ui.Controls;
using Dalronia.Publisher;
using Dalronia.Workstation;
using Xunit;

namespace Dalronia.Tests
{
    // The Workstation's start: its main window comes up with the licence refusing (the project holds no
    // licence module), reading its images and settings panels from the library and listing the input formats.
    public class WorkstationTests
    {
        /// <summary>
        /// GetField returns null for a name that is absent, so a renamed field fails here with a
        /// NullReferenceException rather than a clear message.
        /// </summary>
        static T Field<T>(object o, string name)
        {
            return (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
        }

        static object Call(object o, string name, params object[] args)
        {
            // The overload is chosen by the runtime types of args, so no argument may be null, and
            // each must match a parameter type of the private method.
            return o.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance, null, args.Select(a => a.GetType()).ToArray(), null).Invoke(o, args);
        }

        [Fact]
        public void MainWindowStartsWithTheInputFormats()
        {
            Security.Load(null);
            using (MainForm form = new MainForm())
            {
                form.Show();
                // Lets queued window messages run before the controls are inspected.
                Application.DoEvents();
                // The true argument searches nested child controls too; [0] takes the first match
                // by that name.
                ComboBox types = (ComboBox)form.Controls.Find("comboBoxDocumentType", true)[0];
                Assert.True(form.Visible);
                // Eleven input formats are listed, and XML is selected when the window starts.
                Assert.Equal(11, types.Items.Count);
                Assert.Equal("XML", types.SelectedItem);
            }
        }

        [Fact]
        public void HelpAboutOpensTheAboutBox()
        {
            Security.Load(null);
            string copyright = null;
            System.EventHandler close = (s, e) =>
            {
                Form about = Application.OpenForms.OfType<AboutBoxForm>().FirstOrDefault();
                if (about == null) return;
                copyright = about.Controls["labelCopyright"].Text;
                about.Close();
            };
            Application.Idle += close;
            using (MainForm form = new MainForm())
                Field<ToolStripMenuItem>(form, "menuItemHelpAbout").PerformClick();
            // Removing the handler keeps it off the static Idle event, so later tests do not run
            // it.
            Application.Idle -= close;
            Assert.StartsWith("Copyright", copyright);
        }

        [Fact]
        public void MergeListTakesAFileWithItsIcon()
        {
            string path = Path.Combine(Path.GetTempPath(), "merge-item.fo");
            File.WriteAllText(path, "<fo:root xmlns:fo=\"http://www.w3.org/1999/XSL/Format\"/>");
            MergeListControl list = new MergeListControl();
            // Invokes the private AddDocument(string) overload.
            Call(list, "AddDocument", path);
            ListViewItem item = Field<ListView>(list, "listViewMergeList").Items[0];
            // The item keeps the full file path in Tag, and its ImageKey must name an image
            // already held in the control's image list.
            Assert.Equal(path, item.Tag);
            Assert.True(Field<ImageList>(list, "imageList").Images.ContainsKey(item.ImageKey));
        }

        // A job to an absolute path of this machine passes the path check and stops at the licence; the
        // log view shows that failure.
        [Fact]
        public void FormatToAnAbsolutePathShowsTheLicenceFailureInTheLog()
        {
            Security.Load(null);
            string path = Path.Combine(Path.GetTempPath(), "format-job.fo");
            File.WriteAllText(path, "<fo:root xmlns:fo=\"http://www.w3.org/1999/XSL/Format\"/>");
            using (MainForm form = new MainForm())
            {
                // Format reads the source from this static state, so it must be set before the
                // call.
                DocumentState.Document = path;
                Call(form, "Format", Path.Combine(Path.GetTempPath(), "format-job.pdf"), OutputFormatFlag.Pdf, new FormatOptions());
                TreeNode root = Field<FormatLogTreeView>(form, "logView").Nodes[0];
                // The licence failure is the last child of the log's first root node.
                Assert.Equal("Invalid or expired licence.", root.Nodes[root.Nodes.Count - 1].Text);
            }
        }

        [Fact]
        public void PanelLeftOpenIsOpenAtTheNextStart()
        {
            Security.Load(null);
            // AppSettings.Default is shared state, so it must be set before MainForm is built; the
            // window reads it into Panel2Collapsed.
            AppSettings.Default.PanelCollapsed = false;
            using (MainForm form = new MainForm())
                Assert.False(Field<SplitContainer>(form, "splitContainerMainSplit").Panel2Collapsed);
        }
    }
}
