/*
 * Holds a list of X509 certificates that are read by index and counted, as an ActionBase built
 * over a PDF direct object. The static factory hides the base one and returns null, so no instance
 * is created through it. The private constructor hands the dictionary to the base class.
 */
#pragma warning disable 1591

namespace Dalronia.Pdf
{
	using System.Security.Cryptography.X509Certificates;
	using Dalronia.Core;

	/// <summary>
	/// Represents information about a signature in a <b>Document</b>.
	/// </summary>
	internal class CertificateStore : ActionBase
	{
		/// <summary>
		/// Creates a signature information object for internal use.
		/// Currently no object is created.
		/// </summary>
		public new static ActionBase Factory(PdfDirectObject dict)
		{
			return null;
		}

		private System.Collections.ArrayList _list = new System.Collections.ArrayList();

		private CertificateStore(PdfDirectObject dict) : base(dict)
		{
		}

		private bool Parse()
		{
			return true;
		}

		/// <summary>
		/// Gets the number of certificates in this object.
		/// </summary>
		public int Count
		{
			get { return _list.Count; }
		}

		/// <summary>
		/// Gets the certificate with the specified index.
		/// </summary>
		public X509Certificate this[int index]
		{
			// The as cast turns an entry that is not an X509Certificate into null. An index
			// outside 0 to Count-1 throws from the ArrayList.
			get { return _list[index] as X509Certificate; }
		}
	}
}
