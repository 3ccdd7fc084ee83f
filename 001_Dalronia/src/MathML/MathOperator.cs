/*
 * Parses an mo token: explicit attributes are read first, then the character data is gathered into
 * the operator text, and the operator dictionary fills in whatever attributes the markup left
 * unset. Reading children ends by calling ApplyDictionaryDefaults. That method looks up the
 * dictionary using the text plus a form suffix. When no form is given and the text has entries
 * under more than one form, the defaults stay unapplied, so a parent can pick a form and call the
 * method again. Each public property returns a built-in default when its field is still null, and
 * it stores that default in the field.
 */
namespace Dalronia.MathML
{
	using System;
	using System.Collections;
	using System.Xml;
	using Dalronia.Xml;
	
	internal class MathOperator: TokenElement
	{
		public MathOperator(MathRoot root):
			base(root)
		{
		}

		public MathOperator(MathRoot root, Dalronia.Xml.MathReader reader):
			base(root, reader)
		{
		}

		protected override void ReadAttributes(Dalronia.Xml.MathReader reader)
		{
			// With no attributes the method returns before the base reader runs, so every field
			// here stays null until the dictionary or a property getter fills it.
			if (!reader.HasAttributes)
			{
				return;
			}

			base.ReadAttributes(reader);

			// MoveToElement returns the reader to the element node so the attribute walk starts
			// from the first attribute, whatever position the base call left it on.
			reader.MoveToElement();
			while (reader.MoveToNextAttribute())
			{
				switch (reader.Name)
				{
					// Only these twelve names are handled; any other attribute name passes through
					// the switch without effect.
					case "form":
						formAttribute = new FormAttribute(owner, reader.Value);
						break;
					case "fence":
						fenceAttribute = new BooleanAttribute(owner, reader.Value);
						break;
					case "separator":
						separatorAttribute = new BooleanAttribute(owner, reader.Value);
						break;
					case "lspace":
						lspaceAttribute = new SpaceLengthAttribute(owner, reader.Value);
						break;
					case "rspace":
						rspaceAttribute = new SpaceLengthAttribute(owner, reader.Value);
						break;
					case "stretchy":
						stretchyAttribute = new BooleanAttribute(owner, reader.Value);
						break;
					case "symmetric":
						symmetricAttribute = new BooleanAttribute(owner, reader.Value);
						break;
					case "minsize":
						minSizeAttribute = new MinSizeAttribute(owner, reader.Value);
						break;
					case "maxsize":
						maxSizeAttribute = new InfinityPairAttribute(owner, reader.Value);
						break;
					case "largeop":
						largeOpAttribute = new BooleanAttribute(owner, reader.Value);
						break;
					case "movablelimits":
						movableLimitsAttribute = new BooleanAttribute(owner, reader.Value);
						break;
					case "accent":
						accentAttribute = new BooleanAttribute(owner, reader.Value);
						break;
				}
			}
		}

		protected override void ReadChildren(Dalronia.Xml.MathReader reader)
		{
			// The reader is put back on the element node because ReadAttributes may have left it
			// on an attribute, and IsEmptyElement is only meaningful on the element itself.
			reader.MoveToElement();

			if (!reader.IsEmptyElement)
			{
				// Reads up to the closing mo tag; no child elements are built, and only text,
				// CDATA and entity references add to the operator text.
				while (reader.Read() && (reader.NodeType != XmlNodeType.EndElement || !reader.LocalName.Equals("mo")))
				{
					if (reader.NodeType == XmlNodeType.Whitespace)
					{
						continue;
					}

					if (reader.NodeType == XmlNodeType.CDATA || 
						reader.NodeType == XmlNodeType.Text)
					{
						// Special characters are cut off one at a time: everything up to and
						// including the first special character is appended, and if the reader has
						// a glyph name for it, that name is stored under that character's index in
						// the accumulated text. For example, if '+' were in SpecialChars, 'a+b'
						// appends 'a+', records the glyph under index 1, and then appends 'b'.
						String text = TokenElement.NormalizeSpace(reader.Value);
						while (text.Length > 0)
						{
							int index = text.IndexOfAny(reader.SpecialChars);
							if (index == -1)
							{
								this.text += text;
								break;
							}

							this.text += text.Substring(0, index + 1);
							String stringToDraw = reader.GetGlyphName(text[index]);
							if (stringToDraw != null)
							{
								// The position map is created only when the first glyph is
								// recorded, so an operator without any glyph keeps it null.
								if (entityPositions == null)
								{
									entityPositions = new Hashtable();
								}
								
								entityPositions[this.text.Length - 1] = stringToDraw;
							}

							text = text.Remove(0, index + 1);
						}
					}
					
					if (reader.NodeType == XmlNodeType.EntityReference) 
					{
						String entity = reader.ResolveEntity();
						// An entity that resolves to an empty string adds a warning and
						// contributes no text.
						if (entity.Length == 0)
						{
							Context.Document.Warnings.Add(new Dalronia.Common.Warning("Unknown entity (" + reader.Name + ")", "Dalronia.MathML", MathElement.CreateSource(this)));
						}
						else
						{
							String text = TokenElement.NormalizeSpace(reader.ResolveEntity());
							// Only single-character expansions get a glyph entry, keyed by
							// this.text.Length before appending, which is the index the character
							// is about to occupy.
							if (text.Length == 1)
							{
								String stringToDraw = reader.GetGlyphName(reader.Name);
								if (stringToDraw != null)
								{
									if (entityPositions == null)
									{
										entityPositions = new Hashtable();
									}
									
									entityPositions[this.text.Length] = stringToDraw;
								}
							}
							
							this.text += text;
						}
					}
				}
			}

			// operatorText is the dictionary key; it is copied only after all text is gathered so
			// the lookup sees the whole operator.
			operatorText = this.text;

			ApplyDictionaryDefaults();
		}

		/// <summary>
		/// Once dictionaryApplied is true, further calls return at once. Because each property
		/// getter stores its default in the field, reading Fence, Accent or another property before
		/// this runs makes that default count as set, so the dictionary cannot replace it; reading
		/// Form creates a FormAttribute, which sends this method down the explicit-form branch.
		/// </summary>
		public void ApplyDictionaryDefaults()
		{
			if (dictionaryApplied)
			{
				return;
			}

			String dicValue = null;
			// When a form is given, the exact form is tried first, then infix, postfix and prefix
			// in that order, so an entry under any form is used when the exact one is missing.
			if (formAttribute != null)
			{
				dictionaryApplied = true;
				dicValue = operatorText;
				switch (formAttribute.Value)
				{
					case OperatorForm.INFIX:
						dicValue += " form=infix";
						break;
					case OperatorForm.POSTFIX:
						dicValue += " form=postfix";
						break;
					case OperatorForm.PREFIX:
						dicValue += " form=prefix";
						break;
				}
				dicValue = Context.Dictionary[dicValue] as String;
				if (dicValue == null)
				{
					dicValue = Context.Dictionary[operatorText + " form=infix"] as String;
				}
				if (dicValue == null)
				{
					dicValue = Context.Dictionary[operatorText + " form=postfix"] as String;
				}
				if (dicValue == null)
				{
					dicValue = Context.Dictionary[operatorText + " form=prefix"] as String;
				}
			}
			else
			{
				// When no form is given, the text is looked up under each form and an entry is
				// used only if exactly one form has one. For example, entries under prefix and
				// infix give count 2 and a null dicValue, and postfix is never looked up; a lone
				// infix entry gives count 1 and is applied.
				int count = 0;
				String s = Context.Dictionary[Text + " form=prefix"] as String;
				if (s != null)
				{
					++count;
					dicValue = s;
				}

				s = Context.Dictionary[Text + " form=infix"] as String;
				if (s != null)
				{
					dicValue = count == 0 ? s : null;
					++count;
				}

				if (count < 2)
				{
					s = Context.Dictionary[Text + " form=postfix"] as String;
					if (s != null)
					{
						dicValue = count == 0 ? s : null;
						++count;
					}
				}
				
				// Zero or one match counts as applied; two or more leave it false, which lets a
				// parent such as UnderOverElement set a form and call again.
				dictionaryApplied = (count <= 1);
			}

			if (dicValue != null)
			{
				int i;
				// The entry is read as name=value pairs, each ended by a semicolon; any text after
				// the last semicolon is not read. For example, 'fence=true;lspace=0em;' yields the
				// pairs fence/true and lspace/0em.
				while ((i = dicValue.IndexOf(";")) != -1)
				{
					String t1 = null;
					String t2 = null;
					String pair = dicValue.Substring(0, i);
					dicValue = dicValue.Remove(0, i + 1);
					int j = pair.IndexOf("=");
					if (j != -1)
					{
						t1 = pair.Substring(0, j);
						t2 = pair.Remove(0, j + 1);
					}

					// A pair without '=', or with an empty name or value, is skipped.
					if (t1 != null && t1 != "" && t2 != null && t2 != "")
					{
					// Each case keeps a value already set by markup, by an earlier pair or by an
					// earlier property read; continue moves straight on to the next pair. Names
					// not listed here, form among them, change nothing.
					switch (t1)
					{
						case "fence":
							if (fenceAttribute != null)
							{
								continue;
							}
							fenceAttribute = new BooleanAttribute(owner, t2);
							break;
						case "separator":
							if (separatorAttribute != null)
							{
								continue;
							}
							separatorAttribute = new BooleanAttribute(owner, t2);
							break;

						case "lspace":
							if (lspaceAttribute != null)
							{
								continue;
							}
							lspaceAttribute = new SpaceLengthAttribute(owner, t2);
							break;

						case "rspace":
							if (rspaceAttribute != null)
							{
								continue;
							}
							rspaceAttribute = new SpaceLengthAttribute(owner, t2);
							break;

						case "stretchy":
							if (stretchyAttribute != null)
							{
								continue;
							}
							stretchyAttribute = new BooleanAttribute(owner, t2);
							break;

						case "symmetric":
							if (symmetricAttribute != null)
							{
								continue;
							}
							symmetricAttribute = new BooleanAttribute(owner, t2);
							break;

						case "minsize":
							if (minSizeAttribute != null)
							{
								continue;
							}
							minSizeAttribute = new MinSizeAttribute(owner, t2);
							break;

						case "maxsize":
							if (maxSizeAttribute != null)
							{
								continue;
							}
							maxSizeAttribute = new InfinityPairAttribute(owner, t2);
							break;

						case "largeop":
							if (largeOpAttribute != null)
							{
								continue;
							}
							largeOpAttribute = new BooleanAttribute(owner, t2);
							break;

						case "movablelimits":
							if (movableLimitsAttribute != null)
							{
								continue;
							}
							movableLimitsAttribute = new BooleanAttribute(owner, t2);
							break;

						case "accent":
							if (accentAttribute != null)
							{
								continue;
							}
							accentAttribute = new BooleanAttribute(owner, t2);
							break;
					}
					}
				}
			}
		}

		/// <summary>
		/// The dictionary key, kept separate from text; only ReadChildren and the Text setter
		/// assign it.
		/// </summary>
		private String operatorText;
		/// <summary>
		/// A null field means neither the markup nor the dictionary supplied a value; the
		/// properties below substitute defaults on first read.
		/// </summary>
		protected FormAttribute formAttribute = null;
		protected BooleanAttribute fenceAttribute = null;
		protected BooleanAttribute separatorAttribute = null;
		protected SpaceLengthAttribute lspaceAttribute = null;
		protected SpaceLengthAttribute rspaceAttribute = null;
		protected BooleanAttribute stretchyAttribute = null;
		protected BooleanAttribute symmetricAttribute = null;
		protected InfinityPairAttribute maxSizeAttribute = null;
		protected MinSizeAttribute minSizeAttribute = null;
		protected BooleanAttribute largeOpAttribute = null;
		protected BooleanAttribute movableLimitsAttribute = null;
		protected BooleanAttribute accentAttribute = null;
		/// <summary>
		/// Stays false while the form choice is ambiguous, and is exposed through
		/// IsDictionaryApplied for parents.
		/// </summary>
		private bool dictionaryApplied;
		
		/// <summary>
		/// When no form was given, the getter creates a FormAttribute and keeps it, so any later
		/// ApplyDictionaryDefaults call treats the form as set.
		/// </summary>
		public FormAttribute Form
		{
			get
			{
				if (formAttribute == null)
				{
					formAttribute = new FormAttribute(owner);
				}

				return formAttribute;
			}

			set
			{
				formAttribute = value;
			}
		}

		/// <summary>
		/// From here on, each getter builds its default from a fixed string such as "false",
		/// "thickmathspace", "infinity" or "1", only when the field is still null, and keeps it.
		/// </summary>
		public Dalronia.Xml.BooleanAttribute Fence {
			get
			{
				if (fenceAttribute == null)
				{
					fenceAttribute = new BooleanAttribute(owner, "false");
				}

				return fenceAttribute;
			}
			set { fenceAttribute = value; }
		}

		public Dalronia.Xml.BooleanAttribute Separator {
			get
			{
				if (separatorAttribute == null)
				{
					separatorAttribute = new BooleanAttribute(owner, "false");
				}

				return separatorAttribute;
			}
			set { separatorAttribute = value; }
		}

		public SpaceLengthAttribute LSpace {
			get
			{
				if (lspaceAttribute == null)
				{
					lspaceAttribute = new SpaceLengthAttribute(owner, "thickmathspace");
				}

				return lspaceAttribute;
			}
			set { lspaceAttribute = value; }
		}

		public SpaceLengthAttribute RSpace {
			get
			{
				if (rspaceAttribute == null)
				{
					rspaceAttribute = new SpaceLengthAttribute(owner, "thickmathspace");
				}

				return rspaceAttribute;
			}
			set { rspaceAttribute = value; }
		}

		public Dalronia.Xml.BooleanAttribute Stretchy2 {
			get
			{
				if (stretchyAttribute == null)
				{
					stretchyAttribute = new BooleanAttribute(owner, "false");
				}

				return stretchyAttribute;
			}
			set { stretchyAttribute = value; }
		}

		public Dalronia.Xml.BooleanAttribute Symmetric {
			get
			{
				if (symmetricAttribute == null)
				{
					symmetricAttribute = new BooleanAttribute(owner, "true");
				}

				return symmetricAttribute;
			}
			set { symmetricAttribute = value; }
		}

		public InfinityPairAttribute MaxSize {
			get
			{
				if (maxSizeAttribute == null)
				{
					maxSizeAttribute = new InfinityPairAttribute(owner, "infinity");
				}

				return maxSizeAttribute;
			}
			set { maxSizeAttribute = value; }
		}

		public MinSizeAttribute MinSize {
			get
			{
				if (minSizeAttribute == null)
				{
					minSizeAttribute = new MinSizeAttribute(owner, "1");
				}

				return minSizeAttribute;
			}
			set { minSizeAttribute = value; }
		}

		public Dalronia.Xml.BooleanAttribute LargeOp {
			get
			{
				if (largeOpAttribute == null)
				{
					largeOpAttribute = new BooleanAttribute(owner, "false");
				}

				return largeOpAttribute;
			}
			set { largeOpAttribute = value; }
		}

		public Dalronia.Xml.BooleanAttribute MovableLimits {
			get
			{
				if (movableLimitsAttribute == null)
				{
					movableLimitsAttribute = new BooleanAttribute(owner, "false");
				}

				return movableLimitsAttribute;
			}
			set { movableLimitsAttribute = value; }
		}
		

		public Dalronia.Xml.BooleanAttribute Accent {
			get
			{
				if (accentAttribute == null)
				{
					accentAttribute = new BooleanAttribute(owner, "false");
				}

				return accentAttribute;
			}
			set { accentAttribute = value; }
		}
		
		/// <summary>
		/// The assignment comes after the base call so this value replaces any value the base sets.
		/// </summary>
		protected override void InitializeFields()
		{ 
			base.InitializeFields();
			tokenKind = 3;
		}

		/// <summary>
		/// The setter also replaces the dictionary key but leaves dictionaryApplied unchanged, so
		/// new text does not reload defaults once they have been applied.
		/// </summary>
		public String Text
		{
			get
			{
				return text;
			}

			set
			{
				text = value;
				operatorText = value;
			}
		}

		public bool IsDictionaryApplied {
			get { return this.dictionaryApplied; }
		}
	}
}
