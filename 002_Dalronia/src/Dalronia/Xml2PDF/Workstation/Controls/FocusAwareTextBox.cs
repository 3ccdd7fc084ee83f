/*
 * A TextBox whose text and colors follow a ThemeColors scheme. On every focus change it takes the
 * text, back color and fore color for the Focused or Unfocused variant from the scheme. While it
 * is focused, user edits are pushed back into the scheme's Text. A Changed raised by the scheme
 * reloads the text, and the updatingText flag stops text written during a focus change from being
 * copied back into the scheme.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using Dalronia.Xml2PDF.Workstation.Utils;

namespace Dalronia.Xml2PDF.Workstation.Controls
{
    internal class FocusAwareTextBox : TextBox
    {
        private ThemeColors colorScheme;
        private bool updatingText;

        public FocusAwareTextBox()
        {
            InitializeComponent();
            InitializeColors();
            AttachEventHandlers();
        }

        private void InitializeColors()
        {
            // The scheme is built from the control's current colors plus LightPink and LightGray,
            // so this runs after InitializeComponent has set up the control.
            colorScheme = new ThemeColors(ForeColor, ForeColor, BackColor, Color.FromKnownColor(KnownColor.LightPink), ForeColor, Color.FromKnownColor(KnownColor.LightGray));
        }

        private void AttachEventHandlers()
        {
            // Enter/Leave and GotFocus/LostFocus all go to one handler, so it can run more than
            // once per focus change. It reads Focused each time, so the repeated runs give the
            // same result.
            this.Enter += HandleFocusChanged;
            this.Leave += HandleFocusChanged;
            this.GotFocus += HandleFocusChanged;
            this.LostFocus += HandleFocusChanged;
            this.TextChanged += HandleTextChanged;

            colorScheme.Changed += new ThemeColors.ChangedCallback(HandleSchemeChanged);
        }

        private void HandleFocusChanged(object sender, EventArgs e)
        {
            ThemeColors.Variant variant =
                Focused ? ThemeColors.Variant.Focused : ThemeColors.Variant.Unfocused;

            // Set so that the TextChanged raised by the Text assignment below is ignored instead
            // of being stored into the scheme.
            updatingText = true;

            Text = colorScheme.GetText(variant);
            BackColor = colorScheme.GetSecondaryColor(variant);
            ForeColor = colorScheme.GetPrimaryColor(variant);

            updatingText = false;
        }

        private void HandleTextChanged(object sender, EventArgs e)
        {
            // Edits made while unfocused, or made by the focus handler itself, are not copied into
            // the scheme. Past this guard the variant is always Focused.
            if (!Focused || updatingText)
                return;

            ThemeColors.Variant variant =
                Focused ? ThemeColors.Variant.Focused : ThemeColors.Variant.Unfocused;

            colorScheme.Text = Text;
            BackColor = colorScheme.GetSecondaryColor(variant);
            ForeColor = colorScheme.GetPrimaryColor(variant);
        }

        private void HandleSchemeChanged()
        {
            Text = ColorScheme.GetText(
                Focused ? ThemeColors.Variant.Focused : ThemeColors.Variant.Unfocused);
        }

        public ThemeColors ColorScheme
        {
            get { return colorScheme; }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #region Windows Form Designer generated code

        private System.ComponentModel.IContainer components = null;

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
        #endregion
    }
}
