namespace Dalronia.Workstation {
	partial class OperationForm {
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.ListViewItem listViewItem1 = new System.Windows.Forms.ListViewItem(new string[] {
            "This is an example of information message"}, "info_16.png");
            System.Windows.Forms.ListViewItem listViewItem2 = new System.Windows.Forms.ListViewItem(new string[] {
            "This is an example of warning message"}, "warning_16.png");
            System.Windows.Forms.ListViewItem listViewItem3 = new System.Windows.Forms.ListViewItem(new string[] {
            "This is an example of error message"}, "error_16.png");
            System.Windows.Forms.ListViewItem listViewItem4 = new System.Windows.Forms.ListViewItem(new string[] {
            "This is an example of exchange message"}, "exchange_16.png");
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Dalronia.Workstation.OperationForm));
            this.pbProgress = new System.Windows.Forms.ProgressBar();
            this.lUpperStatus = new System.Windows.Forms.Label();
            this.bCancel = new System.Windows.Forms.Button();
            this.bDetails = new System.Windows.Forms.Button();
            this.lvDetails = new System.Windows.Forms.ListView();
            this.ilDetails = new System.Windows.Forms.ImageList(this.components);
            this.tmrProgress = new System.Windows.Forms.Timer(this.components);
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.lLowerStatus = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // pbProgress
            // 
            this.pbProgress.Location = new System.Drawing.Point(12, 25);
            this.pbProgress.Name = "pbProgress";
            this.pbProgress.Size = new System.Drawing.Size(238, 23);
            this.pbProgress.TabIndex = 0;
            // 
            // lUpperStatus
            // 
            this.lUpperStatus.AutoSize = true;
            this.lUpperStatus.Location = new System.Drawing.Point(12, 9);
            this.lUpperStatus.Name = "lUpperStatus";
            this.lUpperStatus.Size = new System.Drawing.Size(96, 13);
            this.lUpperStatus.TabIndex = 1;
            this.lUpperStatus.Text = "<...dynamic text...>";
            // 
            // bCancel
            // 
            this.bCancel.Location = new System.Drawing.Point(256, 25);
            this.bCancel.Name = "bCancel";
            this.bCancel.Size = new System.Drawing.Size(86, 23);
            this.bCancel.TabIndex = 3;
            this.bCancel.Text = "Cancel";
            this.bCancel.UseVisualStyleBackColor = true;
            this.bCancel.Click += new System.EventHandler(this.bCancel_Click);
            // 
            // bDetails
            // 
            this.bDetails.Location = new System.Drawing.Point(256, 54);
            this.bDetails.Name = "bDetails";
            this.bDetails.Size = new System.Drawing.Size(86, 23);
            this.bDetails.TabIndex = 4;
            this.bDetails.Text = "Hide Details";
            this.bDetails.UseVisualStyleBackColor = true;
            this.bDetails.Click += new System.EventHandler(this.bDetails_Click);
            // 
            // lvDetails
            // 
            this.lvDetails.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1});
            this.lvDetails.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.lvDetails.Items.AddRange(new System.Windows.Forms.ListViewItem[] {
            listViewItem1,
            listViewItem2,
            listViewItem3,
            listViewItem4});
            this.lvDetails.Location = new System.Drawing.Point(12, 83);
            this.lvDetails.Name = "lvDetails";
            this.lvDetails.Size = new System.Drawing.Size(330, 169);
            this.lvDetails.SmallImageList = this.ilDetails;
            this.lvDetails.TabIndex = 5;
            this.lvDetails.UseCompatibleStateImageBehavior = false;
            this.lvDetails.View = System.Windows.Forms.View.Details;
            // 
            // ilDetails
            // 
            this.ilDetails.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ilDetails.ImageStream")));
            this.ilDetails.TransparentColor = System.Drawing.Color.Transparent;
            this.ilDetails.Images.SetKeyName(0, "info_16.png");
            this.ilDetails.Images.SetKeyName(1, "warning_16.png");
            this.ilDetails.Images.SetKeyName(2, "error_16.png");
            this.ilDetails.Images.SetKeyName(3, "exchange_16.png");
            this.ilDetails.Images.SetKeyName(4, "help_16.png");
            this.ilDetails.Images.SetKeyName(5, "refresh_16.png");
            this.ilDetails.Images.SetKeyName(6, "stop_16.png");
            this.ilDetails.Images.SetKeyName(7, "sync_16.png");
            // 
            // tmrProgress
            // 
            this.tmrProgress.Tick += new System.EventHandler(this.tmrProgress_Tick);
            // 
            // columnHeader1
            // 
            this.columnHeader1.Width = 305;
            // 
            // lLowerStatus
            // 
            this.lLowerStatus.AutoSize = true;
            this.lLowerStatus.Location = new System.Drawing.Point(12, 51);
            this.lLowerStatus.Name = "lLowerStatus";
            this.lLowerStatus.Size = new System.Drawing.Size(96, 13);
            this.lLowerStatus.TabIndex = 6;
            this.lLowerStatus.Text = "<...dynamic text...>";
            // 
            // OperationForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(354, 264);
            this.Controls.Add(this.lLowerStatus);
            this.Controls.Add(this.lvDetails);
            this.Controls.Add(this.bDetails);
            this.Controls.Add(this.bCancel);
            this.Controls.Add(this.lUpperStatus);
            this.Controls.Add(this.pbProgress);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "OperationForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Operation in progress...";
            this.ResumeLayout(false);
            this.PerformLayout();

		}

		#endregion

		private System.Windows.Forms.ProgressBar pbProgress;
		private System.Windows.Forms.Label lUpperStatus;
		private System.Windows.Forms.Button bCancel;
		private System.Windows.Forms.Button bDetails;
		private System.Windows.Forms.ListView lvDetails;
		private System.Windows.Forms.ImageList ilDetails;
		private System.Windows.Forms.Timer tmrProgress;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.Label lLowerStatus;
	}
}
