/*
 * Declares an XPS package resource with a kind, a URI and a settable path. It can save into a zip
 * output stream or write XML.
 */
using System;
using System.Xml;

namespace Dalronia.Drawing.Document.XPS {

    internal interface IXpsResource {
        ResourceKind Type { get; }
        string Uri { get; }
        string Path { get; set; }
        void SaveTo(Dalronia.Filters.Zip.ZipOutputStream output);
        bool WriteXml(XmlTextWriter output);
    }

    internal enum AccessMode {
        Read = 0,
        Write = 1,
    }

    internal enum ResourceKind {
        Font = 0,
        Image = 1,
        Color = 2,
        Form = 3,
        Other = 4,
    }
}
