/*
 * Collects the paragraph settings of a WordML w:pPr element into one object per feature, leaving a
 * field null when the element does not set it. ReadElement fills the fields from the reader. The
 * Merge methods, MergeDefaults and ApplyNumbering then fill the gaps from a style, a list level or
 * defaults, and a non-null field counts as already decided. Merged objects are mostly shared by
 * reference with their source rather than copied, so a later in-place merge on a shared object
 * reaches both holders.
 */
namespace Dalronia.WordML
{
	using System;

	internal class ParagraphProperties
	{
		private StyleReference style = null;
		private OnOffProperty bidi = null;
		private Indentation indentation;
		private OnOffProperty widowControl = null;
		private TabStops tabs = null;
		private OnOffProperty suppressAutoHyphens = null;
		private Justification justification = null;
		private ValueHolder outlineLevel = null;
		private RunProperties runProperties = null;
		private ListProperties listProperties = null;
		private ParagraphBorders borders = null;
		private Shading shading = null;
		private OnOffProperty keepNext = null;
		private OnOffProperty keepLines = null;
		private OnOffProperty pageBreakBefore = null;
		private FrameProperties2 frameProperties = null;
		private Spacing spacing = null;

		private SectionProperties sectionProperties = null;

		public ParagraphProperties()
		{
			InitDefaults();
		}

		/// <summary>
		/// Shares every member object with orig except indentation, which gets a new Indentation. A
		/// later in-place change to a shared member, such as runProperties in Merge, also shows in
		/// orig. orig must not be null.
		/// </summary>
		public ParagraphProperties(ParagraphProperties orig)
		{
			InitDefaults();

			style = orig.GetStyle();
			bidi = orig.GetBidi();
			widowControl = orig.GetWidowControl();
			tabs = orig.GetTabs();
			suppressAutoHyphens = orig.GetSuppressAutoHyphens();
			justification = orig.GetJustification();
			indentation = new Indentation( orig.GetIndentation() );
			runProperties = orig.GetRunProperties();
			listProperties = orig.GetListProperties();
			sectionProperties = orig.GetSectionProperties();
			borders = orig.GetBorders();
			shading = orig.GetShading();
			keepNext = orig.GetKeepNext();
			keepLines = orig.GetKeepLines();
			pageBreakBefore = orig.GetPageBreakBefore();
			frameProperties = orig.GetFrameProperties();
			spacing = orig.GetSpacing();
			outlineLevel = orig.GetOutlineLevel();
		}

		/// <summary>
		/// Starts with only a style and list properties set; every other field stays unset until a
		/// merge fills it.
		/// </summary>
		public ParagraphProperties( StyleReference paragraphStyle,  ListProperties listPr )
		{
			InitDefaults();
			style = paragraphStyle;
			listProperties = listPr;
		}

		public ParagraphProperties( WordMlReader xmlReader )
		{
			InitDefaults();
			ReadElement( xmlReader );
		}

		/// <summary>
		/// style is set before InitDefaults, which does not reset it, and ReadElement only takes
		/// w:pStyle while style is null. A non-empty defaultStyleName therefore overrides the
		/// element's own style: "Heading1" with w:pStyle "Normal" keeps "Heading1".
		/// </summary>
		public ParagraphProperties( WordMlReader xmlReader,  string defaultStyleName )
		{
			if( ( defaultStyleName != null ) && ( defaultStyleName.Length != 0 ) )
			{
				style = new StyleReference( defaultStyleName );
			}

			InitDefaults();
			ReadElement( xmlReader );
		}

		protected void ReadElement( WordMlReader xmlReader )
		{
			// Moves back from any attribute to the element node, so IsEmptyElement describes the
			// w:pPr element itself.
			xmlReader.MoveToElement();

			if( !xmlReader.IsEmptyElement )
			{
				// Reads forward until the closing w:pPr tag or the end of input. Each recognised
				// child is handed to its own type's constructor with the same reader, and unknown
				// names are passed over.
				while( xmlReader.Read() && (xmlReader.NodeType != System.Xml.XmlNodeType.EndElement || !xmlReader.Name.Equals( "w:pPr" )) )
				{
					switch( xmlReader.Name )
					{
						case "w:pStyle":
							if( style == null )
							{
								style = new StyleReference( xmlReader );
							}
							break;
						case "w:bidi":
							bidi = new OnOffProperty( xmlReader );
							break;
						case "w:widowControl":
							widowControl = new OnOffProperty( xmlReader );
							break;
						case "w:tabs":
							tabs = new TabStops( xmlReader );
							break;
						case "w:suppressAutoHyphens":
							suppressAutoHyphens = new OnOffProperty( xmlReader );
							break;
						case "w:jc":
							justification = new Justification( xmlReader );
							break;
						case "w:ind":
							indentation = new Indentation( xmlReader );
							break;
						case "w:rPr":
							runProperties = new RunProperties( xmlReader );
							break;
						case "w:listPr":
							listProperties = new ListProperties( xmlReader );
							break;
						case "w:sectPr":
							sectionProperties = new SectionProperties( xmlReader );
							break;
						case "w:pBdr":
							borders = new ParagraphBorders( xmlReader );
							break;
						case "w:shd":
							shading = new Shading( xmlReader );
							break;
						case "w:keepNext":
							keepNext = new OnOffProperty( xmlReader );
							break;
						case "w:keepLines":
							keepLines = new OnOffProperty( xmlReader );
							break;
						case "w:pageBreakBefore":
							pageBreakBefore = new OnOffProperty( xmlReader );
							break;
						case "w:framePr":
							frameProperties = new FrameProperties2( xmlReader );
							break;
						case "w:spacing":
							spacing = new Spacing( xmlReader );
							break;
						case "w:outlineLvl":
							outlineLevel = new ValueHolder( xmlReader );
							break;
						case "aml:annotation":
							new AnnotationReader( xmlReader );
							break;
					}
				}
			}

			// An empty tab list becomes null, so Merge and MergeDefaults treat tabs as unset and
			// build them from the source.
			if( ( tabs != null ) && ( tabs.GetTabs().Count == 0 ) )
			{
				tabs = null;
			}
			
			// Section properties that are only defaults are dropped, so GetSectionProperties
			// returns null for them.
			if( ( sectionProperties != null ) && ( sectionProperties.IsDefault ) )
			{
				sectionProperties = null;
			}
		}

		public StyleReference GetStyle()
		{
			return style;
		}

		public OnOffProperty GetBidi()
		{
			return bidi;
		}

		public Indentation GetIndentation()
		{
			return indentation;
		}

		public OnOffProperty GetWidowControl()
		{
			return widowControl;
		}

		public TabStops GetTabs()
		{
			return tabs;
		}

		public OnOffProperty GetSuppressAutoHyphens()
		{
			return suppressAutoHyphens;
		}

		public Justification GetJustification()
		{
			return justification;
		}

		public ValueHolder GetOutlineLevel()
		{
			return outlineLevel;
		}

		public RunProperties GetRunProperties()
		{
			return runProperties;
		}

		public ListProperties GetListProperties()
		{
			return listProperties;
		}

		/// <summary>
		/// Unlike Merge, values from listPr replace this object's own ones. It takes the list
		/// instance when present, the level index when not empty, and the tab properties when they
		/// hold a value. It changes the existing listProperties object rather than creating one.
		/// </summary>
		public void MergeListProperties(ListProperties listPr)
		{
			if( listPr == null )
			{
				return;
			}

			if( listPr.GetListInstance() != null )
			{
				listProperties.SetListInstance( listPr.GetListInstance() );
			}

			if( !listPr.GetLevelIndex().IsEmpty )
			{
				listProperties.SetLevelIndex( listPr.GetLevelIndex() );
			}

			if( listPr.GetTabProperties().GetValue() != null )
			{
				listProperties.SetTabProperties( listPr.GetTabProperties() );
			}
		}

		public ParagraphBorders GetBorders()
		{
			return borders;
		}

		public Shading GetShading()
		{
			return shading;
		}

		public OnOffProperty GetKeepNext()
		{
			return keepNext;
		}

		public OnOffProperty GetKeepLines()
		{
			return keepLines;
		}

		public OnOffProperty GetPageBreakBefore()
		{
			return pageBreakBefore;
		}

		public FrameProperties2 GetFrameProperties()
		{
			return frameProperties;
		}

		public Spacing GetSpacing()
		{
			return spacing;
		}

		public SectionProperties GetSectionProperties()
		{
			return sectionProperties;
		}

		/// <summary>
		/// Merges in the paragraph properties of the list level that applies. It returns early when
		/// there are neither list properties nor a style, or when list properties without an
		/// instance come with no style.
		/// </summary>
		public void ApplyNumbering(NumberingLoader docStyles, ParagraphProperties baseStyle)
		{
			if( (listProperties == null) && (style == null) )
			{
				return;
			}

			if( (listProperties != null) && ( listProperties.GetListInstance() == null ) && ( style == null ) )
			{
				return;
			}
			ListDefinition listDefintion;
			ListLevel level;
			
			//Query all list definitions
			if( (listProperties == null) || (listProperties.GetListInstance() == null) || (listProperties.GetListInstance().GetValue() == null) )
			{
				// Without an instance value, each level whose paragraph style equals this style is
				// merged, or every level of every definition when style is null. Since merges
				// mostly fill only unset fields, the level merged first decides most of them.
				foreach( string defId in docStyles.GetListDefinitions().Keys )
				{
					listDefintion = docStyles.GetListDefinitions()[defId] as ListDefinition;
					
					foreach( string level_id in listDefintion.GetLevels().Keys )
					{
						level = listDefintion.GetLevels()[level_id] as ListLevel;
						
						if( ( (level.GetParagraphStyle() != null) && (style != null) && (level.GetParagraphStyle().GetValue() == style.GetValue()) ) || (style == null) )
						{
							// When baseStyle has list properties, the two-argument Merge is used,
							// which leaves list properties and style alone and lets the level's
							// spacing and indentation win. Otherwise the one-argument Merge keeps
							// this paragraph's values and may adopt the level's list properties.
							if( baseStyle.GetListProperties() != null )
							{
								Merge( level.GetParagraphProperties(), true );
							}
							else
							{
								Merge( level.GetParagraphProperties());
							}
						}
					}
				}
			}
			else
			{
				//Find list definition to style
				listDefintion = docStyles.GetResolvedListDefinitions()[listProperties.GetListInstance().GetValue()] as ListDefinition;

				if( listDefintion != null )
				{
					// Override levels from the instance replace the definition's levels with the
					// same id; the combined table goes into a definition of this list alone, so the
					// shared definition keeps its own levels.
					System.Collections.Hashtable definitionLevels = listDefintion.GetLevels();
					// The list instance is looked up by the same key as the resolved definition,
					// and its level override decides whether a per-instance table of levels is
					// built.
					ListInstance previousListDefintion = (ListInstance)docStyles.GetListInstances()[listProperties.GetListInstance().GetValue()];
					if( previousListDefintion.GetLevelOverride().GetLevelIndex() != null )
					{
						System.Collections.Hashtable currentLevels = listDefintion.GetLevels();
						System.Collections.Hashtable previousLevel = previousListDefintion.GetLevelOverride().GetLevels();					
						System.Collections.Hashtable resultLevels = new System.Collections.Hashtable();


						// Example: override level "1" with the definition's "0", "1" and "2" gives
						// "1" from the override and "0" and "2" from the definition.
						foreach( string level_id in previousLevel.Keys )
						{
							resultLevels.Add( level_id, previousLevel[level_id] );
						}
						foreach( string level_id in currentLevels.Keys )
						{
							if ( !resultLevels.Contains( level_id ) )
							{
								resultLevels.Add( level_id, currentLevels[level_id] );
							}
						}

						definitionLevels = resultLevels;
						ListDefinition instanceDefinition = new ListDefinition( listDefintion );
						instanceDefinition.SetLevels( resultLevels );
						// The combined definition replaces the resolved entry for this instance
						// key, so later lookups with the same key get the combined levels.
						// definitionLevels feeds the level lookup below.
						docStyles.GetResolvedListDefinitions()[listProperties.GetListInstance().GetValue()] = instanceDefinition;
					}

					ListLevel listLevelDefintion = new ListLevel();
                    // A SingleLevel template uses level "0" unless isEnabled is set, which the
                    // one-argument Merge does when it takes list data from pPr. Otherwise the
                    // level is chosen by the level index value, so index "2" selects level "2".
                    if (listDefintion.GetTemplateCode() != null && listDefintion.GetTemplateCode().GetValue() == "SingleLevel" && !listProperties.isEnabled)
                    {
                        listLevelDefintion = definitionLevels["0"] as ListLevel;
                    }
                    else
                    {
                        listLevelDefintion = definitionLevels[listProperties.GetLevelIndex().GetValue()] as ListLevel;
                    }

                    // A level id missing from the Hashtable yields null, and then nothing is
                    // merged.
                    if (listLevelDefintion != null)
					{
						if( baseStyle.GetListProperties() != null )
						{
							Merge( listLevelDefintion.GetParagraphProperties(), true );
						}
						else
						{
							Merge( listLevelDefintion.GetParagraphProperties());
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Fills unset fields from paragraphProps, but for spacing and indentation the values in
		/// paragraphProps win: it merges this paragraph's values into a copy of that object and
		/// adopts the copy, so paragraphProps keeps its own values.
		/// </summary>
		public void Merge( ParagraphProperties paragraphProps,  bool listStyle )
		{
			if( paragraphProps == null )
			{
				return;
			}

			if( bidi == null )
			{
				bidi = paragraphProps.GetBidi();
			}

			// A null tabs field gets a new TabStops built from the source's tabs; an existing one
			// takes the source's tabs in with MergeFrom.
			if( tabs == null )
			{
				tabs = new TabStops(paragraphProps.GetTabs());
			}
			else
			{
				tabs.MergeFrom(paragraphProps.GetTabs());
			}

			if( widowControl == null )
			{
				widowControl = paragraphProps.GetWidowControl();
			}        
        
			if( suppressAutoHyphens == null )
			{
				suppressAutoHyphens = paragraphProps.GetSuppressAutoHyphens();
			}

			if( justification == null )
			{
				justification = paragraphProps.GetJustification();
			}

			if( borders == null )
			{
				borders = paragraphProps.GetBorders();
			}

			if( shading == null )
			{
				shading = paragraphProps.GetShading();
			}

			if( keepNext == null )
			{
				keepNext = paragraphProps.GetKeepNext();
			}

			if( keepLines == null )
			{
				keepLines = paragraphProps.GetKeepLines();
			}

			if( pageBreakBefore == null )
			{
				pageBreakBefore = paragraphProps.GetPageBreakBefore();
			}

			if( frameProperties == null )
			{
				frameProperties = paragraphProps.GetFrameProperties();
			}
			else
			{
				frameProperties.MergeFrom(paragraphProps.GetFrameProperties());
			}

			if( spacing == null )
			{
				spacing = paragraphProps.GetSpacing();
			}
			else
			{
				// Example: own before="240" line="360" and source before="120" after="60" give
				// before="120", after="60", line="360". The copy of the source is filled from this
				// paragraph only where the copy is null.
				Spacing prSpacing = paragraphProps.GetSpacing();
				if( prSpacing != null )
				{
					prSpacing = new Spacing( prSpacing );
					prSpacing.Merge( spacing );
					spacing = prSpacing;
				}
			}

			if( outlineLevel == null )
			{
				outlineLevel = paragraphProps.GetOutlineLevel();
			}

			if( indentation == null )
			{
				indentation = paragraphProps.GetIndentation();
			}
			else
			{
				Indentation prInd = paragraphProps.GetIndentation();
				if( prInd != null )
				{
					prInd = new Indentation( prInd );
					prInd.MergeFrom( indentation );
					indentation = prInd;
				}
			}
			// Every constructor here sets runProperties, through InitDefaults or from orig, so it
			// is not null. The source's run properties are merged into it in place.
			runProperties.MergeFrom(paragraphProps.GetRunProperties());
		}		
		
		
		/// <summary>
		/// Keeps every field already set, including spacing and indentation, which are merged in
		/// place. Unlike the two-argument form, it also takes style and list properties.
		/// </summary>
		public void Merge( ParagraphProperties pPr )
		{
			if( pPr == null )
			{
				return;
			}

			// Adopting pPr's list properties shares that object, so setting isEnabled here also
			// marks it in pPr. isEnabled is what ApplyNumbering checks for SingleLevel lists.
			if( listProperties == null )
			{
				listProperties = pPr.GetListProperties();
				if( listProperties != null )
				{
					listProperties.isEnabled = true;
				}
			}
			else
			{
				if( ( listProperties.GetListInstance() == null ) && ( pPr != null ) && ( pPr.GetListProperties() != null ) && ( pPr.GetListProperties().GetListInstance() != null ) )
				{
					listProperties.SetListInstance( pPr.GetListProperties().GetListInstance() );
					listProperties.isEnabled = true;
				}

				if( ( listProperties.GetLevelIndex() == null ) || ( listProperties.GetLevelIndex().IsEmpty ) )
				{
					if( ( pPr != null ) && ( pPr.GetListProperties() != null ) && ( pPr.GetListProperties().GetLevelIndex() != null ) )
					{
						listProperties.SetLevelIndex( pPr.GetListProperties().GetLevelIndex() );
						listProperties.isEnabled = true;
					}
				}
			}

			if( style == null )
			{
				style = pPr.GetStyle();
			}

			if( bidi == null )
			{
				bidi = pPr.GetBidi();
			}
	
			if( tabs == null )
			{
				tabs = new TabStops(pPr.GetTabs());
			}
			else
			{
				tabs.MergeFrom(pPr.GetTabs());
			}

			if( widowControl == null )
			{
				widowControl = pPr.GetWidowControl();
			}        

			if( suppressAutoHyphens == null )
			{
				suppressAutoHyphens = pPr.GetSuppressAutoHyphens();
			}

			if( justification == null )
			{
				justification = pPr.GetJustification();
			}

			if( borders == null )
			{
				borders = pPr.GetBorders();
			}

			if( shading == null )
			{
				shading = pPr.GetShading();
			}

			if( keepNext == null )
			{
				keepNext = pPr.GetKeepNext();
			}

			if( keepLines == null )
			{
				keepLines = pPr.GetKeepLines();
			}

			if( pageBreakBefore == null )
			{
				pageBreakBefore = pPr.GetPageBreakBefore();
			}

			if( frameProperties == null )
			{
				frameProperties = pPr.GetFrameProperties();
			}
			else
			{
				frameProperties.MergeFrom(pPr.GetFrameProperties());
			}

			if( spacing == null )
			{
				spacing = pPr.GetSpacing();
			}
			else
			{
				spacing.Merge(pPr.GetSpacing());
			}

			if( outlineLevel == null )
			{
				outlineLevel = pPr.GetOutlineLevel();
			}

			if( indentation == null )
			{
				indentation = pPr.GetIndentation();
			}
			else
			{
				indentation.MergeFrom(pPr.GetIndentation());
			}
			runProperties.MergeFrom(pPr.GetRunProperties());
		}

		public void Merge( RunProperties runProps )
		{
			runProperties.MergeFrom( runProps );
		}

		/// <summary>
		/// Fills unset fields from revPr like the one-argument Merge, but leaves style, list
		/// properties and run properties untouched. It keeps an existing frameProperties as it is
		/// instead of merging into it.
		/// </summary>
		public void MergeDefaults( ParagraphProperties revPr )
		{
			if( revPr == null )
			{
				return;
			}

			if( tabs == null )
			{
				tabs = new TabStops(revPr.GetTabs());
			}
			else
			{
				tabs.MergeFrom(revPr.GetTabs());
			}

			if( bidi == null )
			{
				bidi = revPr.GetBidi();
			}

			if( widowControl == null )
			{
				widowControl = revPr.GetWidowControl();
			}        
        
			if( suppressAutoHyphens == null )
			{
				suppressAutoHyphens = revPr.GetSuppressAutoHyphens();
			}

			if( justification == null )
			{
				justification = revPr.GetJustification();
			}

			if( borders == null )
			{
				borders = revPr.GetBorders();
			}

			if( shading == null )
			{
				shading = revPr.GetShading();
			}

			if( keepNext == null )
			{
				keepNext = revPr.GetKeepNext();
			}

			if( keepLines == null )
			{
				keepLines = revPr.GetKeepLines();
			}

			if( pageBreakBefore == null )
			{
				pageBreakBefore = revPr.GetPageBreakBefore();
			}

			if( frameProperties == null )
			{
				frameProperties = revPr.GetFrameProperties();
			}
			if( spacing == null )
			{
				spacing = revPr.GetSpacing();
			}
			else
			{
				spacing.Merge( revPr.GetSpacing() );
			}

			if( outlineLevel == null )
			{
				outlineLevel = revPr.GetOutlineLevel();
			}

			if( indentation == null )
			{
				indentation = revPr.GetIndentation();
			}
			else
			{
				indentation.MergeFrom( revPr.GetIndentation() );
			}
		}

		/// <summary>
		/// Drops the non-list tab stops when the indentation is hanging only, with no left or right
		/// value in either unit. Example: hanging set with left and right both null removes them,
		/// while adding a left value keeps them.
		/// </summary>
		public void ClearTabsIfIndented()
		{
			if( ( indentation != null ) && ( (indentation.GetHanging() != null) || (indentation.GetHangingChars() != null) ) )
			{
				if( ( indentation.GetLeft() == null ) && ( indentation.GetLeftChars() == null ) && ( indentation.GetRight() == null ) && ( indentation.GetRightChars() == null ) )
				{
					tabs.RemoveNonList();
				}
			}
		}

		/// <summary>
		/// Resets only sectionProperties and creates an empty runProperties. Other fields keep
		/// their initializers or any values set before the call, as in the defaultStyleName
		/// constructor.
		/// </summary>
		protected void InitDefaults()
		{
			sectionProperties = null;

			runProperties = new RunProperties();
		}
	}
}
