/*
 * Writes XML text into the inherited character buffer, using a small state machine, the nesting
 * depth and two flags to decide when a start tag is closed with '>' and when a newline plus Indent
 * copies is inserted. Element calls move between the Element and Content states and attribute
 * calls between Element and Attribute, while each escaping text append first runs PrepareToStart
 * so a pending start tag is closed before content. AppendRaw writes after ReserveCapacity, which
 * reaches the base EnsureCapacity directly and so skips the override's state handling. Base64
 * content is streamed through a block stream whose flushes encode chunks straight into the buffer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace Dalronia {
    #region Support classes

    internal class IndentedXmlWriter : TextBuilder {

        private int depth = 0;

        /// <summary>
        /// Start is before any output, Document after the declaration, Element while a start tag is
        /// open for attributes, Attribute inside a quoted value and Content after a tag is closed;
        /// CDATA is only accepted by PrepareToStart.
        /// </summary>
        private enum State {
            Start,
            Document,
            Content,
            Attribute,
            CDATA,
            Element
        }
        private State state = State.Start;

        /// <summary>
        /// Null turns off all line breaks and indentation; otherwise each new line gets one copy
        /// per nesting level.
        /// </summary>
        private string indent = null;
        /// <summary>
        /// True from a start tag until the next end tag, so an element holding only text closes on
        /// the same line, as in &lt;a&gt;text&lt;/a&gt;.
        /// </summary>
        private bool startElement = false;
        /// <summary>
        /// Set once text or raw content has been written after a tag, so later appends in the same
        /// run do not start another line.
        /// </summary>
        private bool childElement = false;        

        public IndentedXmlWriter() : base() { }

        public IndentedXmlWriter(int capacity) : base(capacity) { }

        public string Indent {
            get {
                return indent;
            }
            set {
                indent = value;
            }
        }        

        /// <summary>
        /// The leading line break goes through the escaping Append, so it first closes a pending
        /// start tag; the returned stream calls WriteBase64Block with the separated flag each time
        /// it flushes.
        /// </summary>
        public Stream OpenBase64Stream(int capacity, bool separated) {
            Append("\r\n");
            BlockWriteStream res = new BlockWriteStream(capacity) {
                State = separated
            };
            res.Flushed += WriteBase64Block;
            return res;
        }

        /// <summary>
        /// Encodes complete chunks, then moves the unencoded tail to the start of buffer and lowers
        /// length so the stream keeps it for the next flush.
        /// </summary>
        private void WriteBase64Block(byte[] buffer, ref int length, bool final, object userData) {
            // Сразу выполним блочную запись, записав границу блока 
            // в буфер перед его переполнением.
            bool separated = (bool)userData;
            int ii = 0;
            while (true) {
                // 57 input bytes encode to exactly 76 Base64 characters, the line length used when
                // separated.
                int l = Math.Min(57, length - ii);

                // Before the final flush, separated mode encodes only full 57-byte chunks and
                // unseparated mode only lengths divisible by 3, so no '=' padding appears
                // mid-stream; for 100 unseparated bytes 57 are encoded and 43 are kept. An empty
                // chunk always stops.
                if (!final && (separated ? l < 57 : l % 3 != 0) || l == 0)
                    break;
                
                ReserveCapacity(78); // 76 + 2

                int copied = Convert.ToBase64CharArray(buffer, ii, l, CharData, CharCount, System.Base64FormattingOptions.None);
                // The expected count is four characters per started group of three bytes, e.g. 4
                // bytes give 8 characters.
                if (copied != (l + 2) / 3 * 4)
                    throw new InvalidOperationException();
                CharCount += copied;
                if (separated) {
                    CharData[CharCount++] = '\r';
                    CharData[CharCount++] = '\n';
                }
                ii += l;
            }
            if (length > ii)
                System.Buffer.BlockCopy(buffer, ii, buffer, 0, length - ii);
            length = length - ii;
        }

        /// <summary>
        /// Allowed only as the first call; its text is written without a leading newline.
        /// </summary>
        public void WriteStartDocument() {
            if (state != State.Start)
                throw new InvalidOperationException();
            // Reserving directly skips PrepareToStart, which would otherwise act on the Start
            // state.
            ReserveCapacity("<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?>".Length);
            AppendRaw("<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?>");
            state = State.Document;
        }

        private void StartLine () {
            if (indent != null) {
                ReserveCapacity(1 + depth * indent.Length);
                AppendRaw('\n');
                for (int ii = 0; ii < depth; ++ii)
                    AppendRaw(indent);
            }
        }

        /// <summary>
        /// Only checks that every element was closed after at least one root element; it writes
        /// nothing.
        /// </summary>
        public void WriteEndDocument() {
            if (state != State.Content || depth != 0)
                throw new InvalidOperationException();
        }

        private void AppendRaw(char value) {
            CharData[CharCount++] = value;
        }

        private void AppendRaw(string value) {
            value.CopyTo(0, CharData, CharCount, value.Length);
            CharCount += value.Length;
        }

        /// <summary>
        /// Calls the base method so that reserving room never triggers the override's
        /// PrepareToStart.
        /// </summary>
        private void ReserveCapacity(int l) {
            base.EnsureCapacity(l);
        }

        /// <summary>
        /// In Content a line is started only for the first run of text after a tag; an open start
        /// tag is closed with '&gt;'; Start, Attribute and CDATA write nothing, so text inside an
        /// attribute stays in its quotes, and Document throws.
        /// </summary>
        private void PrepareToStart () {
            switch (state) {
            case State.Content:
                if (!childElement)
                    StartLine();
                break;
            case State.Element:
                ReserveCapacity(1);
                AppendRaw('>');
                state = State.Content;
                break;
            case State.Start:
            case State.Attribute:
            case State.CDATA:
                break;
            default:
                throw new InvalidOperationException();
            }
            childElement = true;
        }

        /// <summary>
        /// Any base-class write that reserves room through this override closes a pending start tag
        /// first.
        /// </summary>
        public override void EnsureCapacity(int length) {
            PrepareToStart();
            base.EnsureCapacity(length);
        }

        /// <summary>
        /// Same steps as the unprefixed overload, writing prefix:localName; an empty or null prefix
        /// falls back to it.
        /// </summary>
        public void WriteStartElement(string prefix, string localName) {
            if (String.IsNullOrEmpty(prefix)) {
                WriteStartElement(localName);
                return;
            }
            switch (state) {
            case State.Start:
                break;
            case State.Document:
                StartLine();
                break;
            // Content at depth 0 means the root element has already been closed, so a second root
            // is rejected.
            case State.Content:
                if (depth == 0)
                    throw new InvalidOperationException("Start second root element");
                StartLine();
                break;
            case State.Element:
                ReserveCapacity(1);
                AppendRaw('>');
                StartLine();
                break;
            default:
                throw new InvalidOperationException("Can not start element in current state");
            }
            childElement = false;
            ReserveCapacity(2 + localName.Length + prefix.Length);
            AppendRaw('<');
            AppendRaw(prefix);
            AppendRaw(':');
            AppendRaw(localName);
            ++depth;
            state = State.Element;
            startElement = true;
        }

        /// <summary>
        /// Closes an open parent tag, starts an indented line unless nothing has been written yet,
        /// writes '&lt;' and the name and leaves the tag open for attributes.
        /// </summary>
        public void WriteStartElement(string localName) {
            switch (state) {
            case State.Start:
                break;
            case State.Document:
                StartLine();
                break;
            case State.Content:
                if (depth == 0)
                    throw new InvalidOperationException("Start second root element");
                StartLine();
                break;
            case State.Element:
                ReserveCapacity(1);
                AppendRaw('>');
                StartLine();
                break;
            default:
                throw new InvalidOperationException("Can not start element in current state");
            }
            childElement = false;
            ReserveCapacity(1 + localName.Length);
            AppendRaw('<');
            AppendRaw(localName);
            ++depth;
            state = State.Element;
            startElement = true;
        }

        /// <summary>
        /// Only legal while a start tag is open; writes the name and the opening quote and switches
        /// to Attribute so value text is not preceded by '&gt;'.
        /// </summary>
        public void WriteStartAttribute(string localName) {
            if (state != State.Element)
                throw new InvalidOperationException();
            childElement = false;            
            ReserveCapacity(1 + localName.Length + 2);
            AppendRaw(' ');
            AppendRaw(localName);
            AppendRaw("=\"");
            state = State.Attribute;
        }        

        /// <summary>
        /// Closes the quote and returns to Element, so more attributes or content may follow.
        /// </summary>
        public void WriteEndAttribute() {
            if (state != State.Attribute)
                throw new InvalidOperationException();
            childElement = false;
            ReserveCapacity(1);
            AppendRaw('\"');
            state = State.Element;
        }

        /// <summary>
        /// After content the depth is lowered before StartLine, so the closing tag lines up with
        /// its start tag; a tag still open in Element state is closed as "/&gt;" with no line
        /// break.
        /// </summary>
        public void WriteEndElement(string localName) {
            switch (state) {
            case State.Content:
                --depth;
                if (!startElement)
                    StartLine();
                ReserveCapacity(2 + localName.Length + 1);
                AppendRaw("</");
                AppendRaw(localName);
                AppendRaw('>');                
                break;
            case State.Element:
                --depth;
                ReserveCapacity(2);
                AppendRaw("/>");
                break;
            default:
                throw new InvalidOperationException();
            }
            childElement = false;
            startElement = false;
            state = State.Content;
        }

        /// <summary>
        /// Prefixed form of WriteEndElement with the same layout rules; an empty or null prefix
        /// falls back to the unprefixed overload.
        /// </summary>
        public void WriteEndElement(string prefix, string localName) {
            if (String.IsNullOrEmpty(prefix)) {
                WriteEndElement(localName);
                return;
            }
            switch (state) {
            case State.Content:
                --depth;
                if (!startElement)
                    StartLine();
                // Three characters are reserved for "</" and ':', plus one for '>'.
                ReserveCapacity(3 + localName.Length + 1 + prefix.Length);
                AppendRaw("</");
                AppendRaw(prefix);
                AppendRaw(':');
                AppendRaw(localName);
                AppendRaw('>');
                break;
            case State.Element:
                --depth;
                ReserveCapacity(2);
                AppendRaw("/>");
                break;
            default:
                throw new InvalidOperationException();
            }
            childElement = false;
            startElement = false;
            state = State.Content;
        }

        public void WriteAttribute(string localName, string value) {
            WriteStartAttribute(localName);
            Append(value);
            WriteEndAttribute();
        }

        /// <summary>
        /// Null-safe comparison: two nulls are equal and a null value never calls Equals.
        /// </summary>
        private static bool Equals<A> (A a, A b) where A : IEquatable<A> {
            if (Object.ReferenceEquals(a, null))
                return Object.ReferenceEquals(b, null);
            return a.Equals(b);
        }

        /// <summary>
        /// Omits the attribute entirely when value equals original.
        /// </summary>
        public void WriteAttributeIfNotEqual<A> (string localName, A value, A original) where A : IEquatable<A> {
            if (!Equals(value, original)) {
                WriteStartAttribute(localName);
                AppendArgument(value);
                WriteEndAttribute();
            }
        }

        public void WriteAttribute<A> (string localName, A value) {
            WriteStartAttribute(localName);
            AppendArgument(value);
            WriteEndAttribute();
        }

        /// <summary>
        /// Omits the attribute when the builder holds no characters.
        /// </summary>
        public void WriteAttributeIfNotEmpty (string localName, TextBuilder value) {
            if (value.Length > 0) {
                WriteStartAttribute(localName);
                AppendArgument(value);
                WriteEndAttribute();
            }
        }

        public void WriteAttribute2 (string localName, TextBuilder value) {
            WriteStartAttribute(localName);
            AppendArgument(value);
            WriteEndAttribute();
        }

        public void WriteAttributeIfNotEqual<A> (string localName, string format, A value, A original)
                where A : IEquatable<A> {
            if (!Equals(value, original)) {
                WriteStartAttribute(localName);
                Append(format, value);
                WriteEndAttribute();
            }
        }

        public void WriteAttribute<A> (string localName, string format, A value) {
            WriteStartAttribute(localName);
            Append(format, value);
            WriteEndAttribute();
        }

        public void WriteFormattedAttributeIfChanged<A> (string localName, string format,
                A value, A original) where A : IEquatable<A> {
            if (!Equals(value, original)) {
                WriteStartAttribute(localName);
                AppendFormatted(format, value);
                WriteEndAttribute();
            }
        }

        public void WriteFormattedAttribute<A> (string localName, string format, A value) {
            WriteStartAttribute(localName);
            AppendFormatted(format, value);
            WriteEndAttribute();
        }

        public void WriteAttribute<A, B> (string localName, string format, A value, B value2) {
            WriteStartAttribute(localName);
            Append(format, value, value2);
            WriteEndAttribute();
        }

        public void WriteFormattedAttribute<A, B> (string localName, string format, A value, B value2) {
            WriteStartAttribute(localName);
            AppendFormatted(format, value, value2);
            WriteEndAttribute();
        }

        public void WriteAttribute<A, B, C> (string localName, string format, A value, B value2, C value3) {
            WriteStartAttribute(localName);
            Append(format, value, value2, value3);
            WriteEndAttribute();
        }

        public void WriteFormattedAttribute<A, B, C> (string localName, string format, A value, B value2, C value3) {
            WriteStartAttribute(localName);
            AppendFormatted(format, value, value2, value3);
            WriteEndAttribute();
        }

        /// <summary>
        /// Unlike the string overload it skips PrepareToStart, so a pending start tag is not closed
        /// first and the text is not escaped.
        /// </summary>
        public void WriteRaw(char value) {
            ReserveCapacity(1);
            AppendRaw(value);
        }

        public void WriteRaw(string value) {
            // Capacity is reserved after PrepareToStart, which may add '>' or a line of its
            // own through ReserveCapacity.
            PrepareToStart();
            ReserveCapacity(value.Length);
            AppendRaw(value);
        }

        /// <summary>
        /// Escapes '&lt;', '&gt;' and '&amp;' as entities; all other characters are copied as they
        /// are.
        /// </summary>
        public override void Append(char value) {
            PrepareToStart();
            switch (value) {
            case '<':
                ReserveCapacity(4);
                AppendRaw("&lt;");
                break;
            case '>':
                ReserveCapacity(4);
                AppendRaw("&gt;");
                break;
            case '&':
                ReserveCapacity(5);
                AppendRaw("&amp;");
                break;
            default:
                ReserveCapacity(1);
                AppendRaw(value);
                break;
            }
        }

        /// <summary>
        /// An empty string still runs PrepareToStart, so it closes a pending start tag and yields
        /// &lt;a&gt;&lt;/a&gt; instead of &lt;a/&gt;.
        /// </summary>
        public override void Append(string value) {
            PrepareToStart();
            char ch;
            for (int ii = 0; ii < value.Length; ++ii) {
                switch (ch = value[ii]) {
                case '<':
                    ReserveCapacity(4);
                    AppendRaw("&lt;");
                    break;
                case '>':
                    ReserveCapacity(4);
                    AppendRaw("&gt;");
                    break;
                case '&':
                    ReserveCapacity(5);
                    AppendRaw("&amp;");
                    break;
                default:
                    ReserveCapacity(1);
                    AppendRaw(ch);
                    break;
                }
            }
        }

        public override void AppendSubstring(string value, int offset, int length) {
            PrepareToStart();
            char ch;
            for (int ii = 0; ii < length; ++ii) {
                switch (ch = value[offset + ii]) {
                case '<':
                    ReserveCapacity(4);
                    AppendRaw("&lt;");
                    break;
                case '>':
                    ReserveCapacity(4);
                    AppendRaw("&gt;");
                    break;
                case '&':
                    ReserveCapacity(5);
                    AppendRaw("&amp;");
                    break;
                default:
                    ReserveCapacity(1);
                    AppendRaw(ch);
                    break;
                }
            }
        }
        
        /// <summary>
        /// Null or empty input returns before PrepareToStart, so it leaves a pending start tag
        /// open.
        /// </summary>
        public override void AppendChars(char[] value, int offset, int length) {
            if (value == null || length <= 0)
                return;
            PrepareToStart();
            char ch;
            for (int ii = 0; ii < length; ++ii) {
                switch (ch = value[offset + ii]) {
                case '<':
                    ReserveCapacity(4);
                    AppendRaw("&lt;");
                    break;
                case '>':
                    ReserveCapacity(4);
                    AppendRaw("&gt;");
                    break;
                case '&':
                    ReserveCapacity(5);
                    AppendRaw("&amp;");
                    break;
                default:
                    ReserveCapacity(1);
                    AppendRaw(ch);
                    break;
                }
            }
        }

        /// <summary>
        /// An empty or null prefix declares the default namespace with a plain xmlns attribute.
        /// </summary>
        public void WriteNamespaceDeclaration(string prefix, string ns) {
            if (String.IsNullOrEmpty(prefix)) 
                WriteAttribute("xmlns", ns);
            else
                WriteAttribute("xmlns:" + prefix, ns);
        }
    }

    #endregion
}
