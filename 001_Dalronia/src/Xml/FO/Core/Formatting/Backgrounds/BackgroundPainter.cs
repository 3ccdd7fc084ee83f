/*
 * Paints an FO element's background into the current page output: a fill colour over the box
 * bounds, then an optional image placed by the background-position attributes and tiled according
 * to background-repeat. PaintBackground reads the element's attributes and resolves the image
 * through the document's resources. It then hands the image, area, mode string and offsets to
 * PaintTiled. PaintTiled wraps all drawing in a SaveState/RestoreState pair. For tiled modes it
 * renders the image once into a pattern page and positions that page repeatedly instead of
 * painting the image for each tile.
 */
using RgbColor = Dalronia.Drawing.Colors.RgbColor;
using FoAttribute = Dalronia.Xml.FO.IAttributeValue;
using FoTextAttribute = Dalronia.Xml.IStringAttribute;
using System;

using Dalronia.Core;
using Dalronia.Drawing.Colors;
using Dalronia.Drawing.Document;
using Dalronia.Drawing.Document.Faces;
using Dalronia.Drawing.Document.Rendering.Images;
using Dalronia.Xml.FO.Formatting;
using Dalronia.Xml.FO.Formatting.Elements;
using Dalronia.Xml.FO.Borders;
using Dalronia.Xml.FO.Core.PageMasters;

namespace Dalronia.Xml.FO.Core.Formatting.Backgrounds
{
using Rectangle2 = Dalronia.Core.Rectangle2;
	internal class BackgroundPainter
	{
		private FoDocumentRenderer renderer;
		private PageOutput output;
		private Source source;
		public BackgroundPainter(PageOutput output, FoDocumentRenderer renderer)
		{
			this.output = output;
			this.renderer = renderer;
		}
		public PageOutput Output
		{
			get
			{
				return output;
			}
			set
			{
				output = value;
			}
		}

		public void SetSource(Source source)
		{
			this.source = source;
		}

		/// <summary>
		/// repeat, horizontal and vertical are read only inside the attribute branch, and image can
		/// only become non-null there too, so the image path below, which dereferences them, runs
		/// only after they were read.
		/// </summary>
		public void PaintBackground(Point2D origin, FlowBox box,FoElement element)
		{
			IColor background = RgbColor.Transparent;
			Image.Page image = null;
			FoAttribute repeat = null;
			FoAttribute horizontal = null;
			FoAttribute vertical = null;
			if(element != null && element.Attributes != null && element.Attributes[XslFoSchema.BackgroundAttribute] != null)
				{
				ColorAttribute color = element[XslFoSchema.BackgroundColorAttribute] as ColorAttribute;
				if(color != null)
					background = new RgbColor(color.R, color.G, color.B, color.A);
				FoTextAttribute bi = element[XslFoSchema.BackgroundImage] as FoTextAttribute;
				if(bi != null)
					{
					// The parsed source is tied to the element before lookup, and only the first
					// page (index 0) of the resolved image is used.
					Source imageSource = Source.Parse(bi.Value,null);
					if(imageSource != null)
						{
						imageSource.Owner = element;
						Image m = output.CurrentDocument.Parent.Document.Resources.GetImage(imageSource,renderer.Document);
						if(m != null)
							image = m[0];
						}
					}
				// Returns before any drawing when the colour has zero alpha and no image was
				// resolved.
				if(background.Alpha == 0 && image == null)
					return;

				repeat = element[XslFoSchema.BackgroundRepeatAttribute];
				horizontal = element[XslFoSchema.BackgroundPositionHorizontalAttribute];
				vertical = element[XslFoSchema.BackgroundPositionVerticalAttribute];
				}

			if(background.Alpha != 0)
				{
				// The fill covers the whole box bounds at origin and is painted before the image,
				// so the image lies on top of it.
				output.CurrentDocument.SetFillColor(background).AddRectangle(box.GetBoundsAt(origin)).PaintPath(PageFlags.Right);
				}

			if(image != null)
				{
				double x = 0d;
				double y = box.GetBoundsAt(origin).Top;
				string mode = null;
				// Maps the repeat attribute's type code to the mode string PaintTiled switches on;
				// any other code leaves mode null, and PaintTiled then draws no image, only its
				// save/restore pair around the area path.
				switch(repeat.Type)
					{
					case 6:
						mode = "no-repeat";
						break;
					case 3:
						mode = "repeat";
						break;
					case 4:
						mode = "repeat-x";
						break;
					case 5:
						mode = "repeat-y";
						break;
					}

				// Offsets are resolved against the free space, which is the box size minus the
				// image size: a box 100 wide with an image 40 wide gives a reference length of 60,
				// and the reference goes negative when the image is larger than the box.
				LengthValue offset = horizontal.ToLength(null,box.Width - image.Bounds.Width);
				x = offset.Value;
				// An unresolvable horizontal position is reported as a warning and replaced by
				// centring, 0.5 * (100 - 40) = 30 in the example above; the vertical position is
				// handled the same way.
				if(double.IsNaN(x))
					{
					output.CurrentDocument.Parent.Document.Tracker.Warnings.Add(new Warning("Invalid background-position-horizontal value", "FO", ErrorLocation.Create(element)));
					x = .5d * (box.Width - image.Bounds.Width);
					}

				// Measured downward from the top edge, because PaintTiled subtracts it from
				// area.Top.
				y = vertical.ToLength(null, box.Height - image.Bounds.Height).Value;
				if(double.IsNaN(y))
					{
					output.CurrentDocument.Parent.Document.Tracker.Warnings.Add(new Warning("Invalid background-position-vertical value", "FO", ErrorLocation.Create(element)));
					y = .5d * (box.Height - image.Bounds.Height);
					}
								
				PaintTiled(image, box.GetBoundsAt(origin), mode, x, y);
				}
		}

		/// <summary>
		/// Coordinates grow upward: a tile's top is area.Top - y and its bottom is that minus the
		/// image height. For area left 10, top 200, x 5, y 20 and a 30×40 image, the first tile
		/// spans (15,140)-(45,180). Crossmark images return before any state is saved.
		/// </summary>
		public void PaintTiled(Image.Page image, Rectangle2 area, string repeat, double x, double y)
		{
			if(image.Node is CrossMarkImage)
				return;
			double mx = 0;
			double my = 0;
			double iw = image.Bounds.Width;
			double ih = image.Bounds.Height;

			mx = x;
			my = y;
			// The area path is added under a saved graphics state that RestoreState pops at the
			// end, so every branch below must fall through to that line rather than return.
			output.CurrentDocument.SaveState().AddRectangle(area).PaintPath(PageFlags.Bordered);

			Rectangle2 tile;
			int n;
			double df;
			int i;
			Page2 rowPattern;
			int m;
			double dx;
			int x2, x3, y2;
			Page2 pattern;
			double dy;
			int nx, ny;
			switch(repeat)
				{
				case "no-repeat":
					tile = new Rectangle2(area.Left+mx,area.Top-ih-my,area.Left+mx+iw,area.Top-my);
					image.Paint(output.CurrentDocument.Parent, tile, output.CurrentDocument, output.CurrentDocument.Parent.Document.Tracker);
					break;
				case "repeat-x":
					// The pattern page is used only when more than one tile fits; an image at
					// least as wide as the area is painted directly once.
					if(iw < area.Width)
						{
						rowPattern = output.CurrentPage.Document.CreatePage(image.Bounds);
						image.Paint(rowPattern, rowPattern.Bounds, rowPattern.Writer, output.CurrentDocument.Parent.Document.Tracker);
						// One spare tile covers the partial tile at the right edge: width 100 and
						// image width 30 give 100/30 = 3, plus 1 = 4 tiles at offsets 0, 30, 60
						// and 90 from the left edge plus x.
						n = (int)(area.Width / iw) + 1;
						df = 0d;
						for(i = 0; i < n; i++)
							{
							tile = new Rectangle2(area.Left + mx + df,area.Top - ih - my,area.Left + mx + df + iw,area.Top - my);
							output.CurrentPage.AddPosition(rowPattern,tile,output.CurrentDocument.Level);
							// With a nonzero horizontal offset, the row also extends leftward by
							// mirroring each offset; on the first pass df is 0, so the mirrored
							// tile lands on the same spot as the forward one.
							if(mx != 0)
								{
								tile = new Rectangle2(area.Left + mx - df,area.Top - ih - my,area.Left + mx - df + iw,area.Top - my);
								output.CurrentPage.AddPosition(rowPattern,tile,output.CurrentDocument.Level);
								}
							df += iw;
							}
						}
					else
						{
						tile = new Rectangle2(area.Left+mx,area.Top-ih-my,area.Left+mx+iw,area.Top-my);
						image.Paint(output.CurrentDocument.Parent, tile, output.CurrentDocument, output.CurrentDocument.Parent.Document.Tracker);
						}
					break;
				case "repeat-y":
					if(ih < area.Height)
						{
						pattern = output.CurrentPage.Document.CreatePage(image.Bounds);
						image.Paint(pattern, pattern.Bounds, pattern.Writer, output.CurrentDocument.Parent.Document.Tracker);
						// Same scheme vertically: dx here steps by the image height, placing
						// forward tiles downward from the positioned row and, when y is nonzero,
						// mirrored tiles upward.
						m = (int)(area.Height / ih) + 1;
						dx = 0d;
						for(x2 = 0; x2 < m; x2++)
							{
							tile = new Rectangle2(area.Left + mx,area.Top - ih - dx - my,area.Left + mx + iw,area.Top - dx - my);
							output.CurrentPage.AddPosition(pattern,tile,output.CurrentDocument.Level);
							if(my != 0)
								{
								tile = new Rectangle2(area.Left + mx,area.Top - ih + dx - my,area.Left + mx + iw,area.Top + dx - my);
								output.CurrentPage.AddPosition(pattern,tile,output.CurrentDocument.Level);
								}
							dx += ih;
							}
						}
					else
						{
						tile = new Rectangle2(area.Left+mx,area.Top-ih-my,area.Left+mx+iw,area.Top-my);
						image.Paint(output.CurrentDocument.Parent, tile, output.CurrentDocument, output.CurrentDocument.Parent.Document.Tracker);
						}
					break;
				case "repeat":
					// Tile counts for both directions, each with one spare, computed before the
					// size check.
					nx = (int)(area.Width / iw) + 1;
					ny = (int)(area.Height / ih) + 1;
					// Takes the pattern path when either dimension fits more than once. Each
					// column places its top-row tile. Only if the image is shorter than the area
					// does it add ny further rows downward, plus rows upward when y is nonzero,
					// for both the rightward column at +dx and the leftward column at -dx.
					if(iw < area.Width || ih < area.Height)
						{
						pattern = output.CurrentPage.Document.CreatePage(image.Bounds);
						image.Paint(pattern, pattern.Bounds, pattern.Writer, output.CurrentDocument.Parent.Document.Tracker);
						dx = 0;
						for(x3 = 0; x3 < nx; x3++)
							{
							tile = new Rectangle2(area.Left + mx + dx,area.Top - ih - my,area.Left + mx + dx + iw,area.Top - my);
							output.CurrentPage.AddPosition(pattern,tile,output.CurrentDocument.Level);
							if(mx != 0)
								{
								tile = new Rectangle2(area.Left + mx - dx,area.Top - ih - my,area.Left + mx - dx + iw,area.Top - my);
								output.CurrentPage.AddPosition(pattern,tile,output.CurrentDocument.Level);
								}
							if(ih < area.Height)
								{
								dy = 0;
								for(y2 = 0; y2 < ny; y2++)
									{
									// dy is advanced before use, so these loops start one image
									// height away from the top-row tile already placed and do not
									// repeat it.
									dy += ih;
									tile = new Rectangle2(area.Left + mx + dx,area.Top - ih - dy - my,area.Left + mx + dx + iw,area.Top - dy - my);
									output.CurrentPage.AddPosition(pattern,tile,output.CurrentDocument.Level);
									if(my != 0)
										{
										tile = new Rectangle2(area.Left + mx + dx,area.Top - ih + dy - my,area.Left + mx + dx + iw,area.Top + dy - my);
										output.CurrentPage.AddPosition(pattern,tile,output.CurrentDocument.Level);
										}
									}
								dy = 0;
								for(y2 = 0; y2 < ny; y2++)
									{
									dy += ih;
									tile = new Rectangle2(area.Left + mx - dx,area.Top - ih - dy - my,area.Left + mx - dx + iw,area.Top - dy - my);
									output.CurrentPage.AddPosition(pattern,tile,output.CurrentDocument.Level);
									if(my != 0)
										{
										tile = new Rectangle2(area.Left + mx - dx,area.Top - ih + dy - my,area.Left + mx - dx + iw,area.Top + dy - my);
										output.CurrentPage.AddPosition(pattern,tile,output.CurrentDocument.Level);
										}
									}
								}
							dx += iw;
							}
						}
					else
						{
						tile = new Rectangle2(area.Left+mx,area.Top-ih-my,area.Left+mx+iw,area.Top-my);
						image.Paint(output.CurrentDocument.Parent, tile, output.CurrentDocument, output.CurrentDocument.Parent.Document.Tracker);
						}
					break;
				}
			output.CurrentDocument.RestoreState();
		}
	}
}
