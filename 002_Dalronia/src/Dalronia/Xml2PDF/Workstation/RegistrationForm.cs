/*
 * A dialog that shows the machine code and checks the serial number as the user types it. Each
 * text change reruns UpdateControls, which sets the Register button, the check icon, the warning
 * panel and the text box colour from two ConfigValidator checks. The caller reads SerialNumber
 * after the dialog closes with OK through Register.
 */
using System;
using System.Windows.Forms;
using System.Drawing;


namespace Dalronia.Xml2PDF.Workstation
{
    /// <summary>
    /// Provides a form for the user, which simplifies registration.
    /// </summary>
    internal partial class RegistrationForm : Form
    {
        #region Constructor

        /// <summary>
        /// Default instance constructor.
        /// </summary>
        public RegistrationForm()
        {
            InitializeComponent();

            InitControls();

            UpdateControls();
        }

        #endregion Constructor

        #region Property

        /// <summary>
        /// Gets a serial number that was entered by the user.
        /// </summary>
        public string SerialNumber
        {
            get { return textBoxSerialNumber.Text; }
        }

        #endregion Property

        #region Fields

        /// <summary>
        /// Starts true because the panel is visible in the designer layout. The first
        /// UpdateControls call with empty text therefore hides it and shrinks the form.
        /// </summary>
        bool    isInvalidSerialVisible = true;

        #endregion Fields

        #region Init Controls/Handlers

        void InitControls()
        {
            Text = "Register " + Application.ProductName;

            textBoxHardwareKey.Text = Licensing.LicenseKeyValidator.ComputeMachineCode();
        }

        void textBoxSerialNumber_TextChanged(object sender, EventArgs e)
        {
            UpdateControls();
        }

        void UpdateControls()
        {
            // The first check marks the text as entered and chooses between the two colours. Only
            // the second check enables Register. The warning shows only when the first check
            // passes and the second fails.
            bool isKeyEntered = Utils.ConfigValidator.IsValidStylesheet(textBoxSerialNumber.Text);
            bool isKeyValid = Utils.ConfigValidator.TryLoadPath(textBoxSerialNumber.Text);

            buttonRegister.Enabled = isKeyValid;
            pictureBoxValidSerial.Visible = isKeyValid;

            SetVisible_InvalidSerialWarning(isKeyEntered && !isKeyValid);

            if (isKeyEntered)
            {
                textBoxSerialNumber.BackColor = 
                    isKeyValid ?
                        Color.PaleGreen :
                        Color.MistyRose;
            }
            else
            {
                textBoxSerialNumber.BackColor = SystemColors.Window;
            }
        }

        #endregion

        #region Invalid Serial Notification

        void SetVisible_InvalidSerialWarning(bool isVisible)
        {
            if (isInvalidSerialVisible != isVisible)
            {
                // Example: the 38 px panel plus a 6 px gap gives 44, so the form grows by 44 when
                // the warning appears and shrinks by 44 when it hides. The guard above keeps
                // repeated calls with the same value from resizing the form again.
                int offset = panelInvalidSerial.Height + 6;

                if (!isVisible) 
                    offset *= -1;

                Height += offset;

                panelInvalidSerial.Visible = isVisible;

                isInvalidSerialVisible = isVisible;
            }
        }

        #endregion Invalid Serial Notification
    }
}
