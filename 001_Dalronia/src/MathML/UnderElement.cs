/*
 * Parses a MathML munder element into a base and an underscript, using fields from
 * UnderOverElement. The base is read first; an unresolved operator base is switched to prefix
 * form. The underscript is read with Background false and with Color raised by one unless
 * accentunder is true. If accentunder was not given, an operator underscript supplies it through
 * its Accent value. When that value is true, the operator's color is set back to the parent's
 * Color.
 */
namespace Dalronia.MathML
{
	using System;
	using System.IO;

	using Dalronia.Xml;
	using Dalronia.Core;
	using Dalronia.MathML;

	/// <summary>
	/// Summary description for MUNDEROVER.
	/// </summary>
	internal class UnderElement : UnderOverElement
	{
		public UnderElement(MathMlParser parser) : base(parser)
		{
		}

		public UnderElement(MathMlParser parser, Dalronia.Xml.MathEntityReader reader) : base(parser, reader)
		{
		}

		protected override void ReadPrefix(Dalronia.Xml.MathEntityReader reader)
		{
			base.ReadPrefix(reader);
		}

		protected override void ReadSuffix(Dalronia.Xml.MathEntityReader reader)
		{
			if (!reader.IsEmptyElement)
			{
				int i = 0;

				while (reader.Read() && (reader.NodeType != System.Xml.XmlNodeType.EndElement || !reader.LocalName.Equals("munder")))
				{
					if (reader.NodeType != System.Xml.XmlNodeType.Whitespace)
					{
						if (i <= 1)
						{
							switch (i)
							{
								case 0:
									baseElement = MathElement.CreateElement(reader, context);
									OperatorElement token0 = baseElement as OperatorElement;
									if (token0 != null && token0.IsResolved == false)
									{
										token0.Form = new FormAttribute(this.context, "prefix");
										token0.ApplyDictionaryDefaults();
									}
									break;
								default:
									Dalronia.Xml.IntegerAttribute savedColor = Color;
									Dalronia.Xml.BooleanAttribute savedBackground = Background;
									this.context.Style.Background = new Dalronia.Xml.BooleanAttribute(this.context, "false");
									// The color step is skipped only when accentunder was given
									// and is true; an accent learned from the operator below comes
									// too late to stop it.
									if (this.accentUnderAttribute == null || this.accentUnderAttribute.Value == false)
										this.context.Style.Color = new Dalronia.Xml.IntegerAttribute(this.context, (Color.Value+1).ToString());
									underscriptElement = MathElement.CreateElement(reader, context);
									OperatorElement token1 = null;
									// Only an operator underscript can supply the accent, and only
									// when no accentunder attribute was read.
									if (accentUnderAttribute == null && (token1 = underscriptElement as OperatorElement) != null)
									{
										accentUnderAttribute = token1.Accent;
										if (accentUnderAttribute.Value == true)
											token1.Color = new Dalronia.Xml.IntegerAttribute(this.context, savedColor.Value.ToString());
									}
									this.context.Style.Background = savedBackground;
									this.context.Style.Color = savedColor;
									break;
							}
							i++;
						}
						else
						{
							// Extra children are parsed to move the reader past them, then
							// dropped.
							Context.Log.Warnings.Add(new Dalronia.Core.Warning("Too many kids in munder: unnecessary ignored", "Dalronia.MathML", XmlErrorLocation.Create(Context)));
							MathElement.CreateElement(reader, context);
						}
					}
				}
			}

			// Missing children are only warned about, so baseElement or underscriptElement may
			// stay null.
			if (baseElement == null || underscriptElement == null)
			{
				Context.Log.Warnings.Add(new Dalronia.Core.Warning("Not enough kids in munder", "Dalronia.MathML", MathElement.CreateSource(this)));
			}
		}

		protected override void BindFields()
		{
			base.BindFields();
			elementType = 15;
		}
	}
}
