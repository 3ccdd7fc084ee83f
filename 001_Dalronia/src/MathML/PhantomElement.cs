/*
 * Parses an mphantom element: it collects the non-whitespace children and wraps them in a single
 * RowElement unless there is exactly one child.
 */
namespace Dalronia.MathML
{
	using System;
	using System.Collections;
	using System.Xml;
	using Dalronia.Xml;
	
	internal class PhantomElement: MathElement
	{
		public PhantomElement(MathRoot root):
			base(root)
		{
		}

		public PhantomElement(MathRoot root, Dalronia.Xml.MathReader reader):
			base(root, reader)
		{
		}

		protected override void ReadChildren(Dalronia.Xml.MathReader reader)
		{
			if (!reader.IsEmptyElement)
			{
				while (reader.Read() && (reader.NodeType != XmlNodeType.EndElement || !reader.LocalName.Equals("mphantom")))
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

				// Zero children give one empty row, while a self-closing element skips this block
				// and keeps Contents empty.
				if (contents.Count != 1)
				{
					RowElement hrow = new RowElement(Context);
					hrow.Contents = contents;
					contents = new ArrayList();
					contents.Add(hrow);
				}
			}
		}

		protected ArrayList contents;
		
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
			elementKind = 12;
			// The list starts empty here because ReadChildren adds to it directly.
			this.contents = new ArrayList();
		}
	}
}
