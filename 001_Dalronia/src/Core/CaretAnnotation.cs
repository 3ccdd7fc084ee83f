/*
 * Wraps a caret annotation dictionary. Each Create overload builds a new dictionary with the caret
 * subtype, gets its typed wrapper from Resources.Get, sets the bounds and registers the
 * dictionary; the longer overloads then set the inset and the symbol. Inset caches one rectangle
 * view over the RD entry, and Symbol converts between the enum and the name stored under Sy.
 */
using System;
using Dalronia.n0001;

namespace Dalronia.Core
{
	internal class CaretAnnotation : MarkupAnnotation
	{
		//{{GLOBAL
		public const string CaretSubtype = "Caret";

		//}}GLOBAL

		//{{LOCALATTRIBUTES
		private ArrayRectangle rectangleDifferences = null;
		//}}LOCALATTRIBUTES

		//{{CONSTRUCTORS
		public CaretAnnotation(PdfDictionary dictionary): base(dictionary)
		{
		}
		//}}CONSTRUCTORS

		/// <summary>
		/// Creates Caret annotation
		/// </summary>
		/// <param name="bounds">Rectangle of annotation</param>
		public static CaretAnnotation Create(Bounds bounds)
		{
			PdfDictionary dictionary = PdfObjectFactory.CreateDictionary();
			dictionary["Subtype"] = PdfObjectFactory.CreateName(CaretSubtype);
			// The wrapper comes from Resources.Get rather than the constructor, and Bounds is set
			// before the dictionary is registered.
			CaretAnnotation annotation = Resources.Get(dictionary, typeof(CaretAnnotation)) as CaretAnnotation;
			annotation.Bounds = bounds;
			PdfObjectFactory.RegisterObject(dictionary);
			return annotation; 
		}
		/// <summary>
		/// Creates Caret annotation
		/// </summary>
		/// <param name="bounds">Rectangle of annotation</param>
		/// <param name="inset">Rectangle differences</param>
		public static CaretAnnotation Create(Bounds bounds, Bounds inset)
		{
			// Reuses the single-argument Create, so the dictionary is already registered when the
			// inset is applied.
			CaretAnnotation annotation = Create(bounds);
			annotation.Inset = inset;
			return annotation; 
		}

		/// <summary>
		/// Creates Caret annotation
		/// </summary>
		/// <param name="bounds">Rectangle of annotation</param>
		/// <param name="inset">Rectangle differences</param>
		/// <param name="symbol">Symbol</param>
		public static CaretAnnotation Create(Bounds bounds, Bounds inset, CaretAnnotation.CaretSymbolKind symbol)
		{
			CaretAnnotation annotation = Create(bounds);
			annotation.Inset = inset;
			annotation.Symbol = symbol;
			return annotation; 
		}
	
		/// <summary>
		/// Rectangle differences
		/// </summary>
		public Bounds Inset
		{
			get
			{
				// The rectangle is built only once and then reused. If RD is missing or not an
				// array, all four values stay zero; otherwise the first four numbers of the array
				// are read.
				if(rectangleDifferences == null)
				{
					PdfArray array = Dictionary["RD"] as PdfArray;
					double[] doubles = new double[4];
					if(array != null)
						PdfObjectFactory.ReadDoubles(array, 0, 4, doubles, 0);
					rectangleDifferences = new ArrayRectangle(Dictionary, "RD", doubles);
				}
				return rectangleDifferences;
			}
			set
			{
				// Goes through the getter, so the value is copied into the cached rectangle and
				// the field itself is not replaced.
				Inset.CopyFrom(value);
			}
		}

		#region CaretSymbol enum
		/// <summary>
		/// Symbol enum
		/// </summary>
		public enum CaretSymbolKind
		{
			/// <summary>
			/// Symbol "paragraph mark"
			/// </summary>
			Paragraph = 0,
			/// <summary>
			///  No symbol
			/// </summary>
			None = 1
		}
		#endregion
		public CaretAnnotation.CaretSymbolKind Symbol
		{
			get
			{
				PdfName nameic = Dictionary["Sy"] as PdfName;
				// A missing Sy entry, or one that is not a name, reads as None.
				if(nameic == null)
					return CaretAnnotation.CaretSymbolKind.None;
				switch(nameic.Value)
				{
					case "None":
						return CaretAnnotation.CaretSymbolKind.None;
					case "P":
						return CaretAnnotation.CaretSymbolKind.Paragraph;

				}
				// Any name other than None or P ends here with an exception.
				throw(new Exception("Unknown caret symbol"));
			}
			set
			{
				// An enum value that matches neither case keeps this default and is written as
				// None.
				string name = "None";
				switch(value)
				{
					case CaretAnnotation.CaretSymbolKind.None:
						name = "None";
						break;
					case CaretAnnotation.CaretSymbolKind.Paragraph:
						name = "P";
						break;
				} 
				Dictionary["Sy"] = PdfObjectFactory.CreateName(name);
			}
		}
	}
}
