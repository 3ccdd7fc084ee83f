using System;
using System.Xml;
using System.Collections;

using Dalronia.Xml;

namespace Dalronia.SVG
{
	/// <summary>
	/// Main class for &lt;svg:desc&gt; element.
	/// </summary>
	/// <remarks>
	/// The <![CDATA[<desc>]]> element provides a long, more verbose description that can be read by human beings. For example, the <![CDATA[<desc>]]> element can be displayed in a tool tip.
	/// A <![CDATA[<desc>]]> element provides a long, more verbose description that can be read by humans.
	/// </remarks>
	internal class DescElement : SvgElementBase 
	{
		/// <summary>
		/// Gets <see cref="CoreAttributes"/> object representing svg:desc element attributes.
		/// </summary>
		public CoreAttributes Core { get { return coreAttributes; } }
		private CoreAttributes coreAttributes;
		#region - Nested objects -
		private StyleContainer style;

		private System.Collections.ArrayList contents;

		#endregion

		public DescElement(SvgElement document)
			: base(document) {}
		public DescElement(SvgElement document, XmlReader reader)
							: base(document, reader) {}
		public DescElement(SvgElement document, XmlReader reader,string name)
			: base(document, reader, name) {}

		protected override void ReadAttributes(XmlReader reader)
		{
			if (!reader.LocalName.Equals("desc"))
				Document.AddError("svg:desc is called incorrectly");

			// Style and core are registered only when attributes exist.
			if (reader.HasAttributes)
			{
				Document.renderer.LoadStyleOverrides(style);
				Document.renderer.ReadCoreAttributes(coreAttributes);
				reader.MoveToElement();
			}

			// The text content is consumed up to </desc> and discarded, so 'contents' stays empty
			// after reading.
			if (!reader.IsEmptyElement)
			{
				while (reader.Read() 
					&& (reader.NodeType != XmlNodeType.EndElement || !reader.LocalName.Equals("desc")))
				{
				}
			}
		} // ReadAttributes

		#region - Methods for availability nested items -
		/// <summary>
		/// Checks if there are objects of the type <see cref="SvgElementBase"/>.
		/// </summary>
		/// <seealso cref="SvgElementBase"/>
		public bool HasContents() { return(contents != null && 0 != ContentCount()); }
		/// <summary>
		/// Returns an enumerator that can iterate through the <see cref="SvgElementBase"/> objects.
		/// </summary>
		/// <seealso cref="SvgElementBase"/>
		public System.Collections.IEnumerator GetContentsEnumerator() { return contents.GetEnumerator(); }
		/// <summary>
		/// Returns number of the <see cref="SvgElementBase"/> objects.
		/// </summary>
		/// <seealso cref="SvgElementBase"/>
		public int ContentCount() { return contents.Count; }

		/// <summary>
		/// Returns <see cref="SvgElementBase"/> object by index.
		/// </summary>
		/// <seealso cref="SvgElementBase"/>
		public SvgElementBase GetContent(int position) { return (SvgElementBase) contents[position]; }
		#endregion

		protected override void Initialize()
		{
			ElementTypeCode = 3;
			coreAttributes = new CoreAttributes();

			style = new StyleContainer();

			contents = new System.Collections.ArrayList();
		}

		/// <summary>
		/// Checks the nested objects and attribs.
		/// </summary>
		public override string ToString()
		{
			string lpszMessage = "";

			lpszMessage += "\n";

			int index;
			// A 40-dash separator starts the dump entry.
			for(index = 0; index < 40; index++) lpszMessage += "-"; lpszMessage += "\n";
			lpszMessage += "\nObj: svg:desc.";
			lpszMessage += "\nNest:";

			if(HasContents())
			{
				lpszMessage += "contents(" + ContentCount().ToString() + ")\n";
			}
			else
				lpszMessage += "Empty\n";

			for(index = 0; index < ContentCount(); index++)
			{
				lpszMessage += "\n" + index.ToString() + GetContent(index).ToString();
			} // for

			return lpszMessage;
		}
	}
}
