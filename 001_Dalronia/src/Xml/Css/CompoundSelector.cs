/*
 * Matches parsed CSS selectors against elements of an XML tree and ranks them by specificity. A
 * CompoundSelector holds a flat list of ISelectorMatch items in which CombinatorSelector entries,
 * whose Combinator is None, split the list into compounds. Matches checks the media filter, and
 * MatchesFrom then walks the list from its right end: it tests each compound's items on one
 * element and follows the combinator to a parent, ancestor or earlier sibling for the compound on
 * its left. Each item type reports a Combinator value that serves as its category. Weight turns
 * these values into ID, class and type counts held in a Specificity, and NotSelector uses them to
 * refuse item types it cannot wrap.
 */
using System;
using System.Collections;
using Dalronia.XML.Css;
namespace Dalronia.XML.Css
{
	/// <summary>
	/// Holds one selector as a flat item list plus the media types and flags it applies under. The
	/// items list is stored, not copied, so a caller that changes the list afterwards changes what
	/// this selector matches.
	/// </summary>
	internal class CompoundSelector
	{
		#region fields
		/// <summary>
		/// MatchesFrom reads the last compound as the items after the final CombinatorSelector, and
		/// each CombinatorSelector links the compound on its left to the one on its right.
		/// </summary>
		private ArrayList items;
		/// <summary>
		/// Matches rejects any request whose media bits share none with these.
		/// </summary>
		StyleSheetLoader.MediaTypes media;
		SelectorFlags scope;
		#endregion
		#region constructors

		internal CompoundSelector(ArrayList selectorItems, StyleSheetLoader.MediaTypes media, SelectorFlags flags)
		{
			if (object.ReferenceEquals(selectorItems, null))
				throw new System.ArgumentNullException("selectorItems");
			this.items = selectorItems;
			this.media = media;
			// A zero flags value is stored as SelectorFlags.None.
			this.scope = (flags==0)? SelectorFlags.None :  flags;
		}
		

		#endregion
		#region properties
		/// <summary>
		/// Counts items by the Combinator value each reports. GeneralSibling (IdSelector) adds to
		/// IdCount. Child (AttributeSelector), AdjacentSibling (ClassSelector), Column
		/// (PseudoClassSelector) and Has (LangSelector) add to ClassCount. Descendant
		/// (ElementSelector) adds to TypeCount. None, Or and Namespace add nothing. Example: an
		/// element item, a class item and an ID item give IdCount 1, ClassCount 1 and TypeCount 1.
		/// The counts are rebuilt on every get.
		/// </summary>
		public Specificity Weight
		{
			get
			{
				Specificity result = new Specificity();
				foreach(ISelectorMatch item in items)
				{
					switch(item.Combinator)
					{
						case Combinator.GeneralSibling:
						{
							result.IdCount++;
							break;
						}

						case Combinator.Child:
						case Combinator.AdjacentSibling:
						case Combinator.Column:
						case Combinator.Has:
						{
							result.ClassCount++;
							break;	
						}

						case Combinator.Descendant:
						{
							result.TypeCount++;
							break;
						}
						// A NotSelector adds to the same count its inner item would, so a negated
						// ID item still counts as an ID. Inner kinds outside these cases add
						// nothing.
						case Combinator.Not:
						{
							switch (((NotSelector) item).InnerItemType)
							{
								case Combinator.GeneralSibling:
								{
									result.IdCount++;
									break;
								}
		
								case Combinator.Child:
								case Combinator.AdjacentSibling:
								case Combinator.Column:
								case Combinator.Has:
								{
									result.ClassCount++;
									break;	
								}
		
								case Combinator.Descendant:
								{
									result.TypeCount++;
									break;
								}
							}
							break;
						}
					}
				}
				return result;
			}
		}
		public ArrayList Items
		{
			get{return items;}
		}
		/// <summary>
		/// A new value changes which media Matches accepts from then on.
		/// </summary>
		public StyleSheetLoader.MediaTypes MediaTypes
		{
			get{return media;}
			set{media = value;}
		}
		public SelectorFlags Flags
		{
			get{return scope;}
		}
		#endregion
		#region my methods

		/// <summary>
		/// An empty item list returns true before the media test, so it matches every node under
		/// any media. Otherwise the media bits must overlap, and the node must be an
		/// XmlTreeElement: any other node becomes null and fails in MatchesFrom. Matching starts at
		/// the last item, which is the rightmost compound.
		/// </summary>
		public bool Matches(IXmlNode node, StyleSheetLoader.MediaTypes mediaTypes)
		{
			if (items.Count == 0)
				return true;

			if ((this.media & mediaTypes) == 0)
				return false;

			return MatchesFrom(node as XmlTreeElement, -1 + items.Count);
		}

		/// <summary>
		/// Tests the compound that ends at index against element, then recurses leftwards through
		/// the combinator before it. Trace for items [div, combinator LastChild, p, .x]: from index
		/// 3 it collects .x and p, stops at the combinator at index 1 and checks both on the
		/// element. It then calls itself on the parent with index 0, where div is checked and index
		/// falls to -1, giving true.
		/// </summary>
		private bool MatchesFrom(XmlTreeElement element, int index)
		{
					// Musíme testovat od konce. Pravdìpodobnì to slouží k lepší výkonnosti.
					if (object.ReferenceEquals(element, null))
						return false;
					
					// Items are pushed from right to left, and a Stack enumerates the last pushed
					// item first, so the compound's items are checked in list order. The loop
					// leaves index at the combinator, or at -1 when none remains.
					System.Collections.Stack s = new System.Collections.Stack();
					for(; index >= 0; index--)
					{
						if (((ISelectorMatch) items[index]).Combinator == Combinator.None)
							break;
						s.Push(items[index]);
					}
					foreach(ISelectorMatch item in s)
					{
						if (!item.Matches(element))
							return false;
					}
					// An index of 0 or less means the leftmost compound has matched. If the item at 0 is
					// itself a combinator, the match succeeds with nothing to its left.
					if (index <= 0)
						return true;

					// Here items[index] reported Combinator.None; an item of any other type than
					// CombinatorSelector ends the match as false.
					CombinatorSelector combinator = items[index] as CombinatorSelector;
					if (combinator == null)
						return false;

					// Every combinator case reaches its left-hand compound through the parent, so
					// an element without a parent fails here.
					if (element.Parent == null)
						return false;

					// The combinator's PseudoKind picks the relation to follow; an unlisted kind
					// fails.
					switch(combinator.Kind)
					{
						case PseudoKind.LastChild:
						{
							// ">"
							return MatchesFrom(element.Parent as XmlTreeElement, index-1);
						}

						case PseudoKind.FirstChild:
						{
							// " "
							while(element != null)
							{
								// Tries the parent first, then each higher ancestor. When the
								// climb reaches a node that is not an XmlTreeElement, MatchesFrom
								// receives null and returns false, and the loop ends.
								if(MatchesFrom(element.Parent as XmlTreeElement, index-1))
									return true;

								element = element.Parent as XmlTreeElement;
							}
							return false;
						}

						case PseudoKind.Empty:
						{
							// Walks every earlier sibling from nearest to first, and any single
							// match is enough. Non-element children become null and fail in
							// MatchesFrom. For the first child, IndexOf minus one gives -1, so the
							// loop body never runs.
							int position = element.Parent.Children.IndexOf(element) - 1;
							while (position>=0)
							{
								if(MatchesFrom(element.Parent.Children[position] as XmlTreeElement, index-1))
									return true;
								position--;
							}							
							return false;
						}

						case PseudoKind.OnlyChild:
						{
							// Skips non-element children back to the nearest earlier element
							// sibling. Only that one sibling is tried, and if none exists the
							// match fails.
							int position = element.Parent.Children.IndexOf(element) - 1;
							while (position>=0 && object.ReferenceEquals(element.Parent.Children[position] as XmlTreeElement, null))
							{
								position--;
							}
							if (position < 0)
								return false;
							return MatchesFrom(element.Parent.Children[position] as XmlTreeElement, index-1);								
						}										

						default:
						{
							return false;
						}
					}
		}		

		#endregion
	}

	/// <summary>
	/// Selector counts that are compared field by field: IdCount first, then ClassCount, then
	/// TypeCount.
	/// </summary>
	internal struct Specificity
	{
		public byte IdCount; // IDÈka
		public byte ClassCount; // tøídy
		public byte TypeCount; // elementy (pod-prvky)


		// âím je vyšší prùmìr, tím je vyšší score prvku.
		public int CompareTo(Specificity other)	// røízení podle kritérií selektorù
		{
			// Returns at the first count that differs. Example: (0,2,0) against (0,1,5) returns 1
			// because ClassCount decides before TypeCount is looked at.
			if (this.IdCount < other.IdCount) return -1;
			if (this.IdCount > other.IdCount) return 1;
			
			if (this.ClassCount < other.ClassCount) return -1;
			if (this.ClassCount > other.ClassCount) return 1;

			if (this.TypeCount < other.TypeCount) return -1;
			if (this.TypeCount > other.TypeCount) return 1;
			
			return -1;
		}
	}

	/// <summary>
	/// Matches an element by local name and namespace; a null name accepts any local name.
	/// </summary>
	internal class ElementSelector: ISelectorMatch
	{
		#region fields
		private Tag name;
		private Tag namespaceURI;
		/// <summary>
		/// Chooses the namespace test: None requires no namespace, Tag requires exactly
		/// namespaceURI, and any other value skips the namespace check.
		/// </summary>
		private NodeKind namespaceStatus;
		#endregion

		#region constructors

		internal ElementSelector(Tag name, Tag namespaceURI, NodeKind namespaceStatus)
		{
			this.name = name;
			this.namespaceURI = namespaceURI;
			this.namespaceStatus = namespaceStatus;
		}

		#endregion	
		#region properties

		public Tag Name
		{
			get{return name;}
		}
		public Tag NamespaceURI
		{
			get{ return namespaceURI;}
		}
		public NodeKind NamespaceMatch
		{
			get{return this.namespaceStatus;}
		}
		#endregion
		#region my methods
		public Combinator Combinator
		{
			get{return Combinator.Descendant;}
		}

		public bool Matches(XmlTreeElement element)
		{
			if(element == null)
				return false;
			
			if (!object.ReferenceEquals(this.name, null) && this.name != element.Name.LocalName)
				return false;

			switch(this.namespaceStatus)
			{
				case NodeKind.None:
				{
					// A null namespace and one whose text is empty both count as no namespace.
					if (!object.ReferenceEquals(element.Name.NamespaceURI, null) && element.Name.NamespaceURI.ToString().Length > 0)
						return false;
					break;
				}

				case NodeKind.Tag:
				{
					// An element with no namespace never passes a Tag test, even when namespaceURI
					// is itself null.
					if (object.ReferenceEquals(element.Name.NamespaceURI, null) || element.Name.NamespaceURI != this.namespaceURI)
						return false;
					break;
				}
			}
			return true;
		}


		#endregion
	}

	/// <summary>
	/// Matches an element by one attribute and a value test chosen by matchType.
	/// </summary>
	internal class AttributeSelector : ISelectorMatch
	{		
		#region fields 
		private Tag name, namespaceURI;
		private NodeKind namespaceStatus;
		private string matchValue;
		private AttributeMatchType matchType;
		#endregion

		#region constructors
		internal AttributeSelector(Tag name, Tag namespaceURI, NodeKind namespaceStatus, string matchValue, AttributeMatchType matchType)
		{
			this.name = name; 
			this.namespaceURI = namespaceURI;
			this.namespaceStatus = namespaceStatus;			
			this.matchValue = matchValue;
			this.matchType = matchType;
		}

		#endregion
		
		#region properties
		public Tag Name
		{
			get {return name;}
		}
		public NodeKind NamespaceMatch
		{
			get{return namespaceStatus;}
		}
		#endregion
		#region my methods
		public Combinator Combinator
		{
			get{return Combinator.Child;}
		}

		public bool Matches(XmlTreeElement element)
		{
			if (element == null)
				return false;

			// With namespaceStatus Tag or Text, the attribute is looked up by its full qualified
			// name. Any other status scans all attributes and accepts any attribute with the right
			// local name, in any namespace, whose value passes.
			if (namespaceStatus == NodeKind.Tag || namespaceStatus == NodeKind.Text)
			{			
				IXmlValue value = element.Attributes[new QualifiedName(this.name, this.namespaceURI)] as IXmlValue;
				if (!object.ReferenceEquals(value, null))
				{
					string valueAsString = value.ToString();
					switch (matchType)
					{
						case Dalronia.XML.Css.AttributeMatchType.DashMatch:
							// DashMatch here needs the value to equal the match value or to begin
							// with the match value and a hyphen.
							if (valueAsString == matchValue || valueAsString.StartsWith(String.Format("{0}-", matchValue)))
								return true;
							else
								return false;
						case Dalronia.XML.Css.AttributeMatchType.StartsWith:
							if (valueAsString.StartsWith(matchValue))
								return true;
							else
								return false;
						case Dalronia.XML.Css.AttributeMatchType.EndsWith:
							if (valueAsString.EndsWith(matchValue))
								return true;
							else
								return false;
						case Dalronia.XML.Css.AttributeMatchType.Includes:
						{
							// Includes matches the word only where it is bounded by spaces or the
							// string ends. A value that is exactly the word also matches.
							System.Text.RegularExpressions.Regex r = new System.Text.RegularExpressions.Regex(String.Format(@"(^{0}$)|(^{0} )|( {0} )|( {0}$)", System.Text.RegularExpressions.Regex.Escape(matchValue))); 
							// Regex.Escape makes matchValue literal. Example: "b" matches "a b c"
							// through the middle group and "b c" through the leading one, but not
							// "ab c". Only plain spaces separate words, so a tab between words
							// prevents a match.
							if (r.IsMatch(valueAsString))
								return true;
							else
								return false;
						}
						case Dalronia.XML.Css.AttributeMatchType.Exact:
						if (valueAsString == matchValue)
							return true;
						else
							return false;
						case Dalronia.XML.Css.AttributeMatchType.Contains:
							if (valueAsString.IndexOf(matchValue)>-1)
								return true;
							else
								return false;
						// A match type with no case here fails.
						default:
							return false;
					}
				}
				// A missing attribute fails every match type.
				return false; 
			}
			else 
			{
				// Every key is cast to QualifiedName. A value that fails does not end the scan,
				// which goes on to later attributes with the same local name.
				foreach(DictionaryEntry entry in element.Attributes)
				{
					if (((QualifiedName)entry.Key).LocalName == this.name)
					{
						string valueAsString = entry.Value.ToString();
						// A match type with no case here just moves on, so such a scan ends false.
						switch (matchType)
						{
							// Example for DashMatch with "en": "en" and "en-US" pass, "english"
							// does not.
							case Dalronia.XML.Css.AttributeMatchType.DashMatch:
								if (valueAsString == matchValue || valueAsString.StartsWith(String.Format("{0}-", matchValue)))
									return true;
								break;
							case Dalronia.XML.Css.AttributeMatchType.StartsWith:
								if (valueAsString.StartsWith(matchValue))
									return true;
								break;
							case Dalronia.XML.Css.AttributeMatchType.EndsWith:
								if (valueAsString.EndsWith(matchValue))
									return true;
								break;
							case Dalronia.XML.Css.AttributeMatchType.Includes:
							{
								System.Text.RegularExpressions.Regex r = new System.Text.RegularExpressions.Regex(String.Format(@"(^{0}$)|(^{0} )|( {0} )|( {0}$)", System.Text.RegularExpressions.Regex.Escape(matchValue))); 
								if (r.IsMatch(valueAsString))
									return true;
								break;
							}
							case Dalronia.XML.Css.AttributeMatchType.Exact:
							if (valueAsString == matchValue)
								return true;
							break;
							case Dalronia.XML.Css.AttributeMatchType.Contains:
								if (valueAsString.IndexOf(matchValue)>-1)
									return true;
								break;
						}
					}
				}				
				return false;
			}
		}
		#endregion
	}

	/// <summary>
	/// Marks the boundary between two compounds; its Kind tells MatchesFrom which tree relation
	/// links them. It reports Combinator.None, so MatchesFrom stops collecting items there and
	/// never calls this Matches, which throws.
	/// </summary>
	internal class CombinatorSelector : ISelectorMatch
	{
		#region fields
		private PseudoKind kind;
		#endregion

		#region constructors
		internal CombinatorSelector(PseudoKind kind)
		{
			this.kind = kind;
		}	
		#endregion 

		#region methods
		public Combinator Combinator
		{
			get{return Combinator.None;}
		}

		public PseudoKind Kind
		{
			get {return kind;}
		}

		public bool Matches(XmlTreeElement element)
		{
			throw new XmlParseException("This can't be invoked!");
		}
		#endregion 
	}

	/// <summary>
	/// Matches when the attribute named by classTag, looked up with no namespace, holds className
	/// as one of its space-separated words.
	/// </summary>
	internal class ClassSelector: ISelectorMatch
	{
		#region fields
		private string className;
		private Tag classTag;
		#endregion

		#region constructors

		internal ClassSelector(string cssClass, Tag classTag)
		{
			// A null or empty class name and a null tag are refused, so className is never empty.
			if (cssClass == null || cssClass.Length ==0 || object.ReferenceEquals(classTag, null))
				throw new System.ArgumentException("cssClass or classTag");

			this.className = cssClass;
			this.classTag = classTag;
		}

		#endregion

		#region my methods

		public Combinator Combinator
		{
			get{return Combinator.AdjacentSibling;}
		}
		public string ClassName
		{
			get{return className;}
		}

		public bool Matches(XmlTreeElement element)
		{
			if (element == null)
				return false;

			IXmlValue value = element.Attributes[new QualifiedName(classTag, null)] as IXmlValue;
			if (!object.ReferenceEquals(value, null))
			{
				// Splits on single spaces only, so "a  b" yields "a", "" and "b". The empty piece
				// can never equal the non-empty className.
				string[] valuear = value.ToString().Split(' ');
				foreach(string item in valuear)
				{
					if (item == className)
						return true;
				}
				return false;
			}
			return false;
		}

		#endregion
	}

	/// <summary>
	/// Matches when the attribute named by idTag, looked up with no namespace, equals id exactly,
	/// case included.
	/// </summary>
	internal class IdSelector: ISelectorMatch
	{
		#region fields
		private string id;
		private Tag idTag;
		#endregion

		#region constructors
		internal IdSelector(string id, Tag idTag)
		{
			if (id == null || id.Length ==0 || object.ReferenceEquals(idTag, null))
				throw new System.ArgumentException("id or idTag");

			this.id = id;
			this.idTag = idTag;
		}

		#endregion
		#region my methods

		public Combinator Combinator
		{
			get{return Combinator.GeneralSibling;}
		}

		public string Id
		{
			get{return id;}
		}

		public bool Matches(XmlTreeElement element)
		{
			if (element == null)
				return false;

			IXmlValue value = element.Attributes[new QualifiedName(idTag, null)] as IXmlValue;
			if (!object.ReferenceEquals(value, null))
			{
				string valueAsString = value.ToString();
				if (valueAsString == id)
					return true;
				else
					return false;
			}
			return false;
		}
		#endregion
	}

	/// <summary>
	/// Evaluates simple pseudo-classes from the element's place in the tree. Interaction states
	/// such as Hover, Focus or Checked always return false.
	/// </summary>
	internal class PseudoClassSelector: ISelectorMatch
	{
		#region fiedls
		private PseudoKind2 pseudo;
		#endregion

		#region constructors
		internal PseudoClassSelector(PseudoKind2 pseudoClass)
		{
			// Pseudo-elements, the Nth kinds and Lang are refused here. PseudoElementSelector and
			// NthPseudoClassSelector accept those PseudoKind2 values instead.
			switch(pseudoClass)
			{
				case PseudoKind2.After:
				case PseudoKind2.Before:
				case PseudoKind2.FirstLine:
				case PseudoKind2.FirstLetter:
				case PseudoKind2.Lang:
				case PseudoKind2.NthChild:
				case PseudoKind2.NthLastChild:
				case PseudoKind2.NthLastOfType:
				case PseudoKind2.NthOfType:
				case PseudoKind2.Selection:
				throw new System.ArgumentException("pseudoClass");
				default:
				this.pseudo = pseudoClass;
				break;
			}
		}

		#endregion
		#region my methods

		public Combinator Combinator
		{
			get{return Combinator.Column;}
		}
		public PseudoKind2 Pseudo
		{
			get{return pseudo;}
		}

		public bool Matches(XmlTreeElement element)
		{
			if (element == null)
				return false;

			switch (pseudo)
			{
				case PseudoKind2.Active:
				{
					return false;
				}	
			
				case PseudoKind2.Checked:
					return false;

				case PseudoKind2.Disabled:
					return false;

				case PseudoKind2.Empty:
					// Children counts every child node, so an element holding only text is not
					// Empty.
					if (element.Children.Count == 0)
						return true;
					return false;

				case PseudoKind2.Enabled:
					return false;

				case PseudoKind2.FirstChild:
					if (element.Parent == null)
						return false;

					// Only element siblings count, so text before the element is ignored.
					foreach(IXmlNode sibling in element.Parent.Children)
					{
						if (sibling is XmlTreeElement)
							return object.ReferenceEquals(sibling, element);
					}
					return false;

				case PseudoKind2.FirstOfType:
					if (element.Parent == null)
						return false;

					// The first sibling whose Name equals this element's decides, and the result
					// is true only if that sibling is this element. Example: in children [a, b,
					// a(this)], the first a is found first, so the result is false.
					foreach(IXmlNode sibling in element.Parent.Children)
					{
						XmlTreeElement doc = sibling as XmlTreeElement;
						if (doc != null && doc.Name == element.Name)
						{ 
							// It's it? 
							if (doc.Equals(element))
								return true;
							else
								return false;
							
						}
					}
					return false;

				case PseudoKind2.Focus:
					return false;

				case PseudoKind2.Hover:
					return false;

				case PseudoKind2.Indeterminate:
					return false;

				case PseudoKind2.LastChild:
					if (element.Parent == null)
						return false;

					// Scans from the end, so trailing text nodes are passed over and the last
					// element child decides.
					for(int i=element.Parent.Children.Count-1; i >= 0; i-- )
					{
						if (element.Parent.Children[i] is XmlTreeElement)
							return object.ReferenceEquals(element.Parent.Children[i], element);
					}
					return false;

				case PseudoKind2.LastOfType:
					if (element.Parent == null)
						return false;

					for(int i=element.Parent.Children.Count-1; i >= 0; i-- )
					{
						XmlTreeElement doc = element.Parent.Children[i] as XmlTreeElement;
						if (doc != null && doc.Name == element.Name)
						{ 
							// It's it? 
							if (doc.Equals(element))
								return true;
							else
								return false;							
						}
					}
					return false;

				case PseudoKind2.Link:
					return false;

				case PseudoKind2.OnlyChild:
					if (element.Parent == null)
						return false;

					// Any other element child fails the test. Text siblings do not count, so an
					// element beside only text is an only child.
					foreach(IXmlNode sibling in element.Parent.Children)
					{
						if (sibling is XmlTreeElement && !object.ReferenceEquals(sibling, element))
							return false;
					}
					return true;

				case PseudoKind2.OnlyOfType:
					if (element.Parent == null)
						return false;

					// Succeeds unless some other sibling has an equal Name; the element itself is
					// passed over with continue.
					foreach(IXmlNode sibling in element.Parent.Children)
					{
						XmlTreeElement doc = sibling as XmlTreeElement;
						if (doc != null && doc.Name == element.Name)
						{ 
							// It's it? 
							if (doc.Equals(element))
								continue;
							else
								return false;
							
						}
					}
					return true;

				// Root means the element has no parent at all.
				case PseudoKind2.Root:
					if (element.Parent == null)
						return true;
					return false;

				case PseudoKind2.Target:
					return false;

				case PseudoKind2.Visited:
					return false;


				// Any PseudoKind2 value not listed above throws.
				default:
					throw new NotImplementedException("pseudoClass");
			}
		}
		#endregion
	}

	/// <summary>
	/// Matches the Nth-family pseudo-classes. Matches works out the element's 1-based position in
	/// the way its kind defines, and MatchesIndex tests that position against step and offset.
	/// </summary>
	internal class NthPseudoClassSelector : ISelectorMatch
	{
		#region fields
		private PseudoKind2 pseudo;
		/// <summary>
		/// Together with offset, describes the positions offset, offset+step, offset+2*step and so
		/// on.
		/// </summary>
		private int step;
		private int offset;
		#endregion

		#region constructors

		internal NthPseudoClassSelector(PseudoKind2 paramPseudoClass, int step, int offset)
		{
			switch(paramPseudoClass)
			{
				case PseudoKind2.NthChild:
				case PseudoKind2.NthLastChild:
				case PseudoKind2.NthLastOfType:
				case PseudoKind2.NthOfType:
					this.pseudo = paramPseudoClass;
					break;
				default:
					throw new System.ArgumentException("paramPseudoClass");
			}

			this.step = step;
			this.offset = offset;
		}

		#endregion

		#region my methods
		public Combinator Combinator
		{
			get{return Combinator.Namespace;}
		}

		public PseudoKind2 Pseudo
		{
			get{return pseudo;}
		}

		/// <summary>
		/// Tests whether (position - offset) is a non-negative multiple of step. For example, step 2 with offset
		/// 1 matches positions 1, 3 and 5. A step of 0 matches only the offset itself.
		/// </summary>
		public bool MatchesIndex(int position)
		{
			if (step == 0)
				return position == offset;
			// A negative step matches positions up to the offset. Example: step -1 with offset 3
			// matches 1, 2 and 3, while for 4 the quotient (4-3)/-1 is -1.
			if ((position-offset)%step != 0)
				return false;
			else
				return (position-offset)/step >= 0;
		}

		public bool Matches(XmlTreeElement element)
		{
			if (element == null)
				return false;

			int ind;
			switch(pseudo)
			{
				case PseudoKind2.NthChild:
				{
					if (object.ReferenceEquals(element.Parent, null))
						return false;

					// Only element siblings count, so text before the element is ignored.
					ind = 0;
					// Example: children [text, a, text, b(this)] leave ind at 1, so b is at
					// position 2.
					foreach(IXmlNode sibling in element.Parent.Children)
					{
						if (object.ReferenceEquals(sibling, element))
							break;
						if (sibling is XmlTreeElement)
							ind++;
					}
					if (this.MatchesIndex(ind+1))
						return true;
					else
						return false;					
				}

				case PseudoKind2.NthLastChild:
				{
					if (object.ReferenceEquals(element.Parent, null))
						return false;

					// Only element siblings after the element count, so the last element is 1.
					ind = 1;
					for(int i=element.Parent.Children.Count-1; i >= 0; i-- )
					{
						if (object.ReferenceEquals(element.Parent.Children[i], element))
							break;
						if (element.Parent.Children[i] is XmlTreeElement)
							ind++;
					}
					if (this.MatchesIndex(ind))
						return true;
					else
						return false;					
				}

				case PseudoKind2.NthLastOfType:
				{
					if (object.ReferenceEquals(element.Parent, null))
						return false;

					// Hledám index i z opaèné strany: dále v kódu.
					int siblingCount = 0;
					int siblingPosition = 0;
					// Only local names are compared, so same-named siblings in other namespaces
					// count as the same type, and children with a null Name are skipped. Example:
					// with four same-named siblings and the element second, its position from the
					// end is 4 - 2 + 1 = 3.
					foreach(IXmlNode item in element.Parent.Children)
					{
						if (!object.ReferenceEquals(item.Name, null) && item.Name.LocalName == element.Name.LocalName)
						{
							siblingCount++;
							if (object.ReferenceEquals(item, element))
								siblingPosition = siblingCount;
						}
					}
					// siblingCount is the number of same-type siblings and siblingPosition is the element's 1-based
					// position among them. So siblingCount - siblingPosition + 1 is its position counted from the
					// end.
					if (this.MatchesIndex(siblingCount-siblingPosition+1))
						return true;
					else
						return false;					
				}

				case PseudoKind2.NthOfType:
				{
					if (object.ReferenceEquals(element.Parent, null))
						return false;

					ind = 0;
					foreach(IXmlNode item in element.Parent.Children)
					{
						// Counts same-named siblings up to and including the element, giving its
						// 1-based position among them. The third p child gets 3 whatever text or
						// other elements lie between.
						if (!object.ReferenceEquals(item.Name, null) && item.Name.LocalName == element.Name.LocalName)
						{
							ind++;
							if (object.ReferenceEquals(item, element))
								break;
						}
					}
					if (this.MatchesIndex(ind))
						return true;
					else
						return false;					
				}
				
				default:
					return false;
			}
		}
		#endregion
	}

	/// <summary>
	/// Before, After and FirstLetter accept every non-null element, while FirstLine and Selection
	/// accept none. It reports Combinator.Or, which Weight does not count and NotSelector refuses.
	/// </summary>
	internal class PseudoElementSelector : ISelectorMatch
	{
		#region fields
		private PseudoKind2 pseudo;		
		#endregion

		#region constructors
		internal PseudoElementSelector(PseudoKind2 pseudoElement)
		{
			switch(pseudoElement)
			{
				case PseudoKind2.After:
				case PseudoKind2.Before:
				case PseudoKind2.FirstLine:
				case PseudoKind2.FirstLetter:
				case PseudoKind2.Selection :				
					this.pseudo = pseudoElement;
					break;
				default:
					throw new System.ArgumentException("pseudoClass");

			}
		}
		#endregion

		#region mu methods
		public Combinator Combinator
		{
			get{return Combinator.Or;}
		}

		public PseudoKind2 Pseudo
		{
			get{return pseudo;}
		}
		
		public bool Matches(XmlTreeElement element)
		{
			if (element == null)
				return false;

			switch (pseudo)
			{
				case PseudoKind2.After: // :after
					return true;

				case PseudoKind2.Before: // :before
					return true;

				case PseudoKind2.FirstLetter: //first-letter
					return true;

				case PseudoKind2.FirstLine: // first-line
					return false;

				case PseudoKind2.Selection: // selection
					return false;

				default:
					throw new NotImplementedException("pseudoElement");
			}


		}
		#endregion
	}

	/// <summary>
	/// Negates one inner item. Items reporting None, Or or Not cannot be wrapped; among the types
	/// here, these are CombinatorSelector, PseudoElementSelector and NotSelector itself, so
	/// negations never nest.
	/// </summary>
	internal class NotSelector : ISelectorMatch
	{
		#region fiedls
		private ISelectorMatch selector;
		#endregion

		#region constructors

		internal NotSelector(ISelectorMatch selector)
		{
			if (object.ReferenceEquals(selector, null))
				throw new System.ArgumentNullException("selector");

			switch(selector.Combinator)
			{
				case Combinator.None:
				case Combinator.Or:
				case Combinator.Not:
					throw new System.ArgumentException("selector has invalid ItemType");


				default:
					this.selector = selector;
					break;
			}
		}

		#endregion
		#region properties

		public ISelectorMatch Selector
		{
			get{return selector;}
		}

		public Combinator Combinator
		{
			get{return Combinator.Not;}
		}

		/// <summary>
		/// Weight reads this to count the negation in the inner item's bucket.
		/// </summary>
		public Combinator InnerItemType
		{
			get{return selector.Combinator;}
		}

		#endregion

		#region my methods
		/// <summary>
		/// Returns the inverse of the inner item's result. Every inner type here returns false for
		/// a null element, so a null element makes this return true.
		/// </summary>
		public bool Matches(XmlTreeElement element)
		{
			// odloûmy to na podøízené selektory
			if (selector.Matches(element))
				return false;
			return true;		
		}	
		
		#endregion
	}

	/// <summary>
	/// Matches on the first attribute whose local name has the Id tested below. Once that attribute
	/// is found no later one is looked at, and an element without such an attribute fails.
	/// </summary>
	internal class LangSelector: ISelectorMatch
	{
		#region fields
		private string language;
		#endregion

		#region constructors

		internal LangSelector(string lang)
		{
			// An empty string is refused as well, with the same exception type as null.
			if (lang == null || lang.Length==0)
				throw new System.ArgumentNullException("lang");

			this.language = lang;
		}

		#endregion
		#region mu methods 

		public Combinator Combinator
		{
			get{return Combinator.Has;}
		}
		public string Language
		{
			get{return language;}
		}

		public bool Matches(XmlTreeElement element)
		{
			if (element == null)
				return false;

			foreach(DictionaryEntry entry in element.Attributes)
			{
				QualifiedName qualifiedName = entry.Key as QualifiedName;
				if (qualifiedName != null && qualifiedName.LocalName.Id==335)
				{
					// The attribute value must equal the selector's language or begin with it
					// followed by a hyphen. Otherwise the match fails.
					string strvalue = entry.Value.ToString();
					// For language "en", the values "en" and "en-GB" pass and "eng" fails.
					if (strvalue != language && !strvalue.StartsWith(language + "-"))
						return false;
					
					return true;
				}
			}
			return false;
		}

		

		#endregion
	}
}
