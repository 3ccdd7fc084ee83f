using System;
using Dalronia.Xml;

namespace Dalronia.MathML
{
	/// <summary>
	/// This class wrapps the &lt;mover&gt; element.
	/// </summary>
	internal class OverElement : UnderOverElement
	{
		/// <summary>
		/// Constructs a default instance.
		/// </summary>
		/// <param name="ownerDocument">
		/// This MathMLElement is owned by it.
		/// </param>
		public OverElement( MathMlParser ownerDocument ) : base( ownerDocument )
		{
		}
		/// <summary>
		/// Constructs an instance with inherited properties.
		/// </summary>
		/// <param name="ownerDocument">
		/// This MathMLElement is owned by it.
		/// </param>
		/// <param name="reader">
		/// The inherited properties.
		/// </param>
		public OverElement( MathMlParser ownerDocument, MathEntityReader reader ) : base( ownerDocument, reader )
		{
		}
		/// <summary>
		/// Calls UnderOverElement.ReadPrefix, so mover also reads the accent and accentunder
		/// attributes.
		/// </summary>
		protected override void ReadPrefix(MathEntityReader reader)
		{
			// TRANSFORM FROM SPECIFIESD VALUES
			base.ReadPrefix(reader);
		}
		/// <summary>
		/// Replaces the munderover reading with two children, base then overscript, and the loop
		/// ends at the mover end tag.
		/// </summary>
		protected override void ReadSuffix(MathEntityReader reader)
		{
			if (!reader.IsEmptyElement)
			{
				// SKIP THROUGH ELEMENTS
				int kidCnt = 0;
				while (reader.Read() && !(reader.NodeType==System.Xml.XmlNodeType.EndElement && reader.LocalName.Equals("mover")))
					if (reader.NodeType!=System.Xml.XmlNodeType.Whitespace)
					{
						if (kidCnt<=1) 
						{
							// THE FIRST CHILD IS THE BASE
							if (kidCnt==0) 
							{
								baseElement = MathElement.CreateElement(reader, context);
								// As for munderover, an unresolved operator base is switched to
								// prefix form.
								OperatorElement op = baseElement as OperatorElement;
								if (op != null && ! op.IsResolved) 
								{
									op.Form = new FormAttribute(context, "prefix");
									op.ApplyDictionaryDefaults ();
								}
							}
							else
							{
								// THE SECOND CHILD IS THE OVERSCRIPT
								// BACKUP OF THE FORMATTING
								Dalronia.Xml.IntegerAttribute level=Color;
								Dalronia.Xml.BooleanAttribute accent=Background;
								// Unless accent is explicitly true, the overscript is built with
								// Color raised by one. Color and Background are put back to the
								// saved values afterwards.
								if (accentAttribute == null || ! accentAttribute.Value) 
								{
									// OVERSCRIPT HAS DEEPER LEVEL
									context.Style.Color = new Dalronia.Xml.IntegerAttribute((Xml.XmlLoader)context, (Color.Value + 1).ToString());
								}
								overscriptElement = MathElement.CreateElement(reader, context);
								OperatorElement sub = null;
								if (accentAttribute == null) 
								{
									sub = overscriptElement as OperatorElement;
									if (sub != null) 
									{
										accentAttribute = sub.Accent;
										if (accentAttribute.Value) 
										{
											sub.Color = new Dalronia.Xml.IntegerAttribute((Xml.XmlLoader)context, level.Value.ToString());
										}
									}
								}
								// FORMAT REFRESH
								context.Style.Background = accent;
								context.Style.Color = level;
							}
							kidCnt++;
						}
						else
						{
							Context.Log.Warnings.Add(new Dalronia.Core.Warning("Too many kids in mover: unnecessary ignored", "Dalronia.MathML", Dalronia.Xml.XmlErrorLocation.Create(Context)));
							// Consumes the extra child's subtree so the loop stays aligned on
							// siblings.
							MathElement.CreateElement(reader, context);
						}
					}
			}
			// underscriptElement is not checked, since mover has no underscript.
			if (baseElement == null || overscriptElement == null)
			{
				Context.Log.Warnings.Add(new Dalronia.Core.Warning("Not enough kids in mover", "Dalronia.MathML", MathElement.CreateSource(this)));
			}
		}
		protected override void BindFields()
		{
			base.BindFields();
			// Overwrites the value from UnderOverElement.BindFields, so it must follow the base
			// call.
			elementType = 15;
		}
	}
}
