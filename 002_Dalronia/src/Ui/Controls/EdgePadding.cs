using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;
using System.Drawing.Design;

namespace Ui.Controls
{
	/// <summary>
	/// Represents an instance of a Padding struct, that is, a 
	/// left, top, right, and bottom padding value.
	/// </summary>
	[System.ComponentModel.TypeConverterAttribute(typeof(ExpandableObjectConverter))]
	public class EdgePadding
	{
		// Needed to modify the values without raising event
		private System.Windows.Forms.Padding padding;
		
		/// <summary>
		/// Occurs when one of the padding values changes.
		/// </summary>
		public event EventHandler Changed;

		/// <summary>
		/// Each reset goes through its property setter, so Changed is raised only for an edge whose
		/// starting value was not already zero.
		/// </summary>
		public EdgePadding()
		{
			// Create a padding with no values
			padding = new System.Windows.Forms.Padding();

			// Configure with the default values
			ResetLeft();
			ResetTop();
			ResetRight();
			ResetBottom();
		}

		[Description("Number of pixels to indent the left edge.")]
		[DefaultValue(0)]
		public int Left
		{
			get { return padding.Left; }
			set
			{
				// Negative values are silently ignored, and setting the current value again raises
				// no Changed event.
				if ((value >= 0) && (padding.Left != value))
				{
					padding.Left = value;
					OnChanged();
				}
			}
		}
		
		public void ResetLeft()
		{
			Left = 0;
		}

		[Description("Number of pixels to indent the top edge.")]
		[DefaultValue(0)]
		public int Top
		{
			get { return padding.Top; }
			set
			{
				// Same rule as Left: negative or unchanged values are dropped without an event.
				if ((value >= 0) && (padding.Top != value))
				{
					padding.Top = value;
					OnChanged();
				}
			}
		}
		
		public void ResetTop()
		{
			Top = 0;
		}

		[Description("Number of pixels to indent the right edge.")]
		[DefaultValue(0)]
		public int Right
		{
			get { return padding.Right; }
			set
			{
				if ((value >= 0) && (padding.Right != value))
				{
					padding.Right = value;
					OnChanged();
				}
			}
		}
		
		public void ResetRight()
		{
			Right = 0;
		}

		[Description("Number of pixels to indent the bottom edge.")]
		[DefaultValue(0)]
		public int Bottom
		{
			get { return padding.Bottom; }
			set
			{
				if ((value >= 0) && (padding.Bottom != value))
				{
					padding.Bottom = value;
					OnChanged();
				}
			}
		}
		
		public void ResetBottom()
		{
			Bottom = 0;
		}

		/// <summary>
		/// An empty string leaves the collapsed row of the expandable property grid entry without
		/// summary text.
		/// </summary>
		public override string ToString()
		{
			return string.Empty;
		}
	
		/// <summary>
		/// Reached only after a value has actually changed.
		/// </summary>
		protected virtual void OnChanged()
		{
			// Has anyone registered for the event?
			if (Changed != null)
			{
				// Yes, so raise the event
				Changed(this, EventArgs.Empty);
			}
		}
	}
}
