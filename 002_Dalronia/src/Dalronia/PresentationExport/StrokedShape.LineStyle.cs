/*
 * Reads a line-style element and applies it to a canvas, using a static table of named dash
 * patterns whose entries are lengths in multiples of the line width. The static constructor fills
 * the table once, before ApplyLineStyle first runs. ApplyLineStyle converts the width attribute
 * from EMU to points through PresentationDocument.EmuPerPoint. It then picks a SetLineJoin value
 * from an attribute's text and SetLineCap values from which child elements are present, and
 * finally looks up the dash pattern named by a dash child and multiplies it by that width.
 */
namespace Dalronia.PresentationExport
{
    using StateTrackingCanvas = Dalronia.Publisher.Rendering.GraphicsContext;
    using XmlElement = Dalronia.Numbering.StyledElement;
    // The line style reader (a:ln on the canvas) and its dash table, moved unchanged from StrokedShape.cs into a part of its
    // own, without the base class, so that the chart trendlines (Charting/Radial/Trendline), which call it, do not need the
    // rest of the shape (as SectionFormatter.Stream.cs does for PackagePart).
    internal partial class StrokedShape
    {
        /// <summary>
        /// Keyed by the dash preset name; each array alternates dash and gap lengths in units of
        /// line width.
        /// </summary>
        public static Dalronia.Collections.TagMap<string, double[]> DashPatterns;

        /// <summary>
        /// Runs once per type, so every call to ApplyLineStyle sees the full table.
        /// </summary>
        static StrokedShape()
        {
            DashPatterns = new Dalronia.Collections.TagMap<string, double[]>();
            DashPatterns.Add("dash", new double[] { 4, 3 });
            DashPatterns.Add("dashDot", new double[] { 4, 3, 1, 3 });
            DashPatterns.Add("dot", new double[] { 1, 3 });
            DashPatterns.Add("lgDash", new double[] { 8, 3 });
            DashPatterns.Add("lgDashDot", new double[] { 8, 3, 1, 3 });
            DashPatterns.Add("lgDashDotDot", new double[] { 8, 3, 1, 3, 1, 3 });
            DashPatterns.Add("solid", new double[] { 1 });
            DashPatterns.Add("sysDash", new double[] { 3, 1 });
            DashPatterns.Add("sysDashDot", new double[] { 3, 1, 1, 1 });
            DashPatterns.Add("sysDashDotDot", new double[] { 3, 1, 1, 1, 1, 1 });
            DashPatterns.Add("sysDot", new double[] { 1, 1 });
        }

        public static void ApplyLineStyle(XmlElement line, StateTrackingCanvas canvas)
        {
            // The width in points; the dash scaling below also reads it.
            double w;

            // A null element changes nothing on the canvas.
            if (line != null)
            {
                // Starts at zero so the dash scaling has a defined width even when the width
                // attribute is absent.
                w = 0;
                if (line.Attributes[5970] != null)
                {
                    // EMU to points, for example 25400 / 12700 = 2.
                    w = ((Dalronia.Xml.Attributes.NumberAttribute)line.Attributes[5970]).Number / PresentationDocument.EmuPerPoint;
                    canvas.SetLineWidth(w);
                }

                if (line.Attributes[711] != null)
                {
                    // Any text other than "flat" or "rnd" falls to the default branch.
                    switch (line.Attributes[711].ToString())
                    {
                        case "flat":
                            canvas.SetLineJoin(Dalronia.Drawing.LineCap2.Butt);
                            break;
                        case "rnd":
                            canvas.SetLineJoin(Dalronia.Drawing.LineCap2.Round);
                            break;
                        default:
                            canvas.SetLineJoin(Dalronia.Drawing.LineCap2.Square);
                            break;
                    }
                }

                // These three checks are not exclusive; when more than one child is present, each
                // later call sets the value again, so the last one checked takes effect.
                if (line.FindChild(620757429) != null)
                {
                    canvas.SetLineCap(Dalronia.Drawing.LineJoin2.Bevel);
                }
                if (line.FindChild(620761472) != null)
                {
                    canvas.SetLineCap(Dalronia.Drawing.LineJoin2.Round);
                }
                if (line.FindChild(620760432) != null)
                {
                    canvas.SetLineCap(Dalronia.Drawing.LineJoin2.Miter);
                    line.FindChild(620760432);
                }

                XmlElement dash = line.FindChild(620761197);

                if (dash != null)
                {
                    double[] d, scaled;

                    // The preset name comes from the dash child's attribute and is used as the
                    // table key.
                    d = DashPatterns[dash.Attributes[5856].ToString()];
                    scaled = new double[d.Length];
                    // Each entry is scaled by the width, for example "dash" {4, 3} at width 2
                    // gives {8, 6}.
                    for (int i = 0; i < d.Length; i++)
                    {
                        scaled[i] = d[i] * w;
                    }
                }
            }
        }
    }
}
