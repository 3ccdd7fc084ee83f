/*
 * Parses an menclose element: an optional notation attribute, and children collected into
 * contents, which after reading is a single RowElement. Notation falls back to the owner style,
 * then to a default attribute.
 */
namespace Dalronia.MathML
{
	using System;
	using System.Xml;
	using System.Collections;
	using Dalronia;
	using Dalronia.Xml;

	internal class MencloseElement : MathElement
	{
		protected NotationAttribute notation;
		protected ArrayList contents;

		public MencloseElement(MathRoot doc) : base(doc)
		{
		}

		public MencloseElement(MathRoot doc, MathReader reader) : base(doc, reader)
		{
		}

		protected override void ReadChildren(MathReader reader)
		{
			if (!reader.IsEmptyElement) 
			{
				while (reader.Read() && (reader.NodeType != XmlNodeType.EndElement || !reader.LocalName.Equals("menclose")))
				{
					if (reader.NodeType == XmlNodeType.Whitespace)
						continue;
					MathElement el = MathElement.CreateElement(reader, this.owner);
					if (el != null)
						this.contents.Add(el);
				}
				// Anything but exactly one RowElement child is wrapped, so two children, or a lone
				// mi, become one new row. An empty element keeps empty contents.
				if (this.contents.Count != 1 || !(this.contents[0] is RowElement))
				{
					RowElement row = new RowElement(this.Context);
					row.Contents = this.contents;
					this.contents = new ArrayList();
					this.contents.Add(row);
				}
			}
		}

		protected override void ReadAttributes(MathReader reader)
		{
			if (!reader.HasAttributes)
				return;
			base.ReadAttributes(reader);
			reader.MoveToElement();
			while (reader.MoveToNextAttribute())
			{
				string s = reader.Name;
				switch (s)
				{
					case "notation":
						notation = new NotationAttribute(owner, reader.Value);
						break;
				}
			}
		}

		public NotationAttribute Notation
		{
			get
			{
				// Cached in the field once found, so later style changes do not reach this
				// element.
				if (this.notation == null)
				{
					this.notation = this.owner.Style.Notation;
				}
				if (notation == null) 
				{
					this.notation = new NotationAttribute(this.owner);
				}
				return this.notation;
			}
			set
			{
				this.notation = value;
			}
		}

		public ArrayList Contents
		{
			get
			{
				return this.contents;
			}
		}

		protected override void InitializeFields()
		{
			base.InitializeFields();
			this.type = 26;
			this.contents = new ArrayList();
		}
	}
}
