using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Ui.Controls
{
	/// <summary>
	/// Describes an image button shown on a themed button.
	/// </summary>
	[ToolboxItem(false)]
	public class ImageButton2 : Component
	{
		/// <summary>
		/// These starting values must match the DefaultValue attributes and the Reset methods, or
		/// the designer treats them as changed and serializes them.
		/// </summary>
		private Image image = null;
		private bool enabled = true;
		private bool visible = true;
		private int imagePadding = 3;

		private ThemedButton control;

		public ImageButton2() 
		{
		}
		
        
		/// <summary>
		/// Occurs when the button is clicked
		/// </summary>
		public event EventHandler Click;
			
		[Category("Behavior")]
		[DefaultValue(true)]
		[Description("Indicates whether the button is enabled.")]
		public bool Enabled
		{
			get { return enabled; }
			set
			{
				// Changed fires only on a real change, so assigning the same value causes no
				// repaint.
				if (enabled != value)
				{
					enabled = value;
					OnChanged(EventArgs.Empty);
				}
			}
		}

		public void ResetEnabled()
		{
			this.Enabled = true;
		}

		[Category("Behavior")]
		[DefaultValue(true)]
		[Description("Determines whether the button is visible or hidden.")]
		public bool Visible
		{
			get { return visible; }
			set
			{
				if (visible != value)
				{
					visible = value;
					OnChanged(EventArgs.Empty);
				}
			}
		}
		
		public void ResetVisible()
		{
			this.Visible = true;
		}

		[Category("Appearance")]
		[DefaultValue(null)]
		[Description("The image for display.")]
		public Image Image
		{
			get { return image; }
			set
			{
				// Images are compared by reference, so a different Image instance with the same
				// pixels still raises Changed.
				if (image != value)
				{
					image = value;
					OnChanged(EventArgs.Empty);
				}
			}
		}
		
		public void ResetImage()
		{
			this.Image = null;
		}

		[Category("Appearance")]
		[DefaultValue(3)]
		[Description("Defines the border space around the image.")]
		public int ImagePadding
		{
			get { return imagePadding; }
			set
			{
				// Unlike the edge padding, any integer is accepted here, including negative
				// values.
				if (imagePadding != value)
				{
					imagePadding = value;
					OnChanged(EventArgs.Empty);
				}
			}
		}
		
		public void ResetImagePadding()
		{
			this.ImagePadding = 3;
		}
		
		/// <summary>
		/// Perform a button <see cref="Click"/> event as if the button was pressed by the user.
		/// </summary>
		public void PerformClick()
		{
			// Raises Click directly, without looking at Enabled or Visible.
			OnClick(EventArgs.Empty);
		}
		
		/// <summary>
		/// Gets and sets the owner <see cref="Control"/> reference.
		/// </summary>
		internal ThemedButton Control
		{
			// Assigned by the owning button; this class only stores the reference.
			get { return control; }
			set { control = value; }
		}

		/// <summary>
		/// Raises the <see cref="Click"/> event.
		/// </summary>
		/// <param name="e"></param>
		protected virtual void OnClick(EventArgs e)
		{
			if (Click != null)
				Click(this, e);
		}
		
		/// <summary>
		/// Raises the <see cref="Changed"/> event.
		/// </summary>
		/// <param name="e"></param>
		protected virtual void OnChanged(EventArgs e)
		{
			if (Changed != null)
				Changed(this, e);
		}

		/// <summary>
		/// Occurs when a value on the button that requires the control to repaint has changed.
		/// </summary>
		public event EventHandler Changed;
	}
}
