/*
 * Shows a borderless about box in which five labels are laid over a background bitmap loaded from
 * the assembly's embedded resources, and loads bitmaps and icons from those resources. Because the
 * form's back colour is also its transparency key, areas the image does not cover become
 * see-through. Clicking the form or any plain label closes it, and clicking the link label tries
 * to open its own text as a process target.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Diagnostics;
using System.Resources;
using System.Reflection;

namespace Dalronia.AboutBox
{
	/// <summary>Displays information about Xml2PDF.</summary>
	internal class AboutBox2 : Form
	{
		private System.ComponentModel.IContainer components;
		private Label labelProduct;
		private Label labelCopyright;
		private Label labelRegistrationState;
		private LinkLabel linkLabelProductWebSite;
		private Label labelRemark;

		/// <summary>Creates information box.</summary>
		/// <param name="product">Product name.</param>
		/// <param name="copyright">Copyright note.</param>
		/// <param name="registrationState">Registration state.</param>
		/// <param name="webSite">Product Web Site URL.</param>
		/// <param name="remark">Remark.</param>
		public AboutBox2( string product, string copyright, string registrationState, string webSite, string remark )
		{
			// InitializeComponent creates the labels, so it must run before their Text is
			// assigned, or these lines would dereference null fields.
			this.InitializeComponent();
			this.labelProduct.Text = product;
			this.labelCopyright.Text = copyright;
			this.labelRegistrationState.Text = registrationState;
			this.linkLabelProductWebSite.Text = webSite;
			this.labelRemark.Text = remark;
		}

		/// <summary>
		/// Wired to the Click of the form and of every plain label, so a click anywhere except the
		/// link dismisses the box.
		/// </summary>
		private void OkButton_Click( object sender, EventArgs e )
		{
			this.Close();
		}

		private void linkLabelProductWebSite_LinkClicked( object sender, EventArgs e )
		{
			try
			{
				// The displayed link text doubles as the target. Any exception is discarded, so a
				// failed launch leaves the box open and silent.
				System.Diagnostics.Process.Start( this.linkLabelProductWebSite.Text );
			}
			catch{}
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing && this.components != null )
			{
				this.components.Dispose();
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			this.labelProduct = new Label();
			this.labelCopyright = new Label();
			this.labelRegistrationState = new Label();
			this.linkLabelProductWebSite = new LinkLabel();
			this.labelRemark = new Label();
			this.SuspendLayout();
			// 
			// labelProduct
			// 
			this.labelProduct.AutoSize = true;
			this.labelProduct.BackColor = Color.Transparent;
			this.labelProduct.Location = new Point( 20, 138 );
			this.labelProduct.Margin = new Padding( 3, 0, 3, 3 );
			this.labelProduct.Name = "labelProduct";
			this.labelProduct.Size = new Size( 44, 13 );
			this.labelProduct.TabIndex = 1;
			this.labelProduct.Text = "Product";
			this.labelProduct.Click += new EventHandler( this.OkButton_Click );
			// 
			// labelCopyright
			// 
			this.labelCopyright.AutoSize = true;
			this.labelCopyright.BackColor = Color.Transparent;
			this.labelCopyright.Location = new Point( 200, 138 );
			this.labelCopyright.Margin = new Padding( 3, 0, 3, 3 );
			this.labelCopyright.Name = "labelCopyright";
			this.labelCopyright.Size = new Size( 51, 13 );
			this.labelCopyright.TabIndex = 1;
			this.labelCopyright.Text = "Copyright";
			this.labelCopyright.Click += new EventHandler( this.OkButton_Click );
			// 
			// labelRegistrationState
			// 
			this.labelRegistrationState.AutoSize = true;
			this.labelRegistrationState.BackColor = Color.Transparent;
			this.labelRegistrationState.Location = new Point( 20, 154 );
			this.labelRegistrationState.Margin = new Padding( 3, 0, 3, 3 );
			this.labelRegistrationState.Name = "labelRegistrationState";
			this.labelRegistrationState.Size = new Size( 91, 13 );
			this.labelRegistrationState.TabIndex = 1;
			this.labelRegistrationState.Text = "Registration State";
			this.labelRegistrationState.Click += new EventHandler( this.OkButton_Click );
			// 
			// linkLabelProductWebSite
			// 
			this.linkLabelProductWebSite.AutoSize = true;
			this.linkLabelProductWebSite.BackColor = Color.Transparent;
			this.linkLabelProductWebSite.Location = new Point( 200, 154 );
			this.linkLabelProductWebSite.Margin = new Padding( 3, 0, 3, 3 );
			this.linkLabelProductWebSite.Name = "linkLabelProductWebSite";
			this.linkLabelProductWebSite.Size = new Size( 91, 13 );
			this.linkLabelProductWebSite.TabIndex = 2;
			this.linkLabelProductWebSite.TabStop = true;
			this.linkLabelProductWebSite.Text = "Product Web Site";
			this.linkLabelProductWebSite.Click += new EventHandler( this.linkLabelProductWebSite_LinkClicked );
			// 
			// labelRemark
			// 
			this.labelRemark.BackColor = Color.Transparent;
			this.labelRemark.Location = new Point( 90, 183 );
			this.labelRemark.Name = "labelRemark";
			this.labelRemark.Size = new Size( 178, 36 );
			this.labelRemark.TabIndex = 1;
			this.labelRemark.Text = "Remark";
			this.labelRemark.Click += new EventHandler( this.OkButton_Click );
			// 
			// AboutBox2
			// 
			this.AutoScaleDimensions = new SizeF( 6F, 13F );
			this.AutoScaleMode = AutoScaleMode.Font;
			this.BackColor = SystemColors.ControlDark;
			this.BackgroundImage = ResourceLoader.LoadBitmap( "Dalronia.AboutBox.Xml2PDF_About_Box.png" );
			this.BackgroundImageLayout = ImageLayout.Center;
			this.ClientSize = new Size( 396, 228 );
			this.ControlBox = false;
			this.Controls.Add( this.linkLabelProductWebSite );
			this.Controls.Add( this.labelRemark );
			this.Controls.Add( this.labelRegistrationState );
			this.Controls.Add( this.labelCopyright );
			this.Controls.Add( this.labelProduct );
			this.DoubleBuffered = true;
			this.FormBorderStyle = FormBorderStyle.None;
			this.Name = "Xml2PDFAboutBox";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterScreen;
			this.Text = "XML2PDF About Box";
			this.TransparencyKey = SystemColors.ControlDark;
			this.Click += new EventHandler( this.OkButton_Click );
			this.ResumeLayout( false );
			this.PerformLayout();
		}
	}

	/// <summary>
	/// Helper methods for image processing.
	/// </summary>
	class ResourceLoader
	{
		/// <summary>
		/// Retrieves bitmap from manifest resource stream.
		/// </summary>
		/// <param name="resourceName">Resource name.</param>
		/// <returns>Bitmap.</returns>
		public static Bitmap LoadBitmap( string resourceName )
		{
			// The name must be the full manifest name, such as the namespace-qualified one used in
			// InitializeComponent. An unknown name yields a null stream, and constructing the
			// Bitmap then fails.
			return new Bitmap( Assembly.GetExecutingAssembly().GetManifestResourceStream( resourceName ) );
		}

		/// <summary>
		/// Retrieves icon from manifest resource stream.
		/// </summary>
		/// <param name="resourceName">Resource name</param>
		/// <returns>Icon.</returns>
		public static Icon LoadIcon( string resourceName )
		{
			return Icon.FromHandle( LoadBitmap( resourceName ).GetHicon() );
		}
	}
}
