/*
 * Renders a tree of layout elements onto a GraphicsContext, and also serves as the unit resolver
 * and path visitor for the attribute values it reads. Each element is bracketed by Begin and End,
 * which push and pop a RenderState holding the element, viewport, accumulated matrix, coordinate
 * transform and saved canvas depth. The mode field decides what the path callbacks do: Paint draws
 * on the canvas, Outline marks points with circles, Collect builds CurvePath lists, and the
 * remaining modes walk paths through an identity mapping. Lengths and angles are converted by
 * GetLength3 using the factor tables filled in the constructor.
 */
using System;
using System.Collections.Generic;
using Dalronia.Drawing;
using Dalronia.Drawing.Graphics;
using Dalronia.IO;
using Dalronia.Publisher;
using Dalronia.Publisher.Layout;
using Dalronia.Publisher.Rendering;
using Dalronia.Text;
using Dalronia.Xml;
using Dalronia.Xml.Styles;
using Dalronia.Xml.Attributes;
using Dalronia.Configuration;
using Dalronia.Collections;
using Dalronia.Fonts;
using Dalronia.Components;
using Dalronia.Layout.Attributes;

namespace Dalronia.Layout
{
	using PathBuilder = Dalronia.CurvePath;
	using Extent2 = Dalronia.Formatting.Layout.Direction;
	using ElementNode = Dalronia.Components.ElementNode;
	using StringAttribute = Dalronia.Xml.Attributes.StringAttribute;
	using Layout2 = Dalronia.TextData;
	using IRectangleGeometry = Dalronia.IBoxGeometry;
	using LengthAttribute = Dalronia.Xml.Attributes.LengthAttribute;
	using ListAttribute = Dalronia.Xml.Attributes.ListAttribute;
	using MatrixMapping = Dalronia.Xml.Svg.MatrixMapping;
	internal class SvgRenderer : UnitResolverBase
	{
		/// <summary>
		/// Per-element graphics state; one sits on the stack for each open Begin, and the active
		/// one lives in the state field.
		/// </summary>
		private class RenderState
		{
			internal IXmlNode Element;
			internal BoundingBox Viewport;
			/// <summary>
			/// Accumulates transforms applied outside Paint mode; the Collect callbacks map every
			/// point through it.
			/// </summary>
			internal Matrix2 Matrix;
			/// <summary>
			/// Coordinate mapping that End writes back into the shared MatrixMapping once the inner
			/// element is popped.
			/// </summary>
			internal Matrix2 Transform;
			/// <summary>
			/// Canvas depth from SaveState, taken at most once per element; -1 means nothing was
			/// saved, so End skips the restore.
			/// </summary>
			internal Int32 savedPaintIndex = -1;
			/// <summary>
			/// Starts with both fill and stroke; ApplyStroke and ApplyFill can only narrow it with
			/// &amp;=.
			/// </summary>
			internal PenStyle Flags = PenStyle.FillStroke;

			public RenderState(IXmlNode element, BoundingBox viewport, Matrix2 matrix)
			{
				this.Element = element;
				this.Viewport = viewport;
				this.Matrix = matrix;
			}
		}

		LayoutBox currentElement;

		/// <summary>
		/// Holds the outer states, while state is the active top; the constructor's initial state
		/// is the first one pushed.
		/// </summary>
		readonly Stack<RenderState> states = new Stack<RenderState>();
		RenderState state;

		/// <summary>
		/// currentPath and paths are only filled while mode is Collect, inside CollectPaths.
		/// </summary>
		PathBuilder currentPath;

		List<PathBuilder> paths;

		public Dictionary<String, IXmlNode> Definitions;

		PropertyBinding page;

		RenderMode2 mode;

		GraphicsContext canvas;

		public TextFormat.StyleBuilder TextBuilder;

		public enum RenderMode2
		{
			Paint,
			Outline,
			Collect,
			Hidden,
			Skip
		}

		Log log;
		FileProvider fileResolver;
		DataSource baseFile;
		public readonly VmlSettings AttributeNames;
		public readonly PropertyRegistry ViewBox;

		protected MatrixMapping Transform;
		protected IPathConverter<Double, Double> Passthrough;
		/// <summary>
		/// Radius for the Outline marker circles, set for each path attribute in DrawPath; it is 0
		/// when that path is not stroked.
		/// </summary>
		Double strokeWidth;

		public SvgRenderer(XmlTree tree, BoundingBox viewport, VmlSettings attributeNames, FileProvider fileResolver, SettingsCollection settings, Log log)
		{
			// Factors to Absolute2 that GetLength3 returns directly for these kinds.
			unitFactors.Add(AttributeKind.Original, 7.874015748031496e-05);
			unitFactors[AttributeKind.None] = 0.7443;
			// Angle factors to Degree: Radian uses 180/π (1 rad ≈ 57.2958°), Grad uses 0.9 (100
			// grad gives 90°) and F uses 2^-16 (65536 units give 1°).
			customFactors = new Dictionary<AttributeKind, Double>();

			customFactors.Add(AttributeKind.Degree, 1.0);
			customFactors.Add(AttributeKind.None, 1.0);
			customFactors.Add(AttributeKind.Radian, 180/Math.PI);
			customFactors.Add(AttributeKind.Grad, 0.9);
			customFactors.Add(AttributeKind.F, Math.Pow(2, -16));

			Definitions = tree.Attributes;

			// converter and Transform point to the same MatrixMapping, so any change made through
			// one is seen through the other; ScaleToViewport and SetViewport depend on this.
			converter = Transform = new MatrixMapping();
			Passthrough = IdentityMapping.Instance;

			// graphics state

			state = new RenderState(null, viewport, Matrix2.Identity);
			// The cast throws if the tree's UserData is not a PropertyRegistry.
			ViewBox = (PropertyRegistry)tree.UserData;
			this.AttributeNames = attributeNames;
			this.log = log;
			this.baseFile = tree.Source;
			this.fileResolver = fileResolver;

			// font

			Set<Layout2.SimpleFuzzy> emptyElements = new Set<Layout2.SimpleFuzzy>();
			emptyElements.Add((Layout2.SimpleFuzzy)Layout2.Empty);

			Set<Layout2.Data> dataSet = new Set<Layout2.Data>();
			dataSet.Add(Layout2.EmptyData);

			Set<FontStack> fontStacks = new Set<FontStack>();

			Set<FontSpec> fontSpecs = new Set<FontSpec>();

			Set<TextFormat> formats = new Set<TextFormat>();

			FontSpec.FontBuilder fontBuilder = new FontSpec.FontBuilder(fontSpecs, new FontStack.Builder(fontStacks));
			Layout2.Data.TriangularBuilder metrics = new Layout2.Data.TriangularBuilder(dataSet, new Layout2.Data(Double.NaN, Int32.MaxValue));
			Layout2.SimpleFuzzy.SimpleBuilder options = new Layout2.SimpleFuzzy.SimpleBuilder(metrics, emptyElements, new Layout2.SimpleFuzzy(metrics.Initial, false));
			// The settings entry under PageSetting.FontSettings must be a FontSettings, or the
			// cast throws.
			TextBuilder = new TextFormat.StyleBuilder(formats, null, options, fontBuilder, (Dalronia.Publisher.Configuration.FontSettings)settings[PageSetting.FontSettings], 0.7443);
			TextBuilder.Font.Families.Add("Arial");
			TextBuilder.Size = 10;
			TextBuilder.Spacing = Double.NaN;
			TextBuilder.Font.ItalicAngle = 1e2;
			TextBuilder.Font.Style = FontStyle.Normal;
			TextBuilder.Font.Stretch = FontWidth.Normal;
			TextBuilder.Font.Weight = 400;
			TextBuilder.Script = HyphenKind.Ignore;
			TextBuilder.Capitalization = JustifyKind.None;
			TextBuilder.IsDecorationActive = true;
			TextBuilder.IsScriptActive = true;
			TextBuilder.Decoration = LineBreakKind.Preserve;
			// The default format is created from the values set above and becomes the builder's
			// fallback; Reset then returns the builder to a clean state for later styles.
			TextFormat defaultFormat = TextBuilder.Create();
			TextBuilder.DefaultFormat = defaultFormat;
			TextBuilder.Reset();
		}

		/// <summary>
		/// Must be called before SetViewport, top-level rotation or DrawTextElement, since each of
		/// these writes into page.
		/// </summary>
		public void SetPage(PropertyBinding binding)
		{
			page = binding;
		}

		public GraphicsContext Canvas
		{
			get
			{
				return canvas;
			}
			set
			{
				canvas = value;
			}
		}

		public Log Log
		{
			get { return this.log; }
		}

		public FileProvider FileResolver
		{
			get { return this.fileResolver; }
		}

		public DataSource BaseFile
		{
			get { return this.baseFile; }
		}

		public BoundingBox Viewport
		{
			get { return state.Viewport; }
		}

		public RenderMode2 Mode
		{
			get { return mode; }
		}

		public PenStyle PaintFlags
		{
			get { return state.Flags; }
			set { state.Flags = value; }
		}

		/// <summary>
		/// The new state copies the outer viewport, matrix and transform, so nested elements start
		/// from their parent's coordinate system. currentElement becomes null when the node is not
		/// a LayoutBox.
		/// </summary>
		public void Begin(ElementNode element)
		{
			RenderState current = new RenderState(element, state == null ? null : state.Viewport, state == null ? Matrix2.Identity : state.Matrix);
			current.Transform = state == null ? null : state.Transform;
			states.Push(state);
			state = current;
			currentElement = element as LayoutBox;
		}

		/// <summary>
		/// The canvas restore uses the closing element's saved depth, so it has to run before the
		/// pop, which discards that depth.
		/// </summary>
		public void End(ElementNode element)
		{
			if (state.savedPaintIndex != -1)
			{
				canvas.RestoreDepth(state.savedPaintIndex);
			}
			state = states.Pop();
			// Puts the outer element's mapping back, undoing any ScaleToViewport or SetViewport
			// done inside.
			Transform.SetTransform(state.Transform);
			currentElement = state.Element as LayoutBox;
		}

		public LayoutBox CurrentElement
		{
			get { return currentElement; }
		}

		/// <summary>
		/// Divides by the length one unit takes under the canvas's EndArrow2 matrix; if that length
		/// is 2, Scale(10) returns 5.
		/// </summary>
		public Double Scale(Double value)
		{
			return value / canvas.State.EndArrow2.TransformDistance(1);
		}

		/// <summary>
		/// Null and identity matrices are ignored. In Paint the matrix is converted through
		/// Transform and concatenated on the canvas after a single save per element; in every other
		/// mode it is folded into state.Matrix.
		/// </summary>
		public void ApplyTransform(Matrix2 matrix)
		{
			if (Matrix2.IsNullOrIdentity(matrix))
				return;

			switch (mode)
			{
				case RenderMode2.Paint:
					if (state.savedPaintIndex == -1)
					{
						state.savedPaintIndex = canvas.SaveState();
					}
					canvas.ConcatMatrix(Transform.Conjugate(matrix));
					break;

				default:
					state.Matrix = state.Matrix.Multiply(matrix);
					break;
			}
		}

		/// <summary>
		/// A positive M22 means the mapping still has y growing downward, so this installs a flip
		/// about the viewport's vertical centre. For example y = 10 and height = 100 give
		/// PageHeight 120, so y = 10 maps to 110 and y = 110 maps to 10.
		/// </summary>
		public void SetViewport(Double x, Double y, Double width, Double height)
		{
			if (mode == RenderMode2.Skip)
				return;
			state.Viewport = new BoundingBox(x, y, x + width, y + height);
			if (Transform.GetTransform().M22 > 0.0)
			{
				if (converter is MatrixMapping)
				{
					((MatrixMapping)converter).PageHeight = y * 2.0 + height;
				}
				state.Transform = new Matrix2(1.0, 0, 0, -1.0, 0, 2.0 * y + height);
				page.Value = state.Viewport;
			}
		}

		/// <summary>
		/// Position is offset plus margin; width and height fall back to 55.0 when the attribute is
		/// missing or NaN.
		/// </summary>
		public void UpdateViewport()
		{
			if (mode == RenderMode2.Skip)
				return;
			Double x = GetLength(ViewBox.Left, 0.0) + GetLength(ViewBox.MarginLeft, 0.0);
			Double y = GetLength(ViewBox.Top, 0.0) + GetLength(ViewBox.MarginTop, 0.0);
			Double width = GetLength(ViewBox.Width, 55.0);
			Double height = GetLength(ViewBox.Height, 55.0);
			SetViewport(x, y, width, height);
		}

		/// <summary>
		/// Runs only in Paint and Skip. If the element's fillStyle cannot be set on the canvas, the
		/// flags keep only the Stroke bit.
		/// </summary>
		public void ApplyStroke()
		{
			if (mode != RenderMode2.Paint && mode != RenderMode2.Skip)
				return;
			if (!currentElement.fillStyle.Set(this, canvas))
			{
				state.Flags &= PenStyle.Stroke;
			}
		}

		/// <summary>
		/// Runs only in Paint and Skip. If strokeStyle cannot be set on the canvas, the flags keep
		/// only the Fill bit.
		/// </summary>
		public void ApplyFill()
		{
			if (mode != RenderMode2.Paint && mode != RenderMode2.Skip)
				return;
			if (!currentElement.strokeStyle.Set(this, canvas))
			{
				state.Flags &= PenStyle.Fill;
			}
		}

		/// <summary>
		/// The source attribute is preferred over href; if neither is present, nothing is drawn. A
		/// null image is loaded and appended to the canvas resources, and the ref lets the caller
		/// keep it.
		/// </summary>
		public void DrawImage(ref PageBuilder image, BoundingBox bounds)
		{
			var hrefAttribute = state.Element.Attributes.Get(AttributeNames.SourceAttribute) as StringAttribute;
			if (hrefAttribute == null)
			{
				hrefAttribute = state.Element.Attributes.Get(AttributeNames.HrefAttribute) as StringAttribute;
			}
			if (hrefAttribute == null)
				return;

			var href = hrefAttribute.ToString();
			DataSource imageUri;
			if (image == null)
			{
				imageUri = state.Element.Content.OpenSource(href, String.Empty, fileResolver, state.Element);
				if (imageUri == null)
					return;
				image = canvas.Host.Resources.GetOrAppend(imageUri, log, null);
			}

			// Only the first block of the image is used, and its default box is the source
			// rectangle.
			var block = image.Blocks[0];
			var downBox = block.DefaultValue;
			if (bounds == null)
			{
				bounds = new BoundingBox(GetLength(ViewBox.Left, 0.0) + GetLength(ViewBox.MarginLeft, 0.0), GetLength(ViewBox.Top, 0.0) + GetLength(ViewBox.MarginTop, 0.0), GetLength(ViewBox.Width, 55.0), GetLength(ViewBox.Height, 55.0));
			}

			// Crop values are fractions of the image box. cropLeft 0.1 on a width of 200 moves the
			// left edge in by 20; top is lowered and bottom raised by their fractions of the
			// height.
			var af = state.Element.Attributes.Get(AttributeNames.CropLeft) as LengthAttribute;
			var cropLeft = af == null ? 0.0 : af.GetLength(AttributeKind.None, null, 1.0);
			var af2 = state.Element.Attributes.Get(AttributeNames.CropTop) as LengthAttribute;
			var cropTop = af2 == null ? 0.0 : af2.GetLength(AttributeKind.None, null, 1.0);
			var af3 = state.Element.Attributes.Get(AttributeNames.CropRight) as LengthAttribute;
			var cropRight = af3 == null ? 0.0 : af3.GetLength(AttributeKind.None, null, 1.0);
			var af4 = state.Element.Attributes.Get(AttributeNames.CropBottom) as LengthAttribute;
			var cropBottom = af4 == null ? 0.0 : af4.GetLength(AttributeKind.None, null, 1.0);

			downBox = new BoundingBox(downBox.Left + downBox.Width * cropLeft, downBox.Top - downBox.Height * cropTop,
								downBox.Right - downBox.Width * cropRight, downBox.Bottom + downBox.Height * cropBottom);

			// The target box is mapped through Transform, and the matrix then carries the cropped
			// source box onto it.
			BoundingBox targetBox = Transform.TransformPoint(bounds);

			var matrix = Matrix2.FromRectangles(downBox, targetBox);

			// Saving once per element lets End undo the clip and matrix below.
			if (state.savedPaintIndex == -1)
			{
				state.savedPaintIndex = canvas.SaveState();
			}
			var clip = new ClipPath<Double>();
			clip.LineTo(targetBox.Left, targetBox.Bottom, targetBox.Right, targetBox.Top);
			canvas.DrawCircle(targetBox.Left, targetBox.Top, 0.0);
			canvas.DrawCircle(targetBox.Right, targetBox.Bottom, 0.0);
			canvas.DrawCircle(targetBox.Left, targetBox.Bottom, 0.0);
			canvas.DrawCircle(targetBox.Right, targetBox.Top, 0.0);
			// The clip is intersected before the image matrix is concatenated, so it stays in
			// target-box coordinates.
			canvas.IntersectClip(clip);
			canvas.ConcatMatrix(matrix);
			canvas.DrawSubContext(block.Source, block.DefaultValue);
		}

		/// <summary>
		/// Reads a length in Absolute2, with Radius as the percentage context. A missing or
		/// non-length attribute, or a NaN result, returns defaultValue.
		/// </summary>
		public Double GetLength(AttributeFactory attribute, Double defaultValue)
		{
			var af = state.Element.Attributes.Get(attribute) as LengthAttribute;
			if (af != null)
			{
				var length = af.GetLength(AttributeKind.Absolute2, this, LengthProperty.Radius);
				if (!Double.IsNaN(length))
				{
					return length;
				}
			}
			return defaultValue;
		}

		/// <summary>
		/// An element without bounds adopts the viewport and is not scaled. Otherwise its bounds
		/// are mapped onto the viewport: a viewport width of 200 at left 0 with bounds of width 100
		/// at left 50 gives scale 2 and offset -100, so 50 maps to 0 and 150 maps to 200. Equal
		/// sizes give exactly 1 without dividing.
		/// </summary>
		public void ScaleToViewport()
		{
			if (mode == RenderMode2.Skip)
				return;
			if (currentElement.bounds == null)
			{
				currentElement.bounds = state.Viewport;
				return;
			}
			var scale_x = Viewport.Width == currentElement.bounds.Width ? 1.0 : Viewport.Width / currentElement.bounds.Width;
			var scale_y = Viewport.Height == currentElement.bounds.Height ? 1.0 : Viewport.Height / currentElement.bounds.Height;
			var scaling = new Matrix2(scale_x, 0, 0, scale_y, Viewport.Left - currentElement.bounds.Left * scale_x, Viewport.Top - currentElement.bounds.Top * scale_y);
			((MatrixMapping)converter).Concatenate(scaling);
			// Recording the new mapping lets End restore it for this element after its children
			// close; children then measure in the bounds' space.
			state.Transform = ((MatrixMapping)converter).GetTransform();
			state.Viewport = currentElement.bounds;
		}

		/// <summary>
		/// The element's own Rotation and Flip take precedence over the ViewBox registry's.
		/// Mirrored elements rotate the opposite way.
		/// </summary>
		public void ApplyTransformAttributes()
		{
			if (mode == RenderMode2.Skip)
				return;
			var af = state.Element.Attributes.Get(AttributeNames.Rotation) as LengthAttribute;
			af = af == null ? state.Element.Attributes.Get(ViewBox.Rotation) as LengthAttribute : af;
			if (af != null)
			{
				var angle = af.GetLength(AttributeKind.Radian, this, LengthProperty.Auto);
				if (CurrentElement is MirroredElement)
					angle = -angle;
				var leftRight = (Viewport.Left + Viewport.Right) / 2.0;
				var topBottom = (Viewport.Top + Viewport.Bottom) / 2.0;
				// Rotation about the viewport centre (cx, cy): the translation terms are
				// cx(1-cos)+cy·sin and -cx·sin+cy(1-cos), so the centre maps to itself. The angle
				// is read through GetLength3 with Auto in Radian, the unit Math.Cos and Math.Sin take
				// (the factors convert through Degree).
				var mat1 = new Matrix2(Math.Cos(angle), Math.Sin(angle), -Math.Sin(angle), Math.Cos(angle), leftRight * (1 - Math.Cos(angle)) + topBottom * Math.Sin(angle), -leftRight * Math.Sin(angle) + topBottom * (1 - Math.Cos(angle)));
				ApplyTransform(mat1);
				// A stack count of 1 means only the constructor's state lies below, so this is the
				// outermost element; its page box becomes the bounding box of the rotated page
				// box.
				if (mode == RenderMode2.Paint && states.Count == 1)
				{
					page.Value = mat1.Transform((IRectangleGeometry)page.Value).BBox;
				}
			}
			var af2 = state.Element.Attributes.Get(AttributeNames.Flip) as IAttribute;
			af2 = af2 == null ? state.Element.Attributes.Get(ViewBox.Flip) as IAttribute : af2;
			if (af2 == null)
				return;
			// Type 1 mirrors x about the viewport's vertical centre line (x' = L + R - x), 3
			// mirrors y, and 2 mirrors both; any other type leaves the element unchanged.
			switch (af2.Type)
			{
				case 1: ApplyTransform(new Matrix2(-1, 0, 0, 1, Viewport.Left + Viewport.Right, 0.0)); break;
				case 3: ApplyTransform(new Matrix2(1.0, 0, 0, -1.0, 0.0, Viewport.Top + Viewport.Bottom)); break;
				case 2: ApplyTransform(new Matrix2(-1.0, 0, 0, -1.0, Viewport.Left + Viewport.Right, Viewport.Top + Viewport.Bottom)); break;
			}
		}

		/// <summary>
		/// Children that are not LayoutBox nodes are skipped, and each box is handed this renderer.
		/// </summary>
		public void ProcessChildren()
		{
			foreach (IXmlNode node in state.Element.Children)
			{
				var box = node as LayoutBox;
				if (box != null)
					box.Render(this);
			}
		}

		/// <summary>
		/// Each overflow item must be a PathDataAttribute, or the foreach cast throws. A path is
		/// stroked only when both the item's mode and the state flags carry Stroke.
		/// </summary>
		public void DrawPath()
		{
			if (currentElement.overflow == null || currentElement.overflow.Items.Count == 0)
				return;
			foreach (PathDataAttribute attr in currentElement.overflow.Items)
			{
				strokeWidth = (attr.PaintMode & state.Flags & PenStyle.Stroke) != 0 ? canvas.State.StrokeWidth : 0;

				switch (mode)
				{
					case RenderMode2.Paint:
					case RenderMode2.Skip:
						// The path is built through this renderer's mapping into a ClipPath and
						// drawn. The result is then replayed in Outline mode, so the point
						// callbacks mark its points, and the mode is restored afterwards.
						var graph = new ClipPath<Double>();
						attr.Path.Accept<Double>(graph, this);
						canvas.Current.DrawPath(graph, attr.PaintMode & state.Flags);
						var savedMode = mode;
						mode = RenderMode2.Outline;
						graph.Accept(this);
						mode = savedMode;
						break;

					case RenderMode2.Collect:
						attr.Path.Accept<Double>(this, this);
						break;

					default:
						// Outline and Hidden walk the path with the identity mapping, so the
						// callbacks receive the raw coordinates; the converter is put back
						// afterwards.
						var savedConverter = converter;
						converter = Passthrough;
						attr.Path.Accept<Double>(this, this);
						converter = savedConverter;
						break;
				}
			}
		}

		/// <summary>
		/// Returns null outside Paint. Each SetOrigin closes a subpath, and the last one is added
		/// only if it is non-empty, so an element with no paths yields an empty list.
		/// </summary>
		public List<PathBuilder> CollectPaths()
		{
			if (mode != RenderMode2.Paint)
			{
				return null;
			}
			paths = new List<PathBuilder>();
			currentPath = new PathBuilder();
			var savedMode = mode;
			mode = RenderMode2.Collect;
			DrawPath();
			if (currentPath.Length > 0)
			{
				paths.Add(currentPath);
			}
			mode = savedMode;
			return paths;
		}

		/// <summary>
		/// Skip makes the viewport and transform steps return early while fill, stroke and path
		/// drawing still run; the mode is then set back to Paint, the only mode in which this is
		/// entered.
		/// </summary>
		public void ApplyEffects()
		{
			if (mode == RenderMode2.Paint)
			{
				if (currentElement.strokeStyle.IsVisible || currentElement.fillStyle.IsVisible)
				{
					mode = RenderMode2.Skip;
					currentElement.viewBox.Set(this, canvas, currentElement);
					mode = RenderMode2.Paint;
				}
			}
		}

		public void DrawBackground()
		{
			if (this.mode == RenderMode2.Skip)
				return;
			// The image child is bracketed by Begin and End, so DrawImage reads that child's
			// attributes and End restores any canvas save it made.
			var backgroundNode = this.currentElement.FindChild(this.AttributeNames.ImageDataTag);
			if (backgroundNode == null)
				return;
			PageBuilder image = null;
			this.Begin(backgroundNode);
			this.DrawImage(ref image, state.Viewport);
			this.End(backgroundNode);
		}

		public void DrawTextElement()
		{
			if (this.mode == RenderMode2.Skip)
				return;
			BoundingBox textBounds;
			// The auxiliary values are read as left, top, right and bottom. Without them the
			// viewport is used, and the box is then mapped to device space through Transform and
			// the canvas matrix.
			if (this.CurrentElement.auxiliaryValues != null)
			{
				textBounds = new BoundingBox(this.CurrentElement.auxiliaryValues[0].GetLength(AttributeKind.Absolute2, this, LengthProperty.X), this.CurrentElement.auxiliaryValues[1].GetLength(AttributeKind.Absolute2, this, LengthProperty.Y), this.CurrentElement.auxiliaryValues[2].GetLength(AttributeKind.Absolute2, this, LengthProperty.X), this.CurrentElement.auxiliaryValues[3].GetLength(AttributeKind.Absolute2, this, LengthProperty.Y));
			}
			else
			{
				textBounds = Viewport;
			}
			textBounds = Transform.TransformPoint(textBounds);
			textBounds = canvas.State.EndArrow2.Transform(textBounds).BBox;

			var textAreaNode = CurrentElement.FindChild(AttributeNames.TextboxTag);
			if (textAreaNode != null)
			{
				// Insets shrink the box inward: left + i0, top - i1, right - i2, bottom + i3. A
				// top of 500 with an inset of 10 becomes 490.
				var insets = textAreaNode.Attributes[AttributeNames.InsetAttribute] as ListAttribute;
				this.page.textBoxes.Add(new TextBox(new BoundingBox(textBounds.Left + insets[0].GetLength(AttributeKind.Absolute2, this, LengthProperty.X), textBounds.Top - insets[1].GetLength(AttributeKind.Absolute2, this, LengthProperty.Y),
					textBounds.Right - insets[2].GetLength(AttributeKind.Absolute2, this, LengthProperty.X), textBounds.Bottom + insets[3].GetLength(AttributeKind.Absolute2, this, LengthProperty.Y)),
					textAreaNode.FindChild(AttributeNames.TextboxContentTag)));
				// While the canvas bounds are still infinite on the left or top, the newest text
				// box's Font box becomes the canvas and page bounds.
				if (Double.IsInfinity(canvas.Bounds.Left) || Double.IsInfinity(canvas.Bounds.Top))
				{
					canvas.Bounds = page.textBoxes[page.textBoxes.Count - 1].Font;
					page.DefaultValue = canvas.Bounds;
				}
			}
		}

		public void RunPostProcessing()
		{
			if (mode == RenderMode2.Skip)
				return;
			// Post-processing runs only for an element with a transform that is enabled.
			if (CurrentElement.transform != null)
			{
				if (CurrentElement.transform.IsEnabled)
				{
					CurrentElement.transform.RenderOnPath(this, CurrentElement, Extent2.Default);
				}
			}
		}

		#region Units

		/// <summary>
		/// The length an Em refers to: the font size of the renderer's text style.
		/// </summary>
		protected override double GetParentLength()
		{
			return TextBuilder.Size;
		}

		/// <summary>
		/// Two-stage conversion: Auto (angle-like) lengths go through Degree as the common base,
		/// every other length through Absolute2. A direct pair is only looked up when the target is
		/// the base; otherwise the result is factor(from→base) / factor(to→base). An unknown kind
		/// yields NaN, which then propagates through the division.
		/// </summary>
		public override Double GetLength3(AttributeKind fromKind, AttributeKind toKind, Object context)
		{
			// The context must be a boxed LengthProperty, or the unboxing throws.
			var returnValue = 1.0;
			var lengthProperty = (LengthProperty)context;
			if (lengthProperty == LengthProperty.Auto)
			{
				if (toKind == AttributeKind.Degree)
				{
					if (fromKind == toKind)
						return returnValue;
					if (customFactors.TryGetValue(fromKind, out returnValue))
					{
						return returnValue;
					}
					return Double.NaN;
				}
				// Example: Radian has factor 180/π and Degree has 1.0, so converting Radian to Degree
				// multiplies by about 57.2958, and the reverse divides by it.
				return GetLength3(fromKind, AttributeKind.Degree, context) / GetLength3(toKind, AttributeKind.Degree, context);
			}
			if (toKind == AttributeKind.Absolute2)
			{
				if (fromKind == toKind)
					return returnValue;

				if (fromKind == AttributeKind.Relative2)
				{
					// Percentages are resolved against the property's base; a base of 400 gives 4
					// per percent.
					returnValue = GetPercentageBase(lengthProperty) / 100.0;
					return returnValue;
				}

				if (unitFactors.TryGetValue(fromKind, out returnValue))
					return returnValue;
				return Double.NaN;
			}
			// A kind-to-kind conversion is the ratio of both factors to Absolute2; for example,
			// Original to None divides Original's factor by None's.
			return GetLength3(fromKind, AttributeKind.Absolute2, context) / GetLength3(toKind, AttributeKind.Absolute2, context);
		}

		#endregion

		#region Path building

		/// <summary>Moves to (X, Y)</summary>
		public override void SetOrigin(Double x, Double y)
		{
			// NaN coordinates are rejected before anything reaches the canvas or the path. In
			// Collect, a new origin pushes the finished subpath if it is non-empty and starts a
			// new one.
			const String xIsNaN = "X is Nan";
			if (Double.IsNaN(x))
				throw new FormatException(xIsNaN);
			const String yIsNaN = "Y is Nan";
			if (Double.IsNaN(y))
				throw new FormatException(yIsNaN);
			switch (mode)
			{
				case RenderMode2.Outline:
					canvas.DrawCircle(x, y, strokeWidth);
					break;

				case RenderMode2.Collect:
					if (currentPath.Length > 0)
					{
						paths.Add(currentPath);
						currentPath = new PathBuilder();
					}
					break;
			}
			base.SetOrigin(x, y);
		}

		/// <summary>Draws line from last point to point defined by [X, Y]</summary>
		public override void MoveTo(Double x, Double y)
		{
			const String xIsNaN = "X is Nan";
			if (Double.IsNaN(x))
				throw new FormatException(xIsNaN);
			const String yIsNaN = "Y is Nan";
			if (Double.IsNaN(y))
				throw new FormatException(yIsNaN);
			// In Outline, the end point is marked with a circle of stroke-width radius.
			switch (mode)
			{
				case RenderMode2.Outline:
					canvas.DrawCircle(x, y, strokeWidth);
					break;

				case RenderMode2.Collect:
					// The previous point is transformed fresh from lastX/lastY, so the base state
					// stores untransformed coordinates: x and y are transformed into a copy.
					var point = state.Matrix.Transform(lastX, lastY);
					var end = state.Matrix.Transform(x, y);
					currentPath.AddLine(point.X, point.Y, end.X, end.Y);
					break;
			}
			base.MoveTo(x, y);
		}

		/// <summary>Draws a bezier curve from the last point to [X3, Y3]</summary>
		public override void SetLastPoint(Double x1, Double y1, Double x2, Double y2, Double x3, Double y3)
		{
			const String x1IsNaN = "p1X is Nan";
			if (Double.IsNaN(x1))
				throw new FormatException(x1IsNaN);
			const String y1IsNaN = "p1Y is Nan";
			if (Double.IsNaN(y1))
				throw new FormatException(y1IsNaN);
			const String x2IsNaN = "p2X is Nan";
			if (Double.IsNaN(x2))
				throw new FormatException(x2IsNaN);
			const String y2IsNaN = "p2Y is Nan";
			if (Double.IsNaN(y2))
				throw new FormatException(y2IsNaN);
			const String x3IsNaN = "p3X is Nan";
			if (Double.IsNaN(x3))
				throw new FormatException(x3IsNaN);
			const String y3IsNaN = "p3Y is Nan";
			if (Double.IsNaN(y3))
				throw new FormatException(y3IsNaN);
			// Outline marks the end point with the stroke radius and the two control points with
			// radius 0. Collect maps all four points through state.Matrix before adding the curve.
			switch (mode)
			{
				case RenderMode2.Outline:
					canvas.DrawCircle(x3, y3, strokeWidth);
					canvas.DrawCircle(x1, y1, 0.0);
					canvas.DrawCircle(x2, y2, 0.0);
					break;

				case RenderMode2.Collect:
					var c1 = state.Matrix.Transform(x1, y1);
					var c2 = state.Matrix.Transform(x2, y2);
					var end = state.Matrix.Transform(x3, y3);
					var point = state.Matrix.Transform(lastX, lastY);
					currentPath.AddCurve(point.X, point.Y, c1.X, c1.Y, c2.X, c2.Y, end.X, end.Y);
					break;
			}
			base.SetLastPoint(x1, y1, x2, y2, x3, y3);
		}

		/// <summary>
		/// Only Collect reacts: it adds a closing line from the last point back to the origin,
		/// mapped through state.Matrix. The base method is not called.
		/// </summary>
		public override void ResetToOrigin()
		{
			switch (mode)
			{
				case RenderMode2.Collect:
					var point1 = state.Matrix.Transform(lastX, lastY);
					var point2 = state.Matrix.Transform(originX, originY);
					currentPath.AddLine(point1.X, point1.Y, point2.X, point2.Y);
					break;
			}
		}

		public override void ClosePath()
		{
		}

		#endregion

		public BoundingBox TransformRect(BoundingBox rect)
		{
			return Transform.TransformPoint(rect);
		}

		/// <summary>
		/// Maps each axis separately through the shared MatrixMapping.
		/// </summary>
		public PointD ToDevicePoint(Double x, Double y)
		{
			return new PointD(Transform.MapX(x), Transform.MapY(y));
		}

		public override Double MapNegate(LengthAttribute value)
		{
			// The angles a VML path maps are an elliptic arc's, whose vertical radius takes the flip
			// (MapDeltaY): they pass unchanged.
			var returnValue = value.GetLength(AttributeKind.Radian, this, LengthProperty.Auto);
			// Values above 65536 in magnitude are divided by it, so 131072 becomes 2; smaller
			// values pass through unchanged.
			if (Math.Abs(returnValue) > 65536)
			{
				returnValue /= 65536;
			}
			return returnValue;
		}
	}
}
