namespace Dalronia.Publisher.Controls.Preview {
	partial class PageListView {
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.ImageList pagesImages;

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

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			components = new System.ComponentModel.Container();
			pagesImages = new System.Windows.Forms.ImageList(components);
			this.SuspendLayout();
			// 
			// pagesImages
			// 
			pagesImages.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
			pagesImages.ImageSize = new System.Drawing.Size(16, 16);
			pagesImages.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// PageListView
			// 
			this.BackColor = System.Drawing.SystemColors.AppWorkspace;
			this.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.HideSelection = false;
			this.LargeImageList = this.pagesImages;
			this.MultiSelect = false;
			this.SelectedIndexChanged += new System.EventHandler(this.OnSelectedIndexChanged);
			this.ResumeLayout(false);
		}

		#endregion

	}
}
