/*
 * Parses an mpadded element: the width, lspace, height and depth attributes become length
 * attributes tagged with their dimension name, and the children are gathered into a single content
 * item. Each length property falls back first to the owner's style and then to an empty length
 * carrying the dimension name, and it keeps whichever value it found.
 */
namespace Dalronia.MathML
{
	using System;
	using System.Collections;
	using System.Xml;
	using Dalronia.Xml;
	
	internal class PaddedElement: MathElement
	{
		public PaddedElement(MathRoot root):
			base(root)
		{
		}

		public PaddedElement(MathRoot root, Dalronia.Xml.MathReader reader):
			base(root, reader)
		{
		}

		protected override void ReadAttributes(Dalronia.Xml.MathReader reader)
		{
			// Without attributes the base reader is skipped and all four fields stay null until
			// the properties fill them in.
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
						widthAttribute = new LengthAttribute(owner, reader.Value, "width");
						break;
					case "lspace":
						lspaceAttribute = new LengthAttribute(owner, reader.Value, "lspace");
						break;
					case "height":
						heightAttribute = new LengthAttribute(owner, reader.Value, "height");
						break;
					case "depth":
						depthAttribute = new LengthAttribute(owner, reader.Value, "depth");
						break;
				}
			}
		}

		protected override void ReadChildren(Dalronia.Xml.MathReader reader)
		{
			if (!reader.IsEmptyElement)
			{
				// Every non-whitespace node up to the closing mpadded tag is passed to
				// CreateElement; null results are dropped.
				while (reader.Read() && (reader.NodeType != XmlNodeType.EndElement || !reader.LocalName.Equals("mpadded")))
				{
					if (reader.NodeType == XmlNodeType.Whitespace)
					{
						continue;
					}

					MathElement element = MathElement.CreateElement(reader, owner);
					if (element != null)
					{
						contents.Add(element);
					}
				}

				// Any count other than exactly one child is wrapped in a RowElement, so a
				// non-empty element ends with one item in Contents; zero children give one empty
				// row. A self-closing mpadded skips this block and leaves Contents empty.
				if (contents.Count != 1)
				{
					RowElement hrow = new RowElement(Context);
					hrow.Contents = contents;
					contents = new ArrayList();
					contents.Add(hrow);
				}
			}
		}

		protected LengthAttribute widthAttribute;
		protected LengthAttribute lspaceAttribute;
		protected LengthAttribute heightAttribute;
		protected LengthAttribute depthAttribute;
		protected ArrayList contents;
		
		public LengthAttribute Width
		{
			get
			{
				// The style value is stored in the field, so once Width has been read, later style
				// changes no longer reach this element; the same holds for the other three
				// lengths.
				if (widthAttribute == null)
				{
					widthAttribute = owner.Style.PaddedWidth;
				}

				if (widthAttribute == null)
				{
					widthAttribute = new LengthAttribute(owner);
					widthAttribute.DefaultDimension = "width";
				}

				return widthAttribute;
			}

			set
			{
				widthAttribute = value;
			}
		}

		public LengthAttribute LSpace
		{
			get
			{
				if (lspaceAttribute == null)
				{
					lspaceAttribute = owner.Style.PaddedLSpace;
				}

				if (lspaceAttribute == null)
				{
					lspaceAttribute = new LengthAttribute(owner);
					lspaceAttribute.DefaultDimension = "lspace";
				}

				return lspaceAttribute;
			}

			set
			{
				lspaceAttribute = value;
			}
		}

		public LengthAttribute Height
		{
			get
			{
				if (heightAttribute == null)
				{
					heightAttribute = owner.Style.PaddedHeight;
				}

				if (heightAttribute == null)
				{
					heightAttribute = new LengthAttribute(owner);
					heightAttribute.DefaultDimension = "height";
				}

				return heightAttribute;
			}

			set
			{
				heightAttribute = value;
			}
		}

		public LengthAttribute Depth
		{
			get
			{
				if (depthAttribute == null)
				{
					depthAttribute = owner.Style.PaddedDepth;
				}

				if (depthAttribute == null)
				{
					depthAttribute = new LengthAttribute(owner);
					depthAttribute.DefaultDimension = "depth";
				}

				return depthAttribute;
			}

			set
			{
				depthAttribute = value;
			}
		}

		public ArrayList Contents
		{
			get
			{
				return contents;
			}
		}

		protected override void InitializeFields()
		{ 
			base.InitializeFields();
			elementKind = 13;
			// ReadChildren adds to this list, so it has to be non-null beforehand; it starts
			// empty.
			this.contents = new ArrayList();
		}
	}
}
