using System;
using Dalronia.Xml;
using Dalronia.MathML;

namespace Dalronia.MathML
{
	/// <summary>
	/// This class wrapps the &lt;munderover&gt; element from MathML.
	/// </summary>
	internal class UnderOverElement : MathElement
	{
		/// <summary>
		/// Null until the accentunder attribute is read, or until an operator underscript supplies
		/// its own Accent; null means no explicit choice was made.
		/// </summary>
		protected Dalronia.Xml.BooleanAttribute accentUnderAttribute;
		protected Dalronia.Xml.BooleanAttribute accentAttribute;
		protected MathElement baseElement;
		protected MathElement underscriptElement;
		protected MathElement overscriptElement;
		/// <summary>
		/// Constructs a default instance.
		/// </summary>
		/// <param name="ownerDocument">
		/// This MathMLElement is owned by it.
		/// </param>
		public UnderOverElement(MathMlParser ownerDocument) : base(ownerDocument)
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
		public  UnderOverElement(MathMlParser ownerDocument, Dalronia.Xml.MathEntityReader reader) : base(ownerDocument, reader)
		{}
		/// <summary>
		/// Reads accent and accentunder after the shared attributes. An element with no attributes
		/// returns at once, so base.ReadPrefix does not run for it either.
		/// </summary>
		protected override void ReadPrefix(Dalronia.Xml.MathEntityReader reader)
		{
			// IF NO ATTRIBUTES DON'T BOTHER
			if (!reader.HasAttributes)
				return;
			// TRANSFORM FROM SPECIFIESD VALUES
			base.ReadPrefix(reader);
			// Returns the reader to the element node so the loop below starts again at the first
			// attribute after base.ReadPrefix has moved through them.
			reader.MoveToElement();
			// RUN THROUGH ATTRIBUTE LIST
			while (reader.MoveToNextAttribute())
			{
				switch(reader.Name)
				{
					case "accentunder":
						accentUnderAttribute = new Dalronia.Xml.BooleanAttribute((Xml.XmlLoader)context, reader.Value);
						break;
					case "accent":
						accentAttribute = new Dalronia.Xml.BooleanAttribute((Xml.XmlLoader)context, reader.Value);
						break;
				}
			}    
		}
		protected override void ReadSuffix(Dalronia.Xml.MathEntityReader reader)
		{
			if (!reader.IsEmptyElement)
			{
				// SKIP THROUGH ELEMENTS
				int childCount = 0;
				Dalronia.Xml.IntegerAttribute levelBackup=null;
				Dalronia.Xml.BooleanAttribute baselineBackup=null;
				while (reader.Read() && !(reader.NodeType==System.Xml.XmlNodeType.EndElement && reader.LocalName.Equals("munderover")))
				{
					if (reader.NodeType!=System.Xml.XmlNodeType.Whitespace)
					{
						if (childCount<=2)
						{
							// THE FIRST CHILD IS THE BASE
							if (childCount==0) 
							{
								// An unresolved operator used as the base is switched to prefix
								// form and its dictionary defaults are applied again for that
								// form.
								baseElement = MathElement.CreateElement(reader, context);
								OperatorElement op = baseElement as OperatorElement;
								if (op != null && ! op.IsResolved) 
								{
									op.Form = new FormAttribute(context, "prefix");
									op.ApplyDictionaryDefaults ();
								}
							}
							else
							{
								// THE SECOND CHILD IS THE UNDERSCRIPT
								if (childCount==1) 
								{
									// BACKUP OF THE FORMATTING A BASE LINE
									levelBackup=Color;
									// Background stays false through both scripts and is restored
									// only after the overscript, while Color is restored after
									// each script.
									baselineBackup=Background;
									// SCRIPTS ARE NOT ON THE BASE LINE
									context.Style.Background = new Dalronia.Xml.BooleanAttribute((Xml.XmlLoader)context, "false");
									// Unless accentunder is explicitly true, children built here
									// see Color raised by one, e.g. 0 becomes 1.
									if (accentUnderAttribute == null || ! accentUnderAttribute.Value) 
									{
										// UNDERSCRIPT HAS DEEPER LEVEL
										context.Style.Color = new Dalronia.Xml.IntegerAttribute((Xml.XmlLoader)context, (Color.Value+1).ToString());
									}
									underscriptElement = MathElement.CreateElement(reader, context);
									OperatorElement script = null;
									// With no accentunder attribute, an operator underscript
									// decides the accent. This runs after the child is built, so
									// only the script's own Color is changed.
									if (accentUnderAttribute == null) 
									{
										script = underscriptElement as OperatorElement;
										if (script != null) 
										{
											accentUnderAttribute = script.Accent;
											if (accentUnderAttribute.Value) 
											{
												script.Color = new Dalronia.Xml.IntegerAttribute((Xml.XmlLoader)context, levelBackup.Value.ToString());
											}
										}
									}
									// FORMAT REFRESH
									context.Style.Color = levelBackup;
								}
									// THE THIRD CHILD IS THE OVERSCRIPT
								else
								{
									// BACKUP OF THE FORMATTING A BASE LINE
									levelBackup = Color;
									if (accentAttribute == null || !accentAttribute.Value)
									{
										// OVERSCRIPT HAS DEEPER LEVEL
										context.Style.Color = new Dalronia.Xml.IntegerAttribute((Xml.XmlLoader)context, (Color.Value + 1).ToString());
									}
									overscriptElement = MathElement.CreateElement(reader, context);
									OperatorElement script = null;
									if (accentAttribute == null)
									{
										script = overscriptElement as OperatorElement;
										if (script != null)
										{
											accentAttribute = script.Accent;
											if (accentAttribute.Value)
											{
												script.Color = new Dalronia.Xml.IntegerAttribute((Xml.XmlLoader)context, levelBackup.Value.ToString());
											}
										}
									}
									// FORMAT REFRESH
									context.Style.Background = baselineBackup;
									context.Style.Color = levelBackup;
								}
							}
							// Only non-whitespace nodes count, so children 0, 1 and 2 are base,
							// underscript and overscript.
							childCount++;
						}
						else
						{
							Context.Log.Warnings.Add(new Dalronia.Core.Warning("Too many kids in munderover: unnecessary ignored", "Dalronia.MathML", Dalronia.Xml.XmlErrorLocation.Create(Context)));
							// Built and discarded so the reader consumes the whole extra subtree
							// instead of reading its inner nodes as further children. One warning
							// is logged per extra child.
							MathElement.CreateElement(reader, context);
						}
					}
				}
			}
			// Also reached for an empty element tag, where all three stay null.
			if (baseElement == null || overscriptElement == null || underscriptElement == null)
			{
				Context.Log.Warnings.Add(new Dalronia.Core.Warning("Not enough kids in munderover", "Dalronia.MathML", MathElement.CreateSource(this)));
			}
		}
		/// <summary>
		/// Gets the accentunder attribute.
		/// </summary>
		/// <value>
		/// The accentunder atribute.
		/// </value>
		public Dalronia.Xml.BooleanAttribute AccentUnder
		{
			get
			{
				if (accentUnderAttribute == null)
				{
					accentUnderAttribute = new Dalronia.Xml.BooleanAttribute((Xml.XmlLoader)context, "false");
				}
				return accentUnderAttribute;
			}
			set
			{
				accentUnderAttribute = value;
			}
		}
		/// <summary>
		/// Gets the accent attribute.
		/// </summary>
		/// <value>
		/// The accent atribute.
		/// </value>
		public Dalronia.Xml.BooleanAttribute Accent
		{
			get
			{
				if (accentAttribute == null)
				{
					accentAttribute = new Dalronia.Xml.BooleanAttribute((Xml.XmlLoader)context, "false");
				}
				return accentAttribute;
			}
			set
			{
				accentAttribute = value;
			}
		}
		/// <summary>
		/// Gets the base expression.
		/// </summary>
		/// <value>
		/// the base expression
		/// </value>
		public MathElement Base => baseElement;

		/// <summary>
		/// Gets the underscript expression.
		/// </summary>
		/// <value>
		/// the underscript expression
		/// </value>
		public MathElement Underscript => underscriptElement;

		/// <summary>
		/// Gets the overscript expression.
		/// </summary>
		/// <value>
		/// the overscript expression
		/// </value>
		public MathElement Overscript => overscriptElement;

		protected override void BindFields()
		{
			base.BindFields();
			// Set after base.BindFields so this value replaces whatever the base class stored.
			elementType = 16;
		}
	}
}
