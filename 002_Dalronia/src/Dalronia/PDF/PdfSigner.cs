/*
 * Produces a PDF digital signature for one document by building a single signature form field, its
 * signature value dictionary and a DocMDP reference, then emitting them through PdfWriter
 * deferred-write callbacks. WriteAcroForm or WriteSignatureField hooks WriteFieldDictionary, which
 * hooks WriteValueDictionary; that callback records where the /Contents entry and the last
 * /ByteRange number go and pads both with spaces. Once the whole file is in the stream,
 * FillSignatureContents writes the final ByteRange number, feeds the bytes after the signature gap
 * to the running SHA-1, and overwrites the gap with the hex-encoded CMS signature. SignerSettings
 * carries the certificate and descriptive text and copies them into the field whenever they
 * change. A certificate must be loaded before the value dictionary is written, because reserving
 * space signs a probe to measure the signature size.
 */
using Rectangle2 = Dalronia.BoundingBox;
namespace Dalronia.Pdf {
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Text;
    using System.Security.Cryptography;
    using System.Security.Cryptography.X509Certificates;
    using System.Security.Cryptography.Pkcs;

    /// <summary>
    /// Each instance signs one document: the offsets below are set while the value dictionary is
    /// written and are read back by FillSignatureContents.
    /// </summary>
    internal class PdfSigner {

        private readonly AcroFormData acroForm;
        private readonly SignatureField signatureField;
        /// <summary>
        /// Running SHA-1 of the signed bytes, fed through HashBytes in file order and finalized by
        /// ComputeSignature.
        /// </summary>
        private readonly System.Security.Cryptography.SHA1 hash;
        private SignerSettings settings;
        /// <summary>
        /// Stream offset of the ten spaces reserved for the fourth ByteRange entry, which is
        /// unknown until the file is complete.
        /// </summary>
        private int byteRangeLengthOffset;
        private int byteRangeLengthWidth;
        /// <summary>
        /// Byte offset of the "/Contents" key; contentsLength counts the key, a space, '&lt;', the
        /// hex digits and '&gt;'.
        /// </summary>
        private int contentsOffset;
        private int contentsLength;

        public PdfSigner() {
            acroForm = new AcroFormData();
            // Evaluates to 3 and is written as /SigFlags by WriteAcroForm.
            acroForm.SigFlags = (1 << 0) | (1 << 1);
            acroForm.Fields = new System.Collections.Generic.List<SignatureField>(1);
            signatureField = new SignatureField(this);
            SignatureValue sig = new SignatureValue(signatureField);
            SignatureReference r = new SignatureReference();
            TransformParams t = new TransformParams();
            t.Type = "/TransformParams";
            t.PermissionLevel = 1;
            r.Type = "/SigRef";
            r.Method = TransformMethod.DocMdp;
            r.Params = t;
            r.DigestMethod = DigestMethod.Md5;
            sig.Type = "/Sig";
            sig.Filter = "/Adobe.PPKMS";
            sig.SubFilter = "/adbe.pkcs7.sha1";
            sig.SigningTime = DateTime.Now;
            sig.Reference = r;
            signatureField.FieldType = "/Sig";
            // The field is not in the list yet, so IndexOf returns -1 and the name becomes
            // "Signature0".
            signatureField.FieldName = "Signature" + (acroForm.Fields.IndexOf(signatureField) + 1);
            signatureField.Type = "/Annot";
            signatureField.Subtype = "/Widget";
            signatureField.Flags = 132;
            signatureField.Value = sig;
            acroForm.Fields.Add(signatureField);
            hash = System.Security.Cryptography.SHA1.Create();
            hash.Initialize();
            // Must come after signatureField.Value is set: the constructor assigns Parent, which
            // runs UpdateSignature and writes through signatureField.Value.
            settings = new SignerSettings(this);
        }

        /// <summary>
        /// Finalizes the given hash, wraps the digest bytes as attached CMS content, signs them
        /// with the certificate and returns the DER encoding.
        /// </summary>
        private static byte[] CreateSignature(System.Security.Cryptography.X509Certificates.X509Certificate2 certificate, HashAlgorithm hashAlgorithm) {
            // An empty final block closes the hash so hashAlgorithm.Hash holds the digest of
            // everything fed before.
            hashAlgorithm.TransformFinalBlock(new byte[0], 0, 0);
            ContentInfo InfoContent = new ContentInfo(hashAlgorithm.Hash);
            SignedCms Cms = new SignedCms(InfoContent);
            CmsSigner CmsSigner = new CmsSigner(certificate);
            Cms.ComputeSignature(CmsSigner);
            AsnEncodedData Data = new AsnEncodedData(Cms.Encode());
            return Data.RawData;
        }

        /// <summary>
        /// Emits /AcroForm inline with /Fields as references, and hooks WriteFieldDictionary so
        /// each field object is written when its deferred write runs.
        /// </summary>
        public void WriteAcroForm(PdfWriter writer) {
            writer.CurrentDictionary.BeginDictionary("/AcroForm");
            writer.CurrentDictionary.AddNumber("/SigFlags", acroForm.SigFlags);
            writer.CurrentDictionary.BeginArray("/Fields");
            // i holds the field count; j walks the list.
            for (int i = acroForm.Fields.Count, j = 0; j < i; j++) {
                writer.GetDeferred(acroForm.Fields[j]).OnWrite += SignatureField.WriteFieldDictionary;
                writer.CurrentArray.AddReference(acroForm.Fields[j]);
            }
            writer.CurrentArray.Close();
            writer.CurrentDictionary.Close();
        }

        public void WritePerms(PdfWriter writer) {
            writer.CurrentDictionary.BeginDictionary("/Perms");
            // Points /DocMDP at the first field, which the constructor makes the signature field.
            writer.CurrentDictionary.AddReference("/DocMDP", acroForm.Fields[0]);
            writer.CurrentDictionary.Close();
        }

        /// <summary>
        /// Same hookup as WriteAcroForm for the lone field, returned so the caller controls when it
        /// is written.
        /// </summary>
        public DeferredWrite WriteSignatureField(PdfWriter writer) {
            DeferredWrite deferred = writer.GetDeferred(signatureField);
            deferred.OnWrite += SignatureField.WriteFieldDictionary;
            return deferred;
        }

        /// <summary>
        /// Must run only after the whole document is in the stream, because ByteRange[3] and the
        /// hashed tail both reach to stream.Length.
        /// </summary>
        public void FillSignatureContents(PdfOutputStream stream) {
            StreamWriter writer = new StreamWriter(stream);
            // Every Write must reach the stream before the following Seek or Read, or the reads
            // would see stale bytes.
            writer.AutoFlush = true;
            // Size of the tail after the gap; for example, length 90000, contentsOffset 5000 and
            // contentsLength 3012 give 81988.
            signatureField.Value.ByteRange[3] = (int)stream.Length - contentsOffset - contentsLength;
            stream.Seek(byteRangeLengthOffset, SeekOrigin.Begin);
            string lengthText = signatureField.Value.ByteRange[3].ToString();
            // The leading space plus the padding fill exactly byteRangeLengthWidth characters,
            // e.g. " 81988" and four spaces make ten; the number must fit in nine digits.
            writer.Write(' ');
            writer.Write(lengthText);
            for (int i = 0; i < byteRangeLengthWidth - 1 - lengthText.Length; ++i) {
                writer.Write(' ');
            }
            int length = (int)stream.Length;
            // "/Contents " is ten bytes, the part of the entry that lies inside the first
            // ByteRange span.
            int prefixLength = ("/Contents").Length + 1;
            stream.Seek(contentsOffset, SeekOrigin.Begin);
            writer.Write("/Contents" + ' ');
            // Buffer holds the prefix followed by the tail, e.g. 10 + 81988 = 81998 bytes.
            byte[] placeholder = new byte[length - contentsOffset - contentsLength + prefixLength];
            stream.Seek(contentsOffset, SeekOrigin.Begin);
            stream.Read(placeholder, 0, prefixLength);
            stream.Seek(contentsOffset + contentsLength, SeekOrigin.Begin);
            // Skips the gap and reads from contentsOffset + contentsLength to the end of the
            // stream.
            stream.Read(placeholder, prefixLength, length - contentsLength - contentsOffset);
            // Only the prefix and the tail are hashed here, leaving out the '<', the hex digits
            // and '>' between ByteRange[1] and ByteRange[2].
            HashBytes(placeholder, 0, placeholder.Length);
            stream.Seek(contentsOffset, SeekOrigin.Begin);

            signatureField.Value.Contents = ComputeSignature();
            StringBuilder builder = new StringBuilder();
            builder.Append("/Contents");
            builder.Append(" <");
            // Two uppercase hex digits per byte, so N signature bytes make the entry 2N + 12
            // characters, equal to contentsLength when N matches SignatureLength.
            for (int i = 0; i < signatureField.Value.Contents.Length; ++i) {
                builder.Append(signatureField.Value.Contents[i].ToString("X2"));
            }
            builder.Append(">");

            writer.Write(builder.ToString());
        }

        /// <summary>
        /// Signs a hash of empty input just to learn the encoded size; every read performs a full
        /// signing with the loaded certificate.
        /// </summary>
        public int SignatureLength {
            get {
                return CreateSignature(settings.Certificate, System.Security.Cryptography.SHA1.Create()).Length;
            }
        }

        /// <summary>
        /// Adds bytes to the running hash without finalizing it; callers must pass the signed
        /// regions in file order.
        /// </summary>
        public void HashBytes(byte[] buffer, int offset, int count) {
            hash.TransformBlock(buffer, offset, count, null, 0);
        }

        public byte[] ComputeSignature() {
            return CreateSignature(settings.Certificate, hash);
        }

        public Dalronia.Publisher.Rendering.Page Permissions {
            get {
                return signatureField.Permissions;
            }
            set {
                signatureField.Permissions = value;
            }
        }

        /// <summary>
        /// Assigning settings also sets Parent, which copies their non-null values into the
        /// signature field.
        /// </summary>
        public SignerSettings Signer {
            get {
                return settings;
            }
            set {
                settings = value;
                settings.Parent = this;
            }
        }

        /// <summary>
        /// The deferred write becomes the /Data reference written by WriteReference.
        /// </summary>
        public void SetSignedData(PdfWriter writer, Object signedData) {
            signatureField.Value.Reference.Data = writer.GetDeferred(signedData);
        }

        /// <summary>
        /// Position defaults to an empty rectangle, so this is normally false only until
        /// LoadCertificate succeeds.
        /// </summary>
        public bool IsSignerReady {
            get {
                return settings.Certificate != null && settings.Position != null;
            }
        }

        private class AcroFormData {
            public List<SignatureField> Fields;
            public int SigFlags;
        }

        private class SignatureField {
            public string FieldType;
            public string FieldName;
            public string Type;
            public SignatureValue Value;
            public string Subtype;
            public int Flags;
            public Rectangle2 Rect;
            public Dalronia.Publisher.Rendering.Page Permissions;
            public readonly PdfSigner Owner;

            public SignatureField(PdfSigner owner) {
                this.Owner = owner;
            }

            /// <summary>
            /// Writes one field object; if it has a value, the value dictionary is registered as a
            /// separate deferred write and only referenced from /V here.
            /// </summary>
            public static void WriteFieldDictionary(PdfWriter writer, Object value) {
                SignatureField field = (SignatureField)value;
                writer.BeginObject();
                writer.CurrentDictionary.AddName("/FT", field.FieldType);
                writer.CurrentDictionary.AddString("/T", field.FieldName);
                writer.CurrentDictionary.AddName("/Type", field.Type);
                writer.CurrentDictionary.AddName("/Subtype", field.Subtype);

                writer.CurrentDictionary.AddNumber("/F", field.Flags);
                writer.CurrentDictionary.AddRectangle("/Rect", field.Rect);
                if (field.Value != null) {
                    // The deferred write is kept on writer.SignatureWrite and marked Suppressed
                    // before /V refers to it.
                    writer.SignatureWrite = writer.GetDeferred(field.Value, true);
                    writer.SignatureWrite.OnWrite += SignatureValue.WriteValueDictionary;
                    writer.SignatureWrite.Suppressed = true;
                    writer.CurrentDictionary.AddReference("/V", field.Value);
                }
                if (field.Permissions != null) {
                    // Written only when a page has been assigned through Permissions.
                    writer.CurrentDictionary.AddReference("/P", field.Permissions);
                }
                writer.CurrentDictionary.Close();
                writer.EndObject();
            }
        }

        private class SignatureValue {
            public string Type;
            public string Filter;
            public string SubFilter;
            public byte[] Contents;
            public int[] ByteRange;
            public string SignerName;
            public string Location;
            public string Reason;
            public string ContactInfo;
            public DateTime SigningTime = DateTime.MinValue;
            public SignatureReference Reference;
            public readonly SignatureField Field;

            public SignatureValue(SignatureField field) {
                this.Field = field;
            }

            /// <summary>
            /// Writes the signature dictionary and reserves space for /Contents and the last
            /// /ByteRange number, storing their offsets on the owning PdfSigner.
            /// </summary>
            public static void WriteValueDictionary(PdfWriter writer, Object value) {
                SignatureValue sig = (SignatureValue)value;
                PdfSigner signer = sig.Field.Owner;
                writer.BeginObject();
                writer.CurrentDictionary.AddName("/Type", sig.Type);
                writer.CurrentDictionary.AddName("/Filter", sig.Filter);
                writer.CurrentDictionary.AddName("/SubFilter", sig.SubFilter);
                if (sig.SignerName != null) {
                    writer.CurrentDictionary.AddString("/Name", sig.SignerName);
                }
                if (sig.Location != null) {
                    writer.CurrentDictionary.AddString("/Location", sig.Location);
                }
                if (sig.Reason != null) {
                    writer.CurrentDictionary.AddString("/Reason", sig.Reason);
                }
                if (sig.ContactInfo != null) {
                    writer.CurrentDictionary.AddString("/ContactInfo", sig.ContactInfo);
                }
                if (sig.SigningTime != DateTime.MinValue) {
                    writer.CurrentDictionary.AddDate("/M", sig.SigningTime);
                }
                // The /Reference array with the DocMDP entry appears only in Reference mode, which
                // SignerSettings selects by default.
                if (signer.Signer.Mode == ReferenceMode.Reference) {
                    writer.CurrentDictionary.BeginArray("/Reference");
                    SignatureReference.WriteReference(writer, sig.Reference);
                    writer.CurrentArray.Close();
                }

                PdfOutputStream W = (PdfOutputStream)writer.OutputStream;
                // Pending text is flushed before hashing ends and before any offset is taken.
                writer.DrainBuffer();
                W.EndHashing();
                // The offset is the stream position plus text still pending in Buffer. Both must be
                // counted, or the later Seek lands on the wrong bytes.
                signer.contentsOffset = (int)W.Position + writer.Buffer.Length;
                // With a 1500-byte signature: 9 + 3000 + 3 = 3012, covering "/Contents", a space,
                // '<', 3000 hex digits and '>'.
                signer.contentsLength = ("/Contents").Length + signer.SignatureLength * 2 + 3;
                sig.ByteRange = new int[4];
                sig.ByteRange[0] = 0;
                // The first span ends just after "/Contents ", e.g. offset 5000 gives 5010.
                sig.ByteRange[1] = signer.contentsOffset + ("/Contents ").Length;
                // The second span starts right after the reserved gap, e.g. 5000 + 3012 = 8012.
                sig.ByteRange[2] = signer.contentsOffset + signer.contentsLength;
                // Spaces hold the place of the whole /Contents entry, which FillSignatureContents
                // overwrites in place.
                for (int i = 0; i < signer.contentsLength; ++i) {
                    writer.Buffer.Append(' ');
                }

                writer.CurrentDictionary.BeginArray("/ByteRange");
                // Only three values are known now; the fourth is patched later into the spaces
                // reserved below.
                for (int i = 0; i < 3; ++i) {
                    writer.CurrentArray.AddNumber(sig.ByteRange[i]);
                }
                signer.byteRangeLengthOffset = (int)W.Position + writer.Buffer.Length;
                signer.byteRangeLengthWidth = 10;
                for (int i = 0; i < signer.byteRangeLengthWidth; ++i) {
                    writer.Buffer.Append(' ');
                }
                writer.CurrentArray.Close();
                writer.CurrentDictionary.Close();
                writer.EndObject();
            }
        }

        private class TransformParams {
            public string Type;
            public int PermissionLevel;

            /// <summary>
            /// Writes the parameters as an inline dictionary under the given key inside the current
            /// dictionary.
            /// </summary>
            public static void WriteTransformParams(string name, PdfWriter writer, Object value) {
                TransformParams dcm = (TransformParams)value;
                writer.CurrentDictionary.BeginDictionary(name);
                writer.CurrentDictionary.AddName("/Type", dcm.Type);
                writer.CurrentDictionary.AddNumber("/P", dcm.PermissionLevel);
                writer.CurrentDictionary.Close();
            }
        }

        private class SignatureReference {
            public string Type;
            public TransformMethod Method;
            public TransformParams Params;
            public DeferredWrite Data;
            public DigestMethod DigestMethod;
            public byte[] DigestValue;
            public int[] DigestLocation;

            /// <summary>
            /// Writes the DocMDP reference entry; only DocMdp is accepted, and any other method
            /// throws ApplicationException.
            /// </summary>
            public static void WriteReference(PdfWriter writer, Object value) {
                SignatureReference reference = (SignatureReference)value;
                writer.BeginObject();
                writer.CurrentDictionary.AddName("/Type", reference.Type);
                string method;
                switch (reference.Method) {
                    case TransformMethod.DocMdp:
                        method = "/DocMDP";
                        break;
                    default:
                        throw new ApplicationException("Unsupported transform method");
                }

                writer.CurrentDictionary.AddName("/TransformMethod", method);
                TransformParams.WriteTransformParams("/TransformParams", writer, reference.Params);
                writer.CurrentDictionary.AddReference("/Data", reference.Data);
                // Md5 maps to /MD5; any other value is written as /SHA1.
                writer.CurrentDictionary.AddName("/DigestMethod", (reference.DigestMethod == DigestMethod.Md5) ? "/MD5" : "/SHA1");
                reference.DigestLocation = new int[2];
                // Offsets combine the stream position with buffered characters, which holds only
                // while buffered text is one byte per character.
                reference.DigestLocation[0] = (int)writer.OutputStream.Position + writer.Buffer.Length;

                HashAlgorithm digest;
                if (reference.DigestMethod != DigestMethod.Md5) {
                    digest = System.Security.Cryptography.SHA1.Create();
                } else {
                    digest = System.Security.Cryptography.MD5.Create();
                }
                digest.Initialize();
                // The digest is taken over a one-byte array holding zero.
                reference.DigestValue = digest.ComputeHash(new byte[1]);
                writer.CurrentDictionary.AddHexString("/DigestValue", reference.DigestValue, false);

                reference.DigestLocation[1] = (int)writer.OutputStream.Position + writer.Buffer.Length;
                writer.CurrentDictionary.BeginArray("/DigestLocation");
                writer.CurrentArray.AddNumber(reference.DigestLocation[0]);
                writer.CurrentArray.AddNumber(reference.DigestLocation[1]);
                writer.CurrentArray.Close();
                writer.CurrentDictionary.Close();
            }
        }

        public class SignerSettings {
            private string certificatePath;
            private Dalronia.Geometry.PasswordHolder password;
            private string contactInfo;
            private string location;
            private string signerName;
            private string reason;
            private Rectangle2 position;
            private PdfSigner parent;
            private ReferenceMode mode;
            private X509Certificate2 certificate;

            /// <summary>
            /// Position's setter runs UpdateSignature while parent is still null, so it returns
            /// early; the later mode assignment leaves Reference in effect.
            /// </summary>
            public SignerSettings() {
                Mode = ReferenceMode.None;
                Position = new Rectangle2(0, 0, 0, 0);
                mode = ReferenceMode.Reference;
            }

            public SignerSettings(PdfSigner parent)
                : this() {
                Parent = parent;
            }

            public string CertificatePath {
                get { return certificatePath; }
            }

            /// <summary>
            /// password is set only by LoadCertificate, so reading this before then throws.
            /// </summary>
            public string Password {
                get {
                    return password.ToString();
                }
            }

            /// <summary>
            /// A bad path or password surfaces as an exception from the X509Certificate2
            /// constructor, so a return always yields true.
            /// </summary>
            public bool LoadCertificate(string path, string password) {
                certificate = new System.Security.Cryptography.X509Certificates.X509Certificate2(path, password);
                certificatePath = path;
                this.password = new Dalronia.Geometry.PasswordHolder(password);
                return true;
            }

            public String ContactInfo {
                get {
                    return contactInfo;
                }
                set {
                    contactInfo = value;
                    UpdateSignature();
                }
            }

            public String Location {
                get {
                    return location;
                }
                set {
                    location = value;
                    UpdateSignature();
                }
            }

            public String SignerName {
                get {
                    return signerName;
                }
                set {
                    signerName = value;
                    UpdateSignature();
                }
            }

            public String Reason {
                get {
                    return reason;
                }
                set {
                    reason = value;
                    UpdateSignature();
                }
            }

            public Rectangle2 Position {
                get {
                    return position;
                }
                set {
                    position = value;
                    UpdateSignature();
                }
            }

            /// <summary>
            /// Setting Parent pushes the current values into the parent's signature field.
            /// </summary>
            public PdfSigner Parent {
                get { return parent; }
                set {
                    parent = value;
                    UpdateSignature();
                }
            }

            public ReferenceMode Mode {
                get { return mode; }
                set { mode = value; }
            }

            public X509Certificate2 Certificate {
                get { return certificate; }
            }

            /// <summary>
            /// Copies only non-null values, so setting a property to null leaves the earlier value
            /// in the signature.
            /// </summary>
            private void UpdateSignature() {
                if (parent == null) return;
                if (contactInfo != null) {
                    parent.signatureField.Value.ContactInfo = contactInfo;
                }
                if (location != null) {
                    parent.signatureField.Value.Location = location;
                }
                if (signerName != null) {
                    parent.signatureField.Value.SignerName = signerName;
                }
                if (reason != null) {
                    parent.signatureField.Value.Reason = reason;
                }
                if (position != null) {
                    parent.signatureField.Rect = position;
                }
            }
        }

        /// <summary>
        /// Reference makes WriteValueDictionary emit a /Reference array; None leaves it out.
        /// </summary>
        public enum ReferenceMode {
            None,
            Reference
        }

        /// <summary>
        /// Only DocMdp is written by WriteReference; the others throw there.
        /// </summary>
        public enum TransformMethod {
            DocMdp = 0,
            FieldMdp = 1,
            UsageRights = 2,
            Unspecified = 3
        }

        public enum DigestMethod {
            Md5 = 0,
            SHA1 = 1
        }
    }
}
