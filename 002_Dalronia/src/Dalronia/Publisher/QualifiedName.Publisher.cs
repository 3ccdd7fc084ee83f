namespace Dalronia.Xml
{
	using System;
	using Dalronia.Publisher;

	/// <summary>
	/// The half of QualifiedName that takes its allowed children from a DocumentPublisher's index
	/// (moved unchanged from Xml/QualifiedName.cs, so that the name table builds without the
	/// publisher).
	/// </summary>
	public partial class QualifiedName
	{
		/// <summary>
		/// <![CDATA[Добавляет разрешенные дочерние элементы.]]>
		/// </summary>
		/// <param name="publisher"><![CDATA[Публикатор, индекс которого задаёт разрешённые дочерние элементы.]]></param>
		/// <exception cref="System.InvalidOperationException">Invalid operation.</exception>
		public void AttachPublisher(DocumentPublisher publisher)
		{
			// Replacement is allowed only while no child has been added; an empty cache may still
			// be replaced.
			if (this.children != null && this.children.Count > 0)
				throw new InvalidOperationException();
			this.children = publisher.rootIndex;
			// From here on, AddChild and both AddChildren overloads throw, so the allowed children
			// come only from the publisher's index.
			this.childrenFixed = true;
		}
	}
}
