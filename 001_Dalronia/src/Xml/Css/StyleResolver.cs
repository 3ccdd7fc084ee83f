/*
 * Computes a CssStyle for each element by testing every rule of a sorted RuleCollection, marking
 * matches in a reusable RuleMask, and building or reusing a cached style for that mask. Normal
 * declarations of all matched rules are applied before important ones. Declarations from the
 * element's style attribute, parsed by SelectorParser, are then applied to a copy. Apply walks an
 * element tree from its owner node and stores the result on each element.
 */
namespace Dalronia.XML.Css
{
	using System;
	using System.Collections;
	using Dalronia;
	using Dalronia.XML;
	using Dalronia.XML.Css;
	using Dalronia.Collections;

	internal class StyleResolver
	{
		SelectorParser parser;
		RuleCollection rules;

		Hashtable styleCache;
		Core.RuleMask ruleMask;

		QualifiedName styleAttribute;
		bool hasStyleAttribute;

		public StyleResolver(RuleCollection cssData, QualifiedName styleAttribute, SelectorParser parser)
		{
			if(object.ReferenceEquals(parser,null))
			{
				throw new ArgumentNullException("parser");
			}

			if( object.ReferenceEquals(styleAttribute,null) )
			{
				hasStyleAttribute = false;
			}
			else
			{
				this.styleAttribute = styleAttribute;
				hasStyleAttribute = true;
			}

			this.parser = parser;
			// A null rule set becomes an empty collection. Sorting matters because SetValue
			// overwrites: among matched rules, the one later in the sorted list wins for the same
			// name and table.
			rules = object.ReferenceEquals( cssData, null ) ? new RuleCollection() : cssData;
			rules.RuleList.Sort();
			// The mask is sized to the rule count and reused by every ComputeStyle call; Reset
			// rebuilds it whenever the rules change.
			ruleMask = Core.RuleMask.Create(rules.RuleList.Count);
			styleCache = new Hashtable();
		}

		public CssStyle ComputeStyle(XmlTreeElement element, StyleSheetLoader.MediaTypes media)
		{
			if(object.ReferenceEquals(element, null))
			{
				throw new ArgumentNullException("element");
			}
			ruleMask.Reset();
			for(int i = 0; i < rules.RuleList.Count; i++)
			{
				if( ((SelectorEntry)rules.RuleList[i]).Selector.Matches(element, media))
				{
					ruleMask[i] = true;
				}
			}

			CssStyle style = null;
			if(ruleMask.Length != 0)
			{
				// A cache hit returns the stored instance itself, not a copy, and that same
				// instance is returned for every later hit on this key.
				style = styleCache[ruleMask] as CssStyle;
				if(style == null)
				{
					style = new CssStyle();

					SelectorEntry entry;
					for(int k = 0; k < rules.RuleList.Count; k++)
					{
						if(ruleMask[k])
						{
							entry = rules.RuleList[k] as SelectorEntry;
							if(!object.ReferenceEquals(entry, null))
							{
								if (!object.ReferenceEquals(entry.Declarations, null))
								{
									// Normal declarations are applied here. Important declarations
									// of all matched rules are applied in a second pass, so they win
									// for the same name and table.
									foreach (System.Collections.DictionaryEntry declaration in entry.Declarations)
									{
										style.SetValue(declaration.Key as QualifiedName, declaration.Value as IXmlValue, entry.Selector.Flags);
									}
								}
							}
						}
					}
					for(int k = 0; k < rules.RuleList.Count; k++)
					{
						if(ruleMask[k])
						{
							entry = rules.RuleList[k] as SelectorEntry;
							if(!object.ReferenceEquals(entry, null) && !object.ReferenceEquals(entry.Declarations, null))
							{
								if (!object.ReferenceEquals(entry.ImportantDeclarations, null))
								{
									foreach (System.Collections.DictionaryEntry importantDeclaration in entry.ImportantDeclarations)
									{
										style.SetValue(importantDeclaration.Key as QualifiedName, importantDeclaration.Value as IXmlValue, entry.Selector.Flags);
									}
								}
							}
						}
					}
					if(ruleMask.Length != 0)
					{
						styleCache.Add(ruleMask, style);
					}
				}
			}
			else
			{
				style = new CssStyle();
			}


			if (hasStyleAttribute)
			{
				IXmlValue attributeValue = element.Attributes[styleAttribute] as IXmlValue;
				if(object.ReferenceEquals(attributeValue, null))
				{
					return style;
				}
				// The attribute value is turned into text and parsed as inline rules using the
				// element's Kind and the requested media; a null result leaves the style
				// unchanged.
				Core.TextSlice inlineText = (Core.TextSlice)element.Attributes[styleAttribute].ToString();
				RuleCollection inlineRules = parser.ParseInline(inlineText, element.Kind, media);
				if(!object.ReferenceEquals(inlineRules, null))
				{
					// Copy first so the cached instance shared with other elements is not changed.
					// A style created for this call only is not copied.
					if(ruleMask.Length != 0)
					{
						style = style.Clone();
					}
					
					foreach(SelectorEntry inlineEntry in inlineRules.RuleList)
					{
						if(inlineEntry.Selector.Matches(element, media) && !object.ReferenceEquals(inlineEntry.Declarations, null))
						{
							foreach (DictionaryEntry declaration in inlineEntry.Declarations)
							{
								style.SetValue(declaration.Key as QualifiedName, declaration.Value as IXmlValue, inlineEntry.Selector.Flags);
							}
							if (inlineEntry.ImportantDeclarations != null)
							{
								foreach (DictionaryEntry importantDeclaration in inlineEntry.ImportantDeclarations)
								{
									style.SetValue(importantDeclaration.Key as QualifiedName, importantDeclaration.Value as IXmlValue, inlineEntry.Selector.Flags);
								}
							}
						}
					}
				}
			}

			return style;
		}

		/// <summary>
		/// Unlike the constructor, this throws on a null rule set. The cache is cleared because its
		/// styles were built from the previous rules.
		/// </summary>
		public void Reset(RuleCollection cssData, QualifiedName styleAttribute)
		{
			if(object.ReferenceEquals(cssData, null))
			{
				throw new ArgumentNullException("cssData");
			}

			if( object.ReferenceEquals(styleAttribute,null) )
			{
				hasStyleAttribute = false;
			}
			else
			{
				this.styleAttribute = styleAttribute;
				hasStyleAttribute = true;
			}

			rules = cssData;
			rules.RuleList.Sort();
			styleCache.Clear();
			ruleMask = Core.RuleMask.Create(cssData.RuleList.Count);
		}

		public QualifiedName StyleAttribute
		{
			set
			{
				// Null turns off style attribute handling in ComputeStyle.
				if(value == null)
				{
					hasStyleAttribute = false;
					styleAttribute = null;
				}
				else
				{
					hasStyleAttribute = true;
					styleAttribute = value;
				}
			}

			get{ return styleAttribute;}
		}

		public void Apply(ElementInfo info)
		{
			ApplyStylesRecursive(info.Owner);
		}

		private void ApplyStylesRecursive(IXmlNode node)
		{
			// A node that is not an XmlTreeElement ends the walk on its branch, and its children,
			// if any, are not visited.
			XmlTreeElement e = node as XmlTreeElement;

			if(object.ReferenceEquals(e, null))
			{
				return;
			}
			
			// Every element is styled for MediaTypes.All, so media-specific rules are filtered
			// only by what Selector.Matches does with that value.
			e.Style = ComputeStyle(e, StyleSheetLoader.MediaTypes.All);
			foreach(IXmlNode child in e.Children)
			{
				ApplyStylesRecursive(child);
			}
		}
	}
}
