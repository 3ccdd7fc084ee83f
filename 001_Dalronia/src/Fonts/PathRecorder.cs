/*
 * Records a glyph outline as figures of points while charstring callbacks move a pen, and tracks
 * each figure's bounding box. The base class supplies CurrentX/CurrentY and the saved pen
 * position, and each drawing call advances the pen whether or not it records. Begin resets the pen
 * to the origin and starts a new figure list. After that, ClosePath restarts the current figure at
 * the pen, line and curve calls add points and widen its box, and ClosePathMarker adds it to
 * Figures. Save and Restore mark off a stretch where the pen moves but nothing is recorded.
 */
using System;
using System.Collections;

namespace Dalronia.Fonts
{
  internal class PathRecorder : CharStringSink
  {
    /// <summary>
    /// Holds completed figures in the order ClosePathMarker added them; it is null until a Begin
    /// call runs.
    /// </summary>
    private ArrayList figures;
    /// <summary>
    /// Holds the figure being built: parallel OnCurve, XCoordinates and YCoordinates lists plus its
    /// MinX/MaxX/MinY/MaxY box.
    /// </summary>
    private CffStemRange currentFigure;
    /// <summary>
    /// When false, drawing calls only move the pen; Begin and Restore set it and Save clears it.
    /// </summary>
    private bool recording;
    
    public PathRecorder()
    {
    }

    public override void RMoveTo(int dx, int dy)
    {
      CurrentX += dx;
      CurrentY += dy;
    }
    
    public override void MoveTo(int x, int y)
    {
      CurrentX = x;
      CurrentY = y;
    }
    
    /// <summary>
    /// ClosePath must have given currentFigure its lists first. Each line end becomes one on-curve
    /// point, and the box grows to include it.
    /// </summary>
    public override void RLineTo(int dx, int dy)
    {
      if (recording)
      {
        CurrentX += dx;
        CurrentY += dy;
        currentFigure.OnCurve.Add(true);
        currentFigure.XCoordinates.Add(CurrentX);
        currentFigure.YCoordinates.Add(CurrentY);
        if (CurrentX < currentFigure.MinX)
          currentFigure.MinX = CurrentX;
        if (CurrentX > currentFigure.MaxX)
          currentFigure.MaxX = CurrentX;
        if (CurrentY < currentFigure.MinY)
          currentFigure.MinY = CurrentY;
        if (CurrentY > currentFigure.MaxY)
          currentFigure.MaxY = CurrentY;
      }
      else
      {
        CurrentX += dx;
        CurrentY += dy;
      }
    }
    
    /// <summary>
    /// Bounds the cubic that runs from P0, the pen, through control points P1 and P2 to end P3,
    /// each one the running sum of the deltas. The box starts with the two end points and then
    /// takes in any interior extreme, found where coefA t² + coefB t + coefC is zero for t strictly
    /// between 0 and 1.
    /// </summary>
    public override void RCurveTo(int dx1, int dy1, int dx2, int dy2, int dx3, int dy3)
    {
      if (recording)
      {
        double coefA, coefB, coefC, t, extremeX, root1, root2, extremeY, discriminant;
        int x0, x1, x2, x3, y0, y1, y2, y3, minX, maxX;
        
        x0 = CurrentX;
        x1 = CurrentX + dx1;
        x2 = CurrentX + dx1 + dx2;
        x3 = CurrentX + dx1 + dx2 + dx3;
        y0 = CurrentY;
        y1 = CurrentY + dy1;
        y2 = CurrentY + dy1 + dy2;
        y3 = CurrentY + dy1 + dy2 + dy3;
        minX = Math.Min(x0, x3);
        maxX = Math.Max(x0, x3);

        // These are the derivative's coefficients divided by 3: -x0+3x1-3x2+x3, 2(x0-2x1+x2) and
        // x1-x0.
        coefA= 3 * x1 - x0 - 3 * x2 + x3;
        coefB = 2 * (x0 - 2 * x1 + x2);
        coefC = x1 - x0;
        
        // When coefA is zero the derivative is linear and t = -coefC/coefB. Example: x0=0, x1=30,
        // x2=30, x3=0 gives coefB -60, coefC 30, t 0.5 and extremeX 22.5, so maxX becomes 22,
        // because the int cast truncates toward zero.
        if( coefA == 0 )
        {
          if( coefB != 0 )
          {
            t = -coefC / coefB;
            if( 0 < t && t < 1 )
            {
              extremeX = 3 * ( coefB * t / 2 + coefC ) * t + x0;
              minX = (int)Math.Min( minX, extremeX );
              maxX = (int)Math.Max( maxX, extremeX );
            }
          }
        }
        else
        {
          // A negative discriminant means there is no real root, so this axis has no interior
          // extreme and the end points bound the curve.
          discriminant = coefB * coefB - 4 * coefA * coefC;
          if( discriminant >= 0 )
          {
            root1 = (-coefB + Math.Sqrt( discriminant )) / (2 * coefA);
            root2 = (-coefB - Math.Sqrt( discriminant )) / (2 * coefA);
            t = root1;
            for( int i = 0; i < 2; i++ ) 
            {
              if( 0 < t && t < 1 )
              {
                // Evaluates x(t) = x0 + 3coefC t + (3/2)coefB t² + coefA t³ in nested form.
                extremeX = ( ( coefA * t + 3 * coefB / 2 ) * t + 3 * coefC ) * t + x0;
                minX = (int)Math.Min( minX, extremeX );
                maxX = (int)Math.Max( maxX, extremeX );
              }
              t = root2;
            }
          }
        }
        
        int minY = Math.Min(y0, y3);
        int maxY = Math.Max(y0, y3);
        
        coefA= 3 * y1 - y0 - 3 * y2 + y3;
        coefB = 2 * (y0 - 2 * y1 + y2);
        coefC = y1 - y0;
        
        if( coefA == 0 )
        {
          if( coefB != 0 )
          {
            t = -coefC / coefB;
            if( 0 < t && t < 1 )
            {
              extremeY = 3 * ( coefB * t / 2 + coefC ) * t + y0;
              minY = (int)Math.Min( minY, extremeY );
              maxY = (int)Math.Max( maxY, extremeY );
            }
          }
        }
        else
        {
          discriminant = coefB * coefB - 4 * coefA * coefC;
          if( discriminant >= 0 )
          {
            root1 = (-coefB + Math.Sqrt( discriminant )) / (2 * coefA);
            root2 = (-coefB - Math.Sqrt( discriminant )) / (2 * coefA);
            t = root1;
            for( int i = 0; i < 2; i++ ) 
            {
              if( 0 < t && t < 1 )
              {
                extremeY = ( ( coefA * t + 3 * coefB / 2 ) * t + 3 * coefC ) * t + y0;
                minY = (int)Math.Min( minY, extremeY );
                maxY = (int)Math.Max( maxY, extremeY );
              }
              t = root2;
            }
          }
        }
        
        if( minX < currentFigure.MinX )
          currentFigure.MinX = minX;
        if( maxX > currentFigure.MaxX )
          currentFigure.MaxX = maxX;
        if( minY < currentFigure.MinY )
          currentFigure.MinY = minY;
        if( maxY > currentFigure.MaxY )
          currentFigure.MaxY = maxY;
        
        // Stores the two control points as off-curve and the end point as on-curve.
        currentFigure.OnCurve.Add( false );
        currentFigure.XCoordinates.Add( CurrentX + dx1 );
        currentFigure.YCoordinates.Add( CurrentY + dy1 );
        currentFigure.OnCurve.Add( false );
        currentFigure.XCoordinates.Add( CurrentX + dx1 + dx2 );
        currentFigure.YCoordinates.Add( CurrentY + dy1 + dy2 );
        currentFigure.OnCurve.Add( true );
        currentFigure.XCoordinates.Add( CurrentX + dx1 + dx2 + dx3 );
        currentFigure.YCoordinates.Add( CurrentY + dy1 + dy2 + dy3 );
      }
                    
      // The pen advances even when nothing is recorded, so later relative moves start from the
      // curve's end.
      CurrentX += dx1 + dx2 + dx3;
      CurrentY += dy1 + dy2 + dy3;
    }
    
    /// <summary>
    /// Treats the two deltas as a quadratic with control point P1 and end P2. Its only interior
    /// extreme is at t = (x0-x1)/(x0-2x1+x2) when that denominator is nonzero. Example: x0=0,
    /// x1=10, x2=0 gives denominator -20, t 0.5 and extremeX 5, which raises maxX from 0 to 5.
    /// </summary>
    public override void CurveTo(int dx1, int dy1, int dx2, int dy2)
    {
      if (recording)
      {
        double t, extremeX, extremeY, denominator;
        int x0, x1, x2, y0, y1, y2, minX, maxX, minY, maxY;
        x0 = CurrentX;
        x1 = CurrentX + dx1;
        x2 = CurrentX + dx1 + dx2;
        y0 = CurrentY;
        y1 = CurrentY + dy1;
        y2 = CurrentY + dy1 + dy2;
        
        minX = Math.Min(x0,x2);
        maxX = Math.Max(x0, x2);
        minY = Math.Min(y0,y2);
        maxY = Math.Max(y0, y2);
        
        denominator = x0 - 2 * x1 + x2;
        if( denominator != 0 )
        {
          t = (x0 - x1)/denominator;
          if( 0 < t && t < 1 ) 
          {
            extremeX = (denominator * t + (x1 - x0) * 2)*t + x0;
            minX = (int)Math.Min( minX, extremeX );
            maxX = (int)Math.Max( maxX, extremeX );
          }
        }

        denominator = y0 - 2 * y1 + y2;
        if( denominator != 0 )
        {
          t = (y0 - y1)/denominator;
          if( 0 < t && t < 1 ) 
          {
            extremeY = (denominator * t + (y1 - y0) * 2)*t + y0;
            minY = (int)Math.Min( minY, extremeY );
            maxY = (int)Math.Max( maxY, extremeY );
          }
        }
        
        if( minX < currentFigure.MinX )
          currentFigure.MinX = minX;
        if( maxX > currentFigure.MaxX )
          currentFigure.MaxX = maxX;
        if( minY < currentFigure.MinY )
          currentFigure.MinY = minY;
        if( maxY > currentFigure.MaxY )
          currentFigure.MaxY = maxY;
        currentFigure.OnCurve.Add( false );
        currentFigure.XCoordinates.Add( CurrentX + dx1 );
        currentFigure.YCoordinates.Add( CurrentY + dy1 );
        currentFigure.OnCurve.Add( true );
        currentFigure.XCoordinates.Add( CurrentX + dx1 + dx2 );
        currentFigure.YCoordinates.Add( CurrentY + dy1 + dy2 );
        
      }
      
      CurrentX += dx1 + dx2;
      CurrentY += dy1 + dy2;
    }
    
    /// <summary>
    /// Starts the figure over on the same currentFigure object, with new empty lists, a zero-size
    /// box at the pen, and the pen as its first on-curve point.
    /// </summary>
    public override void ClosePath()
    {
      currentFigure.OnCurve = new ArrayList();
      currentFigure.XCoordinates = new ArrayList();
      currentFigure.YCoordinates = new ArrayList();
      currentFigure.MinX = currentFigure.MaxX = CurrentX;
      currentFigure.MinY = currentFigure.MaxY = CurrentY;
      currentFigure.OnCurve.Add(true);
      currentFigure.XCoordinates.Add(CurrentX);
      currentFigure.YCoordinates.Add(CurrentY);
    }
    
    public override void ClosePathMarker()
    {
      figures.Add(currentFigure);
    }

    /// <summary>
    /// All three Begin overloads do the same reset; width and values are not used.
    /// </summary>
    public override void Begin(int width, int[] values)
    {
      CurrentX = CurrentY = 0;
      figures = new ArrayList();
      recording = true;
    }
    
    public override void Begin(int width)
    {
      CurrentX = CurrentY = 0;
      figures = new ArrayList();
      recording = true;
    }

    public override void Begin()
    {
      CurrentX = CurrentY = 0;
      figures = new ArrayList();
      recording = true;
    }
    
    /// <summary>
    /// End-of-glyph and the hint callbacks do nothing here, as only the outline is recorded.
    /// </summary>
    public override void EndChar()
    {
    }
    public override void HStem(int y, int dy)
    {
    }
    public override void VStem(int x, int dx)
    {
    }
    public override void HintMask(byte[] hintMask, byte maskLength)
    {
    }
    public override void CounterMask(byte[] counterMask, byte maskLength)
    {
    }
    
    /// <summary>
    /// Puts the pen back where Save left it and turns recording and Emitting back on.
    /// </summary>
    public override void Restore()
    {
      CurrentX = SavedX;
      CurrentY = SavedY;
      recording = true;
      Emitting = true;
    }
    
    /// <summary>
    /// Remembers the pen and stops recording and Emitting; drawing calls still move the pen until
    /// Restore puts it back.
    /// </summary>
    public override void Save()
    {
      SavedX = CurrentX;
      SavedY = CurrentY;
      Emitting = false;
      recording = false;
    }
    
    public ArrayList Figures
    {
      get
      {
        return figures;
      }
    }
  }
}
