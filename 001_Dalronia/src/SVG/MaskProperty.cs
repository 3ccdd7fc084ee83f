/*
 * Mask presentation attribute whose Parse treats null, empty or "inherit" (surrounding spaces
 * allowed) as a request to look the value up in the owning element's presentation attributes,
 * first under this attribute's name and then under "mask", before url-or-none parsing in the base
 * class.
 */
using System;
using Dalronia.Xml;

namespace Dalronia.SVG
{
	/// <summary>
	/// Summary description for MaskProperty.
	/// </summary>
	internal class MaskProperty : UrlOrNoneAttribute
	{

		/// <summary>
		/// Construct a empty object.
		/// </summary>
		public MaskProperty(XmlLoader context) : base(context)
		{}
		/// <summary>
		/// Contrust an attribute with a name and a value.
		/// </summary>
		/// <param name="value">The value of the attribute</param>
		/// <param name="name">The name of the attribute.</param>
		public MaskProperty(XmlLoader context, string value, string name) : base(context, value)
		{}
		/// <summary>
		/// Parses the attribute.
		/// </summary>
		/// <param name="value">The value of the attribute.</param>
		protected override void Parse(string value)
		{
			if (value == null || value.Length == 0 || value.Trim() == "inherit")
			{
				// The context must be an SvgElement here, because the presentation attributes come
				// from its GetResult.
				PresentationAttributeParser parser = (context as SvgElement).GetResult();

				value = parser.Get(attributeName);


				if (value == null || value.Length == 0)
				{
					value = parser.Get("mask");
					// With no value under either name, base.Parse is never called.
					if (value == null || value.Length == 0)
						return;
				}
			}

			base.Parse(value);
		}
		/// <summary>
		/// Creates a new empty attribute.
		/// </summary>
		protected override void InitDefaults()
		{
			base.InitDefaults();
		}

		public override string ToString()
		{
			return null;
		}
	}
}
