/*
 * Lays out one block of XML content and, for table elements, builds the table's grid of rows,
 * columns, groups, cell borders and per-cell defaults. LayoutContent reads the spacing and rules
 * settings into gap, width and rulesMode. It then calls BuildTableBorders, which fills the shared
 * cellBorders, rowRules and columnRules fields. Rows, row groups, columns and column groups are
 * added after that, and each calls GetBorders, which hands out those shared sets. Line alignment
 * runs in two passes: OnAlignmentApplied computes ascent and descent from the children up, and
 * OnAlignmentSet then places each child inside its parent. Process runs the base layout first and,
 * outside the first pass, records id positions and link regions on the page.
 */
using System;
using System.Collections.Generic;

using Dalronia;
using Dalronia.Core.Codes;
using Dalronia.Formatting;
using Dalronia.Formatting.Contents;
using Dalronia.Formatting.Layout;

using Dalronia.Drawing.Colors;

using Dalronia.Fonts;
using Dalronia.Text;

using Dalronia.Xml.Attributes;
using Dalronia.Xml.Dom;
using Dalronia.Xml.Styles;

namespace Dalronia.Xml.Formatting.Layout
{
	using PageBounds = Dalronia.BoundingBox;
	using SideNames = Dalronia.Formatting.Layout.Direction;
	using IntegerValue = Dalronia.Xml.Attributes.IntegerAttribute;
	using AxisLength = Dalronia.Interval;
	using DecorationNode = Dalronia.Xml.Styles.Style;
	using Layout2 = Dalronia.TextData;
	using ColorAttribute = Dalronia.Xml.Attributes.ColorAttribute;
	using LengthAttribute = Dalronia.Xml.Attributes.LengthAttribute;
	using TreeNode2 = Dalronia.Xml.IXmlNode;
	using AttributeName = Dalronia.Xml.AttributeFactory;
	using AttributeValue = Dalronia.Xml.IAttribute;
	using FieldMarker = Dalronia.CodeMarkers.TrackedAttribute;
	using Children = Dalronia.CodeMarkers.UntrackedAttribute;
	using Alignment = Dalronia.Formatting.Alignment;
	using Vector = Dalronia.Formatting.EdgeValues;
	using PointD = Dalronia.Vector;
	using LengthValue = Dalronia.Xml.Attributes.NumberAttribute;
	using Extent = Dalronia.Formatting.Layout.Range;
	using ElementNode = Dalronia.Xml.Dom.ElementNode;
	using LengthListAttribute = Dalronia.Xml.Attributes.ListAttribute;
	using AlignmentFlags = Dalronia.Alignment2;
	using IRectangleGeometry = Dalronia.IBoxGeometry;
	using static Dalronia.Drawing.Matrix2Geometry;
	using BorderCollection = Dalronia.Formatting.Border.BorderCollection;

	/// <summary>
	/// The three border-set fields and rulesMode are instance state written during LayoutContent.
	/// GetBorders reads them, so they hold the values from the most recent BuildTableBorders call.
	/// </summary>
	internal class FormattedBlock : Dalronia.Formatting.Layout.CellLayout
	{
		/// <summary>
		/// Fallback spacing. When border-collapse is type 2 and neither the spacing list nor the
		/// cell-spacing attribute gives a usable length, both gap and width take this value.
		/// </summary>
		private const double DefaultBorderSpacing = 1.4886;

		/// <summary>
		/// Substituted by GetBorders for cells whose styles resolve to the shared empty insets. It
		/// is set for rulesMode -1 and for the default rules case.
		/// </summary>
		private IMutableSideValues<Border> cellBorders;
		/// <summary>
		/// Row rule set: a four-side map with the rule on alternate sides, complementing
		/// columnRules. It is set for rulesMode 0, 2 and 3.
		/// </summary>
		private IMutableSideValues<Border> rowRules;
		/// <summary>
		/// Column rule set, set for rulesMode 0, 1 and 3. GetBorders clones it when a column sits
		/// on the table's outer edge.
		/// </summary>
		private IMutableSideValues<Border> columnRules;

		/// <summary>
		/// -2 when there is no rules attribute. Otherwise rules types 5, 4, 3, 2 and 1 map to 0, 1,
		/// 2, 3 and -1, and any other type also leaves -2. BuildTableBorders and GetBorders branch
		/// on this value.
		/// </summary>
		private int rulesMode;

		/// <summary>
		/// Copy constructor; Clone relies on it.
		/// </summary>
		protected internal FormattedBlock( [FieldMarker] CellLayout source )
			: base( source )
		{
		}
		/// <summary>
		/// Uses the content element itself as the source node by casting it.
		/// </summary>
		protected internal FormattedBlock( [FieldMarker] TableFormatter formatter,  [FieldMarker] BaseMarginFormatter definition, [Children] CellLayout parent, [FieldMarker] ContentElement content, [FieldMarker] SideNames span, [FieldMarker] LayoutState state )
			: base( formatter, definition, parent, content, (TreeNode2) content, span, state )
		{
		}
		protected internal FormattedBlock( [FieldMarker] TableFormatter formatter, [FieldMarker] BaseMarginFormatter definition, [Children] CellLayout parent, [FieldMarker] ContentElement content, TreeNode2 node, [FieldMarker] SideNames span, [FieldMarker] LayoutState state )
			: base( formatter, definition, parent, content, node, span, state )
		{
		}

		protected override CellLayout Clone()
		{
			return new FormattedBlock( this );
		}

		/// <summary>
		/// The style field must be a TableFormatter, or the cast throws InvalidCastException. The
		/// same holds for every accessor below that casts style.
		/// </summary>
		internal HtmlSchema NameTable
		{
			get
			{
				return ((TableFormatter) style).Options2;
			}
		}
		/// <summary>
		/// Attribute map that supplies every effective-value lookup in this class (Color, ZIndex,
		/// Float, TextAlign and the rest).
		/// </summary>
		internal PropertyRegistry Schema
		{
			get
			{
				return ( (TableFormatter) style ).AttributeMap;
			}
		}

		/// <summary>
		/// Returns the block's own decoration box, or falls back to the row's decoration when the
		/// block paints nothing visible.
		/// </summary>
		internal override DecorationNode BuildStyleBox()
		{
			TableFormatter formatter = (TableFormatter) this.style;
			// Create is called only after Apply has accepted the node, so box is null whenever
			// this node has no decoration.
			DecorationNode box = formatter.decorationBuilder.Apply( xmlSource ) ? formatter.decorationBuilder.Create() : null;
			// A cell that paints no background of its own shows its row's: the cell's content
			// parent is the row's element (TableFormatter.AddRow).
			ContentElement row = Content2 != null ? Content2.ParentElement : null;
			// Because && binds tighter than ||, the fallback fires for no box, or for a box with
			// no color or a fully transparent one and no layers. A transparent box with two layers
			// is kept as it is.
			if( ( box == null || ( box.Color == null || box.Color.Alpha == 0d ) && box.LayerCount == 0 ) && row != null && row.SourceNode != null
				&& row.SourceNode.Name.LocalName.Id == 821/* tr */ && formatter.decorationBuilder.Apply( row.SourceNode ) )
			{
				return formatter.decorationBuilder.Create();
			}
			return box;
		}

		/// <summary>
		/// Any node that has its own color attribute sets the canvas fill directly. Every other
		/// case falls through to the inherited behaviour.
		/// </summary>
		protected internal override void ResetColor()
		{
			TreeNode2 node = SourceNode;

			// The as-cast gives null for values that are not color attributes, so those also reach
			// base.ResetColor.
			ColorAttribute colorAttribute = node.Attributes[ Schema.Color ] as ColorAttribute;
			if( colorAttribute != null )
			{
				Canvas.Source.SetFillColor( colorAttribute.Color );
				return;
			}

			base.ResetColor();
		}
		/// <summary>
		/// Picks a layer key from the effective z-index. Type -3 carries an integer that becomes
		/// the layer key; every other type, and a block without content, yields no key.
		/// </summary>
		protected override Dalronia.Publisher.Rendering.LayerKey CreateTransform()
		{
			if( Content2 != null )
			{
				AttributeValue zIndex = Schema.ZIndex.GetEffectiveValue( SourceNode );
				switch( zIndex.Type )
				{
					case -3:
						return Dalronia.Publisher.Rendering.LayerKey.Create( ( (IntegerValue) zIndex ).Value );
					case 1:
						return null;
				}
			}
			return null;
		}

		/// <summary>
		/// Reads the id before running the base layout, then uses the final Origin and extents to
		/// record the id's position and any link region.
		/// </summary>
		public override void Process( PointD location, SideNames sides )
		{
			string id = null;
			if( Content2 != null && Content2.Attributes != null )
			{
				// The id is captured up front so the registration below can use it after
				// base.Process has set the final origin.
				AttributeValue idAttribute = Content2.Attributes.Get(357);
				if (idAttribute != null) {
					id = idAttribute.ToString();
				}
			}
			base.Process( location, sides );
			{
				Dalronia.Publisher.Rendering.Page page = null;
				// Registration happens only on a later pass and only when the host's current
				// source is a page. A first pass or a non-page source records nothing.
				if( !string.IsNullOrEmpty( id ) && !style.IsFirstPass )
				{
					page = style.Host.Source as Dalronia.Publisher.Rendering.Page;
					if( page != null )
					{
						// The block's base extents at Origin are turned into bounds, mapped
						// through the page's EndArrow2 transform, and their bounding box is stored
						// under the id.
						style.Host.Factory.Styles[ id, style ].AddPosition( page, page.State.EndArrow2.Transform( (IRectangleGeometry) Extents.BaseValues.ToBounds( Origin, sides ) ).BBox );
					}
				}
			}
			{
				string link = null;
				bool isInternal = false;
				// Only nodes whose name code is 2 can carry a link, read from attribute 345.
				if( Content2 != null && Content2.SourceNode != null && Content2.SourceNode.Name.Code == 2 )
				{
					AttributeValue linkAttribute = Content2.SourceNode.Attributes.Get( 345 );
					if( linkAttribute != null )
					{
						link = linkAttribute.ToString();
						// A leading '#' marks an internal target, and the '#' is stripped:
						// "#part2" becomes "part2". "mailto:" values stay as they are. Anything
						// else is resolved against the stream's base URI.
						if( link.StartsWith( "#" ) )
						{
							isInternal = true;
							link = link.Substring( 1 );
						}
						else if( !link.StartsWith( "mailto:" ) )
						{
							link = Dalronia.IO.DataSource.ResolveUri( link, style.Stream.BaseUri ).OriginalString;
						}
					}
				}
				if( !string.IsNullOrEmpty( link ) && !style.IsFirstPass )
				{
					Dalronia.Publisher.Rendering.Page page = style.Host.Source as Dalronia.Publisher.Rendering.Page;
					if( page != null )
					{
						Dalronia.Drawing.Layout.IStyled target = null;
						// Internal targets are built with CreateImage, passing the formatter as a
						// PageBuilder; external targets are built with CreateFont.
						if (isInternal) {
							target = style.Host.Factory.Fonts.CreateImage( link, (Dalronia.Publisher.Layout.PageBuilder) style );
						} else {
							target = style.Host.Factory.Fonts.CreateFont( link, null, true, style );
						}
						// The link covers the same transformed bounding box as the id registration
						// and is queued in the source's PendingOps.
						Dalronia.Drawing.Layout.PlacedElement placed = new Dalronia.Drawing.Layout.PlacedElement( page.State.EndArrow2.Transform( (IRectangleGeometry) Extents.BaseValues.ToBounds( Origin, sides ) ).BBox, null, target, null );
						style.Host.Source.PendingOps.Add( placed );
					}
				}
			}
		}

		/// <summary>
		/// Returns half of the spacing left after used, clamped at zero for each of low, mode and
		/// high. Rank and negation are copied unchanged. With min 10, mode 14, max 20 and used 12,
		/// the result is low 0, mode 1 and high 4.
		/// </summary>
		protected override Layout2.SimpleFuzzy ScaleCentered( Layout2.SimpleFuzzy spacing, double used )
		{
			// The result is built from the formatter's shared Options builder, updated in place
			// and then created.
			Layout2.SimpleFuzzy.SimpleBuilder options = style.Options;
			options.Data.UpdateLow( System.Math.Max( ( spacing.Data.Min      - used ) / 2, 0 ), 1 );
			options.Data.UpdateMode( System.Math.Max( ( spacing.Data.Mode - used ) / 2, 0 ), 1 );
			options.Data.UpdateHigh( System.Math.Max( ( spacing.Data.Max      - used ) / 2, 0 ), 1 );
			options.Data.UpdateRank( spacing.Data.Rank, 1 );
			options.UpdateNegated( spacing.IsNegated, 1 );
			return options.Create();
		}

		/// <summary>
		/// Same as ScaleCentered but without halving. With mode 14 and used 12, the mode becomes 2;
		/// a negative remainder becomes 0.
		/// </summary>
		protected override Layout2.SimpleFuzzy ScaleFull( Layout2.SimpleFuzzy spacing, double used )
		{
			Layout2.SimpleFuzzy.SimpleBuilder options = style.Options;
			options.Data.UpdateLow( System.Math.Max( ( spacing.Data.Min      - used ), 0 ), 1 );
			options.Data.UpdateMode( System.Math.Max( ( spacing.Data.Mode - used ), 0 ), 1 );
			options.Data.UpdateHigh( System.Math.Max( ( spacing.Data.Max      - used ), 0 ), 1 );
			options.Data.UpdateRank( spacing.Data.Rank, 1 );
			options.UpdateNegated( spacing.IsNegated, 1 );
			return options.Create();
		}

		/// <summary>
		/// Builds a block-level alignment from the owning content's font. Here content.Width is the
		/// scale that turns font units into layout units.
		/// </summary>
		protected internal override Alignment CreateAlignment( TextBuffer buffer )
		{
			Alignment  alignment = new Alignment();

			ContentElement content  = OwningContent;
			Font           font     = content.FindFont( buffer );
			GlyphCode      script   = content.Style.Kind;
			SideNames sides = SideNames.Create( 0, Span.WritingMode );

			// Свойства блока
			alignment.ScaledSize = font.Hints.MetricKindFor( script, sides.IsHorizontal );
			alignment.Metrics = new LineMetrics( alignment.ScaledSize, content.Width, sides, font );

			// Стандартные атрибуты
			alignment.Descent = alignment.MaxDescent = alignment.TextDescent = -font.Descent2 * content.Width / font.UnitsPerEm;
			alignment.Ascent = alignment.MaxAscent = alignment.TextAscent = font.Ascent2 * content.Width / font.UnitsPerEm;
			alignment.LineSpacing  = content.Run.Element;

			// A line-height other than normal stacks the line by its line spacing (half-leading above and below).
			AttributeValue lineHeight = Schema.LineHeight.GetEffectiveValue( content.NearestSourceNode, null );
			// A missing line-height, or one of type Normal, keeps Baseline placement. Any other
			// value selects Central, so OnAlignmentSet adds half the spare line spacing above and
			// below.
			alignment.BaselineMode = lineHeight != null && lineHeight.Type != Dalronia.Xml.Css.Attributes.DisplayModeAttribute.Normal ? ContentAlignment2.Central : ContentAlignment2.Baseline;
			alignment.Kind = ScaleMode.Block;
			alignment.Direction = ContentDirection.LeftToRight;
			// Shift and BaselineOffset both start at the negated baseline metric.
			alignment.BaselineOffset = alignment.Shift = -alignment.Metrics[ FontLocale.Baseline ];

			return alignment;
		}

		/// <summary>
		/// Bottom-up pass. It computes this block's ascent and descent and adds them to the parent
		/// alignment. An Align that already exists ends the call, so each block is measured only
		/// once.
		/// </summary>
		public override void OnAlignmentApplied( Alignment parent, TextBuffer buffer )
		{
			Alignment result = Align;
			if( result != null )
			{
				return;
			}

			ElementKind kind = Definition.Type;
			// A container whose source code is 362 is measured as an image; CreateOutline and
			// CreateAxisLayout test the same code.
			if( kind == ElementKind.Container && Content2 != null && Content2.SourceNode.Name.Code == 362 )
			{
				kind = ElementKind.Image;
			}

			switch( kind )
			{
				case ElementKind.Container:
					Align = result = Alignment.ForContainer( this, parent, Schema, buffer );

					Vector margins = Extents.ComputedMargins;

					// Containers take their ascent and descent from the computed margins on the
					// block-start and block-end sides.
					result.MaxAscent = result.Ascent = margins[ Span.BlockStart ];
					result.MaxDescent = result.Descent = margins[ Span.BlockEnd ];
					Alignment.Complete( this, Content2, result, parent, result.MaxAscent, result.MaxDescent, double.NaN, true, Schema );

					parent.Include( result, result.MaxAscent, result.MaxDescent );
					break;

				case ElementKind.Image:

					Align = result = Alignment.ForImage( this, parent, Schema, buffer );

					double scale = double.NaN;

					Vector imageMargins = Extents.ComputedMargins;

					result.MaxAscent = result.Ascent = imageMargins[ Span.BlockStart ];
					result.MaxDescent = result.Descent = imageMargins[ Span.BlockEnd ];
					Alignment.Complete( this, Content2, result, parent, result.MaxAscent, result.MaxDescent, scale, true, Schema );

					parent.Include( result, result.MaxAscent, result.MaxDescent );

					break;

				case ElementKind.Row:
					// Rows run a nested two-phase pass. Children are measured into the row's
					// alignment, Resolve settles it, and only then are the children placed against
					// the resolved row.
					Align = result = Alignment.ForRow( this, parent, Schema, buffer );

					foreach( CellLayout data in ChildSegments )
					{
						data.OnAlignmentApplied( result, buffer );
					}

					result.Resolve();

					foreach( CellLayout data in ChildSegments )
					{
						data.OnAlignmentSet( result, buffer );
					}

					Alignment.Complete( this, Content2, result, parent, result.MaxAscent, result.MaxDescent, double.NaN, false, Schema );

					parent.Include( result, result.MaxAscent, result.MaxDescent );

					break;

				case ElementKind.Text:

					// Starting at negative infinity lets Math.Max keep the largest contribution
					// from any visible, styled element on the line.
					double descent = double.NegativeInfinity;
					double ascent = double.NegativeInfinity;

					FilteredCursor cursor = new FilteredCursor( CurrentLine.Start );
					TextCursor end = CurrentLine.End;

					while( cursor.MoveNext( end, 65535 ) )
					{
						TextBuffer.TextElement element = cursor.Buffer.Elements[ cursor.Index ];
						if( !element.IsHidden && !element.IsSkipped && element.Style != null )
						{
							// Each element's end and start values are scaled by the font size at
							// the cursor, so a value of 0.8 at size 10 adds 8.
							descent = System.Math.Max( descent, element.Style.GetEndValue( cursor.Offset ) * cursor.FontSize );
							ascent = System.Math.Max( ascent, element.Style.GetStartValue( cursor.Offset ) * cursor.FontSize );
						}
					}

					// A line with no visible styled elements gets zero instead of infinities,
					// which keeps Extents and parent.Include finite.
					if( double.IsNegativeInfinity( descent ) )
					{
						descent = 0;
					}
					if( double.IsNegativeInfinity( ascent ) )
					{
						ascent = 0;
					}

					Extents[ Span.BlockStart ] = ascent;
					Extents[ Span.BlockEnd ] = descent;

					parent.Include( ascent, descent );
					break;
			}
			// Text and unlisted kinds leave result null, so only the kinds that created an
			// alignment get a baseline offset relative to the parent.
			if( result != null )
			{
				result.BaselineOffset = parent.BaselineOffset + result.Shift;
			}
		}

		/// <summary>
		/// Top-down placement. It does nothing when OnAlignmentApplied created no Align, as for
		/// text lines.
		/// </summary>
		public override void OnAlignmentSet( Alignment parent, TextBuffer buffer )
		{
			Alignment align = Align;
			if( align == null )
			{
				return;
			}

			double offset;
			switch( Definition.Type )
			{
				case ElementKind.Image:
				case ElementKind.Container:

					align.Attach( parent );

					// Auto attaches without placing. Baseline places by ascent and descent.
					// Central pads both sides with half the spare line spacing.
					switch( parent.BaselineMode )
					{
						case ContentAlignment2.Auto:

							break;
						case ContentAlignment2.Baseline:

							parent.Place( align, align.Ascent, align.Descent );
							break;
						case ContentAlignment2.Central:

							// With a line-spacing mode of 20, ascent 12 and descent 4, the offset
							// is (20 - 16) / 2 = 2, giving Place(align, 14, 6).
							offset = ScaleCentered( align.LineSpacing, align.Ascent + align.Descent ).Data.Mode;
							parent.Place( align, align.Ascent + offset, align.Descent + offset );
							break;
					}
					break;

				case ElementKind.Row:

					// Each child segment must be a FormattedBlock, because the foreach casts it.
					// Children are placed inside the row before the row itself is attached.
					foreach( FormattedBlock child in ChildSegments )
					{
						child.OnAlignmentSet( align, buffer );
					}

					align.Attach( parent );

					// A row whose children contributed nothing still has infinite maxima. They are
					// zeroed so the extents below stay finite.
					if( double.IsNegativeInfinity( align.MaxAscent + align.MaxDescent ) )
					{
						align.MaxAscent = align.MaxDescent = align.Descent = align.Ascent = 0;
					}

					// Rows store their resolved maxima as this block's extents on the block-start
					// and block-end sides.
					Extents[ Span.BlockStart ] = align.MaxAscent;
					Extents[ Span.BlockEnd ] = align.MaxDescent;

					switch( parent.BaselineMode )
					{
						case ContentAlignment2.Auto:

							break;
						case ContentAlignment2.Baseline:

							parent.Place( align, align.MaxAscent, align.MaxDescent );
							break;
						case ContentAlignment2.Central:

							offset = ScaleCentered( align.LineSpacing, align.MaxAscent + align.MaxDescent ).Data.Mode;
							parent.Place( align, align.MaxAscent + offset, align.MaxDescent + offset );
							break;
					}
					break;

				case ElementKind.Inline:

					align.Attach( parent );
					break;
			}
		}

		/// <summary>
		/// Computes how far this block must move down to clear earlier margin-bearing siblings,
		/// according to its clear value.
		/// </summary>
		protected override double GetIndent( LayoutState state )
		{
			
			// No content, no root stage, or a page-type block means no clearance.
			if( Content2 == null || state.Kind.RootStage == null || Definition.Type == ElementKind.Page )
			{
				return 0;
			}

			double indent = 0;

			// The root stage's owner must be a CellLayout, because its members are read right
			// after the as-cast.
			CellLayout data = state.Kind.RootStage.Owner as CellLayout;

			if( data.Children != null )
			{
				// The footprint so far, extended by this block's range on the block-start side, is
				// the position the clearance is measured from.
				Extent extent = state.Kind.ComputeFootprint();
				extent.Add( ProvideRange( data.Span.BlockStart, false ), true );

				int clear = Schema.Clear.GetEffectiveValue( (TreeNode2) Content2 ).Type;

				foreach( CellLayout child in data.Children )
				{
					bool cleared;
					if( child.Definition.withMargins )
					{
						// Clear type 3 clears every margin-bearing child. Type 1 clears children
						// whose Lines include the Right flag, and type 2 those whose Lines include
						// the Left flag.
						switch( clear )
						{
							case 3:
								cleared = true;
								break;
							case 1:
								cleared = ( ( (int) child.CellSpec.Lines & (int) Span.Right ) != 0 );
								break;
							case 2:
								cleared = ( ( (int) child.CellSpec.Lines & (int) Span.Left ) != 0 );
								break;
							default:
								cleared = false;
								break;
						}
						if( cleared )
						{
							// The largest overlap wins. A child ending at 120 with an extent
							// length of 80 needs an indent of 40; children already passed give
							// negative values and leave the indent as it is.
							indent = System.Math.Max( indent, child.CellSpec.Offset[ data.Span.BlockEnd ] - extent.GetLength( -1 ) );
						}
					}
				}
			}

			return indent;
		}
		/// <summary>
		/// Builds placement options for a floated block. The block attaches to its nearest ancestor
		/// that is a Container or Block, has margins, or clips.
		/// </summary>
		protected override CellLayout.CellPlacement CreateOptions( LayoutState state )
		{
			CellLayout.CellPlacement data = new CellLayout.CellPlacement();

			CellLayout container = Parent;

			while( container != null && ( container.Definition.Type != ElementKind.Container && container.Definition.Type != ElementKind.Block && !container.Definition.withMargins && !container.Definition.clipped ) )
				container = container.Parent;

			// With no such ancestor the block cannot be placed, and the call throws.
			if( container == null )
				throw new InvalidOperationException();

			data.Cell = container;

			// The Float property takes precedence, and attribute 16 is the fallback. If both are
			// missing, or the type is anything but 1 or 2, the call throws.
			AttributeValue floatValue = Schema.Float.GetEffectiveValue( (TreeNode2) Content2 ) ?? Content2.Attributes.Get( 16 );
#region Switch #1
			if( floatValue != null )
			{
				switch( floatValue.Type )
				{
					case 1:
						// XOR with 15 keeps the low four flag bits except the container's start
						// bit. A start byte of 1 gives 14.
						data.Lines = (AlignmentFlags)( 15 ^ ( (byte) container.Span.Start ) );
						break;
					case 2:
						data.Lines = (AlignmentFlags)( 15 ^ ( (byte) container.Span.End ) );
						break;
					default:
						throw new InvalidOperationException();
				}
			}
			else
			{
				throw new InvalidOperationException();
			}
#endregion
			return data;
		}
		/// <summary>
		/// Returns the containing block's base margins and origin. It also collects offsets from
		/// this node's indent and space attributes.
		/// </summary>
		protected override Vector ResolvePosition( out Vector offsets, out PointD origin, LayoutState placement )
		{
			Vector margins = null;
			TreeNode2 node = OwningContent;
			CellLayout container = null;

			// Cell kind 3 searches upward and kind 4 uses Owner. The kind must be one of these and
			// the search must find a container, because container is dereferenced right after the
			// switch.
			switch( ( (TableFormatter) style ).GetCellKind( node ) )
			{
				case 3:
					container = Parent;
					bool positioned;
					while( container != null )
					{
						positioned = false;
						if( container.Content2 != null && container.Content2.SourceNode != null )
						{
							// Position types 2, 3 and 4 mark a positioned ancestor. A Wrapper or
							// Container also ends the search.
							switch( Schema.Position.GetEffectiveValue( (TreeNode2) container.Content2 ).Type )
							{
								case 2:
								case 3:
								case 4:
									positioned = true;
									break;
							}
						}
						if( positioned || container.Definition.Type == ElementKind.Wrapper || container.Definition.Type == ElementKind.Container )
							break;
						container = container.Parent;
					}
					break;
				case 4:
					container = Owner;
					break;
			}

			SideNames sides = container.Span;
			margins = container.Extents.baseValues;
			origin = container.Origin;
			// Sides start as NaN, and only sides with an absolute length attribute receive a
			// value.
			offsets = new Vector( double.NaN );

#region if #1
			if( margins != null )
			{
				foreach( KeyValuePair<AttributeName, AttributeValue> data in node.Attributes )
				{
					switch( data.Key.Id )
					{
						case 429://start-indent
							ReadIndent( node, margins, data, offsets, sides.Left );
							break;

						case 669://end-indent
							ReadIndent( node, margins, data, offsets, sides.Right );
							break;

						case 820://space-before.optimum
							ReadIndent( node, margins, data, offsets, sides.Top );
							break;

						case 127://space-after.optimum
							ReadIndent( node, margins, data, offsets, sides.Bottom );
							break;
					}
				}
			}
#endregion

			return margins;
		}

		/// <summary>
		/// Only an effective value of type -1, an absolute length, is resolved, against the
		/// container's margin on that side. Every other type leaves the offset at NaN.
		/// </summary>
		private void ReadIndent( TreeNode2 node, Vector margins, KeyValuePair<AttributeName, AttributeValue> attribute, Vector offsets, Side side )
		{
			AttributeValue data = attribute.Key.GetEffectiveValue( node, attribute.Value );
			if( data.Type == -1 )
			{
				offsets[ side ] = ( (LengthAttribute) data ).GetLength( AttributeKind.Absolute2, null, margins.GetValue( side ) );
			}
		}

		/// <summary>
		/// Builds the table grid from the source node's children. Spacing and rules come first,
		/// then rows, groups, columns and column groups, and finally per-cell borders, widths and
		/// vertical alignment.
		/// </summary>
		protected override void LayoutContent( Vector available )
		{
			// Инициализация
			TableContent table = (TableContent) Content2.Children2;
			TreeNode2 node = Content2.SourceNode;

			double gap = double.NaN;
			double width = double.NaN;

			AttributeValue collapse = Schema.BorderCollapse.GetEffectiveValue( node );
			// Spacing is read only for border-collapse type 2. Otherwise gap stays NaN and
			// BuildTableBorders treats the borders as collapsed.
			if( collapse.Type == 2 )
			{
				double length;
				LengthListAttribute spacing = node.Attributes.Get( (AttributeName) Schema.BorderSpacing ) as LengthListAttribute;
				if( spacing != null )
				{
					// For the list "4 2", width is 4 and gap is 2. A single item sets both. A
					// negative first item makes width NaN, which falls through to the cell-spacing
					// attribute.
					if( spacing.Items.Count > 0 )
					{
						//width
						LengthAttribute first = spacing.Items[ 0 ] as LengthAttribute;
						if( first != null )
						{
							width = first.GetLength( AttributeKind.Absolute2, null, null );
							if( width < 0 )
							{
								width = double.NaN;
							}
						}
					}
					if( spacing.Items.Count > 1 && !double.IsNaN( width ) )
					{
						//gap
						LengthAttribute second = spacing.Items[ 1 ] as LengthAttribute;
						if( second != null )
						{
							gap = second.GetLength( AttributeKind.Absolute2, null, null );
						}
						// A second item that is missing, not a length, negative or NaN reuses the
						// width for the gap.
						if( gap < 0 || double.IsNaN( gap ) )
						{
							gap = width;
						}
					}
					else
					{
						gap = width;
					}
				}
				if( double.IsNaN( width ) )
				{
					LengthAttribute cellSpacing = node.Attributes.Get( 140 ) as LengthAttribute;
					if( cellSpacing != null )
					{
						length = cellSpacing.GetLength( AttributeKind.Absolute2, null, null );
						if( length >= 0 )
						{
							gap = length;
							width = length;
						}
					}
				}
				// Nothing usable from either source falls back to the default spacing for both
				// values.
				if( double.IsNaN( gap ) )
				{
					gap = width = DefaultBorderSpacing;
				}
			}

			AttributeValue rules = node.Attributes.Get( 677 );
			rulesMode = -2;
			if (rules != null) {
				// Any rules attribute clears the spacing, so the borders are built as collapsed
				// whatever border-collapse says.
				gap = width = double.NaN;
				switch (rules.Type) {
					case 5:rulesMode = 0; break;
					case 4:rulesMode = 1; break;
					case 3:rulesMode = 2; break;
					case 2:rulesMode = 3; break;
					case 1:rulesMode = -1; break;
				}
			}

			// This call must precede all row, column and group handling, because it sets the
			// shared rule fields that GetBorders returns.
			table.Borders = BuildTableBorders( node, !double.IsNaN( gap ) );
			table.Width = node.Attributes[ Schema.Width ] as LengthAttribute;
			if( table.Width != null )
			{
				table.Width = table.Width.DistributeLength( this, null, false );
			}

			AttributeValue layout = node.Attributes[ Schema.TableLayout ];
			// Only TableLayout type 2 selects Fixed; type 1 and every other value select Auto.
			switch( layout.Type )
			{
				case 2:
					table.AutoLayout = AutoMode.Fixed;
					break;
				case 1:
					table.AutoLayout = AutoMode.Auto;
					break;
				default:
					table.AutoLayout = AutoMode.Auto;
					break;
			}
			table.RowMode = TableContent.LayoutMode.Separate;
			table.ColumnMode = TableContent.LayoutMode.Separate;

			Side side;
			#region for #1
			for( int i = 0; i < table.RowElements.Count; i++ )
			{
				// The first row gets Top and the last gets Bottom, and the others get none. A
				// one-row table gets Top only, because index 0 is tested first.
				side = (Side)(-1);
				if( i == 0 )
				{
					side = Side.Top;
				}
				else if( i == table.RowElements.Count - 1 )
				{
					side = Side.Bottom;
				}
				IMutableSideValues<Border> borders = GetBorders( table.RowElements[ i ], BorderTarget.Row, side );
				table.Rows[ i ] = new TableContent.RowLayout( borders, gap, width );

				{
					KeyValuePair<AttributeName, AttributeValue>[] data = CollectCellDefaults( table.RowElements[ i ] );
					if( data != null )
					{
						// Row defaults cover every column of that one row. They are applied first,
						// and later sources never overwrite them.
						ApplyCellDefaults( table, data, i, 1, 0, table.Columns );
					}
				}
			}
			#endregion


			// Children
			int columnIndex = 0; // # table-column
			int groupColumnIndex = 0;
			int rowGroupIndex = 0;
			int nextRow = 0; // y (height) for next table-row
			TreeNode2 footer = null; // table-footer
			#region foreach #1
			// Header and body groups take consecutive row ranges in document order. Each advances
			// nextRow by its GroupRowCounts entry.
			foreach( TreeNode2 child in node.Children )
			{
				switch( child.Name.LocalName.Id )
				{
					// table-column-group
					case 169:
						AddColumnGroup( child, table, ref groupColumnIndex, ref columnIndex, available );
						break;

					// table-column
					case 168:
						AddColumn( child, table, ref columnIndex, null, available, BorderTarget.Column );
						break;

					// table-header-group
					case 817:// fo:table-header
						AddRowGroup( child, table, rowGroupIndex, nextRow, available );
						nextRow += table.GroupRowCounts[ rowGroupIndex ];
						rowGroupIndex++;
						break;

					// table-body
					case 799:// fo:table-body
						AddRowGroup( child, table, rowGroupIndex, nextRow, available );
						nextRow += table.GroupRowCounts[ rowGroupIndex ];
						rowGroupIndex++;
						break;

					// table-footer
					case 815:// fo:table-footer
						// The footer is only remembered here. It is added after all other groups,
						// so its rows follow the body whatever its position among the children.
						footer = child;
						break;
				}
			}
			#endregion
			{ // Footer
				// Rules modes 0 and 1 need every column slot filled. Empty slots get a synthetic
				// col element carrying the column-rule borders, with Left or Right at the outer
				// edges.
				if( rulesMode == 0 || rulesMode == 1 )
				{
					TreeNode2 colNode = new ElementNode( NameTable.ColElement, node, node.Content );
					for( int i = 0; i < table.ColumnArray.Length; i++ )
					{
						if( table.ColumnArray[ i ] == null )
						{
							Side columnSide = (Side)(-1);
							if( i == 0 )
							{
								columnSide = Side.Left;
							}
							else if( i == table.ColumnArray.Length - 1 )
							{
								columnSide = Side.Right;
							}
							table.ColumnArray[ i ] = new TableContent.Column( i, 1, (LengthAttribute) null, GetBorders( colNode, BorderTarget.Column, columnSide ), colNode );
						}
					}
				}

				if( footer != null )
				{
					AddRowGroup( footer, table, rowGroupIndex, nextRow, available );
				}

				{
					#region for #2
					// Column defaults apply to every row of the grid. Adding Count - 1 skips the
					// rest of a multi-column entry: a column at 2 spanning 3 resumes at 5.
					for( int i = 0; i < table.Columns; i++ )
					{
						TableContent.Column data = table.ColumnArray[ i ];
						if( data != null )
						{
							KeyValuePair<AttributeName, AttributeValue>[] defaults = CollectCellDefaults( data.Element );
							if( defaults != null )
							{
								ApplyCellDefaults( table, defaults, 0, table.HeaderRows + table.BodyRows + table.FooterRows, data.Start, data.Count );
							}
							i += data.Count - 1;
						}
					}
					#endregion
				}

				{
					#region for #3
					// Column groups are applied after single columns. Defaults fill only cells
					// still missing the attribute, so an earlier source wins: row, row group,
					// column, then column group.
					for( int i = 0; i < table.Columns; i++ )
					{
						TableContent.RowInfo data = table.ColumnGroups[ i ];
						if( data != null )
						{
							KeyValuePair<AttributeName, AttributeValue>[] defaults = CollectCellDefaults( data.Element );
							if( defaults != null )
							{
								ApplyCellDefaults( table, defaults, 0, table.HeaderRows + table.BodyRows + table.FooterRows, data.Start, data.Count );
							}
							i += data.Count - 1;
						}
					}
					#endregion

					#region for #4
					for( int i2 = 0; i2 < table.HeaderRows + table.BodyRows + table.FooterRows; i2++ )
					{
						for( int i = 0; i < table.Columns; i++ )
						{
							int i3;
							TableContent.Cell data = table.FindCell( i2, i, out i3 );// По позиции ищем ячейку
							// Only a cell's anchor position passes this test, so a spanned cell is
							// handled once rather than at every slot it covers.
							if( data != null && ( data.Row + i3 ) == i2 && data.Column == i )
							{
								ContentElement cellContent = data.Content;
								TableContent.CellBorder border = new TableContent.CellBorder( GetBorders( cellContent.SourceNode, BorderTarget.Cell, (Side)(-1) ) );
								// Получаем все колонки, которые занимает эта ячейка
								for( int i4 = data.Row + i3; i4 < data.Row + i3 + data.RowSpan; i4++ )
								{
									for( int i5 = data.Column; i5 < data.Column + data.ColumnSpan; i5++ )
									{
										table.CellBorders[ i4, i5 ] = border;
									}
								}

								data.MinWidth = double.NaN;
								data.MaxWidth = double.NaN;

								// Ширина
								LengthAttribute cellWidth = cellContent.SourceNode.Attributes.Get( 868 ) as LengthAttribute;
								if( ( cellWidth != null ) )
								{
									data.Width = cellWidth.DistributeLength( this, null, false );
								}

								// Свойства выравнивания по вертикали
								AttributeValue verticalAlign = cellContent.SourceNode.Attributes.Get( 854 ) ?? cellContent.SourceNode.Attributes.Get( 845 );
								if( verticalAlign == null )
								{
									data.VerticalAlign = ContentEdge.Middle;
								}
								else
								{
									switch (verticalAlign.Type) {
										case 7:
											data.VerticalAlign = ContentEdge.Top;
											break;
										case 2:
											data.VerticalAlign = ContentEdge.Middle;
											break;
										case 8:
											data.VerticalAlign = ContentEdge.Bottom;
											break;
										case 1:
											data.VerticalAlign = ContentEdge.Baseline;
											break;
										default:
											data.VerticalAlign = ContentEdge.Top;
											break;
									}
								}
							}
						}
					}
					#endregion
				}
			}
		}

		/// <summary>
		/// Registers a row group's band and defaults. A group with no children adds nothing, though
		/// the caller still advances past its GroupRowCounts entry.
		/// </summary>
		private void AddRowGroup( TreeNode2 group, TableContent table, int groupIndex, int firstRow, Vector available )
		{
			if( group.Children != null && group.Children.Count > 0 )
			{
				Side side = (Side)(-1);
				// The first group gets Top and the group at the last GroupRowCounts index gets
				// Bottom. A single group gets Top only.
				if( groupIndex == 0 )
				{
					side = Side.Top;
				}
				else if( groupIndex == table.GroupRowCounts.Count - 1 )
				{
					side = Side.Bottom;
				}
				IMutableSideValues<Border> borders = GetBorders( group, BorderTarget.RowGroup, side );
				int rowCount = table.GroupRowCounts[ groupIndex ];
				TableContent.SpanInfo data = new TableContent.SpanInfo( firstRow, rowCount, borders );
				int i;
				// Every row in the group refers to the same SpanInfo.
				for( i = 0; i < rowCount; i++ )
				{
					table.RowBands[ firstRow + i ] = data;
				}
				KeyValuePair<AttributeName, AttributeValue>[] defaults = CollectCellDefaults( group );
				if( defaults != null )
				{
					ApplyCellDefaults( table, defaults, data.Start, data.Count, 0, table.Columns );
				}
			}
		}

		/// <summary>
		/// Adds one column entry covering its span count of slots, starting at columnIndex, and
		/// advances columnIndex past it.
		/// </summary>
		private void AddColumn( TreeNode2 column, TableContent table, ref int columnIndex, LengthAttribute width, Vector available, BorderTarget target )
		{
			// The span-count attribute must be an integer attribute, because it is cast directly.
			// Values below 1 count as 1.
			int i = ( (IntegerValue) column.Attributes[ NameTable.SpanCountAttribute ] ).Value;
			if( i < 1 )
			{
				i = 1;
			}

			LengthAttribute columnWidth = column.Attributes.Get( 868 ) as LengthAttribute;
			if( columnWidth != null )
			{
				// A column's own width replaces the width inherited from its group.
				width = columnWidth.DistributeLength( this, null, true );
			}

			// The span is cut off at the table's column count. With 5 columns, index 3 and span 4,
			// it covers 2.
			if( columnIndex + i > table.Columns )
			{
				i = ( table.Columns - columnIndex );
			}

			Side side = (Side)(-1);
			// The first column gets Left, and a span reaching the last column gets Right. A single
			// column spanning the whole table gets Left only.
			if( columnIndex == 0 )
			{
				side = Side.Left;
			}
			else if( columnIndex + i == table.Columns )
			{
				side = Side.Right;
			}

			IMutableSideValues<Border> borders = GetBorders( column, target, side );
			TableContent.Column data = new TableContent.Column( columnIndex, i, width, borders, column );
			int index = columnIndex;
			columnIndex = columnIndex + i;
			for( ; index < columnIndex; index++ )
			{
				table.ColumnArray[ index ] = data;
			}
		}

		/// <summary>
		/// Adds a column group and its columns. groupColumnIndex advances only through column
		/// groups, while columnIndex advances through every column.
		/// </summary>
		private void AddColumnGroup( TreeNode2 group, TableContent table, ref int groupColumnIndex, ref int columnIndex, Vector available )
		{
			// Без column-маркеров? Добавить по умолчанию
			if( group.Children == null || group.Children.Count == 0 )
			{
				// A childless group stands in for its own columns, with the ColumnGroup target. It
				// creates no group entry and advances groupColumnIndex by the same count.
				int start = columnIndex;
				AddColumn( group, table, ref columnIndex, null, available, BorderTarget.ColumnGroup );
				groupColumnIndex = groupColumnIndex + ( columnIndex - start );
				return;
			}

			LengthAttribute groupWidth = group.Attributes.Get( 868 ) as LengthAttribute;
			if( groupWidth != null )
			{
				// The group width is passed to each child column as its default width.
				groupWidth = groupWidth.DistributeLength( this, null, true );
			}

			int first = columnIndex;
			foreach( TreeNode2 column in group.Children )
			{
				AddColumn( column, table, ref columnIndex, groupWidth, available, BorderTarget.Column );
			}
			int count = columnIndex - first;
			// A group whose columns all fell beyond the table's width registers nothing.
			if( count == 0 )
			{
				return;
			}
			Side side = (Side)(-1);
			if( groupColumnIndex == 0 )
			{
				side = Side.Left;
			}
			else if( groupColumnIndex + count == table.Columns )
			{
				side = Side.Right;
			}
			IMutableSideValues<Border> borders = GetBorders( group, BorderTarget.ColumnGroup, side );
			TableContent.RowInfo data = new TableContent.RowInfo( groupColumnIndex, count, borders, group );
			int index = groupColumnIndex;
			groupColumnIndex = groupColumnIndex + count;
			for( ; index < groupColumnIndex; index++ )
			{
				table.ColumnGroups[ index ] = data;
			}
		}

		/// <summary>
		/// Gathers up to four default attributes into fixed slots, one per id. A repeated id keeps
		/// its last value.
		/// </summary>
		private static KeyValuePair<AttributeName, AttributeValue>[] CollectCellDefaults( TreeNode2 node )
		{
			var values = new KeyValuePair<AttributeName, AttributeValue>[ 4 ];
			var found = false;
			foreach( KeyValuePair<AttributeName, AttributeValue> attribute in node.Attributes )
			{
				switch( attribute.Key.Id )
				{
					case 845:
						found = true;
						values[ 0 ] = attribute;
						break;

					case 16:
						found = true;
						values[ 1 ] = attribute;
						break;
					
					case 150:
						values[ 2 ] = attribute;
						break;
					
					case 152:
						values[ 3 ] = attribute;
						break;
				}
			}
			// Only ids 845 and 16 make the set count. A node with just 150 or 152 returns null.
			if( !found )
			{
				return null;
			}
			return values;
		}

		/// <summary>
		/// Copies defaults onto the source node of each anchor cell in the given row and column
		/// rectangle. It writes only attributes the cell does not already have.
		/// </summary>
		private static void ApplyCellDefaults( TableContent table, KeyValuePair<AttributeName, AttributeValue>[] defaults, int firstRow, int rowCount, int firstColumn, int columnCount )
		{
			for( int row = firstRow; row < firstRow + rowCount; row++ )
			{
				for( int column = firstColumn; column < firstColumn + columnCount; column++ )
				{
					int offset;
					TableContent.Cell data = table.FindCell( row, column, out offset );
					if( data != null && ( data.Row + offset ) == row && data.Column == column )
					{
						TreeNode2 cellNode = data.Content.SourceNode;
						if( cellNode.Attributes.Get( 845 ) == null && defaults[ 0 ].Key != null )
						{
							cellNode.Attributes[ defaults[ 0 ].Key ] = defaults[ 0 ].Value;
						}
						// Slots 1 to 3 are copied only together, and only when the cell lacks
						// attribute 16 and slot 1 holds a value. So 150 and 152 are never applied
						// without 16.
						if( cellNode.Attributes.Get( 16 ) == null && defaults[ 1 ].Key != null )
						{
							for( int i = 1; i < 4; i++ )
							{
								if( defaults[ i ].Key != null )
								{
									cellNode.Attributes[ defaults[ i ].Key ] = defaults[ i ].Value;
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Scales an integer border value by the same factor used for one rule unit. A value of 2
		/// with a factor of 0.75 gives 1.5.
		/// </summary>
		private double GetBorderWidth( IntegerValue border )
		{
			double result = border.Value;
			return result * GetScaledValue( AttributeKind.Absolute3, AttributeKind.Absolute2, null );
		}

		/// <summary>
		/// Builds the table's outer borders. It also fills the shared cell and rule sets that
		/// GetBorders hands out.
		/// </summary>
		private IMutableSideValues<Border> BuildTableBorders( TreeNode2 node, bool separated )
		{
			BorderCollection collection = ( (TableFormatter) style ).borders;
			IMutableSideValues<Border> borders = collection.Resolve( node, this, false );

			IntegerValue borderAttribute = node.Attributes[ NameTable.BorderAttribute ] as IntegerValue;
			AttributeValue frame = node.Attributes.Get( 312 );// border
			double borderWidth = double.NaN;

			double unit = GetScaledValue( AttributeKind.Absolute3, AttributeKind.Absolute2, null );

			if( borderAttribute != null )
			{
				borderWidth = GetBorderWidth( borderAttribute );
			}
			else if( frame != null )
			{
				// A frame attribute without a border attribute implies a width of one unit.
				borderWidth = 1 * unit;
			}

			ColorValue color;
			{
				double[] clrVals = new double[ 3 ];
				color = new ColorValue( SRgbColorSpace.Instance, clrVals );
			}

			Border outer = null;

			// The identity test against the shared EmptyInsets instance means no styled border
			// applied. Only then do the border and frame attributes produce an outer border.
			if( ReferenceEquals( borders, ContentMargins.EmptyInsets ) && !double.IsNaN( borderWidth ) && borderWidth > 0 )
			{
				if( separated )
				{
					outer = new Border( borderWidth, color, BorderStyle.Outset, false );
				}
				else
				{
					outer = new Border( borderWidth, color, BorderStyle.Ridge, false );
				}
			}

			if( outer != null )
			{
				// With no frame, all four sides get the outer border. Frame types pick one side, a
				// pair of sides, all sides, or none (type 1). Types not listed keep the resolved
				// borders.
				if( frame == null )
				{
					borders = new SideMap<Border>( outer, outer );
				}
				else switch( frame.Type )
				{
					case 2:
						borders = new SideMap<Border>( Border.Empty, Border.Empty, Border.Empty, outer );
						break;
					case 3:
						borders = new SideMap<Border>( Border.Empty, outer, Border.Empty, Border.Empty );
						break;
					case 8:
					case 9:
						borders = new SideMap<Border>( outer, outer );
						break;
					case 4:
						borders = new SideMap<Border>( Border.Empty, outer, Border.Empty, outer );
						break;
					case 6:
						borders = new SideMap<Border>( outer, Border.Empty, Border.Empty, Border.Empty );
						break;
					case 7:
						borders = new SideMap<Border>( Border.Empty, Border.Empty, outer, Border.Empty );
						break;
					case 1:
						borders = new SingleValue<Border>( Border.Empty );
						break;
					case 5:
						borders = new SideMap<Border>( outer, Border.Empty, outer, Border.Empty );
						break;
				}
			}

			Border rule;
			// Rules are one unit wide: inset when separated, and solid in the forward color when
			// collapsed.
			if( separated )
			{
				rule = new Border( unit, color, BorderStyle.Inset, false );
			}
			else
			{
				rule = new Border( unit, color.Forward, BorderStyle.Solid, false );
			}

			switch( rulesMode )
			{
				case -1:
					cellBorders = new SingleValue<Border>( Border.Empty );
					break;
				case 0:
				case 3:
					rowRules = new SideMap<Border>( Border.Empty, rule, Border.Empty, rule );
					columnRules = new SideMap<Border>( rule, Border.Empty, rule, Border.Empty );
					break;
				case 1:
					columnRules = new SideMap<Border>( rule, Border.Empty, rule, Border.Empty );
					break;
				case 2:
					rowRules = new SideMap<Border>( Border.Empty, rule, Border.Empty, rule );
					break;
				default:
					// Cell borders in the default case need an explicit positive border attribute.
					// A frame alone gives the table an outer border but empty cell borders.
					if( borderAttribute != null && borderWidth > 0 )
					{
						cellBorders = new SideMap<Border>( rule, rule );
					}
					else
					{
						cellBorders = new SingleValue<Border>( Border.Empty );
					}
					break;
			}

			return borders;
		}

		/// <summary>
		/// Returns the node's styled borders. Only when they are the shared empty insets does it
		/// substitute the table's cell or rule set for the given target.
		/// </summary>
		private IMutableSideValues<Border> GetBorders( TreeNode2 node, BorderTarget target, Side side  )
		{
			BorderCollection collection = ( (TableFormatter) style ).borders;
			IMutableSideValues<Border> borders = collection.Resolve( node, this, false );

			if( ReferenceEquals( borders, ContentMargins.EmptyInsets ) )
			{
				// К этой ячейке применены стандартные стили, 
				// подменяем на кэшированные
				switch( target )
				{
					case BorderTarget.Cell:
						if( cellBorders != null )
						{
							return cellBorders;
						}
						break;

					case BorderTarget.Column:
						if( columnRules != null )
						{
							// Column rules reach single columns in modes 0, 1 and 3. Column groups
							// receive them only in mode 3.
							if( rulesMode == 0 || rulesMode == 1 || rulesMode == 3 )
							{
								switch( side )
								{
									case (Side) ( -1 ):
										return columnRules;

									case Side.Left:
										{
											// At the table's left or right edge a clone drops the
											// outer rule, so the shared columnRules map stays
											// unchanged for other columns.
											IMutableSideValues<Border> copy = columnRules.Clone( false );
											copy[ Side.Left ] = null;
											return copy;
										}
									case Side.Right:
										{
											IMutableSideValues<Border> copy = columnRules.Clone( false );
											copy[ Side.Right ] = null;
											return copy;
										}
									default:
										// A column target accepts only Left, Right or no side. Any
										// other side throws.
										throw new InvalidOperationException( "Invalid side for column case" );
								}
							}
						}
						break;
					case BorderTarget.ColumnGroup:
						if( columnRules != null && rulesMode == 3 )
						{
							switch( side )
							{
								case (Side) ( -1 ):
									return columnRules;

								case Side.Left:
									{
										IMutableSideValues<Border> copy = columnRules.Clone( false );
										copy[ Side.Left ] = null;
										return copy;
									}
								case Side.Right:
									{
										IMutableSideValues<Border> copy = columnRules.Clone( false );
										copy[ Side.Right ] = null;
										return copy;
									}
								default:
									throw new InvalidOperationException( "Invalid side for column case" );
							}
						}
						break;
					case BorderTarget.Row:
						if( rowRules != null )
						{
							// Row rules reach rows in modes 0 and 2, and row groups in modes 2 and
							// 3. A clone again drops the top or bottom rule at the table's edges.
							if( rulesMode == 0 || rulesMode == 2 )
							{
								switch( side )
								{
									case (Side) ( -1 ):
										return rowRules;

									case Side.Bottom:
										{
											IMutableSideValues<Border> copy = rowRules.Clone( false );
											copy[ Side.Bottom ] = null;
											return copy;
										}
									case Side.Top:
										{
											IMutableSideValues<Border> copy = rowRules.Clone( false );
											copy[ Side.Top ] = null;
											return copy;
										}
									default:
										throw new InvalidOperationException( "Invalid side for column case" );
								}
							}
						}
						break;
					case BorderTarget.RowGroup:
						if( rowRules != null )
						{
							if( rulesMode == 2 || rulesMode == 3 )
							{
								switch( side )
								{
									case (Side) ( -1 ):
										return rowRules;

									case Side.Bottom:
										{
											IMutableSideValues<Border> copy = rowRules.Clone( false );
											copy[ Side.Bottom ] = null;
											return copy;
										}
									case Side.Top:
										{
											IMutableSideValues<Border> copy = rowRules.Clone( false );
											copy[ Side.Top ] = null;
											return copy;
										}
									default:
										throw new InvalidOperationException( "Invalid side for column case" );
								}
							}
						}
						break;
				}
			}

			return borders;
		}

		/// <summary>
		/// Builds and caches image sizing data. The cached object is stored under AxisLayoutKey
		/// before it is filled, and later calls return it directly.
		/// </summary>
		protected override CellLayout.AxisLayout CreateAxisLayout( IMutableSideValues<AxisLength> lengths )
		{
			CellLayout.AxisLayout data = GetData<CellLayout.AxisLayout>( DataKey.AxisLayoutKey, null );
			if( data != null )
			{
				return data;
			}

			DataKey.Key<CellLayout.AxisLayout> key = DataKey.AxisLayoutKey;
			TreeNode2 node = Content2.SourceNode;

			data = new CellLayout.AxisLayout();
			data.IsStretched = false;

			SetData( key, data );

			// Image data comes only from nodes with code 362 or 519. Any other node, or one with
			// no image attribute, throws.
			if( node.Name.Code == 362 || node.Name.Code == 519 )
			{
				//Свойства изображения
				Dalronia.Xml.Alignment.Attributes.ImageAttribute image = node.Attributes[ NameTable.SourceAttribute ] as Dalronia.Xml.Alignment.Attributes.ImageAttribute;
				if( image != null )
				{
					data.Font = image.Image;
				}
			}

			if( data.Font == null )
			{
				throw new InvalidOperationException( "no image" );
			}

			data.Extents = new SideMap<CellLayout.AxisLayout.TrackExtent>( new CellLayout.AxisLayout.TrackExtent(), new CellLayout.AxisLayout.TrackExtent() );
			PageBounds bounds = data.Font.Value;

			// The image's intrinsic width and height are kept as each axis's Minimum. The limits
			// below are divided by them.
			data.Extents[ Span.Left ].Minimum = bounds.Width;
			data.Extents[ Span.Left ].Width = new LengthValue( 0, AttributeKind.Relative2 );

			data.Extents[ Span.Top ].Minimum = bounds.Height;
			data.Extents[ Span.Top ].Width = new LengthValue( 0, AttributeKind.Relative2 );

			AxisLength horizontal = new AxisLength( double.NaN, 1, double.NaN );

			AxisLength horizontalLength = lengths[ Span.Left ];
			if( !double.IsNaN( horizontalLength.Optimum ) )
			{
				// Limits are scale factors, not lengths. A requested width of 100 on an image 200
				// wide gives an optimum of 0.5.
				horizontal.Optimum = horizontalLength.Optimum / data.Extents[ Span.Left ].Minimum;
			}
			if( !double.IsNaN( horizontalLength.Minimum ) )
			{
				horizontal.Minimum = horizontalLength.Minimum / data.Extents[ Span.Left ].Minimum;
			}
			if( !double.IsNaN( horizontalLength.Maximum ) )
			{
				horizontal.Maximum = horizontalLength.Maximum / data.Extents[ Span.Left ].Minimum;
			}

			AxisLength vertical = new AxisLength( double.NaN, 1, double.NaN );

			AxisLength verticalLength = lengths[ Span.Top ];
			if( !double.IsNaN( verticalLength.Optimum ) )
			{
				vertical.Optimum = verticalLength.Optimum / data.Extents[ Span.Top ].Minimum;
			}
			if( !double.IsNaN( verticalLength.Minimum ) )
			{
				vertical.Minimum = verticalLength.Minimum / data.Extents[ Span.Top ].Minimum;
			}
			if( !double.IsNaN( verticalLength.Maximum ) )
			{
				vertical.Maximum = verticalLength.Maximum / data.Extents[ Span.Top ].Minimum;
			}

			// When only one axis is given, the other copies its factors and IsStretched is set.
			// Width 100 of 200 then also scales a 150-high image to 75.
			if( verticalLength.IsNaN && !horizontalLength.IsNaN )
			{
				vertical.Minimum = horizontal.Minimum;
				vertical.Optimum = horizontal.Optimum;
				vertical.Maximum = horizontal.Maximum;
				data.IsStretched = true;
			}
			else if( !verticalLength.IsNaN && horizontalLength.IsNaN )
			{
				horizontal.Minimum = vertical.Minimum;
				horizontal.Optimum = vertical.Optimum;
				horizontal.Maximum = vertical.Maximum;
				data.IsStretched = true;
			}

			horizontal.ClampValue();
			vertical.ClampValue();

			data.Extents[ Span.Left ].Limits = horizontal;
			data.Extents[ Span.Top ].Limits = vertical;
			return data;
		}

		/// <summary>
		/// Containers with code 362 clip to their own rectangle, taken from the base extents in the
		/// block's writing mode. Other blocks get no clip.
		/// </summary>
		protected override Dalronia.Drawing.Graphics.ClipRegion CreateOutline( PointD origin )
		{
			if( Definition.Type == ElementKind.Container && Content2 != null && Content2.SourceNode.Name.Code == 362 )
			{
				Dalronia.Drawing.Graphics.ClipRegion result = new Dalronia.Drawing.Graphics.ClipRegion();
				Dalronia.Drawing.Graphics.ClipPath<double> data = new Dalronia.Drawing.Graphics.ClipPath<double>();
				PageBounds bounds = Extents.BaseValues.ToBounds( origin, SideNames.Create( 0, Span.WritingMode ) );
				data.LineTo( bounds.Left, bounds.Bottom, bounds.Right, bounds.Top );
				result.Items.Add( data );
				return result;
			}
			return null;
		}

		/// <summary>
		/// Collects the requested sizes on both axes for nodes with flag bit 4096. Every other node
		/// gets NaN on both axes.
		/// </summary>
		public override IMutableSideValues<AxisLength> GetAnchorOffsets()
		{
			// Суммарное (дополнительное) смещение блока 
			TreeNode2 node = ( Content2 == null ) ? null : Content2.SourceNode;
			if( node != null && ( node.Flags & 4096 ) != 0 )
			{
				IMutableSideValues<AxisLength.PrioritizedInterval> builders = new SideMap<AxisLength.PrioritizedInterval>( new AxisLength.PrioritizedInterval( double.NaN ), new AxisLength.PrioritizedInterval( double.NaN ) );

				// Code 5004 ignores its attributes and fixes the Left axis at 0, precedence 3, for
				// optimum, minimum and maximum.
				if( node.Name.Code == 5004 )
				{
					builders[ Span.Left ].Set( 0, 3, true, true, true );
					return new SideMap<AxisLength>( builders[ Side.Left ].Create(), builders[ Side.Top ].Create() );
				}

				// Each attribute id feeds one axis, with its own optimum, minimum and maximum
				// flags and precedence. 868, read as a width elsewhere in this class, sets all
				// three on the Left axis.
				foreach( KeyValuePair<AttributeName, AttributeValue> attribute in node.Attributes )
				{
					switch (attribute.Key.Id) {
						case 339:
							ReadDimension( attribute, node, builders[ Span.Top ], true, true, true, 3, Span.Top );
							break;
						case 483:
							ReadDimension( attribute, node, builders[ Span.Top ], false, false, true, 4, Span.Top );
							break;
						case 484:
							ReadDimension( attribute, node, builders[ Span.Left ], false, false, true, 4, Span.Left );
							break;
						case 498:
							ReadDimension( attribute, node, builders[ Span.Left ], true, false, false, 4, Span.Left );
							break;
						case 702:
							// Attribute 702 counts only on nodes whose local name id is 344.
							if( node.Name.LocalName.Id == 344 )
								ReadDimension( attribute, node, builders[ Span.Top ], true, true, true, 0, Span.Top );
							break;
						case 497:
							ReadDimension( attribute, node, builders[ Span.Top ], true, false, false, 4, Span.Top );
							break;
						case 868:
							ReadDimension( attribute, node, builders[ Span.Left ], true, true, true, 3, Span.Left );
							break;
					}
				}

				return new SideMap<AxisLength>( builders[ Side.Left ].Create(), builders[ Side.Top ].Create() );
			}
			return new SideMap<AxisLength>( new AxisLength( double.NaN ), new AxisLength( double.NaN ) );
		}

		/// <summary>
		/// Type 2 sets the chosen bounds to NaN. Type -1 sets them to the absolute length resolved
		/// for the side. Other types leave the builder unchanged.
		/// </summary>
		public void ReadDimension( KeyValuePair<AttributeName, AttributeValue> attribute, TreeNode2 node, AxisLength.PrioritizedInterval builder, bool optimum, bool minimum, bool maximum, int precedence, Side side )
		{
			AttributeValue value = attribute.Key.GetEffectiveValue( node, attribute.Value );
#region if #1
			if( value != null )
			{
				switch( value.Type )
				{
					case 2://auto
						builder.Set( double.NaN, precedence, optimum, minimum, maximum );
						break;
					case -1:
						builder.Set( ( (LengthAttribute) value ).GetLength( AttributeKind.Absolute2, this, 2048 | ( (int) side | 1024 ) ), precedence, optimum, minimum, maximum );
						break;
				}
			}
#endregion
		}

		/// <summary>
		/// Returns 2 in the same case GetAnchorOffsets handles specially, and -1 otherwise.
		/// </summary>
		protected override int GetDisplayAlign()
		{
			TreeNode2 node = ( Content2 == null ) ? null : Content2.SourceNode;
			if( node != null && node.Name.Code == 5004 && ( ( node.Flags & 4096 ) != 0 ) )
			{
				return 2;
			}
			return -1;
		}

		/// <summary>
		/// Only table bodies and rows get a vertical alignment kind. Types 8, 2 and 7, which
		/// LayoutContent maps to Bottom, Middle and Top, give 2, 1 and 0.
		/// </summary>
		protected override int GetAlignKind()
		{
			if( Content2 == null ) return 0;

			TreeNode2 node = Content2.SourceNode;
			if( node == null ) return 0;

			AttributeValue alignValue;
			switch( node.Name.Code )
			{
				case 800:// fo:table-body
				case 816:// fo:table-row
					alignValue = Schema.VerticalAlign.GetEffectiveValue( Content2.SourceNode ) ?? Content2.SourceNode.Attributes.Get( 845 );
					if( alignValue != null )
					{
						switch( alignValue.Type )
						{
							case 8:
								return 2;
							case 2:
								return 1;
							case 7:
								return 0;
							default:
								return 0;
						}
					}
					// A body or row with no alignment value counts as 1.
					return 1;
			}
			return 0;
		}

		/// <summary>
		/// The effective text indent must be a length attribute, because it is cast directly. A NaN
		/// length gives zero.
		/// </summary>
		protected override double GetLeadingSpace()
		{
			AttributeValue indent = Schema.TextIndent.GetEffectiveValue( SourceNode );
			if( indent != null )
			{
				double length = ( (LengthAttribute) indent ).GetLength( AttributeKind.Absolute2, this, 2048 );
				if( !double.IsNaN( length ) )
				{
					return length;
				}
			}
			return 0;
		}

		/// <summary>
		/// Maps text alignment to a span offset code. Missing values fall back to attribute 16 for
		/// the listed codes.
		/// </summary>
		protected override int GetSpanOffset( bool isFirst, bool isMiddle, bool isLast )
		{
			TreeNode2 node = SourceNode;

			AttributeValue alignValue = Schema.TextAlign.GetEffectiveValue( node );

			if( alignValue == null )
			{
				switch( node.Name.Code )
				{
					case 219:
					case 330:
					case 331:
					case 332:
					case 333:
					case 334:
					case 335:
					case 564:
						alignValue = node.Attributes.Get( 16 );
						if( alignValue == null )
						{
							return 0;
						}
						break;
					case 800:// fo:table-body
						alignValue = node.Attributes.Get( 16 );
						// Bodies return 0 and rows return 1 when attribute 16 is missing or of
						// type 15.
						if( alignValue == null || alignValue.Type == 15 )
						{
							return 0;
						}
						break;
					case 816:// fo:table-row
						alignValue = node.Attributes.Get( 16 );
						if( alignValue == null || alignValue.Type == 15 )
						{
							return 1;
						}
						break;
					default:
						return 0;
				}
			}

			// On first and last spans, Start counts as 0. On middle spans, Start falls through to
			// 3, so the same value gives 0 at the edges and 3 in between.
			if( isFirst || isLast )
			{
				switch( alignValue.Type )
				{
					case 4:// Start
					case 5:// Left
						return 0;
					case 2:// Center
						return 1;
					case 6:// End
						return 2;
				}
			}

			switch( alignValue.Type )
			{
				case 5:// Left
					return 0;
				case 2:// Center
					return 1;
				case 6:// End
					return 2;
				case 4:// Start
					return 3;
				default:
					return 0;
			}
		}

		/// <summary>
		/// Distributes the free space between extent and the current start-side content value to
		/// the start side, the end side, or both.
		/// </summary>
		protected override void ApplyExtent( LayoutState state, double extent )
		{
			if( Content2 == null )
			{
				base.ApplyExtent( state, extent );
				return;
			}

			TreeNode2 node = Content2.SourceNode;
			if( node == null )
			{
				base.ApplyExtent( state, extent );
				return;
			}

			// A table caption, as wide as its table (CellLayout.RefreshLayout), stands where its
			// table does.
			if( node.Name.Code == 135 && node.Parent != null && node.Parent.Name.Code == 780 )
			{
				node = node.Parent;
			}
			AttributeValue textAlign = Schema.TextAlign.GetEffectiveValue( node.Parent );
			AttributeValue align = node.Attributes.Get( 16 ); // "align"
			AttributeValue floatValue = Schema.Float.GetEffectiveValue( node );
			int mode = -1;

			if( floatValue != null )
			{
				switch( floatValue.Type )
				{
					case 1:
						mode = 1;
						break;
					case 2:
						mode = 2;
						break;
				}
			}

#region if #1
			if( mode == -1 && align != null )
			{
				// Without a float, the align attribute's raw type becomes the mode. Only types 1,
				// 2 and 3 choose a specific side; any other sends the space to the end.
				mode = align.Type;
			}
#endregion 

#region if #2
			if( mode == -1 && textAlign != null )
			{
				switch( textAlign.Type )
				{
					case 2:// Center
						mode = 3;
						break;
					case 5:// Left
						mode = 1;
						break;
					case 6:// End
						mode = 2;
						break;
				}
			}
#endregion

#region if #3
			if( mode == -1 )
			{
				base.ApplyExtent( state, extent );
				return;
			}
#endregion

			SideNames sides = Parent.Span;

			// An extent equal to the current start value returns without change and skips the base
			// call.
			if( extent != Extents.ContentValues.GetValue( sides.Start ) )
			{
				// With extent 300 and a content value of 200, half is 50. Centering adds 50 to
				// each side and currentRun moves by the same amounts.
				double half = ( extent - Extents.ContentValues.GetValue( sides.Start ) ) / 2;
				int code = node.Name.Code;
				if( code == 219 || code == 344 )
				{
					switch( mode )
					{
						case 1:
							Extents[ sides.End ] += half * 2;
							state.currentRun[ sides.End ] += half * 2;
							return;

						case 2:
							Extents[ sides.Start ] += half * 2;
							state.currentRun[ sides.Start ] += half * 2;
							return;

						case 3:// Center
							Extents[ sides.End ] += half;
							state.currentRun[ sides.End ] += half;

							Extents[ sides.Start ] += half;
							state.currentRun[ sides.Start ] += half;
							return;
					}
				}
				else if( code == 780 )
				{
					if( mode == 3 )
					{
						Extents[ sides.End ] += half;
						state.currentRun[ sides.End ] += half;

						Extents[ sides.Start ] += half;
						state.currentRun[ sides.Start ] += half;
						return;
					}
					if( mode == 2 )
					{
						Extents[ sides.Start ] += 2 * half;
						state.currentRun[ sides.Start ] += 2 * half;
						return;
					}
				}

				// Kinds or modes not handled above put all the free space on the end side.
				Extents[ sides.End ] += 2 * half;
				state.currentRun[ sides.End ] += 2 * half;
			}
		}

		/// <summary>
		/// Runs the base check, then applies the page-break-after value.
		/// </summary>
		public override void ValidateMode( ref LengthConstraint constraint )
		{
			base.ValidateMode( ref constraint );
			if( Content2 != null )
			{
				ApplyBreak( Schema.PageBreakAfter, ref constraint );
			}
		}

		/// <summary>
		/// Applies only the page-break-before value and does not call the base method.
		/// </summary>
		public override void FinalizeMode( ref LengthConstraint constraint )
		{
			if( Content2 != null )
			{
				ApplyBreak( Schema.PageBreakBefore, ref constraint );
			}
		}

		/// <summary>
		/// A page-break value on the stage boundary: always (2) breaks the page, left (4) and right
		/// (5) break to an even or an odd page.
		/// </summary>
		private void ApplyBreak( AttributeName key, ref LengthConstraint constraint )
		{
			AttributeValue value = key.GetEffectiveValue( SourceNode );
			switch( value.Type )
			{
				case 2:
					constraint.IsProportional = true;
					break;
				case 4:
					constraint.IsTrailing = true;
					break;
				case 5:
					constraint.IsLeading = true;
					break;
			}
		}

		/// <summary>
		/// Selects which shared rule set GetBorders may substitute for a node's empty default
		/// borders.
		/// </summary>
		private enum BorderTarget
		{
			Cell,
			Row,
			RowGroup,
			Column,
			ColumnGroup
		}
	}
}
