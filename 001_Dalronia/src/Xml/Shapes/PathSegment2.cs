/*
 * Holds one path operand, or null, with the command it opens or None.
 */
using Dalronia.Xml;
using Dalronia.XML;

namespace Dalronia.XML.Shapes {
internal class PathSegment2 {
		public readonly ILengthValue Value;
		public readonly PathCommand Command;
		public PathSegment2(ILengthValue value, PathCommand command)
		 {
			Value = value;
			Command = command;
		}
}
}
