using Dalronia.Collections;
using Dalronia.IO;
using Dalronia.Publisher.Layout;
using Dalronia.Publisher.Rendering;
using Dalronia.Xml;
using PageBounds = Dalronia.BoundingBox;

namespace Dalronia.Publisher
{
	/// <summary>
	/// An input format that DocumentPublisher finds by its name.
	/// </summary>
	public interface INamed
	{
		/// <summary>The name the format is registered and looked up under.</summary>
		string Name
		{
			get;
		}

		bool CanExport
		{
			get;
		}
	}

	/// <summary>
	/// An input format that reads a whole data source (a binary or text file) and lays out its
	/// pages. DocumentPublisher finds it by the source's extension or MIME type, or tries each in
	/// turn.
	/// </summary>
	public interface IDataStep : INamed
	{
		string[] Extensions
		{
			get;
		}

		string[] MimeTypes
		{
			get;
		}

		PageBuilder Process(DataSource source, IProcessingContext context, Log log, PageBounds bounds);
	}

	/// <summary>
	/// An input format for an XML tree: DocumentPublisher hands it the trees whose root element is
	/// one of its handlers, and merges its namespace mappings into the parser's table.
	/// </summary>
	public interface ITransformStep : INamed
	{
		ChainedDictionary<Tag, Tag> TagMap2
		{
			get;
		}

		QualifiedName[] Handlers
		{
			get;
		}

		PageBuilder Process(IXmlNode node, Dalronia.Xml.Styles.StyleSheet styleSheet, IProcessingContext context, Log log, PageBounds bounds);
	}
}
