namespace Dalronia.Pdf
{
	using System;
	using System.Reflection;

	/// <summary>
	/// A resource dictionary, and the typed wrapper of a PDF object (Get). A wrapper class offers
	/// a static Factory method that takes the object; the wrapper made is kept in the object's
	/// Metadata, so the same object gives the same wrapper again.
	/// </summary>
	internal partial class Resources : System.Collections.IEnumerable
	{
		private PdfDictionary dictionary;

		/// <summary>
		/// The resource dictionary of an object (its Resources entry).
		/// </summary>
		public Resources(PdfDictionary dictionary)
		{
			this.dictionary = dictionary;
		}

		/// <summary>
		/// The named resources of every category (Font, XObject, ExtGState ...), each as a
		/// DictionaryEntry of its name and the object wrapped.
		/// </summary>
		public System.Collections.IEnumerator GetEnumerator()
		{
			System.Collections.ArrayList result = new System.Collections.ArrayList();
			foreach (System.Collections.DictionaryEntry category in dictionary)
			{
				PdfDictionary named = ((PdfObject)category.Value).Direct as PdfDictionary;
				if (named == null)
					continue;
				foreach (System.Collections.DictionaryEntry entry in named)
				{
					PdfDirectObject value = ((PdfObject)entry.Value).Direct;
					ActionBase item = value.Metadata ?? new ActionBase(value);
					result.Add(new System.Collections.DictionaryEntry(((PdfName)entry.Key).Value, item));
				}
			}
			return result.GetEnumerator();
		}

		/// <summary>
		/// Null when the object is null, or when the type has no Factory, or its Factory gives
		/// nothing of that type. An object that already is of the type is returned itself; an
		/// indirect object stands for the object it holds.
		/// </summary>
		public static object Get(PdfObject reference, Type type)
		{
			if (reference == null)
				return null;
			PdfDirectObject obj = reference.Direct;
			if (type.IsInstanceOfType(obj))
				return obj;
			ActionBase known = obj.Metadata;
			if (known != null && type.IsInstanceOfType(known))
				return known;
			MethodInfo factory = type.GetMethod("Factory",
				BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy,
				null, new Type[] { typeof(PdfDirectObject) }, null);
			if (factory == null)
				return null;
			ActionBase made = factory.Invoke(null, new object[] { obj }) as ActionBase;
			if (made == null || !type.IsInstanceOfType(made))
				return null;
			obj.Metadata = made;
			return made;
		}
	}
}
