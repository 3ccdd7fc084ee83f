/*
 * Parses an mroot element into a base and an index: the first child becomes the base, the second
 * the index, and any further child is discarded with a warning.
 */
namespace Dalronia.MathML
{
	using System;
	using System.Xml;
	using Dalronia.Xml;
	
	internal class RootElement: MathElement
	{
		public RootElement(MathRoot root):
			base(root)
		{
		}

		public RootElement(MathRoot root, Dalronia.Xml.MathReader reader):
			base(root, reader)
		{
		}

		protected override void ReadAttributes(Dalronia.Xml.MathReader reader)
		{
			base.ReadAttributes(reader);
		}

		protected override void ReadChildren(Dalronia.Xml.MathReader reader)
		{
			if (!reader.IsEmptyElement)
			{
				int i = 0;
				while (reader.Read() && (reader.NodeType != XmlNodeType.EndElement || !reader.LocalName.Equals("mroot")))
				{
					if (reader.NodeType == XmlNodeType.Whitespace)
					{
						continue;
					}

					if (i > 1)
					{
						Context.Document.Warnings.Add(new Dalronia.Common.Warning("Too many kids in mroot: unnecessary ignored", "Dalronia.MathML", ErrorLocation.Create(Context)));
						// The extra child is still passed to CreateElement, but its result is
						// thrown away.
						MathElement.CreateElement(reader, owner);
						continue;
					}

					switch (i)
					{
						case 0:
							baseElement = MathElement.CreateElement(reader, owner);
							break;
						case 1:
							// While the index is read, the owner's style has Stretchy set to false
							// and Alignment raised by two; for example, an Alignment of 0 gives
							// the index 2. Both saved values are put back after CreateElement so
							// later siblings see the original style.
							IntegerAttribute newMode = Alignment;
							BooleanAttribute newDisplaystyle = Stretchy;
							owner.Style.Stretchy = new BooleanAttribute(owner, "false");
							owner.Style.Alignment = new IntegerAttribute(owner, (Alignment.Value + 2).ToString());
							indexElement = MathElement.CreateElement(reader, owner);
							owner.Style.Stretchy = newDisplaystyle;
							owner.Style.Alignment = newMode;
							break;
					}

					++i;
				}
			}

			// Fewer than two children leave Base or Index null and add a warning; parsing
			// continues.
			if (baseElement == null || indexElement == null)
			{
				Context.Document.Warnings.Add(new Dalronia.Common.Warning("Not enough kids in mroot", "Dalronia.MathML", MathElement.CreateSource(this)));
			}
		}

		protected MathElement baseElement;
		protected MathElement indexElement;

		public MathElement Base
		{
			get
			{
				return baseElement;
			}
		}

		public MathElement Index
		{
			get
			{
				return indexElement;
			}
		}

		protected override void InitializeFields()
		{ 
			base.InitializeFields();
			elementKind = 5;
		}
	}
}
