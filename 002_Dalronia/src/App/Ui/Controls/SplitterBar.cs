using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using Crownwood.DotNetMagic.Win32;

namespace App.Ui.Controls
{
	/// <summary>
	/// The actual passive splitter control the user sees.
	/// </summary>
	[ToolboxItem( false )]
	internal class SplitterBar : Control
	{
		/// <summary>
		/// The List size of a flat BorderStyle item.
		/// </summary>
		private static int FlatLength = 4;

		/// <summary>
		/// The List size of a 3D BorderStyle item.
		/// </summary>
		private static int ThickLength = 6;

		/// <summary>
		/// Are we tracking a splitter now?
		/// </summary>
		private bool tracking;

		/// <summary>
		/// Where is the mouse? (Screen coordinates).
		/// </summary>
		private Point dragStart;

		/// <summary>
		/// Where is the mouse? (Screen coordinates, but (if fixed) adjusted for size).
		/// </summary>
		private Point dragPoint;

		/// <summary>
		/// The bounds of the drag (screen coordinates).
		/// </summary>
		private Rectangle dragBounds;

		/// <summary>
		/// Last place we tracked.
		/// </summary>
		private Rectangle lastFrame;

		private App.Ui.Styling.VisualStyle style;
		private App.Ui.Styling.Orientation2 direction;

		/// <summary>
		/// By acting as a friend, and calling into a non-public
		/// API for Splitter, we can get all of the benefits of
		/// implementing the drag behavior in one place.
		/// </summary>
		private SplitBarOwner owner;
		private App.Ui.Styling.BrushCache brushCache;

		public SplitterBar( App.Ui.Styling.Orientation2 initialDirection, SplitBarOwner splitOwner )
		{
			direction = initialDirection;
			tracking = false;
			owner = splitOwner;
			brushCache = new App.Ui.Styling.BrushCache();
			style = App.Ui.Styling.VisualStyle.Office2007Blue;

			this.BackColor = owner.SplitterBackColor;
			this.ForeColor = System.Drawing.SystemColors.ControlText;

			ApplyStyle(owner.Style);

			Microsoft.Win32.SystemEvents.UserPreferenceChanged += new Microsoft.Win32.UserPreferenceChangedEventHandler(OnUserPreferenceChanged);
			// subscribe for changes to
			// system colors
		}

		#region Properties

		public App.Ui.Styling.VisualStyle Style
		{
			get
			{
				return style;
			}
			set
			{
				// Compared against the mapped style, so a value that maps to the current style
				// still passes and goes through ApplyStyle again.
				if (style != value)
				{
					ApplyStyle(value);
					// if we get changed outside of Splitter
					// control, make sure internally we stay
					// consistent in style.
				}
			}
		}

		public App.Ui.Styling.Orientation2 Direction
		{
			get
			{
				return direction;
			}
			set
			{
				if (direction != value)
				{
					direction = value;
					// Re-applied so Length moves to the new axis.
					ApplyStyle(style);
					// without this, our length reverts
					// to the original style req.
					// Then we go out of sync with orientation!
				}
			}
		}

		/// <summary>
		/// Allows setting the specific length of the reported dimension.
		/// </summary>
		public int Length
		{
			get
			{
				// -1 from the owner means no explicit length; the flat Office looks then use 4
				// pixels and every other style 6.
				int a = owner.SplitterLength;
				if (a == -1)
				{
					switch (style)
					{
						case App.Ui.Styling.VisualStyle.Office2007:
						case App.Ui.Styling.VisualStyle.OfficeXP:
						case App.Ui.Styling.VisualStyle.Office2007Blue:
						case App.Ui.Styling.VisualStyle.Office2007Black:
						case App.Ui.Styling.VisualStyle.Office2007Black2:
							// flat
							a = FlatLength;
							break;
						default:
							a = ThickLength;
							break;
					}
				}
				return a;
			}
			set
			{
				// The value itself is not stored; the length always comes from the owner or the
				// style.
				if (value != this.Length)
				{
					ApplyStyle(owner.Style);
				}
			}
		}

		#endregion Properties

		/// <summary>
		/// Called to trigger a user preference change. This will
		/// trigger a repaint if the event is appropriate.
		/// </summary>
		/// <param name="property">The specified user preference changed.</param>
		/// <param name="value"></param>
		public virtual void ApplyProperty( App.Ui.Styling.ControlProperty property, object value )
		{
			if ( property == App.Ui.Styling.ControlProperty.Length )
			{
				this.Length = (int)value;
			}
			if ( property == App.Ui.Styling.ControlProperty.BackColor2 )
			{
				this.BackColor = (Color)value;
				this.Invalidate();
			}
			if ( property == App.Ui.Styling.ControlProperty.Style )
			{
				this.ApplyStyle((App.Ui.Styling.VisualStyle)value);
			}
		}

		/// <summary>
		/// If we're tracking, call an internal method.
		/// </summary>
		/// <remarks>
		/// Otherwise call the attached delegate to determine if
		/// tracking should start.
		/// </remarks>
		/// <param name="e"></param>
		protected override void OnMouseDown( MouseEventArgs e )
		{
			// A mouse-down while already tracking ends the drag, just as a mouse-up does.
			if ( tracking )
			{
				StopTracking( e );
			}
			else
			{
				tracking = StartTracking( e );
			}

			base.OnMouseDown( e );
		}

		protected override void OnMouseUp( MouseEventArgs e )
		{
			if ( tracking )
			{
				StopTracking( e );
			}

			base.OnMouseUp( e );
		}

		protected override void OnMouseMove( MouseEventArgs e )
		{
			// let the parent call the delegate, to see if the
			// cursor should be changed
			if ( ( owner != null ) && owner.CanDrag( this ) )
			{
				if ( direction == App.Ui.Styling.Orientation2.Vertical )
				{
					this.Cursor = Cursors.SizeNS;
				}
				else
				{
					this.Cursor = Cursors.SizeWE;
				}
			}
			else
			{
				this.Cursor = Cursors.Arrow;
			}

			if ( tracking )
			{
				MoveTracking( e );
			}

			base.OnMouseMove( e );
		}

		protected override void OnSystemColorsChanged( EventArgs e )
		{
			brushCache.Reset();
			base.OnSystemColorsChanged( e );
		}

		/// <summary>
		/// Only handle the background if it's a flat style.
		/// </summary>
		/// <param name="e"></param>
		protected override void OnPaintBackground( PaintEventArgs e )
		{
			// we must check to see if the bkg color was explicitly
			// set by the user, and handle these usecases
			if ( this.BackColor == System.Drawing.SystemColors.Control )
			{
				switch ( style )
				{
					case App.Ui.Styling.VisualStyle.Office2007:
					case App.Ui.Styling.VisualStyle.OfficeXP:
						using ( SolidBrush brush = new SolidBrush( brushCache.ControlColor ) )
						{
							e.Graphics.FillRectangle( brush, e.ClipRectangle );
						}
						return;

					case App.Ui.Styling.VisualStyle.Office2007Blue:
					case App.Ui.Styling.VisualStyle.Office2007Black:
					case App.Ui.Styling.VisualStyle.Office2007Black2:
						using ( SolidBrush brush = new SolidBrush( App.Ui.Styling.BorderPainter.GetBackColor( style ) ) )
						{
							e.Graphics.FillRectangle( brush, e.ClipRectangle );
						}
						return;
				}
			}

			// let the Control handle it
			base.OnPaintBackground( e );
		}

		/// <summary>
		/// Paint the outline of an empty moder splitter box.
		/// </summary>
		/// <param name="e"></param>
		protected override void OnPaint( PaintEventArgs e )
		{
			// Only the Office2007Blue look draws the three edge lines. The light line runs along
			// the top or left edge from 0, and the mid and dark lines sit 2 and 1 pixels in from
			// the far edge.
			if ( style == App.Ui.Styling.VisualStyle.Office2007Blue )
			{
				Size size = this.ClientSize;
				Point[] lightLine = new Point[2];
				Point[] midLine = new Point[2];
				Point[] darkLine = new Point[2];

				if ( direction == App.Ui.Styling.Orientation2.Vertical )
				{
					midLine[0].Y = midLine[1].Y = size.Height - 2;
					darkLine[0].Y = darkLine[1].Y = size.Height - 1;
					lightLine[1].X = midLine[1].X = darkLine[1].X = size.Width;
				}
				else
				{
					midLine[0].X = midLine[1].X = size.Width - 2;
					darkLine[0].X = darkLine[1].X = size.Width - 1;
					lightLine[1].Y = midLine[1].Y = darkLine[1].Y = size.Height;
				}

				using ( Pen light = new Pen( ControlPaint.LightLight( owner.SplitterColor ) ) )
				using ( Pen mid   = new Pen( ControlPaint.Dark     ( owner.SplitterColor ) ) )
				using ( Pen dark  = new Pen( ControlPaint.DarkDark ( owner.SplitterColor ) ) )
				{
					e.Graphics.DrawLine( light, lightLine[0], lightLine[1] );
					e.Graphics.DrawLine( mid,   midLine[0], midLine[1] );
					e.Graphics.DrawLine( dark,  darkLine[0], darkLine[1] );
				}
			}
			base.OnPaint( e );
		}

		protected override void Dispose( bool disposing )
		{
			if ( disposing )
			{
				// The handler is on a static system event, so it must be detached here or the
				// event keeps this control alive after disposal.
				Microsoft.Win32.SystemEvents.UserPreferenceChanged -= new Microsoft.Win32.UserPreferenceChangedEventHandler(OnUserPreferenceChanged);
				brushCache.Dispose();
			}
			base.Dispose( disposing );
		}

		internal App.Ui.Styling.BrushCache RenderCache
		{
			get
			{
				return brushCache;
			}
		}

		/// <summary>
		/// This function does all of the common work for setting
		/// the style, flipping the direction, or resizing.
		/// </summary>
		/// <remarks>
		/// No more callers should directly manipulate BorderStyle;
		/// Internally we should use the reported Style everywhere;
		/// this piece of code ensures that the Control and Parent stay
		/// in sync as we translate between the two styles.
		/// </remarks>
		/// <param name="newStyle"></param>
		private void ApplyStyle( App.Ui.Styling.VisualStyle newStyle )
		{
			// convert back and forth to easier codes
			style = App.Ui.Styling.StyleHelper.GetRenderer( newStyle );
			this.brushCache.Style = style;
			int length = this.Length;

			// Parent does the new dock style, requiring vice-
			// versa of "width = GetSystemMetrics... " in resizing
			if ( direction == App.Ui.Styling.Orientation2.Vertical )
			{
				this.Height = length;
			}
			else
			{
				this.Width = length;
			}

			Invalidate();
		}

		/// <summary>
		/// Start drag-tracking.
		/// </summary>
		/// <remarks>
		/// This is non-virtual because this is the only implementation
		/// of the splitter.
		/// </remarks>
		private bool StartTracking( MouseEventArgs e )
		{
			// let the delegate get the capturing window and
			// give us our MoveRect
			// true if we should capture mouse events
			if ( ( owner != null ) && owner.CanDrag( this )
				&& owner.BeginDrag( this, ref dragBounds ) )
			{
				// An Empty lastFrame makes the first DrawTrackingFrame draw a single frame with no
				// erase.
				lastFrame    = Rectangle.Empty;
				dragStart = PointToScreen( new Point( e.X, e.Y ) );
				dragPoint = dragStart;
				DrawTrackingFrame( dragPoint ); // draw initial drag border
				return true;
			}
			return false;
		}

		/// <summary>
		/// Try and stop the drag-track.
		/// </summary>
		/// <remarks>
		/// Erases the last drag border and tells the owner
		/// how far the splitter was moved.
		/// </remarks>
		private void StopTracking( MouseEventArgs e )
		{
			// erase the last border and release the mouse
			// If we should start managing the mouse again
			// that will be later.
			if ( owner != null )
			{
				// calculate the offset covered
				lastFrame = Rectangle.Empty;
				// lastFrame is cleared first so this call draws only the frame at dragPoint. Per
				// the comment above, this erases the last drag border rather than adding a new
				// one.
				DrawTrackingFrame( dragPoint );

				Point pt = PointToScreen( new Point( e.X, e.Y ) );
				// Clamp the release point the same way as during moves, so the offset handed to
				// EndDrag matches the last frame drawn.
				ClampToBounds( ref pt );

				Point offset = new Point( pt.X - dragStart.X,
				                          pt.Y - dragStart.Y );

				// move the splitter
				if ( direction == App.Ui.Styling.Orientation2.Horizontal )
				{
					// Horizontal bars move along X and vertical bars along Y. Only that axis of
					// the offset is passed on.
					owner.EndDrag( this, offset.X );
				}
				else
				{
					owner.EndDrag( this, offset.Y );
				}
				
			}
			// Cleared even when owner is null, so a later mouse-down starts a new drag instead of
			// stopping one.
			tracking = false;
		}

		/// <summary>
		/// Move the drag tracking.
		/// </summary>
		/// <param name="e"></param>
		private void MoveTracking( MouseEventArgs e )
		{
			// Set our first point of contact, if not
			// set already
			Point pt = PointToScreen( new Point( e.X, e.Y ) );
			ClampToBounds( ref pt );

			// Redraw only on real movement; an unchanged point would redraw the same frame.
			if ( pt != dragPoint )
			{
				DrawTrackingFrame( dragPoint ); // erase our previous border
				dragPoint = pt;
				DrawTrackingFrame( dragPoint ); // draw the new border
			}
		}

		// limit the drag rect to the inside of dragBounds
		private void ClampToBounds( ref Point point )
		{
			Point offset = new Point( point.X - dragStart.X,
																point.Y - dragStart.Y );

			// build our proposed screen rect
			Rectangle intersection = this.RectangleToScreen( this.ClientRectangle );

			// adjust it for altitude (if horizontal
			// dock, we're only going to mess with x tests).
			if ( direction == App.Ui.Styling.Orientation2.Horizontal )
			{
				intersection.Offset( offset.X, 0 );
			}
			else
			{
				intersection.Offset( 0, offset.Y );
			}

			// keep the proposed rect inside the drag bounds
			if ( direction == App.Ui.Styling.Orientation2.Horizontal )
			{
				// fit to the left side if necessary
				if ( intersection.X < dragBounds.X )
				{
					point.X += ( dragBounds.X - intersection.X );
				}
				// fit to the right side if necessary
				if ( intersection.Right > dragBounds.Right )
				{
					// If the bar is wider than dragBounds, both checks fire and the right-hand one
					// wins.
					point.X -= ( intersection.Right - dragBounds.Right );
				}	
			}
			else
			{
				// fit to the top side if necessary
				if ( intersection.Y < dragBounds.Y )
				{
					point.Y += ( dragBounds.Y - intersection.Y );
				}
				// fit to the bottom side if necessary
				if ( intersection.Bottom > dragBounds.Bottom )
				{
					point.Y -= ( intersection.Bottom - dragBounds.Bottom );
				}	
			}
		}

		/// <summary>
		/// Draws the bar's outline at its on-screen position shifted by the drag offset along the
		/// movable axis only. When lastFrame is Empty a single frame is drawn. Otherwise the
		/// previous and new frames go in one call, which per the callers' comments erases the old
		/// border and shows the new one.
		/// </summary>
		private void DrawTrackingFrame( Point point )
		{
			Point offset = new Point( point.X - dragStart.X,
																point.Y - dragStart.Y );

			Rectangle intersection = this.RectangleToScreen( this.ClientRectangle );

			// adjust it for altitude
			if ( direction == App.Ui.Styling.Orientation2.Horizontal )
			{
				intersection.Offset( offset.X, 0 );
			}
			else
			{
				intersection.Offset( 0, offset.Y );
			}

			// drag it into view
			if ( lastFrame == Rectangle.Empty )
			{
				App.Ui.Styling.FocusDrawer.DrawFrame( intersection, 0 );
			}
			else
			{
				App.Ui.Styling.FocusDrawer.DrawFrames( new Rectangle[] { lastFrame, intersection }, 0 );
			}
			// Remember this frame so the next call can pass it back alongside the new one.
			lastFrame = intersection;
		}

		/// <summary>
		/// Handle this event to clear our WindowsPen cache.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnUserPreferenceChanged( object sender, Microsoft.Win32.UserPreferenceChangedEventArgs e )
		{
			// Raised on the system events thread, not necessarily the UI thread.
			brushCache.Reset(); // flushes the cached colors
		}
	}
}
