/*
 * Provides a splitter bar that the user drags to resize the panels of its host. The bar's
 * thickness comes from the host's border width, or from a default for the current style, and is
 * applied to Height or Width according to Direction. A drag runs through three steps: OnMouseDown
 * calls StartDrag, where the host must allow the resize and fill dragBounds; OnMouseMove calls
 * UpdateDrag; OnMouseUp calls EndDrag. While dragging, a preview frame in screen coordinates
 * follows the mouse, limited to dragBounds, and at the end the host receives the offset along the
 * moving axis. A system preference change resets the cached colours of the ColorScheme renderer.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Win32;

using Crownwood.DotNetMagic.Painting;

namespace Ui.Controls {
 /// <summary>
 /// Draggable splitter bar that resizes the panels of its host.
 /// </summary>
 [ToolboxItem(false)]
 internal class SplitterControl : Control {
  /// <summary>
  /// These are the default thicknesses in pixels, used only when host.BorderWidth is -1.
  /// </summary>
  private static int thinLength = 4;
  private static int thickLength = 6;
  
  private bool dragging;		//Is the splitter in capture mode
  private Point dragStart;		//Mouse capture point
  private Point dragCurrent;		//Current drag position
  private Rectangle dragBounds;		//Area in which drag operations are permitted
  private Rectangle lastFrame;		//Previously rendered bounds of splitter
  
  private VisualStyle style;		//Chrome style
  private TabOrientation direction;		//Splitter orientation
  private ColorScheme renderer;		//Renderer
  
  private IControlStyle host;		//Splitter host

  public SplitterControl(TabOrientation direction, IControlStyle host) {
   this.direction = direction;
   this.dragging = false;
   this.host = host;

   renderer = new ColorScheme();
   style = VisualStyle.VsDockStrip;

   //Reflect the host's appearance settings
   this.BackColor = this.host.BorderColor;  
   this.ForeColor = SystemColors.ControlText;

   ApplyStyle(this.host.Style);
   // SystemEvents is static and keeps a reference to this handler, so Dispose has to remove it or
   // the control stays reachable.
   SystemEvents.UserPreferenceChanged += new UserPreferenceChangedEventHandler(OnUserPreferenceChanged);

  }

  /// <summary>
  /// Gets or sets the chrome style
  /// </summary>
  public VisualStyle Style {
   get {
    return style;
   }
   set {
    if (style != value) {
     // ApplyStyle stores the style returned by SplitterStyleResolver.Resolve, so the stored style
     // may differ from the value that was set, and later comparisons use the resolved style.
     ApplyStyle(value);
    }
   }
  }

  /// <summary>
  /// Gets or sets the splitter orientation
  /// </summary>
  public TabOrientation Direction {
   get {
    return direction;
   }
   set {
    if (direction != value) {
     direction = value;
     // Re-applying the style resizes the bar along the new direction, so the new Height or Width
     // takes the current Length.
     ApplyStyle(style);
    }
   }
  }

  /// <summary>
  /// Gets the thickness of the splitter according to the host and the chrome style
  /// </summary>
  public int Length {
   get {
    // A border width of -1 means "use the style default": for example, VsDockStrip gives
    // thinLength (4), and any style outside the five listed gives thickLength (6).
    int i = host.BorderWidth;
    if (i == -1) {
     switch (style) {
      case VisualStyle.Tiled:
      case VisualStyle.Office2007Blue:
      case VisualStyle.VsDockStrip:
      case VisualStyle.Standard:
      case VisualStyle.Office2007Silver:
       i = thinLength;
       break;
      default:
       i = thickLength;
       break;
     }
    }
    return i;
   }
   set {
    // The value is only compared with the current Length. The thickness actually applied is read
    // again from host.BorderWidth through the getter inside ApplyStyle.
    if (value != this.Length)    {
     ApplyStyle(host.Style);
    }
   }
  }

  /// <summary>
  /// The owner calls this method when notifying splitters
  /// of changes to properties affecting appearance.
  /// </summary>
  public virtual void ApplyProperty(CaptionProperty property, object value) {
   if (property == CaptionProperty.BorderWidth) {
    // The value is unboxed by a cast, so a null or a value of the wrong type throws instead of
    // being ignored.
    Length = (int)value;
   }

   if (property == CaptionProperty.BorderColor) {
    this.BackColor = (Color)value;
    this.Invalidate();
   }

   if (property == CaptionProperty.Style) {
    ApplyStyle((VisualStyle)value);
   }
  }
  
  /// <summary>
  /// Initiate drag operation
  /// </summary>
  protected override void OnMouseDown(MouseEventArgs e) {
   // A second press during a drag, such as another mouse button, ends the drag instead of starting
   // a new one.
   if (dragging) {
    EndDrag(e);
   }
   else {
    dragging = StartDrag(e);
   }

   base.OnMouseDown(e);
  }

  /// <summary>
  /// Complete drag operation
  /// </summary>
  protected override void OnMouseUp(MouseEventArgs e) {
   if (dragging) {
    EndDrag(e);
   }
   
   base.OnMouseUp (e);
  }

  /// <summary>
  /// Set cursor and drag operations if in the middle of a drag
  /// </summary>
  protected override void OnMouseMove(MouseEventArgs e) { 
   if (host != null && host.CanResize(this)) {
    // A horizontal bar moves up and down, so it takes the north-south cursor; any other direction
    // takes the west-east cursor.
    if (this.direction == TabOrientation.Horizontal) {
     this.Cursor = Cursors.SizeNS;
    }
    else {
     this.Cursor = Cursors.SizeWE;
    }
   }
   else {
    this.Cursor = Cursors.Arrow;
   }

   if (dragging) {
    UpdateDrag(e);
   }

   base.OnMouseMove (e);
  }

  /// <summary>
  /// Discard cached colors when system color change event arrives
  /// </summary>
  protected override void OnSystemColorsChanged(EventArgs e) {
   renderer.Reset();
   base.OnSystemColorsChanged (e);
  }

  /// <summary>
  /// Render the background
  /// </summary>
  protected override void OnPaintBackground(PaintEventArgs e) {
   //If no color override set, paint using style colors
   if (BackColor == SystemColors.Control) {
    switch (style) {
     case VisualStyle.Tiled:
     case VisualStyle.Office2007Blue:
      using ( SolidBrush brush = new SolidBrush ( renderer.SplitterColor ) ) {
       e.Graphics.FillRectangle( brush , e.ClipRectangle );
      }
      return;
     case VisualStyle.VsDockStrip:
     case VisualStyle.Standard:
     case VisualStyle.Office2007Silver:
      using ( SolidBrush brush = new SolidBrush ( StyleColors.GetBackColor( style ) ) ) {
       e.Graphics.FillRectangle( brush , e.ClipRectangle );
      }
      return;
    }
   }
   base.OnPaintBackground(e);
  }

  /// <summary>
  /// Paint visible chrome
  /// </summary>
  protected override void OnPaint(PaintEventArgs e) {
   if (style == VisualStyle.Tiled) {
    //Draw three lines in contrasting shades for a three-dimensional effect
    Size size = this.ClientSize;

    Point[] lightLine = new Point[2];
    Point[] darkLine = new Point[2];
    Point[] darkDarkLine = new Point[2];

    // With a height of 6, for example, the light line runs along y 0, the dark line along y 4 and
    // the darkest line along y 5, each across the full width.
    if (direction == TabOrientation.Horizontal) {
     darkLine[0].Y = darkLine[1].Y = size.Height - 2;
     darkDarkLine[0].Y = darkDarkLine[1].Y = size.Height - 1;
     lightLine[1].X = darkLine[1].X = darkDarkLine[1].X = size.Width;
    }
    else {
     darkLine[0].X = darkLine[1].X = size.Width - 2;
     darkDarkLine[0].X = darkDarkLine[1].X = size.Width - 1;
     lightLine[1].Y = darkLine[1].Y = darkDarkLine[1].Y = size.Height;
    }

    using ( Pen lightPen = new Pen( ControlPaint.LightLight ( host.BackColor ) ) ) {
     using ( Pen darkPen = new Pen( ControlPaint.Dark( host.BackColor ) ) ) {
      using ( Pen darkDarkPen = new Pen( ControlPaint.DarkDark( host.BackColor ) ) ) {
       e.Graphics.DrawLine( lightPen , lightLine[0] , lightLine[1] );
       e.Graphics.DrawLine( darkPen , darkLine[0] , darkLine[1] );
       e.Graphics.DrawLine( darkDarkPen , darkDarkLine[0] , darkDarkLine[1] );
      }
     }
    }
   }
   base.OnPaint (e);
  }

  protected override void Dispose(bool disposing) {
   if (disposing) {
    SystemEvents.UserPreferenceChanged -= new UserPreferenceChangedEventHandler(OnUserPreferenceChanged);
    renderer.Dispose();
   }
   base.Dispose (disposing);  
  }

  /// <summary>
  /// The control creates this ColorScheme and disposes of it, so callers must not dispose of it
  /// themselves.
  /// </summary>
  internal ColorScheme Renderer {
   get {
    return renderer;
   }
  }

  private void ApplyStyle(VisualStyle newStyle) {
   style = SplitterStyleResolver.Resolve(newStyle);
   renderer.Style = style;
   // The getter reads the style just stored, so the thickness matches the new style.
   int length = this.Length;
   
   if (direction == TabOrientation.Horizontal) {
    this.Height = length;
   }
   else {
    this.Width = length;
   }
   this.Invalidate();
  }

  private bool StartDrag(MouseEventArgs e) {
   // BeginResize fills dragBounds through the ref argument, and that rectangle then limits every
   // later clamp. If the host refuses, no drag starts.
   if (host != null && host.CanResize(this) && host.BeginResize(this, ref dragBounds)) {
    // Clearing lastFrame makes the first DrawDragFrame call draw a single frame rather than a
    // pair.
    lastFrame = Rectangle.Empty;
    dragStart = PointToScreen(new Point(e.X, e.Y));
    dragCurrent = dragStart;

    DrawDragFrame(dragCurrent);
    return true;
   }

   return false;
  }

  private void EndDrag(MouseEventArgs e) {
   if (host != null) {
    lastFrame = Rectangle.Empty;
    // With lastFrame cleared, the frame at the last drawn point is drawn once more on its own
    // before the resize is reported.
    DrawDragFrame(dragCurrent);

    Point screenPoint = PointToScreen(new Point(e.X, e.Y));
    ClampToBounds(ref screenPoint);

    // Only one component of the offset is used: X for a vertical bar and Y for a horizontal one.
    Point offset = new Point(screenPoint.X - dragStart.X, screenPoint.Y - dragStart.Y);
     
    if (direction != TabOrientation.Horizontal) {
     host.EndResize(this, offset.X);
    }
    else {
     host.EndResize(this, offset.Y);
    }
   }

   // The flag is reset even when there is no host, so a later press starts a new drag.
   dragging = false;
  }

  private void UpdateDrag(MouseEventArgs e) {
   Point screenPoint = PointToScreen(new Point(e.X, e.Y));
   ClampToBounds(ref screenPoint);

   // The frame is redrawn only when the clamped point has actually moved.
   if (screenPoint != dragCurrent) {
    DrawDragFrame(dragCurrent);
    dragCurrent = screenPoint;
    DrawDragFrame(dragCurrent);
   }
  }

  private void ClampToBounds(ref Point point) {
   // The point is moved back so that the bar, shifted by the drag offset, stays inside dragBounds.
   // For example, for a vertical bar at screen X 100 with dragStart.X 102 and point.X 60, the
   // shifted bar starts at 58. With dragBounds.X at 80, point.X becomes 82.
   Point offset = new Point(point.X - dragStart.X, point.Y - dragStart.Y);
   Rectangle bounds = RectangleToScreen(this.ClientRectangle);

   if (direction != TabOrientation.Horizontal) {
    bounds.Offset(offset.X, 0);

    if (bounds.X < dragBounds.X) {
     point.X += (dragBounds.X - bounds.X);
    }

    if (bounds.Right > dragBounds.Right) {
     point.X -= (bounds.Right - dragBounds.Right);
     return;
    }
   }
   else {
    bounds.Offset(0, offset.Y);
    
    if (bounds.Y < dragBounds.Y) {
     point.Y += (dragBounds.Y - bounds.Y);
    }
    
    if (bounds.Bottom > dragBounds.Bottom) {
     point.Y -= (bounds.Bottom - dragBounds.Bottom);
    }
   }

  }

  private void DrawDragFrame(Point point) {
   Point offset = new Point(point.X - dragStart.X, point.Y - dragStart.Y);
   // The client rectangle is converted to screen coordinates and then shifted only along the axis
   // the bar moves on.
   Rectangle bounds = RectangleToScreen(this.ClientRectangle);

   if (direction != TabOrientation.Horizontal) {
    bounds.Offset(offset.X, 0);
   }
   else {
    bounds.Offset(0, offset.Y);
   }
   
   if (lastFrame == Rectangle.Empty) {
    BorderPainter.DrawReversibleFrame(bounds, FrameStyle.Normal);
   }
   else {
    // The previous frame and the new one are passed in a single call.
    BorderPainter.DrawReversibleFrames(new Rectangle[] {lastFrame, bounds}, FrameStyle.Normal);
   }
   lastFrame = bounds;
  }

  private void OnUserPreferenceChanged(object sender, UserPreferenceChangedEventArgs e) {
   renderer.Reset();
  }

 }
}
