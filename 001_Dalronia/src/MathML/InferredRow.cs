using System;
using System.Xml;
using System.Collections;
using Dalronia.Xml;
using Dalronia.MathML;


namespace Dalronia.MathML
{
    //
    //  MROW
    //
    // a grouping mechanism, inferred or explicit, e.g. for a horizontal mathematical list; contains 0 or more renderers

    internal class InferredRow : MathElement
    {
        // private data members
        protected System.Collections.ArrayList children;                 // array of renderers for contents

        // constructors
        public InferredRow(MathMlParser parser) : base(parser)
        {
        }
        public InferredRow(MathMlParser parser, MathEntityReader reader) : base(parser,reader)
        {
        }

        // private functions
        /// <summary>
        /// Parses the element and its attributes			     
        /// </summary>
        /// <param name="reader">The reader positioned on the element.</param>
        protected override void ReadPrefix(MathEntityReader reader)
        {
            base.ReadPrefix( reader);
        }   // ParseAttributes

        /// <summary>
        /// Parses the contents of the element
        /// </summary>
        /// <param name="reader">The reader positioned on the element.</param>
        protected override void ReadSuffix(MathEntityReader reader)
        {   // parse element contents and put parsed contents into appropriate place in element object
            if (reader.IsEmptyElement)
            {
                return;
            }
		    while (reader.Read())
		    {
                // The loop stops at the first end tag named mrow. Fenced overrides this method, so
                // its own end tag is handled there.
                if (reader.NodeType == XmlNodeType.EndElement && reader.LocalName.Equals("mrow")) break;
                if (reader.NodeType != XmlNodeType.Whitespace)
			    {
                    MathElement element = MathElement.CreateElement(reader,context);
				    if (element != null) children.Add(element);
			    }
            }
            // Forms are patched only after every child has been read, because the first and last
            // positions depend on the whole list.
            PatchOperatorForms();
        }   // Parse

		public System.Collections.ArrayList Contents{
            get{
                return children;
			}
			set{
				children=value;
			}
		} // Contents

		/// <summary>
		/// Gives each operator with no resolved form a form from its position. If there are at
		/// least two non-empty children, the first is prefix and the last is postfix, and every
		/// other operator is infix. Example: "(", a, "+", b, ")" gives "(" prefix, "+" infix and
		/// ")" postfix. With one non-empty child, that operator becomes infix.
		/// </summary>
		private void PatchOperatorForms(){
			if(children.Count>0) {
			    ArrayList operators= new ArrayList();
			    int j=0;
				MathElement first=null;
				MathElement last=null;

                foreach (MathElement element in children){
				    OperatorElement op=element as OperatorElement;
					if(op!=null && !op.IsResolved){
					    operators.Add(op);
                    }
				    // Empty children are skipped when finding first and last, but empty operators
				    // are still collected and can still become infix.
				    bool isEmpty = element.IsEmpty();
					if(!isEmpty){
						if(j==0) first=element;
						j++;
						last=element;
					} // if
				} // foreach
				if(operators.Count>0){
					if(j>1){
						OperatorElement edge=first as OperatorElement;
						if(edge!=null && !edge.IsResolved){
							edge.Form=new FormAttribute(context,"prefix");
							edge.ApplyDictionaryDefaults();
						}
						edge=last as OperatorElement;
						if(edge!=null && !edge.IsResolved){
							edge.Form=new FormAttribute(context,"postfix");
							edge.ApplyDictionaryDefaults();
						}
					}
					foreach(OperatorElement item in operators){
						// IsResolved is tested again, so an edge operator that was resolved above
						// keeps its prefix or postfix form.
						if(!item.IsResolved){
							item.Form=new FormAttribute(context,"infix");
							item.ApplyDictionaryDefaults();
						}
					} // foreach
				} // if
			} // if
		} // PatchOperatorForms

        /// <summary>
        /// Initializes this instance.									     
        /// </summary>
        protected override void BindFields()
        {   // default values
            base.BindFields();
            elementType = 3;
            children = new System.Collections.ArrayList();
        }

    }   // class InferredRow

}
