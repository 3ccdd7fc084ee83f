/*
 * Holds string constants for Open Packaging Conventions packages: MIME content types for parts,
 * grouped by the format that uses them, XML namespace URIs for part markup, and relationship type
 * URIs. No code runs here. Every member is const, so the compiler copies each value into every
 * assembly that uses it. If a value changes here, those assemblies must be rebuilt to see the
 * change.
 */
namespace App.Packaging {

    /// <summary>
    /// These content types are shared by all package kinds: plain XML, relationships, core and
    /// extended properties, theme, custom XML properties and embedded OLE objects. The last three
    /// are the MIME types of the older binary Excel, Word and PowerPoint formats.
    /// </summary>
    public static class CommonContentTypes {
        public const string Xml = "application/xml";
        public const string RelationshipsContentType = "application/vnd.openxmlformats-package.relationships+xml";
        public const string CorePropertiesContentType = "application/vnd.openxmlformats-package.core-properties+xml";
        public const string ExtendedPropertiesContentType = "application/vnd.openxmlformats-officedocument.extended-properties+xml";
        public const string ThemeContentType = "application/vnd.openxmlformats-officedocument.theme+xml";
        public const string CustomXmlPropertiesContentType = "application/vnd.openxmlformats-officedocument.customXmlProperties+xml";
        public const string OleObjectContentType = "application/vnd.openxmlformats-officedocument.oleObject";
        public const string LegacyExcelContentType = "application/vnd.ms-excel";
        public const string LegacyWordContentType = "application/msword";
        public const string LegacyPowerPointContentType = "application/vnd.ms-powerpoint";
    }

    /// <summary>
    /// WorkbookContentType is the type of the workbook's main part. The other constants are the
    /// types of the styles, worksheet, shared strings, data connections and external link parts
    /// that belong to it.
    /// </summary>
    public static class SpreadsheetContentTypes {
        public const string WorkbookContentType = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet.main+xml";
        public const string StylesContentType = "application/vnd.openxmlformats-officedocument.spreadsheetml.styles+xml";
        public const string WorksheetContentType = "application/vnd.openxmlformats-officedocument.spreadsheetml.worksheet+xml";
        public const string SharedStringsContentType = "application/vnd.openxmlformats-officedocument.spreadsheetml.sharedStrings+xml";
        public const string ConnectionsContentType = "application/vnd.openxmlformats-officedocument.spreadsheetml.connections+xml";
        public const string ExternalLinkContentType = "application/vnd.openxmlformats-officedocument.spreadsheetml.externalLink+xml";
    }

    /// <summary>
    /// PresentationContentType is the type of the presentation's main part. The others are the
    /// types of slides, masters, layouts, notes slides, table styles and view and presentation
    /// properties.
    /// </summary>
    public static class PresentationContentTypes {
        public const string PresentationContentType = "application/vnd.openxmlformats-officedocument.presentationml.presentation.main+xml";
        public const string SlideContentType = "application/vnd.openxmlformats-officedocument.presentationml.slide+xml";
        public const string SlideMasterContentType = "application/vnd.openxmlformats-officedocument.presentationml.slideMaster+xml";
        public const string NotesSlideContentType = "application/vnd.openxmlformats-officedocument.presentationml.notesSlide+xml";
        public const string SlideLayoutContentType = "application/vnd.openxmlformats-officedocument.presentationml.slideLayout+xml";
        public const string TableStylesContentType = "application/vnd.openxmlformats-officedocument.presentationml.tableStyles+xml";
        public const string ViewPropsContentType = "application/vnd.openxmlformats-officedocument.presentationml.viewProps+xml";
        public const string PresPropsContentType = "application/vnd.openxmlformats-officedocument.presentationml.presProps+xml";
    }

    /// <summary>
    /// These are Word-specific extra parts. Each of the four has a matching URI in
    /// RelationshipTypes. The VBA project and attached toolbars types have no +xml suffix, so those
    /// parts are not XML.
    /// </summary>
    public static class WordContentTypes {
        public const string KeyMapCustomizationsContentType = "application/vnd.ms-word.keyMapCustomizations+xml";
        public const string VbaProjectContentType = "application/vnd.ms-office.vbaProject";
        public const string VbaDataContentType = "application/vnd.ms-word.vbaData+xml";
        public const string AttachedToolbarsContentType = "application/vnd.ms-word.attachedToolbars";
    }

    /// <summary>
    /// SpreadsheetNamespace and SpreadsheetNamespaceAlt hold the same string. A switch statement
    /// with both as case labels will not compile because the cases are duplicates. The VML, office
    /// and word entries are urn: namespaces, not http URIs.
    /// </summary>
    public static class XmlNamespaces {
        public const string ContentTypesNamespace = "http://schemas.openxmlformats.org/package/2006/content-types";
        public const string RelationshipsNamespace = "http://schemas.openxmlformats.org/package/2006/relationships";
        public const string OfficeRelationshipsNamespace = "http://schemas.openxmlformats.org/officeDocument/2006/relationships";
        public const string DrawingNamespace = "http://schemas.openxmlformats.org/drawingml/2006/main";
        public const string PictureNamespace = "http://schemas.openxmlformats.org/drawingml/2006/picture";
        public const string WordprocessingNamespace = "http://schemas.openxmlformats.org/wordprocessingml/2006/main";
        public const string WordDrawingNamespace = "http://schemas.openxmlformats.org/drawingml/2006/wordprocessingDrawing";
        public const string VmlNamespace = "urn:schemas-microsoft-com:vml";
        public const string WordmlNamespace = "http://schemas.microsoft.com/office/word/2006/wordml";
        public const string PresentationNamespace = "http://schemas.openxmlformats.org/presentationml/2006/main";
        public const string SpreadsheetNamespace = "http://schemas.openxmlformats.org/spreadsheetml/2006/main";
        public const string SpreadsheetNamespaceAlt = "http://schemas.openxmlformats.org/spreadsheetml/2006/main";
        public const string OfficeNamespace = "urn:schemas-microsoft-com:office:office";
        public const string WordNamespace = "urn:schemas-microsoft-com:office:word";
    }

    /// <summary>
    /// These relationship type URIs belong to the Word parts in WordContentTypes, with one URI for
    /// each of its four content types.
    /// </summary>
    public static class RelationshipTypes {
        public const string KeyMapRelationship = "http://schemas.microsoft.com/office/2006/relationships/keyMapCustomizations";
        public const string VbaProjectRelationship = "http://schemas.microsoft.com/office/2006/relationships/vbaProject";
        public const string WordVbaDataRelationship = "http://schemas.microsoft.com/office/2006/relationships/wordVbaData";
        public const string AttachedToolbarsRelationship = "http://schemas.microsoft.com/office/2006/relationships/attachedToolbars";
    }
}
