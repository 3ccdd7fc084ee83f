/*
 * Writes an XPS package part by part, either as Zip entries or as pkg:part elements inside one
 * flat XML package document; which mode applies depends on the constructor used, and the methods
 * branch on whether zipStream is set. A caller opens a part with StartXmlPart or StartBinaryPart,
 * writes to the returned writer or stream, adds relationships, and closes it with EndPart or
 * EndBinaryPart. Closing a part then writes its _rels part if any targets were added. In Zip mode
 * each part is buffered in memory, passed to the XpsSigner and then copied into its entry.
 * WriteContentTypes, WriteDigitalSignature and Close finish the package.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Xml;
using Dalronia.Compression.Deflate;
using Dalronia.Publisher.Configuration;
using Dalronia.Publisher.Xps.Signing;
using ZipOutputStream = Dalronia.Filters.Zip.ZipOutputStream;
using ZipEntry = Dalronia.Filters.Zip.ZipEntry;
namespace Dalronia.Publisher.Rendering
{
    using Formatting = System.Xml.Formatting;
    /// <summary>
    /// Класс позволяет сохранять в пакет Open XML Paper Specification, 
    /// сжатый с использованием алгоритма Zip.
    /// </summary>
    public class PackageWriter
    {
        /// <summary>
        /// Prefix and namespace of the flat package format, used for pkg:package, pkg:part,
        /// pkg:xmlData and pkg:binaryData.
        /// </summary>
        private const string PackagePrefix = "pkg";
        private const string PackageNamespace = "http://schemas.microsoft.com/office/2006/xmlPackage";
        private ZipOutputStream zipStream;
        /// <summary>
        /// Extension and MIME type pairs written by WriteContentTypes as Default entries, so each
        /// part gets its type from its extension alone.
        /// </summary>
        private static readonly string[][] ContentTypes = new[] { 
        new[] { "rels", "application/vnd.openxmlformats-package.relationships+xml" }, 
        new[] { "fdseq", "application/vnd.ms-package.xps-fixeddocumentsequence+xml" }, 
        new[] { "xml", "application/vnd.ms-printing.printticket+xml" }, 
        new[] { "fdoc", "application/vnd.ms-package.xps-fixeddocument+xml" }, 
        new[] { "fpage", "application/vnd.ms-package.xps-fixedpage+xml" }, 
        new[] { "odttf", "application/vnd.ms-package.obfuscated-opentype" }, 
        new[] { "struct", "application/vnd.ms-package.xps-documentstructure+xml" }, 
        new[] { "jpg", "image/jpeg" }, new[] { "png", "image/png" }, new[] { "tif", "image/tiff" }, 
        new[] { "psdsor", "application/vnd.openxmlformats-package.digital-signature-origin" }, 
        new[] { "psdsxs", "application/vnd.openxmlformats-package.digital-signature-xmlsignature+xml" }, 
        new[] { "cer", "application/vnd.openxmlformats-package.digital-signature-certificate" }, 
        new[] { "xaml", "application/xml" }};
        /// <summary>
        /// Static, so the ids rId0, rId1 and so on keep counting up across every part and every
        /// writer in the process and are not reset.
        /// </summary>
        private static int relationshipCounter = 0;
        /// <summary>
        /// In flat mode, the caller's writer for the whole package; in Zip mode, the writer of the
        /// current XML part, set to null by EndPart.
        /// </summary>
        private XmlTextWriter writer;
        /// <summary>
        /// Targets for the part now open; StartPart replaces the list, so AddRelationship is only
        /// valid between a Start call and its End call.
        /// </summary>
        private List<string> relationships;
        private string partName;
        /// <summary>
        /// Buffered bytes of the current part, copied into the Zip entry or base64-encoded when the
        /// part ends.
        /// </summary>
        private MemoryStream partStream;
        private string contentType;
        /// <summary>
        /// Receives each Zip part's bytes and, once credentials are set, produces the XML
        /// signature.
        /// </summary>
        internal readonly XpsSigner signatureContext = new XpsSigner();

        /// <summary>
        /// Создает экземпляр класса 
        /// на основе потока, в который записываются данные.
        /// </summary>
        /// <param name="stream">Поток в котором записываются данные.</param>
        /// <param name="security">Конфигурация XPS-пакета.</param>
        /// <param name="sign">Указывает, следует ли сохранять цифровую подпись.</param>
        public PackageWriter(
            Stream stream,
            PdfSecurity security,
            bool sign)
        {
            // IsStreamOwner makes Close also close the caller's stream.
            this.zipStream = new ZipOutputStream(stream);
            this.zipStream.IsStreamOwner = true;
            // Credentials are set only when signing is asked for, security is given and it names a
            // certificate path.
            if (sign && security != null && !string.IsNullOrEmpty(security.CertificatePath))
            {
                this.signatureContext.Credentials = new XpsSigner.SigningCredentials(security);
            }
        }

        /// <summary>
        /// Создает экземпляр класса 
        /// на основе XML-делегата, в который записываются данные.
        /// </summary>
        /// <param name="xmlWriter">XML-делегат в который записываются данные.</param>
        /// <param name="security">Конфигурация XPS-пакета.</param>
        /// <param name="sign">Указывает, следует ли сохранять цифровую подпись.</param>
        public PackageWriter(
            XmlTextWriter xmlWriter,
            PdfSecurity security,
            bool sign)
        {
            this.writer = xmlWriter;
            // The pkg:package root element stays open until Close.
            this.writer.WriteStartElement(PackagePrefix,
                "package", PackageNamespace);
            if (sign && security != null && !string.IsNullOrEmpty(security.CertificatePath))
            {
                this.signatureContext.Credentials = new XpsSigner.SigningCredentials(security);
            }
        }

        /// <summary>
        /// Начинает сохранение XML-части с указанным именем пути.
        /// Указывает тип данных для сохраняемой XML-части.
        /// </summary>
        /// <param name="partName">Путь к XML-части.</param>
        /// <param name="contentType">Тип данных для сохраняемой XML-части.</param>
        private void StartPart(
            string partName,
            string contentType)
        {
            // Records the part's name and type for the signer and starts an empty relationship
            // list.
            this.partName = partName;
            this.contentType = contentType;
            this.relationships = new List<string>();
            // Zip mode opens a deflated entry; flat mode opens pkg:part with name and contentType
            // attributes, which stays open until the matching End call closes it.
            if (this.zipStream != null)
            {
                ZipEntry entry = new ZipEntry(partName);
                entry.CompressionMethod = Dalronia.Filters.Zip.CompressionMethod.Deflated;
                this.zipStream.PutNextEntry(entry);
            } else
            {
                this.writer.WriteStartElement(PackagePrefix,
                        "part", PackageNamespace);
                this.writer.WriteAttributeString(PackagePrefix,
                        "name", PackageNamespace,
                        partName);
                this.writer.WriteAttributeString(
                        PackagePrefix, "contentType",
                       PackageNamespace,
                            contentType);
            }
        }

        private void AddPartToSignature(Stream stream)
        {
            this.signatureContext.AddPart(stream, this.partName,
                this.contentType);
        }

        private void FlushPart()
        {
            // The buffer is rewound so the signer reads the part from its first byte, then rewound
            // again before its contents go into the open entry.
            this.partStream.Seek(0,
                SeekOrigin.Begin);
            AddPartToSignature(this.partStream);
            this.partStream.Seek(0,
                SeekOrigin.Begin);
            this.partStream.WriteTo(this.zipStream);
            this.partStream = null;
            // Ends the Zip entry opened by StartPart.
            this.zipStream.CloseEntry();
        }

        /// <summary>
        /// Writes the open part's relationships as a separate .rels part; nothing is written when
        /// no target was added.
        /// </summary>
        private void WriteRelationships()
        {
            if (this.relationships.Count == 0) return;
            // The rels name puts "_rels/" before the file name and adds ".rels":
            // "/Documents/1/Pages/1.fpage" becomes "/Documents/1/Pages/_rels/1.fpage.rels".
            int fileNameLength = Path.GetFileName(this.partName).
                Length;
            string relsName = partName.Insert(partName.Length - fileNameLength,
                "_rels/") + ".rels";
            // Targets are copied out first because StartXmlPart below replaces the relationships
            // list.
            string[] targets = this.relationships.ToArray();
            XmlTextWriter relsWriter = StartXmlPart(relsName,
                "application/vnd.openxmlformats-package.relationships+xml");
            // The XML declaration is written only in Zip mode; in flat mode the part sits inside
            // the package document already started.
            if (this.zipStream != null)
                relsWriter.WriteStartDocument();
            relsWriter.Formatting = Formatting.Indented;
            relsWriter.Indentation = 0;
            relsWriter.WriteStartElement("Relationships");
            relsWriter.WriteAttributeString("xmlns",
                "http://schemas.openxmlformats.org/package/2006/relationships");
            foreach(string target in targets)
            {
                // Empty targets are skipped and use up no id.
                if (!string.IsNullOrEmpty(target))
                {
                    string id = "rId" + (relationshipCounter).ToString();
                    string type =
                        "http://schemas.microsoft.com/xps/2005/06/required-resource";
                    // The type follows the target's extension and falls back to required-resource:
                    // "/a/b.cer" gets the certificate type, "/a/b.png" gets required-resource.
                    if (target.EndsWith(".struct")) type =
                        "http://schemas.microsoft.com/xps/2005/06/documentstructure";
                    else if (target.EndsWith(".psdsxs")) type =
                        "http://schemas.openxmlformats.org/package/2006/relationships/digital-signature/signature";
                    else if (target.EndsWith(".psdsor")) type =
                        "http://schemas.openxmlformats.org/package/2006/relationships/digital-signature/origin";
                    else if (target.EndsWith(".xaml")) type =
                        "http://schemas.microsoft.com/xps/2005/06/signature-definitions";
                    else if (target.EndsWith(".cer")) type =
                        "http://schemas.openxmlformats.org/package/2006/relationships/digital-signature/certificate";
                    relsWriter.WriteStartElement("Relationship");
                    relsWriter.WriteAttributeString("Id",
                        id);
                    relsWriter.WriteAttributeString("Target",
                        target);
                    relsWriter.WriteAttributeString("Type",
                        type);
                    relsWriter.WriteEndElement();
                    relationshipCounter += 1;
                }
            }
            relsWriter.WriteEndElement();
            if (this.zipStream != null)
                relsWriter.WriteEndDocument();
            // EndPart flushes the rels part and calls WriteRelationships again, which returns at
            // once because the rels part's own list is empty.
            this.EndPart();
        }

        /// <summary>
        /// Добавляет связь текущей части с указанной частью.
        /// </summary>
        /// <param name="target">Путь к целевой части.</param>
        public void AddRelationship(string target)
        {
            // The list is written out when the source part ends.
            this.relationships.Add(target);
        }

        /// <summary>
        /// Создает и сохраняет цифровую подпись пакета.
        /// </summary>
        public void WriteDigitalSignature()
        {
            // With no certificate, no signature parts are written.
            if (this.signatureContext.Credentials.Certificate == null) return;
            // The certificate part is named after the serial number; its bytes are the certificate
            // exported in Cert form, which holds no private key.
            string certificatePart = "package/services/digital-signature/certificate/" + 
                this.signatureContext.Credentials.Certificate.SerialNumber + ".cer";
            Stream certificateStream = StartBinaryPart(certificatePart,
                "application/vnd.openxmlformats-package.digital-signature-certificate");
            byte[] certificateData = this.signatureContext.Credentials.Certificate.Export(X509ContentType.Cert,
                this.signatureContext.Credentials.Password);
            certificateStream.Write(certificateData,
                0,
                certificateData.Length);
            EndBinaryPart();
            // The signature part gets a random name: a GUID with its dashes removed.
            string signaturePart = "package/services/digital-signature/xml-signature/" + 
                Guid.NewGuid().ToString().Replace("-",
                    "") + ".psdsxs";
            // The signature definitions part carries the spot id, signer role, reason and location
            // taken from the signer and its credentials.
            XmlTextWriter xmlWriter = StartXmlPart("xmls/xml_1.xaml",
                "application/xml");
            if (this.zipStream != null)
                xmlWriter.WriteStartDocument();
            xmlWriter.WriteStartElement("SignatureDefinitions");
            xmlWriter.WriteAttributeString("xmlns",
                "http://schemas.microsoft.com/xps/2005/06/signature-definitions");
            xmlWriter.WriteStartElement("SignatureDefinition");
            xmlWriter.WriteAttributeString("SpotID",
                this.signatureContext.SignatureId);
            xmlWriter.WriteAttributeString("SignerName",
                this.signatureContext.Credentials.Role);
            xmlWriter.WriteStartElement("Intent");
            xmlWriter.WriteString(this.signatureContext.Credentials.Reason);
            xmlWriter.WriteEndElement();
            xmlWriter.WriteStartElement("SigningLocation");
            xmlWriter.WriteString(this.signatureContext.Credentials.Location);
            xmlWriter.WriteEndElement();
            xmlWriter.WriteEndElement();
            xmlWriter.WriteEndElement();
            EndPart();
            // The origin part is left empty; what it adds is its relationship to the signature
            // part, written when it ends.
            StartBinaryPart(
                "package/services/digital-signature/origin.psdsor",
                "application/vnd.openxmlformats-package.digital-signature-origin");
            AddRelationship("/" + signaturePart);
            EndBinaryPart();
            // The signature part is written last, so in Zip mode the certificate, definitions and
            // origin parts have already been passed to the signer when WriteSignature runs; its
            // relationship points to the certificate part.
            xmlWriter = StartXmlPart(signaturePart,
                "application/vnd.openxmlformats-package.digital-signature-xmlsignature+xml");
            this.signatureContext.WriteSignature(xmlWriter);
            AddRelationship("/" + certificatePart);
            EndPart();
        }

        /// <summary>
        /// Сохраняет в указанную часть типы MIME-данных, 
        /// соответствующие расширениям частей пакета.
        /// </summary>
        public void WriteContentTypes(string partName)
        {
            XmlTextWriter typesWriter = StartXmlPart(partName,
                "");
            typesWriter.Formatting = Formatting.Indented;
            typesWriter.Indentation = 0;
            if (this.zipStream != null)
                typesWriter.WriteStartDocument();
            typesWriter.WriteStartElement("Types");
            typesWriter.WriteAttributeString(
                "xmlns",
                "http://schemas.openxmlformats.org/package/2006/content-types");
            // One Default element per table row, such as Extension "png" with ContentType
            // "image/png".
            foreach(string[] entry in ContentTypes)
            {
                typesWriter.WriteStartElement("Default");
                typesWriter.WriteAttributeString("Extension",
                    entry[0]);
                typesWriter.WriteAttributeString("ContentType",
                    entry[1]);
                typesWriter.WriteEndElement();
            }
            typesWriter.WriteEndElement();
            EndPart();
        }

        /// <summary>
        /// Начинает сохранение XML-части с указанным именем пути.
        /// Указывает тип данных для сохраняемой XML-части.
        /// </summary>
        /// <param name="partName">Путь к XML-части.</param>
        /// <param name="contentType">Тип данных для сохраняемой XML-части.</param>
        /// <returns>
        /// Возвращает XmlTextWriter, с помощью которого
        /// объект <see cref="XmlWriter"/> записывает 
        /// XML - данные в части.
        /// </returns>
        public XmlTextWriter StartXmlPart(string partName,
            string contentType)
        {
            // Zip mode gives each XML part its own UTF-8 writer over a fresh buffer; flat mode
            // returns the shared package writer placed inside a new pkg:xmlData element.
            this.partName = partName;
            if (this.zipStream != null)
            {
                StartPart(partName,
                    contentType);
                this.partStream = new MemoryStream();
                this.writer = new XmlTextWriter(this.partStream,
                    System.Text.Encoding.UTF8);
            } else
            {
                StartPart(partName,
                    contentType);
                this.writer.WriteStartElement(PackagePrefix,
                    "xmlData", PackageNamespace);
            }
            return this.writer;
        }

        /// <summary>
        /// Заканчивает сохранение XML-части.
        /// </summary>
        public void EndPart()
        {
            if (this.zipStream != null)
            {
                // Flushing first moves all buffered XML into partStream before its bytes are
                // copied out.
                this.writer.Flush();
                this.writer = null;
                FlushPart();
            } else
            {
                // Closes pkg:xmlData and then pkg:part.
                this.writer.WriteEndElement();
                this.writer.WriteEndElement();
            }
            // Relationships are written after the part is closed because they form a part of their
            // own.
            WriteRelationships();
        }

        /// <summary>
        /// Начинает сохранение бинарной части 
        /// с указанным именем пути.
        /// Указывает тип данных для сохраняемой бинарной части.
        /// </summary>
        /// <param name="partName">Путь к бинарной части.</param>
        /// <param name="contentType">Тип данных для сохраняемой бинарной части.</param>
        /// <returns>
        /// Возвращает Stream, с помощью которого
        /// объект <see cref="Stream"/> записывает 
        /// данные в бинарной части.
        /// </returns>
        public Stream StartBinaryPart(
            string partName,
            string contentType)
        {
            // Both modes hand back an in-memory stream for the caller to fill.
            if (this.zipStream != null)
            {
                StartPart(partName,
                    contentType);
                this.partStream = new MemoryStream();
                return this.partStream;
            } else
            {
                this.partStream = new MemoryStream();
                StartPart(partName,
                    contentType);
                // The compression attribute must be written before binaryData opens, while the
                // pkg:part start tag can still take attributes.
                this.writer.WriteAttributeString(PackagePrefix,
                    "compression", PackageNamespace,
                    "store");
                this.writer.WriteStartElement(PackagePrefix,
                    "binaryData", PackageNamespace);
                return this.partStream;
            }
        }

        public void EndBinaryPart()
        {
            if (this.zipStream != null)
            {
                FlushPart();
            } else
            {
                // Only Length bytes are encoded, since GetBuffer can return a longer array.
                this.writer.WriteBase64(this.partStream.GetBuffer(),
                        0, (int)this.partStream.Length);
                this.writer.WriteEndElement();
                this.writer.WriteEndElement();
                this.partStream.Close();
                this.partStream = null;
            }
            WriteRelationships();
        }

        /// <summary>
        /// Завершает запись пакета <see cref="PackageWriter"/>. 
        /// </summary>
        public void Close()
        {
            // Zip mode closes the archive and, as stream owner, the underlying stream; flat mode
            // closes pkg:package and flushes but leaves the caller's writer open.
            if (this.zipStream != null)
            {
                this.zipStream.Close();
            } else
            {
                this.writer.WriteEndElement();
                this.writer.Flush();
            }
        }
    }
}
