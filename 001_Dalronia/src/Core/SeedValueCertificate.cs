/*
 * Gives typed access to a certificate seed-value dictionary. Subject, Issuer and OID are exposed
 * as entry views that are created on first read and then cached. URL and Ff are read and written
 * directly, with null and 0 as their values when absent. Factory lets Resources.Get build
 * instances for SeedValue.Certificate.
 */
namespace Dalronia.Core
{
	internal class SeedValueCertificate : PdfWrapper
	{
		private DictEntry subject;

		private DictEntry issuer;

		private DictEntry oid;

		public new static PdfWrapper Factory(PdfDirectObject obj)
		{
			return new SeedValueCertificate(obj as PdfDictionary);
		}

		public SeedValueCertificate(PdfDictionary dictionary)
			: base(dictionary)
		{
		}

		public string Type
		{
			get
			{
				return "SVCert";
			}
		}

		public DictEntry Subject
		{
			get
			{
				if (subject != null)
				{
					return subject;
				}
				// The view is built even when "Subject" is absent, so this getter never returns
				// null.
				subject = new DictEntry(Dictionary, "Subject", false);
				return subject;
			}
			set
			{
				// Only the cached view changes; the underlying dictionary entry is left as it was.
				subject = value;
			}
		}

		public DictEntry Issuer
		{
			get
			{
				if (issuer != null)
				{
					return issuer;
				}
				issuer = new DictEntry(Dictionary, "Issuer", false);
				return issuer;
			}
			set
			{
				issuer = value;
			}
		}

		public DictEntry Oid
		{
			get
			{
				if (oid != null)
				{
					return oid;
				}
				oid = new DictEntry(Dictionary, "OID", false);
				return oid;
			}
			set
			{
				oid = value;
			}
		}

		public string Url
		{
			get
			{
				// A URL stored as anything other than PdfString reads as null.
				PdfString url = Dictionary["URL"] as PdfString;
				if (url == null)
				{
					return null;
				}
				return url.Value;
			}
			set
			{
				Dictionary["URL"] = (PdfBaseObject)PdfObjectFactory.CreateString(value);
			}
		}

		public AccessMode Flags
		{
			get
			{
				PdfInteger flags = Dictionary["Ff"] as PdfInteger;
				if (flags == null)
				{
					// Missing flags read as the AccessMode value 0.
					return 0;
				}
				return (AccessMode)flags.IntValue;
			}
			set
			{
				Dictionary["Ff"] = (PdfBaseObject)PdfObjectFactory.CreateInteger((int)value);
			}
		}
	}
}
