namespace Dalronia.Xml
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using Dalronia.Collections;
	using Dalronia.Publisher;
	using NameComparer = Dalronia.Utils;

	/// <summary>
	/// <![CDATA[Класс описывает XML-элемент шаблона.]]>
	/// </summary>
	public partial class QualifiedName : IEquatable<QualifiedName>
	{
		/// <summary>
		/// <![CDATA[Префикс пространства имён XML документа.]]>
		/// </summary>
		private Tag prefix;

		/// <summary>
		/// <![CDATA[Имя XML элемента.]]>
		/// </summary>
		private readonly Tag localName;

		/// <summary>
		/// <![CDATA[Для этого элемента допустимы только дочерние из children.]]>
		/// </summary>
		private bool childrenFixed;

		/// <summary>
		/// <![CDATA[Коллекция XML элементов, которые допустимо применять
		/// в качестве дочерних.]]>
		/// </summary>
		private Cache<QualifiedName> children;

		/// <summary>
		/// <![CDATA[Атрибуты каркасного элемента.]]>
		/// </summary>
		internal Cache<AttributeFactory> annotations;

		/// <summary>
		/// Инициализирует новый экземпляр класса <see cref="QualifiedName" />.
		/// </summary>
		/// <param name="prefix">Префикс пространства имён XML документа.</param>
		/// <param name="localName">Имя XML элемента.</param>
		/// <param name="annotations">Атрибуты каркасного элемента.</param>
		public QualifiedName(Tag prefix, Tag localName, Cache<AttributeFactory> annotations)
		{
			this.prefix = prefix;
			this.localName = localName;
			// The annotation cache may be null here, and AddAnnotation creates it on first use.
			// The child list starts null and unfixed.
			this.annotations = annotations;
		}

		/// <summary>
		/// <![CDATA[Получает префикс пространства имён XML документа.]]>
		/// </summary>
		/// <value>Префикс пространства имён XML документа.</value>
		public Tag Namespace
		{
			get { return this.prefix; }
			set { this.prefix = value; }
		}

		/// <summary>
		/// <![CDATA[Получает имя XML элемента.]]>
		/// </summary>
		/// <value>Имя XML элемента.</value>
		public Tag LocalName
		{
			get { return this.localName; }
		}

		/// <summary>
		/// Indicates whether the current instance is equal to the specified element.
		/// </summary>
		/// <param name="other">An element to compare with this instance.</param>
		/// <returns><c>true</c> if the current instance is equal to the other parameter;
		/// otherwise <c>false</c>.</returns>
		public bool Equals(QualifiedName other)
		{
			if (ReferenceEquals(other, null))
				return false;
			return this.localName.Equals(other.localName) && NameComparer.Equals(this.prefix, other.prefix);
		}

		/// <summary>
		/// Indicates whether the current instance is equal to the specified element.
		/// </summary>
		/// <param name="obj">An element to compare with this instance.</param>
		/// <returns><c>true</c> if the current instance is equal to the other parameter;
		/// otherwise <c>false</c>.</returns>
		public override bool Equals(object obj)
		{
			// Any object that is not a QualifiedName, including null, becomes null here and so
			// compares unequal.
			return this.Equals(obj as QualifiedName);
		}

		/// <summary>
		/// <![CDATA[Возвращает хэш код для элемента XSD-схемы.]]>
		/// </summary>
		/// <returns><![CDATA[The hashcode of element.]]></returns>
		public override int GetHashCode()
		{
			// HashKey repeats this formula, so change the two together and keep them over the same
			// parts Equals compares.
			return NameComparer.GetHashCode(prefix) ^ localName.GetHashCode();
		}

		/// <summary>
		/// <![CDATA[Получает значение хэш кода для текущего элемента.]]>
		/// </summary>
		/// <value><![CDATA[Значение хэш кода для текущего элемента.]]></value>
		public int HashKey
		{
			get { return NameComparer.GetHashCode(this.prefix) ^ this.localName.GetHashCode(); }
		}

		/// <summary>
		/// <![CDATA[Получает значение хэш кода для имени текущего элемента.]]>
		/// </summary>
		/// <value>
		/// <![CDATA[Значение хэш кода для имени текущего элемента.]]>
		/// </value>
		public int LocalNameId
		{
			get { return this.localName.Length; }
		}

		/// <summary>
		/// The numeric code of the local name (as LocalNameId), under the names the layout code uses.
		/// </summary>
		public int Code
		{
			get { return this.localName.Code; }
		}

		public int Id
		{
			get { return this.localName.Code; }
		}

		public int Key
		{
			get { return this.localName.Code; }
		}

		/// <summary>
		/// Определяет, равны ли между собой указанные объекты.
		/// </summary>
		/// <param name="left"><![CDATA[Первый элемент для сравнения.]]></param>
		/// <param name="right"><![CDATA[Второй элемент для сравнения.]]></param>
		/// <returns>
		/// <![CDATA[Значение true, если первый и второй объект равны, если же нет - значение false.]]>
		/// </returns>
		public static bool operator ==(QualifiedName left, QualifiedName right)
		{
			return NameComparer.Equals(left, right);
		}

		/// <summary>
		/// Определяет, не равны ли указанные значения друг другу.
		/// </summary>
		/// <param name="left"><![CDATA[Первый элемент для сравнения.]]></param>
		/// <param name="right"><![CDATA[Второй элемент для сравнения.]]></param>
		/// <returns>
		/// <![CDATA[true, если параметр first и second не равны, если же равны - false.]]>
		/// </returns>
		public static bool operator !=(QualifiedName left, QualifiedName right)
		{
			return !NameComparer.Equals(left, right);
		}

		/// <summary>
		/// Преобразует узел XML документа в строку, которая содержит имя узла.
		/// </summary>
		/// <returns>Строка, содержащая имя узла.</returns>
		public override string ToString()
		{
			// Only the local name is printed, so names that differ only by prefix print the same.
			return this.localName.ToString();
		}

		/// <summary>
		/// Creates the node of an element of this definition and adds it to the parent's children
		/// (a plain element node here; the definitions of each format make their own nodes).
		/// </summary>
		public virtual IXmlNode CreateNode(IXmlNode parent, System.Xml.IXmlLineInfo lineInfo, XmlTree tree)
		{
			IXmlNode node = new ElementNode(this, parent, tree);
			if (parent != null)
				parent.Children.Add(node);
			return node;
		}

		/// <summary>
		/// Adds a text node under the parent; the base keeps no text.
		/// </summary>
		public virtual void AddText(string text, bool isWhiteSpace, IXmlNode parent, System.Xml.IXmlLineInfo lineInfo, XmlTree tree)
		{
		}

		/// <summary>
		/// AddText under the name the generated-content builders call it by.
		/// </summary>
		public void AppendText(string text, bool isWhiteSpace, IXmlNode parent, System.Xml.IXmlLineInfo lineInfo, XmlTree tree)
		{
			AddText(text, isWhiteSpace, parent, lineInfo, tree);
		}

		/// <summary>
		/// Puts a node that was made outside the parser (a generated child) under its parent.
		/// </summary>
		public void AppendNode(IXmlNode node, System.Xml.IXmlLineInfo lineInfo, XmlTree tree)
		{
			if (node.Parent != null)
				node.Parent.Children.Add(node);
		}

		/// <summary>
		/// <![CDATA[Добавляет разрешенный дочерний элемент.]]>
		/// </summary>
		/// <param name="child"><![CDATA[Дочерний элемент.]]></param>
		/// <exception cref="System.InvalidOperationException">Invalid operation.</exception>
		public void AddChild(QualifiedName child)
		{
			if (this.childrenFixed)
				throw new InvalidOperationException();
			if (ReferenceEquals(this.children, null))
				this.children = new Cache<QualifiedName>(3);
			// A null child throws here, because its hash code is read to form the key.
			this.children.Set(child.GetHashCode(), child);
		}

		/// <summary>
		///   Добавляет разрешенные дочерние элементы.
		/// </summary>
		/// <param name="items"><![CDATA[Дочерние элементы.]]></param>
		/// <exception cref="System.InvalidOperationException">Invalid operation.</exception>
		public void AddChildren(params QualifiedName[] items)
		{
			if (this.childrenFixed)
				throw new InvalidOperationException();
			if (ReferenceEquals(this.children, null))
				this.children = new Cache<QualifiedName>(items.Length);
			foreach (QualifiedName child in items)
				if (child != null)
					this.AddChild(child);
		}

		/// <summary>
		///   Добавляет разрешенные дочерние элементы.
		/// </summary>
		/// <param name="items"><![CDATA[Дочерние элементы или их коллекции.]]></param>
		/// <exception cref="System.InvalidOperationException">Invalid operation.</exception>
		public void AddChildren(params object[] items)
		{
			// Calls whose arguments are all QualifiedName bind to the typed overload, and mixed
			// arguments or collections come here.
			if (this.childrenFixed)
				throw new InvalidOperationException();
			if (ReferenceEquals(this.children, null))
				this.children = new Cache<QualifiedName>(items.Length);
			// A null item is not a QualifiedName, so it goes to the enumerable branch, where the
			// foreach throws. A non-enumerable item or an enumerated non-QualifiedName throws
			// InvalidCastException.
			foreach (object child in items)
				if (child is QualifiedName)
					this.AddChild((QualifiedName)child);
				else
					foreach (QualifiedName item in (IEnumerable)child)
						this.AddChild(item);
		}

		/// <summary>
		/// <![CDATA[Получает разрешенный дочерний XML элемент из текущего.]]>
		/// </summary>
		/// <param name="prefix"><![CDATA[Префикс пространства имён XML документа.]]></param>
		/// <param name="localName"><![CDATA[Имя XML элемента.]]></param>
		/// <returns><![CDATA[The allowed child element.]]></returns>
		public virtual QualifiedName FindChild(Tag prefix, Tag localName)
		{
			if (this.children != null)
			{
				QualifiedName child;
				// A null localName adds zero to the key, but a null prefix throws because its
				// Length is read.
				if (this.children.TryGetValue(prefix.Length + (localName == null ? 0 : localName.Length), out child))
					return child;
			}
			return null;
		}

		/// <summary>
		/// <![CDATA[Добавляет атрибут каркасного элемента в текущий элемент.]]>
		/// </summary>
		/// <param name="attribute"><![CDATA[Атрибут.]]></param>
		public void AddAnnotation(AttributeFactory attribute)
		{
			// Annotations have no fixed flag, so they can be added at any time; the cache starts
			// with room for 10.
			if (ReferenceEquals(this.annotations, null))
				this.annotations = new Cache<AttributeFactory>(10);
			this.annotations.Set(attribute.GetHashCode(), attribute);
		}

		/// <summary>
		/// Добавляет разрешенные атрибуты для текущего элемента.
		/// </summary>
		/// <param name="items">Атрибуты.</param>
		public void AddAnnotations(params AttributeFactory[] items)
		{
			// A null array is ignored, but a null element throws in AddAnnotation when its hash
			// code is read.
			if (!ReferenceEquals(items, null))
				foreach (AttributeFactory attribute in items)
					this.AddAnnotation(attribute);
		}

		/// <summary>
		/// Добавляет разрешенные атрибуты для текущего элемента.
		/// </summary>
		/// <param name="items">Атрибуты или их коллекции.</param>
		public void AddAnnotations(params object[] items)
		{
			// Unlike the typed overload, a null array or a null element throws here, since null is
			// not an AttributeFactory and fails as an enumerable.
			foreach (object attribute in items)
				if (attribute is AttributeFactory)
					this.AddAnnotation((AttributeFactory)attribute);
				else foreach (AttributeFactory item in (IEnumerable)attribute)
					this.AddAnnotation(item);
		}

		/// <summary>
		/// <![CDATA[Returns stored attribute with specified name.]]>
		/// </summary>
		/// <param name="prefix"><![CDATA[The name prefix.]]></param>
		/// <param name="localName"><![CDATA[The attribute name.]]></param>
		/// <returns><![CDATA[The attribute.]]></returns>
		public AttributeFactory FindAttribute(Tag prefix, Tag localName)
		{
			if (this.annotations != null)
			{
				AttributeFactory attribute;
				// Uses the same key as FindChild: a null localName counts as zero and a null
				// prefix throws.
				if (this.annotations.TryGetValue(prefix.Length + (localName == null ? 0 : localName.Length), out attribute))
					return attribute;
			}
			return null;
		}
	}
}
