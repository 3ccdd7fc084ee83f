/*
 * Paints a docked border strip with one or two solid lines along one edge, chosen by Dock. Colors
 * start as shades of BackColor and are replaced by the style palette only when BackColor is the
 * system control color. Construction is passed straight to SplitterBar.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Ui.Rendering;

namespace Ui.Controls
{
	[ToolboxItem(false)]
	public class DockBorderControl: SplitterBar
	{
		public DockBorderControl(Orientation2 orientation, IControlStyle style) : base(orientation, style)
		{
		}
			
		protected override void OnPaint(PaintEventArgs e)
		{
			// These BackColor shades remain for any style not listed in the switch below.
			Color outerColor = ControlPaint.Dark(BackColor);
			Color innerColor = ControlPaint.DarkDark(BackColor);
			Color innerBorderColor = ControlPaint.LightLight(BackColor);
			
			// A custom BackColor skips the palette and keeps the derived shades.
			if (BackColor == SystemColors.Control) 
			{
				switch (Style) 
				{
					case VisualStyle.MenuItem:
					case VisualStyle.IDE2005: 
						outerColor  = Colors.ToolStripContentPanelGradientBegin;
						innerColor  = Colors.ToolStripContentPanelGradientEnd;
						innerBorderColor = innerColor;
						break;
					case VisualStyle.Office2007Blue:
					case VisualStyle.Office2007Silver:
					case VisualStyle.Office2007Black:
						outerColor  = StyleColors.StripeGradientEnd(Style);
						innerColor  = StyleColors.ControlLightStripeGradientEnd(Style);
						innerBorderColor = outerColor;
						break;
				}
			}

			// Right and Bottom draw two lines on the last two pixels; Left and Top draw one line
			// one pixel in; other Dock values draw nothing.
			switch (Dock) 
			{
				case DockStyle.Right:
				{
					using (Pen outer = new Pen(outerColor)) 
					{
						using (Pen inner = new Pen(innerColor)) 
						{
							// With Width 5, outer lands at x=3 and inner at x=4.
							e.Graphics.DrawLine(outer, Width - 2, 0, Width - 2, Height);
							e.Graphics.DrawLine(inner, Width - 1, 0, Width - 1, Height);
						}
					}
				}
				break;
				case DockStyle.Left: 
				{
					using (Pen innerBorder = new Pen(innerBorderColor)) 
					{
						e.Graphics.DrawLine(innerBorder, 1, 0, 1, Height);
					}
				}
				break;
				case DockStyle.Bottom: 
				{
					using (Pen outer = new Pen(outerColor)) 
					{
						using (Pen inner = new Pen(innerColor)) 
						{
							e.Graphics.DrawLine(outer, 0, Height - 2, Width, Height - 2);
							e.Graphics.DrawLine(inner, 0, Height - 1, Width, Height - 1);
						}
					}
				}
				break;
				case DockStyle.Top:
				{
					using (Pen innerBorder = new Pen(innerBorderColor)) 
					{
						e.Graphics.DrawLine(innerBorder, 0, 1, Width, 1);
					}
				}
				break;
			}
		}
	}
}
