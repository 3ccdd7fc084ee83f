/*
 * Models a page sequence's masters and turns a page master into concrete page geometry. When
 * SetContents runs, PageSequence indexes its children by master name and its flow maps by target
 * flow; a lazily created default master, which warns whenever it is used, serves as the fallback.
 * PageMaster's cursor accepts every page and produces a ComputedPageLayout. That layout resolves
 * page width and height with fallbacks and warnings, reduces the page by the master's edge lengths
 * to get the content area, then sizes each region in two passes: first from its own edges or
 * extent, then trimming before, after, start and end regions against each other depending on a
 * precedence check. The results are stored as RegionPlacement objects keyed by region name.
 */
using IAttributeValue = Dalronia.Xml.FO.IAttributeValue;
using IPageMasterReference = Dalronia.Xml.FO.Core.PageMasters.IStepSource;
using ImageMarker = Dalronia.Xml.INamedAttribute;
using IElementFactory = Dalronia.Xml.FO.Formatting.ElementHandlerBase;
using System;
using System.Collections;
using Dalronia.Xml.ElementTree;
using Dalronia.Xml.FO.Formatting;
using Dalronia.Xml.FO.Flow.Iterators;
using Dalronia.Xml.FO.Borders;
using Dalronia.Xml.FO.Formatting.Elements;

namespace Dalronia.Xml.FO.Core.PageMasters
{
	internal class PageSequence : FoElement
	{
		/// <summary>
		/// Set only in SetContents, so the default master's warning path needs SetContents to have
		/// run first.
		/// </summary>
		private Dalronia.Core.ProgressTracker report;
		private PageMaster defaultMaster;
		/// <summary>
		/// Maps a master name to its child element; a later child with the same name replaces an
		/// earlier one.
		/// </summary>
		private Hashtable masters = new Hashtable();
		/// <summary>
		/// Maps a target flow name to its FlowMapElement, filled by SetContents.
		/// </summary>
		private Hashtable flowMaps = new Hashtable();

		public PageSequence( PropertyName name, IXmlElement parent, ElementContext context, System.Xml.IXmlLineInfo lineInfo )
			: base( name, parent, context, lineInfo )
		{
		}

		public Dalronia.Core.ProgressTracker Report
		{
			get { return report; }
		}

		/// <summary>
		/// A stored entry that is a PageMaster wins. Otherwise a non-empty name falls back to
		/// DefaultMaster and an empty name gives null, so a name mapped to a non-PageMaster
		/// reference also yields the default.
		/// </summary>
		public PageMaster FindPageMaster( PropertyName name )
		{
			if( masters.ContainsKey( name ) == true )
			{
				PageMaster pm = masters[name] as PageMaster;
				if( pm != null )
					return pm;
			}
			if( name.Name.Length > 0 )
				return DefaultMaster;
			return null;
		}

		/// <summary>
		/// Unlike FindPageMaster, this returns any stored reference kind, and it falls back to the
		/// default even for an empty name.
		/// </summary>
		public IPageMasterReference GetPageMasterReference( PropertyName name )
		{
			if( masters.ContainsKey( name ) == true )
				return masters[name] as IPageMasterReference;
			return DefaultMaster;
		}

		/// <summary>
		/// Walks the children twice: once to collect flow maps, and once to index every
		/// IPageMasterReference child by the Name of its master-name attribute. Children without
		/// that attribute are skipped.
		/// </summary>
		public override IXmlElement SetContents( IAttributeCollection attributes, IList children, Dalronia.Core.ProgressTracker tracker )
		{
			report = tracker;
			contents = children;

			// This loop reads contents only when a child list was given.
			if( contents != null )
				foreach( FoElement attr in contents )
					if( attr.Name == XslFoSchema.FlowMapElement )
					{
						FlowMapElement layout = attr as FlowMapElement;
						if( layout != null )
							flowMaps[layout.TargetFlowName] = layout;
					}

			if( children != null )
				foreach( FoElement ns in children )
					if( ns is IPageMasterReference )
					{
						ImageMarker at = ns[XslFoSchema.MasterNameAttribute] as ImageMarker;
						if( at != null )
							masters[at.Name] = ns;
					}
			return this;
		}

		/// <summary>
		/// An unknown flow name gets the shared implicit flow map rather than null.
		/// </summary>
		public FlowMapElement GetSimpleMaster( PropertyName flowName )
		{
			if( flowMaps.ContainsKey( flowName ) == true )
				return flowMaps[flowName] as FlowMapElement;
			return FlowMapElement.ImplicitFlowMap;
		}

		/// <summary>
		/// Created on first access and reused afterwards.
		/// </summary>
		public PageMaster DefaultMaster
		{
			get
			{
				if( defaultMaster == null )
				{
					defaultMaster = new DefaultPageMaster( this );
				}
				return defaultMaster;
			}
		}

		public static IElementFactory Parser
		{
			get { return new PageSequenceParser(); }
		}

		/// <summary>
		/// Master used when a name has no match. It has no context or line info, builds its own
		/// attribute set with master-name "#default", and adds a warning each time a layout is
		/// built from it.
		/// </summary>
		class DefaultPageMaster : PageMaster
		{

			public DefaultPageMaster( IXmlElement parent )
				: base( XslFoSchema.SimplePageMasterElement, parent, null, parent as FoElement )
			{
				attributeSet = new AttributeCollection2( XslFoSchema.AttributeTable );
				attributeSet[XslFoSchema.MasterNameAttribute] = new Name( "#default", parent.Owner.Factory.NameTable );
			}

			public override PageLayout CreateLayout( int pageNumber, FlowBox pageArea, FoOptions config, FoElement element )
			{
				// The warning text carries the location of the element being laid out, not of this
				// master.
				pageSequence.Report.Warnings.Add( new Dalronia.Core.Error( "Can not find page-master " + ErrorLocation.Create( element ).ToString(),
					"FO", ErrorLocation.Create( element ) ) );
				return base.CreateLayout( pageNumber, pageArea, config, element );
			}

		}

		class PageSequenceParser : IElementFactory
		{
			FoElement IElementFactory.Parse( PropertyName name, System.Xml.XmlReader reader, FoFactory factory, FoElement parent, ElementContext context, System.Xml.IXmlLineInfo lineInfo )
			{
				return factory.ParseElementContent( new PageSequence( name, parent, context, lineInfo ), parent, null ) as FoElement;
			}

			AlignmentContext IElementFactory.CreateBox( FoElement element, AlignmentContext alignment, LayoutState state )
			{
				return null;
			}
			ContentCursor IElementFactory.CreateCursor( FoElement element, ContentCursor cursor, LayoutState state )
			{
				return null;
			}
			Dalronia.Unicode.UnitKind IElementFactory.GetUnitKind( FoElement element )
			{
				return Dalronia.Unicode.UnitKind.None;
			}
			bool IElementFactory.IsBlockLevel( FoElement element )
			{
				return false;
			}
			bool IElementFactory.IsInlineLevel( FoElement element )
			{
				return false;
			}
			PropertyName IElementFactory.ElementName
			{
				get { return XslFoSchema.LayoutMasterSetElement; }
			}
		}
	}
	internal class PageMaster : FoElement,
		IPageMasterReference
	{
		/// <summary>
		/// Null when the parent is not a PageSequence, yet CreateLayout reads its Report.
		/// </summary>
		protected PageSequence pageSequence;
		public PageMaster( PropertyName name, IXmlElement parent, ElementContext context, System.Xml.IXmlLineInfo lineInfo )
			: base( name, parent, context, lineInfo )
		{
			pageSequence = parent as PageSequence;
		}
		public PageSequence Sequence
		{
			get { return pageSequence; }
		}
		public IPageMasterCursor CreateCursor()
		{
			return new PageMasterCursor( this );
		}
		public virtual PageLayout CreateLayout( int pageNumber, FlowBox pageArea, FoOptions config, FoElement element )
		{
			return new PageLayout.ComputedPageLayout( this, config, pageArea, pageSequence.Report );
		}

		public static IElementFactory Parser
		{
			get { return new PageMasterParser(); }
		}

		public class PageMasterCursor : IPageMasterCursor
		{
			internal PageMaster master;// owner
			public PageMasterCursor( PageMaster owner )
			{
				master = owner;
			}
			public IPageMasterCursor Clone()
			{
				return new PageMasterCursor( master );
			}
			/// <summary>
			/// Always true, so a cursor over a single master never runs out of pages.
			/// </summary>
			public bool MoveNext( bool firstPage, bool lastPage, bool blankPage, bool oddPage )
			{
				return true;
			}
			public PageLayout Current( int pageNumber, FlowBox pageArea, FoOptions config, FoElement element )
			{
				// A new layout is computed on every call; nothing is cached.
				return master.CreateLayout( pageNumber, pageArea, config, element );
			}
		}

		class PageMasterParser : IElementFactory
		{
			FoElement IElementFactory.Parse( PropertyName name, System.Xml.XmlReader reader, FoFactory factory, FoElement parent, ElementContext context, System.Xml.IXmlLineInfo lineInfo )
			{
				return factory.ParseElementContent( new PageMaster( name, parent, context, lineInfo ), parent, null ) as FoElement;
			}

			AlignmentContext IElementFactory.CreateBox( FoElement element, AlignmentContext alignment, LayoutState state )
			{
				return null;
			}
			ContentCursor IElementFactory.CreateCursor( FoElement element, ContentCursor cursor, LayoutState state )
			{
				return null;
			}
			Dalronia.Unicode.UnitKind IElementFactory.GetUnitKind( FoElement element )
			{
				return Dalronia.Unicode.UnitKind.None;
			}
			bool IElementFactory.IsBlockLevel( FoElement element )
			{
				return false;
			}
			bool IElementFactory.IsInlineLevel( FoElement element )
			{
				return false;
			}
			PropertyName IElementFactory.ElementName
			{
				get { return XslFoSchema.SimplePageMasterElement; }
			}
		}
	}
	/// <summary>
	/// The base layout has no geometry: each member returns null or does nothing, and
	/// ComputedPageLayout supplies the real values.
	/// </summary>
	internal class PageLayout
	{
		public virtual RegionPlacement GetRegion( PropertyName regionName )
		{
			return null;
		}

		public virtual void AddRegions( ArrayList regions )
		{
		}

		public virtual FlowBox PageBounds
		{
			get { return null; }
		}

		public virtual FlowBox ContentArea
		{
			get { return null; }
		}

		public virtual ICollection RegionNames
		{
			get { return null; }
		}

		public class ComputedPageLayout : PageLayout
		{
			private FlowBox pageBounds;
			private FlowBox contentArea;
			private PageMaster sourceMaster;
			/// <summary>
			/// Maps a region name to its RegionPlacement, filled at the end of the constructor.
			/// </summary>
			IDictionary regions = new Hashtable();

			public ComputedPageLayout( PageMaster master, FoOptions config, FlowBox pageArea, Dalronia.Core.ProgressTracker tracker )
			{
				// Length context for every measurement below, with em based on the configured font
				// size. Current is switched to each region so that source locations refer to the
				// element being measured.
				CurrentElementLengthContext oDefaultContext = new CurrentElementLengthContext();
				oDefaultContext.FontSize = config.Fonts.FontSize;
				oDefaultContext.Current = master;

				// Maps a region name to its region element, used to give each RegionPlacement its
				// source.
				Hashtable hashPage = new Hashtable();

				sourceMaster = master;

				IAttributeValue oWidth = null;
				IAttributeValue oHeight = null;

				// A master supplies its own page-width and page-height values; otherwise the first
				// available of pageArea, config.Page or 21 × 27.9 cm is used.
				if( master != null )
				{
					oWidth = master[XslFoSchema.PageWidth];
					oHeight = master[XslFoSchema.PageHeight];
				}
				else
					if( pageArea != null )
					{
						oWidth = new LengthValue( pageArea.Width, LengthValue.LengthUnit.Point );
						oHeight = new LengthValue( pageArea.Height, LengthValue.LengthUnit.Point );
					}
					else if( config != null )
					{
						oWidth = new LengthValue( config.Page.Width, LengthValue.LengthUnit.Point );
						oHeight = new LengthValue( config.Page.Height, LengthValue.LengthUnit.Point );
					}
					else
					{
						oWidth = new LengthValue( 21.0, LengthValue.LengthUnit.Centimeter );
						oHeight = new LengthValue( 27.9, LengthValue.LengthUnit.Centimeter );
					}

				// Type code 1 warns and continues as code 2. Code 2 takes pageArea's width when it
				// is a number, or else resolves config.Page.Width. Any other code resolves the
				// value itself. A NaN or non-positive result moves to the other branch: from
				// default to case 2, and from case 2 to default with 21 cm (595.3 pt at 28.3465 pt
				// per cm).
				double dWidth = double.NaN;
				switch( oWidth.Type )
				{
					case 2:
						{
							if( pageArea != null
								&& double.IsNaN( pageArea.Width ) == false )
								dWidth = pageArea.Width;
							else
							{
								oWidth = new LengthValue( config.Page.Width, LengthValue.LengthUnit.Point );
								LengthValue length = oWidth.ToLength( oDefaultContext, double.NaN );
								dWidth = length.GetPoints();
								if( double.IsNaN( dWidth ) || dWidth <= 0.0 )
								{
									if( oWidth.Type != 2 )
										tracker.Warnings.Add( new Dalronia.Core.Warning( "Invalid page-width specified for paginate output", "FO", ErrorLocation.Create( master ) ) );
									oWidth = new LengthValue( 21.0, LengthValue.LengthUnit.Centimeter );
									goto default;
								}
							}
							break;
						}
					case 1:
						tracker.Warnings.Add( new Dalronia.Core.Warning( "Indefinite page-width specified for paginate output", "FO", ErrorLocation.Create( master ) ) );
						goto case 2;
					default:
						{
							LengthValue length = oWidth.ToLength( oDefaultContext, double.NaN );
							dWidth = length.GetPoints();
							if( double.IsNaN( dWidth ) || dWidth <= 0.0 )
							{
								tracker.Warnings.Add( new Dalronia.Core.Warning( "Invalid page-width specified for paginate output", "FO", ErrorLocation.Create( master ) ) );
								goto case 2;
							}
						}
						break;
				}

				// Height follows the same steps as width, with 27.9 cm (about 790.9 pt) as the
				// last fallback.
				double dHeight = double.NaN;
				switch( oHeight.Type )
				{
					case 2:
						{
							if( pageArea != null
								&& double.IsNaN( pageArea.Height ) == false )
								dHeight = pageArea.Height;
							else
							{
								oHeight = new LengthValue( config.Page.Height, LengthValue.LengthUnit.Point );
								LengthValue length = oHeight.ToLength( oDefaultContext, double.NaN );
								dHeight = length.GetPoints();
								if( double.IsNaN( dHeight ) || dHeight <= 0.0 )
								{
									if( oHeight.Type != 2 )
										tracker.Warnings.Add( new Dalronia.Core.Warning( "Invalid page-height specified for paginate output", "FO", ErrorLocation.Create( master ) ) );
									oHeight = new LengthValue( 27.9, LengthValue.LengthUnit.Centimeter );
									goto default;
								}
							}
							break;
						}
					case 1:
						tracker.Warnings.Add( new Dalronia.Core.Warning( "Indefinite page-height specified for paginate output", "FO", ErrorLocation.Create( master ) ) );
						goto case 2;
					default:
						{
							LengthValue length = oHeight.ToLength( oDefaultContext, double.NaN );
							dHeight = length.GetPoints();
							if( double.IsNaN( dHeight ) || dHeight <= 0.0 )
							{
								tracker.Warnings.Add( new Dalronia.Core.Warning( "Invalid page-height specified for paginate output", "FO", ErrorLocation.Create( master ) ) );
								goto case 2;
							}
						}
						break;
				}

				// The page writing mode comes from pageArea when one is given, and is otherwise
				// RightUp.
				pageBounds = FlowBox.Create( 0.0, dWidth, dHeight, 0.0, pageArea == null ? Dalronia.Core.Orientation.RightUp : pageArea.WritingMode );

				// The content area starts from a clone of the page bounds and is then reduced by
				// the master's four edge lengths.
				contentArea = pageBounds.Clone();

				BoxEdges oExtent = new BoxEdges( pageBounds.WritingMode, master );

				// Left and right edges are resolved against the page width, and top and bottom
				// against the height; without config, each crop argument is 0.
				oExtent.Left.Init( oDefaultContext, dWidth, config == null ? 0.0 : config.Page.CropLeft, tracker );
				oExtent.Right.Init( oDefaultContext, dWidth, config == null ? 0.0 : config.Page.CropRight, tracker );
				oExtent.Top.Init( oDefaultContext, dHeight, config == null ? 0.0 : config.Page.CropTop, tracker );
				oExtent.Bottom.Init( oDefaultContext, dHeight, config == null ? 0.0 : config.Page.CropBottom, tracker );

				contentArea.Left -= oExtent.Left.Length;
				contentArea.Right -= oExtent.Right.Length;
				contentArea.Top -= oExtent.Top.Length;
				contentArea.Bottom -= oExtent.Bottom.Length;

				// Extents of the before, after, start and end regions, collected in the first pass
				// and applied in the second. A NaN before or after extent marks precedence type
				// code 2.
				double dBeforeExtent = 0;
				double dAfterExtent = 0;
				double dLeftExtent = 0;
				double dRightExtent = 0;

				Hashtable ohElements = new Hashtable();

				// get region extents and resize region-body
				// fix extents
				if( master != null && master.Contents != null )
				{
					// First pass: each region gets its own clone of the content area, shaped by
					// its kind. A region with an unrecognised element name keeps the full content
					// area.
					foreach( FoElement region in master.Contents )
					{
						// Without the filters.xml table (FilterMatrix) the whitespace between the
						// regions is kept as text children; only the regions are measured.
						if( region is Dalronia.Xml.FO.Formatting.Elements.TextElement ) continue;
						// Each non-text child must have a region-name attribute. Its Name is the
						// key in ohElements and hashPage, so of two regions with the same name,
						// only the later one is kept.
						PropertyName name = ( region[XslFoSchema.RegionNameAttribute] as ImageMarker ).Name;
						FlowBox oNewExtent = contentArea.Clone();

						oDefaultContext.Current = region;

						switch( region.Name.Name )
						{
							// The body is shrunk by its own four edge lengths, resolved against
							// the page size with no crop.
							case "region-body":
								{
									BoxEdges oExtent2 = new BoxEdges( pageBounds.WritingMode, region );

									oExtent2.Left.Init( oDefaultContext, dWidth, 0.0, tracker );
									oExtent2.Right.Init( oDefaultContext, dWidth, 0.0, tracker );
									oExtent2.Bottom.Init( oDefaultContext, dHeight, 0.0, tracker );
									oExtent2.Top.Init( oDefaultContext, dHeight, 0.0, tracker );

									oNewExtent.Left -= oExtent2.Left.Length;
									oNewExtent.Right -= oExtent2.Right.Length;
									oNewExtent.Top -= oExtent2.Top.Length;
									oNewExtent.Bottom -= oExtent2.Bottom.Length;

									break;
								}
							case "region-before":
								{
									// The extent is resolved against the page's main extent. A NaN
									// result warns and counts as 0 without reshaping the box.
									// Otherwise CrossEnd is set from CrossStart and the extent,
									// e.g. CrossStart 0 and extent 36 pt give CrossEnd 36.
									LengthValue oLength = region[XslFoSchema.ExtentAttribute].ToLength( oDefaultContext, pageBounds.MainExtent );
									dBeforeExtent = oLength.GetPoints();
									if( double.IsNaN( dBeforeExtent ) )
									{
										tracker.Warnings.Add( new Dalronia.Core.Warning( "Invalid extent specified.", "FO", ErrorLocation.Create( region ) ) );
										dBeforeExtent = 0;
									}
									else
									{
										oNewExtent.CrossEnd = -oNewExtent.CrossStart + dBeforeExtent;
									}

									// With precedence type code 2, the extent is recorded as NaN,
									// so the second pass narrows this region instead of the side
									// regions.
									if( region[XslFoSchema.PrecedenceAttribute].Type == 2 )
										dBeforeExtent = double.NaN;

									break;
								}
							case "region-after":
								{
									LengthValue oLength = region[XslFoSchema.ExtentAttribute].ToLength( oDefaultContext, pageBounds.MainExtent );
									dAfterExtent = oLength.GetPoints();
									if( double.IsNaN( dAfterExtent ) )
									{
										tracker.Warnings.Add( new Dalronia.Core.Warning( "Invalid extent specified.", "FO", ErrorLocation.Create( region ) ) );
										dAfterExtent = 0;
									}
									else
									{
										// Mirrors region-before on the other cross edge.
										oNewExtent.CrossStart = -oNewExtent.CrossEnd + dAfterExtent;
									}

									if( region[XslFoSchema.PrecedenceAttribute].Type == 2 )
										dAfterExtent = double.NaN;

									break;
								}
							// Start and end regions are sized the same way along the other axis
							// but have no precedence check, so their extents are always numbers
							// after this switch.
							case "region-start":
								{
									LengthValue oLength = region[XslFoSchema.ExtentAttribute].ToLength( oDefaultContext, pageBounds.MainExtent );
									dLeftExtent = oLength.GetPoints();
									if( double.IsNaN( dLeftExtent ) == false )
									{
										oNewExtent.End = -oNewExtent.Start + dLeftExtent;
									}
									else
									{
										tracker.Warnings.Add( new Dalronia.Core.Warning( "Invalid extent specified.", "FO", ErrorLocation.Create( region ) ) );
										dLeftExtent = 0;
									}

									break;
								}
							case "region-end":
								{
									dRightExtent = region[XslFoSchema.ExtentAttribute].ToLength( oDefaultContext, pageBounds.MainExtent ).GetPoints();
									if( double.IsNaN( dRightExtent ) == false )
									{
										oNewExtent.Start = -oNewExtent.End + dRightExtent;
									}
									else
									{
										tracker.Warnings.Add( new Dalronia.Core.Warning( "Invalid extent specified.", "FO", ErrorLocation.Create( region ) ) );
										dRightExtent = 0;
									}
									break;
								}
						}

						ohElements[name] = oNewExtent;
						hashPage[name] = region;
					}

					// Second pass, once every extent is known. Before and after regions with NaN
					// extents lose the start and end extents at their sides, and start and end
					// regions lose each before or after extent that is still a number. E.g. with a
					// before extent of 36 and no precedence, the start region's CrossStart drops
					// by 36.
					foreach( FoElement region in master.Contents )
					{
						if( region is Dalronia.Xml.FO.Formatting.Elements.TextElement ) continue;
						PropertyName name = ( region[XslFoSchema.RegionNameAttribute] as ImageMarker ).Name;
						FlowBox value = ohElements[name] as FlowBox;

						switch( region.Name.Name )
						{
							case "region-before":
								{
									if( double.IsNaN( dBeforeExtent ) )
									{
										value.Start -= dLeftExtent;
										value.End -= dRightExtent;
									}
									continue;
								}
							case "region-after":
								{
									if( double.IsNaN( dAfterExtent ) )
									{
										value.Start -= dLeftExtent;
										value.End -= dRightExtent;
									}
									continue;
								}
							case "region-start":
							case "region-end":
								{
									if( double.IsNaN( dBeforeExtent ) == false )
										value.CrossStart -= dBeforeExtent;
									if( double.IsNaN( dAfterExtent ) == false )
										value.CrossEnd -= dAfterExtent;
									continue;
								}
						}
					}
				}
				// Each stored box becomes a RegionPlacement, together with the shared page bounds
				// and the region element recorded under the same name.
				foreach( DictionaryEntry de in ohElements )
				{
					regions[de.Key] = new RegionPlacement( de.Key as PropertyName, de.Value as FlowBox, pageBounds, hashPage[de.Key] as FoElement );
				}
			}

			public override FlowBox PageBounds
			{
				get { return pageBounds; }
			}

			public override FlowBox ContentArea
			{
				get { return contentArea; }
			}

			/// <summary>
			/// Null for names that are not among the master's regions.
			/// </summary>
			public override RegionPlacement GetRegion( PropertyName regionName )
			{
				return regions[regionName] as RegionPlacement;
			}

			public override ICollection RegionNames
			{
				get { return regions.Keys; }
			}
			public PageMaster SourceMaster
			{
				get { return sourceMaster; }
			}

			/// <summary>
			/// Length context whose source location follows the element set in Current, so warnings
			/// raised while resolving point at that element.
			/// </summary>
			class CurrentElementLengthContext : LengthContext
			{
				FoElement current;

				public FoElement Current
				{
					get { return current; }
					set { current = value; }
				}

				public override object GetSourceLocation()
				{
					if( current != null )
						return ErrorLocation.Create( current );
					return null;
				}
			}
		}
	}
}
