/*
 * Builds indented XML text in the inherited chars/charCount buffer, driven by a small state
 * machine. Start-element and attribute calls move between Element, Attribute and Content states,
 * and the first text written after a start tag closes it with '>'. The Append overrides escape
 * '<', '>' and '&'. Markup goes through Reserve, which calls the base EnsureCapacity directly so
 * that it skips the BeginText override. OpenBase64Stream returns a stream whose flushed chunks are
 * encoded as Base64 straight into the buffer.
 */
namespace Dalronia
{
	public class IndentedXmlWriter : FormatBuilder
	{
		enum State
		{
			Start,
			Document,
			Content,
			Attribute,
			CDATA,
			Element
		}
		
		/// <summary>
		/// Number of open elements, which also sets the number of indent strings written by
		/// WriteIndent.
		/// </summary>
		int depth;
		State currentState;
		string indent;
		/// <summary>
		/// True while the current element has had no child element closed inside it, so its end tag
		/// can stay on the same line.
		/// </summary>
		bool closeInline;
		/// <summary>
		/// Set once a text run has started in Content, so that further text on the same run gets no
		/// new line.
		/// </summary>
		bool inText;
        
		public IndentedXmlWriter() {}
		
		public IndentedXmlWriter(int capacity) : base(capacity) {}
		
		public string Indent
		{
			get {return indent;}
			set {indent = value;}
		}

		public System.IO.Stream OpenBase64Stream(int bufferSize, bool lineBreaks)
		{
			// The line break goes through the escaping Append, whose BeginText closes an open
			// start tag before the encoded data follows.
			Append("\r\n");
			ChunkedWriteStream stream = new ChunkedWriteStream(bufferSize);
			stream.state = lineBreaks;
			stream.ChunkFlush += new ChunkedWriteStream.ChunkFlushHandler(EncodeBase64Chunk);
			return stream;
		}
		
		/// <summary>
		/// Consumes whole 57-byte groups (76 characters each) and leaves the remainder at the start
		/// of the buffer. The updated count tells the stream how many bytes it still holds. For
		/// example, 130 bytes with line breaks on and a non-final flush encode two lines and keep
		/// 16 bytes. With line breaks off, they encode 57, 57 and 15 bytes and keep 1.
		/// </summary>
		void EncodeBase64Chunk(byte[] buffer, ref int count, bool final, object state)
		{
			bool lineBreaks = (bool)state;
			int offset = 0;
			
			while (true)
			{
				// With line breaks off a non-final flush encodes only whole 3-byte groups, so
				// padding '=' appears only at the end of the output.
				int chunk = System.Math.Min(57, count - offset);
				if (!final && !lineBreaks) chunk -= chunk % 3;
				
				if ((!final && lineBreaks) && (chunk < 57) || chunk == 0)
					break;
				
				// Room for 76 encoded characters plus CR and LF.
				Reserve(78);
				
				// Writes directly into chars, with no escaping; Base64 output never contains '<',
				// '>' or '&'.
				int written = System.Convert.ToBase64CharArray(buffer, offset, chunk, chars, charCount, System.Base64FormattingOptions.None);
				
				if (chunk == 57 && written != 76) throw new System.InvalidOperationException();
				
				charCount += written;
				
				if (lineBreaks)
				{
					chars[charCount++] = '\r';
					chars[charCount++] = '\n';
				}
				
				offset += chunk;
			}
			
			if (count > offset) System.Buffer.BlockCopy(buffer, offset, buffer, 0, count - offset);
			count = count - offset;
		}
		
		public void WriteStartDocument()
		{
			if (currentState != State.Start) throw new System.InvalidOperationException();
			Reserve("<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?>".Length);
			Put("<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?>");
			currentState = State.Document;
		}
		
		void WriteIndent()
		{
			// A null indent disables formatting entirely, while an empty string still starts a new
			// line per element.
			if (!object.ReferenceEquals(indent, null))
			{
				Reserve(1 + depth * indent.Length);
				Put('\n');
				
				for (int level = 0; level < depth; level++)
					Put(indent);
			}
		}
		
		public void WriteEndDocument()
		{
			// Only checks that the root element has been closed; it writes nothing.
			if (currentState != State.Content || depth != 0) throw new System.InvalidOperationException();
		}

		void Put(char value)
		{
			// Put never checks capacity, so callers must Reserve enough room first.
			chars[charCount++] = value;
		}
		
		void Put(string value)
		{
			value.CopyTo(0, chars, charCount, value.Length);
			charCount += value.Length;
		}
		
		void Reserve(int count)
		{
			base.EnsureCapacity(count);
		}
		
		/// <summary>
		/// Prepares the writer for escaped text. Inside an element's content, only the first text
		/// of a run is indented; an open start tag is closed. Text in Start or Document state
		/// throws, because text is not allowed outside the root.
		/// </summary>
		void BeginText()
		{
			switch (currentState)
			{
				case State.Content:
					
					if (!inText)
						WriteIndent();
					
					inText = true;
					break;
				case State.Element:
					Reserve(1);
					Put('>');
					currentState = State.Content;
					inText = true;
					break;
				case State.Attribute:
					inText = true;
					break;
				case State.CDATA:
					inText = true;
					break;
				
				default:
					throw new System.InvalidOperationException();
			}
		}
		
		/// <summary>
		/// Capacity requests from base formatting code are treated as text, so the state moves into
		/// content before anything is written.
		/// </summary>
		public override void EnsureCapacity(int count)
		{
			BeginText();
			Reserve(count);
		}
		
		public void WriteStartElement(string prefix, string name)
		{
			if (string.IsNullOrEmpty(prefix))
			{
				WriteStartElement(name);
				return;
			}
			
			switch (currentState)
			{
				case State.Start:
					break;
				
				case State.Document:
					
					WriteIndent();
					break;
				
				case State.Content:
					
					// After the root has closed, depth returns to 0 while the state stays Content.
					if (depth == 0)
						throw new System.InvalidOperationException("Start second root element");
					
					WriteIndent();
					break;
				
				case State.Element:
					
					Reserve(1);
					Put('>');
					WriteIndent();
					break;
				
				default:
					throw new System.InvalidOperationException("Can not start element in current state");
			}
					
			// Unlike text, an element always starts on a new indented line.
			inText = false;
		
			Reserve(2 + name.Length + prefix.Length);
			Put('<');
			Put(prefix);
			Put(':');
			Put(name);
			depth++;
		
			currentState = State.Element;
			// Stays true until some end tag runs, and any end tag clears it.
			closeInline = true;
		}
		
		public void WriteStartElement(string name)
		{
			switch (currentState)
			{
				case State.Start:
					break;
				
				case State.Document:
					
					WriteIndent();
					break;
				
				case State.Content:
					
					if (depth == 0)
						throw new System.InvalidOperationException("Start second root element");
					
					WriteIndent();
					break;
				
				case State.Element:
					
					Reserve(1);
					Put('>');
					WriteIndent();
					break;
				
				default:
					throw new System.InvalidOperationException("Can not start element in current state");
			}
					
			inText = false;
			
			Reserve(1 + name.Length);
			Put('<');
			Put(name);
			depth++;
			
			currentState = State.Element;
			closeInline = true;
		}
		
		public void WriteStartAttribute(string name)
		{
			// Attributes are allowed only while the start tag is still open, before any content.
			if (!(currentState == State.Element)) throw new System.InvalidOperationException();
			
			inText = false;
			
			Reserve(1 + name.Length + 2);
			Put(' ');
			Put(name);
			Put("=\"");
			
			currentState = State.Attribute;
		}
		
		public void WriteEndAttribute()
		{
			if (currentState != State.Attribute) throw new System.InvalidOperationException();
			
			inText = false;
			
			Reserve(1);
			Put('"');
			
			currentState = State.Element;
		}
		
		public void WriteEndElement(string name)
		{
			switch (currentState)
			{
				case State.Content:
					// Depth drops first so that the indented end tag lines up with its start tag.
					depth--;
					if (!closeInline) WriteIndent();
					
					Reserve(2 + name.Length + 1);
					
					Put("</");
					Put(name);
					Put('>');
					break;
				// An element with no content closes itself, and the name is not written.
				case State.Element:
					
					depth--;
					Reserve(2);
					Put("/>");
					break;
				default:
					throw new System.InvalidOperationException();
			}
			
			inText = false;
			closeInline = false;
			
			currentState = State.Content;
		}
		
		public void WriteEndElement(string prefix, string name)
		{
			if (string.IsNullOrEmpty(prefix))
			{
				WriteEndElement(name);
				return;
			}

			switch (currentState)
			{
				case State.Content:
					depth--;
					if (!closeInline) WriteIndent();
					
					Reserve(3 + name.Length + 1 + prefix.Length);
					Put("</");
					Put(prefix);
					Put(':');
					Put(name);
					Put('>');
					break;
				case State.Element:
					depth--;
					Reserve(2);
					Put("/>");
					break;
				default:
					throw new System.InvalidOperationException();
			}
			
			inText = false;
			closeInline = false;
			
			currentState = State.Content;
		}
		
		/// <summary>
		/// A double quote is replaced with the unescaped entity &amp;quot;, because passing it
		/// through Append would escape its '&amp;'. For example, a"b is written as a&amp;quot;b.
		/// The other characters are escaped by AppendSubstring.
		/// </summary>
		public void WriteAttribute(string name, string value)
		{
			WriteStartAttribute(name);
			int start = 0;
			for (int i = 0; i < value.Length; i++)
			{
				if (value[i] != '"') continue;
				AppendSubstring(value, start, i - start);
				AppendUnescapedString("&quot;");
				start = i + 1;
			}
			AppendSubstring(value, start, value.Length - start);
			WriteEndAttribute();
		}
		
		static bool Equals<A>(A first, A second) where A : System.IEquatable<A>
		{
			// Two nulls compare equal, and a null first value is never passed to Equals.
			return ReferenceEquals(first, null) ? ReferenceEquals(second, null) : first.Equals(second);
		}
		
		public void WriteAttributeIfChanged<A>(string name, A value, A defaultValue) where A : System.IEquatable<A>
		{
			// When the value matches the default, the attribute is omitted entirely.
			if (!Equals(value, defaultValue))
			{
				WriteStartAttribute(name);
				AppendValue(value);
				WriteEndAttribute();
			}
		}
		
		public void WriteAttribute<A>(string name, A value)
		{
			WriteStartAttribute(name);
			AppendValue(value);
			WriteEndAttribute();
		}
		
		public void WriteOptionalAttribute(string name, FormatBuilder value)
		{
			// When the builder is empty, no attribute is written.
			if (value.Length > 0)
			{
				WriteStartAttribute(name);
				AppendValue(value);
				WriteEndAttribute();
			}
		}
		
		public void WriteAttributeContent(string name, FormatBuilder value)
		{
			WriteStartAttribute(name);
			AppendValue(value);
			WriteEndAttribute();
		}
		
		public void WriteAttributeIfChanged<A>(string name, string format, A arg, A defaultValue) where A : System.IEquatable<A>
		{
			if (!Equals(arg, defaultValue))
			{
				WriteStartAttribute(name);
				Append(format, arg);
				WriteEndAttribute();
			}
		}
		
		public void WriteAttribute<A>(string name, string format, A arg)
		{
			WriteStartAttribute(name);
			Append(format, arg);
			WriteEndAttribute();
		}
		
		public void WriteFormattedAttributeIfChanged<A>(string name, string format, A arg, A defaultValue) where A : System.IEquatable<A>
		{
			if (!Equals(arg, defaultValue))
			{
				WriteStartAttribute(name);
				AppendFormatted(format, arg);
				WriteEndAttribute();
			}
		}
		
		public void WriteFormattedAttribute<A>(string name, string format, A arg)
		{
			WriteStartAttribute(name);
			AppendFormatted(format, arg);
			WriteEndAttribute();
		}
		
		public void WriteAttribute<A,B>(string name, string format, A arg1, B arg2)
		{
			WriteStartAttribute(name);
			Append(format, arg1, arg2);
			WriteEndAttribute();
		}
		
		public void WriteFormattedAttribute<A,B>(string name, string format, A arg1, B arg2)
		{
			WriteStartAttribute(name);
			AppendFormatted(format, arg1, arg2);
			WriteEndAttribute();
		}
		
		public void WriteAttribute<A,B,C>(string name, string format, A arg1, B arg2, C arg3)
		{
			WriteStartAttribute(name);
			Append(format, arg1, arg2, arg3);
			WriteEndAttribute();
		}
		
		public void WriteFormattedAttribute<A,B,C>(string name, string format, A arg1, B arg2, C arg3)
		{
			WriteStartAttribute(name);
			AppendFormatted(format, arg1, arg2, arg3);
			WriteEndAttribute();
		}
		
		public void AppendUnescapedChar(char value)
		{
			Reserve(1);
			Put(value);
		}
		
		public void AppendUnescapedString(string value)
		{
			Reserve(value.Length);
			Put(value);
		}
		
		/// <summary>
		/// Only '&lt;', '&gt;' and '&amp;' are replaced; every other character is copied as is.
		/// </summary>
		public override void Append(char value)
		{
			BeginText();
			
			switch (value)
			{
				case '<':
					
					Reserve(4);
					Put("&lt;");
					break;
				case '>':
					
					Reserve(4);
					Put("&gt;");
					break;
				case '&':
					
					Reserve(5);
					Put("&amp;");
					break;
				
				default:
					
					Reserve(1);
					Put(value);
					break;
			}
		}
		
		public override void Append(string value)
		{
			BeginText();
			
			foreach (char c in value)
			{
				switch (c)
				{
					case '<':
					    Reserve(4);
					    Put("&lt;");
					    break;
					case '>':
					    Reserve(4);
					    Put("&gt;");
					    break;
					case '&':
					    Reserve(5);
					    Put("&amp;");
					    break;
					default:
					    Reserve(1);
					    Put(c);
					    break;
				}
			}
		}
		
		public override void AppendSubstring(string value, int offset, int count)
		{
			// Runs even when count is 0, so an empty call in Element state still closes the start
			// tag.
			BeginText();
			
			for (int i = 0; i < count; i++)
			{
				char c = value[offset + i];
				
				switch (c)
				{
					case '<':
					
					    Reserve(4);
					    Put("&lt;");
					    break;
					
					case '>':
						
					    Reserve(4);
					    Put("&gt;");
					    break;
					
					case '&':
					
					    Reserve(5);
					    Put("&amp;");
					    break;
					
					default:
					
					    Reserve(1);
					    Put(c);
					    break;
				}
			}
		}
		
		public override void AppendChars(char[] value, int offset, int count)
		{
			// A null array or a non-positive count returns before BeginText, leaving the state and
			// the output unchanged.
			if (value == null || count <= 0) return;
			BeginText();
			
			for (int i = 0; i < count; i++)
			{
				char c = value[offset + i];
				
				switch (c)
				{
					case '<':
					
					    Reserve(4);
					    Put("&lt;");
					    break;
					
					case '>':
					
					    Reserve(4);
					    Put("&gt;");
					    break;
					
					case '&':
					
					    Reserve(5);
					    Put("&amp;");
					    break;
					
					default:
					
					    Reserve(1);
					    Put(c);
					    break;
				}
			}
		}
		
		public void WriteXmlnsAttribute(string prefix, string namespaceUri)
		{
			// A null or empty prefix declares the default namespace.
			if (string.IsNullOrEmpty(prefix))
				WriteAttribute("xmlns", namespaceUri);
			else
				WriteAttribute("xmlns:" + prefix, namespaceUri);
		}
	}
}
