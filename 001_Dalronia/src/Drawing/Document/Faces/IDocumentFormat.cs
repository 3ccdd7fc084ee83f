/*
 * Declares a factory that builds a DocumentContext from a ProgressTracker and a ConfigNode. It
 * also declares a document format that checks a Source with CanRead, loads it into an
 * IDocumentNode, and can make a thumbnail and give metadata. The aliases name DocumentContext and
 * IDocumentNode by their roles here. Both interfaces have a name, file extensions and per-section
 * configuration.
 */
using ConversionDocument = Dalronia.Drawing.Document.DocumentContext;
using IRenderedDocument = Dalronia.Drawing.Document.IDocumentNode;
using System.Collections;
using Dalronia.Core;

namespace Dalronia.Drawing.Document.Faces {
    internal interface IDocumentFactory {
        ConversionDocument Create(ProgressTracker progress, ConfigNode config);
        void Configure(ConfigNode config, bool overwrite, string section);
        string Name { get; }
        string[] Extensions { get; }
    }

    internal interface IDocumentFormat {
        string Name { get; }
        string[] Extensions { get; }
        void Configure(ConfigNode config, bool overwrite, string section);
        bool CanRead(Source source, SourceKind kind, ProgressTracker progress);
        bool SupportsStreaming { get; }
        IRenderedDocument Load2(Source source, ConversionDocument document, ProgressTracker progress, ConfigNode config, PageOutput output);
        bool SupportsPreview { get; }
        Image CreateThumbnail(Source source, ConversionDocument document);
        IDictionary Metadata { get; }
    }

    /// <summary>
    /// Tells CanRead whether the source is XML, a stream, or unknown (0).
    /// </summary>
    internal enum SourceKind {
        Unknown = 0,
        Xml = 1,
        Stream = 2,
    }
}
