/*
 * Parses an mspace token with width, height and depth lengths. InitializeFields seeds the three
 * fields from the owner's style, and attributes in the markup replace them. Each property falls
 * back to the style and then to an empty SpaceLengthAttribute, and it stores the result.
 */
namespace Dalronia.MathML
{
	using System.Xml;
	using Dalronia.Xml;
	
	internal class SpaceElement: TokenElement
	{
		public SpaceElement(MathRoot root):
			base(root)
		{
		}

		public SpaceElement(MathRoot root, Dalronia.Xml.MathReader reader):
			base(root, reader)
		{
		}

		protected override void ReadAttributes(Dalronia.Xml.MathReader reader)
		{
			// With no attributes, the style values seeded in InitializeFields stay in place.
			if (!reader.HasAttributes)
			{
				return;
			}

			base.ReadAttributes(reader);

			reader.MoveToElement();
			while (reader.MoveToNextAttribute())
			{
				switch (reader.Name)
				{
					case "width":
						widthLength = new SpaceLengthAttribute(owner, reader.Value);
						break;
					case "height":
						heightLength = new SpaceLengthAttribute(owner, reader.Value);
						break;
					case "depth":
						depthLength = new SpaceLengthAttribute(owner, reader.Value);
						break;
				}
			}
		}

		protected override void ReadChildren(Dalronia.Xml.MathReader reader)
		{
			// Content reading is delegated to ReadContent, with mspace as the tag that ends it.
			this.ReadContent(reader, "mspace");
		}

		protected SpaceLengthAttribute widthLength;
		protected SpaceLengthAttribute heightLength;
		protected SpaceLengthAttribute depthLength;
		
		public SpaceLengthAttribute Width
		{
			get
			{
				if (widthLength == null)
				{
					widthLength = owner.Style.Width;
				}

				if (widthLength == null)
				{
					widthLength = new SpaceLengthAttribute(owner);
				}

				return widthLength;
			}

			set
			{
				widthLength = value;
			}
		}

		public SpaceLengthAttribute Height
		{
			get
			{
				if (heightLength == null)
				{
					heightLength = owner.Style.Height;
				}

				if (heightLength == null)
				{
					heightLength = new SpaceLengthAttribute(owner);
				}

				return heightLength;
			}

			set
			{
				heightLength = value;
			}
		}

		public SpaceLengthAttribute Depth
		{
			get
			{
				if (depthLength == null)
				{
					depthLength = owner.Style.Depth;
				}

				if (depthLength == null)
				{
					depthLength = new SpaceLengthAttribute(owner);
				}

				return depthLength;
			}

			set
			{
				depthLength = value;
			}
		}

		protected override void InitializeFields()
		{ 
			base.InitializeFields();
			tokenKind = 5;
			// These are copied when the fields are set up, so they reflect the style at that
			// moment rather than at first read.
			widthLength = owner.Style.Width;
			heightLength = owner.Style.Height;
			depthLength = owner.Style.Depth;}
	}
}
