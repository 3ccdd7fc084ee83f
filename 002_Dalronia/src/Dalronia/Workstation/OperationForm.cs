/*
 * Modal progress dialog for a ProcessJob. ShowProgress starts the job, then a timer polls it and
 * copies progress, status text and queued log messages into the controls until the job stops.
 * Cancel aborts a running job, or closes the dialog once the job has finished.
 */
using System;
using System.Windows.Forms;
using System.IO;

namespace Dalronia.Workstation {
	public partial class OperationForm : Form {
		public OperationForm(ProcessJob processJob) {
			this.InitializeComponent();
			job = processJob;
			// detailsShown starts true, so this first toggle hides the list, shrinks the form and
			// leaves the button reading Show Details; clearing the items drops the designer's
			// sample rows.
			this.ToggleDetails();
			lvDetails.Items.Clear();
		}

		private void ToggleDetails() {
			bDetails.Text = detailsShown ? "Show Details" : "Hide Details";
			lvDetails.Visible = !detailsShown;
			// Reads detailsShown before flipping it: hiding subtracts the list height plus the
			// bottom margin, and showing adds the same amount back.
			Height = Height + (detailsShown ? -1 : 1) * (lvDetails.Height + Margin.Bottom);
			detailsShown = !detailsShown;
		}
		
		public void ShowProgress() {
			job.Run(true);
			this.UpdateStatus(); 
			tmrProgress.Start();
			// The job runs before the dialog opens, and the timer keeps updating the controls
			// while ShowDialog blocks.
			ShowDialog(ParentForm);
		}

		private void UpdateStatus() {
			// TotalProgress is a fraction, so 0.42 shows as 42 on the bar.
			pbProgress.Value = (int)(100 * job.TotalProgress);
			// Drains the whole queue on each call; errors get the error icon and every other type
			// gets the info icon.
			while (job.Messages.Count > 0) {
				LogMessage message = job.Messages.Dequeue();
				if (message != null) {
					ListViewItem item = new ListViewItem(message.Message);
					switch (message.Type) {
						case LogMessage.MessageType.Error:
							item.ImageKey = "error_16.png";
							break;
						default:
							item.ImageKey = "info_16.png";
							break;
					}
					lvDetails.Items.Add(item);
				}
			}
			string sourceName = job.CurrentSource;
			// Shows only the file name when the source is an existing file, and the raw source
			// string otherwise.
			if (File.Exists(job.CurrentSource)) {
				FileInfo fileInfo = new FileInfo(job.CurrentSource);
				sourceName = fileInfo.Name;
			}
			lUpperStatus.Text = "Processing " + sourceName + " (" + ((int)(job.StepRatio * 100)).ToString() + "%)";
			lLowerStatus.Visible = (job.CurrentMessage != null) && (job.CurrentMessage.Length != 0);
			lLowerStatus.Text = "Currently: " + job.CurrentMessage + " (" + ((int)(job.StepProgress * 100)).ToString() + "%)";
		}

		private void bDetails_Click(object sender, EventArgs e) {
			ToggleDetails();
		}

		private void bCancel_Click(object sender, EventArgs e) {
			if (job.IsRunning) {
				job.Abort();
			} else {
				Close();
			}
		}

		private bool detailsShown = true;
		private ProcessJob job = null;

		private void tmrProgress_Tick(object sender, EventArgs e) {
			if (job.IsRunning) {
				this.UpdateStatus();
			} else {
				tmrProgress.Stop();
				this.UpdateStatus();
				// After the job ends, the dialog stays open only if details are shown, with Cancel
				// turned into Close; with details hidden it closes itself.
				if (detailsShown) {
					bCancel.Text = "Close";
					lLowerStatus.Visible = false;
					lUpperStatus.Text = "Operation completed";
				} else
					Close();
			}
		}
	}
}
