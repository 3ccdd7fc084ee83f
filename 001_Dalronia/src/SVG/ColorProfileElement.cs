using System;
using System.Xml;

using Dalronia.Xml;

namespace Dalronia.SVG
{
	/// <summary>
	/// Main class for &lt;svg:color-profile&gt; element.
	/// </summary>
	/// <remarks >
	/// The <![CDATA[<color-profile>]]> element provides the ability to reference a color profile which will be used to interpret the value of properties that address color. The contents of the <![CDATA[<color-profile>]]> element can be used by the renderer to provide a color correct rendering. Note, however, that this specification does not specify how color profiles or ICC profiles are used for color rendering.
	/// </remarks>
	internal class ColorProfileElement : SvgElementBase 
	{
		/// <summary>
		/// Gets <see cref="CoreAttributes"/> object representing <![CDATA[<color-profile>]]> element attributes.
		/// </summary>
		public CoreAttributes Identity { get {return coreAttributes;} }

		private CoreAttributes coreAttributes;

		#region - XLink attribs -
		/// <summary>
		/// XLink attributes of the element.
		/// </summary>
		private XlinkAttribute xlink;
		#endregion

		#region - Attribs -
		/// <summary>
		/// Gets value of SVG 'local' attribute.
		/// </summary>
		private StringAttribute local;
		#endregion

		#region - Attribs -
		/// <summary>
		/// Gets value of SVG 'name' attribute.
		/// </summary>
		private StringAttribute name;
		#endregion

		#region - Attribs -
		/// <summary>
		/// Gets value of SVG 'rendering-intent' attribute.
		/// </summary>
		private RenderingIntentAttribute renderingIntent;
		#endregion

		#region - Nested objects -
		private System.Collections.ArrayList titles;

		private System.Collections.ArrayList descriptions;

		private System.Collections.ArrayList metadata;

		#endregion

		public ColorProfileElement(SvgElement document) 
			: base(document) {}

		public ColorProfileElement(SvgElement document, XmlReader reader)
			: base(document, reader) {}

		/// <summary>
		/// Validates the tag name but keeps parsing on a mismatch; only a missing or empty 'name'
		/// stops the read.
		/// </summary>
		protected override void ReadAttributes(XmlReader reader)
		{
			if(!reader.LocalName.Equals("color-profile"))
				Document.AddError("svg:color-profile is called incorrectly");

			if(reader.HasAttributes)
			{
				// The core attributes are registered only when the element has attributes. An
				// attribute-less profile never reaches the renderer.
				Document.renderer.ReadCoreAttributes(coreAttributes);
				
				string value = "";
				// Unknown attributes are ignored. A repeated attribute replaces the earlier
				// object, so the last one wins.
				while(reader.MoveToNextAttribute())
				{
					string attributeName = reader.Name;
					value = reader.Value;
					switch(attributeName)
					{
						case "local":
							local = new StringAttribute(Document, value);
							break;
						case "name":
							name = new StringAttribute(Document, value);
							break;
						case "rendering-intent":
							renderingIntent = new RenderingIntentAttribute(Document, value);
							break;
					}
				}
				// XLink attributes are read after the loop, so the reader is positioned on the
				// last attribute, not on the element.
				xlink.ReadAttributes(reader);

					// 'name' is created in Initialize, so a missing attribute reaches this check
					// instead of failing earlier. A profile without a non-empty name throws.
					if(name.Value.Length == 0)
						throw new Dalronia.Xml.SvgException("There is no name attribute in the svg:color-profile");

				// Returns to the element node so that IsEmptyElement below refers to the element
				// and not to an attribute.
				reader.MoveToElement();
			}

			if(!reader.IsEmptyElement)
			{
				// Reads until the matching end tag. Children other than desc, title and metadata
				// are passed over without being kept.
				while(reader.Read()
					&& (reader.NodeType != System.Xml.XmlNodeType.EndElement || !reader.LocalName.Equals("color-profile")))
				{
					switch(reader.LocalName)
					{
						case "desc":
							descriptions.Add(new DescElement(Document, reader));
							break;
						case "title":
							titles.Add(new SvgTitle(Document, reader));
							break;
						case "metadata":
							metadata.Add(new MetadataElement(Document, reader));
							break;
					}
				}
			}
		}

		#region - Methods for availability of incapsulated objects -
		/// <summary>
		/// Checks if there are objects of the type <see cref="SvgTitle"/>.
		/// </summary>
		/// <seealso cref="SvgTitle"/>
		public bool HasTitles() { return(titles != null && 0 != TitleCount()); }
		/// <summary>
		/// Returns an enumerator that can iterate through the <see cref="SvgTitle"/> objects.
		/// </summary>
		/// <seealso cref="SvgTitle"/>
		public System.Collections.IEnumerator GetTitles() { return titles.GetEnumerator(); }
		/// <summary>
		/// Returns number of the <see cref="SvgTitle"/> objects.
		/// </summary>
		/// <seealso cref="SvgTitle"/>
		public int TitleCount() { return titles.Count; }

		/// <summary>
		/// Returns <see cref="SvgTitle"/> object by index.
		/// </summary>
		/// <seealso cref="SvgTitle"/>
		public SvgTitle GetTitle(int position) { return (SvgTitle) titles[position]; }


		/// <summary>
		/// Checks if there are objects of the type <see cref="DescElement"/>.
		/// </summary>
		/// <seealso cref="DescElement"/>
		public bool HasDescriptions() { return(descriptions != null && 0 != DescriptionCount()); }
		/// <summary>
		/// Returns an enumerator that can iterate through the <see cref="DescElement"/> objects.
		/// </summary>
		/// <seealso cref="DescElement"/>
		public System.Collections.IEnumerator GetDescriptions() { return descriptions.GetEnumerator(); }
		/// <summary>
		/// Returns number of the <see cref="DescElement"/> objects.
		/// </summary>
		/// <seealso cref="DescElement"/>
		public int DescriptionCount() { return descriptions.Count; }

		/// <summary>
		/// Returns <see cref="DescElement"/> object by index.
		/// </summary>
		/// <seealso cref="DescElement"/>
		public DescElement GetDescription(int position) { return (DescElement) descriptions[position]; }


		/// <summary>
		/// Checks if there are objects of the type <see cref="MetadataElement"/>.
		/// </summary>
		/// <seealso cref="MetadataElement"/>
		public bool HasMetadata() { return(metadata != null && 0 != MetadataCount()); }
		/// <summary>
		/// Returns an enumerator that can iterate through the <see cref="MetadataElement"/> objects.
		/// </summary>
		/// <seealso cref="MetadataElement"/>
		public System.Collections.IEnumerator GetMetadataEnumerator() { return metadata.GetEnumerator(); }
		/// <summary>
		/// Returns number of the <see cref="MetadataElement"/> objects.
		/// </summary>
		/// <seealso cref="MetadataElement"/>
		public int MetadataCount() { return metadata.Count; }

		/// <summary>
		/// Returns <see cref="MetadataElement"/> object by index.
		/// </summary>
		/// <seealso cref="MetadataElement"/>
		public MetadataElement GetMetadata(int position) { return (MetadataElement) metadata[position]; }
		#endregion

		#region - Methods for attributes acces -
		/// <summary>
		/// Returns <see cref="XlinkAttribute"/> object.
		/// </summary>
		/// <seealso cref="XlinkAttribute"/>
		public XlinkAttribute GetXLinkAttribute() { return xlink; }
		/// <summary>
		/// Returns <see cref="StringAttribute"/> object.
		/// </summary>
		/// <seealso cref="StringAttribute"/>
		public StringAttribute GetLocalAttribute() { return local; }
		/// <summary>
		/// Returns <see cref="StringAttribute"/> object.
		/// </summary>
		/// <seealso cref="StringAttribute"/>
		public StringAttribute GetName() { return name; }
		/// <summary>
		/// Returns <see cref="RenderingIntentAttribute"/> object.
		/// </summary>
		/// <seealso cref="RenderingIntentAttribute"/>
		public RenderingIntentAttribute GetRenderingIntent() { return renderingIntent; }

		#endregion

		/// <summary>
		/// All lists are created here, so the Has* guards against null only matter before
		/// Initialize has run.
		/// </summary>
		protected override void Initialize()
		{
			ElementTypeCode = 15;
			coreAttributes = new CoreAttributes();

			#region - XLink attribs -
			xlink = new XlinkAttribute(Document);
			#endregion

			#region - Attribs -
			local = new StringAttribute(Document);
			#endregion

			#region - Attribs -
			name = new StringAttribute(Document);
			#endregion

			#region - Attribs -
			renderingIntent = new RenderingIntentAttribute(Document);
			#endregion

			titles = new System.Collections.ArrayList();
			descriptions = new System.Collections.ArrayList();
			metadata = new System.Collections.ArrayList();
		}

		/// <summary>
		/// Checks the nested objects and attribs.
		/// </summary>
		public override string ToString()
		{
			string lpszMessage = "";

			lpszMessage += "\n";

			// A 40-dash separator sets each element apart in the diagnostic dump.
			for(int i = 0; i < 40; i++)
				lpszMessage += "-";

			lpszMessage += "\n";
			lpszMessage += "\nObj: svg:color-profile.";
			lpszMessage += "\nNest:";

			if(HasTitles())
				lpszMessage += ("\ntitle(" + TitleCount() + ")");

			if(HasDescriptions())
				lpszMessage += ("\ndesc(" + DescriptionCount() + ")");

			if(HasMetadata())
				lpszMessage += ("\nmetadata(" + MetadataCount() + ")");

				lpszMessage += "\n\nSVG.XLink.attrib: ";

				#region - Attribs -
				lpszMessage += "\n     xlink: " + xlink.ToString();


				lpszMessage += "\n     local: " + local.ToString();


				lpszMessage += "\n     name: " + name.ToString();


				lpszMessage += renderingIntent.ToString();
				#endregion

			// Nested items are listed after the counts, in the order they were read.
			for(int index = 0; index < TitleCount(); index++)
				lpszMessage += GetTitle(index).ToString(); 

			for(int index = 0; index < DescriptionCount(); index++)
				lpszMessage += GetDescription(index).ToString(); 

			for(int index = 0; index < MetadataCount(); index++)
				lpszMessage += GetMetadata(index).ToString(); 

			return lpszMessage;
		}
	}
}
