/*
 * Consumes one aml:annotation element from a WordMlReader stream, with any nested annotations, for
 * WordML to FO conversion. Each constructor calls Initialize and then one read routine, chosen by
 * its parameters, which reads the w:name and w:type attributes and then walks the element's
 * children. Nested annotations are handed to a new AnnotationReader, which consumes them up to and
 * including their own end tag. Insertion content goes to RunReader along with the caller's writers
 * and formatting state.
 */
namespace Dalronia.WordML
{
    using System.Xml;

    internal class AnnotationReader
    {
        public AnnotationReader(WordMlReader reader)
        {
            Initialize();
            ReadAnnotation(reader);
        }

        /// <summary>
        /// The bool only selects this overload: the annotation's type is stored in AnnotationType
        /// and no bookmark is tracked.
        /// </summary>
        public AnnotationReader(WordMlReader reader, bool ignore)
        {
            Initialize();
            ReadAnnotationType(reader);
        }


        public AnnotationReader(WordMlReader reader, FoWriter parentRelations, FoWriter cellRelations)
        {
            Initialize();
            ReadAnnotation(reader, parentRelations, cellRelations);
        }


        /// <summary>
        /// hs and ft are passed by ref so that changes made by RunReader calls during insertion
        /// processing reach the caller.
        /// </summary>
        public AnnotationReader(WordMlReader reader, FoWriter parentRelations, FoWriter cellRelations, ParagraphProperties style,
                          RunProperties settings, ref int hs, ref int ft)
        {
            Initialize();
            ReadAnnotation(reader, parentRelations, cellRelations, style, settings, ref hs, ref ft);
        }


        protected void ReadAnnotation(WordMlReader reader, FoWriter parentRelations,
                                                FoWriter cellRelations, ParagraphProperties style,
                                                RunProperties settings, ref int hs, ref int ft)
        {
            string astrName = reader.GetAttribute("w:name");
            string stryType = reader.GetAttribute("w:type");

            // Bookmark markers are tracked by name. Nested annotations under them go to the
            // three-writer overload, which does not pass on style, settings, hs or ft.
            if (stryType == "Word.Bookmark.Start" || stryType == "Word.Bookmark.End")
            {
                reader.TrackBookmark(astrName, stryType);
                reader.MoveToElement();

                // A self-closing annotation has no end tag, so reading on would run past it into
                // the caller's content.
                if (!reader.IsEmptyElement)
                {
                    // The loop stops at the first aml:annotation end tag it sees. Nested
                    // annotations consume their own end tags in the recursive reader, so that
                    // first end tag belongs to this element.
                    while (reader.Read() &&
                        (reader.NodeType != XmlNodeType.EndElement || !reader.Name.Equals("aml:annotation")))
                    {
                        switch (reader.Name)
                        {
                            case "aml:annotation":
                                new AnnotationReader(reader, parentRelations, cellRelations);
                                break;
                        }
                    }
                }
            }
            else
            {
                // An annotation that is neither a bookmark marker nor Word.Insertion is not
                // tracked here, and its children are not read by this method.
                if (stryType == "Word.Insertion")
                {
                    reader.MoveToElement();

                    if (!reader.IsEmptyElement)
                    {
                        while (reader.Read() &&
                               (reader.NodeType != XmlNodeType.EndElement || !reader.Name.Equals("aml:annotation")))
                        {
                            // LocalName is matched here, so an r element with any prefix is handed
                            // on. The annotation checks elsewhere match the full qualified name
                            // instead.
                            switch (reader.LocalName)
                            {
                                case "r":
                                    // Runs inside an insertion are written through the same
                                    // writers and formatting as the surrounding text, so inserted
                                    // text appears inline.
                                    new RunReader(reader, parentRelations, cellRelations, style, settings, ref hs, ref ft);
                                    break;
                            }
                        }
                    }
                }
            }
        }

        protected void ReadAnnotation(WordMlReader reader, FoWriter parentRelations, FoWriter cellRelations)
        {
            string astrName = reader.GetAttribute("w:name");
            string stryType = reader.GetAttribute("w:type");

            reader.TrackBookmark(astrName, stryType);
            // The reader is returned to the element node before IsEmptyElement is read, because
            // that property describes only the element itself.
            reader.MoveToElement();
            if (!reader.IsEmptyElement)
            {
                while (reader.Read() &&
                    (reader.NodeType != XmlNodeType.EndElement || !reader.Name.Equals("aml:annotation")))
                {
                    switch (reader.Name)
                    {
                        case "aml:annotation":
                            new AnnotationReader(reader, parentRelations, cellRelations);
                            break;
                    }
                }
            }
        }

        protected void ReadAnnotation(WordMlReader reader)
        {
            string astrName = reader.GetAttribute("w:name");
            string stryType = reader.GetAttribute("w:type");
            reader.TrackBookmark(astrName, stryType);
            reader.MoveToElement();

            if (!reader.IsEmptyElement)
            {
                while (reader.Read() &&
                    (reader.NodeType != XmlNodeType.EndElement || !reader.Name.Equals("aml:annotation")))
                {
                    switch (reader.Name)
                    {
                        case "aml:annotation":
                            // Nested annotations are read the same way: name and type are tracked
                            // with no writers involved.
                            new AnnotationReader(reader);
                            break;
                    }
                }
            }
        }

        protected void ReadAnnotationType(WordMlReader reader)
        {
            // A null value here means the element had no w:type attribute.
            AnnotationType = reader.GetAttribute("w:type");
            reader.MoveToElement();

            if (!reader.IsEmptyElement)
            {
                while (reader.Read() &&
                    (reader.NodeType != XmlNodeType.EndElement || !reader.Name.Equals("aml:annotation")))
                {
                    switch (reader.Name)
                    {
                        case "aml:annotation":
                            new AnnotationReader(reader);
                            break;
                    }
                }
            }
        }

        protected void Initialize()
        {
        }

        /// <summary>
        /// Set only by the ignore-flag constructor; the other constructors leave it null.
        /// </summary>
        public string AnnotationType;
    }
}
