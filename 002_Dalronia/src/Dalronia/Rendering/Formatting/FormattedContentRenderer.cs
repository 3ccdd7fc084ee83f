/*
 * Provides shared rendering support for formatted document content when publishing. It reads a
 * package's font table into a lookup keyed by family name and face, and builds the default text
 * style along with the page and region layout contexts and box margins. Colors are resolved from
 * an element's type id and then adjusted in place by the element's child modifiers, using round
 * trips through HSL. Line-break opportunities are marked on shaped glyphs by a nested classifier,
 * which is built from the canvas's line-break settings and handed to every shaper that
 * CreateShaper makes. Only the constructor that takes a content root loads font faces; the one
 * that takes a package context does not.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Dalronia.Collections;
using Dalronia.Configuration;
using Dalronia.Drawing.Colors;
using Dalronia.Drawing.Graphics;
using Dalronia.Fonts;
using Dalronia.Formatting;
using Dalronia.Formatting.Contents;
using Dalronia.Formatting.Layout;
using Dalronia.IO;
using Dalronia.Packaging;
using Dalronia.Publisher;
using Dalronia.Publisher.Configuration;
using Dalronia.Publisher.Documents;
using Dalronia.Publisher.Output;
using Dalronia.Rendering.Formatting.Fonts;
using Dalronia.Spreadsheet;
using Dalronia.Spreadsheet.Attributes;
using Dalronia.Styling;
using Dalronia.Text;
using Dalronia.Xml;
using Dalronia.Xml.Attributes;
using Dalronia.Xml.Formatting;


namespace Dalronia.Rendering.Formatting {
	internal abstract class FormattedContentRenderer : IContentContainer {
		protected readonly PackageContext documentContext;
		internal int lineIndex;
		internal Dalronia.Publisher.Configuration.LineBreakSettings pageConfiguration;
		internal Dalronia.Xml.Formatting.FormatStyle.FormatInfo defaultStyle;
		internal ContentItem contentRoot;
		protected bool isBordered;
		protected CharacterClassifier characterClassifier;
		protected Dalronia.Xml.XmlNode documentRoot;
		protected bool isHidden;
		protected bool isRotated;
		protected bool isClipped;
		internal SectionSettings measureState = new SectionSettings();
		internal Stack<int> indentStack = new Stack<int>();
		internal Stack<Dalronia.Drawing.Paint.GraphicsState> styleStack = new Stack<Drawing.Paint.GraphicsState>();
		internal Collections.KeyValueMap<Xml.XmlNode, Publisher.Output.RenderOptions> elementObjects = new Collections.KeyValueMap<Xml.XmlNode, Publisher.Output.RenderOptions>();
		public double LineSpacingFactor = 1.4;

		/// <summary>
		/// Maps a family name and face to its font entry. LoadFontFaces fills it with
		/// Dictionary.Add, so a second entry for the same family and face throws ArgumentException.
		/// </summary>
		internal Dictionary<KeyValuePair<String, FontFace>, FontEntry> fontFaceTable = new Dictionary<KeyValuePair<String, FontFace>, FontEntry>();
		/// <summary>
		/// Maps a family name to an attribute value read from that font's child element with id
		/// 133. It is filled by LoadFontFaces with Add, so a family listed twice with that child
		/// throws.
		/// </summary>
		internal System.Collections.Generic.Dictionary<string, string> nameValues = new Dictionary<string, string>(); 
		public FormattedContentRenderer( IO.InputFile input, Publisher.Documents.IPublisherCanvas canvas, ExportOptions options, Publisher.PublishContext2 publishContext ) : base( input, canvas, options, publishContext ) {
		}

		/// <summary>
		/// The order of steps matters here. contentRoot must be set before LoadFontFaces, which
		/// enumerates its package. pageConfiguration must be read before the classifier is built,
		/// because the classifier takes its break characters from those settings.
		/// </summary>
		public FormattedContentRenderer( IO.InputFile input, Publisher.PublishContext2 publishContext, Publisher.Documents.IPublisherCanvas canvas, ContentItem contentRoot, ExportOptions options )
			: base( input, canvas, options, publishContext ) {
			this.contentRoot = contentRoot;
			this.pageConfiguration = (Publisher.Configuration.LineBreakSettings)canvas.Configuration.Entries[Dalronia.Configuration.ConfigurationKeys.LineBreakSettings];
			this.documentContext = contentRoot.Package.Context;
			this.LoadFontFaces();
			this.characterClassifier = new CharacterClassifier( this.pageConfiguration );
		}

		/// <summary>
		/// This constructor never sets contentRoot and never loads font faces, so fontFaceTable and
		/// nameValues stay empty unless a subclass fills them.
		/// </summary>
		public FormattedContentRenderer( IO.InputFile input, Publisher.PublishContext2 publishContext, Publisher.Documents.IPublisherCanvas canvas, ExportOptions options, PackageContext packageContext )
			: base( input, canvas, options, publishContext ) {
			this.pageConfiguration = (Publisher.Configuration.LineBreakSettings)canvas.Configuration.Entries[Dalronia.Configuration.ConfigurationKeys.LineBreakSettings];
			this.characterClassifier = new CharacterClassifier( this.pageConfiguration );
			this.documentContext = packageContext;
		}

		/// <summary>
		/// Uses the first content item of type FontTable found in the package and returns quietly
		/// if there is none. Each font element gives one family name. Each child whose local name
		/// id is one of the four face ids adds a FontEntry under (family, face), and those entries
		/// carry the child's relation id and key attributes. Requires contentRoot to be non-null.
		/// </summary>
		protected void LoadFontFaces() {
			ContentItem fontTable = null;
			foreach ( System.Collections.DictionaryEntry entry in contentRoot.Package )
				if ( ( (ContentItem)entry.Value ).Type == ContentType.FontTable ) {
					fontTable = (ContentItem)entry.Value;
					break;
				}
			if ( null == fontTable )
				return;
			foreach ( XmlNode font in fontTable.Root.Children ) {
				string familyName = font.Attributes[486542019].ToString();
				foreach ( XmlNode child in font.Children ) {
					switch ( child.Name.LocalName.Id ) {
						case 1422:
						FontFace face = FontFace.Regular;
						string relationId = ( child.Attributes[285214721].ToString() );
						string fontKey = ( child.Attributes[486540981].ToString() );
						FontEntry entry = new FontEntry( familyName, fontKey, relationId, face, fontTable );
						fontFaceTable.Add( new KeyValuePair<string, FontFace>( familyName, face ), entry );
						break;
						case 1416:
						face = FontFace.Bold;
						relationId = ( child.Attributes[285214721].ToString() );
						fontKey = ( child.Attributes[486540981].ToString() );
						entry = new FontEntry( familyName, fontKey, relationId, face, fontTable );
						fontFaceTable.Add( new KeyValuePair<string, FontFace>( familyName, face ), entry );
						break;
						case 1421:
						face = FontFace.Italic;
						relationId = ( child.Attributes[285214721].ToString() );
						fontKey = ( child.Attributes[486540981].ToString() );
						entry = new FontEntry( familyName, fontKey, relationId, face, fontTable );
						fontFaceTable.Add( new KeyValuePair<string, FontFace>( familyName, face ), entry );
						break;
						case 1417:
						face = FontFace.BoldItalic;
						relationId = ( child.Attributes[285214721].ToString() );
						fontKey = ( child.Attributes[486540981].ToString() );
						entry = new FontEntry( familyName, fontKey, relationId, face, fontTable );
						fontFaceTable.Add( new KeyValuePair<string, FontFace>( familyName, face ), entry );
						break;
						case 133:
						nameValues.Add( familyName, child.Attributes[486543851].ToString() );
						break;
						case 1418:
						break;
						case 1419:
						break;
						case 1420:
						break;
					}
				}
			}
		}

		public virtual ColorScheme DefaultStyleSheet {
			get { return null; }
		}



		public bool IsBordered {
			get { return isBordered; }
		}

		public bool IsHidden {
			get { return isHidden; }
		}

		public bool IsRotated {
			get { return isRotated; }
		}

		/// <summary>
		/// Concatenates the text of text-type grandchildren that sit under run-type children,
		/// looking exactly two levels deep. An element with no such runs yields an empty string.
		/// </summary>
		public string ExtractText( FormatElement element ) {
			StringBuilder sb = new StringBuilder();
			foreach ( FormatElement run in element.Children )
				if ( run.TypeId == 3354 )
					foreach ( FormatElement text in run.Children )
						if ( text.TypeId == 4207 ) {
							sb.Append( text.ToString() );
						}
			return sb.ToString();
		}

		/// <summary>
		/// True only when the source's first child is a TextNode whose text contains
		/// "FORMCHECKBOX". String.Contains is an ordinal, case-sensitive match, so any other casing
		/// returns false.
		/// </summary>
		public bool IsFormCheckbox( ContentNode node ) {
			return ( node.Source.Children.Count > 0 && node.Source.Children[0] is TextNode && ( (TextNode)node.Source.Children[0] ).Text.Contains( "FORMCHECKBOX" ) );
		}

		/// <summary>
		/// Center and any value not listed here both map to Middle.
		/// </summary>
		public BoxAlignment ToVerticalAlignment( Dalronia.Styling.VerticalAlignment alignment ) {
			switch ( alignment ) {
				case VerticalAlignment.Top:
				return BoxAlignment.Top;
				case VerticalAlignment.Bottom:
				return BoxAlignment.Bottom;
				case VerticalAlignment.Center:
				default:
				return BoxAlignment.Middle;
			}
		}
		#region PDFPublicationGenerator
		public PackageContext DocumentContext {
			get { return documentContext; }
		}

		public Dictionary<KeyValuePair<String, FontFace>,FontEntry> FontFaces {
			get { return fontFaceTable; }
		}

		public Xml.XmlNode DocumentElement {
			get { return documentRoot; }
		}
		#endregion

		/// <summary>
		/// Each shaper shares this renderer's single classifier, so every shaped run uses the same
		/// break-character rules.
		/// </summary>
		public override TextShaper CreateShaper() {
			return new ClassificationOperation( characterClassifier );
		}

		/// <summary>
		/// Only the node, the area, and the stacking and nesting flags affect the result. The box
		/// rectangle starts out empty.
		/// </summary>
		public virtual BorderDefaults CreateBox( XmlNode node, RenderContext area, bool stackHorizontal, bool stackVertical, bool isNested, bool isFloating, bool isInline, LayoutOptions options ) {
			Sides<Dalronia.Formatting.Margin> margins = BuildMargins( (ContentNode)node, area, stackHorizontal, stackVertical, isNested );

			return new BorderDefaults( area, new Rect(), margins );
		}

		/// <summary>
		/// Margins are resolved against the parent area's bounds, or against the area's own bounds
		/// when it has no parent. SuppressMargins takes precedence over stacking. When both stack
		/// flags are set, the horizontal case wins. Stacking turns the first two sides (horizontal)
		/// or the last two sides (vertical) into stacked margins with empty extents, and leaves the
		/// rest as zero-length margins.
		/// </summary>
		internal Sides<Dalronia.Formatting.Margin> BuildMargins( ContentNode node, RenderContext area, bool stackHorizontal, bool stackVertical, bool isNested ) {
			Placement context = (area.Parent ?? area).Bounds;
			if ( area.Behavior.SuppressMargins ) {
				return Sides<Dalronia.Formatting.Margin>.Create( context, new Dalronia.Formatting.LengthMargin( 0, false, true ), 
																	 new Dalronia.Formatting.LengthMargin( 0, false, true ), 
																	 new Dalronia.Formatting.LengthMargin( 0, false, true ), 
																	 new Dalronia.Formatting.LengthMargin( 0, false, true ) );
			}
			if ( stackHorizontal ) {
				return Sides<Dalronia.Formatting.Margin>.Create( context, new Dalronia.Formatting.StackedMargin( Extent.Empty ), 
																	  new Dalronia.Formatting.StackedMargin( Extent.Empty ), 
																	  new Dalronia.Formatting.LengthMargin( 0, false, true ), 
																	  new Dalronia.Formatting.LengthMargin( 0, false, true ) );
			} else if ( stackVertical ) {
				return Sides<Dalronia.Formatting.Margin>.Create( context, new Dalronia.Formatting.LengthMargin( 0, false, true ), 
																	  new Dalronia.Formatting.LengthMargin( 0, false, true ),
																	  new Dalronia.Formatting.StackedMargin( Extent.Empty ), 
																	  new Dalronia.Formatting.StackedMargin( Extent.Empty ) );
			}
			return Sides<Dalronia.Formatting.Margin>.Create( context, new Dalronia.Formatting.LengthMargin( 0, false, true ), 
																  new Dalronia.Formatting.LengthMargin( 0, false, true ), 
																  new Dalronia.Formatting.LengthMargin( 0, false, true ), 
																  new Dalronia.Formatting.LengthMargin( 0, false, true ) );

		}

		/// <summary>
		/// Runs only once, because it returns when the base builder already exists, so later calls
		/// keep the first defaults. The extent builders use 2147483647 (int.MaxValue) as their
		/// second bound. The text style extent starts at NaN rather than 0.
		/// </summary>
		protected internal override void InitializeFontDefaults() {
			if ( null != base.defaultTextStyleBuilder ) {
				return;
			}
			Collections.Set<Extent.Fixed> set = new Collections.Set<Extent.Fixed>();
			set.Add( (Extent.Fixed)Extent.Empty );
			Collections.Set<Extent.Data> set2 = new Collections.Set<Extent.Data>();
			set2.Add( Extent.DefaultData );
			Collections.Set<FontFamilySet> set3 = new Collections.Set<FontFamilySet>();
			Collections.Set<FontDescriptor> set4 = new Collections.Set<FontDescriptor>();
			Collections.Set<Text.TextStyle> set5 = new Collections.Set<Text.TextStyle>();
			base.defaultExtentBuilder = new Extent.Fixed.Builder( new Extent.Data.Builder( set2, new Extent.Data( 0, 2147483647 ) ), set, (Extent.Fixed)Extent.Create( 0, 2147483647, false ) );
			this.defaultStyle = new Xml.Formatting.FormatStyle.FormatInfo( null, new Collections.Set<FormatStyle>(), null, new Collections.Set<FormatRule>() );
			FontDescriptor.Builder obj = new FontDescriptor.Builder( set4, new FontFamilySet.Builder( set3 ) );
			Extent.Data.Builder obj2 = new Extent.Data.Builder( set2, new Extent.Data( Double.NaN, 2147483647 ) );
			Extent.Fixed.Builder obj3 = new Extent.Fixed.Builder( obj2, set, new Extent.Fixed( obj2.Current, false ) );
			base.defaultTextStyleBuilder = new Text.TextStyle.Builder( set5, null, obj3, obj, (Publisher.Configuration.PublisherSettings)canvas.Configuration.Entries[Dalronia.Configuration.ConfigurationKeys.PublisherSettings], 0.7443 );
			base.defaultTextStyleBuilder.LineHeightScale = 1.147;
			base.defaultTextStyleBuilder.FontDescriptor.Families.Add( "Calibri" );
			base.defaultTextStyleBuilder.FontSize = 9.96;
			base.defaultTextStyleBuilder.LetterSpacing = Double.NaN;
			base.defaultTextStyleBuilder.FontDescriptor.Scale = 100;
			base.defaultTextStyleBuilder.FontDescriptor.Style = FontStyle.Normal;
			base.defaultTextStyleBuilder.FontDescriptor.Stretch = FontStretch.Normal;
			// 0x190 is 400.
			base.defaultTextStyleBuilder.FontDescriptor.Weight = 0x190;
			base.defaultTextStyleBuilder.TextAlign = Text.TextAlign.Start;
			base.defaultTextStyleBuilder.TextDecoration = Text.TextDecoration.None;
			base.defaultTextStyleBuilder.WrapText = true;
			base.defaultTextStyleBuilder.Hyphenate = false;
			base.defaultTextStyleBuilder.TextFlow = Text.TextFlow.Start;
			base.defaultTextStyleBuilder.LineSpacing.Data.Set( 11.47, true, true, true, 1 );
			base.defaultTextStyleBuilder.AutoSpacing = false;
			// The created style is installed as the builder's Current before Reset. This leaves
			// the builder holding the default style that was just built.
			base.defaultTextStyle = base.defaultTextStyleBuilder.Create();
			base.defaultTextStyleBuilder.Current = base.defaultTextStyle;
			base.defaultTextStyleBuilder.Reset();
		}

		/// <summary>
		/// Builds a page-kind context over the body content and page bounds. Each edge's margin is
		/// copied from the header/footer set's page margins, so every edge in EdgeHelper.All must
		/// have an entry there.
		/// </summary>
		protected override LayoutArea CreateRootState( ContentGroup group, HeaderFooterSet headerFooters ) {
			RenderContext state = new RenderContext( this, (AreaKind)RenderKinds.Page, null, group.Body, headerFooters.PageBounds, headerFooters.Setup, null );
			state.Edges.MarginSides = new Sides<Dalronia.Formatting.Margin>();
			foreach ( Edge edge in EdgeHelper.All ) {
				state.Edges.Margins[edge] = new Dalronia.Formatting.LengthMargin( headerFooters.PageMargins[edge], false, false );
			}
			return state;
		}

		/// <summary>
		/// Region contexts inherit the parent's content and take their bounds and dock setting from
		/// the region.
		/// </summary>
		protected override LayoutArea CreateChildState( LayoutArea parent, PageRegion region ) {
			RenderContext state = new RenderContext( this, (AreaKind)RenderKinds.Region, parent, parent.Content, region.RegionBounds, null );
			state.SetValue<Dock>( AreaProperties.Dock, region.Dock );
			return state;
		}

		/// <summary>
		/// Modifiers are applied in child order, and each one mutates the same color, so a later
		/// modifier works on the result of an earlier one. Values are read from attribute 4587 as a
		/// length divided by 100000, so 50000 becomes 0.5. The Type == -1 check guards the cast to
		/// LengthAttribute. A modifier whose attribute is missing or has another type is skipped.
		/// </summary>
		private static void ApplyColorModifiers( FormatElement element, Dalronia.Drawing.Colors.ColorValue color ) {
			foreach ( FormatElement modifier in element.Children ) {
				NodeAttribute attribute;
				switch ( modifier.TypeId ) {
					case 112: {
					attribute = modifier.Attributes[4587];
					if ( attribute != null && attribute.Type == -1 ) {
						double alpha = ( (LengthAttribute)attribute ).GetLength( LengthUnit.None, null, null ) / 100000.0;
						// An alpha outside 0..1, or NaN, leaves the color unchanged.
						if ( !Double.IsNaN( alpha ) && alpha >= 0 && alpha <= 1 ) {
							color.Alpha = alpha;
						}
					}
					break;
					}
					case 4387: {
					attribute = modifier.Attributes[4587];
					if ( attribute != null && attribute.Type == -1 ) {
						double lum = ( (LengthAttribute)attribute ).GetLength( LengthUnit.None, null, null ) / 100000.0;
						ApplyLuminance( color, lum );
					}
					break;
					}
					case 3731: {
					attribute = modifier.Attributes[4587];
					if ( attribute != null && attribute.Type == -1 ) {
						double sat = ( (LengthAttribute)attribute ).GetLength( LengthUnit.None, null, null ) / 100000.0;
						if ( !Double.IsNaN( sat ) && sat >= 0 && sat <= 1 ) {
							Drawing.Imaging.Pixel pixel = new Drawing.Imaging.Pixel(), pixel2 = new Drawing.Imaging.Pixel();
							// Components are scaled to 0..255 and truncated, so 0.5 becomes 127,
							// and the final division by 255 gives about 0.498.
							pixel.Channel1 = (uint)( 0xff * color.Components[0] );
							pixel.Channel2 = (uint)( 0xff * color.Components[1] );
							pixel.Channel3 = (uint)( 0xff * color.Components[2] );
							Drawing.Imaging.ColorSpaces.Converter.Instance.FromArgb(
								new Drawing.Imaging.Pixel[] { pixel }, 0, Drawing.Imaging.PixelFormats.Format32bppArgb.Instance,
								new Drawing.Imaging.Pixel[] { pixel2 }, 0, Drawing.Imaging.ColorSpaces.Hsl.Instance, 1 );
							// Both HSL channels 2 and 3 are scaled by sat and capped at the color
							// space maximum. For example, with sat 0.5, a channel 2 of 200 becomes
							// 100 and a channel 3 of 180 becomes 90.
							pixel2.Channel2 = Math.Min( (uint)( pixel2.Channel2 * sat ), Drawing.Imaging.ColorSpaces.Hsl.Instance.MaxSaturation );
							pixel2.Channel3 = Math.Min( (uint)( pixel2.Channel3 * sat ), Drawing.Imaging.ColorSpaces.Hsl.Instance.MaxLightness );
							Drawing.Imaging.ColorSpaces.Converter.Instance.ToArgb(
								new Drawing.Imaging.Pixel[] { pixel2 }, 0, Drawing.Imaging.ColorSpaces.Hsl.Instance,
								new Drawing.Imaging.Pixel[] { pixel }, 0, Drawing.Imaging.PixelFormats.Format32bppArgb.Instance, 1 );
							color.Components[0] = pixel.Channel1 / 255d;
							color.Components[1] = pixel.Channel2 / 255d;
							color.Components[2] = pixel.Channel3 / 255d;
						}
					}
					break;
					}
					case 3613: {
					attribute = modifier.Attributes[4587];
					// Only applies when the color's space equals the ColorPalette instance.
					// Contrast has a lower bound of 0 but no upper bound, and only channel 2 is
					// changed, by a factor of 1 + contrast, capped at MaxSaturation.
					if ( attribute != null && attribute.Type == -1 &&
						 color.ColorSpace.Equals( Drawing.Colors.ColorPalette.Instance ) ) {
						double contrast = ( (LengthAttribute)attribute ).GetLength( LengthUnit.None, null, null ) / 100000.0;
						if ( !Double.IsNaN( contrast ) && contrast >= 0 ) {
							Drawing.Imaging.Pixel pixel = new Drawing.Imaging.Pixel(), pixel2 = new Drawing.Imaging.Pixel();
							pixel.Channel1 = (uint)( 0xff * color.Components[0] );
							pixel.Channel2 = (uint)( 0xff * color.Components[1] );
							pixel.Channel3 = (uint)( 0xff * color.Components[2] );
							Drawing.Imaging.ColorSpaces.Converter.Instance.FromArgb(
								new Drawing.Imaging.Pixel[] { pixel }, 0, Drawing.Imaging.PixelFormats.Format32bppArgb.Instance,
								new Drawing.Imaging.Pixel[] { pixel2 }, 0, Drawing.Imaging.ColorSpaces.Hsl.Instance, 1 );
							pixel2.Channel2 = Math.Max( 0u, Math.Min( (uint)( pixel2.Channel2 * ( 1 + contrast ) ), Drawing.Imaging.ColorSpaces.Hsl.Instance.MaxSaturation ) );
							Drawing.Imaging.ColorSpaces.Converter.Instance.ToArgb(
								new Drawing.Imaging.Pixel[] { pixel2 }, 0, Drawing.Imaging.ColorSpaces.Hsl.Instance,
								new Drawing.Imaging.Pixel[] { pixel }, 0, Drawing.Imaging.PixelFormats.Format32bppArgb.Instance, 1 );
							color.Components[0] = pixel.Channel1 / 255d;
							color.Components[1] = pixel.Channel2 / 255d;
							color.Components[2] = pixel.Channel3 / 255d;
						}
					}
					break;
					}
				}
			}
		}


		/// <summary>
		/// Does nothing for a null color, a NaN value, or a value outside 0..1. Otherwise it scales
		/// HSL channel 2 by luminance and channel 3 by 2 - luminance, each capped at its maximum.
		/// With luminance 0.5, channel 2 at 200 becomes 100 and channel 3 at 100 becomes 150.
		/// </summary>
		internal static void ApplyLuminance( Dalronia.Drawing.Colors.ColorValue color, double luminance ) {
			if ( color == null ) {
				return;
			}
			if ( Double.IsNaN( luminance ) ) {
				return;
			}
			if ( luminance >= 0 && luminance <= 1 ) {
				Drawing.Imaging.Pixel pixel = new Drawing.Imaging.Pixel(), pixel2 = new Drawing.Imaging.Pixel();
				pixel.Channel1 = (uint)( 0xff * color.Components[0] );
				pixel.Channel2 = (uint)( 0xff * color.Components[1] );
				pixel.Channel3 = (uint)( 0xff * color.Components[2] );
				Drawing.Imaging.ColorSpaces.Converter.Instance.FromArgb(
					new Drawing.Imaging.Pixel[] { pixel }, 0, Drawing.Imaging.PixelFormats.Format32bppArgb.Instance,
					new Drawing.Imaging.Pixel[] { pixel2 }, 0, Drawing.Imaging.ColorSpaces.Hsl.Instance, 1 );
				pixel2.Channel2 = Math.Min( (uint)( pixel2.Channel2 * luminance ), Drawing.Imaging.ColorSpaces.Hsl.Instance.MaxSaturation );
				pixel2.Channel3 = Math.Min( (uint)( pixel2.Channel3 * ( 2 - luminance ) ), Drawing.Imaging.ColorSpaces.Hsl.Instance.MaxLightness );
				Drawing.Imaging.ColorSpaces.Converter.Instance.ToArgb(
					new Drawing.Imaging.Pixel[] { pixel2 }, 0, Drawing.Imaging.ColorSpaces.Hsl.Instance,
					new Drawing.Imaging.Pixel[] { pixel }, 0, Drawing.Imaging.PixelFormats.Format32bppArgb.Instance, 1 );
				color.Components[0] = pixel.Channel1 / 255d;
				color.Components[1] = pixel.Channel2 / 255d;
				color.Components[2] = pixel.Channel3 / 255d;
			}
		}

		/// <summary>
		/// Relies on a subclass overriding DefaultStyleSheet with a non-null scheme, because the
		/// base property returns null and its Colors is dereferenced here.
		/// </summary>
		public ColorValue ParseColor( FormatElement element ) {
			return ParseColor( element, this.DefaultStyleSheet.Colors );

		}

		/// <summary>
		/// The type id picks the source: a scheme color looked up by the attribute's type, a named
		/// entry in the supplied dictionary, or a literal ColorAttribute (attribute type -4). Named
		/// and literal colors are cloned because ApplyColorModifiers mutates the color in place. An
		/// unknown id or a missing attribute returns null, and no modifiers run.
		/// </summary>
		public static ColorValue ParseColor( FormatElement element, System.Collections.Generic.Dictionary<string, ColorValue> colors ) {
			ColorValue result = null;
			switch( element.TypeId ) {
				case 3309: {
					NodeAttribute typeAttribute = element.Attributes[4587];
					if ( null != typeAttribute )
						result = SchemeColors.GetColor( typeAttribute.Type );
					break;
				}
				case 3652: {
					NodeAttribute valueAttribute = element.Attributes[4587];
					if ( null != valueAttribute && colors.TryGetValue( valueAttribute.ToString(), out result ) )
							result = result.Clone();
					break;
				}
				case 4032: {
					NodeAttribute valueAttribute = element.Attributes[4587];
					if ( null != valueAttribute && valueAttribute.Type == -4 )
						result = ( (Xml.Attributes.ColorAttribute)valueAttribute ).Color.Clone();
					break;
				}
					 
			}
			if ( result != null ) {
				ApplyColorModifiers( element, result );
			}
			return result;
		}

		/// <summary>
		/// Returns the widest leaf in the subtree. For example, a node whose children are leaves of
		/// width 30 and 50 returns 50. A leaf with no Source, or whose FormatElement style has
		/// Highlighted set, counts as 0. Non-leaf nodes ignore their own Width.
		/// </summary>
		protected double MeasureContentWidth( ContentNode node ) {
			double width = 0;
			if ( node.Children == null || node.Children.Count == 0 ) {
				if ( node.Source == null || ( (FormatElement)node.Source ).Style.Get<Boolean>( StyleKeys.Highlighted ) ) {
					return 0;
				}
				return node.Width;
			} else {
				foreach ( ContentNode item in node.Children ) {
					width = Math.Max( width, MeasureContentWidth( item ) );
				}
				return width;
			}
		}

		public virtual FormatStyle GetDocumentStyle() {
			return null;
		}

		#region Table

		/// <summary>
		/// Both entries are NaN. Subclasses can override this to supply real sizes.
		/// </summary>
		internal virtual ISides<BoundaryEntry> GetDefaultSize(Dalronia.Formatting.Contents.ContentNode node)
		{
			Sides<BoundaryEntry> paramSize = new Sides<BoundaryEntry>(new BoundaryEntry(double.NaN), new BoundaryEntry(double.NaN));
			return paramSize;
		}

		#endregion
		#region Line

		public virtual void GetGraphics( out GraphicsContext graphics, Location origin, LayoutArea area ) {
			graphics = null;
		}

		/// <summary>
		/// Assumes node.Source is a FormatElement. Any other source type makes the cast throw
		/// InvalidCastException.
		/// </summary>
		public virtual double GetLineSpacing( ContentNode node, AreaRows rows ) {
			Dalronia.Styling.Style style = ( (FormatElement)node.Source ).Style;
			return style.Get<double>( Keys.LineSpacing );
		}

		#endregion

		/// <summary>
		/// Adapter that passes the shaper's own Glyphs list to the renderer's shared classifier
		/// when classification is requested.
		/// </summary>
		private class ClassificationOperation : TextShaper {
			private CharacterClassifier characterClassifier;
			public ClassificationOperation( CharacterClassifier characterClassifier ) {
				this.characterClassifier = characterClassifier;
			}

			public override void ApplyClassification() {
				characterClassifier.ClassifyCharacters( Glyphs );
			}
		}

		protected class CharacterClassifier {
			private const BreakFlags LineBreakMask = (BreakFlags)0x78;
			private const BreakFlags ProhibitedBreakMask = (BreakFlags)0x20;

			/// <summary>
			/// Maps a code point to true when it is listed among the no-break-after characters, or
			/// to false when it is listed among the no-break-before characters.
			/// </summary>
			private readonly HashedStore<Boolean> breakRules;

			public CharacterClassifier( Publisher.Configuration.LineBreakSettings settings ) {
				this.breakRules = new HashedStore<Boolean>( settings.NoBreakBeforeCharacters.Length + settings.NoBreakAfterCharacters.Length );

				foreach ( char character in settings.NoBreakBeforeCharacters )
					this.breakRules.Set( character, false );
				foreach ( char character in settings.NoBreakAfterCharacters )
					this.breakRules.Set( character, true );
			}

			/// <summary>
			/// Works through glyphs in one pass, mostly editing the current glyph or the one before
			/// it. Glyphs flagged Preset skip only the category step; the code-point rules below
			/// still apply to them. After the loop, the last glyph always has its LineBreakMask
			/// bits cleared and gets BreakAfter.
			/// </summary>
			public void ClassifyCharacters( ValueList<Text.Shaping.GlyphInfo> glyphs ) {
				for (int i = 0; i < glyphs.Count; i++ ) {
					if ((glyphs.Items[i].Flags & BreakFlags.Preset) == 0) {
						switch (glyphs.Items[i].Category.Code) {
							case 1:
							case 2:
							case 9:
							case 0x10:
							glyphs.Items[i].Flags |= BreakFlags.SpaceBreak;
							break;
							case 0x7:
							// A run of category-7 glyphs advances i inside the loop. Every glyph
							// but the last gets NoBreak, and the last gets BreakAfter. For glyphs
							// at 0, 1 and 2, the first two are NoBreak, 2 is BreakAfter, and i
							// ends at 2, so the later rules in this iteration see only the run's
							// last glyph.
							while (i < glyphs.Count - 1 && glyphs.Items[i + 1].Category.Code == 0x7) {
								glyphs.Items[i++].Flags |= BreakFlags.NoBreak;
							}
							glyphs.Items[i].Flags |= BreakFlags.BreakAfter;
							break;
							case 0x1e:
							case 0x20:
							glyphs.Items[i].Flags |= BreakFlags.BreakAfter;
							break;
							default:
							glyphs.Items[i].Flags |= BreakFlags.NoBreak;
							break;
						}
					}
					Boolean keepWithNext;
					if ( breakRules.TryGetValue( glyphs.Items[i].CodePoint, out keepWithNext ) ) {
						// A no-break-after character has its own break bits replaced by NoBreak,
						// unless it is the last glyph. A no-break-before character instead forbids
						// the break on the glyph before it, unless that glyph is a space break or
						// the character is first.
						if ( keepWithNext ) {
							if ( i < glyphs.Count - 1 ) {
								glyphs.Items[i].Flags &= ~LineBreakMask;
								glyphs.Items[i].Flags |= BreakFlags.NoBreak;
							}
						} else if ( i > 0 && ( glyphs.Items[i - 1].Flags & BreakFlags.SpaceBreak ) == 0 ) {
							glyphs.Items[i - 1].Flags &= ~LineBreakMask;
							glyphs.Items[i - 1].Flags |= BreakFlags.NoBreak;
						}
					}
					// Applies only to the first glyph, and only when it carries LineStart.
					if ( i == 0 && ( glyphs.Items[i].Flags & BreakFlags.LineStart ) != 0 ) {
						int firstCode = glyphs.Items[i].CodePoint;
						if ( firstCode == 84 || firstCode == 163 ) {
							glyphs.Items[i].Flags &= ~LineBreakMask;
							glyphs.Items[i].Flags |= BreakFlags.BreakAfter;
						}
					}
					if ( i > 0 ) {
						int code = glyphs.Items[i].CodePoint;
						// Code point 46 turns a preceding code point 32 into a BreakAfter. Code
						// point 183 does the same to any preceding glyph that is not a space
						// break.
						if ( code == 46 ) {
							if ( glyphs.Items[i - 1].CodePoint == 32 ) {
								glyphs.Items[i - 1].Flags &= ~LineBreakMask;
								glyphs.Items[i - 1].Flags |= BreakFlags.BreakAfter;
							}
						} else if ( code == 183 ) {
							if ( ( glyphs.Items[i - 1].Flags & BreakFlags.SpaceBreak ) == 0 ) {
								glyphs.Items[i - 1].Flags &= ~LineBreakMask;
								glyphs.Items[i - 1].Flags |= BreakFlags.BreakAfter;
							}
						}
					}
					// Clears only the narrower ProhibitedBreakMask bits on the previous glyph
					// before adding BreakAfter, so its other mask bits are kept.
					if ( i > 0 && ( glyphs.Items[i].CodePoint == 666 ) ) {
						glyphs.Items[i - 1].Flags &= ~ProhibitedBreakMask;
						glyphs.Items[i - 1].Flags |= BreakFlags.BreakAfter;
					}
					// Both bounds are exclusive, so code points 19968 and 40959 themselves are not
					// affected.
					if (19968 < glyphs.Items[i].CodePoint && glyphs.Items[i].CodePoint < 40959 ) {
						glyphs.Items[i].Flags &= ~LineBreakMask;
						glyphs.Items[i].Flags |= BreakFlags.BreakAfter;
					}
				}
				if ( glyphs.Count > 0 ) {
					glyphs.Items[glyphs.Count - 1].Flags &= ~LineBreakMask;
					glyphs.Items[glyphs.Count - 1].Flags |= BreakFlags.BreakAfter;
				}
			}
		}
	}
}
