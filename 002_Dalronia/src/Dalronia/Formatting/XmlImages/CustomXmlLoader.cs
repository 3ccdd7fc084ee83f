/*
 * Loads the XML of a package part into this document. It then follows that part's relationships to
 * find a related part and stores the itemID attribute from that part's root element in ItemId. It
 * stops at the first itemID found. If there is no stream, no related part or no such attribute,
 * ItemId keeps its initial empty string.
 */
using System.Collections.Generic;
using System.Xml;
using Dalronia.Packaging;

namespace Dalronia.Formatting.XmlImages
{
    internal class CustomXmlLoader : XmlDocument
    {
        public string ItemId = "";

        public virtual void Load(Dalronia.Packaging.PackagePart part)
        {
            var stream = part.ResolvedStream;
            // Returns before loading anything, so the document stays empty and no relationships
            // are examined.
            if ( stream == null)  return;
            // A null resolver stops external entities and DTD references from being fetched while
            // loading. The related document below is set up the same way.
            XmlResolver = null;
            Load(part.ResolvedStream);

            foreach (KeyValuePair<string, RelationshipTarget> relationship in part.Relationships)
            {
                // Targets not starting with "/customxml" (case-insensitive) that hold a second slash
                // lose their first path segment, so "/abc/item1.xml" becomes "/item1.xml".
                var relationshipType = !relationship.Value.TargetUri.ToLower().StartsWith("/customxml")
                    && relationship.Value.TargetUri.LastIndexOf('/') > 0
                    ? relationship.Value.TargetUri.Substring(relationship.Value.TargetUri.IndexOf("/", 1))
                    : relationship.Value.TargetUri;
                if (!string.IsNullOrEmpty(relationshipType))
                {
                    // The adjusted path is looked up in the package. A relationship whose target
                    // is not found there is skipped.
                    var itemName = part.Package[relationshipType];
                    if (itemName != null)
                    {
                        System.Xml.XmlDocument docProps = new System.Xml.XmlDocument();
                        docProps.XmlResolver = null;
                        docProps.Load(itemName.ResolvedStream);
                        foreach (System.Xml.XmlAttribute attribute in docProps.DocumentElement.Attributes)
                        {
                            if (attribute.LocalName == "itemID")
                            {
                                ItemId = attribute.Value;
                                // Returns at once on the first itemID, so any later relationships
                                // are never opened.
                                return;
                            }
                        }
                    }
                }
            }
        }
    }
}
