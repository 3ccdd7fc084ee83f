/*
 * Keeps a shared table of document factories, filled by Register either directly or through
 * RegisterDefaults for seven raster and metafile formats. Register adds each factory to an ordered
 * list and points each of its extensions at it. It also stores a "*.ext;*.ext" pattern under the
 * factory's name. Create goes from an exact format name to a new conversion document.
 * FindFormatName goes the other way, from the ending of an output path to a format name. All three
 * collections are static and shared by every caller of the class.
 */
using ConversionDocument = Dalronia.Drawing.Document.DocumentContext;
using IRenderedDocument = Dalronia.Drawing.Document.IDocumentNode;
using System;
using System.Collections;
using System.Text;
using Dalronia.Drawing.Document.Rendering;
using Dalronia.Core;

namespace Dalronia.Drawing.Document.Faces
{
        internal sealed class FormatRegistry
        {
                /// <summary>
                /// These strings are lookup keys as well as labels: Create and Descriptions match
                /// on them exactly, so editing one changes which factory a caller finds.
                /// </summary>
                public const string PDF = "PDF - Portable Document Format";
                public const string JPEG = "JPEG - Joint Photographic Experts Group";
                public const string PNG = "PNG - W3C Portable Network Graphics";
                public const string TIFF = "TIFF - Tag Image File Format";
                public const string WMF = "WMF - Windows Metafile";
                public const string GIF = "GIF - Graphics Interchange Format";
                public const string EMF = "EMF - Enhanced Windows Metafile";
                public const string BMP = "BMP - Bitmap Image Format";
                public const string SVG = "SVG - Scalable Vector Grafics";
                public const string PS = "PS - Post Script Format";
                public const string DisplayFormat = "Format To Display";
                public const string XPS = "XPS - XML Paper Specification";

                /// <summary>
                /// JPEG and TIFF each get two extensions. Calling this more than once registers
                /// every default again.
                /// </summary>
                public static void RegisterDefaults()
                {
                        Register(new TiffDocument.TiffDocumentFactory(BMP, new string[] { ".bmp" }));
                        Register(new TiffDocument.TiffDocumentFactory(EMF, new string[] { ".emf" }));
                        Register(new TiffDocument.TiffDocumentFactory(GIF, new string[] { ".gif" }));
                        Register(new TiffDocument.TiffDocumentFactory(JPEG, new string[] { ".jpeg", ".jpg" }));
                        Register(new TiffDocument.TiffDocumentFactory(PNG, new string[] { ".png" }));
                        Register(new TiffDocument.TiffDocumentFactory(TIFF, new string[] { ".tif", ".tiff" }));
                        Register(new TiffDocument.TiffDocumentFactory(WMF, new string[] { ".wmf" }));
                }

                /// <summary>
                /// Holds the factories in registration order, and Create scans it from front to
                /// back.
                /// </summary>
                private static System.Collections.ArrayList factories = new System.Collections.ArrayList();

                private static System.Collections.IDictionary descriptions = new System.Collections.Hashtable();

                public static void Register(IDocumentFactory factory)
                {
                        // The list keeps duplicates: a second factory with the same Name is added
                        // too, but Create still returns the first one.
                        factories.Add(factory);

                        System.Text.StringBuilder pattern = new StringBuilder();

                        foreach (string extension in factory.Extensions)
                        {
                                // If a later factory claims the same extension, it replaces the
                                // earlier one in this map.
                                extensionMap[extension] = factory;

                                // Builds the pattern: the extensions .jpeg and .jpg give
                                // "*.jpeg;*.jpg", and a factory with no extensions gets an empty
                                // string.
                                if (pattern.Length > 0)
                                        pattern.Append(';');

                                pattern.Append('*');
                                pattern.Append(extension);
                        }

                        // Keyed by name, so registering a name again overwrites its pattern.
                        descriptions[factory.Name] = pattern.ToString();
                }

                private static System.Collections.Hashtable extensionMap = new System.Collections.Hashtable();

                /// <summary>
                /// Returns null when no factory's Name equals this name under the ordinal,
                /// case-sensitive string comparison.
                /// </summary>
                public static ConversionDocument Create(string name, Dalronia.Core.ProgressTracker progress, Dalronia.Core.ConfigNode config)
                {
                        foreach (IDocumentFactory iw in factories)
                        {
                                if (iw.Name == name)
                                        return iw.Create(progress, config);
                        }

                        return null;
                }

                public static IDictionary Descriptions
                {
                        get
                        {
                                return descriptions;
                        }
                }

                public static IDictionary ExtensionMap
                {
                        get
                        {
                                return extensionMap;
                        }
                }

                /// <summary>
                /// Scans in Hashtable order, which is unspecified, and returns the first extension
                /// the path ends with. The comparison is case-sensitive, so "out.JPG" matches none
                /// of the defaults. Returns null on no match, and a null output throws once any
                /// extension is registered.
                /// </summary>
                public static string FindFormatName(string output)
                {
                        foreach (DictionaryEntry p in extensionMap)
                        {
                                if (output.EndsWith((string)p.Key))
                                {
                                        return (p.Value as IDocumentFactory).Name;
                                }
                        }

                        return null;
                }
        }
}
