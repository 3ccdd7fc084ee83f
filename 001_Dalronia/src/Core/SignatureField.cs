/*
 * Adds signature-specific entries to a text-style form field. The "V", "Lock" and "SV" entries are
 * resolved through Resources.Get into FieldValueDict, FieldLockDict and SeedValue wrappers. Each
 * getter returns null when its entry is missing or is not a dictionary.
 */
namespace Dalronia.Core
{
	internal class SignatureField : TextFieldBase
	{
		public SignatureField(PdfDirectObject obj)
			: base(obj)
		{
		}

		public FieldValueDict Value
		{
			get
			{
				PdfDictionary dictionary = Dictionary["V"] as PdfDictionary;
				if (dictionary == null)
				{
					return null;
				}
				return Resources.Get(dictionary, typeof(FieldValueDict)) as FieldValueDict;
			}
			set
			{
				// The wrapper's dictionary is stored under "V", so passing null throws
				// NullReferenceException instead of removing the entry.
				Dictionary["V"] = (PdfBaseObject)value.Dictionary;
			}
		}

		public FieldLockDict Lock
		{
			get
			{
				PdfDictionary dictionary = Dictionary["Lock"] as PdfDictionary;
				if (dictionary == null)
				{
					return null;
				}
				return Resources.Get(dictionary, typeof(FieldLockDict)) as FieldLockDict;
			}
			set
			{
				Dictionary["Lock"] = (PdfBaseObject)value.Dictionary;
			}
		}

		public SeedValue SeedValue
		{
			get
			{
				PdfDictionary dictionary = Dictionary["SV"] as PdfDictionary;
				if (dictionary == null)
				{
					return null;
				}
				// This goes through Resources, which constructs the wrapper with
				// SeedValue.Factory.
				return Resources.Get(dictionary, typeof(SeedValue)) as SeedValue;
			}
			set
			{
				Dictionary["SV"] = (PdfBaseObject)value.Dictionary;
			}
		}
	}
}
