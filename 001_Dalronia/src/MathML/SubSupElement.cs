/*
 * Parses the MathML msubsup, msub and msup script elements into a base child and one or two script
 * children, plus optional subscript and superscript shift lengths. SubSupElement reads the shift
 * attributes in ReadPrefix and the children in ReadSuffix. SubElement and SupElement reuse its
 * fields and attribute parsing but replace ReadSuffix to take two children, filling only SubChild
 * or only SupChild. While a script child is parsed, the shared context style is changed:
 * Background is set to false and Color is raised by one. The saved values are put back afterwards,
 * so later siblings see the parent's style.
 */
namespace Dalronia.MathML
{
	using System;
	using System.IO;

	using Dalronia.Xml;
	using Dalronia.Core;
	using Dalronia.MathML;

	/// <summary>
	/// Summary description for MSUBSUP.
	/// </summary>
	internal class SubSupElement : MathElement
	{
		/// <summary>
		/// Null unless ReadPrefix saw the matching attribute; the public getter later falls back to
		/// the context style and caches that value here.
		/// </summary>
		protected Dalronia.Xml.LengthAttribute SubscriptShiftAttr;
		protected Dalronia.Xml.LengthAttribute SuperscriptShiftAttr;
		/// <summary>
		/// Filled in reading order by ReadSuffix; any of these stays null when the element has too
		/// few children, and SubChild or SupChild is never set by SupElement or SubElement
		/// respectively.
		/// </summary>
		protected MathElement BaseChild;
		protected MathElement SubChild;
		protected MathElement SupChild;

		public SubSupElement(MathMlParser parser) : base(parser)
		{
		}

		public SubSupElement(MathMlParser parser, Dalronia.Xml.MathEntityReader reader) : base(parser, reader)
		{
		}

		/// <summary>
		/// Only subscriptshift and superscriptshift are read here; other attribute names fall
		/// through the switch untouched, and if an attribute repeats, the last occurrence wins.
		/// </summary>
		protected override void ReadPrefix(Dalronia.Xml.MathEntityReader reader)
		{
			base.ReadPrefix(reader);
			// Returns the reader to the element node so the attribute loop starts from the first
			// attribute, whatever position base.ReadPrefix left it in.
			reader.MoveToElement();
			while (reader.MoveToNextAttribute())
			{
				switch (reader.Name)
				{
					case "subscriptshift":
						SubscriptShiftAttr = new Dalronia.Xml.LengthAttribute(context, reader.Value);
						break;
					case "superscriptshift":
						SuperscriptShiftAttr = new Dalronia.Xml.LengthAttribute(context, reader.Value);
						break;
				}
			}
		}

		protected override void ReadSuffix(Dalronia.Xml.MathEntityReader reader)
		{
			// A self-closing element has no children, so all three stay null and the not-enough
			// warning at the end fires.
			if (!reader.IsEmptyElement)
			{
				int i = 0;
				Dalronia.Xml.IntegerAttribute savedColor = null;
				Dalronia.Xml.BooleanAttribute savedBackground = null;

				// Reads until the closing msubsup tag or the end of input; other end tags inside
				// are passed over.
				while (reader.Read() && (reader.NodeType != System.Xml.XmlNodeType.EndElement || !reader.LocalName.Equals("msubsup")))
				{
					if (reader.NodeType != System.Xml.XmlNodeType.Whitespace)
					{
						// i counts non-whitespace children; positions 0, 1 and 2 become base,
						// subscript and superscript, and anything later is only logged.
						if (i <= 2)
						{
							switch (i)
							{
								case 0:
									BaseChild = MathElement.CreateElement(reader, context);

									// An operator base that is not yet resolved is given prefix
									// form, and its dictionary defaults are applied again for that
									// form.
									OperatorElement token = BaseChild as OperatorElement;
									if (token != null && token.IsResolved == false)
									{
										token.Form = new FormAttribute(this.context, "prefix");
										token.ApplyDictionaryDefaults();
									}
									break;
								case 1:
									// The style change made here stays in force through the
									// superscript too, so both scripts are read with the same
									// Color, for example a parent Color of 2 gives both scripts 3.
									// It is undone only after the third child.
									savedColor = Color;
									savedBackground = Background;
									this.context.Style.Background = new Dalronia.Xml.BooleanAttribute(this.context, "false");
									this.context.Style.Color = new Dalronia.Xml.IntegerAttribute(this.context, (Color.Value+1).ToString());
									SubChild = MathElement.CreateElement(reader, context);
									break;
								default:
									SupChild = MathElement.CreateElement(reader, context);
									// Restores the parent's Background and Color once both scripts
									// are read.
									this.context.Style.Background = savedBackground;
									this.context.Style.Color = savedColor;
									break;
							}
							i++;
						}
						else
						{
							// Extra children are still parsed so the reader moves past them, but
							// the result is thrown away.
							Context.Log.Warnings.Add(new Dalronia.Core.Warning("Too many kids in msubsup: unnecessary ignored", "Dalronia.MathML", XmlErrorLocation.Create(Context)));
							MathElement.CreateElement(reader, context);
						}
					}
				}
				// With exactly two children the loop ends while the style set for the subscript is
				// still active, so it is restored here instead.
				if (i == 2)
				{
					this.context.Style.Background = savedBackground;
					this.context.Style.Color = savedColor;
				}
			}

			// Missing children are only reported, not thrown, so Base, Subscript2 or Superscript2
			// can return null afterwards.
			if (BaseChild == null || SubChild == null || SupChild == null)
			{
				Context.Log.Warnings.Add(new Dalronia.Core.Warning("Not enough kids in msubsup", "Dalronia.MathML", MathElement.CreateSource(this)));
			}
		}

		public Dalronia.Xml.LengthAttribute SubscriptShift
		{
			get
			{
				// The first read with no attribute value copies the style's value into the field,
				// so later style changes do not reach this element; the result can still be null
				// if the style has none.
				if (this.SubscriptShiftAttr == null)
					SubscriptShiftAttr = this.context.Style.SubscriptShift;
				return SubscriptShiftAttr;
			}
			set
			{
				this.SubscriptShiftAttr = value;
			}
		}

		public Dalronia.Xml.LengthAttribute SuperscriptShift
		{
			get
			{
				if (this.SuperscriptShiftAttr == null)
					SuperscriptShiftAttr = this.context.Style.SuperscriptShift;
				return SuperscriptShiftAttr;
			}
			set
			{
				this.SuperscriptShiftAttr = value;
			}
		}

		public MathElement Base
		{
			get
			{
				return BaseChild;
			}
		}

		public MathElement Subscript2
		{
			get
			{
				return SubChild;
			}
		}

		public MathElement Superscript2
		{
			get
			{
				return SupChild;
			}
		}

		protected override void BindFields()
		{
			base.BindFields();
			// Sets the numeric type code that identifies msubsup elements.
			elementType = 7;
		}
	}

	/// <summary>
	/// Summary description for MSUB.
	/// </summary>
	internal class SubElement : SubSupElement
	{
		public SubElement(MathMlParser parser) : base(parser)
		{
		}

		public SubElement(MathMlParser parser, Dalronia.Xml.MathEntityReader reader) : base(parser, reader)
		{
		}

		/// <summary>
		/// Only defers to SubSupElement, so msub also accepts both shift attributes.
		/// </summary>
		protected override void ReadPrefix(Dalronia.Xml.MathEntityReader reader)
		{
			base.ReadPrefix(reader);
		}

		/// <summary>
		/// Takes base then subscript and closes on the msub end tag; SupChild is always left null
		/// here.
		/// </summary>
		protected override void ReadSuffix(Dalronia.Xml.MathEntityReader reader)
		{
			if (!reader.IsEmptyElement)
			{
				int i = 0;

				while (reader.Read() && (reader.NodeType != System.Xml.XmlNodeType.EndElement || !reader.LocalName.Equals("msub")))
				{
					if (reader.NodeType != System.Xml.XmlNodeType.Whitespace)
					{
						if (i <= 1)
						{
							switch (i)
							{
								case 0:
									BaseChild = MathElement.CreateElement(reader, context);

									OperatorElement token = BaseChild as OperatorElement;
									if (token != null && token.IsResolved == false)
									{
										token.Form = new FormAttribute(this.context, "prefix");
										token.ApplyDictionaryDefaults();
									}
									break;
								default:
									// Unlike msubsup, the style is saved and restored around this
									// single child within the same step, so no restore is needed
									// after the loop.
									Dalronia.Xml.IntegerAttribute savedColor = Color;
									Dalronia.Xml.BooleanAttribute savedBackground = Background;
									this.context.Style.Background = new Dalronia.Xml.BooleanAttribute(this.context, "false");
									this.context.Style.Color = new Dalronia.Xml.IntegerAttribute(this.context, (Color.Value+1).ToString());
									SubChild = MathElement.CreateElement(reader, context);
									this.context.Style.Background = savedBackground;
									this.context.Style.Color = savedColor;
									break;
							}
							i++;
						}
						else
						{
							Context.Log.Warnings.Add(new Dalronia.Core.Warning("Too many kids in msub: unnecessary ignored", "Dalronia.MathML", XmlErrorLocation.Create(Context)));
							MathElement.CreateElement(reader, context);
						}
					}
				}
			}

			// Both children are required; a missing one is logged and the element is kept.
			if (BaseChild == null || SubChild == null)
			{
				Context.Log.Warnings.Add(new Dalronia.Core.Warning("Not enough kids in msub", "Dalronia.MathML", MathElement.CreateSource(this)));
			}
		}

		protected override void BindFields()
		{
			base.BindFields();
			// Sets the numeric type code that identifies msub elements.
			elementType = 8;
		}
	}

	/// <summary>
	/// Summary description for MSUP.
	/// </summary>
	internal class SupElement : SubSupElement
	{
		public SupElement(MathMlParser parser) : base(parser)
		{
		}

		public SupElement(MathMlParser parser, Dalronia.Xml.MathEntityReader reader) : base(parser, reader)
		{
		}

		protected override void ReadPrefix(Dalronia.Xml.MathEntityReader reader)
		{
			base.ReadPrefix(reader);
		}

		/// <summary>
		/// Mirrors SubElement.ReadSuffix, but the second child goes to SupChild and the loop closes
		/// on the msup end tag.
		/// </summary>
		protected override void ReadSuffix(Dalronia.Xml.MathEntityReader reader)
		{
			if (!reader.IsEmptyElement)
			{
				int i = 0;

				while (reader.Read() && (reader.NodeType != System.Xml.XmlNodeType.EndElement || !reader.LocalName.Equals("msup")))
				{
					if (reader.NodeType != System.Xml.XmlNodeType.Whitespace)
					{
						if (i <= 1)
						{
							switch (i)
							{
								case 0:
									BaseChild = MathElement.CreateElement(reader, context);

									OperatorElement token = BaseChild as OperatorElement;
									if (token != null && token.IsResolved == false)
									{
										token.Form = new FormAttribute(this.context, "prefix");
										token.ApplyDictionaryDefaults();
									}
									break;
								default:
									Dalronia.Xml.IntegerAttribute savedColor = Color;
									Dalronia.Xml.BooleanAttribute savedBackground = Background;
									this.context.Style.Background = new Dalronia.Xml.BooleanAttribute(this.context, "false");
									// Example: with a parent Color of 1, the superscript is parsed
									// with Color 2 and Background false, and then both are reset.
									this.context.Style.Color = new Dalronia.Xml.IntegerAttribute(this.context, (Color.Value+1).ToString());
									SupChild = MathElement.CreateElement(reader, context);
									this.context.Style.Background = savedBackground;
									this.context.Style.Color = savedColor;
									break;
							}
							i++;
						}
						else
						{
							Context.Log.Warnings.Add(new Dalronia.Core.Warning("Too many kids in msup: unnecessary ignored", "Dalronia.MathML", XmlErrorLocation.Create(Context)));
							MathElement.CreateElement(reader, context);
						}
					}
				}
			}

			// SubChild is always null for msup, so only the base and superscript are checked.
			if (BaseChild == null || SupChild == null)
			{
				Context.Log.Warnings.Add(new Dalronia.Core.Warning("Not enough kids in msup", "Dalronia.MathML", MathElement.CreateSource(this)));
			}
		}

		protected override void BindFields()
		{
			base.BindFields();
			// Sets the numeric type code that identifies msup elements.
			elementType = 9;
		}
	}
}
