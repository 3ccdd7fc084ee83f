using System.Collections.Generic;

namespace Dalronia.Xml.Styles
{
	/// <summary>
	/// An element that takes the pseudo-element rules (:before, :after ...) the style resolver
	/// matched for it; Reset recomputes what the element derives from its styles first.
	/// </summary>
	public interface IStyleContainer
	{
		void Reset();

		void ApplyStyles(List<NodeDescriptor> descriptors);
	}
}
