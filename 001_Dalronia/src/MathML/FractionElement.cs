/*
 * Parses an mfrac element into a numerator and a denominator and keeps its fraction attributes.
 * Its own attributes are read after the base ones. Children are read while the shared owner style
 * is temporarily changed, and the style is restored afterwards. Each attribute getter uses the
 * element's own value, then the owner style, then a fixed default, and caches what it finds in the
 * field.
 */
namespace Dalronia.MathML
{
	using System;
	using System.Xml;
	using Dalronia;
	using Dalronia.Xml;

	internal class FractionElement : MathElement
	{
		protected LineThicknessAttribute lineThickness;
		protected AlignAttribute numAlign;
		protected AlignAttribute denomAlign;
		protected BooleanAttribute bevelled;
		protected MathElement numerator;
		protected MathElement denominator;

		public FractionElement(MathRoot doc) : base(doc)
		{
		}

		public FractionElement(MathRoot doc, MathReader reader) : base(doc, reader)
		{
		}

		protected override void ReadAttributes(MathReader reader)
		{
			if (!reader.HasAttributes)
				return;
			base.ReadAttributes(reader);
			// Returns to the element so MoveToNextAttribute starts from the first attribute,
			// wherever the base reading left the reader.
			reader.MoveToElement();
			while (reader.MoveToNextAttribute())
			{
				string s = reader.Name;
				// Unrecognized names are skipped; if a name repeats, the last value wins.
				switch (s)
				{
					case "linethickness":
						lineThickness = new LineThicknessAttribute(this.owner, reader.Value);
						break;
					case "numalign":
						numAlign = new AlignAttribute(this.owner, reader.Value);
						break;
					case "denomalign":
						denomAlign = new AlignAttribute(this.owner, reader.Value);
						break;
					case "bevelled":
						bevelled = new BooleanAttribute(owner, reader.Value);
						break;
				}
			}
		}

		protected override void ReadChildren(MathReader reader)
		{
			// Saved here and put back at the end, so the style change below affects only this
			// fraction's children.
			IntegerAttribute savedAlignment = Alignment;
			BooleanAttribute savedStretchy = Stretchy;
			// Only one setting changes. A stretchy fraction turns stretchy off for its children;
			// otherwise the children's alignment is one more than this element's, e.g. 2 becomes
			// 3.
			if (Stretchy.Value)
			{
				this.owner.Style.Stretchy = new BooleanAttribute(owner, "false");
			}
			else
			{
				this.owner.Style.Alignment = new IntegerAttribute(owner, (Alignment.Value + 1).ToString() );
			}
			if (!reader.IsEmptyElement) 
			{
				int cnt = 0;
				while (reader.Read() && (reader.NodeType != XmlNodeType.EndElement || !reader.LocalName.Equals("mfrac")))
				{
					if (reader.NodeType == XmlNodeType.Whitespace)
					{
						continue;
					}
					// cnt counts only children that produced an element, so null results do not
					// take the numerator or denominator slot.
					if (cnt <= 1)
					{
						MathElement el = MathElement.CreateElement(reader, this.owner);
						if (el != null)
						{
							if (cnt == 0) 
							{
								this.numerator = el;
							}
							else
							{
								this.denominator = el;
							}
							cnt++;
						}
					}
					else
					{
						// Third and later children still go through CreateElement with the result
						// discarded, and each one adds a warning.
						this.Context.Document.Warnings.Add(new Warning("Too many kids in mfrac: unnecessary ignored", "Dalronia.MathML", ErrorLocation.Create(Context)));
						MathElement.CreateElement(reader, this.owner);
					}
				}
			}
			// Missing parts only warn, so Numerator or Denominator may then return null.
			if (numerator == null || denominator == null) 
			{
				this.Context.Document.Warnings.Add(new Warning("Not enough kids in mfrac", "Dalronia.MathML",  MathElement.CreateSource(this)));
			}
			this.owner.Style.Stretchy = savedStretchy;
			this.owner.Style.Alignment = savedAlignment;
		}

		public LineThicknessAttribute LineThickness
		{
			get
			{
				// With no attribute value, take the owner style's value; if that is also null, use
				// a thickness of "1". The result is cached in the field.
				if (this.lineThickness == null)
				{
					this.lineThickness = this.owner.Style.LineThickness;
				}
				if (this.lineThickness == null)
				{
					this.lineThickness = new LineThicknessAttribute(this.owner, "1");
				}
				return this.lineThickness;
			}
			set
			{
				this.lineThickness = value;
			}
		}

		public AlignAttribute NumAlign
		{
			get
			{
				if (this.numAlign == null)
				{
					this.numAlign = this.owner.Style.NumAlign;
				}
				if (this.numAlign == null)
				{
					this.numAlign = new AlignAttribute(this.owner);
				}
				return this.numAlign;
			}
			set
			{
				this.numAlign = value;
			}
		}

		public AlignAttribute DenomAlign
		{
			get
			{
				if (this.denomAlign == null)
				{
					this.denomAlign = this.owner.Style.DenomAlign;
				}
				if (this.denomAlign == null)
				{
					this.denomAlign = new AlignAttribute(this.owner);
				}
				return this.denomAlign;
			}
			set
			{
				this.denomAlign = value;
			}
		}

		public BooleanAttribute Bevelled
		{
			get
			{
				if (this.bevelled == null)
				{
					this.bevelled = this.owner.Style.Bevelled;
				}
				if (bevelled == null) 
				{
					this.bevelled = new BooleanAttribute(this.owner, "false");
				}
				return this.bevelled;
			}
			set
			{
				this.bevelled = value;
			}
		}

		public MathElement Numerator
		{
			get
			{
				return this.numerator;
			}
		}

		public MathElement Denominator
		{
			get
			{
				return this.denominator;
			}
		}

		protected override void InitializeFields()
		{
			base.InitializeFields();
			this.type = 4;
			this.lineThickness = this.owner.Style.LineThickness;
			this.numAlign = this.owner.Style.NumAlign;
			this.denomAlign = this.owner.Style.DenomAlign;
			this.bevelled = owner.Style.Bevelled;
		}
	}
}
