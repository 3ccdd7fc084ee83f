/*
 * Holds a package's relationship entries, keyed by id, read from the XML of a relationships part.
 * LoadRelationships derives the owning part's name from this part's name and attaches itself to
 * that part or to the package. It then builds one StyleEntry per child node, and the indexer and
 * enumerators read that dictionary.
 */
using System;
using Dalronia.Xml;
using Dalronia.Xml.Styles;
using Dalronia.Xml.Attributes;
using System.Xml;
using System.Collections.Generic;
using Dalronia.Drawing;
using Dalronia.IO;
using Dalronia.Xml.Layout.Attributes;
using Dalronia.Collections;
using Dalronia.Components;
using System.Collections;

namespace Dalronia.Packaging
{
	/// <summary>
	/// Файл.
	/// </summary>
	public class PartRelationships : PackagePart, IEnumerable<KeyValuePair<string, StyleEntry>>
	{
		/// <summary>
		/// This shared instance becomes the relationships of each loaded relationships part, so
		/// such a part has none of its own.
		/// </summary>
		public static readonly PartRelationships Empty = new PartRelationships(null, (string)null, null, ContentType.JustImage);

		private System.Collections.Generic.Dictionary<string, StyleEntry> entries;

		internal PartRelationships(string name, string fileName, PackageModel package, ContentType contentType)
			: base(name, fileName, package, contentType)
		{
		}

		internal PartRelationships(string name, System.IO.Stream stream, PackageModel package, ContentType contentType)
			: base(name, stream, package, contentType)
		{
		}

		/// <summary>
		/// Возвращает стилизацию по ее идентификатору.
		/// </summary>
		public StyleEntry this[string id]
		{
			get
			{
				StyleEntry theStars;
				// Returns null both for an unknown id and before LoadRelationships has run.
				if (this.entries != null && this.entries.TryGetValue(id, out theStars)) { return theStars; }
				return null;
			}
		}

		public override bool LoadRelationships()
		{
			PackagePart parent = null;
			string path = this.Name.Substring(1);
			// The owner's name is found by dropping the last folder and the extension, and Replace
			// turns backslash separators into slashes. Example: /word/_rels/document.xml.rels
			// gives /word/document.xml, while /_rels/.rels gives //, which stands for the package
			// itself.
			path = "/" + System.IO.Path.GetDirectoryName(System.IO.Path.GetDirectoryName(path)).Replace("\\", "/") + "/" + System.IO.Path.GetFileNameWithoutExtension(path);
			if (path != "//")
			{
				if ((parent = this.Package[path]) != null)
				{
					parent.relationships = this;
				}
			}
			else
			{
				this.Package.relationships = this;
			}
			this.relationships = PartRelationships.Empty;
			entries = new System.Collections.Generic.Dictionary<string, StyleEntry>();
			foreach (Dalronia.Xml.IXmlNode node in this.XmlDocument.Children)
			{
				string entryName = ((Dalronia.Xml.Attributes.StringAttribute)node.Attributes[this.Package.Settings.EntryNameAttribute]).Value;
				string entryValue = ((Dalronia.Xml.Attributes.StringAttribute)node.Attributes[this.Package.Settings.EntryValueAttribute]).Value;
				// An absent flag attribute means disabled; otherwise only type 2 counts as
				// enabled.
				bool isEnabled = node.Attributes[this.Package.Settings.EntryFlagAttribute] != null ? node.Attributes[this.Package.Settings.EntryFlagAttribute].Type == 2 : false;
				StyleEntry entry = new StyleEntry(this, entryName, entryValue, isEnabled, parent);
				// A repeated id replaces the earlier entry.
				this.entries[((Dalronia.Xml.Attributes.StringAttribute)node.Attributes[this.Package.Settings.IdAttribute]).Value] = entry;
			}
			return true;
		}

		IEnumerator<KeyValuePair<string, StyleEntry>> IEnumerable<KeyValuePair<string, StyleEntry>>.GetEnumerator()
		{
			// Before loading, enumeration yields no items.
			return (this.entries ?? new Dictionary<string, StyleEntry>()).GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return (this.entries ?? new Dictionary<string, StyleEntry>()).GetEnumerator();
		}
	}
}
