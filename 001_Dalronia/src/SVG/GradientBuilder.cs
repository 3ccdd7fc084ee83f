/*
 * Turns a parsed SVG linear or radial gradient element into a paint value exposed through Paint.
 * The constructor stores the element list, viewport and outer transforms, then dispatches on the
 * gradient's type. Each builder resolves attributes, following the href chain of referenced
 * gradients for any attribute the element leaves at its default, then converts percentages and
 * units and normalizes the stop list. It then composes the outer transforms, the bounding-box
 * mapping and the gradient's own transform into one matrix before creating a GradientFill. A
 * degenerate area or stop set yields a transparent color instead.
 */
namespace Dalronia.SVG
{
	using RgbColor = Dalronia.Drawing.Colors.RgbColor;
using Rectangle2 = Dalronia.Core.Rectangle2;
	using System; 
	using System.Collections; 
	using Dalronia.Drawing;
	using Dalronia.Drawing.Colors;
	using Dalronia.Core;
	internal class GradientBuilder
	{
		/// <summary>
		/// Result of the build; stays null when the constructor gets a gradient that is neither
		/// linear nor radial, or when the parameterless constructor is used.
		/// </summary>
		private IColor paint;
		public IColor Paint 
		{
			get
			{
				return paint;
			}
		}
		/// <summary>
		/// Used to resolve percentage coordinates when the gradient is in user units rather than
		/// bounding-box units.
		/// </summary>
		private Rectangle2 viewport;
		/// <summary>
		/// Searched in order for a gradient whose id matches an href target while following
		/// reference chains.
		/// </summary>
		private ArrayList elements;
		/// <summary>
		/// Shared between the href walk and stop reading: the walk may replace it with a referenced
		/// element's stops, and it is Reset before being read.
		/// </summary>
		private IEnumerator stopEnumerator;
		/// <summary>
		/// AffineMatrix values multiplied in list order before the bounding-box and gradient
		/// transforms.
		/// </summary>
		private ArrayList transforms;
		private double factorX;
		private double factorY;
		private ArrayList entries = new ArrayList();
		public GradientBuilder()
		{
		}
		public GradientBuilder(
			GradientElement gradient, 
			Rectangle2 boundingBox, 
			Rectangle2 viewportBounds, 
			ArrayList elementList, 
			ArrayList transformList, 
			double firstFactor,
			double secondFactor)
		{
			factorX = firstFactor;
			factorY = secondFactor;
			transforms = transformList;
			elements = elementList;
			viewport = viewportBounds;
			// Only these two subclasses are handled; for any other gradient type Paint keeps its
			// initial null.
			if (gradient is LinearGradientElement)
			{
				BuildLinear(gradient as LinearGradientElement, boundingBox);
			}
			else if (gradient is RadialGradientElement)
			{
				BuildRadial(gradient as RadialGradientElement, boundingBox);
			}
		}
		private void BuildLinear(LinearGradientElement gradient, Rectangle2 area)
		{
			// A zero-width or zero-height area cannot carry a gradient, so the result is
			// transparent and no attributes are read.
			if ((area.Width * area.Height) == 0)
			{
				paint = (IColor)RgbColor.Transparent;
				return;
			}
			double x1 = gradient.StartX.Value;
			double x2 = gradient.EndX.Value;
			double y1 = gradient.StartY.Value;
			double y2 = gradient.EndY.Value;
			GradientTransform transform = gradient.Transform;
			// Units value 1 means coordinates are fractions of the bounding box; a referenced
			// gradient may override this below.
			bool boundingBoxUnits = gradient.GetUnitsAttribute().Value == 1;
			stopEnumerator = gradient.GetStopsEnumerator();
			Spread spread = gradient.GetSpreadAttribute();
			if (gradient.XLink.Href.Value.Length > 0)
			{
				// Records every attribute already settled, starting with the ones this element
				// sets itself, so a value from a nearer element in the chain is never overwritten
				// by one further along.
				ArrayList specified = new ArrayList(8);
				ArrayList visited = new ArrayList();
				if (gradient.StartXIsDefault == false)
				{
					specified.Add("x1");
				}
				if (gradient.EndXIsDefault == false)
				{
					specified.Add("x2");
				}
				if (gradient.StartYIsDefault == false)
				{
					specified.Add("y1");
				}
				if (gradient.EndYIsDefault == false)
				{
					specified.Add("y2");
				}
				if (gradient.UnitsDefaulted == false)
				{
					specified.Add("units");
				}
				if (gradient.SpreadMethodDefaulted == false)
				{
					specified.Add("spread");
				}
				if (gradient.TransformDefaulted == false)
				{
					specified.Add("transform");
				}
				// Stops count as set only when there is more than one, so a gradient with a single
				// stop still inherits a referenced stop list.
				if (gradient.StopCount() > 1)
				{
					specified.Add("stops");
				}
				// Every '#' is removed, so "#base" becomes "base", which is then compared with
				// element ids.
				string reference = gradient.XLink.Href.Value.Replace("#", "");
				// Walks the chain until the href is empty, names no gradient, or names one already
				// visited; the visited list ends reference cycles such as a to b to a.
				while (!(reference == null || reference.Length == 0))
				{
					GradientElement referenced = null;
					foreach (SvgElementBase element in elements)
					{
						if (element is GradientElement)
						{
							GradientElement candidate = element as GradientElement;
							if (candidate.Identity.Id.Value == reference)
							{
								referenced = candidate;
								break;
							}
						}
					}
					if (referenced != null && !visited.Contains(referenced))
					{
						visited.Add(referenced);
						// The next reference is taken before copying attributes; the copies below
						// do not affect it.
						reference = referenced.XLink.Href.Value.Replace("#", "");
						if (!referenced.UnitsDefaulted && !specified.Contains("units"))
						{
							boundingBoxUnits = referenced.GetUnitsAttribute().Value == 1;
							specified.Add("units");
						}
						if (!referenced.SpreadMethodDefaulted && !specified.Contains("spread"))
						{
							spread = referenced.GetSpreadAttribute();
							specified.Add("spread");
						}
						if (!referenced.TransformDefaulted && !specified.Contains("transform"))
						{
							transform = referenced.Transform;
							specified.Add("transform");
						}
						if (referenced.StopCount() > 1 && !specified.Contains("stops"))
						{
							stopEnumerator = referenced.GetStopsEnumerator();
							specified.Add("stops");
						}
						// Endpoints are inherited only from linear gradients; a radial one in the
						// chain can still supply units, spread, transform and stops.
						if (referenced is LinearGradientElement)
						{
							LinearGradientElement linear = referenced as LinearGradientElement;
							if (!linear.StartXIsDefault && !specified.Contains("x1"))
							{
								x1 = linear.StartX.Value;
								specified.Add("x1");
							}
							if (!linear.EndXIsDefault && !specified.Contains("x2"))
							{
								x2 = linear.EndX.Value;
								specified.Add("x2");
							}
							if (!linear.StartYIsDefault && !specified.Contains("y1"))
							{
								y1 = linear.StartY.Value;
								specified.Add("y1");
							}
							if (!linear.EndYIsDefault && !specified.Contains("y2"))
							{
								y2 = linear.EndY.Value;
								specified.Add("y2");
							}
						}
					}
					else
					{
						break;
					}
				}
			}
			// Percent checks use this element's own attributes; a value of 50 marked as a percent
			// becomes 0.5.
			if (gradient.StartX.HasPercent == true)
			{
				x1 /= 100;
			}
			if (gradient.StartY.HasPercent == true)
			{
				y1 /= 100;
			}
			if (gradient.EndX.HasPercent == true)
			{
				x2 /= 100;
			}
			if (gradient.EndY.HasPercent == true)
			{
				y2 /= 100;
			}
			// In user units the fractions scale by the viewport size: 0.5 of a 300-wide viewport
			// gives 150, with no viewport offset added.
			if (boundingBoxUnits == false)
			{
				if (gradient.StartX.HasPercent == true)
				{
					x1 = viewport.Width * x1;
				}
				if (gradient.StartY.HasPercent == true)
				{
					y1 = viewport.Height * y1;
				}
				if (gradient.EndX.HasPercent == true)
				{
					x2 = viewport.Width * x2;
				}
				if (gradient.EndY.HasPercent == true)
				{
					y2 = viewport.Height * y2;
				}
			}
			// Tests this element's own units attribute, not the inherited flag; the rectangle
			// built from the endpoints replaces area, which feeds the matrix only when
			// boundingBoxUnits is true.
			if (gradient.GetUnitsAttribute().Value == 0)
			{
				area = new Rectangle2(x1, y1, x2, y2);
			}
			bool noStops = false;
			{
				GradientFill.GradientKind kind;
				// Spread value 0 maps to Pad, 1 to Reflect and any other value to Repeat.
				switch (spread.Value)
				{
					case 0:
						kind = GradientFill.GradientKind.Pad;
						break;
					case 1:
						kind = GradientFill.GradientKind.Reflect;
						break;
					default:
						kind = GradientFill.GradientKind.Repeat;
						break;
				}
				ArrayList stopList = new ArrayList();
				double minOffset = Double.PositiveInfinity;
				double maxOffset = Double.NegativeInfinity;
				stopEnumerator.Reset();
				while (stopEnumerator.MoveNext())
				{
					StopElement stop = stopEnumerator.Current as StopElement;
					// Each stop's color is used for both sides of the stop, so no hard edge exists
					// until duplicate offsets are merged below.
					stopList.Add
					(
						new GradientFill.GradientStop
						(
							stop.Offset, 
							stop.GetStopColor().ToColor(null), 
							stop.GetStopColor().ToColor(null)
						)
					);
					minOffset = Math.Min(minOffset, stop.Offset);
					maxOffset = Math.Max(maxOffset, stop.Offset);
				}
				// Stops are usable when offsets span a range, or when all share one offset under
				// Pad; with no stops the infinities leave min above max, so that case falls to the
				// else branch.
				if ((minOffset < maxOffset) || (minOffset == maxOffset && kind == GradientFill.GradientKind.Pad))
				{
					foreach (GradientFill.GradientStop gradientStop in stopList)
					{
						// Offsets are clamped into 0..1, so -0.3 becomes 0 and 1.4 becomes 1.
						if (gradientStop.Position < 0)
						{
							gradientStop.Position = 0;
						}
						else if (gradientStop.Position > 1)
						{
							gradientStop.Position = 1;
						}
					}
					GradientFill.GradientStop previous = null;
					// A stop at or before its predecessor is dropped after copying its color into
					// the predecessor's Out side; offsets 0.2, 0.5, 0.5 leave two stops with a
					// hard color change at 0.5. Decrementing i rechecks the element that slid into
					// place.
					for (int i = 0; i < stopList.Count; i++)
					{
						GradientFill.GradientStop current = stopList[i] as GradientFill.GradientStop;
						if (previous != null && current.Position <= previous.Position)
						{
							previous.Out = current.Out;
							stopList.RemoveAt(i);
							i--;
						}
						else
						{
							previous = current;
						}
					}
				}
				else
				{
					// The placeholder black stops keep the geometry well formed; the resulting
					// fill is replaced with transparent once built.
					stopList.Clear();
					stopList.Add
					(
						new GradientFill.GradientStop
						(
							0,
							null,
							new RgbColor(0, 0, 0)
						)
					);
					stopList.Add
					(
						new GradientFill.GradientStop
						(
							1,
							new RgbColor(0, 0, 0),
							null
						)
					);
					noStops = true;
				}
				GradientFill.GradientGeometry geometry = new GradientFill.GradientGeometry
				(
					new Point(x1, y1),
					new Point(x2, y2),
					kind,
					stopList,
					new AffineMatrix()
				);
				// Composition order is the outer transforms, then the bounding-box mapping, then
				// the gradient's own transform.
				AffineMatrix matrix = new AffineMatrix();
				foreach (AffineMatrix m in transforms)
				{
					matrix.Multiply(m);
				}
				if (boundingBoxUnits == true)
				{
					// Maps unit coordinates onto the area, so (0.5, 0.5) goes to (Left + Width/2,
					// Bottom + Height/2).
					matrix.Multiply(new AffineMatrix(area.Width, 0, 0, area.Height, area.Left, area.Bottom));
				}
				if (transform != null && transform.combined != null)
				{
					matrix.Multiply(transform.combined);
				}
				geometry.Transform = matrix;
				paint = new GradientFill(geometry, 1);
				if (noStops == true)
				{
					paint = (IColor)RgbColor.Transparent;
				}
			}
		}
		/// <summary>
		/// Returns 0 when the values differ by less than 0.04, otherwise the sign of first minus
		/// second: 1.00 and 1.03 compare equal, while 1.00 and 1.05 give -1.
		/// </summary>
		private int CompareWithTolerance(double first, double second)
		{
			double difference = Math.Abs(first - second);
			if (difference < 0.04) return 0;
			return (first > second) ? 1 : -1;
		}
		private void BuildRadial(RadialGradientElement gradient, Rectangle2 area)
		{
			// As in the linear builder, a zero-sized area gives a transparent result before any
			// attribute is read.
			if ((area.Width * area.Height) == 0)
			{
				paint = (IColor)RgbColor.Transparent;
				return;
			}
			double cx = gradient.CxAttribute.Value;
			double cy = gradient.CyAttribute.Value;
			double fx = gradient.FxAttribute.Value;
			double fy = gradient.FyAttribute.Value;
			double r = gradient.R.Value;
			GradientTransform transform = gradient.Transform;
			bool boundingBoxUnits = gradient.GetUnitsAttribute().Value == 1;
			stopEnumerator = gradient.GetStopsEnumerator();
			Spread spread = gradient.GetSpreadAttribute();
			// The spread kind is computed before the walk and recomputed whenever a referenced
			// gradient supplies the spread.
			GradientFill.GradientKind kind;
			switch (spread.Value)
			{
				case 0:
					kind = GradientFill.GradientKind.Pad;
					break;
				case 1:
					kind = GradientFill.GradientKind.Reflect;
					break;
				default:
					kind = GradientFill.GradientKind.Repeat;
					break;
			}
			if (gradient.XLink.Href.Value.Length > 0)
			{
				ArrayList specified = new ArrayList(8);
				ArrayList visited = new ArrayList();
				if (gradient.CxIsDefault == false)
				{
					specified.Add("cx");
				}
				if (gradient.CyIsDefault == false)
				{
					specified.Add("cy");
				}
				if (gradient.FxIsDefault == false)
				{
					specified.Add("fx");
				}
				if (gradient.FyIsDefault == false)
				{
					specified.Add("fy");
				}
				if (gradient.RIsDefault == false)
				{
					specified.Add("r");
				}
				if (gradient.UnitsDefaulted == false)
				{
					specified.Add("units");
				}
				if (gradient.SpreadMethodDefaulted == false)
				{
					specified.Add("spread");
				}
				if (gradient.TransformDefaulted == false)
				{
					specified.Add("transform");
				}
				if (gradient.StopCount() > 1)
				{
					specified.Add("stops");
				}
				string reference = gradient.XLink.Href.Value.Replace("#", "");
				while (!(reference == null || reference.Length == 0))
				{
					GradientElement referenced = null;
					foreach (SvgElementBase element in elements)
					{
						if (element is GradientElement)
						{
							GradientElement candidate = element as GradientElement;
							if (candidate.Identity.Id.Value == reference)
							{
								referenced = candidate;
								break;
							}
						}
					}
					if (referenced != null && !visited.Contains(referenced))
					{
						visited.Add(referenced);
						if (!referenced.UnitsDefaulted && !specified.Contains("units"))
						{
							boundingBoxUnits = referenced.GetUnitsAttribute().Value == 1;
							specified.Add("units");
						}
						if (!referenced.SpreadMethodDefaulted && !specified.Contains("spread"))
						{
							spread = referenced.GetSpreadAttribute();
							kind = (spread.Value == 0) ? GradientFill.GradientKind.Pad : (spread.Value == 1) ? GradientFill.GradientKind.Reflect : GradientFill.GradientKind.Repeat;
							specified.Add("spread");
						}
						if (!referenced.TransformDefaulted && !specified.Contains("transform"))
						{
							transform = referenced.Transform;
							specified.Add("transform");
						}
						if (referenced.StopCount() > 1 && !specified.Contains("stops"))
						{
							stopEnumerator = referenced.GetStopsEnumerator();
							specified.Add("stops");
						}
						if (referenced is RadialGradientElement)
						{
							RadialGradientElement radial = referenced as RadialGradientElement;
							// Inherited percentage values keep their raw number, while absolute
							// ones are converted with ToPoints.
							if (!radial.RIsDefault && !specified.Contains("r"))
							{
								if (radial.R.HasPercent)
								{
									r = radial.R.Value;
								}
								else
								{
									r = radial.R.ToPoints();
								}
								specified.Add("r");
							}
							if (!radial.CxIsDefault && !specified.Contains("cx"))
							{
								if (radial.CxAttribute.HasPercent)
								{
									cx = radial.CxAttribute.Value;
								}
								else
								{
									cx = radial.CxAttribute.ToPoints();
								}
								specified.Add("cx");
							}
							if (!radial.CyIsDefault && !specified.Contains("cy"))
							{
								if (radial.CyAttribute.HasPercent)
								{
									cy = radial.CyAttribute.Value;
								}
								else
								{
									cy = radial.CyAttribute.ToPoints();
								}
								specified.Add("cy");
							}
							if (!radial.FxIsDefault && !specified.Contains("fx"))
							{
								if (radial.FxAttribute.HasPercent)
								{
									fx = radial.FxAttribute.Value;
								}
								else
								{
									fx = radial.FxAttribute.ToPoints();
								}
								specified.Add("fx");
							}
							if (!radial.FyIsDefault && !specified.Contains("fy"))
							{
								if (radial.FyAttribute.HasPercent)
								{
									fy = radial.FyAttribute.Value;
								}
								else
								{
									fy = radial.FyAttribute.ToPoints();
								}
								specified.Add("fy");
							}
						}
						// Unlike the linear builder, the next reference is taken after the
						// attributes are copied.
						reference = referenced.XLink.Href.Value.Replace("#", "");
					}
					else
					{
						break;
					}
				}
			}
			// The final conversion branches on this element's own attributes: a percentage is
			// divided by 100 and, in user units, placed across the viewport, so 25% with Left 10
			// and Width 200 gives 60; otherwise the value is replaced by this element's own
			// ToPoints result.
			if (gradient.CxAttribute.HasPercent)
			{
				cx /= 100;
				if (!boundingBoxUnits)
				{
					cx = viewport.Left + viewport.Width * cx;
				}
			}
			else
			{
				cx = gradient.CxAttribute.ToPoints();
			}
			if (gradient.CyAttribute.HasPercent)
			{
				cy /= 100;
				if (!boundingBoxUnits)
				{
					cy = viewport.Bottom + viewport.Height * cy;
				}
			}
			else
			{
				cy = gradient.CyAttribute.ToPoints();
			}
			if (gradient.FxAttribute.HasPercent)
			{
				fx /= 100;
				if (!boundingBoxUnits)
				{
					fx = viewport.Left + viewport.Width * fx;
				}
			}
			else
			{
				fx = gradient.FxAttribute.ToPoints();
			}
			if (gradient.FyAttribute.HasPercent)
			{
				fy /= 100;
				if (!boundingBoxUnits)
				{
					fy = viewport.Bottom + viewport.Height * fy;
				}
			}
			else
			{
				fy = gradient.FyAttribute.ToPoints();
			}
			if (gradient.R.HasPercent)
			{
				r /= 100;
				if (!boundingBoxUnits)
				{
					// A percentage radius scales by the viewport diagonal divided by the square
					// root of two: for 300 by 400 that is sqrt(125000), about 353.6, so 50% gives
					// about 176.8.
					r = Math.Sqrt((viewport.Width * viewport.Width + viewport.Height * viewport.Height) / 2) * r;
				}
			}
			else
			{
				r = gradient.R.ToPoints();
			}
			{
				bool noStops = false;
				{
					ArrayList stopList = new ArrayList();
					{
						double minOffset = Double.PositiveInfinity;
						{
							double maxOffset = Double.NegativeInfinity;
							stopEnumerator.Reset();
							{
								while (stopEnumerator.MoveNext())
								{
									StopElement stop = stopEnumerator.Current as StopElement;
									stopList.Add
									(
										new GradientFill.GradientStop
										(
											stop.Offset,
											stop.GetStopColor().ToColor(null),
											stop.GetStopColor().ToColor(null)
										)
									);
									minOffset = Math.Min(minOffset, stop.Offset);
									maxOffset = Math.Max(maxOffset, stop.Offset);
								}
								// Stop normalization matches the linear builder: clamp to 0..1,
								// merge non-increasing offsets, or fall back to transparent.
								if ((minOffset < maxOffset) || (minOffset == maxOffset && kind == GradientFill.GradientKind.Pad))
								{
									foreach (GradientFill.GradientStop gradientStop in stopList)
									{
										if (gradientStop.Position < 0)
										{
											gradientStop.Position = 0;
										}
										else if (gradientStop.Position > 1)
										{
											gradientStop.Position = 1;
										}
									}
									GradientFill.GradientStop previous = null;
									for (int i = 0; i < stopList.Count; i++)
									{
										GradientFill.GradientStop current = stopList[i] as GradientFill.GradientStop;
										if (previous != null && current.Position <= previous.Position)
										{
											previous.Out = current.Out;
											stopList.RemoveAt(i);
											i--;
										}
										else
										{
											previous = current;
										}
									}
								}
								else
								{
									stopList.Clear();
									stopList.Add
									(
										new GradientFill.GradientStop
										(
											0,
											null,
											new RgbColor(0, 0, 0)
										)
									);
									stopList.Add
									(
										new GradientFill.GradientStop
										(
											1,
											new RgbColor(0, 0, 0),
											null
										)
									);
									noStops = true;
								}
								{
									// The focal point is the start of the geometry and the circle
									// is its end.
									GradientFill.GradientGeometry geometry = new GradientFill.GradientGeometry
									(
										new Point(fx, fy),
										new Circle(cx, cy, r),
										kind,
										stopList,
										new AffineMatrix()
									);
									{
										AffineMatrix matrix = new AffineMatrix();
										foreach (AffineMatrix m in transforms)
										{
											matrix.Multiply(m);
										}
										if (boundingBoxUnits == true)
										{
											matrix.Multiply(new AffineMatrix(area.Width, 0, 0, area.Height, area.Left, area.Bottom));
										}
										if (transform != null && transform.combined != null)
										{
											matrix.Multiply(transform.combined);
										}
										geometry.Transform = matrix;
										{
											// A focal point outside the circle is pulled along the
											// line from the center to 0.96 of the radius: center
											// (0,0), radius 10 and focus (20,0) give a new focus
											// at (9.6, 0).
											if (!(geometry.End as Circle).Contains(geometry.Start.X, geometry.Start.Y))
											{
												double distance = Math.Sqrt((geometry.Start.X - geometry.End.X) * (geometry.Start.X - geometry.End.X) + (geometry.Start.Y - geometry.End.Y) * (geometry.Start.Y - geometry.End.Y));
												geometry.Start = new Point
												(
													geometry.End.X + 0.96 * (geometry.End as Circle).Radius / distance * (geometry.Start.X - geometry.End.X),
													geometry.End.Y + 0.96 * (geometry.End as Circle).Radius / distance * (geometry.Start.Y - geometry.End.Y)
												);
											}
											paint = new GradientFill(geometry, 1);
											if (noStops == true)
											{
												paint = (IColor)RgbColor.Transparent;
											}
										}
									}
								}
							}
						}
					}
				}
			}
		}
		/// <summary>
		/// Solves |S + t(E - S) - C|^2 = radius^2 for t and returns the larger root, or 1 when the
		/// line misses the circle. With S at the center (0,0), radius 5 and E at (10,0), a = 100, b
		/// = 0 and c = -25, so the roots are 0.5 and -0.5 and 0.5 is returned.
		/// </summary>
		public double SolveCircleIntersection(
			double startX, double startY, 
			double centerX, double centerY,
			double radius, 
			double endX, double endY)
		{
			double a = (endX - startX) * (endX - startX) + (endY - startY) * (endY - startY);
			double b = 2 * ((startX - centerX) * (endX - startX) + (startY - centerY) * (endY - startY));
			double c = (startX - centerX) * (startX - centerX) + (startY - centerY) * (startY - centerY) - radius * radius;
			double discriminant = b * b - 4 * a * c;
			if (discriminant < 0) return 1;
			double first = (-b + Math.Sqrt(discriminant)) / (2 * a);
			double second = (-b - Math.Sqrt(discriminant)) / (2 * a);
			if (first > second) return first;
			return second;
		}
	}
}
