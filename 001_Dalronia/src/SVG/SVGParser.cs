/*
 * Parses the text of an SVG path 'd' attribute in one pass, which runs inside the constructor, and
 * turns it into drawing calls and geometry. Translate reads the string from the front and sends
 * each command letter to a handler. Each handler pulls its numbers through ReadNumber, which
 * consumes characters from pathData as it goes. The handlers share the current point, the subpath
 * start and two reflection vectors; they append LineSegment or BezierSegment objects to Segments
 * and feed points to IncludePoint for Points and the bounding box. Unless output is suppressed,
 * they also send MoveTo, LineTo, CurveTo or ClosePath to the page output's current document.
 * Bounds is only built after the whole string has been consumed, and LineSegment supplies the
 * straight pieces, with their length and a point lookup along them.
 */
namespace Dalronia.SVG 
{
using Rectangle2 = Dalronia.Core.Rectangle2;
	using System;
	using System.Collections;
	using System.Xml;
	using System.Drawing;
	using Dalronia.Fonts;
	using Dalronia.Xml;
	using Dalronia.Drawing;
	using Dalronia.Drawing.Document.Faces;
	using Dalronia.Core;


	/// <summary>
	/// Parser for SVG path data.
	/// </summary>
	internal class PathDataParser
	{
		/// <summary>
		/// Receiver of the drawing calls, reached through CurrentDocument; it is only used when
		/// suppressOutput is false.
		/// </summary>
		private Dalronia.Drawing.Document.Faces.PageOutput output;
		
		/// <summary>
		/// When true, parsing still builds Segments, Points and the bounds, but no call reaches
		/// output; arcs then feed their points into IncludePoint instead of emitting curves.
		/// </summary>
		private bool suppressOutput;
		private bool option;
		/// <summary>
		/// Remaining unparsed text; ReadNumber, ClosePath and Translate remove characters from its
		/// front, so it shrinks to empty as parsing proceeds.
		/// </summary>
		private string pathData;
		/// <summary>
		/// Point that a close command returns the current point to; written by StartSubpath and
		/// MoveToRelative.
		/// </summary>
		private double subpathStartX;
		private double subpathStartY;
		/// <summary>
		/// Current point in absolute coordinates; relative commands add their numbers to it, and it
		/// starts at 0,0, so a leading relative moveto acts like an absolute one.
		/// </summary>
		private double currentX;
		private double currentY;
		/// <summary>
		/// Vector from the last cubic's second control point to its end; an S command adds it to
		/// the current point to mirror that control point. Quadratic commands set it to zero.
		/// </summary>
		private double cubicReflectX;
		private double cubicReflectY;
		/// <summary>
		/// Vector from the last quadratic control point to its end, used by T in the same way;
		/// cubic commands set it to zero.
		/// </summary>
		private double quadReflectX;
		private double quadReflectY;
		/// <summary>
		/// Letter of the last executed command, or the zero character before any; Translate repeats
		/// it when numbers follow without a new letter, and the smooth commands check it.
		/// </summary>
		private char lastCommand;
		/// <summary>
		/// Running extremes of the points passed to IncludePoint; the fields start at zero, but the
		/// first point overwrites all four.
		/// </summary>
		private double minX;
		private double minY;
		private double maxX;
		private double maxY;
		/// <summary>
		/// False until the first IncludePoint call, so the initial zero extremes never stretch the
		/// box to the origin.
		/// </summary>
		private bool hasBounds;
		/// <summary>
		/// Built from the four extremes at the end of Translate; all four values are zero if no
		/// point was ever included.
		/// </summary>
		private Dalronia.Core.Rectangle2 bounds;

        /// <summary>
        /// Segments in path order: LineSegment for l, L, h, H, v and V, BezierSegment for curves
        /// and arcs; moveto, close and arcs with both radii zero add none.
        /// </summary>
        public ArrayList Segments
        {
            get
            {
                return segments;
            }
        }

        public Dalronia.Core.Rectangle2 Bounds
        {
            get
            {
                return bounds;
            }
        }
        /// <summary>
        /// Starts true so the first drawing command records the subpath start; set again by moveto
        /// and close, cleared by StartSubpath.
        /// </summary>
        private bool newSubpath=true;
        //Points array
        public ArrayList Points=new ArrayList();
        //Parts of paths
        private ArrayList segments= new ArrayList();



        /// <summary>
		/// Iterate the 'd' element of path tag.
		/// </summary>
		/// <param name="path">The path.</param>
		/// <param name="pageOutput">The output.</param>
		public PathDataParser(string path, Dalronia.Drawing.Document.Faces.PageOutput pageOutput, bool option)
		{
			// Parsing happens here, so results are ready when the constructor returns, and a
			// string that runs out while a command still needs numbers surfaces as a
			// FormatException from ReadNumber.
			this.option=option;
			pathData = path;
			output = pageOutput;
			Translate();
		}
        public PathDataParser(string path, Dalronia.Drawing.Document.Faces.PageOutput pageOutput, bool option, bool suppressOutput)
        {
            // suppressOutput must be set before Translate runs, because the handlers read it
            // during parsing; the other constructor leaves it false.
            this.suppressOutput = suppressOutput;
            this.option=option;
            pathData = path;
            output = pageOutput;
            Translate();
        }

        /// <summary>
        /// addToPoints separates on-curve points, which go into Points, from control points, which
        /// only widen the bounds.
        /// </summary>
        protected void IncludePoint(double x, double y, bool addToPoints) 
        {
			if(addToPoints)
				//Points array
				Points.Add(new Dalronia.Core.Point(x, y));
			
			// Each comparison runs first and the !hasBounds assignment after it overrides, so the
			// first call sets all four extremes to this point; a first point (5,-3) gives
			// minX=maxX=5 and minY=maxY=-3.
			if(x < minX)
				minX = x;
			if(!hasBounds)
				minX = x;
			if(y < minY)
				minY = y;
			if(!hasBounds)
				minY = y;
			if(x > maxX)
				maxX = x;
			if(!hasBounds)
				maxX = x;
			if(y > maxY)
				maxY = y;
			if(!hasBounds)
				maxY = y;
			hasBounds = true;
		}

		/// <summary>
		/// match: number_sequence
		/// </summary>
		private double ReadNumber()
		{
            
			// Skips every character except digits, '.' and '-', which is how the command letter,
			// spaces, commas and '+' signs in front of a number are consumed; because a '-' starts
			// a token, "10-5" yields 10 and then -5.
			while (pathData.Length != 0 && !(pathData[0]>47 && pathData[0]<58) && pathData[0] != '.' && pathData[0] != '-')
			{
				pathData = pathData.Remove(0, 1);
			
			}

			// Running out of text while a command still expects a number ends parsing with this
			// exception.
			if (pathData.Length == 0)
				throw new FormatException("Unexpected end of path data.");
			
			// The scan starts at index 1 so that a leading '-' or '.' belongs to the number; it
			// stops at the first character that is not a digit, '.', 'e' or 'E', and steps over a
			// sign right after the exponent letter, so "1e-3,4" gives the token "1e-3".
			int i=1;
			for (; i < pathData.Length; i++)
			{
				char c = pathData[i];
				if (c == 'e' || c == 'E')
				{
					int j = i+1;
					if(j<pathData.Length && (pathData[j] == '-' || pathData[j] == '+'))
						i++;
				}
				else if (!(c == '.' || (pathData[i] >= '0' && c <= '9')))
					break;
			}

			
			string am = pathData.Substring(0, i);
						
			// The token is rewritten to the current culture's decimal separator before it is
			// converted.
			System.Globalization.NumberFormatInfo nfo=System.Globalization.NumberFormatInfo.CurrentInfo;
            am = am.Replace(".", nfo.NumberDecimalSeparator);
            am = am.Replace(",", nfo.NumberDecimalSeparator);

			//fix for 1.4859148666155051e-16 and others
			if(am.IndexOf("e") != -1 || am.IndexOf("E") != -1)
			{
				// Exponent forms are parsed and written back in fixed point with ten decimals, so
				// the string passed on has no exponent: 1e-3 becomes 0.0010000000 and
				// 1.4859148666155051e-16 becomes 0.0000000000.
				System.Globalization.NumberFormatInfo nfi = new System.Globalization.NumberFormatInfo();
				//for double
				nfi.NumberDecimalDigits = 10;
				am = double.Parse(am).ToString("F",nfi );
			}


            // CoordinateAttribute, built without an XmlLoader, turns the text into the returned
            // double through ToPoints.
            CoordinateAttribute am2=new CoordinateAttribute((Dalronia.Xml.XmlLoader)null, am);
            double result=am2.ToPoints();

			
			// The token is removed only now, so pathData then begins at the character that ended
			// the number.
			pathData = pathData.Remove(0, i);
			
			
            return result;
            
		}


		
		/// <summary>
		/// moveto: "m" coordinate_pair
		/// </summary>
		private void MoveToRelative()
		{
			// The offset is added to the current point, which is 0,0 for a leading m.
			currentX += ReadNumber();
			currentY += ReadNumber();
			if(!suppressOutput)
                output.CurrentDocument.MoveTo(currentX, currentY);

			IncludePoint(currentX, currentY, true);

			// StartSubpath below also records the start because newSubpath is forced true first,
			// so whatever lastCommand was, the subpath start ends up at the moved-to point.
			if( 'm' == lastCommand || lastCommand ==0 )
			{
				newSubpath = false;
				subpathStartX = currentX;
				subpathStartY = currentY;
			}
            // With lastCommand 'm', Translate treats further coordinate pairs as relative linetos.
            lastCommand = 'm';
			newSubpath = true;
			StartSubpath();
		}// /moveto: "m" coordinate_pair

		/// <summary>
		/// moveto: "M" coordinate_pair
		/// </summary>
		private void MoveToAbsolute()
		{
				// Absolute moveto replaces the current point outright; like m, it adds no segment,
				// only a Points entry and a new subpath start.
				currentX = ReadNumber();
				currentY = ReadNumber();
			if(!suppressOutput)
				 output.CurrentDocument.MoveTo(currentX, currentY);

			lastCommand = 'M';
			IncludePoint(currentX, currentY, true);
			newSubpath = true;
			StartSubpath();
			
			
		}// /moveto: "M" coordinate_pair

		/// <summary>
		/// lineto: "l" coordinate_pair
		/// </summary>
		/// 
		
		private void LineToRelative()
        {
            // The start is captured before ReadNumber moves the current point, so the segment runs
            // from the old point to the new one.
            Dalronia.Core.Point startPoint = new Dalronia.Core.Point(currentX, currentY);


            currentX += ReadNumber();
            currentY += ReadNumber();
            
			Dalronia.Core.Point endPoint=new Dalronia.Core.Point(currentX, currentY);
			
			
			segments.Add(new LineSegment(startPoint,endPoint));


            if (!suppressOutput)
                output.CurrentDocument.LineTo(currentX, currentY );

            lastCommand = 'l';
            IncludePoint(currentX, currentY, true); 
            // StartSubpath only acts when newSubpath is set, for example for a line that is the
            // first command or that follows a close with no moveto; the subpath start then becomes
            // this line's end point.
            StartSubpath();
        }// /lineto: "l" coordinate_pair

		/// <summary>
		/// Same steps as LineToRelative, except that the numbers replace the current point instead
		/// of adding to it.
		/// </summary>
		private void LineToAbsolute()
		{
			Dalronia.Core.Point startPoint = new Dalronia.Core.Point(currentX, currentY);


            currentX = ReadNumber();
            currentY = ReadNumber();
            
			Dalronia.Core.Point endPoint=new Dalronia.Core.Point(currentX, currentY);
			
			
			segments.Add(new LineSegment(startPoint,endPoint));

			if (!suppressOutput)
				output.CurrentDocument.LineTo(currentX, currentY );

			lastCommand = 'L';
			IncludePoint(currentX, currentY, true); 
			StartSubpath();

		}

		/// <summary>
		/// lineto: "h" x
		/// </summary>
		private void HorizontalLineToRelative()
		{
			// Only x is read and y carries over, so from (2,3) the command h4 ends at (6,3).
			Dalronia.Core.Point startPoint = new Dalronia.Core.Point(currentX, currentY);


            currentX += ReadNumber();
            
			Dalronia.Core.Point endPoint=new Dalronia.Core.Point(currentX, currentY);
			
			
			segments.Add(new LineSegment(startPoint,endPoint));

			if (!suppressOutput)
				output.CurrentDocument.LineTo(currentX, currentY );

			lastCommand = 'h';
			IncludePoint(currentX, currentY, true); 
			StartSubpath();

		}// /lineto: "h" x

		/// <summary>
		/// lineto: "H" x
		/// </summary>
		private void HorizontalLineToAbsolute()
		{
			Dalronia.Core.Point startPoint = new Dalronia.Core.Point(currentX, currentY);


			currentX = ReadNumber();
            
			Dalronia.Core.Point endPoint=new Dalronia.Core.Point(currentX, currentY);
			
			
			segments.Add(new LineSegment(startPoint,endPoint));

			if (!suppressOutput)
				output.CurrentDocument.LineTo(currentX, currentY);

			lastCommand = 'H';
			IncludePoint(currentX, currentY, true); 
			StartSubpath();
		}// /lineto: "H" x

		/// <summary>
		/// arc: "a" coordinate_pair
		/// </summary>
		private void ArcRelative()
		{
			// Reads seven numbers in order: two radii, rotation, two flags and the end point; only
			// the end point is relative.
			double rx = ReadNumber();
			double ry = ReadNumber();
			double xAxisRotation = ReadNumber();
			// Flags are truncated to int, so 0.9 becomes 0, and any value other than 0 or 1, such
			// as 2 or -1, is forced to 0 below.
			int largeArcFlag = (int)ReadNumber();
			int sweepFlag = (int)ReadNumber();
			double x = currentX + ReadNumber();
			double y = currentY + ReadNumber();
			if( largeArcFlag != 0 && largeArcFlag != 1 )
			{
				largeArcFlag = 0;
			}
			if( sweepFlag != 0 && sweepFlag != 1 )
			{
				sweepFlag = 0;
			}
			// DrawArc moves the current point and adds the segments; unlike the line handlers, the
			// arc handlers do not call IncludePoint themselves.
			DrawArc(rx, ry, xAxisRotation, largeArcFlag, sweepFlag, x, y);
			lastCommand = 'a';
			StartSubpath();

		}// /arc: "a" coordinate_pair
		/// <summary>
		/// arc: "A" coordinate_pair
		/// </summary>
		private void ArcAbsolute()
		{
			// Same steps as ArcRelative, except that the end point is taken as given.
			double rx = ReadNumber();
			double ry = ReadNumber();
			double xAxisRotation = ReadNumber();
			int largeArcFlag = (int)ReadNumber();
			int sweepFlag = (int)ReadNumber();
			double x = ReadNumber();
			double y = ReadNumber();
			if( largeArcFlag != 0 && largeArcFlag != 1 )
			{
				largeArcFlag = 0;
			}
			if( sweepFlag != 0 && sweepFlag != 1 )
			{
				sweepFlag = 0;
			}
			DrawArc(rx, ry, xAxisRotation, largeArcFlag, sweepFlag, x, y);
			lastCommand = 'A';
			StartSubpath();

		}// /arc: "A" coordinate_pair
		
		/// <summary>
		/// Appends an elliptical arc from the current point to the given end point.
		/// </summary>
		private void DrawArc(double rx, double ry, double xAxisRotation, int largeArcFlag, int sweepFlag, double x,double y)
		{

			// With both radii zero, the arc becomes a plain LineTo; no segment is recorded and no
			// point reaches IncludePoint, so Segments, Points and Bounds do not include it.
			if (rx == ry && rx == 0)
			{	
                if (!suppressOutput)
                    output.CurrentDocument.LineTo(x, y);
				currentX = x;
				currentY = y;
				return;
			}

			// Negative radii are used as their magnitudes.
			if(rx < 0)
				rx = Math.Abs(rx);
			if(ry < 0)
				ry = Math.Abs(ry);
			// Rotations whose magnitude exceeds 360 are reduced; a positive 450 becomes 450 -
			// floor(1.25)*360 = 90, while exactly 360 is left unchanged.
			if(Math.Abs(xAxisRotation) > 360)
			{
				if(xAxisRotation >= 0)
					xAxisRotation = xAxisRotation - Math.Floor((xAxisRotation/360) ) * 360;
				else
					xAxisRotation = xAxisRotation + Math.Floor((xAxisRotation/360) ) * 360;
			}
			ArrayList arcSegments = new ArrayList();
			// FromArc returns the arc as a list of Bezier pieces starting at the current point;
			// both loops below cast every item to BezierSegment.
			arcSegments = BezierSegment.FromArc(currentX, currentY, x,y, rx, ry, largeArcFlag,sweepFlag,xAxisRotation);

			segments.AddRange(arcSegments);

            // With output on, each piece becomes a CurveTo; with output suppressed, each piece's
            // control points widen the bounds and its start and end go into Points.
            if (!suppressOutput)
            {
                foreach (BezierSegment pe in arcSegments)
                    output.CurrentDocument.CurveTo(pe.Control1.X, pe.Control1.Y, pe.Control2.X, pe.Control2.Y, pe.End.X, pe.End.Y);
            }
            else
            {
                foreach (BezierSegment pe in arcSegments)
                {
                    IncludePoint(pe.Control1.X, pe.Control1.Y, false);
                    IncludePoint(pe.Start.X, pe.Start.Y, true);
                    IncludePoint(pe.Control2.X, pe.Control2.Y, false);
                    IncludePoint(pe.End.X, pe.End.Y, true);
                }
            }

			// The current point is set to the requested end rather than read back from the last
			// piece.
			currentX = x;
			currentY = y;
				
		}
		/// <summary>
		/// lineto: "v" y
		/// </summary>
		private void VerticalLineToRelative()
		{
			// Only y is read and x carries over, so from (2,3) the command v-1 ends at (2,2).
			Dalronia.Core.Point startPoint = new Dalronia.Core.Point(currentX, currentY);


			currentY += ReadNumber();
            
			Dalronia.Core.Point endPoint=new Dalronia.Core.Point(currentX, currentY);
			
			
			segments.Add(new LineSegment(startPoint,endPoint));

			if (!suppressOutput)
				output.CurrentDocument.LineTo(currentX, currentY );

			lastCommand = 'v';
			IncludePoint(currentX, currentY, true); 
			StartSubpath();
		}// /lineto: "v" y

		/// <summary>
		/// lineto: "V" y
		/// </summary>
		private void VerticalLineToAbsolute()
		{
			Dalronia.Core.Point startPoint = new Dalronia.Core.Point(currentX, currentY);


			currentY = ReadNumber();
            
			Dalronia.Core.Point endPoint=new Dalronia.Core.Point(currentX, currentY);
			
			
			segments.Add(new LineSegment(startPoint,endPoint));

			if (!suppressOutput)
				output.CurrentDocument.LineTo(currentX, currentY);

			lastCommand = 'V';
			IncludePoint(currentX, currentY, true); 
			StartSubpath();
		}// /lineto: "V" y

		/// <summary>
		/// curveto: "c" coordinate_pair
		/// </summary>
		private void CurveToRelative()
		{
            // All three points of a relative cubic are offsets from the start point, so the
            // controls are added to currentX before currentX itself is advanced.
            Dalronia.Core.Point startPoint = new Dalronia.Core.Point(currentX, currentY);
			
			double controlX = currentX + ReadNumber();	// Access for c.x .
			double controlY = currentY + ReadNumber();	// Access for c.y .
			double control2X = currentX + ReadNumber();	//Access for P.x .
			double control2Y = currentY + ReadNumber();	//Access for P.y .
			currentX += ReadNumber();			// Access for P0.x .
			currentY += ReadNumber();			// Access for P0.y .
            
			Dalronia.Core.Point control1=new Dalronia.Core.Point(controlX,controlY);
			Dalronia.Core.Point control2=new Dalronia.Core.Point(control2X,control2Y);
			Dalronia.Core.Point endPoint=new Dalronia.Core.Point(currentX, currentY);
			
			
			segments.Add(new BezierSegment(startPoint,control1,control2,endPoint));


			// Reflection for a following S: a second control at (8,2) and an end at (10,0) leave
			// (2,-2), so the S's first control becomes (12,-2).
			cubicReflectX = currentX - control2X ;
			cubicReflectY = currentY - control2Y;
			
			// Clearing the quadratic reflection makes a T after a cubic use the current point as
			// its control.
			quadReflectX = 0;
			quadReflectY = 0;
			
			if (!suppressOutput)
				output.CurrentDocument.CurveTo(controlX, controlY, control2X, control2Y, currentX, currentY );

			lastCommand = 'c';
			// The end goes into Points; the controls only widen the bounds.
			IncludePoint(currentX, currentY, true);
			IncludePoint(controlX, controlY, false);
			IncludePoint(control2X, control2Y, false);
			StartSubpath();

		}// /curveto: "c" coordinate_pair

		/// <summary>
		/// curveto: "C" coordinate_pair
		/// </summary>
		private void CurveToAbsolute()
		{
			Dalronia.Core.Point startPoint = new Dalronia.Core.Point(currentX, currentY);


			double controlX = ReadNumber();	// Access for c.x .
			double controlY = ReadNumber();	// Access for c.y .
			double control2X = ReadNumber();	//Access for P.x .
			double control2Y = ReadNumber();	//Access for P.y .
			currentX = ReadNumber();			// Access for P0.x .
			currentY = ReadNumber();			// Access for P0.y .
            
			
			// Computed from the absolute end and the second control, the same way as for c.
			cubicReflectX = currentX - control2X ;
			cubicReflectY = currentY - control2Y;
			
			quadReflectX = 0;
			quadReflectY = 0;
			
			Dalronia.Core.Point control1=new Dalronia.Core.Point(controlX,controlY);
			Dalronia.Core.Point control2=new Dalronia.Core.Point(control2X,control2Y);
			Dalronia.Core.Point endPoint=new Dalronia.Core.Point(currentX, currentY);
			
			
			segments.Add(new BezierSegment(startPoint,control1,control2,endPoint));
			
			
			if (!suppressOutput)
				output.CurrentDocument.CurveTo(controlX, controlY, control2X,control2Y, currentX, currentY);

			lastCommand = 'C';
			IncludePoint(currentX, currentY, true);
			IncludePoint(controlX, controlY, false);
			IncludePoint(control2X, control2Y, false);
			StartSubpath();
			
			
		}// /curveto: "C" coordinate_pair

		/// <summary>
		/// curveto: "s" coordinate_pair
		/// </summary>
		private void SmoothCurveToRelative()
		{
			Dalronia.Core.Point startPoint = new Dalronia.Core.Point(currentX, currentY);


			// After a command other than C, c, S or s the first control point is the current point.
			if ("CcSs".IndexOf(lastCommand) < 0) { cubicReflectX = 0; cubicReflectY = 0; }
			// The start is saved before the end overwrites the current point, because the mirrored
			// first control is built from it.
			double previousX = currentX;		// Access for P'0.x .
			double previousY = currentY;		// Access for P'0.y .
			// In s, the first number pair is the second control point; the first control is not in
			// the data but mirrored through cubicReflect.
			double controlX = currentX + ReadNumber();	// Access for c.x .
			double controlY = currentY + ReadNumber();	// Access for c.y .
			currentX += ReadNumber();			// Access for P0.x .
			currentY += ReadNumber();			// Access for P0.y .
			if (!suppressOutput)
				output.CurrentDocument.CurveTo(previousX + cubicReflectX, previousY + cubicReflectY ,controlX, controlY , currentX, currentY);

            Dalronia.Core.Point control1=new Dalronia.Core.Point(previousX + cubicReflectX,previousY + cubicReflectY);
			Dalronia.Core.Point control2=new Dalronia.Core.Point(controlX,controlY);
			Dalronia.Core.Point endPoint=new Dalronia.Core.Point(currentX, currentY);
			
			
			segments.Add(new BezierSegment(startPoint,control1,control2,endPoint));
			


			// The reflection is updated from this curve's second control and end, so a chain of S
			// commands keeps mirroring.
			cubicReflectX = currentX - controlX;
			cubicReflectY = currentY - controlY;
			
			quadReflectX = 0;
			quadReflectY = 0;

			lastCommand = 's';
			IncludePoint(previousX + cubicReflectX, previousY + cubicReflectY, false);
			IncludePoint(controlX, controlY, false);
			IncludePoint(currentX, currentY, true);
			StartSubpath();
			
		}// /curveto: "s" coordinate_pair
		
		/// <summary>
		/// curveto: "S" coordinate_pair
		/// </summary>
		private void SmoothCurveToAbsolute()
		{
			Dalronia.Core.Point startPoint = new Dalronia.Core.Point(currentX, currentY);


			// After a command other than C, c, S or s the first control point is the current point.
			if ("CcSs".IndexOf(lastCommand) < 0) { cubicReflectX = 0; cubicReflectY = 0; }
			double previousX = currentX;		// Access for P'0.x .
			double previousY = currentY;		// Access for P'0.y .
			double controlX = ReadNumber();	// Access for c.x .
			double controlY = ReadNumber();	// Access for c.y .
			currentX = ReadNumber();			// Access for P0.x .
			currentY = ReadNumber();			// Access for P0.y .
			if (!suppressOutput)
				output.CurrentDocument.CurveTo(previousX + cubicReflectX, previousY + cubicReflectY, controlX, controlY , currentX, currentY);

			Dalronia.Core.Point control1=new Dalronia.Core.Point(previousX + cubicReflectX,previousY + cubicReflectY);
			Dalronia.Core.Point control2=new Dalronia.Core.Point(controlX,controlY);
			Dalronia.Core.Point endPoint=new Dalronia.Core.Point(currentX, currentY);
			
			
			segments.Add(new BezierSegment(startPoint,control1,control2,endPoint));


			cubicReflectX = currentX - controlX;
			cubicReflectY = currentY - controlY;
			
			quadReflectX = 0;
			quadReflectY = 0;

			lastCommand = 'S';
			IncludePoint(previousX + cubicReflectX, previousY + cubicReflectY, false);
			IncludePoint(controlX, controlY, false);
			IncludePoint(currentX, currentY, true);
			StartSubpath();
			
		}// /curveto: "S" coordinate_pair


		/// <summary>
		/// curveto: "q" coordinate_pair
		/// </summary>
		private void QuadraticCurveToRelative()
		{
			Dalronia.Core.Point startPoint = new Dalronia.Core.Point(currentX, currentY);


			// The quadratic is converted to a cubic whose controls lie two thirds of the way from
			// each end toward the quadratic control; start (0,0), control (3,6) and end (6,0) give
			// cubic controls (2,4) and (4,4).
			double previousX = currentX;		// Access for P'0.x .
			double previousY = currentY;		// Access for P'0.y .
			double controlX = currentX + ReadNumber();	// Access for c.x .
			double controlY = currentY + ReadNumber();	// Access for c.y .
			currentX += ReadNumber();			// Access for P0.x .
			currentY += ReadNumber();			// Access for P0.y .
			// quadReflect keeps end minus control for a following T; in the example above that is
			// (3,-6).
			quadReflectX = currentX - controlX;
			quadReflectY = currentY - controlY;
			
			cubicReflectX = 0;
			cubicReflectY = 0;
			
			if (!suppressOutput)
				output.CurrentDocument.CurveTo(previousX - 2*(previousX - controlX)/3 ,previousY - 2*(previousY - controlY)/3 ,currentX - 2*(currentX - controlX)/3 ,  currentY - 2*(currentY - controlY)/3,  currentX, currentY);

			Dalronia.Core.Point control1=new Dalronia.Core.Point(previousX - 2*(previousX - controlX)/3 ,previousY - 2*(previousY - controlY)/3);
			Dalronia.Core.Point control2=new Dalronia.Core.Point(currentX -2*(currentX - controlX)/3,currentY - 2*(currentY - controlY)/3);
			Dalronia.Core.Point endPoint=new Dalronia.Core.Point(currentX, currentY);
			
			
			segments.Add(new BezierSegment(startPoint,control1,control2,endPoint));
			


			lastCommand = 'q';
			IncludePoint(previousX - 2*(previousX - controlX)/3, previousY - 2*(previousY - controlY)/3, false);
			IncludePoint(currentX -2*(currentX - controlX)/3, currentY - 2*(currentY - controlY)/3, false);
			IncludePoint(currentX, currentY, true);
			StartSubpath();
			
		}// /curveto: "q" coordinate_pair

		/// <summary>
		/// curveto: "Q" coordinate_pair
		/// </summary>
		private void QuadraticCurveToAbsolute()
		{
			Dalronia.Core.Point startPoint = new Dalronia.Core.Point(currentX, currentY);


			double previousX = currentX;		// Access for P'0.x .
			double previousY = currentY;		// Access for P'0.y .
			double controlX = ReadNumber();	// Access for c.x .
			double controlY = ReadNumber();	// Access for c.y .
			currentX = ReadNumber();			// Access for P0.x .
			currentY = ReadNumber();			// Access for P0.y .
			quadReflectX = currentX - controlX;
			quadReflectY = currentY - controlY;
			cubicReflectX = 0;
			cubicReflectY = 0;
			if (!suppressOutput)
				output.CurrentDocument.CurveTo(previousX - 2*(previousX - controlX)/3 ,previousY - 2*(previousY - controlY)/3 ,currentX - 2*(currentX - controlX)/3 ,currentY - 2*(currentY - controlY)/3, currentX, currentY);
			
			Dalronia.Core.Point control1=new Dalronia.Core.Point(previousX - 2*(previousX - controlX)/3 ,previousY - 2*(previousY - controlY)/3);
			Dalronia.Core.Point control2=new Dalronia.Core.Point(currentX -2*(currentX - controlX)/3,currentY - 2*(currentY - controlY)/3);
			Dalronia.Core.Point endPoint=new Dalronia.Core.Point(currentX, currentY);
			
			
			segments.Add(new BezierSegment(startPoint,control1,control2,endPoint));


			lastCommand = 'Q';
			IncludePoint(previousX - 2*(previousX - controlX)/3, previousY - 2*(previousY - controlY)/3, false);
			IncludePoint(currentX -2*(currentX - controlX)/3, currentY - 2*(currentY - controlY)/3, false);
			IncludePoint(currentX, currentY, true);
			StartSubpath();
			
		}// /curveto: "Q" coordinate_pair
		
		/// <summary>
		/// curveto: "t" coordinate_pair
		/// </summary>
		private void SmoothQuadraticCurveToRelative()
		{
			Dalronia.Core.Point startPoint = new Dalronia.Core.Point(currentX, currentY);


			// After a command other than Q, q, T or t the control point is the current point.
			if ("QqTt".IndexOf(lastCommand) < 0) { quadReflectX = 0; quadReflectY = 0; }
			double previousX = currentX;		// Access for P'0.x .
			double previousY = currentY;		// Access for P'0.y .
			currentX += ReadNumber();			// Access for P0.x .
			currentY += ReadNumber();			// Access for P0.y .
			// The control is the previous control mirrored through the start point; continuing
			// from (6,0) with reflection (3,-6), a t uses the control (9,-6).
			double controlX = previousX + quadReflectX;	// Access for c.x .
			double controlY = previousY + quadReflectY;	// Access for c.y .
			// The reflection is recomputed from the new end and this implied control, so a chain
			// of T commands keeps mirroring.
			quadReflectX = currentX - controlX;
			quadReflectY = currentY - controlY;
			
			cubicReflectX = 0;
			cubicReflectY = 0;
			if (!suppressOutput)
				output.CurrentDocument.CurveTo(previousX - 2*(previousX - controlX)/3 ,previousY - 2*(previousY - controlY)/3 ,currentX - 2*(currentX - controlX)/3 ,currentY - 2*(currentY - controlY)/3, currentX, currentY);

			Dalronia.Core.Point control1=new Dalronia.Core.Point(previousX - 2*(previousX - controlX)/3 ,previousY - 2*(previousY - controlY)/3);
			Dalronia.Core.Point control2=new Dalronia.Core.Point(currentX -2*(currentX - controlX)/3,currentY - 2*(currentY - controlY)/3);
			Dalronia.Core.Point endPoint=new Dalronia.Core.Point(currentX, currentY);
			
			
			segments.Add(new BezierSegment(startPoint,control1,control2,endPoint));
			

			lastCommand = 't';
			IncludePoint(previousX - 2*(previousX - controlX)/3, previousY - 2*(previousY - controlY)/3, false);
			IncludePoint(currentX -2*(currentX - controlX)/3, currentY - 2*(currentY - controlY)/3, false);
			IncludePoint(currentX, currentY, true);
			StartSubpath();
			
		}// /curveto "t" coordinate_pair
			
		/// <summary>
		/// curveto: "T" coordinate_pair
		/// </summary>
		private void SmoothQuadraticCurveToAbsolute()
		{
			// After a command other than Q, q, T or t the control point is the current point.
			if ("QqTt".IndexOf(lastCommand) < 0) { quadReflectX = 0; quadReflectY = 0; }
			double previousX = currentX;		// Access for P'0.x .
			double previousY = currentY;		// Access for P'0.y .
			// The control is computed before ReadNumber replaces the current point, because it is
			// based on the previous end.
			double controlX = previousX + quadReflectX;	// Access for c.x .
			double controlY = previousY + quadReflectY;	// Access for c.y .
			currentX = ReadNumber();			// Access for P0.x .
			currentY = ReadNumber();			// Access for P0.y .
			quadReflectX = currentX - controlX;
			quadReflectY = currentY - controlY;
			cubicReflectX = 0;
			cubicReflectY = 0;
			if (!suppressOutput)
				output.CurrentDocument.CurveTo(previousX - 2*(previousX - controlX)/3 , previousY - 2*(previousY - controlY)/3,currentX - 2*(currentX - controlX)/3, currentY - 2*(currentY - controlY)/3, currentX, currentY);


			Dalronia.Core.Point control1=new Dalronia.Core.Point(previousX - 2*(previousX - controlX)/3 , previousY - 2*(previousY - controlY)/3);
			Dalronia.Core.Point control2=new Dalronia.Core.Point(currentX -2*(currentX - controlX)/3, currentY - 2*(currentY - controlY)/3);
			Dalronia.Core.Point endPoint=new Dalronia.Core.Point(currentX, currentY);
			
			
			// previousX and previousY hold the current point as it was before this command, so
			// this is the segment's start.
			segments.Add(new BezierSegment(new Dalronia.Core.Point(previousX,previousY),control1,control2,endPoint));

			lastCommand = 'T';
			IncludePoint(previousX - 2*(previousX - controlX)/3, previousY - 2*(previousY - controlY)/3, false);
			IncludePoint(currentX -2*(currentX - controlX)/3, currentY - 2*(currentY - controlY)/3, false);
			IncludePoint(currentX, currentY, true);

			StartSubpath();
		}// /curveto "T" coordinate_pair

		/// <summary>
		/// Current closed path initialization
		///</summary>
		private void StartSubpath()
		{
			// The start is recorded only once per subpath, by a moveto or by the first command
			// after construction or after a close.
			if(!newSubpath)
				return ;
			newSubpath = false;
			subpathStartX = currentX;
			subpathStartY = currentY;
			
		}
		private void ClosePath()
		{

			// Closing returns the current point to the subpath start and sets newSubpath, so the
			// next drawing command records a new start.
			currentX = subpathStartX;
			currentY = subpathStartY;
			newSubpath = true;
			if (!suppressOutput)
				output.CurrentDocument.ClosePath();
			// Removes the z or Z letter, since ClosePath reads no numbers; when ClosePath is
			// reached through repetition, it removes whichever character triggered it.
			if(pathData.Length != 0)
				pathData = pathData.Remove(0, 1);
			// A smooth command after a close sees 'z', which is outside "CcSs" and "QqTt", so it
			// starts with no reflection.
			lastCommand = 'z';
		}// /closepath: (Z | z)



		/// <summary>
		/// Translates this instance.
		/// </summary>
		public void Translate()
		{
			// Each pass looks at the first remaining character: separators are dropped one at a
			// time, command letters run their handler, and anything else repeats the last command.
			while (pathData.Length != 0)
			{
				switch (pathData[0])
				{
					case '\n':
						pathData = pathData.Remove(0, 1);
						break;
					case '\t':
						pathData = pathData.Remove(0, 1);
						break;
					case '\r':
						pathData = pathData.Remove(0, 1);
						break;
					case ' ':
						pathData = pathData.Remove(0, 1);
						break;
					case ',':
						pathData = pathData.Remove(0, 1);
						break;
                    case 'm':
                        MoveToRelative();
                        break;
					case 'M':
						MoveToAbsolute();
						break;
					case 'l':
						LineToRelative();
						break;
					case 'L':
						LineToAbsolute();
						break;
					case 'z':
						ClosePath();
						break;
					case 'Z':
						ClosePath();
						break;
					case 'h':
						HorizontalLineToRelative();
						break;
					case 'H':
						HorizontalLineToAbsolute();
						break;
					case 'v':
						VerticalLineToRelative();
						break;
					case 'V':
						VerticalLineToAbsolute();
						break;
					case 'c':
						CurveToRelative();
						break;
					case 'C':
						CurveToAbsolute();
						break;
					case 's':
						SmoothCurveToRelative();
						break;
					case 'S':
						SmoothCurveToAbsolute();
						break;
					case 'q':
						QuadraticCurveToRelative();
						break;
					case 'Q':
						QuadraticCurveToAbsolute();
						break;
					case 't':
						SmoothQuadraticCurveToRelative();
						break;
					case 'T':
						SmoothQuadraticCurveToAbsolute();
						break;
					case 'a':
						ArcRelative();
						break;
					case 'A':
						ArcAbsolute();
						break;
					// Any other character, such as a digit, '-', '.' or '+', means more arguments
					// for the previous command; after m or M they become linetos, so "M0 0 10 10"
					// draws a line to (10,10).
					default:	// use old operator!(for repetition of arguments sequence)
						switch (lastCommand)
						{
							case 'm':
								LineToRelative();
								break;
							case 'M':
								LineToAbsolute();
								break;
							case 'l':
								LineToRelative();
								break;
							case 'L':
								LineToAbsolute();
								break;
							case 'z':
							case 'Z':
								ClosePath();
								break;
							case 'h':
								HorizontalLineToRelative();
								break;
							case 'H':
								HorizontalLineToAbsolute();
								break;
							case 'v':
								VerticalLineToRelative();
								break;
							case 'V':
								VerticalLineToAbsolute();
								break;
							case 'c':
								CurveToRelative();
								break;
							case 'C':
								CurveToAbsolute();
								break;
							case 's':
								SmoothCurveToRelative();
								break;
							case 'S':
								SmoothCurveToAbsolute();
								break;
							case 'q':
								QuadraticCurveToRelative();
								break;
							case 'Q':
								QuadraticCurveToAbsolute();
								break;
							case 't':
								SmoothQuadraticCurveToRelative();
								break;
							case 'T':
								SmoothQuadraticCurveToAbsolute();
								break;
							case 'a':
								ArcRelative();
								break;
							case 'A':
								ArcAbsolute();
								break;
							// Only reached before any command has run, since every handler leaves
							// a letter listed above; the character is dropped so the loop still
							// advances.
							default:
								pathData = pathData.Remove(0, 1);
								break;
						}// /switch type
						break;
				}// /switch next char
			}// /while not end.
			// Bounds is built only after the loop, from the extremes in the order minX, minY,
			// maxX, maxY; a second call finds pathData empty and only rebuilds it.
			bounds = new Rectangle2(minX, minY, maxX, maxY);
             
		}

        /// <summary>
        /// Returns segments in path order. Each Bezier is replaced by the pieces from ToLines with
        /// tolerance 0.001, and lines pass through unchanged.
        /// </summary>
        public ArrayList FlattenSegments()
        {
            // Items that are neither BezierSegment nor LineSegment add nothing to the result.
            ArrayList res=new ArrayList();
            for (int i = 0; i < segments.Count; i++)
            {
                BezierSegment pe = segments[i] as BezierSegment;
                if(pe!=null)
                res.AddRange(pe.ToLines(pe, 0.001));
                LineSegment line = segments[i] as LineSegment;
                if (line != null)
                    res.Add(line);
                
            }

            return res;
        }

	}
    /// <summary>
    /// Describes data structure which represents line segment 
    /// </summary>
    internal class LineSegment
    {
        //Start point
        private Dalronia.Core.Point start;
        //End point
        private Dalronia.Core.Point end;

        public Dalronia.Core.Point End // Gets the end point.
        {
            get { return end; }
        }
        public Dalronia.Core.Point Start // Gets the start point.
        {
            get { return start; }
        }

        public LineSegment()
        {
            start=new Dalronia.Core.Point();
            end=new Dalronia.Core.Point();
        }
        public LineSegment(Dalronia.Core.Point start, Dalronia.Core.Point end)
        {
            this.start = start;
            this.end = end;
        }

        /// <summary>
        ///  Gets length
        /// </summary>
        public double Length
        {
            get
            {
                // Euclidean distance, recomputed on every call; (0,0) to (3,4) gives 5.
                double dx = (start.X - end.X);
                double dy = (start.Y - end.Y);
                return Math.Sqrt((dx * dx) + (dy * dy));
            }
        }
        /// <summary>
        /// Gets the point at the given distance from the end point towards the start point
        /// </summary>
        public Dalronia.Core.Point PointAtDistance(double distance)
        {

            // Distance is measured from the end backwards: with start (0,0), end (3,4) and
            // distance 2.5, the result is (1.5,2); 0 returns the end, Length returns the start,
            // and other values extrapolate along the line. A zero-length segment divides 0 by 0
            // and gives NaN coordinates.
            double x = end.X - ((end.X - start.X) * distance / Length);
            double y = end.Y - ((end.Y - start.Y) * distance / Length);
            return new Dalronia.Core.Point(x, y);
        }

    }
}
