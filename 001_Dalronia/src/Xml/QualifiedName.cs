/*
 * Identifies an XML name by a required local-name Tag, an optional namespace Tag and a prefix used
 * only for display. Equality, the hash and the Id combine only the local name and the namespace.
 * Two instances that differ just in prefix therefore compare equal and hash alike, which keeps
 * them consistent as hashtable keys.
 */
namespace Dalronia.XML {
    using System;

    /// <summary>
    /// Qualified XML name made of a local name, a namespace and a prefix.
    /// </summary>
    internal class QualifiedName {
        private Tag m_Name;
        private Tag m_Namespace;
        private string m_Prefix;

        public QualifiedName(Tag name, Tag namespaceUri, string prefix) {
            // The local name must be present. A null namespace is allowed and means no namespace,
            // and a null prefix is stored as an empty string.
            if (Object.ReferenceEquals(name, null)) {
                throw new ArgumentNullException("name");
            }

            m_Name = name;
            m_Namespace = namespaceUri;
            m_Prefix = prefix != null ? prefix : String.Empty;
        }

        public QualifiedName(Tag name, Tag namespaceUri) : this(name, namespaceUri, String.Empty) {}

        public String Prefix {
            get {
                return m_Prefix;
            }
        }
        public int HashValue {
            get {
                if (!Object.ReferenceEquals(m_Namespace, null)) {
					// The result is the sum of the two Tag hash values; without a namespace, only
					// the local name's value is used.
					return m_Namespace.HashValue + m_Name.HashValue;
				}

				return m_Name.HashValue;
            }
        }

        /// <summary>
        /// The local name id plus the namespace id, the key the tree parsers register handlers under.
        /// </summary>
        public int Id {
            get {
                if (!Object.ReferenceEquals(m_Namespace, null)) {
                    // For example, a local name with Id 5 in a namespace with Id 100 gives 105.
                    return m_Name.Id + m_Namespace.Id;
                }
                return m_Name.Id;
            }
        }

        public Tag NamespaceURI {
            get {
                return m_Namespace;
            }
        }

        public Tag LocalName {
            get {
                return m_Name;
            }
        }

        public override int GetHashCode() {
            return HashValue;
        }

        public override string ToString() {
            if (m_Prefix != null && m_Prefix.Length > 0) {
                return String.Format("{0}:{1}", m_Prefix, m_Name);
            }
            else {
                return m_Name.ToString();
            }
        }

        public override bool Equals(object obj) {
            QualifiedName other = obj as QualifiedName;

            if (other != null) {
                // Namespaces match when both are null, or when both are present and Equals each
                // other; the prefix is never compared.
                if (Object.ReferenceEquals(m_Namespace, null)) {
					if (!Object.ReferenceEquals(other.m_Namespace, null)) {
						return false;
					}
				} else {
					if (Object.ReferenceEquals(other.m_Namespace, null)) {
						return false;
					}
					if (!m_Namespace.Equals(other.m_Namespace)) {
						return false;
					}
				}
                return m_Name.Equals(other.m_Name);
            }

            return false;
            
        }
    }
}
