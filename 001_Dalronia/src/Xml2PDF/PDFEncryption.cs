/*
 * Holds owner and user passwords and access permissions for PDF output, plus a usesDefaults flag
 * that records whether any of them was set explicitly.
 */
namespace Dalronia.Xml2PDF
{
	[System.Obsolete("Usage of the Dalronia.Publisher namespace classes is recomended.")]
	public class PDFEncryption
	{
		private string      ownerPassword = null;
		private string      userPassword = null;
		private AccessPermissions permissions;

		/// <summary>
		/// Cleared by the constructors that take permissions, by assigning Permissions, or by
		/// assigning a non-empty password. No setter sets it back to true.
		/// </summary>
		internal bool       usesDefaults = true;

		public PDFEncryption()
		{
			// With no settings given, all permissions are granted and both passwords stay null.
			permissions = AccessPermissions.AllowAll;
			usesDefaults = true;
		}

		public PDFEncryption(AccessPermissions accessPermissions, string ownerPassword)
		{
			this.ownerPassword = ownerPassword;
			permissions = accessPermissions;
			usesDefaults = false;
		}

		public PDFEncryption(AccessPermissions accessPermissions, string ownerPassword, string userPassword)
		{
			this.ownerPassword = ownerPassword;
			this.userPassword = userPassword;
			permissions = accessPermissions;
			usesDefaults = false;
		}

		public string OwnerPassword {
			get { return ownerPassword; }
			set {
				ownerPassword = value;
				if(ownerPassword != null && ownerPassword.Length != 0)
					usesDefaults = false;
			}
		}
		public string UserPassword {
			get { return userPassword; }
			set {
				userPassword = value;
				if (userPassword != null && userPassword.Length != 0)
					usesDefaults = false;
			}
		}
		public AccessPermissions Permissions {
			get { return permissions; }
			set { permissions = value; usesDefaults = false; }
		}
	}
}
