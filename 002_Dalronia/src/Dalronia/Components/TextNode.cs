using System;
using Dalronia.Xml;
using Dalronia.Xml.Collections;
using System.Xml;
using System.Collections.Generic;

namespace Dalronia.Components
{
	/// <summary>
	/// Класс текстового аргумента тэга.
	/// </summary>
	internal class TextNode : ElementNode
	{
		/// <summary>
		/// Свойства текста.
		/// </summary>
		public enum TextFlags
		{
			/// <summary>
			/// Values are powers of two, so flags can be combined.
			/// </summary>
			None = 0, Option1 = 1, Option2 = 2, Option4 = 4, Option8 = 8
		}
		/// <summary>
		/// Текст.
		/// </summary>
		private string text;
		/// <summary>
		/// Вид символов.
		/// </summary>
		internal readonly TextRunContainer.CharClass kind;
		private TextFlags flags;

		/// <summary>
		/// Создает исходный аргумент с указанными параметрами.
		/// </summary>
		/// <param name="name">Имя тэга.</param>
		/// <param name="parent">Родительский тэг.</param>
		public TextNode(Dalronia.Xml.QualifiedName name, Dalronia.Xml.IXmlNode parent, Dalronia.Xml.XmlTree tree, string text, TextRunContainer.CharClass kind) :
			base(name, parent, tree)
		{
			this.text = text;
			this.kind = kind;
		}
		/// <summary>
		/// Текст в аргументе.
		/// </summary>
		public virtual string Text
		{
			get
			{
				return text;
			}
			set
			{
				text = value;
			}
		}
		public override string ToString()
		{
			return text;
		}
		public override void WriteTo(XmlWriter writer, IDictionary<string, string> namespaces)
		{
			// Only the text is written, as escaped character data, and the namespaces are not
			// used.
			writer.WriteString(text);
		}
		public TextFlags Flags
		{
			get
			{
				return flags;
			}
			set
			{
				flags = value;
			}
		}
	}
}
