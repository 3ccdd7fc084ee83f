/*
 * Gives typed access to a seed-value dictionary. Each property reads or writes one entry: Filter,
 * SubFilter, V, Cert, Reasons and Ff. Missing or mistyped entries come back as null, NaN or 0
 * instead of throwing. SubFilter and Reasons cache their views after the first read. Certificate
 * returns a SeedValueCertificate obtained through Resources. Factory lets that resource lookup
 * build instances from a bare object.
 */
namespace Dalronia.Core
{
	internal class SeedValue : PdfWrapper
	{
		private ArrayView subFilter;

		private DictEntry reasons;

		public new static PdfWrapper Factory(PdfDirectObject obj)
		{
			// A non-dictionary object becomes a null dictionary here, because `as` does not throw.
			return new SeedValue(obj as PdfDictionary);
		}

		public SeedValue(PdfDictionary dictionary)
			: base(dictionary)
		{
		}

		public string Type
		{
			get
			{
				return "SV";
			}
		}

		public string Filter
		{
			get
			{
				PdfName filter = Dictionary["Filter"] as PdfName;
				if (filter == null)
				{
					return null;
				}
				return filter.Value;
			}
			set
			{
				Dictionary["Filter"] = (PdfBaseObject)PdfObjectFactory.CreateName(value);
			}
		}

		public ArrayView SubFilter
		{
			get
			{
				if (subFilter != null)
				{
					return subFilter;
				}
				PdfDictionary dictionary = Dictionary["SubFilter"] as PdfDictionary;
				if (dictionary == null)
				{
					return null;
				}
				// The view is cached only when the entry was found. A missing entry is looked up
				// again on every read.
				subFilter = new ArrayView(dictionary, "SubFilter", false);
				return subFilter;
			}
			set
			{
				// Setting replaces the cached view only; the dictionary itself is not changed.
				subFilter = value;
			}
		}

		public double Version
		{
			get
			{
				PdfReal version = Dictionary["V"] as PdfReal;
				if (version == null)
				{
					// NaN means the "V" entry is absent or is not stored as a PdfReal.
					return double.NaN;
				}
				return version.DoubleValue;
			}
			set
			{
				Dictionary["V"] = (PdfBaseObject)PdfObjectFactory.CreateReal(value);
			}
		}

		public SeedValueCertificate Certificate
		{
			get
			{
				PdfDictionary dictionary = Dictionary["Cert"] as PdfDictionary;
				if (dictionary == null)
				{
					return null;
				}
				return Resources.Get(dictionary, typeof(SeedValueCertificate)) as SeedValueCertificate;
			}
			set
			{
				// The certificate's own dictionary is stored under "Cert", so a null value throws
				// NullReferenceException.
				Dictionary["Cert"] = (PdfBaseObject)value.Dictionary;
			}
		}

		public DictEntry Reasons
		{
			get
			{
				if (reasons != null)
				{
					return reasons;
				}
				// Unlike SubFilter, this view is created even when the entry is missing, so the
				// getter never returns null.
				reasons = new DictEntry(Dictionary, "Reasons", true);
				return reasons;
			}
			set
			{
				reasons = value;
			}
		}

		public SeedValueFlags Flags
		{
			get
			{
				PdfInteger flags = Dictionary["Ff"] as PdfInteger;
				if (flags == null)
				{
					// A missing "Ff" entry reads as no flags set.
					return 0;
				}
				return (SeedValueFlags)flags.IntValue;
			}
			set
			{
				Dictionary["Ff"] = (PdfBaseObject)PdfObjectFactory.CreateInteger((int)value);
			}
		}
	}
}
