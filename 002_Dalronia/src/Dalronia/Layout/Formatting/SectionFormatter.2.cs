/*
 * Classifies one XML node for layout by the numeric id of its local name, and reports the result
 * through the out parameters of Flags: whether content may be added, the keep-together state, the
 * render kind, and the skippable and branching flags. Some ids also have side effects before the
 * flags are set: registering fields, reading properties into the parent's style and resolving it,
 * appending child text nodes, or building pages for a node and caching them in NodeMap. Several
 * cases read parentContent.SourceNode (or Parent3.SourceNode) as a one-shot marker: a match picks
 * a concrete kind and clears the marker, so the next call takes the other branch. Field
 * registration results are OR-ed into IsPreliminary, and two ancestry helpers support the
 * decisions for ids 627 and 5302.
 */
using System.Collections.Generic;
using Dalronia.Charting;
using Dalronia.Formatting.Contents;
using Dalronia.Formatting.CustomXml;
using Dalronia.Formatting.Layout;
using Dalronia.Numbering;
using Dalronia.Publisher.Paging;
using Dalronia.Xml;
using Dalronia.Xml.Attributes;

namespace Dalronia.Layout.Formatting
{
    using ContentElement = Dalronia.Formatting.Contents.Fo.ContentElement;
    using SkippedName = Dalronia.Components.ForwardingElement;
    using NodeAttribute = Dalronia.Xml.IAttribute;
    using LengthAttribute = Dalronia.Xml.Attributes.LengthAttribute;
    using NumberAttribute = Dalronia.Xml.Attributes.NumberAttribute;
    using ElementNode = Dalronia.Numbering.StyledElement;
    using ContentKind = Dalronia.Formatting.Layout.ContentKind;
    using PageSet = Dalronia.Publisher.Layout.PageBuilder;
    using TextBox = Dalronia.Publisher.Layout.TextBox;
	internal partial class SectionFormatter : ContentFormatter
	{
		/// <summary>
		/// Every path through the switch assigns all five remaining out parameters before leaving.
		/// before is set once here and stays false on every path.
		/// </summary>
		protected override void Flags(IXmlNode element, ContentElement parentContent, bool flowMode, out bool canAddContent, out ContentState keepwtTogetherMode, out ContentKind renderMethod, out bool notSkippable, out bool notBranching, out bool before)
		{
			before = false;

			// Ids not listed fall to default, which uses only the runtime type of element.Name.
			switch ( element.Name.LocalName.Id )
			{
				case 143:
				{
					// ResolveFieldContent runs before the flags are set, and the element then
					// becomes an open Group that takes no content and cannot be skipped.
					ResolveFieldContent( element );
					keepwtTogetherMode = ContentState.Open;
					canAddContent = false;
					notBranching = false;
					notSkippable = true;
					renderMethod = ContentKind.Group;
					break;
				}

				case 2296:
				case 2465:
				{
					keepwtTogetherMode = ContentState.Closed;
					canAddContent = false;
					notBranching = false;
					notSkippable = true;
					renderMethod = ContentKind.None;
					break;
				}

				case 3874:
				{
					// The paragraph style from the field manager becomes the base of the element's
					// own style before either branch below runs.
					if ( fieldManager.HasStyle( ContentScope.Paragraph, element ) )
						( (ElementNode)element ).Style.BaseStyle = fieldManager.GetStyle( ContentScope.Paragraph, element );

					// When Parent3 points at this element, it becomes an open Block2 that accepts
					// content. SourceNode is then cleared, so the match holds for one call only.
					if ( parentContent.Parent3 != null && parentContent.Parent3.SourceNode == element )
					{
						canAddContent = true;
						notBranching = false;
						renderMethod = ContentKind.Block2;
						keepwtTogetherMode = ContentState.Open;
						notSkippable = false;
						parentContent.Parent3.SourceNode = null;
					}
					else
					{
						// A trailing field container is wrapped in a new group node built from
						// Settings.GroupName and the element's Content. The return ends the method
						// here, so the checks at 90 and 100 never change this result.
						if ( IsTrailingFieldContainer( element ) )
						{
							canAddContent = false;
							renderMethod = ContentKind.Group;
							notBranching = true;
							notSkippable = false;

							ElementNode group = new ElementNode( Settings.GroupName, null, element.Content );

							group.Children.Add( element );
							keepwtTogetherMode = new ContentState( group, true, false, false );
							return;
						}

						canAddContent = true;
						notSkippable = false;
						notBranching = false;
						renderMethod = ContentKind.Block2;
						keepwtTogetherMode = ContentState.Open;
					}

					// If SelectSingleNode finds a node for these keys, the element becomes
					// unskippable and non-branching, unless its next sibling has id 5407. That
					// break leaves the whole switch, so the check at 100 is skipped too. Example:
					// the element sits at index 2 of 4 children and child 3 has id 5407, so the
					// flags stay as set above.
					if ( ( (ElementNode)element ).SelectSingleNode( new int[] { 486543359, 486543774, 486545141 } ) != null )
					{
						int index = element.Parent.Children.IndexOf( element );
						if ( index < element.Parent.Children.Count - 1 && element.Parent.Children[index + 1].Name.LocalNameId == 5407 )
							break;

						notSkippable = true;
						notBranching = true;
					}

					// This needs a parent with hash 486543900, HasOnlyChildNamed to hold, and the
					// element plus its three nearest ancestors each to be a last child. b is the
					// fourth ancestor. With 5 siblings, b must be at index 3 (5 - 2), and the
					// sibling at index 4 must have hash 486543918.
					if ( element.Parent.Name.HashKey == 486543900 && HasOnlyChildNamed( element ) && IsLastChild( element ) && IsLastChild( element.Parent ) && IsLastChild( element.Parent.Parent ) && IsLastChild( element.Parent.Parent.Parent ) )
					{
						IXmlNode b = element.Parent.Parent.Parent.Parent;
						if ( b != null && b.Parent.Children.IndexOf( b ) == b.Parent.Children.Count - 2 && b.Parent.Children[b.Parent.Children.Count - 1].Name.HashKey == 486543918 )
						{
							notSkippable = true;
							notBranching = true;
						}
					}

					break;
				}

				case 4254:
				{
					// The |= means one true result from Register keeps IsPreliminary true. A false
					// result never clears it.
					IsPreliminary |= Fields.Register( element );
					notSkippable = false;
					keepwtTogetherMode = ContentState.Closed;
					canAddContent = true;
					renderMethod = ContentKind.Group;
					notBranching = false;
					break;
				}

				// These ids all become closed Text elements that accept content and are marked
				// branching.
				case 1:
				case 1829:
				case 1830:
				case 2235:
				case 2236:
				case 3574:
				case 4945:
				case 5283:
				{
					canAddContent = true;
					keepwtTogetherMode = ContentState.Closed;
					renderMethod = ContentKind.Text;
					notSkippable = false;
					notBranching = true;
					break;
				}

				case 4213:
				case 5305:
				{
					canAddContent = true;
					keepwtTogetherMode = ContentState.Closed;
					renderMethod = ContentKind.Tab;
					notSkippable = false;
					notBranching = false;

					// After the parent style is copied, a text child holding one '·' character in
					// Ascii script is appended, using the element as its parent and its Content.
					// Each call adds one such child.
					CopyParentStyle( element );
					element.Children.Add( new XmlText(
						Settings.TextName ,
						element ,
						element.Content ,
						new string( '·' , 1 ) ,
						FormatDefaults.ScriptKind.Ascii
						) );

					break;
				}

				case 4510:
				case 5877:
				{
					notSkippable = true;
					notBranching = false;
					canAddContent = true;
					keepwtTogetherMode = ContentState.Closed;
					renderMethod = ContentKind.None;

					// Reads properties into the parent's style, then marks that style explicit and
					// ties it to the parent. Resolve runs last so it sees the new values.
					fieldManager.ReadParagraphProperties( element , ( (ElementNode)element.Parent ).Style );
					( (ElementNode)element.Parent ).Style.Type = ContentScope.Run;
					( (ElementNode)element.Parent ).Style.IsExplicit = true;
					( (ElementNode)element.Parent ).Style.Element = (ElementNode)element.Parent;
					( (ElementNode)element.Parent ).Style.Resolve();

					break;
				}

				case 1827:
				{
					notSkippable = false;
					notBranching = false;
					canAddContent = false;
					keepwtTogetherMode = ContentState.Open;
					renderMethod = ContentKind.Group;
					break;
				}

				case 2230:
				{
					// The SourceNode match makes this an open Container and clears the marker.
					// Otherwise the element is a branching Group whose state is built from the
					// element with (false, false, true).
					if ( parentContent.SourceNode == element )
					{
						notSkippable = false;
						notBranching = false;
						canAddContent = false;
						renderMethod = ContentKind.Container;
						keepwtTogetherMode = ContentState.Open;
						parentContent.SourceNode = null;
						break;
					}

					notSkippable = false;
					notBranching = true;
					canAddContent = false;
					renderMethod = ContentKind.Group;
					keepwtTogetherMode = new ContentState( element , false , false , true );
					break;
				}

				case 4095:
				{
					notSkippable = true;
					notBranching = false;
					canAddContent = true;
					keepwtTogetherMode = ContentState.Closed;
					renderMethod = ContentKind.None;

					// Unlike 4510, this passes parentContent to the reader and does not change the
					// style Type. Resolve again runs after the style is tied to the parent and
					// marked explicit.
					fieldManager.ReadRunProperties( element , parentContent , ( (ElementNode)element.Parent ).Style );
					( (ElementNode)element.Parent ).Style.Element = (ElementNode)element.Parent;
					( (ElementNode)element.Parent ).Style.IsExplicit = true;
					( (ElementNode)element.Parent ).Style.Resolve();

					break;
				}

				// These ids are closed, accept content, render nothing and cannot be skipped.
				case -8349:
				case 2928:
				case 4025:
				case 4184:
				case 4211:
				case 5412:
				{
					notSkippable = true;
					notBranching = false;
					canAddContent = true;
					keepwtTogetherMode = ContentState.Closed;
					renderMethod = ContentKind.None;
					break;
				}

				case 1213:
				case 2384:
				case 2647:
				case 3046:
				case 3860:
				case 4083:
				case 4305:
				case 4482:
				case 4737:
				{
					// The SourceNode match yields an open Image and clears the marker. Otherwise
					// the checks below run.
					if ( parentContent.SourceNode == element )
					{
						canAddContent = false;
						notBranching = true;
						renderMethod = ContentKind.Image;
						keepwtTogetherMode = ContentState.Open;
						notSkippable = false;
						parentContent.SourceNode = null;
						break;
					}

					// Only id 4305 can be hidden, and only when attribute 520096256 has Type 2. It
					// is then hidden if the effective width is 0, or if attribute 520096264
					// exists. Example: Type 2 with width 5 and no 520096264 is not hidden; Type 1
					// is never hidden, whatever the width.
					bool hidden = false;
					if ( element.Name.LocalName.Id == 4305 )
					{
						NodeAttribute sizeAttribute = element.Attributes[520096256];
						if ( sizeAttribute != null && sizeAttribute.Type == 2 )
						{
							NodeAttribute lengthAttribute = Options.DocumentReader.Width.GetEffectiveValue( element );
							if ( ( (LengthAttribute)lengthAttribute ).GetLength( AttributeKind.None , null , null ) == 0d )
								hidden = true;

							if ( element.Attributes[520096264] != null )
								hidden = true;
						}
					}

					// NodeMap is keyed by element, so pages are built at most once per element,
					// and never for a hidden one. In the first block, each text box whose Options
					// is an ElementNode gets a Container content element. Its children come from
					// BuildTree, each is formatted and added to Children3, and the box's Options
					// is replaced by that content. Boxes holding anything else are left unchanged.
					if ( !hidden && !NodeMap.ContainsKey( element ) )
					{
						PageSet pages = Renderer.Factory.Resources.GetOrAppend( element , element.Content.Owner , Renderer.Log , (BoundingBox)null , this );
						NodeMap.Add( element , pages );

						foreach ( TextBox box in pages.Blocks[0].textBoxes )
						{
							ElementNode node = box.Options as ElementNode;
							if ( node == null )
								continue;

							ContentElement content = new ContentElement( node , this , parentContent , new List<ContentElement>() , ContentKind.Container , ContentState.Open );
							List<ContentElement> children = new List<ContentElement>();
							BuildTree( node , content , children , false );

							foreach ( ContentElement child in children )
							{
								FormatContent( child , false );
								content.Children3.Add( child );
							}

							ApplyNodeStyle( content );
							box.Options = content;
						}
					}

					// The element is grouped when the marker node's attribute 5695 has Type 1, 2,
					// 3 or 4. Page building above runs whether it ends up grouped or not.
					bool grouped = false;
					ElementNode marker = ( (ElementNode)element ).SelectSingleNode( new int[] { 553654157 } );
					if ( marker != null && marker.Attributes[5695] != null )
					{
						if ( marker.Attributes[5695].Type == 1 ||
							marker.Attributes[5695].Type == 4 ||
							marker.Attributes[5695].Type == 3 ||
							marker.Attributes[5695].Type == 2 )
							grouped = true;
					}

					// A great-grandparent with id 2296 or 2465 (the closed, None case above)
					// always cancels grouping.
					if ( element.Parent.Parent.Parent.Name.LocalNameId == 2296 || element.Parent.Parent.Parent.Name.LocalNameId == 2465 )
						grouped = false;

					if ( grouped )
					{
						canAddContent = false;
						renderMethod = ContentKind.Group;
						notBranching = true;
						notSkippable = false;
						keepwtTogetherMode = new ContentState( element , false , false , true );
						break;
					}

					canAddContent = false;
					notSkippable = false;
					notBranching = true;
					renderMethod = ContentKind.Image;
					keepwtTogetherMode = ContentState.Closed;
					break;
				}

				case 4693:
				{
					canAddContent = false;
					notSkippable = false;
					notBranching = true;
					renderMethod = ContentKind.Group;
					keepwtTogetherMode = ContentState.Open;
					break;
				}

				case 1700:
				{
					if ( parentContent.SourceNode == element )
					{
						canAddContent = false;
						notBranching = true;
						renderMethod = ContentKind.Image;
						keepwtTogetherMode = ContentState.Open;
						notSkippable = false;
						parentContent.SourceNode = null;
						break;
					}

					bool hasOption = false;
					ElementNode options = ( (ElementNode)element ).SelectSingleNode( new int[] { 268435618 } );
					if ( options != null )
					{
						// Every child of the options node is cast to ElementNode. A child with any
						// of the four ids sets hasOption, and the inner break exits only the inner
						// switch.
						foreach ( ElementNode option in options.Children )
						{
							switch ( option.Name.LocalNameId )
							{
								case 6041:
								case 6044:
								case 6045:
								case 6046:
									hasOption = true;
									break;
							}
						}
					}

					if ( element.Parent.Parent.Parent.Name.LocalNameId == 2296 || element.Parent.Parent.Parent.Name.LocalNameId == 2465 )
					{
						if ( options != null )
						{
							ElementNode item = options.GetChild( 268439544 );
							// Inside those containers, an option item whose attribute 4371 has
							// type 6 cancels the options. A missing item or attribute leaves
							// them as they are.
							if ( item != null && item.Attributes[4371] != null && item.Attributes[4371].Type == 6 )
								hasOption = false;
						}
					}

					// This produces the same two outcomes as ids 1213 and the others above: a
					// branching Group with an element-based state, or a closed Image.
					if ( hasOption )
					{
						canAddContent = false;
						renderMethod = ContentKind.Group;
						notBranching = true;
						notSkippable = false;
						keepwtTogetherMode = new ContentState( element , false , false , true );
						break;
					}

					canAddContent = false;
					notSkippable = false;
					notBranching = true;
					renderMethod = ContentKind.Image;
					keepwtTogetherMode = ContentState.Closed;
					break;
				}

				case 627:
				{
					notSkippable = false;
					notBranching = true;
					canAddContent = true;

					// notSkippable becomes true only when attribute 486544959 has Type 1 and
					// IsInContainer finds the 5436 ancestor.
					if ( element.Attributes[486544959] != null &&
						element.Attributes[486544959].Type == 1 &&
						IsInContainer( element ) )
						notSkippable = true;

					// A missing attribute or Type 2 gives a closed Text. Any other type gives an
					// open Group, with the anchor step below.
					if ( element.Attributes[486544959] == null ||
						element.Attributes[486544959].Type == 2 )
					{
						keepwtTogetherMode = ContentState.Closed;
						renderMethod = ContentKind.Text;
						break;
					}

					keepwtTogetherMode = ContentState.Open;
					renderMethod = ContentKind.Group;

					// Only when Collapsed is set and IsFirstInGroup holds, an empty text node is
					// appended to the parent, carrying Context3.SkipName as number 1.
					if ( !Collapsed || !IsFirstInGroup( element ) )
						break;

					XmlText anchor = new XmlText(
						Settings.TextName , element.Parent , element.Content , "" , FormatDefaults.ScriptKind.Ascii );
					anchor.Attributes[Context3.SkipName] = new NumberAttribute( 1d );
					element.Parent.Children.Add( anchor );

					break;
				}

				case 4654:
				{
					notSkippable = false;
					notBranching = true;
					canAddContent = true;
					keepwtTogetherMode = ContentState.Closed;
					renderMethod = ContentKind.None;
					break;
				}

				case 2116:
				{
					// This uses RegisterPage rather than Register, with the same |= rule for
					// IsPreliminary.
					IsPreliminary |= Fields.RegisterPage( element );
					notSkippable = true;
					notBranching = false;
					canAddContent = true;
					keepwtTogetherMode = ContentState.Closed;
					renderMethod = ContentKind.Text;
					break;
				}

				case 4635:
				{
					// Each call creates a new CachedPageWriter over Lookup and Settings, shares
					// streamCache, and processes the element before it becomes an open Container.
					new CachedPageWriter( Lookup , Settings ) { Streams = streamCache }.Process( element );
					notSkippable = true;
					notBranching = false;
					canAddContent = false;
					keepwtTogetherMode = ContentState.Open;
					renderMethod = ContentKind.Container;
					break;
				}

				case 2527:
				case 4636:
				case 5683:
				{
					notSkippable = true;
					notBranching = false;
					canAddContent = false;
					keepwtTogetherMode = ContentState.Open;
					renderMethod = ContentKind.Container;
					break;
				}

				case 3708:
				{
					notSkippable = true;
					notBranching = false;
					canAddContent = false;
					keepwtTogetherMode = ContentState.Open;
					renderMethod = ContentKind.Group;
					break;
				}

				case 2756:
				{
					notSkippable = true;
					IsPreliminary |= Fields.Register( element );
					notBranching = true;
					canAddContent = true;
					keepwtTogetherMode = ContentState.Closed;
					renderMethod = ContentKind.None;
					break;
				}

				case 2112:
				{
					notSkippable = true;
					IsPreliminary |= Fields.Register( element );
					notBranching = false;
					canAddContent = true;
					keepwtTogetherMode = ContentState.Closed;
					renderMethod = ContentKind.None;
					break;
				}

				// Register is called here as for 2112 and 2756, but its result is not folded into
				// IsPreliminary.
				case 1999:
				case 2114:
				{
					notSkippable = true;
					Fields.Register( element );
					notBranching = true;
					canAddContent = true;
					keepwtTogetherMode = ContentState.Closed;
					renderMethod = ContentKind.None;
					break;
				}

				case 4638:
				case 4748:
				{
					notSkippable = true;
					notBranching = true;
					canAddContent = false;
					keepwtTogetherMode = ContentState.Open;
					renderMethod = ContentKind.Container;
					break;
				}

				case 470:
				case 1158:
				{
					notSkippable = true;
					notBranching = true;
					canAddContent = false;
					keepwtTogetherMode = ContentState.Closed;
					renderMethod = ContentKind.None;
					break;
				}

				case 3724:
				{
					notSkippable = false;
					notBranching = true;
					canAddContent = false;
					keepwtTogetherMode = ContentState.Closed;
					renderMethod = ContentKind.Image;
					break;
				}

				// The next four cases share one rule: in flow mode the element is a closed Group
				// that accepts content, otherwise an open one that does not. They differ only in
				// the flags: 145/1969/2588 set neither, 524/528 set branching, 198/3657 set
				// unskippable, and 842 sets both.
				case 145:
				case 1969:
				case 2588:
				{
					notSkippable = false;
					notBranching = false;
					canAddContent = flowMode;
					keepwtTogetherMode = flowMode ? ContentState.Closed : ContentState.Open;
					renderMethod = ContentKind.Group;
					break;
				}

				case 524:
				case 528:
				{
					notSkippable = false;
					notBranching = true;
					canAddContent = flowMode;
					keepwtTogetherMode = flowMode ? ContentState.Closed : ContentState.Open;
					renderMethod = ContentKind.Group;
					break;
				}

				case 198:
				case 3657:
				{
					notSkippable = true;
					notBranching = false;
					canAddContent = flowMode;
					keepwtTogetherMode = flowMode ? ContentState.Closed : ContentState.Open;
					renderMethod = ContentKind.Group;
					break;
				}

				case 842:
				{
					notSkippable = true;
					notBranching = true;
					canAddContent = flowMode;
					keepwtTogetherMode = flowMode ? ContentState.Closed : ContentState.Open;
					renderMethod = ContentKind.Group;
					break;
				}

				case 5302:
				{
					// When "TOC" is defined, each child is cast to XmlText and tagged with the
					// "TOC" location id.
					if ( Fields.IsDefined( "TOC" ) )
					{
						foreach ( XmlText tt in element.Children )
						{
							tt.LocationIds.Add( "TOC" );
						}
					}

					canAddContent = true;
					keepwtTogetherMode = ContentState.Closed;
					renderMethod = ContentKind.Text;
					notSkippable = false;
					notBranching = true;

					// The unskippable check below runs only if the definition is absent or has
					// Type 1, the parent content is a Group, and Settings.SkipName is not set on
					// the element.
					if ( ( (ElementNode)element ).GetDefinition() != null &&
						( (ElementNode)element ).GetDefinition().Type != 1 )
						break;

					if ( parentContent.Kind != ContentKind.Group )
						break;
					if ( element.Attributes[Settings.SkipName] != null )
						break;

					notSkippable = true;

					// The element stays unskippable only if no text child has content beyond
					// spaces and tabs and none carries location ids. A newline counts as content.
					// When "TOC" was defined above, any text child has a location id, so the
					// result is false. Example: one child " \t" with no ids leaves it true, while
					// a child "a" makes it false.
					foreach ( IXmlNode t in element.Children )
					{
						if ( t is XmlText )
						{
							if ( ( (XmlText)t ).Text.Trim( ' ' , '\t' ).Length != 0 ||
								( (XmlText)t ).LocationIds != null && ( (XmlText)t ).LocationIds.Count > 0 )
							{
								notSkippable = false;
								break;
							}
						}
					}

					break;
				}

				case 5420:
				{
					notSkippable = true;
					notBranching = false;
					canAddContent = true;
					keepwtTogetherMode = ContentState.Closed;
					renderMethod = ContentKind.None;

					// ReadStyleElement gets false as its last argument, and the same bind,
					// mark-explicit and Resolve steps as 4095 follow.
					fieldManager.ReadStyleElement( ( (ElementNode)element.Parent ).Style , element , false );
					( (ElementNode)element.Parent ).Style.Element = (ElementNode)element.Parent;
					( (ElementNode)element.Parent ).Style.IsExplicit = true;
					( (ElementNode)element.Parent ).Style.Resolve();

					break;
				}

				case 5441:
				{
					// Here, and for 5666, Resolve runs before IsExplicit is set, the reverse of
					// the order used for 4095 and 5420.
					fieldManager.ReadFormatting( element , ( (ElementNode)element.Parent ).Style );
					( (ElementNode)element.Parent ).Style.Element = (ElementNode)element.Parent;
					( (ElementNode)element.Parent ).Style.Resolve();
					( (ElementNode)element.Parent ).Style.IsExplicit = true;

					notSkippable = true;
					notBranching = false;
					canAddContent = true;
					keepwtTogetherMode = ContentState.Closed;
					renderMethod = ContentKind.None;
					break;
				}

				case 5407:
				{
					// The SourceNode match gives an open Placeholder and clears the marker. A
					// checkbox that ShouldSkipCheckbox rejects becomes a branching Group, with the
					// state built from the element as (true, false, false).
					if ( parentContent.SourceNode == element )
					{
						canAddContent = false;
						notBranching = true;
						renderMethod = ContentKind.Placeholder;
						keepwtTogetherMode = ContentState.Open;
						notSkippable = false;
						parentContent.SourceNode = null;
						break;
					}

					if ( ShouldSkipCheckbox( (ElementNode)element ) )
					{
						canAddContent = false;
						renderMethod = ContentKind.Group;
						notBranching = true;
						notSkippable = false;
						keepwtTogetherMode = new ContentState( element , true , false , false );
						break;
					}

					canAddContent = false;
					notSkippable = false;
					notBranching = true;
					renderMethod = ContentKind.Placeholder;
					keepwtTogetherMode = ContentState.Open;
					break;
				}

				case 5436:
				case 6036:
				{
					notSkippable = false;
					notBranching = false;
					canAddContent = false;
					keepwtTogetherMode = ContentState.Open;
					renderMethod = ContentKind.Container;
					break;
				}

				case 5666:
				{
					fieldManager.ReadPageProperties( element , ( (ElementNode)element.Parent ).Style );
					( (ElementNode)element.Parent ).Style.Element = (ElementNode)element.Parent;
					( (ElementNode)element.Parent ).Style.Resolve();
					( (ElementNode)element.Parent ).Style.IsExplicit = true;

					notSkippable = true;
					notBranching = false;
					canAddContent = true;
					keepwtTogetherMode = ContentState.Closed;
					renderMethod = ContentKind.None;
					break;
				}

				// This is open and renders nothing. It accepts no content and cannot be skipped.
				case 5633:
				{
					notSkippable = true;
					notBranching = false;
					canAddContent = false;
					keepwtTogetherMode = ContentState.Open;
					renderMethod = ContentKind.None;
					break;
				}

				case 4926:
				{
					notSkippable = true;
					notBranching = false;
					canAddContent = flowMode;
					keepwtTogetherMode = flowMode ? ContentState.Closed : ContentState.Open;
					renderMethod = ContentKind.None;
					break;
				}

				default:
				{
					// A SkippedName follows the same flow-mode rule as 4926. Any other unknown
					// name is closed, accepts content, and is both unskippable and branching.
					if ( element.Name is SkippedName )
					{
						notSkippable = true;
						notBranching = false;
						canAddContent = flowMode;
						keepwtTogetherMode = flowMode ? ContentState.Closed : ContentState.Open;
						renderMethod = ContentKind.None;
					}
					else
					{
						notSkippable = true;
						notBranching = true;
						canAddContent = true;
						keepwtTogetherMode = ContentState.Closed;
						renderMethod = ContentKind.None;
					}

					break;
				}
			}
		}

		/// <summary>
		/// This returns true when the parent or the grandparent is missing, or when the
		/// grandparent's FindChild(4254) returns the parent itself. Example: a parent that is the
		/// grandparent's second 4254 child returns false, provided FindChild returns the first.
		/// </summary>
		private bool IsFirstInGroup(IXmlNode element)
		{
			ElementNode parent = (ElementNode)element.Parent;
			if (parent == null)
				return true;
			ElementNode grandParent = (ElementNode)parent.Parent;
			if (grandParent == null)
				return true;
			if (grandParent.FindChild(4254) == parent)
				return true;
			return false;
		}

		/// <summary>
		/// This returns true only when the great-grandparent exists and its TokenId is 5436. Any
		/// missing ancestor gives false.
		/// </summary>
		private bool IsInContainer(IXmlNode element)
		{
			ElementNode parent = (ElementNode)element.Parent;
			if (parent == null)
				return false;
			ElementNode grandParent = (ElementNode)parent.Parent;
			if (grandParent == null)
				return false;
			ElementNode grandGrandParent = (ElementNode)grandParent.Parent;
			if (grandGrandParent == null)
				return false;
			if (grandGrandParent.TokenId == 5436)
				return true;
			return false;
		}
	}
}
