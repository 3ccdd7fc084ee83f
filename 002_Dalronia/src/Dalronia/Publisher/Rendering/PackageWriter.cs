namespace Dalronia.Publisher.Rendering
{
    using System;
    using System.Collections.Generic;
    using System.Xml;
    using System.IO;
    using Dalronia.n361B.n38FF;
    using Dalronia.Publisher.Configuration;
    using Dalronia.Publisher.Xps.Constants;

    /// <summary>
    /// Класс, который позволяет создавать простые пакеты
    /// </summary>
    internal class PackageWriter
    {
        /// <summary>
        /// Имя пространства имен для элементов
        /// </summary>
        private const string PackagePrefix = "pkg";

        /// <summary>
        /// Пространство имен для элементов
        /// </summary>
        private const string PackageNamespace = "http://schemas.microsoft.com/office/2006/xmlPackage";

        /// <summary>
        /// Массив всех распространенных форматов файлов в xps.
        /// </summary>
        public static readonly string[][] ContentTypeDefaults = new[]
            {
                new[] {"rels", "application/vnd.openxmlformats-package.relationships+xml"},
                new[] {"fdseq", "application/vnd.ms-package.xps-fixeddocumentsequence+xml"},
                new[] {"xml", "application/vnd.ms-printing.printticket+xml"},
                new[] {"fdoc", "application/vnd.ms-package.xps-fixeddocument+xml"},
                new[] {"fpage", "application/vnd.ms-package.xps-fixedpage+xml"},
                new[] {"odttf", "application/vnd.ms-package.obfuscated-opentype"},
                new[] {"ttf", "application/vnd.ms-opentype"},
                new[] {"struct", "application/vnd.ms-package.xps-documentstructure+xml"},
                new[] {"jpg", "image/jpeg"},
                new[] {"png", "image/png"},
                new[] {"tif", "image/tiff"},
                new[] {"psdsor", "application/vnd.openxmlformats-package.digital-signature-origin"},
                new[] {"psdsxs", "application/vnd.openxmlformats-package.digital-signature-xmlsignature+xml"},
                new[] {"cer", "application/vnd.openxmlformats-package.digital-signature-certificate"},
                new[] {"xaml", "application/xml"},
            };

        /// <summary>
        /// Объект XmlWriter, используемый для записи пакета
        /// </summary>
        private XmlTextWriter writer;

        /// <summary>
        /// Если требуется создать пакет в файл Zip
        /// </summary>
        private ZipArchive zipArchive;

        /// <summary>
        /// Список ресурсов относящегося к текущему файлу
        /// </summary>
        private List<string> relationships;

        /// <summary>
        /// Путь к файлу в пакете.
        /// </summary>
        private string partPath;

        /// <summary>
        /// Поток используемый для записи файла в пакет.
        /// </summary>
        private MemoryStream partStream;

        /// <summary>
        /// Тип содержимого записаный в пакет, для вычисления типа файла в Zip.
        /// </summary>
        private string contentType;

        /// <summary>
        /// Номер следующего идентификатора связи.
        /// </summary>
        private int relationshipId;

        /// <summary>
        /// Слушатель для цифровых подписей
        /// </summary>
        internal readonly DigitalSigner Signer = new DigitalSigner();
        /// <summary>
        /// Инициализация класса при записе пакета в файл Zip.
        /// </summary>
        /// <param name="output">
        /// Stream, в который будет записан пакет
        /// </param>
        public PackageWriter(Stream output, SecuritySettings securitySettings, bool sign)
        {
            // Zip mode; every part is buffered in memory and then copied into the archive.
            zipArchive = new ZipArchive(output);
            zipArchive.n34E9 = false;
            // Signing options are created only when signing is asked for and a certificate path is
            // given; otherwise WriteSignature must not be called.
            if (sign && securitySettings != null && !string.IsNullOrEmpty(securitySettings.CertificatePath))
                Signer.Credentials = new DigitalSigner.SigningOptions(securitySettings);
        }
        /// <summary>
        /// Инициализация класса при записе пакета в простой XML файл.
        /// </summary>
        /// <param name="xmlWriter">
        /// XmlTextWriter в который записывается пакет
        /// </param>
        public PackageWriter(XmlTextWriter xmlWriter, SecuritySettings securitySettings, bool sign)
        {
            writer = xmlWriter;
            // Opens the root element here; Close ends it.
            writer.WriteStartElement(PackagePrefix, "package", PackageNamespace);
            if (sign && securitySettings != null && !string.IsNullOrEmpty(securitySettings.CertificatePath))
                Signer.Credentials = new DigitalSigner.SigningOptions(securitySettings);
        }
        private void StartPart(string partPath, string contentType)
        {
            this.partPath = partPath;
            this.contentType = contentType;

            // Each part starts with its own list, so AddRelationship only affects the part that is
            // currently open.
            relationships = new List<string>();

            if (zipArchive != null)
            {
                ZipArchiveEntry entry = new ZipArchiveEntry(partPath);
                // Zip entries are always stored uncompressed.
                entry.n3A4D = CompressionOption.NoCompression;
                zipArchive.n3948(entry);
            }
            else
            {
                writer.WriteStartElement(PackagePrefix, "part", PackageNamespace);
                writer.WriteAttributeString(PackagePrefix, "name", PackageNamespace, partPath);
                writer.WriteAttributeString(PackagePrefix, "contentType", PackageNamespace, contentType);
            }
        }
        private void SignPart(Stream partData)
        {
            Signer.AddPart(partData, partPath, contentType);
        }
        private void WriteZipEntry()
        {
            // Rewinds before signing so the signer reads the whole part, and rewinds again
            // afterwards because signing leaves the position at the end.
            partStream.Seek(0, SeekOrigin.Begin);

            SignPart(partStream);

            partStream.Seek(0, SeekOrigin.Begin);
            partStream.WriteTo(zipArchive);
            // Dropping the stream here means a second EndPart or EndBinaryPart for the same part
            // fails on a null stream.
            partStream = null;

            zipArchive.n394C();
        }
        private void WriteRelationships()
        {
            // Returns on an empty list, so a part with no links gets no .rels file and the
            // recursion from EndPart stops here.
            if (relationships.Count == 0)
                return;

            int fileNameLength = Path.GetFileName(partPath).Length;
            // Inserts "_rels/" before the file name and appends ".rels", so
            // "Documents/1/Pages/1.fpage" becomes "Documents/1/Pages/_rels/1.fpage.rels".
            string zipPath = partPath.Insert(partPath.Length - fileNameLength, "_rels/") + ".rels";

            // Copies the list first because StartXmlPart below calls StartPart, which replaces the
            // relationships list with a new empty one.
            string[] rels = relationships.ToArray();

            XmlTextWriter relsWriter = StartXmlPart(zipPath, "application/vnd.openxmlformats-package.relationships+xml");
            if (zipArchive != null)
                relsWriter.WriteStartDocument();
            relsWriter.Formatting = Formatting.Indented;
            relsWriter.Indentation = 0;
            relsWriter.WriteStartElement("Relationships");
            relsWriter.WriteAttributeString("xmlns", "http://schemas.openxmlformats.org/package/2006/relationships");

            foreach (string r in rels)
            {
                // Null or empty targets are skipped without using up an id.
                if(string.IsNullOrEmpty(r))
                    continue;
                // relationshipId is never reset, so ids keep counting across every .rels file in
                // the package: the first is rId0, the next file continues after the last id used.
                string id = "rId" + relationshipId;
                string relationshipType = "http://schemas.microsoft.com/xps/2005/06/required-resource";

                // The checks run in order and a later match overrides an earlier one; any target
                // that matches none keeps the required-resource type.
                if (r.EndsWith(".struct"))
                    relationshipType = "http://schemas.microsoft.com/xps/2005/06/documentstructure";
                if (r.EndsWith(".psdsxs"))
                    relationshipType = "http://schemas.openxmlformats.org/package/2006/relationships/digital-signature/signature";
                if (r.EndsWith(".psdsor"))
                    relationshipType = "http://schemas.openxmlformats.org/package/2006/relationships/digital-signature/origin";
                if (r.EndsWith(".xaml"))
                    relationshipType = "http://schemas.microsoft.com/xps/2005/06/signature-definitions";
                if (r.EndsWith(".cer"))
                    relationshipType = "http://schemas.openxmlformats.org/package/2006/relationships/digital-signature/certificate";

                relsWriter.WriteStartElement("Relationship");
                relsWriter.WriteAttributeString("Id", id);
                relsWriter.WriteAttributeString("Target", r);
                relsWriter.WriteAttributeString("Type", relationshipType);
                relsWriter.WriteEndElement();

                relationshipId++;
            }

            relsWriter.WriteEndElement();
            if (zipArchive != null)
                relsWriter.WriteEndDocument();
            // EndPart calls WriteRelationships again, but the list is now the empty one made for
            // the .rels part, so it returns at once instead of recursing.
            EndPart();
        }

        /// <summary>
        /// Записывает информацию о том, какой файл ссылается на текущий файл.
        /// </summary>
        /// <param name="target">
        /// Файл ссылающейся на текущий файл.
        /// </param>
        public void AddRelationship(string target)
        {
            relationships.Add(target);
        }

        /// <summary>
        /// Растановывет цифровую подпись
        /// </summary>
        public void WriteSignature() {
            // With no signing options set, Signer.Credentials is null and this line throws, so it should
            // only be called when signing was set up in the constructor.
            if (Signer.Credentials.Certificate == null) 
                return;

            string certificatePath;
            // The certificate part is named by its serial number, so the certificate and signature
            // parts get unique names per certificate and per call.
            certificatePath = "package/services/digital-signature/certificate/" + Signer.Credentials.Certificate.SerialNumber + ".cer";

            Stream certificateStream = StartBinaryPart(certificatePath, "application/vnd.openxmlformats-package.digital-signature-certificate");
            
            byte[] certificateData = Signer.Credentials.Certificate.Export(System.Security.Cryptography.X509Certificates.X509ContentType.Cert, Signer.Credentials.Password);
            certificateStream.Write(certificateData, 0, certificateData.Length);

            EndBinaryPart();

            string signaturePath;
            signaturePath = "package/services/digital-signature/xml-signature/" + System.Guid.NewGuid().ToString().Replace("-", "") + ".psdsxs";

            // Writes the signature-definitions part before the signature, and passes Signer.SignatureId
            // as SpotID into it.
            XmlTextWriter partWriter = StartXmlPart("xmls/xml_1.xaml", "application/xml");
            if (zipArchive != null)
                partWriter.WriteStartDocument();
            partWriter.WriteStartElement("SignatureDefinitions");
            partWriter.WriteAttributeString("xmlns", "http://schemas.microsoft.com/xps/2005/06/signature-definitions");
            partWriter.WriteStartElement("SignatureDefinition");
            partWriter.WriteAttributeString("SpotID", Signer.SignatureId);
            partWriter.WriteAttributeString("SignerName", Signer.Credentials.Role);

            partWriter.WriteStartElement("Intent");
            partWriter.WriteString(Signer.Credentials.Reason);
            partWriter.WriteEndElement();

            partWriter.WriteStartElement("SigningLocation");
            partWriter.WriteString(Signer.Credentials.Location);
            partWriter.WriteEndElement();

            partWriter.WriteEndElement();
            partWriter.WriteEndElement();
            EndPart();

            StartBinaryPart("package/services/digital-signature/origin.psdsor", "application/vnd.openxmlformats-package.digital-signature-origin");
            // Added while the origin part is open, so the link to the signature lands in the
            // origin's .rels file.
            AddRelationship("/" + signaturePath);
            EndBinaryPart();

            partWriter = StartXmlPart(signaturePath, "application/vnd.openxmlformats-package.digital-signature-xmlsignature+xml");
            Signer.WriteSignature(partWriter);
            // Added while the signature part is open, so the link to the certificate lands in the
            // signature's .rels file.
            AddRelationship("/" + certificatePath);

            EndPart();
        }
        /// <summary>
        /// Указывает, что в пакет необходимо поместить файл с информацией о содержимом.
        /// </summary>
        /// <param name="partPath">
        /// путь к файлу 
        /// </param>
        public void WriteContentTypes(string partPath)
        {
            // Passes an empty content type, since this part is the content-types list itself.
            XmlTextWriter partWriter = StartXmlPart(partPath, "");
            partWriter.Formatting = Formatting.Indented;
            partWriter.Indentation = 0;
            if (zipArchive != null)
                partWriter.WriteStartDocument();
            partWriter.WriteStartElement("Types");
            partWriter.WriteAttributeString("xmlns", "http://schemas.openxmlformats.org/package/2006/content-types");

            // Only extension defaults are written, so every part must use one of the extensions in
            // ContentTypeDefaults.
            foreach (string[] contentTypeDefault in ContentTypeDefaults)
            {
                partWriter.WriteStartElement("Default");
                partWriter.WriteAttributeString("Extension", contentTypeDefault[0]);
                partWriter.WriteAttributeString("ContentType", contentTypeDefault[1]);
                partWriter.WriteEndElement();
            }

            partWriter.WriteEndElement();
            EndPart();
        }

        /// <summary>
        /// Начинает писать файл в пакет. Для записи в файл необходимо использовать XmlTextWriter.
        /// </summary>
        /// <param name="partPath">
        /// путь к файлу
        /// </param>
        /// <param name="contentType">
        /// тип файла
        /// </param>
        /// <returns>
        /// XmlTextWriter для записи содержимого файла.
        /// </returns>
        public XmlTextWriter StartXmlPart(string partPath, string contentType)
        {
            // Records the path before StartPart so that WriteRelationships and the signer see the
            // current part's name.
            this.partPath = partPath;
            if (zipArchive != null)
            {
                StartPart(partPath, contentType);
                partStream = new MemoryStream();
                // In zip mode the writer is replaced for each part; the caller must finish with
                // EndPart before starting another part.
                writer = new XmlTextWriter(partStream, System.Text.Encoding.UTF8);
            }
            else
            {
                StartPart(partPath, contentType);
                // In flat XML mode the shared writer stays open, so parts cannot be nested; each
                // must be closed before the next one starts.
                writer.WriteStartElement(PackagePrefix, "xmlData", PackageNamespace);
            }

            return writer;
        }

        /// <summary>
        /// Заканчивает запись файла в пакет.
        /// </summary>
        public void EndPart()
        {
            if (zipArchive != null)
            {
                writer.Flush();
                // Flush comes first, so all buffered XML reaches partStream before it is written
                // into the archive.
                writer = null;
                WriteZipEntry();
            }
            else
            {
                //Закрытие "<pkg:xmlData>"
                writer.WriteEndElement();
                //Закрытие "<pkg:part>"
                writer.WriteEndElement();
            }
            WriteRelationships();
        }

        /// <summary>
        /// Начинает писать бинарные данные в пакет.
        /// </summary>
        /// <param name="partPath">
        /// путь к файлу в пакете.
        /// </param>
        /// <param name="contentType">
        /// тип файла
        /// </param>
        /// <returns>
        /// Поток для записи данных файла.
        /// </returns>
        public Stream StartBinaryPart(string partPath, string contentType)
        {
            if (zipArchive != null)
            {
                StartPart(partPath, contentType);
                partStream = new MemoryStream();
                return partStream;
            }

            StartPart(partPath, contentType);
            // Sets the attribute while the pkg:part start tag is still open; it must come before
            // binaryData opens.
            writer.WriteAttributeString(PackagePrefix, "compression", PackageNamespace, "store");
            writer.WriteStartElement(PackagePrefix, "binaryData", PackageNamespace);
            partStream = new MemoryStream();

            return partStream;
        }

        /// <summary>
        /// Заканчивает запись бинарных данных в пакет.
        /// </summary>
        public void EndBinaryPart()
        {
            if (zipArchive != null)
            {
                WriteZipEntry();
            }
            else
            {
                // GetBuffer can be longer than the data written, so only Length bytes are encoded.
                writer.WriteBase64(partStream.GetBuffer(), 0, (int) partStream.Length);
                //Закрытие "<pkg:binaryData>"
                writer.WriteEndElement();
                //Закрытие "<pkg:part>"
                writer.WriteEndElement();
                partStream.Close();
                partStream = null;
            }

            WriteRelationships();
        }

        /// <summary>
        /// Закрывает пакет для записи. 
        /// </summary>
        public void Close()
        {
            if (zipArchive != null)
            {
                zipArchive.Close();
                return;
            }

            // Closes the root pkg:package element opened by the XML constructor; the caller still
            // owns the writer and must close it.
            writer.WriteEndElement();
            writer.Flush();
        }
    }
}
