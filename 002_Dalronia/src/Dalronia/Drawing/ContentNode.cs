/*
 * Describes one entry in a tree of titled nodes. Each node carries a title, font style, colour,
 * open flag, owning page set, a parent DrawingFactory and its own StyleCollection of children
 * built against the same document. Identity comes only from a serial number drawn from that
 * document when the node is built, so equality and hashing ignore every other field.
 */
using System;
using Dalronia.Publisher.Rendering;
using Dalronia.Publisher.Rendering.Collections;
using Dalronia.Drawing.Colors;

namespace Dalronia.Drawing
{
	namespace Destinations
	{
		internal class ContentNode : IEquatable<ContentNode>
		{
			private readonly DrawingFactory parent;

			private readonly StyleCollection children;

			private readonly bool open;

			private readonly string title;

			private readonly ColorValue color;

			private readonly FontStyle2 style;

			private readonly Dalronia.Publisher.Paging.PageSet owner;

			private readonly int tag;

			public ContentNode(string title, FontStyle2 style, ColorValue color, Dalronia.Publisher.Paging.PageSet owner, DrawingFactory parent, bool open, Document2 document)
			{
				this.title = title;
				this.color = color;
				this.style = style;
				this.owner = owner;
				this.parent = parent;
				this.open = open;
				// Reads the document's counter and then increments it. With serial at 5, this node
				// gets tag 5 and the next node built on the same document gets 6. The document
				// must not be null.
				this.tag = document.serial++;
				this.children = new StyleCollection(document);
			}

			public string Title
			{
				get
				{
					return this.title;
				}
			}

			public ColorValue Color
			{
				get
				{
					return this.color;
				}
			}

			public FontStyle2 Style
			{
				get
				{
					return this.style;
				}
			}

			public bool IsOpen
			{
				get
				{
					return this.open;
				}
			}

			public DrawingFactory Parent
			{
				get
				{
					return this.parent;
				}
			}

			public StyleCollection Items
			{
				get
				{
					return this.children;
				}
			}

			public Dalronia.Publisher.Paging.PageSet Owner
			{
				get
				{
					return this.owner;
				}
			}

			/// <summary>
			/// Two nodes match whenever their tags match, even if their titles, colours or children
			/// differ.
			/// </summary>
			public bool Equals(ContentNode obj)
			{
				if (ReferenceEquals(obj, null))
				{
					return false;
				}
				else
				{
					return this.tag == obj.tag;
				}
			}

			public override bool Equals(object obj)
			{
				return this.Equals(obj as ContentNode);
			}

			public override int GetHashCode()
			{
				return this.tag;
			}

			public override String ToString()
			{
				return this.title;
			}
		}
	}
}
