/*
 * Replaces its own content at layout time with the current value of a named document variable.
 * Visit passes the layout state's renderer to Evaluate. Evaluate looks up the name given by the
 * var attribute in the renderer's output parameters and installs a single text node. The return
 * value and HasValue tell whether a real value was shown.
 */
using FoTextAttribute = Dalronia.Xml.IStringAttribute;
using ElementType = Dalronia.Xml.PropertyName;
using System.Xml;
using System.Collections;

namespace Dalronia.Xml.FO.Formatting.Elements {
	internal class VariableElement : TableColumn {
		public bool HasValue = false;
		public VariableElement(ElementType name, IXmlElement parent, ElementContext context, System.Xml.IXmlLineInfo lineInfo) : base(name, parent, context, lineInfo) {
		}
		public override bool Visit(Flow.Iterators.LayoutState state) {
			return Evaluate(state.State);
		}
		public bool Evaluate(Dalronia.Xml.FO.Core.PageMasters.FoDocumentRenderer renderer) {
			FoTextAttribute attribute = this[XslFoSchema.VarAttribute] as FoTextAttribute;
			// A missing var attribute and an undeclared variable each add a warning and return
			// false. On those paths contents and HasValue are left as they were.
			if (attribute != null) {
				Dalronia.Drawing.Document.Faces.PageParameter variable = renderer.renderer.Output[attribute.Value];
				if (variable != null) {
					// Any earlier contents are discarded, so repeated evaluation always leaves
					// exactly one text child. It holds the value's string form, or "?" when the
					// variable is not triggered or has a null value.
					contents = new ArrayList();
					if (variable.IsTriggered && variable.Value != null) {
						contents.Add(renderer.Factory.CreateTextNode(this, variable.Value.ToString(), null));
					} else {
						contents.Add(renderer.Factory.CreateTextNode(this, "?", null));
					}
					// Style state is reset after contents are replaced. The "?" case returns false
					// even though text was added.
					ResetStyleState();
					return HasValue = (variable.IsTriggered && variable.Value != null);
				} else {
					renderer.Progress.Warnings.Add(new Dalronia.Core.Warning("Variable is not declared", "FO", ErrorLocation.Create(this)));
					return false;
				}
			} else {
				renderer.Progress.Warnings.Add(new Dalronia.Core.Warning("Variable name is not specified", "FO", ErrorLocation.Create(this)));
				return false;
			}
		}
	}
}
