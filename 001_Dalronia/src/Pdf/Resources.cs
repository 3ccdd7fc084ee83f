namespace Dalronia.Pdf
{
	using System;
	using System.Reflection;

	/// <summary>
	/// Gives the typed wrapper of a PDF object. A wrapper class offers a static Factory method
	/// that takes the object; the wrapper made is kept in the object's Metadata, so the same
	/// object gives the same wrapper again.
	/// </summary>
	internal class Resources
	{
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
