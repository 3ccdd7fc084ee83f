/*
 * Builds one PDF signature field with a DocMDP reference and writes its AcroForm, permissions and
 * signature dictionaries through PdfWriter, then patches the finished file with a byte range and a
 * CMS signature. SignatureDictionary.Write leaves blank space for /Contents and for the last
 * /ByteRange number, and records their offsets in the owning DigitalSignature. FinalizeSignature
 * then fills in that number, feeds the bytes after the reserved section into the SHA-1 started in
 * the constructor, signs the digest with SignerInfo's certificate and writes the result as hex
 * into the gap. SignerInfo copies signer details into the signature dictionary whenever a property
 * or its Parent changes.
 */
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Pkcs;
using Dalronia.PDF;
using Dalronia.Publisher.Configuration;

namespace Dalronia.PDF
{
    /// <summary>
    /// Each instance carries a single signature field and a single running SHA-1, and keeps the
    /// offsets recorded while writing for FinalizeSignature, so writing and finalizing must use the
    /// same instance.
    /// </summary>
    internal class DigitalSignature
    {
        /// <summary>
        /// Wires up the one-field AcroForm, the signature field, its /Sig dictionary and a DocMDP
        /// /SigRef reference; SignerInfo is created last because its constructor sets Parent, which
        /// calls SetProperties and dereferences signature.Value, assigned above.
        /// </summary>
        public DigitalSignature() {
            this.m_AcroForm = new AcroForm();
            this.m_AcroForm.SigFlags = 3;
            this.m_AcroForm.Fields = new List<SignatureField>(1);

            this.signature = new SignatureField(this);
            SignatureDictionary sig = new SignatureDictionary(signature);
            SignatureReference refData = new SignatureReference();
            TransformParameters docMdpParams = new TransformParameters();

            docMdpParams.Type = "/TransformParams";
            docMdpParams.PermissionLevel = 1;

            refData.Type = "/SigRef";
            refData.TransformMethod = SignatureTransformMethod.DocMDP;
            refData.TransformParams = docMdpParams;
            // With MD5 here, WriteReference writes /DigestMethod /MD5 and computes /DigestValue
            // with MD5.
            refData.DigestMethod = DigestAlgorithm.MD5;

            sig.Type = "/Sig";
            sig.Filter = "/Adobe.PPKMS";
            sig.SubFilter = "/adbe.pkcs7.sha1";
            // Write emits /M only when this differs from DateTime.MinValue, the
            // SignatureDictionary default, so setting it here makes /M appear.
            sig.SigningTime = DateTime.Now;
            sig.Reference = refData;

            signature.FieldType = "/Sig";
            // IndexOf runs before the Add below, so it returns -1 and the name comes out as
            // Signature0.
            signature.FieldName = "Signature" + (m_AcroForm.Fields.IndexOf(this.signature) + 1);
            signature.Type = "/Annot";
            signature.Subtype = "/Widget";
            signature.Flags = 132;
            signature.Value = sig;

            m_AcroForm.Fields.Add(this.signature);
            // This SHA-1 accumulates every UpdateDigest call and is finalized by GenerateSignature
            // through ComputeDigest, so nothing may reset it in between.
            this.hashalgorithm = SHA1.Create();
            this.hashalgorithm.Initialize();

            this.properties = new SignerInfo(this);
        }

        /// <summary>
        /// Finishes the given hash with an empty final block so algorithm.Hash is available, wraps
        /// that hash as the content of a SignedCms, signs it with the certificate through CmsSigner
        /// and returns the DER encoding; the certificate needs a private key for ComputeSignature
        /// to succeed.
        /// </summary>
        private static byte[] GenerateSignature(X509Certificate2 certificate,
            HashAlgorithm algorithm)
        {
            algorithm.TransformFinalBlock(new byte[0], 0, 0);
            
            ContentInfo content = new ContentInfo(algorithm.Hash);
            // The content is attached rather than detached, so the hash bytes are embedded in the
            // encoded message.
            SignedCms cms = new SignedCms(content);
            CmsSigner signer = new CmsSigner(certificate);
            cms.ComputeSignature(signer);

            AsnEncodedData rv = new AsnEncodedData(cms.Encode());
            return rv.RawData;
        }

        /// <summary>
        /// Writes /AcroForm into the current dictionary with /SigFlags and a /Fields array of
        /// references, hooking SignatureField.WriteField as the OnIndirect handler of each field's
        /// indirect object.
        /// </summary>
        public void WriteAcroForm(PdfWriter writer)
        {
            writer.CurrentDictionary.BeginDictionary("/AcroForm");
            writer.CurrentDictionary.AddNumber("/SigFlags", m_AcroForm.SigFlags);
            writer.CurrentDictionary.BeginArray("/Fields");

            for (int i = 0, n = m_AcroForm.Fields.Count; i < n; i++) {
                writer.GetIndirect(m_AcroForm.Fields[i]).OnIndirect += new ObjectWriteHandler(SignatureField.WriteField);
                writer.CurrentArray.AddReference(m_AcroForm.Fields[i]);
            }

            writer.CurrentArray.Close();
            writer.CurrentDictionary.Close();
        }

        /// <summary>
        /// Writes /Perms with /DocMDP pointing to the first field; the constructor always adds one
        /// field, so Fields[0] exists.
        /// </summary>
        public void WritePermissions(PdfWriter writer)
        {
            writer.CurrentDictionary.BeginDictionary("/Perms");
            writer.CurrentDictionary.AddReference("/DocMDP", m_AcroForm.Fields[0]);
            writer.CurrentDictionary.Close();
        }

        /// <summary>
        /// Returns the signature field's indirect object with WriteField hooked as its OnIndirect
        /// handler.
        /// </summary>
        public PDFIndirect CreateSignatureObject(PdfWriter writer) {
            PDFIndirect ind = writer.GetIndirect(this.signature);
            ind.OnIndirect += new ObjectWriteHandler(SignatureField.WriteField);
            return ind;
        }

        /// <summary>
        /// Stores the indirect object for data in the reference, which WriteReference emits as
        /// /Data.
        /// </summary>
        public void SetReferenceData(PdfWriter writer, object data) {
            this.signature.Value.Reference.Data = writer.GetIndirect(data);
        }

        /// <summary>
        /// SignerInfo's constructor sets Position to a zero-size BoundingBox, so unless Position is
        /// later set to null this comes down to whether a certificate has been loaded.
        /// </summary>
        public bool IsSigned {
            get {
                return this.properties.Certificate != null && this.properties.Position != null;
            }
        }

        #region internal classes

        /// <summary>
        /// Holds the /SigFlags value and the field list that WriteAcroForm writes.
        /// </summary>
        private class AcroForm {
            public List<SignatureField> Fields {
                get;
                set;
            }

            public int SigFlags {
                get;
                set;
            }
        }
        
        /// <summary>
        /// Contents of the field's /V entry; Write omits null strings and a MinValue SigningTime,
        /// ByteRange is filled by Write and Contents by FinalizeSignature.
        /// </summary>
        private class SignatureDictionary {
          
            /// <summary>
            /// Link back to the field, through which Write reaches the owning DigitalSignature to
            /// store offsets.
            /// </summary>
            private SignatureField m_field;
            public SignatureDictionary(SignatureField field) {
                this.m_field = field;
                this.SigningTime = DateTime.MinValue;
            }

            public string Type

            {
                get;
                set;
            }

            public string Filter
            {
                get;
                set;
            }

            public string SubFilter
            {
                get;
                set;
            }

            public byte[] Contents
            {
                get;
                set;
            }

            public int[] ByteRange
            {
                get;
                set;
            }

            public string Name
            {
                get;
                set;
            }

            public DateTime SigningTime
            {
                get;
                set;
            }

            public string Location
            {
                get;
                set;
            }

            public string Reason
            {
                get;
                set;
            }

            public string ContactInfo
            {
                get;
                set;
            }

            public SignatureReference Reference
            {
                get;
                set;
            }


            /// <summary>
            /// Writes the /Sig dictionary and reserves the space FinalizeSignature overwrites: the
            /// /Contents key is not written here but left as a run of spaces of the final length,
            /// and the fourth /ByteRange number is left as ten spaces.
            /// </summary>
            public static void Write(PdfWriter writer, object obj) {
                SignatureDictionary fields = (SignatureDictionary)obj;
                DigitalSignature sig = fields.m_field.Owner;
                writer.OpenDictionary();
                writer.CurrentDictionary.AddName("/Type", fields.Type);
                writer.CurrentDictionary.AddName("/Filter", fields.Filter);
                writer.CurrentDictionary.AddName("/SubFilter", fields.SubFilter);

                if (fields.Name != null) {
                    writer.CurrentDictionary.AddString("/Name", fields.Name);
                }


                if (fields.Location != null) {
                    writer.CurrentDictionary.AddString("/Location", fields.Location);
                }



                if (fields.Reason != null) {
                    writer.CurrentDictionary.AddString("/Reason", fields.Reason);
                }


                if (fields.ContactInfo != null) {
                    writer.CurrentDictionary.AddString("/ContactInfo", fields.ContactInfo);
                }


                if (fields.SigningTime != DateTime.MinValue) {
                    writer.CurrentDictionary.AddDate("/M", fields.SigningTime);
                }

                // The /Reference array is written only for DocMDP, and the choice reads the
                // signer's DocumentTransform, not the reference's own TransformMethod.
                if (sig.properties.DocumentTransform == TransformKind.DocMDP) {
                    writer.CurrentDictionary.BeginArray("/Reference");
                    SignatureReference.WriteReference(writer, fields.Reference);
                    writer.CurrentArray.Close();
                }
                
                // The cast throws if the writer's stream is not a PdfStream.
                PdfStream strm = (PdfStream)writer.Stream;
                
                // Pending output is pushed to the stream first, so that the stream position plus
                // what remains in writer.Buffer is the absolute offset of the next character.
                writer.WritePending();
                strm.FlushPending();
                sig.byteRangeFilePosition = (int)strm.Position + writer.Buffer.Length;
                // Reserved length is 9 for "/Contents", two hex digits per signature byte, and 3
                // for the space, '<' and '>'; a 1,000-byte signature gives 2,012.
                sig.digitalSignSectionLength = "/Contents".Length + sig.SignatureLength * 2 + 3;
                fields.ByteRange = new int[4];
                fields.ByteRange[0] = 0;
                // First range ends after "/Contents " (10 characters), just before '<'; with the
                // section at offset 40,000 this is 40,010.
                fields.ByteRange[1] = sig.byteRangeFilePosition + "/Contents ".Length;
                // Second range starts right after '>', for example 40,000 + 2,012 = 42,012.
                fields.ByteRange[2] = sig.byteRangeFilePosition + sig.digitalSignSectionLength;
                for (int i = 0; i < sig.digitalSignSectionLength; i++) {
                    writer.Buffer.Append(' ');
                }
                
                writer.CurrentDictionary.BeginArray("/ByteRange");
                // Only three numbers go in now; the fourth depends on the final file length.
                for (int i = 0; i < 3; i++) {
                    writer.CurrentArray.AddNumber(fields.ByteRange[i]);
                }

                // Offset of the ten spaces that FinalizeSignature overwrites with a space and the
                // fourth number, so that number may have at most nine digits.
                sig.byteRangeValueFilePosition = (int)strm.Position + writer.Buffer.Length;
                sig.byteRangeValueLength = 10;
                for (int i = 0; i < sig.byteRangeValueLength; i++) {
                    writer.Buffer.Append(' ');
                }
                writer.CurrentArray.Close();
                writer.CurrentDictionary.Close();
                writer.EndObject();
            }
        }

        /// <summary>
        /// Signature form field and its widget annotation, written as one dictionary by WriteField.
        /// </summary>
        private class SignatureField
        { 
            /// <summary>
            /// Back reference used by SignatureDictionary.Write to store offsets on the owner.
            /// </summary>
            public readonly DigitalSignature Owner;
            public SignatureField(DigitalSignature owner) {
                this.Owner = owner;
            }
            public string FieldType{get;set;}
            public string FieldName{get;set;}
            public string Type{get;set;}
            public SignatureDictionary Value{get;set;}
            public string Subtype{get;set;}
            public int Flags{get;set;}
            /// <summary>
            /// Assigned from SignerInfo.Position through SetProperties.
            /// </summary>
            public BoundingBox Rect{get;set;}
            public Dalronia.Publisher.Rendering.PublishedPage Page{get;set;}

            /// <summary>
            /// Writes the merged field and widget dictionary; when a value is present it also gets
            /// the value's indirect object, hooks SignatureDictionary.Write to it, flags it for
            /// writing and references it as /V.
            /// </summary>
            public static void WriteField(PdfWriter writer, object obj) {
                SignatureField field = (SignatureField)obj;
                writer.OpenDictionary();
                
                writer.CurrentDictionary.AddName("/FT", field.FieldType);
                writer.CurrentDictionary.AddString("/T", field.FieldName);
                writer.CurrentDictionary.AddName("/Type", field.Type);
                writer.CurrentDictionary.AddName("/Subtype", field.Subtype);
                writer.CurrentDictionary.AddNumber("/F", field.Flags);
                writer.CurrentDictionary.AddRectangle("/Rect", field.Rect);
                if (field.Value != null) {
                    writer.CurrentIndirect = writer.GetIndirect(field.Value, true);
                    writer.CurrentIndirect.OnIndirect += new ObjectWriteHandler(SignatureDictionary.Write);
                    writer.CurrentIndirect.WriteIndirect = true;
                    writer.CurrentDictionary.AddReference("/V", field.Value);
                }
                // /P is written only when a page was assigned.
                if (field.Page != null) {
                    writer.CurrentDictionary.AddReference("/P", field.Page);
                }

                writer.CurrentDictionary.Close();
                writer.EndObject();
            }
        }

        /// <summary>
        /// DocMDP /SigRef entry of the signature's /Reference array.
        /// </summary>
        private class SignatureReference {
            private byte[] hash;
            /// <summary>
            /// Offsets just before and just after /DigestValue, written out as /DigestLocation.
            /// </summary>
            private int[] endHashPosition;

            public string Type {
                get;
                set;
            }

            public SignatureTransformMethod TransformMethod {
                get;
                set;
            }

            public TransformParameters TransformParams {
                get;
                set; 
            }

            public PDFIndirect Data{
                get;
                set; 
            }

            public DigestAlgorithm DigestMethod {
                get;
                set;
            }
            /// <summary>
            /// Writes the /SigRef dictionary; only DocMDP is accepted, and any other method throws
            /// ApplicationException.
            /// </summary>
            public static void WriteReference(PdfWriter writer, object value){
                SignatureReference data = (SignatureReference)value;
                writer.OpenDictionary();
                writer.CurrentDictionary.AddName("/Type", data.Type);
                string strTransform;
                switch(data.TransformMethod){
                    case SignatureTransformMethod.DocMDP:
                        strTransform = "/DocMDP";
                        break;
                    default:
                        throw new ApplicationException("Unsupported transform method");
                }

                writer.CurrentDictionary.AddName("/TransformMethod", strTransform);
                TransformParameters.WriteParameters("/TransformParams", writer, data.TransformParams);

                writer.CurrentDictionary.AddReference("/Data", data.Data);
                // Any value other than MD5 is written as /SHA1.
                writer.CurrentDictionary.AddName("/DigestMethod", data.DigestMethod == DigestAlgorithm.MD5 ? "/MD5" : "/SHA1");

                data.endHashPosition = new int[2];
                // Offset before /DigestValue, taken as stream position plus the characters not yet
                // flushed from the buffer.
                data.endHashPosition[0] = (int)writer.Stream.Position + writer.Buffer.Length;

                HashAlgorithm md;
                if (data.DigestMethod == DigestAlgorithm.SHA1) {
                    md = System.Security.Cryptography.SHA1.Create();
                }
                else {
                    md = System.Security.Cryptography.MD5.Create();
                }
                md.Initialize();
                // The digest value is the MD5 or SHA-1 of a one-byte array holding zero.
                data.hash = md.ComputeHash(new byte[1]);
                writer.CurrentDictionary.AddBytes("/DigestValue", data.hash, false);

                data.endHashPosition[1] = (int)writer.Stream.Position + writer.Buffer.Length;
                writer.CurrentDictionary.BeginArray("/DigestLocation");
                writer.CurrentArray.AddNumber(data.endHashPosition[0]);

                writer.CurrentArray.AddNumber(data.endHashPosition[1]);
                writer.CurrentArray.Close();

                writer.CurrentDictionary.Close();
            }
        }

        /// <summary>
        /// DocMDP /TransformParams dictionary holding its type and the /P permission level.
        /// </summary>
        private class TransformParameters {
            public string Type {
                get;
                set;
            }

            public int PermissionLevel {
                get;
                set;
            }

            public static void WriteParameters(string name, PdfWriter writer, object value) {
                TransformParameters data = (TransformParameters)value;
                writer.CurrentDictionary.BeginDictionary(name);
                writer.CurrentDictionary.AddName("/Type", data.Type);
                writer.CurrentDictionary.AddNumber("/P", data.PermissionLevel);
                writer.CurrentDictionary.Close();
            }
        }

        #endregion

        #region public methods

        /// <summary>
        /// Patches the complete file in strm: writes the fourth /ByteRange number, collects the
        /// bytes after the reserved section, adds them to the running digest, signs it and writes
        /// /Contents with the hex signature into the gap; strm must be seekable and readable and
        /// already hold the whole file.
        /// </summary>
        public void FinalizeSignature(PdfStream strm) {
            // AutoFlush pushes each Write into strm at once, which matters because the code seeks
            // and reads strm between writes.
            StreamWriter writer = new StreamWriter(strm) { AutoFlush = true };
            // The fourth number is the length of everything after the reserved section; a
            // 50,000-byte file with a 2,012-byte section at 40,000 gives 7,988.
            this.signature.Value.ByteRange[3] = (int)strm.Length - byteRangeFilePosition - digitalSignSectionLength;
            strm.Seek(byteRangeValueFilePosition, System.IO.SeekOrigin.Begin);
            string s = this.signature.Value.ByteRange[3].ToString();
            // Writes a space, the digits and trailing spaces, ten characters in all: " 7988"
            // followed by five spaces.
            writer.Write(' ');
            writer.Write(s);
            for (int i = 0; i < this.byteRangeValueLength - 1 - s.Length; i++) {
                writer.Write(' ');
            }
            int baseLen = (int)strm.Length;
            // 10, the length of "/Contents ".
            int offsetEnd = "/Contents".Length + 1;
            strm.Seek(byteRangeFilePosition, SeekOrigin.Begin);
            // Puts "/Contents " over the first ten reserved spaces so those bytes are part of what
            // gets hashed.
            writer.Write("/Contents" + ' ');
            // Buffer holds those ten characters followed by every byte after the reserved section.
            byte[] contentsW = new byte[baseLen - byteRangeFilePosition - digitalSignSectionLength + offsetEnd];
            strm.Seek(byteRangeFilePosition, System.IO.SeekOrigin.Begin);
            strm.Read(contentsW, 0, offsetEnd);
            strm.Seek(byteRangeFilePosition + digitalSignSectionLength, System.IO.SeekOrigin.Begin);
            strm.Read(contentsW, offsetEnd, baseLen - digitalSignSectionLength - byteRangeFilePosition);

            // Appended to whatever earlier UpdateDigest calls fed into the running SHA-1; the
            // bytes before the section are not read here.
            this.UpdateDigest(contentsW, 0, contentsW.Length);

            strm.Seek(byteRangeFilePosition, System.IO.SeekOrigin.Begin);
            // ComputeDigest finalizes the SHA-1 and returns the CMS message that becomes
            // /Contents.
            this.signature.Value.Contents = ComputeDigest();
            StringBuilder signVal = new StringBuilder();
            signVal.Append("/Contents");
            signVal.Append(" <");
            for (int i = 0; i < this.signature.Value.Contents.Length; i++) {
                // Uppercase hex, two characters per byte; the written text fills the reserved
                // section exactly when the signature is SignatureLength bytes long.
                signVal.Append(this.signature.Value.Contents[i].ToString("X2"));
            }
            signVal.Append(">");
            writer.Write(signVal.ToString());
        }

        /// <summary>
        /// Byte length of a CMS signature made with the current certificate over a fresh, empty
        /// SHA-1; every read performs a full signing and needs a loaded certificate.
        /// </summary>
        public int SignatureLength{
            get {
                return GenerateSignature(
                     this.properties.Certificate, System.Security.Cryptography.SHA1.Create()).Length;
                     
            }
        }

        /// <summary>
        /// Feeds bytes into the running SHA-1 without finalizing it, so successive calls hash their
        /// data in call order.
        /// </summary>
        public void UpdateDigest(byte[] pdfObjects, int pdfObjectOffset, int pdfObjectCount) {
            this.hashalgorithm.TransformBlock(pdfObjects, pdfObjectOffset, pdfObjectCount, null, 0);
        }

        /// <summary>
        /// Finalizes the running SHA-1 and returns the CMS-encoded signature of that digest.
        /// </summary>
        public byte[] ComputeDigest() {
            return GenerateSignature(
                 this.properties.Certificate, hashalgorithm);
        }

        public Dalronia.Publisher.Rendering.PublishedPage Appearance {
            get;
            set;
        }

        #endregion

        #region public property
        /// <summary>
        /// Setting a SignerInfo binds it to this instance, which pushes its non-null values into
        /// the signature dictionary.
        /// </summary>
        public SignerInfo Signer
        {
            get{return this.properties;}
            set{this.properties = value; properties.Parent = this;}
        }
        #endregion

        #region public classes
        /// <summary>
        /// Signer details and certificate; the values are kept here and copied into the parent's
        /// signature dictionary by SetProperties.
        /// </summary>
        public class SignerInfo
        {
            #region  private fields
            private string contactInfo;
            private string location;
            private string author;
            private string reason;
            private BoundingBox position;
            private DigitalSignature builder;
            private Dalronia.Arabic.EncryptedText certificatePassword = new Dalronia.Arabic.EncryptedText(string.Empty);
            #endregion
            /// <summary>
            /// Position starts as a zero-size box and DocumentTransform as DocMDP, so Write emits
            /// the /Reference array unless this is changed.
            /// </summary>
            public SignerInfo()
            {
                this.position = new BoundingBox(0d, 0d, 0d, 0d);
                this.DocumentTransform = TransformKind.DocMDP;
            }

            public SignerInfo(DigitalSignature builder) : this()
            {
                this.Parent = builder;
            }

            /// <summary>
            /// Path of the certificate file
            /// </summary>
            public string CertificatePath {
                get;
                private set;
            }

            /// <summary>
            /// Password of the certificate file
            /// </summary>
            public string Password {
                get {
                    return this.certificatePassword.ToString();
                }
            }

            /// <summary>
            /// Picks a DSA or RSA PKCS#1 formatter for the key; a null key fails both type tests
            /// and gets the missing-private-key message, while any other key type gets the
            /// unsupported-format one.
            /// </summary>
            private static AsymmetricSignatureFormatter GetFormatter(AsymmetricAlgorithm key) {
                AsymmetricSignatureFormatter formatter;
                if (key is DSA) {
                    formatter = new DSASignatureFormatter(key);
                }
                else if (key is RSA) {
                    formatter = new RSAPKCS1SignatureFormatter(key);
                }
                else {
                    if (key == null) {
                        throw new InvalidOperationException("certificate doesn't contain private key");
                    }
                    throw new InvalidOperationException("unsupported private key format");
                }
                formatter.SetKey(key);
                return formatter;
            }

            /// <summary>
            /// Loads the signing certificate
            /// </summary>
            /// <param name="path">Certificate file path</param>
            /// <param name="password">Password to the certificate file</param>
            /// <returns>True if success</returns>
            public bool LoadCertificate(string path, string password) {
                // SHA-1 of empty input, used only as the hash for the trial signature below.
                HashAlgorithm md = System.Security.Cryptography.SHA1.Create();
                md.Initialize();
                md.TransformFinalBlock(new byte[1] { 0 }, 0, 0);

                // Certificate is assigned before the trial signature, so it stays set even when
                // that signature fails and this method throws.
                try {
                    this.Certificate = new System.Security.Cryptography.X509Certificates.X509Certificate2(path, password);
                }
                catch (CryptographicException e) {
                    throw new CryptographicException(
                        "An error with the certificate occurs. Possible reasons:" +
                        "1.the certificate's password is incorrect;" +
                        "2.the certificate is invalid;" +
                        "3.the certificate file does not exist or unavailable.", e);
                }
                try {
                    // Trial signature that checks the private key is present and usable; formatter
                    // errors are rethrown with the file name put in front of the message.
                    GetFormatter(this.Certificate.PrivateKey).CreateSignature(md);
                }
                catch (InvalidOperationException e) {
                    throw new System.ApplicationException(System.IO.Path.GetFileName(path) + ": " + e.Message, e);
                }

                // Path and password are recorded only after both steps succeed; the method returns
                // true or throws, never false.
                this.CertificatePath = path;
                this.certificatePassword = new Dalronia.Arabic.EncryptedText(password);
                return true;
            }

            #region public properties
            /// <summary>
            /// The information of the sender (contacts)
            /// </summary>
            public string ContactInfo2
            {
                get{return this.contactInfo;}
                set
                {
                    this.contactInfo = value;
                    SetProperties();
                }
            }
            /// <summary>
            /// The information of the sender (location)
            /// </summary>
            public string Location2
            {
                get{return this.location;}
                set
                {
                    this.location = value;
                    SetProperties();
                }
            }
            /// <summary>
            /// The information of the sender (name)
            /// </summary>
            public string SignerName
            {
                get{return this.author;}
                set
                {
                    this.author = value;
                    SetProperties();
                }
            }
            /// <summary>
            /// The information of the sender (reason)
            /// </summary>
            public string Reason2
            {
                get{return this.reason;}
                set
                {
                    this.reason = value;
                    SetProperties();
                }
            }

            /// <summary>
            /// Setting Position also sets the field's Rect; a null value is stored but not copied.
            /// </summary>
            public BoundingBox Position
            {
                get{return this.position;}
                set
                {
                    this.position = value;
                    SetProperties();
                }
            }

            /// <summary>
            /// Setting Parent copies the current values into that parent's signature dictionary.
            /// </summary>
            public DigitalSignature Parent
            {
                get{return this.builder;}
                set
                {
                    this.builder = value;
                    SetProperties();
                }
            }

            /// <summary>
            /// When DocMDP, SignatureDictionary.Write adds the /Reference array.
            /// </summary>
            public TransformKind DocumentTransform {
                get;
                set;
            }

            public System.Security.Cryptography.X509Certificates.X509Certificate2 Certificate {
                get;
                private set;
            }

            #endregion

            #region private methods
            /// <summary>
            /// Setting up the properties of the target object
            /// </summary>
            private void SetProperties()
            {
                // Copies each non-null value to the parent's signature dictionary and field
                // rectangle; a null leaves any earlier copied value in place, and nothing happens
                // while there is no parent.
                if(this.builder == null)
                    return;
                if(this.contactInfo != null)
                    this.builder.signature.Value.ContactInfo = this.contactInfo;
                if(this.location != null)
                    this.builder.signature.Value.Location = this.location;
                if(this.author != null)
                    this.builder.signature.Value.Name = this.author;
                if(this.reason != null)
                    this.builder.signature.Value.Reason = this.reason;
                if(this.position != null)
                    this.builder.signature.Rect = this.position;
            }
            #endregion
        }
        #endregion

        #region public enums
        /// <summary>
        /// Decides whether SignatureDictionary.Write emits the DocMDP /Reference array.
        /// </summary>
        public enum TransformKind {
            None = 0,
            DocMDP = 1,
        }

        /// <summary>
        /// WriteReference accepts only DocMDP.
        /// </summary>
        public enum SignatureTransformMethod {
            DocMDP = 0,
            UR = 1,
            FieldMDP = 2,
            Identity = 3,
        }

        /// <summary>
        /// Chooses the hash and the name that WriteReference uses for /DigestValue and
        /// /DigestMethod.
        /// </summary>
        public enum DigestAlgorithm {
            MD5 = 0,
            SHA1 = 1,
        }
        #endregion

        /// <summary>
        /// Signer details, read by IsSigned, SignatureDictionary.Write and the signing methods.
        /// </summary>
        private SignerInfo properties;
        private readonly AcroForm m_AcroForm;
        private readonly SignatureField signature;
        /// <summary>
        /// Running digest over the document bytes passed to UpdateDigest and FinalizeSignature.
        /// </summary>
        private readonly SHA1 hashalgorithm;
        /// <summary>
        /// Position of the signature contents in the output stream
        /// </summary>
        private int byteRangeFilePosition;

        /// <summary>
        /// Offset of the ten spaces reserved for the fourth /ByteRange number.
        /// </summary>
        private int byteRangeValueFilePosition;

        /// <summary>
        /// Length of the reserved /Contents section, fixed when Write runs.
        /// </summary>
        private int digitalSignSectionLength;

        /// <summary>
        /// Width of the reserved fourth /ByteRange number, set to 10 by Write.
        /// </summary>
        private int byteRangeValueLength;
    }
}
