using System;
using System.Xml;
using System.Collections;
using Dalronia.Xml;

namespace Dalronia.MathML
{
	/// <summary>
	/// This class wrapps the &lt;mml:msqrt&gt; element.
	/// </summary>
	internal class SquareRootElement : RadicalNode
	{
		/// <summary>
		/// Constructs a default instance.
		/// </summary>
		/// <param name="ownerDocument">
		/// This MathMLElement is owned by it.
		/// </param>
		public SquareRootElement( MathMlParser ownerDocument ) : base( ownerDocument )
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
		public SquareRootElement( MathMlParser ownerDocument, MathEntityReader reader ) : base( ownerDocument, reader )
		{}
		protected override void ReadPrefix(MathEntityReader reader)
		{
			// TRANSFORM FROM SPECIFIESD VALUES
			base.ReadPrefix(reader);
		}
		/// <summary>
		/// Replaces RadicalNode.ReadSuffix: it accepts any number of children, has no index and
		/// logs no child-count warnings. indexElement is not set here.
		/// </summary>
		protected override void ReadSuffix(MathEntityReader reader)
		{
			if (!reader.IsEmptyElement) 
			{
				// SKIP THROUGH ELEMENTS
				ArrayList children = new ArrayList();
				while (reader.Read() && !(reader.NodeType==XmlNodeType.EndElement && reader.LocalName.Equals("msqrt")))
				{
					if (reader.NodeType == XmlNodeType.Whitespace)
						continue;
					MathElement child = CreateElement( reader, context );
					children.Add( child );
				}
				// One child is the base itself, while zero or several are wrapped in an
				// InferredRow; e.g. a+b as three children becomes one row. An empty element tag
				// leaves the base null.
				if ( children.Count == 1 )
				{
					baseElement = children[ 0 ] as MathElement;
				}
				else
				{
					InferredRow mrow = new InferredRow( Context );
					mrow.Contents = children;
					baseElement = mrow;
				}
			}
		}
		protected override void BindFields()
		{
			base.BindFields();
			// Set after base.BindFields so it replaces the RadicalNode value.
			elementType = 6;
		}
	}
}
