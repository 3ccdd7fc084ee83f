/*
 * Stands in for a resource that could not be handled, drawing a framed red X and returning a
 * locked one-page PageSet. It works only with an ImageLayout and throws for any other context. The
 * XML overload forwards to the stream overload with the node tree's source. IsEnabled is false,
 * and Extensions, Aliases, Mappings and Attachments all throw InvalidOperationException.
 */
using System;
using Dalronia.Collections;
using Dalronia.Drawing.Colors;
using Dalronia.IO;
using Dalronia.Publisher.Rendering;
using Dalronia.Xml;
using Dalronia.Xml.Css;

namespace Dalronia.Publisher.Paging
{
		class PlaceholderFormat : IStreamProcessor, IProcessor, INamedItem
		{
			#region INamedItem Members

			public string Name
			{
				get
				{
					return "NotFoundFormat";
				}
			}

			public bool IsEnabled
			{
				get
				{
					return false;
				}
			}

			public string[] Extensions
			{
				get
				{
					throw new InvalidOperationException();
				}
			}

			public string[] Aliases
			{
				get
				{
					throw new InvalidOperationException();
				}
			}

			public PageSet Process(Resource source, IRenderContext layout, Log log, BoundingBox bbox)
			{
				if (!(layout is ImageLayout))
				{
					throw new Exception("File has invalid or unsupported format.");
				}
				PageSet result = new PageSet(source);
				// Without a box, the placeholder defaults to 100 by 100 units.
				if (bbox == null)
				{
					bbox = new BoundingBox(0, 0, 100, 100);
				}
				PageContext page = new PageContext(result, bbox);

				int d = layout.BeginItem(bbox, page);
				if (layout.Dest != null)
				{
					// For a box spanning 0 to 100 on both axes, w and h are 20 and the red line
					// width is 10. The first stroke runs from (24, 76) to (76, 24) and the second
					// from (24, 24) to (76, 76), so the X is inset by 24 on every side.
					double w = bbox.Width / 5;
					double h = bbox.Height / 5;
					// Save and RestoreTo bracket the colour and line-width changes, so the canvas
					// returns to its earlier state.
					int code = layout.Dest.Save();
					layout.Dest.SetStrokeColor(Colors.Black);
					layout.Dest.SetLineWidth(1);
					layout.Dest.Rect(bbox);
					layout.Dest.StrokePath();
					layout.Dest.SetStrokeColor(Colors.Red);
					layout.Dest.SetLineWidth(w / 2);
					layout.Dest.MoveTo(bbox.Left + 1.2 * w, bbox.Top - 1.2 * h);
					layout.Dest.LineTo(bbox.Right - 1.2 * w, bbox.Bottom + 1.2 * h);
					layout.Dest.StrokePath();

					layout.Dest.MoveTo(bbox.Left + 1.2 * w, bbox.Bottom + 1.2 * h);
					layout.Dest.LineTo(bbox.Right - 1.2 * w, bbox.Top - 1.2 * h);
					layout.Dest.StrokePath();
					layout.Dest.RestoreTo(code);
				}

				result.Pages.Add(page);

				// The page set is marked locked before the item is closed with SkipItem.
				result.IsLocked = true ;
				layout.SkipItem(d);

				return result;
			}
			#endregion

			#region IProcessor Members

			public TagMap<Tag, Tag> Mappings
			{
				get
				{
					throw new InvalidOperationException();
				}
			}

			public ElementDefinition[] Attachments
			{
				get
				{
					throw new InvalidOperationException();
				}
			}

			public PageSet Process(IXmlNode node, StyleSheet styleSheet, IRenderContext layout, Log log, BoundingBox bbox)
			{
				if (!(layout is ImageLayout))
				{
					// The same check is repeated in the stream overload; here it fails before
					// node.Tree.Source is read.
					throw new Exception("File has invalid or unsupported format.");
				}
				return Process(node.Tree.Source, layout, log, bbox);
			}

			#endregion
		}
}
