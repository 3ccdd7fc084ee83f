using System;
using System.Xml;
using System.Collections;
using Dalronia.Xml;

namespace Dalronia.MathML
{
	/// <summary>
	/// This class wrapps the &lt;mphantom&gt; element.
	/// </summary>
	internal class ContainerNode : MathElement
	{
		/// <summary>
		/// After reading a non-empty element this holds one entry: the single child, or an
		/// InferredRow of all children.
		/// </summary>
		protected System.Collections.ArrayList contents;
		/// <summary>
		/// Constructs a default instance.
		/// </summary>
		/// <param name="ownerDocument">
		/// This MathMLElement is owned by it.
		/// </param>
		public ContainerNode( MathMlParser ownerDocument ) : base( ownerDocument )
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
		public ContainerNode( MathMlParser ownerDocument, MathEntityReader reader ) : base( ownerDocument, reader )
		{}
		protected override void ReadSuffix(MathEntityReader reader)
		{
			if (!reader.IsEmptyElement) 
			{
				// SKIP THROUGH ELEMENTS
				while (reader.Read() && !(reader.NodeType==XmlNodeType.EndElement && reader.LocalName.Equals("mphantom")))
				{
					if (reader.NodeType == XmlNodeType.Whitespace)
						continue;
					MathElement stdElem = MathElement.CreateElement(reader, context);
					if (stdElem != null)
						contents.Add(stdElem);
				}
				// Zero or several children become one InferredRow; e.g. two children give a row of
				// two. An empty element tag keeps the empty list.
				if (contents.Count != 1)
				{
					InferredRow row = new InferredRow(Context);
					row.Contents = contents;
					contents = new System.Collections.ArrayList();
					contents.Add(row);
				}
			}
		}
		/// <summary>
		/// Gets the expression.
		/// </summary>
		/// <value>
		/// the expression
		/// </value>
		public System.Collections.ArrayList Contents
		{
			get
			{
				return contents;
			}
		}
		protected override void BindFields()
		{
			base.BindFields();
			elementType = 12;
			// ReadSuffix adds to this list, so it has to be created here.
			contents = new System.Collections.ArrayList();
		}
	}
}
