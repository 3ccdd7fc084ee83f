/*
 * A package part that loads relationship entries from its own XML and links itself to the part
 * they belong to. Init works out that source part's name from its own name. It then hooks this
 * object onto that part or, for the package-level file, onto the package. Finally it reads each
 * Relationship element into items, keyed by Id, creating each PackageRelationship with the source
 * part so internal targets get resolved. The indexer looks entries up by Id, and enumeration
 * yields the relationships themselves.
 */
using System;
using System.Collections;
using System.IO;
using System.Xml;

namespace Dalronia.Packaging.Flat
{
	internal class RelationshipsPart : PackagePart, System.Collections.IEnumerable
	{
		/// <summary>
		/// Null until Init runs, so before that the indexer returns null and enumeration is empty.
		/// </summary>
		private Hashtable items;

		internal RelationshipsPart(string name, string zipEntryName, Package package, ContentType contentType) : base(name, zipEntryName, package, contentType)
		{
		}

		public PackageRelationship this[string id]
		{
			get
			{
				if (this.items == null)
				{
					return null;
				}
				return this.items[id] as PackageRelationship;
			}
		}

		public override bool Init()
		{
			PackagePart oXml = null;
			string path = Name.Substring(1);
			// Strips the folder holding the file and the extension:
			// "/word/_rels/document.xml.rels" gives "/word/document.xml", and "/_rels/.rels" gives
			// "//", the package root. Replace turns Windows directory separators back into
			// slashes.
			path = "/" + System.IO.Path.GetDirectoryName(System.IO.Path.GetDirectoryName(path)).Replace("\\", "/") + "/" + System.IO.Path.GetFileNameWithoutExtension(path);
			if (path != "//")
			{
				if ((oXml = Package[path]) != null)
				{
					// A missing source part leaves oXml null, so the targets of these
					// relationships are only rooted.
					oXml.relationships = this;
				}
			}
			else
			{
				Package.relationships = this;
			}
			// This part gets the shared empty instance as its own relationships.
			relationships = RelationshipsPart.Empty;
			items = new Hashtable();
			Stream stream = null;
			try
			{
				stream = GetStream();
				if (stream == null)
				{
					return false;
				}
				XmlTextReader xtr = new XmlTextReader(stream);
				// With no resolver and DTDs ignored, parsing uses only the stream's own content.
				xtr.XmlResolver = null;
				xtr.DtdProcessing = DtdProcessing.Ignore;
				while (xtr.NodeType != System.Xml.XmlNodeType.Element)
				{
					if (!xtr.Read())
					{
						stream.Close();
						return false;
					}
				}
				// The root element must be named Relationships; any other root makes Init fail.
				if (xtr.LocalName == "Relationships")
				{
					bool ok = xtr.Read();
					while (ok)
					{
						switch (xtr.NodeType)
						{
						case System.Xml.XmlNodeType.Element:
							if (xtr.LocalName == "Relationship" && xtr.MoveToFirstAttribute())
							{
								string id = null;
								string type = null;
								string target = null;
								bool external = false;
								do
								{
									string localName;
									if ((localName = xtr.LocalName) != null)
									{
										switch (localName)
										{
										case "Id":
											id = xtr.Value;
											// Inside the do-while, continue jumps to
											// MoveToNextAttribute, so every attribute is visited.
											continue;
										case "Type":
											type = xtr.Value;
											continue;
										case "Target":
											target = xtr.Value;
											continue;
										case "TargetMode":
										{
											string value;
											if ((value = xtr.Value) == null)
											{
												continue;
											}
											if (value == "Internal")
											{
												external = false;
												continue;
											}
											if (value == "External")
											{
												external = true;
												continue;
											}
											// TargetMode values other than Internal and External
											// leave the relationship internal.
											continue;
										}
										}
									}
								}
								while (xtr.MoveToNextAttribute());
								// Moves from the attributes back to the element so IsEmptyElement
								// and Skip act on it.
								xtr.MoveToElement();
								// Entries missing Id, Type or Target are dropped; a repeated Id
								// replaces the earlier entry.
								if (id != null && target != null && type != null)
								{
									this.items[id] = new PackageRelationship(this, type, target, external, oXml);
								}
							}
							// Skips any child content so the reader lands on the following
							// sibling.
							if (!xtr.IsEmptyElement)
							{
								xtr.Skip();
								ok = !xtr.EOF;
							}
							else
							{
								ok = xtr.Read();
							}
							break;
						case System.Xml.XmlNodeType.EndElement:
							// The end tag of Relationships finishes the loop.
							xtr.Read();
							ok = false;
							break;
						default:
							ok = xtr.Read();
							break;
						}
					}
				}
				else
				{
					stream.Close();
					return false;
				}
			}
			catch
			{
				// Any exception while reading makes Init return false; the finally block still
				// closes the stream.
				return false;
			}
			finally
			{
				if (stream != null)
				{
					stream.Close();
				}
			}
			return true;
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			if (items != null)
			{
				return items.Values.GetEnumerator();
			}
			return new Hashtable().GetEnumerator();
		}

		/// <summary>
		/// Shared placeholder with no name or package, set by Init as the relationships of every
		/// relationships part.
		/// </summary>
		public static readonly RelationshipsPart Empty = new RelationshipsPart(null, null, null, ContentType.Relationships);
	}
}
