using System;
using System.Xml;

using Dalronia.Xml;

namespace Dalronia.SVG
{
	/// <summary>
	/// Main class for &lt;svg:ellipse&gt; element.
	/// </summary>
	/// <remarks>
	/// An ellipse. The center and the two radiuses of the ellipse are defined by the cx, cy, rx ry. A value of zero disables rendering of the element. 
	/// </remarks>
	internal class EllipseElement : SvgGraphicsElement
	{
		/// <summary>
		/// x<sub>center</sub> coordinate of the ellipse.
		/// </summary>
		private CoordinateAttribute centerX;
		/// <summary>
		/// y<sub>center</sub> coordinate of the ellipse.
		/// </summary>
		private CoordinateAttribute centerY;
		/// <summary>
		/// Horizontal radius of the ellipse.
		/// </summary>
		private SizeAttribute radiusX;
		/// <summary>
		/// Vertical radius of the ellipse.
		/// </summary>
		private SizeAttribute radiusY;

		public EllipseElement(SvgElement document) 
			: base(document) {}

		public EllipseElement(SvgElement document, XmlReader reader)
			: base(document, reader) {}

		protected override void ReadAttributes(XmlReader reader)
		{
			if (!reader.LocalName.Equals("ellipse")) 
				Document.AddError("svg:ellipse is called incorrectly");
			if (reader.HasAttributes)
			{
				string value = "";

				// cx and cy keep their Initialize defaults when absent. rx and ry have no fallback
				// here: a missing one throws.
				Boolean hasRx = false;
				Boolean hasRy = false;

				while(reader.MoveToNextAttribute())
				{
					string name = reader.Name;
					value = reader.Value;
					switch (name)
					{
						case "cx":
							centerX = new CoordinateAttribute(Document, value);
							break;
						case "cy":
							centerY = new CoordinateAttribute(Document, value);
							break;
						case "rx":
							radiusX = new SizeAttribute(Document, value);
							hasRx = true;
							break;
						case "ry":
							radiusY = new SizeAttribute(Document, value);
							hasRy = true;
							break;
					}
				} // while
				if(hasRx == false)
				{
					throw new Dalronia.Xml.SvgException("There is no rx attribute in the svg:ellipse");
				}
				if(hasRy == false)
				{
					throw new Dalronia.Xml.SvgException("There is no ry attribute in the svg:ellipse");
				}
				reader.MoveToElement();
				// Shared graphics attributes are read by the base class after returning to the
				// element node.
				base.ReadAttributes(reader);
				// Consumes any content up to </ellipse>. This step runs only when the element has
				// attributes.
				SkipUntilEnd(reader, "ellipse");
			}
			// The element is registered under the id from Fill, even when no attributes were read.
			Document.RegisterId(Fill.Id.Value, this);
		}

		#region - Methods for bounding box -
		/// <summary>
		/// The method allows you to obtain &lt;svg:ellipse&gt;'s bounding box area.
		/// </summary>
		public Core.Rectangle2 GetBounds(double dpi, double fontSize, Core.Rectangle2 viewport)
		{
			// Percentages resolve against the viewport width for x and height for y. Example:
			// cx=50, rx=20, cy=30, ry=10 gives (30, 20, 70, 40), that is left, top, right, bottom.
			return new Core.Rectangle2(
				centerX.ToDouble(dpi, fontSize
				, viewport.Width)-radiusX.ToDouble(dpi, fontSize, viewport.Width)
				, centerY.ToDouble(dpi, fontSize, viewport.Height)
				-radiusY.ToDouble(dpi, fontSize, viewport.Height)
				, centerX.ToDouble( dpi, fontSize, viewport.Width)+radiusX.ToDouble(dpi, fontSize, viewport.Width)
				, centerY.ToDouble(dpi, fontSize, viewport.Height)
				+radiusY.ToDouble(dpi, fontSize, viewport.Height)
				);
		} // GetBounds
		#endregion

		#region - Methods for attributes acces -
		/// <summary>
		/// Returns <see cref="CoordinateAttribute"/> object.
		/// </summary>
		/// <seealso cref="CoordinateAttribute"/>
		public CoordinateAttribute GetCenterX() { return centerX; }
		/// <summary>
		/// Returns <see cref="CoordinateAttribute"/> object.
		/// </summary>
		/// <seealso cref="CoordinateAttribute"/>
		public CoordinateAttribute GetCenterY() { return centerY; }
		/// <summary>
		/// Returns <see cref="SizeAttribute"/> object.
		/// </summary>
		/// <seealso cref="SizeAttribute"/>
		public SizeAttribute GetRadiusX() { return radiusX; }
		/// <summary>
		/// Returns <see cref="SizeAttribute"/> object.
		/// </summary>
		/// <seealso cref="SizeAttribute"/>
		public SizeAttribute GetRadiusY() { return radiusY; }
		#endregion

		protected override void Initialize()
		{
			CurrentDepth = 6;
			#region - Nested objects -
			centerX = new CoordinateAttribute(Document);
			centerY = new CoordinateAttribute(Document);
			radiusX = new SizeAttribute(Document);
			radiusY = new SizeAttribute(Document);
			#endregion

			// Own fields are created first, then the base class initialises its shared state.
			base.Initialize();
		} // Initialize

		/// <summary>
		/// Checks the nested objects and attribs.
		/// </summary>
		public override string ToString()
		{
			string lpszMessage = "";

			lpszMessage += "\n";

			int index;
			for(index = 0; index < 40; index++) lpszMessage += "-"; lpszMessage += "\n";
			lpszMessage += "\nObj: svg:ellipse.";
			lpszMessage += "\nNest:";

			lpszMessage += "\n      cx: " + centerX.ToString();

			lpszMessage += "\n      cy: " + centerY.ToString();

			lpszMessage += "\n      rx: " + radiusX.ToString();

			lpszMessage += "\n      ry: " + radiusY.ToString();

			lpszMessage += base.ToString();

			return lpszMessage;
		}
	}
}
