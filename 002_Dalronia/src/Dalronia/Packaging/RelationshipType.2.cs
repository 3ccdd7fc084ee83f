/*
 * Maps relationship-type URI strings to integer ids and back, wrapping each pair in a small value
 * struct. The static constructor fills two shared Hashtables through Register, one keyed by name
 * and one keyed by id. Create then returns the registered instance for a known name, or registers
 * a new one with an id from 1000 upward. Conversion to int, equality and hashing use only the id,
 * so the name is carried along for display. Ids with no entry convert back to the empty-named id-0
 * instance.
 */
using System;

namespace Dalronia.Packaging
{
	public struct RelationshipType
	{
		public const int Empty = 0;
		public const int AFChunk = Empty + 1;
		public const int Theme = AFChunk + 1;
		public const int ThemeOverride = Theme + 1;
		/// <summary>
		/// Reserved4B and Reserved4C add zero, so all three reserved constants equal 4.
		/// CustomXmlProps then adds 3 and lands on 7, the id the static constructor registers for
		/// customXmlProps.
		/// </summary>
		public const int Reserved4A = ThemeOverride + 1;
		public const int Reserved4B = Reserved4A + 0;
		public const int Reserved4C = Reserved4B + 0;
		public const int CustomXmlProps = Reserved4C + 3;
		public const int DigitalSignatureOrigin = CustomXmlProps + 1;
		public const int DigitalSignature = DigitalSignatureOrigin + 1;
		public const int OleObject = DigitalSignature + 1;
		public const int Package = OleObject + 1;
		public const int CoreProperties = Package + 1;
		public const int CustomProperties = CoreProperties + 1;
		public const int ExtendedProperties = CustomProperties + 1;
		public const int Font = ExtendedProperties + 1;
		public const int Image = Font + 1;
		public const int PrinterSettings = Image + 1;
		public const int Thumbnail = PrinterSettings + 1;
		public const int Video = Thumbnail + 1;
		public const int VmlDrawing = Video + 1;
		public const int Hyperlink = VmlDrawing + 1;

		/// <summary>
		/// The id used by equality, hashing and int conversion. default(RelationshipType) has 0
		/// here and a null name, so it equals the registered empty instance while its Name is null.
		/// </summary>
		int value;
		string name;

		/// <summary>
		/// Ids 101 to 120 that the static constructor uses. The private constructor prevents
		/// instances, so the class only carries these constants.
		/// </summary>
		public sealed class KnownIds
		{
			public const int Comments = 101;
			public const int Settings = 102;
			public const int Endnotes = 103;
			public const int FontTable = 104;
			public const int Footer = 105;
			public const int Footnotes = 106;
			public const int GlossaryDocument = 107;
			public const int Header = 108;
			public const int Main = 109;//OfficeDocument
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

			private KnownIds()
			{
			}
		}

		/// <summary>
		/// Shared lookup tables filled by Register: byName maps a URI to its instance and byValue
		/// maps an id to its instance. Create locks byName while reading and adding.
		/// </summary>
		static System.Collections.Hashtable byName;
		static System.Collections.Hashtable byValue;		

		/// <summary>
		/// Stores the new instance in both tables and overwrites any entry with the same id or
		/// name. A later registration therefore wins for that key, while the other table keeps
		/// whatever it held before.
		/// </summary>
		static RelationshipType Register(string name, int value)
		{
			RelationshipType @this = new RelationshipType(name, value);
			byValue[value] = @this;
			byName[name] = @this;
			return @this;
		}

		private RelationshipType(string name, int value)
		{
			this.name = name;
			this.value = value;
		}

		/// <summary>
		/// Returns the existing instance for a registered name; otherwise it assigns 1000 plus the
		/// current byValue count. After the static constructor byValue holds 39 ids, so the first
		/// unknown name gets 1039 and the next gets 1040. A null name makes the Hashtable indexer
		/// throw ArgumentNullException.
		/// </summary>
		public static RelationshipType Create(string name)
		{
			// Holding the lock across the lookup, the count and the insert keeps two concurrent
			// Create callers with new names from taking the same id.
			lock (byName)
			{
				object @this = byName[name];
				if (@this != null)
					return (RelationshipType)@this;

				return Register(name, 1000 + byValue.Count);
			}
		}

		/// <summary>
		/// Runs once before first use and creates both tables before any Register call. Some ids
		/// come from the constants, others from literals or offsets: fontTable uses Endnotes + 1
		/// (104), while mailMergeHeaderS and transform use SubDocument + 2 and + 3 (117 and 118).
		/// </summary>
		static RelationshipType()
		{
			byName = new System.Collections.Hashtable();
			byValue = new System.Collections.Hashtable();
			Register("", 0);
			Register("http://schemas.openxmlformats.org/officeDocument/2006/relationships/aFChunk", 1);
			Register("http://schemas.openxmlformats.org/officeDocument/2006/relationships/theme", 2);
			Register("http://schemas.openxmlformats.org/officeDocument/2006/relationships/themeOverride", 3);
			Register("http://schemas.openxmlformats.org/officeDocument/2006/relationships/customXml", 120); // KnownIds.CustomXml
			Register("http://schemas.openxmlformats.org/officeDocument/2006/relationships/customXmlProps", 7);
			Register("http://schemas.openxmlformats.org/package/2006/relationships/digital-signature/origin", 8);
			Register("http://schemas.openxmlformats.org/package/2006/relationships/digital-signature/signature", 9);
			Register("http://schemas.openxmlformats.org/officeDocument/2006/relationships/oleObject", OleObject);
			Register("http://schemas.openxmlformats.org/officeDocument/2006/relationships/package", Package);
			Register("http://schemas.openxmlformats.org/officedocument/2006/relationships/metadata/core-properties", CoreProperties);
			Register("http://schemas.openxmlformats.org/officeDocument/2006/relationships/custom-properties", CustomProperties);
			Register("http://schemas.openxmlformats.org/officeDocument/2006/relationships/extended-properties", ExtendedProperties);
			Register("http://schemas.openxmlformats.org/officeDocument/2006/relationships/font", Font);
			Register("http://schemas.openxmlformats.org/officeDocument/2006/relationships/image", Image);
			Register("http://schemas.openxmlformats.org/officeDocument/2006/relationships/printerSettings", PrinterSettings);
			Register("http://schemas.openxmlformats.org/package/2006/relationships/metadata/thumbnail", Thumbnail);
			Register("http://schemas.openxmlformats.org/officeDocument/2006/relationships/video", Video);
			Register("http://schemas.openxmlformats.org/officeDocument/2006/relationships/vmlDrawing", VmlDrawing);
			Register("http://schemas.openxmlformats.org/officeDocument/2006/relationships/hyperlink", Hyperlink);
			Register("http://schemas.openxmlformats.org/officeDocument/2006/relationships/comments", KnownIds.Comments);
			Register("http://schemas.openxmlformats.org/officeDocument/2006/relationships/settings", KnownIds.Settings);
			Register("http://schemas.openxmlformats.org/officeDocument/2006/relationships/endnotes", KnownIds.Endnotes);
			Register("http://schemas.openxmlformats.org/officeDocument/2006/relationships/fontTable", KnownIds.Endnotes + 1);
			Register("http://schemas.openxmlformats.org/officeDocument/2006/relationships/footer", KnownIds.Footer);
			Register("http://schemas.openxmlformats.org/officeDocument/2006/relationships/footnotes", KnownIds.Footnotes);
			Register("http://schemas.openxmlformats.org/officeDocument/2006/relationships/glossaryDocument", KnownIds.GlossaryDocument);
			Register("http://schemas.openxmlformats.org/officeDocument/2006/relationships/header", KnownIds.Header);
			Register("http://schemas.openxmlformats.org/officeDocument/2006/relationships/officeDocument", KnownIds.Main);
			Register("http://schemas.openxmlformats.org/officeDocument/2006/relationships/numbering", KnownIds.Numbering);
			Register("http://schemas.openxmlformats.org/officeDocument/2006/relationships/styles", KnownIds.Styles);
			Register("http://schemas.openxmlformats.org/officeDocument/2006/relationships/webSettings", KnownIds.WebSettings);
			Register("http://schemas.openxmlformats.org/officeDocument/2006/relationships/attachedTemplate", KnownIds.AttachedTemplate);
			Register("http://schemas.openxmlformats.org/officeDocument/2006/relationships/frame", KnownIds.Frame);
			Register("http://schemas.openxmlformats.org/officeDocument/2006/relationships/subDocument", KnownIds.SubDocument);
			Register("http://schemas.openxmlformats.org/officeDocument/2006/relationships/mailMergeSource", KnownIds.MailMergeSource);
			Register("http://schemas.openxmlformats.org/officeDocument/2006/relationships/mailMergeHeaderS", KnownIds.SubDocument + 2);
			Register("http://schemas.openxmlformats.org/officeDocument/2006/relationships/transform", KnownIds.SubDocument + 3);
			// The hyperlink URI is already registered with id 21. This call replaces its byName
			// entry, so Create returns the id-119 instance, while converting 21 still yields the
			// earlier instance.
			Register("http://schemas.openxmlformats.org/officeDocument/2006/relationships/hyperlink", KnownIds.Hyperlink);
		}

		public string Name
		{
			get	{ return name; }
		}

		/// <summary>
		/// Matches another instance with the same id, or a boxed int holding that id; names are not
		/// compared.
		/// </summary>
		public override bool Equals(object obj)
		{
			return obj is RelationshipType ? ((RelationshipType)obj).value == value : obj is int && (int)obj == value;
		}

		public override int GetHashCode()
		{
			return value;
		}

		public override string ToString()
		{
			return name;
		}

		public static implicit operator int(RelationshipType value)
		{
			return value.value;
		}

		/// <summary>
		/// Looks up the registered instance for the id. Unregistered ids such as 4 (the reserved
		/// constants) or 500 fall back to the id-0 instance with the empty name, so the result's
		/// value can differ from the input.
		/// </summary>
		public static implicit operator RelationshipType(int value)
		{
			object @this = byValue[value];
			return @this is RelationshipType ? (RelationshipType)@this : (RelationshipType)byValue[0];
		}

		/// <summary>
		/// Compares ids only, so names play no part in equality.
		/// </summary>
		public static bool operator ==(RelationshipType value1, RelationshipType value2)
		{
			return value1.value == value2.value;
		}

		public static bool operator !=(RelationshipType value1, RelationshipType value2)
		{
			return value1.value != value2.value;
		}
	}
}
