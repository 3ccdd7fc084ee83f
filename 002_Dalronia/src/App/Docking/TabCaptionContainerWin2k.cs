/*
 * Three button-derived panels paint their background as the matching slice of their owning
 * caption's gradient, so a panel placed on the caption blends into it. Each one moves the
 * caption's client rectangle into its own coordinates and picks its colours from the caption
 * target's focus. The gradient runs left to right when the parent docks left, otherwise top to
 * bottom. The panels differ only in where their colours come from: style colour helpers, the
 * caption's Colors scheme with a bell-shaped blend, or fixed system colours.
 */
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using Ui.Controls;
using Ui.Rendering;

namespace App.Docking
{
	[ToolboxItem(false)]
	public class CaptionBackgroundPanel : ThemedButton
	{
		private OfficeCaption _main;
		
		public CaptionBackgroundPanel(OfficeCaption main)
		{
			_main = main;
		}

		protected override void OnPaintBackground(PaintEventArgs e)
		{
			Rectangle rect = _main.ClientRectangle;
			
			// Offsetting by the panel's position lines the brush up with the caption's gradient,
			// while the fill covers only the panel's own area. Example: a panel at Left 150 gets a
			// brush rectangle starting at x -150.
			rect.X -= Left;
			rect.Y -= Top;

			Color lightColor;
			Color darkColor;
			
			// Has the target got the focus?
			bool focused = false; 
			if (_main.Target != null)
				focused = _main.Target.ContainsFocus;

			if (focused)
			{
				if (_main.Manager.UseStyleActiveBack)
				{
					lightColor = StyleColors.GetCaptionActiveStart(_main.Manager.Style);
					darkColor = StyleColors.GetCaptionActiveEnd(_main.Manager.Style);
				}
				else
				{
					lightColor = ControlPaint.Light(_main.Manager.ActiveBackColor);
					darkColor = ControlPaint.Dark(_main.Manager.ActiveBackColor);
				}
			}
			else
			{
				if (_main.Manager.DefaultBackColor)
				{
					lightColor = StyleColors.GetCaptionInactiveStart(_main.Manager.Style);
					darkColor = StyleColors.GetCaptionInactiveEnd(_main.Manager.Style);
				}
				else
				{
					lightColor = ControlPaint.Light(_main.Manager.BackColor);
					darkColor = ControlPaint.Dark(_main.Manager.BackColor);
				}
			}

			float angle = 90f;
			if ((Parent != null) && (Parent.Dock == DockStyle.Left))
				angle = 0f;

			// LinearGradientBrush rejects a rectangle with no width or height, so painting is
			// skipped when the caption has no area.
			if (rect.Width > 0 && rect.Height > 0)
				using(LinearGradientBrush lgb = new LinearGradientBrush(rect, lightColor, darkColor, angle))
					e.Graphics.FillRectangle(lgb, ClientRectangle);
		}
	}

	[ToolboxItem(false)]
	public class ThemedCaptionBackground : ThemedButton
	{
		private Office2003Caption _main;
		
		public ThemedCaptionBackground(Office2003Caption main)
		{
			_main = main;
		}

		protected override void OnPaintBackground(PaintEventArgs e)
		{
			Rectangle rect = _main.ClientRectangle;
			
			rect.X -= Left;
			rect.Y -= Top;

			Color lightColor;
			Color darkColor;
			
			// Has the target got the focus?
			bool focused = false; 
			if (_main.Target != null)
				focused = _main.Target.ContainsFocus;

			if (focused)
			{
				if (_main.Manager.UseStyleActiveBack)
				{
					lightColor = _main.Colors.StyledLowShadeAlt;
					darkColor = _main.Colors.StyledHighlightBis;
				}
				else
				{
					lightColor = ControlPaint.Light(_main.Manager.ActiveBackColor);
					darkColor = ControlPaint.Dark(_main.Manager.ActiveBackColor);
				}
			}
			else
			{
				if (_main.Manager.DefaultBackColor)
				{
					lightColor = _main.Colors.StyledLowShade;
					darkColor = _main.Colors.StyledHighlightAlt;
				}
				else
				{
					lightColor = ControlPaint.Light(_main.Manager.BackColor);
					darkColor = ControlPaint.Dark(_main.Manager.BackColor);
				}
			}

			float angle = 90f;
			if ((Parent != null) && (Parent.Dock == DockStyle.Left))
				angle = 0f;

			if (rect.Width > 0 && rect.Height > 0)
				using(LinearGradientBrush lgb = new LinearGradientBrush(rect, lightColor, darkColor, angle))
				{
					// Focus and scale of 1.0 put the full end colour at the far edge, with a
					// bell-shaped fall-off toward the start.
					lgb.SetSigmaBellShape(1.0f, 1.0f);
					e.Graphics.FillRectangle(lgb, ClientRectangle);
				}
		}
	}

	[ToolboxItem(false)]
	public class PlainCaptionBackground : ThemedButton
	{
		private StandardCaption _main;
		
		public PlainCaptionBackground(StandardCaption main)
		{
			_main = main;
		}

		protected override void OnPaintBackground(PaintEventArgs e)
		{
			Rectangle rect = _main.ClientRectangle;
			
			rect.X -= Left;
			rect.Y -= Top;

			// Has the target got the focus?
			bool focused = false; 
			if (_main.Target != null)
				focused = _main.Target.ContainsFocus;

			// Unfocused panels widen the brush rectangle by 15 pixels; light and dark are the same
			// colour in that case, so the fill is flat.
			if (!focused)
				rect.Width += 15;

			Color light, dark;

			if (focused)
			{
				light = ControlPaint.Light(SystemColors.Highlight);
				dark = SystemColors.Highlight;
			}
			else
			{
				// An even mix of the control and control-dark system colours.
				light = dark = ColorHelper.MixColors(SystemColors.Control, 0.5f, SystemColors.ControlDark, 0.5f);
			}

			float angle = 90f;
			if ((Parent != null) && (Parent.Dock == DockStyle.Left))
				angle = 0f;

			if (rect.Width > 0 && rect.Height > 0)
				using(LinearGradientBrush lgb = new LinearGradientBrush(rect, light, dark, angle))
					e.Graphics.FillRectangle(lgb, ClientRectangle);
		}
	}
}
