/*
 * Walks the children of a w:pict element up to its closing tag and hands each VML shape, group or
 * binary-data child to its own reader. The last shape and binary data are kept for the getters.
 * listDepth on the shared reader is raised while this runs and lowered on exit. The getters return
 * default objects when the picture has no such child.
 */
namespace Dalronia.WordML {
	internal class PictureReader {
		public PictureReader(WordMlReader reader, FoWriter auxWriter, FoWriter writer, ParagraphProperties paragraphProperties) {
			InitializePictureState();
			ReadPictureContent(reader, auxWriter, writer, paragraphProperties);
		}
		protected void ReadPictureContent(WordMlReader reader, FoWriter auxWriter, FoWriter writer, ParagraphProperties paragraphProperties) {
			reader.listDepth++;
			reader.MoveToElement();
			if (!reader.IsEmptyElement) {
				bool hasMore = reader.Read();
				// Shape and group handlers get no Read call here, so each must move the reader
				// past its node. Binary data and unknown nodes advance explicitly.
				while (hasMore && (reader.NodeType != System.Xml.XmlNodeType.EndElement || !reader.Name.Equals("w:pict"))) {
					switch (reader.Name) {
						case "v:shapetype":
							new VmlShapeCollector(reader, auxWriter, writer);
							break;
						case "v:shape":
							shape = new VmlShapeConverter2(reader, auxWriter, writer, paragraphProperties);
							break;
						case "w:binData":
							binaryData = new BinaryData2(reader);
							hasMore = reader.Read();
							break;
						case "v:group":
							new FloatingShapeWriter(reader, auxWriter, writer, paragraphProperties);
							break;
						case "v:arc":
						case "v:line":
						case "v:rect":
						case "v:oval":
						case "v:polyline":
						case "v:roundrect":
							new VmlShapeConverter(reader, auxWriter, writer, paragraphProperties);
							break;
						default:
							hasMore = reader.Read();
							break;
					}
				}
			}
			reader.listDepth--;
		}
		public BinaryData2 GetBinaryData() {
			return binaryData;
		}
		public VmlShapeConverter2 GetShape() {
			return shape;
		}
		public VmlLineConverter GetShapeDefaults() {
			return shapeDefaults;
		}
		protected void InitializePictureState() {
			binaryData = new BinaryData2();
			shape = new VmlShapeConverter2();
			shapeDefaults = new VmlLineConverter();
		}
		private BinaryData2 binaryData;
		private VmlShapeConverter2 shape;
		private VmlLineConverter shapeDefaults;
	}
}
