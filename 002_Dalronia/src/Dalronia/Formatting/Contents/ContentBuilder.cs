/*
 * Groups what content formatting needs for one source element: the segment list, the formatter
 * context, an optional settings node, a dirty flag and a map from tags to elements. Positions
 * created here receive the builder itself, so they can read this shared state.
 */
using Dalronia.Collections;
using Dalronia.Core.Codes;
using Dalronia.Formatting.Contents.Positions;
using Dalronia.Publisher;
using Dalronia.Xml;

#pragma warning disable 0169

namespace Dalronia.Formatting.Contents
{
	using FieldMarker = Dalronia.CodeMarkers.TrackedAttribute;
	public class ContentBuilder
	{
		internal SegmentList<ContentRegions.AlternativeSelector> contentSegments;

		internal	ContentElement			source;
		private	IXmlNode			xmlSettings;
		[FieldMarker]		internal	ContentFormatter			context;

		private bool			isDirty;

		/// <summary>
		/// Each builder gets its own number style instance when it is constructed.
		/// </summary>
		internal PageNumber.NumberStyle		publisherInfo = new PageNumber.DecimalStyle (0, null, null);

		internal ChainedDictionary<Tag, ContentElement> tagMap = new ChainedDictionary<Tag, ContentElement> ();
		// ***********************************
		public ContentBuilder (ContentFormatter context, ContentElement source, SegmentList<ContentRegions.AlternativeSelector> contentSegments)
		{
			this.context = context;
			this.source = source;
			this.contentSegments = contentSegments;
		}

		public void MapTag(ContentElement element, Tag tag)
		{
			tagMap.Add (tag, element);
		}

		public CompositePosition CreatePositions ()
		{
			// Each call returns a new position object bound to this builder.
			return new CompositePosition (this);
		}

		// ***********************************
		public IXmlNode XmlSettings
		{
			get { return xmlSettings; }
			set { xmlSettings = value; }
		}

		public bool IsDirty
		{
			get { return isDirty; }
			set { isDirty = value; }
		}

		public ContentElement Source
		{
			get { return source; }
		}
	}
}
