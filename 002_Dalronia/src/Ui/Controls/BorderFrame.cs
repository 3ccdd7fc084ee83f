/*
 * Hosts one StatusPanel inset two pixels from each edge and paints a border around it. The
 * border's look comes from the panel's Border setting and the owning PanelBar's Style. Assigning
 * Content swaps the child and lays it out. Each resize lays the child out again and invalidates so
 * the border is redrawn at the new size. CustomBackgroundPaint subscribers draw after the default
 * background.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using Crownwood.DotNetMagic.Painting;

namespace Ui.Controls
{	
	/// <summary>
	/// Frame that hosts a status panel and draws its border.
	/// </summary>
	[ToolboxItem(false)]
	internal class BorderFrame : System.Windows.Forms.Panel
	{
		// Public variables
		public event System.Windows.Forms.PaintEventHandler CustomBackgroundPaint;

		#region Instance variables
		/// <summary>
		/// Owner whose Style and StyleSettings choose the border colour; set once in the
		/// constructor and read on every paint.
		/// </summary>
		private PanelBar panelBar;
		private StatusPanel content;
		#endregion

		public BorderFrame(PanelBar ctl)
		{
			// Setup double buffering optimized redraw style
			SetStyle(System.Windows.Forms.ControlStyles.UserPaint | 
					 System.Windows.Forms.ControlStyles.AllPaintingInWmPaint | 
					 System.Windows.Forms.ControlStyles.OptimizedDoubleBuffer 
					, true);

			// Remember references
			panelBar = ctl;
			
			// No panels
			content = null;
		}
		
		public StatusPanel Content
		{
			get{return content;}
			
			set
			{
				// Assigning the same panel again does nothing; a new panel replaces the old child,
				// so at most one StatusPanel is hosted at a time.
				if (content != value) 
				{
					if (content != null)
						Controls.Remove(content);

					content = value;
					
					if (content != null)
					{
						// Docking is cleared so the bounds set by LayoutContent are not overridden
						// by the layout engine.
						content.Dock = System.Windows.Forms.DockStyle.None;
						Controls.Add(content);
					}
					
					LayoutContent();
				}
			}
		}

		protected override void OnResize(System.EventArgs e)
		{
			LayoutContent();
			
			// The border is drawn from ClientRectangle, so the whole frame must be repainted after
			// a size change.
			Invalidate();
			
			base.OnResize(e);
		}

		protected override void OnPaintBackground(System.Windows.Forms.PaintEventArgs e)
		{
			base.OnPaintBackground(e);

			if (CustomBackgroundPaint != null)
				CustomBackgroundPaint(this, e);
		}

		protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
		{
			base.OnPaint(e);

			if (content != null)
			{
				// Fallback colour for styles not named below; Tiled and Plain take the configured
				// border colour, while Gradient, Standard and Glass use Transparent.
				System.Drawing.Color color = System.Windows.Forms.ControlPaint.Light(BackColor);

				BorderStyle2 border = content.Border;

				switch (panelBar.Style)
				{
					case VisualStyle.Tiled:
					case VisualStyle.Plain:
						color = panelBar.StyleSettings.BorderColor;
						break;
					case VisualStyle.Gradient:
					case VisualStyle.Standard:
					case VisualStyle.Glass:
						color = System.Drawing.Color.Transparent;
						break;
				}

				switch(border)
				{
					case BorderStyle2.Sunken:
						System.Windows.Forms.ControlPaint.DrawBorder(e.Graphics, ClientRectangle, color, System.Windows.Forms.ButtonBorderStyle.Inset);
						break;
					case BorderStyle2.Raised:
						System.Windows.Forms.ControlPaint.DrawBorder(e.Graphics, ClientRectangle, color, System.Windows.Forms.ButtonBorderStyle.Outset);
						break;
					case BorderStyle2.Dotted:
						System.Windows.Forms.ControlPaint.DrawBorder(e.Graphics, ClientRectangle, color, System.Windows.Forms.ButtonBorderStyle.Dotted);
						break;
					case BorderStyle2.Dashed:
						System.Windows.Forms.ControlPaint.DrawBorder(e.Graphics, ClientRectangle, color, System.Windows.Forms.ButtonBorderStyle.Dashed);
						break;
					case BorderStyle2.Solid:
						// With Gradient, Standard or Glass the pen is Transparent, so the
						// rectangle leaves no visible mark; only styles outside the five listed
						// reach the default branch and get a dark solid border.
						switch (panelBar.Style) 
						{
							case VisualStyle.Tiled:
							case VisualStyle.Plain:
							case VisualStyle.Gradient:
							case VisualStyle.Standard:
							case VisualStyle.Glass:
								using (System.Drawing.Pen pen = new System.Drawing.Pen(color)) 
								{
									// Width - 1 and Height - 1 keep the one-pixel outline's right
									// and bottom edges inside the client area.
									e.Graphics.DrawRectangle(pen, 0, 0, Width - 1, Height - 1);
								}
								break;

							default:
								System.Windows.Forms.ControlPaint.DrawBorder(e.Graphics, ClientRectangle, 
									System.Windows.Forms.ControlPaint.Dark(BackColor), 
									System.Windows.Forms.ButtonBorderStyle.Solid);
								break;
						}
						break;
				}
			}
		}

		private void LayoutContent()
		{
			// An inset of 2 on every side leaves room for the border: a 100x20 frame puts the
			// panel at (2,2), sized 96x16.
			if (content != null)
				content.SetBounds(2, 2, Width - 4, Height - 4);
		}
	}
}
