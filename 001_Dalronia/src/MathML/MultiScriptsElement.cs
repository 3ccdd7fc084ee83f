/*
 * Parses mmultiscripts. The first child that creates an element is the base. Children after it go
 * into prescripts until a PreScriptsElement appears, and children after that go into postscripts.
 * The marker itself is not stored, and each non-empty list is padded to an even count.
 */
namespace Dalronia.MathML
{
	using System;
	using System.Xml;
	using System.Collections;
	using Dalronia;
	using Dalronia.Xml;

	internal class MultiScriptsElement : MathElement
	{
		protected MathElement baseElement;
		protected ArrayList postscripts;
		protected ArrayList prescripts;

		public MultiScriptsElement(MathRoot doc) : base(doc)
		{
		}

		public MultiScriptsElement(MathRoot doc, MathReader reader) : base(doc, reader)
		{
		}

		protected override void ReadAttributes(MathReader reader)
		{
			base.ReadAttributes(reader);
		}

		protected override void ReadChildren(MathReader reader)
		{
			if (!reader.IsEmptyElement) 
			{
				IntegerAttribute savedAlignment = null;
				BooleanAttribute savedStretchy = null;
				bool gotPrescripts = false;
				while (reader.Read() && (reader.NodeType != XmlNodeType.EndElement || !reader.LocalName.Equals("mmultiscripts")))
				{
					if (reader.NodeType == XmlNodeType.Whitespace)
					{
						continue;
					}
					MathElement el = MathElement.CreateElement(reader, owner);
					// A null result here leaves baseElement null, so the next child is tried as
					// the base.
					if (baseElement == null)
					{
						baseElement = el;
						if (baseElement != null)
						{
							// The style change starts only once the base exists. The base is read
							// with the unchanged style, and the scripts with stretchy off and
							// alignment one higher.
							savedAlignment = Alignment;
							savedStretchy = Stretchy;
							owner.Style.Stretchy = new BooleanAttribute(owner, "false");
							owner.Style.Alignment = new IntegerAttribute(owner, (Alignment.Value + 1).ToString() );
						}
					}
					else
					{
						if (gotPrescripts == false)
						{
							if (el is PreScriptsElement)
							{
								gotPrescripts = true;
							}
							else
							{
								this.prescripts.Add(el);
							}
						}
						else
						{
							this.postscripts.Add(el);
						}
					}
				}
				owner.Style.Stretchy = savedStretchy;
				owner.Style.Alignment = savedAlignment;
				// An odd count such as 3 gets a None appended, making 4; empty lists stay empty.
				if (prescripts.Count > 0 && prescripts.Count % 2 == 1) 
				{
					prescripts.Add(new None(owner));
				}
				if (postscripts.Count > 0 && postscripts.Count % 2 == 1) 
				{
					postscripts.Add(new None(owner));
				}
			}
			// Also warns for an empty element.
			if (baseElement == null)
			{
				Context.Document.Warnings.Add(new Warning("Empty mmultiscripts", "Dalronia.MathML", ErrorLocation.Create(Context)));
			}
		}

		public MathElement Base
		{
			get
			{
				return this.baseElement;
			}
		}

		public ArrayList Postscripts
		{
			get
			{
				return this.postscripts;
			}
		}

		public ArrayList Prescripts
		{
			get
			{
				return this.prescripts;
			}
		}

		protected override void InitializeFields()
		{
			base.InitializeFields();
			this.type = 17;
			this.postscripts = new ArrayList();
			this.prescripts = new ArrayList();
		}
	}
}
