/*
 * Matches nodes by local name and namespace, the type part of a selector: a null name stands for
 * any name, and matchMode picks whether the node must have no namespace, a given one, or any.
 * ToString rewrites this as prefix|name text.
 */
namespace Dalronia.Xml.Styles {
    using System;
    using System.Xml;

    public class NamespaceSelector : IStyleFilter {
        private readonly Tag name;
        private readonly Tag namespaceUri;
        private readonly SelectorKind matchMode;
        private readonly string prefix;

        internal NamespaceSelector(Tag name, Tag namespaceUri, SelectorKind matchMode, string prefix) {
            this.name = name;
            this.namespaceUri = namespaceUri;
            this.matchMode = matchMode;
            this.prefix = prefix;
        }

        public Tag Name {
            get { return name; }
        }

        public Tag NamespaceURI {
            get { return namespaceUri; }
        }

        public SelectorKind MatchMode {
            get { return matchMode; }
        }

        /// <summary>
        /// Reported as Element even when name is null, so Selector.Weight adds one to TypeCount for
        /// a universal part as well.
        /// </summary>
        public BorderStyle2 Kind {
            get { return BorderStyle2.Element; }
        }

        public bool Matches(IXmlNode node) {
            if (node == null)
                return false;

            // The name check runs before the namespace check; a null name skips it.
            if (!ReferenceEquals(name, null)
                && name != node.Name.LocalName)
                return false;

            switch (matchMode) {
                case SelectorKind.None:
                    // None accepts a node without a namespace or with one whose text is empty.
                    if (!ReferenceEquals(node.Name.Namespace, null) && !String.IsNullOrEmpty(node.Name.Namespace.ToString()))
                        return false;

                    break;
                case SelectorKind.Tag:
                    // Tag needs a namespace equal to namespaceUri; a node without one fails.
                    if (ReferenceEquals(node.Name.Namespace, null)
                        || node.Name.Namespace != namespaceUri)
                        return false;
                    break;
                // Any and unknown modes apply only the name check.
                case SelectorKind.Any:
                    break;
                default:
                    break;
            }

            return true;
        }

        public override string ToString() {
            switch (matchMode) {
                case SelectorKind.None:
                    // |E
                    // |*
                    if (name == null)
                        return "|*";
                    return String.Format("|{0}", name);

                case SelectorKind.Tag:
                    if (name == null) {
                        // Without a prefix the text uses d-ns in its place.
                        if (prefix == null)
                            return "d-ns|*";
                        return String.Format("{0}|*", prefix);
                    }

                    if (prefix == null)
                        return String.Format("d-ns|{0}", name);

                    return String.Format("{0}|{1}", prefix, name);

                case SelectorKind.Any:
                    // *|E
                    // *|*
                    if (name == null)
                        return "*|*";
                    return String.Format("*|{0}", name);

                default:
                    return "#ERR";
            }
        }
    }
}
