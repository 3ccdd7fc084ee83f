using System;
using System.IO;
using System.Xml.Serialization;

namespace Dalronia.Pdf
{
	using PdfSpacing = Dalronia.Drawing.Document.PDF.PdfSpacing;

	/// <summary>
	/// This is the common base class for all PdfDocuments
	/// </summary>
	internal abstract class Document
	{

		public bool IsModified;

		/// <summary>
		/// Set when the document is written as PDF/A (its output intent and metadata added).
		/// </summary>
		public bool IsPdfA;

		private ThreadCollection threads;
		private Outlines outlines;
		public PdfFactory Factory;
		private ResourceTable resources;
		private ObjectCopier copier;
		private AnnotationList annotations;
		protected Document()
		{
			// The copier is created in the constructor, so Copy works even before Init has run.
			copier = new ObjectCopier(this);
		}
		



		/// <summary>
		/// This function does some preprocessing
		/// </summary>
		protected virtual bool Init()
		{
			// Order matters. Resources and pages are built before threads, and threads read
			// Catalog. A derived class must make Catalog available before it calls this.
			resources = new ResourceTable(this);
			pages = new PageTree(this);
			threads = new ThreadCollection(Catalog["Threads"] as PdfDirectObject);
			return true;
		}

		/// <summary>
		/// The saving strategie
		/// </summary>
		public abstract void Save();


		/// <summary>
		/// This function closes the current document.
		/// </summary>
		public virtual void Close()
		{
			
		}

		public abstract void Write(string path, string version);

		/// <summary>
		/// Saves this Document to a file.
		/// </summary>
		/// <param name="path"></param>
		public void Write(string path)
		{
			// An unset version falls back to PDF 1.3 before the abstract overload is called.
			if (Version == "%PDF-")
			{
				Write(path, "%PDF-1.3");
			}
			else
			{
				Write(path, Version);
			}
		}

		/// <summary>
		/// Saves this Document to a stream
		/// </summary>
		/// <param name="stream"></param>
		public void Write(Stream stream)
		{
			if (Version=="")
			{
				Write(stream, "%PDF-1.3");
			}
			else
			{
				Write(stream, Version);
			}
		}


		public abstract void Write(Stream stream, string version);

		public abstract void Write(string path, string version, EncryptionOptions options);

		public abstract void Write(Stream stream, string version, EncryptionOptions options);

		/// <summary>
		/// This property returns the root dictionary. This is equal to the DocumentCatalog Object.
		/// Returns null if the Root Entry is not present in the document;
		/// This should never happen in correct pdf documents
		/// </summary>
		public abstract PdfDictionary Catalog {get;}

		/// <summary>
		/// This property contains dictionary which desctribes basic information about this document :
		/// Title
		/// Author
		/// Subject
		/// Keywords
		/// Creator
		/// Producer
		/// CreationDate
		/// ModDate
		/// Trapped
		/// </summary>
		public abstract PdfDictionary Info {get;set;}

		/// <summary>
		/// This property returns the pool of objects which been created for this document
		/// </summary>
		public abstract IndirectObjectTable IndirectObjects {get;}

		public abstract byte[] RawContent {get;}

		public abstract byte[] OriginalContent {get;}

		public abstract EncryptionOptions Encryption {get;}


		public abstract DocumentSettings Settings {get;set;}

		public abstract StreamWriter2 Writer {get;}

		/// <summary>
		/// This property contains PDF document version in form of %PDF-1.3
		/// </summary>
		public abstract string Version {get;set;}

		/// <summary>
		/// This function is kind of "internall-friendly" access wrapper for ReadObject function
		/// </summary>
		internal PdfIndirectObject LoadObject(int number,int generation)
		{
			return ReadObject(number,generation);
		}
		protected abstract PdfIndirectObject ReadObject(int number,int generation);

		public abstract string Path{get;}

		public bool IsEncrypted => Encryption != null;

		public ResourceTable Resources => resources;
        public PdfObject Copy(PdfObject source)
		{
			return Copy(source,null);
		}
		public ThreadCollection Threads => threads;
        private PageTree pages;
		public PageTree Pages => pages;
		/// <summary>
		/// The page labels (the catalog's PageLabels number tree).
		/// </summary>
		public PageLabels PageLabels => new PageLabels(this);
        public delegate PdfObject ObjectMapper(Document document, PdfObject source);

		/// <summary>
		/// This function clones the specified object
		/// </summary>
		/// <param name="source"></param>
		/// <param name="mapper"></param>
		public PdfObject Copy(PdfObject source, ObjectMapper mapper)
		{
			return copier.Copy(source, mapper);
		}

		public static PdfObject CopyObject(Document document, PdfObject source)
		{
			// A null source becomes a PDF null object rather than a .NET null. This keeps the cast
			// in the indirect branch from receiving null.
			if (source == null)
			{
				return Dalronia.Pdf.PdfFactory.CreateNull();
			}
			// An indirect source gets a new slot in the target's object table, and its direct
			// content is copied recursively. The copy therefore never shares an object number with
			// the source.
			if (source is PdfIndirectObject)
			{
				var result = document.IndirectObjects.Add();
				result.Direct=(PdfDirectObject)CopyObject(document,source.Direct);
				return result;
			}
			PdfDirectObject duplicate=null;
			var directObject = (PdfDirectObject)source;
			switch(source.Type)
			{
				case PdfType.Boolean:
						duplicate = Dalronia.Pdf.PdfFactory.CreateBoolean(((PdfBoolean)directObject).Value);
					break;
				case PdfType.Integer:
						duplicate = Dalronia.Pdf.PdfFactory.CreateInteger(((PdfNumber2)directObject).Value);
					break;
				case PdfType.Real:
						duplicate = Dalronia.Pdf.PdfFactory.CreateNumber(((PdfInteger)directObject).Value);
					break;
				case PdfType.Name:
						duplicate = Dalronia.Pdf.PdfFactory.CreateName(((PdfName)directObject).Value);
					break;
				case PdfType.Null:
						duplicate = Dalronia.Pdf.PdfFactory.CreateNull();
					break;
				case PdfType.String:
						duplicate = Dalronia.Pdf.PdfFactory.CreateString(((PdfString)directObject).Value);
					break;
				case PdfType.Stream:
					// Only the stream dictionary goes through document.Copy, and so through the
					// copier. The data is copied as stored, still encoded by the filters (and
					// DecodeParms) the copied dictionary names, so no filter has to encode it again.
					var stream = (PdfStream)(directObject);
					Stream encoded = stream.GetEncodedStream();
						duplicate = Dalronia.Pdf.PdfFactory.CreateStream(encoded, 0, encoded.Length,
							(PdfDictionary)document.Copy((PdfObject)stream.Dictionary),
							true);
					break;
				// Other types, such as arrays and dictionaries, get an empty object of the same
				// type. Their contents are not copied here.
				default:
						duplicate = Dalronia.Pdf.PdfFactory.CreateDefault(source.Type);
					break;
			}
			return duplicate;
		}

		/// <summary>
		/// This function embeds the specified file into the document
		/// </summary>
		/// <param name="fileName"></param>
		public void EmbedFile(string fileName)
		{
			EmbedFile(fileName,null,"");
		}

		/// <summary>
		/// This function embeds the content of the specified Stream/file into the document
		/// </summary>
		/// <param name="fileName"></param>
		/// <param name="stream"></param>
		public void EmbedFile(string fileName,Stream stream,string description)
		{
			if (Catalog==null)
			{
				throw new PdfException("Invalid Root object");
			}
			if (stream==null)
			{
				// When no stream is given, the file is opened read-only by its name.
				stream=new FileStream(fileName,FileMode.Open,FileAccess.Read);
			}
			PdfDictionary dictionary;
			PdfDictionary embeddedFiles;
			
			//
			// Creating and linking Root.Names.EmbeddedFiles.Names dictionaries
			//
			dictionary=Catalog["Names",true]as PdfDictionary;
			if (dictionary==null)
			{
				dictionary=PdfFactory.CreateDictionary();
				Catalog["Names"]=IndirectObjects.Add(dictionary);
			}

            embeddedFiles = dictionary["EmbeddedFiles", true] as PdfDictionary;
            if (embeddedFiles==null)
			{
				embeddedFiles=PdfFactory.CreateDictionary();
				dictionary["EmbeddedFiles"]=IndirectObjects.Add(embeddedFiles);
			}

            PdfArray names = embeddedFiles["Names", true] as PdfArray;
			if (names==null)
			{
				names=PdfFactory.CreateArray();
				embeddedFiles["Names"]=names;
			}

			// The Names array holds flat pairs: a key string followed by a reference to its file
			// specification. Each call appends one pair, so embedding the same file name twice
			// gives two entries with the same key.
			names.Add(PdfFactory.CreateString(fileName));
			dictionary=PdfFactory.CreateDictionary();
			names.Add(IndirectObjects.Add(dictionary));

			dictionary["Type"]=PdfFactory.CreateName("Filespec");
			dictionary["F"]=PdfFactory.CreateString(fileName);
			if ((description!=null)&&(description.Length>0))
				dictionary["Desc"]=PdfFactory.CreateString(description);

            embeddedFiles =PdfFactory.CreateDictionary();
            dictionary["EF"] = embeddedFiles;
			
            dictionary=PdfFactory.CreateDictionary();
			dictionary["Filter"]=PdfFactory.CreateName("FlateDecode");
			// The final argument is true here, while CopyObject passes false. Any code that relies
			// on how the stream is stored must keep this difference.
			PdfStream fileStream=PdfFactory.CreateStream(stream,dictionary,true);
			embeddedFiles["F"]=IndirectObjects.Add(fileStream);

            // The Params dictionary is created empty and linked to the stream before it is filled.
            // Size is written only for seekable streams, because Length is not available
            // otherwise.
            dictionary=PdfFactory.CreateDictionary();
			fileStream.Dictionary["Params"]=dictionary;
			if (stream.CanSeek)
			{
				dictionary["Size"]=PdfFactory.CreateNumber(stream.Length);
			}

			// The dates are written only when fileName names an existing file. For a
			// caller-supplied stream with a name that is not on disk, Params keeps only Size, or
			// stays empty.
			if (File.Exists(fileName))
			{
				DateTime created=File.GetCreationTime(fileName);
				string date=Dalronia.Pdf.PdfDateFormatter.Format(created);
				dictionary["CreationDate"]=PdfFactory.CreateString(date);

				date=Dalronia.Pdf.PdfDateFormatter.Format(DateTime.Now);
				dictionary["ModDate"]=PdfFactory.CreateString(date);
			}
		}
		public AnnotationList Annotations
		{
			get
			{
				// The list is created lazily on first access. It is registered once as an indirect
				// object, and later calls return the same instance.
				if(annotations==null)
				{
					annotations = Dalronia.Pdf.AnnotationList.Create();
					IndirectObjects.Add(annotations.DirectObject);
				}
				return annotations;
			}
		}

        private ObjectCache cache = new ObjectCache();
        private ObjectMapper copyMapper = new ObjectMapper(CopyObject);
        public AcroForm Form
		{
			get
			{
				return Dalronia.Pdf.Resources.Get(Catalog["AcroForm"] as PdfDirectObject, typeof(AcroForm)) as AcroForm;
			}
			set
			{
				// Only the wrapped direct object is stored, so value must not be null.
				Catalog["AcroForm"] = value.DirectObject;
			}
		}
        public ViewerPreferences Preferences
		{
			get
			{
				var preferences = Catalog["ViewerPreferences"] as PdfDictionary;
				// Returns null when the catalog has no ViewerPreferences dictionary, unlike
				// PageModeSetting, which falls back to a default.
				if (preferences == null)
				{
					return null;
				}
				return Dalronia.Pdf.Resources.Get(preferences, typeof(ViewerPreferences)) as ViewerPreferences;
			}
		}
		public PdfSpacing PageModeSetting
		{
			get
			{
				var val=Catalog["PageMode"]as PdfName;
				// A missing or non-name PageMode entry reads as UseNone, as does any unknown name.
				if(val==null)
				{
					return PdfSpacing.None;
				}
				switch(val.Value)
				{
					case "UseOutlines":
						return PdfSpacing.Outlines;
					case "UseOS":
						return PdfSpacing.None2;
					case "Thumbs":
						return PdfSpacing.Thumbnails;
					default:
						return PdfSpacing.None;
				}
			}
			set
			{
				string val="";
				switch(value)
				{
					case PdfSpacing.Outlines:
						val="UseOutlines";
						break;
					case PdfSpacing.None2:
						val="UseOS";
						break;
					case PdfSpacing.Thumbnails:
						val="Thumbs";
						break;
					default:
					val="UseNone";
						break;
				}
				// The setter always writes an entry, even for UseNone, so the key is present after
				// any assignment.
				Catalog["PageMode"]=Dalronia.Pdf.PdfFactory.CreateName(val);
			}

		}
        public Outlines OutlineRoot
		{
			get
			{

				// The result is cached after the first call. If the catalog has no Outlines entry,
				// Outlines.Create receives the catalog.
				if(outlines==null)
				{
					var temp = Catalog["Outlines"]as PdfDictionary;
					if(temp!=null)
					{
						outlines=Dalronia.Pdf.Resources.Get(temp, typeof(Outlines)) as Outlines;
					}else
					{
						outlines=Outlines.Create(Catalog);
					}
				}
				return outlines;
			}
		}
		public ObjectCache Cache => cache;
	}
}
