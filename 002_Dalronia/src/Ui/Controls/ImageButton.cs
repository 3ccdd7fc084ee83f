/*
 * Holds the state of a non-visual image button: its image, enabled and visible flags, and the
 * spacing around the image, for a BrowseButton host referenced through Control. Each property
 * setter raises StateChanged, but only when the value actually changes, so a host can redraw on
 * that event. Click is raised only through PerformClick. The DefaultValue attributes and the
 * matching Reset methods give the designer its defaults.
 */
using System;
using System.ComponentModel;
using System.Drawing;

namespace Ui.Controls
{
	[ToolboxItem(false)]
	internal class ImageButton : System.ComponentModel.Component
	{
		private Image image;
		private bool enabled = true;
		private bool visible = true;
		private int borderSpace = 3;

		private BrowseButton control;

		public event System.EventHandler Click;
		public event System.EventHandler StateChanged;

		public ImageButton()
			:
			base()
		{
			image = null;
		}

		#region Properties

		[DefaultValue(true)]
		[Category("Behavior")]
		[Description("Indicates whether the button is enabled.")]
		public bool Enabled 
		{
			get 
			{
				return enabled;
			}
			set 
			{
				// Equal values raise no event, so assigning the same value repeatedly does not
				// trigger redraws.
				if(enabled != value)
				{
					enabled = value;
					OnStateChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// The Reset methods go through the property setters, so a reset that changes the value
		/// also raises StateChanged.
		/// </summary>
		public void ResetEnabled()
		{
			Enabled = true;
		}

		/// <summary>
		/// Determines whether the button is visible or hidden.
		/// </summary>
		/// <value>True if visible, False if hidden.</value>
		[Category("Behavior")]
		[DefaultValue(true)]
		[Description("Determines whether the button is visible or hidden.")]
		public bool Visible 
		{
			get 
			{
				return visible;
			}
			set 
			{
				if(visible != value)
				{
					visible = value;
					OnStateChanged(EventArgs.Empty);
				}
			}
		}

		public void ResetVisible()
		{
			Visible = true;
		}

		/// <summary>
		/// Sets or returns the image associated with the button.
		/// </summary>
		[Category("Appearance")]
		[DefaultValue(null)]
		[Description("The image for display.")]
		public Image Image 
		{
			get 
			{
				return image;
			}
			set 
			{
				// Images are compared by reference, so assigning a different Image object with
				// identical pixels still raises StateChanged.
				if(image != value)
				{
					image = value;
					OnStateChanged(EventArgs.Empty);
                }
			}
		}

		public void ResetImage()
		{
			Image = null;
		}

		/// <summary>
		/// The default of 3 is kept in three places: the field initializer, this attribute and
		/// ResetBorderSpace.
		/// </summary>
		[DefaultValue(3)]
		[Category("Appearance")]
		[Description("Defines the border space around the image.")]
		public int BorderSpace 
		{
			get 
			{
				return borderSpace;
			}
			set 
			{
				if(borderSpace != value)
				{
					borderSpace = value;
					OnStateChanged(EventArgs.Empty);
				}
			}
		}

		public void ResetBorderSpace()
		{
			BorderSpace = 3;
		}

		#endregion		

		#region Methods

		public void PerformClick()
		{
			OnClick(EventArgs.Empty);
		}

		#endregion
		#region Internal Properties

		/// <summary>
		/// Setting the host reference raises no StateChanged.
		/// </summary>
		internal BrowseButton Control 
		{
			get 
			{
				return control;
			}
			set 
			{
				control = value;
			}
		}

		#endregion
		#region Virtual Methods

		protected virtual void OnClick(EventArgs e)
		{
			// With no subscribers the delegate is null, hence the check.
			if(Click != null)
				Click(this, e);
		}

		protected virtual void OnStateChanged(EventArgs e)
		{
			if(StateChanged != null)
				StateChanged(this, e);
		}

		#endregion
	}
}
