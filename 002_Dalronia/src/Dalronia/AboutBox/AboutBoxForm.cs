/*
 * Shows a borderless About window centred on screen over a resource bitmap, with five labels
 * filled from the constructor's arguments. A click on the form or on any plain label closes it,
 * and a click on the link label passes its text to Process.Start.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

namespace Dalronia.AboutBox
{
    // Form for About Box
    public class AboutBoxForm : Form
    {
        private IContainer components;
        private Label labelProduct;
        private Label labelCopyright;
        private Label labelRegistrationState;
        private LinkLabel linkLabelProductWebSite;
        private Label labelRemark;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            labelProduct = new Label();
            labelCopyright = new Label();
            labelRegistrationState = new Label();
            linkLabelProductWebSite = new LinkLabel();
            labelRemark = new Label();
            SuspendLayout();
            // 
            // labelProduct
            // 
            labelProduct.AutoSize = true;
            labelProduct.BackColor = Color.Transparent;
            labelProduct.Location = new Point(179, 106);
            labelProduct.Margin = new Padding(3, 0, 3, 3);
            labelProduct.Name = "labelProduct";
            labelProduct.Size = new Size(44, 13);
            labelProduct.TabIndex = 1;
            labelProduct.Text = "Product";
            labelProduct.Click += CloseOnClick;
            // 
            // labelCopyright
            // 
            labelCopyright.AutoSize = true;
            labelCopyright.BackColor = Color.Transparent;
            labelCopyright.Location = new Point(179, 122);
            labelCopyright.Margin = new Padding(3, 0, 3, 3);
            labelCopyright.Name = "labelCopyright";
            labelCopyright.Size = new Size(51, 13);
            labelCopyright.TabIndex = 1;
            labelCopyright.Text = "Copyright";
            labelCopyright.Click += CloseOnClick;
            // 
            // labelRegistrationState
            // 
            labelRegistrationState.AutoSize = true;
            labelRegistrationState.BackColor = Color.Transparent;
            labelRegistrationState.Location = new Point(179, 138);
            labelRegistrationState.Margin = new Padding(3, 0, 3, 3);
            labelRegistrationState.Name = "labelRegistrationState";
            labelRegistrationState.Size = new Size(91, 13);
            labelRegistrationState.TabIndex = 1;
            labelRegistrationState.Text = "Registration State";
            labelRegistrationState.Click += CloseOnClick;
            // 
            // linkLabelProductWebSite
            // 
            linkLabelProductWebSite.AutoSize = true;
            linkLabelProductWebSite.BackColor = Color.Transparent;
            linkLabelProductWebSite.Location = new Point(179, 154);
            linkLabelProductWebSite.Margin = new Padding(3, 0, 3, 3);
            linkLabelProductWebSite.Name = "linkLabelProductWebSite";
            linkLabelProductWebSite.Size = new Size(91, 13);
            linkLabelProductWebSite.TabIndex = 2;
            linkLabelProductWebSite.TabStop = true;
            linkLabelProductWebSite.Text = "Product Web Site";
            linkLabelProductWebSite.Click += OpenProductWebSite;
            // 
            // labelRemark
            // 
            labelRemark.BackColor = Color.Transparent;
            labelRemark.Location = new Point(179, 170);
            labelRemark.Name = "labelRemark";
            labelRemark.Size = new Size(178, 36);
            labelRemark.TabIndex = 1;
            labelRemark.Text = "Remark";
            labelRemark.Click += CloseOnClick;
            // 
            // Xml2PDFAboutBox
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            BackgroundImage = ResourceImages.LoadBitmap("Dalronia.AboutBox.Xml2PDF_About_Box.png");
            BackgroundImageLayout = ImageLayout.Center;
            ClientSize = new Size(396, 228);
            ControlBox = false;
            Controls.Add(linkLabelProductWebSite);
            Controls.Add(labelRemark);
            Controls.Add(labelRegistrationState);
            Controls.Add(labelCopyright);
            Controls.Add(labelProduct);
            DoubleBuffered = true;
            FormBorderStyle = FormBorderStyle.None;
            Name = "Xml2PDFAboutBox";
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Xml2PDF About Box";
            TransparencyKey = SystemColors.Control;
            Click += CloseOnClick;
            ResumeLayout(false);
            PerformLayout();
        }

        public AboutBoxForm(string product, string copyright, string registrationState, string productWebSite, string remark)
        {
            // Must come first, as the label fields stay null until InitializeComponent creates
            // them.
            InitializeComponent();
            labelProduct.Text = product;
            labelCopyright.Text = copyright;
            labelRegistrationState.Text = registrationState;
            linkLabelProductWebSite.Text = productWebSite;
            labelRemark.Text = remark;
        }

        private void CloseOnClick(object sender, EventArgs e)
        {
            Close();
        }

        private void OpenProductWebSite(object sender, EventArgs e)
        {
            try
            {
                // Exceptions are swallowed, so a failed launch leaves the box open silently.
                Process.Start(linkLabelProductWebSite.Text);
            }
            catch
            {
            }
        }
    }
}
