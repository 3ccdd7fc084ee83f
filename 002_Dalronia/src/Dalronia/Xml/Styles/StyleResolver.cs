/*
 * Works out each element's CSS values from a sorted StyleSheet, walking the tree from the root.
 * For each element it marks the matching normal rules in a bit mask and collects the matching
 * pseudo-element rules on the side. The mask is the key of a cache of built StyleDeclarations, so
 * elements that match the same rules share one set of declarations. Declarations from the inline
 * style attribute are then added to a copy, the important values are merged in, and the results
 * are written into the element's attributes. Pseudo-element rules go to elements that implement
 * IStyleContainer.
 */
using System;
using System.Collections.Generic;
using Dalronia.Geometry;
using Dalronia.Xml.Attributes;

namespace Dalronia.Xml.Styles
{
	using StringAttributeValue = Dalronia.Xml.Attributes.PositionedValueAttribute;
	using MediaType = Dalronia.Xml.Styles.PrintFlags;
	using StyleRule = Dalronia.Xml.Styles.NodeDescriptor;
	using SelectorOrigin = Dalronia.Xml.Styles.BorderFlags;
	using BitArray = Dalronia.Core.RuleMask;
	/// <summary>
	/// Represents a generator of CSS property values.
	/// </summary>
	public class StyleResolver
	{
		private CssParser				parser;			// Contains information about the webpage being transformed.
		private StyleSheet				styleSheet;			// Contains selectors with declared CSS properties.
		private Dictionary<BitArray, StyleDeclarations>	cache;			// Cache that holds attribute collections for element rules
		private BitArray						matchedRules;			// BitArray for element rules
		private AttributeFactory						styleAttribute;          // STYLE attribute
		private Boolean							useStyleAttribute;			// Determines if STYLE attribute is used to set element rules
		private readonly List<StyleRule>			pseudoRules = new List<StyleRule>();
																// List of matched pseudo-element rules

		/// <summary>
		/// Constructs a new <see cref="StyleResolver"/>.
		/// </summary>
		/// <param name="cssData">
		/// <see cref="StyleSheet"/> object created by parsing stylesheet.</param>
		/// <param name="parser">Information about the page being transformed.</param>
		public StyleResolver(StyleSheet cssData, AttributeFactory styleAttribute, CssParser parser)
		{
            if (ReferenceEquals(parser, null))
				throw new ArgumentNullException("parser");

            if (ReferenceEquals(styleAttribute, null))
				useStyleAttribute = false;
			else {
                this.styleAttribute = styleAttribute;
				useStyleAttribute = true;
			}
			this.parser				= parser;
            // A null sheet is replaced by an empty one, so the mask below can still be sized from
            // RuleCount.
            this.styleSheet					= ReferenceEquals(cssData, null) ? new StyleSheet() : cssData;
			// The rules must be sorted before the mask is sized and before any matching, because
			// bit i in the mask refers to rule i in sorted order.
			this.styleSheet.SortRules();
			this.matchedRules				    = BitArray.Create(this.styleSheet.RuleCount);
			this.cache				= new Dictionary<BitArray, StyleDeclarations>();
		}

		/// <summary>
		/// Resets inner objects and sets <see cref="StyleSheet"/> object.
		/// </summary>
		/// <param name="cssData">
		/// <see cref="StyleSheet"/> object created by parsing stylesheet.</param>
		public void Reset(StyleSheet cssData)
		{
            if (ReferenceEquals(cssData, null))
				throw new ArgumentNullException("cssData");

			// A new sheet changes what each rule index means, so the cache keyed on the old masks
			// is cleared and the mask is rebuilt for the new rule count.
			this.styleSheet				= cssData;
			this.styleSheet.SortRules();
			this.cache.Clear();
			this.matchedRules				= BitArray.Create(cssData.RuleCount);
		}

		/// <summary>
		/// Gets and sets StyleAttribute.
		/// </summary>
		public AttributeFactory StyleAttribute
		{
			get { return styleAttribute; }
			// A null value turns off inline style parsing; any other value turns it on.
			set
			{
				if(ReferenceEquals(value, null))
				{
					useStyleAttribute				= false;
					styleAttribute				= null;
				}
				else
				{
					useStyleAttribute				= true;
					styleAttribute				= value;
				}
			}
		}

		/// <summary>
		/// Sets Declared CSS properties on an element.
		/// </summary>
		/// <param name="element">Element to set CSS properties on.</param>
		public void ApplyStyles(IXmlNode element, MediaType media)
		{
			// An element with this local name id is skipped together with its whole subtree.
			if (element.Name.LocalNameId == 5004)
				return;

			this.ApplyElementStyles(element, media);

			// Children are processed after their parent, so the traversal is depth-first and
			// visits each parent before its children.
			for (int index = 0; index < element.Children.Count; ++index) {
				this.ApplyStyles(element.Children[index], media);
			}
		}

		/// <summary>
		/// Sets Declared CSS properties on a single element.
		/// </summary>
		/// <param name="element">Element to set CSS properties on.</param>
		private void ApplyElementStyles(IXmlNode element, MediaType media)
		{
            if (ReferenceEquals(element, null))
				throw new ArgumentNullException("element");

			// The mask and the pseudo-rule list are shared fields, so they are cleared for each
			// element before matching.
			this.matchedRules.Reset();
			this.pseudoRules.Clear();
			
			// Rules whose origin is Ignored are never tested; rules with origin None set a bit,
			// and all other matched rules go through ReplacePseudoRule.
			for (int index = 0; index < this.styleSheet.RuleCount; ++index) {
				if(this.styleSheet[index].Selector.Origin!=SelectorOrigin.Ignored)
				if (this.styleSheet[index].Selector.Matches(element, media)) {
					if(this.styleSheet[index].Selector.Origin==SelectorOrigin.None)
						this.matchedRules[index] = true;
					else
						if (!this.ReplacePseudoRule(this.styleSheet[index]))
							this.pseudoRules.Add(styleSheet[index]);
				}
			}
			
			StyleDeclarations container;
			if (this.matchedRules.Length != 0)
			{
				// The cache hit and miss turn on the current set of matched bits, so two elements
				// that match the same normal rules reuse one built container.
				if (!this.cache.TryGetValue(this.matchedRules, out container))
				{
					container = new StyleDeclarations();
					// Declarations are added in sorted rule order, so when two rules set the same
					// property, the later rule's value replaces the earlier one.
					for (int index = 0; index < this.styleSheet.RuleCount; ++index)
					{
						if (this.matchedRules[index])
						{
							var tempSelector = this.styleSheet[index];
							container.StyleFlags |= tempSelector.StyleFlags;
							if (!ReferenceEquals(tempSelector.Declarations, null))
								foreach (var attribute in tempSelector.Declarations)
									container.AddRule(attribute.Key, attribute.Value, tempSelector.Selector.Origin);
							if (!ReferenceEquals(tempSelector.ImportantDeclarations, null))
								foreach (var attribute in tempSelector.ImportantDeclarations)
									container.AddOverride(attribute.Key, attribute.Value, tempSelector.Selector.Origin);
						}
					}
					// Empty containers are never cached, so the empty case builds a new container
					// each time.
					if (!container.IsEmpty)
						this.cache.Add(this.matchedRules, container);
				}
			}
			else container = new StyleDeclarations();

			#region Inline Style
			if (this.useStyleAttribute && !ReferenceEquals(element.Attributes[this.styleAttribute], null))
			{
				var styleSet = this.parser.ParseStyleAttribute(element.Attributes[this.styleAttribute] as StringAttributeValue, element.Content);
				if (!ReferenceEquals(styleSet, null))
				{
					// A non-empty container may be the cached one shared with other elements, so
					// it is cloned before inline rules are added; an empty one is never cached and
					// is changed in place.
					if (!container.IsEmpty)
						container = container.Clone();

					for (int index = 0; index < styleSet.RuleCount; ++index)
					{
						var tempSelector = styleSet[index];
						if (tempSelector.Selector.Origin != SelectorOrigin.Ignored && tempSelector.Selector.Matches(element, media))
							if (tempSelector.Selector.Origin == SelectorOrigin.None)
							{
								container.StyleFlags |= tempSelector.StyleFlags;
								if (!ReferenceEquals(tempSelector.Declarations, null))
								{
									foreach (var attribute in tempSelector.Declarations)
										container.AddRule(attribute.Key, attribute.Value, tempSelector.Selector.Origin);
									if (!ReferenceEquals(tempSelector.ImportantDeclarations, null))
										foreach (var attribute in tempSelector.ImportantDeclarations)
											container.AddOverride(attribute.Key, attribute.Value, tempSelector.Selector.Origin);
								}
							}
							else if (!this.ReplacePseudoRule(tempSelector))
								this.pseudoRules.Add(tempSelector);
					}
				}
			}
			#endregion

			// The important values are merged after all normal and inline rules have been added,
			// so they replace any normal value for the same property.
			container.MergeOverrides();

			// The style flags of every applied rule are ORed into element.Depth before the
			// attributes are copied.
			element.Depth |= container.StyleFlags;
			foreach (var attribute in container.Rules)
				element.Attributes[attribute.Key] = attribute.Value;

			if (element is IStyleContainer)
			{
				// When bit 8192 of Depth is set, the container is reset before the pseudo-element
				// rules are applied.
				if ((element.Depth & 8192) != 0)
					((IStyleContainer)element).Reset();
				((IStyleContainer)element).ApplyStyles(this.pseudoRules);
			}
		}

		/// <summary>
		/// Returns true when the caller must not add the rule. A before or after rule with no
		/// declaration 184, normal or important, is dropped. Otherwise the rule replaces the first
		/// kept rule of the same origin, so only the last matching rule per origin survives; for
		/// example, a second matching before rule takes the place of the first.
		/// </summary>
		private bool ReplacePseudoRule(StyleRule rule)
		{
			if (rule.Selector.Origin == SelectorOrigin.After || rule.Selector.Origin == SelectorOrigin.Before)
				if ((rule.Declarations == null || rule.Declarations.Get(184) == null) && (rule.ImportantDeclarations == null || rule.ImportantDeclarations.Get(184) == null))
					return true;
			for (int index = 0; index < pseudoRules.Count; ++index)
				if (pseudoRules[index].Selector.Origin == rule.Selector.Origin)
				{
					pseudoRules[index] = rule;
					return true;
				}
			// No kept rule shares this origin, so the caller adds the rule to the list.
			return false;
		}
	}
}
