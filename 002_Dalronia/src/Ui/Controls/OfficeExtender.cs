#region Using directives

using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Microsoft.Win32;

using Ui.Rendering;
using OfficeColorScheme = Ui.Rendering.ColorScheme2;

#endregion

namespace Ui.Controls
{
	/// <summary>
	/// Provides Office back colors to extended controls.
	/// </summary>
	[ProvideProperty("Office2007BackColor", typeof(Control))]
	[ProvideProperty("Office2003BackColor", typeof(Control))]
	[System.Drawing.ToolboxBitmap(typeof(OfficeExtender))]
	public class OfficeExtender : Component, IExtenderProvider
	{
		private Hashtable								_extendedControlsOffice2007;
		private Hashtable								_extendedControlsOffice2003;
		private Ui.Rendering.ColorScheme				_colors;
		private OfficeColorScheme						_colorScheme;
		private System.ComponentModel.Container			_designerContainer;

		/// <summary>
		/// Initialize a new instance of the OfficeExtender class.
		/// </summary>
		/// <remarks>
		/// This object can be used outside of Windows Forms Desinger.  
		/// </remarks>
		public OfficeExtender()
		{
			// Initialize controls collection
			_extendedControlsOffice2007 = new Hashtable();
			_extendedControlsOffice2003 = new Hashtable();

			// Color information
			_colors = new Ui.Rendering.ColorScheme();
			_colorScheme = OfficeColorScheme.Blue;
			
			// We need to know if the windows color scheme is modified
			SystemEvents.UserPreferenceChanged +=new UserPreferenceChangedEventHandler(OnUserPreference);
			
			// Initial call the designer
			InitializeComponent();
		}

		/// <summary>
		/// Initialize a new instance of the OfficeExtender class.
		/// </summary>
		/// <param name="container">The container for this component.</param>
		/// <remarks>
		/// This constructor makes it possible to use this component inside
		/// Windows Forms Designer.  
		/// </remarks>
		public OfficeExtender(System.ComponentModel.IContainer container)
		{
			// Initialize controls collection
			_extendedControlsOffice2007 = new Hashtable();	
			_extendedControlsOffice2003 = new Hashtable();

			// Color information
			_colors = new Ui.Rendering.ColorScheme();
			_colorScheme = OfficeColorScheme.Blue;

			// We need to know if the windows color scheme is modified
			SystemEvents.UserPreferenceChanged +=new UserPreferenceChangedEventHandler(OnUserPreference);
			
			// Add to contaner
			container.Add(this);

			// Initial call the designer
			InitializeComponent();
		}

		/// <summary>
		/// Cleanup any resources being used.
		/// </summary>
		/// <param name="disposing">If true, is disposing.</param>
		protected override void Dispose(bool disposing)
		{
			// Perform cleanup
			if (disposing) 
			{
				// Clearing only drops references; the controls keep whatever BackColor was last
				// set.
				_extendedControlsOffice2007.Clear();
				_extendedControlsOffice2003.Clear();

				// SystemEvents is static and would keep this component alive until the handler is
				// removed.
				SystemEvents.UserPreferenceChanged -=new UserPreferenceChangedEventHandler(OnUserPreference);
				
				_colors.Dispose();

				if (_designerContainer != null)
					_designerContainer.Dispose();
			}

			base.Dispose(disposing);
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			_designerContainer = new System.ComponentModel.Container();
		}

		/// <summary>
		/// Gets or sets the color scheme for the control.
		/// </summary>
		public OfficeColorScheme Theme
		{
			get {return _colorScheme;}
			set
			{
				if (_colorScheme != value)
				{
					_colorScheme = value;
												
					ExtenderStyle extenderStyle;					

					// On a theme change every control in the 2003 table is recoloured from the new
					// scheme. modified is true, so a Default2 entry resets BackColor.
					IDictionaryEnumerator officeEnumerator = _extendedControlsOffice2003.GetEnumerator();
					while (officeEnumerator.MoveNext()) 
					{
						extenderStyle = (ExtenderStyle)_extendedControlsOffice2003[officeEnumerator.Key];
						SetKnownColor2007((Control)officeEnumerator.Key, extenderStyle, true);
					}
				}
			}
		}

		/// <summary>
		/// Gets a value indicating if extender should work with a control.
		/// </summary>
		public bool CanExtend(object target)
		{	
			// Do not allow OfficeExtender to extend things of it's same type
			if (target.GetType() == this.GetType())
				return false;
								
			// We only provide properties to extend user controls

			if (target is Control)	
				return true;

			return false;
		}

		/// <summary>
		/// Gets the Office 2007 BackColor of the extended control.
		/// </summary>
		[DefaultValue(false)]
		public ExtenderStyle GetOffice2007BackColor(Control control)
		{
			// Always return a value, either stored or default
			if (_extendedControlsOffice2007.Contains(control))
				return (ExtenderStyle)_extendedControlsOffice2007[control];
			else
			{
				// Reading a control's value records it with Default2, so every queried control
				// joins the table and is revisited on later refreshes.
				_extendedControlsOffice2007.Add(control, ExtenderStyle.Default2);
				return ExtenderStyle.Default2;
			}
		}

		/// <summary>
		/// Sets the Office 2007 BackColor of the extended control.
		/// </summary>
		public void SetOffice2007BackColor(Control control, ExtenderStyle Color)
		{
			// modified tells SetKnownColor whether an earlier value exists, so Default2 resets
			// BackColor only when a colour may have been applied before.
			bool modified = false;

			// Remove any existing reference
			if (_extendedControlsOffice2007.Contains(control))
			{
				modified = true;
				_extendedControlsOffice2007.Remove(control);
			}

			// Add reference and apply the color to the control
			_extendedControlsOffice2007.Add(control,Color);

			SetKnownColor(control, Color, modified);
		}

		/// <summary>
		/// Removes an office 2007 reference
		/// </summary>
		public void ResetOffice2007BackColor(Control control)
		{
			if (_extendedControlsOffice2007.Contains(control))
				_extendedControlsOffice2007.Remove(control);
		}


		/// <summary>
		/// Gets the BackColor of the extended control.
		/// </summary>
		[DefaultValue(false)]
		public ExtenderStyle GetOffice2003BackColor(Control control)
		{
			// Always return a value, either stored or default
			if (_extendedControlsOffice2003.Contains(control))
				return (ExtenderStyle)_extendedControlsOffice2003[control];
			else
			{
				// Reading a control's value records it with Default2, so it is also included in
				// later theme refreshes.
				_extendedControlsOffice2003.Add(control, ExtenderStyle.Default2);
				return ExtenderStyle.Default2;
			}
		}

		/// <summary>
		/// Sets the BackColor of the extended control.
		/// </summary>
		public void SetOffice2003BackColor(Control control, ExtenderStyle Color)
		{
			bool modified = false;

			// Remove any existing reference
			if (_extendedControlsOffice2003.Contains(control))
			{
				modified = true;
				_extendedControlsOffice2003.Remove(control);
			}

			// Add reference and apply the color to the control
			_extendedControlsOffice2003.Add(control,Color);

			// The 2003 property is coloured from the Office 2007 scheme tables for the current
			// Theme.
			SetKnownColor2007(control, Color, modified);
		}

		/// <summary>
		/// Colours come from the system-derived scheme, which OnUserPreference reloads.
		/// </summary>
		private void SetKnownColor(Control control, ExtenderStyle Color, bool modified)
		{
			ExtenderStyle color = Color;
			switch (color)
			{
				case ExtenderStyle.Default2:
					if (modified)
						control.ResetBackColor();
					break;
				case ExtenderStyle.Standard:
					control.BackColor = _colors.StyledBaseColor;
					break;
				case ExtenderStyle.Light:
					control.BackColor = _colors.StyledLightColor;
					break;
				case ExtenderStyle.Dark:
					control.BackColor = _colors.StyledShadowColor;
					break;
				case ExtenderStyle.Shaded:
					control.BackColor = _colors.StyledAccentMidAlt;
					break;

			}
		}

		private void SetKnownColor2007(Control control, ExtenderStyle Color, bool modified)
		{
			ExtenderStyle color = Color;
			switch (color)
			{
				case ExtenderStyle.Default2:
					if (modified)
						control.ResetBackColor();
					break;
				case ExtenderStyle.Standard:
					// The Black scheme uses its border colour for Standard instead of the control
					// border.
					if (_colorScheme != OfficeColorScheme.Black)
						control.BackColor = StyleColors.GetControlBorder(GetOffice2007ColorTable(_colorScheme));
					else 
						control.BackColor = StyleColors.GetBorderColor(GetOffice2007ColorTable(_colorScheme));
					break;
				case ExtenderStyle.Light:
					control.BackColor = StyleColors.GetBorderColor(GetOffice2007ColorTable(_colorScheme));
					break;
				case ExtenderStyle.Dark:
					control.BackColor = StyleColors.GetSeparatorLight(GetOffice2007ColorTable(_colorScheme));
					break;
				case ExtenderStyle.Shaded:
					control.BackColor = StyleColors.GetSeparatorDark(GetOffice2007ColorTable(_colorScheme));
					break;
			}
		}

		/// <summary>
		/// Colours are reset before reapplying, otherwise controls would keep values from before
		/// the system change.
		/// </summary>
		private void OnUserPreference(object sender, UserPreferenceChangedEventArgs e)
		{
			// Reload the colors
			_colors.Reset();

			// Repaint controls with new colors
			ExtenderStyle extenderStyle;					

			IDictionaryEnumerator office2007Enumerator = _extendedControlsOffice2007.GetEnumerator();
			while (office2007Enumerator.MoveNext()) 
			{
				extenderStyle = (ExtenderStyle)_extendedControlsOffice2007[office2007Enumerator.Key];
				SetKnownColor((Control)office2007Enumerator.Key, extenderStyle, true);
			}
		}

		/// <summary>
		/// Any scheme not listed falls back to Blue.
		/// </summary>
		private VisualStyle GetOffice2007ColorTable(OfficeColorScheme colorScheme)
		{
			switch (colorScheme) 
			{
				case OfficeColorScheme.Blue:
					return VisualStyle.Office2007Blue;
				case OfficeColorScheme.Silver:
					return VisualStyle.Office2007Silver;
				case OfficeColorScheme.Black:
					return VisualStyle.Office2007Black;
			}
			return VisualStyle.Office2007Blue;
		}
	}
}
