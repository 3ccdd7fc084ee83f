/*
 * Parses a munderover element into base, under and over children, in that order. If the base is an
 * operator whose form was left ambiguous, it is forced to prefix and its dictionary defaults are
 * applied again. While the under and over children are read, the owner's Stretchy is false and its
 * Alignment is raised by one for any child that is not an accent; the saved values are restored
 * afterwards. A missing accent or accentunder attribute is taken from an operator child's Accent.
 */
namespace Dalronia.MathML
{
	using System;
	using System.Xml;
	using Dalronia.Xml;
	
	internal class UnderOverElement: MathElement
	{
		public UnderOverElement(MathRoot root):
			base(root)
		{
		}

		public UnderOverElement(MathRoot root, Dalronia.Xml.MathReader reader):
			base(root, reader)
		{
		}

		protected override void ReadAttributes(Dalronia.Xml.MathReader reader)
		{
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
					case "accentunder":
						accentUnderAttribute = new BooleanAttribute(owner, reader.Value);
						break;
					case "accent":
						accentAttribute = new BooleanAttribute(owner, reader.Value);
						break;
				}
			}
		}

		protected override void ReadChildren(Dalronia.Xml.MathReader reader)
		{
			if (!reader.IsEmptyElement)
			{
				int i = 0;
				IntegerAttribute newMode = null;
				BooleanAttribute newDisplaystyle = null;
				while (reader.Read() && (reader.NodeType != XmlNodeType.EndElement || !reader.LocalName.Equals("munderover")))
				{
					if (reader.NodeType == XmlNodeType.Whitespace)
					{
						continue;
					}

					// A fourth or later child is passed to CreateElement, its result is dropped,
					// and a warning is added.
					if (i > 2)
					{
						Context.Document.Warnings.Add(new Dalronia.Common.Warning("Too many kids in munderover: unnecessary ignored", "Dalronia.MathML", ErrorLocation.Create(Context)));
						MathElement.CreateElement(reader, owner);
						continue;
					}

					switch (i)
					{
						case 0:
							baseElement = MathElement.CreateElement(reader, owner);
							MathOperator baseOperator = baseElement as MathOperator;
							// IsDictionaryApplied is false only when no form was given and the
							// text had entries under several forms, so setting prefix and calling
							// ApplyDictionaryDefaults again settles it.
							if (baseOperator != null && !baseOperator.IsDictionaryApplied)
							{
								baseOperator.Form = new FormAttribute(owner, "prefix");
								baseOperator.ApplyDictionaryDefaults();
							}
							break;
						case 1:
							// Alignment and Stretchy are saved here; Stretchy stays false through
							// the over child and is put back in case 2.
							newMode = Alignment;
							newDisplaystyle = Stretchy;
							owner.Style.Stretchy = new BooleanAttribute(owner, "false");
							// Alignment goes up by one unless accentunder is explicitly true; for
							// example, an Alignment of 1 becomes 2 for a non-accent under child.
							if (accentUnderAttribute == null || !accentUnderAttribute.Value)
							{
								owner.Style.Alignment = new IntegerAttribute(owner, (Alignment.Value + 1).ToString());
							}
							underElement = MathElement.CreateElement(reader, owner);

							MathOperator underOperator = null;
							// This applies only when accentunder was not given and the under child
							// is an operator: that operator's Accent becomes this element's
							// accentunder, and a true accent gives the operator its own Alignment
							// one above this element's.
							if (accentUnderAttribute == null && (underOperator = underElement as MathOperator) != null)
							{
								accentUnderAttribute = underOperator.Accent;
								if (accentUnderAttribute.Value)
								{
									underOperator.Alignment = new IntegerAttribute(owner, (Alignment.Value + 1).ToString());
								}
							}

							owner.Style.Alignment = newMode;
							break;

						case 2:
							newMode = Alignment;
							if (accentAttribute == null || !accentAttribute.Value)
							{
								owner.Style.Alignment = new IntegerAttribute(owner, (Alignment.Value + 1).ToString());
							}
							overElement = MathElement.CreateElement(reader, owner);

							MathOperator overOperator = null;
							// The over child follows the same rule, with the operator's Accent
							// supplying the accent attribute.
							if (accentAttribute == null && (overOperator = overElement as MathOperator) != null)
							{
								accentAttribute = overOperator.Accent;
								if (accentAttribute.Value)
								{
									overOperator.Alignment = new IntegerAttribute(owner, (Alignment.Value + 1).ToString());
								}
							}

							owner.Style.Stretchy = newDisplaystyle;
							owner.Style.Alignment = newMode;
							break;
					}

					++i;
				}
			}

			// Missing children only add a warning; the matching property stays null.
			if (baseElement == null || overElement == null || underElement == null)
			{
				Context.Document.Warnings.Add(new Dalronia.Common.Warning("Not enough kids in munderover", "Dalronia.MathML", MathElement.CreateSource(this)));
			}
		}

		protected BooleanAttribute accentUnderAttribute = null;
		protected BooleanAttribute accentAttribute = null;
		protected MathElement baseElement;
		protected MathElement underElement;
		protected MathElement overElement;

		public BooleanAttribute AccentUnder
		{
			get
			{
				if (accentUnderAttribute == null)
				{
					accentUnderAttribute = new BooleanAttribute(owner, "false");
				}

				return accentUnderAttribute;
			}
			set
			{
				accentUnderAttribute = value;
			}
		}

		public BooleanAttribute Accent
		{
			get
			{
				if (accentAttribute == null)
				{
					accentAttribute = new BooleanAttribute(owner, "false");
				}

				return accentAttribute;
			}
			set
			{
				accentAttribute = value;
			}
		}

		public MathElement Base
		{
			get
			{
				return baseElement;
			}
		}

		public MathElement Under
		{
			get
			{
				return underElement;
			}
		}

		public MathElement Over
		{
			get
			{
				return overElement;
			}
		}

		protected override void InitializeFields()
		{ 
			base.InitializeFields();
			elementKind = 16;
		}
	}
}
