/*
 * Gives each relationship type URI an integer id and shares one value per name through two static
 * tables, byName and byId. The static constructor registers the known URIs with fixed ids. Create
 * returns the registered value for a name or registers a new one with the next id from 1000
 * upward. Values compare and hash by id only and convert implicitly to and from int. An int with
 * no entry converts to the empty-named id 0 entry.
 */
using System;
using System.Collections;

namespace Dalronia.Packaging.Flat
{
	internal struct PackageRelationshipType
	{
		/// <summary>
		/// Every constant here except the three Reserved ones names an id registered in the static
		/// constructor; id 4 has no entry, so converting it to the type yields the id 0 value.
		/// </summary>
		public const int Unknown = 0;

		public const int AFChunk = 1;

		public const int Theme = 2;

		public const int ThemeOverride = 3;

		public const int Reserved1 = 4;

		public const int Reserved2 = 4;

		public const int Reserved3 = 4;

		public const int CustomXmlProps = 7;

		public const int DigitalSignatureOrigin = 8;

		public const int DigitalSignatureCertificate = 9;

		public const int OleObject = 10;

		public const int Package = 11;

		public const int CoreProperties = 12;

		public const int CustomProperties = 13;

		public const int ExtendedProperties = 14;

		public const int Font = 15;

		public const int Image = 16;

		public const int PrinterSettings = 17;

		public const int Thumbnail = 18;

		public const int Video = 19;

		public const int VmlDrawing = 20;

		public const int Hyperlink = 21;

		/// <summary>
		/// The id alone decides equality and the hash code; the name only serves Name and ToString.
		/// </summary>
		private int id;

		private string name;

		/// <summary>
		/// Both tables are filled only through Register; the static constructor creates them before
		/// its first registration.
		/// </summary>
		private static Hashtable byName;

		private static Hashtable byId;

		/// <summary>
		/// Registering an existing name or id overwrites that table entry, while the other table
		/// keeps its earlier value.
		/// </summary>
		private static PackageRelationshipType Register(string name, int id)
		{
			PackageRelationshipType result = new PackageRelationshipType(name, id);
			byId[id] = result;
			byName[name] = result;
			return result;
		}

		private PackageRelationshipType(string name, int id)
		{
			this.name = name;
			this.id = id;
		}

		public static PackageRelationshipType Create(string name)
		{
			// The check and the registration run under one lock on byName, so for callers of
			// Create they form a single step.
			lock (byName)
			{
				if (byName[name] is PackageRelationshipType)
				{
					return (PackageRelationshipType)byName[name];
				}
				// New ids follow the size of byId, which holds 39 ids after the static
				// constructor, so the first unknown name gets 1039 and the next 1040. A null name
				// throws, since Hashtable refuses null keys.
				return PackageRelationshipType.Register(name, 1000 + byId.Count);
			}
		}

		static PackageRelationshipType()
		{
			byName = new Hashtable();
			byId = new Hashtable();
			// The empty name holds id 0, the fallback for unknown ints.
			PackageRelationshipType.Register("", 0);
			PackageRelationshipType.Register("http://schemas.openxmlformats.org/officeDocument/2006/relationships/aFChunk", 1);
			PackageRelationshipType.Register("http://schemas.openxmlformats.org/officeDocument/2006/relationships/theme", 2);
			PackageRelationshipType.Register("http://schemas.openxmlformats.org/officeDocument/2006/relationships/themeOverride", 3);
			// customXml takes id 120, matching WordML.CustomXml, although it is registered among
			// the low ids.
			PackageRelationshipType.Register("http://schemas.openxmlformats.org/officeDocument/2006/relationships/customXml", 120);
			PackageRelationshipType.Register("http://schemas.openxmlformats.org/officeDocument/2006/relationships/customXmlProps", 7);
			PackageRelationshipType.Register("http://schemas.openxmlformats.org/package/2006/relationships/digital-signature/origin", 8);
			PackageRelationshipType.Register("http://schemas.openxmlformats.org/package/2006/relationships/digital-signature/signature", 9);
			PackageRelationshipType.Register("http://schemas.openxmlformats.org/officeDocument/2006/relationships/oleObject", 10);
			PackageRelationshipType.Register("http://schemas.openxmlformats.org/officeDocument/2006/relationships/package", 11);
			PackageRelationshipType.Register("http://schemas.openxmlformats.org/officedocument/2006/relationships/metadata/core-properties", 12);
			PackageRelationshipType.Register("http://schemas.openxmlformats.org/officeDocument/2006/relationships/custom-properties", 13);
			PackageRelationshipType.Register("http://schemas.openxmlformats.org/officeDocument/2006/relationships/extended-properties", 14);
			PackageRelationshipType.Register("http://schemas.openxmlformats.org/officeDocument/2006/relationships/font", 15);
			PackageRelationshipType.Register("http://schemas.openxmlformats.org/officeDocument/2006/relationships/image", 16);
			PackageRelationshipType.Register("http://schemas.openxmlformats.org/officeDocument/2006/relationships/printerSettings", 17);
			PackageRelationshipType.Register("http://schemas.openxmlformats.org/package/2006/relationships/metadata/thumbnail", 18);
			PackageRelationshipType.Register("http://schemas.openxmlformats.org/officeDocument/2006/relationships/video", 19);
			PackageRelationshipType.Register("http://schemas.openxmlformats.org/officeDocument/2006/relationships/vmlDrawing", 20);
			// The same URI is registered again below with id 119, which replaces it in byName:
			// Create for this URI returns id 119, while id 21 still converts to an entry with this
			// name.
			PackageRelationshipType.Register("http://schemas.openxmlformats.org/officeDocument/2006/relationships/hyperlink", 21);
			PackageRelationshipType.Register("http://schemas.openxmlformats.org/officeDocument/2006/relationships/comments", 101);
			PackageRelationshipType.Register("http://schemas.openxmlformats.org/officeDocument/2006/relationships/settings", 102);
			PackageRelationshipType.Register("http://schemas.openxmlformats.org/officeDocument/2006/relationships/endnotes", 103);
			PackageRelationshipType.Register("http://schemas.openxmlformats.org/officeDocument/2006/relationships/fontTable", 104);
			PackageRelationshipType.Register("http://schemas.openxmlformats.org/officeDocument/2006/relationships/footer", 105);
			PackageRelationshipType.Register("http://schemas.openxmlformats.org/officeDocument/2006/relationships/footnotes", 106);
			PackageRelationshipType.Register("http://schemas.openxmlformats.org/officeDocument/2006/relationships/glossaryDocument", 107);
			PackageRelationshipType.Register("http://schemas.openxmlformats.org/officeDocument/2006/relationships/header", 108);
			PackageRelationshipType.Register("http://schemas.openxmlformats.org/officeDocument/2006/relationships/officeDocument", 109);
			PackageRelationshipType.Register("http://schemas.openxmlformats.org/officeDocument/2006/relationships/numbering", 110);
			PackageRelationshipType.Register("http://schemas.openxmlformats.org/officeDocument/2006/relationships/styles", 111);
			PackageRelationshipType.Register("http://schemas.openxmlformats.org/officeDocument/2006/relationships/webSettings", 112);
			PackageRelationshipType.Register("http://schemas.openxmlformats.org/officeDocument/2006/relationships/attachedTemplate", 113);
			PackageRelationshipType.Register("http://schemas.openxmlformats.org/officeDocument/2006/relationships/frame", 114);
			PackageRelationshipType.Register("http://schemas.openxmlformats.org/officeDocument/2006/relationships/subDocument", 115);
			PackageRelationshipType.Register("http://schemas.openxmlformats.org/officeDocument/2006/relationships/mailMergeSource", 116);
			PackageRelationshipType.Register("http://schemas.openxmlformats.org/officeDocument/2006/relationships/mailMergeHeaderSource", 117);
			PackageRelationshipType.Register("http://schemas.openxmlformats.org/officeDocument/2006/relationships/transform", 118);
			PackageRelationshipType.Register("http://schemas.openxmlformats.org/officeDocument/2006/relationships/hyperlink", 119);
		}

		public string Name
		{
			get
			{
				return this.name;
			}
		}

		/// <summary>
		/// Accepts either another value of this type or a boxed int with the same id.
		/// </summary>
		public override bool Equals(object obj)
		{
			if (obj is PackageRelationshipType)
			{
				return ((PackageRelationshipType)obj).id == this.id;
			}
			return obj is int && (int)obj == this.id;
		}

		public override int GetHashCode()
		{
			return this.id;
		}

		public override string ToString()
		{
			return this.name;
		}

		public static implicit operator int(PackageRelationshipType value)
		{
			return value.id;
		}

		/// <summary>
		/// An id with no entry gives the id 0 entry rather than a value with a new id.
		/// </summary>
		public static implicit operator PackageRelationshipType(int value)
		{
			if (byId[value] is PackageRelationshipType)
			{
				return (PackageRelationshipType)byId[value];
			}
			return (PackageRelationshipType)byId[0];
		}

		/// <summary>
		/// default(PackageRelationshipType) has id 0 and a null name, so it equals the registered
		/// empty-name entry even though its Name is null.
		/// </summary>
		public static bool operator ==(PackageRelationshipType left, PackageRelationshipType right)
		{
			return left.id == right.id;
		}

		public static bool operator !=(PackageRelationshipType left, PackageRelationshipType right)
		{
			return left.id != right.id;
		}

		/// <summary>
		/// Ids of the word-processing relationship URIs registered from 101 to 120 in the static
		/// constructor; the private constructor blocks instances.
		/// </summary>
		public sealed class WordML
		{
			public const int Comments = 101;

			public const int Settings = 102;

			public const int Endnotes = 103;

			public const int FontTable = 104;

			public const int Footer = 105;

			public const int Footnotes = 106;

			public const int GlossaryDocument = 107;

			public const int Header = 108;

			public const int Main = 109;

			public const int Numbering = 110;

			public const int Styles = 111;

			public const int WebSettings = 112;

			public const int AttachedTemplate = 113;

			public const int Frame = 114;

			public const int SubDocument = 115;

			public const int MailMergeSource = 116;

			public const int MailMergeHeaderSource = 117;

			public const int Transform = 118;

			public const int Hyperlink = 119;

			public const int CustomXml = 120;

			private WordML()
			{
			}
		}
	}
}
