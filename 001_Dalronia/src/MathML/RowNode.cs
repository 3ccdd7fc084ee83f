using System;
using System.Xml;
using System.Collections;
using Dalronia.Xml;

namespace Dalronia.MathML
{
	/// <summary>
	/// This class wrapps the &lt;mpadded&gt; element.
	/// </summary>
	internal class RowNode : MathElement
	{
		/// <summary>
		/// Each length stays null unless its attribute is present. The getters then fall back to
		/// the style and finally to a default.
		/// </summary>
		protected MathLengthAttribute widthAttribute;
		protected MathLengthAttribute leftSpaceAttribute;
		protected MathLengthAttribute heightAttribute;
		protected MathLengthAttribute depthAttribute;
		/// <summary>
		/// Created in BindFields, and ReadSuffix adds to it directly.
		/// </summary>
		protected System.Collections.ArrayList contents;
		/// <summary>
		/// Constructs a default instance.
		/// </summary>
		/// <param name="ownerDocument">
		/// This MathMLElement is owned by it.
		/// </param>
		public RowNode( MathMlParser ownerDocument ) : base( ownerDocument )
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
		public RowNode( MathMlParser ownerDocument, MathEntityReader reader ) : base( ownerDocument, reader )
		{}
		protected override void ReadPrefix(MathEntityReader reader)
		{
			// IF NO ATTRIBUTES DON'T BOTHER
			if (!reader.HasAttributes)
				return;
			// TRANSFORM FROM SPECIFIESD VALUES
			base.ReadPrefix(reader);
			// Returns to the element node so the loop walks all attributes again from the first
			// one.
			reader.MoveToElement();
			// RUN THROUGH ATTRIBUTE LIST
			while (reader.MoveToNextAttribute())
			{
				switch(reader.Name)
				{
					case "width":
						widthAttribute = new MathLengthAttribute(context, reader.Value, "width");
						break;
					case "lspace":
						leftSpaceAttribute = new MathLengthAttribute(context, reader.Value, "lspace");
						break;
					case "height":
						heightAttribute = new MathLengthAttribute(context, reader.Value, "height");
						break;
					case "depth":
						depthAttribute = new MathLengthAttribute(context, reader.Value, "depth");
						break;
				}
			}   
		}
		protected override void ReadSuffix(MathEntityReader reader)
		{
			if (!reader.IsEmptyElement) 
			{
				// SKIP THROUGH ELEMENTS
				while (reader.Read() && !(reader.NodeType==XmlNodeType.EndElement && reader.LocalName.Equals("mpadded")))
				{
					if (reader.NodeType == XmlNodeType.Whitespace)
						continue;
					MathElement stdElem = MathElement.CreateElement(reader, context);
					// Null results from CreateElement are left out, so they do not count towards
					// the single-child test.
					if (stdElem != null)
						contents.Add(stdElem);
				}
				// Zero or several children are wrapped in one InferredRow, so after reading the
				// list holds exactly one entry; e.g. three children become one row of three. An
				// empty element tag skips this and leaves the list empty.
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
		/// Gets the width attribute.
		/// </summary>
		/// <value>
		/// the width value
		/// </value>
		public MathLengthAttribute Width
		{
			get
			{
				// Fallback order is own attribute, then context.Style.PaddedWidth, then a new
				// length with dimension "width". The result is cached, so later style changes are
				// not seen.
				if (widthAttribute == null)
				{
					widthAttribute = context.Style.PaddedWidth;
				}
				if (widthAttribute == null)
				{
					widthAttribute = new MathLengthAttribute(context);
					widthAttribute.DefaultDimension = "width";
				}
				return widthAttribute;
			}
			set
			{
				widthAttribute = value;
			}
		}
		/// <summary>
		/// Gets the lspace attribute.
		/// </summary>
		/// <value>
		/// the left space value
		/// </value>
		public MathLengthAttribute LeftSpace
		{
			get
			{
				// Same fallback order as Width, using PaddedLeftSpace and "lspace".
				if (leftSpaceAttribute == null)
				{
					leftSpaceAttribute = context.Style.PaddedLeftSpace;
				}
				if (leftSpaceAttribute == null)
				{
					leftSpaceAttribute = new MathLengthAttribute(context);
					leftSpaceAttribute.DefaultDimension = "lspace";
				}
				return leftSpaceAttribute;
			}
			set
			{
				leftSpaceAttribute = value;
			}
		}
		/// <summary>
		/// Gets the height attribute.
		/// </summary>
		/// <value>
		/// the height value
		/// </value>
		public MathLengthAttribute Height
		{
			get
			{
				// Same fallback order, using PaddedHeight and "height".
				if (heightAttribute == null)
				{
					heightAttribute = context.Style.PaddedHeight;
				}
				if (heightAttribute == null)
				{
					heightAttribute = new MathLengthAttribute(context);
					heightAttribute.DefaultDimension = "height";
				}
				return heightAttribute;
			}
			set
			{
				heightAttribute = value;
			}
		}
		/// <summary>
		/// Gets the depth attribute.
		/// </summary>
		/// <value>
		/// the depth value
		/// </value>
		public MathLengthAttribute Depth
		{
			get
			{
				// Same fallback order, using PaddedDepth and "depth".
				if (depthAttribute == null)
				{
					depthAttribute = context.Style.PaddedDepth;
				}
				if (depthAttribute == null)
				{
					depthAttribute = new MathLengthAttribute(context);
					depthAttribute.DefaultDimension = "depth";
				}
				return depthAttribute;
			}
			set
			{
				depthAttribute = value;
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
			elementType = 13;
			// Must exist before ReadSuffix, which adds children without checking for null.
			contents = new System.Collections.ArrayList();
		}
	}
}
