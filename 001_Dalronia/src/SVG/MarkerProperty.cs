/*
 * Marker presentation attribute that resolves empty or "inherit" values from the element's
 * presentation attributes, trying its own name before the general marker property, then hands the
 * result to the url-or-none parsing of its base. Create with only a loader returns one shared
 * instance; Create with a value always builds a new one.
 */
using System;
using Dalronia.Xml;

namespace Dalronia.SVG
{
	/// <summary>
	/// Summary description for MarkerProperty.
	/// </summary>
	internal class MarkerProperty : UrlOrNoneAttribute
	{
		// Singleton instance.
		private static MarkerProperty instance = null; 



		protected MarkerProperty(XmlLoader context) : base(context)
		{}

		protected MarkerProperty(XmlLoader context, string value, string name) : base(context, value)
		{}



		private static MarkerProperty GetInstance(XmlLoader loader)
		{			
			// The first caller's loader becomes the shared instance's context; loaders passed on
			// later calls are ignored.
			if (instance == null)
			{
				instance = new MarkerProperty(loader);
			}

			return instance;
		}

		public static MarkerProperty Create(XmlLoader loader)
		{
			return GetInstance(loader);
		}


		public static MarkerProperty Create(XmlLoader loader, string value, string name)
		{
			return new MarkerProperty(loader, value, name);
		}

		/// <summary>
		/// Parses the attribute.
		/// </summary>
		/// <param name="value">The value of the attribute.</param>
		protected override void Parse(string value)
		{
			if (value == null || value.Length == 0 || value.Trim() == "inherit")
			{
				PresentationAttributeParser parser = (context as SvgElement).GetResult();
				value = parser.Get(attributeName);

				if (value == null || value.Length == 0)
				{
					value = parser.Get("marker");
					// If neither name has a value, base.Parse is never reached.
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
