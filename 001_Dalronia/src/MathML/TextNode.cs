using Dalronia.Xml;

namespace Dalronia.MathML
{
	/// <summary>
	/// This class wrapps the &lt;mspace&gt; element.
	/// </summary>
	internal class TextNode : AttributeHelper
	{
		/// <summary>
		/// Seeded from the style in BindFields, and set from width, height or depth attributes when
		/// present.
		/// </summary>
		protected Length2 widthAttribute;
		protected Length2 heightAttribute;
		protected Length2 depthAttribute;
		/// <summary>
		/// Constructs a default instance.
		/// </summary>
		/// <param name="ownerDocument">
		/// This MathMLElement is owned by it.
		/// </param>
		public TextNode( MathMlParser ownerDocument ) : base( ownerDocument )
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
		public TextNode( MathMlParser ownerDocument, MathEntityReader reader ) : base( ownerDocument, reader )
		{}
		protected override void ReadPrefix(MathEntityReader reader)
		{
			// IF NO ATTRIBUTES DON'T BOTHER
			if (!reader.HasAttributes)
				return;
			// TRANSFORM FROM SPECIFIESD VALUES
			base.ReadPrefix(reader);
			// Returns to the element node so the loop starts at the first attribute.
			reader.MoveToElement();
			// RUN THROUGH ATTRIBUTE LIST
			while (reader.MoveToNextAttribute())
			{
				switch(reader.Name)
				{
					case "width":
						widthAttribute = new Length2(context, reader.Value);
						break;
					case "height":
						heightAttribute = new Length2(context, reader.Value);
						break;
					case "depth":
						depthAttribute = new Length2(context, reader.Value);
						break;
				}
			}    
		}
		protected override void ReadSuffix(MathEntityReader reader)
		{
			ReadText(reader, "mspace");
		}
		/// <summary>
		/// Gets the width attribute.
		/// </summary>
		/// <value>
		/// the width value
		/// </value>
		public Length2 Width
		{
			get
			{
				// Fallback order is attribute, then context.Style.Width, then a default Length2.
				// Whichever is found is cached.
				if (widthAttribute == null)
				{
					widthAttribute = context.Style.Width;
				}
				if (widthAttribute == null)
				{
					widthAttribute = new Length2(context);
				}
				return widthAttribute;
			}
			set
			{
				widthAttribute = value;
			}
		}
		/// <summary>
		/// Gets the height attribute.
		/// </summary>
		/// <value>
		/// the height value
		/// </value>
		public Length2 Height
		{
			get
			{
				// Same fallback order, using context.Style.Height.
				if (heightAttribute == null)
				{
					heightAttribute = context.Style.Height;
				}
				if (heightAttribute == null)
				{
					heightAttribute = new Length2(context);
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
		public Length2 Depth
		{
			get
			{
				// Same fallback order, using context.Style.Depth.
				if (depthAttribute == null)
				{
					depthAttribute = context.Style.Depth;
				}
				if (depthAttribute == null)
				{
					depthAttribute = new Length2(context);
				}
				return depthAttribute;
			}
			set
			{
				depthAttribute = value;
			}
		}
		protected override void BindFields()
		{
			base.BindFields();
			tokenKind = 5;
			// Each field starts as the style value, and the getters still fall back to a default
			// Length2 if it is null.
			widthAttribute = context.Style.Width;
			heightAttribute = context.Style.Height;
			depthAttribute = context.Style.Depth;
		}
	}
}
