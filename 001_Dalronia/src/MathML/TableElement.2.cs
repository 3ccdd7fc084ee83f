/*
 * Parses a table element: rowalign and columnalign attributes, then children read until an mtr end
 * tag. A child whose Type is 22 is stored as is, and any other non-null child is first wrapped in
 * a new MathTableCell. Alignment getters fall back to the owner style, then to a default
 * attribute, and cache the result.
 */
namespace Dalronia.MathML
{
	using System;
	using System.Xml;
	using System.Collections;
	using Dalronia;
	using Dalronia.Xml;

	internal class TableElement : MathElement
	{
		protected RowAlignAttribute rowAlign;
		protected ColumnAlignAttribute columnAlign;
		protected ArrayList contents;

		public TableElement(MathRoot doc) : base(doc)
		{
		}

		public TableElement(MathRoot doc, MathReader reader) : base(doc, reader)
		{
		}

		protected override void ReadAttributes(MathReader reader)
		{
			// Without attributes the base attribute reading is skipped too.
			if (!reader.HasAttributes)
				return;
			base.ReadAttributes(reader);
			// Back to the element so the walk starts at the first attribute. Unknown names are
			// ignored, and a repeated name keeps its last value.
			reader.MoveToElement();
			while (reader.MoveToNextAttribute())
			{
				string s = reader.Name;
				switch (s)
				{
					case "rowalign":
						rowAlign = new RowAlignAttribute(owner, reader.Value);
						break;
					case "columnalign":
						columnAlign = new ColumnAlignAttribute(owner, reader.Value);
						break;
				}
			}
		}

		protected override void ReadChildren(MathReader reader)
		{
			if (!reader.IsEmptyElement) 
			{
				while (reader.Read() && (reader.NodeType != XmlNodeType.EndElement || !reader.LocalName.Equals("mtr")))
				{
					if (reader.NodeType == XmlNodeType.Whitespace)
					{
						continue;
					}
					MathElement el = MathElement.CreateElement(reader, owner);
					if (el != null && el.Type == 22)
					{
						this.contents.Add(el);
					}
					else if (el != null)
					{
						MathTableCell row = new MathTableCell(Context);
						row.Contents.Add(el);
						this.contents.Add(row);
					}
				}
			}
		}

		public RowAlignAttribute RowAlign
		{
			get
			{
				if (this.rowAlign == null)
				{
					this.rowAlign = this.owner.Style.RowAlign;
				}
				if (rowAlign == null) 
				{
					this.rowAlign = new RowAlignAttribute(this.owner);
				}
				return this.rowAlign;
			}
			set
			{
				this.rowAlign = value;
			}
		}

		public ColumnAlignAttribute ColumnAlign
		{
			get
			{
				if (this.columnAlign == null)
				{
					this.columnAlign = this.owner.Style.ColumnAlign;
				}
				if (columnAlign == null) 
				{
					this.columnAlign = new ColumnAlignAttribute(this.owner);
				}
				return this.columnAlign;
			}
			set
			{
				this.columnAlign = value;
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
			this.type = 21;
			// Preloaded from the owner style, so the getters' style fallback matters only when
			// that value is null.
			this.rowAlign = this.owner.Style.RowAlign;
			this.columnAlign = this.owner.Style.ColumnAlign;
			this.contents = new ArrayList();
		}
	}
}
