namespace Dalronia.Publisher.Paging
{
	using BoundingBox = Dalronia.BoundingBox;
	/// <summary>
	/// This enum has no explicit values, so it counts from 0 in declaration order; inserting a
	/// member shifts every later value, and its numbers do not match LegacyFormat (for example Xaml
	/// is 5 here but Image is 6).
	/// </summary>
	internal enum SourceFormat
	{
		/// <summary>Model source object to create the target with XSLT transformation.</summary>
		[System.Obsolete("XSLT sources are obsolete. Use Source.ApplyXSLT methods instead.")]
		Xslt,

		Pdf,

		Html,

		Text,

		Xml,

		Xaml,

		/// <summary>
		/// Image where text is not rendered.
		/// </summary>
		Image,
		Word2007DocX,

		Excel2007XlsX,

		Rtf,

		PowerPoint2007PptX,

		/// <summary>
		/// Scalable Vector Graphics — Vector graphic image format.
		/// </summary>
		Svg,

		MHT,

		Unknown,
	}

	internal interface IProcessor : INamedItem
	{
		/// <summary>
		/// Tags that will be considered as linking (HREF) points.
		/// </summary>
		[Dalronia.CodeMarkers.Untracked]
		Dalronia.Collections.TagMap<Tag, Tag> Mappings
		{
			get;
		}

		[Dalronia.CodeMarkers.Tracked]
		Dalronia.Xml.QualifiedName[] Attachments
		{
			get;
		}

		[Dalronia.CodeMarkers.Untracked]
		PageSet Process([Dalronia.CodeMarkers.Tracked] Dalronia.Xml.IXmlNode node, [Dalronia.CodeMarkers.Untracked] Dalronia.Xml.Styles.StyleSheet styleSheet, [Dalronia.CodeMarkers.Tracked] Dalronia.Publisher.Rendering.IRenderContext context, [Dalronia.CodeMarkers.Tracked] Log log, [Dalronia.CodeMarkers.Untracked] BoundingBox bounds);
	}

	internal interface IStreamProcessor : INamedItem
	{
		string[] Extensions
		{
			get;
		}

		[Dalronia.CodeMarkers.Untracked]
		PageSet Process([Dalronia.CodeMarkers.Tracked] Dalronia.IO.Resource source, [Dalronia.CodeMarkers.Tracked] Dalronia.Publisher.Rendering.IRenderContext context, [Dalronia.CodeMarkers.Tracked] Log log, [Dalronia.CodeMarkers.Untracked] BoundingBox bounds);
	}

	internal interface IDestinationHolder
	{
		Dalronia.Publisher.Rendering.StateTrackingCanvas Dest
		{
			get;
			set;
		}

		BoundingBox BBox
		{
			get;
		}
	}

	internal interface INamedItem
	{
		/// <summary>Returns friendly name of this source.</summary>
		[Dalronia.CodeMarkers.Tracked]
		string Name
		{
			get;
		}

		bool IsEnabled
		{
			get;
		}

		string[] Aliases
		{
			get;
		}
	}
}
