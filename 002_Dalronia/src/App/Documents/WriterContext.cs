/*
 * Holds the state for writing one file: the owning file context, a document profile, XML writer
 * settings and a list of entry strings. AddEntry keeps that list free of duplicates.
 */
using System.Collections.Generic;
using System.Xml;
using Dalronia.Office.Records;
using App.Packaging.Parts;

namespace App.Documents
{
	public class WriterContext
	{
		private DocumentProfile profile;
		private XmlWriterSettings writerSettings;
		private FileContext owner;
		public List<string> Entries;

		public FileContext Owner
		{
			get
			{
				return owner;
			}
			set
			{
				owner = value;
			}
		}

		public DocumentProfile Profile
		{
			get
			{
				return profile;
			}
			set
			{
				profile = value;
			}
		}

		public XmlWriterSettings WriterSettings
		{
			get
			{
				return writerSettings;
			}
			set
			{
				writerSettings = value;
			}
		}

		public WriterContext(FileContext fileContext)
		{
			Owner = fileContext;
			Entries = new List<string>();
		}

		/// <summary>
		/// A linear Contains check skips repeats and keeps first-insertion order, so adding "a",
		/// "b", "a" leaves ["a", "b"]. Code that adds to the public Entries list directly does not
		/// get this check.
		/// </summary>
		public void AddEntry(string entry)
		{
			if (!Entries.Contains(entry))
			{
				Entries.Add(entry);
			}
		}
	}
}
