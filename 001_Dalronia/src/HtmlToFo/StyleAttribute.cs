using System.Collections;
using System.Xml;
using Dalronia.Css;

namespace Dalronia.HtmlToFo
{
	/// <summary>
	/// The style attribute of an XHTML element. The constructors write its declarations onto the
	/// open FO element by the rules HtmlElementHelpers.CopyCssAttributes applies to the stylesheets'
	/// computed style: a property the FO schema knows is written (or kept in the table given),
	/// any other gives the "unsupported attribute is used in style" warning.
	/// </summary>
	internal class StyleAttribute
	{
		/// <summary>
		/// The properties that go on the fo:block-container or fo:inline-container which
		/// NeedsBlockContainer and HasOverflow ask for: those ListItemWriter keeps off the list item
		/// when it wraps the item's body in a container.
		/// </summary>
		private static readonly string[] ContainerProperties = new string[] { "position", "top", "bottom", "left", "right", "width", "height" };

		public StyleAttribute(FoXmlWriter writer, string style)
		{
			Write(writer, style, null, null, false);
		}

		public StyleAttribute(FoXmlWriter writer, string style, ArrayList excludedProperties)
		{
			Write(writer, style, excludedProperties, null, false);
		}

		public StyleAttribute(FoXmlWriter writer, string style, ArrayList excludedProperties, bool important)
		{
			Write(writer, style, excludedProperties, null, important);
		}

		/// <summary>
		/// Nothing is written: each supported property is kept in deferredProperties, where a value
		/// already there is not replaced.
		/// </summary>
		public StyleAttribute(FoXmlWriter writer, string style, Hashtable deferredProperties)
		{
			Write(writer, style, null, deferredProperties, false);
		}

		/// <summary>
		/// The value of one property of a style attribute; null when the style is null or does not
		/// set it.
		/// </summary>
		public static string GetAttribute(string style, string name)
		{
			if (style == null)
				return null;
			return Parse(style)[name];
		}

		/// <summary>
		/// True when the element is positioned (a position other than static, from its style
		/// attribute or else from the stylesheets), so that it needs a container of its own.
		/// </summary>
		public static bool NeedsBlockContainer(string style, XmlReader reader, FoXmlWriter writer)
		{
			string position = GetAttribute(style, "position");
			if (position == null)
				position = HtmlElementHelpers.GetAttributeValue(reader, writer, "position");
			return position != null && position != "static";
		}

		/// <summary>
		/// True when the style attribute or the stylesheets give the element an overflow.
		/// </summary>
		public static bool HasOverflow(string style, XmlReader reader, FoXmlWriter writer)
		{
			string overflow = GetAttribute(style, "overflow");
			if (overflow == null)
				overflow = HtmlElementHelpers.GetAttributeValue(reader, writer, "overflow");
			return overflow != null;
		}

		/// <summary>
		/// Writes the container properties the style attribute sets.
		/// </summary>
		public static void WriteContainerStyle(FoXmlWriter writer, string style)
		{
			if (style == null)
				return;
			CssStyle declarations = Parse(style);
			foreach (string property in ContainerProperties)
			{
				if (declarations[property] != null) writer.WriteAttributeString(property, declarations[property]);
			}
		}

		/// <summary>
		/// Writes the container properties the stylesheets give the element.
		/// </summary>
		public static void WriteContainerAttributes(XmlReader reader, FoXmlWriter writer)
		{
			foreach (string property in ContainerProperties)
			{
				string value = HtmlElementHelpers.GetAttributeValue(reader, writer, property);
				if (value != null) writer.WriteAttributeString(property, value);
			}
		}

		/// <summary>
		/// A supported property is kept in deferredProperties when one is given, else written unless
		/// excludedProperties names it (through the writer's width/height handling when important);
		/// any other property gives a warning.
		/// </summary>
		private static void Write(FoXmlWriter writer, string style, ArrayList excludedProperties, Hashtable deferredProperties, bool important)
		{
			CssStyle declarations = Parse(style);
			foreach (string property in declarations.Keys)
			{
				if (!XhtmlBootstrap.SupportedAttributes.Contains(property))
					writer.ConversionContext.Warnings.Add(new Dalronia.Core.Warning(WarningMessages.UnsupportedStyleAttribute, WarningMessages.Source, WarningLocation.Create(writer, property)));
				else if (deferredProperties != null)
				{
					if (!deferredProperties.Contains(property)) deferredProperties.Add(property, declarations[property]);
				}
				else if (excludedProperties == null || !excludedProperties.Contains(property))
				{
					if (important) writer.WriteAttributeString(property, declarations[property], true);
					else writer.WriteAttributeString(property, declarations[property]);
				}
			}
		}

		private static CssStyle Parse(string style)
		{
			return new CssStyle(style);
		}
	}
}
