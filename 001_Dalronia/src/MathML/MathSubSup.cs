/*
 * Builds a sub-and-superscript node from an msubsup element. ReadAttributes picks up
 * subscriptshift and superscriptshift, and ReadChildren takes the first three non-whitespace
 * children as base, subscript and superscript. While the two scripts are read, the shared
 * owner.Style is set to non-stretchy with Alignment one higher, then restored, so every element
 * created under the scripts sees those values. The shift properties fall back to owner.Style on
 * first read and cache what they find.
 */
using System;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Xml;

using Dalronia.Xml;


namespace Dalronia.MathML {
internal class MathSubSup: MathElement {

			protected n28B3Attribute subscriptShiftAttr = null;		/* subscriptshift */
			protected n28B3Attribute superscriptShiftAttr = null;		/* superscriptshift */
			protected MathElement BaseNode;
			protected MathElement SubscriptNode;		/* subscript */
			protected MathElement SuperscriptNode;		/* superscript */


			public MathSubSup(MathRoot root)
				: base(root)
			{
			}

			public MathSubSup(MathRoot root, MathReader reader)
				: base(root, reader)
			{
			}


        /// <summary>
        /// The base class reads first. The loop then revisits every attribute from the element node
        /// and keeps only the two shift values, leaving other names to the base.
        /// </summary>
        protected override void ReadAttributes(MathReader reader) {
			base.ReadAttributes(reader);

			reader.MoveToElement();
			while (reader.MoveToNextAttribute()) {
				switch (reader.Name) {

				case "subscriptshift":
					subscriptShiftAttr = new n28B3Attribute (owner, reader.Value);
					break;
				case "superscriptshift":
					superscriptShiftAttr = new n28B3Attribute (owner, reader.Value);
					break;
				}
			}
		}



        protected override void ReadChildren(MathReader reader) {
			if (!reader.IsEmptyElement) {
				int i = 0;

				n2BF0Attribute savedStretchy = null;
				n2A8AAttribute savedAlignment = null;

				// Stops at the closing msubsup tag or at end of input. The counter i counts the
				// children seen so far and picks each child's role.
				while (reader.Read () && ((reader.NodeType != XmlNodeType.EndElement) || (!reader.LocalName.Equals ("msubsup")))) {
					if (reader.NodeType == XmlNodeType.Whitespace) {
						continue;
					}

					switch (i) {
					case 0:
						BaseNode = MathElement.CreateElement (reader, owner);
						MathOperator op = BaseNode as MathOperator;
						// An operator used as the base gets prefix form before its dictionary
						// defaults are applied, unless the defaults were already applied.
						if (op != null && !op.IsDictionaryApplied) {
							op.Form = new FormAttribute (owner, "prefix");
							op.ApplyDictionaryDefaults ();
						}
						break;
					case 1:
						// Saves this element's Alignment and Stretchy, then overrides the owner's
						// style so both scripts are built with stretchy false and alignment raised
						// by one, e.g. 0 becomes 1.
						savedAlignment = Alignment;
						savedStretchy = Stretchy;
						owner.Style.Stretchy = new n2BF0Attribute (owner, "false");
						owner.Style.Alignment = new n2A8AAttribute (owner, (Alignment.Value+1).ToString ());
						SubscriptNode = MathElement.CreateElement (reader, owner);
						break;
					case 2:
						SuperscriptNode = MathElement.CreateElement (reader, owner);
						owner.Style.Stretchy = savedStretchy;
						owner.Style.Alignment = savedAlignment;
						break;
					default:
						// A fourth or later child is still parsed so that the reader moves past
						// it, but the result is dropped after a warning.
						Context.n0067.Warnings.Add (new n0001.Warning ("Too many kids in msubsup: unnecessary ignored", "Dalronia.MathML", ErrorLocation.Create (Context)));
						MathElement.CreateElement (reader, owner);
						break;
					}

					++i;
				}

				// With only two children the superscript branch never ran, so the style is
				// restored here. With one child nothing was overridden.
				if (i == 2) {
					owner.Style.Stretchy = savedStretchy;
					owner.Style.Alignment = savedAlignment;
				}
			}

			if ((BaseNode == null) || (SubscriptNode == null) || (SuperscriptNode == null)) {
				Context.n0067.Warnings.Add (new n0001.Warning ("Not enough kids in msubsup", "Dalronia.MathML", CreateSource (this)));
				return;
			}
		}



			/* subscriptshift */
			public n28B3Attribute SubscriptShift {
				get {
					if (subscriptShiftAttr == null) {
						subscriptShiftAttr = owner.Style.SubscriptShift;
					}
					return subscriptShiftAttr;
				}
				set {
					subscriptShiftAttr = value;
				}
			}

			/* superscriptshift */
			public n28B3Attribute SuperscriptShift {
				get {
					if (superscriptShiftAttr == null) {
						superscriptShiftAttr = owner.Style.SuperscriptShift;
					}
					return superscriptShiftAttr;
				}
				set {
					superscriptShiftAttr = value;
				}
			}

			public MathElement BaseElement {
				get {
					return BaseNode;
				}
			}

			public MathElement Subscript {
				get {
					return SubscriptNode;
				}
			}

			public MathElement Superscript {
				get {
					return SuperscriptNode;
				}
			}


        protected override void InitializeFields() {
			base.InitializeFields();
			n2BE9 = 7;
		}
	}
}
