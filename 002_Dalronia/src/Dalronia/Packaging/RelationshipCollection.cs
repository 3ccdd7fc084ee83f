/*
 * Holds the relationships read from a relationships part, keyed by relationship id.
 * LoadRelationships attaches the collection to the part it describes, or to the package root, and
 * then builds the dictionary from the part's XML children. Until it runs, lookups return null,
 * Count is 0 and enumeration yields nothing.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Xml;
using System.IO;
using Dalronia.Xml.Attributes;

namespace Dalronia.Packaging
{
    /// <summary>Collection of the relationships of a package part.</summary>
    internal class RelationshipCollection : PackagePart, IEnumerable<KeyValuePair<string, PackageRelationship>>
    {
        /// <summary>The value representing an empty collection.</summary>
        public static readonly RelationshipCollection Empty = new RelationshipCollection(null, (string)null, null, ContentType.Relationships);

        private const int IdAttribute = 2616;
        private const int TargetAttribute = 5696;
        private const int TypeAttribute = 5390;
        private const int TargetModeAttribute = 5395;

        /// <summary>
        /// Null until LoadRelationships runs; the indexer, Count and the enumerators all treat null
        /// as an empty collection.
        /// </summary>
        Dictionary<string, PackageRelationship> relationships;

        internal RelationshipCollection(string name, string pptxPath, OpcPackage owner, ContentType type)
            : base(name, pptxPath, owner, type)
        {
        }
        internal RelationshipCollection(string name, Stream content, OpcPackage owner, ContentType type)
            : base(name, content, owner, type)
        {
        }

        /// <summary>Get Relationships of the part.</summary>
        /// <param name="id">Relationship part identifier.</param>
        /// <returns>Relationship part if find id in the dictionary of relations, otherwise return null.</returns>
        public PackageRelationship this[string id]
        {
            get
            {
                PackageRelationship result;
                if (relationships != null && relationships.TryGetValue(id, out result))
                    return result;

                return null;
            }
        }

        public override bool LoadRelationships()
        {
            PackagePart target = null;
            // Derives the source part's name by dropping the _rels folder and the .rels extension;
            // for example, /word/_rels/document.xml.rels gives /word/document.xml. The Replace
            // turns any backslashes from Path into forward slashes. The root's /_rels/.rels gives
            // //, which marks the package's root relationships.
            string source = this.Name.Substring(1);
            source = '/' + Path.GetDirectoryName(Path.GetDirectoryName(source)).Replace("\\", "/") + '/' + Path.GetFileNameWithoutExtension(source);
            if (source != "//")
            {
                if ((target = Package[source]) != null)
                    target.relationshipsPart = this;
            }
            else
                this.Package.rootRelationships = this;

            // A relationships part has no relationships of its own, so it points at the shared
            // Empty collection. The dictionary is rebuilt from scratch on each call.
            relationshipsPart = Empty;
            relationships = new Dictionary<string, PackageRelationship>();

            foreach (Dalronia.Xml.IXmlNode xn in this.XmlContent.Children)
            {
                // When ids repeat, only the first child with a given id is kept. The external flag
                // is set only when a TargetMode attribute is present and its Type is 2.
                if (!this.relationships.ContainsKey(xn.Attributes[IdAttribute].ToString()))
                {
                    string s = ((StringAttribute)xn.Attributes[TargetAttribute]).Value;
                    string t = ((StringAttribute)xn.Attributes[TypeAttribute]).Value;
                    bool ext = xn.Attributes[TargetModeAttribute] == null ? false
                             : xn.Attributes[TargetModeAttribute].Type == 2;
                    // Every relationship gets the same source part found above. That part is null
                    // for root relationships and for a source name the package does not contain.
                    PackageRelationship rs = new PackageRelationship(this, s, t, ext, target);
                    relationships[((StringAttribute)xn.Attributes[IdAttribute]).Value] = rs;
                }
            }
            return true;
        }

        /// <summary>Gets the count of Relationship in the collection.</summary>
        public int Count { get { return relationships == null ? 0 : relationships.Count; } }
        /// <summary>
        /// Enumerates id and relationship pairs. Before loading, an empty dictionary is enumerated
        /// instead.
        /// </summary>
        IEnumerator<KeyValuePair<string /*Relationship ID*/, PackageRelationship>> IEnumerable<KeyValuePair<string, PackageRelationship>>.GetEnumerator()
        {
            return (relationships ?? new Dictionary<string, PackageRelationship>()).GetEnumerator();
        }
        IEnumerator IEnumerable.GetEnumerator()
        {
            return (relationships ?? new Dictionary<string, PackageRelationship>()).GetEnumerator();
        }
    }
}
