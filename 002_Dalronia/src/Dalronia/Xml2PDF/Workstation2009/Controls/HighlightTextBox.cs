/*
 * A text box whose text and colors come from a ThemeProfile, chosen by whether the box has focus.
 * Focus events reapply the Active or Inactive values, edits made while focused are written back to
 * the profile, and a Changed event from the profile reloads the text. The updating flag stops the
 * text set during a focus change from being stored back into the profile.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using Dalronia.Xml2PDF.Workstation2009.Utils;

namespace Dalronia.Xml2PDF.Workstation2009.Controls
{
	internal class HighlightTextBox : TextBox
	{
		private System.ComponentModel.IContainer components;
		private ThemeProfile scheme;
		private Boolean updating;

		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null )
				components.Dispose();
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
		}

		public HighlightTextBox()
		{
			InitializeComponent();
			InitializeScheme();
			AttachEvents();
		}

		private void InitializeScheme()
		{
			// The colors are captured from the box as it is at construction, plus LightPink and
			// LightGray.
			scheme = new ThemeProfile( this.ForeColor, this.ForeColor, this.BackColor, Color.FromKnownColor( KnownColor.LightPink ), this.ForeColor, Color.FromKnownColor( KnownColor.LightGray ) );
		}
		private void AttachEvents()
		{
			this.Enter      += new EventHandler( HandleFocusChanged );
			this.Leave      += new EventHandler( HandleFocusChanged );
			this.GotFocus   += new EventHandler( HandleFocusChanged );
			this.LostFocus  += new EventHandler( HandleFocusChanged );
			this.TextChanged+= new EventHandler( HandleTextChanged );

			// Scheme returns the scheme field, so InitializeScheme must run before AttachEvents or
			// this line would dereference null.
			Scheme.Changed += new ThemeProfile.ChangedHandler( HandleSchemeChanged );
		}

		private void HandleFocusChanged( Object sender, EventArgs e )
		{
			// All four focus events share this handler, so it may run several times per focus
			// change; each run just reapplies the values for the current Focused state.
			ThemeProfile.Emphasis emphasis = Focused ? ThemeProfile.Emphasis.Active : ThemeProfile.Emphasis.Inactive;

			updating     = true;
			      Text       = scheme.GetText( emphasis );
			      BackColor  = scheme.GetBackColor( emphasis );
			      ForeColor  = scheme.GetForeColor( emphasis );
			updating     = false;
		}

		private void HandleTextChanged( Object sender, EventArgs e )
		{
			if( !Focused || updating ) return;

			// Focused is already known to be true here, so emphasis is always Active.
			ThemeProfile.Emphasis emphasis = Focused ? ThemeProfile.Emphasis.Active : ThemeProfile.Emphasis.Inactive;

			scheme.Text = Text;
			      BackColor  = scheme.GetBackColor( emphasis );
			      ForeColor  = scheme.GetForeColor( emphasis );
		}

		private void HandleSchemeChanged()
		{
			// This assignment is not wrapped in updating, so while focused HandleTextChanged runs
			// and stores the same text back into scheme.Text.
			Text = scheme.GetText( Focused ? ThemeProfile.Emphasis.Active : ThemeProfile.Emphasis.Inactive );
		}

		public ThemeProfile Scheme
		{
			get { return scheme; }
		}
	}
}
