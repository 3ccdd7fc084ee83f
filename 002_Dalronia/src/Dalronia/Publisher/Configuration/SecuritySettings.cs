/*
 * Holds the signing and encryption settings of a configuration section named "security", and turns
 * the encryption part into passwords, a permission bit mask and an on/off flag. Each public
 * property forwards to a static option descriptor, passing the instance to GetValue or SetValue.
 * The static constructor builds twelve descriptors and groups them under two grid properties, one
 * for digital signature and one for encryption. Properties exposes just the two grids, while
 * PropertyList exposes the twelve underlying options. ResolveEncryption only reads the current
 * values.
 */
#region using

using System;
using System.Text;
using System.Xml.Serialization;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Security.Cryptography;
using System.Windows.Forms;

#endregion

namespace Dalronia.Publisher.Configuration {
    public class PdfSecurity : ConfigurableBase {

        #region Properties

        /// <summary>
        /// Backed by a StringOption, while the other text settings use ChoiceOption.
        /// </summary>
        public string CertificatePath {
            get {
                return m_CertificatePath.GetValue(this);
            }

            set {
                m_CertificatePath.SetValue(this, value);
            }
        }

        /// <summary>
        /// Its descriptor carries PasswordPropertyTextAttribute(true), so property grids mask the
        /// value; the user and owner passwords carry the same attribute.
        /// </summary>
        public string CertificatePassword {
            get {
                return m_CertificatePassword.GetValue(this);
            }

            set {
                m_CertificatePassword.SetValue(this, value);
            }
        }

        public string SignerContactInfo {
            get {
                return m_SignerContactInfo.GetValue(this);
            }

            set {
                m_SignerContactInfo.SetValue(this, value);
            }
        }

        public string SignerLocation {
            get {
                return m_SignerLocation.GetValue(this);
            }

            set {
                m_SignerLocation.SetValue(this, value);
            }
        }

        public string SignerName {
            get {
                return m_SignerName.GetValue(this);
            }

            set {
                m_SignerName.SetValue(this, value);
            }
        }

        public string SigningReason {
            get {
                return m_SigningReason.GetValue(this);
            }

            set {
                m_SigningReason.SetValue(this, value);
            }
        }

        /// <summary>
        /// ResolveEncryption turns a null value into an empty string.
        /// </summary>
        public string UserPassword {
            get {
                return m_UserPassword.GetValue(this);
            }

            set {
                m_UserPassword.SetValue(this, value);
            }
        }

        /// <summary>
        /// When left empty, ResolveEncryption may replace it with a random value under the
        /// conditions described there.
        /// </summary>
        public string OwnerPassword {
            get {
                return m_OwnerPassword.GetValue(this);
            }

            set {
                m_OwnerPassword.SetValue(this, value);
            }
        }

        /// <summary>
        /// All four permission flags default to true; each one set to false clears its bits in
        /// ResolveEncryption's mask.
        /// </summary>
        public bool CanPrint {
            get {
                return m_CanPrint.GetValue(this);
            }

            set {
                m_CanPrint.SetValue(this, value);
            }
        }

        /// <summary>
        /// Also decides, when the owner password is empty and the user password is empty too,
        /// whether ResolveEncryption generates an owner password: it does so only when this flag is
        /// false.
        /// </summary>
        public bool CanModifyContent {
            get {
                return m_CanModify.GetValue(this);
            }

            set {
                m_CanModify.SetValue(this, value);
            }
        }

        public bool CanExtractContent {
            get {
                return m_CanExtract.GetValue(this);
            }

            set {
                m_CanExtract.SetValue(this, value);
            }
        }

        public bool CanPrintHighQuality {
            get {
                return m_CanPrintHQ.GetValue(this);
            }

            set {
                m_CanPrintHQ.SetValue(this, value);
            }
        }

        #endregion

        #region Overrides

        #region Properties

        /// <summary>
        /// Top-level view: only the two grid properties.
        /// </summary>
        protected override ConfigurableProperty[] Properties {
            get {
                return m_Properties;
            }
        }

        /// <summary>
        /// Flat list of the twelve individual options, in the order the static constructor lists
        /// them.
        /// </summary>
        protected override ConfigurableProperty[] PropertyList {
            get {
                return m_ChildProperties;
            }
        }

        #endregion
        #endregion

        #region Constructors

        /// <summary>
        /// Section key "security" with no parent.
        /// </summary>
        public PdfSecurity()
            : base("security") {
        }

        /// <summary>
        /// Same key, attached under the given parent section.
        /// </summary>
        public PdfSecurity(ConfigSection parent)
            : base("security", parent) {
        }

        #endregion

        #region Static members and Initialization
        /// <summary>
        /// Descriptors are static and shared by every instance; the accessors pass this so each
        /// read or write is tied to one instance.
        /// </summary>
        private static readonly StringOption m_CertificatePath;
        private static readonly ChoiceOption m_CertificatePassword;
        private static readonly ChoiceOption m_SignerContactInfo;
        private static readonly ChoiceOption m_SignerLocation;
        private static readonly ChoiceOption m_SignerName;
        private static readonly ChoiceOption m_SigningReason;
        private static readonly ChoiceOption m_UserPassword;
        private static readonly ChoiceOption m_OwnerPassword;
        private static readonly BooleanOption m_CanPrint;
        private static readonly BooleanOption m_CanModify;
        private static readonly BooleanOption m_CanExtract;
        private static readonly BooleanOption m_CanPrintHQ;
        private static readonly DefaultValueGridProperty m_DigitalSignatureGrid;
        private static readonly DefaultValueGridProperty m_EncryptionGrid;

        static PdfSecurity() {
            // The third constructor argument is the default value: null for every text option and
            // true for every permission flag.
            m_CertificatePath = new StringOption("certificate-path", 0, null) {
                DisplayName = "Certificate Path",
                Description = "Certificate Path",
                Category = "Digital Signature",
            };

            m_CertificatePassword = new ChoiceOption("certificate-password", 1, null) {
                DisplayName = "Certificate Password",
                Description = "Certificate Password",
                Category = "Digital Signature",
                Attributes = new PasswordPropertyTextAttribute[] { new PasswordPropertyTextAttribute(true) }
            };

            m_SignerContactInfo = new ChoiceOption("signer-contact-info", 2, null) {
                DisplayName = "Signer Contact Info",
                Description = "Signer Contact Info",
                Category = "Digital Signature",
            };

            m_SignerLocation = new ChoiceOption("signer-location", 3, null) {
                DisplayName = "Signer Location",
                Description = "Signer Location",
                Category = "Digital Signature",
            };

            m_SignerName = new ChoiceOption("signer-name", 4, null) {
                DisplayName = "Signer Name",
                Description = "Signer Name",
                Category = "Digital Signature",
            };

            m_SigningReason = new ChoiceOption("signing-reason", 5, null) {
                DisplayName = "Signing Reason",
                Description = "Signing Reason",
                Category = "Digital Signature",
            };

            m_UserPassword = new ChoiceOption("user-password", 6, null) {
                DisplayName = "User Password",
                Description = "User Password",
                Category = "Enryption settings",
                Attributes = new PasswordPropertyTextAttribute[] { new PasswordPropertyTextAttribute(true) }
            };

            m_OwnerPassword = new ChoiceOption("owner-password", 7, null) {
                DisplayName = "Owner Password",
                Description = "Owner Password",
                Category = "Enryption settings",
                Attributes = new PasswordPropertyTextAttribute[] { new PasswordPropertyTextAttribute(true) }
            };

            m_CanPrintHQ = new BooleanOption("can-print-HQ", 12, true) {
                DisplayName = "Can Print HQ",
                Description = "Can Print HQ",
                Category = "Enryption settings",
            };

            m_CanPrint = new BooleanOption("can-print", 9, true) {
                DisplayName = "Can Print",
                Description = "Can Print",
                Category = "Enryption settings",
            };

            m_CanModify = new BooleanOption("can-modify", 10, true) {
                DisplayName = "Can Modify",
                Description = "Can Modify",
                Category = "Enryption settings",
            };

            m_CanExtract = new BooleanOption("can-extract", 11, true) {
                DisplayName = "Can Extract",
                Description = "Can Extract",
                Category = "Enryption settings",
            };

            // Groups the six signing options for display; its renderer returns string.Empty for
            // any owner.
            m_DigitalSignatureGrid = new DefaultValueGridProperty("digital-signature", 13, null) {
                DisplayName = "Digital Signature",
                Description = "Set of options configuring digital signatures. Works for PDF & XPS outputs.",
                Category = "General",
                GridProperties = new ConfigurableProperty[] { m_CertificatePath, m_CertificatePassword, m_SignerContactInfo, m_SignerLocation, m_SignerName, m_SigningReason },
                DefaultValueRenderer = delegate(ConfigurableBase owner) { return string.Empty; },
            };

            // Groups the two passwords and four permission flags in the same way.
            m_EncryptionGrid = new DefaultValueGridProperty("encryption", 14, null) {
                DisplayName = "Encryption",
                Description = "Set of options configuring encryption and document permissions. Works for PDF output.",
                Category = "General",
                GridProperties = new ConfigurableProperty[] { m_UserPassword, m_OwnerPassword, m_CanPrint, m_CanModify, m_CanExtract, m_CanPrintHQ },
                DefaultValueRenderer = delegate(ConfigurableBase owner) { return string.Empty; },
            };

            m_Properties = new ConfigurableProperty[] {
                m_DigitalSignatureGrid,
                m_EncryptionGrid
            };

            m_ChildProperties = new ConfigurableProperty[] { m_CertificatePath, m_CertificatePassword, m_SignerContactInfo, m_SignerLocation, m_SignerName, m_SigningReason, m_UserPassword, m_OwnerPassword, m_CanPrintHQ, m_CanPrint, m_CanModify, m_CanExtract };
        }

        /// <summary>
        /// Both arrays are assigned only inside the static constructor and have no initializers, so
        /// declaring them after it changes nothing.
        /// </summary>
        private static readonly ConfigurableProperty[] m_Properties;
        private static readonly ConfigurableProperty[] m_ChildProperties;
        #endregion


        /// <summary>
        /// Derives encryption parameters from the current settings without changing them. The
        /// outputs are a user password, an owner password, a permission mask and a flag telling
        /// whether anything departs from the fully open default.
        /// </summary>
        public void ResolveEncryption(out string userPass, out string ownerPass, out uint permissionKeys, out bool enableOptions) {
            userPass = UserPassword;
            ownerPass = OwnerPassword;

            // Starts with every bit set except the two lowest. Each false flag clears bits with
            // XOR, which acts as a clear only because every toggled bit starts set and is toggled
            // at most once; e.g. CanPrint false alone gives 0xFFFFFFF8.
            permissionKeys = (UInt32)0xFFFFFFFC;
            if (CanPrint != true) permissionKeys ^= (UInt32)4;
            if (CanExtractContent != true) {
                // Refusing extraction clears two bits, 16 and 512.
                permissionKeys ^= (UInt32)16;
                permissionKeys ^= (UInt32)512;
            }
            if (CanModifyContent != true) permissionKeys ^= (UInt32)8;
            if (CanPrintHighQuality != true) permissionKeys ^= (UInt32)2048;

            // A missing user password paired with a set owner password becomes "".
            if (String.IsNullOrEmpty(userPass) && !String.IsNullOrEmpty(ownerPass)) userPass = "";

            // A random owner password is generated when none is given and either a user password
            // exists or modification is refused. E.g. both passwords empty with CanModifyContent
            // true leaves the owner password empty, whatever the other flags are.
            if (String.IsNullOrEmpty(ownerPass)) {
                if (!String.IsNullOrEmpty(userPass) || (String.IsNullOrEmpty(userPass) && !CanModifyContent)) {
                    // Generate random
                    byte[] rndPass = new byte[32];
                    using (RandomNumberGenerator rnd = RandomNumberGenerator.Create()) {
                        rnd.GetBytes(rndPass);
                    }
                    // Decodes the 32 random bytes with Encoding.Default to form the owner
                    // password.
                    ownerPass = Encoding.Default.GetString(rndPass);
                }
            }

            // Nulls become empty strings, so neither password output is ever null.
            if (userPass == null) userPass = "";
            if (ownerPass == null) ownerPass = "";

            // Options stay disabled only when both passwords are empty and the mask is untouched,
            // which means all four flags are true; e.g. empty passwords with CanPrint false gives
            // mask 0xFFFFFFF8 and enableOptions true.
            if (string.Empty.Equals(userPass)
                && string.Empty.Equals(ownerPass)
                && permissionKeys == (UInt32)0xFFFFFFFC) {
                enableOptions = false;
            } else {
                enableOptions = true;
            }
        }
    }
}
