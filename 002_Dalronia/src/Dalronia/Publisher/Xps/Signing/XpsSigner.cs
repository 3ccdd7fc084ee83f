/*
 * Builds an XML digital signature over a fixed-document package. Callers first hash each package
 * part into a reference with AddPart. WriteSignature then adds a reference for an empty sequence
 * relationships part and writes the package Object, with its manifest and signing time, to memory.
 * It canonicalizes and SHA-256 hashes that object, signs the canonical SignedInfo with the
 * certificate key, and writes the whole Signature element to the caller's writer. The reference
 * list, signature id and signing time are shared by both write passes, so the digested text
 * matches the text finally written. Credentials must hold a loaded certificate before
 * WriteSignature runs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Xml;

namespace Dalronia.Publisher.Xps.Signing
{
    class XpsSigner
    {
        /// <summary>
        /// The first character of a GUID is replaced with f, so the id always begins with a letter,
        /// as an XML ID must. The id is fixed per signer, so the Target written into the digested
        /// object matches the final Signature Id.
        /// </summary>
        private readonly string signatureId =  'f' + Guid.NewGuid().ToString().Substring(1);
        public const string RsaSha1Uri = "http://www.w3.org/2000/09/xmldsig#rsa-sha1";
        public const string DsaSha1Uri = "http://www.w3.org/2000/09/xmldsig#dsa-sha1";
        public const string RsaSha256Uri = "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256";
        public const string C14nUri = "http://www.w3.org/TR/2001/REC-xml-c14n-20010315";
        public const string C14nWithCommentsUri = "http://www.w3.org/TR/2001/REC-xml-c14n-20010315#WithComments";
        public const string Sha1Uri = "http://www.w3.org/2000/09/xmldsig#sha1";
        public const string Sha256Uri = "http://www.w3.org/2001/04/xmlenc#sha256";
        public const string XmlDsigNamespace = "http://www.w3.org/2000/09/xmldsig#";
        public const string DigitalSignatureNamespace = "http://schemas.openxmlformats.org/package/2006/digital-signature";
        /// <summary>
        /// This is the same string as C14nUri. CreateTransform matches on this constant, so
        /// requests for C14nUri take that case.
        /// </summary>
        private const string CanonicalizationUri = "http://www.w3.org/TR/2001/REC-xml-c14n-20010315";
        private const string OpcPrefix = "opc";
        private const string XmlnsPrefix = "xmlns";

        public const string PackageObjectId = "idPackageObject";
        /// <summary>
        /// This references the Object element. WriteSignature fills its digest, and it is the only
        /// reference written into SignedInfo, so part digests are covered through the manifest
        /// inside that object.
        /// </summary>
        private readonly SignatureReference packageObjectReference = new SignatureReference("#idPackageObject", "http://www.w3.org/2000/09/xmldsig#Object",
                                Sha256Uri);
        /// <summary>
        /// The time is read once, at construction, so both passes that write the package object
        /// emit identical time text. Reading the clock again would change the digested bytes.
        /// </summary>
        private readonly DateTime signingTime = DateTime.Now;
        private readonly List<SignatureReference> references = new List<SignatureReference>();
        private string signatureMethod;
        private SigningCredentials credentials;

        public SigningCredentials Credentials
        {
            get { return credentials; } 
            set { credentials = value; }
        }

        public string SignatureId
        {
            get { return signatureId; }
        }

        /// <summary>
        /// Maps a canonicalization URI to its transform; any other URI throws ApplicationException.
        /// </summary>
        private static Transform CreateTransform(string algorithm)
        {
            switch (algorithm)
            {
                case CanonicalizationUri:
                    return new XmlDsigC14NTransform();
                case C14nWithCommentsUri:
                    return new XmlDsigC14NWithCommentsTransform();
                default:
                    throw new ApplicationException("Unknown canonicalization method");
            }
        }

        /// <summary>
        /// Writes an empty Relationships element in the relationships namespace and adds it as the
        /// document sequence's relationships part. As a result, the manifest always lists that
        /// part.
        /// </summary>
        private void AddSequenceRelationships()
        {
            Stream stream = new MemoryStream();
            XmlTextWriter writer = new XmlTextWriter(stream, new System.Text.UTF8Encoding());
            writer.WriteElementString("Relationships", "http://schemas.openxmlformats.org/package/2006/relationships", "");
            writer.Flush();
            // Rewinding is required because AddPart hashes from the stream's current position.
            stream.Position = 0;
            AddPart(writer.BaseStream, "_rels/FixedDocSeq.fdseq.rels", "application/vnd.openxmlformats-package.relationships+xml");
        }

        /// <summary>
        /// Signature parts and parts with an empty content type are skipped. Relationships parts
        /// are parsed, filtered to the source types listed for their kind of part, canonicalized
        /// and hashed; other parts have their raw bytes hashed. Example: a uri ending 1.fpage.rels
        /// keeps only required-resource, storyfragments and thumbnail relationships. Each call
        /// appends one reference, so parts must be added before WriteSignature.
        /// </summary>
        public void AddPart(Stream stream, string uri, string contentType)
        {
            // The reference URI is the part path made absolute, with the content type appended as
            // a ContentType query value.
            SignatureReference reference = new SignatureReference(string.Concat("/", uri, "?ContentType=", contentType), null,  Sha256Uri);
            switch (contentType)
            {
                case "application/vnd.openxmlformats-package.digital-signature-origin":
                case "application/vnd.openxmlformats-package.digital-signature-xmlsignature+xml":
                case "application/vnd.openxmlformats-package.digital-signature-certificate":
                case "":
                    return;
                case "application/vnd.openxmlformats-package.relationships+xml":
                    // Relationships parts of the digital-signature area are not signed.
                    if (uri.Contains("package/services/digital-signature")) return;
                    reference.RelationshipTransform = new SignatureReference.ReferenceTransform("http://schemas.openxmlformats.org/package/2006/RelationshipTransform");
                    if (uri.Contains("FixedDocument.fdoc.rels")) {
                        reference.RelationshipTransform.SourceTypes.Add("http://schemas.microsoft.com/xps/2005/06/signature-definitions");
                        reference.RelationshipTransform.SourceTypes.Add("http://schemas.microsoft.com/xps/2005/06/restricted-font");
                        reference.RelationshipTransform.SourceTypes.Add("http://schemas.microsoft.com/xps/2005/06/documentstructure");
                        reference.RelationshipTransform.SourceTypes.Add("http://schemas.openxmlformats.org/package/2006/relationships/metadata/thumbnail");
                    } else if (uri.Contains("FixedDocSeq.fdseq.rels")) {
                        reference.RelationshipTransform.SourceTypes.Add("http://schemas.openxmlformats.org/package/2006/relationships/metadata/thumbnail");
                    } else if (uri.Contains(".fpage.rels")) {
                        reference.RelationshipTransform.SourceTypes.Add("http://schemas.microsoft.com/xps/2005/06/required-resource");
                        reference.RelationshipTransform.SourceTypes.Add("http://schemas.microsoft.com/xps/2005/06/storyfragments");
                        reference.RelationshipTransform.SourceTypes.Add("http://schemas.openxmlformats.org/package/2006/relationships/metadata/thumbnail");
                    } else if (uri.Equals("_rels/.rels")) {
                        reference.RelationshipTransform.SourceTypes.Add("http://schemas.microsoft.com/xps/2005/06/fixedrepresentation");
                        reference.RelationshipTransform.SourceTypes.Add("http://schemas.openxmlformats.org/package/2006/relationships/metadata/thumbnail");
                    } else {
                        reference.RelationshipTransform.SourceTypes.Add("http://schemas.openxmlformats.org/package/2006/relationships/metadata/thumbnail");
                    }
                    // Set after the relationship transform so that WriteReference lists the filter
                    // first and canonicalization second, the order in which ComputeDigest applies
                    // them.
                    reference.CanonicalizationTransform =
                        new SignatureReference.ReferenceTransform(
                            "http://www.w3.org/TR/2001/REC-xml-c14n-20010315");
                    break;
            }
            reference.ComputeDigest(stream);
            references.Add(reference);
        }

        /// <summary>
        /// Writes the Object with a Manifest of all part references and a SignatureProperty that
        /// holds the signing time and targets the signature by id. With declareNamespace, the
        /// XML-DSig namespace goes on Object when it is written alone. Inside Signature, Object
        /// inherits that namespace instead, so both copies canonicalize in the same namespace
        /// context.
        /// </summary>
        private void WritePackageObject(XmlWriter writer, bool declareNamespace)
        {
            writer.WriteStartElement("Object");
            writer.WriteAttributeString("Id", PackageObjectId);
            if (declareNamespace)
            {
                writer.WriteAttributeString(XmlnsPrefix, XmlDsigNamespace);
            }
            writer.WriteStartElement("Manifest");
            // The opc prefix is declared here because WriteTransform writes opc-prefixed element
            // names inside the manifest.
            writer.WriteAttributeString(XmlnsPrefix + ':' + OpcPrefix, DigitalSignatureNamespace);
            foreach (var part in references)
            {
                part.WriteReference(writer);
            }
            writer.WriteEndElement();
            writer.WriteStartElement("SignatureProperties");
            writer.WriteStartElement("SignatureProperty");
            writer.WriteAttributeString("Id", "idSignatureTime");
            writer.WriteAttributeString("Target", '#' + SignatureId);
            writer.WriteStartElement("SignatureTime");
            writer.WriteAttributeString(XmlnsPrefix, DigitalSignatureNamespace);
            writer.WriteStartElement("Format");
            writer.WriteString("YYYY-MM-DDThh:mm:ss.sTZD");
            writer.WriteEndElement();
            writer.WriteStartElement("Value");
            // Local time with one fractional digit and the K offset, the form described by the
            // Format element above.
            writer.WriteString(signingTime.ToString("yyyy-MM-ddTHH:mm:ss.f%K"));
            writer.WriteEndElement();
            writer.WriteEndElement();
            writer.WriteEndElement();
            writer.WriteEndElement();
            writer.WriteEndElement();
            writer.Flush();
        }

        /// <summary>
        /// Writes SignedInfo with the canonicalization method, the signature method and the single
        /// package object reference. signatureMethod must already be set by WriteSignature.
        /// declareNamespace works as it does in WritePackageObject.
        /// </summary>
        private void WriteSignedInfo(XmlWriter writer, bool declareNamespace)
        {
            writer.WriteStartElement("SignedInfo");
            if (declareNamespace)
            {
                writer.WriteAttributeString(XmlnsPrefix, XmlDsigNamespace);
            }
            writer.WriteStartElement("CanonicalizationMethod");
            writer.WriteAttributeString("Algorithm", C14nUri);
            writer.WriteEndElement();
            writer.WriteStartElement("SignatureMethod");
            writer.WriteAttributeString("Algorithm", signatureMethod);
            writer.WriteEndElement();
            packageObjectReference.WriteReference(writer);
            writer.WriteEndElement();
            writer.Flush();
        }

        public void WriteSignature(XmlTextWriter writer)
        {
            // This runs first because the manifest written next must already include this
            // reference.
            AddSequenceRelationships();
            MemoryStream objectStream = new MemoryStream();
            XmlTextWriter objectWriter = new XmlTextWriter(objectStream, System.Text.Encoding.UTF8);
            // The object is written alone, then canonicalized and SHA-256 hashed, and that digest
            // goes into the package object reference that SignedInfo carries.
            WritePackageObject(objectWriter, true);
            objectStream.Flush();
            objectStream.Seek(0, SeekOrigin.Begin);
            Transform transform = CreateTransform(C14nUri);
            transform.LoadInput(objectStream);
            packageObjectReference.DigestValue = transform.GetDigestedOutput(SHA256.Create());
            // A null Credentials, or credentials with no certificate, ends here with a
            // NullReferenceException.
            var key = credentials.Certificate.PrivateKey;
            AsymmetricSignatureFormatter formatter;
            HashAlgorithm signedInfoHash;
            // The SignatureMethod URI has to agree with the formatter and the SignedInfo hash. RSA
            // keys sign with SHA-256; DSA keys with SHA-1, the only hash DSASignatureFormatter takes.
            if (key is DSA)
            {
                signatureMethod = DsaSha1Uri;
                formatter = new DSASignatureFormatter(key);
                signedInfoHash = SHA1.Create();
            }
            else if (key is RSA)
            {
                signatureMethod = RsaSha256Uri;
                // The CNG form of the key, which can sign SHA-256 hashes where a CryptoAPI key's
                // provider may not.
                key = credentials.Certificate.GetRSAPrivateKey();
                formatter = new RSAPKCS1SignatureFormatter(key);
                signedInfoHash = SHA256.Create();
            }
            else
            {
                throw new CryptographicException("Creating key failed. Key is not RSA or DSA.");
            }
            // SetKey receives the same key the formatter was built with; for RSA, that is the key
            // returned by GetRSAPrivateKey.
            formatter.SetKey(key);
            MemoryStream signedInfoStream = new MemoryStream();
            XmlTextWriter signedInfoWriter = new XmlTextWriter(signedInfoStream, System.Text.Encoding.UTF8);
            // SignedInfo is written alone and canonicalized, and the hash of that canonical form
            // is what gets signed. The copy written into Signature below must canonicalize to the
            // same bytes.
            WriteSignedInfo(signedInfoWriter, true);
            signedInfoStream.Flush();
            signedInfoStream.Seek(0, SeekOrigin.Begin);
            transform = CreateTransform(C14nUri);
            transform.LoadInput(signedInfoStream);
            using (HashAlgorithm hash = signedInfoHash)
            {
                hash.Initialize();
                hash.ComputeHash((Stream)transform.GetOutput());
                // The formatter signs the hash value already computed from the canonical
                // SignedInfo; the using block then disposes the hash object.
                byte[] signature = formatter.CreateSignature(hash);
                // Output order: XML declaration, Signature with its Id and namespace, SignedInfo,
                // base64 SignatureValue, then the package Object.
                writer.WriteStartDocument(true);
                writer.WriteStartElement("Signature");
                writer.WriteAttributeString("Id", SignatureId);
                writer.WriteAttributeString(XmlnsPrefix, XmlDsigNamespace);
                WriteSignedInfo(writer, false);
                writer.WriteStartElement("SignatureValue");
                writer.WriteBase64(signature, 0, signature.Length);
                writer.WriteEndElement();
                WritePackageObject(writer, false);
                writer.WriteEndElement();
                writer.Flush();
            }
        }

        /// <summary>
        /// One Reference entry, made of a URI, an optional Type, optional relationship and
        /// canonicalization transforms, the digest method URI, and a digest value that
        /// ComputeDigest or WriteSignature fills in.
        /// </summary>
        class SignatureReference
        {
            public const string SignatureDefinitionsUri = "http://schemas.microsoft.com/xps/2005/06/signature-definitions";
            public const string RestrictedFontUri = "http://schemas.microsoft.com/xps/2005/06/restricted-font";
            public const string DocumentStructureUri = "http://schemas.microsoft.com/xps/2005/06/documentstructure";
            public const string ThumbnailUri ="http://schemas.openxmlformats.org/package/2006/relationships/metadata/thumbnail";
            public const string RequiredResourceUri = "http://schemas.microsoft.com/xps/2005/06/required-resource";
            public const string StoryFragmentsUri = "http://schemas.microsoft.com/xps/2005/06/storyfragments";
            public const string FixedRepresentationUri = "http://schemas.microsoft.com/xps/2005/06/fixedrepresentation";
            public readonly string Uri;
            public readonly string MediaType;
            public readonly string DigestMethod;
            public ReferenceTransform RelationshipTransform;
            public ReferenceTransform CanonicalizationTransform;
            public byte[] DigestValue;

            public SignatureReference(string uri, string mediaType, string digestMethod)
            {
                this.Uri = uri;
                this.MediaType = mediaType;
                this.DigestMethod = digestMethod;
                RelationshipTransform = null;
                CanonicalizationTransform = null;
            }

            /// <summary>
            /// The Type attribute appears only when MediaType is set, which happens only for the
            /// package object reference. An unset digest produces an empty DigestValue element.
            /// </summary>
            public void WriteReference(XmlWriter writer)
            {
                writer.WriteStartElement("Reference");
                if (MediaType != null)
                {
                    writer.WriteAttributeString("Type", MediaType);
                }
                if (Uri != null)
                {
                    writer.WriteAttributeString("URI", Uri);
                }
                if (RelationshipTransform != null || CanonicalizationTransform != null)
                {
                    writer.WriteStartElement("Transforms");
                    if (RelationshipTransform != null)
                    {
                        RelationshipTransform.WriteTransform(writer);
                    }
                    if (CanonicalizationTransform != null)
                    {
                        CanonicalizationTransform.WriteTransform(writer);
                    }
                    writer.WriteEndElement();
                }
                writer.WriteStartElement("DigestMethod");
                writer.WriteAttributeString("Algorithm", DigestMethod);
                writer.WriteEndElement();
                writer.WriteStartElement("DigestValue");
                if (DigestValue != null)
                {
                    writer.WriteBase64(DigestValue, 0, DigestValue.Length);
                }
                writer.WriteEndElement();
                writer.WriteEndElement();
            }

            /// <summary>
            /// With a canonicalization transform the stream is parsed as relationships XML,
            /// filtered, and hashed in canonical form. Without one the raw stream is hashed. Both use
            /// the DigestMethod algorithm.
            /// </summary>
            public void ComputeDigest(Stream stream)
            {
                if (CanonicalizationTransform != null)
                {
                    try
                    {
                        var document = new XmlDocument();
                        document.Load(stream);
                        if (document.DocumentElement == null)
                        {
                            throw new XmlException("Incorrect XML package");
                        }
                        if (RelationshipTransform != null && CanonicalizationTransform != null)
                        {
                            // Kept relationships are keyed by Id in ordinal order, so the digest
                            // does not depend on their order in the file. Example: Ids R10 and R2
                            // come out R10 first, since 1 sorts before 2. A duplicate Id makes Add
                            // throw ArgumentException, which the XmlException handler does not
                            // catch.
                            var selected = new SortedDictionary<string, XmlNode>(StringComparer.Ordinal);
                            foreach (XmlNode node in document.DocumentElement.ChildNodes)
                            {
                                // A relationship is kept only when its Type equals one of the
                                // transform's source types; relationships with no Type attribute
                                // are dropped.
                                bool matches = false;
                                XmlAttribute typeAttribute = node.Attributes["Type"];
                                if (typeAttribute == null)
                                {
                                    continue;
                                }
                                string type = typeAttribute.InnerText;
                                if (type == null)
                                {
                                    continue;
                                }
                                foreach (string sourceType in RelationshipTransform.SourceTypes)
                                {
                                    if (type == sourceType)
                                    {
                                        matches = true;
                                    }
                                }
                                if (!matches)
                                {
                                    continue;
                                }
                                selected.Add(((XmlElement) node).GetAttribute("Id"), node.Clone());
                            }
                            // The tree is rebuilt from the kept clones alone. Each one gets an
                            // explicit TargetMode of Internal when it has none, so an omitted
                            // default and an explicit value give the same digest.
                            document.DocumentElement.RemoveAll();
                            foreach (XmlNode relationship in selected.Values)
                            {
                                if (relationship.Attributes["TargetMode"] == null)
                                {
                                    var targetMode = relationship.Attributes.Append(document.CreateAttribute("TargetMode")); ;
                                    targetMode.Value = "Internal";
                                    relationship.Attributes.Append(targetMode);
                                }
                                document.DocumentElement.AppendChild(relationship);
                            }
                        }
                        if (CanonicalizationTransform != null)
                        {
                            // Canonicalizes the filtered document and hashes it with the algorithm
                            // named by DigestMethod.
                            Transform transform = CreateTransform(CanonicalizationTransform.Algorithm);
                            transform.LoadInput(document);
                            transform.Context = document.DocumentElement;
                            DigestValue = transform.GetDigestedOutput(HashAlgorithm.Create(DigestMethod));
                        }
                    }
                    catch (XmlException exception)
                    {
                        // XML errors, including a document with no root element, surface as an
                        // ApplicationException that carries the parser message.
                        throw new ApplicationException("Bad XML package:" + exception.Message);
                    }
                }
                else
                {
                    // For parts without canonicalization, the raw bytes from the stream's current
                    // position are hashed.
                    HashAlgorithm hash = HashAlgorithm.Create(DigestMethod);
                    hash.Initialize();
                    DigestValue = hash.ComputeHash(stream);
                }
            }

            /// <summary>
            /// One Transform element: its algorithm plus, for the relationship transform, the
            /// source types to keep.
            /// </summary>
            public class ReferenceTransform
            {
                public readonly string Algorithm;
                public readonly List<string> SourceTypes;

                public ReferenceTransform(string algorithm)
                {
                    this.Algorithm = algorithm;
                    SourceTypes = new List<string>();
                }

                public void WriteTransform(XmlWriter writer)
                {
                    // A transform with no algorithm writes nothing.
                    if (Algorithm == null) return;
                    writer.WriteStartElement("Transform");
                    writer.WriteAttributeString("Algorithm", Algorithm);
                    foreach (string sourceType in SourceTypes)
                    {
                        // The opc prefix is written literally in the name and depends on the
                        // declaration WritePackageObject puts on Manifest.
                        writer.WriteStartElement("opc:RelationshipsGroupReference");
                        writer.WriteAttributeString("SourceType", sourceType);
                        writer.WriteEndElement();
                    }
                    writer.WriteEndElement();
                }
            }
        }

        /// <summary>
        /// Holds the signer's certificate, loaded from a file and password, along with the
        /// location, reason, contact and role texts taken from the security settings.
        /// </summary>
        public class SigningCredentials
        {
            private string certificateFile;
            private Dalronia.Geometry.PasswordHolder password;

            private string location;
            private string reason;

            private string contact;
            private string role;

            private X509Certificate2 certificate;

            /// <summary>
            /// A CryptographicException or IOException while loading leaves these credentials
            /// without a certificate, which HasCertificate then reports. Other exceptions from
            /// LoadCertificate still propagate out of the constructor.
            /// </summary>
            public SigningCredentials(Dalronia.Publisher.Configuration.PdfSecurity security)
            {
                certificateFile = security.CertificatePath;
                password =new Dalronia.Geometry.PasswordHolder( security.CertificatePassword);
                location = security.SignerLocation;
                reason = security.SigningReason;
                contact = security.SignerContactInfo;
                role = security.SignerName;
                try
                {
                    LoadCertificate(certificateFile, password.ToString());
                }
                catch (CryptographicException)
                {

                }
                catch (IOException)
                {

                }
            }

            public bool HasCertificate()
            {
                return certificate != null;
            }

            public string CertificateFile
            {
                get { return certificateFile; }
            }

            public string Password
            {
                get { return password.ToString(); }
            }

            /// <summary>
            /// A null file name or password throws before any loading. The method returns true or
            /// throws; a certificate without a private key raises ApplicationException, since
            /// WriteSignature signs with that key.
            /// </summary>
            public bool LoadCertificate(string fileName, string certificatePassword)
            {
                if (fileName == null || certificatePassword == null)
                {
                    throw new NullReferenceException("Can't load certificate with null filename or password");
                }
                certificate = new X509Certificate2(fileName, certificatePassword);
                certificateFile = fileName;
                password = new Dalronia.Geometry.PasswordHolder(certificatePassword);
                
                if (!certificate.HasPrivateKey)
                {
                    throw new ApplicationException("Certificate has no Private Key for signing");
                }
                return true;
            }

            public string Location
            {
                get { return location; }
                set { location = value; }
            }

            public string Reason
            {
                get { return reason; }
                set { reason = value; }
            }

            public string Contact
            {
                get { return contact; }
                set { contact = value; }
            }

            public string Role
            {
                get { return role; }
                set { role = value; }
            }

            public X509Certificate2 Certificate
            {
                get { return certificate; }
            }
        }
    }
}
