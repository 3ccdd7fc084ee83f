/*
 * Abstract base for SVG elements. Each constructor stores the owning document and calls the
 * subclass's Initialize to set defaults and the type code. When a reader is given, it then calls
 * ReadAttributes so that parsed values override those defaults. Type exposes the code a subclass
 * assigns to ElementTypeCode.
 */
using System;
using System.Xml;

namespace Dalronia.SVG
{
	/// <summary>
	/// Base class of the SVG elements.
	/// </summary>
	internal abstract class SvgElementBase
	{
		public const int ElementType1 = 1;
		public const int ElementType2 = 2;
		public const int ElementType3 = 3;
		public const int ElementType4 = 4;
		public const int ElementType5 = 5;
		public const int ElementType6 = 6;
		public const int ElementType7 = 7;
		public const int ElementType8 = 8;
		public const int ElementType9 = 9;
		public const int ElementType10 = 10;
		public const int ElementType11 = 11;
		public const int ElementType12 = 12;
		public const int ElementType13 = 13;
		public const int ElementType14 = 14;
		public const int ElementType15 = 15;
		public const int ElementType16 = 16;
		public const int ElementType17 = 17;
		public const int ElementType18 = 18;
		public const int ElementType19 = 19;
		public const int ElementType20 = 20;
		public const int ElementType21 = 21;
		public const int ElementType22 = 22;
		public const int ElementType23 = 23;
		public const int ElementType24 = 24;
		public const int ElementType25 = 25;
		/// <summary>
		/// ImportSymbolsElement sets ElementTypeCode to this value in its Initialize.
		/// </summary>
		public const int ImportSymbolsType = 26;

		/// <summary>
		/// The document containing the element.
		/// </summary>
		protected SvgElement Document;
		/// <summary>
		/// The type code of the element.
		/// </summary>
		protected int ElementTypeCode;

		/// <summary>
		/// Reads the attributes of the element.
		/// </summary>
		/// <param name="reader">The native XmlReader.</param>
		protected abstract void ReadAttributes(XmlReader reader);

		/// <summary>
		/// Initializes the element.
		/// </summary>
		protected abstract void Initialize();

		/// <summary>
		/// Field initializers run before any constructor body, so these defaults are in place when
		/// Initialize and ReadAttributes run.
		/// </summary>
		protected string ElementName = "";
		protected bool IsEnabled = true;

		protected SvgElementBase(SvgElement document)
		{
			Document = document;
			// These overrides run before a subclass constructor body, so they may rely only on
			// fields set here or by field initializers.
			Initialize();
		}

		protected SvgElementBase(SvgElement document, XmlReader reader)
		{
			Document = document;
			Document.BaseUri.Extend(reader);
			Initialize();
			ReadAttributes(reader);
		}

		protected SvgElementBase(SvgElement document, XmlReader reader, string elementName)
		{
			// ElementName is set before Initialize so the overrides can already see it; this
			// overload never calls Document.BaseUri.Extend.
			ElementName = elementName;
			Document = document;
			Initialize();
			ReadAttributes(reader);
		}

		/// <summary>
		/// Gets the type code of the element.
		/// </summary>
		public int Type
		{
			get
			{
				return ElementTypeCode;
			}
		}
	}
}
