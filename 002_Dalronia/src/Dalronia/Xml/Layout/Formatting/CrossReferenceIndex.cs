/*
 * Records markers as layout places them and answers marker retrievals from those records.
 * RegisterReference files each marker that has a class name under its page number and under every
 * enclosing placeholder content, keyed by element Id. Resolve dispatches on the retrieving node's
 * name to either a page-based or a content-based search. Both searches match by class name and
 * then choose among the matches by the retrieve-position value; the page search also falls back to
 * earlier pages for wider boundaries. A marker can be found only if it was registered before the
 * retrieval is resolved.
 */
using System.Collections.Generic;
using Dalronia.Collections;
using Dalronia.Xml.PageLayout.Elements;
using Dalronia.Xml.Attributes;
using Dalronia.Xml.Css;
using Dalronia.Formatting.Contents;
using Dalronia.Formatting;
using Dalronia.Formatting.Layout;

namespace Dalronia.Xml.Layout.Formatting
{
	using ContentElement = Dalronia.Formatting.Contents.Fo.ContentElement;
	using ContentKind = Dalronia.Formatting.Layout.ContentKind;
	using StringAttribute = Dalronia.Xml.Attributes.StringAttribute;
	using FoElement = Dalronia.Xml.IXmlNode;
	using IAttributeValue = Dalronia.Xml.IAttribute;
    /// <summary>
    /// Stores references registered by element ID, grouped by page and by content.
    /// </summary>
	internal class CrossReferenceIndex
	{
        /// <summary>
        /// Maps page number to element Id to reference. A later registration of the same element Id
        /// on the same page replaces the earlier one.
        /// </summary>
        Dalronia.Collections.BoundsMap<Dalronia.Collections.BoundsMap<CrossReference>> referencesByPage = new  Dalronia.Collections.BoundsMap<Dalronia.Collections.BoundsMap<CrossReference>>();
        /// <summary>
        /// Maps placeholder content Id to element Id to reference. The same reference object can
        /// appear under several contents.
        /// </summary>
        Dalronia.Collections.BoundsMap<Dalronia.Collections.BoundsMap<CrossReference>> referencesByContent = new Dalronia.Collections.BoundsMap<Dalronia.Collections.BoundsMap<CrossReference>>();

        /// <summary>
        /// Registers the marker's class name for the current page and for every enclosing placeholder content.
        /// </summary>
        public void RegisterReference(FoElement element, XslFoFormatter formatter, Dalronia.Xml.Fo.XslFoSchema names, LayoutBox box, bool skipPrimary, bool skipFallback)
        {
            // Markers without a marker-class-name are never registered.
            IAttributeValue id = names.MarkerClassName.GetEffectiveValue(element);
            if (id != null)
            {
                // The current page number is used both to look up the page entry and to key a new
                // one.
                Publisher.PageNumber pageNumber = formatter.CurrentPage.PageNumber;
                int pageIndex= pageNumber.Value;
                Dalronia.Collections.BoundsMap<CrossReference> pageReferences;
                if (!referencesByPage.TryGetValue(pageIndex, out pageReferences)) {
                    referencesByPage.Add(formatter.CurrentPage.PageNumber.Value, pageReferences = new Dalronia.Collections.BoundsMap<CrossReference>());
                }
                // With skipPrimary true, the reference is ineligible for the primary-only
                // positions; skipFallback does the same for the fallback-only position.
                CrossReference reference = new CrossReference(id.ToString(), !skipPrimary, !skipFallback, element);
                // The element must be the concrete element type, because the explicit cast throws
                // for any other IXmlNode.
                pageReferences[((Dalronia.Xml.Document.Elements.FoElement)element).Id] = reference;

                if (box != null)
                {
                    // Walks from the box through every parent, so a marker inside nested
                    // placeholders is filed under each of them. A null box skips content
                    // registration entirely.
                    while (box != null)
                    {
                        if (box.Style.Kind == ContentKind.Placeholder)
                        {
                            int contentId = box.Content2.Id;
                            Dalronia.Collections.BoundsMap<CrossReference> contentPages;
                            if (!referencesByContent.TryGetValue(contentId, out contentPages))
                            {
                                referencesByContent.Add(contentId, contentPages = new Dalronia.Collections.BoundsMap<CrossReference>());
                            }
                            contentPages[((Dalronia.Xml.Document.Elements.FoElement)element).Id] = reference;
                        }
                        // Each parent is cast to LayoutBox, so every ancestor in the chain must be
                        // one.
                        box = (LayoutBox)box.Parent;
                    }
                }
                
            }
        }
        
        /// <summary>
        /// Finds the reference that the given node points to.
        /// </summary>
        /// <param name="node">the referencing node</param>
        /// <param name="names">attribute definitions of the element</param>
        /// <param name="pageIndex">index of the current page</param>
        /// <param name="contentIndex">index of the current content</param>
		public CrossReference Resolve(IXmlNode node, Dalronia.Xml.Fo.XslFoSchema names, int pageIndex, int contentIndex)
        {
            // Node name codes pick the lookup: retrieve-marker searches by page and
            // retrieve-table-marker searches by content; any other node yields null.
            switch (node.Name.LocalName.Code)
            {
                case 663: // retrieve-marker
                    return GetIDBackLink(node, names, pageIndex);
                case 666: // retrieve-table-marker
                    // Only the table search uses contentIndex.
                    return GetGoogleBackLink(node, names, pageIndex, contentIndex);
            }
            return null;
        }

        // Finds a marker by class name among the registered pages
		private CrossReference GetIDBackLink(IXmlNode node, Dalronia.Xml.Fo.XslFoSchema names, int pageIndex)
		{
            // Without a retrieve class name, nothing is searched.
            IAttributeValue id = names.RetrieveClassName.GetEffectiveValue(node);
            if (id == null)
            {
                return null;
            }
            string name = id.ToString();

            IAttributeValue match = names.RetrieveBoundary.GetEffectiveValue(node);

            List<CrossReference> candidates = new List<CrossReference>();

            // Every boundary (page 1, page-sequence 2, document 3) searches the current page
            // first; types 2 and 3 go back to earlier pages below. Any other type finds no
            // candidates, and a null scope value throws here.
            switch (match.Type)
            {
                case 1:
                case 2:
                case 3:
                    // A page with no registrations gives no candidates here, but the earlier-page
                    // fallback below may still find one.
                    Dalronia.Collections.BoundsMap<CrossReference> pageReferences = referencesByPage.Get(pageIndex);
                    if (pageReferences != null)
                    {
                        foreach (CrossReference reference in pageReferences.Values)
                        {
                            if (string.Equals(reference.Value, name))
                            {
                                candidates.Add(reference);
                            }
                        }
                    }
                    break;
            }

            CrossReference relative = null;
            // Picks among the candidates in the page map's enumeration order. Position 1 takes the
            // first primary, 2 the first candidate of any kind, 3 the last primary and 4 the last
            // fallback; any other value leaves the result null. With candidates A (primary), B
            // (fallback only) and C (primary), 1 gives A, 2 gives A, 3 gives C and 4 gives B.
            switch (names.RetrievePosition.GetEffectiveValue(node).Type)
            {
                case 1:
                    foreach (CrossReference candidate in candidates)
                    {
                        if (candidate.IsPrimary)
                        {
                            relative = candidate;
                            break;
                        }
                    }
                    break;
                case 3:
                    foreach (CrossReference candidate in candidates)
                    {
                        if (candidate.IsPrimary)
                        {
                            relative = candidate;
                        }
                    }
                    break;
                case 2:
                    foreach (CrossReference @value in candidates)
                    {
                        relative = @value;
                        break;
                    }
                    break;
                case 4:
                    foreach (CrossReference candidate in candidates)
                    {
                        if (candidate.IsFallback)
                        {
                            relative = candidate;
                        }
                    }
                    break;
            }
            // With no qualifying marker on the current page, a page-sequence or document boundary
            // takes the last marker of the nearest earlier page that holds one.
            if (relative == null && (match.Type == 2 || match.Type == 3))
            {
                // The fallback ignores the position and both flags. Among pages before pageIndex,
                // the highest-numbered page holding the name wins, and within that page the last
                // match in enumeration order wins. For pageIndex 5 with matches on pages 2 and 4,
                // page 4's match is returned regardless of the order in which pages are visited.
                int nearest = int.MinValue;
                foreach (KeyValuePair<int, Dalronia.Collections.BoundsMap<CrossReference>> page in referencesByPage)
                {
                    if (page.Key < pageIndex && page.Key > nearest)
                    {
                        foreach (CrossReference reference in page.Value.Values)
                        {
                            if (string.Equals(reference.Value, name))
                            {
                                nearest = page.Key;
                                relative = reference;
                            }
                        }
                    }
                }
            }
            return relative;
		}

        // Finds a marker by class name among the registered contents
        private CrossReference GetGoogleBackLink(IXmlNode node, Dalronia.Xml.Fo.XslFoSchema names, int pageIndex, int contentIndex)
        {
            IAttributeValue id = names.RetrieveClassName.GetEffectiveValue(node);
            // Unlike the page search, this search rejects a class name that is not a
            // StringAttribute.
            if (id == null || !(id is StringAttribute))
            {
                return null;
            }

            StringAttribute idText = id as StringAttribute;
            string name = idText.Value;

            IAttributeValue scopeAttribute = names.RetrieveBoundaryWithinTable.GetEffectiveValue(node);
            IAttributeValue positionAttribute = names.RetrievePositionWithinTable.GetEffectiveValue(node);

            // A missing boundary or position attribute counts as 1.
            int scope = scopeAttribute != null ? scopeAttribute.Type : 1;
            int position = positionAttribute != null ? positionAttribute.Type : 1;

            Dalronia.Collections.BoundsMap<CrossReference> ownReferences = null;
            Dalronia.Collections.BoundsMap<CrossReference> contentReferences = null;
            // ownReferences holds only the current content's markers, and positions 1 and 2 choose
            // from it alone.
            referencesByContent.TryGetValue(contentIndex, out ownReferences);

            // A scope other than 1, 2 or 3 leaves contentReferences null, which GetSrcsByName
            // turns into an empty list.
            switch (scope)
            {
                case 1:
                case 3:
                    contentReferences = new Dalronia.Collections.BoundsMap<CrossReference>();
                    // Scopes 1 and 3 merge every content whose Id is not after the current one. A
                    // duplicate element Id across contents keeps the last reference seen.
                    foreach (KeyValuePair<int, Dalronia.Collections.BoundsMap<CrossReference>> contentEntry in referencesByContent)
                    {
                        foreach (KeyValuePair<int, CrossReference> elementEntry in contentEntry.Value)
                        {
                            if (IsInScope(elementEntry.Key, pageIndex, contentEntry.Key, contentIndex, scope))
                            {
                                contentReferences[elementEntry.Key] = elementEntry.Value;
                            }
                        }
                    }
                    break;
                // Scope 2 uses only the current content's markers, so both lists come from the
                // same map.
                case 2:
                    referencesByContent.TryGetValue(contentIndex, out contentReferences);
                    break;
            }
            // If the current content has no markers at all, null is returned before either list is
            // built, even when other contents in scope would match.
            if (ownReferences == null)
            {
                return null;
            }
            List<CrossReference> srcsByName = GetSrcsByName(ownReferences, name);
            List<CrossReference> contentSrcsByName = GetSrcsByName(contentReferences, name);

            CrossReference result = null;
            // Positions 1 and 2 choose from the current content, and positions 3 and 4 from the
            // scoped set, each in map enumeration order. Position 2 takes the first match, 1 the
            // first primary, 3 the last primary and 4 the last fallback; any other value returns
            // null.
            switch (position)
            {
                case 2:
                    if (srcsByName.Count > 0)
                    {
                        result = srcsByName[0];//The earliest src is used
                    }
                    break;
                case 1:
                    foreach (CrossReference @value in srcsByName)
                    {
                        if (@value.IsPrimary)
                        {
                            result = @value;
                            break;
                        }
                    }
                    break;
                case 4:
                    foreach (CrossReference @value in contentSrcsByName)
                    {
                        if (@value.IsFallback)
                        {
                            result = @value;
                        }
                    }
                    break;
                case 3:
                    foreach (CrossReference @value in contentSrcsByName)
                    {
                        if (@value.IsPrimary)
                        {
                            result = @value;
                        }
                    }
                    break;
            }
            return result;
        }

		/// <summary>
		/// Keeps contents whose Id is at or before the current one; scope 3 also requires the
		/// element to be registered on page pageIndex. With current content 7, an entry from
		/// content 5 passes for scope 1, and passes for scope 3 only if that page's map holds its
		/// element Id. An entry from content 8 fails for both scopes.
		/// </summary>
		private bool IsInScope(int elementId,int pageIndex,int contentId,int currentContentId,int scope)
		{
			bool contentInScope= contentId<=currentContentId;
			bool registeredOnPage = true;
			if (scope == 3)
			{
				registeredOnPage = referencesByPage.ContainsKey(pageIndex) && referencesByPage[pageIndex].ContainsKey(elementId);
			}
			if (contentInScope)
			{
				return registeredOnPage;
			}
			return false;
		}
        /// <summary>
        /// Compares names with ordinal string equality. A null map gives an empty list rather than
        /// null, so callers can iterate without a null check.
        /// </summary>
        private static List<CrossReference> GetSrcsByName(Dalronia.Collections.BoundsMap<CrossReference> srcs, string name)
        {
            List<CrossReference> list = new List<CrossReference>();
            if (srcs == null)
            {
                return list;//no reference
            }
            foreach (KeyValuePair<int, CrossReference> kvp in srcs)
            {
                if (kvp.Value.Value == name)
                {
                    list.Add(kvp.Value);
                }
            }
            return list;
        }
		/// <summary>
		/// Returns the Id of the nearest element, counting itself, whose source is a table,
		/// or -1 when there is none.
		/// </summary>
		public static System.Int32 FindAncestorIndex(ContentElement element)
		{
			for (ContentElement contextonak = element; contextonak != null; contextonak = contextonak.Parent3)
			{
				// Tests Name.Key, whereas Resolve switches on LocalName.Code.
				if (contextonak.SourceNode.Name.Key == 780) // table
				{
					return contextonak.Id;
				}
			}
			return -1;
		}
	}
}
