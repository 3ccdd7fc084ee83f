using System;
using System.Xml;
using Dalronia.Xml;

namespace Dalronia.MathML
{
	/// <summary>
	/// This class wrapps the &lt;mprescripts&gt; element.
	/// </summary>
	internal class PrescriptsElement : MathElement
	{
		/// <summary>
		/// Constructs a default instance.
		/// </summary>
		/// <param name="ownerDocument">
		/// This MathMLElement is owned by it.
		/// </param>
		public PrescriptsElement( MathMlParser ownerDocument ) : base( ownerDocument )
		{
		}
		/// <summary>
		/// Constructs an instance with inherited properties.
		/// </summary>
		/// <param name="ownerDocument">
		/// This MathMLElement is owned by it.
		/// </param>
		/// <param name="reader">
		/// The inherited properties.
		/// </param>
		public PrescriptsElement( MathMlParser ownerDocument, MathEntityReader reader ) : base( ownerDocument, reader )
		{}
		/// <summary>
		/// Reads forward to the mprescripts end tag without building any child, so content inside
		/// is dropped and no warning is logged. An empty element tag reads nothing.
		/// </summary>
		protected override void ReadSuffix(MathEntityReader reader)
		{
			if (!reader.IsEmptyElement) 
			{
				// SKIP THROUGH ELEMENTS
				while (reader.Read() && !(reader.NodeType==XmlNodeType.EndElement && reader.LocalName.Equals("mprescripts")))
				{
					if (reader.NodeType == XmlNodeType.Whitespace)
						continue;
				}
			}
		}
		protected override void BindFields()
		{
			base.BindFields();
			// Set after base.BindFields so it replaces the base value.
			elementType = 19;
		}
	}
}
