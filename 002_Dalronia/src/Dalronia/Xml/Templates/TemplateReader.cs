/*
 * Builds element and attribute definitions from two compact text streams: a base stream, then a
 * derived stream whose entries point back at entries from the base pass. A small buffered byte
 * reader with one-byte pushback and decimal number parsing feeds every parser method. All of these
 * methods share the current stream, buffer position and end flag. ReadTemplates first loads tag
 * names and namespaces from embedded resources into the tag table. It then reads each stream's
 * header counts, group definitions, root element list and element bodies, in that fixed order,
 * registering entries under numeric ids so later lines can refer to them with '#', '$' or '^'.
 */
using System;
using Dalronia.Collections;
using Dalronia.Xml;

namespace Dalronia.Xml.Templates
{
	using ElementDefinition = Dalronia.Xml.QualifiedName;
	using AttributeName = Dalronia.Xml.AttributeFactory;
	/// <summary>
	/// Holds the read cursor and the id maps for one ReadTemplates call, so its private readers
	/// only work after ReadTemplates has set the stream and maps they use.
	/// </summary>
	class TemplateReader
	{
		/// <summary>
		/// Source that ReadByte pulls from; it is swapped between the resource streams, the base
		/// stream and the derived stream as reading moves along.
		/// </summary>
		private System.IO.Stream stream;
		/// <summary>
		/// Read-ahead buffer; Unread and LastByte index into it directly, so pushback only reaches
		/// bytes still held in it.
		/// </summary>
		private readonly byte[] Buffer = new byte[4096];
		private int bufferLength;
		private int bufferPosition;
		/// <summary>
		/// Set by ReadByte when a read returns no bytes; it is cleared by hand each time a new
		/// stream is assigned, because ReadByte never clears it.
		/// </summary>
		private bool endOfStream;

		private BoundsMap<NodeTransformer> transformers;
		private BoundsMap<TagComparer> attributeFactories;
		private BoundsMap<TagCombiner> attributeCombiners;
		private BoundsMap<AttributeName> sharedAttributes;
		private TagTable tagTable;
		/// <summary>
		/// Element definitions keyed by the ids written in the stream, so later '#' references can
		/// find them. ReadTemplates replaces this map for the derived pass, and the base map is
		/// then passed along as a parameter.
		/// </summary>
		private BoundsMap<ElementDefinition> elements;
		private BoundsMap<AttributeName> attributes;
		private BoundsMap<ElementDefinition[]> elementGroups;
		private BoundsMap<AttributeName[]> attributeGroups;

		private bool ReadByte(out byte value)
		{
			// Refills only once every buffered byte has been handed out. Reaching the end leaves
			// bufferPosition equal to bufferLength (both 0), so the first read after a stream swap
			// refills from the new stream.
			if(bufferPosition == bufferLength)
			{
				bufferLength = stream.Read(Buffer, 0, Buffer.Length);
				bufferPosition = 0;
				if(bufferLength == 0)
				{
					endOfStream = true;
					value = 0;
					return false;
				}
			}
			value = Buffer[bufferPosition++];
			return true;
		}

		/// <summary>
		/// Pushes back the byte just read so a token parser can see it again; callers only use it
		/// right after a ReadByte that returned a byte.
		/// </summary>
		private void Unread()
		{
			--bufferPosition;
		}

		/// <summary>
		/// The byte most recently consumed, which after ReadNumber is the terminator that stopped
		/// it; callers use it to tell which of two terminators ended a number.
		/// </summary>
		private byte LastByte
		{
			get { return Buffer[bufferPosition - 1]; }
		}

		/// <summary>
		/// Parses unsigned decimal digits until the terminator, which is consumed, or until end of
		/// stream. For example, "305\n" builds 3, then 30, then 305.
		/// </summary>
		private int ReadNumber(char terminator)
		{
			byte value;
			int number = 0;
			while(ReadByte(out value) && value != terminator)
				number = number * 10 + (value - '0');
			return number;
		}

		/// <summary>
		/// Same parse, but either of two terminators ends the number. For example, on "12:5*" a
		/// call with ':' and '*' returns 12 and leaves LastByte at ':'.
		/// </summary>
		private int ReadNumber(char terminator, char alternative)
		{
			byte value;
			int number = 0;
			while(ReadByte(out value) && value != terminator && value != alternative)
				number = number * 10 + (value - '0');
			return number;
		}

		private void LoadTagNames(TagTable table)
		{
			System.Reflection.Assembly assembly = System.Reflection.Assembly.GetExecutingAssembly();
			// Scratch buffer for one name line; each name or namespace line must fit in it.
			char[] name = new char[77];
			int nameLength, namespaceLength;
			byte value;
			// Each entry is a text line followed by a number line; the name and its number are
			// passed to table.n3378. This loop relies on endOfStream being false on entry, since
			// only the second loop resets it.
			using(stream = assembly.GetManifestResourceStream("XmlTags.names.txt"))
			while(!endOfStream)
			{
				nameLength = 0;
				while(ReadByte(out value) && value != '\n')
					name[nameLength++] = (char) value;
				table.n3378(new string(name, 0, nameLength), ReadNumber('\n'));
			}
			using(stream = assembly.GetManifestResourceStream("XmlTags.nss.txt"))
			{
				endOfStream = false;
				while(!endOfStream)
				{
					namespaceLength = 0;
					while(ReadByte(out value) && value != '\n')
						name[namespaceLength++] = (char) value;
					// Namespace numbers are shifted left by 24 bits, which puts them in the high
					// byte. For example, index 2 becomes 33554432, the same key the parsers build
					// with nameIndex << 24 for a prefix.
					table.n3378(new string(name, 0, namespaceLength), ReadNumber('\n') << 24);
				}
			}
		}

		public void ReadTemplates(System.IO.Stream baseStream, System.IO.Stream derivedStream, TagTable table, BoundsMap<NodeTransformer> baseTransformers, BoundsMap<NodeTransformer> derivedTransformers, BoundsMap<TagComparer> attributeFactories, BoundsMap<TagCombiner> attributeCombiners, BoundsMap<AttributeName> sharedAttributes, out BoundsMap<ElementDefinition> rootElements, out ElementDefinition[] derivedRootElements)
		{
			byte value;
			LoadTagNames(table);
			tagTable = table;
			this.sharedAttributes = sharedAttributes;
			transformers = baseTransformers;
			this.attributeFactories = attributeFactories;
			endOfStream = false;
			stream = baseStream;
			// The header holds four lines, each a single marker byte that is skipped and then a
			// count used to size one of the id maps.
			ReadByte(out value);
			elements = new BoundsMap<ElementDefinition>(ReadNumber('\n'));
			ReadByte(out value);
			attributes = new BoundsMap<AttributeName>(ReadNumber('\n'));
			ReadByte(out value);
			elementGroups = new BoundsMap<ElementDefinition[]>(ReadNumber('\n'));
			ReadByte(out value);
			attributeGroups = new BoundsMap<AttributeName[]>(ReadNumber('\n'));
			// '$' starts an element group and '^' an attribute group. Any other byte ends the loop
			// and is consumed, so it acts as the marker before the root count.
			while(true)
			{
				ReadByte(out value);
				if(value == '$')
					ReadElementGroup();
				else if(value == '^')
					ReadAttributeGroup();
				else break;
			}
			Tag prefix;
			Tag localName;
			rootElements = new BoundsMap<ElementDefinition>(ReadNumber('\n'));
			bool reading = true;
			while(reading)
			{
				ReadByte(out value);
				switch(value)
				{
				case (byte) '%':
					reading = false;
					break;
				case (byte) '#':
					// A '#' root entry reuses an element already defined in a group, keyed in
					// rootElements by its n41FC.
					var existing = elements[ReadNumber('\n')];
					rootElements.Add(existing.n41FC, existing);
					break;
				default:
					Unread();
					// An element token is either "N*" or "P:L*": a lone N is a local-name index,
					// while P is a namespace index looked up with the 24-bit shift. For example,
					// "3:17*42=5\n" gives prefix n3384(3 << 24), local name n3384(17), id 42 and
					// transformer 5.
					int nameIndex = ReadNumber(':', '*'), localIndex = -1;
					if(LastByte == ':')
						localIndex = ReadNumber('*');
					prefix = localIndex != -1 ? tagTable.n3384(nameIndex << 24) : null;
					localName = localIndex == -1 ? tagTable.n3384(nameIndex) : tagTable.n3384(localIndex);
					int id = ReadNumber('=');
					FormatDefaults element = new FormatDefaults
						{
							n3386 = prefix,
							LocalName = localName,
							n1595 = transformers[ReadNumber('\n')],
						};
					elements.Add(id, element);
					rootElements.Add(element.n41FC, element);
					break;
				}
			}
			// Skips the byte after the '%' that ends the root list, before the element bodies
			// start.
			ReadByte(out value);
			while(!endOfStream)
				ReadElement();

			// The base maps are kept here so the derived pass can resolve base ids after elements
			// and attributes are replaced.
			var baseElements = elements;
			var baseAttributes = attributes;

			transformers = derivedTransformers;
			this.attributeCombiners = attributeCombiners;
			endOfStream = false;
			// bufferPosition still equals bufferLength from the end of the base stream, so the
			// next read refills from the derived stream.
			stream = derivedStream;
			ReadByte(out value);
			elements = new BoundsMap<ElementDefinition>(ReadNumber('\n'));
			ReadByte(out value);
			attributes = new BoundsMap<AttributeName>(ReadNumber('\n'));
			ReadByte(out value);
			elementGroups = new BoundsMap<ElementDefinition[]>(ReadNumber('\n'));
			ReadByte(out value);
			attributeGroups = new BoundsMap<AttributeName[]>(ReadNumber('\n'));
			while(true)
			{
				ReadByte(out value);
				if(value == '$')
					ReadDerivedElementGroup(baseElements);
				else if(value == '^')
					ReadDerivedAttributeGroup(baseAttributes);
				else break;
			}
			// Unlike the base pass, derived roots go into a plain array sized by the stream count
			// and filled in order.
			derivedRootElements = new ElementDefinition[ReadNumber('\n')];
			int count = 0;
			for(bool derivedReading = true; derivedReading; )
			{
				ReadByte(out value);
				switch(value)
				{
				case (byte) '%':
					derivedReading = false;
					break;
				case (byte) '#':
					derivedRootElements[count++] = elements[ReadNumber('\n')];
					break;
				default:
					Unread();
					int nameIndex = ReadNumber(':', '*'), localIndex = -1;
					if(LastByte == ':')
						localIndex = ReadNumber('*');
					prefix = localIndex != -1 ? tagTable.n3384(nameIndex << 24) : null;
					localName = localIndex == -1 ? tagTable.n3384(nameIndex) : tagTable.n3384(localIndex);
					int id = ReadNumber('=');
					// A derived element token adds "&baseId" after the transformer index; the base
					// id is looked up in the base pass's elements.
					NodeTransformer transformer = transformers[ReadNumber('&')];
					ElementDefinition element = new TemplateElementEx
					{
						n3386 = prefix,
						LocalName = localName,
						n1595 = transformer,
						n52FD = baseElements[ReadNumber('\n')],
					};
					elements.Add(id, element);
					derivedRootElements[count++] = element;
					break;
				}
			}
			ReadByte(out value);
			while(!endOfStream)
				ReadDerivedElement(baseElements, baseAttributes);
		}

		/// <summary>
		/// Reads one element body. The header either reopens an element already registered under
		/// '#id' or defines a new one terminated by a space. Next comes an attribute section ended
		/// by '\n', then a child section ended by '/'. A '/' in either section ends the element and
		/// consumes one more byte.
		/// </summary>
		private void ReadElement()
		{
			Tag prefix;
			Tag localName;
			byte value;
			// Returns quietly at end of stream so the caller's loop can stop.
			if(!ReadByte(out value))
				return;
			ElementDefinition element;
			if(value == '#')
				element = elements[ReadNumber(' ')];
			else
			{
				Unread();
				int nameIndex = ReadNumber(':', '*'), localIndex = -1;
				if(LastByte == ':')
					localIndex = ReadNumber('*');
				prefix = localIndex != -1 ? tagTable.n3384(nameIndex << 24) : null;
				localName = localIndex == -1 ? tagTable.n3384(nameIndex) : tagTable.n3384(localIndex);
				int id = ReadNumber('=');
				element = new FormatDefaults
				{
					n3386 = prefix,
					LocalName = localName,
					n1595 = transformers[ReadNumber(' ')],
				};
				elements.Add(id, element);
			}
			for(bool reading = true; reading; )
			{
				int nameIndex, localIndex;
				Tag attributePrefix, attributeName;
				ReadByte(out value);
				switch(value)
				{
				case (byte) '/':
					ReadByte(out value);
					return;
				case (byte) '\n':
					reading = false;
					break;
				case (byte) '^':
					element.n3388(attributeGroups[ReadNumber(' ')]);
					break;
				case (byte) '#':
					element.n3378Attribute(attributes[ReadNumber(' ')]);
					break;
				case (byte) '@':
					nameIndex = ReadNumber(' ', ':');
					localIndex = -1;
					if(LastByte == ':')
						localIndex = ReadNumber(' ');
					attributePrefix = localIndex != -1 ? tagTable.n3384(nameIndex << 24) : null;
					attributeName = localIndex == -1 ? tagTable.n3384(nameIndex) : tagTable.n3384(localIndex);
					// Shared attributes are keyed by Utils.GetHashCode of the prefix XORed with
					// the local name's hash code; the prefix is null when the token had no ':'.
					element.n3378Attribute(sharedAttributes[Utils.GetHashCode(attributePrefix) ^ attributeName.GetHashCode()]);
					break;
				default:
					Unread();
					nameIndex = ReadNumber('=', ':');
					localIndex = -1;
					if(LastByte == ':')
						localIndex = ReadNumber('=');
					attributePrefix = localIndex != -1 ? tagTable.n3384(nameIndex << 24) : null;
					attributeName = localIndex == -1 ? tagTable.n3384(nameIndex) : tagTable.n3384(localIndex);
					// A '*' after the factory index means the new attribute is also registered
					// under the id that follows, so later '#' tokens can reuse it.
					int factoryIndex = ReadNumber(' ', '*');
					AttributeName attribute = attributeFactories[factoryIndex].Invoke(attributePrefix, attributeName);
					if(LastByte == '*')
						attributes.Add(ReadNumber(' '), attribute);
					element.n3378Attribute(attribute);
					break;
				}
			}
			while(true)
			{
				ReadByte(out value);
				// Child lines are '$' for an element group id, '#' for an existing element id, or
				// a new child definition in the same "name*id=transformer" form, each ended by
				// '\n'.
				switch(value)
				{
				case (byte) '/':
					ReadByte(out value);
					return;
				case (byte) '$':
					element.n338B(elementGroups[ReadNumber('\n')]);
					continue;
				case (byte) '#':
					element.n338C(elements[ReadNumber('\n')]);
					continue;
				}
				Unread();
				int nameIndex = ReadNumber(':', '*'), localIndex = -1;
				if(LastByte == ':')
					localIndex = ReadNumber('*');
				prefix = localIndex != -1 ? tagTable.n3384(nameIndex << 24) : null;
				localName = localIndex == -1 ? tagTable.n3384(nameIndex) : tagTable.n3384(localIndex);
				int id = ReadNumber('=');
				FormatDefaults child = new FormatDefaults
					{
						n3386 = prefix,
						LocalName = localName,
						n1595 = transformers[ReadNumber('\n')],
					};
				elements.Add(id, child);
				element.n338C(child);
			}
		}

		/// <summary>
		/// Reads "groupId-size\n" and then one entry per line until '/'. The array is only added to
		/// attributeGroups when '/' is seen, so a stream that ends first leaves the group
		/// unregistered.
		/// </summary>
		private void ReadAttributeGroup()
		{
			int groupId = ReadNumber('-'), groupSize = ReadNumber('\n');
			AttributeName[] group = new AttributeName[groupSize];
			int count = 0;
			while(!endOfStream)
			{
				byte value;
				int nameIndex, localIndex;
				Tag prefix, localName;
				ReadByte(out value);
				switch(value)
				{
				case (byte) '/':
					ReadByte(out value);
					attributeGroups.Add(groupId, group);
					return;
				case (byte) '#':
					// Unlike the other cases this one skips the break, but both paths return to
					// the loop test.
					group[count++] = attributes[ReadNumber('\n')];
					continue;
				case (byte) '@':
					nameIndex = ReadNumber('\n', ':');
					localIndex = -1;
					if(LastByte == ':')
						localIndex = ReadNumber('\n');
					prefix = localIndex != -1 ? tagTable.n3384(nameIndex << 24) : null;
					localName = localIndex == -1 ? tagTable.n3384(nameIndex) : tagTable.n3384(localIndex);
					group[count++] = sharedAttributes[Utils.GetHashCode(prefix) ^ localName.GetHashCode()];
					break;
				default:
					Unread();
					nameIndex = ReadNumber('=', ':');
					localIndex = -1;
					if(LastByte == ':')
						localIndex = ReadNumber('=');
					prefix = localIndex != -1 ? tagTable.n3384(nameIndex << 24) : null;
					localName = localIndex == -1 ? tagTable.n3384(nameIndex) : tagTable.n3384(localIndex);
					int factoryIndex = ReadNumber('\n', '*');
					AttributeName attribute = attributeFactories[factoryIndex].Invoke(prefix, localName);
					if(LastByte == '*')
						attributes.Add(ReadNumber('\n'), attribute);
					group[count++] = attribute;
					break;
				}
			}
		}

		/// <summary>
		/// Element group entries are either '#id' references or new element definitions that are
		/// registered in elements and also placed in the group. The group is only added when its
		/// closing '/' is read.
		/// </summary>
		private void ReadElementGroup()
		{
			int groupId = ReadNumber('-'), groupSize = ReadNumber('\n');
			ElementDefinition[] group = new ElementDefinition[groupSize];
			int count = 0;
			while(!endOfStream)
			{
				byte value;
				ReadByte(out value);
				switch(value)
				{
				case (byte) '#':
					group[count++] = elements[ReadNumber('\n')];
					continue;
				case (byte) '/':
					ReadByte(out value);
					elementGroups.Add(groupId, group);
					return;
				}
				Unread();
				int nameIndex = ReadNumber(':', '*'), localIndex = -1;
				if(LastByte == ':')
					localIndex = ReadNumber('*');
				Tag prefix = localIndex != -1 ? tagTable.n3384(nameIndex << 24) : null;
				Tag localName = localIndex == -1 ? tagTable.n3384(nameIndex) : tagTable.n3384(localIndex);
				int id = ReadNumber('=');
				FormatDefaults element = new FormatDefaults
					{
						n3386 = prefix,
						LocalName = localName,
						n1595 = transformers[ReadNumber('\n')],
					};
				elements.Add(id, element);
				group[count++] = element;
			}
		}

		/// <summary>
		/// Same layout as ReadElement, but new elements are TemplateElementEx linked through n52FD
		/// to a base element. Attributes are built by combiners from a base attribute rather than
		/// by factories.
		/// </summary>
		private void ReadDerivedElement(BoundsMap<ElementDefinition> baseElements, BoundsMap<AttributeName> baseAttributes)
		{
			Tag prefix;
			Tag localName;
			byte value;
			if(!ReadByte(out value))
				return;
			ElementDefinition element;
			if(value == '#')
				element = elements[ReadNumber(' ')];
			else
			{
				Unread();
				int nameIndex = ReadNumber(':', '*'), localIndex = -1;
				if(LastByte == ':')
					localIndex = ReadNumber('*');
				prefix = localIndex != -1 ? tagTable.n3384(nameIndex << 24) : null;
				localName = localIndex == -1 ? tagTable.n3384(nameIndex) : tagTable.n3384(localIndex);
				int id = ReadNumber('=');
				// The transformer index is read here, before the initializer, because the
				// initializer lists n52FD first; this keeps the stream order "transformer&baseId
				// ".
				NodeTransformer transformer = transformers[ReadNumber('&')];
				element = new TemplateElementEx
				{
					n52FD = baseElements[ReadNumber(' ')],
					n3386 = prefix,
					LocalName = localName,
					n1595 = transformer,
				};
				elements.Add(id, element);
			}
			for(bool reading = true; reading; )
			{
				int nameIndex, localIndex;
				Tag attributePrefix, attributeName;
				ReadByte(out value);
				switch(value)
				{
				case (byte) '/':
					ReadByte(out value);
					return;
				case (byte) '\n':
					reading = false;
					break;
				case (byte) '^':
					element.n3388(attributeGroups[ReadNumber(' ')]);
					break;
				case (byte) '#':
					element.n3378Attribute(attributes[ReadNumber(' ')]);
					break;
				case (byte) '@':
					nameIndex = ReadNumber(' ', ':');
					localIndex = -1;
					if(LastByte == ':')
						localIndex = ReadNumber(' ');
					attributePrefix = localIndex != -1 ? tagTable.n3384(nameIndex << 24) : null;
					attributeName = localIndex == -1 ? tagTable.n3384(nameIndex) : tagTable.n3384(localIndex);
					element.n3378Attribute(sharedAttributes[Utils.GetHashCode(attributePrefix) ^ attributeName.GetHashCode()]);
					break;
				default:
					Unread();
					nameIndex = ReadNumber('=', ':');
					localIndex = -1;
					if(LastByte == ':')
						localIndex = ReadNumber('=');
					attributePrefix = localIndex != -1 ? tagTable.n3384(nameIndex << 24) : null;
					attributeName = localIndex == -1 ? tagTable.n3384(nameIndex) : tagTable.n3384(localIndex);
					// A derived attribute token is "name=combiner[*id]&baseAttributeId ". An
					// attributeId of -1 marks the case with no '*', which is then not registered.
					int combinerIndex = ReadNumber('&', '*');
					int attributeId = -1;
					if(LastByte == '*')
						attributeId = ReadNumber('&');
					var baseAttribute = baseAttributes[ReadNumber(' ')];
					// The combiner gets the new name parts and the base attribute found by id in
					// the base pass's attributes.
					var attribute = attributeCombiners[combinerIndex].Invoke(attributePrefix, attributeName, baseAttribute);
					if(attributeId >= 0)
						attributes.Add(attributeId, attribute);
					element.n3378Attribute(attribute);
					break;
				}
			}
			while(true)
			{
				ReadByte(out value);
				switch(value)
				{
				case (byte) '/':
					ReadByte(out value);
					return;
				case (byte) '$':
					element.n338B(elementGroups[ReadNumber('\n')]);
					continue;
				case (byte) '#':
					element.n338C(elements[ReadNumber('\n')]);
					continue;
				}
				Unread();
				int nameIndex = ReadNumber(':', '*'), localIndex = -1;
				if(LastByte == ':')
					localIndex = ReadNumber('*');
				prefix = localIndex != -1 ? tagTable.n3384(nameIndex << 24) : null;
				localName = localIndex == -1 ? tagTable.n3384(nameIndex) : tagTable.n3384(localIndex);
				int id = ReadNumber('=');
				NodeTransformer transformer = transformers[ReadNumber('&')];
				ElementDefinition child = new TemplateElementEx
				{
					n3386 = prefix,
					LocalName = localName,
					n1595 = transformer,
					n52FD = baseElements[ReadNumber('\n')],
				};
				elements.Add(id, child);
				element.n338C(child);
			}
		}

		/// <summary>
		/// Reads a derived attribute group with the same framing as ReadAttributeGroup, using
		/// combiner entries of the form "name=combiner[*id]&amp;baseId\n".
		/// </summary>
		private void ReadDerivedAttributeGroup(BoundsMap<AttributeName> baseAttributes)
		{
			int groupId = ReadNumber('-');
			int groupSize = ReadNumber('\n');
			AttributeName[] group = new AttributeName[groupSize];
			int count = 0;
			while(!endOfStream)
			{
				byte value;
				int nameIndex, localIndex;
				Tag prefix, localName;
				ReadByte(out value);
				switch(value)
				{
				case (byte) '/':
					ReadByte(out value);
					attributeGroups.Add(groupId, group);
					return;
				case (byte) '#':
					group[count++] = attributes[ReadNumber('\n')];
					break;
				case (byte) '@':
					nameIndex = ReadNumber('\n', ':');
					localIndex = -1;
					if(LastByte == ':')
						localIndex = ReadNumber('\n');
					prefix = localIndex != -1 ? tagTable.n3384(nameIndex << 24) : null;
					localName = localIndex == -1 ? tagTable.n3384(nameIndex) : tagTable.n3384(localIndex);
					group[count++] = sharedAttributes[Utils.GetHashCode(prefix) ^ localName.GetHashCode()];
					break;
				default:
					Unread();
					nameIndex = ReadNumber('=', ':');
					localIndex = -1;
					if(LastByte == ':')
						localIndex = ReadNumber('=');
					prefix = localIndex != -1 ? tagTable.n3384(nameIndex << 24) : null;
					localName = localIndex == -1 ? tagTable.n3384(nameIndex) : tagTable.n3384(localIndex);
					int combinerIndex = ReadNumber('&', '*');
					int attributeId = -1;
					if(LastByte == '*')
						attributeId = ReadNumber('&');
					var baseAttribute = baseAttributes[ReadNumber('\n')];
					var attribute = attributeCombiners[combinerIndex].Invoke(prefix, localName, baseAttribute);
					if(attributeId >= 0)
						attributes.Add(attributeId, attribute);
					group[count++] = attribute;
					break;
				}
			}
		}

		/// <summary>
		/// Reads a derived element group with the same framing as ReadElementGroup; new entries
		/// carry "&amp;baseId" resolved against the base pass's elements.
		/// </summary>
		private void ReadDerivedElementGroup(BoundsMap<ElementDefinition> baseElements)
		{
			int groupId = ReadNumber('-'), groupSize = ReadNumber('\n');
			ElementDefinition[] group = new ElementDefinition[groupSize];
			int count = 0;
			while(!endOfStream)
			{
				byte value;
				ReadByte(out value);
				switch(value)
				{
				case (byte) '#':
					group[count++] = elements[ReadNumber('\n')];
					continue;
				case (byte) '/':
					ReadByte(out value);
					elementGroups.Add(groupId, group);
					return;
				}
				Unread();
				int nameIndex = ReadNumber(':', '*'), localIndex = -1;
				if(LastByte == ':')
					localIndex = ReadNumber('*');
				Tag prefix = localIndex != -1 ? tagTable.n3384(nameIndex << 24) : null;
				Tag localName = localIndex == -1 ? tagTable.n3384(nameIndex) : tagTable.n3384(localIndex);
				int id = ReadNumber('=');
				// This read comes before the initializer so the transformer index is consumed
				// ahead of the base id that follows '&'.
				NodeTransformer transformer = transformers[ReadNumber('&')];
				TemplateElementEx element = new TemplateElementEx
				{
					n3386 = prefix,
					LocalName = localName,
					n1595 = transformer,
					n52FD = baseElements[ReadNumber('\n')],
				};
				elements.Add(id, element);
				group[count++] = element;
			}
		}
	}
}
