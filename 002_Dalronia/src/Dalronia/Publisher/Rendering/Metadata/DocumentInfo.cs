/*
 * Holds a document's title, author, subject and keywords as plain strings, plus a dictionary of
 * extra string entries. Each property simply stores and returns its field, and every value stays
 * null until assigned.
 */
using System.Collections.Generic;

namespace Dalronia.Publisher.Rendering.Metadata {
    /// <summary>
    /// Информатор сведений о документе.
    /// </summary>
    internal class DocumentInfo {
        private string title;
        private string author;
        private string subject;
        private string keywords;
        private Dictionary<string, string> custom;

        /// <summary>
        /// Заголовок документа.
        /// </summary>
        public string Title {
            get { return title; }
            set { title = value; }
        }

        public string Author {
            get { return author; }
            set { author = value; }
        }

        public string Subject {
            get { return subject; }
            set { subject = value; }
        }

        public string Keywords {
            get { return keywords; }
            set { keywords = value; }
        }

        /// <summary>
        /// The setter stores the dictionary reference it is given, so later changes the caller
        /// makes to that dictionary also show here.
        /// </summary>
        public Dictionary<string, string> Custom {
            get { return custom; }
            set { custom = value; }
        }
    }
}
