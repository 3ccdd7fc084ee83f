/*
 * Shows a modal progress dialog for an Operation that does its work on a worker thread.
 * RunOperation starts the operation in the background, and then a Windows Forms timer polls it on
 * the UI thread. On each tick the timer copies the progress values into the bar and labels and
 * drains the operation's message queue into the details list. When the worker stops, the form
 * either closes itself or stays open with a Close button, depending on whether the user opened the
 * details.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Dalronia.Xml2PDF.Workstation
{
	/// <summary>
	/// Процедура, показывающая прогресс долгой операции
	/// </summary>
	internal class OperationForm : Form
	{
		Operation operation;

        IContainer components;
        ProgressBar pbProgress;
        Label lUpperStatus;
        Button bCancel;
        Button bDetails;
        ListView lvDetails;
        ImageList ilDetails;
        System.Windows.Forms.Timer timer;
        ColumnHeader chMessage;
        Label lLowerStatus;

        bool detailsVisible = true;
        public OperationForm(Operation op)
		{
			InitializeComponent();
			operation = op;
            // detailsVisible starts true, so this first toggle hides the list and shrinks the
            // form. The Clear then drops the four sample rows that InitializeComponent adds.
            ToggleDetails();
			lvDetails.Items.Clear();
		}

        void ToggleDetails()
        {
            bDetails.Text = detailsVisible ? "Show Details" : "Hide Details";
            lvDetails.Visible = !detailsVisible;
            // The height changes by the list height plus the bottom margin (169 + Margin.Bottom
            // with the designer sizes): it shrinks when hiding and grows back when showing. After
            // the flip, the flag matches lvDetails.Visible.
            Height += (detailsVisible ? -1 : +1) * (lvDetails.Height + Margin.Bottom);
            detailsVisible = !detailsVisible;
        }

        public void RunOperation()
		{
			operation.Start(true);
            UpdateStatus();
            timer.Start();
            ShowDialog(ParentForm);
		}

        void UpdateStatus()
        {
            // TotalProgress is a fraction, so 0.375 becomes 37 on the 0 to 100 bar.
            pbProgress.Value = (int)(100.0 * operation.TotalProgress);
            while (operation.Messages.Count > 0)
            {
                var msg = operation.Messages.Dequeue();
                if (msg != null)
                {
                    var add = new ListViewItem(msg.Message);
                    var type = msg.Type;
                    switch (type)
                    {
                        case LogMessage.MessageKind.Error: add.ImageKey = "error_16.png"; break;
                        default: add.ImageKey = "info_16.png"; break;
                    }
                    lvDetails.Items.Add(add);
                }
            }
            var worker = operation.CurrentSource;
            // When the source is an existing file, only its name is shown instead of the full
            // path.
            if (System.IO.File.Exists(operation.CurrentSource))
            {
                var fi = new System.IO.FileInfo(operation.CurrentSource);
                worker = fi.Name;
            }
            lUpperStatus.Text = "Processing " + worker + " (" + ((int)(operation.StepProgress * 100)).ToString() + "%)";
            lLowerStatus.Visible = operation.CurrentItem != null && operation.CurrentItem.Length > 0;
            lLowerStatus.Text = "Currently: " + operation.CurrentItem + " (" + ((int)(operation.ItemProgress * 100)).ToString() + "%)";
        }

        void bDetails_Click(object sender, EventArgs e)
        {
            ToggleDetails();
		}

        void bCancel_Click(object sender, EventArgs e)
        {
            if (operation.IsFinished)
                operation.Abort();
			else
                Close();
		}

        void timer_Tick(object sender, EventArgs e)
        {
            // IsFinished is true while the worker thread is running or waiting, so this branch
            // polls live progress.
            if (operation.IsFinished)
                UpdateStatus();
            else
            {
                timer.Stop();
                UpdateStatus();
				// A final update picks up messages queued just before the thread ended. With
				// details open, the user keeps the dialog to read them; otherwise it closes at
				// once.
				if (detailsVisible)
				{
					bCancel.Text = "Close";
					lLowerStatus.Visible = false;
					lUpperStatus.Text = "Operation completed";
				}
				else
                    Close();
			}
		}

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        void InitializeComponent()
        {
            components = new Container();
            var infoItem = new ListViewItem("This is an example of information message", "info_16.png");
            var warningItem = new ListViewItem("This is an example of warning message", "warning_16.png");
            var errorItem = new ListViewItem("This is an example of error message", "error_16.png");
            var exchangeItem = new ListViewItem("This is an example of exchange message", "exchange_16.png");
            var resources = new ComponentResourceManager(typeof(OperationForm));
            pbProgress = new ProgressBar();
            lUpperStatus = new Label();
            bCancel = new Button();
            bDetails = new Button();
            lvDetails = new ListView();
            ilDetails = new ImageList(components);
            timer = new System.Windows.Forms.Timer(components);
            chMessage = new ColumnHeader();
            lLowerStatus = new Label();
            SuspendLayout();
            // pbProgress
            pbProgress.Location = new Point(12, 25);
            pbProgress.Name = "pbProgress";
            pbProgress.Size = new Size(238, 23);
            pbProgress.TabIndex = 0;
            // lUpperStatus
            lUpperStatus.AutoSize = true;
            lUpperStatus.Location = new Point(12, 9);
            lUpperStatus.Name = "lUpperStatus";
            lUpperStatus.Size = new Size(96, 13);
            lUpperStatus.TabIndex = 1;
            lUpperStatus.Text = "<...dynamic text...>";
            // bCancel
            bCancel.Location = new Point(256, 25);
            bCancel.Name = "bCancel";
            bCancel.Size = new Size(86, 23);
            bCancel.TabIndex = 3;
            bCancel.Text = "Cancel";
            bCancel.UseVisualStyleBackColor = true;
            bCancel.Click += bCancel_Click;
            // bDetails
            bDetails.Location = new Point(256, 54);
            bDetails.Name = "bDetails";
            bDetails.Size = new Size(86, 23);
            bDetails.TabIndex = 4;
            bDetails.Text = "Hide Details";
            bDetails.UseVisualStyleBackColor = true;
            bDetails.Click += bDetails_Click;
            // lvDetails
            lvDetails.Columns.AddRange(new[] { chMessage });
            lvDetails.HeaderStyle = ColumnHeaderStyle.None;
            lvDetails.Items.AddRange(new[] { infoItem, warningItem, errorItem, exchangeItem });
            lvDetails.Location = new Point(12, 83);
            lvDetails.Name = "lvDetails";
            lvDetails.Size = new Size(330, 169);
            lvDetails.SmallImageList = ilDetails;
            lvDetails.TabIndex = 5;
            lvDetails.UseCompatibleStateImageBehavior = false;
            lvDetails.View = View.Details;
            // ilDetails
            ilDetails.ImageStream = (ImageListStreamer)resources.GetObject("ilDetails.ImageStream");
            ilDetails.TransparentColor = Color.Transparent;
            ilDetails.Images.SetKeyName(0, "info_16.png");
            ilDetails.Images.SetKeyName(1, "warning_16.png");
            ilDetails.Images.SetKeyName(2, "error_16.png");
            ilDetails.Images.SetKeyName(3, "exchange_16.png");
            ilDetails.Images.SetKeyName(4, "help_16.png");
            ilDetails.Images.SetKeyName(5, "refresh_16.png");
            ilDetails.Images.SetKeyName(6, "stop_16.png");
            ilDetails.Images.SetKeyName(7, "sync_16.png");
            // timer
            timer.Tick += timer_Tick;
            // chMessage
            chMessage.Width = 305;
            // lLowerStatus
            lLowerStatus.AutoSize = true;
            lLowerStatus.Location = new Point(12, 51);
            lLowerStatus.Name = "lLowerStatus";
            lLowerStatus.Size = new Size(96, 13);
            lLowerStatus.TabIndex = 6;
            lLowerStatus.Text = "<...dynamic text...>";
            // OperationForm
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(354, 264);
            Controls.Add(lLowerStatus);
            Controls.Add(lvDetails);
            Controls.Add(bDetails);
            Controls.Add(bCancel);
            Controls.Add(lUpperStatus);
            Controls.Add(pbProgress);
            FormBorderStyle = FormBorderStyle.FixedSingle;
            Icon = (Icon)resources.GetObject("$this.Icon");
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "OperationForm";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Operation in progress...";
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
