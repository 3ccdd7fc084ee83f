/*
 * Gathers helpers used while reading chart and shape elements and drawing them. Most read a value
 * attribute from an element, or from a child found by token id, and turn it into a bool, number,
 * string or enum. They fall back to a default when the node or attribute is missing or the parse
 * fails. Others measure text with GDI+, rotate a vector, merge per-level texts across series,
 * rewrite element namespaces recursively, count children whose style kind is non-zero, and paint a
 * rectangle on the canvas between saving and restoring its graphics state.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Dalronia.Xml;
using System.Drawing;
using System.Drawing.Text;
using Dalronia.Publisher.Rendering;
using Dalronia.Charting;
using Dalronia.Charting.Radial;
using Dalronia.Drawing.Colors;

namespace Dalronia.Diagrams.Shapes {
	using StateTrackingCanvas = Dalronia.Publisher.Rendering.GraphicsContext;
	using DocNode = Dalronia.Numbering.StyledElement;
	using Alignment2 = Dalronia.Charting.Radial.Alignment2;
	using NodeAttribute = Dalronia.Xml.IAttribute;
	internal class PresentationHelpers {
		public static SizeF MeasureText(string text, string fontName, float fontSize) {
			SizeF size;
			// The 1x1 bitmap only supplies a Graphics object for measuring; the using blocks
			// dispose all three objects.
			using(Bitmap b = new Bitmap(1, 1))
			using(Graphics g = Graphics.FromImage(b))
			using(Font font = new Font(fontName, fontSize)) {
				g.TextRenderingHint = TextRenderingHint.AntiAlias;
				size = g.MeasureString(text, font);
			}
			// Both dimensions are scaled by 0.65, so a measured 100 by 20 becomes 65 by 13.
			size.Width *= 0.65f;
			size.Height *= 0.65f;
			return size;
		}

		/// <summary>
		/// The engine canvas paints by PenStyle (Fill = 1, Stroke = 2); the shape readers choose by
		/// PaintMode (Stroke = 1, Fill = 2): the same two bits, swapped.
		/// </summary>
		public static Dalronia.Drawing.PenStyle ToPenStyle(Dalronia.Drawing.PaintMode mode) {
			// Example: PaintMode.Stroke (1) becomes PenStyle.Stroke (2), and with both bits set
			// the result has both bits set.
			Dalronia.Drawing.PenStyle style = Dalronia.Drawing.PenStyle.None;
			if((mode & Dalronia.Drawing.PaintMode.Fill) != 0) {
				style |= Dalronia.Drawing.PenStyle.Fill;
			}
			if((mode & Dalronia.Drawing.PaintMode.Stroke) != 0) {
				style |= Dalronia.Drawing.PenStyle.Stroke;
			}
			return style;
		}

		public static bool ReadToggle(DocNode node) {
			if(node == null || node.Attributes[5856] == null) {
				return false;
			}
			// Comparison is case-insensitive through ToLower; only "on", "1" and "true" count as
			// true, so "yes" gives false.
			string val = (node.Attributes[5856]).ToString().ToLower();
			if(val == "on" || val == "1" || val == "true") {
				return true;
			}
			return false;
		}

		public static bool ReadToggleOrDefault(DocNode node, bool defaultValue) {
			if(node == null) {
				return false;
			}
			// Only a missing attribute yields defaultValue; a present but unrecognized text gives
			// false.
			if(node.Attributes[5856] != null) {
				string val = (node.Attributes[5856]).ToString().ToLower();
				if(val == "on" || val == "1" || val == "true") {
					return true;
				}
				return false;
			}
			return defaultValue;
		}

		public static int ReadIntAttribute(DocNode node, int defaultValue) {
			string attribute = ReadAttributeText(node, 5856);
			int value;
			// int.TryParse here uses the current culture, while ReadDoubleAttribute parses with
			// the invariant culture, so "1.5" is read the same way on every machine.
			if(attribute != null && int.TryParse(attribute, out value)) {
				return value;
			}
			return defaultValue;
		}

		public static double ReadDoubleAttribute(DocNode node, double defaultValue) {
			string attribute = ReadAttributeText(node, 5856);
			double value;
			if(attribute != null && double.TryParse(attribute, NumberStyles.Float, CultureInfo.InvariantCulture, out value)) {
				return value;
			}
			return defaultValue;
		}

		public static string ReadAttributeText(IXmlNode node, int attributeId) {
			if(node == null || node.Attributes == null) {
				return null;
			}
			// A null node or attribute collection gives null, as does a missing attribute.
			NodeAttribute attr = node.Attributes.Get(attributeId);
			if(attr != null) {
				return attr.ToString();
			}
			return null;
		}

		public static Alignment2 ReadThirdEnum(DocNode element) {
			Alignment2 align = Alignment2.Default;
			if(element == null) {
				return align;
			}
			// An element whose local name id is 1684 gives Stretch at once, without looking at its
			// alignment child.
			if(element.Name.LocalName.Id == 1684) {
				return Alignment2.Stretch;
			}
			DocNode alignNode = element.FindChild(318770845);
			string val = ReadAttributeText(alignNode, 5856);
			if(val != null) {
				try {
					// Parsing ignores case, and Enum.Parse also accepts numeric text. Unknown
					// names throw, and the catch turns them into Default. The three readers below
					// follow the same pattern with their own child ids.
					align = (Alignment2)Enum.Parse(typeof(Alignment2), val, true);
				}
				catch(Exception) {
					align = Alignment2.Default;
				}
			}
			return align;
		}

		public static DefaultMode ReadFourthEnum(DocNode element) {
			DefaultMode pos = DefaultMode.Default;
			if(element == null) {
				return pos;
			}
			DocNode posNode = element.FindChild(318769497);
			string val = ReadAttributeText(posNode, 5856);
			if(val != null) {
				try {
					pos = (DefaultMode)Enum.Parse(typeof(DefaultMode), val, true);
				}
				catch(Exception) {
					pos = DefaultMode.Default;
				}
			}
			return pos;
		}

		public static BorderMode ReadFirstEnum(DocNode element) {
			BorderMode wrap = BorderMode.Default;
			if(element == null) {
				return wrap;
			}
			DocNode wrapNode = element.FindChild(318771366);
			string val = ReadAttributeText(wrapNode, 5856);
			if(val != null) {
				try {
					wrap = (BorderMode)Enum.Parse(typeof(BorderMode), val, true);
				}
				catch(Exception) {
					wrap = BorderMode.Default;
				}
			}
			return wrap;
		}

		public static AxisOrientation ReadSecondEnum(DocNode element) {
			AxisOrientation size = AxisOrientation.Default;
			if(element == null) {
				return size;
			}
			DocNode sizeNode = element.FindChild(318767503);
			string val = ReadAttributeText(sizeNode, 5856);
			if(val != null) {
				try {
					size = (AxisOrientation)Enum.Parse(typeof(AxisOrientation), val, true);
				}
				catch(Exception) {
					size = AxisOrientation.Default;
				}
			}
			return size;
		}

		public static string ReadFontFace(DocNode shapeNode) {
			DocNode sp = shapeNode;
			if(sp == null)
				return null;
			sp = sp.FindChild(620758907);
			DocNode cNvPr = sp.FindChild(805307690) ?? sp.FindChild(822084906);
			string id = ReadAttributeText(cNvPr, 4381);
			return id;
		}

		/// <summary>
		/// Rotates about the origin by angle radians, as Math.Cos and Math.Sin take, and keeps the
		/// original length: (2, 0) rotated by π/2 gives about (0, 2).
		/// </summary>
		public static Vector RotatePoint(Vector point, double angle) {
			double len = point.Length();
			point.X /= len;
			point.Y /= len;
			Vector p = new Vector(point.X*Math.Cos(angle) - point.Y*Math.Sin(angle), point.Y*Math.Cos(angle) + Math.Sin(angle)*point.X);
			p.X *= len;
			p.Y *= len;
			return p;
		}

		public static Dictionary<int, string> CollectLevelTexts(List<Series> seriesList) {
			Dictionary<int, string> res = new Dictionary<int, string>();
			if(seriesList.Count == 0) {
				return res;
			}

			// The texts come from the first series that reports HasLevelTexts, or from series 0 if
			// none does. The index range spans the largest MaxLevelIndex of all series: with
			// maxima 2 and 4, indices 0..4 are requested from the chosen series, and null results
			// are left out.
			int firstIdx = -1;
			int idxMax = 0;
			for(int i = 0; i < seriesList.Count; i++) {
				if(seriesList[i].HasLevelTexts && firstIdx == -1) {
					firstIdx = i;
				}
				idxMax = Math.Max(idxMax, seriesList[i].MaxLevelIndex);
			}
			if(firstIdx == -1) {
				firstIdx = 0;
			}
			for(int i = 0; i <= idxMax; i++) {
				string t = seriesList[firstIdx].GetLevelText(i);
				if(t != null) {
					res[i] = t;
				}
			}
			return res;
		}

		public static void RewritePresentationNamespace(DocNode element) {
			// An element without a namespace stops the walk, so its descendants are not visited
			// either.
			if(element.Name.Namespace == null) {
				return;
			}
			if(element.Name.Namespace.Id == 805306368 || element.Name.Namespace.Id == 822083584) {
				// Elements in either of the two source namespaces move to the PresentationML main
				// namespace, except those with local name id 5067; children are visited whatever
				// happens to the parent.
				if(element.Name.LocalName.Id != 5067) {
					element.Name.Namespace = new Tag(536870912, "http://schemas.openxmlformats.org/presentationml/2006/main");
				}
			}
			foreach(IXmlNode node in element.Children) {
				if(node is DocNode) {
					RewritePresentationNamespace(node as DocNode);
				}
			}
		}

		public static int CountVisibleSiblings(DocNode element) {
			int result = 0;
			// Counts the children, under a matching child of the element's parent, whose
			// ElementStyle Kind is non-zero; a null element or parent gives 0.
			DocNode n = (element != null) ? element.Parent as DocNode : null;
			if(n != null) {
				DocNode n2 = n.FindChild(318771175);
				foreach(IXmlNode child in n2.Children) {
					ElementStyle pr = new ElementStyle(child as DocNode, null);
					if(pr.Kind != 0) {
						result++;
					}
				}
			}
			return result;
		}

		public static void DrawFillAndStroke(StateTrackingCanvas pdfDoc, BoundingBox rect, DocNode node, ChartHost styles, ColorValue fill, ColorValue outLine) {
			int savedState;
			DocNode fillNode;
			DocNode lineNode;
			ColorValue effectiveFill;
			ColorValue effectiveLine;

			// RestoreTo with this saved value undoes every state change below, so colors and line
			// width do not carry over to later drawing.
			savedState = pdfDoc.SaveState();
			fillNode = node.SelectSingleNode(new int[] { 318772163, 620761939 });
			lineNode = node.SelectSingleNode(new int[] { 318772163, 620760123, 620761939 });
			// Colors resolved from the node's own fill and line children take precedence; the fill
			// and outLine arguments are used only when those are absent.
			effectiveFill = (fillNode != null) ? (styles.ResolveColor(fillNode)) : null;
			effectiveLine = (lineNode != null) ? (styles.ResolveColor(lineNode)) : null;
			effectiveFill = effectiveFill ?? fill;
			effectiveLine = effectiveLine ?? outLine;
			// With neither color nothing is drawn. Otherwise a rectangle path with a 0.5 line
			// width is added and painted with fill, stroke or both.
			if(effectiveFill != null || effectiveLine != null) {
				pdfDoc.SetLineWidth(0.5);
				pdfDoc.AddRectangle(rect);
			}
			if(effectiveFill != null) {
				pdfDoc.SetFillColor(effectiveFill);
			}
			if(effectiveLine != null) {
				pdfDoc.SetStrokeColor(effectiveLine);
			}
			if(effectiveFill != null && effectiveLine != null) {
				pdfDoc.SetFillMode(Dalronia.Drawing.PenStyle.FillStroke);
			} else if(effectiveFill != null) {
				pdfDoc.FillPath();
			} else if(effectiveLine != null) {
				pdfDoc.StrokePath();
			}
			pdfDoc.RestoreTo(savedState);
		}
	}
}
